/*
 * Collects names and object ids from the symbol tables and the table style dictionary of
 * AutoCADApplicationManager.WorkingDatabase. Each call opens its own transaction through
 * AutoCADApplicationManager.StartTransaction and disposes it before returning. The name getters
 * only read: they open records ForRead, skip erased records where they open them, sort the names
 * and abort the transaction. GetThawedLayerNames and ValidateLayerName both go through
 * GetLayerNames, so they share its off/frozen filters and its NameComparer order. GetLayerId is
 * the only writer: it creates a missing layer and commits.
 */
namespace VellaVo.ACADTools
{
    #region using directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.EditorInput;
    using Autodesk.AutoCAD.Geometry;

    #endregion

    public class SMLists
    {
        /// <summary>
        /// Orders strings without regard to case by comparing their upper-cased characters one at a
        /// time by code value. When the shared prefix is equal, the shorter string sorts first.
        /// Both arguments are cast to string without a check.
        /// </summary>
        public class NameComparer : System.Collections.IComparer
        {
            #region IComparer Members

            int IComparer.Compare(Object x, Object y)
            {
                char[] str1 = ((string)x).ToUpper().ToCharArray();
                char[] str2 = ((string)y).ToUpper().ToCharArray();
    
                int min = str1.Length;
    
                if (str2.Length < min)
                    min = str2.Length;
                
                int i = 0;
                int retval = 0;
                
                // Each pass compares position i and stops at the first difference or after
                // position min - 1, the last position both strings have. Example: "Abc" and "abcd"
                // become "ABC" and "ABCD", min is 3, and positions 0 to 2 all match, so retval is
                // still 0 when the loop ends.
                while (((retval = str1[i].CompareTo(str2[i])) == 0) && (i < min - 1))
                {
                    i++;
                }
    
                if (retval == 0)
                {
                    // When the prefix is equal, length decides. In the example, 3 against 4 gives
                    // -1, so "Abc" sorts before "abcd".
                    retval = str1.Length.CompareTo(str2.Length);
                }
                
                return retval;
            }
            #endregion
        }
        // return a sorted array list of block table record names
        // contained in the WorkingDatabase
        public static ArrayList GetBlockNames(bool includeXREF, bool onlyXREF)
        {
          ArrayList retVal = new ArrayList();
        
          Database tDB = AutoCADApplicationManager.WorkingDatabase;
        
          using (Transaction tTr = AutoCADApplicationManager.StartTransaction())
          {
            BlockTable tBT = (BlockTable)tTr.GetObject(tDB.BlockTableId, OpenMode.ForRead);
        
            foreach ( ObjectId tBTRId in tBT )
            {
              BlockTableRecord tBTR = (BlockTableRecord)tTr.GetObject(tBTRId, OpenMode.ForRead);
        
              if(! tBTR.IsErased )
              {
                // The two flags give these outcomes. Both false keeps only non-xref blocks.
                // includeXREF alone keeps every block. Both true keeps only xrefs. onlyXREF with
                // includeXREF false lets no record through, because it asks for xref and non-xref
                // at once.
                if((includeXREF || !tBTR.IsFromExternalReference) && (!onlyXREF || tBTR.IsFromExternalReference))
                  retVal.Add(tBTR.Name);
              }
            }
            retVal.Sort(new NameComparer());
        
            // Only reads were made, so aborting ends the transaction without writing anything
            // back; the using block then disposes it.
            tTr.Abort();
          }
        
          return retVal;
        }

        public static List<string> GetTextStyleNames()
        {
          List<string> retVal = new List<string>();
        
          Database tDB = AutoCADApplicationManager.WorkingDatabase;
        
          using (Transaction tTr = AutoCADApplicationManager.StartTransaction())
          {
            TextStyleTable tBT = (TextStyleTable)tTr.GetObject(tDB.TextStyleTableId, OpenMode.ForRead);
        
            foreach ( ObjectId tBTRId in tBT )
            {
              TextStyleTableRecord tBTR = (TextStyleTableRecord)tTr.GetObject(tBTRId, OpenMode.ForRead);
        
              if(! tBTR.IsErased )
              {
                // Records whose Name is empty are left out of the list.
                if ("" != tBTR.Name)
                {
                  retVal.Add(tBTR.Name);
                }
              }
            }
            // Uses the default string comparer rather than NameComparer, so the order can differ
            // from GetBlockNames and GetLayerNames for the same names.
            retVal.Sort();
        
            tTr.Abort();
          }
        
          return retVal;
        }

        public static List<string> GetTableStyleNames()
        {
          List<string> retVal = new List<string>();
        
          Database tDB = AutoCADApplicationManager.WorkingDatabase;
        
          using (Transaction tTr = AutoCADApplicationManager.StartTransaction())
          {
            DBDictionary tBT = (DBDictionary)tTr.GetObject(tDB.TableStyleDictionaryId, OpenMode.ForRead);
        
            // Entries are listed by key without opening the style objects, so no erased check is
            // made here.
            foreach ( DBDictionaryEntry tBTRId in tBT )
            {
                retVal.Add(tBTRId.Key);
            }
            retVal.Sort();
        
            tTr.Abort();
          }
        
          return retVal;
        }

