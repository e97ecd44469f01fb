// Stand-in for Civil 3D's corridors (Autodesk.Civil.Roadway.DatabaseServices, where the corridor code looks
// for them): baselines along an alignment and profile, their regions, and the assemblies applied at stations
// with their calculated links and points. What Civil 3D computes from the assemblies' subassemblies (the
// calculated links and points, as station, offset and elevation with their codes) is kept as drawing data;
// feature-line codes and sorted stations are computed from it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;

namespace Autodesk.Civil.Roadway.DatabaseServices
{
    public enum CorridorBaselineType { AlignmentBaseline = 0, FeaturelineBaseline = 1 }

    public partial class Corridor : Autodesk.Civil.DatabaseServices.Entity
    {
        internal BaselineCollection baselines = new BaselineCollection();

        public BaselineCollection Baselines
        {
            get
            {
                foreach (Baseline b in baselines.items) foreach (CalculatedPoint p in b.Points) p.baseline = b;
                return baselines;
            }
        }
    }

    public abstract partial class BaseBaseline
    {
        internal BaselineRegionCollection regions = new BaselineRegionCollection();
        public ObjectId AlignmentId { get; set; }
        public ObjectId ProfileId { get; set; }
        public CorridorBaselineType BaselineType { get; set; }

        internal IEnumerable<AppliedAssembly> Assemblies => regions.items.SelectMany(r => r.AppliedAssemblies.items);
        internal IEnumerable<CalculatedPoint> Points => Assemblies.SelectMany(a => a.Links.items).SelectMany(l => l.CalculatedPoints.items);
        public double[] SortedStations() => Assemblies.Select(a => a.Station).Distinct().OrderBy(s => s).ToArray();

        /// <summary>The drawing point of a station, offset (right positive) and elevation on the baseline's alignment.</summary>
        public Point3d StationOffsetElevationToXYZ(ref Point3d soe) => ((Alignment)AlignmentId.Target).PointAt(soe.X, soe.Y, soe.Z);
    }

    public partial class Baseline : BaseBaseline
    {
        public string Name { get; set; } = "";
        public BaselineRegionCollection BaselineRegions => regions;
        public BaselineFeatureLines MainBaselineFeatureLines => new BaselineFeatureLines(Points.SelectMany(p => p.CorridorCodes.items).Distinct().ToArray());
        public BaselineFeatureLinesCollection OffsetBaselineFeatureLinesCol => new BaselineFeatureLinesCollection();
    }

    public partial class BaselineCollection : IEnumerable
    {
        internal List<Baseline> items = new List<Baseline>();
        public Baseline Add(string baselineName, ObjectId alignmentId, ObjectId profileId) =>
            items.Added(new Baseline { Name = baselineName, AlignmentId = alignmentId, ProfileId = profileId });
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>The feature lines of a baseline, one collection for each point code.</summary>
    public partial class BaselineFeatureLines
    {
        private readonly string[] codes;
        internal BaselineFeatureLines(string[] codes) { this.codes = codes; }
        public string[] CodeNames() => codes;
        public FeatureLineCollectionMap FeatureLineCollectionMap => new FeatureLineCollectionMap(codes.Select(c => new FeatureLineCollection()).ToList());
    }

