// Excel-linked tables (017's SMTables with 016's dialog and Excel tools) and 009's load check: the commands from
// the command line, which stop at their Excel check here (Mono gives no running Excel), then what follows that
// check through its own public calls on drawings built through the AutoCAD API; the dialog opened as SMLT opens it.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using ClosedXML.Excel;
using Xunit;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace LorreZo.Tests
{
    /// <summary>
    /// Each test that touches a drawing creates its own Host before calling SMTables, ExcelTools or
    /// the form directly.
    /// </summary>
    public class LinkedTableTests
    {
        /// <summary>
        /// Command returns only what the command wrote, so comparing for equality also shows that
        /// nothing else is printed.
        /// </summary>
        private const string ExcelNotOpen = "\nWarning! Microsoft Excel not open. Open it and restart command. ";

        [Fact]
        public void SmltAndSmltuStopAtTheExcelCheck()
        {
            var h = new Host();
            // SMLinkedTable gives the same warning as SMLT.
            Assert.Equal(ExcelNotOpen, h.Command("SMLT"));
            Assert.Equal(ExcelNotOpen, h.Command("SMLinkedTable"));
            Assert.Equal(ExcelNotOpen, h.Command("SMLTU"));
        }

        [Fact]
        public void VellaVoExcelToolsGreetOnLoadAndRefuseHostsBelowAutoCAD2010()
        {
            // A 19.1 host loads the plug-in; a 17.2 host refuses it, so Loaded is false and the
            // warning appears.
            Assert.Contains("\nInitializing - VellaVo.ExcelTools. ", new Host("19.1").Output);
            var old = new Host("17.2");
            Assert.False(old.Loaded);
            Assert.Contains("\nWarning: Cannot load SmartExcelTools.dll. This version was written for AutoCAD 2010 to 2012. ", old.Output);
        }

        [Fact]
        public void ExcelHelpersWithoutARunningExcelGiveEmptyAnswers()
        {
            new Host();
            // With no Excel instance, each helper returns an empty answer instead of throwing,
            // even for a named-range query on a path no test creates.
            Assert.False(ExcelTools.IsExcelOpen());
            Assert.Equal("", ExcelTools.GetExcelActiveFile());
            Assert.Equal("", ExcelTools.GetExcelActiveSheet());
            Assert.Equal("", ExcelTools.GetExcelActiveSelection());
            Assert.Empty(ExcelTools.GetExcelNamedRanges(Path.Combine(Path.GetTempPath(), "pipes.xlsx")));
        }

        [Fact]
        public void TableStyleLorreZoIsMadeOnceAndResetToTheDrawingScale()
        {
            var h = new Host();
            SMTools.SMSetDwg("HorizScale", 40.0);
            ObjectId id = SMTables.SMCreateTableStyle();
            Assert.Contains("LorreZo", SMLists.GetTableStyleNames().Cast<string>());
            Assert.NotEqual(ObjectId.Null, h.Database.Tablestyle);   // SMLT reads the drawing's current style next
            // Both SMTools classes write to one drawing store. SMCreateTableStyle then returns the
            // existing style with its heights still at scale 40. SMModifyTableStyle rescales it to
            // 20: text 2.0 and a 3.0 data row.
            VellaVo.ACADTools.SMTools.SetDwg("HorizScale", 20.0);   // the drawing setup's scale, in the same store
            Assert.Equal(id, SMTables.SMCreateTableStyle());
            Assert.Equal(new[] { 4.0, 4.0, 4.0, 6.0 }, Heights(id));   // text 0.1 x 40 on each row, margins 0.025 x 40

            Assert.Equal(id, SMTables.SMModifyTableStyle());
            Assert.Equal(new[] { 2.0, 2.0, 2.0, 3.0 }, Heights(id));
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                var style = (TableStyle)tr.GetObject(id, OpenMode.ForRead);
                Assert.Equal("LorreZo Table Style", style.Description);
                Assert.True(style.GridColor(GridLineType.HorizontalBottom, RowType.DataRow).IsByBlock);
            }
        }

        /// <summary>A table of the style: the text height of its title, header and data rows, then a data row laid out (text and two margins).</summary>
        private static double[] Heights(ObjectId style)
        {
            // Suppressing the title makes cell 0,0 a header cell, and suppressing the header as
            // well makes it a data cell, so one cell reads each row type's height.
            var tb = new Table { TableStyle = style };
            double title = tb.Cells[0, 0].TextHeight.Value;
            tb.IsTitleSuppressed = true;
            double header = tb.Cells[0, 0].TextHeight.Value;
            tb.IsHeaderSuppressed = true;
            double data = tb.Cells[0, 0].TextHeight.Value;
            // Layout adds the style's top and bottom margins, so the first row's height is the
            // text height plus both margins.
            tb.GenerateLayout();
            return new[] { title, header, data, tb.Rows[0].Height };
        }

        [Fact]
        public void FontSizeLookUpGivesATextHeightForEachExcelSizeFrom8To100()
        {
            // Keys run from 8 to 100 inclusive, which is 93 entries; sizes 9 and 10 share one
            // height.
            var sizes = SMTables.SMFontSizeLookUp();
            Assert.Equal(93, sizes.Count);
            Assert.Equal(0.06944444, sizes[8]);
            Assert.Equal(sizes[9], sizes[10]);
            Assert.Equal(0.11111111, sizes[11]);
            Assert.Equal(1.02777778, sizes[100]);
            Assert.False(sizes.ContainsKey(7));
        }

        [Fact]
        public void BackgroundOptionsColourTheRowsOfALinkedTable()
        {
            var h = new Host();
            ObjectId style = SMTables.SMCreateTableStyle();
            // Text in rows 1 to 5 of column A gives a five-row linked table.
            string xlsx = Workbook(ws => { for (int r = 1; r <= 5; r++) ws.Cell(r, 1).Value = "row " + r; });
            Color red = Color.FromColorIndex(ColorMethod.ByAci, 1), green = Color.FromColorIndex(ColorMethod.ByAci, 3);
            using (Transaction tr = h.Database.TransactionManager.StartTransaction())
            {
                Table tb = LinkedTable(h.Database, tr, xlsx, style);
                Assert.Equal(5, tb.Rows.Count);
                // Option "1" applies the last colour passed, red, not the Excel colour green.
                SMTables.SMSetLinkedTableBGC(0, 0, "1", tb, green, red);                                   // table style's colour
                SMTables.SMSetLinkedTableBGC(1, 0, "0", tb, null, red);                                    // Excel, no colour: none
                SMTables.SMSetLinkedTableBGC(2, 0, "0", tb, Color.FromColorIndex(ColorMethod.ByAci, 7), red); // Excel white: none
                // The cell is made green first, so option "0" has an Excel colour to keep.
                tb.Cells[3, 0].BackgroundColor = green;
                SMTables.SMSetLinkedTableBGC(3, 0, "0", tb, green, red);                                   // Excel colour kept
                // Option "2" clears the background whatever colours are passed.
                SMTables.SMSetLinkedTableBGC(4, 0, "2", tb, green, red);

                Assert.Equal(red, tb.Cells[0, 0].BackgroundColor);
                Assert.Equal(ColorMethod.None, tb.Cells[1, 0].BackgroundColor.ColorMethod);
                Assert.Equal(ColorMethod.None, tb.Cells[2, 0].BackgroundColor.ColorMethod);
                Assert.Equal(green, tb.Cells[3, 0].BackgroundColor);
                Assert.True(tb.Cells[4, 0].IsBackgroundColorNone);
            }
        }

        [Fact]
        public void TheDialogSavesItsSettingsOnOkShowsThemAgainAndCancelSavesNothing()
        {
            var h = new Host();
            // A path that does not exist, so the next dialog reports it in lb_error while still
            // showing the saved settings.
            string missing = Path.Combine(Path.GetTempPath(), "lorrezo-" + Guid.NewGuid().ToString("N") + ".xlsx");
            // Filling the sheet list, selecting Structures and enabling OK by hand gives OK what
            // it needs to save.
            bool ok = Dialog(h.Database, f =>
            {
                // what reading the workbook gives the dialog: its sheets, the OK button enabled
                Field<ArrayList>(f, "shtNames").AddRange(new[] { "Pipes", "Structures" });
                Field<ComboBox>(f, "cb_Sheets").Items.AddRange(new object[] { "Pipes", "Structures" });
                Field<ComboBox>(f, "cb_Sheets").SelectedIndex = 1;
                f.filename = missing;
                Field<RadioButton>(f, "rb_Range").Checked = true;
                Field<TextBox>(f, "tb_Range").Text = "B2:F10";
                Field<TextBox>(f, "tb_excelHeight").Text = "0.12";
                Field<TextBox>(f, "tb_scale").Text = "40";
                Field<NumericUpDown>(f, "nm_fontsize").Value = 12;
                Field<CheckBox>(f, "cb_exceltitle").Checked = false;
                Field<CheckBox>(f, "cb_columns").Checked = true;
                Field<RadioButton>(f, "rb_clrTableStyle").Checked = true;
                Field<RadioButton>(f, "rb_clrTableStyleBorder").Checked = true;
                Field<Button>(f, "btn_OK").Enabled = true;
                Field<Button>(f, "btn_OK").PerformClick();
            });
            Assert.True(ok);
            Assert.Equal(missing, SMTools.SMGetDwg("LinkedTableFilename", ""));
            Assert.Equal("Structures", SMTools.SMGetDwg("LinkedTableSheetName", ""));
            Assert.Equal("B2:F10", SMTools.SMGetDwg("LinkedTableRange", ""));
            Assert.Equal("Range", SMTools.SMGetDwg("LinkedTableType", ""));
            Assert.True(SMTools.SMGetDwg("LinkedTableFormatType", false));
            // The height text "0.12" is stored with four decimals, as "0.1200".
            Assert.Equal("0.1200", SMTools.SMGetDwg("LinkedTableExcelTextHeight", ""));
            Assert.Equal(40.0, SMTools.SMGetDwg("HorizScale", 1.0));
            Assert.Equal(12, SMTools.SMGetDwg("LinkedTableFontSize", 10));
            Assert.False(SMTools.SMGetDwg("LinkedTableExcelTitleChecked", true));
            Assert.True(SMTools.SMGetDwg("LinkedTableColumnsMinimized", false));
            // The table-style choices for background and border store "1", while the text option
            // left alone stores "0" and shows as rb_clrExcelText checked next time.
            Assert.Equal(new[] { "1", "1", "0" }, new[] { "Background", "Border", "Text" }.Select(k => SMTools.SMGetDwg("LinkedTableColor" + k, "")));
            Assert.Equal("LorreZo", SMTools.SMGetDwg("LinkedTableTableStyle", ""));

            // Cancelling after changing the scale and the format leaves the stored values as they
            // were.
            ok = Dialog(h.Database, f =>
            {
                Assert.Equal("Excel file " + missing + " not found. ", Field<Label>(f, "lb_error").Text);
                Assert.Equal("0.1200", Field<TextBox>(f, "tb_excelHeight").Text);
                Assert.Equal("40", Field<TextBox>(f, "tb_scale").Text);
                Assert.Equal(12, Field<NumericUpDown>(f, "nm_fontsize").Value);
                Assert.True(Field<RadioButton>(f, "rb_excelformat").Checked);
                Assert.False(Field<CheckBox>(f, "cb_exceltitle").Checked);
                Assert.True(Field<CheckBox>(f, "cb_columns").Checked);
                Assert.True(Field<RadioButton>(f, "rb_clrTableStyle").Checked && Field<RadioButton>(f, "rb_clrTableStyleBorder").Checked);
                Assert.True(Field<RadioButton>(f, "rb_clrExcelText").Checked);
                Field<TextBox>(f, "tb_scale").Text = "100";
                Field<RadioButton>(f, "rb_autocadformat").Checked = true;
                Field<Button>(f, "btn_cancel").PerformClick();
            });
            Assert.False(ok);
            Assert.Equal(40.0, SMTools.SMGetDwg("HorizScale", 1.0));
            Assert.True(SMTools.SMGetDwg("LinkedTableFormatType", false));

            // A typed named range that the workbook does not list makes OK write an error rather
            // than close with success; cancel then closes the form and LinkedTableType stays
            // Range.
            ok = Dialog(h.Database, f =>
            {
                Field<RadioButton>(f, "rb_NamedRange").Checked = true;
                Field<ComboBox>(f, "cb_NamedRange").Text = "Nowhere";   // typed, not one of the workbook's names
                Field<Button>(f, "btn_OK").Enabled = true;
                Field<Button>(f, "btn_OK").PerformClick();
                Assert.Equal("Error: Named Range Nowhere not found. ", Field<Label>(f, "lb_error").Text);
                Field<Button>(f, "btn_cancel").PerformClick();
            });
            Assert.False(ok);
            Assert.Equal("Range", SMTools.SMGetDwg("LinkedTableType", ""));
        }

        /// <summary>Opens the dialog as SMLT does, lets the user act once it is shown, and returns whether OK closed it.</summary>
        private static bool Dialog(Database db, Action<AutoCADTablesForm> user)
        {
            // Makes sure the LorreZo style exists before the form is given its name as the
            // default.
            SMTables.SMCreateTableStyle();
            string textStyle;
            using (Transaction tr = db.TransactionManager.StartTransaction())
                textStyle = ((TextStyleTableRecord)tr.GetObject(db.Textstyle, OpenMode.ForRead)).Name;
            // 0.1 is written with the drawing's LUPREC decimals as the form's default height text.
            using (var form = new AutoCADTablesForm(textStyle, SMString.SMRToS(0.1, 0, db.Luprec), SMTools.SMGetDwg("LinkedTableTableStyle", "LorreZo"), db))
            {
                Exception failed = null;
                // The user's actions run once the form is visible. An exception closes the form
                // and is rethrown after ShowModalDialog returns, so a failed assertion does not
                // leave a modal dialog waiting.
                form.Shown += (s, e) =>
                {
                    try { user(form); }
                    catch (Exception x) { failed = x; form.Close(); }
                };
                AcApp.ShowModalDialog(form);
                if (failed != null) throw new Xunit.Sdk.XunitException("In the dialog: " + failed);
                return form.bOK;
            }
        }

        /// <summary>
        /// Gets a field of the form by name, public or not; a misspelt name makes GetField return
        /// null, and the call then throws NullReferenceException.
        /// </summary>
        private static T Field<T>(Form form, string name) =>
            (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);

        /// <summary>A workbook with one sheet, "Pipes", filled by the caller; returns its path.</summary>
        private static string Workbook(Action<IXLWorksheet> fill)
        {
            // A unique temp name per workbook keeps tests from reading each other's files.
            string path = Path.Combine(Path.GetTempPath(), "lorrezo-" + Guid.NewGuid().ToString("N") + ".xlsx");
            using (var wb = new XLWorkbook())
            {
                fill(wb.Worksheets.Add("Pipes"));
                wb.SaveAs(path);
            }
            return path;
        }

        /// <summary>A table of that style linked to the source through a new Excel data link, laid out and added to model space.</summary>
        private static Table LinkedTable(Database db, Transaction tr, string source, ObjectId style)
        {
            // A unique name per call keeps repeated links from clashing in the drawing's data
            // links.
            var link = new DataLink { DataAdapterId = "AcExcel", Name = "Link" + Guid.NewGuid().ToString("N"), ConnectionString = source };
            ObjectId linkId = db.DataLinkManager.AddDataLink(link);
            // The new link joins the transaction so that it is committed along with the table.
            tr.AddNewlyCreatedDBObject(link, true);
            var tb = new Table { TableStyle = style };
            // After layout the table takes its rows from the linked sheet, five for the workbook
            // in the background test.
            tb.Cells[0, 0].DataLink = linkId;
            tb.GenerateLayout();
            var ms = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            ms.AppendEntity(tb);
            tr.AddNewlyCreatedDBObject(tb, true);
            return tb;
        }
    }
}
