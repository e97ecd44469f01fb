// Stand-in for AutoCAD's hatches (pattern, loops of boundary curves, area), wipeouts (a masking frame), solids,
// ellipses, leaders and polyline vertices, with the geometry LorreZo reads from them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum HatchPatternType { PreDefined = 1 }
    [Flags] public enum HatchLoopTypes { Default = 0, External = 1, Outermost = 16 }
    public enum Vertex2dType { SimpleVertex = 0 }
    public enum Vertex3dType { SimpleVertex = 0 }

    /// <summary>A hatch: each loop is bounded by closed curves of the drawing; holes are cut from the outer loop.</summary>
    public partial class Hatch : Entity
    {
        internal sealed class Loop { public HatchLoopTypes Type; public List<ObjectId> Curves = new List<ObjectId>(); }
        internal List<Loop> loops = new List<Loop>();
        internal HatchPatternType patternType;
        internal string patternName = "";
        internal double patternScale = 1, patternAngle;
        internal Point2d origin;
        internal bool associative;

        public void SetHatchPattern(HatchPatternType patType, string patName) { AssertWriteEnabled(); patternType = patType; patternName = patName; }
        public string PatternName => patternName;
        public double PatternScale { get => patternScale; set => Set(ref patternScale, value); }
        public double PatternAngle { get => patternAngle; set => Set(ref patternAngle, value); }
        public Point2d Origin { get => origin; set => Set(ref origin, value); }
        public bool Associative { get => associative; set => Set(ref associative, value); }
        public int NumberOfLoops => loops.Count;

        public void AppendLoop(HatchLoopTypes loopType, ObjectIdCollection dbObjIds)
        {
            AssertWriteEnabled();
            var loop = new Loop { Type = loopType };
            foreach (ObjectId id in dbObjIds) loop.Curves.Add(id);
            loops.Add(loop);
        }

        /// <summary>Checks that every loop is closed, as the hatch can only be filled then.</summary>
        public void EvaluateHatch(bool underEstimateNumLines)
        {
            foreach (Loop l in loops)
                if (l.Curves.Count != 1 || !(l.Curves[0].Target is Curve c) || !c.Closed)
                    throw new Runtime.Exception(ErrorStatus.InvalidInput, "A hatch loop is not closed.");
        }

        /// <summary>The outer loop's area less its holes.</summary>
        public double Area => loops.Select((l, i) => (i == 0 || (l.Type & (HatchLoopTypes.Outermost | HatchLoopTypes.External)) != 0 ? 1 : -1)
            * l.Curves.Sum(id => ((Curve)id.Target).Area)).Sum();

        internal override IEnumerable<Point3d> ExtentPoints() => loops.SelectMany(l => l.Curves).SelectMany(id => ((Entity)id.Target).ExtentPoints());
    }

    /// <summary>A wipeout: the frame it masks, closed.</summary>
    public partial class Wipeout : Entity
    {
        internal List<Point3d> frame = new List<Point3d>();
        /// <summary>
        /// The normal is ignored, so the frame always lies in the XY plane, unlike AutoCAD, which
        /// places it in the plane of the normal.
        /// </summary>
        public void SetFrom(Point2dCollection points, Vector3d normal)
        {
            AssertWriteEnabled();
            frame = points.Cast<Point2d>().Select(p => new Point3d(p.X, p.Y, 0)).ToList();
        }
        public Point3dCollection GetVertices() => new Point3dCollection(frame.ToArray());
        internal override IEnumerable<Point3d> ExtentPoints() => frame;
        public override void TransformBy(Matrix3d m) { AssertWriteEnabled(); frame = frame.Select(p => m * p).ToList(); }
    }

    public partial class Solid : Entity
    {
        internal Point3d[] points = new Point3d[4];
        public Solid() { }
        public Point3d GetPointAt(short index) => points[index];
        internal override IEnumerable<Point3d> ExtentPoints() => points;
        public override void TransformBy(Matrix3d m) { AssertWriteEnabled(); points = points.Select(p => m * p).ToArray(); }
    }

    /// <summary>An ellipse about its center, its points taken every 5 degrees of its parameter.</summary>
    public partial class Ellipse : Curve
    {
        internal Point3d center;
        internal Vector3d majorAxis;
        internal double radiusRatio = 1, startAngle, endAngle = 2 * Math.PI;
        public Ellipse() { }
        /// <summary>
        /// unitNormal is ignored; AutoCAD keeps it as the ellipse's plane.
        /// </summary>
        public Ellipse(Point3d center, Vector3d unitNormal, Vector3d majorAxis, double radiusRatio, double startAngle, double endAngle)
        {
            this.center = center; this.majorAxis = majorAxis; this.radiusRatio = radiusRatio; this.startAngle = startAngle; this.endAngle = endAngle;
        }
        public Vector3d MajorAxis => majorAxis;
        /// <summary>
        /// The minor axis is taken in the XY plane, so every ellipse is treated as flat, whereas
        /// AutoCAD turns the major axis about the normal.
        /// </summary>
        public Vector3d MinorAxis => new Vector3d(-majorAxis.Y, majorAxis.X, 0) * radiusRatio;
        public double RadiusRatio => radiusRatio;
        internal override List<Segment> Segments()
        {
            int n = 72;
            Point3d At(double t) => center + majorAxis * Math.Cos(t) + MinorAxis * Math.Sin(t);
            double step = (endAngle - startAngle) / n;
            return Enumerable.Range(0, n).Select(i => Segment.Straight(At(startAngle + i * step), At(startAngle + (i + 1) * step), startAngle + i * step, startAngle + (i + 1) * step)).ToList();
        }
        public override void TransformBy(Matrix3d m) { AssertWriteEnabled(); center = m * center; majorAxis = m * majorAxis; }
    }

    /// <summary>A leader: straight segments (or a spline through them) between its vertices.</summary>
    public partial class Leader : Curve
    {
        internal List<Point3d> vertices = new List<Point3d>();
        internal bool isSplined;
        public bool IsSplined => isSplined;
        /// <summary>
        /// A splined leader still gives straight segments between its vertices here, unlike
        /// AutoCAD, which draws a spline through them.
        /// </summary>
        internal override List<Segment> Segments() =>
            Enumerable.Range(0, Math.Max(0, vertices.Count - 1)).Select(i => Segment.Straight(vertices[i], vertices[i + 1], i, i + 1)).ToList();
        public override void TransformBy(Matrix3d m) { AssertWriteEnabled(); vertices = vertices.Select(p => m * p).ToList(); }
    }

    /// <summary>A vertex of an old-style 2D polyline, owned by it.</summary>
    public partial class Vertex2d : Entity
    {
        internal Point3d position;
        internal double bulge;
        internal Vertex2dType vertexType;
        public Point3d Position => position;
        public double Bulge => bulge;
        public Vertex2dType VertexType => vertexType;
    }

    /// <summary>A vertex of a 3D polyline, owned by it.</summary>
    public partial class PolylineVertex3d : Entity
    {
        internal Point3d position;
        internal Vertex3dType vertexType;
        public Point3d Position => position;
        public Vertex3dType VertexType => vertexType;
    }
}
