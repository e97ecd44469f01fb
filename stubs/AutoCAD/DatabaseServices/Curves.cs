// Stand-in for AutoCAD's curves and the collections they are built from: Line, Arc, Circle, Polyline,
// Polyline2d, Polyline3d and DBPoint, with their geometry (parameters, lengths, closest points, areas,
// extents, transformation and explosion) computed from their stored points.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum LineWeight { ByBlock = -2, ByLayer = -1 }
    public enum Poly2dType { SimplePoly = 0 }
    public enum Poly3dType { SimplePoly = 0 }

}

// The point and number collections are in Geometry, as AutoCAD has them.
namespace Autodesk.AutoCAD.Geometry
{
    public partial class Point3dCollection : IEnumerable
    {
        private readonly List<Point3d> points = new List<Point3d>();
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] points) { this.points.AddRange(points); }
        public int Count => points.Count;
        public Point3d this[int i] { get => points[i]; set => points[i] = value; }
        public int Add(Point3d p) { points.Add(p); return points.Count - 1; }
        public void Clear() => points.Clear();
        public IEnumerator GetEnumerator() => points.GetEnumerator();
    }

    public partial class Point2dCollection : IEnumerable
    {
        private readonly List<Point2d> points = new List<Point2d>();
        public Point2dCollection() { }
        public Point2dCollection(int capacity) { points.Capacity = capacity; }
        public int Count => points.Count;
        public Point2d this[int i] => points[i];
        public int Add(Point2d p) { points.Add(p); return points.Count - 1; }
        public IEnumerator GetEnumerator() => points.GetEnumerator();
    }

    public partial class DoubleCollection : IEnumerable
    {
        private readonly List<double> values = new List<double>();
        public int Count => values.Count;
        public double this[int i] => values[i];
        public int Add(double v) { values.Add(v); return values.Count - 1; }
        public IEnumerator GetEnumerator() => values.GetEnumerator();
    }

}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DBObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<DBObject> objects = new List<DBObject>();
        public int Add(DBObject o) { objects.Add(o); return objects.Count - 1; }
        public IEnumerator GetEnumerator() => objects.GetEnumerator();
        public void Dispose() { }
    }

    public partial struct Extents3d
    {
        private readonly bool set;
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; set = true; }
        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }
        public void AddPoint(Point3d p)
        {
            this = set ? new Extents3d(new Point3d(Math.Min(MinPoint.X, p.X), Math.Min(MinPoint.Y, p.Y), Math.Min(MinPoint.Z, p.Z)),
                                       new Point3d(Math.Max(MaxPoint.X, p.X), Math.Max(MaxPoint.Y, p.Y), Math.Max(MaxPoint.Z, p.Z)))
                       : new Extents3d(p, p);
        }
    }

    public partial struct Scale3d
    {
        public Scale3d(double factor) : this(factor, factor, factor) { }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }

    public abstract partial class Entity
    {
        /// <summary>The smallest box holding the entity; each kind gives its own points.</summary>
        public Extents3d GeometricExtents
        {
            get
            {
                var e = new Extents3d();
                bool any = false;
                foreach (Point3d p in ExtentPoints()) { e.AddPoint(p); any = true; }
                if (!any) throw new Runtime.Exception(ErrorStatus.NotApplicable, "The entity has no extents.");
                return e;
            }
        }
        public Extents3d? Bounds { get { try { return GeometricExtents; } catch (Runtime.Exception) { return null; } } }
        internal virtual IEnumerable<Point3d> ExtentPoints() => Enumerable.Empty<Point3d>();

        /// <summary>Breaks the entity into simpler ones, which belong to no database.</summary>
        public virtual void Explode(DBObjectCollection entitySet) => throw new Runtime.Exception(ErrorStatus.NotApplicable, GetType().Name + " cannot be exploded.");
    }

    /// <summary>A piece of a curve: a straight segment, or an arc about a center in a plane parallel to XY.</summary>
    internal struct Segment
    {
        public Point3d A, B, Center;
        public double Radius, Start, Sweep;
        public bool IsArc;
        public double P0, P1;

        public static Segment Straight(Point3d a, Point3d b, double p0, double p1) => new Segment { A = a, B = b, P0 = p0, P1 = p1 };
        public static Segment Circular(Point3d center, double radius, double start, double sweep, double p0, double p1)
        {
            var s = new Segment { IsArc = true, Center = center, Radius = radius, Start = start, Sweep = sweep, P0 = p0, P1 = p1 };
            s.A = s.At(0); s.B = s.At(1);
            return s;
        }
        public static Segment FromBulge(Point3d a, Point3d b, double bulge, double p0, double p1)
        {
            if (Math.Abs(bulge) < 1e-12) return Straight(a, b, p0, p1);
            double c = Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y));
            double ux = (b.X - a.X) / c, uy = (b.Y - a.Y) / c, off = c * (1 - bulge * bulge) / (4 * bulge);
            var center = new Point3d((a.X + b.X) / 2 - uy * off, (a.Y + b.Y) / 2 + ux * off, a.Z);
            double radius = c * (1 + bulge * bulge) / (4 * Math.Abs(bulge));
            var s = Circular(center, radius, Math.Atan2(a.Y - center.Y, a.X - center.X), 4 * Math.Atan(bulge), p0, p1);
            s.A = a; s.B = b;
            return s;
        }

        public double Length => IsArc ? Math.Abs(Sweep) * Radius : A.DistanceTo(B);
        public Point3d At(double t) => IsArc
            ? new Point3d(Center.X + Radius * Math.Cos(Start + t * Sweep), Center.Y + Radius * Math.Sin(Start + t * Sweep), Center.Z)
            : A + (B - A) * t;
        public Vector3d Derivative(double t)
        {
            if (!IsArc) return (B - A) * (1 / (P1 - P0));
            double ang = Start + t * Sweep, k = Radius * Sweep / (P1 - P0);
            return new Vector3d(-Math.Sin(ang) * k, Math.Cos(ang) * k, 0);
        }
        /// <summary>The segment's own parameter (0..1) of the point nearest p, seen in XY when flat is set.</summary>
        public double Closest(Point3d p, bool flat)
        {
            if (IsArc)
            {
                double ang = Math.Atan2(p.Y - Center.Y, p.X - Center.X) - Start;
                double t = Normalize(Sweep > 0 ? ang : -ang) / Math.Abs(Sweep);
                if (t <= 1) return t;
                return Dist(At(0), p, flat) <= Dist(At(1), p, flat) ? 0 : 1;
            }
            Vector3d d = B - A, w = p - A;
            if (flat) { d = new Vector3d(d.X, d.Y, 0); w = new Vector3d(w.X, w.Y, 0); }
            double l2 = d.DotProduct(d);
            return l2 == 0 ? 0 : Math.Max(0, Math.Min(1, w.DotProduct(d) / l2));
        }
        public static double Dist(Point3d a, Point3d b, bool flat) => flat ? Math.Sqrt((a.X - b.X) * (a.X - b.X) + (a.Y - b.Y) * (a.Y - b.Y)) : a.DistanceTo(b);
        private static double Normalize(double a) { a %= 2 * Math.PI; return a < 0 ? a + 2 * Math.PI : a; }
        public IEnumerable<Point3d> Points()
        {
            yield return A;
            yield return B;
            if (!IsArc) yield break;
            for (int q = 0; q < 4; q++)
            {
                double t = Closest(new Point3d(Center.X + Math.Cos(q * Math.PI / 2), Center.Y + Math.Sin(q * Math.PI / 2), Center.Z), true);
                yield return At(t);
            }
        }
    }

    public abstract partial class Curve : Entity
    {
        internal abstract List<Segment> Segments();

        public virtual bool Closed { get => StartPoint.IsEqualTo(EndPoint) && Segments().Count > 0 && Length > 0; set { } }
        public virtual double StartParam => Segments()[0].P0;
        public virtual double EndParam => Segments().Last().P1;
        public virtual Point3d StartPoint { get => Segments()[0].A; set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public virtual Point3d EndPoint { get => Segments().Last().B; set => throw new Runtime.Exception(ErrorStatus.NotApplicable); }
        public double Length => Segments().Sum(s => s.Length);
        internal override IEnumerable<Point3d> ExtentPoints() => Segments().SelectMany(s => s.Points());

        private Segment SegmentAt(double param, out double t)
        {
            List<Segment> segs = Segments();
            if (param < segs[0].P0 - 1e-9 || param > segs.Last().P1 + 1e-9) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Parameter out of range.");
            Segment s = segs.Any(x => param <= x.P1) ? segs.First(x => param <= x.P1) : segs.Last();
            t = s.P1 == s.P0 ? 0 : (param - s.P0) / (s.P1 - s.P0);
            return s;
        }

        public Point3d GetPointAtParameter(double value) { Segment s = SegmentAt(value, out double t); return s.At(t); }
        public Vector3d GetFirstDerivative(double value) { Segment s = SegmentAt(value, out double t); return s.Derivative(t); }
        public Vector3d GetFirstDerivative(Point3d point) => GetFirstDerivative(GetParameterAtPoint(point));

        public double GetDistanceAtParameter(double value)
        {
            double d = 0;
            foreach (Segment s in Segments())
            {
                if (value >= s.P1) { d += s.Length; continue; }
                if (value > s.P0) d += s.Length * (value - s.P0) / (s.P1 - s.P0);
                break;
            }
            return d;
        }

        public double GetParameterAtDistance(double dist)
        {
            foreach (Segment s in Segments())
            {
                if (dist <= s.Length + 1e-12) return s.P0 + (s.Length == 0 ? 0 : dist / s.Length) * (s.P1 - s.P0);
                dist -= s.Length;
            }
            throw new Runtime.Exception(ErrorStatus.InvalidInput, "Distance beyond the end of the curve.");
        }

        public Point3d GetPointAtDist(double value) => GetPointAtParameter(GetParameterAtDistance(value));

        /// <summary>The parameter of a point on the curve; a point off the curve throws, as AutoCAD does.</summary>
        public double GetParameterAtPoint(Point3d point)
        {
            double p = Nearest(point, false, out Point3d on);
            if (on.DistanceTo(point) > 1e-6 * Math.Max(1, Length)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "The point is not on the curve.");
            return p;
        }

        public double GetDistAtPoint(Point3d point) => GetDistanceAtParameter(GetParameterAtPoint(point));

        /// <summary>
        /// The extend argument is ignored in this stub, so the point found always lies on the curve
        /// itself, whereas AutoCAD, given extend set to true, also looks along the curve's
        /// extension.
        /// </summary>
        public Point3d GetClosestPointTo(Point3d givenPoint, bool extend) { Nearest(givenPoint, false, out Point3d on); return on; }

        /// <summary>The curve's point nearest the given one as seen along the direction (the view direction Z looks at XY).</summary>
        public Point3d GetClosestPointTo(Point3d givenPoint, Vector3d direction, bool extend)
        {
            // Any direction not along Z falls back to the plain nearest point in 3D in this stub,
            // whereas AutoCAD projects the curve along the given direction.
            bool flat = Math.Abs(direction.X) < 1e-12 && Math.Abs(direction.Y) < 1e-12;
            Nearest(givenPoint, flat, out Point3d on);
            return on;
        }

        private double Nearest(Point3d p, bool flat, out Point3d on)
        {
            double best = double.MaxValue, param = StartParam;
            on = StartPoint;
            foreach (Segment s in Segments())
            {
                double t = s.Closest(p, flat);
                Point3d q = s.At(t);
                double d = Segment.Dist(q, p, flat);
                if (d < best - 1e-12) { best = d; on = q; param = s.P0 + t * (s.P1 - s.P0); }
            }
            return param;
        }

        /// <summary>The area the closed curve (or its closing chord) bounds, in XY.</summary>
        public virtual double Area
        {
            get
            {
                double a = 0;
                List<Segment> segments = Segments();
                foreach (Segment s in segments)
                {
                    a += (s.A.X * s.B.Y - s.B.X * s.A.Y) / 2;
                    if (s.IsArc) a += s.Radius * s.Radius * (s.Sweep - Math.Sin(s.Sweep)) / 2;
                }
                // the closing chord, from the end back to the start (nothing when the curve is closed)
                if (segments.Count > 0) a += (segments.Last().B.X * segments[0].A.Y - segments[0].A.X * segments.Last().B.Y) / 2;
                return Math.Abs(a);
            }
        }
    }

    public sealed partial class Line : Curve
    {
        internal Point3d startPoint, endPoint;
        public Line() { }
        public Line(Point3d pointer1, Point3d pointer2) { startPoint = pointer1; endPoint = pointer2; }
        public override Point3d StartPoint { get => startPoint; set => Set(ref startPoint, value); }
        public override Point3d EndPoint { get => endPoint; set => Set(ref endPoint, value); }
        internal override List<Segment> Segments() => new List<Segment> { Segment.Straight(startPoint, endPoint, 0, startPoint.DistanceTo(endPoint)) };
        public override void TransformBy(Matrix3d m) { AssertWriteEnabled(); startPoint = m * startPoint; endPoint = m * endPoint; }
    }

    public partial class Arc : Curve
    {
        internal Point3d center;
        internal double radius, startAngle, endAngle;
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle)
        {
            this.center = center; this.radius = radius; this.startAngle = Norm(startAngle); this.endAngle = Norm(endAngle);
        }
        internal static double Norm(double a) { a %= 2 * Math.PI; return a < 0 ? a + 2 * Math.PI : a; }
        public Point3d Center => center;
        public double Radius => radius;
        public double StartAngle => startAngle;
        public double EndAngle => endAngle;
        public double TotalAngle { get { double s = endAngle - startAngle; return s <= 0 ? s + 2 * Math.PI : s; } }
        /// <summary>
        /// The normal is fixed at Z in this stub, since arcs here lie only in planes parallel to
        /// XY, whereas AutoCAD returns the arc's own normal.
        /// </summary>
        public Vector3d Normal => Vector3d.ZAxis;
        internal override List<Segment> Segments() => new List<Segment> { Segment.Circular(center, radius, startAngle, TotalAngle, startAngle, startAngle + TotalAngle) };
        public override void TransformBy(Matrix3d m)
        {
            AssertWriteEnabled();
            // Only the turn and length of the transformed X axis are used, so a mirror turns the
            // arc by half a circle instead of reflecting it, unlike AutoCAD, which gives the
            // mirrored arc.
            Vector3d x = m * Vector3d.XAxis;
            double turn = Math.Atan2(x.Y, x.X);
            center = m * center; radius *= x.Length; startAngle = Norm(startAngle + turn); endAngle = Norm(endAngle + turn);
        }
    }

    public partial class Circle : Curve
    {
        internal Point3d center;
        internal double radius;
        public Circle() { }
        /// <summary>
        /// The normal argument is ignored in this stub and the circle lies parallel to XY, whereas
        /// AutoCAD builds the circle in the plane that the normal gives.
        /// </summary>
        public Circle(Point3d center, Vector3d normal, double radius) { this.center = center; this.radius = radius; }
        public Point3d Center => center;
        public double Radius => radius;
        internal override List<Segment> Segments() => new List<Segment> { Segment.Circular(center, radius, 0, 2 * Math.PI, 0, 2 * Math.PI) };
        public override double Area => Math.PI * radius * radius;
        public override void TransformBy(Matrix3d m) { AssertWriteEnabled(); radius *= (m * Vector3d.XAxis).Length; center = m * center; }
    }

    /// <summary>A lightweight polyline: 2D vertices with bulges and widths at an elevation.</summary>
    public partial class Polyline : Curve
    {
        internal sealed class Vertex { public Point2d Point; public double Bulge, StartWidth, EndWidth; }
        internal List<Vertex> vertices = new List<Vertex>();
        internal bool closed;
        internal double elevation;

        public Polyline() { }
        public int NumberOfVertices => vertices.Count;
        public override bool Closed { get => closed; set => Set(ref closed, value); }
        public double Elevation { get => elevation; set => Set(ref elevation, value); }
        public bool HasBulges => vertices.Any(v => v.Bulge != 0);

        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            AssertWriteEnabled();
            vertices.Insert(index, new Vertex { Point = pt, Bulge = bulge, StartWidth = startWidth, EndWidth = endWidth });
        }
        public Point2d GetPoint2dAt(int index) => vertices[index].Point;
        public Point3d GetPoint3dAt(int index) => new Point3d(vertices[index].Point.X, vertices[index].Point.Y, elevation);
        public double GetBulgeAt(int index) => vertices[index].Bulge;
        public double GetStartWidthAt(int index) => vertices[index].StartWidth;

        internal override List<Segment> Segments()
        {
            var segs = new List<Segment>();
            int n = vertices.Count, count = closed ? n : n - 1;
            for (int i = 0; i < count; i++)
                segs.Add(Segment.FromBulge(GetPoint3dAt(i), GetPoint3dAt((i + 1) % n), vertices[i].Bulge, i, i + 1));
            if (segs.Count == 0 && n == 1) segs.Add(Segment.Straight(GetPoint3dAt(0), GetPoint3dAt(0), 0, 0));
            return segs;
        }

        public override void TransformBy(Matrix3d m)
        {
            AssertWriteEnabled();
            // Bulges are kept as they are, so after a mirror each arc bows to the other side of
            // its chord, whereas AutoCAD keeps the arcs' shape through the transformation.
            foreach (Vertex v in vertices) { Point3d p = m * new Point3d(v.Point.X, v.Point.Y, elevation); v.Point = new Point2d(p.X, p.Y); }
            elevation = (m * new Point3d(0, 0, elevation)).Z;
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (Segment s in Segments())
            {
                Curve c = s.IsArc
                    ? new Arc(s.Center, s.Radius, s.Sweep > 0 ? s.Start : s.Start + s.Sweep, s.Sweep > 0 ? s.Start + s.Sweep : s.Start)
                    : (Curve)new Line(s.A, s.B);
                // Only layer and color pass to the exploded pieces in this stub, whereas AutoCAD
                // also gives them the polyline's other common properties, such as its linetype and
                // lineweight.
                c.layer = layer; c.color = color;
                entitySet.Add(c);
            }
        }
    }

    /// <summary>An old-style 2D polyline; its vertices are kept with it.</summary>
    public partial class Polyline2d : Curve
    {
        internal List<Point3d> points = new List<Point3d>();
        internal List<double> bulges = new List<double>();
        internal bool closed;
        internal double elevation;
        public Polyline2d() { }
        /// <summary>
        /// The startWidth and endWidth arguments are ignored in this stub, whereas AutoCAD gives
        /// the polyline those widths.
        /// </summary>
        public Polyline2d(Poly2dType type, Point3dCollection vertices, double elevation, bool closed, double startWidth, double endWidth, DoubleCollection bulges)
        {
            foreach (Point3d p in vertices) points.Add(new Point3d(p.X, p.Y, elevation));
            for (int i = 0; i < points.Count; i++) this.bulges.Add(bulges != null && i < bulges.Count ? bulges[i] : 0);
            this.closed = closed; this.elevation = elevation;
        }
        public override bool Closed { get => closed; set => Set(ref closed, value); }
        public double Elevation => elevation;
        internal override List<Segment> Segments()
        {
            var segs = new List<Segment>();
            int n = points.Count, count = closed ? n : n - 1;
            for (int i = 0; i < count; i++) segs.Add(Segment.FromBulge(points[i], points[(i + 1) % n], bulges[i], i, i + 1));
            return segs;
        }
        /// <summary>
        /// Only the vertices move here: bulges and the stored elevation stay as they were, so
        /// Elevation no longer matches the vertices after a move along Z, whereas AutoCAD keeps
        /// them in step. This stub also has no Explode for this class, so exploding one throws,
        /// whereas AutoCAD breaks it into lines and arcs.
        /// </summary>
        public override void TransformBy(Matrix3d m) { AssertWriteEnabled(); points = points.Select(p => m * p).ToList(); }
    }

    /// <summary>A 3D polyline of straight segments; its vertices are kept with it.</summary>
    public partial class Polyline3d : Curve
    {
        internal List<Point3d> points = new List<Point3d>();
        internal bool closed;
        public Polyline3d() { }
        public Polyline3d(Poly3dType type, Point3dCollection vertices, bool closed)
        {
            foreach (Point3d p in vertices) points.Add(p);
            this.closed = closed;
        }
        public override bool Closed { get => closed; set => Set(ref closed, value); }
        internal override List<Segment> Segments()
        {
            var segs = new List<Segment>();
            int n = points.Count, count = closed ? n : n - 1;
            for (int i = 0; i < count; i++) segs.Add(Segment.Straight(points[i], points[(i + 1) % n], i, i + 1));
            if (segs.Count == 0 && n == 1) segs.Add(Segment.Straight(points[0], points[0], 0, 0));
            return segs;
        }
        public override void TransformBy(Matrix3d m) { AssertWriteEnabled(); points = points.Select(p => m * p).ToList(); }
        public override void Explode(DBObjectCollection entitySet)
        {
            // As with the lightweight polyline, only layer and color pass to the lines, whereas
            // AutoCAD passes on the other common properties too.
            foreach (Segment s in Segments()) entitySet.Add(new Line(s.A, s.B) { layer = layer, color = color });
        }
    }

    public sealed partial class DBPoint : Entity
    {
        internal Point3d position;
        public DBPoint() { }
        public DBPoint(Point3d position) { this.position = position; }
        public Point3d Position => position;
        internal override IEnumerable<Point3d> ExtentPoints() { yield return position; }
        public override void TransformBy(Matrix3d m) { AssertWriteEnabled(); position = m * position; }
    }

    /// <summary>An insert of a block: position, rotation and scale place the block's entities.</summary>
    public partial class BlockReference : Entity
    {
        internal Point3d position;
        internal ObjectId blockTableRecord;
        internal double rotation;
        internal Scale3d scaleFactors = new Scale3d(1);

        public BlockReference() { }
        public BlockReference(Point3d position, ObjectId blockTableRecord) { this.position = position; this.blockTableRecord = blockTableRecord; }
        public Point3d Position { get => position; set => Set(ref position, value); }
        public double Rotation { get => rotation; set => Set(ref rotation, value); }
        public Scale3d ScaleFactors { get => scaleFactors; set => Set(ref scaleFactors, value); }
        public ObjectId BlockTableRecord => blockTableRecord;
        public string Name => ((SymbolTableRecord)blockTableRecord.Target).Name;

        /// <summary>The matrix from the block's own coordinates to the drawing's.</summary>
        public Matrix3d BlockTransform
        {
            get
            {
                Point3d origin = blockTableRecord.IsValid ? ((BlockTableRecord)blockTableRecord.Target).Origin : Point3d.Origin;
                var scale = Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    Point3d.Origin, Vector3d.XAxis * scaleFactors.X, Vector3d.YAxis * scaleFactors.Y, Vector3d.ZAxis * scaleFactors.Z);
                return Matrix3d.Displacement(position.GetAsVector()) * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin) * scale * Matrix3d.Displacement(-origin.GetAsVector());
            }
        }

        /// <summary>
        /// Rotation and scale come from the transformed X axis alone, so a mirror becomes a half
        /// turn with positive scale factors, whereas AutoCAD gives a mirrored insert a negative
        /// scale factor.
        /// </summary>
        public override void TransformBy(Matrix3d m)
        {
            AssertWriteEnabled();
            Vector3d x = m * Vector3d.XAxis;
            position = m * position;
            rotation = Arc.Norm(rotation + Math.Atan2(x.Y, x.X));
            scaleFactors = new Scale3d(scaleFactors.X * x.Length, scaleFactors.Y * x.Length, scaleFactors.Z * x.Length);
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var parts = new DBObjectCollection();
            try { Explode(parts); } catch (Runtime.Exception) { }
            foreach (Entity e in parts) foreach (Point3d p in e.ExtentPoints()) yield return p;
            // The insertion point counts toward the extents here even where nothing is drawn, so
            // the box can be larger than AutoCAD's, which comes from the drawn geometry only.
            yield return position;
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            var btr = (BlockTableRecord)blockTableRecord.Target;
            Matrix3d m = BlockTransform;
            foreach (ObjectId id in btr)
            {
                var e = (Entity)((Entity)id.Target).Clone();
                e.TransformBy(m);
                entitySet.Add(e);
            }
        }
    }
}
