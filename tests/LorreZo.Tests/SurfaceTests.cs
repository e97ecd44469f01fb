// Surface jobs (012, 011) on a drawing built through the Civil stand-in: TIN surfaces EG and FG, two surface
// styles, a layer for volume surfaces, a closed boundary polyline with an arc and two contour polylines.
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.Land;
using Autodesk.Civil.Land.DatabaseServices;
using Xunit;

namespace LorreZo.Tests
{
    /// <summary>
    /// Checks the LISP surface commands and the C3DTools land-database access against a drawing
    /// that the constructor fills with two TIN surfaces, two surface styles, a layer for volume
    /// surfaces and three polylines. Each test gets a fresh host and drawing, so one test's
    /// surfaces never reach another. The polyline handles kept in fields are spliced into LISP
    /// strings as quoted handle arguments. The Open helper reads surfaces back by type and name so
    /// the assertions can inspect what a command created or changed.
    /// </summary>
    public class SurfaceTests
    {
        private readonly Host host = new Host();
        /// <summary>
        /// Handle strings of the polylines, the form in which the LISP commands take entities.
        /// </summary>
        private readonly string boundary, contour1, contour2;

        public SurfaceTests()
        {
            Database db = host.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite)).Add(new LayerTableRecord { Name = "VOL" });
                var ms = (BlockTableRecord)tr.GetObject(SymbolUtilityServices.GetBlockModelSpaceId(db), OpenMode.ForWrite);
                // Style order matters: the volume test expects the last style added, "Contours
                // 1m", and C3DTools is expected to list them in this order.
                CivilApplication.ActiveDocument.Styles.SurfaceStyles.Add("Standard");
                CivilApplication.ActiveDocument.Styles.SurfaceStyles.Add("Contours 1m");
                ms.AppendEntity(new TinSurface { Name = "EG", Points = { new Point3d(0, 0, 10), new Point3d(100, 0, 11), new Point3d(0, 100, 12) } });
                ms.AppendEntity(new TinSurface { Name = "FG", Points = { new Point3d(0, 0, 9), new Point3d(100, 0, 12), new Point3d(0, 100, 12) } });
                // Builds a polyline from flat triples of x, y and bulge, so the vertex index is i
                // / 3; e.g. the boundary's twelve numbers give four vertices.
                string Add(double elevation, bool closed, params double[] xyb)
                {
                    var pl = new Polyline { Elevation = elevation, Closed = closed };
                    for (int i = 0; i < xyb.Length; i += 3) pl.AddVertexAt(i / 3, new Point2d(xyb[i], xyb[i + 1]), xyb[i + 2], 0, 0);
                    return ms.AppendEntity(pl).Handle.ToString();
                }
                // The bulge of 1 on the second vertex makes the right side a half circle from
                // (90,10) to (90,90) around (90,50), radius 40, reaching out to x = 130.
                boundary = Add(0, true, 10, 10, 0, 90, 10, 1, 90, 90, 0, 10, 90, 0);
                contour1 = Add(10.5, false, 0, 20, 0, 100, 20, 0);
                // The middle vertex (50,65) lets the test check a vertex that is not an end point.
                contour2 = Add(11, false, 0, 60, 0, 50, 65, 0, 100, 60, 0);
                tr.Commit();
            }
        }

        /// <summary>
        /// Opens every surface of the active document read-only, keeps those of type T and requires
        /// exactly one with the given name; Single throws when there are none or several.
        /// </summary>
        private T Open<T>(string name) where T : Surface
        {
            using (Transaction tr = host.Database.TransactionManager.StartTransaction())
                return CivilApplication.ActiveDocument.GetSurfaceIds().Cast<ObjectId>().Select(id => (Surface)tr.GetObject(id, OpenMode.ForRead)).OfType<T>().Single(s => s.Name == name);
        }

        [Fact]
        public void TinVolumeIsMadeFromBaseAndComparisonWithLayerDescriptionAndStyle()
        {
            // Arguments in order: base surface, comparison surface, base layer, layer, name,
            // description, style; success returns the new surface's handle as a quoted LISP
            // string.
            string handle = host.Lisp("(SMGetSurfTinVolume \"EG\" \"FG\" \"0\" \"VOL\" \"EG-FG\" \"cut/fill\" \"Contours 1m\")");
            TinVolumeSurface vol = Open<TinVolumeSurface>("EG-FG");
            Assert.Equal("\"" + vol.Handle + "\"", handle);
            Assert.Equal(new[] { "VOL", "cut/fill" }, new[] { vol.Layer, vol.Description });
            // The last style in the collection is "Contours 1m", the style requested above.
            Assert.Equal(new[] { CivilApplication.ActiveDocument.Styles.SurfaceStyles.Cast<ObjectId>().Last(), Open<TinSurface>("EG").ObjectId, Open<TinSurface>("FG").ObjectId },
                new[] { vol.StyleId, vol.BaseSurfaceId, vol.ComparisonSurfaceId });

            // An unknown style still creates the surface, with a warning and Standard used
            // instead.
            Assert.StartsWith("\"", host.Lisp("(SMGetSurfTinVolume \"EG\" \"FG\" \"0\" \"VOL\" \"EG-FG2\" \"cut/fill\" \"Nice\")"));
            Assert.Contains("Warning: Surface style Nice not found. Setting style to Standard.", host.Output);
            // Leaving out the style argument returns nil and prints the expected argument names.
            Assert.Equal("nil", host.Lisp("(SMGetSurfTinVolume \"EG\" \"FG\" \"0\" \"VOL\" \"EG-FG3\" \"cut/fill\")"));
            Assert.Contains("; error too few arguments: baseSurfure, comparisonSurfure, baseLayer, layer, name, description, style", host.Output);
        }

        [Fact]
        public void TinVolumeThatCannotBeMadeReportsAnErrorAndLeavesNoSurface()
        {
            Assert.Equal("nil", host.Lisp("(SMGetSurfTinVolume \"XX\" \"FG\" \"0\" \"VOL\" \"V1\" \"d\" \"Standard\")"));
            Assert.Equal("nil", host.Lisp("(SMGetSurfTinVolume \"EG\" \"FG\" \"0\" \"NOLAYER\" \"V2\" \"d\" \"Standard\")"));
            // A missing base surface and a missing layer each print one "Error: " line.
            Assert.Equal(2, host.Output.Split('\n').Count(l => l.StartsWith("Error: ")));
            // Only EG and FG remain, so neither failed call left a partial volume surface behind.
            Assert.Equal(2, CivilApplication.ActiveDocument.GetSurfaceIds().Count);
        }

        [Fact]
        public void BoundaryIsAddedToTheSurfaceAsADataClipFromThePolyline()
        {
            Assert.Equal("T", host.Lisp("(SMAddSurfBoundary \"EG\" \"" + boundary + "\")"));
            SurfaceBoundary b = Open<TinSurface>("EG").BoundariesDefinition[0];
            Assert.Equal(SurfaceBoundaryType.DataClip, b.BoundaryType);
            // Four corners plus seven inner points of the eight chords give eleven vertices; the
            // middle inner point, index 5, is the arc's far point at 90 degrees.
            Assert.Equal(11, b.Vertices.Count); // the four corners and the half circle of radius 40 in eight chords
            Assert.Equal(new Point3d(130, 50, 0), b.Vertices[5]);

            Assert.Equal("nil", host.Lisp("(SMAddSurfBoundary \"ZZ\" \"" + boundary + "\")"));
            Assert.Contains("Error: Surface not found.", host.Output);
        }

        [Fact]
        public void ContoursAreAddedToTheSurfaceWithItsDescriptionAndExtraArgumentsAreRefused()
        {
            Assert.Equal("T", host.Lisp("(SMAddSurfContours \"FG\" '(\"" + contour1 + "\" \"" + contour2 + "\"))"));
            TinSurface fg = Open<TinSurface>("FG");
            Assert.Equal("Contours of HEC-RAS data by LorreZo for Ploodplain", fg.Description);
            SurfaceContours added = fg.ContoursDefinition[0];
            // Order: weeding distance, weeding angle, maximum distance, mid-ordinate distance.
            Assert.Equal(new[] { 1.0, 100000.0, 10.0, 4.0 }, new[] { added.WeedingDistance, added.WeedingAngle, added.MaximumDistance, added.MidOrdinateDistance });
            // Vertices take the polyline's elevation as z, 10.5 here.
            Assert.Equal(new[] { new Point3d(0, 20, 10.5), new Point3d(100, 20, 10.5) }, added.Contours[0]);
            Assert.Equal(new Point3d(50, 65, 11), added.Contours[1][1]);

            // Handles given as separate strings instead of one quoted list are refused.
            Assert.Equal("nil", host.Lisp("(SMAddSurfContours \"FG\" \"" + contour1 + "\" \"" + contour2 + "\" \"" + boundary + "\")"));
            Assert.Contains("Invalid 2nd argument. not a handle list.", host.Output);
            Assert.Equal("nil", host.Lisp("(SMAddSurfContours \"FG\" '(\"" + contour1 + "\") \"extra\")"));
            Assert.Contains("; error too many arguments: surfaceName, contour handles list", host.Output);
            // Still one contour set, so neither refused call added anything.
            Assert.Equal(1, Open<TinSurface>("FG").ContoursDefinition.Count);
        }

        [Fact]
        public void BigListGoesOverTheSurfacesWithoutOutput()
        {
            host.Lisp("(SMGetSurfTinVolume \"EG\" \"FG\" \"0\" \"VOL\" \"EG-FG\" \"cut/fill\" \"Standard\")");
            // The command walks the surfaces, a volume surface included, and writes nothing to the
            // command line.
            Assert.Equal("", host.Command("BigList"));
        }

        [Fact]
        public void C3DToolsReachesTheLandDatabaseOfTheActiveDrawing()
        {
            var tools = new C3DTools();
            // Surfaces come back in creation order, EG before FG.
            Assert.Equal(new[] { "EG", "FG" }, tools.AeccDb.Surfaces.Select(s => s.Name));
            Assert.Equal(new[] { "Standard", "Contours 1m" }, tools.AeccDb.SurfaceStyles.Select(s => s.Name));
        }
    }
}
