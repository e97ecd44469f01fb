using System;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace LorreZo
{
    /// <summary>A collection of static methods to manipulate database objects.</summary>
    public class SMPoints
    {
        #region PolarPoint 

        /// <summary>Retrieves the new point in the specified polar direction from the specified base point.</summary>
        /// <param name="point">The base point from which the polar point will be derived.</param>
        /// <param name="angle">The angle of the polar point from the base point to the new point in radians from the positive x axis (-π≤angle≤π).</param>
        /// <param name="distance">The distance from the base point to the new point in units in the current system of units.</param>
        /// <returns>A 3D Point, which is distance units from the base point in the angle direction.</returns>
        public static Point3d PolarPoint(Point3d point, double angle, double distance)
        {
            // Any angle works, since cos and sin are periodic, and Z is carried over. Example:
            // (1,1) at π/2 with distance 2 gives (1,3), with X off only by rounding.
            return new Point3d(point.X + distance * Math.Cos(angle), point.Y + distance * Math.Sin(angle), point.Z);
        }

        /// <summary>Retrieves the new point in the specified polar direction from the specified base point.</summary>
        /// <param name="point">The base point from which the polar point will be derived.</param>
        /// <param name="angle">The angle of the polar point from the base point to the new point in radians from the positive x axis (-π≤angle≤π).</param>
        /// <param name="distance">The distance from the base point to the new point in units in the current system of units.</param>
        /// <returns>A 2D Point, which is distance units from the base point in the angle direction.</returns>
        public static Point2d PolarPoint(Point2d point, double angle, double distance)
        {
            return new Point2d(point.X + distance * Math.Cos(angle), point.Y + distance * Math.Sin(angle));
        }

        /// <summary>Retrieves the new point in the specified polar direction from the specified base point.</summary>
        /// <param name="spoint">The base point from which the polar point will be derived.</param>
        /// <param name="epoint">A point in the direction from the base point.</param>
        /// <param name="distance">The distance from the base point to the new point in units in the current system of units.</param>
        /// <returns>A 3D Point, which is distance units from the base point in the angle direction.</returns>
        public static Point3d PolarPoint(Point3d spoint, Point3d epoint, double distance)
        {
            // Only the direction of v is used; the distance is measured along its unit vector.
            // Example: (0,0,0) toward (3,4,0) with distance 10 gives length 5, scale 2 and result
            // (6,8,0). A negative distance goes the opposite way.
            Vector3d v = epoint - spoint;
            return spoint.Add(v.MultiplyBy(distance / v.Length));
        }

        /// <summary>Retrieves the new point in the specified polar direction from the specified base point.</summary>
        /// <param name="spoint">The base point from which the polar point will be derived.</param>
        /// <param name="epoint">A point in the direction from the base point.</param>
        /// <param name="distance">The distance from the base point to the new point in units in the current system of units.</param>
        /// <returns>A 2D Point, which is distance units from the base point in the angle direction.</returns>
        public static Point2d PolarPoint(Point2d spoint, Point2d epoint, double distance)
        {
            // Same scaling as the 3D overload. Example: (0,0) toward (3,4) with distance 10 gives
            // (6,8).
            Vector2d v = epoint - spoint;
            return spoint.Add(v.MultiplyBy(distance / v.Length));
        }

        /// <summary>Retrieves the angle of the vector between the two points in the xy plane from the positive x axis (0≤angle&lt;2π).</summary>
        /// <param name="spoint">The start point of the vector.</param>
        /// <param name="epoint">The end point of the vector.</param>
        /// <returns>The angle from the start point to the end point from the positive x axis (0≤angle&lt;2π).</returns>
        public static double Angle(Point3d spoint, Point3d epoint)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            double dx, dy, Angle;

            // dx = x2 - x1
            // dy = y2 - y1
            // angle = arctan(dy/dx)
            // if (dx<0 and dy<0) then return 180+angle
            // if (dx<0) then return 180+angle
            // if (dy<0) then return 360+angle
            // else return angle

            dx = epoint.X - spoint.X;
            dy = epoint.Y - spoint.Y;

            // Z plays no part. Atan of the slope only covers -π/2 to π/2, and the branches below
            // shift it into 0 to 2π. With dx 0 the division gives ±infinity and Atan returns ±π/2.
            // Coincident points give 0/0, so the result is NaN.
            Angle = Math.Atan(dy / dx);

            // Any negative dx means quadrant II or III, and adding π moves the result there.
            // Example: (0,0) to (-1,-1) gives Atan(1) = π/4, so the result is 5π/4.
            if ((dx < 0) && (dy < 0))
            {
                return Math.PI + Angle;
            }
            else if (dx < 0)
            {
                return Math.PI + Angle;
            }
            else if (dy < 0)
            {
                // Here dx ≥ 0 and dy < 0, which is quadrant IV. Example: (0,0) to (1,-1) gives
                // -π/4 + 2π = 7π/4.
                return Math.PI*2 + Angle;
            }
            return Angle;
        }

        /// <summary>Retrieves the angle of the vector between the two points in the xy plane from the positive x axis (0≤angle&lt;2π).</summary>
        /// <param name="spoint">The start point of the vector.</param>
        /// <param name="epoint">The end point of the vector.</param>
        /// <returns>The angle from the start point to the end point from the positive x axis (0≤angle&lt;2π).</returns>
        public static double Angle(Point2d spoint, Point2d epoint)
        {
            Editor ed = Application.DocumentManager.MdiActiveDocument.Editor;
            double dx, dy, Angle;

            // dx = x2 - x1
            // dy = y2 - y1
            // angle = arctan(dy/dx)
            // if (dx<0 and dy<0) then return 180+angle
            // if (dx<0) then return 180+angle
            // if (dy<0) then return 360+angle
            // else return angle

            dx = epoint.X - spoint.X;
            dy = epoint.Y - spoint.Y;

            // Same quadrant handling as the 3D overload. Example: (0,0) to (-1,0) gives Atan(-0) =
            // -0, plus π, so the result is π.
            Angle = Math.Atan(dy / dx);

            if ((dx < 0) && (dy < 0))
            {
                return Math.PI + Angle;
            }
            else if (dx < 0)
            {
                return Math.PI + Angle;
            }
            else if (dy < 0)
            {
                return Math.PI * 2 + Angle;
            }
            return Angle;
        }

        #endregion



        /// <summary>Forces a 3D point by setting the z to 0.</summary>
        /// <param name="point">A 3D point to force to XY plane.</param>
        /// <returns>The 3D point with Z set to 0.</returns>
        public static Point3d SMXYZ2XY(Point3d point)
        {
            return new Point3d(point.X, point.Y, 0.0);
        }

        /// <summary>Forces a 3D point by setting the z to a user defined value.</summary>
        /// <param name="point">A 3D point to place into the XYZ plane.</param>
        /// <param name="Z">The Z value to assign.</param>
        /// <returns>The 3D point with new Z value.</returns>
        public static Point3d SMXY2XYZ(Point3d point, double Z)
        {
            return new Point3d(point.X, point.Y, Z);
        }

        /// <summary>Forces a 2D point into a 3D point by setting the z to a user defined value.</summary>
        /// <param name="point">A 2D point to place into the XYZ plane.</param>
        /// <param name="Z">The Z value to assign.</param>
        /// <returns>The 3D point with new Z value.</returns>
        public static Point3d SMXY2XYZ(Point2d point, double Z)
        {
            return new Point3d(point.X, point.Y, Z);
        }
    }
}
