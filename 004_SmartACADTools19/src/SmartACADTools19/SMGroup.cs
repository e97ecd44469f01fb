/*
 * Creates, extends and erases AutoCAD groups in the working database's group dictionary, with each
 * method running in its own transaction from AutoCADApplicationManager. smGroup adds entities to a
 * named group or builds a new one. The erase methods walk every entry in the group dictionary and,
 * when a group matches, erase each of its member entities and then the group itself. Every method
 * commits on both the normal and the catch path, so erasures made before an exception are kept,
 * and failure shows only as ObjectId.Null or the false or partial flag returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Interop;
using Autodesk.AutoCAD.Interop.Common;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using acApp = Autodesk.AutoCAD.ApplicationServices.Application;
using VellaVo.ACADTools;


namespace VellaVo.ACADTools
{
    public class SMGroup
    {
        /// <summary>
        /// A name of "*" skips both name validation and the lookup, so it always creates a new
        /// group; any other name is validated and then extended if present. Example: calling with
        /// "A" twice creates group A and then appends to it, and the second description is ignored.
        /// </summary>
        public static ObjectId smGroup(string grpName, string description, ObjectIdCollection objIds)
        {
            Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary gd = acTrans.GetObject(acCurDb.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary;
                try
                {
                    if ("*" != grpName)
                    {
                        // An invalid name makes this throw, and the catch below then returns
                        // ObjectId.Null without creating anything.
                        SymbolUtilityServices.ValidateSymbolName(grpName, false);
                    }

                    Group grp;
                    ObjectId grpOId;

                    // An existing group keeps its own description; only the entities are appended.
                    if ("*" != grpName && gd.Contains(grpName))
                    {
                        grpOId = gd.GetAt(grpName);
                        grp = acTrans.GetObject(grpOId, OpenMode.ForWrite) as Group;
                        grp.Append(objIds);
                    }
                    else
                    {
                        // The second argument makes the new group selectable.
                        grp = new Group(description, true);
                        grpOId = gd.SetAt(grpName, grp);
                        // The group is put in the dictionary and registered with the transaction
                        // before entities are inserted, so InsertAt works on a database-resident
                        // group.
                        acTrans.AddNewlyCreatedDBObject(grp, true);
                        grp.InsertAt(0, objIds);
                    }

                    acTrans.Commit();

                    return grpOId;
                }
                catch
                {
                    // The transaction is still committed here, so changes made before the
                    // exception stay in the drawing.
                    acTrans.Commit();
                    return ObjectId.Null;
                }
            }
        }

        /// <summary>
        /// Erases every group that contains objId, together with all of that group's members. If no
        /// group contains it, only objId itself is erased. Returns true when at least one group was
        /// erased, including when a later step throws.
        /// </summary>
        public static bool smEGroup(ObjectId objId)
        {
            Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
            Boolean flg = false;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary gd = acTrans.GetObject(acCurDb.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary;
                try
                {
                    DBObject lDrBObj;

                    foreach (DBDictionaryEntry entry in gd)
                    {
                        Boolean lDrFlg = false;
                        ObjectId grpOId = entry.Value;
                        Group grpDrTmp = acTrans.GetObject(grpOId, OpenMode.ForWrite) as Group;
                        ObjectId[] lDrObjIdS = grpDrTmp.GetAllEntityIds() as ObjectId[];
                        // Linear membership test; the break stops the scan at the first match.
                        foreach (ObjectId lDrObjId in lDrObjIdS)
                        {
                            if (lDrObjId == objId)
                            {
                                lDrFlg = true;
                                break;
                            }
                        }

                        if (lDrFlg)
                        {
                            foreach (ObjectId lDrObjId in lDrObjIdS)
                            {
                                lDrBObj = acTrans.GetObject(lDrObjId, OpenMode.ForWrite);
                                lDrBObj.Erase();
                            }
                            grpDrTmp.Erase();
                            flg = true;
                        }
                    }

                    // The lone object is erased only when no group claimed it, because group
                    // erasure has already removed it otherwise.
                    if (!flg)
                    {
                        DBObject lBTmp = acTrans.GetObject(objId, OpenMode.ForWrite);
                        lBTmp.Erase();
                    }
                    acTrans.Commit();
                    return flg;
                }
                catch
                {
                    acTrans.Commit();
                    return flg;
                }
            }                
        }

        /// <summary>
        /// For each id in objIds that is already erased and whose exact class is DBText, MText or
        /// BlockReference, finds the groups that still list it and erases those groups with all
        /// their remaining members. Returns true if any group was erased.
        /// </summary>
        public static bool smEGroupMask(ObjectIdCollection objIds)
        {
            Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
            List<string> maskLayer = new List<string> { "DBText", "MText", "BlockReference" };
            List<string> grpNames = new List<string> { };

            Boolean flg = false;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary gd = acTrans.GetObject(acCurDb.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary;
                try
                {
                    DBObject lDrBObj;
                    foreach (ObjectId objId in objIds)
                    {
                        // The third argument allows erased objects to be opened, which this method
                        // needs because it acts only on ids that are already erased.
                        lDrBObj = acTrans.GetObject(objId, OpenMode.ForRead, true);
                        // GetType().Name is the exact runtime class, so derived classes do not
                        // match. For example, an AttributeDefinition is a DBText subclass but its
                        // name is "AttributeDefinition".
                        string className = lDrBObj.GetType().Name;
                        if (lDrBObj.IsErased && maskLayer.Contains(className))
                        {                            
                            foreach (DBDictionaryEntry entry in gd)
                            {
                                Boolean lDrFlg = false;
                                ObjectId grpOId = entry.Value;
                                Group grpDrTmp = acTrans.GetObject(grpOId, OpenMode.ForWrite) as Group;
                                ObjectId[] lDrObjIdS = grpDrTmp.GetAllEntityIds() as ObjectId[];
                                string grpName = grpDrTmp.Name;
                                // grpNames records groups erased earlier in this call, so a later
                                // id in objIds does not revisit a group that is already gone.
                                if (!grpNames.Contains(grpName))
                                {
                                    foreach (ObjectId lDrObjId in lDrObjIdS)
                                    {
                                        if (lDrObjId == objId)
                                        {
                                            lDrFlg = true;
                                            break;
                                        }
                                    }

                                    if (lDrFlg)
                                    {
                                        foreach (ObjectId lDrObjId in lDrObjIdS)
                                        {
                                            lDrBObj = acTrans.GetObject(lDrObjId, OpenMode.ForWrite);
                                            lDrBObj.Erase();
                                        }
                                        grpDrTmp.Erase();                                        
                                        grpNames.Add(grpName);
                                        flg = true;
                                    }
                                }                                
                            }
                        }
                    }     
               
                    acTrans.Commit();
                    return flg;
                }
                catch
                {
                    acTrans.Commit();
                    return flg;
                }
            }
        }

        /// <summary>
        /// Erases every group whose members are all Wipeout, Hatch or AttributeReference, along
        /// with those members. Returns true if any group was erased.
        /// </summary>
        public static bool smEGroupMask()
        {
            Database acCurDb = AutoCADApplicationManager.WorkingDatabase;
            List<string> maskLayer = new List<string> { "Wipeout", "Hatch", "AttributeReference" };

            Boolean flg = false;
            using (Autodesk.AutoCAD.DatabaseServices.Transaction acTrans = AutoCADApplicationManager.StartTransaction())
            {
                DBDictionary gd = acTrans.GetObject(acCurDb.GroupDictionaryId, OpenMode.ForWrite) as DBDictionary;
                try
                {
                    DBObject lDrBObj;

                    foreach (DBDictionaryEntry entry in gd)
                    {
                        // Starts true and is cleared by the first member of another class. A group
                        // with no members therefore keeps true and is erased on its own.
                        Boolean lDrFlg = true;
                        ObjectId grpOId = entry.Value;
                        Group grpDrTmp = acTrans.GetObject(grpOId, OpenMode.ForWrite) as Group;
                        ObjectId[] lDrObjIdS = grpDrTmp.GetAllEntityIds() as ObjectId[];
                        string grpName = grpDrTmp.Name;
                        foreach (ObjectId lDrObjId in lDrObjIdS)
                        {
                            lDrBObj = acTrans.GetObject(lDrObjId, OpenMode.ForRead);
                            string className = lDrBObj.GetType().Name;
                            if (!maskLayer.Contains(className))
                            {
                                lDrFlg = false;
                                break;
                            }                            
                        }
                        if (lDrFlg)
                        {
                            foreach (ObjectId lDrObjId in lDrObjIdS)
                            {
                                lDrBObj = acTrans.GetObject(lDrObjId, OpenMode.ForWrite);
                                lDrBObj.Erase();
                            }
                            grpDrTmp.Erase();
                            flg = true;
                        }
                    }

                    acTrans.Commit();
                    return flg;
                }
                catch
                {
                    acTrans.Commit();
                    return flg;
                }
            }
        }
    }
}
