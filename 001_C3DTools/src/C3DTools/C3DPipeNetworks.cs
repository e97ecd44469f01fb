/*
 * Lets AutoLISP query Civil 3D pipe-network objects. Each Lisp function takes an object handle as
 * a hexadecimal string, opens the pipe or structure read-only in a transaction, and packs its
 * properties into a ResultBuffer in a fixed positional order. The static helpers do flat XY
 * geometry: directions in [0, 2π), counterclockwise sweeps and line intersections. smArc3Pnts
 * combines these to recover a circle center from three points and orient the ends
 * counterclockwise. The pipe query uses that on curved pipes to report the arc center and end
 * angles. The structure query only needs a nearest-endpoint distance test.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Civil.PipeNetwork.DatabaseServices;
using Autodesk.Civil;
using VellaVo.C3DTools;
// This line is not mandatory, but improves loading performances
[assembly: CommandClass(typeof(VellaVo.C3DTools.C3DPipeNetworks))]
namespace VellaVo.C3DTools
{
	class C3DPipeNetworks
	{
		/// <summary>
		/// Result holder for smArc3Pnts: the arc start, circle center (radPnt) and end. All three
		/// stay at the origin unless a center is found.
		/// </summary>
		public class Arc3Pnts
		{
			public Point3d stPnt;
			public Point3d radPnt;
			public Point3d edPnt;

			public Arc3Pnts()
			{
				stPnt = new Point3d();
				radPnt = new Point3d();
				edPnt = new Point3d();
			}
		}
		/// <summary>
		/// Points are flattened to Z 0 first, so the arc is solved in plan view and every returned
		/// point has Z 0.
		/// </summary>
		static public Arc3Pnts smArc3Pnts(Point3d stPnt, Point3d midPnt, Point3d edPnt)
		{
			Arc3Pnts ArcPnts = new Arc3Pnts();
			stPnt = new Point3d(stPnt.X, stPnt.Y, 0);
			midPnt = new Point3d(midPnt.X, midPnt.Y, 0);
			edPnt = new Point3d(edPnt.X, edPnt.Y, 0);
			double ang1 = smAngle(stPnt, midPnt);
			double ang2 = smAngle(midPnt, edPnt);
			double ang3 = 0;
			// Each chord's perpendicular bisector is built as two points: the chord midpoint, and
			// a point 100 units away at the chord angle plus π/2. The 100 only fixes a direction,
			// because smInters treats the pair as an infinite line.
			Point3d midPnt1 = smPolar(stPnt, ang1, stPnt.DistanceTo(midPnt) / 2);
			Point3d midPnt11 = smPolar(midPnt1, ang1 + (Math.PI / 2), 100);
			Point3d midPnt2 = smPolar(midPnt, ang2, midPnt.DistanceTo(edPnt) / 2);
			Point3d midPnt22 = smPolar(midPnt2, ang2 + (Math.PI / 2), 100);
			Point3d pntInt = new Point3d();
			// The bisectors meet at the circle center. For collinear inputs den is zero, no branch
			// runs, and all three returned points stay at the origin.
			bool blnInt = smInters(midPnt1, midPnt11, midPnt2, midPnt22, out pntInt);
			if (blnInt == true)
			{
				ang1 = smAngle(pntInt, stPnt);
				ang2 = smAngle(pntInt, midPnt);
				ang3 = smAngle(pntInt, edPnt);

				double int1, int2, int3;
				int1 = smAATR(ang1, ang2);
				int2 = smAATR(ang2, ang3);
				int3 = smAATR(ang1, ang3);
				// Tests whether going counterclockwise from start reaches mid before end: sweep
				// start→mid plus mid→end must equal start→end within 0.0001. Example with center
				// (0,0), start at 0, end at π: mid at π/2 gives π/2 + π/2 = π, so the order is
				// kept. Mid at 3π/2 gives 3π/2 + 3π/2 = 3π against π, so start and end are
				// swapped. Either way the result runs counterclockwise from stPnt to edPnt.
				if (smEqual(int1 + int2, int3, 0.0001) == true)
				{
					ArcPnts.stPnt = stPnt;
					ArcPnts.edPnt = edPnt;
					ArcPnts.radPnt = pntInt;
				}
				else
				{ 
					ArcPnts.stPnt = edPnt;
					ArcPnts.edPnt = stPnt;
					ArcPnts.radPnt = pntInt;
				}
			}
			return ArcPnts;
		}
		/// <summary>
		/// Direction from spoint to epoint in XY, in [0, 2π). Atan covers only (−π/2, π/2), so the
		/// quadrant comes from the signs: a negative delx adds π, and a negative dely with
		/// non-negative delx adds 2π. Example: delx −1, dely 1 gives atan(−1) = −π/4, then π − π/4
		/// = 3π/4. Zero delx makes the ratio infinite, giving π/2 or 3π/2. Identical points give
		/// NaN.
		/// </summary>
		public static double smAngle(Point3d spoint, Point3d epoint)
		{
			double delx = epoint.X - spoint.X;
			double dely = epoint.Y - spoint.Y;
			double angle = Math.Atan(dely / delx);
			if (delx < 0.0 && dely < 0.0)
				return (Math.PI + angle);
			else
				if (delx < 0.0)
					return (Math.PI + angle);
				else
					if (dely < 0.0)
						return ((2 * Math.PI) + angle);
					else
						return angle;
		}
		/// <summary>
		/// Offsets point by distance along angle (radians, counterclockwise from +X) and keeps
		/// point's Z.
		/// </summary>
		public static Point3d smPolar(Point3d point, double angle, double distance)
		{
			return new Point3d(point.X + distance * Math.Cos(angle), point.Y + distance * Math.Sin(angle), point.Z);
		}
		/// <summary>
		/// Counterclockwise sweep from sangle to eangle. When both inputs lie in [0, 2π), the
		/// result is in [0, 2π), and equal angles give 0. Example: from 3π/2 to π/2 gives 2π + π/2
		/// − 3π/2 = π.
		/// </summary>
		public static double smAATR(double sangle, double eangle)
		{
			if (sangle < eangle)
			{
				return eangle - sangle;
			}
			else
				if (eangle < sangle)
				{
					return (2 * Math.PI) + eangle - sangle;
				}
				else
				{
					return 0;
				}
		}
		/// <summary>
		/// Inclusive tolerance test, so a difference exactly equal to fuzz counts as equal.
		/// </summary>
		public static bool smEqual(double dbl1, double dbl2, double fuzz)
		{
			double eps = Math.Abs(dbl1 - dbl2);
			return eps <= fuzz;
		}
		/// <summary>
		/// Intersects the infinite lines through pnt1–pnt2 and pnt3–pnt4 using only X and Y, with
		/// the determinant form of the two-point line equations. The result's Z is always 0. den is
		/// exactly zero only for parallel or coincident lines, which return false with an origin
		/// point. Nearly parallel lines still pass and give distant points. Example: (0,0)–(2,2)
		/// with (0,2)–(2,0) gives den −8 and the point (1,1).
		/// </summary>
		public static bool smInters(Point3d pnt1, Point3d pnt2, Point3d pnt3, Point3d pnt4, out Point3d pntInt)
		{
			double X1 = pnt1.X;
			double Y1 = pnt1.Y;
			double X2 = pnt2.X;
			double Y2 = pnt2.Y;
			double X3 = pnt3.X;
			double Y3 = pnt3.Y;
			double X4 = pnt4.X;
			double Y4 = pnt4.Y;

			var den = ((X1 - X2) * (Y3 - Y4) - (Y1 - Y2) * (X3 - X4));
			if (den == 0)
			{
				pntInt = new Point3d();
				return false;
			}
			else
			{
				double X = ((X3 - X4) * (X1 * Y2 - Y1 * X2) - (X1 - X2) * (X3 * Y4 - Y3 * X4)) / den;
				double Y = ((Y3 - Y4) * (X1 * Y2 - Y1 * X2) - (Y1 - Y2) * (X3 * Y4 - Y3 * X4)) / den;
				pntInt = new Point3d(X, Y, 0);

				return true;
			}
		}
		/// <summary>
		/// Takes one argument, a pipe handle as a hex string, and returns a flat list of 35 values.
		/// Argument errors print a message and return null. Later failures are printed by the outer
		/// catch: a non-hex string, an object that is not a Pipe, or any property read outside the
		/// inner try blocks. The buffer is then returned still empty, because values are added only
		/// after every read.
		/// </summary>
		[LispFunction("smGetPipeData")]
		public ResultBuffer smGetPipeData(ResultBuffer resBuf)
		{
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			ResultBuffer rb1 = new ResultBuffer();
			if (resBuf == null )
			{
				ed.WriteMessage("\n; error too few arguments: Pipe handle string ");
				return null;
			}
			Array argArray = (Array)resBuf.AsArray();
			if (argArray.Length < 1)
			{
				ed.WriteMessage("\n; error too few arguments: Pipe handle string ");
				return null;
			}
			if (1 < argArray.Length)
			{
				ed.WriteMessage("\n; error too many arguments: Pipe handle string ");
				return null;
			}
			TypedValue[] resArry = (TypedValue[])resBuf.AsArray();
			if (resArry[0].TypeCode != (Int16)LispDataType.Text)
			{
				ed.WriteMessage("\nInvalid argument. Pipe handle not a string. ");
				return null;
			}
			Document doc = Application.DocumentManager.MdiActiveDocument;
			Database db = doc.Database;
			string strHanlde = Convert.ToString(((Autodesk.AutoCAD.DatabaseServices.TypedValue)argArray.GetValue(0)).Value); 
			try
			{
				using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
				{
					long lDTHandle1;
					// The handle text is parsed as base 16, the same form Handle.ToString gives
					// for the structure handles this method returns.
					lDTHandle1 = Convert.ToInt64(strHanlde, 16);
					Autodesk.AutoCAD.DatabaseServices.Handle ahDTHandle;
					ahDTHandle = new Autodesk.AutoCAD.DatabaseServices.Handle(lDTHandle1);
					ObjectId idCurveLoc;
					idCurveLoc = db.GetObjectId(false, ahDTHandle, 0);
					Autodesk.Civil.PipeNetwork.DatabaseServices.Pipe pipPipe;
					pipPipe = (Autodesk.Civil.PipeNetwork.DatabaseServices.Pipe)tr.GetObject(idCurveLoc, OpenMode.ForRead);
					string pipPipeName;
					pipPipeName = pipPipe.Name;

					string pipPipeDescription;
					pipPipeDescription = pipPipe.Description;

					string strNetworkName;
					strNetworkName = pipPipe.NetworkName;

					string pipPartSizeName;
					pipPartSizeName = pipPipe.PartSizeName;

					string strMaterial;
					strMaterial = pipPipe.Material;

					double dbInnerHeight;
					dbInnerHeight = pipPipe.InnerHeight;

					double dbInnerDiameter;
					dbInnerDiameter = pipPipe.InnerDiameterOrWidth;

					double dbOuterHeight;
					dbOuterHeight = pipPipe.OuterHeight;

					double dbOuterDiameter;
					dbOuterDiameter = (double)pipPipe.OuterDiameterOrWidth;

					// -99999 marks a station or offset whose read threw. dbStartStationOffset ends
					// up holding StartStation and dbStartStationOff holding StartOffset, and they
					// are emitted as station, then offset.
					double dbStartStationOffset;
					dbStartStationOffset = (double)-99999; ;

					double dbStartStationOff;
					dbStartStationOff = (double)-99999; ;

					double dbEndOffset;
					dbEndOffset = (double)-99999;;

					double dbEndStation;
					dbEndStation = (double)-99999;;
					// Each end is read in its own try so a throw keeps the -99999 markers. If
					// StartStation throws after StartOffset succeeded, only the offset keeps a
					// real value.
					try
					{
						dbStartStationOff = pipPipe.StartOffset;
						dbStartStationOffset = pipPipe.StartStation;
					}
					catch
					{
					}
					try
					{
						dbEndOffset = pipPipe.EndOffset;
						dbEndStation = pipPipe.EndStation;
					}
					catch
					{
					}

					double dbSlope;
					dbSlope = pipPipe.Slope;

					double dbLength2DCenterToCenter;
					dbLength2DCenterToCenter = pipPipe.Length2DCenterToCenter;

					double dbLength2DInside;
					dbLength2DInside = pipPipe.Length2DToInsideEdge;

					double dbLength3DCenterToCenter;
					dbLength3DCenterToCenter = pipPipe.Length3DCenterToCenter;

					double dbLength3DInside;
					dbLength3DInside = pipPipe.Length3DToInsideEdge;

					ObjectId idStructStart;
					idStructStart = pipPipe.StartStructureId;
					string strStartName;
					string strStartHandle;
					strStartName = "";
					strStartHandle = "";
					// Opening or casting the start structure may throw; its name and handle then
					// stay empty strings and the pipe data is still returned. The end structure
					// below works the same way.
					try
					{
						Autodesk.Civil.PipeNetwork.DatabaseServices.Structure genStart = (Autodesk.Civil.PipeNetwork.DatabaseServices.Structure)tr.GetObject(idStructStart, OpenMode.ForRead);
						strStartName = genStart.Name;
						strStartHandle = genStart.Handle.ToString();
					}
					catch { }

					ObjectId idStructEnd;
					idStructEnd = pipPipe.EndStructureId;
					string strEndName;
					string strEndHandle;
					strEndName = "";
					strEndHandle = "";
					try
					{
						Autodesk.Civil.PipeNetwork.DatabaseServices.Structure genEnd = (Autodesk.Civil.PipeNetwork.DatabaseServices.Structure)tr.GetObject(idStructEnd, OpenMode.ForRead);
						strEndName = genEnd.Name;
						strEndHandle = genEnd.Handle.ToString();
					}
					catch { }

					double dbWallThicnkness;
					dbWallThicnkness = pipPipe.WallThickness;

					double dbArcRadius;
					dbArcRadius = 0.0;

 					double dbStartArcAngle;
					dbStartArcAngle = 0.0;

					double dbEndArcAngle;
					dbEndArcAngle = 0.0;
					
					Point2d pntArcCenter;
					pntArcCenter = new Point2d();

					Point3d pnt3dArcStart;
					pnt3dArcStart = new Point3d();

					Point3d pnt3dArcEnd;
					pnt3dArcEnd = new Point3d();


					// The sub-entity type is compared by its enum name text. The arc is rebuilt
					// from the start point, the point at the mean parameter and the end point.
					// Because smArc3Pnts orders the ends counterclockwise, the start and end arc
					// angles (directions from the center) may belong to the pipe's end and start
					// respectively.
					if (pipPipe.SubEntityType.ToString() == "Curved")
					{
						dbArcRadius = pipPipe.Radius;

						double pstrtParam, pendParam;
						pstrtParam = pipPipe.StartParam;
						pendParam = pipPipe.EndParam;

						double dMidParam;
						dMidParam = (pstrtParam + pendParam) / 2.0;
						Point3d pnt3dMid;
						pnt3dMid = pipPipe.GetPointAtParam(dMidParam);

						Arc3Pnts etsArcPnts;

						etsArcPnts = smArc3Pnts(pipPipe.StartPoint, pnt3dMid, pipPipe.EndPoint);
						pnt3dArcStart = etsArcPnts.stPnt;
						pnt3dArcEnd = etsArcPnts.edPnt;
						Point3d pntRad;
						pntRad = etsArcPnts.radPnt;

						pntArcCenter = new Point2d(pntRad.X, pntRad.Y);

						dbStartArcAngle = smAngle(pntRad, pnt3dArcStart);
						dbEndArcAngle = smAngle(pntRad, pnt3dArcEnd);
					}
					else
					{
						// Straight pipes report center (0,0) and radius 0, put the pipe Bearing in
						// the start-angle slot, and leave the end angle at 0.
						pntArcCenter = new Point2d(0, 0);
						dbArcRadius = 0.0;
						dbStartArcAngle = (double)pipPipe.Bearing;
					}
					Point3d pnt3dPipStart;
					pnt3dPipStart = pipPipe.StartPoint;
					Point3d pnt3dPipEnd;
					pnt3dPipEnd = pipPipe.EndPoint;

					double dbISInvertStart;
					dbISInvertStart = -(dbInnerDiameter / 2.0);
					double dbAngle;
					// dbAngle is the pipe's inclination, the asin of rise over the 3D centerline
					// length. Half the inner diameter below the centerline and half the outer
					// diameter above it are each scaled by its cosine, then applied to the start
					// and end Z. Example: inner 0.6, outer 0.7, start Z 100, rise 5 over length
					// 100 gives cosine ≈ 0.99875, so 99.7004 below and 100.3496 above.
					dbAngle = Math.Asin((pnt3dPipEnd.Z - pnt3dPipStart.Z) / dbLength3DCenterToCenter);
					dbISInvertStart = dbISInvertStart * Math.Cos(dbAngle); ;

					double dbISInvertStartMax;
					dbISInvertStartMax = pnt3dPipStart.Z + dbISInvertStart;

					double dbISInvertEndMax;
					dbISInvertEndMax = pnt3dPipEnd.Z + dbISInvertStart;

					double dbCLInvertStart;
					dbCLInvertStart = (double)dbOuterDiameter / 2.0;
					dbCLInvertStart = dbCLInvertStart * Math.Cos(dbAngle); ;

					double dbCLInvertStartMax;
					dbCLInvertStartMax = pnt3dPipStart.Z + dbCLInvertStart;

					double dbCLInvertEndMax;
					dbCLInvertEndMax = pnt3dPipEnd.Z + dbCLInvertStart;

					// The order is fixed and nothing is labelled. It runs: five strings, inner
					// diameter, start station and offset, end station and offset, and wall
					// thickness. Then come 2D and 3D centre lengths, 2D and 3D inside lengths,
					// slope, and start, end and arc-centre XY. Then, for start and end, the level
					// above the centerline, the centerline Z and the level below it. Last are
					// radius, the two arc angles, and the structure names and handles. Values use
					// DxfCode Text and Real type codes, unlike the LispDataType codes elsewhere.
					rb1.Add(new TypedValue((int)DxfCode.Text, pipPipeName));
					rb1.Add(new TypedValue((int)DxfCode.Text, pipPipeDescription));
					rb1.Add(new TypedValue((int)DxfCode.Text, strNetworkName));
					rb1.Add(new TypedValue((int)DxfCode.Text, pipPartSizeName));
					rb1.Add(new TypedValue((int)DxfCode.Text, strMaterial));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbInnerDiameter));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbStartStationOffset));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbStartStationOff));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbEndStation));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbEndOffset));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbWallThicnkness));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbLength2DCenterToCenter));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbLength3DCenterToCenter));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbLength2DInside));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbLength3DInside));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbSlope));
					rb1.Add(new TypedValue((int)DxfCode.Real, pnt3dPipStart.X));
					rb1.Add(new TypedValue((int)DxfCode.Real, pnt3dPipStart.Y));
					rb1.Add(new TypedValue((int)DxfCode.Real, pnt3dPipEnd.X));
					rb1.Add(new TypedValue((int)DxfCode.Real, pnt3dPipEnd.Y));
					rb1.Add(new TypedValue((int)DxfCode.Real, pntArcCenter.X));
					rb1.Add(new TypedValue((int)DxfCode.Real, pntArcCenter.Y));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbCLInvertStartMax));
					rb1.Add(new TypedValue((int)DxfCode.Real, pnt3dPipStart.Z));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbISInvertStartMax));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbCLInvertEndMax));
					rb1.Add(new TypedValue((int)DxfCode.Real, pnt3dPipEnd.Z));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbISInvertEndMax));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbArcRadius));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbStartArcAngle));
					rb1.Add(new TypedValue((int)DxfCode.Real, dbEndArcAngle));
					rb1.Add(new TypedValue((int)DxfCode.Text, strStartName));
					rb1.Add(new TypedValue((int)DxfCode.Text, strStartHandle));
					rb1.Add(new TypedValue((int)DxfCode.Text, strEndName));
					rb1.Add(new TypedValue((int)DxfCode.Text, strEndHandle));

					

					tr.Commit();
				}
			}
			catch (System.Exception e)
			{
				ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
			}
			

			return rb1;
		}
		/// <summary>
		/// Takes one structure handle as a hex string, validated as in smGetPipeData. Returns a
		/// single nested list: five strings, diameter, station, offset, rim, sump, floor and wall
		/// thickness, XY position, then one sublist per connected pipe. On a failure after
		/// validation, the message is printed and the buffer is returned still empty, since every
		/// add follows the reads.
		/// </summary>
		[LispFunction("smGetStructureData")]
		public ResultBuffer smGetStructureData(ResultBuffer resBuf)
		{
			Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
			ResultBuffer rb1 = new ResultBuffer();
			if (resBuf == null)
			{
				ed.WriteMessage("\n; error too few arguments: Structure handle string ");
				return null;
			}
			Array argArray = (Array)resBuf.AsArray();
			if (argArray.Length < 1)
			{
				ed.WriteMessage("\n; error too few arguments: Structure handle string ");
				return null;
			}
			if (1 < argArray.Length)
			{
				ed.WriteMessage("\n; error too many arguments: Structure handle string ");
				return null;
			}
			TypedValue[] resArry = (TypedValue[])resBuf.AsArray();
			if (resArry[0].TypeCode != (Int16)LispDataType.Text)
			{
				ed.WriteMessage("\nInvalid argument. Structure handle not a string. ");
				return null;
			}
			Document doc = Application.DocumentManager.MdiActiveDocument;
			Database db = doc.Database;
			string strHanlde = Convert.ToString(((Autodesk.AutoCAD.DatabaseServices.TypedValue)argArray.GetValue(0)).Value);
			try
			{
				using (Transaction tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
				{
					long lDTHandle1;
					lDTHandle1 = Convert.ToInt64(strHanlde, 16);
					Autodesk.AutoCAD.DatabaseServices.Handle ahDTHandle;
					ahDTHandle = new Autodesk.AutoCAD.DatabaseServices.Handle(lDTHandle1);
					ObjectId idCurveLoc;
					idCurveLoc = db.GetObjectId(false, ahDTHandle, 0);
					Autodesk.Civil.PipeNetwork.DatabaseServices.Structure strStruc;
					strStruc = (Autodesk.Civil.PipeNetwork.DatabaseServices.Structure)tr.GetObject(idCurveLoc, OpenMode.ForRead);
					string strStructName, strDesc, strNetworkName, strPartSizeName, strMaterial;
					strStructName = strStruc.Name;
					strDesc = strStruc.Description;
					strNetworkName = strStruc.NetworkName;
					strPartSizeName = strStruc.PartSizeName;
					strMaterial = strStruc.Material;
					double dbDiameter, dbDumSta, dbDumOff, dbRimElevation, dbSumpElevation, dbFloorThickness, dbWallThickness;
					dbDiameter = strStruc.InnerDiameterOrWidth;
					// -99999 stands in the output for a station or offset whose read throws.
					try { dbDumSta = strStruc.Station; }
					catch { dbDumSta = -99999; }

					try { dbDumOff = strStruc.Offset; }
					catch { dbDumOff = -99999; }

					dbRimElevation = strStruc.RimElevation;
					dbSumpElevation = strStruc.SumpElevation;
					dbFloorThickness = strStruc.FloorThickness;
					dbWallThickness = strStruc.WallThickness;
					Point2d p2dPosition;
					p2dPosition = new Point2d(strStruc.Location.X, strStruc.Location.Y);
					int strucSrtCount;
					strucSrtCount = strStruc.ConnectedPipesCount;
					List<string> pipeHandle, pipeName;
					List<double> invertDepth,wallDepth;
					List<Point2d> arcCenterPt;
					pipeHandle = new List<string>();
					pipeName = new List<string>();
					invertDepth = new List<double>();
					wallDepth = new List<double>();
					arcCenterPt = new List<Point2d>();
					// Per-pipe values go into parallel lists indexed by the connection number i.
					// The same i selects get_PipeInvertDepth, so all five lists share one length
					// and order.
					for (int i=0; i < strucSrtCount;i++)
					{
						ObjectId idConPip;
						idConPip = strStruc.get_ConnectedPipe(i);
						Autodesk.Civil.PipeNetwork.DatabaseServices.Pipe pipeCon;
						pipeCon = (Autodesk.Civil.PipeNetwork.DatabaseServices.Pipe)tr.GetObject(idConPip, OpenMode.ForRead);
						Autodesk.AutoCAD.DatabaseServices.Handle strucHandle;
						strucHandle = pipeCon.Handle;

						string strHandle, strPipeName;
						strHandle = strucHandle.ToString();
						strPipeName = pipeCon.Name;
						Point3d p3dStart, p3dEnd;
						p3dStart = pipeCon.StartPoint;
						p3dEnd = pipeCon.EndPoint;
						double dbWall;
						dbWall = pipeCon.WallThickness;
						Point2d p2dStart, p2dEnd;
						p2dStart = new Point2d(p3dStart.X, p3dStart.Y);
						p2dEnd = new Point2d(p3dEnd.X, p3dEnd.Y);
						double dbInventVal;
						dbInventVal = strStruc.get_PipeInvertDepth(i);
						double dbInvert;
						// The invert depth is measured from the rim, so subtracting it gives an
						// elevation: rim 100 with depth 2.5 gives 97.5.
						dbInvert = dbRimElevation - dbInventVal;

						pipeHandle.Add(strHandle);
						pipeName.Add(strPipeName);
						invertDepth.Add(dbInvert);
						wallDepth.Add(dbWall);
						// The pipe end nearer the structure in XY is stored as its connection
						// point, and a tie picks the end point. Despite the list name, this value
						// is a pipe endpoint.
						if ( p2dPosition.GetDistanceTo(p2dStart) < p2dPosition.GetDistanceTo(p2dEnd) )
						{
							arcCenterPt.Add(p2dStart);
						}
						else
						{
							arcCenterPt.Add(p2dEnd);
						}
					}
					// One outer list wraps everything. The inner ListBegin/ListEnd pair holds the
					// per-pipe sublists and is an empty list when no pipes are connected.
					rb1.Add(new TypedValue((int)LispDataType.ListBegin));
					rb1.Add(new TypedValue((int)LispDataType.Text, strStructName));
					rb1.Add(new TypedValue((int)LispDataType.Text, strDesc));
					rb1.Add(new TypedValue((int)LispDataType.Text, strNetworkName));
					rb1.Add(new TypedValue((int)LispDataType.Text, strPartSizeName));
					rb1.Add(new TypedValue((int)LispDataType.Text, strMaterial));
					rb1.Add(new TypedValue((int)LispDataType.Double, dbDiameter));
					rb1.Add(new TypedValue((int)LispDataType.Double, dbDumSta));
					rb1.Add(new TypedValue((int)LispDataType.Double, dbDumOff));
					rb1.Add(new TypedValue((int)LispDataType.Double, dbRimElevation));
					rb1.Add(new TypedValue((int)LispDataType.Double, dbSumpElevation));
					rb1.Add(new TypedValue((int)LispDataType.Double, dbFloorThickness));
					rb1.Add(new TypedValue((int)LispDataType.Double, dbWallThickness));
					rb1.Add(new TypedValue((int)LispDataType.Point2d, p2dPosition));

					rb1.Add(new TypedValue((int)LispDataType.ListBegin));
					for (int i = 0; i < strucSrtCount; i++)
					{
						rb1.Add(new TypedValue((int)LispDataType.ListBegin));
						rb1.Add(new TypedValue((int)LispDataType.Text, pipeName[i]));
						rb1.Add(new TypedValue((int)LispDataType.Text, pipeHandle[i]));
						rb1.Add(new TypedValue((int)LispDataType.Double, invertDepth[i]));
						rb1.Add(new TypedValue((int)LispDataType.Double, wallDepth[i]));
						rb1.Add(new TypedValue((int)LispDataType.Point2d, arcCenterPt[i]));
						rb1.Add(new TypedValue((int)LispDataType.ListEnd));
					}
					rb1.Add(new TypedValue((int)LispDataType.ListEnd));
					rb1.Add(new TypedValue((int)LispDataType.ListEnd));

					tr.Commit();
				}
			}
			catch (System.Exception e)
			{
				ed.WriteMessage("Exception Message is  : " + e.Message.ToString());
			}
			

			return rb1;
		}
	}
}
