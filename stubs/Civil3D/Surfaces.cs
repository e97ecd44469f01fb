// Stand-in for Civil 3D's surfaces and surface styles in the 2011/2012 layout (Autodesk.Civil.Land.DatabaseServices
// and .Styles, where the surface code looks for them): a TIN surface built from its points, the boundaries and
// contours added to a surface kept on it as its definition (their curves' vertices, arcs divided to the
// mid-ordinate distance given), a TIN volume surface between its base and comparison surfaces, and the drawing's
// surface styles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices.Styles;
using Autodesk.Civil.Land;
using Autodesk.Civil.Land.DatabaseServices;
using Autodesk.Civil.Land.DatabaseServices.Styles;

namespace Autodesk.Civil.Land
{
    public enum SurfaceBoundaryType { DataClip }
}

namespace Autodesk.Civil.Land.DatabaseServices
{
    public abstract partial class Surface : Autodesk.Civil.DatabaseServices.Entity
    {
        internal List<SurfaceBoundary> boundaries = new List<SurfaceBoundary>();
        public ObjectId StyleId { get; internal set; }
        public abstract bool IsVolumeSurface { get; }
        public SurfaceDefinitionBoundaries BoundariesDefinition => new SurfaceDefinitionBoundaries(this);

        /// <summary>The curve's vertices; an arc is divided so that no chord lies further than midOrdinate from it.</summary>
        internal static List<Point3d> Vertices(ObjectId curveId, double midOrdinate)
        {
            var points = new List<Point3d>();
            List<Segment> segs = ((Curve)curveId.Target).Segments();
            foreach (Segment s in segs)
            {
                int n = s.IsArc && midOrdinate > 0 && midOrdinate < s.Radius ? (int)Math.Ceiling(Math.Abs(s.Sweep) / (2 * Math.Acos(1 - midOrdinate / s.Radius))) : 1;
                for (int i = 0; i < n; i++) points.Add(s.At((double)i / n));
            }
            if (segs.Count > 0 && !segs.Last().B.IsEqualTo(points[0])) points.Add(segs.Last().B);
            return points;
        }
    }

    /// <summary>A TIN surface: the points it is triangulated from, and the contours added to its definition.</summary>
    public partial class TinSurface : Surface
    {
        internal List<SurfaceContours> contours = new List<SurfaceContours>();
        public List<Point3d> Points { get; set; } = new List<Point3d>();
        public override bool IsVolumeSurface => false;
        public SurfaceDefinitionContours ContoursDefinition => new SurfaceDefinitionContours(this);
    }

    /// <summary>A TIN volume surface: the difference between its comparison and base surfaces.</summary>
    public partial class TinVolumeSurface : Surface
    {
        public ObjectId BaseSurfaceId { get; private set; }
        public ObjectId ComparisonSurfaceId { get; private set; }
        public override bool IsVolumeSurface => true;

