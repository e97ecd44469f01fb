/*
 * Calls LISP functions and commands through the Lisp, Open and Host members inherited from
 * CivilDrawingTests. Each test then checks the returned text, the Civil 3D objects that changed
 * and the host's output. Point 7 is the one the assertions treat as existing and 99 the one
 * treated as absent, so each call returns T on success and nil on failure.
 */
using Autodesk.Civil;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Autodesk.Civil.Settings;
using Xunit;

namespace LorreZo.Tests
{
    public class CivilSettingsTests : CivilDrawingTests
    {
        [Fact]
        public void PointLocationSetsAndGetsTheLabelOfANumberedPoint()
        {
            Assert.Equal("T", Lisp("(smSetPointLocation 7 12.5 22.0)"));
            Assert.Equal("(12.5 22.0 0.0)", Lisp("(smGetPointLocation 7)"));
            // Setting an unknown point returns nil rather than throwing, and the error line
            // asserted below is the only other trace of the failure.
            Assert.Equal("nil", Lisp("(smSetPointLocation 99 1.0 2.0)"));
            Assert.Equal("nil", Lisp("(smGetPointLocation 99)"));
            Assert.Contains("Error: Point number 99 not found.", Host.Output);
        }

        [Fact]
        public void ApplyDescKeysGivesThePointTheMatchingKeysDescriptionAndLayer()
        {
            Assert.Equal("T", Lisp("(smApplyDescKeys 7)"));
            Assert.Equal("Manhole 450", Open<CogoPoint>("7").FullDescription);
            Assert.Equal("V-MH", Open<CogoPoint>("7").Layer);
            Assert.Equal("nil", Lisp("(smApplyDescKeys 99)"));
        }

        [Fact]
        public void OffsetAbbreviationsAreLtRtUntilSet()
        {
            Assert.Equal("(\"LT\" \"RT\")", Lisp("(smOffAbbGet)"));
            Assert.Equal("T", Lisp("(smOffAbbSet \"L\" \"R\")"));
            Assert.Equal("(\"L\" \"R\")", Lisp("(smOffAbbGet)"));
            Assert.Equal("nil", Lisp("(smOffAbbSet \"L\")"));
        }

        [Fact]
        public void PipeLayerSettingIsPrintedAndSetToGPipeCoolWithASuffix()
        {
            Assert.Contains("Pipe Layer Name : C-STRM-PIPE", Host.Command("SM_LAYPIPEGET"));
            Assert.Contains("Pipe Layer Name : G-PIPE-COOL", Host.Command("SM_LAYPIPESET"));
            // Reads the pipe object-layer setting straight from the Civil document settings, so
            // the stored value is checked and not just the command's printout.
            SettingsObjectLayer pipe = CivilDocument.GetCivilDocument(Host.Database).Settings.DrawingSettings.ObjectLayerSettings.GetObjectLayerSetting(SettingsObjectLayerType.Pipe);
            // The layer name, the suffix modifier "-*" and the locked flag are compared as one
            // tuple, so a mismatch shows all four values at once.
            Assert.Equal(("G-PIPE-COOL", ObjectLayerModifierType.Suffix, "-*", true), (pipe.LayerName, pipe.Modifier, pipe.ModifierValue, pipe.Locked));
            Assert.Contains("Pipe Layer Name : G-PIPE-COOL", Host.Command("SM_LAYPIPEGET"));
        }
    }
}
