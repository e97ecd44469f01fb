/*
 * Tracks AutoCAD commands so that LorreZo labels, masks and extended data stay correct after the
 * user edits the drawing. doc_CommandWillStart sorts each starting command into a group. For most
 * tracked groups it clears the shared _ids collection and subscribes _doc_CommandEnded to the
 * document's end, cancel and fail events. COPY, MIRROR, ARRAY and grip commands also collect newly
 * appended objects, and ERASE collects erased ones. When the command finishes, _doc_CommandEnded
 * gathers the affected object ids from selections or _ids and passes them to postProcess, which
 * updates each object according to its entity type, dynamic block name and XData application name.
 * removeEventHandlers then detaches every subscription and clears the outer-command marker.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using SMDRAWING = System.Drawing;

namespace VellaVo.ACADTools
{
    /// <summary>
    /// All members are static, so one set of collected ids and one outer-command marker is shared
    /// by every document whose events are routed here.
    /// </summary>
    public class SMReactors
    {
        /// <summary>
        /// Object ids gathered by _db_ObjectAppended or _db_ObjectErased between a command's start
        /// and end. Each tracked branch at command start clears it, and _doc_CommandEnded reads it
        /// as the set to label or delete.
        /// </summary>
        static ObjectIdCollection _ids = new ObjectIdCollection();
        static Point3dCollection _pts3dLst = new Point3dCollection();
        private static bool _smMVOff = false;
        /// <summary>
        /// Document captured at the most recent command start; removeEventHandlers detaches from
        /// this same document, so it must be set before any subscription is made.
        /// </summary>
        private static Document _doc;
        /// <summary>
        /// Holds COPY, MIRROR or ARRAY while one of them runs, and is reset to empty by
        /// removeEventHandlers. A non-empty value tells view-type commands that they are nested
        /// inside that command.
        /// </summary>
        private static string _smOuterCmd = "";

        /// <summary>
        /// Handler for the document's command-start event. It decides from the global command name
        /// which end handlers and database collectors to attach for the command now starting.
        /// Commands in none of the lists attach nothing, so _doc_CommandEnded does not run for them
        /// unless an earlier subscription is still active.
        /// </summary>
        public static void doc_CommandWillStart(object sender, CommandEventArgs e)
        {
            //..................................................................................................................
            _doc = SMSetup.DocLorreZo.Doc;
            // GlobalCommandName is the untranslated command name, so the list comparisons below
            // match on localized AutoCAD as well.
            string _strCmd = e.GlobalCommandName;
            //..................................................................................................................
            // Custom AutoCAD commands
            //..................................................................................................................
            List<string> LstSMPlot = new List<string>(new string[] {"PLOT", "PAGESETUP"});
            // This start list also holds the attribute-edit, DDEDIT and INSERT commands so that
            // they get an end handler. _doc_CommandEnded later handles them in its own attribute
            // and move/rotate/scale branches, not as view commands.
            List<string> LstSMVi = new List<string>(new string[] {"ZOOM", "PAN", "VIEW", "-VIEW", "EATTEDIT", "DDEDIT", "ATTEDIT", "INSERT"});
            List<string> LstSMMV = new List<string>(new string[] {"COPY", "MIRROR", "ARRAY"});
            List<string> LstSMMove = new List<string>(new string[] {"MOVE", "CIVILPOINTMOVE", "CIVILPOINTEDIT"});
            List<string> LstSMRdSc = new List<string>(new string[] {"ROTATE", "SCALE"});
            List<string> LstSMGrip = new List<string>(new string[] { "GRIP_POPUP", "GRIP_STRETCH", "GRIP_ROTATE", 
                                                      "GRIP_MIRROR", "GRIP_SCALE", "GRIP_MOVE"});
            List<string> LstSMC3DE = new List<string>(new string[] { "AECCEDITPOINTSURFACEELEVS",
                                                      "AECCEDITPOINTDATUM"});
            //..................................................................................................................
            if("DEVUSER" == Application.GetSystemVariable("LOGINNAME").ToString().ToUpper())
            {
                // A trace of the starting command is written only when LOGINNAME, upper-cased, is
                // DEVUSER and the PreCMDOn environment value is exactly "Yes".
                if("Yes" == SMTools.GetEnv("PreCMDOn"))
                {
                    EditorUtils.Write("\nPre React: " + _strCmd + "\n");
                }
            }
            // Plot and page setup only discard previously collected ids and attach no handlers.
            if(LstSMPlot.Contains(_strCmd))
            {
                _smMVOff = false;
                _ids.Clear();
            }
            else if(LstSMVi.Contains(_strCmd))
            {
                // A transparent ZOOM or PAN inside COPY, MIRROR or ARRAY attaches nothing here,
                // because the outer command's handlers already see the nested command's end.
                if("" == _smOuterCmd)
                {
                    _smMVOff = false;
                    _ids.Clear();
                    // All three events route to the same handler, so a cancelled or failed command
                    // also reaches removeEventHandlers and releases its subscriptions.
                    _doc.CommandCancelled += new CommandEventHandler(_doc_CommandEnded);
                    _doc.CommandEnded += new CommandEventHandler(_doc_CommandEnded); 
                    _doc.CommandFailed += new CommandEventHandler(_doc_CommandEnded);
                }
            }
            else if(LstSMMV.Contains(_strCmd))
            {
                // Recording the outer command lets _doc_CommandEnded return early on nested view
                // commands without detaching the appended-object collector.
                _smOuterCmd = _strCmd;
                _smMVOff = false;
                _ids.Clear();
                // The collector records each object that the copy, mirror or array adds, so those
                // new objects can get their labels reset when the command ends.
                _doc.Database.ObjectAppended += new ObjectEventHandler(_db_ObjectAppended);
                _doc.CommandCancelled += new CommandEventHandler(_doc_CommandEnded);
                _doc.CommandEnded += new CommandEventHandler(_doc_CommandEnded); 
                _doc.CommandFailed += new CommandEventHandler(_doc_CommandEnded);                 
            }
            // This chain is evaluated separately from the one above. A command matching a list in
            // both chains would attach its handlers twice, but none of the listed names appears in
            // both.
            if(_strCmd == "ERASE")
            {
                _smMVOff = false;
                _ids.Clear();
                // Erased ids are collected so that _doc_CommandEnded can remove the labels tied to
                // them.
                _doc.Database.ObjectErased += new ObjectErasedEventHandler(_db_ObjectErased);
                _doc.CommandCancelled += new CommandEventHandler(_doc_CommandEnded);
                _doc.CommandEnded += new CommandEventHandler(_doc_CommandEnded); 
                _doc.CommandFailed += new CommandEventHandler(_doc_CommandEnded);                 
            }
            else if(!_smMVOff && LstSMMove.Contains(_strCmd))
            {
                _smMVOff = false;
                _ids.Clear();                
                _doc.CommandCancelled += new CommandEventHandler(_doc_CommandEnded);
                _doc.CommandEnded += new CommandEventHandler(_doc_CommandEnded); 
                _doc.CommandFailed += new CommandEventHandler(_doc_CommandEnded);                 
            }
            else if(LstSMRdSc.Contains(_strCmd))
            {
                _smMVOff = false;
                _ids.Clear();                
                _doc.CommandCancelled += new CommandEventHandler(_doc_CommandEnded);
                _doc.CommandEnded += new CommandEventHandler(_doc_CommandEnded); 
                _doc.CommandFailed += new CommandEventHandler(_doc_CommandEnded);                 
            }
            else if(LstSMGrip.Contains(_strCmd))
            {
                _smMVOff = false;
                _ids.Clear();                
                // Grip edits can create objects, for example when copying with grips, so appended
                // objects are collected as well.
                _doc.Database.ObjectAppended += new ObjectEventHandler(_db_ObjectAppended);
                _doc.CommandCancelled += new CommandEventHandler(_doc_CommandEnded);
                _doc.CommandEnded += new CommandEventHandler(_doc_CommandEnded); 
                _doc.CommandFailed += new CommandEventHandler(_doc_CommandEnded);                 
            }
            else if(LstSMC3DE.Contains(_strCmd))
            {
                _smMVOff = false;
                _ids.Clear();                
                _doc.CommandCancelled += new CommandEventHandler(_doc_CommandEnded);
                _doc.CommandEnded += new CommandEventHandler(_doc_CommandEnded); 
                _doc.CommandFailed += new CommandEventHandler(_doc_CommandEnded);                 
            }
        }

        /// <summary>
        /// Runs when a tracked command ends, is cancelled or fails. It turns the command's
        /// selection sets or the collected _ids into two id collections for postProcess, then
        /// always detaches the handlers, except when a view command ends while an outer copy-type
        /// command is still active.
        /// </summary>
        private static void _doc_CommandEnded(object sender, CommandEventArgs e)
        {
            string _strEnt = "";
            ObjectIdCollection _objIdsLbl = new ObjectIdCollection();
            ObjectIdCollection _objIdsUpd = new ObjectIdCollection();
            string _strCmd = e.GlobalCommandName;
            //..................................................................................................................
            // Custom AutoCAD commands
            //..................................................................................................................
            List<string> LstSMVi = new List<string>(new string[] {"ZOOM", "PAN", "VIEW", "-VIEW"});
            // Attribute edits and INSERT resize a single block reference instead of going through
            // postProcess.
            List<string> LstSMAtE = new List<string>(new string[] {"EATTEDIT", "ATTEDIT", "INSERT"});
            List<string> LstSMGrip = new List<string>(new string[] { "GRIP_POPUP", "GRIP_STRETCH", "GRIP_ROTATE", 
                                                      "GRIP_SCALE", "GRIP_MIRROR", "GRIP_MOVE"});
            List<string> LstSMRMS = new List<string>(new string[] {"MOVE", "ROTATE", "SCALE", 
                                            "CIVILPOINTMOVE", "CIVILPOINTEDIT", "DDEDIT"});
            List<string> LstSMMV = new List<string>(new string[] {"COPY", "MIRROR", "ARRAY"});
            List<string> LstSMEr = new List<string>(new string[] {"ERASE"});
            // CIVILPOINTMOVE is also in LstSMRMS, which is tested first, so for that command only
            // the previous selection is used.
            List<string> LstSM_C3DPt = new List<string>(new string[] { "AECCEDITPOINTSURFACEELEVS",
                                                      "AECCEDITPOINTDATUM", "CIVILPOINTMOVE"});
            //..................................................................................................................
            if("DEVUSER" == Application.GetSystemVariable("LOGINNAME").ToString().ToUpper())
            {
                if("Yes" == SMTools.GetEnv("PreCMDOn"))
                {
                    EditorUtils.Write("\nPost React: " + _strCmd + "\n");
                }
            }
            // Clears the LorreZoReactor drawing setting before any work; postProcess sets it to 1
            // while it modifies objects and back to 0 afterwards.
            SMTools.SetDwg("LorreZoReactor", 0);
            //..........................................................................................................
            if(LstSMVi.Contains(_strCmd))
            {
                SMTools.PrtLt();
                // Returning here keeps the outer COPY, MIRROR or ARRAY subscriptions attached, so
                // its own end event still arrives. Without an outer command, control falls through
                // to removeEventHandlers.
                if("" != _smOuterCmd)
                {
                    return;
                }
            }
            else if(LstSMAtE.Contains(_strCmd))
            {
                ObjectId _objIdAtt = ObjectId.Null;
                if(_strCmd == "INSERT")
                {
                    // After INSERT, the last created object is taken as the inserted block; an
                    // empty result leaves _objIdAtt null and nothing is resized.
                    ObjectId[] _objIdInsert = SMTools.GetSelectLast();                    
                    if(0 < _objIdInsert.Length)
                    {
                        _objIdAtt = _objIdInsert[0];
                    }
                }
                else
                {
                    // For attribute edits, the previous selection is scanned, and the first object
                    // whose runtime type is BlockReference is the one resized.
                    ObjectId[] _objIdInsert = SMTools.GetSelectPrevious();
                    if(0 < _objIdInsert.Length)
                    {
                        // Any exception while reading the selection is swallowed, which leaves
                        // _objIdAtt null, so the resize is skipped.
                        try
                        {
                            Transaction _t = AutoCADApplicationManager.StartTransaction();
                            using(_t)
                            {
                                foreach(ObjectId objId in _objIdInsert)
                                {
                                    DBObject dbobj = _t.GetObject(objId, OpenMode.ForRead);
                                    _strEnt = dbobj.GetType().Name;
                                    if(_strEnt == "BlockReference")
                                    {
                                        _objIdAtt = objId;
                                        break;
                                    }
                                }
                                _t.Commit();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
                if(ObjectId.Null != _objIdAtt)
                {
                    SMObjects.smChgSize(_objIdAtt);
                }
            }
            else
            {
                if(LstSMGrip.Contains(_strCmd))
                {
                    // The implied selection (the objects that were gripped) is updated in place.
                    // Objects created during the grip edit go to the label set, where postProcess
                    // may strip or rebuild their label data.
                    ObjectId[] _objSelP = SMTools.GetSelectImplied();
                    _objIdsUpd = SMTools.ObjectIDArrayToCollection(_objSelP, _objIdsUpd);
                    foreach(ObjectId _objId in _ids)
                    {
                        _objIdsLbl.Add(_objId);
                    }
                }
                else if(LstSMRMS.Contains(_strCmd))
                {
                    // Move, rotate, scale and DDEDIT update the previous selection only, with no
                    // label reset.
                    ObjectId[] _objSelP = SMTools.GetSelectPrevious();
                    _objIdsUpd = SMTools.ObjectIDArrayToCollection(_objSelP, _objIdsUpd);
                }
                else if(LstSMMV.Contains(_strCmd))
                {
                    // After a copy-type command, only the newly appended objects are processed,
                    // and they are processed as labels.
                    _objIdsUpd.Clear();
                    foreach(ObjectId _objId in _ids)
                    {
                        _objIdsLbl.Add(_objId);
                    }
                }
                else if(LstSMEr.Contains(_strCmd))
                {
                    // Erase does not go through postProcess; the erased ids collected during the
                    // command are handed to the label deletion routine.
                    SMGroup.smEGroupMask();
                    SMLabeling.CrwFtDelLabel(_ids);
                }
                else if(LstSM_C3DPt.Contains(_strCmd))
                {
                    // Both the implied and the previous selection are merged into one update
                    // collection for the Civil 3D point edits.
                    ObjectId[] _objSelP = SMTools.GetSelectImplied();
                    _objIdsUpd = SMTools.ObjectIDArrayToCollection(_objSelP, _objIdsUpd);
                    ObjectId[] _objSelE = SMTools.GetSelectPrevious();
                    _objIdsUpd = SMTools.ObjectIDArrayToCollection(_objSelE, _objIdsUpd);
                }
                string _strLDT = "";
                string _strC3D = "";
                if(0 != _objIdsUpd.Count)
                {
                    // The same routine runs twice with different flags. The edited originals run
                    // with updateLabel false, so their label XData is kept. The newly created
                    // objects run with true, so copy-type commands can strip or rebuild it.
                    postProcess(_objIdsUpd, _strCmd, _strLDT, _strC3D, false);
                }
                if(0 != _objIdsLbl.Count)
                {
                    postProcess(_objIdsLbl, _strCmd, _strLDT, _strC3D, true);
                }
            }
            // Release the document event handlers.........................................................
            removeEventHandlers();
        }

        /// <summary>
        /// Opens every id for write in one transaction and dispatches on entity type, dynamic block
        /// name and LorreZo application name. The if/else chain is ordered, so the first matching
        /// test decides the action for an object. CkLDT and CkC3D do not take part in the choice.
        /// </summary>
        private static void postProcess(ObjectIdCollection objIds, string commandNm, 
            string CkLDT, string CkC3D, bool updateLabel)
        {
            List<string> LstDo = 
                new List<string> { 
                    "LorreZo_ElevationLabel",           //Character ID for VerticalDimension
                    "LorreZo_SlopeLabel",               //Character ID for SlopeDimension
                    "LorreZo_SlopeLabel2",              //Character ID for SlopeDimension2
                    "LorreZo_PointElevation"            //Character ID for ElevationPoints
                };
            List<string> LstLb = 
                new List<string> { 
                    "LorreZoing_Annotation",      //Character ID for LeaderLabel
                    "LorreZo_Label"               //Character ID for TextLabel
                };
            List<string> LstLd = 
                new List<string> { 
                    "LorreZo_ArcText",
                    "LorreZoing_ArcText",
                    "LorreZoing_Annotation",      //Character ID for LeaderLabel
                    "LorreZo_Label"               //Character ID for TextLabel
                };
            // GRIP_POPUP is not in this list, so grip pop-up edits never strip or rebuild label
            // XData, even when updateLabel is true.
            List<string> LstSMMV = new List<string> { 
                    "COPY", "MIRROR", "ARRAY", 
                    "GRIP_STRETCH", "GRIP_ROTATE", 
                    "GRIP_SCALE", "GRIP_MIRROR", "GRIP_MOVE"
                };
            List<string> LstSMLbL = new List<string>(new string[] {"G-LABEL", "G-LABEL-X"});
            List<string> LstSMLbR = new List<string> { 
                    "G-LABEL-CX", "G-LABEL-X", "G-LABEL", "G-LABEL-LLX" 
                };
            List<string> LstSMSlp = new List<string> { "G-SLP", "G-SLPX" };
            List<string> LstSMTbV = new List<string>(new string[] {"D-C1", "D-S1", "D-T1", 
                    "D-H1", "D-KH1", "D-D1", "D-O1", "D-SPC"});
            List<string> LstHatchAdm = new List<string>(new string[] {"Polyline", "Polyline2d", "Hatch"});
            //..................................................................................................
            ResultBuffer _rbAWs = new ResultBuffer();
            string _strEnt = "";
            string _xDataRB = "";
            string _blkNm = "";
            // The LorreZoReactor setting is raised to 1 for the whole pass and returned to 0 at
            // the end, including after the catch below.
            SMTools.SetDwg("LorreZoReactor", 1);
            Transaction _t = AutoCADApplicationManager.StartTransaction();
            using(_t)
            {
                try
                {
                    foreach(ObjectId _objId in objIds)
                    {
                        // Opening with openErased true lets erased ids be read without throwing;
                        // such objects are then skipped by the IsErased test.
                        DBObject dbobj = _t.GetObject(_objId, OpenMode.ForWrite, true);
                        _strEnt = dbobj.GetType().Name;
                        _rbAWs = dbobj.XData;
                        if(null != _rbAWs)
                        {
                            foreach(TypedValue val in _rbAWs)
                            {
                                // Only registered-application entries (code 1001) are examined.
                                // The first name containing "LorreZo_" or "LorreZoing_" is kept;
                                // the second test is needed because "LorreZoing_" does not contain
                                // "LorreZo_".
                                if(val.TypeCode == 1001)
                                {
                                    _xDataRB = val.Value.ToString();
                                    if(_xDataRB.Contains("LorreZo_"))
                                    {
                                        break;
                                    }
                                    if(_xDataRB.Contains("LorreZoing_"))
                                    {
                                        break;
                                    }
                                    // Resetting after every non-matching name means _xDataRB ends
                                    // empty unless a matching application was found.
                                    _xDataRB = "";
                                }
                            }
                        }
                        else
                        {
                            _xDataRB = "";
                        }
                        if(_strEnt == "BlockReference")
                        {
                            BlockReference _bRef = _t.GetObject(_objId, OpenMode.ForRead) as BlockReference;
                            // The dynamic block name is used because dynamic blocks show an
                            // anonymous name, beginning with "*", on the reference itself.
                            _blkNm = SMBlocks.DynBlkName(_bRef);
                            _bRef.Dispose();
                        }
                        else
                        {
                            _blkNm = "";
                        }
                        List<string> _pVals1 = new List<string>();
                        List<string> _pVals2 = new List<string>();
                        // Erased objects are skipped before any other branch runs, so no update
                        // routine ever receives them.
                        if(dbobj.IsErased)
                        {
                            continue;
                        }
                        else if(_strEnt == "MText")
                        {
                            MText _mTx = dbobj as MText;
                            // Re-masking is attempted only for MText with a background fill, and
                            // only when an existing mask was removed first.
                            if(_mTx.BackgroundFill)
                            {
                                if(SMMasking.UnMask(_objId))
                                {
                                    SMMasking.Mask(_objId, false);
                                }
                            }
                            // Copies made by copy-type commands lose their label and annotation
                            // XData, so they no longer claim to be the original label.
                            if(LstSMMV.Contains(commandNm) && updateLabel)
                            {
                                SMEED.EraseXData(dbobj, new List<string>(new string[] {"LorreZo_Label", "LorreZoing_Annotation"}));
                            }
                        }
                        else if(_strEnt == "DBText")
                        {
                            if(SMMasking.UnMask(_objId))
                            {
                                SMMasking.Mask(_objId, false);
                            }
                            if(LstSMMV.Contains(commandNm) && updateLabel)
                            {
                                SMEED.EraseXData(dbobj, new List<string>(new string[] {"LorreZo_Label", "LorreZoing_Annotation"}));
                            }
                        }
                        else if(LstSMLbL.Contains(_blkNm) && _xDataRB == "LorreZo_CoordinateLabel")
                        {
                            // Coordinate labels on G-LABEL or G-LABEL-X are recomputed. Because
                            // this test comes first, a G-LABEL-X with coordinate data never
                            // reaches the elevation branch below.
                            SMCoordinate.UpdCoor(_objId);
                        }
                        else if(_blkNm == "G-LABEL-LL" && _xDataRB == "LorreZo_ElevationLabel")
                        {
                            // The G-LABEL-LL block is only reported and is left unchanged.
                            EditorUtils.Write("\nWarning! Old Lot Line block G-LABEL-LL. Not updated. Replace it. ");
                        }
                        else if(LstSMLbR.Contains(_blkNm) && _xDataRB == "LorreZo_ElevationLabel")
                        {
                            SMElevation.UpdElevLbl(_objId, true);
                            SMDocSetup.SMDocument.OnObjectChanged(_objId);
                        }
                        else if(_blkNm == "G-LABEL-X" && _xDataRB == "LorreZo_PointLabel")
                        {
                            SMDocSetup.SMDocument.OnObjectChanged(_objId);
                        }
                        else if(_blkNm == "D-GTIC-X" && _xDataRB == "LorreZo_GridLabel" && commandNm == "GRIP_POPUP")
                        {
                            // The GRIP_POPUP case calls the same grid update as the general case
                            // that follows.
                            SMCoordinate.UpdGrid(_objId);
                        }
                        else if(_blkNm == "D-GTIC-X" && _xDataRB == "LorreZo_GridLabel")
                        {
                            SMCoordinate.UpdGrid(_objId);
                        }
                        else if(LstSMSlp.Contains(_blkNm) && _xDataRB == "LorreZo_SlopeLabel")
                        {
                            SMDocSetup.SMDocument.OnObjectChanged(_objId);
                        }
                        else if(_blkNm == "G-SLPX-2" && _xDataRB == "LorreZo_SlopeLabel2")
                        {
                            SMDocSetup.SMDocument.OnObjectChanged(_objId);
                        }
                        else if(_xDataRB == "LorreZo_PointElevation")
                        {
                            // Point elevations are matched by application name alone, whatever the
                            // entity or block name.
                            SMDocSetup.SMDocument.OnObjectChanged(_objId);
                        }
                        else if(_blkNm == "PV-LABEL-X" && _xDataRB == "LorreZo_IntersectionLabel")
                        {
                            SMDocSetup.SMDocument.OnObjectChanged(_objId);
                        }
                        else if(_blkNm == "G-LABEL-NEX" && _xDataRB == "LorreZo_LabelNEDifference")
                        {
                            SMCoordinate.UpdNED(_objId);
                        }
                        else if(_blkNm == "P-LABEL-VC")
                        {
                            // P-LABEL-VC is resized whenever it is reached, without checking its
                            // XData.
                            SMObjects.smChgSize(_objId);
                        }
                        else if(_strEnt == "BlockReference" && LstLd.Contains(_xDataRB))
                        {
                            if(SMMasking.UnMask(_objId))
                            {
                                SMMasking.Mask(_objId, false);
                            }
                            // Label data is replaced only for new objects from copy-type commands
                            // whose application is a leader or text label; arc-text blocks in
                            // LstLd are only re-masked.
                            if(LstSMMV.Contains(commandNm) && LstLb.Contains(_xDataRB) && updateLabel)
                            {
                                // For the listed table-type blocks, the old label XData is erased
                                // and replaced by a fresh LorreZo_Label record.
                                if(LstSMTbV.Contains(_blkNm))
                                {
                                    SMEED.EraseXData(dbobj, new List<string>(new string[] {"LorreZo_Label", "LorreZoing_Annotation"}));
                                    if(null != _rbAWs)
                                    {
                                        // The new record holds empty strings, two points, a 1.0
                                        // real, a 1 integer and the LabelData/DataTable/"0"
                                        // strings. It is written only when the object had XData
                                        // before the erase.
                                        ResultBuffer _txtJst = new ResultBuffer();
                                        _txtJst.Add(new TypedValue(1001, "LorreZo_Label"));
                                        _txtJst.Add(new TypedValue(1000, ""));
                                        _txtJst.Add(new TypedValue(1010, new Point3d(0,0,0)));
                                        _txtJst.Add(new TypedValue(1010, new Point3d(0,1,0)));
                                        _txtJst.Add(new TypedValue(1040, 1.0));
                                        _txtJst.Add(new TypedValue(1071, 1));
                                        _txtJst.Add(new TypedValue(1000, ""));
                                        _txtJst.Add(new TypedValue(1000, "LabelData"));
                                        _txtJst.Add(new TypedValue(1000, "DataTable"));
                                        _txtJst.Add(new TypedValue(1000, "0"));
                                        _txtJst.Add(new TypedValue(1000, ""));
                                        SMEED.SetXData(_objId, "LorreZo_Label", _txtJst);
                                    }
                                }
                                else if(_blkNm.Contains("*"))
                                {
                                    // For anonymous blocks, the label XData is converted into a
                                    // LorreZo_ArcText record built from the block's text and
                                    // geometry.
                                    SMEED.EraseXData(dbobj, new List<string>(new string[] {"LorreZo_Label", "LorreZoing_Annotation"}));
                                    string _strTxt = SMText.smGetTxt(_objId);
                                    BlockReference _bR = dbobj as BlockReference;
                                    Point3d _ptIns = _bR.Position;
                                    double _txtH = 0.0;
                                    double _midAng = 0.0;
                                    double _radius = 0.0;
                                    BlockTableRecord _tr = (BlockTableRecord) _t.GetObject(_bR.BlockTableRecord, OpenMode.ForRead);
                                    int _gs = 1;
                                    int _ns = 1;
                                    // The text length chooses which entity of the block definition
                                    // supplies the height. For "A", _gs is 1 and the first
                                    // entity's height is used. For "AB", _gs is 2: the loop reads
                                    // the first entity, _ns becomes 2, and it stops after reading
                                    // the second.
                                    if(1 < _strTxt.Length)
                                    {
                                        _gs = 2;
                                    }
                                    foreach(ObjectId _id in _tr)
                                    {
                                        // The cast assumes that each entity visited is DBText; any
                                        // other type throws to the outer catch, which ends
                                        // processing of all remaining ids.
                                        DBText _txt1 = (DBText) _t.GetObject(_id, OpenMode.ForRead);
                                        _txtH = _txt1.Height;
                                        if(_gs == _ns)
                                        {
                                            _txt1.Dispose();
                                            break;
                                        }
                                        _ns++;
                                        _txt1.Dispose();
                                    }
                                    
                                    // Radius and middle angle are derived from the original XData
                                    // buffer together with the chosen text height.
                                    SMMath.ArcData _arData = SMMath.smArcData(_rbAWs, _txtH);
                                    _radius = _arData.radius;
                                    _midAng = _arData.midAng;

                                    // The record wraps the insertion point, angle, radius and
                                    // three values copied from positions 8, 9 and 11 of the old
                                    // buffer in a 1002 brace pair, which groups them as one list.
                                    ResultBuffer _txtJst = new ResultBuffer();
                                    _txtJst.Add(new TypedValue(1001, "LorreZo_ArcText"));
                                    _txtJst.Add(new TypedValue(1002, "{"));
                                    _txtJst.Add(new TypedValue(1010, _ptIns));
                                    _txtJst.Add(new TypedValue(1040, _midAng));
                                    _txtJst.Add(new TypedValue(1040, _radius));
                                    _txtJst.Add(new TypedValue(1000, SMEED.ResultBufferGetValueAt(_rbAWs, 8)));
                                    _txtJst.Add(new TypedValue(1000, SMEED.ResultBufferGetValueAt(_rbAWs, 9)));
                                    _txtJst.Add(new TypedValue(1071, SMEED.ResultBufferGetValueAt(_rbAWs, 11)));
                                    _txtJst.Add(new TypedValue(1002, "}"));
                                    SMEED.SetXData(_objId, "LorreZo_ArcText", _txtJst);
                                }
                            }
                        }
                        else if(_blkNm == "D-SEC" && _xDataRB == "LorreZo_CrossSectionLabel")
                        {
                            SMXSec.smUpdXSec(_objId);
                        }
                        else if(_strEnt == "BlockReference")
                        {
                            // Any other block reference is re-masked only if an existing mask was
                            // removed.
                            if(SMMasking.UnMask(_objId))
                            {
                                SMMasking.Mask(_objId, false);
                            }
                        }
                        else if(_strEnt.Contains("Dimension") && _xDataRB == "LorreZo_ArcDimension")
                        {
                            SMDim.smUpdArcD(_objId);
                        }
                        else if(LstHatchAdm.Contains(_strEnt) && _xDataRB ==  "LorreZo_Area")
                        {
                            SMArea.smUpdArLb(_objId);
                            // Area labels are refreshed first; on copies the parcel and area XData
                            // is then erased, so the copy is no longer linked as a labeled area.
                            if(LstSMMV.Contains(commandNm) && updateLabel)
                            {
                                SMEED.EraseXData(dbobj, new List<string>(new string[] {"LorreZo_Parcel", "LorreZo_Area"}));
                            }
                        }
                        else if(_strEnt == "PointEntity")
                        {
                            SMDocSetup.SMDocument.OnObjectChanged(_objId);
                        }
                    }
                }
                catch
                {
                    // Any exception ends the loop for the remaining ids and writes one message;
                    // nothing is rethrown.
                    EditorUtils.Write("\nLorreZo reactor failed. ");
                }
                // The commit runs even after the catch, so changes made to ids processed before a
                // failure are kept.
                _t.Commit();
            }
            SMTools.SetDwg("LorreZoReactor", 0);
        }

        /// <summary>
        /// Detaches every handler this class may have attached and clears _smOuterCmd. Removing a
        /// handler that was never added has no effect, so the same call serves every command group.
        /// </summary>
        private static void removeEventHandlers()
        {
            _smOuterCmd = "";
            _doc.CommandCancelled -= new CommandEventHandler(_doc_CommandEnded);
            _doc.CommandEnded -= new CommandEventHandler(_doc_CommandEnded); 
            _doc.CommandFailed -= new CommandEventHandler(_doc_CommandEnded);
            // The database collectors are removed here too, so objects appended or erased after
            // the command are not added to _ids.
            _doc.Database.ObjectErased -= new ObjectErasedEventHandler(_db_ObjectErased);
            _doc.Database.ObjectAppended -= new ObjectEventHandler(_db_ObjectAppended);
        }

        private static void _db_ObjectErased(object sender, ObjectErasedEventArgs e)
        {
            DBObject dbobj = e.DBObject;
            // Each erased id is recorded once, however many times the event fires for it.
            if(!_ids.Contains(dbobj.ObjectId))
            {
                _ids.Add(dbobj.ObjectId);
            }
        }

        private static void _db_ObjectAppended(object sender, ObjectEventArgs e)
        {
            DBObject dbobj = e.DBObject;
            string dpstr = dbobj.GetType().Name;
            // Attribute references, sequence ends, xrecords and dictionaries appended during the
            // command are ignored, so those subordinate objects never reach postProcess.
            List<string> rsvObj = new List<string>(new string[] {"AttributeReference", "SequenceEnd", "Xrecord", "DBDictionary"});
            if(!_ids.Contains(dbobj.ObjectId) && !rsvObj.Contains(dpstr))
            {
                _ids.Add(dbobj.ObjectId);
            }
        }
    }
}
