// A Civil 3D drawing for the pipe, pressure-pipe, COGO, corridor and settings jobs, built through the
// stand-in's API: an alignment along X with its profile and profile view, a storm network (a box pipe and a
// curved pipe between two manholes), a water network (a straight and a curved pressure pipe), COGO points
// with a description key, four point groups, and a corridor with a named and an unnamed baseline.
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Roadway.DatabaseServices;
using Autodesk.Civil.Settings;
using Entity = Autodesk.AutoCAD.DatabaseServices.Entity;

namespace LorreZo.Tests
{
    /// <summary>Tests on a new drawing holding the Civil drawing; LISP calls name its objects as {name}.</summary>
    public abstract class CivilDrawingTests
    {
        /// <summary>
        /// Each test object gets its own Host, and the constructor builds the drawing into it
        /// before any test runs.
        /// </summary>
        protected readonly Host Host = new Host();
        /// <summary>
        /// Maps object names to their handle strings. Lisp and Expect replace {name} with these
        /// before a call or a comparison.
        /// </summary>
        protected readonly Dictionary<string, string> Handles;
        protected CivilDrawingTests() { Handles = CivilDrawing.Build(Host.Database); }

        protected string Lisp(string call)
        {
            // Replacement is plain text, so a name that sits inside another name, such as "Pipe-1"
            // inside "PV Pipe-1", is safe only because it is wrapped in braces.
            foreach (var h in Handles) call = call.Replace("{" + h.Key + "}", h.Value);
            return Host.Lisp(call);
        }

        protected string Expect(string printed)
        {
            foreach (var h in Handles) printed = printed.Replace("{" + h.Key + "}", h.Value);
            return printed;
        }

        protected T Open<T>(string name) where T : DBObject
        {
            using (Transaction tr = Host.Database.TransactionManager.StartTransaction())
                return (T)tr.GetObject(Host.Database.GetObjectId(false, Handle.Parse(Handles[name]), 0), OpenMode.ForRead);
        }
    }

