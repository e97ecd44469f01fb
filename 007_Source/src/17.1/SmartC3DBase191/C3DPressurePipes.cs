/*
 * Exposes AutoLISP functions that read and edit Civil 3D pressure pipes, plus plane geometry
 * helpers. Each LISP entry point checks its argument list and parses the first argument as a
 * hexadecimal handle. It resolves that handle in the active document's database and opens the
 * object in a transaction on the working database. smGetPPipeData and smGetPPipeElevAt explode the
 * pipe, through PipeExplode, into an Arc or a Polyline and take lengths, angles and distances from
 * that curve. smSetPPipeElev and smGetPPipeNameDesc write to the pipe or to its model part.
 * smArc3Pnts builds on smAngle, smPolar, smInters, smAATR and smEqual to find a circle's center
 * through three points and to order the arc's ends counterclockwise.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Civil.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Civil.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;
using Arc = Autodesk.AutoCAD.DatabaseServices.Arc;
using Polyline = Autodesk.AutoCAD.DatabaseServices.Polyline;
using Exception = System.Exception;

[assembly: CommandClass(typeof(VellaVo.C3DTools.C3DPressurePipes))]
namespace VellaVo.C3DTools
{
    /// <summary>
    /// Holds no instance state, so each LISP call works only from its arguments and the current
    /// drawing.
    /// </summary>
    class C3DPressurePipes
    {
        /// <summary>
        /// Result of smArc3Pnts: the arc's start point, its center (radPnt) and its end point,
        /// ordered so the arc runs counterclockwise from stPnt to edPnt.
        /// </summary>
        public class Arc3Pnts
        {
            public Point3d stPnt;
            public Point3d radPnt;
            public Point3d edPnt;

            /// <summary>
            /// All three points start at the origin, and smArc3Pnts returns them unchanged when its
            /// three points are collinear.
            /// </summary>
            public Arc3Pnts()
            {
                stPnt = new Point3d();
                radPnt = new Point3d();
                edPnt = new Point3d();
            }
        }

        /// <summary>
        /// Finds the circle through three points as the intersection of the perpendicular bisectors
        /// of start-mid and mid-end. It then decides whether the arc from start through mid to end
        /// runs counterclockwise. All work is in plan, because every Z is forced to 0 first.
        /// </summary>
        public static C3DPressurePipes.Arc3Pnts smArc3Pnts(Point3d stPnt, Point3d midPnt, Point3d edPnt)
        {
            C3DPressurePipes.Arc3Pnts arc3Pnts = new C3DPressurePipes.Arc3Pnts();
            stPnt = new Point3d(stPnt.X, stPnt.Y, 0.0);
            midPnt = new Point3d(midPnt.X, midPnt.Y, 0.0);
            edPnt = new Point3d(edPnt.X, edPnt.Y, 0.0);
            double snAngle = C3DPressurePipes.smAngle(stPnt, midPnt);
            double stMidAngle = C3DPressurePipes.smAngle(midPnt, edPnt);
            double arc3Angle = 0.0;
            // Midpoint of the start-mid chord; the next line reaches 100 units along the
            // perpendicular (angle plus π/2), so these two points define that chord's
            // perpendicular bisector.
            Point3d inelPnt1 = C3DPressurePipes.smPolar(stPnt, snAngle, stPnt.DistanceTo(midPnt) / 2.0);
            Point3d inelPnt2 = C3DPressurePipes.smPolar(inelPnt1, snAngle + 1.5707963267948966, 100.0);
            // Same construction for the mid-end chord; the 100-unit length only needs to give each
            // bisector two distinct points.
            Point3d inelPnt3 = C3DPressurePipes.smPolar(midPnt, stMidAngle, midPnt.DistanceTo(edPnt) / 2.0);
            Point3d inelPnt4 = C3DPressurePipes.smPolar(inelPnt3, stMidAngle + 1.5707963267948966, 100.0);
            Point3d pntInt = new Point3d();
            // Parallel bisectors mean the three points are collinear, so no arc exists and the
            // default all-origin result is returned.
            if (C3DPressurePipes.smInters(inelPnt1, inelPnt2, inelPnt3, inelPnt4, out pntInt))
            {
                // The angle variables are reused here to hold the directions from the center to
                // each of the three points.
                snAngle = C3DPressurePipes.smAngle(pntInt, stPnt);
                stMidAngle = C3DPressurePipes.smAngle(pntInt, midPnt);
                arc3Angle = C3DPressurePipes.smAngle(pntInt, edPnt);
                double aATR1 = C3DPressurePipes.smAATR(snAngle, stMidAngle);
                double aATR2 = C3DPressurePipes.smAATR(stMidAngle, arc3Angle);
                double aATR3 = C3DPressurePipes.smAATR(snAngle, arc3Angle);
                // The counterclockwise sweep start→mid plus mid→end equals start→end only when mid
                // lies on the counterclockwise path. Example: start at angle 0, mid at π/2, end at
                // π gives π/2+π/2=π, so the order is kept. Start π, mid π/2, end 0 gives
                // 3π/2+3π/2=3π against π, so start and end are swapped.
                if (C3DPressurePipes.smEqual(aATR1 + aATR2, aATR3, 0.0001))
                {
                    arc3Pnts.stPnt = stPnt;
                    arc3Pnts.edPnt = edPnt;
                    arc3Pnts.radPnt = pntInt;
                }
                else
                {
                    arc3Pnts.stPnt = edPnt;
                    arc3Pnts.edPnt = stPnt;
                    arc3Pnts.radPnt = pntInt;
                }
            }
            return arc3Pnts;
        }

        /// <summary>
        /// Returns the direction from spoint to epoint in plan, in radians, in the range [0, 2π).
        /// It corrects Math.Atan's (-π/2, π/2) result by quadrant. If both points share X and Y,
        /// the 0/0 division gives NaN.
        /// </summary>
        public static double smAngle(Point3d spoint, Point3d epoint)
        {
            double num1 = epoint.X - spoint.X;
            double num2 = epoint.Y - spoint.Y;
            // When num1 is 0 the division gives ±infinity, and Atan returns ±π/2, so straight up
            // becomes π/2 and straight down becomes 3π/2 through the branches below.
            double num3 = Math.Atan(num2 / num1);
            // Left half-plane: adding π moves Atan's result into the second or third quadrant. For
            // example, dx=-1, dy=1 gives -π/4+π = 3π/4.
            if (num1 < 0.0 && num2 < 0.0)
                return 3.141592653589793 + num3;
            if (num1 < 0.0)
                return 3.141592653589793 + num3;
            // Right half-plane below the X axis: adding 2π turns a negative angle positive. For
            // example, dx=1, dy=-1 gives 2π-π/4 = 7π/4.
            return num2 < 0.0 ? 6.283185307179586 + num3 : num3;
        }

        /// <summary>
        /// Offsets point by distance in the XY plane along angle (radians from +X), keeping the
        /// original Z.
        /// </summary>
        public static Point3d smPolar(Point3d point, double angle, double distance)
        {
            return new Point3d(point.X + distance * Math.Cos(angle), point.Y + distance * Math.Sin(angle), point.Z);
        }

        /// <summary>
        /// Counterclockwise sweep from sangle to eangle, in [0, 2π). Equal angles give 0. For
        /// example, sangle 3π/2 and eangle π/2 give 2π+π/2-3π/2 = π.
        /// </summary>
        public static double smAATR(double sangle, double eangle)
        {
            if (sangle < eangle)
                return eangle - sangle;
            return eangle < sangle ? 6.283185307179586 + eangle - sangle : 0.0;
        }

        /// <summary>
        /// Tolerance comparison; a difference exactly equal to fuzz still counts as equal.
        /// </summary>
        public static bool smEqual(double dbl1, double dbl2, double fuzz)
        {
            return Math.Abs(dbl1 - dbl2) <= fuzz;
        }

        /// <summary>
        /// Intersects the infinite lines through pnt1-pnt2 and pnt3-pnt4 using the determinant form
        /// of two-line intersection, ignoring Z. The result point gets Z 0.
        /// </summary>
        public static bool smInters(Point3d pnt1, Point3d pnt2, Point3d pnt3, Point3d pnt4, out Point3d pntInt)
        {
            double x1 = pnt1.X;
            double y1 = pnt1.Y;
            double x2 = pnt2.X;
            double y2 = pnt2.Y;
            double x3 = pnt3.X;
            double y3 = pnt3.Y;
            double x4 = pnt4.X;
            double y4 = pnt4.Y;
            double num1 = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);
            // A zero determinant means the lines are parallel or identical; pntInt is then the
            // origin and the method reports failure.
            if (num1 == 0.0)
            {
                pntInt = new Point3d();
                return false;
            }
            double num2 = ((x3 - x4) * (x1 * y2 - y1 * x2) - (x1 - x2) * (x3 * y4 - y3 * x4)) / num1;
            double num3 = ((y3 - y4) * (x1 * y2 - y1 * x2) - (y1 - y2) * (x3 * y4 - y3 * x4)) / num1;
            pntInt = new Point3d(num2, num3, 0.0);
            return true;
        }

        /// <summary>
        /// LISP signature (smGetPPipeData "handle"). It returns one list of the pipe's properties,
        /// geometry, elevations and end fittings. Bad arguments return nil. A failure inside the
        /// transaction prints the exception message and returns an empty buffer instead.
        /// </summary>
        [LispFunction("smGetPPipeData")]
        public ResultBuffer smGetPPipeData(ResultBuffer resBuf)
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer inBuf = new ResultBuffer();
            if (resBuf == null)
            {
                editor.WriteMessage("\n; error too few arguments: Pressure Pipe handle string ");
                return null;
            }

            Array objArray = resBuf.AsArray();
            if (objArray.Length < 1)
            {
                editor.WriteMessage("\n; error too few arguments: Pressure Pipe handle string ");
                return null;
            }

            if (objArray.Length > 1)
            {
                editor.WriteMessage("\n; error too many arguments: Pressure Pipe handle string ");
                return null;
            }
            
            TypedValue[] tvs = resBuf.AsArray();
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                editor.WriteMessage("\nInvalid argument. Pressure Pipe handle not a string. ");
                return null;
            }
            
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            // The handle text is read as hexadecimal below, so anything not valid hex throws and
            // ends in the outer catch.
            string handString = Convert.ToString(((TypedValue)objArray.GetValue(0)).Value);

            try
            {
                using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 lhandle = (Int64)Convert.ToInt64(handString, 16);
                    Handle handId = new Handle(lhandle);
                    ObjectId objId = new ObjectId();

                    // If the handle lookup in the active document's database throws, the lookup is
                    // retried through the database that owns its block table. If both fail, objId
                    // stays the default ObjectId and is passed on to GetObject.
                    try
                    {
                        objId = acCurDb.GetObjectId(false, handId, 0);
                    }
                    catch
                    {
                        try
                        {
                            Database db = acCurDb.BlockTableId.Database;
                            objId = db.GetObjectId(false, handId, 0);
                        }
                        catch
                        {
                        }
                    }

                    // The direct cast throws when the handle belongs to an object that is not a
                    // PressurePipe; the outer catch reports it.
                    PressurePipe acPpPipe = (PressurePipe)tr.GetObject(objId, OpenMode.ForRead);
                    string pName = acPpPipe.Name;
                    string pDesc = acPpPipe.Description;
                    string pNetworkName = acPpPipe.NetworkName;
                    string pMaterial = acPpPipe.Material;
                    double pWallThickness = acPpPipe.WallThickness;
                    double pInnerDiameter = acPpPipe.InnerDiameter;
                    double pOuterDiameter = acPpPipe.OuterDiameter;
                    double pStartElevation = acPpPipe.StartElevation;
                    double pEndElevation = acPpPipe.EndElevation;
                    double pSlope = acPpPipe.Slope;
                    double pRadius = 0.0;
                    double pAngle1 = 0.0;
                    double pAngle2 = 0.0;
                    double pArcLength = 0.0;
                    double pLL = 0.0;
                    ObjectId stFitId = acPpPipe.StartFittingId;
                    string stFitName = "";
                    string stFitHand = "";
                    // Any failure reading the start fitting, including a pipe with no start
                    // fitting, leaves its name and handle as empty strings in the result.
                    try
                    {
                        PressureFitting stFit = (PressureFitting)tr.GetObject(stFitId, OpenMode.ForRead);
                        stFitName = stFit.Name;
                        stFitHand = stFit.Handle.ToString();
                    }
                    catch
                    {
                    }
                    ObjectId edFitId = acPpPipe.EndFittingId;
                    string edFitName = "";
                    string edFitHand = "";
                    // Same fallback for the end fitting: failures leave empty strings.
                    try
                    {
                        PressureFitting edFit = (PressureFitting)tr.GetObject(edFitId, OpenMode.ForRead);
                        edFitName = edFit.Name;
                        edFitHand = edFit.Handle.ToString();
                    }
                    catch
                    {
                    }
                    Point3d acStPnt = acPpPipe.StartPoint;
                    Point3d acEnPnt = acPpPipe.EndPoint;
                    // Stays at the origin for a straight pipe, because only an Arc piece sets the
                    // center.
                    Point3d pRadPnt = new Point3d(0.0, 0.0, 0.0);
                    Entity ent = acPpPipe;
                    List<DBObject> pipeExplode = this.PipeExplode(ent);
                    // Each Arc or Polyline piece overwrites the values taken from earlier pieces,
                    // so when several are found the last one decides the result. Other entity
                    // types are ignored.
                    foreach (Entity pipeItem in pipeExplode)
                    {
                        if (pipeItem.GetType() == typeof(Arc))
                        {
                            Arc acArc = pipeItem as Arc;
                            var pNormal = acArc.Normal;
                            var numZ = pNormal.Z;
                            // An arc whose normal points down (Z = -1) has its angles measured in
                            // a mirrored frame. The code reports π minus the end angle as the
                            // first angle and π minus the start angle as the second.
                            if (numZ == -1)
                            {
                                pAngle1 = Math.PI - acArc.EndAngle;
                                pAngle2 = Math.PI - acArc.StartAngle;
                            }
                            else
                            {
                                pAngle1 = acArc.StartAngle;
                                pAngle2 = acArc.EndAngle;
                            }
                            pRadius = acArc.Radius;
                            pRadPnt = acArc.Center;
                            pArcLength = acArc.Length;
                            // pLL combines the plan arc length with the drop between the end
                            // elevations. For example, an arc length of 30 and a drop of 4 give
                            // sqrt(900+16) ≈ 30.27.
                            var numZDiff = pStartElevation - pEndElevation;
                            pLL = Math.Sqrt(pArcLength * pArcLength + numZDiff * numZDiff);
                        }
                        else if (pipeItem.GetType() == typeof(Polyline))
                        {
                            // For a straight piece the radius is 0 and pAngle2 keeps its default
                            // 0. pAngle1 is the plan bearing from the pipe's start to its end.
                            // pArcLength is the plan distance, and pLL is the full 3D distance
                            // including the elevation change.
                            Polyline acPly = pipeItem as Polyline;
                            pRadius = 0.0;
                            pAngle1 = C3DPressurePipes.smAngle(acStPnt, acEnPnt);
                            Point2d PtStart2d = new Point2d(acStPnt.X, acStPnt.Y);
                            Point2d PtEnd2d = new Point2d(acEnPnt.X, acEnPnt.Y);
                            pArcLength = PtStart2d.GetDistanceTo(PtEnd2d);
                            pLL = acStPnt.DistanceTo(acEnPnt);
                        }
                    } //end foreach loop
                    

                    // Invert elevations are the centerline elevations minus half the inner
                    // diameter. The variable is then reused for half the outer diameter to give
                    // the outside top elevations. For example, start elevation 100, ID 0.5 and OD
                    // 0.6 give an invert of 99.75 and a top of 100.3.
                    double pInElevation = -(pInnerDiameter / 2);
                    double pPipeInvert = pStartElevation + pInElevation;
                    double pPipeInvert2 = pEndElevation + pInElevation;
                    pInElevation = pOuterDiameter / 2;
                    double pPSelevation = pStartElevation + pInElevation;
                    double pPEelevation = pEndElevation + pInElevation;

                    inBuf.Add(new TypedValue((int)LispDataType.ListBegin));                             //0
                    inBuf.Add(new TypedValue((int)LispDataType.Text, pName));                           //1
                    inBuf.Add(new TypedValue((int)LispDataType.Text, pDesc));                           //2
                    inBuf.Add(new TypedValue((int)LispDataType.Text, pNetworkName));                    //3
                    inBuf.Add(new TypedValue((int)LispDataType.Text, pMaterial));                       //4
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pInnerDiameter));                //5
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pOuterDiameter));                //6
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pWallThickness));                //7
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pArcLength));                    //8
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pLL));                           //9
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pSlope));                        //10
                    inBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(acStPnt.X, acStPnt.Y)));    //11
                    inBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(acEnPnt.X, acEnPnt.Y)));    //12
                    inBuf.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(pRadPnt.X, pRadPnt.Y)));    //13
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pPSelevation));                  //14
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pStartElevation));               //15
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pPipeInvert));                   //16
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pPEelevation));                  //17
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pEndElevation));                 //18
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pPipeInvert2));                  //19
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pRadius));                       //20
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pAngle1));                       //21
                    inBuf.Add(new TypedValue((int)LispDataType.Double, pAngle2));                       //22
                    inBuf.Add(new TypedValue((int)LispDataType.Text, stFitName));                       //23
                    inBuf.Add(new TypedValue((int)LispDataType.Text, stFitHand));                       //24
                    inBuf.Add(new TypedValue((int)LispDataType.Text, edFitName));                       //25
                    inBuf.Add(new TypedValue((int)LispDataType.Text, edFitHand));                       //26
                    inBuf.Add(new TypedValue((int)LispDataType.ListEnd));                               //27

                    // Commit happens only after the whole list is built, so an exception part way
                    // through leaves inBuf empty for the caller.
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                editor.WriteMessage("Exception Message is  : " + ex.Message.ToString());
            }

            return inBuf;
        }
        /// <summary>
        /// Explodes an entity and recursively explodes any BlockReference among the pieces, so the
        /// returned list holds only non-block entities. The returned objects are the in-memory
        /// results of Explode.
        /// </summary>
        private List<DBObject> PipeExplode(Entity ent)
        {
            List<DBObject> list = new List<DBObject>();
            DBObjectCollection c = new DBObjectCollection();
            ent.Explode(c);
            foreach (Entity cI in c)
            {
                Type type = cI.GetType();
                if (type == typeof(BlockReference))
                {
                    // Recursion flattens nested blocks to any depth, and the block reference
                    // itself is not kept.
                    list.AddRange(this.PipeExplode(cI));
                    continue;
                }
                else
                {
                    list.Add(cI);
                }
            }
            return list;
        }


        /// <summary>
        /// LISP signature (smSetPPipeElev "handle" startZ endZ). It moves the pipe's start and end
        /// points vertically to the given elevations, keeping their XY positions. The result is T
        /// on success; nil is returned on bad arguments or an error.
        /// </summary>
        [LispFunction("smSetPPipeElev")]
        public bool smSetPPipeElev(ResultBuffer resBuf)
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            bool flag = false;
            if (resBuf == null)
            {
                editor.WriteMessage("\n; error too few arguments: Pressure Pipe handle string, start elevation, end elevation ");
                return false;
            }

            Array objArray = resBuf.AsArray();
            if (objArray.Length < 3)
            {
                editor.WriteMessage("\n; error too few arguments: Pressure Pipe handle string, start elevation, end elevation ");
                return false;
            }

            if (objArray.Length > 3)
            {
                editor.WriteMessage("\n; error too many arguments: Pressure Pipe handle string, start elevation, end elevation ");
                return false;
            }

            TypedValue[] tvs = resBuf.AsArray();
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                editor.WriteMessage("\nInvalid argument. Pressure Pipe handle not a string. ");
                return false;
            }

            // Elevations must arrive as LISP reals; an integer argument such as 100 instead of
            // 100.0 has a different type code and is rejected.
            if (tvs[1].TypeCode != (int)LispDataType.Double)
            {
                editor.WriteMessage("\nInvalid argument. start elevation not a double ");
                return false;
            }

            if (tvs[2].TypeCode != (int)LispDataType.Double)
            {
                editor.WriteMessage("\nInvalid argument. end elevation not a double. ");
                return false;
            }

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            string handString = Convert.ToString(((TypedValue)objArray.GetValue(0)).Value);
            double stEl = (double)((TypedValue)objArray.GetValue(1)).Value;
            double enEl = (double)((TypedValue)objArray.GetValue(2)).Value;

            try
            {
                using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 lhandle = (Int64)Convert.ToInt64(handString, 16);
                    Handle handId = new Handle(lhandle);
                    // This function uses no fallback lookup, unlike smGetPPipeData, so a handle
                    // not found in the active database goes straight to the catch.
                    ObjectId objId = acCurDb.GetObjectId(false, handId, 0);
                    PressurePipe acPpPipe = (PressurePipe)tr.GetObject(objId, OpenMode.ForWrite);
                    Point3d stPnt = acPpPipe.StartPoint;
                    Point3d enPnt = acPpPipe.EndPoint;
                    // Only Z changes, so the plan geometry stays fixed while both ends receive the
                    // new elevations.
                    stPnt = new Point3d(stPnt.X, stPnt.Y, stEl);
                    enPnt = new Point3d(enPnt.X, enPnt.Y, enEl);
                    acPpPipe.StartPoint = stPnt;
                    acPpPipe.EndPoint = enPnt;
                    flag = true;
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                editor.WriteMessage("Exception Message is  : " + ex.Message.ToString());
            }
            return flag;
        }

        /// <summary>
        /// LISP signature (smGetPPipeElevAt "handle" x y). It projects the point onto the pipe's
        /// plan curve and measures the distance along that curve from its start. It then applies
        /// the pipe's slope from the elevation at that start, returning a list of five elevations.
        /// Bad arguments return nil; errors inside the transaction return an empty buffer.
        /// </summary>
        [LispFunction("smGetPPipeElevAt")]
        public ResultBuffer smGetPPipeElevAt(ResultBuffer resBuf)
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer inBuf = new ResultBuffer();
            double TopOfPipe = 0.0;
            double BottomOfPipe = 0.0;
            double CenterOfPipe = 0.0;
            double InsideEl = 0.0;
            double OutsideEl = 0.0;

            if (resBuf == null)
            {
                editor.WriteMessage("\n; error too few arguments: Pressure Pipe handle string, x double, y double ");
                return null;
            }

            Array objArray = resBuf.AsArray();
            if (objArray.Length < 3)
            {
                editor.WriteMessage("\n; error too few arguments: Pressure Pipe handle string, x double, y double ");
                return null;
            }

            if (objArray.Length > 3)
            {
                editor.WriteMessage("\n; error too many arguments: Pressure Pipe handle string, x double, y double ");
                return null;
            }

            TypedValue[] tvs = resBuf.AsArray();
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                editor.WriteMessage("\nInvalid argument. Pressure Pipe handle not a string. ");
                return null;
            }
            if (tvs[1].TypeCode != (int)LispDataType.Double)
            {
                editor.WriteMessage("\nInvalid argument. x not a double. ");
                return null;
            }
            if (tvs[2].TypeCode != (int)LispDataType.Double)
            {
                editor.WriteMessage("\nInvalid argument. y not a double. ");
                return null;
            }

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            string handString = Convert.ToString(((TypedValue)objArray.GetValue(0)).Value);
            double X = (double)((TypedValue)objArray.GetValue(1)).Value;
            double Y = (double)((TypedValue)objArray.GetValue(2)).Value;

            // The query point is placed at Z 0 so closest-point searches work in plan.
            Point3d PickPnt3d = new Point3d(X, Y, 0);
            double dblSt = 0.0;
            double dblEn = 0.0;
            double dblIE = 0.0;
            Point3d pntStart;
            Point3d pntEnd;

            try
            {
                using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 lhandle = (Int64)Convert.ToInt64(handString, 16);
                    Handle handId = new Handle(lhandle);
                    ObjectId objId = acCurDb.GetObjectId(false, handId, 0);

                    PressurePipe acPpPipe = (PressurePipe)tr.GetObject(objId, OpenMode.ForRead);
                    
                    double dblPInDia = acPpPipe.InnerDiameter;
                    double dblPOutDia = acPpPipe.OuterDiameter;
                    double pPSP = 0.0;
                    double dblPSlope = acPpPipe.Slope;

                    pntStart = acPpPipe.StartPoint;
                    pntEnd = acPpPipe.EndPoint;
                    Point3d pntCurveStart = new Point3d();
                    Vector3d vecNorm = new Vector3d(0.0, 0.0, 1.0);

                    Entity ent = (Entity)acPpPipe;
                    List<DBObject> pipeExplode = this.PipeExplode(ent);

                    foreach (Entity pipeItem in pipeExplode)
                    {
                        if (pipeItem.GetType() == typeof(Arc))
                        {
                            Arc acArc = pipeItem as Arc;
                            var pNormal = acArc.Normal;
                            var numZ = pNormal.Z;
                            // A downward-normal arc is rebuilt as a new arc with mirrored, swapped
                            // angles and the default normal. Distances along it are then measured
                            // in the same counterclockwise sense used for upward arcs.
                            if (numZ == -1)
                            {
                                double EndAngle1 = Math.PI - acArc.EndAngle;
                                double StartAngle1 = Math.PI - acArc.StartAngle;
                                double Radius1 = acArc.Radius;
                                Point3d Center1 = acArc.Center;
                                acArc = new Arc(Center1, Radius1, EndAngle1, StartAngle1);
                            }

                            // The closest point is limited to the arc itself (no extension), so a
                            // pick beyond either end clamps to that end. GetDistAtPoint then gives
                            // the distance from the arc's start.
                            Point3d pntClSt = acArc.GetClosestPointTo(PickPnt3d, false);
                            pPSP = acArc.GetDistAtPoint(pntClSt);
                            pntCurveStart = acArc.StartPoint;


                        }
                        else if (pipeItem.GetType() == typeof(Polyline))
                        {
                            Polyline acPly = pipeItem as Polyline;

                            // The closest point is found by projecting along vecNorm (+Z), which
                            // makes the search a plan-view one.
                            Point3d pntClSt = acPly.GetClosestPointTo(PickPnt3d, vecNorm, false);
                            pPSP = acPly.GetDistAtPoint(pntClSt);
                            pntCurveStart = acPly.StartPoint;
                        }


                    }

                    // Compares X and Y rounded to five decimals to tell whether the exploded curve
                    // starts at the pipe's start point. If not, the pipe's end elevation is used
                    // as the elevation at distance 0.
                    if (((pntCurveStart.X.ToString("0.00000") == pntStart.X.ToString("0.00000")) && (pntCurveStart.Y.ToString("0.00000") == pntStart.Y.ToString("0.00000"))))
                    {
                        dblSt = pntStart.Z;
                        dblEn = pntEnd.Z;
                    }
                    else
                    {
                        dblSt = pntEnd.Z;
                        dblEn = pntStart.Z;
                    }

                    // The slope's sign is forced to match the direction from dblSt to dblEn. Equal
                    // end elevations leave the slope as the pipe reports it.
                    if (dblSt < dblEn)
                    {
                        dblPSlope = Math.Abs(dblPSlope);
                    }
                    else if (dblEn < dblSt)
                    {
                        dblPSlope = -(Math.Abs(dblPSlope));
                    }

                    // For example, dblSt 100, dblEn 98, a slope magnitude of 0.02 and a distance
                    // of 50 give a slope of -0.02 and an elevation of 100 - 1 = 99.
                    dblIE = dblSt + (dblPSlope * pPSP);
                    

                    // pSEl first holds minus half the inner diameter, then half the outer
                    // diameter. With dblIE 99, ID 0.5 and OD 0.6 this gives BottomOfPipe 99.25,
                    // InsideEl 98.75, TopOfPipe 99.3 and OutsideEl 98.7.
                    double pSEl = -(dblPInDia / 2);
                    BottomOfPipe = dblIE - pSEl;
                    InsideEl = dblIE + pSEl;
                    CenterOfPipe = dblIE;
                    pSEl = dblPOutDia / 2;
                    TopOfPipe = dblIE + pSEl;
                    OutsideEl = dblIE - pSEl;

                    inBuf.Add(new TypedValue((int)LispDataType.ListBegin));
                    inBuf.Add(new TypedValue((int)LispDataType.Double, TopOfPipe));
                    inBuf.Add(new TypedValue((int)LispDataType.Double, BottomOfPipe));
                    inBuf.Add(new TypedValue((int)LispDataType.Double, CenterOfPipe));
                    inBuf.Add(new TypedValue((int)LispDataType.Double, InsideEl));
                    inBuf.Add(new TypedValue((int)LispDataType.Double, OutsideEl));
                    inBuf.Add(new TypedValue((int)LispDataType.ListEnd));

                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                editor.WriteMessage("Exception Message is  : " + ex.Message.ToString());
            }

            return inBuf;
        }

        /// <summary>
        /// LISP signature (smGetPPipeNameDesc "handle" "name" "description"). The handle must be a
        /// pressure part shown in a profile view. The function writes the new name and description
        /// to the model part behind it. It returns T only when both values read back as given.
        /// </summary>
        [LispFunction("smGetPPipeNameDesc")]
        public bool smGetPPipeNameDesc(ResultBuffer resBuf)
        {
            Editor editor = Application.DocumentManager.MdiActiveDocument.Editor;
            bool flag = false;
            if (resBuf == null)
            {
                editor.WriteMessage("\n; error too few arguments: ProfileView Pressure Pipe handle string, name, and description ");
                return false;
            }

            Array objArray = resBuf.AsArray();
            if (objArray.Length < 3)
            {
                editor.WriteMessage("\n; error too few arguments: ProfileView Pressure Pipe handle string, name, and description ");
                return false;
            }

            if (objArray.Length > 3)
            {
                editor.WriteMessage("\n; error too many arguments: ProfileView Pressure Pipe handle string, name, and description ");
                return false;
            }

            TypedValue[] tvs = resBuf.AsArray();
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                editor.WriteMessage("\nInvalid argument. ProfileView Pressure Pipe handle not a string. ");
                return false;
            }

            if (tvs[1].TypeCode != (int)LispDataType.Text)
            {
                editor.WriteMessage("\nInvalid argument. Name not a string ");
                return false;
            }

            if (tvs[2].TypeCode != (int)LispDataType.Text)
            {
                editor.WriteMessage("\nInvalid argument. Description not a string ");
                return false;
            }

            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            string handString = Convert.ToString(((TypedValue)objArray.GetValue(0)).Value);
            string pPipeName = (string)tvs[1].Value;
            string pPipeDesc = (string)tvs[2].Value;


            try
            {
                using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    Int64 lhandle = (Int64)Convert.ToInt64(handString, 16);
                    Handle handId = new Handle(lhandle);
                    ObjectId objId = acCurDb.GetObjectId(false, handId, 0);
                    DBObject obj = tr.GetObject(objId, OpenMode.ForRead);

                    ProfileViewPressurePart plvwPipe = obj as ProfileViewPressurePart;
                    // Any other object type falls through without changes, and the function
                    // returns nil.
                    if (plvwPipe != null)
                    {
                        PressurePart acPipe = tr.GetObject(plvwPipe.ModelPartId, OpenMode.ForRead) as PressurePart;
                        // The model part is opened for read and then upgraded, so the property
                        // writes below need the write access gained here.
                        acPipe.UpgradeOpen();
                        acPipe.Name = pPipeName;
                        acPipe.Description = pPipeDesc;

                        // Reading back catches a name or description that the part stored
                        // differently from the requested text, in which case the result stays
                        // false.
                        if ((acPipe.Name == pPipeName) && (acPipe.Description == pPipeDesc))
                        {
                            flag = true;
                        }
                    }
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                editor.WriteMessage("Exception Message is  : " + ex.Message.ToString());
            }
            return flag;
        }
    }
}
