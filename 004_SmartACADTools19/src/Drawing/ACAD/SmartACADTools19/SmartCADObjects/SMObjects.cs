/*
 * Static AutoCAD helpers that find symbol-table records by name or objects by hex handle, add
 * entities, hatches and wipeouts to the working database's current space, and refit annotation
 * block references whose text has changed. Callers pass ObjectIds, entities or plain values rather
 * than an open transaction, because each public method starts its own transaction through
 * AutoCADApplicationManager. smWipeout calls addEntityToCurrentDatabase, which opens and commits
 * its own transaction while the wipeout's transaction is still open. The BlockReference overload
 * of smChgSize does the layout work. It picks a branch by dynamic block name, measures attribute
 * widths through SMText, and copies text between paired attribute sets. It then writes derived
 * distances into dynamic properties through SMBlocks, inside whatever transaction the caller has
 * open, as the ObjectId overload arranges.
 */
using System;
using System.Collections.Generic;
using Acad = Autodesk.AutoCAD.ApplicationServices.Application;
using System.Windows;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;

namespace VellaVo.ACADTools
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share nothing but the AutoCAD working
    /// database and the transactions each method opens.
    /// </summary>
    public class SMObjects
    {
        /// <summary>
        /// Returns the id of the live record called Name in the symbol table TableId. It tries a
        /// direct lookup first and scans the whole table only when that lookup lands on an erased
        /// record. It returns ObjectId.Null when Has reports no such name. The method only reads,
        /// and its transaction is disposed without a commit.
        /// </summary>
        public static ObjectId GetNonErasedTableRecordId(ObjectId TableId, string Name)
        {
            ObjectId OId = ObjectId.Null; // Return value, assume Null until found.
            using (Transaction MyTrans = TableId.Database.TransactionManager.StartTransaction())
            {
                // The false argument means the table object itself is not opened if it is erased.
                SymbolTable ThisTable = (SymbolTable)MyTrans.GetObject(TableId, OpenMode.ForRead, false);
                // First, try going right to it...
                if (true == ThisTable.Has(Name))
                {
                    // The indexer can hand back an erased record, which is why its IsErased flag
                    // is checked before this id is accepted.
                    OId = ThisTable[Name];
                    if (true == OId.IsErased)
                    {
                        OId = ObjectId.Null;
                        // The direct hit is an erased one.
                        // Enumerate entire table, filter out those that are not erased...

                        foreach (ObjectId ThisId in ThisTable)
                        {
                            // Erased ids are filtered out before GetObject, so only live records
                            // are opened and compared by name.
                            if (false == ThisId.IsErased)
                            {
                                SymbolTableRecord AnSTR = (SymbolTableRecord)MyTrans.GetObject(ThisId, OpenMode.ForRead, false);
                                // The compare ignores case, so "Layer1" matches "LAYER1". The
                                // first live match in enumeration order wins and returns straight
                                // out of the using block, which disposes the transaction.
                                if (0 == String.Compare(AnSTR.Name, Name, true))
                                {
                                    // Name matches, AND it is NOT erased -> THIS iz it!
                                    return ThisId;
                                }
                            }
                        }
                    }
                }
            }
            // Here OId is the direct hit when that record was live, or Null when the name is
            // absent or every record with that name is erased.
            return OId;
        }
        /// <summary>
        /// Appends entity to whatever space CurrentSpaceId names, registers it with the transaction
        /// and commits. It returns the new id, or ObjectId.Null when anything throws, because the
        /// empty catch discards the exception and objId keeps its initial value.
        /// </summary>
        public static ObjectId addEntityToCurrentDatabase(Entity entity)
        {
            //  Adds graphic entity objects to the current database
            ObjectId objId = ObjectId.Null;

            Database activeDb = AutoCADApplicationManager.WorkingDatabase;

            try
            {
                using (Transaction trans = AutoCADApplicationManager.StartTransaction())
                {
                    BlockTable blockTable = trans.GetObject(activeDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                    // CurrentSpaceId follows the active space, so despite the variable name the
                    // entity lands in paper space when a layout is current.
                    BlockTableRecord modelSpaceRecord = trans.GetObject(activeDb.CurrentSpaceId, OpenMode.ForWrite) as BlockTableRecord;
                    objId = modelSpaceRecord.AppendEntity(entity);
                    // AddNewlyCreatedDBObject ties the new entity to the transaction, so the
                    // commit that follows keeps it in the drawing.
                    trans.AddNewlyCreatedDBObject(entity, true);
                    trans.Commit();
                }
            }
            catch
            {
            }
            // objId is set only once AppendEntity returns, so a throw before that point leaves it
            // Null.
            return objId;
        }
        //------------->
        #region Object Type Name
        //=======================================================
        //
        public static string GetObjectTypeName(ObjectId objId)
        {
            // Returns the runtime class name of the object, such as "Line" or "BlockReference". It
            // returns an empty string when GetObject throws, because the catch leaves objInfo at
            // its initial value.
            string objInfo = "";
            using (Transaction trans = AutoCADApplicationManager.StartTransaction())  //Get access to Manager to Transaction Manager
            {
                try
                { 
                    BlockReference blkRef = trans.GetObject(objId, OpenMode.ForRead) as BlockReference;
                    DBObject obj = trans.GetObject(objId, OpenMode.ForRead);
                    // GetType().Name is the short managed class name without a namespace, the same
                    // form that smChgSize's switch compares against.
                    objInfo = obj.GetType().Name;
               }
                catch
                {}
                trans.Dispose();
            }
            return objInfo;
        }
        #endregion Object Type Name
        //-------------<
        //=================================================----->
        //
        //
        public static ObjectId GetObjectIdFromHandle(string handle)
        {
            // Looks the object up in the working database only, so a handle taken from another
            // drawing resolves against this one.
            Database dwgDb = AutoCADApplicationManager.WorkingDatabase;
            Handle newHandle;
            long Handleint;
            // The handle text is parsed as hexadecimal, so "1A3" becomes 419. Text that is not hex
            // throws from Convert.ToInt64, and nothing here catches it.
            Handleint = Convert.ToInt64(handle, 16);
            newHandle = new Handle(Handleint);
            // The false argument asks GetObjectId not to create an entry for a handle it does not
            // find.
            ObjectId objId = dwgDb.GetObjectId(false, newHandle, 0);
            return objId;     
        }
        //=================================================<-----
        //
        //
        public static void smChgSize(ObjectId objId)
        {
            // Opens the object for write and passes it to the refitting overload only when its
            // class name is exactly BlockReference; every other type is left as it is. Any
            // exception is swallowed and the transaction is still committed, so edits made before
            // the throw are kept.
            using (Transaction trans = AutoCADApplicationManager.StartTransaction())  //Get access to Manager to Transaction Manager
            {
                try
                {
                    DBObject obj = trans.GetObject(objId, OpenMode.ForWrite);
                    string objInfo;
                    // Comparing the exact short class name means a subclass of BlockReference,
                    // such as MInsertBlock, falls to the default case.
                    switch (objInfo = obj.GetType().Name)
                    {
                        case "BlockReference":
                            BlockReference blkRef = obj as BlockReference;
                            // The static type of blkRef is BlockReference, so overload resolution
                            // picks the other smChgSize here and this is not a self-call.
                            smChgSize(blkRef);
                            break;            
                        default:
                            break;
                    }
                }
        	    catch{}
                trans.Commit();
            }
        }
        /// <summary>
        /// Refits one annotation block reference in place, choosing a branch by its dynamic block
        /// name: exact members of the four lists, or the exact names P-LABEL and P-LABEL-VC. Any
        /// other name leaves the block untouched. The method opens nothing itself, so blkRef must
        /// already be open for write in the caller's transaction.
        /// </summary>
        public static void smChgSize(BlockReference blkRef)
        {
            ResultBuffer resBuf = new ResultBuffer();
            string blkName = "";
            // These name lists drive the branch choice through List.Contains, which matches whole
            // strings and is case-sensitive.
            List<string> lstDMGrade = new List<string>(new string[8] { "D-C1", "D-S1", "D-T1", "D-H1", "D-KH1", "D-D1", "D-O1", "D-SPC" });
            List<string> lstDMPPipe = new List<string>(new string[2] { "P-LABEL-U", "P-LABEL-D" });
            List<string> lstPipeElv = new List<string>(new string[2] { "L-ELEV1", "G-LABEL1" });
            List<string> lstCBElv = new List<string>(new string[4] { "G-LABEL", "G-LABEL-X", "G-LABEL-CX", "PV-LABEL-X" });
            // The branch is chosen from the name SMBlocks.DynBlkName returns, not from
            // blkRef.Name.
            blkName = SMBlocks.DynBlkName(blkRef);
            //
            if (lstDMGrade.Contains(blkName))
            {
                // Attributes are addressed by their position number. A null result here skips the
                // branch and leaves the block unchanged.
                DBText attRef1 = SMBlocks.GetBlkAtt(blkRef, 1);
                if (attRef1 != null)
                {
                    double dblTxtHeight;
                    string txtVal;
                    Scale3d scl3d;
                    dblTxtHeight = attRef1.Height;
                    txtVal = SMText.smGetTxt(attRef1.ObjectId);
                    // The scale comes from SMBlocks.InsScl, given the attribute's current text and
                    // height.
                    scl3d = SMBlocks.InsScl(txtVal, dblTxtHeight);
                    blkRef.ScaleFactors = scl3d;
                    // The height captured before ScaleFactors was set is written back, so the
                    // attribute ends with the height it had before the rescale.
                    attRef1.Height = dblTxtHeight;
                }
            }
            else if (lstDMPPipe.Contains(blkName))
            {
                DBText attRef1 = SMBlocks.GetBlkAtt(blkRef, 1);
                DBText attRef2 = SMBlocks.GetBlkAtt(blkRef, 2);
                double dblDist1;
                double dblDist2;
                double dblDist;
                double dblTxtHeight;
                dblDist1 = SMText.txtLength(attRef1);
                dblDist2 = SMText.txtLength(attRef2);
                dblTxtHeight = attRef1.Height;
                // The wider of the two texts sets the length, and half the first attribute's
                // height is added as a pad.
                dblDist = SMMath.smMax(new double[2] { dblDist1, dblDist2 });
                double dblLineDist = 0.5 * dblTxtHeight;
                //----
                if (dblDist != 0 && dblLineDist != 0)
                {
                    // For example, widths of 3.2 and 4.0 with a height of 0.8 give DistanceEP =
                    // 4.0 + 0.4 = 4.4. When either the width or the pad is exactly zero, the
                    // property keeps its old value.
                    SMBlocks.DynBlkUpdate(blkRef, "DistanceEP", dblDist + dblLineDist);
                }
            }
            else if (blkName == "P-LABEL")
            {
                // Attributes 1-4 form the up set and 5-8 the down set. The set shown by the
                // current visibility state is measured, and its text is copied into the other set,
                // so both states carry the same values.
                DBText attRef1 = SMBlocks.GetBlkAtt(blkRef, 1);
                DBText attRef2 = SMBlocks.GetBlkAtt(blkRef, 2);
                DBText attRef3 = SMBlocks.GetBlkAtt(blkRef, 3);
                DBText attRef4 = SMBlocks.GetBlkAtt(blkRef, 4);
                DBText attRefD1 = SMBlocks.GetBlkAtt(blkRef, 5);
                DBText attRefD2 = SMBlocks.GetBlkAtt(blkRef, 6);
                DBText attRefD3 = SMBlocks.GetBlkAtt(blkRef, 7);
                DBText attRefD4 = SMBlocks.GetBlkAtt(blkRef, 8);
                string visibility = SMBlocks.DynBlkGetVisName(blkRef);
                double dblDist1 = 0, dblDist2 = 0;
                double dblTxtHeight = attRef1.Height;
                // "Up" is tested before "Down", so a state name containing both is treated as Up.
                // A name containing neither leaves both distances at zero, and nothing changes.
                if (visibility.Contains("Up"))
                {
                    double dlblDist1, dlblDist2, dlblDist3, dlblDist4;
                    dlblDist1 = SMText.txtLength(attRef1);
                    dlblDist2 = SMText.txtLength(attRef2);
                    dlblDist3 = SMText.txtLength(attRef3);
                    dlblDist4 = SMText.txtLength(attRef4);
                    dblDist1 = SMMath.smMax(new double[4] { dlblDist1, dlblDist2, dlblDist3, dlblDist4 });
                    dblDist2 = 0.5 * dblTxtHeight;
                    attRefD1.TextString = attRef1.TextString;
                    attRefD2.TextString = attRef2.TextString;
                    attRefD3.TextString = attRef3.TextString;
                    attRefD4.TextString = attRef4.TextString;
                }
                else if (visibility.Contains("Down"))
                {
                    double dlblDist1, dlblDist2, dlblDist3, dlblDist4;
                    dlblDist1 = SMText.txtLength(attRefD1);
                    dlblDist2 = SMText.txtLength(attRefD2);
                    dlblDist3 = SMText.txtLength(attRefD3);
                    dlblDist4 = SMText.txtLength(attRefD4);
                    dblDist1 = SMMath.smMax(new double[4] { dlblDist1, dlblDist2, dlblDist3, dlblDist4 });
                    dblDist2 = 0.5 * dblTxtHeight;
                    attRef1.TextString = attRefD1.TextString;
                    attRef2.TextString = attRefD2.TextString;
                    attRef3.TextString = attRefD3.TextString;
                    attRef4.TextString = attRefD4.TextString;
                }
                if (dblDist1 != 0 && dblDist2 != 0)
                {
                    // Both the up distance property and the down one get the same value, so either
                    // state is sized to the text just measured.
                    SMBlocks.DynBlkUpdate(blkRef, "DistanceEP", dblDist1 + dblDist2);
                    SMBlocks.DynBlkUpdate(blkRef, "DistanceEPD", dblDist1 + dblDist2);
                }
            }
            else if (blkName == "P-LABEL-VC")
            {
                // lstDyn collects property updates that are written in one DynBlkUpdate call near
                // the end. Entries added in the Up or Down branch are written only if the final
                // guard passes.
                List<SMBlocks.dynValue> lstDyn = new List<SMBlocks.dynValue>();
                string dimPostText = "";
                string unitType = SMSetup.GetUnitType();
                // Only the exact string "Feet" selects the feet suffix; any other unit type gets
                // the meters suffix.
                if ("Feet" == unitType)
                {
                    dimPostText = SMSetup.GetDimPostFeet();
                }
                else
                {
                    dimPostText = SMSetup.GetDimPostMeters();
                }
                // Attributes 1-26 are addressed by position: four up labels, four down labels
                // (5-8), then the T, X, Z, P and PT groups and a title. The branches pair them
                // off: 1-4 with 5-8, T with X, Z2-Z4 with P3, PT1 and PT2, and P1 with Title.
                DBText attRef1 = SMBlocks.GetBlkAtt(blkRef, 1);
                DBText attRef2 = SMBlocks.GetBlkAtt(blkRef, 2);
                DBText attRef3 = SMBlocks.GetBlkAtt(blkRef, 3);
                DBText attRef4 = SMBlocks.GetBlkAtt(blkRef, 4);
                DBText attRefD1 = SMBlocks.GetBlkAtt(blkRef, 5);
                DBText attRefD2 = SMBlocks.GetBlkAtt(blkRef, 6);
                DBText attRefD3 = SMBlocks.GetBlkAtt(blkRef, 7);
                DBText attRefD4 = SMBlocks.GetBlkAtt(blkRef, 8);
                DBText attRefT1 = SMBlocks.GetBlkAtt(blkRef, 9);
                DBText attRefT2 = SMBlocks.GetBlkAtt(blkRef, 10);
                DBText attRefT3 = SMBlocks.GetBlkAtt(blkRef, 11);
                DBText attRefT4 = SMBlocks.GetBlkAtt(blkRef, 12);
                DBText attRefX1 = SMBlocks.GetBlkAtt(blkRef, 13);
                DBText attRefX2 = SMBlocks.GetBlkAtt(blkRef, 14);
                DBText attRefX3 = SMBlocks.GetBlkAtt(blkRef, 15);
                DBText attRefX4 = SMBlocks.GetBlkAtt(blkRef, 16);
                DBText attRefZ1 = SMBlocks.GetBlkAtt(blkRef, 17);
                DBText attRefZ2 = SMBlocks.GetBlkAtt(blkRef, 18);
                DBText attRefZ3 = SMBlocks.GetBlkAtt(blkRef, 19);
                DBText attRefZ4 = SMBlocks.GetBlkAtt(blkRef, 20);
                DBText attRefP1 = SMBlocks.GetBlkAtt(blkRef, 21);                
                DBText attRefP2 = SMBlocks.GetBlkAtt(blkRef, 22);
                DBText attRefP3 = SMBlocks.GetBlkAtt(blkRef, 23);
                DBText attRefPT1 = SMBlocks.GetBlkAtt(blkRef, 24);                
                DBText attRefPT2 = SMBlocks.GetBlkAtt(blkRef, 25);
                DBText attRefTitle = SMBlocks.GetBlkAtt(blkRef, 26);
                // The text height comes from T1, while the pad is 0.7 times attribute 1's height;
                // a height of 1.0 gives a pad of 0.7.
                double dblTxtHeight = attRefT1.Height;
                double dblDist1 = 0;
                double dblPtDist2 = 0;
                double dblPad = 0.7 * attRef1.Height;
                double dbPt1 = 0, dbPt2 = 0, dbPt3 = 0;
                double dbPt1X = 0, dbPt2X = 0, dbPt3X = 0, dbPt4X = 0, dbLblX = 0;
                double dbLbl = 0, dbLdr = 0, dbEnd = 0, dbEndMid = 0;
                // Point_Rt X becomes the number printed in the VC text. It is rounded to six
                // places so floating noise such as 100.0000000001 becomes 100 and passes the
                // whole-number test later.
                double dbPointX = (double)SMBlocks.DynBlkGet(blkRef, "Point_Rt X");
                dbPointX = SMMath.Round(dbPointX, 6);
                double dbPointY = (double)SMBlocks.DynBlkGet(blkRef, "Point_Rt Y");
                dbPointY = SMMath.Round(dbPointY, 6);
                // LUPREC is read as a short and widened to int. It supplies the decimal places
                // used when the VC value has a fraction.
                int luprex = (short)Acad.GetSystemVariable("LUPREC");
                string visibility = SMBlocks.DynBlkGetVisName(blkRef);
                if (visibility.Contains("Up"))
                {
                    double dlblDist1, dlblDist2, dlblDist3, dlblDist4;
                    dlblDist1 = SMText.txtLength(attRef1);
                    dlblDist2 = SMText.txtLength(attRef2);
                    dlblDist3 = SMText.txtLength(attRef3);
                    dlblDist4 = SMText.txtLength(attRef4);
                    dblDist1 = SMMath.smMax(new double[4] { dlblDist1, dlblDist2, dlblDist3, dlblDist4 });
                    // For example, a widest up label of 5, a pad of 0.7 and a text height of 1
                    // give 5 + 0.7 + 0.25 = 5.95 for the left end.
                    dbPt1 = dblDist1 + dblPad + 0.25 * dblTxtHeight;
                    dbEnd = dblDist1 + dblPad + 0.25 * dblTxtHeight;
                    double dlblDist5, dlblDist6, dlblDist7, dlblDist8;
                    dlblDist5 = SMText.txtLength(attRefT1);
                    dlblDist6 = SMText.txtLength(attRefT2);
                    dlblDist7 = SMText.txtLength(attRefT3);
                    dlblDist8 = SMText.txtLength(attRefT4);
                    dblPtDist2 = SMMath.smMax(new double[4] { dlblDist5, dlblDist6, dlblDist7, dlblDist8 });

                    // The right end uses the widest T label with the same padding. The same value
                    // also feeds the EPD_Text properties through dbEndMid.
                    dbPt3 = dblPtDist2 + dblPad + 0.25 * dblTxtHeight;
                    dbEndMid = dblPtDist2 + dblPad + 0.25 * dblTxtHeight;
                    
                    // By the properties they read, dbPt1X and dbPt3X hold the Y parts of the left
                    // and right angle points, while dbPt2X and dbPt4X hold the X parts.
                    dbPt1X = (double)SMBlocks.DynBlkGet(blkRef, "AnglePoint_Lt Y");
                    dbPt3X = (double)SMBlocks.DynBlkGet(blkRef, "AnglePoint_Rt Y");
                    dbPt2X = (double)SMBlocks.DynBlkGet(blkRef, "AnglePoint_Lt X");
                    dbPt4X = (double)SMBlocks.DynBlkGet(blkRef, "AnglePoint_Rt X");
                    dbLblX = (double)SMBlocks.DynBlkGet(blkRef, "Label_Up");
                    dbLdr = dbPt4X;
                    // For example, a text height of 1 and an AnglePoint_Lt X of 6 give dbPt2 = 20
                    // - 6 = 14, which is later written to both left-leader properties.
                    dbPt2 = (dblTxtHeight * 20) - dbPt2X;
                    dbLbl = (double)SMBlocks.DynBlkGet(blkRef, "Leader_Mid");

                    // The down-side left Y is the up-side value negated, mirroring it about zero.
                    lstDyn.Add(new SMBlocks.dynValue("AnglePointD_Lt Y", -dbPt1X));
                    // The right Y is mirrored about Point_Rt Y, giving 2 * PointY - RtY. A PointY
                    // of 2 and an RtY of 5 give -1.
                    lstDyn.Add(new SMBlocks.dynValue("AnglePointD_Rt Y", dbPointY - (dbPt3X - dbPointY)));
                    lstDyn.Add(new SMBlocks.dynValue("AnglePointD_Lt X", dbPt2X));
                    lstDyn.Add(new SMBlocks.dynValue("AnglePointD_Rt X", dbPt4X));
                    lstDyn.Add(new SMBlocks.dynValue("LeaderD_Mid", dbLbl));
                    //
                    attRefD1.TextString = attRef1.TextString;
                    // Copying each up-side text into its down-side partner keeps the hidden state
                    // matched to the shown one.
                    attRefD2.TextString = attRef2.TextString;
                    attRefD3.TextString = attRef3.TextString;
                    attRefD4.TextString = attRef4.TextString;
                    attRefX1.TextString = attRefT1.TextString;
                    attRefX2.TextString = attRefT2.TextString;
                    attRefX3.TextString = attRefT3.TextString;
                    attRefX4.TextString = attRefT4.TextString;
                    attRefP3.TextString = attRefZ2.TextString;
                    attRefPT1.TextString = attRefZ3.TextString;
                    attRefPT2.TextString = attRefZ4.TextString;
                    attRefTitle.TextString = attRefP1.TextString;
                    // If the stored label position already reaches the end the visibility needs
                    // (right end plus its Y, or left end plus its Y), the label stays. Otherwise
                    // it is pushed out to that value. "Right" is tested before "Left", and a name
                    // with neither uses the larger of the two.
                    if (visibility.Contains("Right") && dbPt3 + dbPt3X <= dbLblX )
                    {
                        //No
                    }
                    else if (visibility.Contains("Left") && dbPt1 + dbPt1X <= dbLblX)
                    {
                        //No
                    }
                    else
                    {
                        //Right + small value
                        //Left - small value
                        if (visibility.Contains("Right") && dbLblX < dbPt3 + dbPt3X)
                        {
                            // For example, dbPt3 = 5.95, dbPt3X = 2 and a Label_Up of 7 give a
                            // required position of 7.95, so the label moves to 7.95.
                            dbLblX = dbPt3 + dbPt3X;
                        }
                        else if (visibility.Contains("Left") && dbLblX < dbPt1 + dbPt1X)
                        {
                            dbLblX = dbPt1 + dbPt1X;
                        }
                        else
                        {
                            //Set it the bigger of the pts
                            if (dbLblX < SMMath.smMax(new double[2] { dbPt1 + dbPt1X, dbPt3 + dbPt3X }))
                            {
                                dbLblX = SMMath.smMax(new double[2] { dbPt1 + dbPt1X, dbPt3 + dbPt3X });
                            }
                        }
                    }
                    // The ends are recomputed back from the final label position, so each end plus
                    // its Y equals it. A label of 7.95 with dbPt1X = 1 gives an EP_Lt of 6.95.
                    dbPt1 = dbLblX - dbPt1X;
                    dbPt3 = dbLblX - dbPt3X;
                }
                else if (visibility.Contains("Down"))
                {
                    // The Down branch mirrors the Up branch using the 5-8 and X attributes, with
                    // the Y terms subtracted rather than added.
                    double dlblDist1, dlblDist2, dlblDist3, dlblDist4;
                    dlblDist1 = SMText.txtLength(attRefD1);
                    dlblDist2 = SMText.txtLength(attRefD2);
                    dlblDist3 = SMText.txtLength(attRefD3);
                    dlblDist4 = SMText.txtLength(attRefD4);
                    dblDist1 = SMMath.smMax(new double[4] { dlblDist1, dlblDist2, dlblDist3, dlblDist4 });
                    dbPt1 = dblDist1 + dblPad + 0.25 * dblTxtHeight;
                    dbEnd = dblDist1 + (dblTxtHeight * 0.25) * 2;
                    double dlblDist5, dlblDist6, dlblDist7, dlblDist8;
                    dlblDist5 = SMText.txtLength(attRefX1);
                    dlblDist6 = SMText.txtLength(attRefX2);
                    dlblDist7 = SMText.txtLength(attRefX3);
                    dlblDist8 = SMText.txtLength(attRefX4);
                    dblPtDist2 = SMMath.smMax(new double[4] { dlblDist5, dlblDist6, dlblDist7, dlblDist8 });
                    dbPt3 = dblPtDist2 + dblPad + 0.25 * dblTxtHeight;
                    // Unlike the Up branch, the text offset here adds twice a quarter height with
                    // no pad. A width of 4 and a height of 1 give 4.5.
                    dbEndMid = dblPtDist2 + (dblTxtHeight * 0.25) * 2;
                    // AnglePoint_Lt - Y value
                    // AnglePoint_Rt - Y-Center value
                    dbPt1X = (double)SMBlocks.DynBlkGet(blkRef, "AnglePointD_Lt Y");
                    // These values are read from the down-side properties and copied, mirrored,
                    // onto the up-side properties.
                    dbPt3X = (double)SMBlocks.DynBlkGet(blkRef, "AnglePointD_Rt Y");
                    dbPt2X = (double)SMBlocks.DynBlkGet(blkRef, "AnglePointD_Lt X");
                    dbPt4X = (double)SMBlocks.DynBlkGet(blkRef, "AnglePointD_Rt X");
                    dbLblX = (double)SMBlocks.DynBlkGet(blkRef, "Label_Dn");
                    dbLdr = dbPt4X;
                    dbPt2 = (dblTxtHeight * 20) - dbPt2X;
                    dbLbl = (double)SMBlocks.DynBlkGet(blkRef, "LeaderD_Mid");

                    lstDyn.Add(new SMBlocks.dynValue("AnglePoint_Lt Y", -dbPt1X));
                    lstDyn.Add(new SMBlocks.dynValue("AnglePoint_Rt Y", dbPointY - (dbPt3X - dbPointY)));
                    lstDyn.Add(new SMBlocks.dynValue("AnglePoint_Lt X", dbPt2X));
                    lstDyn.Add(new SMBlocks.dynValue("AnglePoint_Rt X", dbPt4X));
                    lstDyn.Add(new SMBlocks.dynValue("Leader_Mid", dbLbl));
                    //
                    attRef1.TextString = attRefD1.TextString;
                    attRef2.TextString = attRefD2.TextString;
                    attRef3.TextString = attRefD3.TextString;
                    attRef4.TextString = attRefD4.TextString;
                    attRefT1.TextString = attRefX1.TextString;
                    attRefT2.TextString = attRefX2.TextString;
                    attRefT3.TextString = attRefX3.TextString;
                    attRefT4.TextString = attRefX4.TextString;
                    attRefZ2.TextString = attRefP3.TextString;
                    attRefZ3.TextString = attRefPT1.TextString;
                    attRefZ4.TextString = attRefPT2.TextString;
                    attRefP1.TextString = attRefTitle.TextString;
                    // Because the down Y terms are subtracted here and added back afterwards, each
                    // final end minus its Y equals the label position.
                    if (visibility.Contains("Right") && dbPt3 - dbPt3X <= dbLblX)
                    {
                        //No
                    }
                    else if (visibility.Contains("Left") && dbPt1 - dbPt1X <= dbLblX)
                    {
                        //None
                    }
                    else
                    {
                        //Right + small value
                        //Left - small value
                        if (visibility.Contains("Right") && dbLblX < dbPt3 - dbPt3X)
                        {
                            dbLblX = dbPt3 - dbPt3X;
                        }
                        else if (visibility.Contains("Left") && dbLblX < dbPt1 - dbPt1X)
                        {
                            dbLblX = dbPt1 - dbPt1X;
                        }
                        else
                        {
                            //Set it the bigger of the pts
                            if (dbLblX < SMMath.smMax(new double[2] { dbPt1 - dbPt1X, dbPt3 - dbPt3X }))
                            {
                                dbLblX = SMMath.smMax(new double[2] { dbPt1 - dbPt1X, dbPt3 - dbPt3X });
                            }
                        }
                    }                    
                    dbPt1 = dbLblX + dbPt1X;
                    dbPt3 = dbLblX + dbPt3X;
                }
                //
                if (dbPt1 != 0 && dbPt3 != 0 && dblPad != 0)
                {
                    // This block is reached only when the visibility matched Up or Down (otherwise
                    // both ends stay zero) and attribute 1 has a nonzero height.
                    string vcText = "";
                    // A value of 150.5 leaves a remainder of 0.5 and prints with LUPREC decimals,
                    // while 150 prints with none. A negative value such as -150.5 leaves -0.5, so
                    // it also prints with no decimals.
                    if (0 < dbPointX % 1)
                    {
                        vcText = SMString.RToS(dbPointX, 0, luprex) + dimPostText + " VC";
                    }
                    else
                    {
                        vcText = SMString.RToS(dbPointX, 0, 0) + dimPostText + " VC";
                    }
                    double dbLblRtLt = 0;
                    if (visibility.Contains("Left"))
                    {
                        // The left case averages the leader middle and the left X. A leader middle
                        // of 4 and a left X of 6 give 5.
                        dbLblRtLt = dbLbl / 2 + dbPt2X / 2;
                    }
                    else if (visibility.Contains("Right"))
                    {
                        // This is the midpoint between the leader middle and the right X. A leader
                        // middle of 4 and a right X of 10 give 7. "Left" is tested before "Right"
                        // here, the reverse of the label checks above.
                        dbLblRtLt = dbLbl + (dbPt4X - dbLbl) / 2;
                    }
                    else
                    {
                        dbLblRtLt = dbPt4X / 2 + dbPt2X / 2;
                    }
                    // Each value goes to both the up and the down property of the pair, so
                    // switching visibility keeps the same geometry.
                    lstDyn.Add(new SMBlocks.dynValue("EP_Lt", dbPt1));
                    lstDyn.Add(new SMBlocks.dynValue("EP_Rt", dbPt3));
                    lstDyn.Add(new SMBlocks.dynValue("EPD_Lt", dbPt1));
                    lstDyn.Add(new SMBlocks.dynValue("EPD_Rt", dbPt3));
                    lstDyn.Add(new SMBlocks.dynValue("EPD_Text_Lt", dbEndMid));
                    lstDyn.Add(new SMBlocks.dynValue("EPD_Text_Rt", dbEndMid));
                    lstDyn.Add(new SMBlocks.dynValue("Label_Up", dbLblX));
                    lstDyn.Add(new SMBlocks.dynValue("Label_Dn", dbLblX));
                    lstDyn.Add(new SMBlocks.dynValue("Leader_Rt", dbLdr));
                    lstDyn.Add(new SMBlocks.dynValue("LeaderD_Rt", dbLdr));
                    lstDyn.Add(new SMBlocks.dynValue("Leader_Lt", dbPt2));
                    lstDyn.Add(new SMBlocks.dynValue("LeaderD_Lt", dbPt2));
                    lstDyn.Add(new SMBlocks.dynValue("Label_RtLt", dbLblRtLt));
                    lstDyn.Add(new SMBlocks.dynValue("LabelD_RtLt", dbLblRtLt));
                    lstDyn.Add(new SMBlocks.dynValue("Label_Move", dbLblRtLt));
                    //
                    SMBlocks.DynBlkUpdate(blkRef, lstDyn);
                    // The VC text is written into Z1 and P2 after the property update.
                    attRefZ1.TextString = vcText;
                    attRefP2.TextString = vcText;
                }
            }
            else if (lstPipeElv.Contains(blkName))
            {
                // Attributes 1-2 are the normal pair and 3-4 the reverse pair. The height, and so
                // the 0.4 pad, is taken from attribute 3.
                DBText attRef1 = SMBlocks.GetBlkAtt(blkRef, 1);
                DBText attRef2 = SMBlocks.GetBlkAtt(blkRef, 2);
                DBText attRefD1 = SMBlocks.GetBlkAtt(blkRef, 3);
                DBText attRefD2 = SMBlocks.GetBlkAtt(blkRef, 4);
                //
                double dblElv1 = 0, dblElv2 = 0;
                string visibility = SMBlocks.DynBlkGetVisName(blkRef);
                double dblTxtHeight = attRefD1.Height;
                // Only the shown pair is measured and its text copied to the other pair. A state
                // name containing neither "Reverse" nor "Normal" changes nothing.
                if (visibility.Contains("Reverse"))
                {
                    double dlblElv1, dlblElv2;
                    dlblElv1 = SMText.txtLength(attRefD1);
                    dlblElv2 = SMText.txtLength(attRefD2);
                    dblElv1 = SMMath.smMax(new double[2] { dlblElv1, dlblElv2 });
                    dblElv2 = 0.4 * dblTxtHeight;

                    attRef1.TextString = attRefD1.TextString;
                    attRef2.TextString = attRefD2.TextString;
                }
                else if (visibility.Contains("Normal"))
                {
                    double dlblElv1, dlblElv2;
                    dlblElv1 = SMText.txtLength(attRef1);
                    dlblElv2 = SMText.txtLength(attRef2);
                    dblElv1 = SMMath.smMax(new double[2] { dlblElv1, dlblElv2 });
                    dblElv2 = 0.4 * dblTxtHeight;
                    attRefD1.TextString = attRef1.TextString;
                    attRefD2.TextString = attRef2.TextString;
                }
                if (dblElv1 != 0 && dblElv2 != 0)
                {
                    // For example, widths of 2.5 and 3.1 with a height of 0.5 give DistanceEP =
                    // 3.1 + 0.2 = 3.3.
                    SMBlocks.DynBlkUpdate(blkRef, "DistanceEP", dblElv1 + dblElv2);
                }
            }
            else if (lstCBElv.Contains(blkName))
            {                
                // Attributes 1-6 form the right/normal set and 7-12 the left set, paired by
                // position: 1-4 with 7-10, and 5-6 with 11-12.
                DBText attRef1 = SMBlocks.GetBlkAtt(blkRef, 1);
                DBText attRef2 = SMBlocks.GetBlkAtt(blkRef, 2);
                DBText attRef3 = SMBlocks.GetBlkAtt(blkRef, 3);
                DBText attRef4 = SMBlocks.GetBlkAtt(blkRef, 4);
                
                //Elev & Desc
                DBText attRefD1 = SMBlocks.GetBlkAtt(blkRef, 5);
                DBText attRefD2 = SMBlocks.GetBlkAtt(blkRef, 6);
                DBText attRefT1 = SMBlocks.GetBlkAtt(blkRef, 7);
                DBText attRefT2 = SMBlocks.GetBlkAtt(blkRef, 8);                                
                DBText attRefT3 = SMBlocks.GetBlkAtt(blkRef, 9);                
                DBText attRefT4 = SMBlocks.GetBlkAtt(blkRef, 10);
                DBText attRefX1 = SMBlocks.GetBlkAtt(blkRef, 11);
                DBText attRefX2 = SMBlocks.GetBlkAtt(blkRef, 12);
                //
                double dblElv1 = 0, dblElv2 = 0;
                string visibility = SMBlocks.DynBlkGetVisName(blkRef);
                double dblTxtHeight = attRef1.Height;
                // "Right" measures 1-6 and copies them into 7-12. "Left" measures 7-12 and copies
                // them back into 1-6. "Normal" only measures 1-6. They are tested in that order.
                if (visibility.Contains("Right"))
                {
                    double dlblElv1, dlblElv2, dlblElv3, dlblElv4, dlblElv5, dlblElv6;
                    dlblElv1 = SMText.txtLength(attRef1);
                    dlblElv2 = SMText.txtLength(attRef2);
                    dlblElv3 = SMText.txtLength(attRef3);
                    dlblElv4 = SMText.txtLength(attRef4);
                    dlblElv5 = SMText.txtLength(attRefD1);
                    dlblElv6 = SMText.txtLength(attRefD2);
                    dblElv1 = SMMath.smMax(new double[6] { dlblElv1, dlblElv2, dlblElv3, dlblElv4, dlblElv5, dlblElv6 });
                    dblElv2 = 0.5 * dblTxtHeight;

                    attRefT1.TextString = attRef1.TextString;
                    attRefT2.TextString = attRef2.TextString;
                    attRefT3.TextString = attRef3.TextString;
                    attRefT4.TextString = attRef4.TextString;
                    attRefX1.TextString = attRefD1.TextString;
                    attRefX2.TextString = attRefD2.TextString;
                }
                else if (visibility.Contains("Left"))
                {
                    double dlblElv1, dlblElv2, dlblElv3, dlblElv4, dlblElv5, dlblElv6;
                    dlblElv1 = SMText.txtLength(attRefT1);
                    dlblElv2 = SMText.txtLength(attRefT2);
                    dlblElv3 = SMText.txtLength(attRefT3);
                    dlblElv4 = SMText.txtLength(attRefT4);
                    dlblElv5 = SMText.txtLength(attRefX1);
                    dlblElv6 = SMText.txtLength(attRefX2);                    
                    dblElv1 = SMMath.smMax(new double[6] { dlblElv1, dlblElv2, dlblElv3, dlblElv4, dlblElv5, dlblElv6 });
                    dblElv2 = 0.5 * dblTxtHeight;
                    // In this branch each target attribute has UpgradeOpen called before its text
                    // is set, raising it to write mode.
                    attRef1.UpgradeOpen();
                    attRef1.TextString = attRefT1.TextString;
                    attRef2.UpgradeOpen();
                    attRef2.TextString = attRefT2.TextString;
                    attRef3.UpgradeOpen();
                    attRef3.TextString = attRefT3.TextString;
                    attRef4.UpgradeOpen();
                    attRef4.TextString = attRefT4.TextString;
                    attRefD1.UpgradeOpen();
                    attRefD1.TextString = attRefX1.TextString;
                    attRefD2.UpgradeOpen();
                    attRefD2.TextString = attRefX2.TextString;
                }                
                else if (visibility.Contains("Normal"))
                {
                    double dlblElv1, dlblElv2, dlblElv3, dlblElv4, dlblElv5, dlblElv6;
                    dlblElv1 = SMText.txtLength(attRef1);
                    dlblElv2 = SMText.txtLength(attRef2);
                    dlblElv3 = SMText.txtLength(attRef3);
                    dlblElv4 = SMText.txtLength(attRef4);
                    dlblElv5 = SMText.txtLength(attRefD1);
                    dlblElv6 = SMText.txtLength(attRefD2);
                    dblElv1 = SMMath.smMax(new double[6] { dlblElv1, dlblElv2, dlblElv3, dlblElv4, dlblElv5, dlblElv6 });
                    dblElv2 = 0.5 * dblTxtHeight;
                } 
                // For example, a widest text of 6 and a height of 1 give 6 + 0.5 = 6.5 for both
                // DistanceEP and DistanceEPD.
                if (dblElv1 != 0 && dblElv2 != 0)
                {
                    SMBlocks.DynBlkUpdate(blkRef, "DistanceEP", dblElv1 + dblElv2);
                    SMBlocks.DynBlkUpdate(blkRef, "DistanceEPD", dblElv1 + dblElv2);                                    
                }               
            }            
        }
        //
        //
        //=================================================================================
        //
        //
        public static ObjectId smHatch(ObjectId objId, ObjectIdCollection objIds, bool associative, bool boundary, string patternNm, double scale, double rotation, Point2d origin, ObjectId layerId, int color)
        {
            // Builds a predefined-pattern hatch in the current space, with objId as the outer loop
            // and each id in objIds as a separate inner loop. It erases the outer boundary object
            // when boundary is false, and returns the hatch id, or ObjectId.Null after any
            // failure.
            ObjectId objIdHatch = ObjectId.Null;
                        
            // Get the current database            
            Database activeDb = AutoCADApplicationManager.WorkingDatabase;

            try
            {
                // Start a transaction
                using (Transaction trans = AutoCADApplicationManager.StartTransaction())
                {
                    // Open the Block table for read
                    BlockTable blockTable = (BlockTable)trans.GetObject(activeDb.BlockTableId, OpenMode.ForRead);

                    //Open the Block table record Model space for write
                    BlockTableRecord blockTableRecord = (BlockTableRecord)trans.GetObject(activeDb.CurrentSpaceId, OpenMode.ForWrite);
                    // The edges collection is replaced for each inner loop, so every loop holds
                    // exactly one boundary object.
                    ObjectIdCollection edges = new ObjectIdCollection();

                    // Create a Hatch object and set its properties
                    Hatch habj = new Hatch();
                    // Defaults are applied first, so the explicit pattern, scale, angle, color and
                    // layer set below override them.
                    habj.SetDatabaseDefaults();
                    habj.SetHatchPattern(HatchPatternType.PreDefined, patternNm);

                    habj.PatternScale = scale;
                    habj.Origin = origin;
                    // PatternAngle is in radians, so rotation must be given in radians.
                    habj.PatternAngle = rotation;

                    // color is taken as an AutoCAD Color Index number.
                    habj.ColorIndex = color;
                    habj.LayerId = layerId;
                    // Add the new object to the block table record and the transaction
                    objIdHatch = blockTableRecord.AppendEntity(habj);
                    // The hatch is made database-resident before Associative is set and the loops
                    // are appended by id, the order those associative-loop calls work with.
                    trans.AddNewlyCreatedDBObject(habj, true);

                    // Add an associative hatch with one loop defined by the polyline.
                    // Associativity means that the hatch boundary will 
                    // update when the polyline is modified.

                    // Set the associative property to true.
                    habj.Associative = associative;
                    // Add the hatch to the same space as the polyline.
                    edges.Add(objId);

                    // Add a  boundary to the hatch
                    habj.AppendLoop(HatchLoopTypes.Outermost, edges);


                    //  Find objects for voids
                    try
                    {
                        // A null objIds means the hatch gets no holes.
                        if (objIds != null)
                        {
                            foreach (ObjectId hatchid in objIds)
                            {
                                edges = new ObjectIdCollection();
                                edges.Add(hatchid);
                                habj.AppendLoop(HatchLoopTypes.Default, edges);
                            }
                        }
                    }
                    catch (System.Exception ex)
                    {
                        // A failure while appending a hole stops any further holes from being
                        // added. The hatch keeps the loops added so far and is still evaluated and
                        // committed.
                        var message = ex.Message;
                    }

                    // Evaluation happens after every loop is in place, so the fill reflects the
                    // outer loop minus the holes.
                    habj.EvaluateHatch(true);

                    // Keep the boundary object only when asked to
                    if (!boundary) trans.GetObject(objId, OpenMode.ForWrite).Erase();

                    // Save the new object to the database
                    trans.Commit();
                }
            }
            catch (System.Exception ex)
            {
                var errMessage = ex.Message;
                // An exception before Commit leaves the transaction uncommitted when it is
                // disposed, so the hatch and any boundary erase are rolled back and Null is
                // returned.
                objIdHatch = ObjectId.Null;
                EditorUtils.Write("\nError creating Hatch. ");
            }
            return objIdHatch;
        }
        //
        //
        //=================================================================================
        //
        //
        public static ObjectId smWipeout(Point3dCollection pts3dLst, ObjectId layerId, short color)
        {
            //
            // Start a transaction
            using (Transaction trans = AutoCADApplicationManager.StartTransaction())
            {
                // Builds a closed wipeout from the X and Y of the given points on the given layer
                // and color, and returns its id, or ObjectId.Null after a caught failure.
                try
                {
                    // Convert the points to 2d
                    Point2dCollection pts2dLst = new Point2dCollection(pts3dLst.Count + 1);
                    foreach (Point3d pt in pts3dLst)
                    {
                        // A default Plane is the XY plane through the origin, so the Z value is
                        // dropped; the point (3,4,7) becomes (3,4).
                        pts2dLst.Add(pt.Convert2d(new Plane()));
                    }

                    // Normal vector
                    Vector3d vec = new Vector3d(0, 0, 1);

                    // The outline is closed by repeating the first point when the last differs, so
                    // a square given as four corners gets a fifth point. An empty collection
                    // throws here at index 0 and ends in the catch.
                    if (pts2dLst[0] != pts2dLst[pts2dLst.Count - 1])
                    {
                        pts2dLst.Add(pts2dLst[0]);
                    }

                    // set wipeout shape            
                    Wipeout wptEnt = new Wipeout();
                    // The wipeout shape is set from the closed 2D outline, with the Z axis as its
                    // normal.
                    wptEnt.SetFrom(pts2dLst, vec);

                    // Gen up color object
                    Color color2 = SMTools.GetColorId(color);
                    wptEnt.Color = color2;
                    wptEnt.LayerId = layerId;
                    // Save to drawing
                    var objId = addEntityToCurrentDatabase(wptEnt);

                    // The wipeout is stored by addEntityToCurrentDatabase in its own transaction,
                    // and this outer transaction changed nothing itself. A failed append surfaces
                    // only as the ObjectId.Null that method returns, not through this catch.
                    trans.Commit();
                    return objId;
                }
                catch
                {
                    // Any exception while building the points or the wipeout lands here; the
                    // message is written and ObjectId.Null is returned.
                    EditorUtils.Write("\nError creating wipeout. ");
                    trans.Commit();
                    return ObjectId.Null;
                }
            }
        }
    }
}
