/*
 * Exposes three AutoLISP functions that read Civil 3D corridor data from the active drawing and
 * return it as nested LISP lists in a ResultBuffer. Each one checks its arguments in the LISP ";
 * error:" style, parses the corridor handle from a hexadecimal string, and returns nil when the
 * arguments are bad, nothing is found or any exception occurs. Unnamed baselines are called "No
 * Name 1", "No Name 2" and so on, counted only among unnamed baselines in collection order, so a
 * name returned by smGetCorridorBaselineList can be passed back to the other two.
 * smGetCorridorBaselineData reports the baseline's alignment, profile, stations and codes, and
 * smSOEatSta finds the region holding a station and converts the matching link points to station,
 * offset and elevation through LnkSOE and OffAlgn.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Geometry;

using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Settings;
using Autodesk.AutoCAD.Colors;

using Autodesk.Civil;
using Autodesk.Civil.Land.DatabaseServices;

using Autodesk.Civil.Roadway.DatabaseServices;



[assembly: CommandClass(typeof(VellaVo.C3DTools.C3DCorridors))]
namespace VellaVo.C3DTools
{
    class C3DCorridors
    {

        private List<double> stationList = new List<double>();
        private List<Point3d> corridorSOEList = new List<Point3d>();

        /// <summary>
        /// Takes exactly one string, the corridor handle in hex, and returns the baseline names in
        /// collection order. For example, baselines named "Main", "" and "" give ("Main" "No Name
        /// 1" "No Name 2").
        /// </summary>
        [LispFunction("smGetCorridorBaselineList")]
        public ResultBuffer smGetCorridorBaselineList(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer rb_out = new ResultBuffer();

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error: too few arguments ");
                return null;
            }
            Array args = resBuf.AsArray();
            // A null buffer has already been rejected, so only the too-many case is left to check
            // here.
            if (1 < args.Length)
            {
                ed.WriteMessage("\n; error: too many arguments ");
                return null;
            }
            // A handle passed as a number instead of a string is echoed back in the error message.
            if (resBuf.AsArray()[0].TypeCode != (int)(LispDataType.Text))
            {
                string gcdump1 = Convert.ToString(((TypedValue)args.GetValue(0)).Value);
                ed.WriteMessage("\n; error: bad argument type: stringp " + gcdump1 + " ");
                return null;
            }
            //At this point we should have one string arguments
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database dbase = doc.Database;

            string CorrHandle = Convert.ToString(((TypedValue)args.GetValue(0)).Value);
            try
            {
                // Start the transaction
                using (Transaction ObjTrans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    // The handle is read as base 16, so "2A3F" becomes 10815; text that is not hex
                    // throws a FormatException, which the catch below turns into nil.
                    long correnhan = Convert.ToInt64(CorrHandle, 16);
                    Handle corrdhwg = new Handle(correnhan);
                    ObjectId arcid = dbase.GetObjectId(false, corrdhwg, 0);
                    string baselinename = "No Name ";
                    int baselinenumber = 1;
                    List<string> SMDbaselineList = new List<string>();

                    Corridor objectCorridor;
                    // If the handle belongs to an object that is not a corridor, this cast throws
                    // and the function returns nil.
                    objectCorridor = (Corridor)ObjTrans.GetObject(arcid, OpenMode.ForWrite);
                    BaselineCollection objectBaselines = objectCorridor.Baselines;
                    foreach (Baseline objectBaseline in objectBaselines)
                    {
                        string objectBaseName = objectBaseline.Name;
                        // The counter only advances for unnamed baselines, so named ones do not
                        // use up numbers.
                        if (objectBaseName == "")
                        {
                            string numbername = baselinenumber.ToString();
                            objectBaseName = baselinename + numbername;
                            SMDbaselineList.Add(objectBaseName);
                            baselinenumber = 1 + baselinenumber;
                        }
                        else
                        {
                            SMDbaselineList.Add(objectBaseName);
                        }

                    }
                    // A corridor with no baselines returns nil rather than an empty list.
                    if (0 < SMDbaselineList.Count)
                    {
                        rb_out.Add(new TypedValue((int)LispDataType.ListBegin));
                        foreach (string bname in SMDbaselineList)
                        {
                            rb_out.Add(new TypedValue((int)LispDataType.Text, bname));
                        }
                        rb_out.Add(new TypedValue((int)LispDataType.ListEnd));
                    }
                    else
                    {
                        rb_out = null;
                    }
                    ObjTrans.Commit();
                }
            }

            catch (System.Exception ex)
            {
                // Any failure inside the transaction, such as a bad handle or a wrong object type,
                // is printed and reported to LISP as nil.
                ed.WriteMessage("\nException Message is  : " + ex.Message.ToString());
                rb_out = null;

            }
            return rb_out;
        }


        /// <summary>
        /// Takes two strings, the corridor handle and a baseline name as smGetCorridorBaselineList
        /// reports it. It returns (alignmentName siteName alignmentHandle profileName profileHandle
        /// (stations) (mainCodes) (offsetCodes)), with nil in place of any of the last three lists
        /// that is empty.
        /// </summary>
        [LispFunction("smGetCorridorBaselineData")]

        public ResultBuffer smGetCorridorBaselineData(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer rb_out = new ResultBuffer();

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error: too few arguments ");
                return null;
            }
            Array args = resBuf.AsArray();
            // Exactly two arguments are required; both bounds are checked before either type is
            // looked at.
            if (args.Length < 2)
            {
                ed.WriteMessage("\n; error: too few arguments ");
                return null;
            }
            if (2 < args.Length)
            {
                ed.WriteMessage("\n; error: too many arguments ");
                return null;
            }
            if (resBuf.AsArray()[0].TypeCode != (int)(LispDataType.Text))
            {
                string gcdump1 = Convert.ToString(((TypedValue)args.GetValue(0)).Value);
                ed.WriteMessage("\n; error: bad argument type: stringp " + gcdump1 + " ");
                return null;
            }
            if (resBuf.AsArray()[1].TypeCode != (int)(LispDataType.Text))
            {
                string gcdump2 = Convert.ToString(((TypedValue)args.GetValue(1)).Value);
                ed.WriteMessage("\n; error: bad argument type: stringp " + gcdump2 + " ");
                return null;
            }
            //At this point we should have two string arguments
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database dbase = doc.Database;

            string CorrHandle = Convert.ToString(((TypedValue)args.GetValue(0)).Value);
            string CorrBasln = Convert.ToString(((TypedValue)args.GetValue(1)).Value);
            try
            {
                // Start the transaction
                using (Transaction ObjTrans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    long correnhan = Convert.ToInt64(CorrHandle, 16);
                    Handle corrdhwg = new Handle(correnhan);
                    ObjectId arcid = dbase.GetObjectId(false, corrdhwg, 0);
                    double[] corridorstationlist = null;
                    string[] BaselineCode_list = null;
                    string[] LinkCode_list = null;
                    string baselinehandle = "";
                    string profilehandle = "";
                    string baselinename = "";
                    string profilename = "";
                    string sitename = "";
                    Corridor objectCorridor;
                    objectCorridor = (Corridor)ObjTrans.GetObject(arcid, OpenMode.ForWrite);
                    BaselineCollection objectBaselines = objectCorridor.Baselines;
                    int baselinenumber = 1;
                    foreach (Baseline objectBaseline in objectBaselines)
                    {
                        string objectBaseName = objectBaseline.Name;
                        // The postfix increment uses the current number and then advances it,
                        // which matches the numbering in smGetCorridorBaselineList.
                        if (objectBaseName == "") objectBaseName = "No Name " + baselinenumber++;
                        // If several baselines carry the same name, each match overwrites the
                        // values gathered so far, so the last one in the collection is the one
                        // reported.
                        if (CorrBasln == objectBaseName)
                        {
                            ObjectId BaseAlignment = ((BaseBaseline)objectBaseline).AlignmentId;
                            Alignment AlgObject = (Alignment)ObjTrans.GetObject(BaseAlignment, OpenMode.ForRead);
                            // Handle.ToString gives the hex form, so the returned handles use the
                            // same format these functions accept as input.
                            baselinehandle = ((DBObject)AlgObject).Handle.ToString();
                            baselinename = ((Autodesk.Civil.DatabaseServices.Entity)AlgObject).Name;
                            sitename = AlgObject.SiteName;
                            ObjectId Profileroj = ((BaseBaseline)objectBaseline).ProfileId;
                            Profile ProfileObject = (Profile)ObjTrans.GetObject(Profileroj, OpenMode.ForRead);
                            profilehandle = ((DBObject)ProfileObject).Handle.ToString();
                            profilename = ((Autodesk.Civil.DatabaseServices.Entity)ProfileObject).Name;
                            // SortedStations gives the baseline's corridor stations, which become
                            // the fourth element of the result.
                            corridorstationlist = ((BaseBaseline)objectBaseline).SortedStations();
                            BaselineFeatureLines BFeatureLines = objectBaseline.MainBaselineFeatureLines;
                            // Codes of the main baseline feature lines, reported as the sixth
                            // element.
                            BaselineCode_list = BFeatureLines.CodeNames();   //Returns a string collection containing the 
                            BaselineFeatureLinesCollection BBFeatureLines = objectBaseline.OffsetBaselineFeatureLinesCol;
                            // Codes of the offset baseline feature lines, reported as the seventh
                            // element.
                            LinkCode_list = BBFeatureLines.CodeNames();   //Returns a string collection containing the 

                        }

                    }
                    // baselinename is only filled in when a baseline matched, so a name that
                    // matches nothing returns nil.
                    if (baselinename != "")
                    {
                        // An alignment with no site is reported with the placeholder "*Siteless*".
                        if (sitename == "") { sitename = "*Siteless*"; }
                        rb_out.Add(new TypedValue((int)LispDataType.ListBegin));  //Start List
                        rb_out.Add(new TypedValue((int)LispDataType.Text, baselinename));
                        rb_out.Add(new TypedValue((int)LispDataType.Text, sitename));
                        rb_out.Add(new TypedValue((int)LispDataType.Text, baselinehandle));
                        rb_out.Add(new TypedValue((int)LispDataType.Text, profilename));
                        rb_out.Add(new TypedValue((int)LispDataType.Text, profilehandle));
                        // Writing nil for an empty list keeps every element at a fixed position,
                        // so LISP callers can pick fields by index.
                        if (0 != corridorstationlist.Length)
                        {
                            rb_out.Add(new TypedValue((int)LispDataType.ListBegin));
                            foreach (double dnum in corridorstationlist)
                            {
                                rb_out.Add(new TypedValue((int)LispDataType.Double, dnum));
                            }
                            rb_out.Add(new TypedValue((int)LispDataType.ListEnd));
                        }
                        else
                        {
                            rb_out.Add(new TypedValue((int)LispDataType.Nil));
                        }

                        if (0 != BaselineCode_list.Length)
                        {
                            rb_out.Add(new TypedValue((int)LispDataType.ListBegin));
                            foreach (string Bcode in BaselineCode_list)
                            {
                                rb_out.Add(new TypedValue((int)LispDataType.Text, Bcode));
                            }
                            rb_out.Add(new TypedValue((int)LispDataType.ListEnd));
                        }
                        else
                        {
                            rb_out.Add(new TypedValue((int)LispDataType.Nil));
                        }
                        if (0 != LinkCode_list.Length)
                        {
                            rb_out.Add(new TypedValue((int)LispDataType.ListBegin));
                            foreach (string Lcode in LinkCode_list)
                            {
                                rb_out.Add(new TypedValue((int)LispDataType.Text, Lcode));
                            }
                            rb_out.Add(new TypedValue((int)LispDataType.ListEnd));
                        }
                        else
                        {
                            rb_out.Add(new TypedValue((int)LispDataType.Nil));
                        }

                        rb_out.Add(new TypedValue((int)LispDataType.ListEnd));  //End List
                    }
                    else
                    {
                        rb_out = null;
                    }
                    ObjTrans.Commit();
                }
            }

            catch (System.Exception ex)
            {
                ed.WriteMessage("\nException Message is  : " + ex.Message.ToString());
                rb_out = null;

            }

            return rb_out;
        }
        /// <summary>
        /// Builds the stations to search the offset feature lines at: the given station first, then
        /// the X value of each point, which holds its station. Exact duplicates are skipped, so sta
        /// 100 with points at X 100, 105 and 105 gives (100, 105).
        /// </summary>
        List<double> ckOffSta(List<Point3d> SOEList, double sta)
        {
            List<double> offStations = new List<double>();
            offStations.Add(sta);
            foreach (Point3d pt3d in SOEList)
            {
                double pt = pt3d.X;
                if (!offStations.Contains(pt)) { offStations.Add(pt); }

            }
            return offStations;
        }
        /// <summary>
        /// Converts a calculated point from station, offset and elevation on the baseline it hangs
        /// from into values measured against algnObj. The result keeps the hooked baseline's
        /// station in X, puts the offset in Y and the elevation in Z.
        /// </summary>
        Point3d OffAlgn(Alignment algnObj, double elv, CalculatedPoint ptObj)
        {//Gets Corridor Point Coordinates
            AppliedSubassembly subObj = ((CalculatedSubentity)ptObj).SubassemblyBelongedTo;
            BaseBaseline baseline2h = subObj.BaselineHookedTo;
            ObjectId baseAlgId = baseline2h.AlignmentId;
            CorridorBaselineType baselnType = baseline2h.BaselineType;
            Point3d pt_SOE = ptObj.StationOffsetElevationToBaseline;
            // For a feature-line baseline the station and offset are kept and only the profile
            // elevation elv passed in by the caller is added to Z.
            if (baselnType == CorridorBaselineType.FeaturelineBaseline) //If a Feature Line Baseline
            {//Then only the corridor Elevation need to be changed
                double xPt = pt_SOE.X;
                double yPt = pt_SOE.Y;
                double zPt = pt_SOE.Z + elv;
                pt_SOE = new Point3d(xPt, yPt, zPt);
            }
            else
            {             //If not a Feature Line Baseline
                // Other baselines go through world coordinates: the point is converted to XYZ on
                // its own baseline and then projected onto algnObj.
                Point3d xyz_Point = baseline2h.StationOffsetElevationToXYZ(ref pt_SOE);
                double sta = 0.0;
                double off = 0.0;
                // StationOffset also returns a station, but only the offset is used; X stays the
                // station taken from the hooked baseline, and Z is the world elevation.
                algnObj.StationOffset(xyz_Point.X, xyz_Point.Y, ref sta, ref off);
                double xPt = pt_SOE.X;
                double yPt = off;
                double zPt = xyz_Point.Z;
                pt_SOE = new Point3d(xPt, yPt, zPt);
            }
            // X and Y are rounded to five decimals and Z to four by formatting and parsing, e.g.
            // 12.3456789 becomes 12.34568, so the same location reached through two links gives
            // the same coordinates before the duplicate checks in LnkSOE.
            double xptt = System.Convert.ToDouble(pt_SOE.X.ToString("F5"));
            double yptt = System.Convert.ToDouble(pt_SOE.Y.ToString("F5"));
            double zptt = System.Convert.ToDouble(pt_SOE.Z.ToString("F4"));
            pt_SOE = new Point3d(xptt, yptt, zptt);
            return pt_SOE;
        }

        /// <summary>
        /// For each calculated link, takes its first two calculated points as start and end and its
        /// first two codes. The start point is kept when the first code is in lnkLst, and the end
        /// point when the second code is. Each point is converted by OffAlgn and added only if it
        /// is not already in the list.
        /// </summary>
        List<Point3d> LnkSOE(List<string> lnkLst, CalculatedLinkCollection lnkCol, double elv, Alignment algnObj)
        {//Gets Corridor Link Coordinates

            List<Point3d> SOEList = new List<Point3d>();
            // Loop through the calculated links
            foreach (CalculatedLink cLink in lnkCol)
            {
                //Get First collection of CalculatedPoints out of Link  
                CalculatedPointCollection cpCol = cLink.CalculatedPoints;
                //Get first Corridor Feature Line (Code) in CalculatedLink collection 
                CorridorCodeCollection cslnkCol = cLink.CorridorCodes;
                CalculatedPoint cpObjS = cpCol[0];
                // A link with fewer than two calculated points makes this index throw, and the
                // caller's catch turns that into nil.
                CalculatedPoint cpObjE = cpCol[1];
                string lnkfrst = "";
                string lnklast = "";
                // Codes are read only when present, so a link with a single code can match only on
                // its start point.
                if (0 < cslnkCol.Count) { lnkfrst = cslnkCol[0]; }
                if (1 < cslnkCol.Count) { lnklast = cslnkCol[1]; }

                if (lnkLst.Contains(lnkfrst))
                {
                    Point3d pt_SOE1 = OffAlgn(algnObj, elv, cpObjS);
                    if (!SOEList.Contains(pt_SOE1)) { SOEList.Add(pt_SOE1); }
                }
                if (lnkLst.Contains(lnklast))
                {
                    Point3d pt_SOE2 = OffAlgn(algnObj, elv, cpObjE);
                    if (!SOEList.Contains(pt_SOE2)) { SOEList.Add(pt_SOE2); }
                }
            }

            return SOEList;
        }

        List<Point3d> FlSOE(List<string> flCLst, FeatureLineCollectionMap FlColMap
            , double sta, List<Point3d> SOELst, Alignment algnObj)
        {// Loop through a FeatureLineCollectionMap with a FeatureLineCollection
            foreach (FeatureLineCollection FLCol in FlColMap)
            {
            }//End of FLCol Loopx
            return SOELst;
        }

        //Command: smSOEatSta 
        //Description: Get the Corridor Coordinate at Station
        //Arguments:   String, String, Real, List<String>, List<String>
        //Return:      List
        [LispFunction("smSOEatSta")]
        public ResultBuffer smSOEatSta(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer rb_out = new ResultBuffer();

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error: too few arguments ");
                return null;
            }
            Array args = resBuf.AsArray();

            // Five is the smallest valid call: three scalars plus nil in both list slots.
            if (args.Length < 5)
            {
                ed.WriteMessage("\n; error: too few arguments ");
                return null;
            }
            List<string> LnkLst = new List<string>();
            List<string> FLnLst = new List<string>();

            TypedValue[] args_arr = resBuf.AsArray();
            if (args_arr[0].TypeCode != (int)LispDataType.Text)
            {
                string dump1 = Convert.ToString(((TypedValue)
                    args.GetValue(0)).Value);
                ed.WriteMessage("\n; error: bad argument" +
                    " type: stringp " + dump1 + " ");
                return null;
            }
            if (args_arr[1].TypeCode != (int)LispDataType.Text)
            {
                string dump2 = Convert.ToString(((TypedValue)
                    args.GetValue(1)).Value);
                ed.WriteMessage("\n; error: bad argument" +
                    " type: stringp " + dump2 + " ");
                return null;
            }
            // Only a real is accepted for the station, so a LISP integer such as 100 is rejected
            // and must be passed as 100.0.
            if (args_arr[2].TypeCode != (int)LispDataType.Double)
            {
                string dump3 = Convert.ToString(((TypedValue)
                    args.GetValue(2)).Value);
                ed.WriteMessage("\n; error: bad argument" +
                    " type: numberp " + dump3 + " ");
                return null;
            }
            // Parses the two list slots from the flat buffer, where a LISP list arrives as
            // ListBegin, its items and ListEnd, and an empty list arrives as Nil. jj walks the
            // buffer: ("2A3F" "Base" 100.0 ("Top" "Datum") nil) becomes Text, Text, Double,
            // ListBegin, Text, Text, ListEnd, Nil. jj moves from 3 to 7 after the first list and
            // to 8 after the nil, which equals the length and passes the final check.
            int jj = 3;
            if (args_arr[jj].TypeCode == (int)LispDataType.ListBegin)
            {
                //this Loop is only if supplied Link code list
                jj = jj + 1;
                // The loop stops at ListEnd; each item is checked for text in the body before the
                // iterator adds it and moves jj on.
                for (; args_arr[jj].TypeCode != (int)LispDataType.ListEnd;
                    LnkLst.Add(Convert.ToString(((TypedValue)args.GetValue(jj)).Value)), jj++)
                {
                    if (args_arr[jj].TypeCode != (int)LispDataType.Text)
                    {
                        string dump4 = Convert.ToString(((TypedValue)args.GetValue(jj)).Value);
                        ed.WriteMessage("\n; error: bad argument" +
                            " type in link code list: stringp " + dump4 + " ");
                        return null;
                    }
                }
                // Steps past the ListEnd so jj points at the feature line code slot.
                jj = jj + 1;
            }
            else if (args_arr[jj].TypeCode == (int)LispDataType.Nil)
            { jj = jj + 1; }
            else
            {
                string dump4 = Convert.ToString(((TypedValue)args.GetValue(jj)).Value);
                ed.WriteMessage("\n; error: bad argument type: listp " + dump4 + " ");
                return null;
            }

            if (args_arr[jj].TypeCode == (int)LispDataType.ListBegin)
            {
                //this Loop is only if supplied Feature Line code list
                jj = jj + 1;
                for (; args_arr[jj].TypeCode != (int)LispDataType.ListEnd;
                    FLnLst.Add(Convert.ToString(((TypedValue)args.GetValue(jj)).Value)), jj++)
                {
                    if (args_arr[jj].TypeCode != (int)LispDataType.Text)
                    {
                        string dump5 = Convert.ToString(((TypedValue)args.GetValue(jj)).Value);
                        ed.WriteMessage("\n; error: bad argument type in" +
                            " feature line code list: stringp " + dump5 + " ");
                        return null;
                    }
                }
                jj = jj + 1;
            }
            else if (args_arr[jj].TypeCode == (int)LispDataType.Nil)
            { jj = jj + 1; }
            else
            {
                string dump4 = Convert.ToString(((TypedValue)args.GetValue(jj)).Value);
                ed.WriteMessage("\n; error: bad argument type: listp " + dump4 + " ");
                return null;
            }
            // Anything left after both list slots counts as extra arguments.
            if (args.Length != jj)
            {
                ed.WriteMessage("\n; error: too many arguments ");
                return null;
            }
            //At this point the arguments have been checked

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database dbase = doc.Database;

            string CorrHandle = (((TypedValue)args.GetValue(0)).Value).ToString();
            string corrBasn = (((TypedValue)args.GetValue(1)).Value).ToString();
            double corridorstation = Convert.ToDouble(((TypedValue)args.GetValue(2)).Value);
            List<Point3d> SOEList = new List<Point3d>();

            try
            {
                // Start the transaction
                using (Transaction ObjTrans = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    long correnhan = Convert.ToInt64(CorrHandle, 16);
                    Handle corrdhwg = new Handle(correnhan);
                    ObjectId arcid = dbase.GetObjectId(false, corrdhwg, 0);
                    Corridor objectCorridor;
                    objectCorridor = (Corridor)ObjTrans.GetObject(arcid, OpenMode.ForWrite);
                    BaselineCollection objectBaselines = objectCorridor.Baselines;
                    int baselinenumber = 1;
                    foreach (Baseline objectBaseline in objectBaselines)
                    {
                        string objectBaseName = objectBaseline.Name;
                        if (objectBaseName == "") objectBaseName = "No Name " + baselinenumber++;
                        if (corrBasn == objectBaseName)
                        {
                            ObjectId BaseAlignment = ((Autodesk.Civil.Roadway.DatabaseServices.BaseBaseline)objectBaseline).AlignmentId;
                            Alignment AlgObject = (Alignment)ObjTrans.GetObject(BaseAlignment, OpenMode.ForRead);
                            string baselinename = ((Autodesk.Civil.DatabaseServices.Entity)AlgObject).Name;
                            ObjectId Profileroj = ((BaseBaseline)objectBaseline).ProfileId;
                            Profile ProfileObject = (Profile)ObjTrans.GetObject(Profileroj, OpenMode.ForRead);
                            BaselineRegionCollection RegionNames = objectBaseline.BaselineRegions;

                            foreach (BaselineRegion Reg in RegionNames)
                            {
                                double sReg = Reg.StartStation;
                                double eReg = Reg.EndStation;
                                // Both region ends are inclusive, so a station on a shared
                                // boundary is handled by each region that touches it.
                                if ((sReg <= corridorstation) && (corridorstation <= eReg))
                                {
                                    AppliedAssemblyCollection AppAsmCol = Reg.AppliedAssemblies;
                                    // Looks up the applied assembly at the requested station; its
                                    // calculated links are what LnkSOE searches.
                                    AppliedAssembly AppAsm = AppAsmCol.GetItemAt(corridorstation);
                                    CalculatedLinkCollection LinkColl = AppAsm.Links;
                                    // The profile elevation at the station is passed to OffAlgn,
                                    // which adds it only for points on feature-line baselines.
                                    double elevC = ProfileObject.ElevationAt(corridorstation);

                                    //Use this method if Link code asked for
                                    if (0 < LnkLst.Count)
                                    {
                                        // Link codes are only searched when the caller supplied a
                                        // non-nil link code list.
                                        SOEList = LnkSOE(LnkLst, LinkColl
                                            , elevC, AlgObject);
                                    }

                                    //Get Feature Lines at the desired station
                                    if (0 < FLnLst.Count)
                                    {
                                        BaselineFeatureLines BFLines = objectBaseline.MainBaselineFeatureLines;
                                        FeatureLineCollectionMap FLColMap = BFLines.FeatureLineCollectionMap;
                                        SOEList = FlSOE(FLnLst, FLColMap, corridorstation
                                            , SOEList, AlgObject);
                                        BaselineFeatureLinesCollection BFLinesC = objectBaseline.OffsetBaselineFeatureLinesCol;
                                        if (0 < BFLinesC.Count)
                                        {
                                            // Offset baseline feature lines are searched at the
                                            // requested station and at every station already found
                                            // in SOEList.
                                            List<double> offSta = ckOffSta(SOEList, corridorstation);
                                            foreach (double offstation in offSta)
                                            {
                                                foreach (BaselineFeatureLines Boff in BFLinesC)
                                                {
                                                    FLColMap = Boff.FeatureLineCollectionMap;
                                                    SOEList = FlSOE(FLnLst, FLColMap, offstation
                                                        , SOEList, AlgObject);
                                                }
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                    if (0 < SOEList.Count)
                    {
                        // Points are sorted by Y, which holds the offset, so the output runs in
                        // ascending offset order.
                        IOrderedEnumerable<Point3d> OrdLst = SOEList.OrderBy(p => p.Y);
                        // The result has the form (station ((sta off elev) (sta off elev) ...)).
                        rb_out.Add(new TypedValue((int)LispDataType.ListBegin));  //Start Output List
                        rb_out.Add(new TypedValue((int)LispDataType.Double, corridorstation));
                        rb_out.Add(new TypedValue((int)LispDataType.ListBegin));  // Start Coord List
                        foreach (Point3d pt3d in OrdLst)
                        {
                            rb_out.Add(new TypedValue((int)LispDataType.ListBegin));  // Start Coord List
                            rb_out.Add(new TypedValue((int)LispDataType.Double, pt3d.X));
                            rb_out.Add(new TypedValue((int)LispDataType.Double, pt3d.Y));
                            rb_out.Add(new TypedValue((int)LispDataType.Double, pt3d.Z));
                            rb_out.Add(new TypedValue((int)LispDataType.ListEnd));  // End Coord List

                        }
                        rb_out.Add(new TypedValue((int)LispDataType.ListEnd));  // End Coordinate List
                        rb_out.Add(new TypedValue((int)LispDataType.ListEnd)); // End Output List
                    }
                    else { rb_out = null; }
                    ObjTrans.Commit();
                }//End of Using Loop
            }//End of Try Loop

            catch (System.Exception ex)
            {
                // Exceptions inside the transaction, including a bad handle or indexing errors,
                // are printed and returned to LISP as nil.
                ed.WriteMessage("\nException Message is  : " + ex.Message.ToString());
                rb_out = null;

            }

            return rb_out;
        }

    }
}
