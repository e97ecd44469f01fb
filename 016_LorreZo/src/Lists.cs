using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;


namespace LorreZo
{
    /// <summary>
    /// Lookups against the active document's database. Each method opens its own transaction, so an
    /// active document must exist.
    /// </summary>
    public class SMLists
    {
        public class NameComparer : IComparer
        {
            /// <summary>
            /// Compares upper-cased copies character by character. The first differing character
            /// decides; if none differs, the shorter name sorts first. Example: "ab" vs "ABC" match
            /// for two characters, then 2 &lt; 3 gives -1.
            /// </summary>
            int IComparer.Compare(Object x, Object y)
            {

                // this makes the sort case insensitive
                char[] x1 = ((string)x).ToUpper().ToCharArray();
                char[] y1 = ((string)y).ToUpper().ToCharArray();

                int length = x1.Length;
                if (y1.Length < length)
                    length = y1.Length;

                int i = 0;
                int j = 0;

                length--;  // length is total number of character, but since strings start at 0, need to subtract 1

                // The characters are compared before the bound is tested. Because length is now
                // the shorter length minus one, i stops at the last shared index and never reads
                // past either array.
                while (((j = x1[i].CompareTo(y1[i])) == 0) && (i < length))
                    i++;

                if (j == 0)  // both strings were equal up to the end of one of them 
                {
                    j = x1.Length.CompareTo(y1.Length); // then return by comparing their lengths, shorter goes first (less than)
                }

                return j;
            }
        }

        // Gets all block names
        public static ArrayList GetBlockNames(bool includeXREF, bool onlyXREF)
        {
            Database db =  Application.DocumentManager.MdiActiveDocument.Database;

            ArrayList blocks = new ArrayList();

            using ( Transaction tr = db.TransactionManager.StartTransaction() )
            {
                // Get the block table from the drawing
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                foreach (ObjectId btrId in bt)
                {
                    // Get the block table record
                    BlockTableRecord btr = (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead);

                    if (!btr.IsErased)
                    {
                        // includeXREF false drops xrefs, and onlyXREF true keeps only xrefs.
                        // onlyXREF true with includeXREF false yields an empty list.
                        if ((includeXREF || !btr.IsFromExternalReference) && (!onlyXREF || btr.IsFromExternalReference))
                            blocks.Add(btr.Name);
                    }
                }



                blocks.Sort(new NameComparer());

                // Nothing was changed, so the transaction is abandoned rather than committed.
                tr.Abort();
            }

            return blocks;
        }

        // Gets all textstyle names
        public static ArrayList GetTextStyleNames()
        {
            Database db =  Application.DocumentManager.MdiActiveDocument.Database;

            ArrayList styles = new ArrayList();

            using ( Transaction tr = db.TransactionManager.StartTransaction() )
            {
                // Get the textstyle table 
                TextStyleTable st = (TextStyleTable)tr.GetObject(
                                 db.TextStyleTableId, OpenMode.ForRead);

                foreach (ObjectId stId in st)
                {
                    // Get the TextStyle table record
                    TextStyleTableRecord str =
                                        (TextStyleTableRecord)tr.GetObject(stId, OpenMode.ForRead);

                    if (!str.IsErased)
                    {
                        // Records with an empty name are left out of the list.
                        if ("" != str.Name)
                        {
                            styles.Add(str.Name);
                        }
                    }
                }

                styles.Sort(new NameComparer());

                tr.Abort();
            }

            return styles;
        }



        // Gets all tablestyle names
        public static ArrayList GetTableStyleNames()
        {
            Database db =  Application.DocumentManager.MdiActiveDocument.Database;

            ArrayList styles = new ArrayList();

            using ( Transaction tr = db.TransactionManager.StartTransaction() )
            {
                // Get the tablestyle dictionary 
                DBDictionary st = (DBDictionary)tr.GetObject(
                                 db.TableStyleDictionaryId, OpenMode.ForRead);

                foreach (DBDictionaryEntry stE in st)
                {
                    styles.Add(stE.Key);
                }

                styles.Sort(new NameComparer());

                tr.Abort();
            }

            return styles;
        }

        // Gets all linetype names
        public static ArrayList GetLinetypeNames()
        {
            Database db =  Application.DocumentManager.MdiActiveDocument.Database;

            ArrayList styles = new ArrayList();

            using ( Transaction tr = db.TransactionManager.StartTransaction() )
            {
                // Get the linetype table
                LinetypeTable lt = (LinetypeTable)tr.GetObject(
                                 db.LinetypeTableId, OpenMode.ForRead);

                foreach (ObjectId ltId in lt)
                {
                    // Get the linetype table record

                    LinetypeTableRecord ltr =
                                        (LinetypeTableRecord)tr.GetObject(ltId, OpenMode.ForRead);

                    if (!ltr.IsErased)
                    {
                        styles.Add(ltr.Name);
                    }
                }

                styles.Sort(new NameComparer());

                tr.Abort();
            }

            return styles;
        }


