/*
 * Exposes AutoLISP-callable functions that read or edit pipes, structures and profile-view parts
 * in the active drawing, plus a few plan-geometry helpers. Each Lisp function first checks the
 * argument count and types in its ResultBuffer. On bad input it writes a message to the editor and
 * returns null or false. Otherwise it turns the hex handle string into an ObjectId, opens the
 * object in a transaction on the working database, and either packs its properties into a Lisp
 * list or changes it. Curved pipes go through smArc3Pnts, which uses smAngle, smPolar, smInters
 * and smAATR to rebuild the arc center and a counter-clockwise end order from three points.
 * Exceptions inside the transaction are caught and reported, so the caller receives whatever
 * result was built so far instead of an error.
 */
using System;
using System.Collections.Generic;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices.Filters;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.Runtime;


using Civil3Dall = Autodesk.Civil.PipeNetwork;
using Civil3D = Autodesk.Civil.DatabaseServices;
using Civil3Dnet = Autodesk.Civil.PipeNetwork.DatabaseServices;



namespace VellaVo.C3DTools
{
    /// <summary>
    /// Holds no fields, so each method depends only on its arguments and on the drawing that is
    /// active when it is called.
    /// </summary>
    class C3DPipeNetworks
    {
        #region Geometry
        /// <summary>
        /// Result of smArc3Pnts: the two arc ends ordered so the arc runs counter-clockwise from
        /// stPnt to edPnt, plus the circle center. All three stay at the origin when no center
        /// could be found.
        /// </summary>
        public class Arc3Pnts
        {
            public Point3d stPnt = new Point3d();
            /// <summary>
            /// Center of the circle through the three input points, not a point on the arc.
            /// </summary>
            public Point3d radPnt = new Point3d();
            public Point3d edPnt = new Point3d();
        }

        // Finds the center of the arc through three points and orders the arc ends counter-clockwise.
        public static Arc3Pnts smArc3Pnts(Point3d stPnt, Point3d midPnt, Point3d edPnt)
        {
            // Starts with all three points at the origin and returns them unchanged if the two
            // bisectors do not cross, for example when the three points are collinear.
            Arc3Pnts arcPnts = new Arc3Pnts();

            // All three points are flattened to Z = 0 so the center and angles are worked out in
            // plan. The returned points carry no elevation, so callers read Z from the pipe's own
            // start and end points.
            stPnt = new Point3d(stPnt.X, stPnt.Y, 0);
            midPnt = new Point3d(midPnt.X, midPnt.Y, 0);
            edPnt = new Point3d(edPnt.X, edPnt.Y, 0);

            double firstAngle = smAngle(stPnt, midPnt);
            double secondAngle = smAngle(midPnt, edPnt);
            double thirdAngle = 0;

            // Builds the perpendicular bisector of each chord: the chord midpoint plus a second
            // point 100 units away at the chord angle plus 90 degrees. The 100 only fixes a
            // direction, because smInters treats each pair as an infinite line.
            Point3d firstMidPnt = smPolar(stPnt, firstAngle, stPnt.DistanceTo(midPnt) / 2);
            Point3d firstPerpPnt = smPolar(firstMidPnt, firstAngle + (Math.PI / 2), 100);
            Point3d secondMidPnt = smPolar(midPnt, secondAngle, midPnt.DistanceTo(edPnt) / 2);
            Point3d secondPerpPnt = smPolar(secondMidPnt, secondAngle + (Math.PI / 2), 100);

            Point3d radPnt = new Point3d();
            // The bisectors of two chords of a circle meet at its center. Example: start (1,0),
            // mid (0,1), end (-1,0) give chord angles 3π/4 and 5π/4. The bisectors run through
            // (0.5,0.5) and (-0.5,0.5) and both pass through (0,0), which becomes radPnt.
            bool found = smInters(firstMidPnt, firstPerpPnt, secondMidPnt, secondPerpPnt, out radPnt);
            if (found)
            {
                firstAngle = smAngle(radPnt, stPnt);
                secondAngle = smAngle(radPnt, midPnt);
                thirdAngle = smAngle(radPnt, edPnt);

                // Measures counter-clockwise sweeps from the center. For angles 0, π/2 and π
                // (start, mid, end), the sweeps start→mid and mid→end are π/2 each, summing to π,
                // which equals start→end. The order is then counter-clockwise and is kept.
                double stToMid = smAATR(firstAngle, secondAngle);
                double midToEd = smAATR(secondAngle, thirdAngle);
                double stToEd = smAATR(firstAngle, thirdAngle);

                // If the points run clockwise, the sum overshoots, so the ends are swapped.
                // Example: start (-1,0), mid (0,1), end (1,0) give angles π, π/2 and 0. The two
                // sweeps are 3π/2 each, summing to 3π, while start→end is π, so stPnt becomes
                // (1,0). The tolerance is 0.0001 radians.
                if (smEqual(stToMid + midToEd, stToEd, 0.0001))
                {
                    arcPnts.stPnt = stPnt;
                    arcPnts.edPnt = edPnt;
                    arcPnts.radPnt = radPnt;
                }
                else
                {
                    arcPnts.stPnt = edPnt;
                    arcPnts.edPnt = stPnt;
                    arcPnts.radPnt = radPnt;
                }
            }
            return arcPnts;
        }

        // Angle in radians (0 to 2PI) from spoint to epoint.
        public static double smAngle(Point3d spoint, Point3d epoint)
        {
            // Only X and Y are used. When dx is 0, dy/dx is ±infinity, and Atan gives ±π/2:
            // straight up yields π/2, and straight down yields 3π/2 through the dy < 0 branch.
            // Identical points give 0/0, which is NaN.
            double dx = epoint.X - spoint.X;
            double dy = epoint.Y - spoint.Y;
            double ang = Math.Atan(dy / dx);

            // Atan only returns values in (-π/2, π/2), so any direction with dx < 0 needs π added.
            // Example: dx = -1, dy = -1 gives Atan(1) = π/4, returned as 5π/4. The next branch
            // gives the same formula for dy >= 0.
            if (dx < 0 && dy < 0)
            {
                return Math.PI + ang;
            }
            else if (dx < 0)
            {
                return Math.PI + ang;
            }
            else if (dy < 0)
            {
                // dx >= 0 with dy < 0 is the fourth quadrant, where Atan is negative. Adding 2π
                // keeps the result in [0, 2π). Example: dx = 1, dy = -1 gives -π/4 + 2π = 7π/4.
                return (2 * Math.PI) + ang;
            }
            else
            {
                // First quadrant, or the positive X axis when dy is 0, which returns 0.
                return ang;
            }
        }

