/*
 * Helpers that create and look up objects in the active AutoCAD drawing. Each creating method
 * opens its own transaction on the working database, appends one new entity to the current space,
 * commits, and returns the new ObjectId. If an exception is caught, it writes a message to the
 * command line and returns ObjectId.Null. Block insertion first makes sure a block definition
 * exists, copying it in from a drawing file if needed. It then builds attribute references from
 * that definition's attribute definitions. The selection helpers query the whole drawing through
 * the editor with DXF filters, and the table lookup works on any symbol table given its id.
 */
using System.Collections.Generic;
using System.IO;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace LorreZo
{
    /// <summary>
    /// There are no fields: every member takes its inputs as arguments and reads the working
    /// database or active document when it is called, so no call order is required.
    /// </summary>
    public class SMObjects
    {
        /// <summary>
        /// Selects every entity in the active document whose DXF entity type matches entType, for
        /// example "LINE". SelectAll gives a non-OK status when nothing matches, and that case
        /// returns an empty collection rather than null.
        /// </summary>
        public static ObjectIdCollection GetAllEntities(string entType)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            TypedValue[] filterList = {
                                         new TypedValue((int)DxfCode.Start, entType),
                                      };
            SelectionFilter filter = new SelectionFilter(filterList);
            PromptSelectionResult psr = ed.SelectAll(filter);
            if (psr.Status == PromptStatus.OK)
                return new ObjectIdCollection(psr.Value.GetObjectIds());
            return new ObjectIdCollection();
        }

        public static ObjectIdCollection GetAllEntities(string entType, string layerName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // The -4 markers bracket the two conditions in an AND group, so an entity must match
            // both the type and the layer name to be selected.
            TypedValue[] filterList = {
                                         new TypedValue(-4, "<and"),
                                         new TypedValue((int)DxfCode.Start, entType),
                                         new TypedValue((int)DxfCode.LayerName, layerName),
                                         new TypedValue(-4, "and>")
                                      };
            SelectionFilter filter = new SelectionFilter(filterList);
            PromptSelectionResult psr = ed.SelectAll(filter);
            if (psr.Status == PromptStatus.OK)
                return new ObjectIdCollection(psr.Value.GetObjectIds());
            return new ObjectIdCollection();
        }

        /// <summary>
        /// Returns the id of a record called Name in the symbol table TableId that is not erased,
        /// or ObjectId.Null. It opens its own transaction on the table's database only for reading,
        /// and that transaction is disposed without a commit.
        /// </summary>
        public static ObjectId GetNonErasedTableRecordId(ObjectId TableId, string Name)
        {
            ObjectId retVal = ObjectId.Null;
            using (Transaction tr = TableId.Database.TransactionManager.StartTransaction())
            {
                SymbolTable st = (SymbolTable)tr.GetObject(TableId, OpenMode.ForRead);

                if (st.Has(Name))
                {
                    retVal = st[Name];                      // the simple, quick case first
                    
                    // The indexer can return an erased record when an erased and a live record
                    // share a name, so an erased hit falls through to a full scan of the table.
                    if (!retVal.IsErased)
                        return retVal;                      // quick short-cut
                    retVal = ObjectId.Null;

                    // the alternative covers a case where the table may have entries that are inactive-erased, indicated by their symbol's erased Property

                    foreach (ObjectId id in st)
                    {
                        if (id.IsErased)
                            continue;              // not the one, skip

                        SymbolTableRecord str = (SymbolTableRecord)tr.GetObject(id, OpenMode.ForRead);
                        // The scan compares names ignoring case, and the first record that is not
                        // erased and matches is returned.
                        if (string.Compare(str.Name, Name, true) == 0)
                            return id;
                    }
                }
            }
            return retVal;                          // should only get here if the symbol is not in the table or inactive/erased
        }

        /// <summary>
        /// Draws a line from sPt to ePt in the current space of the working database. If anything
        /// throws, the message is written and the transaction is disposed without a commit, so
        /// nothing is added and ObjectId.Null comes back.
        /// </summary>
        public static ObjectId SMLine(Point3d sPt, Point3d ePt)
        {
            ObjectId entityId = ObjectId.Null;
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction ts = db.TransactionManager.StartTransaction();
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                using (Line line = new Line(sPt, ePt))
                {
                    BlockTable bt = ts.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = ts.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    btr.AppendEntity(line);
                    ts.AddNewlyCreatedDBObject(line, true);
                    entityId = line.ObjectId;
                }
                ts.Commit();
            }
            catch
            {
                ed.WriteMessage("\nError creating line. ");
            }
            finally
            {
                // Disposing a transaction that was not committed aborts it, which removes any
                // entity appended before the failure.
                ts.Dispose();
            }
             return entityId;
        }

        /// <summary>
        /// Builds a lightweight polyline from parallel lists: vertex i takes bulge bList[i], start
        /// width sList[i] and end width eList[i]. Each list needs at least as many entries as
        /// vList. A shorter list throws inside the loop, which is caught and reported, and the
        /// method returns ObjectId.Null. Bulge is the tangent of a quarter of the arc's included
        /// angle, so 0 gives a straight segment and 1 a half circle to the next vertex. Example:
        /// three points with bList {0, 1, 0} and closed false give a straight segment followed by a
        /// semicircle.
        /// </summary>
        public static ObjectId SMPLine(Point2dCollection vList, DoubleCollection bList, DoubleCollection sList, DoubleCollection eList, double elevation, bool closed)
        {
            ObjectId entityId = ObjectId.Null;
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction ts = db.TransactionManager.StartTransaction();
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            int i = 0;
            double b=0;
            double s=0;
            double e = 0;
            try
            {
                using (Polyline pLine = new Polyline())
                {
                    foreach (Point2d pt in vList)
                    {
                        b = bList[i];
                        s = sList[i];
                        e = eList[i];
                        // Vertices are inserted at the running index, so they keep the order of
                        // vList.
                        pLine.AddVertexAt(i, pt, b, s, e);
                        i++;
                    }
                    pLine.Closed = closed;
                    // Elevation sets one Z value for the whole polyline, because the points carry
                    // only X and Y.
                    pLine.Elevation = elevation;
                    BlockTable bt = ts.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = ts.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    btr.AppendEntity(pLine);
                    ts.AddNewlyCreatedDBObject(pLine, true);
                    entityId = pLine.ObjectId;
                }
                ts.Commit();
            }

            catch
            {
                ed.WriteMessage("\nError creating polyline. ");
            }
            finally
            {
                ts.Dispose();
            }
            return entityId;
        }

        /// <summary>
        /// Creates a heavyweight 2D polyline in a single constructor call. sWidth and eWidth are
        /// the default start and end widths, bList gives one bulge per vertex, and pType selects
        /// the fit or spline type applied to the vertices. elev sets the Z for the whole polyline.
        /// Failures are handled as in SMLine.
        /// </summary>
        public static ObjectId SMPLine2d(Point3dCollection vList,double elev,bool closed,double sWidth,double eWidth,DoubleCollection bList,Poly2dType pType)
        {
            ObjectId entityId = ObjectId.Null;
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction ts = db.TransactionManager.StartTransaction();
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                using (Polyline2d p2dLine = new Polyline2d(pType,vList,elev,closed,sWidth,eWidth,bList))
                {
                    BlockTable bt = ts.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = ts.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    btr.AppendEntity(p2dLine);
                    ts.AddNewlyCreatedDBObject(p2dLine, true);
                    entityId = p2dLine.ObjectId;
                }
                ts.Commit();
            }

            catch
            {
                ed.WriteMessage("\nError creating polyline. ");
            }
            finally
            {
                ts.Dispose();
            }
            return entityId;
        }

        /// <summary>
        /// Collects every attribute definition in the block definition blockId, in the order the
        /// definition stores its entities, including constant ones; the caller decides what to
        /// skip. Objects are opened in the caller's transaction, so the returned definitions can
        /// only be used while that transaction is open.
        /// </summary>
        private static void GetBlockAttributes(Transaction tr, ObjectId blockId, out List<AttributeDefinition> attList)
        {
            // Open the block table record
            BlockTableRecord btr =
              (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
            attList = new List<AttributeDefinition>();
            // Step through each object in the block table record
            foreach (ObjectId objId in btr)
            {
                // Check to see whether we have an attribute definition
                DBObject obj = tr.GetObject(objId, OpenMode.ForRead);
                AttributeDefinition attDef = obj as AttributeDefinition;
                if (attDef != null)
                {
                    // Add the attribute definition to our list
                    attList.Add(attDef);
                }
            }
        }

        /// <summary>
        /// Sorts a block definition's attribute definitions. ad receives the non-constant one whose
        /// Tag equals attbName exactly, with case counted, and other receives every other
        /// non-constant one. A matching constant definition is only reported on the command line
        /// and leaves ad null. If several non-constant definitions match, the last one seen is
        /// kept.
        /// </summary>
        private void GetBlockAttributes(Transaction tr, ObjectId blockId, string attbName, out AttributeDefinition ad,out List<AttributeDefinition> other)
        {
            // Open the block table record
            BlockTableRecord btr =
              (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
            ad = null;
            other = new List<AttributeDefinition>();
            // Step through each object in the block table record
            foreach (ObjectId objId in btr)
            {
                // Check to see whether we have an attribute definition
                DBObject obj = tr.GetObject(objId, OpenMode.ForRead);
                AttributeDefinition attDef = obj as AttributeDefinition;
                if (attDef != null)
                {
                    if (attDef.Tag == attbName)
                    {                        
                        if (attDef.Constant)
                        {
                            Document doc = Application.DocumentManager.MdiActiveDocument;
                            Editor ed = doc.Editor;
                            ed.WriteMessage("\nAttribute to change is constant!");
                        }
                        else 
                            ad = attDef;
                    }
                    else if (!attDef.Constant)
                    {
                        other.Add(attDef);
                    }
                }
            }
        }


        /// <summary>
        /// Reports whether a block definition named after blockName already exists in the working
        /// drawing. Directory and extension are stripped first, so "C:\Blocks\door.dwg" and "door"
        /// both test for "door". Any exception is swallowed and yields false.
        /// </summary>
        public static bool SMValidBlock(string blockName)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction ts = db.TransactionManager.StartTransaction();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            string fName = Path.GetFileNameWithoutExtension(blockName);
            bool isValid = false;
            try
            {
                BlockTable bt = ts.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                if (bt.Has(fName))
                {
                    isValid = true;
                }
            }
            catch
            {
            }   
            finally
            {
                ts.Dispose();
            }         
            return isValid;
            
        }

        
        /// <summary>
        /// Works like the public overload, but on success also hands back the model space record
        /// and the block definition id, and it prints a message when the definition is missing.
        /// Every path assigns both out values, using null and ObjectId.Null on failure.
        /// </summary>
        private bool SMValidBlock(string blockName, out BlockTableRecord ms, out ObjectId blockId)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction ts = db.TransactionManager.StartTransaction();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            string fName = Path.GetFileNameWithoutExtension(blockName);
            bool isValid = false;
            try
            {
                BlockTable bt = ts.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                if (bt.Has(fName))
                {
                    isValid = true;
                    ms = ts.GetObject(bt[BlockTableRecord.ModelSpace],
                                      OpenMode.ForRead) as BlockTableRecord;
                    blockId = bt[fName];
                }
                else
                {
                    Editor ed = doc.Editor;
                    ed.WriteMessage("\nCannot find block definition \"" + fName + "\" in the current drawing.");
                    ms = null;
                    blockId = ObjectId.Null;
                }
            }
            catch
            {
                ms = null;
                blockId = ObjectId.Null;
            }            
            finally
            {
                ts.Dispose();
            }
            return isValid;
        }

        /// <summary>
        /// Inserts a block reference at iPt with uniform scale and a rotation angle in radians. If
        /// the working drawing lacks the block definition, it loads one from a drawing file, and it
        /// fills the reference's attributes from AttLst. Returns the new reference's id, or
        /// ObjectId.Null when the block cannot be found or an exception is caught.
        /// </summary>
        public static ObjectId SMInsert(string blockName, Point3d iPt, double scale, double angle, List<string> AttLst)
        {
            ObjectId blockRefId = new ObjectId();
            ObjectId blockId = new ObjectId();
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction ts = db.TransactionManager.StartTransaction();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            // fName is used both for the table lookup and as the name of any definition loaded
            // from file. fDir keeps the caller's folder with a trailing backslash, or stays empty
            // when blockName has none. Example: "C:\Blocks\door.dwg" gives fName "door" and fDir
            // "C:\Blocks\".
            string fName = Path.GetFileNameWithoutExtension(blockName);
            string fDir= Path.GetDirectoryName(blockName);
            if (fDir!="")
            {
                fDir = fDir + "\\";
            }
            try
            {
                BlockTable bt = ts.GetObject(db.BlockTableId, OpenMode.ForWrite) as BlockTable;
                if (bt.Has(fName))
                {
                    blockId = bt[fName];
                }
                else
                {
                    // Candidate files are tried in this order: the caller's folder, the location
                    // SMDefaults.SMBlock returns for the name, then the host's support search
                    // path. With no folder in blockName, bf1 is just "door.dwg", which is resolved
                    // against the process's current directory.
                    string bf1 = fDir + fName + ".dwg";
                    string bf2 = SMDefaults.SMBlock(fName) + ".dwg";
                    string bf3;
                    try
                    {
                        // FindFile throws when the file is not on the search path, so that failure
                        // becomes an empty string, which File.Exists then rejects.
                        bf3 = HostApplicationServices.Current.FindFile(fName + ".dwg", db, FindFileHint.Default);
                    }
                    catch
                    {
                        bf3 = "";
                    }
                    if (File.Exists(bf1))
                    {
                        blockName = bf1;
                    }
                    else if (File.Exists(bf2))
                    {
                        blockName = bf2;
                    }
                    else if (File.Exists(bf3))
                    {
                        blockName = bf3;
                    }
                    else
                    {
                        ed.WriteMessage("\nError: Block " +fName + " not found. ");
                        blockName = "";
                    }
                    if (blockName!="")
                    {
                        // The drawing is read into a separate database that has no default
                        // objects. Insert then copies it into the working drawing as a new block
                        // definition named fName and returns that definition's id.
                        // CloseInput(true) loads the whole file, so the side database can be
                        // disposed straight after.
                        Database db2 = new Database(false, true);
                        db2.ReadDwgFile(blockName, FileShare.Read, false, "");
                        db2.CloseInput(true);
                        blockId = db.Insert(fName, db2, false);
                        db2.Dispose();
                    }
                }
                // When no definition was found, blockId is still the default id, whose Database is
                // null. In that case the transaction commits with no change and the default id is
                // returned.
                if (blockId.Database != null)
                {
                    using (BlockReference blockRef = new BlockReference(iPt, blockId))
                    {
                        List<AttributeDefinition> blockAttLst;
                        GetBlockAttributes(ts, blockId, out blockAttLst);
                        Scale3d sc = new Scale3d(scale, scale, scale);
                        blockRef.ScaleFactors = sc;
                        blockRef.Rotation = angle;
                        BlockTableRecord ms = ts.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                        // The reference is appended to the current space before any attributes are
                        // added, so it is already in the database when AppendAttribute runs.
                        ms.AppendEntity(blockRef);
                        ts.AddNewlyCreatedDBObject(blockRef, true);

                        int i = 0;

                        // i counts only non-constant definitions, because the continue comes
                        // before the increment. Example: definitions A (constant), B and C with
                        // AttLst {"x"} give B the value "x" and leave C with its default text. A
                        // null AttLst throws here and is reported by the outer catch.
                        foreach (AttributeDefinition att in blockAttLst)
                        {
                            if (att.Constant)
                                continue;
                            AttributeReference ar = new AttributeReference();
                            ar.SetAttributeFromBlock(att, blockRef.BlockTransform);
                            // SetAttributeFromBlock has already copied the definition through the
                            // reference's transform; Position is then set explicitly from the
                            // definition's transformed position.
                            ar.Position = att.Position.TransformBy(blockRef.BlockTransform);
                            ar.Tag = att.Tag;
                            ar.TextString = i < AttLst.Count ? AttLst[i] : att.TextString;
                            // AdjustAlignment recomputes the attribute's placement for its
                            // justification against the working database.
                            ar.AdjustAlignment(db);
                            blockRef.AttributeCollection.AppendAttribute(ar);
                            ts.AddNewlyCreatedDBObject(ar, true);
                            i++;
                        }
                        blockRefId = blockRef.ObjectId;
                    }
                }
                ts.Commit();
            }
            catch
            {
                ed.WriteMessage("\nError: Inserting block: " + fName);
            }
            finally
            {
                ts.Dispose();
            }
            return blockRefId;
        }

        /// <summary>
        /// Creates single-line text at iPt with rotation angle and justification just. It uses the
        /// drawing's current text style, and takes its height from the style, the drawing's default
        /// text size, or the user.
        /// </summary>
        public static ObjectId SMText(string text, Point3d iPt, double angle,AttachmentPoint just)
        {
            ObjectId entityId = ObjectId.Null;
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction ts = db.TransactionManager.StartTransaction();
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                using (DBText txt = new DBText())
                {
                    TextStyleTableRecord tsRecord = null;
                    TextStyleTable tsTable = ts.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    ObjectId styleId = db.Textstyle;
                    tsRecord = ts.GetObject(styleId, OpenMode.ForRead) as TextStyleTableRecord;
                    string tsName = tsRecord.Name;
                    double tsSize = db.Textsize;

                    txt.TextString = text;
                    txt.Rotation = angle;
                    txt.Justify = just;
                    // Left-baseline text is placed by Position; every other justification is
                    // anchored by AlignmentPoint.
                    if (AttachmentPoint.BaseLeft == just)
                    {
                        txt.Position = iPt;
                    }
                    else
                    {
                        txt.AlignmentPoint = iPt;
                    }
                    // The current style is looked up again by name, and if that name is not in the
                    // table, the "Standard" style is used instead.
                    if (tsTable.Has(tsName))
                    {
                        tsRecord = ts.GetObject(tsTable[tsName], OpenMode.ForRead) as TextStyleTableRecord;
                    }
                    else
                    {
                        tsName="Standard";
                        tsRecord = ts.GetObject(tsTable[tsName],OpenMode.ForRead) as TextStyleTableRecord;
                    }
                    txt.TextStyle = tsRecord.ObjectId;
                    // The style's annotative state is copied only when it is not False; otherwise
                    // the text keeps its own default.
                    if (tsRecord.Annotative != AnnotativeStates.False)
                    {
                        txt.Annotative = tsRecord.Annotative;
                    }
                    txt.Oblique = tsRecord.ObliquingAngle;

                    // Height is chosen in this order: a style with a fixed nonzero height wins,
                    // then the drawing's TEXTSIZE value. Only if both are zero is the user asked,
                    // and 0.1 is used when the prompt is cancelled or fails. Example: style height
                    // 0 and TEXTSIZE 2.5 give a height of 2.5 with no prompt.
                    if (0 != tsRecord.TextSize)
                    {
                        txt.Height = tsRecord.TextSize;
                    }
                    else if (0 != tsSize)
                    {
                        txt.Height = tsSize;
                    }
                    else
                    {
                        // The prompt refuses zero and negative heights, so a height set from a
                        // successful answer is always positive.
                        PromptDoubleOptions pdo = new PromptDoubleOptions("\nSpecify height");
                        pdo.AllowZero = false;
                        pdo.AllowNegative = false;
                        pdo.DefaultValue = 0.100;
                        PromptDoubleResult pdr = ed.GetDouble(pdo);
                        if (pdr.Status == PromptStatus.OK)
                        {
                            tsSize = pdr.Value;
                        }
                        else
                        {
                            tsSize = 0.100;
                        }
                        txt.Height = tsSize;
                    }
                    BlockTable bt = ts.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = ts.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    btr.AppendEntity(txt);
                    ts.AddNewlyCreatedDBObject(txt, true);
                    entityId = txt.ObjectId;
                }
                ts.Commit();
            }
            catch
            {
                ed.WriteMessage("\nError creating text. ");
            }
            finally
            {
                ts.Dispose();
            }
            return entityId;
        }

        /// <summary>
        /// Creates multiline text the same way as SMText, with the same style fallback and height
        /// order. The differences are that Location is always the insertion point, Attachment sets
        /// which point of the text box sits there, and no oblique angle is copied.
        /// </summary>
        public static ObjectId SMMText(string text, Point3d iPt, double angle, AttachmentPoint just)
        {
            ObjectId entityId = ObjectId.Null;
            Database db = HostApplicationServices.WorkingDatabase;
            Transaction ts = db.TransactionManager.StartTransaction();
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                using (MText mtxt = new MText())
                {
                    TextStyleTableRecord tsRecord = null;
                    TextStyleTable tsTable = ts.GetObject(db.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    ObjectId styleId = db.Textstyle;
                    tsRecord = ts.GetObject(styleId, OpenMode.ForRead) as TextStyleTableRecord;
                    string tsName = tsRecord.Name;
                    double tsSize = db.Textsize;

                    mtxt.Contents = text;
                    mtxt.Rotation = angle;
                    mtxt.Location = iPt;
                    mtxt.Attachment = just;
                    
                    if (tsTable.Has(tsName))
                    {
                        tsRecord = ts.GetObject(tsTable[tsName], OpenMode.ForRead) as TextStyleTableRecord;
                    }
                    else
                    {
                        tsName = "Standard";
                        tsRecord = ts.GetObject(tsTable[tsName], OpenMode.ForRead) as TextStyleTableRecord;
                    }
                    mtxt.TextStyle = tsRecord.ObjectId;
                    if (tsRecord.Annotative != AnnotativeStates.False)
                    {
                        mtxt.Annotative = tsRecord.Annotative;
                    }
                    
                    // TextHeight follows the same three-step order as the single-line text: style
                    // height, then the drawing's TEXTSIZE, then a prompt with a fallback of 0.1.
                    if (0 != tsRecord.TextSize)
                    {
                        mtxt.TextHeight = tsRecord.TextSize;
                    }
                    else if (0 != tsSize)
                    {
                        mtxt.TextHeight = tsSize;
                    }
                    else
                    {
                        PromptDoubleOptions pdo = new PromptDoubleOptions("\nSpecify height");
                        pdo.AllowZero = false;
                        pdo.AllowNegative = false;
                        pdo.DefaultValue = 0.100;
                        PromptDoubleResult pdr = ed.GetDouble(pdo);
                        if (pdr.Status == PromptStatus.OK)
                        {
                            tsSize = pdr.Value;
                        }
                        else
                        {
                            tsSize = 0.100;
                        }
                        mtxt.TextHeight = tsSize;
                    }
                    BlockTable bt = ts.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord btr = ts.GetObject(db.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    btr.AppendEntity(mtxt);
                    ts.AddNewlyCreatedDBObject(mtxt, true);
                    entityId = mtxt.ObjectId;
                }
                ts.Commit();
            }
            catch
            {
                ed.WriteMessage("\nError creating text. ");
            }
            finally
            {
                ts.Dispose();
            }
            return entityId;
        }
    }
}