        // return a sorted array list of linetype table record names
        // contained in the WorkingDatabase
        public static ArrayList GetLinetypeNames()
        {
          ArrayList retVal = new ArrayList();
        
          Database tDB = AutoCADApplicationManager.WorkingDatabase;
        
          using (Transaction tTr = AutoCADApplicationManager.StartTransaction())
          {
            LinetypeTable tBT = (LinetypeTable)tTr.GetObject(tDB.LinetypeTableId, OpenMode.ForRead);
        
            foreach ( ObjectId tBTRId in tBT )
            {
              LinetypeTableRecord tBTR = (LinetypeTableRecord)tTr.GetObject(tBTRId, OpenMode.ForRead);
        
              if(! tBTR.IsErased )
              {
                retVal.Add(tBTR.Name);
              }
            }
            retVal.Sort(new NameComparer());
        
            tTr.Abort();
          }
        
          return retVal;
        }

        public static ArrayList GetThawedLayerNames()
        {
          // Keeps layers that are off and drops frozen ones.
          return (GetLayerNames(true, false));
        }
        
        /// <summary>
        /// Returns layerName when it is among the layers that pass the includeOff/includeFrozen
        /// filters. Otherwise it returns "0", or the first name in sorted order when "0" is
        /// filtered out. Example: "Walls" is frozen and includeFrozen is false; "0" is frozen too
        /// and "A" is thawed; the result is "A". An empty filtered list yields "0".
        /// </summary>
        public static string ValidateLayerName(string layerName, bool includeOff, bool includeFrozen)
        {
          string validateLayerName = layerName;
          ArrayList layerNames = GetLayerNames(includeOff, includeFrozen);
          
          // ArrayList.Contains uses string equality, which is case-sensitive. A name that differs
          // from a listed name only in case therefore counts as absent.
          if (! layerNames.Contains(layerName))
          {
            if (! layerNames.Contains("0") && layerNames.Count > 0)
              validateLayerName = (string)layerNames[0];
            else
              validateLayerName = "0";
          }
        
          return validateLayerName;
        }

        // return a sorted array list of layer table record names
        // contained in the WorkingDatabase
        public static ArrayList GetLayerNames(bool includeOff, bool includeFrozen)
        {
          ArrayList retVal = new ArrayList();
        
          Database tDB = AutoCADApplicationManager.WorkingDatabase;
        
          using (Transaction tTr = AutoCADApplicationManager.StartTransaction())
          {
            LayerTable tBT = (LayerTable)tTr.GetObject(tDB.LayerTableId, OpenMode.ForRead);
        
            foreach ( ObjectId tBTRId in tBT )
            {
              LayerTableRecord tBTR = (LayerTableRecord)tTr.GetObject(tBTRId, OpenMode.ForRead);
        
              if(! tBTR.IsErased )
              {
                // A layer must pass both filters. With both flags false, only layers that are on
                // and thawed remain.
                if(includeOff || ! tBTR.IsOff)
                {
                  if(includeFrozen || ! tBTR.IsFrozen)
                    retVal.Add(tBTR.Name);
                }
              }
            }
            retVal.Sort(new NameComparer());
        
            tTr.Abort();
          }
        
          return retVal;
        }
        
        /// <summary>
        /// Returns the id of the named layer, and creates the layer with default properties when
        /// the layer table lacks it.
        /// </summary>
        public static ObjectId GetLayerId(string layerName)
        {
          ObjectId retVal = ObjectId.Null;
        
          Database tDB = AutoCADApplicationManager.WorkingDatabase;
        
          using (Transaction tTr = AutoCADApplicationManager.StartTransaction())
          {
            LayerTable tBT = (LayerTable)tTr.GetObject(tDB.LayerTableId, OpenMode.ForRead);
            
            // if the layer table contains the layer, return its ObjectId
            if (tBT.Has(layerName))
            {
              retVal = tBT[layerName];
            }
            else // otherwise create the layer table entry
            {
              LayerTableRecord tBTR = new LayerTableRecord();
        
              tBTR.Name = layerName;
          
              // The table was opened ForRead; it must be upgraded to write before Add can insert
              // the new record.
              tBT.UpgradeOpen();
          
              retVal = tBT.Add(tBTR);
          
              // Registers the new record with the transaction, so the commit stores it together
              // with the table change.
              tTr.AddNewlyCreatedDBObject(tBTR, true);
            }
        
            // Commit is required here: aborting would roll back the new layer, while retVal
            // already holds its id.
            tTr.Commit();
          }
        
          return retVal;
        }
        
        /// <summary>
        /// Looks up a block by name without creating anything; returns ObjectId.Null when the name
        /// is absent.
        /// </summary>
        public static ObjectId GetBlockId(string blockName)
        {
          ObjectId retVal = ObjectId.Null;
        
          Database tDB = AutoCADApplicationManager.WorkingDatabase;
        
          using (Transaction tTr = AutoCADApplicationManager.StartTransaction())
          {
            BlockTable tBT = (BlockTable)tTr.GetObject(tDB.BlockTableId, OpenMode.ForRead);
            
            // if the block table contains the block, return its ObjectId
            if (tBT.Has(blockName))
            {
              retVal = tBT[blockName];
            }
        
            tTr.Commit();
          }
        
          return retVal;
        }
        
        /// <summary>
        /// Looks up a text style by name without creating anything; returns ObjectId.Null when the
        /// name is absent.
        /// </summary>
        public static ObjectId GetTextStyleId(string styleName)
        {
          ObjectId retVal = ObjectId.Null;
        
          Database tDB = AutoCADApplicationManager.WorkingDatabase;
        
          using (Transaction tTr = AutoCADApplicationManager.StartTransaction())
          {
            TextStyleTable tBT = (TextStyleTable)tTr.GetObject(tDB.TextStyleTableId, OpenMode.ForRead);
            
            // if the text style table contains the style, return its ObjectId
            if (tBT.Has(styleName))
            {
              retVal = tBT[styleName];
            }
        
            tTr.Commit();
          }
        
          return retVal;
        }
    }
}