        // Finds all thawed layers
        public static ArrayList GetThawedLayerNames()
        {
            // Off layers are kept; only frozen ones are dropped.
            return SMLists.GetLayerNames(true, false);
        }

        // Returns a corrected layer name
        public static string ValidateLayerName(string layerName, bool includeOff, bool includeFrozen)
        {
            string result = layerName;
            ArrayList layers = SMLists.GetLayerNames(includeOff, includeFrozen);

            // The match is exact and case-sensitive, since ArrayList.Contains compares with
            // Equals.
            if (!layers.Contains(layerName))
            {
                // Falls back to the first name in sorted order when "0" is not among the filtered
                // layers. Otherwise, and for an empty list, "0" is returned, even if it was
                // filtered out.
                if (!layers.Contains("0") && layers.Count > 0)
                    result = (string)layers[0];
                else
                    result = "0";  // forced
            }

            return result;
        }

        // Gets all layer names with toggles for off and frozen
        public static ArrayList GetLayerNames(bool includeOff, bool includeFrozen)
        {
            Database db =  Application.DocumentManager.MdiActiveDocument.Database;

            ArrayList layers = new ArrayList();

            using ( Transaction tr = db.TransactionManager.StartTransaction() )
            {
                // Get the layer table from the drawing
                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);

                foreach (ObjectId ltrId in lt)
                {
                    // Get the layer table record
                    LayerTableRecord ltr =
                                        (LayerTableRecord)tr.GetObject(ltrId, OpenMode.ForRead);

                    if (!ltr.IsErased)
                    {
                        // Erased layers are always skipped. Off and frozen layers are kept only
                        // when their flag is true.
                        if ((includeOff || !ltr.IsOff) && (includeFrozen || !ltr.IsFrozen))
                            layers.Add(ltr.Name);
                    }
                }



                layers.Sort(new NameComparer());

                tr.Abort();
            }

            return layers;
        }

        // Gets an object id from a layer name
        public static ObjectId GetLayerId(string layerName)
        {

            ObjectId ltrId = ObjectId.Null;

            Database db =  Application.DocumentManager.MdiActiveDocument.Database;

            using ( Transaction tr = db.TransactionManager.StartTransaction() )
            {
                // Get the layer table from the drawing
                LayerTable lt = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);

                // A missing layer is created here, so this call can change the drawing.
                if (lt.Has(layerName))
                {
                    ltrId = lt[layerName];
                }
                else
                {
                    // create the layer 
                    LayerTableRecord ltr = new LayerTableRecord();
                    ltr.Name = layerName;

                    // The table was opened for read and must be upgraded before Add.
                    lt.UpgradeOpen();

                    ltrId = lt.Add(ltr);

                    // Registers the new record with the transaction, so it is kept or discarded
                    // along with it.
                    tr.AddNewlyCreatedDBObject(ltr, true);
                }

                // The commit is what keeps a layer created above.
                tr.Commit();
            }

            return ltrId;

        }

        // Gets an object id from a block name
        public static ObjectId GetBlockId(string blockName)
        {

            ObjectId btrId = ObjectId.Null;

            Database db =  Application.DocumentManager.MdiActiveDocument.Database;

            using ( Transaction tr = db.TransactionManager.StartTransaction() )
            {
                // Get the block table from the drawing
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

                // When the name is absent the result stays ObjectId.Null, and callers must check
                // for it.
                if (bt.Has(blockName))
                {
                    btrId = bt[blockName];
                }
                else
                {
                    // NOT create the block 

                }

                tr.Commit();
            }

            return btrId;

        }

        // Gets an object id from a textstyle name
        public static ObjectId GetTextStyleId(string styleName)
        {

            ObjectId stId = ObjectId.Null;

            Database db =  Application.DocumentManager.MdiActiveDocument.Database;

            using ( Transaction tr = db.TransactionManager.StartTransaction() )
            {
                // Get the TextStyle table from the drawing
                TextStyleTable st = (TextStyleTable)tr.GetObject(db.TextStyleTableId, OpenMode.ForRead);

                // When the name is absent the result stays ObjectId.Null, and callers must check
                // for it.
                if (st.Has(styleName))
                {
                    stId = st[styleName];
                }
                else
                {
                    // NOT create the textstyle 

                }

                tr.Commit();
            }

            return stId;

        }
    }
}