    /// <summary>The feature lines of a baseline's offset baselines; the drawing keeps no offset baselines.</summary>
    public partial class BaselineFeatureLinesCollection : IEnumerable
    {
        private readonly List<BaselineFeatureLines> items = new List<BaselineFeatureLines>();
        public int Count => items.Count;
        public string[] CodeNames() => items.SelectMany(f => f.CodeNames()).Distinct().ToArray();
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class FeatureLineCollectionMap : IEnumerable
    {
        private readonly List<FeatureLineCollection> items;
        internal FeatureLineCollectionMap(List<FeatureLineCollection> items) { this.items = items; }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class FeatureLineCollection
    {
        internal FeatureLineCollection() { }
    }

    public partial class BaselineRegion
    {
        public string Name { get; set; } = "";
        public double StartStation { get; set; }
        public double EndStation { get; set; }
        public AppliedAssemblyCollection AppliedAssemblies { get; private set; } = new AppliedAssemblyCollection();
    }

    public partial class BaselineRegionCollection : IEnumerable
    {
        internal List<BaselineRegion> items = new List<BaselineRegion>();
        public BaselineRegion Add(string regionName, double startStation, double endStation) =>
            items.Added(new BaselineRegion { Name = regionName, StartStation = startStation, EndStation = endStation });
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    /// <summary>The assemblies Civil 3D applied along a region, one at each of its stations.</summary>
    public partial class AppliedAssemblyCollection : IEnumerable
    {
        internal List<AppliedAssembly> items = new List<AppliedAssembly>();
        public AppliedAssembly Add(double station) => items.Added(new AppliedAssembly { Station = station });
        public AppliedAssembly GetItemAt(double station) =>
            items.FirstOrDefault(a => Math.Abs(a.Station - station) < 1e-6) ?? throw new ArgumentException("No assembly is applied at station " + station + ".");
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class AppliedAssembly
    {
        public double Station { get; set; }
        public CalculatedLinkCollection Links { get; private set; } = new CalculatedLinkCollection();
    }

    public partial class CalculatedLinkCollection : IEnumerable
    {
        internal List<CalculatedLink> items = new List<CalculatedLink>();
        /// <summary>Adds a calculated link with its codes, through its points.</summary>
        public CalculatedLink Add(string[] codes, params CalculatedPoint[] points)
        {
            var l = new CalculatedLink();
            l.CorridorCodes.items.AddRange(codes);
            l.CalculatedPoints.items.AddRange(points);
            return items.Added(l);
        }
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class CalculatedLink
    {
        public CalculatedPointCollection CalculatedPoints { get; private set; } = new CalculatedPointCollection();
        public CorridorCodeCollection CorridorCodes { get; private set; } = new CorridorCodeCollection();
    }

    public partial class CalculatedPointCollection : IEnumerable
    {
        internal List<CalculatedPoint> items = new List<CalculatedPoint>();
        public CalculatedPoint this[int index] => items[index];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public partial class CorridorCodeCollection : IEnumerable
    {
        internal List<string> items = new List<string>();
        public int Count => items.Count;
        public string this[int index] => items[index];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public abstract partial class CalculatedSubentity
    {
        [NonSerialized] internal BaseBaseline baseline;
        public AppliedSubassembly SubassemblyBelongedTo => new AppliedSubassembly(baseline);
    }

    /// <summary>A calculated point: station, offset and elevation on its baseline, with its point codes.</summary>
    public partial class CalculatedPoint : CalculatedSubentity
    {
        private CalculatedPoint() { }
        public CalculatedPoint(Point3d stationOffsetElevation, params string[] codes)
        {
            StationOffsetElevationToBaseline = stationOffsetElevation;
            CorridorCodes.items.AddRange(codes);
        }
        public Point3d StationOffsetElevationToBaseline { get; private set; }
        public CorridorCodeCollection CorridorCodes { get; private set; } = new CorridorCodeCollection();
    }

    /// <summary>A subassembly as applied at a station, hooked to the baseline its points belong to.</summary>
    public partial class AppliedSubassembly
    {
        internal AppliedSubassembly(BaseBaseline baseline) { BaselineHookedTo = baseline; }
        public BaseBaseline BaselineHookedTo { get; }
    }
}

namespace Autodesk
{
    internal static class Lists
    {
        /// <summary>Adds the item to the list and gives it back, as the collections' Add methods do.</summary>
        internal static T Added<T>(this System.Collections.Generic.List<T> list, T item)
        {
            list.Add(item);
            return item;
        }
    }
}