        /// <summary>
        /// Moves in the XY plane only and keeps the input Z. smArc3Pnts relies on this to build its
        /// bisector points.
        /// </summary>
        public static Point3d smPolar(Point3d point, double angle, double distance)
        {
            return new Point3d(point.X + distance * Math.Cos(angle), point.Y + distance * Math.Sin(angle), point.Z);
        }

        // Counter-clockwise angle from sangle to eangle.
        public static double smAATR(double sangle, double eangle)
        {
            // For inputs in [0, 2π) the result is also in [0, 2π). Example: sangle 3π/2 and eangle
            // π/2 take the wrap branch, giving 2π + π/2 - 3π/2 = π. Equal angles give 0, not a
            // full turn.
            if (sangle < eangle)
            {
                return eangle - sangle;
            }
            else if (eangle < sangle)
            {
                return (2 * Math.PI) + eangle - sangle;
            }
            else
            {
                return 0;
            }
        }

        public static bool smEqual(double dbl1, double dbl2, double fuzz)
        {
            // The comparison is inclusive, so a difference exactly equal to fuzz counts as equal.
            double diff = Math.Abs(dbl1 - dbl2);
            return diff <= fuzz;
        }

        // Intersection of the infinite lines pnt1-pnt2 and pnt3-pnt4.
        public static bool smInters(Point3d pnt1, Point3d pnt2, Point3d pnt3, Point3d pnt4, out Point3d pntInt)
        {
            // Uses the determinant form of the two-line intersection on X and Y only. Input Z
            // values are ignored and the result has Z = 0.
            double x1 = pnt1.X;
            double y1 = pnt1.Y;
            double x2 = pnt2.X;
            double y2 = pnt2.Y;
            double x3 = pnt3.X;
            double y3 = pnt3.Y;
            double x4 = pnt4.X;
            double y4 = pnt4.Y;

            double denom = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);
            // An exact zero means parallel or coincident lines, or a pair given as one repeated
            // point. Nearly parallel lines are not caught here and produce very distant
            // coordinates instead.
            if (denom == 0)
            {
                pntInt = new Point3d();
                return false;
            }
            else
            {
                // Example with lines (0,0)-(1,1) and (0,1)-(1,0): denom is -2, the X numerator is
                // -1 and the Y numerator is -1, giving the intersection (0.5, 0.5).
                double intX = ((x3 - x4) * (x1 * y2 - y1 * x2) - (x1 - x2) * (x3 * y4 - y3 * x4)) / denom;
                double intY = ((y3 - y4) * (x1 * y2 - y1 * x2) - (y1 - y2) * (x3 * y4 - y3 * x4)) / denom;
                pntInt = new Point3d(intX, intY, 0);
                return true;
            }
        }
        #endregion

        #region Pipes
        //=== (smGetPipeData PipeHandle)
        [LispFunction("smGetPipeData")]
        public ResultBuffer smGetPipeData(ResultBuffer resBuf)
        {

            // Every validation and exception message below is written to this editor's command
            // line.
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            ResultBuffer returnedBuffer = new ResultBuffer();

            // A Lisp call with no arguments arrives here as a null buffer rather than an empty
            // one.
            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string ");
                return null;
            }
            System.Array args = (System.Array)resBuf.AsArray();

