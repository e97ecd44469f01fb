// The LorreZo core library (016 with 010's SMTools): GXD from the command line, then the library's calls
// on drawings built through the AutoCAD API, with the Support folder as the product's root.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace LorreZo.Tests
{
    /// <summary>
    /// Static library calls such as SMTools.SMGetDwg run right after a Host is created, so each
    /// test starts by making one, and a saved drawing is reopened by creating another Host on its
    /// file.
    /// </summary>
    public class CoreTests
    {
        /// <summary>
        /// Resolved from the folder holding LorreZo.csproj; Host passes the same folder to the
        /// command line as its support path, so the path assertions compare results against it.
        /// </summary>
        private static readonly string Support = Path.Combine(Host.Root, "Support");

        /// <summary>
        /// A unique folder under the temp path, so tests that write INI files or block drawings
        /// never see each other's files.
        /// </summary>
        private static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lorrezo-root-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Opens the object for read in its own short transaction, so a test can inspect it without
        /// keeping a transaction open.
        /// </summary>
        private static T Read<T>(ObjectId id) where T : DBObject
        {
            using (Transaction tr = id.Database.TransactionManager.StartTransaction()) return (T)tr.GetObject(id, OpenMode.ForRead);
        }

        [Fact]
        public void GxdListsTheXDataOfEachApplicationOrSaysThereIsNone()
        {
            var h = new Host();
            Line tagged, plain;
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                // Both application names must be registered before XData that names them can be
                // set on an entity.
                var apps = (RegAppTable)tr.GetObject(h.Database.RegAppTableId, OpenMode.ForWrite);
                apps.Add(new RegAppTableRecord { Name = "LorreZo_LinkedTable" });
                apps.Add(new RegAppTableRecord { Name = "SM_DATA" });
                var ms = (BlockTableRecord)tr.GetObject(h.Database.CurrentSpaceId, OpenMode.ForWrite);
                ms.AppendEntity(tagged = new Line(Point3d.Origin, new Point3d(10, 0, 0)));
                ms.AppendEntity(plain = new Line(Point3d.Origin, new Point3d(0, 10, 0)));
                // Each 1001 group starts one application's block, and GXD is expected to print all
                // four values in order with indexes 0 to 3.
                tagged.XData = new ResultBuffer(new TypedValue(1001, "LorreZo_LinkedTable"), new TypedValue(1000, "1"),
                    new TypedValue(1001, "SM_DATA"), new TypedValue(1040, 40.5));
                tr.Commit();
            }

            // GXD reads the entity's handle as the answer to its selection prompt.
            string listed = h.Command("GXD", tagged.Handle.ToString());
            Assert.Contains("\nTypedValue 0 - type: 1001, value: LorreZo_LinkedTable\nTypedValue 1 - type: 1000, value: 1" +
                "\nTypedValue 2 - type: 1001, value: SM_DATA\nTypedValue 3 - type: 1040, value: 40.5", listed);
            Assert.Contains("\nEntity does not have XData attached.", h.Command("GXD", plain.Handle.ToString()));
            // Answering ^C ends the prompt, so nothing is listed.
            Assert.DoesNotContain("TypedValue", h.Command("GXD", "^C"));
        }

        [Fact]
        public void DrawingSettingsSurviveSaveAndReopenAndAMissingKeyGivesTheDefault()
        {
            var h = new Host();
            // Before anything is set the key is absent and the supplied default, 1.0, comes back.
            Assert.Equal(1.0, SMTools.SMGetDwg("HorizScale", 1.0));
            SMTools.SMSetDwg("Template", "Civil");
            // HorizScale is written twice, and only the last value, 50.0, is found after
            // reopening.
            SMTools.SMSetDwg("HorizScale", 40.0);
            SMTools.SMSetDwg("HorizScale", 50.0);
            SMTools.SMSetDwg("LinkedTableFontSize", 10);
            SMTools.SMSetDwg("LinkedTableFormatType", true);
            SMTools.SMSetDwg("LinkedTableColumnsMinimized", false);
            // A string, a double, an int, two bools and a list of strings are stored so that each
            // can be read back as its own type.
            SMTools.SMSetDwg("Sheets", new List<string> { "Sheet1", "Pipes" });
            h.Command("SAVE");

            new Host(drawing: h.Database.Filename);
            // The lower-case key "template" finds the value stored under "Template", so keys match
            // without regard to case.
            Assert.Equal("Civil", SMTools.SMGetDwg("template", "Default"));
            Assert.Equal(50.0, SMTools.SMGetDwg("HorizScale", 1.0));
            Assert.Equal(10, SMTools.SMGetDwg("LinkedTableFontSize", 8));
            Assert.True(SMTools.SMGetDwg("LinkedTableFormatType", false));
            Assert.False(SMTools.SMGetDwg("LinkedTableColumnsMinimized", true));
            Assert.Equal(new[] { "Sheet1", "Pipes" }, SMTools.SMGetDwg("Sheets", new List<string>()));
            // Keys never written return their defaults.
            Assert.Equal("Feet", SMTools.SMGetDwg("UnitType", "Feet"));
            Assert.Equal(new[] { "none" }, SMTools.SMGetDwg("Ranges", new List<string> { "none" }));
            // A default of another type than the stored string returns the default 7 instead of
            // "Civil".
            Assert.Equal(7, SMTools.SMGetDwg("Template", 7));
        }

        [Fact]
        public void UserSettingsLiveInTheLorreZoProfileAndAValueOutsideTheValidOnesGivesWayToTheDefault()
        {
            new Host();
            // A new key per run keeps values left in the user profile by earlier runs from
            // changing the result.
            string key = "Units" + Guid.NewGuid().ToString("N");
            Assert.Equal("Feet", SMTools.SMGetEnv(key, "Feet"));
            // After the first read, the LorreZo fixed profile exists as a subsection of the global
            // user configuration.
            Assert.True(AcApp.UserConfigurationManager.OpenGlobalSection().ContainsSubsection(@"FixedProfiles\LorreZo"));
            // SMSetEnv takes a comma-separated list of valid values and returns the value in
            // force: the stored one when it is in the list, otherwise the default.
            Assert.Equal("Feet", SMTools.SMSetEnv(key, "Feet", "Feet,Meters"));
            SMTools.RegistryGlobal(SMDefaults.SMProfKeyName).WriteProperty(key, "Meters");
            Assert.Equal("Meters", SMTools.SMSetEnv(key, "Feet", "Feet,Meters"));
            Assert.Equal("Meters", SMTools.SMGetEnv(key, "Feet"));
            // Yards is not in "Feet,Meters", so SMSetEnv falls back to Feet, and the next read,
            // whose default is Meters, shows that Feet was written back.
            SMTools.RegistryGlobal(SMDefaults.SMProfKeyName).WriteProperty(key, "Yards");
            Assert.Equal("Feet", SMTools.SMSetEnv(key, "Feet", "Feet,Meters"));
            Assert.Equal("Feet", SMTools.SMGetEnv(key, "Meters"));
        }

        [Fact]
        public void SMLayerCreatesOrUpdatesALayerWithALinetypeFromSmartLinAndMakesItCurrent()
        {
            var h = new Host();
            // Colour index 3, linetype DASHED and a false plot flag produce the layer values
            // asserted below, and the layer becomes current.
            ObjectId pipe = SMTools.SMLayer("C-PIPE", 3, "DASHED", false, "Default", "Normal", "Pipes", false);
            var layer = Read<LayerTableRecord>(pipe);
            Assert.Equal(3, layer.Color.ColorIndex);
            Assert.Equal("DASHED", Read<LinetypeTableRecord>(layer.LinetypeObjectId).Name);
            Assert.False(layer.IsPlottable);
            Assert.Equal("Pipes", layer.Description);
            Assert.Equal(pipe, h.Database.Clayer);

            // Asking for layer 0 in colour 1 still leaves the current layer with colour 7.
            SMTools.SMLayer("0", 1, "HIDDEN", true, "Default", "Normal", "", false);
            Assert.Equal(7, Read<LayerTableRecord>(h.Database.Clayer).Color.ColorIndex);
            // The name matches without regard to case, so "c-pipe" updates the existing C-PIPE
            // layer, returns its id and changes its colour to 5.
            Assert.Equal(pipe, SMTools.SMLayer("c-pipe", 5, "ZIGZAG", true, "Default", "Normal", "Storm", true));
            Assert.Equal(5, Read<LayerTableRecord>(pipe).Color.ColorIndex);
            // ZIGZAG cannot be found, so the layer gets Continuous and a message is written to the
            // output.
            Assert.Equal("Continuous", Read<LinetypeTableRecord>(Read<LayerTableRecord>(pipe).LinetypeObjectId).Name);
            Assert.Contains("\nLinetype: ZIGZAG not found. Linetype set to CONTINUOUS. ", h.Output);
            Assert.Same(AcApp.AcadApplication, SMTools.AcadApp);
        }

        [Fact]
        public void LayerNameListsAreSortedWithoutRegardToCaseAndLeaveOutFrozenOrOffLayers()
        {
            var h = new Host();
            // SMTools.GetLayerId creates each layer that is missing, which gives five layers
            // besides 0.
            foreach (string name in new[] { "b-road", "A-Pipe", "A", "C-off", "D-frozen" }) SMTools.GetLayerId(name);
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                ((LayerTableRecord)tr.GetObject(SMLists.GetLayerId("C-off"), OpenMode.ForWrite)).IsOff = true;
                ((LayerTableRecord)tr.GetObject(SMLists.GetLayerId("D-frozen"), OpenMode.ForWrite)).IsFrozen = true;
                tr.Commit();
            }
            // Case-insensitive order puts "b-road" between "A-Pipe" and "C-off"; the thawed list
            // drops the frozen layer but keeps the one that is off.
            Assert.Equal(new[] { "0", "A", "A-Pipe", "b-road", "C-off" }, SMTools.GetThawedLayerNames().Cast<string>());
            // Passing true, true also lists the frozen and off layers, while false, false leaves
            // both out.
            Assert.Equal(new[] { "0", "A", "A-Pipe", "b-road", "C-off", "D-frozen" }, SMTools.GetLayerNames(true, true).Cast<string>());
            Assert.Equal(new[] { "0", "A", "A-Pipe", "b-road" }, SMLists.GetLayerNames(false, false).Cast<string>());
            // The frozen layer is refused with these flags, and "0" is returned in its place.
            Assert.Equal("0", SMTools.ValidateLayerName("D-frozen", true, false));
            Assert.Equal("b-road", SMTools.ValidateLayerName("b-road", false, false));
        }

        [Fact]
        public void RootTemplateFolderAndTemplateFileResolveFromTheSupportFolder()
        {
            new Host();
            // The root path ends with a backslash and the template path does not; DRAWING.INI is
            // found in the Default subfolder.
            Assert.Equal(Support + @"\", SMDefaults.SMRootPath);
            Assert.Equal(Path.Combine(Support, "TEMPLATE"), SMDefaults.SMTemplatePath);
            string drawingIni = SMDefaults.SMTemplateFile("DRAWING.INI");
            Assert.Equal(Path.Combine(Support, "TEMPLATE") + @"\Default\DRAWING.INI", drawingIni);
            Assert.True(File.Exists(drawingIni));
            // The resolved file is the same after the drawing's Template setting becomes Civil.
            SMTools.SMSetDwg("Template", "Civil");
            Assert.Equal(drawingIni, SMDefaults.SMTemplateFile("DRAWING.INI"));
        }

        [Fact]
        public void TheSetupFileFallsBackToSmartIniAndABlockComesFromSymWhenTheDrawingLacksIt()
        {
            // Opening plan.json in this folder makes it the root the library resolves against, as
            // the TEMPLATE path asserted below shows.
            string root = NewFolder();
            File.Copy(Path.Combine(Support, "smart.cui"), Path.Combine(root, "smart.cui"));
            Directory.CreateDirectory(Path.Combine(root, "SYM"));
            // Builds the NORTH block drawing: a circle, a constant ARROW attribute and a SHEET
            // attribute one unit above the origin.
            var north = new Database(true, true);
            using (Transaction tr = north.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(north.CurrentSpaceId, OpenMode.ForWrite);
                ms.AppendEntity(new Circle(Point3d.Origin, Vector3d.ZAxis, 1));
                ms.AppendEntity(new AttributeDefinition { Tag = "ARROW", TextString = "N", Constant = true });
                ms.AppendEntity(new AttributeDefinition { Tag = "SHEET", TextString = "?", Position = new Point3d(0, 1, 0) });
                tr.Commit();
            }
            north.SaveAs(Path.Combine(root, "SYM", "NORTH.dwg"), DwgVersion.Current);
            var h = new Host(drawing: Path.Combine(root, "plan.json"));

            Assert.Equal(root + @"\TEMPLATE", SMDefaults.SMTemplatePath);
            // While there is no RACSETUP.INI, SMART.INI is the setup file and its
            // Program/TemplateFdlr entry replaces the default template folder.
            new IniTools.IniFile(root + @"\SMART.INI").IniWriteValue("Program", "TemplateFdlr", root + "/OLD");
            Assert.Equal(root + @"\SMART.INI", SMDefaults.SMSetFile);
            Assert.Equal(root + "/OLD", SMDefaults.SMTemplatePath);
            // Once RACSETUP.INI exists, its TemplateFdlr wins over the one in SMART.INI.
            new INITools.INIFile(root + @"\RACSETUP.INI").IniWriteValue("Program", "TemplateFdlr", root + "/NEW");
            Assert.Equal(root + "/NEW", SMDefaults.SMTemplatePath);

            // The block path is the SYM folder plus the name, without ".dwg".
            Assert.Equal(root + @"\SYM\NORTH", SMDefaults.SMBlock("NORTH"));
            // Scale 2 and the value "A-1" fill the one non-constant attribute; the constant ARROW
            // attribute gets no attribute reference, so the collection holds a single id.
            ObjectId insert = SMObjects.SMInsert("NORTH", new Point3d(100, 200, 0), 2, 0, new List<string> { "A-1" });
            var br = Read<BlockReference>(insert);
            Assert.Equal("NORTH", br.Name);
            Assert.Equal(2, br.ScaleFactors.X);
            var sheet = Read<AttributeReference>(br.AttributeCollection.Cast<ObjectId>().Single());
            Assert.Equal(("SHEET", "A-1"), (sheet.Tag, sheet.TextString));
            // SHEET sits at (0,1) in the block, so inserting at (100,200) with scale 2 places it
            // at (100,202).
            Assert.True(new Point3d(100, 202, 0).IsEqualTo(sheet.Position));
            // An empty value list leaves the attribute's default text "?".
            var unnamed = Read<BlockReference>(SMObjects.SMInsert("NORTH", Point3d.Origin, 1, 0, new List<string>()));
            Assert.Equal("?", Read<AttributeReference>(unnamed.AttributeCollection.Cast<ObjectId>().Single()).TextString);
            Assert.True(SMObjects.SMValidBlock("NORTH"));
            // Given a full path, SMBlock returns only the file name without its extension.
            Assert.Equal("NORTH", SMDefaults.SMBlock(@"C:\blocks\NORTH.dwg"));

            // An unknown block returns ObjectId.Null and writes an error instead of throwing.
            Assert.Equal(ObjectId.Null, SMObjects.SMInsert("SOUTH", Point3d.Origin, 1, 0, new List<string>()));
            Assert.Contains("\nError: Block SOUTH not found. ", h.Output);
        }

        [Fact]
        public void NumbersAndStationsAreWrittenToTheirPrecisionAndStringsSplitOnTheirDelimiters()
        {
            new Host();
            // Four decimals turn 0.1 into "0.1000"; with the middle argument 2, 150 is written as
            // "50.00".
            Assert.Equal("0.1000", SMString.SMRToS(0.1, 0, 4));
            Assert.Equal("50.00", SMString.SMRToS(150, 2, 2));
            // The third argument sets how many digits follow the plus, so 12.5 is padded to
            // 0+012.50. The second sets the decimals, so -1234.5 with 0 rounds to -12+35.
            Assert.Equal("12+34.50", SMString.SMDoSta(1234.5, 2, 2));
            Assert.Equal("0+012.50", SMString.SMDoSta(12.5, 2, 3));
            Assert.Equal("-12+35", SMString.SMDoSta(-1234.5, 0, 2));
            // A trailing delimiter yields a final empty string.
            Assert.Equal(new[] { "a", "b", "" }, SMString.SMStr2Lst("a!b!", "!"));
            Assert.Equal("a,b", SMString.SMLst2Str(new List<string> { "a", "b" }));
            // With false, the empty item and "x" become 0 and 2.7 becomes 2. With true those two
            // items are dropped and the rest are sorted into 1, 2, 3.
            Assert.Equal(new[] { 3, 1, 0, 2, 0 }, SMString.SMStr2Int("3,1,,2.7,x", ",", false));
            Assert.Equal(new[] { 1, 2, 3 }, SMString.SMStr2Int("3,1,,2.7,x", ",", true));
            // With a limit of 20, the folders between the drive and Survey are replaced by "...".
            Assert.Equal(@"C:\...\Survey\2019\data.xlsx", SMString.SMPathsFile(@"C:\Projects\Survey\2019\data.xlsx", 20));
        }

        [Fact]
        public void ValidatorsReportTheErrorTheirBitsAskForAndAnEmptyNameIsAnError()
        {
            // A true result means the input was rejected and ErrString says why; with flags 7, "0"
            // fails as not positive and nonzero, while "12" passes.
            Assert.True(SMString.SMStrInt("0", 7));
            Assert.Equal("Value must be positive and nonzero.", SMString.ErrString);
            Assert.False(SMString.SMStrInt("12", 7));
            Assert.True(SMString.SMStrInt("1.5", 0));
            Assert.True(SMString.SMStrFloat("-2.5", 4));
            Assert.Equal("Value must be positive.", SMString.ErrString);
            // An empty string passes with flags 6 but fails with flags 1, which asks for a numeric
            // value.
            Assert.False(SMString.SMStrFloat("", 6));
            Assert.True(SMString.SMStrFloat("", 1));
            Assert.Equal("Requires numeric value.", SMString.ErrString);
            Assert.True(SMString.SMStrTxt("ab1"));
            Assert.False(SMString.SMStrTxt("Feet"));
            // A blank name and a name with ":" are rejected, while a space inside a name is
            // accepted.
            Assert.True(SMString.SMStrName(" "));
            Assert.Equal("Requires at least one character.", SMString.ErrString);
            Assert.True(SMString.SMStrName("a:b"));
            Assert.False(SMString.SMStrName("Pipe 1"));
        }

        [Fact]
        public void ExcelRangesCompareColumnsByTheirPlaceAndColumnLettersCount()
        {
            // Here true means a valid range. Columns compare as Excel column numbers, AZ 52 and BA
            // 53, so BA1:AZ5 fails with the column message, and a decreasing row fails as well.
            Assert.True(SMString.SMStrExcelRange("a1:e17"));
            Assert.True(SMString.SMStrExcelRange("AZ1:BA5"));
            Assert.False(SMString.SMStrExcelRange("BA1:AZ5"));
            Assert.Equal("Second column value must be after the first column value. ", SMString.ErrString);
            Assert.False(SMString.SMStrExcelRange("A5:A1"));
            // Empty input and a range without a colon both fail, and the empty one sets the
            // example message.
            Assert.False(SMString.SMStrExcelRange(""));
            Assert.Equal("Enter a range of cells. Example: A1:E17", SMString.ErrString);
            Assert.False(SMString.SMStrExcelRange("A1E17"));
            // A range splits into column, row, column, row, and a single cell gives just its
            // column and row.
            Assert.Equal(new[] { "A", "1", "E", "17" }, SMString.SMStrExcelRangeList("A1:E17"));
            Assert.Equal(new[] { "C", "7" }, SMString.SMStrExcelRangeList("C7"));
            // Numbers convert to letters in base 26 with no zero digit: 26 is Z, 27 is AA, 52 is
            // AZ and 703 is AAA.
            Assert.Equal(new[] { "A", "Z", "AA", "AZ", "AAA" }, new[] { 1, 26, 27, 52, 703 }.Select(SMString.SMIntExcel2Let));
            // The next column name carries Z over into one more letter, so ZZ becomes AAA.
            Assert.Equal(new[] { "B", "AA", "BA", "AAA" }, new[] { "A", "Z", "AZ", "ZZ" }.Select(SMString.SMStrSeqLet));
        }

        [Fact]
        public void AnglesFollowTheViewTwistAndPointsAreTakenInThePlane()
        {
            new Host();
            Assert.Equal(Math.PI, SMMath.SMDTR(180), 12);
            Assert.Equal(90, SMMath.SMRTD(Math.PI / 2), 12);
            // Negative angles are brought into 0 to 2π, so -π/2 becomes 1.5π.
            Assert.Equal(1.5 * Math.PI, SMMath.SMNormR(-Math.PI / 2), 12);
            Assert.Equal(Math.PI / 2, SMMath.SMAATR(1.5 * Math.PI, 0), 12);
            // A negative place count rounds to hundreds, so 1234.5 gives 1200; SMFix below cuts
            // 1.239 to 1.23 rather than rounding.
            Assert.Equal(1200, SMMath.SMRound(1234.5, -2));
            Assert.Equal(1.23, SMMath.SMFix(1.239, 2), 12);
            Assert.Equal(0, SMMath.SMLATR(Math.PI), 12);
            // With VIEWTWIST at π the same kind of call returns a different angle, so SMLATR
            // follows the view twist.
            AcApp.SetSystemVariable("VIEWTWIST", Math.PI);
            Assert.Equal(Math.PI, SMMath.SMLATR(0), 12);
            // After SMGetVar, SMVT0 holds the current twist, π.
            SMTools.SMGetVar();
            Assert.Equal(Math.PI, SMTools.SMVT0, 12);

            // The polar point keeps the base point's Z of 5.
            Assert.True(new Point3d(0, 2, 5).IsEqualTo(SMPoints.PolarPoint(new Point3d(0, 0, 5), Math.PI / 2, 2)));
            // The 2D overload takes a direction point: 5 units towards (6,8) gives (3,4).
            Assert.Equal(0, new Point2d(3, 4).DistanceTo(SMPoints.PolarPoint(Point2d.Origin, new Point2d(6, 8), 5)), 12);
            // Angles run counterclockwise from +X in 0 to 2π, so (-1,-1) is 1.25π and (1,-1) is
            // 1.75π.
            Assert.Equal(1.25 * Math.PI, SMPoints.Angle(Point3d.Origin, new Point3d(-1, -1, 0)), 12);
            Assert.Equal(1.75 * Math.PI, SMPoints.Angle(Point2d.Origin, new Point2d(1, -1)), 12);
            Assert.Equal(new Point3d(1, 2, 0), SMPoints.SMXYZ2XY(new Point3d(1, 2, 3)));
        }

        [Fact]
        public void OsnapIsTurnedOffForAPickAndRestoredUnlessTheUserChangedIt()
        {
            new Host();
            // SMGetVar records OSMODE, and SMSetVar later sets it back, to 4133 here.
            SMTools.SMGetVar();
            Assert.Equal(0, SMTools.SMOsmode(0, false));
            Assert.Equal((short)0, AcApp.GetSystemVariable("OSMODE"));
            SMTools.SMSetVar();
            Assert.Equal((short)4133, AcApp.GetSystemVariable("OSMODE"));

            SMTools.SMGetVar();
            // Once OSMODE is changed to 1 after SMGetVar, SMOsmode(0, false) returns 1, while
            // passing true returns 0.
            AcApp.SetSystemVariable("OSMODE", 1);
            Assert.Equal(1, SMTools.SMOsmode(0, false));
            Assert.Equal(0, SMTools.SMOsmode(0, true));
        }

        [Fact]
        public void EntityHelpersDrawInTheCurrentSpaceAndSelectByTypeAndLayer()
        {
            var h = new Host();
            // Each helper adds to the current space and returns the new entity's id.
            ObjectId line = SMObjects.SMLine(Point3d.Origin, new Point3d(10, 0, 0));
            var verts = new Point2dCollection();
            var bulges = new DoubleCollection();
            var widths = new DoubleCollection();
            // Three vertices with zero bulges and widths; the same width collection is passed for
            // start and end widths.
            foreach (var p in new[] { new Point2d(0, 0), new Point2d(10, 0), new Point2d(10, 10) }) { verts.Add(p); bulges.Add(0); widths.Add(0); }
            // 5 is the elevation, and true closes the polyline.
            var pline = Read<Polyline>(SMObjects.SMPLine(verts, bulges, widths, widths, 5, true));
            Assert.True(pline.Closed);
            Assert.Equal(5, pline.Elevation);
            var text = Read<DBText>(SMObjects.SMText("N 45", new Point3d(1, 1, 0), 0.5, AttachmentPoint.BaseLeft));
            // Height 0.5 is passed but the text comes out 0.2, and it takes the drawing's current
            // text style.
            Assert.Equal((0.2, new Point3d(1, 1, 0), h.Database.Textstyle), (text.Height, text.Position, text.TextStyle));
            var mtext = Read<MText>(SMObjects.SMMText("Pipe\\PRCP", new Point3d(2, 2, 0), 0, AttachmentPoint.MiddleCenter));
            Assert.Equal(AttachmentPoint.MiddleCenter, mtext.Attachment);

            SMTools.SMLayer("C-TEXT", 2, "Continuous", true, "Default", "Normal", "", false);
            SMObjects.SMText("S 10", Point3d.Origin, 0, AttachmentPoint.BaseLeft);
            // Every TEXT entity, the two made above, is moved onto C-TEXT.
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in SMObjects.GetAllEntities("TEXT")) ((Entity)tr.GetObject(id, OpenMode.ForWrite)).Layer = "C-TEXT";
                tr.Commit();
            }
            // Layer filters match without regard to case, so "c-text" finds both texts and layer 0
            // finds none.
            Assert.Equal(2, SMObjects.GetAllEntities("TEXT", "c-text").Count);
            Assert.Empty(SMObjects.GetAllEntities("TEXT", "0"));
            Assert.Equal(SMLists.GetLayerId("C-TEXT"), SMObjects.GetNonErasedTableRecordId(h.Database.LayerTableId, "c-text"));

            // Moving by (0,5) and then turning a quarter turn about (0,5) takes the end point
            // (10,0) to (10,5) and then to (0,15).
            Assert.True(SMTools.SMMove(line, Point3d.Origin, new Point3d(0, 5, 0)));
            Assert.True(SMTools.SMRotate(line, new Point3d(0, 5, 0), Math.PI / 2));
            Assert.True(new Point3d(0, 15, 0).IsEqualTo(Read<Line>(line).EndPoint, new Tolerance(1e-9, 1e-9)));
            // Erasing through a collection returns true, and erasing the same id again returns
            // false.
            Assert.True(SMTools.SMErase(new ObjectIdCollection(new[] { line })));
            Assert.Empty(SMObjects.GetAllEntities("LINE"));
            Assert.False(SMTools.SMErase(line));
        }

        [Fact]
        public void IniFilesAreReadAndWrittenAndFindFileSearchesTheSupportPath()
        {
            new Host();
            string ini = NewFolder() + @"\setup.ini";
            // IniTools.IniFile and INITools.INIFile read the same file, and writing a key a second
            // time replaces its value.
            var setup = new IniTools.IniFile(ini);
            setup.IniWriteValue("Program", "TemplateFdlr", "X");
            setup.IniWriteValue("Program", "Other", "1");
            setup.IniWriteValue("Program", "TemplateFdlr", "Y");
            // Section and key names match without regard to case.
            Assert.Equal("Y", new INITools.INIFile(ini).IniReadValue("PROGRAM", "templatefdlr"));
            Assert.Equal("1", setup.IniReadValue("Program", "Other"));
            // A missing key and a missing file both read as an empty string.
            Assert.Equal("", setup.IniReadValue("Program", "Missing"));
            Assert.Equal("", new IniTools.IniFile(ini + ".none").IniReadValue("Program", "TemplateFdlr"));

            // FindFile searches the support folder Host passes to the command line, accepts a
            // relative subpath, and throws FileNotFoundException when nothing matches.
            Assert.Equal(Path.Combine(Support, "smart.cui"), SMTools.FindFile("smart.cui"));
            Assert.Equal(Path.Combine(Support, "TEMPLATE", "SMART.LIN"), SMTools.FindFile(@"TEMPLATE\SMART.LIN"));
            Assert.Throws<FileNotFoundException>(() => SMTools.FindFile("nosuch.cui"));
        }
    }
}
