// The ACAD tools' drawing settings and drawing setup (004 SMTools, SMSetup, SMDefaults; 005 DwgVarEventArgs):
// settings kept as Xrecords in the drawing, the template's DRAWING.INI and layer.txt, on drawings built in the test.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using AT = VellaVo.ACADTools;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace LorreZo.Tests
{
    public class ACADToolsSetupTests
    {
        /// <summary>Points the ACAD tools at a template folder of the test's own ("" for the product's).</summary>
        private static string Templates(string folder)
        {
            // The field is private and static, so reflection sets it with a null target. Because
            // it is static, the setting stays in effect for later tests until it is reset to "".
            typeof(AT.SMDefaults).GetField("_templatePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, folder);
            return folder;
        }

        private static string NewTemplates(params string[] templates)
        {
            // A new GUID-named folder under the temp path is made for each call. Its template
            // subfolders are created empty.
            string dir = Path.Combine(Path.GetTempPath(), "lorrezo-templates-" + Guid.NewGuid().ToString("N"));
            foreach (string t in templates) Directory.CreateDirectory(Path.Combine(dir, t));
            return Templates(dir);
        }

        [Fact]
        public void DrawingSettingsAreXrecordsOfTheSetupDictionaryAndFiveValuesReadBackAsATextStyle()
        {
            var h = new Host();
            // With no record for the key, GetDwg returns null. The two-argument overload returns
            // the given default instead.
            Assert.Null(AT.SMTools.GetDwg("HorizScale"));
            Assert.Equal(40.0, AT.SMTools.GetDwg("HorizScale", 40.0));
            AT.SMTools.SetDwg("HorizScale", 20.0);
            AT.SMTools.SetDwg("UnitType", "Meters");
            AT.SMTools.SetDwg("CoorPrec", 3);
            AT.SMTools.SetDwg("UpdateLabels", true);
            AT.SMTools.SetDwg("Sheets", new List<string> { "A-1", "A-2" });
            AT.SMTools.SetDwg("StyleSmall", new AT.SMText.TextStyle("M25", "ROMANS", 2.5, 0.9, 15));
            // The stored UnitType ends up as "Yards". The value read back after reopening still
            // shows how the getters treat it.
            AT.SMTools.SetDwg("UnitType", "Yards");
            // Saving and reopening in a second Host shows the values are kept in the drawing file
            // itself.
            h.Command("SAVE");

            var again = new Host(drawing: h.Database.Filename);
            using (Transaction tr = again.Database.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(again.Database.NamedObjectsDictionaryId, OpenMode.ForRead);
                // Each setting is a keyed entry in the "RAC_DWG_Values" dictionary under the named
                // objects dictionary.
                Assert.True(((DBDictionary)tr.GetObject(nod.GetAt("RAC_DWG_Values"), OpenMode.ForRead)).Contains("HorizScale"));
            }
            // A lowercase key finds the value stored as "HorizScale", so the lookup ignores case.
            Assert.Equal(20.0, AT.SMTools.GetDwg("horizscale"));
            Assert.Equal(3, AT.SMTools.GetDwg("CoorPrec", 4));
            Assert.True(AT.SMTools.GetDwg("UpdateLabels", false));
            Assert.Equal(new[] { "A-1", "A-2" }, AT.SMTools.GetDwg("Sheets", new List<string>()));
            var style = (AT.SMText.TextStyle)AT.SMTools.GetDwg("StyleSmall");
            // A stored TextStyle reads back with all five of its values.
            Assert.Equal(("M25", "ROMANS", 2.5, 0.9, 15.0), (style.Name, style.Font, style.Height, style.WidthFactor, style.ObliqueAngle));

            // GetUnitType reports "Feet" although "Yards" is stored, so "Yards" is not taken as a
            // unit.
            Assert.Equal((20.0, "Feet", 3), (AT.SMSetup.GetHorizontalScale(false), AT.SMSetup.GetUnitType(), AT.SMSetup.GetCoordinatePrecision()));
            AT.SMTools.SetDwg("CoorPrec", 12);
            // A stored precision of 12 is not used; GetCoordinatePrecision returns 4.
            Assert.Equal(4, AT.SMSetup.GetCoordinatePrecision());
            // ProfileSmall was never set, and its getter returns the "M25" style stored under
            // StyleSmall.
            Assert.Equal("M25", AT.SMSetup.GetStyleProfileSmall().Name);
            Assert.Equal(("Profile Small", "ProfileSmall"), (AT.SMSetup.GetStyleProfileSmall().Description, AT.SMSetup.GetStyleProfileSmall().GetDwgName));
            // LotShadow was never set, so the getter returns "SD200" with height 0.2.
            Assert.Equal(("SD200", 0.2), (AT.SMSetup.GetStyleLotShadowed().Name, AT.SMSetup.GetStyleLotShadowed().Height));
        }

        [Fact]
        public void SetDrawingValuesWritesTheTemplatesDrawingIniIntoTheDrawingWithFourteenStyles()
        {
            new Host();
            // Passing "" puts the product's own template folder back in use.
            Templates("");
            AT.SMSetup.DrawingValues values = AT.SMSetup.SetDrawingValues("DEFAULT", true, true);

            // The styles come back in this fixed order, fourteen in all, each under its own
            // drawing key.
            Assert.Equal(new[] { "StyleSmall", "StyleMedium", "StyleLarge", "ProfileSmall", "ProfileMedium", "ProfileLarge", "StreetMain",
                "StreetSide", "LotRegular", "LotShadow", "StyleFilled", "StyleShadow", "StyleDashed", "StyleDimension" }, values.TextStyles.Select(s => s.GetDwgName));
            Assert.Equal((40.0, "Feet", "0", 4, 2, 1.0), (AT.SMSetup.GetHorizontalScale(false), AT.SMSetup.GetUnitType(), AT.SMSetup.GetBearingType(),
                AT.SMSetup.GetCoordinatePrecision(), AT.SMSetup.GetElevationPrecision(), AT.SMSetup.GetNextPointNumber()));
            // Besides the settings records, SetDrawingValues also sets LUPREC and AUPREC.
            Assert.Equal(((short)2, (short)4), ((short)AcApp.GetSystemVariable("LUPREC"), (short)AcApp.GetSystemVariable("AUPREC")));
            Assert.Equal(("L150", 0.15), (AT.SMSetup.GetStylePlanviewMedium().Name, AT.SMSetup.GetStylePlanviewMedium().Height));
            Assert.Equal(("F400", "FIL1"), (AT.SMSetup.GetStyleFilled().Name, AT.SMSetup.GetStyleFilled().Font));
            Assert.Equal(("'", 0.3048, "LorreZo"), (AT.SMSetup.GetDimPostFeet(), AT.SMSetup.GetDimFeetToMeters(), AT.SMSetup.GetDimstyleName()));
            Assert.Equal("DEFAULT", AT.SMSetup.GetCustomizationTemplate(false));
            Assert.Equal(new[] { "DEFAULT" }, AT.SMSetup.GetTemplateList());
            Assert.Equal("LorreZo default drawing template", AT.SMSetup.GetTemplateDescription("DEFAULT"));
            // A template folder without a description file gives this fixed text.
            Assert.Equal("No template description file found", AT.SMSetup.GetTemplateDescription("CIVIL"));
        }

        [Fact]
        public void ANamedTemplateIsReadAndWithoutAnyIniTheDefaultsAreWrittenToItAndUsedAlike()
        {
            new Host();
            string templates = NewTemplates("CIVIL", "DEFAULT");
            try
            {
                // This INI sets only some keys. The style section gives S1 a name, height and
                // oblique angle but no font or width.
                File.WriteAllLines(Path.Combine(templates, "CIVIL", "DRAWING.INI"), new[] { "[Drawing]", "HORIZ_S=20", "UNITTYP=Meters", "COORPREC=3",
                    "ANNOTATIVE:TYPE=1", "[Styles]", "S1:STYLE=M25", "S1:HGT=2.5", "S1:OB_ANG=15" });
                AT.SMSetup.DrawingValues civil = AT.SMSetup.SetDrawingValues("CIVIL", true, true);
                Assert.Equal((20.0, "Meters", 3, 1), (AT.SMSetup.GetHorizontalScale(false), AT.SMSetup.GetUnitType(), AT.SMSetup.GetCoordinatePrecision(), civil.AnnotativeStyles));
                AT.SMText.TextStyle small = AT.SMSetup.GetStylePlanviewSmall(), profile = AT.SMSetup.GetStyleProfileSmall();
                // S1 is the Planview Small style. It shows MONOPLEX and width 1.0, since the INI
                // gave neither.
                Assert.Equal(("M25", "MONOPLEX", 2.5, 1.0, 15.0), (small.Name, small.Font, small.Height, small.WidthFactor, small.ObliqueAngle));
                Assert.Equal(("M25", 2.5), (profile.Name, profile.Height));

                // No "SURVEY" folder exists, so the DEFAULT template is used. DEFAULT has no INI
                // either, so a DRAWING.INI is written into it.
                AT.SMSetup.DrawingValues first = AT.SMSetup.SetDrawingValues("SURVEY", true, true);
                string written = Path.Combine(templates, "DEFAULT", "DRAWING.INI");
                Assert.True(File.Exists(written));
                // The written INI has ANNOTATIVE:TYPE 0, where the CIVIL INI above set it to 1.
                Assert.Equal("0", new IniTools.IniFile(written).IniReadValue("Drawing", "ANNOTATIVE:TYPE"));
                Assert.Equal(new[] { "Planview Small", "Planview Medium", "Planview Large", "Profile Small", "Profile Medium", "Profile Large", "Street Main",
                    "Street Side", "Lot Regular", "Lot Shadow", "Filled", "Shadow", "Dashed", "Dimension" }, first.TextStyles.Select(s => s.Description));
                Assert.Equal("DEFAULT", AT.SMSetup.GetCustomizationTemplate(false));
                // The second call reads back the file the first call wrote, and gives the same
                // style names and heights.
                AT.SMSetup.DrawingValues second = AT.SMSetup.SetDrawingValues("SURVEY", true, true);
                Assert.Equal(first.TextStyles.Select(s => s.Name + s.Height), second.TextStyles.Select(s => s.Name + s.Height));
            }
            finally { Templates(""); }
        }

        [Fact]
        public void TheLayerDatabaseReadsTheFixedColumnsOfLayerTxtPastCommentsAndBlankLines()
        {
            var h = new Host();
            Templates("");
            List<AT.SMLayers.Layer> layers = new AT.SMSetup.LorreZoDrawing(h.Document).LayerDataBase;
            // Each layer becomes one row made of number, description, color index, linetype, plot
            // flag, lineweight, linetype comment and plot style.
            Assert.Equal(new[] { "1 C-TOPO-MAJR 1 CONTINUOUS True 9 Normal Normal", "2 C-TOPO-MINR 8 CONTINUOUS True 0 Normal Normal",
                "3 C-PROP-LINE 5 PHANTOM True 13 Property line Normal", "4 C-ANNO-NPLT 1 CONTINUOUS False 0 Normal Normal" },
                layers.Select(l => string.Join(" ", l.Number, l.Description, l.Color.ColorIndex, l.Linetype, l.Plot, l.Lineweight, l.LinetypeComment, l.PlotStyleName)));
            // Splitting the output on the load message gives exactly one part after it, so the
            // layer database was loaded once.
            Assert.Single(h.Output.Split(new[] { "Loading <DEFAULT> layer database: " }, StringSplitOptions.None).Skip(1));

            NewTemplates("DEFAULT");
            // A template folder without layer.txt gives an empty list and the alert checked below.
            try { Assert.Empty(new AT.SMSetup.LorreZoDrawing(h.Document).LayerDataBase); }
            finally { Templates(""); }
            Assert.Contains("[Alert] WARNING!!\nLayer database file not found.", h.Output);
        }

        [Fact]
        public void DrawingVariablesComeFromTheTemplateOnceAndTheStyleKeysKeepTheirOwnStyles()
        {
            new Host();
            Templates("");
            // The first GetDwgVar fills the settings from the template. The second keeps PointNum
            // 57, because values already in the drawing are not read from the template again.
            AT.SMSetup.GetDwgVar(false);
            AT.SMTools.SetDwg("PointNum", 57.0);
            AT.SMSetup.GetDwgVar(false);
            Assert.Equal(("DEFAULT", 57.0), (AT.SMSetup.GetCustomizationTemplate(false), AT.SMSetup.GetNextPointNumber()));

            new Host();
            var changes = new List<AT.DwgVarEventArgs>();
            AT.DwgVarEventHandler listen = (s, e) => changes.Add(e);
            // The handler is static and outlives the Host, so it is removed in finally; otherwise
            // later tests would keep adding to this list.
            AT.SMDocSetup.SMDocument.DwgVarChanged += listen;
            try
            {
                AT.SMTools.SetDwg("Template", "DEFAULT");
                AT.SMSetup.GetDwgVar(false);
                AT.SMTools.SetDwg("ProfileSmall", new AT.SMText.TextStyle("P80", "MONOPLEX", 0.08, 1, 0));
                AT.SMTools.SetDwg("LotRegular", new AT.SMText.TextStyle("LOT", "MONOPLEX", 0.3, 1, 0));
                AT.SMTools.SetDwg("LotShadow", new AT.SMText.TextStyle("LOTS", "SHADOW", 0.3, 1, 0));
                AT.SMSetup.GetDwgVar(false);
            }
            finally { AT.SMDocSetup.SMDocument.DwgVarChanged -= listen; }
            // Each of the two GetDwgVar calls raises DwgVarChanged once, and both report
            // horizontal scale 40.
            Assert.Equal(new[] { 40.0, 40.0 }, changes.Select(e => e.HorizScale));
            Assert.Equal(("Feet", 2, 4), (changes[0].UnitType, changes[0].LinearPrec, changes[0].CoorPrec));
            // Style keys set straight in the drawing are not replaced when GetDwgVar runs again.
            Assert.Equal(("P80", "LOT", "LOTS"), (AT.SMSetup.GetStyleProfileSmall().Name, AT.SMSetup.GetStyleLotRegular().Name, AT.SMSetup.GetStyleLotShadowed().Name));

            var plain = new Host(civil3d: false);
            AT.SMSetup.GetDwgVar(true);
            Assert.Equal(40.0, AT.SMSetup.GetHorizontalScale(false));
            // On a plain AutoCAD host, GetDwgVar(true) sets the annotation scale to 1" = 40',
            // which is a value of 1/40.
            Assert.Equal(("1\" = 40'", 1 / 40.0), ((string)AcApp.GetSystemVariable("CANNOSCALE"), (double)AcApp.GetSystemVariable("CANNOSCALEVALUE")));
        }

        [Fact]
        public void GetAssembliesListsEachLoadedAssemblyWithItsVersionAndTheHostIsKnownByItsModules()
        {
            var h = new Host();
            // GetAssemblies is called through LISP and prints dotted pairs of assembly file name
            // and version.
            Assert.Contains("(\"LorreZo.dll\" . \"1.0.0.0\")", h.Lisp("(GetAssemblies)"));
            Assert.Equal((true, 19.1), (AT.SMSetup.IsCivil3D(), AT.SMSetup.AutoCADVersion()));
            // The Host's constructor arguments choose the AutoCAD version and whether it is Civil
            // 3D. The default Host reports Civil 3D and 19.1.
            new Host("20.1", civil3d: false);
            Assert.Equal((false, 20.1), (AT.SMSetup.IsCivil3D(), AT.SMSetup.AutoCADVersion()));
        }
    }
}
