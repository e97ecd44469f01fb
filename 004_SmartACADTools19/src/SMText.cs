/*
 * Creates single-line and multi-line text in the current drawing, measures text extents and
 * lengths, reads the displayed string from many entity types, estimates the arc angle a string
 * covers, and does case-insensitive text replacement. Each creation method opens its own
 * transaction, builds the entity, adds it to the database and commits, returning ObjectId.Null if
 * anything throws. The measuring overloads that take a string create a temporary DBText through
 * the style-based smText, measure it by ObjectId, and erase it in a finally block. smTxtArcAng
 * builds on these by turning a measured or estimated length into an angle on a given radius.
 */
using System;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;


namespace VellaVo.ACADTools
{
    public class SMText
    {
        /// <summary>
        /// Creates single line text
        /// </summary>
        public static ObjectId smText(string text, Point3d iPt, double angle, AttachmentPoint just)
        {
            Database curdb;
            Autodesk.AutoCAD.EditorInput.Editor ed;

            curdb = AutoCADApplicationManager.WorkingDatabase;
            ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                using (Transaction trans = AutoCADApplicationManager.StartTransaction())
                {
                    // Create text object
                    DBText newDBText = new DBText();
                    TextStyleTableRecord ttr = null;
                    // Check the text style
                    TextStyleTable tt = trans.GetObject(curdb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    ObjectId id = curdb.Textstyle;
                    ttr = trans.GetObject(id, OpenMode.ForRead) as TextStyleTableRecord;
                    string sStyle = ttr.Name;
                    double hgt = curdb.Textsize;
                    // Assign the text object properties
                    newDBText.TextString = text;
                    newDBText.Rotation = angle;
                    newDBText.Justify = just;
                    // For BaseLeft the text is placed by Position; every other justification is
                    // placed by AlignmentPoint, so the insertion point lands where the chosen
                    // justification expects it.
                    if (AttachmentPoint.BaseLeft == just)
                    {
                        newDBText.Position = iPt;
                    }
                    else
                    {
                        newDBText.AlignmentPoint = iPt;
                    }
                    if (tt.Has(sStyle))
                    {
                        ttr = trans.GetObject(tt[sStyle], OpenMode.ForRead) as TextStyleTableRecord;
                    }
                    else
                    {
                        sStyle = "Standard";
                        ttr = trans.GetObject(tt[sStyle], OpenMode.ForRead) as TextStyleTableRecord;
                    }
                    newDBText.TextStyleId = ttr.ObjectId;
                    // Annotative is only copied when the style is annotative, so a non-annotative
                    // style leaves the text at its default setting.
                    if (AnnotativeStates.False != ttr.Annotative) newDBText.Annotative = ttr.Annotative;	// 若擷取的字形是非設計使用的標註比例，則不要使用該標註比例，要不然會導致標註後的圖內有註解比例而不一致毛病
                    newDBText.Oblique = ttr.ObliquingAngle;
                    // A style height of 0 means the style has no fixed height, so the height has
                    // to come from somewhere else.
                    if (0 != ttr.TextSize)
                    {
                        newDBText.Height = ttr.TextSize;
                    }
                    else if (0 != hgt)
                    {
                        newDBText.Height = hgt;
                    }
                    else
                    {
                        // The prompt rejects zero and negative values, and a cancelled or failed
                        // prompt falls back to 0.1, so the height is always positive here.
                        PromptDoubleOptions height1 = new PromptDoubleOptions("\nSpecify height");
                        height1.AllowZero = false;
                        height1.AllowNegative = false;
                        height1.DefaultValue = 0.1;
                        PromptDoubleResult getHeight = ed.GetDouble(height1);
                        if (getHeight.Status == PromptStatus.OK)
                        {
                            hgt = getHeight.Value;
                        }
                        else
                        {
                            hgt = 0.1;
                        }
                        newDBText.Height = hgt;
                    }
                    // Add new text object to drawing
                    ObjectId textId = SMObjects.addEntityToCurrentDatabase(newDBText);
                    trans.Commit();
                    return textId;
                }
            }
            catch
            {
                EditorUtils.Write("\nError creating text. ", new object[] { });
                return ObjectId.Null;
            }
        }
        /// <summary>
        /// Creates single line text using style settings
        /// </summary>
        public static ObjectId smText(string text, Point3d iPt, double angle, AttachmentPoint just, ObjectId styId, double txtHgt, double txtWF, double txtOA)
        {
            Database curdb;

            curdb = AutoCADApplicationManager.WorkingDatabase;
            try
            {
                using (Transaction trans = AutoCADApplicationManager.StartTransaction())
                {
                    // Create text object
                    DBText newDBText = new DBText();
                    TextStyleTableRecord ttr = null;
                    // Check the text style
                    TextStyleTable tt = trans.GetObject(curdb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    // The caller's styId must refer to a TextStyleTableRecord; otherwise ttr is
                    // null, the Annotative check throws, and the method returns ObjectId.Null.
                    ttr = trans.GetObject(styId, OpenMode.ForRead) as TextStyleTableRecord;
                    // Assign the text object properties
                    newDBText.TextString = text;
                    newDBText.Rotation = angle;
                    newDBText.Justify = just;
                    // Same placement rule as the first overload: Position for BaseLeft,
                    // AlignmentPoint for every other justification.
                    if (AttachmentPoint.BaseLeft == just)
                    {
                        newDBText.Position = iPt;
                    }
                    else
                    {
                        newDBText.AlignmentPoint = iPt;
                    }
                    newDBText.TextStyleId = styId;
                    if (AnnotativeStates.False != ttr.Annotative) newDBText.Annotative = ttr.Annotative;	// 若擷取的字形是非設計使用的標註比例，則不要使用該標註比例，要不然會導致配線後的圖內有註解比例而不一致毛病
                    newDBText.Oblique = txtOA;
                    newDBText.Height = txtHgt;
                    newDBText.WidthFactor = txtWF;
                    // Add new text object to drawing
                    ObjectId textId = SMObjects.addEntityToCurrentDatabase(newDBText);
                    trans.Commit();
                    return textId;
                }
            }
            catch
            {
                EditorUtils.Write("\nError creating text. ");
                return ObjectId.Null;
            }
        }
        /// <summary>
        /// Creates multi line text 
        /// </summary>
        public static ObjectId smMText(string text, Point3d iPt, double angle, AttachmentPoint just)
        {
            Database curdb;
            Autodesk.AutoCAD.EditorInput.Editor ed;

            curdb = AutoCADApplicationManager.WorkingDatabase;
            ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            try
            {
                using (Transaction trans = AutoCADApplicationManager.StartTransaction())
                {
                    // Create text object
                    MText newMText = new MText();
                    TextStyleTableRecord ttr = null;
                    // Check the text style
                    TextStyleTable tt = trans.GetObject(curdb.TextStyleTableId, OpenMode.ForRead) as TextStyleTable;
                    ObjectId id = curdb.Textstyle;
                    ttr = trans.GetObject(id, OpenMode.ForRead) as TextStyleTableRecord;
                    string sStyle = ttr.Name;
                    double hgt = curdb.Textsize;
                    // Assign the text object properties
                    newMText.Contents = text;
                    newMText.Rotation = angle;
                    newMText.Location = iPt;
                    newMText.Attachment = just;// 比照單行文字設定多行文字與其對齊
                    if (tt.Has(sStyle))
                    {
                        ttr = trans.GetObject(tt[sStyle], OpenMode.ForRead) as TextStyleTableRecord;
                    }
                    else
                    {
                        sStyle = "Standard";
                        ttr = trans.GetObject(tt[sStyle], OpenMode.ForRead) as TextStyleTableRecord;
                    }
                    newMText.TextStyleId = ttr.ObjectId;
                    if (AnnotativeStates.False != ttr.Annotative) newMText.Annotative = ttr.Annotative;	// 若擷取的字形是非設計使用的標註比例，則不要使用該標註比例，要不然會導致配線後的圖內有註解比例而不一致毛病
                    // Height precedence: fixed style height, then database Textsize, then a prompt
                    // whose cancel result is 0.1.
                    if (0 != ttr.TextSize)
                    {
                        newMText.TextHeight = ttr.TextSize;
                    }
                    else if (0 != hgt)
                    {
                        newMText.TextHeight = hgt;
                    }
                    else
                    {
                        PromptDoubleOptions height1 = new PromptDoubleOptions("\nSpecify height");
                        height1.AllowZero = false;
                        height1.AllowNegative = false;
                        height1.DefaultValue = 0.1;
                        PromptDoubleResult getHeight = ed.GetDouble(height1);
                        if (getHeight.Status == PromptStatus.OK)
                        {
                            hgt = getHeight.Value;
                        }
                        else
                        {
                            hgt = 0.1;
                        }
                        newMText.TextHeight = hgt;
                    }
                    // Add new text object to drawing
                    BlockTable bt;
                    BlockTableRecord ms;
                    bt = (BlockTable)trans.GetObject(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.BlockTableId, OpenMode.ForRead, false);
                    // The MText is appended to the current space (model or paper), not always to
                    // model space, and the record must be opened for write to accept it.
                    ms = (BlockTableRecord)trans.GetObject(Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.CurrentSpaceId, OpenMode.ForWrite, false);
                    ms.AppendEntity(newMText);
                    // Registering the new object with the transaction makes Commit save it;
                    // without this call, the entity appended to the space would not be kept with
                    // the transaction.
                    trans.AddNewlyCreatedDBObject(newMText, true);
                    trans.Commit();
                    // The ObjectId was assigned by AppendEntity, so it stays valid after the
                    // transaction is disposed.
                    return newMText.ObjectId;
                }

            }
            catch
            {
                EditorUtils.Write("\nError creating text. ", new object[] { });
                return ObjectId.Null;
            }
        }
        /// <summary>
        /// Plain holder for text style settings; it does no database work. Description and
        /// GetDwgName default to "Text Style" and "StyleTemp" unless the seven-argument constructor
        /// supplies them.
        /// </summary>
        public class TextStyle
        {
            public string Description;
            public string GetDwgName;
            public string Name;
            public string Font;
            public double Height;
            public double WidthFactor;
            public double ObliqueAngle;
            public bool Annotative;
            /// <summary>
            /// Initialize text style object
            /// </summary>
            /// <param name="cName">Style Name</param>
            /// <param name="cFont">Style Font</param>
            /// <param name="cHeight">Style Height</param>
            /// <param name="cWidthFactor">Style Width Factor</param>
            /// <param name="cObliqueAngle">Style Oblique Angle</param>
            public TextStyle(string cName, string cFont, double cHeight, double cWidthFactor, double cObliqueAngle)
            {
                Description = "Text Style";
                GetDwgName = "StyleTemp";
                Name = cName;
                Font = cFont;
                Height = cHeight;
                WidthFactor = cWidthFactor;
                ObliqueAngle = cObliqueAngle;
                Annotative = false;	// 直接帶入平常不是拿來註解的字形
            }
            /// <summary>
            /// Initialize text style object
            /// </summary>
            public TextStyle()
            {
                Description = "Text Style";
                GetDwgName = "StyleTemp";
                Name = "TEMP";
                Font = "MONOPLEX";
                Height = 0.1;
                WidthFactor = 1.0;
                ObliqueAngle = 0.0;
                Annotative = false;
            }
            /// <summary>
            /// Initialize text style object
            /// </summary>
            /// <param name="cName">Style Name</param>
            /// <param name="cFont">Style Font</param>
            /// <param name="cHeight">Style Height</param>
            /// <param name="cWidthFactor">Style Width Factor</param>
            /// <param name="cObliqueAngle">Style Oblique Angle</param>
            /// <param name="cAnnotative">Annotative Scaling</param>
            public TextStyle(string cName, string cFont, double cHeight, double cWidthFactor, double cObliqueAngle, bool cAnnotative)
            {
                Description = "Text Style";
                GetDwgName = "StyleTemp";
                Name = cName;
                Font = cFont;
                Height = cHeight;
                WidthFactor = cWidthFactor;
                ObliqueAngle = cObliqueAngle;
                Annotative = cAnnotative;
            }
            /// <summary>
            /// Initialize text style object
            /// </summary>
            /// <param name="cName">Style Name</param>
            /// <param name="cFont">Style Font</param>
            /// <param name="cHeight">Style Height</param>
            /// <param name="cWidthFactor">Style Width Factor</param>
            /// <param name="cObliqueAngle">Style Oblique Angle</param>
            /// <param name="cDescription">Settings Desc</param>
            /// <param name="cGetDwgName">Get Sample Dwgname</param>
            public TextStyle(string cName, string cFont, double cHeight, double cWidthFactor, double cObliqueAngle, string cDescription, string cGetDwgName)
            {
                Description = cDescription;
                GetDwgName = cGetDwgName;
                Name = cName;
                Font = cFont;
                Height = cHeight;
                WidthFactor = cWidthFactor;
                ObliqueAngle = cObliqueAngle;
                Annotative = false;
            }
        }

        /// <summary>
        /// Returns the text bounding box
        /// </summary>
        public static Extents3d textBox(DBObject obj)
        {
            // Get the string function
            string plname = (obj.GetType().Name);
            Extents3d bnds = new Extents3d();
            // Check to see if the object is a DBText
            if (plname == "DBText")
            {
                // A clone is changed instead of the original, so the drawing entity is never
                // modified and does not need to be open for write.
                DBText newObj = obj.Clone() as DBText;
                newObj.Rotation = 0;
                newObj.Position = new Point3d(0, 0, 0);
                try
                {
                    bnds = (Extents3d)newObj.Bounds;
                }
                catch
                {
                    // If Bounds cannot be computed, the box collapses to a single point at the
                    // origin, so the length derived from it is 0.
                    bnds.AddPoint(new Point3d(0, 0, 0));
                    bnds.AddPoint(new Point3d(0, 0, 0));
                }
                newObj.Dispose();
            }
            // Check to see if the object is an AttributeReference
            if (plname == "AttributeReference")
            {
                // AttributeReference derives from DBText, so the cast succeeds and the same
                // measurement applies.
                DBText newObj = obj.Clone() as DBText;
                newObj.Rotation = 0;
                newObj.Position = new Point3d(0, 0, 0);
                try
                {
                    bnds = (Extents3d)newObj.Bounds;
                }
                catch
                {
                    bnds.AddPoint(new Point3d(0, 0, 0));
                    bnds.AddPoint(new Point3d(0, 0, 0));
                }
                newObj.Dispose();
            }
            // Check to see if the object is an MText
            if (plname == "MText")
            {
                // MText is not repositioned. Its box is built from ActualWidth and ActualHeight
                // anchored at the origin, so for 12 wide and 3 high the result runs from (0,0,0)
                // to (12,3,0).
                MText newObj = obj.Clone() as MText;
                double hgt = newObj.ActualHeight;
                double wdt = newObj.ActualWidth;
                Point3d p1 = new Point3d(0, 0, 0);
                Point3d p2 = new Point3d(wdt, hgt, 0);
                bnds = new Extents3d(p1, p2);
                newObj.Dispose();
            }
            return bnds;
        }

        /// <summary>
        /// Returns the text bounding box
        /// </summary>
        public static Extents3d textBox(ObjectId objId)
        {
            Extents3d bnds = new Extents3d();
            using (Transaction trans = AutoCADApplicationManager.StartTransaction())
            {
                try
                {
                    DBObject obj = trans.GetObject(objId, OpenMode.ForRead, true);
                    bnds = textBox(obj);
                }
                catch
                {
                }
                trans.Commit();
            }
            return bnds;
        }
        /// <summary>
        /// Returns the text bounding box
        /// </summary>
        public static Extents3d textBox(string text, Point3d iPt, double angle, AttachmentPoint just, ObjectId styId, double txtHgt, double txtWF, double txtOA)
        {

            Extents3d bnds = new Extents3d();
            ObjectId textId = ObjectId.Null;
            try
            {
                textId = smText(text, iPt, angle, just, styId, txtHgt, txtWF, txtOA);
                bnds = textBox(textId);
            }
            catch
            {
            }
            finally
            {
                // Erase temporary text
                SMTools.Erase(textId);
            }
            return bnds;
        }
        /// <summary>
        /// Returns the text length
        /// </summary>
        public static double txtLength(ObjectId objId)
        {
            double length = 0;
            Extents3d bnds = new Extents3d();
            try
            {
                bnds = textBox(objId);
                Point3d pt = bnds.MinPoint;
                length = bnds.MaxPoint.X - pt.X;
            }
            catch
            {
            }
            return length;
        }
        /// <summary>
        /// Returns the text length
        /// </summary>
        public static double txtLength(DBObject obj)
        {
            double length = 0;
            Extents3d bnds = new Extents3d();
            try
            {
                bnds = textBox(obj);
                Point3d pt = bnds.MinPoint;
                length = bnds.MaxPoint.X - pt.X;
            }
            catch
            {
            }
            return length;
        }
        /// <summary>
        /// Returns the text length
        /// </summary>
        public static double txtLength(string text, Point3d iPt, double angle, AttachmentPoint just, ObjectId styId, double txtHgt, double txtWF, double txtOA)
        {
            double length = 0;
            ObjectId textId = ObjectId.Null;
            try
            {
                textId = smText(text, iPt, angle, just, styId, txtHgt, txtWF, txtOA);
                length = txtLength(textId);
            }
            catch
            {
            }
            finally
            {
                // Erase temporary text
                SMTools.Erase(textId);
            }
            return length;
        }
        /// <summary>
        /// Returns the text from the objectID
        /// </summary>
        public static string smGetTxt(ObjectId objId)
        {
            string txt = "";
            using (Transaction trans = AutoCADApplicationManager.StartTransaction())
            {
                DBObject obj = trans.GetObject(objId, OpenMode.ForRead);
                string plname = obj.GetType().Name;
                // Check to see if the object is a DBText
                if (plname == "DBText")
                {
                    DBText dbTxt = obj as DBText;
                    txt = dbTxt.TextString;
                    dbTxt.Dispose();
                }
                // Check to see if the object is an AttributeReference
                else if (plname == "AttributeReference")
                {
                    AttributeReference attRef = obj as AttributeReference;
                    txt = attRef.TextString;
                    attRef.Dispose();
                }
                else if (plname.Contains("Dimension"))
                {
                    Dimension dim = obj as Dimension;
                    double value = dim.Measurement;
                    int dec = dim.Dimdec;
                    int zin = dim.Dimzin;
                    string pre = dim.DimensionText;
                    // An empty override means "show the measurement", which is the same as the
                    // placeholder "<>", so both cases go through the substitution further down.
                    if (pre == "") { pre = "<>"; }
                    string post = dim.Dimpost; //字尾
                    string len = "";
                    // convert angle to string
                    if (obj.GetType().Name.Contains("Angular"))
                    {
                        int aunits = dim.Dimaunit;	// 角度單位
                        int adec = dim.Dimadec;	// 角度小數點後位數
                        if (0 == aunits)	// decimal degrees
                        {
                            len = Autodesk.AutoCAD.Runtime.Converter.AngleToString(value, Autodesk.AutoCAD.Runtime.AngularUnitFormat.DecimalDegrees, adec) + "°";
                        }
                        else if (1 == aunits)	// degrees/minutes/seconds
                        {
                            // The DMS formatter in SMString is driven through AUPREC, so the
                            // angular precision of the dimension is set there for the call and the
                            // previous value is put back right after.
                            int pre_aunit = (short)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("AUPREC");
                            Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("AUPREC", adec);
                            len = SMString.RtoDMSP(value);
                            Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable("AUPREC", pre_aunit);
                        }
                        else if (2 == aunits)	// grads
                        {
                            len = Autodesk.AutoCAD.Runtime.Converter.AngleToString(value, Autodesk.AutoCAD.Runtime.AngularUnitFormat.Grads, adec);
                        }
                        else if (3 == aunits) // radians
                        {
                            len = Autodesk.AutoCAD.Runtime.Converter.AngleToString(value, Autodesk.AutoCAD.Runtime.AngularUnitFormat.Radians, adec);
                        }
                    }
                    else
                    {
                        // Linear dimensions are formatted by SMString.RToS with mode 0 at Dimdec
                        // decimal places.
                        len = SMString.RToS(value, 0, dec);
                        // The trim runs only for Dimzin 8, 9 or 12, and only when there is a
                        // decimal point. For example "12.500" becomes "12.5" and "3.000" becomes
                        // "3", while "1200" is left alone.
                        if (8 == zin || 9 == zin || 12 == zin)// Suppress trailing zero && Suppress trailing zero (feet and inches)
                        {
                            if (len.Contains(".")) len = len.TrimEnd(new Char[] { '0' }).TrimEnd(new Char[] { '.' });	// 後面有0去除
                        }
                    }
                    // 尺寸修正, reference: 尺線樣式屬性表 - ISO 標準(I).xlsx
                    if (post.Contains("<>")) { txt = post.Replace("<>", len); }
                    else { txt = dim.Prefix + len + dim.Suffix; } // 在度量值值的 + > "<>" 文字中插入任何前置碼或後置碼。若已包含 <>，則會以度量值取代 <>。
                    // Two substitutions are layered: Dimpost (or prefix + value + suffix) is built
                    // first, then the override replaces its "<>" with that result. For example,
                    // value "12.5", Dimpost "<> mm" and override "L=<>" give "L=12.5 mm". An
                    // override without "<>" is returned unchanged, with no measurement at all.
                    if (pre.Contains("<>")) { txt = pre.Replace("<>", txt); }
                    else { txt = pre; }	// 使用自己輸入的字串作為標註 並非實際量測長度數值
                }
                // Check to see if the object is an MText
                else if (plname == "MText")
                {
                    MText mText = obj as MText;
                    // MText.Text returns the contents without formatting codes. The replacements
                    // then turn tabs and line breaks into single spaces, and "\r\n " is handled
                    // before "\r\n" so a break followed by indentation becomes one space, not two.
                    txt = mText.Text;
                    txt = txt.Replace("\t", " ");
                    txt = txt.Replace("\r\n ", " ");
                    txt = txt.Replace("\r\n", " ");
                    txt = txt.Replace("\n ", " ");
                    txt = txt.Replace("\n", " ");
                    txt = txt.Trim();
                    mText.Dispose();
                }
                // Check to see if the object is a Block Reference
                else if (plname == "BlockReference")
                {
                    BlockReference blk = obj as BlockReference;
                    AttributeCollection attCol = blk.AttributeCollection;
                    ResultBuffer resBuf = new ResultBuffer();
                    // Up to four XData application names are tried in turn, and the first one
                    // found stops the search. Whether any was found only matters when the block
                    // has no attributes.
                    resBuf = SMEED.GetXData(obj, "LorreZo_ArcText");
                    if (null == resBuf)
                    {
                        resBuf = SMEED.GetXData(obj, "LorreZo_Label");
                    }
                    if (null == resBuf)
                    {
                        resBuf = SMEED.GetXData(obj, "LorreZoing_ArcText");
                    }
                    if (null == resBuf)
                    {
                        resBuf = SMEED.GetXData(obj, "LorreZoing_Annotation");
                    }
                    // Attributes take priority. Each visible attribute's text is read in order,
                    // and the loop stops at the first non-empty one. If none is found, the result
                    // ends up empty.
                    if (0 < attCol.Count)
                    {
                        // Check block attributes for (x)
                        foreach (ObjectId attId in attCol)
                        {
                            DBObject attObj = trans.GetObject(attId, OpenMode.ForRead);
                            Entity att = attObj as Entity;
                            bool vis = att.Visible;
                            if (vis)
                            {
                                DBText dbTxt = attObj as DBText;
                                txt = dbTxt.TextString;
                                if ("" != txt)
                                {
                                    att.Dispose();
                                    attObj.Dispose();
                                    break;
                                }
                            }
                            att.Dispose();
                            attObj.Dispose();
                        }
                    }
                    // Check dynamic block for text
                    else if (null != resBuf)
                    {
                        BlockTableRecord bd = trans.GetObject(blk.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
                        // For dynamic blocks only visible DBText is collected, so text hidden by
                        // the current visibility state is skipped.
                        if (blk.IsDynamicBlock)
                        {
                            foreach (ObjectId btrId in bd)
                            {
                                DBText dbTxt = trans.GetObject(btrId, OpenMode.ForRead) as DBText;
                                if (null != dbTxt && dbTxt.Visible)
                                    txt += dbTxt.TextString;
                            }
                        }
                        else
                        {
                            foreach (ObjectId btrId in bd)
                            {
                                DBText dbTxt = trans.GetObject(btrId, OpenMode.ForRead) as DBText;
                                if (null != dbTxt)
                                    txt += dbTxt.TextString;
                            }
                        }
                    }
                }
                // Check to see if the object is a Multi-leader
                else if (plname == "MLeader")
                {
                    MLeader mLead = obj as MLeader;
                    // Multileader with text
                    if (ContentType.MTextContent == mLead.ContentType)
                    {
                        // Same newline and tab folding as for plain MText, so both give one line
                        // of text.
                        MText mText = mLead.MText;
                        txt = mText.Text;
                        txt = txt.Replace("\t", " ");
                        txt = txt.Replace("\r\n ", " ");
                        txt = txt.Replace("\r\n", " ");
                        txt = txt.Replace("\n ", " ");
                        txt = txt.Replace("\n", " ");
                        txt = txt.Trim();
                        mText.Dispose();
                    }
                    // Multileader with block with attributes
                    else if (ContentType.BlockContent == mLead.ContentType)
                    {
                        ObjectId mlId = mLead.BlockContentId;
                        BlockTableRecord mlBd = trans.GetObject(mlId, OpenMode.ForRead) as BlockTableRecord;
                        if (null != mlBd)
                        {
                            string mlbName = mlBd.Name;
                            // The first AttributeDefinition in the leader's block definition is
                            // used, and its value is read from the leader through
                            // GetBlockAttribute, not from the definition's default.
                            foreach (ObjectId attId in mlBd)
                            {
                                AttributeDefinition attDef = trans.GetObject(attId, OpenMode.ForWrite) as AttributeDefinition;
                                if (null != attDef)
                                {
                                    AttributeReference attRef = mLead.GetBlockAttribute(attDef.ObjectId);
                                    txt = attRef.TextString;
                                    attRef.Dispose();
                                    break;
                                }
                            }
                        }
                        mlBd.Dispose();
                    }
                    mLead.Dispose();
                }
                // Survey Point bottom label
                else if (plname == "AECC_COGO_POINT")
                {
                }
                else
                {
                    // Survey point objects and any other unmatched type both end with an empty
                    // string.
                    txt = "";
                }
                trans.Commit();
            }
            return txt;
        }
        /// <summary>
        /// Calculates the arc angle required to center the text 
        /// </summary>
        public static double smTxtArcAng(double rad, string txt, ObjectId styId, double txtHgt, double txtWF, double txtOA, int vTyp)
        {
            // vTyp = 0 -> text justification is 'left'
            // vTyp = 1 -> text justification is 'top'
            // vTyp = 2 -> text justified with middle
            // vTyp = 3 - text justification is bottom
            double txtAng = 0.0;
            double len = 0.0;
            // Make sure txt to evaluate is not empty
            if ("" != txt)
            {
                try
                {
                    if (1 == vTyp)
                    {
                        // The temporary text is placed at the view centre only because it needs
                        // some position; textBox measures a clone moved to the origin.
                        Point3d vc = (Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWCTR");
                        len = txtLength(txt, vc, 0.0, AttachmentPoint.BottomLeft, styId, txtHgt, txtWF, 0.0);
                        txtAng = System.Math.Abs(len / rad);
                    }
                    else if (2 == vTyp)
                    {
                        Point3d vc = (Point3d)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWCTR");
                        len = txtLength(txt, vc, 0.0, AttachmentPoint.BottomLeft, styId, txtHgt, txtWF, 0.0);

                        double nLen = SMText.txtLength("N", vc, 0.0, AttachmentPoint.BottomLeft, styId, txtHgt, txtWF, 0.0);
                        // Half the width of one "N" is added as extra room. For example, a 10-unit
                        // string and a 2-unit "N" on radius 50 give (10 + 1) / 50 = 0.22.
                        len = len + nLen / 2;

                        txtAng = System.Math.Abs(len / rad);
                    }
                    else
                    {
                        // clean up the string
                        txt = txt.Replace("%%U", "");
                        txt = txt.Replace("%%u", "");
                        txt = txt.Replace("%%O", "");
                        txt = txt.Replace("%%o", "");
                        txt = txt.Replace("%%D", "D");	// 度
                        txt = txt.Replace("%%d", "D");
                        txt = txt.Replace("%%C", "D");	// Ø
                        txt = txt.Replace("%%c", "D");
                        txt = txt.Replace("%%P", "D");	// ±
                        txt = txt.Replace("%%p", "D");
                        txt = txt.Replace("%%130", "D");	// 圓, %%130~134,%%171~173 為圓型符號
                        txt = txt.Replace("%%131", "D");
                        txt = txt.Replace("%%132", "D");
                        txt = txt.Replace("%%133", "D");
                        txt = txt.Replace("%%134", "D");
                        txt = txt.Replace("%%171", "D");
                        txt = txt.Replace("%%172", "D");
                        txt = txt.Replace("%%173", "D");
                        // Each character is taken as 0.87 times height times width factor. With
                        // height 2.5, width factor 1 and radius 50, that is 2.175 per character,
                        // 0.0435 rad each, so "ABCD" covers 0.174 rad.
                        double len1 = 0.87 * txtHgt * (txtWF);
                        double len2 = len1 / rad;
                        txtAng = (System.Math.Abs(txt.Length * len2));
                    }
                }
                catch
                {
                }
            }
            return txtAng;
        }
        /// <summary>
        /// Replaces part of text with new text
        /// </summary>
        public static string smTxtRpl(string txt, string find, string replace)
        {
            int wild = 0;
            if (txt.ToLower().Contains(find.ToLower()))
            {
                if ("\\u+" == find.ToLower()) { wild = 0; wild = txt.IndexOf("\\", wild); while (wild < 0) { wild = txt.IndexOf("\\", wild); } }
                txt = Regex.Replace(txt, Regex.Escape(find), replace.Replace("$", "$$"), RegexOptions.IgnoreCase);
            }
            return txt;
        }
    }
}
