// The ACAD tools joined to the running program (004 Initialization, SMReactors): AutoCAD's MOVE, COPY and ERASE typed at
// the command line update the company's labels and masks; and the library calls the reactor rests on (SMMasking,
// SMElevation, SMArea, SMGroup) on drawings built in the test.
using System;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using AT = VellaVo.ACADTools;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace LorreZo.Tests
{
    public class ACADToolsReactorTests
    {
        /// <summary>
        /// Each test gets a new Host, so the drawing, the output log and the drawing settings start
        /// over for every test method.
        /// </summary>
        private readonly Host h = new Host();

        /// <summary>
        /// Opens with openErased true, so tests can still read entities and groups that a command
        /// or the reactor has erased.
        /// </summary>
        private T Read<T>(ObjectId id) where T : DBObject
        {
            using (Transaction tr = h.Database.TransactionManager.StartTransaction()) return (T)tr.GetObject(id, OpenMode.ForRead, true);
        }

        /// <summary>
        /// Appends the entity to the current space and commits, so its ObjectId and Handle are
        /// valid once this returns.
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
        /// Group code 1000 is an XData string; the helpers below also use 1040 for reals, 1010 for
        /// points and 1071 for 32-bit integers.
        /// </summary>
        private static TypedValue S(string s) => new TypedValue(1000, s);

        /// <summary>
        /// XData must start with a 1001 group naming the registered application, so the app name is
        /// put first and the given values follow it in order.
        /// </summary>
        private static void XData(ObjectId id, string app, params TypedValue[] values) =>
            AT.SMEED.SetXData(id, app, new ResultBuffer(new[] { new TypedValue(1001, app) }.Concat(values).ToArray()));

        /// <summary>An insert of a label block whose attributes are one under the other.</summary>
        private ObjectId Label(string block, Point3d at, int attributes)
        {
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                var bt = (BlockTable)tr.GetObject(h.Database.BlockTableId, OpenMode.ForWrite);
                // The definition is built only the first time a block name is used. A later call
                // with the same name reuses it and ignores its own attributes count.
                if (!bt.Has(block))
                {
                    var def = new BlockTableRecord { Name = block };
                    bt.Add(def);
                    // Attribute Ti sits i units below the insertion point, so T1 is the top row.
                    // Texts returns the rows in this order, which means index 0 is T1.
                    for (int i = 1; i <= attributes; i++) def.AppendEntity(new AttributeDefinition { Tag = "T" + i, Position = new Point3d(0, -i, 0), Height = 1 });
                }
                var br = new BlockReference(at, bt[block]);
                ((BlockTableRecord)tr.GetObject(h.Database.CurrentSpaceId, OpenMode.ForWrite)).AppendEntity(br);
                // Every entity in these definitions is an AttributeDefinition, so the cast holds.
                // SetAttributeFromBlock with BlockTransform places each attribute relative to the
                // insert.
                foreach (ObjectId d in (BlockTableRecord)tr.GetObject(bt[block], OpenMode.ForRead))
                {
                    var att = new AttributeReference();
                    att.SetAttributeFromBlock((AttributeDefinition)tr.GetObject(d, OpenMode.ForRead), br.BlockTransform);
                    br.AttributeCollection.AppendAttribute(att);
                }
                tr.Commit();
                return br.ObjectId;
            }
        }

        /// <summary>
        /// Rows come back in attribute-collection order, top row first. The test assertions index
        /// into this array.
        /// </summary>
        private string[] Texts(ObjectId label) =>
            Read<BlockReference>(label).AttributeCollection.Cast<ObjectId>().Select(a => Read<AttributeReference>(a).TextString).ToArray();

        /// <summary>An elevation label's XData: offset on row 0, elevation 1 from the source at a 2% slope on row 1.</summary>
        private static TypedValue[] ElevationData(string source)
        {
            // The record holds 54 string entries, all "0" by default. The entries below overwrite
            // fixed positions, and the reader goes by position, so shifting any index changes what
            // the label reads.
            var x = Enumerable.Range(1, 54).Select(i => S("0")).ToArray();
            x[0] = S("Polyline"); x[1] = S(source); x[7] = S("5"); x[11] = new TypedValue(1040, 0.0); x[12] = S("1");
            x[15] = S("OFF "); x[16] = S("'"); x[17] = S("1"); x[18] = new TypedValue(1040, 0.0); x[21] = S("1"); x[23] = S("1");
            x[24] = S("EL "); x[25] = S(""); x[27] = S("2"); x[29] = S("1"); x[36] = S("1"); x[49] = S("2"); x[53] = new TypedValue(1040, 0.0);
            return x;
        }

        /// <summary>Arc text as the LISP side writes it: an anonymous block of its letters about the arc's center, and the label's arc data.</summary>
        private ObjectId ArcText(string text, Point3d center, double radius)
        {
            ObjectId block;
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                // A name starting with "*U" makes an anonymous block.
                var def = new BlockTableRecord { Name = "*U1" };
                ((BlockTable)tr.GetObject(h.Database.BlockTableId, OpenMode.ForWrite)).Add(def);
                for (int i = 0; i < text.Length; i++)
                {
                    // The letters are 0.04 rad apart and centred on π/4. For "CURB" (n = 4), i = 0
                    // gives π/4 + 0.06 and i = 3 gives π/4 − 0.06. Each Rotation of a − π/2 turns
                    // its letter along the arc's tangent.
                    double a = Math.PI / 4 + 0.04 * ((text.Length - 1) / 2.0 - i);
                    def.AppendEntity(new DBText { TextString = text.Substring(i, 1), Position = new Point3d(radius * Math.Cos(a), radius * Math.Sin(a), 0), Rotation = a - Math.PI / 2, Height = 2, TextStyleId = h.Database.Textstyle });
                }
                block = def.ObjectId;
                tr.Commit();
            }
            ObjectId insert = Add(new BlockReference(center, block));
            // The positional values follow the label layout the library reads back. The second
            // point is the top of the circle, center + (0, radius, 0).
            XData(insert, "LorreZo_Label", S(""), new TypedValue(1010, center + new Vector3d(radius, 0, Math.Tan(Math.PI / 8))), new TypedValue(1010, center + new Vector3d(0, radius, 0)),
                new TypedValue(1040, 1.0), new TypedValue(1071, 1), S(""), S(""), S("H"), S("3"), S(""), new TypedValue(1071, 0));
            return insert;
        }

        /// <summary>
        /// This yields a null ObjectId when no group holds the id, and it throws if more than one
        /// group does.
        /// </summary>
        private ObjectId MaskGroupOf(ObjectId id) =>
            Read<DBDictionary>(h.Database.GroupDictionaryId).Select(e => e.Value).SingleOrDefault(g => Read<Group>(g).GetAllEntityIds().Contains(id));

        [Fact]
        public void MoveCopyAndEraseAtTheCommandLineUpdateLabelsAndMasks()
        {
            // The load message in the output shows that initialization ran and the reactors are
            // hooked up before any command is issued.
            Assert.Contains("Initializing - VellaVo.ACADTools.", h.Output);
            // The source runs from z 100 at x 0 to z 110 at x 100, so it rises 0.1 per unit of X.
            ObjectId source = Add(new Polyline3d(Poly3dType.SimplePoly, new Point3dCollection(new[] { new Point3d(0, 0, 100), new Point3d(100, 0, 110) }), false));
            ObjectId elevation = Label("G-LABEL-X", new Point3d(50, 10, 0), 12);
            XData(elevation, "LorreZo_ElevationLabel", ElevationData(source.Handle.ToString()));
            ObjectId coordinate = Label("G-LABEL", new Point3d(1000, 2000, 0), 12);
            XData(coordinate, "LorreZo_CoordinateLabel", S(""));
            ObjectId grid = Label("D-GTIC-X", new Point3d(500, 0, 0), 1);
            XData(grid, "LorreZo_GridLabel", S("E"));
            ObjectId difference = Label("G-LABEL-NEX", new Point3d(1000, 2000, 0), 12);
            // The stored point is the base that the N/E difference is measured from.
            XData(difference, "LorreZo_LabelNEDifference", new TypedValue(1010, new Point3d(1000, 1990, 0)));
            ObjectId line = Add(new Line(new Point3d(0, -20, 0), new Point3d(200, -20, 0)));
            ObjectId section = Label("D-SEC", new Point3d(25, -25, 0), 1);
            XData(section, "LorreZo_CrossSectionLabel", S(line.Handle.ToString()));
            // This is a quarter arc of radius 10, so its length is 10·π/2 ≈ 15.708. The dimension
            // is tied to the arc through its handle in the XData.
            ObjectId arc = Add(new Arc(new Point3d(200, 0, 0), 10, 0, Math.PI / 2));
            ObjectId dimension = Add(new AlignedDimension(new Point3d(210, 0, 0), new Point3d(200, 10, 0), new Point3d(210, 10, 0), "", ObjectId.Null) { Dimdec = 2 });
            XData(dimension, "LorreZo_ArcDimension", S(arc.Handle.ToString()));
            var square = new Polyline();
            foreach (var p in new[] { new Point2d(300, 0), new Point2d(400, 0), new Point2d(400, 100), new Point2d(300, 100) }) square.AddVertexAt(square.NumberOfVertices, p, 0, 0, 0);
            square.Closed = true;
            ObjectId boundary = Add(square), area1 = Add(new DBText { TextString = "?", Height = 2 }), area2 = Add(new DBText { TextString = "?", Height = 2 });
            XData(boundary, "LorreZo_Area", S(area1.Handle.ToString()), S(area2.Handle.ToString()));
            ObjectId lot = Add(new DBText { TextString = "LOT 7", Position = new Point3d(600, 0, 0), Height = 2 });
            XData(lot, "LorreZo_Label", S(""));
            // The lot is masked before the move, so the move test can check that the old mask
            // group is replaced.
            AT.SMMasking.Mask(lot, false);
            ObjectId lotMask = MaskGroupOf(lot);
            ObjectId curb = ArcText("CURB", new Point3d(700, 0, 0), 50);
            AT.SMMasking.Mask(curb, false);

            // Everything is picked by handle and moved +10 in X. The arc and the polyline source
            // stay where they are, so only the labels' positions change.
            h.Command("MOVE", string.Join(" ", new[] { elevation, coordinate, grid, difference, section, dimension, boundary, lot }.Select(i => i.Handle)), "0,0", "10,0");
            // The label goes from (50,10) to (60,10). The source point at x 60 has z 106, and the
            // label sits 10 away from it. At a 2% slope that adds 10 × 0.02 = 0.2, giving EL
            // 106.20.
            Assert.Equal(new[] { "OFF 10.0'", "EL 106.20", "", "", "", "" }, Texts(elevation).Take(6));
            Assert.Equal(new[] { "N 2,000.0000", "E 1,010.0000" }, Texts(coordinate).Take(2));
            // The grid label carries "E" and now sits at x 510.
            Assert.Equal(new[] { "510.0000" }, Texts(grid));
            // The label is now at (1010,2000) and the stored base is (1000,1990), so both
            // differences are 10.
            Assert.Equal(new[] { "N 10.0000", "E 10.0000" }, Texts(difference).Take(2));
            // The label moved from x 25 to 35 along a line that starts at x 0, giving station
            // 0+35.00.
            Assert.Equal(new[] { "0+35.00" }, Texts(section));
            // The text follows the unmoved arc's length, 15.708, rounded to the dimension's two
            // decimals.
            Assert.Equal("15.71", Read<AlignedDimension>(dimension).DimensionText);
            // The square is 100 × 100 = 10,000 SF. Divided by 43,560 SF per acre, that is 0.2296,
            // which rounds to 0.23 ACRES.
            Assert.Equal(("10,000.00 SF", "0.23 ACRES"), (Read<DBText>(area1).TextString, Read<DBText>(area2).TextString));
            // Index 1 of the new group is the wipeout; the assertions expect the masked object at
            // index 0 (see the solid-mask test).
            ObjectId lotGroup = MaskGroupOf(lot), wipeout = Read<Group>(lotGroup).GetAllEntityIds()[1];
            Assert.True(lotMask.IsErased);
            // The text now starts at x 610. The corner sits 0.2 out from it, which matches a 0.10
            // offset times text height 2.
            Assert.Equal(new Point3d(609.8, -0.2, 0), Read<Wipeout>(wipeout).GetVertices()[0]);

            h.Command("COPY", lot.Handle + " " + curb.Handle, "0,0", "0,-10");
            // Copies get handles above curb, the last entity made earlier. Wipeouts are dropped,
            // so copies[0] is the copied lot and copies[1] is the copied arc text.
            ObjectId[] copies = Read<BlockTableRecord>(h.Database.CurrentSpaceId).Cast<ObjectId>().Where(i => !i.IsErased && i.Handle.Value > curb.Handle.Value && !(Read<Entity>(i) is Wipeout)).ToArray();
            // The copied lot keeps no label XData, yet it still gets its own mask 10 units lower.
            Assert.Null(Read<DBText>(copies[0]).XData);
            Assert.Equal(new Point3d(609.8, -10.2, 0), Read<Wipeout>(Read<Group>(MaskGroupOf(copies[0])).GetAllEntityIds()[1]).GetVertices()[0]);
            // Doubles are rounded to six places so the computed values compare exactly. The center
            // now reads (700,-10), following the copy.
            Assert.Equal(new object[] { "LorreZo_ArcText", "{", new Point3d(700, -10, 0), 0.785398, 51.0, "H", "3", 0, "}" },
                Read<BlockReference>(copies[1]).XData.AsArray().Select(v => v.Value is double d ? Math.Round(d, 6) : v.Value));
            h.Command("MOVE", copies[1].Handle.ToString(), "0,0", "0,-10");
            // After a second move the copied arc text still has exactly one mask with it, in a
            // group of two.
            Assert.Equal(2, Read<Group>(MaskGroupOf(copies[1])).GetAllEntityIds().Length);

            // With PICKSTYLE 0, picking the lot selects only the lot and not its whole group, so
            // the reactor is the only thing that can remove the mask.
            AcApp.SetSystemVariable("PICKSTYLE", 0);
            h.Command("ERASE", lot.Handle.ToString());
            h.Command("ERASE", boundary.Handle.ToString());
            // Erasing a masked object takes its wipeout and group with it, and erasing an area
            // boundary erases both of its area texts.
            Assert.True(wipeout.IsErased && lotGroup.IsErased && area1.IsErased && area2.IsErased);
        }

        [Fact]
        public void MaskingPutsAGroupedWipeoutAtTheUsersOffsetBehindTextAndUnmaskingTakesItAway()
        {
            // Setting this environment value changes the mask offset for later Mask calls. It is
            // reset to 0.10 at the end of the test.
            AT.SMTools.SetEnv("Anno:MaskOffset", "0.25", "");
            ObjectId text = Add(new DBText { TextString = "LOT 8", Position = new Point3d(10, 10, 0), Height = 2 });
            ObjectId note = Add(new MText { Contents = "NOTE", Location = new Point3d(0, 50, 0) });
            AT.SMMasking.Mask(text, true);
            AT.SMMasking.Mask(note, false);
            ObjectId[] group = Read<Group>(MaskGroupOf(text)).GetAllEntityIds();
            // The corners are the text's box, x 10–20 and y 10–12, grown on every side by 0.25 ×
            // height 2 = 0.5.
            Assert.Equal(new[] { new Point3d(9.5, 9.5, 0), new Point3d(20.5, 9.5, 0), new Point3d(20.5, 12.5, 0), new Point3d(9.5, 12.5, 0) },
                Read<Wipeout>(group[1]).GetVertices().Cast<Point3d>().Take(4));
            Assert.Equal("0.25", AT.SMTools.GetEnv("Anno:MaskOffset"));
            // MText gets no wipeout. It uses its own background fill instead, with scale factor 1
            // + 0.25.
            Assert.Equal((true, 1.25), (Read<MText>(note).BackgroundFill, Read<MText>(note).BackgroundScaleFactor));
            ObjectId dimension = Add(new AlignedDimension(Point3d.Origin, new Point3d(10, 0, 0), new Point3d(0, 2, 0), "", ObjectId.Null));
            AT.SMMasking.Mask(dimension, false);
            // A dimension is masked through its Dimtfill setting rather than a wipeout.
            Assert.Equal(1, Read<AlignedDimension>(dimension).Dimtfill);
            // UnMask returns true when it removed a mask; the call after this one shows it returns
            // false once nothing is left to remove.
            Assert.True(AT.SMMasking.UnMask(text) && AT.SMMasking.UnMask(note));
            Assert.True(group[1].IsErased && !text.IsErased && !Read<MText>(note).BackgroundFill);
            Assert.False(AT.SMMasking.UnMask(text));
            AT.SMTools.SetEnv("Anno:MaskOffset", "0.10", "");
        }

        [Fact]
        public void ASolidMaskLeavesNoBoundaryPolylineWhenItsTextIsMovedOrErased()
        {
            // With this drawing setting the mask is a Hatch rather than a Wipeout.
            AT.SMTools.SetDwg("AnnoMaskType", "Solid");
            ObjectId text = Add(new DBText { TextString = "LOT 9", Position = new Point3d(10, 10, 0), Height = 2 });
            AT.SMMasking.Mask(text, false);
            h.Command("MOVE", text.Handle.ToString(), "0,0", "10,0");
            // Only the live entities are listed, in current-space order. This shows the move left
            // behind no boundary polyline from the solid mask.
            ObjectId[] live = Read<BlockTableRecord>(h.Database.CurrentSpaceId).Cast<ObjectId>().Where(i => !i.IsErased).ToArray();
            Assert.Equal(new[] { Read<Group>(MaskGroupOf(text)).GetAllEntityIds()[1], text }, live);   // the text drawn over its mask
            Assert.IsType<Hatch>(Read<Entity>(live[0]));
            h.Command("ERASE", text.Handle.ToString());
            // Erasing the text takes its hatch with it, leaving current space with no live
            // entities.
            Assert.DoesNotContain(Read<BlockTableRecord>(h.Database.CurrentSpaceId).Cast<ObjectId>(), i => !i.IsErased);
        }

        [Fact]
        public void AnElevationLabelWithoutItsSourceShowsQuestionMarksAndAreaLabelsFollowTheUnits()
        {
            ObjectId label = Label("G-LABEL-X", new Point3d(50, 10, 0), 12);
            // No entity in this new drawing has this source handle.
            XData(label, "LorreZo_ElevationLabel", ElevationData("FFF0"));
            AT.SMElevation.UpdElevLbl(label, true);
            Assert.Contains("Original polyline not found in current drawing.", h.Output);
            // Rows 0–1 and 6–7 both show the offset and elevation, and every value prints as "?"
            // when the source cannot be found.
            Assert.Equal(new[] { "OFF ?'", "EL ?", "", "", "", "", "OFF ?'", "EL ?" }, Texts(label).Take(8));

            // With Meters as the unit, area labels use square meters and hectares: 50 × 50 = 2,500
            // SQ METERS, and 2,500 / 10,000 = 0.25 HECTARES.
            AT.SMTools.SetDwg("UnitType", "Meters");
            var square = new Polyline();
            foreach (var p in new[] { new Point2d(0, 0), new Point2d(50, 0), new Point2d(50, 50), new Point2d(0, 50) }) square.AddVertexAt(square.NumberOfVertices, p, 0, 0, 0);
            square.Closed = true;
            ObjectId boundary = Add(square), area1 = Add(new DBText()), area2 = Add(new DBText());
            XData(boundary, "LorreZo_Area", S(area1.Handle.ToString()), S(area2.Handle.ToString()));
            AT.SMArea.smUpdArLb(boundary);
            Assert.Equal(("2,500.00 SQ METERS", "0.25 HECTARES"), (Read<DBText>(area1).TextString, Read<DBText>(area2).TextString));
            var line = new Polyline();
            line.AddVertexAt(0, new Point2d(10, 0), 0, 0, 0);
            line.AddVertexAt(1, new Point2d(60, 50), 0, 0, 0);
            ObjectId open = Add(line);
            // An open polyline linked to area1 has no area. Moving it prints the error and leaves
            // area1 as it was.
            XData(open, "LorreZo_Area", S(area1.Handle.ToString()), S(""));
            Assert.Contains("AutoCAD cannot find area for selected object.", h.Command("MOVE", open.Handle.ToString(), "0,0", "25,4"));
            Assert.Equal("2,500.00 SQ METERS", Read<DBText>(area1).TextString);
        }
    }
}
