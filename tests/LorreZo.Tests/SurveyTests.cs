// Survey jobs (008): the Toolspace survey tab through acedCmd and AECCSURVEY, and survey points found in the
// drawing's survey projects, on a drawing saved with its projects and opened again (projects closed).
using System.IO;
using Autodesk.AECC.Interop.Survey;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;

namespace LorreZo.Tests
{
    /// <summary>
    /// Checks the survey LISP commands: the Toolspace survey-tab toggle, and looking up survey
    /// points by number on a drawing that was saved and then reopened. The lookup test builds two
    /// survey projects with control and non-control points in one host, saves the drawing, and
    /// queries it in a second host. Results are checked through the LISP return strings, and errors
    /// through the host's output.
    /// </summary>
    public class SurveyTests
    {
        [Fact]
        public void ToolspaceToggleShowsAndHidesTheSurveyTab()
        {
            var host = new Host();
            // A new host starts with the survey tab hidden, and the toggle itself returns nil.
            Assert.Equal("nil", host.Lisp("(smToolspaceSurvey)"));
            Assert.Equal("nil", host.Lisp("(smToolspaceToggle)"));
            Assert.Equal("T", host.Lisp("(smToolspaceSurvey)"));
            host.Lisp("(smToolspaceToggle)");
            Assert.Equal("nil", host.Lisp("(smToolspaceSurvey)"));
        }

        [Fact]
        public void SurveyPointIsFoundByNumberAmongTheControlAndNonControlPointsOfEachProject()
        {
            var first = new Host();
            using (Transaction tr = first.Database.TransactionManager.StartTransaction())
            {
                var site = new AeccSurveyProject { Name = "Site" };
                var lots = new AeccSurveyProject { Name = "Lots" };
                // The projects are opened so that networks and points can be added to them.
                site.Open();
                lots.Open();
                AeccSurveyNetwork control = site.Networks.Add("Control");
                control.ControlPoints.Add(1);
                control.NonControlPoints.Add(101);
                // Point 201 sits in the second project, so the lookup has to look past the first
                // one.
                lots.Networks.Add("Lots").NonControlPoints.Add(201);
                first.Database.AddDBObject(site);
                first.Database.AddDBObject(lots);
                tr.Commit();
            }
            first.Command("SAVE");

            // The second host opens the saved file, so points are found from the stored projects
            // and not from the objects above.
            var host = new Host(drawing: first.Database.Filename);
            Assert.StartsWith("#<VLA-OBJECT IAeccSurveyControlPoint ", host.Lisp("(smGetSurvPtObj 1)"));
            Assert.StartsWith("#<VLA-OBJECT IAeccSurveyNonControlPoint ", host.Lisp("(smGetSurvPtObj 101)"));
            Assert.StartsWith("#<VLA-OBJECT IAeccSurveyNonControlPoint ", host.Lisp("(smGetSurvPtObj 201)"));
            Assert.Equal("nil", host.Lisp("(smGetSurvPtObj 999)"));
            // A real number is refused even when its value is whole.
            Assert.Equal("nil", host.Lisp("(smGetSurvPtObj 1.0)"));
            Assert.Contains("Invalid argument. not integer.", host.Output);
            // Removes the drawing written by SAVE.
            File.Delete(first.Database.Filename);
        }
    }
}
