using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace VellaVo.ACADTools
{
	/// <summary>
	/// All trig based functions like Polar, Angle, Intersection are contained with this routine.
	/// </summary>
	public class SMPoints
	{
		#region "OSNAP"
		public static Point3d OSnap(Point3d pnt, string type)
		{
			///<summary>
			/// Returns the Point for a provided OSNAP Type and Point
			/// </summary>

			Editor ed;
			ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
			try
			{
				// If the snap throws, the input point is returned unchanged.
				return ed.Snap (type, pnt);
			}
			catch
			{
				return pnt;
			}
		}
		#endregion

		#region "POLAR"

		/// <summary>
		/// The angle is in radians, counterclockwise from +X. Z is carried over unchanged.
		/// </summary>
		public static Point3d Polar(Point3d point, double angle, double distance)
		{
			///<summary>
			/// Returns the Point for a given Start Point, angle and distance
			/// </summary>
			return new Point3d(point.X + distance * (System.Math.Cos(angle)), point.Y + distance * (System.Math.Sin(angle)), point.Z);
		}

		public static Point2d Polar(Point2d point, double angle, double distance)
		{
			///<summary>
			/// Returns the Point for a given Start Point, angle and distance
			/// </summary>
			return new Point2d(point.X + distance * (System.Math.Cos(angle)), point.Y + distance * (System.Math.Sin(angle)));
		}

		public static Point3d Polar(Point3d spoint, Point3d epoint, double distance)
		{
			///<summary>
			/// Returns the Point a given distance from the start Point in the direction of the end point
			/// </summary>
			var difference = epoint - spoint;
			// The two points must differ; a zero length makes the scale factor non-finite. For
			// example, (0,0) toward (3,4) at distance 10 gives (6,8).
			return spoint.Add(difference.MultiplyBy(distance / difference.Length));
		}

		public static Point2d Polar(Point2d spoint, Point2d epoint, double distance)
		{
			///<summary>
			/// Returns the Point a given distance from the start Point in the direction of the end point
			/// </summary>
			var difference = epoint - spoint;
			return spoint.Add(difference.MultiplyBy(distance / difference.Length));
		}

		#endregion

		#region "ANGLE"

		public static double Angle(Point3d spoint, Point3d epoint)
		{
			///<summary>
			/// Returns the Angle between two points
			/// </summary>
			double a;
			a = epoint.X - spoint.X;
			double b;
			b = epoint.Y - spoint.Y;
			double c;
			// Atan returns values in (-π/2, π/2). The branches below map the result to [0, 2π).
			// For example, a=-1, b=1 gives -π/4 + π = 3π/4, and a=1, b=-1 gives -π/4 + 2π = 7π/4.
			// When a=0, b/a is ±infinity, so Atan gives ±π/2 and straight down becomes 3π/2.
			// Coincident points give NaN.
			c = System.Math.Atan(b / a);
			if ((a < 0) && (b < 0))
			{
				return System.Math.PI + c;
			}
			else if (a < 0)
			{
				return System.Math.PI + c;
			}
			else if (b < 0)
			{
				return 2 * System.Math.PI + c;
			}
			else
			{
				return c;
			}
		}

		public static double Angle(Point2d spoint, Point2d epoint)
		{
			///<summary>
			/// Returns the Angle between two points
			/// </summary>
			double a;
			a = epoint.X - spoint.X;
			double b;
			b = epoint.Y - spoint.Y;
			double c;
			c = System.Math.Atan(b / a);
			if ((a < 0) && (b < 0))
			{
				return System.Math.PI + c;
			}
			else if (a < 0)
			{
				return System.Math.PI + c;
			}
			else if (b < 0)
			{
				return 2 * System.Math.PI + c;
			}
			else
			{
				return c;
			}
		}

		#endregion

		#region "CONVERSION"

		public static Point3d XYZ2XY(Point3d point)
		{

			///<summary>
			/// Converts a 3D Point to a 2D point by setting Z equal to Zero
			/// </summary>
			return new Point3d(point.X, point.Y, 0);
		}

		public static Point3d XY2XYZ(Point3d point, double Z)
		{

			///<summary>
			/// Converts a 2D Point to a 3D point by setting Z equal to provided Z value
			/// </summary>
			return new Point3d(point.X, point.Y, Z);
		}
		public static Point3d XY2XYZ(Point2d point, double Z)
		{

			///<summary>
			/// Converts a 2D Point to a 3D point by setting Z equal to provided Z value
			/// </summary>
			return new Point3d(point.X, point.Y, Z);
		}
		#endregion

		#region "INTERSECTION"

		public static bool Inters(Point3d pnt1, Point3d pnt2, Point3d pnt3, Point3d pnt4, out Point3d pntInt)
		{ 
			///<summary>
			/// Returns the intersection between two lines
			/// </summary>
			double x1;
			x1 = pnt1.X; 
			double y1;
			y1 = pnt1.Y; 
			double x2;
			x2 = pnt2.X; 
			double y2;
			y2 = pnt2.Y; 
			double x3;
			x3 = pnt3.X; 
			double y3;
			y3 = pnt3.Y; 
			double x4;
			x4 = pnt4.X; 
			double y4;
			y4 = pnt4.Y;

			double a;
			// This is the cross product of the two line directions. An exact zero means the lines
			// are parallel or coincident. Z values are ignored, and the lines are treated as
			// infinite, not as segments.
			a = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);
			if (a == 0)
			{
				pntInt = new Point3d();
				return false;
			}
			else
			{
				double xp;
				xp = ((x3 - x4) * (x1 * y2 - y1 * x2) - (x1 - x2) * (x3 * y4 - y3 * x4)) / a;
				double yp;
				yp = ((y3 - y4) * (x1 * y2 - y1 * x2) - (y1 - y2) * (x3 * y4 - y3 * x4)) / a;
				// The result always has Z = 0.
				pntInt = new Point3d(xp, yp, 0);
				return true;
			}
		}

		public static bool Inters(Point2d pnt1, Point2d pnt2, Point2d pnt3, Point2d pnt4, out Point2d pntInt)
		{
			///<summary>
			/// Returns the intersection between two lines
			/// </summary>
			double x1;
			x1 = pnt1.X; 
			double y1;
			y1 = pnt1.Y; 
			double x2;
			x2 = pnt2.X; 
			double y2;
			y2 = pnt2.Y; 
			double x3;
			x3 = pnt3.X; 
			double y3;
			y3 = pnt3.Y; 
			double x4;
			x4 = pnt4.X; 
			double y4;
			y4 = pnt4.Y;

			double a;
			a = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);
			if (a == 0)
			{
				pntInt = new Point2d();
				return false;
			}
			else
			{
				double xp;
				xp = ((x3 - x4) * (x1 * y2 - y1 * x2) - (x1 - x2) * (x3 * y4 - y3 * x4)) / a;
				double yp;
				yp = ((y3 - y4) * (x1 * y2 - y1 * x2) - (y1 - y2) * (x3 * y4 - y3 * x4)) / a;
				pntInt = new Point2d(xp, yp);
				return true;
			}
		}
		#endregion
		#region "Profile"
		public static Point3d profilePoint(Point3d basePt, double verticalEx, double fromStation, double toStation, double fromElevation, double toElevation, double ang)
		{
			///<summary>
			/// calculates a profile point based upon supplied data
			/// </summary>
			Point3d ret;
			ret = new Point3d();
			double tmrot;
			tmrot = (double)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VIEWTWIST");
			double p90;
			// Elevation is offset along π/2 less the current VIEWTWIST, not along the station
			// angle.
			p90 = SMMath.NormR(((System.Math.PI / 2) - tmrot));

			// For example, stations 100 to 150, elevations 10 to 12, exaggeration 10, ang 0 and
			// twist 0 move 50 along X, then 20 along Y.
			ret = Polar(basePt, ang, (toStation - fromStation));
			ret = Polar(ret, p90, (toElevation - fromElevation) * verticalEx);
			return ret;
		}
		#endregion

	}
}
