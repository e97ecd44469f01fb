// The ACAD tools' library calls (004 SMString, SMLists, SMMath, SMPoints, SMLines, SMObjects, SMText, SMGroup;
// 003 SMXref) on drawings built in the test through the AutoCAD API.
using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using AT = VellaVo.ACADTools;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace LorreZo.Tests
{
    public class ACADToolsDrawingTests
    {
        private readonly Host h = new Host();
        /// <summary>
        /// Shared tolerance of 1e-9 for both point equality and vector checks, used wherever a
        /// computed point comes from trigonometry and exact equality could fail by rounding.
        /// </summary>
        private static readonly Tolerance Near = new Tolerance(1e-9, 1e-9);

        /// <summary>
        /// Opens the object read-only in a short transaction that is never committed, which is
        /// enough for reading. The third argument opens erased objects too, so assertions can still
        /// read groups, hatches and blocks after they are erased.
        /// </summary>
        private static T Read<T>(ObjectId id) where T : DBObject
        {
            using (Transaction tr = id.Database.TransactionManager.StartTransaction()) return (T)tr.GetObject(id, OpenMode.ForRead, true);
        }

        /// <summary>
        /// Appends the entity to whichever space is current and commits, so the entity gets its
        /// ObjectId. The id is returned only after the commit.
        /// </summary>
        private ObjectId Add(Entity e)
        {
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                ((BlockTableRecord)tr.GetObject(h.Database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(e);
                tr.Commit();
            }
            return e.ObjectId;
        }

        /// <summary>
        /// Builds a closed, square, bulge-free polyline with its first corner at the origin; for
        /// example, side 10 gives corners (0,0), (10,0), (10,10) and (0,10).
        /// </summary>
        private ObjectId Square(double side)
        {
            var square = new Polyline();
            foreach (var p in new[] { new Point2d(0, 0), new Point2d(side, 0), new Point2d(side, side), new Point2d(0, side) }) square.AddVertexAt(square.NumberOfVertices, p, 0, 0, 0);
            square.Closed = true;
            return Add(square);
        }

        /// <summary>
        /// Walks every id in the current space, opens each as an Entity and keeps those of type T.
        /// Tests use it to count what the tools left behind.
        /// </summary>
        private T[] Space<T>() where T : Entity =>
            Read<BlockTableRecord>(h.Database.CurrentSpaceId).Cast<ObjectId>().Select(id => Read<Entity>(id)).OfType<T>().ToArray();

        [Fact]
        public void StringsAreValidatedNamesCheckedAndNumbersStationsAndAnglesWritten()
        {
            // StrInt returns true when the text fails validation and leaves the reason in
            // ErrString, as the next line checks for "-3".
            Assert.True(AT.SMString.StrInt("-3", 7));
            Assert.Equal("Value must be positive and nonzero.", AT.SMString.ErrString);
            Assert.False(AT.SMString.StrFloat("2.5", 7));
            Assert.True(AT.SMString.StrTxt("Lot 1"));
            // A name of only a space is rejected, and so is one holding "|". "Lot 1" passes, so
            // embedded spaces are allowed.
            Assert.True(AT.SMString.StrName(" "));
            Assert.Equal("Requires at least one character.", AT.SMString.ErrString);
            Assert.True(AT.SMString.StrName("A|B"));
            Assert.False(AT.SMString.StrName("Lot 1"));
            Assert.True(AT.SMString.SNValid("C=PIPE"));
            Assert.False(AT.SMString.SNValid("C-PIPE"));

            // 1234.5 splits into 12 hundreds and a remainder of 34.5, written with two decimals as
            // "12+34.50".
            Assert.Equal("12+34.50", AT.SMString.DoSta(1234.5, 2, 2));
            // Shows the padding for 5 at one decimal: there are 0 hundreds and the remainder is
            // written with two integer digits, giving "0+05.0".
            Assert.Equal("0+05.0", AT.SMString.DoSta(5, 1, 2));
            Assert.Equal("-1,234,567.89", AT.SMString.DoNum(-1234567.891, 2));
            Assert.Equal("34.6", AT.SMString.RToS(1234.567, 2, 1));
            // AUPREC controls the precision of the angle text, so it is set before each
            // expectation that depends on it.
            AcApp.SetSystemVariable("AUPREC", 4);
            Assert.Equal("45%%D00'00\"", AT.SMString.RtoDMS(Math.PI / 4));
            AcApp.SetSystemVariable("AUPREC", 2);
            // 5.5086 degrees is 5 degrees plus 0.5086 × 60 = 30.5 minutes, which rounds to 31. At
            // AUPREC 2 no seconds are written.
            Assert.Equal("05\u00B031'", AT.SMString.RtoDMSP(AT.SMMath.DTR(5.5086)));
            // With a limit of 12, the middle folders are replaced by "..." while the drive, the
            // last folder and the file name are kept.
            Assert.Equal(@"C:\...\Lot\plan.dwg", AT.SMString.PathsFile(@"C:\Jobs\2014\Lot\plan.dwg", 12));
            // The empty field between the two commas becomes 0, and 3.7 is cut to 3 rather than
            // rounded to 4.
            Assert.Equal(new[] { 1, 2, 0, 3 }, AT.SMString.Str2Int("1,2,,3.7", ",", false));
            Assert.Equal("a,b", AT.SMString.Lst2Str(AT.SMString.Str2Lst("a,b", ",")));
        }

        [Fact]
        public void ExcelRangesCompareColumnsByPlaceAndColumnLettersCount()
        {
            // Column order is by place: AZ is column 52 and BA is column 53, so AZ1:BA2 is valid
            // and BA1:AZ2 is not. Lower-case input is accepted.
            Assert.True(AT.SMString.StrExcelRange("AZ1:BA2"));
            Assert.True(AT.SMString.StrExcelRange("b2:b9"));
            Assert.False(AT.SMString.StrExcelRange("BA1:AZ2"));
            Assert.Equal("Second column value must be after the first column value. ", AT.SMString.ErrString);
            Assert.False(AT.SMString.StrExcelRange("B9:B2"));
            // A single cell with no colon is not a valid range, yet StrExcelRangeList still splits
            // it into column and row, upper-casing "c5".
            Assert.False(AT.SMString.StrExcelRange("B2"));
            Assert.Equal(new[] { "AZ", "1", "BA", "2" }, AT.SMString.StrExcelRangeList("AZ1:BA2"));
            Assert.Equal(new[] { "C", "5" }, AT.SMString.StrExcelRangeList("c5"));
            // The 26 letters A to Z come first, then 27 is AA and 28 is AB.
            Assert.Equal("AB", AT.SMString.IntExcel2Let(28));
            // Incrementing AZ wraps Z back to A and carries into the first letter, giving BA.
            Assert.Equal("BA", AT.SMString.StrSeqLet("AZ"));
        }

        [Fact]
        public void ListsAreSortedAndBlockNamesTakeOrLeaveXrefsAsAsked()
        {
            // The unique name keeps parallel or repeated runs from colliding on the temporary
            // drawing file.
            string site = Path.Combine(Path.GetTempPath(), "lorrezo-site-" + Guid.NewGuid().ToString("N") + ".json");
            // An empty new database is saved only so it can be attached as an xref named SITE.
            new Database(true, true).SaveAs(site, DwgVersion.Current);
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                ((BlockTable)tr.GetObject(h.Database.BlockTableId, OpenMode.ForWrite)).Add(new BlockTableRecord { Name = "tree" });
                ((TextStyleTable)tr.GetObject(h.Database.TextStyleTableId, OpenMode.ForWrite)).Add(new TextStyleTableRecord { Name = "L100" });
                tr.Commit();
            }
            h.Database.AttachXref(site, "SITE");
            // The first flag adds xref blocks to the list and the second flag keeps only xrefs.
            // The results come back sorted.
            Assert.Equal(new[] { "*Model_Space", "*Paper_Space", "tree" }, AT.SMLists.GetBlockNames(false, false).Cast<string>());
            Assert.Equal(new[] { "*Model_Space", "*Paper_Space", "SITE", "tree" }, AT.SMLists.GetBlockNames(true, false).Cast<string>());
            Assert.Equal(new[] { "SITE" }, AT.SMLists.GetBlockNames(true, true).Cast<string>());
            Assert.Equal(new[] { "L100", "Standard" }, AT.SMLists.GetTextStyleNames());
            Assert.Equal(new[] { "Standard" }, AT.SMLists.GetTableStyleNames().Cast<string>());
            Assert.Equal(new[] { "ByBlock", "ByLayer", "Continuous" }, AT.SMLists.GetLinetypeNames().Cast<string>());

            // The test never creates C-PIPE, so this call must create it. The lower-case lookup on
            // the next line then finds the same record.
            ObjectId pipe = AT.SMLists.GetLayerId("C-PIPE");
            Assert.Equal(pipe, AT.SMLists.GetLayerId("c-pipe"));
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                ((LayerTableRecord)tr.GetObject(pipe, OpenMode.ForWrite)).IsFrozen = true;
                tr.Commit();
            }
            // Freezing C-PIPE leaves only layer 0 in the thawed list.
            Assert.Equal(new[] { "0" }, AT.SMLists.GetThawedLayerNames().Cast<string>());
            // With these flags, the frozen layer name is replaced by "0".
            Assert.Equal("0", AT.SMLists.ValidateLayerName("C-PIPE", true, false));
            // A missing block gives ObjectId.Null; unlike a layer, no block is created.
            Assert.Equal(ObjectId.Null, AT.SMLists.GetBlockId("ROCK"));
            // The style lookup ignores case: "STANDARD" finds the database's current Standard
            // style.
            Assert.Equal(h.Database.Textstyle, AT.SMLists.GetTextStyleId("STANDARD"));
        }

        [Fact]
        public void AnglesReadAlongTheViewAndArcsConvertBetweenBulgesCentersAndThreePoints()
        {
            // With no view twist, an angle of π is turned a half turn to 0, while 95° is kept as
            // it is.
            Assert.Equal(0, AT.SMMath.LATR(Math.PI), 12);
            Assert.Equal(AT.SMMath.DTR(95), AT.SMMath.LATR(AT.SMMath.DTR(95)), 12);
            // After a 90° twist, the same rule turns 20° into 200°. The twist is reset to 0 before
            // the arc label check further down.
            AcApp.SetSystemVariable("VIEWTWIST", Math.PI / 2);
            Assert.Equal(AT.SMMath.DTR(200), AT.SMMath.LATR(AT.SMMath.DTR(20)), 12);
            Assert.Equal(Math.PI / 2, AT.SMMath.AATR(1.5 * Math.PI, 0), 12);
            // A negative place count rounds to the left of the point: 1234.5 at -2 places gives
            // 1200.
            Assert.Equal(1200, AT.SMMath.Round(1234.5, -2));
            // Fix truncates rather than rounds, so 1.239 at two places gives 1.23, not 1.24.
            Assert.Equal(1.23, AT.SMMath.Fix(1.239, 2), 12);
            AcApp.SetSystemVariable("AUPREC", 2);
            // 10.5085° is 10° plus 0.5085 × 60 = 30.5 minutes, which rounds to 31 minutes at
            // AUPREC 2.
            Assert.Equal(AT.SMMath.DTR(10 + 31 / 60.0), AT.SMMath.RTRnd(AT.SMMath.DTR(10.5085)), 12);
            Assert.Equal(0, AT.SMMath.NumDP(3.0001, 2));
            Assert.Equal(10.4466, AT.SMMath.CD2AL(5 * Math.Sqrt(3), 5), 4);

            // The chord is measured in plan: the Z of 3 is ignored, so the chord is 10. A bulge of
            // 1 is a half circle with radius 5, delta π and length 5π. Its centre lies at (5,0,0)
            // and its midpoint lies below the chord at (5,-5,0).
            AT.SMMath.Bulge2Arc half = AT.SMMath.smBulge2Arc(Point3d.Origin, new Point3d(10, 0, 3), 1);
            Assert.Equal((5.0, Math.PI, 5 * Math.PI, 10.0, 127.0), (half.radius, half.delta, half.length, half.chordLength, half.radiusAlt));
            Assert.True(half.radPnt.IsEqualTo(new Point3d(5, 0, 0), Near) && half.midPnt.IsEqualTo(new Point3d(5, -5, 0), Near));
            // Radius 2 around (1,1) gives a start at angle 0 of (3,1) and an end at π/2 of (1,3).
            // The bulge is tan(delta/4) = tan(π/8).
            AT.SMMath.Arc2Bulge quarter = AT.SMMath.smArc2Bulge(0, Math.PI / 2, new Point3d(1, 1, 0), 2);
            Assert.True(quarter.stPnt.IsEqualTo(new Point3d(3, 1, 0), Near) && quarter.edPnt.IsEqualTo(new Point3d(1, 3, 0), Near));
            Assert.Equal(Math.Tan(Math.PI / 8), quarter.bulge, 12);
            // The three points lie on a circle of radius 2 about the origin and are given
            // clockwise, yet the result starts at (2,0) and ends at (0,2).
            AT.SMMath.Arc3Pnts arc = AT.SMMath.smArc3Pnts(new Point3d(0, 2, 0), new Point3d(Math.Sqrt(2), Math.Sqrt(2), 0), new Point3d(2, 0, 0));
            Assert.True(arc.radPnt.IsEqualTo(Point3d.Origin, Near) && arc.stPnt.IsEqualTo(new Point3d(2, 0, 0), Near) && arc.edPnt.IsEqualTo(new Point3d(0, 2, 0), Near));

            AcApp.SetSystemVariable("VIEWTWIST", 0.0);
            // The expected midpoint (10,4,0) is the stored point (10,0,0) moved 4 units along the
            // stored angle π/2, and the radius of 4 is the second real.
            AT.SMMath.ArcData label = AT.SMMath.smArcData(new ResultBuffer(new TypedValue(1001, "LorreZo_ArcText"), new TypedValue(1002, "{"),
                new TypedValue(1010, new Point3d(10, 0, 0)), new TypedValue(1040, Math.PI / 2), new TypedValue(1040, 4.0), new TypedValue(1002, "V")), 0.1);
            Assert.True(label.midPnt.IsEqualTo(new Point3d(10, 4, 0), Near));
            Assert.Equal((4.0, true), (label.radius, label.direction));
            // With a UCS rotated 90° about Z, world +Y is the UCS X axis, so the angle to (0,5,0)
            // reads as 0.
            h.Document.Editor.CurrentUserCoordinateSystem = Matrix3d.Rotation(Math.PI / 2, Vector3d.ZAxis, Point3d.Origin);
            Assert.Equal(0, AT.SMMath.smAngle(Point3d.Origin, new Point3d(0, 5, 0)), 12);
        }

        [Fact]
        public void PointsArePlacedByAngleDistanceIntersectionProfileAndSnap()
        {
            // Polar keeps the Z of the base point: 5 units at π/2 from (0,0,2) lands at (0,5,2).
            Assert.True(new Point3d(0, 5, 2).IsEqualTo(AT.SMPoints.Polar(new Point3d(0, 0, 2), Math.PI / 2, 5), Near));
            // This overload takes its direction from a second point: (6,8) has unit vector
            // (0.6,0.8), and 5 units along it is (3,4).
            Assert.Equal(new Point2d(3, 4), AT.SMPoints.Polar(Point2d.Origin, new Point2d(6, 8), 5));
            // Straight down comes back as 1.5π rather than -π/2.
            Assert.Equal(1.5 * Math.PI, AT.SMPoints.Angle(Point3d.Origin, new Point3d(0, -2, 0)), 12);
            Assert.True(AT.SMPoints.Inters(Point3d.Origin, new Point3d(2, 2, 0), new Point3d(0, 2, 0), new Point3d(2, 0, 0), out Point3d x));
            Assert.Equal(new Point3d(1, 1, 0), x);
            // Two parallel horizontal segments have no intersection, so the call returns false.
            Assert.False(AT.SMPoints.Inters(Point2d.Origin, new Point2d(1, 0), new Point2d(0, 1), new Point2d(1, 1), out Point2d none));
            Assert.Equal(new Point3d(1, 2, 7), AT.SMPoints.XY2XYZ(new Point2d(1, 2), 7));
            Assert.True(new Point3d(100, 50, 0).IsEqualTo(AT.SMPoints.profilePoint(Point3d.Origin, 10, 0, 100, 100, 105, 0), Near));

            // This line is the only entity present, so both snaps must find it. NEAR drops (3,1)
            // onto the line at (3,0), and END takes the closer endpoint, (10,0).
            Add(new Line(Point3d.Origin, new Point3d(10, 0, 0)));
            Assert.True(new Point3d(3, 0, 0).IsEqualTo(AT.SMPoints.OSnap(new Point3d(3, 1, 0), "NEAR"), Near));
            Assert.Equal(new Point3d(10, 0, 0), AT.SMPoints.OSnap(new Point3d(8, 1, 0), "END"));
        }

        [Fact]
        public void LinesPolylinesEllipsesAndPointsAreDrawnInTheCurrentSpaceAtTheirElevation()
        {
            var pts = new Point2dCollection();
            var bulges = new DoubleCollection();
            var widths = new DoubleCollection();
            foreach (var p in new[] { new Point2d(0, 0), new Point2d(20, 0), new Point2d(20, 20) }) { pts.Add(p); widths.Add(0.5); }
            // Only the first segment has a bulge of 1, which makes it a half circle from (0,0) to
            // (20,0). Every vertex gets width 0.5 at both its start and its end.
            bulges.Add(1); bulges.Add(0); bulges.Add(0);
            var arced = Read<Polyline>(AT.SMLines.smPLine(pts, bulges, widths, widths, 5, false));
            Assert.Equal((5.0, 1.0, 0.5, false), (arced.Elevation, arced.GetBulgeAt(0), arced.GetStartWidthAt(1), arced.Closed));
            Assert.True(Read<Polyline>(AT.SMLines.smPLine(pts, 2, true)).Closed);
            var pts3 = new Point3dCollection(new[] { new Point3d(0, 0, 9), new Point3d(5, 5, 9) });
            // The points sit at Z 9, but the elevation argument of 3 wins. The polyline keeps both
            // vertices.
            Assert.Equal((3.0, 2), (Read<Polyline>(AT.SMLines.smPLine(pts3, 3, false)).Elevation, Read<Polyline>(AT.SMLines.smPLine(pts3, 3, false)).NumberOfVertices));
            Assert.Equal(1.5, Read<Polyline2d>(AT.SMLines.smPLine2d(pts3, 1.5, true, 0, 0, new DoubleCollection(), Poly2dType.SimplePoly)).Elevation);

            // The bulged segment is replaced by straight chords, so the vertex count grows from 3
            // to 6, no bulges remain and the elevation of 5 is kept.
            var dense = Read<Polyline>(AT.SMLines.smPlineAdd(arced.ObjectId));
            Assert.Equal(new[] { 0, 5, 14, 20, 20, 20 }.Select(v => (double)v), Enumerable.Range(0, dense.NumberOfVertices).Select(i => Math.Round(dense.GetPoint2dAt(i).X)));
            Assert.Equal((5.0, false), (dense.Elevation, dense.HasBulges));
            var closing = new DoubleCollection { 0, 0, 1 };
            Assert.Equal(7, Read<Polyline>(AT.SMLines.smPlineAdd(AT.SMLines.smPLine(pts, closing, widths, widths, 0, true))).NumberOfVertices);   // the closing half circle in four chords

            var ellipse = Read<Ellipse>(AT.SMLines.smEllipse(new Point3d(1, 1, 0), 4, 2));
            // Major and minor sizes of 4 and 2 come back as a major axis along +Y with a radius
            // ratio of 0.5.
            Assert.Equal((new Vector3d(0, 2, 0), 0.5), (ellipse.MajorAxis, ellipse.RadiusRatio));
            Assert.Equal(new Point3d(1, 2, 3), Read<DBPoint>(AT.SMLines.smPoint(new Point3d(1, 2, 3))).Position);
            ObjectId line = AT.SMLines.smLine(Point3d.Origin, new Point3d(0, 9, 0));
            // The handle string round-trips to the same ObjectId.
            Assert.Equal(("Line", line), (AT.SMObjects.GetObjectTypeName(line), AT.SMObjects.GetObjectIdFromHandle(line.Handle.ToString())));
            Assert.Equal(h.Database.CurrentSpaceId, Read<Line>(line).OwnerId);
        }

        [Fact]
        public void AHatchFillsItsBoundaryLessItsVoidsAndAWipeoutMasksAClosedFrame()
        {
            ObjectId square = Square(10), hole = Add(new Circle(new Point3d(5, 5, 0), Vector3d.ZAxis, 1));
            ObjectId layer = AT.SMLists.GetLayerId("C-HATCH");
            // The circle is passed as an inner loop, so the hatch has two loops. Its area is the
            // 10 × 10 square less the unit circle, 100 - π.
            ObjectId id = AT.SMObjects.smHatch(square, new ObjectIdCollection(new[] { hole }), false, true, "ANSI31", 2, 0.5, new Point2d(1, 1), layer, 3);
            var hatch = Read<Hatch>(id);
            Assert.Equal(100 - Math.PI, hatch.Area, 9);
            Assert.Equal(("ANSI31", 2.0, 0.5, 3, "C-HATCH", 2, false), (hatch.PatternName, hatch.PatternScale, hatch.PatternAngle, hatch.ColorIndex, hatch.Layer, hatch.NumberOfLoops, hatch.Associative));

            var open = new Polyline();
            open.AddVertexAt(0, Point2d.Origin, 0, 0, 0);
            open.AddVertexAt(1, new Point2d(5, 0), 0, 0, 0);
            // An open polyline cannot bound a hatch. The call reports the error, returns Null and
            // leaves no partial hatch behind, which the single-hatch count confirms.
            Assert.Equal(ObjectId.Null, AT.SMObjects.smHatch(Add(open), null, true, true, "SOLID", 1, 0, Point2d.Origin, layer, 1));
            Assert.Contains("\nError creating Hatch. ", h.Output);
            Assert.Single(Space<Hatch>());

            // Three frame points come back as four vertices, with the first point repeated to
            // close the frame.
            var wipeout = Read<Wipeout>(AT.SMObjects.smWipeout(new Point3dCollection(new[] { Point3d.Origin, new Point3d(4, 0, 0), new Point3d(4, 1, 0) }), layer, 2));
            Assert.Equal(new[] { Point3d.Origin, new Point3d(4, 0, 0), new Point3d(4, 1, 0), Point3d.Origin }, wipeout.GetVertices().Cast<Point3d>());
            Assert.Equal((2, "C-HATCH"), (wipeout.ColorIndex, wipeout.Layer));
        }

        [Fact]
        public void TextIsCreatedInTheCurrentStyleOrAGivenOneAndMeasuredAndReadBack()
        {
            ObjectId text = AT.SMText.smText("N 45", new Point3d(1, 1, 0), 0.5, AttachmentPoint.BaseLeft);
            // No height is passed, so the height of 0.2 comes from TEXTSIZE. The third argument
            // lands in Rotation, and the current style is used.
            Assert.Equal((0.2, new Point3d(1, 1, 0), 0.5, h.Database.Textstyle), (Read<DBText>(text).Height, Read<DBText>(text).Position, Read<DBText>(text).Rotation, Read<DBText>(text).TextStyleId));
            // With TEXTSIZE at 0, the height is asked for instead, and the typed reply of 0.35 is
            // used. TEXTSIZE is restored afterwards so later text keeps 0.2.
            AcApp.SetSystemVariable("TEXTSIZE", 0.0);
            h.Type("0.35");
            Assert.Equal(0.35, Read<DBText>(AT.SMText.smText("S", Point3d.Origin, 0, AttachmentPoint.BaseLeft)).Height);
            AcApp.SetSystemVariable("TEXTSIZE", 0.2);

            ObjectId style;
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                style = ((TextStyleTable)tr.GetObject(h.Database.TextStyleTableId, OpenMode.ForWrite)).Add(new TextStyleTableRecord { Name = "L100", TextSize = 0.1 });
                tr.Commit();
            }
            // The explicit height of 0.25 overrides the style's size of 0.1. With MiddleCenter
            // alignment, the given point becomes the AlignmentPoint.
            var label = Read<DBText>(AT.SMText.smText("LOT 7", new Point3d(5, 5, 0), 0, AttachmentPoint.MiddleCenter, style, 0.25, 0.8, 0.1));
            Assert.Equal((new Point3d(5, 5, 0), 0.25, 0.8, 0.1, style), (label.AlignmentPoint, label.Height, label.WidthFactor, label.Oblique, label.TextStyleId));

            Assert.Equal(0.4, AT.SMText.txtLength("ABCD", new Point3d(9, 9, 0), 1, AttachmentPoint.BaseLeft, style, 0.1, 1, 0), 12);
            // The box is reported from the origin, not from the label's (5,5) placement.
            Extents3d box = AT.SMText.textBox(label.ObjectId);
            Assert.Equal((Point3d.Origin, new Point3d(1, 0.25, 0)), (box.MinPoint, box.MaxPoint));
            // Only the three texts created above exist, so measuring with txtLength and textBox
            // left no extra text entity.
            Assert.Equal(3, Space<DBText>().Length);

            Assert.Equal("LOT 7", AT.SMText.smGetTxt(label.ObjectId));
            // The \P paragraph break becomes a space and the font-switch braces are stripped when
            // the text is read back.
            ObjectId mtext = AT.SMText.smMText("Pipe\\P{\\fArial;RCP}", new Point3d(2, 2, 0), 0, AttachmentPoint.MiddleCenter);
            Assert.Equal((0.2, AttachmentPoint.MiddleCenter), (Read<MText>(mtext).TextHeight, Read<MText>(mtext).Attachment));
            Assert.Equal("Pipe RCP", AT.SMText.smGetTxt(mtext));

            var dim = new AlignedDimension(Point3d.Origin, new Point3d(12.5, 0, 0), new Point3d(0, 2, 0), "", ObjectId.Null) { Dimdec = 2, Suffix = "'" };
            // An empty override reads back as the measurement, 12.5 with two decimals and the "'"
            // suffix. In the next case, "<>" in "L=<>" is replaced by that same value.
            Assert.Equal("12.50'", AT.SMText.smGetTxt(Add(dim)));
            Assert.Equal("L=12.50'", AT.SMText.smGetTxt(Add(new AlignedDimension(Point3d.Origin, new Point3d(12.5, 0, 0), Point3d.Origin, "L=<>", ObjectId.Null) { Dimdec = 2, Suffix = "'" })));
            Assert.Equal("10", AT.SMText.smGetTxt(Add(new AlignedDimension(Point3d.Origin, new Point3d(10, 0, 0), Point3d.Origin, "", ObjectId.Null) { Dimdec = 0, Dimzin = 8 })));
            Assert.Equal(3 * 0.87 / 10, AT.SMText.smTxtArcAng(10, "ABC", style, 1, 1, 0, 0), 12);
            // The match ignores case, so both "Lot" and "LOT" are replaced.
            Assert.Equal("Parcel 7 of Parcel 8", AT.SMText.smTxtRpl("Lot 7 of LOT 8", "Lot", "Parcel"));
        }

        [Fact]
        public void GroupsAreNamedOrAnonymousAndErasingAMemberOrItsTextTakesTheMaskGroupAway()
        {
            ObjectId a = Square(1), b = Square(2), c = Square(3);
            ObjectId mask1 = AT.SMGroup.smGroup("MASK1", "labels", new ObjectIdCollection(new[] { a }));
            // Asking again for an existing name returns the same group and adds b to it, so MASK1
            // ends with members a and b.
            Assert.Equal(mask1, AT.SMGroup.smGroup("MASK1", "labels", new ObjectIdCollection(new[] { b })));
            // "*" makes an anonymous group, which the drawing names *A1.
            ObjectId anonymous = AT.SMGroup.smGroup("*", "mask", new ObjectIdCollection(new[] { c }));
            Assert.Equal(("MASK1", "labels"), (Read<Group>(mask1).Name, Read<Group>(mask1).Description));
            Assert.Equal(new[] { a, b }, Read<Group>(mask1).GetAllEntityIds());
            Assert.Equal("*A1", Read<Group>(anonymous).Name);
            // A name containing ":" is refused with ObjectId.Null.
            Assert.Equal(ObjectId.Null, AT.SMGroup.smGroup("MASK:2", "", new ObjectIdCollection(new[] { c })));

            // Erasing a grouped entity also erases its group and returns true. The unrelated
            // member a survives.
            Assert.True(AT.SMGroup.smEGroup(c));
            Assert.True(c.IsErased && anonymous.IsErased && !a.IsErased);
            ObjectId single = Square(4);
            // An entity in no group is still erased, but the call returns false and other groups
            // are untouched.
            Assert.False(AT.SMGroup.smEGroup(single));
            Assert.True(single.IsErased && !a.IsErased && !mask1.IsErased);

            ObjectId text = Add(new DBText { TextString = "LOT 1" });
            ObjectId wipeout = AT.SMObjects.smWipeout(new Point3dCollection(new[] { Point3d.Origin, new Point3d(1, 0, 0), new Point3d(1, 1, 0) }), h.Database.Clayer, 7);
            ObjectId maskGroup = AT.SMGroup.smGroup("*", "", new ObjectIdCollection(new[] { text, wipeout }));
            ObjectId hatch = AT.SMObjects.smHatch(a, null, false, true, "SOLID", 1, 0, Point2d.Origin, h.Database.Clayer, 157);
            ObjectId lone = AT.SMGroup.smGroup("*", "", new ObjectIdCollection(new[] { hatch }));
            // The group holding only the hatch is erased along with the hatch. The text and
            // wipeout group is kept while both members exist.
            Assert.True(AT.SMGroup.smEGroupMask());
            Assert.True(lone.IsErased && hatch.IsErased && !maskGroup.IsErased && !mask1.IsErased && !a.IsErased);
            AT.SMTools.Erase(text);
            // Once the text is erased, the next pass erases the now-lone wipeout and its group.
            Assert.True(AT.SMGroup.smEGroupMask());
            Assert.True(wipeout.IsErased && maskGroup.IsErased);
        }

        [Fact]
        public void XrefsAreAttachedFromDrawingFilesOnTheirLayerAndListedByPath()
        {
            string folder = Path.Combine(Path.GetTempPath(), "lorrezo-xref-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // Each drawing holds one circle whose radius is the length of its name, so each xref
            // has a single entity to count after loading.
            foreach (string name in new[] { "site", "roads", "lots" })
            {
                var db = new Database(true, true);
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(new Circle(Point3d.Origin, Vector3d.ZAxis, name.Length));
                    tr.Commit();
                }
                db.SaveAs(Path.Combine(folder, name + ".json"), DwgVersion.Current);
            }
            string site = Path.Combine(folder, "site.json");
            // The empty name lets the xref block take its name from the file, "site". Position,
            // scale 2, rotation 0.5 and layer X-SITE are checked below.
            AT.SMXref.attachXrefs(site, "", new Point3d(10, 20, 0), 2, 0.5, "X-SITE");
            // A missing file in the list produces a warning, and the remaining files are still
            // overlaid.
            AT.SMXref.overlayXrefs(new[] { Path.Combine(folder, "roads.json"), Path.Combine(folder, "lots.json"), Path.Combine(folder, "none.json") }, Point3d.Origin, 1, 0, "X-BASE");
            Assert.Contains("\nWarning: File: " + Path.Combine(folder, "none.json") + " not overlayed. ", h.Output);
            AT.SMXref.attachXrefs(Path.Combine(folder, "gone.json"), "GONE", Point3d.Origin, 1, 0, "X-SITE");
            Assert.Contains("not attached. ", h.Output);

            Assert.Equal(new[] { "site", "lots", "roads" }, AT.SMXref.GetXrefNames().Select(Path.GetFileNameWithoutExtension));
            Assert.True(AT.SMXref.GetXrefIds("site.dwg", out ObjectIdCollection siteIds));
            var siteBlock = Read<BlockTableRecord>(siteIds[0]);
            // The block keeps the full path it was attached from and holds the one circle.
            Assert.Equal(("site", site, 1), (siteBlock.Name, siteBlock.PathName, siteBlock.Cast<ObjectId>().Count()));
            Assert.False(AT.SMXref.GetXrefIds("airport", out ObjectIdCollection noIds));
            BlockReference insert = Space<BlockReference>().Single(r => r.BlockTableRecord == siteIds[0]);
            Assert.Equal((new Point3d(10, 20, 0), 2.0, 0.5, "X-SITE"), (insert.Position, insert.ScaleFactors.X, insert.Rotation, insert.Layer));
            Assert.Equal("XREF_Layer", Read<LayerTableRecord>(AT.SMLists.GetLayerId("X-SITE")).Description);

            ObjectIdCollection xrefs = AT.SMXref.GetXrefIds();
            // The filter runs under an open transaction. It keeps the two xref blocks and drops
            // the current space record.
            using (h.Database.TransactionManager.StartTransaction())
                Assert.Equal(2, AT.SMXref.filterXrefIds(new ObjectIdCollection(new[] { xrefs[0], xrefs[1], h.Database.CurrentSpaceId })).Count);
            // The typed handle answers the selection prompt, so the callback receives the block
            // record behind that insert.
            h.Type(insert.Handle.ToString());
            string picked = null;
            AT.SMXref.processXrefs("\nSelect xrefs: ", btr => picked = btr.Name);
            Assert.Equal("site", picked);

            // Unloading empties the block's contents, and reloading brings back its single circle.
            AT.SMXref.unloadXrefs(new ObjectIdCollection(new[] { siteIds[0] }));
            Assert.Empty(Read<BlockTableRecord>(siteIds[0]).Cast<ObjectId>());
            AT.SMXref.reloadXrefs(new ObjectIdCollection(new[] { siteIds[0] }));
            Assert.Single(Read<BlockTableRecord>(siteIds[0]).Cast<ObjectId>());
            // The second xref is bound, and site is then detached. That erases its block and
            // insert and leaves one name in the xref list.
            AT.SMXref.bindXrefs(new ObjectIdCollection(new[] { xrefs[1] }));
            AT.SMXref.detachXref(siteBlock);
            Assert.True(siteIds[0].IsErased && insert.IsErased);
            Assert.Single(AT.SMXref.GetXrefNames());
        }
    }
}