        /// <summary>Makes the volume surface in model space of the base surface's drawing, under the open transaction.</summary>
        public static ObjectId Create(string surfaceName, ObjectId baseSurfaceId, ObjectId comparisonSurfaceId, ObjectId styleId)
        {
            if (!(baseSurfaceId.Target is Surface) || !(comparisonSurfaceId.Target is Surface) || !(styleId.Target is SurfaceStyle))
                throw new ArgumentException("The base and comparison ids must be surfaces and the style id a surface style.");
            Database db = baseSurfaceId.Database;
            var s = new TinVolumeSurface { name = surfaceName, BaseSurfaceId = baseSurfaceId, ComparisonSurfaceId = comparisonSurfaceId, StyleId = styleId };
            s.SetDatabaseDefaults(db);
            ((BlockTableRecord)db.TransactionManager.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite)).AppendEntity(s);
            db.TransactionManager.AddNewlyCreatedDBObject(s, true);
            return s.ObjectId;
        }
    }

    /// <summary>A boundary of a surface: its kind and the vertices taken from the boundary's curve.</summary>
    public sealed class SurfaceBoundary
    {
        public SurfaceBoundaryType BoundaryType { get; internal set; }
        public bool NonDestructiveBreakline { get; internal set; }
        public List<Point3d> Vertices { get; internal set; } = new List<Point3d>();
    }

    public sealed class SurfaceDefinitionBoundaries : IEnumerable
    {
        private readonly Surface surface;
        internal SurfaceDefinitionBoundaries(Surface surface) { this.surface = surface; }
        public SurfaceBoundary this[int index] => surface.boundaries[index];
        public IEnumerator GetEnumerator() => surface.boundaries.GetEnumerator();

        public void AddBoundaries(ObjectIdCollection boundaryEntities, double midOrdinateDistance, SurfaceBoundaryType boundaryType, bool useNonDestructiveBreakline)
        {
            surface.AssertWriteEnabled();
            foreach (ObjectId id in boundaryEntities)
                surface.boundaries.Add(new SurfaceBoundary { BoundaryType = boundaryType, NonDestructiveBreakline = useNonDestructiveBreakline, Vertices = Surface.Vertices(id, midOrdinateDistance) });
        }
    }

    /// <summary>Contours added to a TIN surface at once: each contour's vertices at its elevation, with the weeding and
    /// supplementing factors they were added with.</summary>
    public sealed class SurfaceContours
    {
        public double WeedingDistance { get; internal set; }
        public double WeedingAngle { get; internal set; }
        public double MaximumDistance { get; internal set; }
        public double MidOrdinateDistance { get; internal set; }
        public List<List<Point3d>> Contours { get; internal set; } = new List<List<Point3d>>();
    }

    public sealed class SurfaceDefinitionContours : IEnumerable
    {
        private readonly TinSurface surface;
        internal SurfaceDefinitionContours(TinSurface surface) { this.surface = surface; }
        public int Count => surface.contours.Count;
        public SurfaceContours this[int index] => surface.contours[index];
        public IEnumerator GetEnumerator() => surface.contours.GetEnumerator();

        public void AddContours(ObjectIdCollection contourEntities, double weedingDistance, double weedingAngle, double maxDistance, double midOrdinateDistance)
        {
            surface.AssertWriteEnabled();
            surface.contours.Add(new SurfaceContours
            {
                WeedingDistance = weedingDistance, WeedingAngle = weedingAngle, MaximumDistance = maxDistance, MidOrdinateDistance = midOrdinateDistance,
                Contours = contourEntities.Cast<ObjectId>().Select(id => Surface.Vertices(id, midOrdinateDistance)).ToList(),
            });
        }
    }
}

namespace Autodesk.Civil.DatabaseServices.Styles
{
    /// <summary>The drawing's styles, as the Civil document gives them.</summary>
    public sealed class StylesRoot
    {
        private readonly Database db;
        internal StylesRoot(Database db) { this.db = db; }
        public SurfaceStyleCollection SurfaceStyles => new SurfaceStyleCollection(db);
    }

    public sealed class DisplayStyle
    {
        public bool Visible { get; set; } = true;
        public Color Color { get; set; } = Color.FromColorIndex(ColorMethod.ByLayer, 256);
    }
}

namespace Autodesk.Civil.Land.DatabaseServices.Styles
{
    public enum SurfaceDisplayStyleType { MajorContour = 0, MinorContour = 1 }

    public sealed class SurfaceStyleCollection : IEnumerable
    {
        private readonly Database db;
        internal SurfaceStyleCollection(Database db) { this.db = db; }
        private List<ObjectId> Ids => db.objects.Values.OfType<SurfaceStyle>().Where(s => !s.IsErased).OrderBy(s => s.handle).Select(s => s.ObjectId).ToList();
        public int Count => Ids.Count;
        public IEnumerator GetEnumerator() => Ids.GetEnumerator();
        public ObjectId Add(string name) => db.AddDBObject(new SurfaceStyle { name = name });
    }

    public sealed class SurfaceStyle : DBObject
    {
        internal string name = "";
        internal Dictionary<SurfaceDisplayStyleType, DisplayStyle> plan = new Dictionary<SurfaceDisplayStyleType, DisplayStyle>();
        public string Name => name;
        public ContourStyle ContourStyle { get; private set; } = new ContourStyle();

        public DisplayStyle GetDisplayStylePlan(SurfaceDisplayStyleType type)
        {
            if (!plan.TryGetValue(type, out DisplayStyle d)) plan[type] = d = new DisplayStyle();
            return d;
        }
    }

    public sealed class ContourStyle
    {
        public double BaseElevationInterval { get; set; }
        public double MajorContourInterval { get; set; }
    }
}

namespace Autodesk.Civil.ApplicationServices
{
    public sealed partial class CivilDocument
    {
        public ObjectIdCollection GetSurfaceIds() =>
            new ObjectIdCollection(Database.objects.Values.OfType<Surface>().Where(s => !s.IsErased).OrderBy(s => s.handle).Select(s => s.ObjectId).ToArray());
        public StylesRoot Styles => new StylesRoot(Database);
    }
}
