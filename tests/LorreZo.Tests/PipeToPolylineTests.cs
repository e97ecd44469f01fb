// SM_P23DP (002) and its load check, on a storm network built in the test: MH-1 -> MH-2 straight, MH-2 -> MH-3
// a quarter circle of radius 60 turning left, MH-3 -> MH-4 straight, all at 1 % fall, and a manhole MH-9 joined to nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.DatabaseServices;
using Xunit;

namespace LorreZo.Tests
{
    public class PipeToPolylineTests
    {
        private readonly Host host = new Host();
        private readonly Dictionary<string, string> h = new Dictionary<string, string>();
        /// <summary>
        /// The quarter circle of radius 60 is 30 pi long, so at 1 % it falls 0.3 pi, about 0.9425.
        /// </summary>
        private static readonly double ArcZ = 99.5 - 0.3 * Math.PI;

        public PipeToPolylineTests()
        {
            Database db = host.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                // Each handle is recorded under its name so that Run can type the handle when the
                // test names a part.
                ObjectId Add(string name, Autodesk.Civil.DatabaseServices.Entity e) { e.Name = name; ObjectId id = ms.AppendEntity(e); tr.AddNewlyCreatedDBObject(e, true); h[name] = id.Handle.ToString(); return id; }
                ObjectId Mh(string name, double x, double y) => Add(name, new Structure { NetworkName = "Storm", Location = new Point3d(x, y, 102), RimElevation = 102, InnerDiameterOrWidth = 1.2 });
                ObjectId s1 = Mh("MH-1", 0, 0), s2 = Mh("MH-2", 50, 0), s3 = Mh("MH-3", 110, 60), s4 = Mh("MH-4", 110, 100);
                Mh("MH-9", 200, 0);
                // A bulge of tan(pi / 8), a quarter of 90 degrees, makes a quarter circle. Being
                // positive, it turns left about the centre (50 60).
                foreach (var (name, a, b, s, e, bulge) in new[] { ("P-1", new Point3d(0, 0, 100), new Point3d(50, 0, 99.5), s1, s2, 0.0),
                    ("P-2", new Point3d(50, 0, 99.5), new Point3d(110, 60, ArcZ), s2, s3, Math.Tan(Math.PI / 8)),
                    ("P-3", new Point3d(110, 60, ArcZ), new Point3d(110, 100, ArcZ - 0.4), s3, s4, 0.0) })
                    Add(name, new Pipe { NetworkName = "Storm", StartPoint = a, EndPoint = b, Bulge = bulge, InnerDiameterOrWidth = 0.6, InnerHeight = 0.6, WallThickness = 0.05, StartStructureId = s, EndStructureId = e });
                tr.Commit();
            }
        }

        /// <summary>
        /// Answers that name parts are typed as their handles; options and keywords pass through
        /// unchanged.
        /// </summary>
        private string Run(params string[] answers) => host.Command("SM_P23DP", answers.Select(a => h.TryGetValue(a, out string hd) ? hd : a).ToArray());