    public static class CivilDrawing
    {
        /// <summary>Builds the drawing; returns the handles of its objects by name.</summary>
        public static Dictionary<string, string> Build(Database db)
        {
            var h = new Dictionary<string, string>();
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                ((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite)).Add(new LayerTableRecord { Name = "V-MH" });
                // Each entity is appended to model space, registered with the transaction and
                // recorded under its name. Reusing a name overwrites the earlier handle.
                ObjectId Add(string name, Entity e) { ObjectId id = ms.AppendEntity(e); tr.AddNewlyCreatedDBObject(e, true); h[name] = id.Handle.ToString(); return id; }

                // The alignment runs 200 units along X, and the profile climbs from 100 to 104
                // over it, which is a 2% grade.
                ObjectId align = Add("Main St", new Alignment { Name = "Main St", Vertices = { new Point2d(0, 0), new Point2d(200, 0) } });
                ObjectId profile = Add("Main St FG", new Profile { Name = "Main St FG", PVIs = { new Point2d(0, 100), new Point2d(200, 104) } });
                ObjectId view = Add("PV-1", new ProfileView { Name = "PV-1", AlignmentId = align, Location = new Point3d(0, -300, 0), StationStart = 0, StationEnd = 200, ElevationMin = 90, ElevationMax = 110 });

                // MH-1 has sump depth 0.5 and sump control ByDepth. MH-2 is a rotated box with an
                // inner length, so it covers the rectangular case.
                ObjectId s1 = Add("MH-1", new Structure { Name = "MH-1", Description = "Manhole", NetworkName = "Storm", PartSizeName = "1200 dia", Material = "Concrete", Location = new Point3d(20, 5, 100.5),
                    RimElevation = 100.5, SumpElevation = 94, SumpDepth = 0.5, ControlSumpBy = StructureControlSumpType.ByDepth, InnerDiameterOrWidth = 1.2, WallThickness = 0.1, FloorThickness = 0.15, RefAlignmentId = align });
                ObjectId s2 = Add("MH-2", new Structure { Name = "MH-2", Description = "Chamber", NetworkName = "Storm", PartSizeName = "1500 x 2000", Material = "Concrete", Location = new Point3d(80, 5, 101.5),
                    RimElevation = 101.5, SumpElevation = 93, InnerDiameterOrWidth = 1.5, InnerLength = 2, Rotation = 0.5, BoundingShape = BoundingShapeType.Box, WallThickness = 0.15, FloorThickness = 0.2 });
                // Pipe-1 falls 0.6 over 60 units, a 1% slope, from MH-1 to MH-2. It is the part
                // placed in profile view PV-1 below.
                ObjectId p1 = Add("Pipe-1", new Pipe { Name = "Pipe-1", Description = "Box culvert", NetworkName = "Storm", PartSizeName = "600 x 1200 Box", Material = "Concrete", StartPoint = new Point3d(20, 5, 95), EndPoint = new Point3d(80, 5, 94.4),
                    InnerDiameterOrWidth = 1.2, InnerHeight = 0.6, WallThickness = 0.05, StartStructureId = s1, EndStructureId = s2, RefAlignmentId = align });
                // A bulge of 0.41421356 is tan(π/8), so Pipe-2 is a quarter-circle arc. Its chord
                // from (80,5) to (100,25) gives a radius of 20.
                Add("Pipe-2", new Pipe { Name = "Pipe-2", NetworkName = "Storm", PartSizeName = "450 dia", Material = "PVC", StartPoint = new Point3d(80, 5, 94.4), EndPoint = new Point3d(100, 25, 94), Bulge = 0.41421356237309503,
                    InnerDiameterOrWidth = 0.45, InnerHeight = 0.45, WallThickness = 0.05, StartStructureId = s2 });
                Add("PV Pipe-1", new ProfileViewPart { ModelPartId = p1, ProfileViewId = view });

                ObjectId f1 = Add("Tee-1", new PressureFitting { Name = "Tee-1", NetworkName = "Water", Location = new Point3d(0, 50, 99) });
                ObjectId f2 = Add("Bend-1", new PressureFitting { Name = "Bend-1", NetworkName = "Water", Location = new Point3d(50, 50, 98) });
                // The pressure network mirrors the storm one: a straight pipe between two
                // fittings, then a quarter-circle pipe with the same bulge. PP-2 has only a start
                // fitting.
                ObjectId pp1 = Add("PP-1", new PressurePipe { Name = "PP-1", Description = "Main", NetworkName = "Water", Material = "PVC", StartPoint = new Point3d(0, 50, 99), EndPoint = new Point3d(50, 50, 98),
                    InnerDiameter = 0.2, OuterDiameter = 0.22, StartFittingId = f1, EndFittingId = f2 });
                Add("PP-2", new PressurePipe { Name = "PP-2", NetworkName = "Water", Material = "PVC", StartPoint = new Point3d(50, 50, 98), EndPoint = new Point3d(70, 70, 97.5), Bulge = 0.41421356237309503,
                    InnerDiameter = 0.2, OuterDiameter = 0.22, StartFittingId = f2 });
                Add("Valve-1", new PressureAppurtenance { Name = "Valve-1", NetworkName = "Water", Location = new Point3d(25, 50, 98.5) });
                // No profile view is set for this part, unlike the pipe's part above.
                Add("PV PP-1", new ProfileViewPressurePart { ModelPartId = pp1 });

                // Only point 7 has a label location. Its description starts with "MH", so it
                // matches the "MH*" key below; point 8 matches no key.
                Add("7", new CogoPoint { PointNumber = 7, Location = new Point3d(10, 20, 5), LabelLocation = new Point3d(10, 20, 5), RawDescription = "MH 450" });
                Add("8", new CogoPoint { PointNumber = 8, Location = new Point3d(30, 40, 6), RawDescription = "TREE OAK" });
                // The key and the point groups are added as database objects, not model-space
                // entities, so they get no entry in the handle map.
                db.AddDBObject(new PointDescriptionKey { Code = "MH*", Format = "Manhole $1", Layer = "V-MH" });
                foreach (string g in new[] { "A", "B", "C", "D" }) db.AddDBObject(new PointGroup { Name = g });

                var corridor = new Corridor { Name = "Main Corridor" };
                Baseline bl1 = corridor.Baselines.Add("BL1", align, profile), unnamed = corridor.Baselines.Add("", align, profile);
                // BL1 covers stations 0–100 and the unnamed baseline covers 100–200. Station 100
                // appears in both.
                foreach (var (bl, start, end) in new[] { (bl1, 0.0, 100.0), (unnamed, 100.0, 200.0) })
                {
                    BaselineRegion region = bl.BaselineRegions.Add("R", start, end);
                    // Assemblies are applied every 50: stations 0, 50 and 100 on BL1, then 100,
                    // 150 and 200 on the unnamed baseline.
                    for (double sta = start; sta <= end; sta += 50)
                    {
                        CalculatedLinkCollection links = region.AppliedAssemblies.Add(sta).Links;
                        // The crown follows the profile's 2% grade; at station 50 it is at 101.
                        double z = 100 + sta * 0.02;
                        // The two Top/Pave links slope 0.07 down over 3.5 each way, a 2%
                        // crossfall. The Datum link runs 0.5 below the crown between the two
                        // ETW_Sub points.
                        links.Add(new[] { "Top", "Pave" }, new CalculatedPoint(new Point3d(sta, 0, z), "Crown"), new CalculatedPoint(new Point3d(sta, 3.5, z - 0.07), "ETW"));
                        links.Add(new[] { "Top", "Pave" }, new CalculatedPoint(new Point3d(sta, 0, z), "Crown"), new CalculatedPoint(new Point3d(sta, -3.5, z - 0.07), "ETW"));
                        links.Add(new[] { "Datum" }, new CalculatedPoint(new Point3d(sta, -3.5, z - 0.5), "ETW_Sub"), new CalculatedPoint(new Point3d(sta, 3.5, z - 0.5), "ETW_Sub"));
                    }
                }
                Add("Main Corridor", corridor);
                tr.Commit();
            }
            // The pipe layer setting is changed on the Civil document after the transaction
            // commits, so it holds for the tests that read it.
            CivilDocument.GetCivilDocument(db).Settings.DrawingSettings.ObjectLayerSettings.GetObjectLayerSetting(SettingsObjectLayerType.Pipe).LayerName = "C-STRM-PIPE";
            return h;
        }
    }
}
