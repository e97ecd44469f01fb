/*
 * Gives AutoLISP read and write access to Civil 3D pipe network objects. Each LISP entry takes an
 * entity handle as a hexadecimal string, resolves it in the active drawing, opens the object in a
 * transaction and returns a list in a result buffer, or T or nil. A set of plain plan-geometry
 * helpers (angle, polar point, counterclockwise sweep, tolerance compare, line intersection)
 * rebuilds a curved pipe's arc from its start, middle and end points. The pipe data and elevation
 * functions rely on that rebuild for a centre and an arc that runs counterclockwise. Other entries
 * set pipe end elevations, resize end structures by pipe depth, tell which pipe end lies nearer a
 * picked point in plan or in a profile view, name networks and profile views, and read or reorder
 * point groups. The entries check their arguments before opening anything, and they print any
 * exception's message to the command line instead of raising it.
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

[assembly: CommandClass(typeof(VellaVo.C3DTools.C3DPipeNetworks))]
namespace VellaVo.C3DTools
{
	/// <summary>
	/// Holds the static geometry helpers and the LISP entry points; the assembly attribute above
	/// names this class so AutoCAD scans it for the LispFunction methods.
	/// </summary>
	class C3DPipeNetworks
	{
        /// <summary>
        /// Result holder for smArc3Pnts: the two arc ends, ordered so the arc runs counterclockwise
        /// from stPnt to edPnt, plus the centre.
        /// </summary>
        public class Arc3Pnts
        {
            /// <summary>
            /// stPnt and edPnt are the arc ends and radPnt the centre; when filled by smArc3Pnts
            /// all three lie at Z = 0.
            /// </summary>
            public Point3d stPnt, radPnt, edPnt;

            public Arc3Pnts()
            {
                // All three start at the origin, which is exactly what a caller gets back when
                // smArc3Pnts cannot find a centre.
                this.stPnt = new Point3d();
                this.radPnt = new Point3d();
                this.edPnt = new Point3d();
            }
        }

        /// <summary>
        /// Finds the centre of the circle through three plan points and orders the two ends so that
        /// a counterclockwise sweep from the returned start passes the middle point before reaching
        /// the returned end. The centre is the crossing of the perpendicular bisectors of the
        /// chords start–mid and mid–end, found with smPolar and smInters; the ordering test uses
        /// smAngle, smAATR and smEqual.
        /// </summary>
        public static Arc3Pnts smArc3Pnts(Point3d stPnt, Point3d midPnt, Point3d edPnt)
        {
            //Returned Pnt3dTypes
            Arc3Pnts CallReturn = new Arc3Pnts();

            // Flattening to Z = 0 makes the centre and every later angle a plan value; the inputs'
            // Z values do not reach the result.
            stPnt = new Point3d(stPnt.X, stPnt.Y, 0);
            midPnt = new Point3d(midPnt.X, midPnt.Y, 0);
            edPnt = new Point3d(edPnt.X, edPnt.Y, 0);

            //Get First angle and then rotate to right angle
            double angle1 = smAngle(stPnt, midPnt);
            // angle1 and angle2 are the plan directions of the two chords, start to mid and mid to
            // end.
            double angle2 = smAngle(midPnt, edPnt);

            double Afinder = 0.0;

            // Midpoint of the first chord, then a second point 100 units along the chord's
            // left-hand perpendicular; the pair defines the chord's perpendicular bisector.
            // smInters treats the pair as an infinite line, so only the direction matters and 100
            // is not a reach limit.
            Point3d workPnt1 = smPolar(stPnt, angle1, (stPnt.DistanceTo(midPnt) / 2));
            Point3d farPnt1 = smPolar(workPnt1, angle1 + (Math.PI / 2), 100.0);
            // Same construction for the second chord, giving the second bisector.
            Point3d workPnt2 = smPolar(midPnt, angle2, (midPnt.DistanceTo(edPnt) / 2));
            Point3d farPnt2 = smPolar(workPnt2, angle2 + (Math.PI / 2), 100.0);

            //Find Intersection
            Point3d radPnt = new Point3d();
            // Both bisectors pass through the circle's centre, so their crossing is the centre.
            // Three collinear points give parallel bisectors, found is false, and the all-origin
            // result from the constructor is returned.
            bool found = smInters(workPnt1, farPnt1, workPnt2, farPnt2, out radPnt);

            if (found)
            {
                // The three angles are now directions from the centre to each point, in 0 to 2PI;
                // angle1 and angle2 are reused for this.
                angle1 = smAngle(radPnt, stPnt);
                angle2 = smAngle(radPnt, midPnt);
                Afinder = smAngle(radPnt, edPnt);

                // Arc1 is the counterclockwise sweep start→mid, Arc2 mid→end and Arc3 start→end.
                // When Arc1 + Arc2 equals Arc3, going counterclockwise from start reaches mid
                // before end. Example: start (1,0), mid (0,1), end (-1,0), centre (0,0) give
                // angles 0, PI/2, PI and sweeps PI/2 + PI/2 = PI, so the given order is kept.
                double Arc1 = smAATR(angle1, angle2);
                double Arc2 = smAATR(angle2, Afinder);
                double Arc3 = smAATR(angle1, Afinder);

                //Put points back in correct order
                if (smEqual(Arc1 + Arc2, Arc3, 0.0001))
                {
                    CallReturn.stPnt = stPnt;
                    CallReturn.edPnt = edPnt;
                    CallReturn.radPnt = radPnt;
                }
                else
                {
                    // Otherwise the given start runs clockwise to the end, so the ends are
                    // swapped. Example: start (-1,0), mid (0,1), end (1,0) give angles PI, PI/2, 0
                    // and sweeps 3PI/2 + 3PI/2 against PI, which differ, so stPnt becomes (1,0)
                    // and edPnt (-1,0).
                    CallReturn.stPnt = edPnt;
                    CallReturn.edPnt = stPnt;
                    CallReturn.radPnt = radPnt;
                }
            }
            return CallReturn;
        }

        /// <summary>
        /// Plan direction from spoint to epoint in radians, counterclockwise from the +X axis. The
        /// checks below shift Atan's -PI/2..PI/2 result by quadrant so the value lands in 0 up to
        /// 2PI. Example: dx = 1, dy = 1 gives PI/4 unchanged.
        /// </summary>
        public static double smAngle(Point3d spoint, Point3d epoint)
        {
            double dx = epoint.X - spoint.X;
            double dy = epoint.Y - spoint.Y;
            // With dx = 0 and dy non-zero the division yields an infinity and Atan returns PI/2 or
            // -PI/2; the checks below turn these into PI/2 (pointing up) or 3PI/2 (pointing down).
            double angl = Math.Atan(dy / dx);
            // Second and third quadrants: Atan points the opposite way, so PI is added. Example:
            // dx = -1, dy = -1 gives PI/4 + PI = 5PI/4; dx = -1, dy = 1 gives -PI/4 + PI = 3PI/4.
            if (dx < 0 && dy < 0) return Math.PI + angl;
            if (dx < 0) return Math.PI + angl;
            // Fourth quadrant: Atan is negative, so a full turn is added. Example: dx = 1, dy = -1
            // gives -PI/4 + 2PI = 7PI/4.
            if (dy < 0) return 2 * Math.PI + angl;
            return angl;
        }

        /// <summary>
        /// Point at the given distance along the plan direction angle from point; Z is carried over
        /// unchanged. Example: (2,0,5), angle PI, distance 3 gives about (-1,0,5).
        /// </summary>
        public static Point3d smPolar(Point3d point, double angle, double distance)
        {
            return new Point3d(point.X + distance * Math.Cos(angle), point.Y + distance * Math.Sin(angle), point.Z);
        }

        /// <summary>
        /// Counterclockwise sweep from sangle to eangle for angles in 0 to 2PI, as smAngle
        /// produces; the result is in 0 up to 2PI. Example: from 3PI/2 to PI/2 the second branch
        /// gives 2PI + PI/2 - 3PI/2 = PI. Equal angles give 0, not a full turn.
        /// </summary>
        public static double smAATR(double sangle, double eangle)
        {
            if (sangle < eangle) return (eangle - sangle);
            else if (eangle < sangle) return (2 * Math.PI + eangle - sangle);
            else return 0.0;
        }

        /// <summary>
        /// True when the two values differ by at most fuzz, the bound included; smArc3Pnts compares
        /// sweeps in radians with a fuzz of 0.0001.
        /// </summary>
        public static bool smEqual(Double dbl1, Double dbl2, Double fuzz)
        {
            double ildif = Math.Abs(dbl1 - dbl2);
            return ildif <= fuzz;
        }

        /// <summary>
        /// Crossing of the infinite line through pnt1 and pnt2 with the infinite line through pnt3
        /// and pnt4, using X and Y only; the crossing need not lie between the given points, and
        /// the result has Z = 0.
        /// </summary>
        public static bool smInters(Point3d pnt1, Point3d pnt2, Point3d pnt3, Point3d pnt4, out Point3d pntInt)
        {
            double pnt1X = pnt1.X;
            double pnt1Y = pnt1.Y;
            double pnt2X = pnt2.X;
            double pnt2Y = pnt2.Y;
            double pnt3X = pnt3.X;
            double pnt3Y = pnt3.Y;
            double pnt4X = pnt4.X;
            double pnt4Y = pnt4.Y;

            // dblD is the 2D cross product of the two line directions and is zero when the lines
            // are parallel or coincident; then no point is produced and pntInt is the origin. The
            // zero test is exact.
            double dblD = ((pnt1X - pnt2X) * (pnt3Y - pnt4Y)) - ((pnt1Y - pnt2Y) * (pnt3X - pnt4X));
            if (0.0 == dblD)
            {
                pntInt = new Point3d();
                return false;
            }
            // dblC and dblE are the determinant form of the crossing's X and Y. Example: lines
            // (0,0)-(2,2) and (0,2)-(2,0) give dblD = -8 and numerators -8 and -8, so the crossing
            // is (1,1).
            double dblC = (((pnt3X - pnt4X) * ((pnt1X * pnt2Y) - (pnt1Y * pnt2X))) - ((pnt1X - pnt2X) * ((pnt3X * pnt4Y) - (pnt3Y * pnt4X)))) / dblD;
            double dblE = (((pnt3Y - pnt4Y) * ((pnt1X * pnt2Y) - (pnt1Y * pnt2X))) - ((pnt1Y - pnt2Y) * ((pnt3X * pnt4Y) - (pnt3Y * pnt4X)))) / dblD;
            pntInt = new Point3d(dblC, dblE, 0);

            return true;
        }


        /// <summary>
        /// LISP (smGetPipeData handle) returns one flat list of 32 values for a gravity pipe: name,
        /// description, network, part size, material, inner width, start station and offset, end
        /// station and offset, wall thickness, 2D and 3D centre lengths and inside-edge lengths,
        /// slope, plan start, end and arc centre, top, centre and invert elevations at each end,
        /// radius, two bearings, and start and end structure names and handles. Bad arguments give
        /// nil.
        /// </summary>
        [LispFunction("smGetPipeData")]
        public ResultBuffer smGetPipeData(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer Olist = new ResultBuffer();
            string pipeHandle;

            // LISP passes a null buffer when the function is called with no arguments, so this is
            // the zero-argument case.
            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string ");
                return null;
            }

            // Get the arguments
            TypedValue[] tvs = resBuf.AsArray();

            if (tvs.Length < 1)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string ");
                return null;
            }
            if (1 < tvs.Length)
            {
                ed.WriteMessage("\n; error too many arguments: Pipe handle string ");
                return null;
            }

            // argument 0
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
                return null;
            }

            // Working
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            // For a text value this yields the handle string as the caller typed it.
            pipeHandle = Convert.ToString(tvs[0].Value);
            
            try
            {                
            // The transaction comes from the working database while the id is looked up in the
            // active document's database, so the handle is resolved against the active drawing.
            using (Transaction myT = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                // The handle is parsed as base 16; text that is not hexadecimal throws and ends in
                // the outer catch. GetObjectId is told not to create an entry for an unknown
                // handle, and the cast throws if the object is not a gravity pipe.
                long lHand = Convert.ToInt64(pipeHandle, 16);
                Handle pHandle = new Handle(lHand);
                ObjectId pipeID = db.GetObjectId(false,pHandle,0);                
                Pipe civPipe =(Pipe) myT.GetObject(pipeID, OpenMode.ForRead);

                //return data for lisp
                string pipeName = civPipe.Name;
                string description=civPipe.Description;
                string NetworkName = civPipe.NetworkName;
                string partSizeName = civPipe.PartSizeName;
                string material=civPipe.Material;
                // ID and OD are the inner and outer heights; they give the invert and top-of-pipe
                // elevations further down.
                double ID = civPipe.InnerHeight;
                double IW = civPipe.InnerDiameterOrWidth;
                double OD = civPipe.OuterHeight;
                double OW = civPipe.OuterDiameterOrWidth;
                // -99999.0 is the value LISP receives when a station or offset cannot be read.
                // Each pair is read in its own try; if the second read of a pair throws, the first
                // read's value is kept and the other stays at -99999.0.
                double startStation = -99999.0;
                double startOffset = -99999.0;

                double endOffset = -99999.0;
                double endStation = -99999.0;                                
                try
                {
                    endOffset = civPipe.EndOffset;
                    endStation = civPipe.EndStation;                    
                }
                catch
                {
                }

                try
                {
                    startStation = civPipe.StartStation;
                    startOffset = civPipe.StartOffset;
                }
                catch
                { 
                }
                
                double snetSLp = civPipe.Slope;
                double snet2D = civPipe.Length2DCenterToCenter;
                double In2D = civPipe.Length2DToInsideEdge;
                double snet3D = civPipe.Length3DCenterToCenter;
                double In3D = civPipe.Length3DToInsideEdge;

                //newly added 28 Jan 2011
                ObjectId stStrcID = civPipe.StartStructureId;
                string stStName = "";
                string stStHandle = "";                
                      
                // bring cover
                    try
                    {
                        // added NUll cover
                        Structure civStrc = (Structure)myT.GetObject(stStrcID, OpenMode.ForRead);
                        stStName = civStrc.Name;
                        stStHandle = civStrc.Handle.ToString();
                    }
                    catch
                    {
                    }

                    // The end structure is read the same way, in its own try, so a failure at one
                    // end does not clear the other.
                    ObjectId enStrcID = civPipe.EndStructureId;
                    string enStName = "";
                    string enStHandle = "";
                    try
                    {
                        Structure civStrcE =(Structure)myT.GetObject(enStrcID,OpenMode.ForRead);
                        enStName = civStrcE.Name;
                        enStHandle = civStrcE.Handle.ToString();
                    }
                    catch
                    {
                    }
                
                double pipeWall = civPipe.WallThickness;
                
                
                //new additions
                double pipeRadius = 0.0;
                double strtBear = 0.0;
                double endBear = 0.0;

                // Stays at (0,0) for straight pipes; only the curved branch puts a real centre
                // here.
                Point2d arcCentre = new Point2d(); // set it to a dummy value

                Point3d startP = new Point3d();
                Point3d endP = new Point3d();
                
                // The sub-entity type's name picks the branch: only "Curved" takes the arc path,
                // and every other type is handled as straight.
                if ("Curved" == civPipe.SubEntityType.ToString())
                {
					pipeRadius = civPipe.Radius; //pipe radius is actually signed radius and so we need the direction
					

					double midParam;
                    // The parameter halfway between start and end gives a point halfway along the
                    // curve, the third point smArc3Pnts needs to fix the centre and direction.
                    double sParam = ((Curve)civPipe).StartParam;
                    double eParam = ((Curve)civPipe).EndParam;
                    midParam = (sParam + eParam) / 2;
                    Point3d mPnt = civPipe.GetPointAtParam(midParam);
					

                    // startP and endP come back reordered so the arc runs counterclockwise from
                    // startP to endP, so they may be the pipe's end and start. They feed only the
                    // bearings; the list still reports the pipe's own StartPoint and EndPoint.
                    Arc3Pnts arcpnt = smArc3Pnts(civPipe.StartPoint, mPnt, civPipe.EndPoint);

                    startP = arcpnt.stPnt;
                    endP = arcpnt.edPnt;

                    Point3d rad3Pnt = arcpnt.radPnt;
                    arcCentre = new Point2d(rad3Pnt.X, rad3Pnt.Y);
                    // Bearings are plan angles from the centre to each arc end, 0 to 2PI
                    // counterclockwise from +X, so the arc sweeps counterclockwise from strtBear
                    // to endBear.
                    strtBear = smAngle(rad3Pnt, startP);
                    endBear = smAngle(rad3Pnt, endP);
                }
                else
                {
                    // A straight pipe reports a (0,0) centre and zero radius, takes its start
                    // bearing from the pipe, and leaves the end bearing at 0.
                    arcCentre = new Point2d(0, 0);
                    pipeRadius = 0.0;
                    strtBear = civPipe.Bearing;

                }

                //newly added 1 Dec 2010
                Point3d startPt = civPipe.StartPoint;
                Point3d endPt = civPipe.EndPoint;
                // The invert is the centreline Z less half the inner height, and the top-of-pipe
                // value is Z plus half the outer height. Example: Z 10.0, inner height 0.3 and
                // outer height 0.36 give invert 9.85 and top 10.18.
                double depthFactor = -(ID / 2);
                double startInvert = startPt.Z + depthFactor;
                double endInvert = endPt.Z + depthFactor;
                depthFactor = OD / 2;
                double startCover = startPt.Z + depthFactor;
                double endCover = endPt.Z + depthFactor;


                // The LISP caller reads these values by position, so inserting or reordering an
                // entry shifts every later one.
                Olist.Add(new TypedValue((int)LispDataType.ListBegin));
                Olist.Add(new TypedValue((int)LispDataType.Text, pipeName));
                Olist.Add(new TypedValue((int)LispDataType.Text, description));
                Olist.Add(new TypedValue((int)LispDataType.Text, NetworkName));
                Olist.Add(new TypedValue((int)LispDataType.Text, partSizeName));
                Olist.Add(new TypedValue((int)LispDataType.Text, material));
                Olist.Add(new TypedValue((int)LispDataType.Double, IW));
                Olist.Add(new TypedValue((int)LispDataType.Double, startStation));
                Olist.Add(new TypedValue((int)LispDataType.Double, startOffset));

                Olist.Add(new TypedValue((int)LispDataType.Double, endStation));
                Olist.Add(new TypedValue((int)LispDataType.Double, endOffset));
                Olist.Add(new TypedValue((int)LispDataType.Double, pipeWall));
                Olist.Add(new TypedValue((int)LispDataType.Double, snet2D));
                Olist.Add(new TypedValue((int)LispDataType.Double, snet3D));
                Olist.Add(new TypedValue((int)LispDataType.Double, In2D));
                Olist.Add(new TypedValue((int)LispDataType.Double, In3D));
                Olist.Add(new TypedValue((int)LispDataType.Double, snetSLp));

                // Plan positions only; each end's elevations follow as separate doubles.
                Olist.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(startPt.X, startPt.Y)));
                Olist.Add(new TypedValue((int)LispDataType.Point2d, new Point2d(endPt.X, endPt.Y)));
                Olist.Add(new TypedValue((int)LispDataType.Point2d, arcCentre));

                Olist.Add(new TypedValue((int)LispDataType.Double, startCover));
                Olist.Add(new TypedValue((int)LispDataType.Double, startPt.Z));
                Olist.Add(new TypedValue((int)LispDataType.Double, startInvert));

                Olist.Add(new TypedValue((int)LispDataType.Double, endCover));
                Olist.Add(new TypedValue((int)LispDataType.Double, endPt.Z));
                Olist.Add(new TypedValue((int)LispDataType.Double, endInvert));

                Olist.Add(new TypedValue((int)LispDataType.Double, pipeRadius));
                Olist.Add(new TypedValue((int)LispDataType.Double, strtBear));
                Olist.Add(new TypedValue((int)LispDataType.Double, endBear));

                Olist.Add(new TypedValue((int)LispDataType.Text, stStName));
                Olist.Add(new TypedValue((int)LispDataType.Text, stStHandle));
                Olist.Add(new TypedValue((int)LispDataType.Text, enStName));
                Olist.Add(new TypedValue((int)LispDataType.Text, enStHandle));
                Olist.Add(new TypedValue((int)LispDataType.ListEnd));
                // The transaction only read objects, so Commit changes nothing in the drawing.
                myT.Commit();

                }//using transaction
            }
            catch (System.Exception e)
            {
                // The error is printed and not rethrown. No value is added to the buffer until
                // every read has finished, so after a failed read LISP gets back an empty buffer.
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }
          
            return Olist;
      
        }


        /// <summary>
        /// LISP (smPipeStructureUpdate handle) resizes the structures at both ends of a gravity
        /// pipe from the connected pipe depths and returns T once the work is done. Bad arguments
        /// or an exception give nil, and an end with no structure is skipped.
        /// </summary>
        [LispFunction("smPipeStructureUpdate")]
        public bool smPipeStructureUpdate(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            bool retVal = false;
            string pipeHandle;

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string ");
                return retVal;
            }

            // Get the arguments
            TypedValue[] tvs = resBuf.AsArray();

            if (tvs.Length < 1)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string ");
                return retVal;
            }
            if (1 < tvs.Length)
            {
                ed.WriteMessage("\n; error too many arguments: Pipe handle string ");
                return retVal;
            }

            // argument 0
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
                return retVal;
            }

            // Working
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            pipeHandle = Convert.ToString(tvs[0].Value);
            
            try
            {                
            using (Transaction myT = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {

                long lHand = Convert.ToInt64(pipeHandle, 16);
                Handle pHandle = new Handle(lHand);
                ObjectId pipeID = db.GetObjectId(false,pHandle,0);
                Pipe civPipe =(Pipe) myT.GetObject(pipeID, OpenMode.ForRead);

                ObjectId startID = civPipe.StartStructureId;
                ObjectId endID = civPipe.EndStructureId;

                if (!startID.IsNull)
                {
                    Structure civStrc = (Structure)myT.GetObject(startID, OpenMode.ForWrite);

                    // The resize runs with sump control switched to by-depth, and then the
                    // structure's own setting is put back. Without the restore, each structure
                    // would keep by-depth control after the call.
                    StructureControlSumpType currControlSumpBy = civStrc.ControlSumpBy;
                    civStrc.ControlSumpBy = StructureControlSumpType.ByDepth;
                    civStrc.ResizeByPipeDepths();
                    civStrc.ControlSumpBy = currControlSumpBy;

                }

                if (!endID.IsNull)
                {
                    Structure civStrc = (Structure)myT.GetObject(endID, OpenMode.ForWrite);

                    StructureControlSumpType currControlSumpBy = civStrc.ControlSumpBy;
                    civStrc.ControlSumpBy = StructureControlSumpType.ByDepth;
                    civStrc.ResizeByPipeDepths();
                    civStrc.ControlSumpBy = currControlSumpBy;
                }

                // retVal turns true only after both ends have been handled.
                retVal = true;
                myT.Commit();
                }//using transaction
            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }
            return retVal;

        }

        /// <summary>
        /// LISP (smGetPipeElevAt handle x y) finds the point on a gravity pipe nearest in plan to
        /// (x, y). It returns five elevations there, from top to bottom: outside top, inside top,
        /// centreline, inside bottom and outside bottom. Bad arguments give nil; an exception
        /// leaves the buffer empty.
        /// </summary>
        [LispFunction("smGetPipeElevAt")]
        public ResultBuffer smGetPipeElevAt(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer Olist = new ResultBuffer();
            string pipeHandle;
            double atX;
            double atY;

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string, x double, y double ");
                return null;
            }

            // Get the arguments
            TypedValue[] tvs = resBuf.AsArray();

            if (tvs.Length < 3)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string, x double, y double ");
                return null;
            }
            if (3 < tvs.Length)
            {
                ed.WriteMessage("\n; error too many arguments: Pipe handle string, x double, y double ");
                return null;
            }

            // argument 0
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
                return null;
            }

            // argument 1
            if (tvs[1].TypeCode != (int)LispDataType.Double)
            {
                ed.WriteMessage("\nInvalid argument. x not a double. ");
                return null;
            }

            // argument 2
            if (tvs[2].TypeCode != (int)LispDataType.Double)
            {
                ed.WriteMessage("\nInvalid argument. y not a double. ");
                return null;
            }

            // Working
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            pipeHandle = Convert.ToString(tvs[0].Value);
            // The type-code checks above only let real values through to these casts; an integer
            // from LISP carries a different code and was rejected.
            atX = (double)tvs[1].Value;
            atY = (double)tvs[2].Value;

            // The query point sits at Z = 0; only its plan position counts, since the projections
            // below run along Z.
            Point3d mPoint = new Point3d(atX, atY, 0.0);

            double maxElev = 0.0;
            double curElev = 0.0;
            double botElev = 0.0;
            double adjElev = 0.0;
            double faceElev = 0.0;
            try
            {
                using (Transaction myT = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {
                    long lHand = Convert.ToInt64(pipeHandle, 16);
                    Handle pHandle = new Handle(lHand);
                    ObjectId pipeID = db.GetObjectId(false, pHandle, 0);
                    Pipe civPipe = (Pipe)myT.GetObject(pipeID, OpenMode.ForRead);

                    double id = civPipe.InnerHeight;
                    double od = civPipe.OuterHeight;

                    // Used only for the pipe's tilt from horizontal when the section elevations
                    // are computed.
                    double pipeLength = civPipe.Length3DCenterToCenter;

                    Point3d startP = civPipe.StartPoint;
                    Point3d endP = civPipe.EndPoint;

                    Point3d workPnt3d = new Point3d();
                    Point3d arc3Pnt = new Point3d();
                    Point3d rad3Pnt = new Point3d();

                    // Projection direction for GetClosestPointTo, so the nearest point is judged
                    // as seen from above.
                    Vector3d curVector = new Vector3d(0, 0, 1);

                    // A radius of exactly zero marks a straight pipe; any other value, of either
                    // sign, takes the arc path.
                    if (0 == civPipe.Radius)
                    {
                        //straight
                        Line civPipeL = new Line(startP, endP);
                        // The line runs between the pipe's 3D ends, so the point found by
                        // projecting along Z carries the line's interpolated elevation. Passing
                        // false keeps it on the segment, so a query beyond an end gives that end.
                        workPnt3d = civPipeL.GetClosestPointTo(mPoint, curVector, false);

                    }
                    else
                    {
                        //curved
                        double midParam;
                        //dblStartParam
                        double sParam = ((Curve)civPipe).StartParam;
                        //dblEndParam
                        double eParam = ((Curve)civPipe).EndParam;
                        midParam = (sParam + eParam) / 2;
                        // A point halfway along the curve, the third point needed by smArc3Pnts.
                        arc3Pnt = civPipe.GetPointAtParam(midParam);

                        double sngSlope = civPipe.Slope;


                        double stZ = startP.Z;
                        double edZ = endP.Z;
                        
                        
                        // The slope is given the sign of the actual Z change from start to end:
                        // positive when the pipe rises, negative when it falls. A level pipe keeps
                        // the sign it had.
                        if (stZ < edZ)
                        {
                            //check the sign of the slope
                            if (sngSlope < 0) sngSlope = sngSlope * -1;
                        }
                        else
                        {
                            if (edZ < stZ)
                            {
                                if (0 < sngSlope) sngSlope = sngSlope * -1;
                            }
                        }
                      

                       
                        // The rebuilt arc lies at Z = 0 and runs counterclockwise from stPnt to
                        // edPnt, which matches an Arc swept from its start angle to its end angle.
                        Arc3Pnts arc = smArc3Pnts(startP, arc3Pnt, endP);
                        Point3d stPnt = arc.stPnt;
                        Point3d edPnt = arc.edPnt;                        
                        rad3Pnt = arc.radPnt;
                        double radLength = Math.Abs(civPipe.Radius);                        
                        double radSbearing;
                        double radEbearing;
                        radSbearing = smAngle(rad3Pnt, stPnt);
                        radEbearing = smAngle(rad3Pnt, edPnt);
                                               
                        // Arc built from the centre, the absolute radius and the two bearings; it
                        // follows the pipe in plan but has no elevation, so Z is worked out
                        // separately below.
                        Arc civPipeA = new Arc(rad3Pnt, radLength, radSbearing, radEbearing);

                        workPnt3d = civPipeA.GetClosestPointTo(mPoint, curVector, false);
                        // Nearest point on the flat arc with no extension past its ends; this
                        // result replaces the projected one from the line before.
                        workPnt3d = civPipeA.GetClosestPointTo(mPoint,false);

                        // dblDist is the plan length along the arc from the arc's start, which is
                        // the pipe's start or its end depending on the reorder.
                        double dblDist = civPipeA.GetDistAtPoint(workPnt3d);
                        double distRemain = civPipe.Length2DCenterToCenter;
                        double distRatio = (distRemain - dblDist);

                        // Exact X and Y comparison works because the reorder copies points without
                        // change, so equality means the arc starts at the pipe's start and Z grows
                        // from there with dblDist. Otherwise the distance from the pipe's start is
                        // the remaining length. Example: 2D length 50 and 20 along a reversed arc
                        // give 30, so Z = start Z + slope × 30.
                        if (startP.X == stPnt.X 
                            && startP.Y == stPnt.Y)                        
                        {
                            double euL = stZ + (sngSlope * dblDist);
                            workPnt3d = new Point3d(workPnt3d.X, workPnt3d.Y, euL);
                        }
                        else
                        {
                            double eoL = stZ + (sngSlope * distRatio);
                            workPnt3d = new Point3d(workPnt3d.X, workPnt3d.Y, eoL);
                        }                        
                    }

                    //Elevation changes across the pipe section
                    double depthFactor = -(id / 2);
                    // pipeAngle is the tilt from horizontal, taken from the rise over the 3D
                    // centre length, and the half heights are scaled by its cosine. Example: a
                    // level pipe with inner height 0.3 and centre Z 10 gives inside top 10.15 and
                    // inside bottom 9.85.
                    double pipeAngle = Math.Asin((endP.Z - startP.Z) / pipeLength);
                    depthFactor *= Math.Cos(pipeAngle);
                    // depthFactor is negative at this point, so faceElev lands above the centre
                    // and adjElev below it.
                    faceElev = workPnt3d.Z - depthFactor;
                    adjElev = workPnt3d.Z + depthFactor;
                    curElev = workPnt3d.Z;
                    depthFactor = od / 2;
                    depthFactor *= Math.Cos(pipeAngle);
                    maxElev = workPnt3d.Z + depthFactor;
                    botElev = workPnt3d.Z - depthFactor;

                    // The order, top to bottom, is what the LISP caller reads by position.
                    Olist.Add(new TypedValue((int)LispDataType.ListBegin));
                    Olist.Add(new TypedValue((int)LispDataType.Double, maxElev));
                    Olist.Add(new TypedValue((int)LispDataType.Double, faceElev));
                    Olist.Add(new TypedValue((int)LispDataType.Double, curElev));
                    Olist.Add(new TypedValue((int)LispDataType.Double, adjElev));
                    Olist.Add(new TypedValue((int)LispDataType.Double, botElev));
                    Olist.Add(new TypedValue((int)LispDataType.ListEnd));

                    myT.Commit();
                }

            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }

            return Olist;

        }

        /// <summary>
        /// LISP (smGetPipeNear handle point) returns "start" or "end" for the pipe end nearer the
        /// point; on a tie it returns "start". A gravity pipe is compared in plan, and a profile
        /// view part is compared inside each profile view whose frame holds the point. Any other
        /// object, bad arguments or an exception give nil.
        /// </summary>
        [LispFunction("smGetPipeNear")]
        public string smGetPipeEnd(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;            
            string resultValue=null;            
            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: ProfileView Pipe handle string, point ");
                return null;
            }
      
            // Get the arguments
            TypedValue[] tvs = resBuf.AsArray();            

            if (tvs.Length < 2)
            {
                ed.WriteMessage("\n; error too few arguments: ProfileView Pipe handle string, point ");
                return null;
            }
            if (2 < tvs.Length)
            {
                ed.WriteMessage("\n; error too many arguments: ProfileView Pipe handle string, point ");
                return null;
            }

            // argument 0
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. ProfileView Pipe handle not a string. ");
                return null;
            }

            // argument 1
            if (tvs[1].TypeCode != (int)LispDataType.Point3d 
                && tvs[1].TypeCode != (int)LispDataType.Point2d)
            {
                ed.WriteMessage("\nInvalid argument. point ");
                return null;
            }

            
            //// Working 
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            
           

            string pipeHandle = Convert.ToString(tvs[0].Value);

            Point3d nearPoint = new Point3d();

            // A 2D point is widened with Z = 0; a 3D point keeps its Z until it is flattened
            // inside the transaction.
            if (tvs[1].TypeCode == (int)LispDataType.Point3d)
                nearPoint = (Point3d)tvs[1].Value;
            else
                 if (tvs[1].TypeCode == (int)LispDataType.Point2d)
                 {
                     Point2d holder2d = (Point2d)tvs[1].Value;
                     nearPoint = new Point3d(holder2d.X, holder2d.Y,0);
                 }
         
            try
            {
            using (Transaction myT = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                long lHand = Convert.ToInt64(pipeHandle, 16);
                Handle pHandle = new Handle(lHand);
                ObjectId pipeID = db.GetObjectId(false, pHandle, 0);
                DBObject civPipeBase = myT.GetObject(pipeID, OpenMode.ForRead);

                Point3d pipeStart;
                Point3d pipeEnd;
                double startD=0;
                double endD = 0 ;

                // Flattened so every distance below ignores elevation.
                nearPoint = new Point3d(nearPoint.X, nearPoint.Y, 0);

                Pipe civPipe = civPipeBase as Pipe;

                if (civPipe != null)
                {
                    
                    pipeStart = civPipe.StartPoint;
                    pipeEnd = civPipe.EndPoint;

                    // Both ends are dropped to Z = 0, so startD and endD are plan distances.
                    pipeStart = new Point3d(pipeStart.X, pipeStart.Y, 0);
                    pipeEnd = new Point3d(pipeEnd.X, pipeEnd.Y, 0);
                    
                    //derive 2d distance
                    startD = nearPoint.DistanceTo(pipeStart);
                    endD = nearPoint.DistanceTo(pipeEnd);

                    if (startD <= endD) resultValue = "start";
                    else resultValue = "end";
                } 

                // For a profile view part, the model part is opened and every profile view showing
                // it is tried. When more than one frame contains the point, the last one in the
                // collection sets the result.
                ProfileViewPart pVPart = civPipeBase as ProfileViewPart;
                if (pVPart != null)
                {
                    Part partModel = myT.GetObject(pVPart.ModelPartId, OpenMode.ForRead) as Part;
                    //added 28 Apr 2011

                    ObjectIdCollection partProfileviews = partModel.GetProfileViewsDisplayingMe();

                    //need to do one for each profile view
                    foreach (ObjectId pviewId in partProfileviews)
                    {
                        Extents3d ExtBuffer = pVPart.GeometricExtents;
                        double pComp1X = ((ExtBuffer.MaxPoint.X - ExtBuffer.MinPoint.X)/2 + ExtBuffer.MinPoint.X);
                        double pComp1Y = ((ExtBuffer.MaxPoint.Y - ExtBuffer.MinPoint.Y) /2 + ExtBuffer.MinPoint.Y) ;
                        
                        ProfileView pView = myT.GetObject(pviewId, OpenMode.ForRead) as ProfileView;
                        	
                        if (pView != null)
                        {
                            double atStation2 = 0;
                            double atElev2 = 0;
                            // Turns the picked XY into this view's station and elevation; the
                            // view's station and elevation ranges then decide whether the point
                            // lies inside its frame.
                            pView.FindStationAndElevationAtXY(nearPoint.X, nearPoint.Y, ref atStation2, ref atElev2);
                            // strtStation holds the view's end station and endStation its start.
                            // The test below therefore reads start ≤ station ≤ end and min ≤
                            // elevation ≤ max, with the bounds included.
                            double strtStation = pView.StationEnd;
                            double endStation = pView.StationStart;
                            double pupElev = pView.ElevationMax;
                            double pbotElev = pView.ElevationMin;

                            double pDistCh = 0.0;
                            
                            if (pbotElev <= atElev2 && atElev2 <= pupElev && endStation <= atStation2 && atStation2 <= strtStation)
                            {
                                //in side the view
                                 double pU = 0, pV = 0;

                                // Only a gravity pipe model is compared; for any other part type
                                // the result stays as it was.
                                civPipe = partModel as Pipe;
                                if (civPipe != null)
                                {
                                    ObjectId pAlignId = pView.AlignmentId;
                                    Alignment pAlign = (Alignment)myT.GetObject(pAlignId, OpenMode.ForRead);

                                    pipeStart = civPipe.StartPoint;
                                    double pAtElev = 0;
                                    pAtElev = pipeStart.Z;
                                    // Each pipe end is mapped into the view. Its plan position
                                    // gives a station on the view's alignment, and its Z is the
                                    // elevation; the view turns that pair into drawing XY.
                                    // atStation2 is reused for the station, and the offset goes
                                    // into pDistCh, which nothing reads.
                                    pAlign.StationOffset(pipeStart.X, pipeStart.Y, ref atStation2, ref pDistCh);
                                    pView.FindXYAtStationAndElevation(atStation2, pAtElev, ref pU, ref pV);
                                    pipeStart = new Point3d(pU, pV, 0);

                                    pipeEnd = civPipe.EndPoint;
                                    pAtElev = pipeEnd.Z;
                                    pAlign.StationOffset(pipeEnd.X, pipeEnd.Y, ref atStation2, ref pDistCh);
                                    pView.FindXYAtStationAndElevation(atStation2, pAtElev, ref pU, ref pV);
                                   
                                    pipeEnd = new Point3d(pU, pV, 0);

                                    // Distances are taken in the view's drawing coordinates, the
                                    // same space as the picked point.
                                    startD = nearPoint.DistanceTo(pipeStart);
                                    endD = nearPoint.DistanceTo(pipeEnd);

                                    if (startD <= endD) resultValue = "start";
                                    else resultValue = "end";
                                }
            
                            }
                        }
                    }//for each

                }

                civPipeBase.Dispose();
                myT.Commit();
            }//using transaction
            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }
            return resultValue;

        }

       
        /// <summary>
        /// LISP (smGetPartProfielViewName handle point) returns the name of a profile view that
        /// shows the given profile view part's model part and whose station and elevation frame
        /// contains the point. With several such views, the last one tried wins. With none, or for
        /// any other kind of object, it returns nil.
        /// </summary>
        [LispFunction("smGetPartProfielViewName")]
        public string smGetProfielViewName(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            string resultValue = null; 
            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: ProfileViewPart handle string, point ");
                return null;
            }
      
            // Get the arguments
            TypedValue[] tvs = resBuf.AsArray();            

            if (tvs.Length < 2)
            {
                ed.WriteMessage("\n; error too few arguments: ProfileViewPart handle string, point ");
                return null;
            }
            if (2 < tvs.Length)
            {
                ed.WriteMessage("\n; error too many arguments: ProfileViewPart handle string, point ");
                return null;
            
            }
            // argument 0
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. ProfileViewPart handle not a string. ");
                return null;
            }
            if (tvs[1].TypeCode != (int)LispDataType.Point3d
                && tvs[1].TypeCode != (int)LispDataType.Point2d)
            {
                ed.WriteMessage("\nInvalid argument. point ");
                return null;
            }
            
            //// Working 
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            
           

            string partHandle = Convert.ToString(tvs[0].Value);

            Point3d nearPoint = new Point3d();

            if (tvs[1].TypeCode == (int)LispDataType.Point3d)
                nearPoint = (Point3d)tvs[1].Value;
            else
                 if (tvs[1].TypeCode == (int)LispDataType.Point2d)
                 {
                     Point2d holder2d = (Point2d)tvs[1].Value;
                     nearPoint = new Point3d(holder2d.X, holder2d.Y, 0);
                 }
            try
            {
            using (Transaction myT = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                long lHand = Convert.ToInt64(partHandle, 16);
                Handle pHandle = new Handle(lHand);
                ObjectId partID = db.GetObjectId(false, pHandle, 0);
                DBObject partBase = myT.GetObject(partID, OpenMode.ForRead);                    
                ProfileViewPart pVPart = partBase as ProfileViewPart;
                if (pVPart != null)
                {
                    Part partModel = myT.GetObject(pVPart.ModelPartId, OpenMode.ForRead) as Part;
                    //added 28 Apr 2011
                    ObjectIdCollection partProfileviews = partModel.GetProfileViewsDisplayingMe();                                      
                    //need to do one for each profile view
                    foreach (ObjectId pviewId in partProfileviews)
                    {
                        ProfileView pView = myT.GetObject(pviewId, OpenMode.ForRead) as ProfileView;
                        double atStation2 = 0;
                        double atElev2 = 0;
                        pView.FindStationAndElevationAtXY(nearPoint.X, nearPoint.Y, ref atStation2, ref atElev2);
                        // As in smGetPipeNear, the names are swapped: the test reads start station
                        // ≤ station ≤ end station, bounds included, with elevation between the
                        // view's minimum and maximum.
                        double strtStation = pView.StationEnd;
                        double endStation = pView.StationStart;
                        double pupElev = pView.ElevationMax;
                        double pbotElev = pView.ElevationMin;

                        if (pbotElev <= atElev2 && atElev2 <= pupElev && endStation <= atStation2 && atStation2 <= strtStation)
                        {
                            resultValue = pView.Name;                                
                        }

                    }//for each

                }

                partBase.Dispose();
                myT.Commit();
            }//using transaction
            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }
            return resultValue;

        }


        /// <summary>
        /// LISP (smSetPipeElev handle startElev endElev) moves a gravity pipe's start and end to
        /// the given Z values and keeps their plan positions. It returns T after commit, and nil on
        /// bad arguments or an exception.
        /// </summary>
        [LispFunction("smSetPipeElev")]
        public bool smSetPipeElev(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            bool retVal = false;
            string pipeHandle;
            double atPipeStart, atPipeEnd;

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string, start elevation, end elevation ");
                return false;
            }

            // Get the arguments
            TypedValue[] tvs = resBuf.AsArray();

            if (tvs.Length < 3)
            {
                ed.WriteMessage("\n; error too few arguments: Pipe handle string, start elevation, end elevation ");
                return false;
            }
            if (3 < tvs.Length)
            {
                ed.WriteMessage("\n; error too many arguments: Pipe handle string, start elevation, end elevation ");
                return false;
            }

            // argument 0
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
                return false;
            }

            // argument 1
            if (tvs[1].TypeCode != (int)LispDataType.Double)
            {
                ed.WriteMessage("\nInvalid argument. start elevation not a double ");
                return false;
            }

            // argument 2
            if (tvs[2].TypeCode != (int)LispDataType.Double)
            {
                ed.WriteMessage("\nInvalid argument. end elevation not a double. ");
                return false;
            }
            // Working 
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            pipeHandle = Convert.ToString(tvs[0].Value);
            atPipeStart = (double)tvs[1].Value;
            atPipeEnd = (double)tvs[2].Value;

            try
            {                
            using (Transaction myT = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                long lHand = Convert.ToInt64(pipeHandle, 16);
                Handle pHandle = new Handle(lHand);
                ObjectId pipeID = db.GetObjectId(false, pHandle, 0);
                Pipe civPipe = (Pipe)myT.GetObject(pipeID, OpenMode.ForWrite);
                
                Point3d startPt3d;
                Point3d endPt3d;

                startPt3d = civPipe.StartPoint;
                endPt3d = civPipe.EndPoint;

                // Only Z is replaced; both ends are rebuilt from the current X and Y, so the pipe
                // does not move in plan.
                startPt3d = new Point3d(startPt3d.X, startPt3d.Y, atPipeStart);
                endPt3d = new Point3d(endPt3d.X, endPt3d.Y, atPipeEnd);

                // Both writes are made in one transaction and are kept only when it commits; an
                // exception before Commit discards them.
                civPipe.StartPoint = startPt3d;
                civPipe.EndPoint = endPt3d;                

                retVal = true;
                
                myT.Commit();                    
                }//using transaction
            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }
            return retVal;            

        }

        
        // SetPipe Elev ends


        //Get Structure data pushback
        [LispFunction("smGetStructureData")]
        public ResultBuffer smGetStructureData(ResultBuffer resBuf)
        {
            // LISP (smGetStructureData handle) returns one list: name, description, network, part
            // size, material, inner width, station, offset, rim and sump elevations, floor and
            // wall thickness, and plan location. Next comes a nested list holding a (name handle
            // invert wall point) list for each connected pipe, then inner length, rotation and
            // bounding shape name. Bad arguments give nil.
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer Olist = new ResultBuffer();
            string structHandle;

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: Structure handle string ");
                return null;
            }

            // Get the arguments
            TypedValue[] tvs = resBuf.AsArray();

            if (tvs.Length < 1)
            {
                ed.WriteMessage("\n; error too few arguments: Structure handle string ");
                return null;
            }
            if (1 < tvs.Length)
            {
                ed.WriteMessage("\n; error too many arguments: Structure handle string ");
                return null;
            }

            // argument 0
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
                return null;
            }

           
            // Working 
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            structHandle = Convert.ToString(tvs[0].Value);

            try
            {                
            using (Transaction myT = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {

                long lHand = Convert.ToInt64(structHandle, 16);
                Handle sHandle = new Handle(lHand);
                ObjectId structID = db.GetObjectId(false, sHandle, 0);
                Structure civStruct = (Structure)myT.GetObject(structID, OpenMode.ForRead);

                //return data for lisp
                string structName = civStruct.Name;
                string descript = civStruct.Description;
                string networkName = civStruct.NetworkName;
                string partSizeName = civStruct.PartSizeName;
                string material = civStruct.Material;
                double iW = civStruct.InnerDiameterOrWidth;
                double iL;
                // Inner length falls back to the inner width when reading it throws, so the
                // position in the list is always filled with a number.
                try
                {
                    iL = civStruct.InnerLength;

                }
                catch
                {
                    iL = iW;
                }
                double rotation = civStruct.Rotation;
                BoundingShapeType bShape = civStruct.BoundingShape;
                string boundType = bShape.ToString();
                
                // -99999.0 again marks a station or offset that could not be read.
                double Station = -99999.0;
                try
                {
                    Station = civStruct.Station;
                    
                }
                catch
                {
                    Station = -99999.0;                    
                }

                double Offset = -99999.0;

                try
                {
                    Offset = civStruct.Offset;

                }
                catch
                {
                    Offset = -99999.0;
                }


                double rimElev = civStruct.RimElevation;
                double sumpElev = civStruct.SumpElevation;
                // Floor and wall thickness fall back to 0 when their reads throw.
                double slabThickness = 0;
                try
                {
                    slabThickness = civStruct.FloorThickness;
                }
                catch
                {
                    slabThickness = 0.0;
                }


                double wall = 0.0;
                try
                {
                  wall = civStruct.WallThickness;  
			    }
				catch
				{
					wall = 0;
				}
				
                // Plan location; it is both an output value and the reference for choosing each
                // pipe's nearer end.
                Point2d mPoint = new Point2d(civStruct.Location.X, civStruct.Location.Y);


                //add pipes

                int connPipes;

                // Pipes are first gathered into parallel lists by connection index, so the output
                // loop further down can emit them in the same order.
                connPipes = civStruct.ConnectedPipesCount;

                List<string> pHandle = new List<string>();
                List<string> pName = new List<string>();
                List<double> pInvert = new List<double>();
                List<double> pWall = new List<double>();
                List<Point2d> pPoint = new List<Point2d>();

                for (int i = 0; i < connPipes; i++)
                {
                    ObjectId pipeId = civStruct.get_ConnectedPipe(i);
                    Pipe civPipe = (Pipe)myT.GetObject(pipeId, OpenMode.ForRead);
                    Handle pipeHandle = civPipe.Handle;
                    string pipeHand = pipeHandle.ToString();
                    string aName = civPipe.Name;
                    Point3d nPoint = civPipe.StartPoint;
                    Point3d oPoint = civPipe.EndPoint;
                    double pipewall = civPipe.WallThickness;
                    Point2d nnPoint = new Point2d(nPoint.X, nPoint.Y);
                    Point2d oPoint2d = new Point2d(oPoint.X, oPoint.Y);
                    // The invert depth for connection i is measured down from the rim, so invert =
                    // rim - depth. Example: rim 100.0 and depth 2.35 give 97.65.
                    double offSet = civStruct.get_PipeInvertDepth(i);

                    double pointz = rimElev - offSet;

                    pHandle.Add(pipeHand);
                    pName.Add(aName);
                    pInvert.Add(pointz);
                    pWall.Add(pipewall);

                    // The pipe end nearer the structure in plan is taken as the connection point;
                    // on a tie, the pipe's end point is used.
                    if ((mPoint.GetDistanceTo(nnPoint)) < (mPoint.GetDistanceTo(oPoint2d)))
                    {
                        pPoint.Add(nnPoint);
                    }
                    else
                    {
                        pPoint.Add(oPoint2d);
                    }

                }

                Olist.Add(new TypedValue((int)LispDataType.ListBegin));
                Olist.Add(new TypedValue((int)LispDataType.Text, structName));
                Olist.Add(new TypedValue((int)LispDataType.Text, descript));
                Olist.Add(new TypedValue((int)LispDataType.Text, networkName));
                Olist.Add(new TypedValue((int)LispDataType.Text, partSizeName));
                Olist.Add(new TypedValue((int)LispDataType.Text, material));
                Olist.Add(new TypedValue((int)LispDataType.Double, iW));
                Olist.Add(new TypedValue((int)LispDataType.Double, Station));
                Olist.Add(new TypedValue((int)LispDataType.Double, Offset));
                Olist.Add(new TypedValue((int)LispDataType.Double, rimElev));
                Olist.Add(new TypedValue((int)LispDataType.Double, sumpElev));
                Olist.Add(new TypedValue((int)LispDataType.Double, slabThickness));
                Olist.Add(new TypedValue((int)LispDataType.Double, wall));
                Olist.Add(new TypedValue((int)LispDataType.Point2d, mPoint));
                //do a loop ere            
                Olist.Add(new TypedValue((int)LispDataType.ListBegin));

                // Each pipe becomes its own sublist inside the nested list; with no connected
                // pipes, the nested list is empty.
                for (int i = 0; i < connPipes; i++)
                {
                    Olist.Add(new TypedValue((int)LispDataType.ListBegin));
                    Olist.Add(new TypedValue((int)LispDataType.Text, pName[i]));
                    Olist.Add(new TypedValue((int)LispDataType.Text, pHandle[i]));
                    Olist.Add(new TypedValue((int)LispDataType.Double, pInvert[i]));
                    Olist.Add(new TypedValue((int)LispDataType.Double, pWall[i]));
                    Olist.Add(new TypedValue((int)LispDataType.Point2d, pPoint[i]));
                    Olist.Add(new TypedValue((int)LispDataType.ListEnd));
                }

                Olist.Add(new TypedValue((int)LispDataType.ListEnd));





                // These three follow the nested pipe list, so LISP reaches them by position after
                // it.
                Olist.Add(new TypedValue((int)LispDataType.Double, iL));//cstNodeLength
                Olist.Add(new TypedValue((int)LispDataType.Double, rotation));//lkrotation
                Olist.Add(new TypedValue((int)LispDataType.Text, boundType));//lkBoundType               
                Olist.Add(new TypedValue((int)LispDataType.ListEnd));

                // No value is added to the buffer until every read has finished, so an exception
                // before this point leaves LISP an empty buffer.
                myT.Commit();

                }//using transaction
            }//try
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
            }//catch             
            return Olist;
      
        }//NDStruct Data

        /// <summary>
        /// LISP (smGetNetworkName handle) returns the network name of a gravity or pressure network
        /// part, or of the model part behind a profile view part or pressure profile view part. An
        /// object matching none of these gives an empty string, and bad arguments give nil.
        /// </summary>
        [LispFunction("smGetNetworkName")]
        public string smGetNetworkName(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: NetworkPart handle ");
                return null;
            }

            // Get the arguments
            TypedValue[] tvs = resBuf.AsArray();

            if (tvs.Length < 1)
            {
                ed.WriteMessage("\n; error too few arguments: NetworkPart handle ");
                return null;
            }
            if (1 < tvs.Length)
            {
                ed.WriteMessage("\n; error too many arguments: NetworkPart handle ");
                return null;
            }

            // argument 0 Network
            if (tvs[0].TypeCode != (int)LispDataType.Text)
            {
                ed.WriteMessage("\nInvalid argument. NetworkPart handle not a string. ");
                return null;
            }

            // Working 
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            string entHandle = Convert.ToString(tvs[0].Value);
            string networkName = "";

            try
            {
            using (Transaction myT = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {
                long lHand = Convert.ToInt64(entHandle, 16);
                Handle eHandle = new Handle(lHand);
                ObjectId entID = db.GetObjectId(false, eHandle, 0);

                // The object is opened once for each type test, and any later match overwrites an
                // earlier one, so when one object passes several tests the last matching test
                // decides.
                Structure pStructure = myT.GetObject(entID, OpenMode.ForRead) as Structure;
                if (pStructure != null) networkName = pStructure.NetworkName;

                Pipe pPipe = myT.GetObject(entID, OpenMode.ForRead) as Pipe;
                if (pPipe != null) networkName = pPipe.NetworkName;

                PressurePipe pPressurePipe = myT.GetObject(entID, OpenMode.ForRead) as PressurePipe;
                if (pPressurePipe != null) networkName = pPressurePipe.NetworkName;

                PressureFitting pPressureFitting = myT.GetObject(entID, OpenMode.ForRead) as PressureFitting;
                if (pPressureFitting != null) networkName = pPressureFitting.NetworkName;

                PressureAppurtenance pPressureAppurtenance = myT.GetObject(entID, OpenMode.ForRead) as PressureAppurtenance;
                if (pPressureAppurtenance != null) networkName = pPressureAppurtenance.NetworkName;

                PressurePart pPressurePart = myT.GetObject(entID, OpenMode.ForRead) as PressurePart;
                if (pPressurePart != null) networkName = pPressurePart.NetworkName;

                ProfileViewPressurePart pvPressurePart = myT.GetObject(entID, OpenMode.ForRead) as ProfileViewPressurePart;
                if (pvPressurePart != null)
                {
                    PressurePart modelPressurePart = myT.GetObject(pvPressurePart.ModelPartId, OpenMode.ForRead) as PressurePart;
                    if (modelPressurePart != null)
                    {
                        networkName = modelPressurePart.NetworkName;
                    }
                }

                ProfileViewPart pvPart = myT.GetObject(entID, OpenMode.ForRead) as ProfileViewPart;

                if (pvPart != null)
                {
                    Part modelPart = myT.GetObject(pvPart.ModelPartId, OpenMode.ForRead) as Part;
                    if (modelPart != null)
                    {
                        networkName = modelPart.NetworkName;
                    }
                }
                myT.Commit();
            }
            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());

            }
            // After an exception, whatever name was found before it, or the empty string, is
            // returned.
            return networkName;            
        }//NDStruct Data

        /// <summary>
        /// LISP (smSetPointGroups ...) moves the named point groups to the front of the point-group
        /// draw order, in the order given, and keeps every other group after them in its current
        /// order. It returns T on success and nil on bad arguments or an exception; names that are
        /// not found are reported and skipped.
        /// </summary>
        [LispFunction("smSetPointGroups")]
        public bool smSetPointGroups(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;


            List<string> pointGroups = new List<string>();

            if (resBuf == null)
            {
                ed.WriteMessage("\n; error too few arguments: List of Point Group names ");
                return false ;
            }

            // Get the arguments
            Array rbAsArray = resBuf.AsArray();
            int nNo = rbAsArray.Length;

            // At least three entries are needed: the first and last, which are skipped, and one
            // name between them.
            if (nNo < 3)
            {
                ed.WriteMessage("\n; error too few arguments: List of Point Group names ");
                return false;
            }

            // Get the name arguments it's nNo -2 count
            
            // For each add to arraylist
            TypedValue[] tvs = resBuf.AsArray();

            // Names are read from index 1 up to the next-to-last entry, skipping the first and
            // last entries. Every entry in that range must be text; otherwise nil is returned
            // before anything changes.
            int tvCount = rbAsArray.Length - 1;

            for (int i = 1; i < tvCount; i++)
            {
                if (tvs[i].TypeCode != (int)LispDataType.Text)
                {
                    ed.WriteMessage("\nInvalid argument. Group name string ");
                    return false;
                }
                pointGroups.Add(Convert.ToString(tvs[i].Value));
            }

            // Do the swapping of existing point groups           
            try
            {
                using (Transaction myT = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {

                    CivilDocument cdoc = CivilApplication.ActiveDocument;
                    PointGroupCollection pointGcole = cdoc.PointGroups;

                    ObjectIdCollection drawOrderCole = pointGcole.DrawOrder;

                    ObjectIdCollection storeCole = new ObjectIdCollection();

                    // For each requested name, every id in the current draw order whose group has
                    // that name is appended; storeCole builds up the new order.
                    foreach(string message in pointGroups)
                    {
                        if (pointGcole.Contains(message))
                        {
                            foreach (ObjectId curObjectId in drawOrderCole)
                            {
                                PointGroup tempGroup = (PointGroup)myT.GetObject(curObjectId, OpenMode.ForRead);
                                if (message == tempGroup.Name)
                                {
                                    storeCole.Add(curObjectId);
                                }
                            }
                            
                        }
                        else
                        {
                            ed.WriteMessage("\nPoint Group <" + message + "> not found. ");
                        }

                    }

                    

                    // The remaining ids are appended in their existing order, and those already
                    // placed are skipped. Example: order A, B, C, D with names D, B gives D, B, A,
                    // C.
                    foreach(ObjectId curObjectId in drawOrderCole)
                    {
                        if (!storeCole.Contains(curObjectId))
                        {
                            storeCole.Add(curObjectId);
                        }

                        PointGroup holdGroup = (PointGroup)myT.GetObject(curObjectId, OpenMode.ForRead);
                        
                    }
                    
                    // Assigning the whole collection replaces the draw order, and the change is
                    // kept when the transaction commits.
                    pointGcole.DrawOrder = storeCole;
                
                    myT.Commit();
                    
                }//using transaction

            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
                return false;
            }
            
            return true;            
        }//End of method        

        /// <summary>
        /// LISP (smGetPointGroups) takes no arguments and returns the point-group names as one list
        /// in draw order. It returns nil when called with any argument, when there are no groups,
        /// or when an exception comes before the count is recorded.
        /// </summary>
        [LispFunction("smGetPointGroups")]  
        public ResultBuffer smGetPointGroups(ResultBuffer resBuf)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            ResultBuffer Olist = new ResultBuffer();
            //retval stores count from transactions
            int retVal=0;

            // if any arguments there then error
            if (resBuf != null)
            {
                ed.WriteMessage("\n; error: too many arguments ");
                return null;
            }

            try
            {
                using (Transaction myT = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
                {

                    CivilDocument cdoc = CivilApplication.ActiveDocument;
                    PointGroupCollection pointGcole = cdoc.PointGroups;
           
                    ObjectIdCollection drawOrderCole = pointGcole.DrawOrder;

                    List<string> lstPtGrp = new List<string>();

                    foreach (ObjectId curPtGrp in drawOrderCole)
                    {
                        PointGroup namePtGrp = (PointGroup)myT.GetObject(curPtGrp, OpenMode.ForRead);
                        string pgName = namePtGrp.Name.ToString();
                        lstPtGrp.Add(pgName);
                    }

                    Olist.Add(new TypedValue((int)LispDataType.ListBegin));

                    foreach (String currPointGName in lstPtGrp)
                    {
                        Olist.Add(new TypedValue((int)LispDataType.Text, currPointGName));
                    }

                    Olist.Add(new TypedValue((int)LispDataType.ListEnd));

                    // retVal records how many names were listed; zero makes the method return nil
                    // instead of an empty list.
                    retVal = lstPtGrp.Count;

                    myT.Commit();
                }//using transaction
            }
            catch (System.Exception e)
            {
                ed.WriteMessage("Exception Message is  : " + e.Message.ToString());

            }
            if (retVal == 0)
            {
                return null;
            }
            else
            {
                return Olist;
            }            
        }//End of method
    }//end of class C3DPipeNetworks
}//end of namespace VELLAVO.C3DTools