        private List<Point3d> Vertices()
        {
            using (Transaction tr = host.Database.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(((BlockTable)tr.GetObject(host.Database.BlockTableId, OpenMode.ForRead))[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                // The polyline just created is the last 3D polyline in model space.
                var pl = ms.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<Polyline3d>().Last();
                return Enumerable.Range(0, (int)pl.EndParam + 1).Select(i => pl.GetPointAtParameter(i)).ToList();
            }
        }

        [Fact]
        public void PolylineRunsAlongTheInvertsOfTheShortestPathWithTheCurvedPipeInChords()
        {
            // MH-9 joins nothing, so picking it brings an error and the prompt again, and MH-4 is
            // accepted after that.
            string output = Run("MH-1", "MH-9", "MH-4", "Invert");
            Assert.Contains("Settings: Chord Length = 10.00", output);
            Assert.Contains("Error: No valid path between selected objects. \nSelect ending structure or pipe: ", output);
            Assert.Contains("3D Polyline successfully created.", output);

            List<Point3d> v = Vertices();
            // The shift is half the inner height, 0.3, times the cosine of the slope angle
            // atan(0.01), because the offset is taken square to the sloping pipe.
            double shift = 0.3 * Math.Cos(Math.Asin(0.01 / Math.Sqrt(1.0001)));
            // The 94.25-long arc gets vertices every 10 along it, at 10 to 90. That makes 9, which
            // with the four pipe ends gives 13.
            Assert.Equal(13, v.Count);
            var ends = new[] { new Point3d(0, 0, 100 - shift), new Point3d(50, 0, 99.5 - shift), new Point3d(110, 60, ArcZ - shift), new Point3d(110, 100, ArcZ - 0.4 - shift) };
            Assert.True(ends.Zip(new[] { v[0], v[1], v[11], v[12] }, (a, b) => a.IsEqualTo(b)).All(ok => ok));
            for (int i = 2; i <= 10; i++)
            {
                Assert.Equal(60, new Point2d(50, 60).GetDistanceTo(new Point2d(v[i].X, v[i].Y)), 6);
                // Each vertex lies 10 further along the arc, so at 1 % fall it is 0.1 lower than
                // the one before.
                Assert.Equal(99.5 - shift - 0.1 * (i - 1), v[i].Z, 6);
            }
        }

        [Fact]
        public void ACurvedFirstPipePickedAgainstItsDirectionIsTurnedRound()
        {
            // The first pipe, P-2, is curved and is traced from its end back to its start. The
            // polyline must still begin at MH-3 and repeat no vertex.
            Run("MH-3", "MH-1", "Center");
            List<Point3d> v = Vertices();
            Assert.Equal((new Point2d(110, 60), new Point2d(0, 0)), (new Point2d(v[0].X, v[0].Y), new Point2d(v.Last().X, v.Last().Y)));
            Assert.Equal(v.Count, v.Distinct().Count());
        }

        [Fact]
        public void ChordLengthIsKeptInTheDrawingAndAChordLongerThanTheCurveKeepsItsEndVertex()
        {
            // "C" sets the chord length, and it is kept in the drawing, so the next run reports
            // 100 without being asked. A chord of 100 is longer than the 94.25 arc, so the arc
            // adds only its end vertex.
            Run("C", "100", "MH-1", "MH-4", "Center");
            Assert.Contains("Settings: Chord Length = 100.00", Run("MH-1", "MH-3", "Center"));
            Assert.Equal(new[] { new Point2d(0, 0), new Point2d(50, 0), new Point2d(110, 60) }, Vertices().Select(p => new Point2d(p.X, p.Y)));

            // A chord of 25 puts vertices at 25, 50 and 75 along the arc, which with the four ends
            // gives 7.
            Run("C", "25", "MH-4", "MH-1", "Center");
            Assert.Equal(7, Vertices().Count);
        }

        [Fact]
        public void ElevationChoicesShiftTheCentreLineByHalfTheInnerOrOuterHeight()
        {
            var z = new List<double>();
            // Keywords are accepted in mixed case. Top and Bottom use the outer half-height 0.3 +
            // 0.05 = 0.35; Crown and Invert use the inner half-height 0.3.
            foreach (string choice in new[] { "Top", "CRown", "CEnter", "Invert", "Bottom" })
            {
                Run("P-1", "MH-2", choice);
                z.Add(Vertices()[0].Z);
            }
            double cos = Math.Cos(Math.Asin(0.01 / Math.Sqrt(1.0001)));
            Assert.Equal(new[] { 100 + 0.35 * cos, 100 + 0.3 * cos, 100, 100 - 0.3 * cos, 100 - 0.35 * cos }.Select(x => Math.Round(x, 9)), z.Select(x => Math.Round(x, 9)));
        }

        [Fact]
        public void LoadsWithItsMessageFromAutoCAD2013To2016AndIsRefusedOutside()
        {
            Assert.Contains("Initializing: LorreZo: Pipe to Polyline. \nCopyright © LorreZo, Inc. 1989-2015", new Host("19.1").Output);
            // Version 20.1 loads without the refusal warning, while 18.2 and 20.2 below are
            // refused.
            Assert.DoesNotContain("SmartPipe2Pline", new Host("20.1").Output);
            foreach (string version in new[] { "18.2", "20.2" })
            {
                var refused = new Host(version);
                Assert.False(refused.Loaded);
                Assert.Contains("Warning: Cannot load SmartPipe2Pline.dll It was written for AutoCAD Civil 3D 2013 to 2016. ", refused.Output);
            }
        }
    }
}
