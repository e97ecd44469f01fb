// The ACAD tools' dialogs (004 SetupMainForm, SetupTextStylesForm) opened as windows and worked through their own
// controls, and the working settings a command keeps (004 SMSetup.SMGetVar) on drawings built in the test.
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Xunit;
using AT = VellaVo.ACADTools;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace LorreZo.Tests
{
    public class ACADToolsDialogTests
    {
        /// <summary>
        /// The constructor sets the private static _templatePath field of SMDefaults to an empty
        /// string through reflection. xUnit builds a new instance for every test, so each test
        /// starts with that field set the same way rather than with a value left by an earlier
        /// test. If the field is renamed, GetField returns null and the test fails at SetValue.
        /// </summary>
        public ACADToolsDialogTests() =>
            typeof(AT.SMDefaults).GetField("_templatePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");

        /// <summary>Works the next window of type T through its controls once it is shown.</summary>
        private static void WhenShown<T>(Action<T> work) where T : Form
        {
            // The handler starts as null so that the lambda can refer to its own variable and
            // unhook itself.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Only a visible form counts, so a form that is built but not yet shown is passed
                // over. The search repeats on every idle tick until such a form appears.
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                // The handler unhooks itself before running work. That way work runs at most once,
                // even if it opens another window whose message loop raises Idle again while the
                // same form is still open.
                Application.Idle -= idle;
                work(form);
            };
            // The handler has to be hooked before the code that opens the window runs, because the
            // test body only goes on once that code returns.
            Application.Idle += idle;
        }

        /// <summary>
        /// Find with searchAllChildren set to true also looks inside nested containers. Single
        /// throws when the name matches no control or more than one, so a renamed control fails the
        /// test at once.
        /// </summary>
        private static T Control<T>(Form form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        /// <summary>
        /// Returns only the values, without their type codes, of the Xrecord stored under key in
        /// the "RAC_DWG_Values" dictionary of the active drawing's named objects dictionary. GetAt
        /// throws if either entry is missing.
        /// </summary>
        private static object[] Record(string key)
        {
            using (Transaction tr = AcApp.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(AcApp.DocumentManager.MdiActiveDocument.Database.NamedObjectsDictionaryId, OpenMode.ForRead);
                var setup = (DBDictionary)tr.GetObject(nod.GetAt("RAC_DWG_Values"), OpenMode.ForRead);
                return ((Xrecord)tr.GetObject(setup.GetAt(key), OpenMode.ForRead)).Data.AsArray().Select(v => v.Value).ToArray();
            }
        }

        [Fact]
        public void ACommandKeepsTheUsersSettingsAndAFirstSetupOfAPlainDrawingAsksForItsValuesThenSetsTheScale()
        {
            var h = new Host(civil3d: false, load: false);
            // These are the user's own values. They differ from the values the command sets, so
            // the later restore can be seen.
            AcApp.SetSystemVariable("AUNITS", (short)3);
            AcApp.SetSystemVariable("ORTHOMODE", (short)1);
            AcApp.SetSystemVariable("LUNITS", (short)4);
            // This is the answer to the first setup prompt: a horizontal scale of 50 and then OK.
            // The assertions below expect it to produce the annotation scale named 1" = 50'.
            WhenShown<AT.SetupMainForm>(f =>
            {
                Control<TextBox>(f, "HorizontalScale").Text = "50";
                Control<Button>(f, "btn_OK").PerformClick();
            });
            // Building SMGetVar is the only call made between hooking the handler and the
            // assertions, so this is what opens SetupMainForm here.
            var vars = new AT.SMSetup.SMGetVar(true, true, false, "LABEL");
            Assert.Equal(("1\" = 50'", 50.0), (h.Database.Cannoscale.Name, AT.SMSetup.GetHorizontalScale(false)));
            // While the command is active, CMDECHO, AUNITS, ORTHOMODE and LUNITS hold the
            // command's working values 0, 1, 0 and 2 instead of the user's values.
            Assert.Equal(new object[] { (short)0, (short)1, (short)0, (short)2 },
                new[] { "CMDECHO", "AUNITS", "ORTHOMODE", "LUNITS" }.Select(AcApp.GetSystemVariable));
            // resetValues reports success and puts back the user's 3, 1 and 4. CMDECHO is not
            // checked afterwards.
            Assert.True(vars.resetValues());
            Assert.Equal(new object[] { (short)3, (short)1, (short)4 }, new[] { "AUNITS", "ORTHOMODE", "LUNITS" }.Select(AcApp.GetSystemVariable));
        }

        [Fact]
        public void TheTextStylesDialogWritesTheEditedStylesOnOkAndNothingOnCancel()
        {
            var h = new Host();
            AT.SMSetup.DrawingValues values = AT.SMSetup.SetDrawingValues("DEFAULT", true, true);
            // before holds the stored StyleSmall values before any dialog opens. afterCancel is
            // filled in inside the handler, between the two openings of the styles dialog.
            object[] before = Record("StyleSmall"), afterCancel = null;
            string font = null;
            bool ok = false;
            // Each WhenShown for the styles dialog is hooked just before btn_Styles is clicked.
            // Because the first handler unhooks itself, the second opening is met by the second
            // handler.
            WhenShown<AT.SetupMainForm>(main =>
            {
                WhenShown<AT.SetupTextStylesForm>(styles =>
                {
                    // Row 0 gets a new height and then loses its name, so OK fails validation. The
                    // dialog stays open with the error in lbl_error, and Cancel then closes it.
                    Control<DataGridView>(styles, "dgv_styles").Rows[0].Cells[2].Value = "0.5";
                    Control<DataGridView>(styles, "dgv_styles").Rows[0].Cells[1].Value = null;   // the name cleared
                    Control<Button>(styles, "btn_OK").PerformClick();
                    Assert.Equal("Error: Enter a Text STyle name", Control<Label>(styles, "lbl_error").Text);
                    Control<Button>(styles, "btn_Cancel").PerformClick();
                });
                Control<Button>(main, "btn_Styles").PerformClick();
                // Reading the record right after the cancelled round lets the test check that
                // Cancel wrote nothing.
                afterCancel = Record("StyleSmall");
                WhenShown<AT.SetupTextStylesForm>(styles =>
                {
                    DataGridViewRow row = Control<DataGridView>(styles, "dgv_styles").Rows[0];
                    row.Cells[2].Value = "0.12";
                    // Column 2 holds the height and column 5 the font in this grid. The first font
                    // in the combo list is kept so it can be compared with the stored record.
                    row.Cells[5].Value = font = (string)((DataGridViewComboBoxCell)row.Cells[5]).Items[0];
                    Control<Button>(styles, "btn_OK").PerformClick();
                    // OK is read inside the handler, straight after the click, while the form
                    // object is still at hand.
                    ok = styles.OK;
                });
                Control<Button>(main, "btn_Styles").PerformClick();
                Control<Button>(main, "btn_OK").PerformClick();
            });
            // DrawingSetup is the call that opens the main form, so all the handler work above
            // runs inside it. The assertions after it see the finished result.
            AT.SMSetup.DrawingSetup(values);
            Assert.Equal(before, afterCancel);
            Assert.True(ok);
            // After OK, StyleSmall holds the row's name, the chosen font and the new height of
            // 0.12. The DrawingValues object passed in reports the same height.
            Assert.Equal(new object[] { "L100", font, 0.12, 1.0, 0.0 }, Record("StyleSmall"));
            Assert.Equal(0.12, values.TextStyles[0].Height);
        }
    }
}
