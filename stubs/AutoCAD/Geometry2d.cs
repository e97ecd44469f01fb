// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry: 2D vectors, point and vector arithmetic in the plane,
// and the coordinate system a matrix describes, computed for real.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public partial struct Vector2d
    {
        public readonly double X, Y;
        public Vector2d(double x, double y) { X = x; Y = y; }
        public double Length => Math.Sqrt(X * X + Y * Y);
        public Vector2d MultiplyBy(double value) => new Vector2d(X * value, Y * value);
    }

    public partial struct Point2d
    {
        public Point2d Add(Vector2d v) => new Point2d(X + v.X, Y + v.Y);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
    }

    public partial struct Vector3d
    {
        public Vector3d MultiplyBy(double value) => this * value;
    }

    /// <summary>The origin and axes a transformation matrix carries the world's to.</summary>
    public partial struct CoordinateSystem3d
    {
        public CoordinateSystem3d(Point3d origin, Vector3d xAxis, Vector3d yAxis) { Origin = origin; Xaxis = xAxis; Yaxis = yAxis; }
        public Point3d Origin { get; }
        public Vector3d Xaxis { get; }
        public Vector3d Yaxis { get; }
        public Vector3d Zaxis => Xaxis.CrossProduct(Yaxis);
    }

    public partial struct Matrix3d
    {
        public CoordinateSystem3d CoordinateSystem3d => new CoordinateSystem3d(this * Point3d.Origin, this * Vector3d.XAxis, this * Vector3d.YAxis);
    }
}