            // Exactly one argument is accepted.
            if (args.Length < 1)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string ");
                return null;
            }
            else if (1 < args.Length)
            {
                ed.WriteMessage("\n; error too many arguments: Pipe handle string ");
                return null;
            }


            TypedValue[] tvs = resBuf.AsArray();

            // The handle has to arrive as a Lisp string of hex digits. A bare integer is rejected
            // here rather than converted.
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
                return null;
            }


            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database dwgInput = dwg.Database;


            string pipeHandle = Convert.ToString(((TypedValue)(args.GetValue(0))).Value);

            try
            {

                // The transaction comes from the working database, while the handle lookup below
                // uses the active document's database.
                using (Transaction trans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    // Parses the handle as base 16. Non-hex text throws FormatException, and more
                    // than 16 hex digits throws OverflowException. Both are caught at the bottom,
                    // and an empty buffer is returned.
                    Int64 intPipeHandle = Convert.ToInt64(pipeHandle, 16);
                    Handle han = new Handle(intPipeHandle);
                    // With createIfNotFound false, an unknown handle throws instead of returning a
                    // new id.
                    ObjectId id = dwgInput.GetObjectId(false, han, 0);
                    // A hard cast, so a handle belonging to anything other than a pipe throws
                    // InvalidCastException. The outer catch reports it.
                    Civil3Dnet.Pipe pipe = (Civil3Dnet.Pipe)trans.GetObject(id, OpenMode.ForRead);

                    string pName = pipe.Name;
                    string pDescription = pipe.Description;
                    string pNetworkName = pipe.NetworkName;
                    string pPartSizeName = pipe.PartSizeName;
                    string pMaterial = pipe.Material;

                    double insideHeight = pipe.InnerHeight;
                    double insideDiameter = pipe.InnerDiameterOrWidth;
                    double outsideHeight = pipe.OuterHeight;
                    double outsideDiameter = pipe.OuterDiameterOrWidth;

                    // -99999 is the value handed back to Lisp for any station or offset whose
                    // getter throws.
                    double StartStation = -99999;
                    double StartOffset = -99999;

                    double EndOffset = -99999;
                    double EndStation = -99999;

                    // EndOffset is read before EndStation. If the first getter throws, neither
                    // value changes. If only the second throws, EndOffset keeps its real value.
                    // The start pair below works the same way.
                    try
                    {
                        EndOffset = pipe.EndOffset;
                        EndStation = pipe.EndStation;
                    }
                    catch { }

                    try
                    {
                        StartStation = pipe.StartStation;
                        StartOffset = pipe.StartOffset;
                    }
                    catch { }
                    double Slope = pipe.Slope;
                    double Length2DCenterToCenter = pipe.Length2DCenterToCenter;
                    double Length2DToInsideEdge = pipe.Length2DToInsideEdge;
                    double Length3DCenterToCenter = pipe.Length3DCenterToCenter;
                    double Length3DToInsideEdge = pipe.Length3DToInsideEdge;

                    // An end with no structure gives a null id. GetObject then throws, the empty
                    // catch swallows it, and the name and handle stay as empty strings.
                    ObjectId startStructId = pipe.StartStructureId;
                    string startStructHandle = "";
                    string startStructName = "";
                    ObjectId endStructId = pipe.EndStructureId;
                    string endStructHandle = "";
                    string endStructName = "";

                    try
                    {
                        Civil3Dnet.Structure startStruct = (Civil3Dnet.Structure)trans.GetObject(startStructId, OpenMode.ForRead);
                        startStructName = startStruct.Name;
                        // Handle.ToString gives the same hex form this function accepts, so the
                        // caller can pass it straight to smGetStructureData.
                        startStructHandle = startStruct.Handle.ToString();
                    }
                    catch { }
                    try
                    {
                        Civil3Dnet.Structure endStruct = (Civil3Dnet.Structure)trans.GetObject(endStructId, OpenMode.ForRead);
                        endStructName = endStruct.Name;
                        endStructHandle = endStruct.Handle.ToString();
                    }
                    catch { }

                    double WallThickness = pipe.WallThickness;

                    double radius = 0;
                    double bearing = 0;
                    double exitAngle = 0;
                    Point2d center = new Point2d();
                    Point3d arcStPnt = new Point3d();
                    Point3d arcEdPnt = new Point3d();

                    // Curved pipes are recognised by the enum's text name. Straight pipes keep
                    // center (0,0), radius 0 and exitAngle 0, and take bearing from pipe.Bearing.
                    if ("Curved" == pipe.SubEntityType.ToString())
                    {
                        radius = pipe.Radius;
                        double param1 = pipe.StartParam;
                        double param2 = pipe.EndParam;
                        // The parameter midway between StartParam and EndParam gives a third point
                        // on the arc, distinct from both ends, which smArc3Pnts needs to find the
                        // center.
                        double param3 = (param1 + param2) / 2;

                        Point3d arcPnt = pipe.GetPointAtParam(param3);
                        Arc3Pnts arcPnts = smArc3Pnts(pipe.StartPoint, arcPnt, pipe.EndPoint);
                        arcStPnt = arcPnts.stPnt;
                        arcEdPnt = arcPnts.edPnt;
                        Point3d radPnt = arcPnts.radPnt;
                        center = new Point2d(radPnt.X, radPnt.Y);
                        // Both angles are plan angles in radians from the center, in [0, 2π).
                        // bearing points to the counter-clockwise-first end, which may be the
                        // pipe's end point rather than its start point.
                        bearing = smAngle(radPnt, arcStPnt);
                        exitAngle = smAngle(radPnt, arcEdPnt);
                    }
                    else
                    {
                        center = new Point2d(0, 0);
                        radius = 0;
                        bearing = pipe.Bearing;
                    }


                    Point3d sPnt = pipe.StartPoint;
                    Point3d ePnt = pipe.EndPoint;

                    // Adds half the inner diameter downward and half the outer diameter upward to
                    // each end's Z. Example: start Z 100 with inner diameter 0.6 and outer 0.7
                    // gives 99.7 and 100.35.
                    double hOffset = -(insideDiameter / 2);
                    double insideHeightWSTop = sPnt.Z + hOffset;
                    double insideHeightWETop = ePnt.Z + hOffset;

                    hOffset = (outsideDiameter) / 2;
                    double outsideHeightWSTop = sPnt.Z + hOffset;
                    double outsideHeightWETop = ePnt.Z + hOffset;

                    // Builds one flat list of 32 items: 5 strings, 11 doubles, 3 plan points, 6
                    // elevations, radius, bearing, exit angle and 4 structure strings. Position is
                    // the only thing that identifies each value to the caller, so reordering or
                    // inserting items changes their meaning.
                    returnedBuffer.Add(new TypedValue((int)LispDataType.ListBegin));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, pName));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, pDescription));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, pNetworkName));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, pPartSizeName));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, pMaterial));

                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, insideDiameter));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, StartStation));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, StartOffset));

                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, EndStation));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, EndOffset));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, WallThickness));

                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, Length2DCenterToCenter));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, Length3DCenterToCenter));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, Length2DToInsideEdge));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, Length3DToInsideEdge));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, Slope));

                    // Only X and Y of the ends are returned here; their elevations follow as
                    // separate doubles.
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Point2d, new Point2d(sPnt.X, sPnt.Y)));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Point2d, new Point2d(ePnt.X, ePnt.Y)));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Point2d, center));  // center of radius

                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, outsideHeightWSTop));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, sPnt.Z));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, insideHeightWSTop));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, outsideHeightWETop));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, ePnt.Z));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, insideHeightWETop));

                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, radius));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, bearing));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, exitAngle));

                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, startStructName));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, startStructHandle));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, endStructName));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, endStructHandle));
                    returnedBuffer.Add(new TypedValue((int)LispDataType.ListEnd));

                    // Nothing was opened for write, so committing only closes the transaction.
                    trans.Commit();

                }

            }
            catch (System.Exception e)
            {
                // No leading newline is written. After this, the buffer is returned holding
                // whatever was added before the exception, usually nothing.
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }

            return returnedBuffer;

        }

        //=== (smPipeStructureUpdate PipeHandle)
        [LispFunction("smPipeStructureUpdate")]
        public bool smPipeStructureUpdate(ResultBuffer resBuf)
        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            // Stays false on every early return and on any exception. It becomes true only after
            // both ends have been processed.
            bool ans = false;

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string ");
                return ans;
            }
            System.Array args = (System.Array)resBuf.AsArray();

            if (args.Length < 1)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string ");
                return ans;
            }
            else if (1 < args.Length)
            {
                ed.WriteMessage("\n; error too many arguments: Pipe handle string ");
                return ans;
            }


            TypedValue[] tvs = resBuf.AsArray();

            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
                return ans;
            }


            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database dwgInput = dwg.Database;


            string pipeHandle = Convert.ToString(((TypedValue)(args.GetValue(0))).Value);

            try
            {

                using (Transaction trans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 intPipeHandle = Convert.ToInt64(pipeHandle, 16);
                    Handle han = new Handle(intPipeHandle);
                    ObjectId id = dwgInput.GetObjectId(false, han, 0);
                    // The pipe is only read. The structures at its ends are opened for write
                    // separately.
                    Civil3Dnet.Pipe pipe = (Civil3Dnet.Pipe)trans.GetObject(id, OpenMode.ForRead);

                    // Get the Start and End Structure of the input pipe
                    // Call the Auto-resize utility method on these structures

                    ObjectId startStructId = pipe.StartStructureId;
                    ObjectId endStructId = pipe.EndStructureId;

                    // An unconnected end has a null id and is skipped, so a pipe with no
                    // structures still returns true.
                    if (!startStructId.IsNull)
                    {
                        Civil3Dnet.Structure startStructure = (Civil3Dnet.Structure)trans.GetObject(startStructId, OpenMode.ForWrite);
                        // The structure's sump control mode is saved, switched to ByDepth for
                        // ResizeByPipeDepths, then restored. If the resize throws, the transaction
                        // is disposed without Commit, so the mode change and any resize are rolled
                        // back together.
                        Civil3Dnet.StructureControlSumpType saveControlType = startStructure.ControlSumpBy;
                        startStructure.ControlSumpBy = Autodesk.Civil.PipeNetwork.DatabaseServices.StructureControlSumpType.ByDepth;
                        startStructure.ResizeByPipeDepths();
                        startStructure.ControlSumpBy = saveControlType;
                    }
                    if (!endStructId.IsNull)
                    {
                        Civil3Dnet.Structure endStructure = (Civil3Dnet.Structure)trans.GetObject(endStructId, OpenMode.ForWrite);
                        Civil3Dnet.StructureControlSumpType saveControlType = endStructure.ControlSumpBy;
                        endStructure.ControlSumpBy = Autodesk.Civil.PipeNetwork.DatabaseServices.StructureControlSumpType.ByDepth;
                        endStructure.ResizeByPipeDepths();
                        endStructure.ControlSumpBy = saveControlType;
                    }


                    ans = true;
                    // Commits the changes to both structures at once. An exception at the second
                    // structure therefore also discards the first one's changes.
                    trans.Commit();

                }

            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }

            return ans;

        }

        //=== (smGetPipeElevAt PipePartHandle X_Loc Y_Loc)
        [LispFunction("smGetPipeElevAt")]
        public ResultBuffer smGetPipeElevAt(ResultBuffer resBuf)
        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            ResultBuffer returnedBuffer = new ResultBuffer();

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string, x double, y double ");
                return null;
            }
            System.Array args = (System.Array)resBuf.AsArray();

            // Exactly three arguments: the handle string, then X and Y.
            if (args.Length < 3)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string, x double, y double ");
                return null;
            }
            else if (3 < args.Length)
            {
                ed.WriteMessage("\n; error too many arguments: Pipe handle string, x double, y double ");
                return null;
            }


            TypedValue[] tvs = resBuf.AsArray();

            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
                return null;
            }
            // X and Y must be Lisp reals. An integer such as 5, rather than 5.0, fails this check.
            if (tvs[1].TypeCode != (int)LispDataType.Double)
            {
                ed.WriteMessage("\nInvalid argument. x not a double. ");
                return null;
            }
            if (tvs[2].TypeCode != (int)LispDataType.Double)
            {
                ed.WriteMessage("\nInvalid argument. y not a double. ");
                return null;
            }


            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database dwgInput = dwg.Database;


            string pipeHandle = Convert.ToString(((TypedValue)(args.GetValue(0))).Value);

            double testX = (double)((TypedValue)(args.GetValue(1))).Value;

            double testY = (double)((TypedValue)(args.GetValue(2))).Value;

            // The pick is set to Z = 0 and is matched against the pipe in plan only.
            Point3d testPnt = new Point3d(testX, testY, 0);

            double outerPipeHeight = 0.0;
            double innerPipeHeight = 0.0;
            double length3DCenterToCenter = 0.0;
            double closestPntInvert = 0.0;
            double highPipePnt = 0.0;
            double lowPipePnt = 0.0;
            double closestPntTopOuter = 0.0;
            double closestPntTopInner = 0.0;

            try
            {
                using (Transaction trans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 intPipeHandle = Convert.ToInt64(pipeHandle, 16);
                    Handle han = new Handle(intPipeHandle);
                    ObjectId id = dwgInput.GetObjectId(false, han, 0);
                    Civil3Dnet.Pipe pipe = (Civil3Dnet.Pipe)trans.GetObject(id, OpenMode.ForRead);

                    innerPipeHeight = pipe.InnerHeight;
                    outerPipeHeight = pipe.OuterHeight;
                    length3DCenterToCenter = pipe.Length3DCenterToCenter;

                    Point3d startPnt = pipe.StartPoint;
                    Point3d endPnt = pipe.EndPoint;
                    Point3d centerPnt = Point3d.Origin;
                    Vector3d arbitraryVector = new Vector3d(0, 0, 1);


                    // A Radius of exactly 0 is treated as a straight pipe.
                    if (0 == pipe.Radius) // Pipe is a line
                    {
                        // A temporary Line that is never added to the database. Projecting along Z
                        // with extend false finds the nearest plan point within the segment. The
                        // result lies on the 3D line, so its Z is already the interpolated
                        // centerline elevation.
                        Line pipeLine = new Line(startPnt, endPnt);
                        centerPnt = pipeLine.GetClosestPointTo(testPnt, arbitraryVector, false);
                    }
                    else
                    {
                        double arcStartParam = pipe.StartParam;
                        double arcEndParam = pipe.EndParam;
                        double arcMidParam = (arcStartParam + arcEndParam) / 2;
                        Point3d midPointOfArc = pipe.GetPointAtParam(arcMidParam);
                        double pipeSlope = pipe.Slope;
                        double startElev = startPnt.Z;
                        double endElev = endPnt.Z;
                        // Forces the slope's sign to follow the actual rise from start to end.
                        // Example: start Z 100, end Z 99 and Slope 0.01 become -0.01. Equal
                        // elevations keep the stored slope unchanged.
                        if (startElev < endElev)
                        {
                            if (pipeSlope < 0)
                                pipeSlope = -pipeSlope;
                        }
                        else if (endElev < startElev)
                        {
                            if (0 < pipeSlope)
                                pipeSlope = -pipeSlope;
                        }

                        // The three points are flattened inside smArc3Pnts, so the center and the
                        // arc ends come back at Z = 0.
                        Arc3Pnts arcPnts = smArc3Pnts(startPnt, midPointOfArc, endPnt);
                        Point3d arcStPnt = arcPnts.stPnt;
                        Point3d arcEdPnt = arcPnts.edPnt;
                        Point3d radPnt = arcPnts.radPnt;

                        double radius = Math.Abs(pipe.Radius);
                        double arcEnterAngle = smAngle(radPnt, arcStPnt);
                        double arcExitAngle = smAngle(radPnt, arcEdPnt);
                        // A temporary Arc in the XY plane at Z = 0, running counter-clockwise from
                        // the angle of arcStPnt to that of arcEdPnt. It is built only for
                        // geometric queries.
                        Autodesk.AutoCAD.DatabaseServices.Arc pipeArc = new Autodesk.AutoCAD.DatabaseServices.Arc(radPnt, radius, arcEnterAngle, arcExitAngle);

                        centerPnt = pipeArc.GetClosestPointTo(testPnt, arbitraryVector, false);

                        // Nearest point on the flat arc in plan. Its Z is 0, so the elevation is
                        // recomputed below.
                        centerPnt = pipeArc.GetClosestPointTo(testPnt, false);

                        // Arc length from the arc's start, which is the counter-clockwise-first
                        // end, to the nearest point.
                        double parmZ = pipeArc.GetDistAtPoint(centerPnt);
                        // The pipe's 2D center-to-center length stands in for the full arc length.
                        // The remainder is the distance from the other end.
                        double length = pipe.Length2DCenterToCenter;
                        // length remaining
                        double lenRemain = length - parmZ;
                        // An exact compare is enough here because arcStPnt was built from a copy
                        // of one of the pipe end coordinates. Example: startElev 100, slope -0.01
                        // and distance 20 give 99.8. If the arc starts at the pipe's end instead,
                        // a length of 50 leaves 30 from the start, giving 99.7.
                        if (startPnt.X == arcStPnt.X && startPnt.Y == arcStPnt.Y)
                        {
                            // need to elevation at new center point which is just a slope calculation and station difference.
                            double locElev = startElev + (pipeSlope * parmZ);
                            centerPnt = new Point3d(centerPnt.X, centerPnt.Y, locElev);
                        }
                        else
                        {
                            // need to elevation at new center point which is just a slope calculation opposite direction and length remaining.
                            double locElev = startElev + (pipeSlope * lenRemain);
                            centerPnt = new Point3d(centerPnt.X, centerPnt.Y, locElev);
                        }
                    }
                    // Starts from minus half the inner height and scales it by cos θ, where sin θ
                    // is the rise over the 3D length. Example: inner height 0.6, rise -1 over 50
                    // gives about -0.29994. lowPipePnt is then Z + 0.29994 and highPipePnt is Z -
                    // 0.29994.
                    double pipeOuterHalf = -(innerPipeHeight / 2);
                    double anSin = (endPnt.Z - startPnt.Z) / length3DCenterToCenter;
                    double theta = Math.Asin(anSin);
                    pipeOuterHalf = pipeOuterHalf * (Math.Cos(theta));
                    lowPipePnt = centerPnt.Z - pipeOuterHalf;
                    highPipePnt = centerPnt.Z + pipeOuterHalf;
                    closestPntInvert = centerPnt.Z;

                    // The same cos θ scaling is applied to half the outer height. Example: outer
                    // height 0.7 gives about 0.34993, added to Z for closestPntTopOuter and
                    // subtracted from Z for closestPntTopInner.
                    pipeOuterHalf = (outerPipeHeight) / 2;
                    pipeOuterHalf = pipeOuterHalf * (Math.Cos(theta));
                    closestPntTopOuter = centerPnt.Z + pipeOuterHalf;

                    closestPntTopInner = centerPnt.Z - pipeOuterHalf;

                    // Returns five doubles in this fixed order: closestPntTopOuter, lowPipePnt,
                    // closestPntInvert, highPipePnt and closestPntTopInner.
                    returnedBuffer.Add(new TypedValue((int)LispDataType.ListBegin));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, closestPntTopOuter));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, lowPipePnt));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, closestPntInvert));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, highPipePnt));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, closestPntTopInner));
                    returnedBuffer.Add(new TypedValue((int)LispDataType.ListEnd));

                    trans.Commit();

                }

            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }
            // On an exception the buffer is returned empty, not null.
            return returnedBuffer;
        }

        //=== (smGetPipeNear ProfileViewPipePartHandle Point)
        [LispFunction("smGetPipeNear")]
        public string smGetPipeEnd(ResultBuffer resBuf)
        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            // Stays null when the object is neither a pipe nor a profile view part, or when no
            // profile view contains the pick.
            string ans = null;

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: ProfileView Pipe handle string, point ");
                return null;
            }
            System.Array args = (System.Array)resBuf.AsArray();

            if (args.Length < 2)
            {
                ed.WriteMessage("\n; error too few arguments: ProfileView Pipe handle string, point ");
                return null;
            }
            else if (2 < args.Length)
            {
                ed.WriteMessage("\n; error too many arguments: ProfileView Pipe handle string, point ");
                return null;
            }


            TypedValue[] tvs = resBuf.AsArray();

            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. ProfileView Pipe handle not a string. ");
                return null;
            }
            // Either a 3D or a 2D point is accepted. A 2D point gets Z = 0.
            if (tvs[1].TypeCode != (int)LispDataType.Point3d && tvs[1].TypeCode != (int)LispDataType.Point2d)
            {
                ed.WriteMessage("\nInvalid argument. point ");
                return null;
            }


            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database dwgInput = dwg.Database;


            string ppvPipeHandle = Convert.ToString(((TypedValue)(args.GetValue(0))).Value);

            Point3d testPnt = new Point3d();
            if (tvs[1].TypeCode == (int)LispDataType.Point3d)
            {
                testPnt = (Point3d)tvs[1].Value;
            }
            else if (tvs[1].TypeCode == (int)LispDataType.Point2d)
            {
                Point2d tempPnt = (Point2d)tvs[1].Value;
                testPnt = new Point3d(tempPnt.X, tempPnt.Y, 0);
            }
            
            try
            {

                using (Transaction trans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 intPipeHandle = Convert.ToInt64(ppvPipeHandle, 16);
                    Handle han = new Handle(intPipeHandle);
                    ObjectId id = dwgInput.GetObjectId(false, han, 0);
                    // Opened as a plain DBObject so the same handle can be tested against both
                    // types below.
                    DBObject dbo = trans.GetObject(id, OpenMode.ForRead);

                    Point3d startPnt;
                    Point3d endPnt;
                    double lineStart = 0;
                    double lineEnd = 0;

                    testPnt = new Point3d(testPnt.X, testPnt.Y, 0);

                    // For a pipe in plan, both ends are flattened and the pick is compared against
                    // each. A tie goes to "start".
                    Civil3Dnet.Pipe pipe = dbo as Civil3Dnet.Pipe;
                    if (pipe != null)
                    {
                        startPnt = pipe.StartPoint;
                        endPnt = pipe.EndPoint;
                        startPnt = new Point3d(startPnt.X, startPnt.Y, 0);
                        endPnt = new Point3d(endPnt.X, endPnt.Y, 0);
                        lineStart = testPnt.DistanceTo(startPnt);
                        lineEnd = testPnt.DistanceTo(endPnt);
                        if (lineStart <= lineEnd)
                        {
                            ans = "start";
                        }
                        else
                        {
                            ans = "end";
                        }
                    }

                    // For a pipe part drawn in a profile view, the pick is in profile-view drawing
                    // space rather than plan. Each profile view that displays the model pipe is
                    // tried in turn.
                    Civil3Dnet.ProfileViewPart pipePP = dbo as Civil3Dnet.ProfileViewPart;
                    if (pipePP != null)
                    {
                        Civil3Dnet.Part pipePartModel = trans.GetObject(pipePP.ModelPartId, OpenMode.ForRead) as Civil3Dnet.Part;

                        ObjectIdCollection ppvIds = pipePartModel.GetProfileViewsDisplayingMe();
                        foreach (ObjectId ppvId in ppvIds)
                        {
                            Extents3d os = pipePP.GeometricExtents;
                            double ppvCenterWidth = ((os.MaxPoint.X - os.MinPoint.X) / 2) + os.MinPoint.X;
                            double ppvCenterHeight = ((os.MaxPoint.Y - os.MinPoint.Y) / 2) + os.MinPoint.Y;

                            Autodesk.Civil.Land.DatabaseServices.ProfileView ppv = trans.GetObject(ppvId, OpenMode.ForRead) as Autodesk.Civil.Land.DatabaseServices.ProfileView;
                            double testSta = 0;
                            double testOff = 0;
                            // Converts the pick into that view's station and elevation. testOff
                            // holds an elevation, not an offset.
                            ppv.FindStationAndElevationAtXY(testPnt.X, testPnt.Y, ref testSta, ref testOff);

                            // ppvStartSta holds StationEnd and ppvEndSta holds StationStart. The
                            // test below therefore reads StationStart <= station <= StationEnd.
                            double ppvStartSta = ppv.StationEnd;
                            double ppvEndSta = ppv.StationStart;
                            double ppvTopOff = ppv.ElevationMax;
                            double ppvBottomOff = ppv.ElevationMin;
                            double testOffX = 0;

                            // The pick must fall inside the view's elevation range and station
                            // range. Views that do not contain it are skipped. If several contain
                            // it, the last one processed sets the answer.
                            if (ppvBottomOff <= testOff && testOff <= ppvTopOff)
                            {
                                if (ppvEndSta <= testSta && testSta <= ppvStartSta)
                                {
                                    double testX = 0;
                                    double testY = 0;
                                    // Only pipe model parts are handled. A structure shown in the
                                    // view leaves ans unchanged.
                                    pipe = pipePartModel as Civil3Dnet.Pipe;
                                    if (pipe != null)
                                    {
                                        ObjectId alMid = ppv.AlignmentId;
                                        Autodesk.Civil.Land.DatabaseServices.Alignment alProfile = (Autodesk.Civil.Land.DatabaseServices.Alignment)trans.GetObject(alMid, OpenMode.ForRead);

                                        startPnt = pipe.StartPoint;
                                        testOff = startPnt.Z;
                                        // Each pipe end is projected into the view. Its station
                                        // comes from the view's alignment, its elevation is the
                                        // end's Z, and FindXYAtStationAndElevation turns the pair
                                        // back into drawing X,Y. testSta is overwritten here after
                                        // the range test has already used it.
                                        alProfile.StationOffset(startPnt.X, startPnt.Y, ref testSta, ref testOffX);
                                        ppv.FindXYAtStationAndElevation(testSta, testOff, ref testX, ref testY);
                                        startPnt = new Point3d(testX, testY, 0);
                                        endPnt = pipe.EndPoint;
                                        testOff = endPnt.Z;
                                        alProfile.StationOffset(endPnt.X, endPnt.Y, ref testSta, ref testOffX);
                                        ppv.FindXYAtStationAndElevation(testSta, testOff, ref testX, ref testY);
                                        endPnt = new Point3d(testX, testY, 0);

                                        // The pick is compared with both projected ends in view
                                        // space. A tie goes to "start".
                                        lineStart = testPnt.DistanceTo(startPnt);
                                        lineEnd = testPnt.DistanceTo(endPnt);
                                        if (lineStart <= lineEnd)
                                        {
                                            ans = "start";
                                        }
                                        else
                                        {
                                            ans = "end";
                                        }
                                    }
                                }
                            }
                        }
                    }
                    dbo.Dispose();
                    trans.Commit();
                }

            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }
            return ans;
        }

        //=== (smGetPartProfielViewName ProfileViewPipePartHandle Point)
        [LispFunction("smGetPartProfielViewName")]
        public string smGetProfielViewName(ResultBuffer resBuf)
        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            string ans = null;

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: ProfileViewPart handle string, point ");
                return null;
            }
            System.Array args = (System.Array)resBuf.AsArray();

            if (args.Length < 2)
            {
                ed.WriteMessage("\n; error too few arguments: ProfileViewPart handle string, point ");
                return null;
            }
            else if (2 < args.Length)
            {
                ed.WriteMessage("\n; error too many arguments: ProfileViewPart handle string, point ");
                return null;
            }


            TypedValue[] tvs = resBuf.AsArray();

            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. ProfileViewPart handle not a string. ");
                return null;
            }
            if (tvs[1].TypeCode != (int)LispDataType.Point3d && tvs[1].TypeCode != (int)LispDataType.Point2d)
            {
                ed.WriteMessage("\nInvalid argument. point ");
                return null;
            }


            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database dwgInput = dwg.Database;


            string ppvPipeHandle = Convert.ToString(((TypedValue)(args.GetValue(0))).Value);

            Point3d testPnt = new Point3d();
            if (tvs[1].TypeCode == (int)LispDataType.Point3d)
            {
                testPnt = (Point3d)tvs[1].Value;
            }
            else if (tvs[1].TypeCode == (int)LispDataType.Point2d)
            {
                Point2d tempPnt = (Point2d)tvs[1].Value;
                testPnt = new Point3d(tempPnt.X, tempPnt.Y, 0);
            }

            try
            {

                using (Transaction trans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 intPipeHandle = Convert.ToInt64(ppvPipeHandle, 16);
                    Handle han = new Handle(intPipeHandle);
                    ObjectId id = dwgInput.GetObjectId(false, han, 0);
                    DBObject dbo = trans.GetObject(id, OpenMode.ForRead);
                    // Only a profile view part is handled. Any other object type leaves the answer
                    // null without an error.
                    Civil3Dnet.ProfileViewPart pipePP = dbo as Civil3Dnet.ProfileViewPart;
                    if (pipePP != null)
                    {
                        Civil3Dnet.Part pipePartModel = trans.GetObject(pipePP.ModelPartId, OpenMode.ForRead) as Civil3Dnet.Part;

                        // Every profile view that displays the underlying model part is a
                        // candidate.
                        ObjectIdCollection ppvIds = pipePartModel.GetProfileViewsDisplayingMe();
                        foreach (ObjectId ppvId in ppvIds)
                        {
                            Autodesk.Civil.Land.DatabaseServices.ProfileView ppv = trans.GetObject(ppvId, OpenMode.ForRead) as Autodesk.Civil.Land.DatabaseServices.ProfileView;
                            double testSta = 0;
                            double testOff = 0;
                            // Converts the pick into station and elevation for this view. The
                            // range test is the same one smGetPipeEnd uses, StationStart <=
                            // station <= StationEnd.
                            ppv.FindStationAndElevationAtXY(testPnt.X, testPnt.Y, ref testSta, ref testOff);

                            double ppvStartSta = ppv.StationEnd;
                            double ppvEndSta = ppv.StationStart;
                            double ppvTopOff = ppv.ElevationMax;
                            double ppvBottomOff = ppv.ElevationMin;

                            if (ppvBottomOff <= testOff && testOff <= ppvTopOff)
                            {
                                if (ppvEndSta <= testSta && testSta <= ppvStartSta)
                                {
                                    // Not a break, so when views overlap the last matching view in
                                    // the collection wins.
                                    ans = ppv.Name;
                                }
                            }
                        }
                    }
                    dbo.Dispose();
                    trans.Commit();
                }

            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }
            return ans;
        }



        //=== (smSetPipeElev PipeHandle StartElevation EndElevation)
        [LispFunction("smSetPipeElev")]
        public bool smSetPipeElev(ResultBuffer resBuf)
        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            bool ans = false;

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string, start elevation, end elevation ");
                return false;
            }
            System.Array args = (System.Array)resBuf.AsArray();

            // Exactly three arguments: the handle string, then the start and end elevations.
            if (args.Length < 3)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string, start elevation, end elevation ");
                return false;
            }
            else if (3 < args.Length)
            {
                ed.WriteMessage("\n; error too many arguments: Pipe handle string, start elevation, end elevation ");
                return false;
            }


            TypedValue[] tvs = resBuf.AsArray();

            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
                return false;
            }
            // Both elevations must be Lisp reals. Integers are rejected.
            if (tvs[1].TypeCode != (int)LispDataType.Double)
            {
                ed.WriteMessage("\nInvalid argument. start elevation not a double ");
                return false;
            }
            if (tvs[2].TypeCode != (int)LispDataType.Double)
            {
                ed.WriteMessage("\nInvalid argument. end elevation not a double. ");
                return false;
            }

            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database dwgInput = dwg.Database;


            string pipeHandle = Convert.ToString(((TypedValue)(args.GetValue(0))).Value);

            double startElevX = (double)((TypedValue)(args.GetValue(1))).Value;

            double endElevX = (double)((TypedValue)(args.GetValue(2))).Value;

            try
            {

                using (Transaction trans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 intPipeHandle = Convert.ToInt64(pipeHandle, 16);
                    Handle han = new Handle(intPipeHandle);
                    ObjectId id = dwgInput.GetObjectId(false, han, 0);
                    // Opened for write. A handle that is not a pipe throws at the cast and is
                    // reported, and false is returned.
                    Civil3Dnet.Pipe pipe = (Civil3Dnet.Pipe)trans.GetObject(id, OpenMode.ForWrite);

                    Point3d startPnt = pipe.StartPoint;
                    Point3d endPnt = pipe.EndPoint;

                    // Keeps each end's plan X,Y and replaces only Z. Example: start (10,20,5) with
                    // 4.5 becomes (10,20,4.5).
                    startPnt = new Point3d(startPnt.X, startPnt.Y, startElevX);
                    endPnt = new Point3d(endPnt.X, endPnt.Y, endElevX);

                    // Both ends are written inside the same transaction, so a failure on either
                    // one discards both changes.
                    pipe.StartPoint = startPnt;
                    pipe.EndPoint = endPnt;

                    // Set just before Commit, so true means both assignments ran without throwing.
                    ans = true;
                    trans.Commit();

                }

            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }

            return ans;

        }
        #endregion

        #region Structures
        //=== (smGetStructureData StructurePartHandle)
        [LispFunction("smGetStructureData")]
        public ResultBuffer smGetStructureData(ResultBuffer resBuf)
        {

            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            ResultBuffer returnedBuffer = new ResultBuffer();
            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: Structure handle string ");
                return null;
            }
            System.Array args = (System.Array)resBuf.AsArray();

            if (args.Length < 1)
            {
                ed.WriteMessage("\n; error too few arguments: Structure handle string ");
                return null;
            }
            else if (1 < args.Length)
            {
                ed.WriteMessage("\n; error too many arguments: Structure handle string ");
                return null;
            }


            TypedValue[] tvs = resBuf.AsArray();

            // The message mentions a pipe, but the check only requires a text argument. The object
            // itself is cast to Structure below.
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
                return null;
            }


            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database dwgInput = dwg.Database;


            string structHandle = Convert.ToString(((TypedValue)(args.GetValue(0))).Value);

            try
            {

                using (Transaction trans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 intPipeHandle = Convert.ToInt64(structHandle, 16);
                    Handle han = new Handle(intPipeHandle);
                    ObjectId id = dwgInput.GetObjectId(false, han, 0);
                    // A hard cast, so any non-structure handle throws and an empty buffer is
                    // returned.
                    Civil3Dnet.Structure netStruc = (Civil3Dnet.Structure)trans.GetObject(id, OpenMode.ForRead);

                    string pName = netStruc.Name;
                    string pDescription = netStruc.Description;
                    string pNetworkName = netStruc.NetworkName;
                    string pPartSizeName = netStruc.PartSizeName;
                    string pMaterial = netStruc.Material;

                    // The value sent back as the sixth list item is InnerDiameterOrWidth.
                    double outsideDiameter = netStruc.InnerDiameterOrWidth;
                    // Defaults to that same width and is replaced by InnerLength only when that
                    // getter does not throw.
                    double insideHeight = outsideDiameter;
                    try
                    {
                        insideHeight = netStruc.InnerLength;
                    }
                    catch
                    {
                        insideHeight = outsideDiameter;
                    }

                    double Rotation = netStruc.Rotation;

                    Civil3Dnet.BoundingShapeType booleanBoundingShape = netStruc.BoundingShape;
                    string boundingShape = booleanBoundingShape.ToString();
                    // Station and offset fall back to -99999, and floor and wall thickness fall
                    // back to 0, whenever their getters throw.
                    double StationOffsetType = -99999;
                    try
                    {
                        StationOffsetType = netStruc.Station;
                    }
                    catch
                    {
                        StationOffsetType = -99999;
                    }
                    double StructureOffset = -99999;
                    try
                    {
                        StructureOffset = netStruc.Offset;
                    }
                    catch
                    {
                        StructureOffset = -99999;
                    }

                    double RimElevation = netStruc.RimElevation;
                    double SumpElevation = netStruc.SumpElevation;
                    double floorThickness = 0;
                    try
                    {
                        floorThickness = netStruc.FloorThickness;
                    }
                    catch
                    {
                        floorThickness = 0;
                    }
                    double WallThickness = 0;
                    try
                    {
                        WallThickness = netStruc.WallThickness;
                    }
                    catch
                    {
                        WallThickness = 0;
                    }

                    Point2d location = new Point2d(netStruc.Location.X, netStruc.Location.Y);

                    int nbrConnectedPipes = netStruc.ConnectedPipesCount;

                    // Parallel lists sharing one index per connected pipe. They are filled in
                    // connection-index order; no sorting is applied.
                    List<string> fSortedConPipeHandle = new List<string>();
                    List<string> fSortedConPipeName = new List<string>();
                    List<double> fSortedConPipeHeight = new List<double>();
                    List<double> fSortedConPipeNeighborDist = new List<double>();
                    List<Point2d> fSortedConPipePoint = new List<Point2d>();

                    Autodesk.AutoCAD.Geometry.Point3d sPnt = new Autodesk.AutoCAD.Geometry.Point3d();
                    Autodesk.AutoCAD.Geometry.Point3d ePnt = new Autodesk.AutoCAD.Geometry.Point3d();
                    Autodesk.AutoCAD.Geometry.Point2d nextPoint = new Autodesk.AutoCAD.Geometry.Point2d();

                    for (int i = 0; i < nbrConnectedPipes; i++)
                    {
                        // get_ConnectedPipe and get_PipeInvertDepth use the same index i, so each
                        // depth belongs to the pipe read in that iteration.
                        ObjectId pipeId = netStruc.get_ConnectedPipe(i);
                        Civil3Dnet.Pipe pipe = (Civil3Dnet.Pipe)trans.GetObject(pipeId, OpenMode.ForRead);

                        Handle pipeHandel = pipe.Handle;
                        string strPipeHandle = pipeHandel.ToString();
                        string pipeName = pipe.Name;

                        sPnt = pipe.StartPoint;
                        ePnt = pipe.EndPoint;

                        double pipeThickness = pipe.WallThickness;
                        Point2d sPnt2D = new Point2d(sPnt.X, sPnt.Y);
                        Point2d ePnt2D = new Point2d(ePnt.X, ePnt.Y);

                        double endHeight = netStruc.get_PipeInvertDepth(i);
                        // Turns the invert depth below the rim into an elevation. Example: rim 105
                        // and depth 3.2 give 101.8.
                        double pipeHeight = RimElevation - endHeight;


                        fSortedConPipeHandle.Add(strPipeHandle);
                        fSortedConPipeName.Add(pipeName);
                        fSortedConPipeHeight.Add(pipeHeight);
                        // The list named for neighbor distance actually holds each pipe's wall
                        // thickness.
                        fSortedConPipeNeighborDist.Add(pipeThickness);

                        // Keeps whichever end of the pipe is nearer the structure in plan.
                        // Example: location (0,0), start (1,0) and end (40,0) keep (1,0). A tie
                        // keeps the end point.
                        if (location.GetDistanceTo(sPnt2D) < location.GetDistanceTo(ePnt2D))
                        {
                            nextPoint = sPnt2D;
                        }
                        else
                        {
                            nextPoint = ePnt2D;
                        }
                        fSortedConPipePoint.Add(nextPoint);

                    }

                    // Layout: 5 strings, 7 doubles and the plan location, then a nested list of
                    // per-pipe lists, each holding name, handle, invert elevation, wall thickness
                    // and nearest end. After that come the inner height, rotation and shape text.
                    // With no connected pipes, the nested list is empty.
                    returnedBuffer.Add(new TypedValue((int)LispDataType.ListBegin));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, pName));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, pDescription));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, pNetworkName));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, pPartSizeName));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, pMaterial));

                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, outsideDiameter));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, StationOffsetType));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, StructureOffset));

                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, RimElevation));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, SumpElevation));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, floorThickness));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, WallThickness));

                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Point2d, location));

                    // Connected Pipes
                    returnedBuffer.Add(new TypedValue((int)LispDataType.ListBegin));  // Start of Nbr Connected Pipes
                    // Reads the parallel lists by the same index, so each inner list describes one
                    // connected pipe.
                    for (int i = 0; i < nbrConnectedPipes; i++)
                    {
                        returnedBuffer.Add(new TypedValue((int)LispDataType.ListBegin));  // Start of 1st ListEnd
                        returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, fSortedConPipeName[i]));
                        returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, fSortedConPipeHandle[i]));
                        returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, fSortedConPipeHeight[i]));
                        returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, fSortedConPipeNeighborDist[i]));
                        returnedBuffer.Add(new TypedValue((Int16)LispDataType.Point2d, fSortedConPipePoint[i]));
                        returnedBuffer.Add(new TypedValue((int)LispDataType.ListEnd)); // Close of 1st ListBegin
                    }
                    returnedBuffer.Add(new TypedValue((int)LispDataType.ListEnd));  // Close of Nbr Connected Pipes

                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, insideHeight));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Double, Rotation));
                    returnedBuffer.Add(new TypedValue((Int16)LispDataType.Text, boundingShape));

                    returnedBuffer.Add(new TypedValue((int)LispDataType.ListEnd));

                    trans.Commit();

                }

            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }

            return returnedBuffer;

        }
        #endregion

        #region Common Routines
        //=== (smGetNetworkName NetworkPartHandle)
        [LispFunction("smGetNetworkName")]
        public string smGetNetworkName(ResultBuffer resBuf)
        {
            
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;

            
            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: NetworkPart handle ");
                return null;
            }
            System.Array args = (System.Array)resBuf.AsArray();

            if (args.Length < 1)
            {
                ed.WriteMessage("\n; error too few arguments: NetworkPart handle ");
                return null;
            }
            else if (1 < args.Length)
            {
                ed.WriteMessage("\n; error too many arguments: NetworkPart handle ");
                return null;
            }


            TypedValue[] tvs = resBuf.AsArray();

            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. NetworkPart handle not a string. ");
                return null;
            }


            Document dwg = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Database dwgInput = dwg.Database;


            string structHandle = Convert.ToString(((TypedValue)(args.GetValue(0))).Value);

            // Starts as an empty string rather than null. An unsupported object type, or an
            // exception during lookup, returns "" instead of nil.
            string ans = "";

            try
            {

                using (Transaction trans = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 intPipeHandle = Convert.ToInt64(structHandle, 16);
                    Handle han = new Handle(intPipeHandle);
                    ObjectId id = dwgInput.GetObjectId(false, han, 0);

                    // The same id is opened three times with as-casts. Only the cast that matches
                    // the object's type sets the answer; the others yield null.
                    Civil3Dnet.Structure pipeNet = trans.GetObject(id, OpenMode.ForRead) as Civil3Dnet.Structure;
                    if (pipeNet != null)
                    {
                        ans = pipeNet.NetworkName;
                    }

                    Civil3Dnet.Pipe pipe = trans.GetObject(id, OpenMode.ForRead) as Civil3Dnet.Pipe;
                    if (pipe != null)
                    {
                        ans = pipe.NetworkName;
                    }
                    Civil3Dnet.ProfileViewPart pipePP = trans.GetObject(id, OpenMode.ForRead) as Civil3Dnet.ProfileViewPart;
                    if (pipePP != null)
                    {
                        // A profile view part has no network name of its own, so the name is taken
                        // from its model pipe or structure.
                        Civil3Dnet.Part pipePartModel = trans.GetObject(pipePP.ModelPartId, OpenMode.ForRead) as Civil3Dnet.Part;
                        if (pipePartModel != null)
                        {
                            ans = pipePartModel.NetworkName;
                        }
                    }

                    trans.Commit();

                }

            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }
            return ans;
        }
        #endregion

    }
}
