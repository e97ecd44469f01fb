// Stand-in for Civil 3D's gravity and pressure networks (Autodesk.Civil.DatabaseServices): pipes and
// structures with their sizes and connections, pressure pipes, fittings and appurtenances. Lengths, slopes,
// stations, offsets and depths are computed from the stored points; a pipe's plan curve is kept as the
// bulge of a polyline arc (0 for a straight pipe).
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil.DatabaseServices
{
    public enum PipeSubEntityType { Straight = 0, Curved = 1 }
    public enum StructureControlSumpType { ByElevation = 0, ByDepth = 1 }
    public enum BoundingShapeType { Cylinder = 0, Box = 1 }

    public abstract partial class Part : Entity
    {
        public string NetworkName { get; set; } = "";
        public string PartSizeName { get; set; } = "";
        public string Material { get; set; } = "";
        public ObjectId RefAlignmentId { get; set; }

        public ObjectIdCollection GetProfileViewsDisplayingMe() => new ObjectIdCollection(db.objects.Values.OfType<ProfileViewPart>()
            .Where(v => !v.IsErased && v.ModelPartId == ObjectId).Select(v => v.ProfileViewId).Distinct().ToArray());

        /// <summary>The station (or offset) of a point on the part's reference alignment; a part without one throws.</summary>
        internal double StationOffset(Point3d p, bool offset)
        {
            if (RefAlignmentId.IsNull) throw new InvalidOperationException("The part has no reference alignment.");
            double station = 0, off = 0;
            ((Alignment)RefAlignmentId.Target).StationOffset(p.X, p.Y, ref station, ref off);
            return offset ? off : station;
        }

        internal static Segment Plan(Point3d start, Point3d end, double bulge) =>
            Segment.FromBulge(new Point3d(start.X, start.Y, 0), new Point3d(end.X, end.Y, 0), bulge, 0, 1);
    }

    /// <summary>A gravity pipe between its centre-line end points, connected to up to two structures.</summary>
    public partial class Pipe : Part
    {
        internal Point3d startPoint, endPoint;
        public double Bulge { get; set; }
        public double InnerDiameterOrWidth { get; set; }
        public double InnerHeight { get; set; }
        public double WallThickness { get; set; }
        public ObjectId StartStructureId { get; set; }
        public ObjectId EndStructureId { get; set; }

        public override Point3d StartPoint { get => startPoint; set => Set(ref startPoint, value); }
        public override Point3d EndPoint { get => endPoint; set => Set(ref endPoint, value); }
        public double OuterDiameterOrWidth => InnerDiameterOrWidth + 2 * WallThickness;
        public double OuterHeight => InnerHeight + 2 * WallThickness;
        public PipeSubEntityType SubEntityType => Bulge == 0 ? PipeSubEntityType.Straight : PipeSubEntityType.Curved;
        internal override List<Segment> Segments() => new List<Segment> { Plan(startPoint, endPoint, Bulge) };
        public double Radius => Segments()[0].Radius;
        public double Bearing => Math.Atan2(endPoint.Y - startPoint.Y, endPoint.X - startPoint.X) + (endPoint.Y < startPoint.Y ? 2 * Math.PI : 0);

        public double Length2DCenterToCenter => Segments()[0].Length;
        public double Length3DCenterToCenter => Math.Sqrt(Math.Pow(Length2DCenterToCenter, 2) + Math.Pow(endPoint.Z - startPoint.Z, 2));
        public double Length2DToInsideEdge => Length2DCenterToCenter - HalfWidth(StartStructureId) - HalfWidth(EndStructureId);
        public double Length3DToInsideEdge => Length3DCenterToCenter * Length2DToInsideEdge / Length2DCenterToCenter;
        public double Slope => (endPoint.Z - startPoint.Z) / Length2DCenterToCenter;
        private static double HalfWidth(ObjectId structure) => structure.IsNull ? 0 : ((Structure)structure.Target).InnerDiameterOrWidth / 2;

        public double StartStation => StationOffset(startPoint, false);
        public double StartOffset => StationOffset(startPoint, true);
        public double EndStation => StationOffset(endPoint, false);
        public double EndOffset => StationOffset(endPoint, true);

        /// <summary>The centre-line point at a parameter from 0 (start) to 1 (end); the elevation changes evenly along the pipe.</summary>
        public Point3d GetPointAtParam(double param)
        {
            Point3d p = Segments()[0].At(param);
            return new Point3d(p.X, p.Y, startPoint.Z + param * (endPoint.Z - startPoint.Z));
        }
    }

    /// <summary>A structure at its location: rim and sump elevations, inner size, and the pipes that end at it.</summary>
    public partial class Structure : Part
    {
        internal double sumpElevation, innerLength;
        internal StructureControlSumpType controlSumpBy;
        public Point3d Location { get; set; }
        public double RimElevation { get; set; }
        public double SumpDepth { get; set; }
        public double InnerDiameterOrWidth { get; set; }
        public double WallThickness { get; set; }
        public double FloorThickness { get; set; }
        public double Rotation { get; set; }
        public BoundingShapeType BoundingShape { get; set; }

        public double InnerLength
        {
            get => BoundingShape == BoundingShapeType.Cylinder ? throw new InvalidOperationException("A cylindrical structure has no inner length.") : innerLength;
            set => innerLength = value;
        }
        public double SumpElevation { get => sumpElevation; set => Set(ref sumpElevation, value); }
        public StructureControlSumpType ControlSumpBy { get => controlSumpBy; set => Set(ref controlSumpBy, value); }
        public double Station => StationOffset(Location, false);
        public double Offset => StationOffset(Location, true);

        private List<Pipe> Connected => db.objects.Values.OfType<Pipe>()
            .Where(p => !p.IsErased && (p.StartStructureId == ObjectId || p.EndStructureId == ObjectId)).OrderBy(p => p.handle).ToList();
        private double Invert(Pipe p) => (p.StartStructureId == ObjectId ? p.StartPoint.Z : p.EndPoint.Z) - p.InnerHeight / 2;
        public int ConnectedPipesCount => Connected.Count;
        public ObjectId get_ConnectedPipe(int index) => Connected[index].ObjectId;
        public double get_PipeInvertDepth(int index) => RimElevation - Invert(Connected[index]);

        /// <summary>With the sump controlled by depth, puts the sump its depth below the lowest pipe invert.</summary>
        public void ResizeByPipeDepths()
        {
            AssertWriteEnabled();
            if (controlSumpBy == StructureControlSumpType.ByDepth && Connected.Count > 0) sumpElevation = Connected.Min(Invert) - SumpDepth;
        }
    }

    public abstract partial class PressurePart : Entity
    {
        public string NetworkName { get; set; } = "";
    }

    /// <summary>A pressure pipe between its centre-line end points, joined to fittings at its ends.</summary>
    public partial class PressurePipe : PressurePart
    {
        internal Point3d startPoint, endPoint;
        public double Bulge { get; set; }
        public string Material { get; set; } = "";
        public double InnerDiameter { get; set; }
        public double OuterDiameter { get; set; }
        public ObjectId StartFittingId { get; set; }
        public ObjectId EndFittingId { get; set; }

        public override Point3d StartPoint { get => startPoint; set => Set(ref startPoint, value); }
        public override Point3d EndPoint { get => endPoint; set => Set(ref endPoint, value); }
        public double WallThickness => (OuterDiameter - InnerDiameter) / 2;
        public double StartElevation => startPoint.Z;
        public double EndElevation => endPoint.Z;
        internal override List<Segment> Segments() => new List<Segment> { Part.Plan(startPoint, endPoint, Bulge) };
        public double Slope => (endPoint.Z - startPoint.Z) / Segments()[0].Length;

        /// <summary>A straight pipe explodes to a polyline, a curved one to an arc, at the start elevation.</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var pl = new Polyline { Elevation = startPoint.Z };
            pl.AddVertexAt(0, new Point2d(startPoint.X, startPoint.Y), Bulge, 0, 0);
            pl.AddVertexAt(1, new Point2d(endPoint.X, endPoint.Y), 0, 0, 0);
            if (Bulge == 0) entitySet.Add(pl); else pl.Explode(entitySet);
        }
    }

    public partial class PressureFitting : PressurePart
    {
        public Point3d Location { get; set; }
    }

    public partial class PressureAppurtenance : PressurePart
    {
        public Point3d Location { get; set; }
    }
}
