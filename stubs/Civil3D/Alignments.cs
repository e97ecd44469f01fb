// Stand-in for Civil 3D's entity base and its alignments, profiles and profile views
// (Autodesk.Civil.DatabaseServices): stations and offsets computed from an alignment's stored vertices,
// elevations from a profile's stored PVIs, and a profile view's mapping between station/elevation and
// drawing X/Y.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.Civil.DatabaseServices
{
    /// <summary>A Civil object in the drawing: a curve with a name and a description.</summary>
    public abstract partial class Entity : Curve
    {
        internal string name = "", description = "";
        public string Name { get => name; set => Set(ref name, value); }
        public string Description { get => description; set => Set(ref description, value); }
        internal override List<Segment> Segments() => new List<Segment>();
    }

    /// <summary>An alignment of tangent lines through its plan vertices; its stations run from 0 at the first vertex.</summary>
    public partial class Alignment : Entity
    {
        public List<Point2d> Vertices { get; set; } = new List<Point2d>();
        public string SiteName { get; set; } = "";

        internal override List<Segment> Segments()
        {
            var segs = new List<Segment>();
            double station = 0;
            for (int i = 0; i + 1 < Vertices.Count; i++)
            {
                Point3d a = new Point3d(Vertices[i].X, Vertices[i].Y, 0), b = new Point3d(Vertices[i + 1].X, Vertices[i + 1].Y, 0);
                segs.Add(Segment.Straight(a, b, station, station += a.DistanceTo(b)));
            }
            return segs;
        }

        /// <summary>The station of the point's foot on the alignment and its offset, right positive.</summary>
        public void StationOffset(double easting, double northing, ref double station, ref double offset)
        {
            var p = new Point3d(easting, northing, 0);
            Point3d foot = GetClosestPointTo(p, false);
            station = GetDistAtPoint(foot);
            Vector3d d = GetFirstDerivative(foot);
            offset = foot.DistanceTo(p) * (d.X * (northing - foot.Y) - d.Y * (easting - foot.X) > 0 ? -1 : 1);
        }

        internal Point3d PointAt(double station, double offset, double elevation)
        {
            Point3d on = GetPointAtDist(station);
            Vector3d d = GetFirstDerivative(GetParameterAtDistance(station)).GetNormal();
            return new Point3d(on.X + d.Y * offset, on.Y - d.X * offset, elevation);
        }
    }

    /// <summary>A profile of straight grades between its PVIs, each a (station, elevation) pair.</summary>
    public partial class Profile : Entity
    {
        public List<Point2d> PVIs { get; set; } = new List<Point2d>();

        public double ElevationAt(double station)
        {
            for (int i = 0; i + 1 < PVIs.Count; i++)
                if (PVIs[i].X <= station && station <= PVIs[i + 1].X)
                    return PVIs[i].Y + (station - PVIs[i].X) * (PVIs[i + 1].Y - PVIs[i].Y) / (PVIs[i + 1].X - PVIs[i].X);
            throw new ArgumentOutOfRangeException(nameof(station), "Station " + station + " is outside the profile.");
        }
    }

    /// <summary>A profile view: its lower left corner (Location) shows StationStart and ElevationMin, elevations drawn
    /// VerticalExaggeration times larger than stations.</summary>
    public partial class ProfileView : Entity
    {
        public ObjectId AlignmentId { get; set; }
        public Point3d Location { get; set; }
        public double StationStart { get; set; }
        public double StationEnd { get; set; }
        public double ElevationMin { get; set; }
        public double ElevationMax { get; set; }
        public double VerticalExaggeration { get; set; } = 10;

        public void FindStationAndElevationAtXY(double x, double y, ref double station, ref double elevation)
        {
            station = StationStart + x - Location.X;
            elevation = ElevationMin + (y - Location.Y) / VerticalExaggeration;
        }

        public void FindXYAtStationAndElevation(double station, double elevation, ref double x, ref double y)
        {
            x = Location.X + station - StationStart;
            y = Location.Y + (elevation - ElevationMin) * VerticalExaggeration;
        }

        internal Point3d ToView(Point3d model)
        {
            double station = 0, offset = 0, x = 0, y = 0;
            ((Alignment)AlignmentId.Target).StationOffset(model.X, model.Y, ref station, ref offset);
            FindXYAtStationAndElevation(station, model.Z, ref x, ref y);
            return new Point3d(x, y, 0);
        }
    }

    /// <summary>A network part drawn in a profile view: a pipe from end to end at its centre line, a structure from sump to rim.</summary>
    public partial class ProfileViewPart : Entity
    {
        public ObjectId ModelPartId { get; set; }
        public ObjectId ProfileViewId { get; set; }

        internal override List<Segment> Segments()
        {
            var view = (ProfileView)ProfileViewId.Target;
            DBObject part = ModelPartId.Target;
            Point3d a, b;
            if (part is Pipe p) { a = p.StartPoint; b = p.EndPoint; }
            else
            {
                var s = (Structure)part;
                a = new Point3d(s.Location.X, s.Location.Y, s.SumpElevation);
                b = new Point3d(s.Location.X, s.Location.Y, s.RimElevation);
            }
            return new List<Segment> { Segment.Straight(view.ToView(a), view.ToView(b), 0, 1) };
        }
    }

    public partial class ProfileViewPressurePart : Entity
    {
        public ObjectId ModelPartId { get; set; }
    }
}
