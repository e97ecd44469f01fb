// Stand-in for AutoCAD's Autodesk.AutoCAD.Geometry.Plane: a plane by its origin and two axes (the world XY plane by
// default); points in its 2D coordinates and angles of vectors measured in it from its first axis.
using System;

namespace Autodesk.AutoCAD.Geometry
{
    public partial class Plane
    {
        private readonly Point3d origin;
        private readonly Vector3d u, v;
        public Plane() : this(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis) { }
        public Plane(Point3d origin, Vector3d uAxis, Vector3d vAxis) { this.origin = origin; u = uAxis.GetNormal(); v = u.CrossProduct(vAxis).CrossProduct(u).GetNormal(); }
        internal Point2d ToPlane(Vector3d w) => new Point2d(w.DotProduct(u), w.DotProduct(v));
        internal Point3d PointOrigin => origin;
    }

    public partial struct Point3d
    {
        public Point2d Convert2d(Plane plane) => plane.ToPlane(this - plane.PointOrigin);
    }

    public partial struct Vector3d
    {
        /// <summary>The angle (0..2 pi) of the vector's projection on the plane from the plane's first axis.</summary>
        public double AngleOnPlane(Plane plane)
        {
            Point2d p = plane.ToPlane(this);
            double a = Math.Atan2(p.Y, p.X);
            return a < 0 ? a + 2 * Math.PI : a;
        }
    }
}
