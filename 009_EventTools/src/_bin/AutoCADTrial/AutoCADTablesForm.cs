/*
 * Shows a dialog that collects the settings for an AutoCAD table linked to an Excel workbook, and
 * saves them in the drawing. The constructor fills the controls from values read with
 * SMTools.GetDwg. If the remembered workbook still exists, it calls dialogFilename, which reads
 * the sheet names and named ranges and unlocks the option groups. Radio-button and checkbox
 * handlers switch controls on and off, and the ck_* validators check text boxes when Enter is
 * pressed. btn_OK_Click runs the same checks again, writes every setting back with SMTools.SetDwg,
 * sets bOK and closes; the caller then reads the public filename, sheetname and bOK fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using VellaVo.ACADTools;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using System.Collections;
using System.IO;

namespace VellaVo.ExcelTools
{
    public class AutoCADTablesForm : System.Windows.Forms.Form
    {
        private GroupBox gb_imput;
        private Label lb_filename;
        private Button btn_select;
        private Button btn_OK;
        private Button btn_cancel;
        private Label lb_error;
        private GroupBox gb_text;
        private Label lb_sheet;
        private ComboBox cb_Sheets;
        private RadioButton rb_Range;
        private RadioButton rb_EntireSheet;
        private TextBox tb_Range;
        private RadioButton rb_autocadformat;
        private RadioButton rb_excelformat;
        private TextBox tb_dataHeight;
        private TextBox tb_headerHeight;
        private TextBox tb_titleHeight;
        private TextBox tb_excelHeight;
        private CheckBox cb_header;
        private CheckBox cb_title;
        private Label lb_height;
        private Label lb_style;
        private ComboBox cb_headerStyle;
        private ComboBox cb_titleStyle;
        private Label lb_excel;
        private ComboBox cb_dataStyle;
        private Label lb_data;
        private ComboBox cb_tableStyle;
        private Label lb_tableStyle;
        private GroupBox gb_format;
        private CheckBox cb_columns;
        private Button btn_help;
        private RadioButton rb_clrExcel;
        private Label lb_background;
        private RadioButton rb_clrTableStyle;
        private CheckBox cb_exceltitle;
        private CheckBox cb_excelheader;
        private Label lb_text;
        private Label lb_border;
        private RadioButton rb_clrTableStyleText;
        private RadioButton rb_clrExcelText;
        private RadioButton rb_clrTableStyleBorder;
        private RadioButton rb_clrExcelBorder;
        private Panel panel1;
        private Panel panel3;
        private Panel panel2;
        private Button btn_file;
        private TextBox tb_scale;
        private Label lb_scale;
        private Label lb_equal;
        private RadioButton rb_NamedRange;
        private ComboBox cb_NamedRange;
        /// <summary>
        /// One dialog instance is reused across Select clicks, so Filter, Title and the last chosen
        /// FileName carry over between uses.
        /// </summary>
        private OpenFileDialog ofdSelectFile = new OpenFileDialog();

        /// <summary>
        /// The drawing-stored settings take priority over the cTextStyle, cTextHeight and
        /// cTableStyle arguments, which are only handed to GetDwg as the values already held. The
        /// file, range and option controls start disabled until dialogFilename finds at least one
        /// sheet.
        /// </summary>
        public AutoCADTablesForm(string cTextStyle, string cTextHeight, string cTableStyle, Database db)
        {
            InitializeComponent();

            //initialize controls to false
            tb_Range.Enabled = false;
            // The placeholder text is cleared by rb_Range_CheckedChanged when the user picks the
            // range option.
            tb_Range.Text = example;
            rb_EntireSheet.Enabled = false;
            rb_Range.Enabled = false;
            rb_NamedRange.Enabled = false;
            cb_Sheets.Enabled = false;
            cb_NamedRange.Enabled = false;
            gb_text.Enabled = false;
            gb_format.Enabled = false;
            btn_OK.Enabled = false;

            // scale starts from the drawing's DIMSCALE and is replaced on the next lines by any
            // stored HorizScale; strScale keeps its text form for tb_scale and for ck_scale to
            // restore.
            scale = db.Dimscale;
            LPrec = db.Luprec;

            //get variables for text sizes before reading defaults
            textHeight = cTextHeight;
            double dTextSize = 0;

            //Read defaults from DWG file
            titleStyle = SMTools.GetDwg("LinkedTableTitleTextStyle", cTextStyle);
            headerStyle = SMTools.GetDwg("LinkedTableHeaderTextStyle", cTextStyle);
            dataStyle = SMTools.GetDwg("LinkedTableDataTextStyle", cTextStyle);
            tableStyle = SMTools.GetDwg("LinkedTableTableStyle", cTableStyle);
            // The casts to int and bool require the stored values to have those types. The font
            // size must also lie within nm_fontsize's range (Minimum 8, default Maximum 100), or
            // assigning Value later throws.
            fontsize = (int)SMTools.GetDwg("LinkedTableFontSize", fontsize);
            scale = SMTools.GetDwg("HorizScale", scale);
            strScale = SMString.RToS(scale, 0, 0);

            excelHeight = SMTools.GetDwg("LinkedTableExcelTextHeight", cTextHeight);
            excelHeight = SMString.RToS(Convert.ToDouble(excelHeight), 0, LPrec);
            titleHeight = SMTools.GetDwg("LinkedTableTitleTextHeight", cTextHeight);
            headerHeight = SMTools.GetDwg("LinkedTableHeaderTextHeight", cTextHeight);
            dataHeight = SMTools.GetDwg("LinkedTableDataTextHeight", cTextHeight);
            excelTitleChecked = (bool)SMTools.GetDwg("LinkedTableExcelTitleChecked", excelTitleChecked);
            excelHeaderChecked = (bool)SMTools.GetDwg("LinkedTableExcelHeaderChecked", excelHeaderChecked);

            tableType = SMTools.GetDwg("LinkedTableType", tableType);
            titleChecked = (bool)SMTools.GetDwg("LinkedTableAutoCADTitleChecked", titleChecked);
            headerChecked = (bool)SMTools.GetDwg("LinkedTableAutoCADHeaderChecked", headerChecked);
            formatType = (bool)SMTools.GetDwg("LinkedTableFormatType", formatType);
            columnMin = (bool)SMTools.GetDwg("LinkedTableColumnsMinimized", columnMin);
            colorBackground = SMTools.GetDwg("LinkedTableColorBackground", colorBackground);
            colorBorder = SMTools.GetDwg("LinkedTableColorBorder", colorBorder);
            colorText = SMTools.GetDwg("LinkedTableColorText", colorText);

            tb_excelHeight.Text = excelHeight;
            cb_excelheader.Checked = excelHeaderChecked;
            cb_exceltitle.Checked = excelTitleChecked;

            tb_scale.Text = strScale;

            // NumericUpDown holds a decimal, and the int converts implicitly.
            nm_fontsize.Value = fontsize;

            //read text styles
            String cs;
            int iTextStyles;

            //populate textstyle comboboxes with drawing textstyle names
            foreach (String ts in textStyleNames)
            {
                cs = ts;
                cb_titleStyle.Items.Add(cs);
            }

            //if titleStyle is in the list, select it.  If it isn't, select the first item in the list
            iTextStyles = textStyleNames.IndexOf(titleStyle);
            if (iTextStyles != -1)
            {
                cb_titleStyle.SelectedIndex = iTextStyles;
            }
            else
            {
                // The fallback also updates titleStyle, so that GetTextStyleSize below looks at
                // the style that is really shown.
                cb_titleStyle.SelectedIndex = 0;
                titleStyle = (string)textStyleNames[0];
            }

            //set title style text size from the chosen style
            dTextSize = SMTools.GetTextStyleSize(titleStyle);
            if (dTextSize != 0)
            {
                titleHeight = SMString.RToS(dTextSize, 0, LPrec);
            }
            else
            {
                titleHeight = SMString.RToS(Convert.ToDouble(titleHeight), 0, LPrec);
            }
            tb_titleHeight.Text = titleHeight;

            foreach (String ts in textStyleNames)
            {
                cs = ts;
                cb_headerStyle.Items.Add(cs);
            }

            //if headerStyle is in the list, select it.  If it isn't, select the first item in the list
            iTextStyles = textStyleNames.IndexOf(headerStyle);
            if (iTextStyles != -1)
            {
                cb_headerStyle.SelectedIndex = iTextStyles;
            }
            else
            {
                cb_headerStyle.SelectedIndex = 0;
                headerStyle = (string)textStyleNames[0];
            }

            //set header style text size from the chosen style
            dTextSize = SMTools.GetTextStyleSize(headerStyle);
            if (dTextSize != 0)
            {
                headerHeight = SMString.RToS(dTextSize, 0, LPrec);
            }
            else
            {
                headerHeight = SMString.RToS(Convert.ToDouble(headerHeight), 0, LPrec);
            }
            tb_headerHeight.Text = headerHeight;

            foreach (String ts in textStyleNames)
            {
                cs = ts;
                cb_dataStyle.Items.Add(cs);
            }

            //if dataStyle is in the list, select it.  If it isn't, select the first item in the list
            iTextStyles = textStyleNames.IndexOf(dataStyle);
            if (iTextStyles != -1)
            {
                cb_dataStyle.SelectedIndex = iTextStyles;
            }
            else
            {
                cb_dataStyle.SelectedIndex = 0;
                dataStyle = (string)textStyleNames[0];
            }

            //set data style text size from the chosen style
            dTextSize = SMTools.GetTextStyleSize(dataStyle);
            if (dTextSize != 0)
            {
                dataHeight = SMString.RToS(dTextSize, 0, LPrec);
            }
            else
            {
                dataHeight = SMString.RToS(Convert.ToDouble(dataHeight), 0, LPrec);
            }
            tb_dataHeight.Text = dataHeight;

            //read table styles
            foreach (String ts in tableStyleNames)
            {
                cb_tableStyle.Items.Add(ts);
            }

            //if tableStyle is in the list, select it.  If it isn't, select the first item in the list
            int iTableStyles = tableStyleNames.IndexOf(tableStyle);
            if (iTableStyles != -1)
            {
                cb_tableStyle.SelectedIndex = iTableStyles ;
            }
            else
            {
                cb_tableStyle.SelectedIndex = 0;
            }

            //set text size controls per radio buttons
            if (formatType)
            {
                rb_excelformat.Checked = true;
            }
            else
            {
                rb_autocadformat.Checked = true;
            }

            // These assignments come after the format radios, so cb_title and cb_header's handlers
            // run last and can disable the style and height boxes of an unchecked row.
            cb_title.Checked = titleChecked;
            cb_header.Checked = headerChecked;
            cb_columns.Checked = columnMin;

            //set correct colors to DWG setting
            if (colorBackground == "0")
            {
                rb_clrExcel.Checked = true;
            }
            else if (colorBackground == "1")
            {
                rb_clrTableStyle.Checked = true;
            }
            else
            {
                rb_clrExcel.Checked = true;
            }
            if (colorBorder == "0")
            {
                rb_clrExcelBorder.Checked = true;
            }
            else if (colorBorder == "1")
            {
                rb_clrTableStyleBorder.Checked = true;
            }
            else
            {
                rb_clrExcelBorder.Checked = true;
            }
            if (colorText == "0")
            {
                rb_clrExcelText.Checked = true;
            }
            else if (colorText == "1")
            {
                rb_clrTableStyleText.Checked = true;
            }
            else
            {
                rb_clrExcelText.Checked = true;
            }

            //set filename defaults for existance
            filename = SMTools.GetDwg("LinkedTableFilename", "Select a file");
            sheetname = SMTools.GetDwg("LinkedTableSheetname", "");

            if (filename == "Select a file" || filename == "")
            {
                lb_filename.Text = "Select a file";
                lb_error.Text = "";
            }
            else
            {
                // A remembered file that still exists is reopened at once, and the stored
                // sheetname is used by dialogFilename to reselect its sheet.
                if (File.Exists(filename))
                {
                    dialogFilename(filename);
                }
                else
                {
                    lb_filename.Text = "Select a file";
                    lb_error.Text = "Excel file " + filename + " not found. ";
                }
            }
        }

        /// <summary>
        /// Offers the workbook picker. It starts in the drawing's folder (DWGPREFIX) unless the
        /// current filename exists, in which case that file is preselected.
        /// </summary>
        private void btn_select_Click(object sender, EventArgs e)
        {
            ofdSelectFile.Filter = "All Excel Files (*.xls*)|*.xls*|Excel File 97-2003 Workbook (*.xls)|*.xls|Excel Workbook (*.xlsx)|*.xlsx|Excel Macro-Enabled Workbook (*.xlsm)|*.xlsm|Excel Binary Workbook (*.xlsb)|*.xlsb";
            ofdSelectFile.Title = "Select a Microsoft Excel File";
            string filePath = "";

            if (filename == "Select a file" || filename == "")
            {
                filePath = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("DWGPREFIX").ToString();
                ofdSelectFile.InitialDirectory = filePath;
            }
            else
            {
                if (File.Exists(filename))
                {
                    filePath = filename;
                    ofdSelectFile.FileName = filePath;
                }
                else
                {
                    filePath = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("DWGPREFIX").ToString();
                    ofdSelectFile.InitialDirectory = filePath;
                }
            }

            if (ofdSelectFile.ShowDialog() == DialogResult.OK)
            {
                // Clearing these before dialogFilename makes a newly picked workbook open on its
                // first sheet with an empty range box, rather than reusing the previous file's
                // choices.
                sheetname = "";
                sheetrange = "";
                dialogFilename(ofdSelectFile.FileName);
            }
        }

        /// <summary>
        /// Loads a workbook's sheet names and named ranges into the input controls. this.filename
        /// is committed only when at least one sheet is found; with no sheets, every dependent
        /// control is disabled and cleared. The parameter hides the field of the same name, so
        /// plain filename below means the argument.
        /// </summary>
        private void dialogFilename(String filename)
        {
            String file = filename;
            lb_error.Text = "Please wait! Reading Excel file. ";
            // Forces a repaint so the wait message is visible before the blocking Excel read.
            this.Update();
            shtNames.Clear();
            shtNames = ExcelTools.GetExcelSheetNames(file);
            namedRanges.Clear();
            if (shtNames.Count != 0)
            {
                gb_text.Enabled = true;
                gb_format.Enabled = true;
                rb_EntireSheet.Enabled = true;
                rb_Range.Enabled = true;
                cb_Sheets.Enabled = true;
                cb_Sheets.Items.Clear();
                cb_NamedRange.Items.Clear();

                this.filename = file;
                foreach (String shtName in shtNames)
                {
                    cb_Sheets.Items.Add(shtName);
                }
                dNamedRanges.Clear();
                // dNamedRanges maps each range name to the name of the sheet it lives on; only the
                // keys are listed, sorted, in cb_NamedRange.
                dNamedRanges = ExcelTools.GetExcelNamedRanges(filename);
                if (0 < dNamedRanges.Count)
                {
                    foreach (KeyValuePair<string, string> pair in dNamedRanges)
                    {
                        string name = pair.Key;
                        namedRanges.Add(name);
                    }
                    namedRanges.Sort();
                }
                if (namedRanges.Count != 0)
                {
                    foreach (String rngName in namedRanges)
                    {
                        cb_NamedRange.Items.Add(rngName);
                    }
                    // Selecting an item raises cb_NamedRange_SelectedIndexChanged, which moves
                    // cb_Sheets to that range's sheet. The sheet selection below runs afterwards
                    // and overrides it.
                    cb_NamedRange.SelectedIndex = 0;
                    rb_NamedRange.Enabled = true;
                    // The named-range combo is enabled only if that option was already the active
                    // one; otherwise it waits for rb_NamedRange_CheckedChanged.
                    if (rb_NamedRange.Checked)
                    {
                        cb_NamedRange.Enabled = true;
                    }
                }
                else
                {
                    rb_NamedRange.Enabled = false;
                    cb_NamedRange.Enabled = false;
                }
                String pathTxt = strFilename(filename);
                lb_filename.Text = pathTxt;
                if (sheetname != "")
                {
                    // shtNames has the same order as cb_Sheets items, so its index can be used
                    // directly. A sheetname missing from the workbook falls back to the first
                    // sheet.
                    if (shtNames.Contains(sheetname))
                    {
                        cb_Sheets.SelectedIndex = shtNames.IndexOf(sheetname);
                    }
                    else
                    {
                        cb_Sheets.SelectedIndex = 0;
                    }
                }
                else
                {
                    cb_Sheets.SelectedIndex = 0;
                }
                // sheetrange is empty after a Select click or holds Excel's active selection after
                // btn_file_Click. The Range option is then forced on, which also runs
                // rb_Range_CheckedChanged when it was not already checked.
                tb_Range.Text = sheetrange;
                rb_Range.Checked = true;
                btn_OK.Enabled = true;
                lb_error.Text = "";
            }
            else
            {
                gb_text.Enabled = false;
                gb_format.Enabled = false;
                rb_EntireSheet.Enabled = false;
                rb_Range.Enabled = false;
                rb_NamedRange.Enabled = false;
                cb_Sheets.Enabled = false;
                cb_Sheets.Items.Clear();
                cb_NamedRange.Enabled = false;
                cb_NamedRange.Items.Clear();
                lb_error.Text = "Error: No sheets found in selected Excel file. ";
                lb_filename.Text = "Select a File";
                btn_OK.Enabled = false;
            }
        }

        /// <summary>
        /// Shortens the path for lb_filename to fit the input group's width. With the designed
        /// width of 543, width is 323 and maxwidth is 323 / 6 = 53 (integer division); that budget
        /// is what SMString.PathsFile receives.
        /// </summary>
        private String strFilename(String filename)
        {
            int width;
            int maxwidth;
            width = gb_imput.Width - 220;
            maxwidth = width / 6;
            String pathTxt = SMString.PathsFile(filename, maxwidth);
            return pathTxt;
  
        }

        /// <summary>
        /// Entire-sheet mode uses only the sheet combo, so the range box and the named-range combo
        /// are disabled. Like the other radio handlers, this runs on both checking and unchecking.
        /// </summary>
        private void rb_EntireSheet_CheckedChanged(object sender, EventArgs e)
        {
            tb_Range.Enabled = false;
            cb_NamedRange.Enabled = false;
            cb_Sheets.Enabled = true;
        }

        /// <summary>
        /// Range mode needs both a sheet and a typed range.
        /// </summary>
        private void rb_Range_CheckedChanged(object sender, EventArgs e)
        {
            cb_NamedRange.Enabled = false;
            tb_Range.Enabled = true;
            cb_Sheets.Enabled = true;
            String cell = tb_Range.Text;
            // The placeholder is removed so that it is never validated as a range; a blank box is
            // focused so the user can type at once.
            if (cell == example)
            {
                tb_Range.Text = "";
                tb_Range.Focus();
            }
            else if (cell.Trim() == "")
            {
                tb_Range.Focus();
                tb_Range.SelectAll();
            }
        }

        /// <summary>
        /// A named range already determines its sheet through dNamedRanges, so the sheet combo is
        /// locked.
        /// </summary>
        private void rb_NamedRange_CheckedChanged(object sender, EventArgs e)
        {
            cb_NamedRange.Enabled = true;
            tb_Range.Enabled = false;
            cb_Sheets.Enabled = false;
        }

        /// <summary>
        /// gb_imput is anchored left and right, so its width follows the form (client widths
        /// allowed by the 583 to 800 size limits). The shortened path is rebuilt to match.
        /// </summary>
        private void AutoCADTablesForm_SizeChanged(object sender, EventArgs e)
        {
            if (filename != "" && File.Exists(filename))
            {
                String pathTxt = strFilename(filename);
                lb_filename.Text = pathTxt;
            }
        }

        /// <summary>
        /// Excel format uses one height, the font size and the Excel title and header flags; every
        /// AutoCAD per-row style control is turned off.
        /// </summary>
        private void rb_excelformat_CheckedChanged(object sender, EventArgs e)
        {
            cb_title.Enabled = false;
            cb_titleStyle.Enabled = false;
            tb_titleHeight.Enabled = false;

            cb_header.Enabled = false;
            cb_headerStyle.Enabled = false;
            tb_headerHeight.Enabled = false;

            lb_data.Enabled = false;
            cb_dataStyle.Enabled = false;
            tb_dataHeight.Enabled = false;

            tb_excelHeight.Enabled = true;
            cb_exceltitle.Enabled = true;
            cb_excelheader.Enabled = true;
            nm_fontsize.Enabled = true;
        }

        /// <summary>
        /// AutoCAD format turns the per-row controls back on. ck_style then disables any height box
        /// whose style has a fixed size, and unchecked title or header rows are disabled again
        /// last, so that they win over ck_style.
        /// </summary>
        private void rb_autocadformat_CheckedChanged(object sender, EventArgs e)
        {
            cb_title.Enabled = true;
            cb_titleStyle.Enabled = true;
            tb_titleHeight.Enabled = true;

            cb_header.Enabled = true;
            cb_headerStyle.Enabled = true;
            tb_headerHeight.Enabled = true;

            lb_data.Enabled = true;
            cb_dataStyle.Enabled = true;
            tb_dataHeight.Enabled = true;

            tb_excelHeight.Enabled = false;
            cb_exceltitle.Enabled = false;
            cb_excelheader.Enabled = false;
            nm_fontsize.Enabled = false;

            // The height arguments are the class fields, so the text boxes show the values last
            // saved, not any unsaved edits.
            ck_style(cb_titleStyle, tb_titleHeight, titleHeight);
            ck_style(cb_headerStyle, tb_headerHeight, headerHeight);
            ck_style(cb_dataStyle, tb_dataHeight, dataHeight);
            if (!cb_title.Checked)
            {
                cb_titleStyle.Enabled = false;
                tb_titleHeight.Enabled = false;
            }
            if (!cb_header.Checked)
            {
                cb_headerStyle.Enabled = false;
                tb_headerHeight.Enabled = false;
            }
        }

        /// <summary>
        /// Builds the link settings and saves them only when every check passes. The order is:
        /// decide the link type, validate the range or resolve the named range's sheet, validate
        /// the scale and heights for the chosen format, then write the common settings. Any failure
        /// leaves lb_error set and the form open; nothing is saved at all in that case.
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            bool bSuccess = true;
            int index = 0;
            double sz = 0;
            string strExcelRange = "";
            string strNamedRange = "";
            // tableType becomes "Entire", "Named" or "Range"; Range is also used when no radio is
            // checked.
            if (rb_EntireSheet.Checked == true)
            {
                tableType = "Entire";
            }
            else if (rb_NamedRange.Checked == true)
            {
                tableType = "Named";
            }
            else
            {
                tableType = "Range";
            }
            // formatType and fontsize are updated before validation but are persisted only if
            // bSuccess stays true.
            formatType = rb_excelformat.Checked;

            fontsize = (int)nm_fontsize.Value;

            //validate range parameter
            if (tableType == "Range")
            {
                strExcelRange = tb_Range.Text;
                // StrExcelRange returns true for a valid range (unlike StrFloat and StrInt, where
                // true signals bad input), and only then is the text trimmed.
                if (SMString.StrExcelRange(strExcelRange))
                {
                    strExcelRange = strExcelRange.Trim();
                }
                else
                {
                    lb_error.Text = SMString.ErrString;
                    tb_Range.Focus();
                    tb_Range.SelectAll();
                    bSuccess = false;
                }
            }
            else if (tableType == "Named")
            {
                strNamedRange = cb_NamedRange.Text;
                // The sheet comes from the named range's entry, not from cb_Sheets. It is pushed
                // into the combo so that the sheet saved below matches the range.
                if (dNamedRanges.ContainsKey(strNamedRange))
                {
                    sheetname = dNamedRanges[strNamedRange];
                }
                else
                {
                    lb_error.Text = "Error: Named Range " + strNamedRange + " not found. ";
                    cb_NamedRange.Focus();
                    bSuccess = false;
                }
                index = shtNames.IndexOf(sheetname);
                if (index != -1)
                {
                    cb_Sheets.SelectedIndex = index;
                }
            }

            //check text heights and scale
            if (bSuccess)
            {
                if (formatType)
                {
                    // The && short-circuits, so the scale is not checked when the Excel height
                    // fails. strScale holds the scale text just validated by ck_scale.
                    if (ck_excelHeight() && ck_scale())
                    {
                        SMTools.SetDwg("LinkedTableExcelTextHeight", tb_excelHeight.Text);
                        SMTools.SetDwg("LinkedTableExcelHeaderChecked", cb_excelheader.Checked);
                        SMTools.SetDwg("LinkedTableExcelTitleChecked", cb_exceltitle.Checked);
                        scale = Convert.ToDouble(strScale);
                        SMTools.SetDwg("HorizScale", scale);
                    }
                    else bSuccess = false;
                }
                else
                {
                    if (ck_scale())
                    {
                        scale = Convert.ToDouble(strScale);
                        SMTools.SetDwg("HorizScale", scale);
                    }
                    else
                    {
                        bSuccess = false;
                    }

                    // Each row is handled the same way. A style with a fixed size gives its height
                    // as sz.ToString("R"), which keeps the full double precision; otherwise the
                    // typed height must pass its ck_ validator. Heights are checked even for title
                    // or header rows that are unchecked.
                    if (bSuccess)
                    {
                        titleChecked = cb_title.Checked;
                        index = cb_titleStyle.SelectedIndex;
                        titleStyle = (string)textStyleNames[index];
                        sz = SMTools.GetTextStyleSize(titleStyle);
                        if (sz != 0)
                            titleHeight = sz.ToString("R");
                        else if (ck_titleHeight())
                            titleHeight = tb_titleHeight.Text.Trim();
                        else bSuccess = false;
                    }

                    if (bSuccess)
                    {
                        headerChecked = cb_header.Checked;
                        index = cb_headerStyle.SelectedIndex;
                        headerStyle = (string)textStyleNames[index];
                        sz = SMTools.GetTextStyleSize(headerStyle);
                        if (sz != 0)
                            headerHeight = sz.ToString("R");
                        else if (ck_headerHeight())
                            headerHeight = tb_headerHeight.Text.Trim();
                        else bSuccess = false;
                    }

                    if (bSuccess)
                    {
                        index = cb_dataStyle.SelectedIndex;
                        dataStyle = (string)textStyleNames[index];
                        sz = SMTools.GetTextStyleSize(dataStyle);
                        if (sz != 0)
                            dataHeight = sz.ToString("R");
                        else if (ck_dataHeight())
                            dataHeight = tb_dataHeight.Text.Trim();
                        else bSuccess = false;
                    }

                    // Per-row AutoCAD settings are written only after all three rows are
                    // validated, so a failure part-way leaves none of them changed.
                    if (bSuccess)
                    {

                        SMTools.SetDwg("LinkedTableAutoCADTitleChecked", titleChecked);
                        SMTools.SetDwg("LinkedTableAutoCADHeaderChecked", headerChecked);
                        SMTools.SetDwg("LinkedTableTitleTextStyle", titleStyle);
                        SMTools.SetDwg("LinkedTableHeaderTextStyle", headerStyle);
                        SMTools.SetDwg("LinkedTableDataTextStyle", dataStyle);
                        SMTools.SetDwg("LinkedTableTitleTextHeight", titleHeight);
                        SMTools.SetDwg("LinkedTableHeaderTextHeight", headerHeight);
                        SMTools.SetDwg("LinkedTableDataTextHeight", dataHeight);
                    }
                }
            }

            if (bSuccess)
            {
                SMTools.SetDwg("LinkedTableFormatType", formatType);
                SMTools.SetDwg("LinkedTableRange", strExcelRange);
                SMTools.SetDwg("LinkedTableNamedRange", strNamedRange); 
                SMTools.SetDwg("LinkedTableType", tableType);

                // Both style lookups rely on combo indexes matching tableStyleNames and shtNames,
                // which hold because the combos were filled from those lists in order.
                index = cb_tableStyle.SelectedIndex;
                tableStyle = (string)tableStyleNames[index];

                columnMin = cb_columns.Checked;
                SMTools.SetDwg("LinkedTableTableStyle", tableStyle);
                SMTools.SetDwg("LinkedTableColumnsMinimized", columnMin);
                index = cb_Sheets.SelectedIndex;
                sheetname = (string)shtNames[index];
                SMTools.SetDwg("LinkedTableSheetName", sheetname);

                // Colors are written back with the same "0"/"1" codes the constructor reads, with
                // Excel as the default.
                if (rb_clrExcel.Checked)
                {
                    SMTools.SetDwg("LinkedTableColorBackground", "0");
                }
                else if (rb_clrTableStyle.Checked)
                {
                    SMTools.SetDwg("LinkedTableColorBackground", "1");
                }
                else
                {
                    SMTools.SetDwg("LinkedTableColorBackground", "0");
                }

                if (rb_clrExcelBorder.Checked)
                {
                    SMTools.SetDwg("LinkedTableColorBorder", "0");
                }
                else if (rb_clrTableStyleBorder.Checked)
                {
                    SMTools.SetDwg("LinkedTableColorBorder", "1");
                }
                else
                {
                    SMTools.SetDwg("LinkedTableColorBorder", "0");
                }

                if (rb_clrExcelText.Checked)
                {
                    SMTools.SetDwg("LinkedTableColorText", "0");
                }
                else if (rb_clrTableStyleText.Checked)
                {
                    SMTools.SetDwg("LinkedTableColorText", "1");
                }
                else
                {
                    SMTools.SetDwg("LinkedTableColorText", "0");
                }

                SMTools.SetDwg("LinkedTableFontSize", fontsize);
                SMTools.SetDwg("LinkedTableFilename", filename);
                // bOK is the caller's signal that settings were saved. Cancel closes through its
                // DialogResult without touching it.
                bOK = true;
                Close();
            }
        }

        /// <summary>
        /// Enter in the Excel height box validates it early; other keys pass through unchanged.
        /// </summary>
        private void tb_excelHeight_KeyPress(object sender, KeyPressEventArgs e)
        {
            string strKeyChar = e.KeyChar.ToString();
            if (strKeyChar == "\r")
            {
                ck_excelHeight();
            }
        }

        /// <summary>
        /// SMString.StrFloat(str, 7) returning true means the text was rejected. Failure shows
        /// SMString.ErrString, reselects the text and disables OK. Success reformats the value with
        /// LPrec, clears the error and moves focus to OK.
        /// </summary>
        private bool ck_excelHeight()
        {
            string str = tb_excelHeight.Text;
            if (SMString.StrFloat(str, 7))
            {
                lb_error.Text = SMString.ErrString;
                tb_excelHeight.Focus();
                tb_excelHeight.SelectAll();
                btn_OK.Enabled = false;
                Console.Beep();
                return false;
            }
            else
            {
                lb_error.Text = "";
                tb_excelHeight.Text = SMString.RToS(Convert.ToDouble(str), 0, LPrec);
                btn_OK.Enabled = true;
                btn_OK.Focus();
                return true;
            }
        }

        /// <summary>
        /// Enter in the scale box runs ck_scale.
        /// </summary>
        private void tb_scale_KeyPress(object sender, KeyPressEventArgs e)
        {
            string strKeyChar = e.KeyChar.ToString();
            if (strKeyChar == "\r")
            {
                ck_scale();
            }
        }

        /// <summary>
        /// Validates the scale with SMString.StrInt(str, 7), where true again means rejected. On
        /// rejection the box is reset to the last accepted strScale. On success the text is
        /// reformatted with zero in RToS's last argument, and strScale is updated; btn_OK_Click
        /// converts that string into scale.
        /// </summary>
        private bool ck_scale()
        {
            string str = tb_scale.Text;
            if (SMString.StrInt(str, 7))
            {
                lb_error.Text = SMString.ErrString;
                tb_scale.Text = strScale;
                tb_scale.Focus();
                tb_scale.SelectAll();
                btn_OK.Enabled = false;
                Console.Beep();
                return false;
            }
            else
            {
                lb_error.Text = "";
                tb_scale.Text = SMString.RToS(Convert.ToDouble(str), 0, 0);
                strScale = tb_scale.Text;
                btn_OK.Enabled = true;
                btn_OK.Focus();
                return true;
            }
        }

        /// <summary>
        /// Enter in the title height box runs ck_titleHeight.
        /// </summary>
        private void tb_titleHeight_KeyPress(object sender, KeyPressEventArgs e)
        {
            string strKeyChar = e.KeyChar.ToString();
            if (strKeyChar == "\r")
            {
                ck_titleHeight();
            }
        }

        
        /// <summary>
        /// On success, focus moves to the header height box when the header row is checked,
        /// otherwise straight to the data box. Pressing Enter therefore walks down the active rows.
        /// </summary>
        private bool ck_titleHeight()
        {
            string str = tb_titleHeight.Text;
            if (SMString.StrFloat(str, 7))
            {
                lb_error.Text = SMString.ErrString;
                tb_titleHeight.Focus();
                tb_titleHeight.SelectAll();
                btn_OK.Enabled = false;
                Console.Beep();
                return false;
            }
            else
            {
                if (cb_header.Checked)
                {
                    lb_error.Text = "";
                    btn_OK.Enabled = true;
                    tb_titleHeight.Text = SMString.RToS(Convert.ToDouble(str), 0, LPrec);
                    tb_headerHeight.Focus();
                    tb_headerHeight.SelectAll();
                    return true;
                }
                else
                {
                    lb_error.Text = "";
                    btn_OK.Enabled = true;
                    tb_titleHeight.Text = SMString.RToS(Convert.ToDouble(str), 0, LPrec);
                    tb_dataHeight.Focus();
                    tb_dataHeight.SelectAll();
                    return true;
                }
            }
        }

        /// <summary>
        /// Enter in the header height box runs ck_headerHeight.
        /// </summary>
        private void tb_headerHeight_KeyPress(object sender, KeyPressEventArgs e)
        {
            string strKeyChar = e.KeyChar.ToString();
            if (strKeyChar == "\r")
            {
                ck_headerHeight();
            }
        }

        
        /// <summary>
        /// Same check as the title height; a valid header height passes focus on to the data height
        /// box.
        /// </summary>
        private bool ck_headerHeight()
        {
            string str = tb_headerHeight.Text;
            if (SMString.StrFloat(str, 7))
            {
                lb_error.Text = SMString.ErrString;
                tb_headerHeight.Focus();
                tb_headerHeight.SelectAll();
                btn_OK.Enabled = false;
                Console.Beep();
                return false;
            }
            else
            {
                lb_error.Text = "";
                btn_OK.Enabled = true;
                tb_headerHeight.Text = SMString.RToS(Convert.ToDouble(str), 0, LPrec);
                tb_dataHeight.Focus();
                tb_dataHeight.SelectAll();
                return true;              
            }
        }

        /// <summary>
        /// Enter in the data height box runs ck_dataHeight.
        /// </summary>
        private void tb_dataHeight_KeyPress(object sender, KeyPressEventArgs e)
        {
            string strKeyChar = e.KeyChar.ToString();
            if (strKeyChar == "\r")
            {
                ck_dataHeight();
            }
        }

        
        /// <summary>
        /// The data row is last, so a valid value sends focus to OK, as the Excel height does.
        /// </summary>
        private bool ck_dataHeight()
        {
            string str = tb_dataHeight.Text;
            if (SMString.StrFloat(str, 7))
            {
                lb_error.Text = SMString.ErrString;
                tb_dataHeight.Focus();
                tb_dataHeight.SelectAll();
                btn_OK.Enabled = false;
                Console.Beep();
                return false;
            }
            else
            {
                lb_error.Text = "";
                tb_dataHeight.Text = SMString.RToS(Convert.ToDouble(str), 0, LPrec);
                btn_OK.Enabled = true;
                btn_OK.Focus();
                return true;
            }
        }

        /// <summary>
        /// Enter in the range box runs ck_excelRange.
        /// </summary>
        private void tb_Range_KeyPress(object sender, KeyPressEventArgs e)
        {
            string strKeyChar = e.KeyChar.ToString();
            if (strKeyChar == "\r")
            {
                ck_excelRange();
            }
        }

        
        /// <summary>
        /// Range check on Enter. A valid range is not trimmed or stored here; btn_OK_Click trims
        /// and saves it.
        /// </summary>
        private bool ck_excelRange()
        {
            string str = tb_Range.Text;
            if (SMString.StrExcelRange(str))
            {
                lb_error.Text = "";
                btn_OK.Enabled = true;
                btn_OK.Focus();
                return true;
            }
            else
            {
                lb_error.Text = SMString.ErrString;
                tb_Range.Focus();
                tb_Range.SelectAll();
                btn_OK.Enabled = false;
                Console.Beep();
                return false;
            }
        }

        /// <summary>
        /// Each style combo refreshes its own height box from the chosen style, through ck_style.
        /// </summary>
        private void cb_titleStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            ck_style(cb_titleStyle, tb_titleHeight, titleHeight);
        }

        private void cb_headerStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            ck_style(cb_headerStyle, tb_headerHeight, headerHeight);
        }

        private void cb_dataStyle_SelectedIndexChanged(object sender, EventArgs e)
        {
            ck_style(cb_dataStyle, tb_dataHeight, dataHeight);
        }

        /// <summary>
        /// Shows the height for the style chosen in cBox. A style with a nonzero size locks tBox
        /// and shows that size; size zero unlocks tBox and shows strHeight reformatted with LPrec.
        /// The result is written only to tBox.Text, and strHeight is a string parameter, so the
        /// caller's field does not change.
        /// </summary>
        private void ck_style(ComboBox cBox, TextBox tBox, string strHeight)
        {
            int index = cBox.SelectedIndex;
            String textStyle = (string)textStyleNames[index];
            double size = SMTools.GetTextStyleSize(textStyle);
            if (size != 0)
            {
                strHeight = SMString.RToS(size, 0, LPrec);
                tBox.Enabled = false;
            }
            else
            {
                strHeight = SMString.RToS(Convert.ToDouble(strHeight), 0, LPrec);
                tBox.Enabled = true;
            }
            tBox.Text = strHeight;
        }

        /// <summary>
        /// Unchecking disables the title style and height. Rechecking re-enables them only in
        /// AutoCAD format, and ck_style then decides whether the height box is editable.
        /// </summary>
        private void cb_title_CheckedChanged(object sender, EventArgs e)
        {
            bool bTitle = cb_title.Checked;
            if (!bTitle)
            {
                cb_titleStyle.Enabled = false;
                tb_titleHeight.Enabled = false;
            }
            else
            {
                if (rb_autocadformat.Checked)
                {
                    cb_titleStyle.Enabled = true;
                    ck_style(cb_titleStyle, tb_titleHeight, titleHeight);
                }
            }
        }

        /// <summary>
        /// Same rule as cb_title_CheckedChanged, applied to the header row.
        /// </summary>
        private void cb_header_CheckedChanged(object sender, EventArgs e)
        {
            bool bTitle = cb_header.Checked;
            if (!bTitle)
            {
                cb_headerStyle.Enabled = false;
                tb_headerHeight.Enabled = false;
            }
            else
            {
                if (rb_autocadformat.Checked)
                {
                    cb_headerStyle.Enabled = true;
                    ck_style(cb_headerStyle, tb_headerHeight, headerHeight);
                }
            }
        }

        private void btn_help_Click(object sender, EventArgs e)
        {
            SMDefaults.Help("linked_table");
        }

        /// <summary>
        /// Takes the workbook, sheet and selection from the running Excel instance. An empty result
        /// resets the label but leaves the rest of the form as it was.
        /// </summary>
        private void btn_file_Click(object sender, EventArgs e)
        {
            filename = ExcelTools.GetExcelActiveFile();
            if (filename == "")
            {
                lb_filename.Text = "Select a file";
                lb_error.Text = "";
            }
            else 
            {
                sheetname = ExcelTools.GetExcelActiveSheet();
                sheetrange = ExcelTools.GetExcelActiveSelection();
                dialogFilename(filename);
            }
        }

        /// <summary>
        /// Keeps the sheet combo on the sheet that owns the chosen named range. This also runs when
        /// dialogFilename selects the first range.
        /// </summary>
        private void cb_NamedRange_SelectedIndexChanged(object sender, EventArgs e)
        {
            string strrange = "";
            strrange = cb_NamedRange.Text;

            String str = dNamedRanges[strrange];
            cb_Sheets.SelectedIndex = shtNames.IndexOf(str);
        }



        /// <summary>
        /// The public fields are set by the form and read by the caller after it closes; filename
        /// is stored on OK as LinkedTableFilename.
        /// </summary>
        public String filename = "";
        public String sheetname = "";
        public String sheetrange = "";
        public String nammedrange = "";
        /// <summary>
        /// A placeholder shown in the range box until Range mode is picked; rb_Range_CheckedChanged
        /// compares against it to clear it.
        /// </summary>
        private String example = "<EXAMPLE: A1:E17>";

        public bool bOK = false;
        /// <summary>
        /// Used as the last argument to RToS for heights; the constructor replaces the 2 with the
        /// drawing's LUPREC.
        /// </summary>
        private int LPrec = 2;

        //DWG settings current settings
        private string textHeight = "";
        /// <summary>
        /// These hold the last saved or accepted values. The combos and text boxes show the user's
        /// pending choices until btn_OK_Click copies them back.
        /// </summary>
        private string titleStyle = "";
        private string headerStyle = "";
        private string dataStyle = "";
        private string tableStyle = "";
        private string excelHeight = "";
        private bool excelTitleChecked = true;
        private bool excelHeaderChecked = true;
        private string titleHeight = "";
        private string headerHeight = "";
        private string dataHeight = "";
        /// <summary>
        /// Color codes: "0" means Excel colors, "1" means table-style colors.
        /// </summary>
        private string colorBackground = "0";
        private string colorBorder = "0";
        private string colorText = "0";
        private double scale = 1.0;
        private string strScale = "1";
        private int fontsize = 10;

        /// <summary>
        /// One of "Entire", "Named" or "Range", as set in btn_OK_Click.
        /// </summary>
        private string tableType = "Range";

        //DWG setting default options
        private bool titleChecked = true;
        private bool headerChecked = true;
        /// <summary>
        /// True selects the Excel text format and false the AutoCAD per-row styles.
        /// </summary>
        private bool formatType = true;
        private bool columnMin = false;

        /// <summary>
        /// Field initializers run before the constructor body, so both style lists are ready when
        /// the combos are filled. The combo indexes are resolved back through these lists.
        /// </summary>
        private List<string> textStyleNames = SMLists.GetTextStyleNames();
        private List<string> tableStyleNames = SMLists.GetTableStyleNames();
        /// <summary>
        /// Sheet names in the same order as cb_Sheets items, replaced by each dialogFilename call.
        /// </summary>
        private ArrayList shtNames = new ArrayList();
        /// <summary>
        /// Named range name to sheet name, as returned by ExcelTools.GetExcelNamedRanges.
        /// </summary>
        private Dictionary<string, string> dNamedRanges = new Dictionary<string, string>();
        /// <summary>
        /// The sorted keys of dNamedRanges, in the same order as cb_NamedRange items.
        /// </summary>
        private ArrayList namedRanges = new ArrayList();

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Releases components if the designer created any, then lets the base Form dispose its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and positions every control and wires the event handlers used above. It runs
        /// first in the constructor, so the handlers are already attached when the constructor sets
        /// selections and checks. nm_fontsize gets a Minimum and initial Value of 8.
        /// </summary>
        private void InitializeComponent()
        {
            this.gb_imput = new System.Windows.Forms.GroupBox();
            this.cb_NamedRange = new System.Windows.Forms.ComboBox();
            this.rb_NamedRange = new System.Windows.Forms.RadioButton();
            this.btn_file = new System.Windows.Forms.Button();
            this.tb_Range = new System.Windows.Forms.TextBox();
            this.rb_Range = new System.Windows.Forms.RadioButton();
            this.rb_EntireSheet = new System.Windows.Forms.RadioButton();
            this.lb_sheet = new System.Windows.Forms.Label();
            this.cb_Sheets = new System.Windows.Forms.ComboBox();
            this.lb_filename = new System.Windows.Forms.Label();
            this.btn_select = new System.Windows.Forms.Button();
            this.btn_OK = new System.Windows.Forms.Button();
            this.btn_cancel = new System.Windows.Forms.Button();
            this.lb_error = new System.Windows.Forms.Label();
            this.gb_text = new System.Windows.Forms.GroupBox();
            this.nm_fontsize = new System.Windows.Forms.NumericUpDown();
            this.lb_equal = new System.Windows.Forms.Label();
            this.tb_scale = new System.Windows.Forms.TextBox();
            this.lb_scale = new System.Windows.Forms.Label();
            this.cb_excelheader = new System.Windows.Forms.CheckBox();
            this.cb_exceltitle = new System.Windows.Forms.CheckBox();
            this.lb_excel = new System.Windows.Forms.Label();
            this.cb_dataStyle = new System.Windows.Forms.ComboBox();
            this.lb_data = new System.Windows.Forms.Label();
            this.cb_headerStyle = new System.Windows.Forms.ComboBox();
            this.cb_titleStyle = new System.Windows.Forms.ComboBox();
            this.tb_dataHeight = new System.Windows.Forms.TextBox();
            this.tb_headerHeight = new System.Windows.Forms.TextBox();
            this.tb_titleHeight = new System.Windows.Forms.TextBox();
            this.tb_excelHeight = new System.Windows.Forms.TextBox();
            this.cb_header = new System.Windows.Forms.CheckBox();
            this.cb_title = new System.Windows.Forms.CheckBox();
            this.lb_height = new System.Windows.Forms.Label();
            this.lb_style = new System.Windows.Forms.Label();
            this.rb_autocadformat = new System.Windows.Forms.RadioButton();
            this.rb_excelformat = new System.Windows.Forms.RadioButton();
            this.cb_tableStyle = new System.Windows.Forms.ComboBox();
            this.lb_tableStyle = new System.Windows.Forms.Label();
            this.gb_format = new System.Windows.Forms.GroupBox();
            this.panel3 = new System.Windows.Forms.Panel();
            this.rb_clrExcelText = new System.Windows.Forms.RadioButton();
            this.rb_clrTableStyleText = new System.Windows.Forms.RadioButton();
            this.panel2 = new System.Windows.Forms.Panel();
            this.rb_clrExcelBorder = new System.Windows.Forms.RadioButton();
            this.rb_clrTableStyleBorder = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.rb_clrExcel = new System.Windows.Forms.RadioButton();
            this.rb_clrTableStyle = new System.Windows.Forms.RadioButton();
            this.lb_text = new System.Windows.Forms.Label();
            this.lb_border = new System.Windows.Forms.Label();
            this.lb_background = new System.Windows.Forms.Label();
            this.cb_columns = new System.Windows.Forms.CheckBox();
            this.btn_help = new System.Windows.Forms.Button();
            this.gb_imput.SuspendLayout();
            this.gb_text.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nm_fontsize)).BeginInit();
            this.gb_format.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gb_imput
            // 
            this.gb_imput.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_imput.Controls.Add(this.cb_NamedRange);
            this.gb_imput.Controls.Add(this.rb_NamedRange);
            this.gb_imput.Controls.Add(this.btn_file);
            this.gb_imput.Controls.Add(this.tb_Range);
            this.gb_imput.Controls.Add(this.rb_Range);
            this.gb_imput.Controls.Add(this.rb_EntireSheet);
            this.gb_imput.Controls.Add(this.lb_sheet);
            this.gb_imput.Controls.Add(this.cb_Sheets);
            this.gb_imput.Controls.Add(this.lb_filename);
            this.gb_imput.Controls.Add(this.btn_select);
            this.gb_imput.Location = new System.Drawing.Point(12, 6);
            this.gb_imput.Name = "gb_imput";
            this.gb_imput.Size = new System.Drawing.Size(543, 151);
            this.gb_imput.TabIndex = 0;
            this.gb_imput.TabStop = false;
            this.gb_imput.Text = "Input";
            // 
            // cb_NamedRange
            // 
            this.cb_NamedRange.FormattingEnabled = true;
            this.cb_NamedRange.Location = new System.Drawing.Point(146, 118);
            this.cb_NamedRange.Name = "cb_NamedRange";
            this.cb_NamedRange.Size = new System.Drawing.Size(312, 21);
            this.cb_NamedRange.TabIndex = 11;
            this.cb_NamedRange.SelectedIndexChanged += new System.EventHandler(this.cb_NamedRange_SelectedIndexChanged);
            // 
            // rb_NamedRange
            // 
            this.rb_NamedRange.AutoSize = true;
            this.rb_NamedRange.Location = new System.Drawing.Point(9, 120);
            this.rb_NamedRange.Name = "rb_NamedRange";
            this.rb_NamedRange.Size = new System.Drawing.Size(138, 17);
            this.rb_NamedRange.TabIndex = 10;
            this.rb_NamedRange.TabStop = true;
            this.rb_NamedRange.Text = "Link to a Named Range";
            this.rb_NamedRange.UseVisualStyleBackColor = true;
            this.rb_NamedRange.CheckedChanged += new System.EventHandler(this.rb_NamedRange_CheckedChanged);
            // 
            // btn_file
            // 
            this.btn_file.Location = new System.Drawing.Point(9, 14);
            this.btn_file.Name = "btn_file";
            this.btn_file.Size = new System.Drawing.Size(75, 23);
            this.btn_file.TabIndex = 1;
            this.btn_file.Text = "File:";
            this.btn_file.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btn_file.UseVisualStyleBackColor = true;
            this.btn_file.Click += new System.EventHandler(this.btn_file_Click);
            // 
            // tb_Range
            // 
            this.tb_Range.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
            this.tb_Range.Location = new System.Drawing.Point(146, 92);
            this.tb_Range.Name = "tb_Range";
            this.tb_Range.Size = new System.Drawing.Size(312, 20);
            this.tb_Range.TabIndex = 7;
            this.tb_Range.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_Range_KeyPress);
            // 
            // rb_Range
            // 
            this.rb_Range.AutoSize = true;
            this.rb_Range.Location = new System.Drawing.Point(9, 94);
            this.rb_Range.Name = "rb_Range";
            this.rb_Range.Size = new System.Drawing.Size(92, 17);
            this.rb_Range.TabIndex = 6;
            this.rb_Range.TabStop = true;
            this.rb_Range.Text = "Link to Range";
            this.rb_Range.UseVisualStyleBackColor = true;
            this.rb_Range.CheckedChanged += new System.EventHandler(this.rb_Range_CheckedChanged);
            // 
            // rb_EntireSheet
            // 
            this.rb_EntireSheet.AutoSize = true;
            this.rb_EntireSheet.Location = new System.Drawing.Point(9, 68);
            this.rb_EntireSheet.Name = "rb_EntireSheet";
            this.rb_EntireSheet.Size = new System.Drawing.Size(106, 17);
            this.rb_EntireSheet.TabIndex = 5;
            this.rb_EntireSheet.TabStop = true;
            this.rb_EntireSheet.Text = "Link Entire Sheet";
            this.rb_EntireSheet.UseVisualStyleBackColor = true;
            this.rb_EntireSheet.CheckedChanged += new System.EventHandler(this.rb_EntireSheet_CheckedChanged);
            // 
            // lb_sheet
            // 
            this.lb_sheet.AutoSize = true;
            this.lb_sheet.Location = new System.Drawing.Point(9, 44);
            this.lb_sheet.Name = "lb_sheet";
            this.lb_sheet.Size = new System.Drawing.Size(38, 13);
            this.lb_sheet.TabIndex = 9;
            this.lb_sheet.Text = "Sheet:";
            // 
            // cb_Sheets
            // 
            this.cb_Sheets.FormattingEnabled = true;
            this.cb_Sheets.Location = new System.Drawing.Point(146, 41);
            this.cb_Sheets.Name = "cb_Sheets";
            this.cb_Sheets.Size = new System.Drawing.Size(312, 21);
            this.cb_Sheets.TabIndex = 4;
            // 
            // lb_filename
            // 
            this.lb_filename.AutoSize = true;
            this.lb_filename.Location = new System.Drawing.Point(146, 19);
            this.lb_filename.Name = "lb_filename";
            this.lb_filename.Size = new System.Drawing.Size(35, 13);
            this.lb_filename.TabIndex = 2;
            this.lb_filename.Text = "Name";
            // 
            // btn_select
            // 
            this.btn_select.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_select.Location = new System.Drawing.Point(462, 14);
            this.btn_select.Name = "btn_select";
            this.btn_select.Size = new System.Drawing.Size(75, 23);
            this.btn_select.TabIndex = 3;
            this.btn_select.Text = "Select";
            this.btn_select.UseVisualStyleBackColor = true;
            this.btn_select.Click += new System.EventHandler(this.btn_select_Click);
            // 
            // btn_OK
            // 
            this.btn_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_OK.Location = new System.Drawing.Point(318, 520);
            this.btn_OK.Name = "btn_OK";
            this.btn_OK.Size = new System.Drawing.Size(75, 23);
            this.btn_OK.TabIndex = 35;
            this.btn_OK.Text = "OK";
            this.btn_OK.UseVisualStyleBackColor = true;
            this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
            // 
            // btn_cancel
            // 
            this.btn_cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btn_cancel.Location = new System.Drawing.Point(399, 520);
            this.btn_cancel.Name = "btn_cancel";
            this.btn_cancel.Size = new System.Drawing.Size(75, 23);
            this.btn_cancel.TabIndex = 36;
            this.btn_cancel.Text = "Cancel";
            this.btn_cancel.UseVisualStyleBackColor = true;
            // 
            // lb_error
            // 
            this.lb_error.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lb_error.AutoSize = true;
            this.lb_error.Location = new System.Drawing.Point(12, 548);
            this.lb_error.Name = "lb_error";
            this.lb_error.Size = new System.Drawing.Size(32, 13);
            this.lb_error.TabIndex = 38;
            this.lb_error.Text = "Error:";
            // 
            // gb_text
            // 
            this.gb_text.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_text.Controls.Add(this.nm_fontsize);
            this.gb_text.Controls.Add(this.lb_equal);
            this.gb_text.Controls.Add(this.tb_scale);
            this.gb_text.Controls.Add(this.lb_scale);
            this.gb_text.Controls.Add(this.cb_excelheader);
            this.gb_text.Controls.Add(this.cb_exceltitle);
            this.gb_text.Controls.Add(this.lb_excel);
            this.gb_text.Controls.Add(this.cb_dataStyle);
            this.gb_text.Controls.Add(this.lb_data);
            this.gb_text.Controls.Add(this.cb_headerStyle);
            this.gb_text.Controls.Add(this.cb_titleStyle);
            this.gb_text.Controls.Add(this.tb_dataHeight);
            this.gb_text.Controls.Add(this.tb_headerHeight);
            this.gb_text.Controls.Add(this.tb_titleHeight);
            this.gb_text.Controls.Add(this.tb_excelHeight);
            this.gb_text.Controls.Add(this.cb_header);
            this.gb_text.Controls.Add(this.cb_title);
            this.gb_text.Controls.Add(this.lb_height);
            this.gb_text.Controls.Add(this.lb_style);
            this.gb_text.Controls.Add(this.rb_autocadformat);
            this.gb_text.Controls.Add(this.rb_excelformat);
            this.gb_text.Location = new System.Drawing.Point(12, 159);
            this.gb_text.Name = "gb_text";
            this.gb_text.Size = new System.Drawing.Size(543, 219);
            this.gb_text.TabIndex = 16;
            this.gb_text.TabStop = false;
            this.gb_text.Text = "Text";
            // 
            // nm_fontsize
            // 
            this.nm_fontsize.Location = new System.Drawing.Point(146, 38);
            this.nm_fontsize.Minimum = new decimal(new int[] {
            8,
            0,
            0,
            0});
            this.nm_fontsize.Name = "nm_fontsize";
            this.nm_fontsize.Size = new System.Drawing.Size(75, 20);
            this.nm_fontsize.TabIndex = 9;
            this.nm_fontsize.Value = new decimal(new int[] {
            8,
            0,
            0,
            0});
            // 
            // lb_equal
            // 
            this.lb_equal.AutoSize = true;
            this.lb_equal.Location = new System.Drawing.Point(231, 40);
            this.lb_equal.Name = "lb_equal";
            this.lb_equal.Size = new System.Drawing.Size(13, 13);
            this.lb_equal.TabIndex = 23;
            this.lb_equal.Text = "=";
            // 
            // tb_scale
            // 
            this.tb_scale.Location = new System.Drawing.Point(383, 38);
            this.tb_scale.Name = "tb_scale";
            this.tb_scale.Size = new System.Drawing.Size(75, 20);
            this.tb_scale.TabIndex = 11;
            this.tb_scale.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_scale_KeyPress);
            // 
            // lb_scale
            // 
            this.lb_scale.AutoSize = true;
            this.lb_scale.Location = new System.Drawing.Point(383, 18);
            this.lb_scale.Name = "lb_scale";
            this.lb_scale.Size = new System.Drawing.Size(34, 13);
            this.lb_scale.TabIndex = 18;
            this.lb_scale.Text = "Scale";
            // 
            // cb_excelheader
            // 
            this.cb_excelheader.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cb_excelheader.AutoSize = true;
            this.cb_excelheader.Location = new System.Drawing.Point(28, 90);
            this.cb_excelheader.Name = "cb_excelheader";
            this.cb_excelheader.Size = new System.Drawing.Size(64, 17);
            this.cb_excelheader.TabIndex = 13;
            this.cb_excelheader.Text = "Header:";
            this.cb_excelheader.UseVisualStyleBackColor = true;
            // 
            // cb_exceltitle
            // 
            this.cb_exceltitle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cb_exceltitle.AutoSize = true;
            this.cb_exceltitle.Location = new System.Drawing.Point(28, 65);
            this.cb_exceltitle.Name = "cb_exceltitle";
            this.cb_exceltitle.Size = new System.Drawing.Size(49, 17);
            this.cb_exceltitle.TabIndex = 12;
            this.cb_exceltitle.Text = "Title:";
            this.cb_exceltitle.UseVisualStyleBackColor = true;
            // 
            // lb_excel
            // 
            this.lb_excel.AutoSize = true;
            this.lb_excel.Location = new System.Drawing.Point(146, 18);
            this.lb_excel.Name = "lb_excel";
            this.lb_excel.Size = new System.Drawing.Size(51, 13);
            this.lb_excel.TabIndex = 15;
            this.lb_excel.Text = "Font Size";
            // 
            // cb_dataStyle
            // 
            this.cb_dataStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cb_dataStyle.FormattingEnabled = true;
            this.cb_dataStyle.Location = new System.Drawing.Point(146, 188);
            this.cb_dataStyle.Name = "cb_dataStyle";
            this.cb_dataStyle.Size = new System.Drawing.Size(150, 21);
            this.cb_dataStyle.TabIndex = 21;
            this.cb_dataStyle.SelectedIndexChanged += new System.EventHandler(this.cb_dataStyle_SelectedIndexChanged);
            // 
            // lb_data
            // 
            this.lb_data.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lb_data.AutoSize = true;
            this.lb_data.Location = new System.Drawing.Point(44, 189);
            this.lb_data.Name = "lb_data";
            this.lb_data.Size = new System.Drawing.Size(33, 13);
            this.lb_data.TabIndex = 20;
            this.lb_data.Text = "Data:";
            // 
            // cb_headerStyle
            // 
            this.cb_headerStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cb_headerStyle.FormattingEnabled = true;
            this.cb_headerStyle.Location = new System.Drawing.Point(146, 162);
            this.cb_headerStyle.Name = "cb_headerStyle";
            this.cb_headerStyle.Size = new System.Drawing.Size(150, 21);
            this.cb_headerStyle.TabIndex = 19;
            this.cb_headerStyle.SelectedIndexChanged += new System.EventHandler(this.cb_headerStyle_SelectedIndexChanged);
            // 
            // cb_titleStyle
            // 
            this.cb_titleStyle.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cb_titleStyle.FormattingEnabled = true;
            this.cb_titleStyle.Location = new System.Drawing.Point(146, 137);
            this.cb_titleStyle.Name = "cb_titleStyle";
            this.cb_titleStyle.Size = new System.Drawing.Size(150, 21);
            this.cb_titleStyle.TabIndex = 16;
            this.cb_titleStyle.SelectedIndexChanged += new System.EventHandler(this.cb_titleStyle_SelectedIndexChanged);
            // 
            // tb_dataHeight
            // 
            this.tb_dataHeight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tb_dataHeight.Location = new System.Drawing.Point(302, 188);
            this.tb_dataHeight.Name = "tb_dataHeight";
            this.tb_dataHeight.Size = new System.Drawing.Size(75, 20);
            this.tb_dataHeight.TabIndex = 22;
            this.tb_dataHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_dataHeight_KeyPress);
            // 
            // tb_headerHeight
            // 
            this.tb_headerHeight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tb_headerHeight.Location = new System.Drawing.Point(302, 162);
            this.tb_headerHeight.Name = "tb_headerHeight";
            this.tb_headerHeight.Size = new System.Drawing.Size(75, 20);
            this.tb_headerHeight.TabIndex = 20;
            this.tb_headerHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_headerHeight_KeyPress);
            // 
            // tb_titleHeight
            // 
            this.tb_titleHeight.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.tb_titleHeight.Location = new System.Drawing.Point(302, 137);
            this.tb_titleHeight.Name = "tb_titleHeight";
            this.tb_titleHeight.Size = new System.Drawing.Size(75, 20);
            this.tb_titleHeight.TabIndex = 17;
            this.tb_titleHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_titleHeight_KeyPress);
            // 
            // tb_excelHeight
            // 
            this.tb_excelHeight.Location = new System.Drawing.Point(302, 38);
            this.tb_excelHeight.Name = "tb_excelHeight";
            this.tb_excelHeight.Size = new System.Drawing.Size(75, 20);
            this.tb_excelHeight.TabIndex = 10;
            this.tb_excelHeight.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_excelHeight_KeyPress);
            // 
            // cb_header
            // 
            this.cb_header.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cb_header.AutoSize = true;
            this.cb_header.Location = new System.Drawing.Point(28, 165);
            this.cb_header.Name = "cb_header";
            this.cb_header.Size = new System.Drawing.Size(64, 17);
            this.cb_header.TabIndex = 18;
            this.cb_header.Text = "Header:";
            this.cb_header.UseVisualStyleBackColor = true;
            this.cb_header.CheckedChanged += new System.EventHandler(this.cb_header_CheckedChanged);
            // 
            // cb_title
            // 
            this.cb_title.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cb_title.AutoSize = true;
            this.cb_title.Location = new System.Drawing.Point(28, 139);
            this.cb_title.Name = "cb_title";
            this.cb_title.Size = new System.Drawing.Size(49, 17);
            this.cb_title.TabIndex = 15;
            this.cb_title.Text = "Title:";
            this.cb_title.UseVisualStyleBackColor = true;
            this.cb_title.CheckedChanged += new System.EventHandler(this.cb_title_CheckedChanged);
            // 
            // lb_height
            // 
            this.lb_height.AutoSize = true;
            this.lb_height.Location = new System.Drawing.Point(302, 18);
            this.lb_height.Name = "lb_height";
            this.lb_height.Size = new System.Drawing.Size(38, 13);
            this.lb_height.TabIndex = 3;
            this.lb_height.Text = "Height";
            // 
            // lb_style
            // 
            this.lb_style.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lb_style.AutoSize = true;
            this.lb_style.Location = new System.Drawing.Point(146, 116);
            this.lb_style.Name = "lb_style";
            this.lb_style.Size = new System.Drawing.Size(30, 13);
            this.lb_style.TabIndex = 2;
            this.lb_style.Text = "Style";
            // 
            // rb_autocadformat
            // 
            this.rb_autocadformat.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.rb_autocadformat.AutoSize = true;
            this.rb_autocadformat.Location = new System.Drawing.Point(9, 114);
            this.rb_autocadformat.Name = "rb_autocadformat";
            this.rb_autocadformat.Size = new System.Drawing.Size(69, 17);
            this.rb_autocadformat.TabIndex = 14;
            this.rb_autocadformat.TabStop = true;
            this.rb_autocadformat.Text = "AutoCAD";
            this.rb_autocadformat.UseVisualStyleBackColor = true;
            this.rb_autocadformat.CheckedChanged += new System.EventHandler(this.rb_autocadformat_CheckedChanged);
            // 
            // rb_excelformat
            // 
            this.rb_excelformat.AutoSize = true;
            this.rb_excelformat.Location = new System.Drawing.Point(9, 38);
            this.rb_excelformat.Name = "rb_excelformat";
            this.rb_excelformat.Size = new System.Drawing.Size(51, 17);
            this.rb_excelformat.TabIndex = 8;
            this.rb_excelformat.TabStop = true;
            this.rb_excelformat.Text = "Excel";
            this.rb_excelformat.UseVisualStyleBackColor = true;
            this.rb_excelformat.CheckedChanged += new System.EventHandler(this.rb_excelformat_CheckedChanged);
            // 
            // cb_tableStyle
            // 
            this.cb_tableStyle.FormattingEnabled = true;
            this.cb_tableStyle.Location = new System.Drawing.Point(146, 16);
            this.cb_tableStyle.Name = "cb_tableStyle";
            this.cb_tableStyle.Size = new System.Drawing.Size(151, 21);
            this.cb_tableStyle.TabIndex = 24;
            // 
            // lb_tableStyle
            // 
            this.lb_tableStyle.AutoSize = true;
            this.lb_tableStyle.Location = new System.Drawing.Point(9, 16);
            this.lb_tableStyle.Name = "lb_tableStyle";
            this.lb_tableStyle.Size = new System.Drawing.Size(63, 13);
            this.lb_tableStyle.TabIndex = 23;
            this.lb_tableStyle.Text = "Table Style:";
            // 
            // gb_format
            // 
            this.gb_format.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.gb_format.Controls.Add(this.panel3);
            this.gb_format.Controls.Add(this.panel2);
            this.gb_format.Controls.Add(this.panel1);
            this.gb_format.Controls.Add(this.lb_text);
            this.gb_format.Controls.Add(this.lb_border);
            this.gb_format.Controls.Add(this.lb_background);
            this.gb_format.Controls.Add(this.cb_columns);
            this.gb_format.Controls.Add(this.cb_tableStyle);
            this.gb_format.Controls.Add(this.lb_tableStyle);
            this.gb_format.Location = new System.Drawing.Point(12, 380);
            this.gb_format.Name = "gb_format";
            this.gb_format.Size = new System.Drawing.Size(543, 134);
            this.gb_format.TabIndex = 17;
            this.gb_format.TabStop = false;
            this.gb_format.Text = "Format";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.rb_clrExcelText);
            this.panel3.Controls.Add(this.rb_clrTableStyleText);
            this.panel3.Location = new System.Drawing.Point(146, 105);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(150, 20);
            this.panel3.TabIndex = 33;
            // 
            // rb_clrExcelText
            // 
            this.rb_clrExcelText.AutoSize = true;
            this.rb_clrExcelText.Location = new System.Drawing.Point(5, 1);
            this.rb_clrExcelText.Name = "rb_clrExcelText";
            this.rb_clrExcelText.Size = new System.Drawing.Size(51, 17);
            this.rb_clrExcelText.TabIndex = 33;
            this.rb_clrExcelText.TabStop = true;
            this.rb_clrExcelText.Text = "Excel";
            this.rb_clrExcelText.UseVisualStyleBackColor = true;
            // 
            // rb_clrTableStyleText
            // 
            this.rb_clrTableStyleText.AutoSize = true;
            this.rb_clrTableStyleText.Location = new System.Drawing.Point(61, 1);
            this.rb_clrTableStyleText.Name = "rb_clrTableStyleText";
            this.rb_clrTableStyleText.Size = new System.Drawing.Size(78, 17);
            this.rb_clrTableStyleText.TabIndex = 34;
            this.rb_clrTableStyleText.TabStop = true;
            this.rb_clrTableStyleText.Text = "Table Style";
            this.rb_clrTableStyleText.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.rb_clrExcelBorder);
            this.panel2.Controls.Add(this.rb_clrTableStyleBorder);
            this.panel2.Location = new System.Drawing.Point(146, 84);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(150, 20);
            this.panel2.TabIndex = 32;
            // 
            // rb_clrExcelBorder
            // 
            this.rb_clrExcelBorder.AutoSize = true;
            this.rb_clrExcelBorder.Location = new System.Drawing.Point(5, 1);
            this.rb_clrExcelBorder.Name = "rb_clrExcelBorder";
            this.rb_clrExcelBorder.Size = new System.Drawing.Size(51, 17);
            this.rb_clrExcelBorder.TabIndex = 30;
            this.rb_clrExcelBorder.TabStop = true;
            this.rb_clrExcelBorder.Text = "Excel";
            this.rb_clrExcelBorder.UseVisualStyleBackColor = true;
            // 
            // rb_clrTableStyleBorder
            // 
            this.rb_clrTableStyleBorder.AutoSize = true;
            this.rb_clrTableStyleBorder.Location = new System.Drawing.Point(61, 1);
            this.rb_clrTableStyleBorder.Name = "rb_clrTableStyleBorder";
            this.rb_clrTableStyleBorder.Size = new System.Drawing.Size(78, 17);
            this.rb_clrTableStyleBorder.TabIndex = 31;
            this.rb_clrTableStyleBorder.TabStop = true;
            this.rb_clrTableStyleBorder.Text = "Table Style";
            this.rb_clrTableStyleBorder.UseVisualStyleBackColor = true;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.rb_clrExcel);
            this.panel1.Controls.Add(this.rb_clrTableStyle);
            this.panel1.Location = new System.Drawing.Point(146, 63);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(150, 20);
            this.panel1.TabIndex = 31;
            // 
            // rb_clrExcel
            // 
            this.rb_clrExcel.AutoSize = true;
            this.rb_clrExcel.Location = new System.Drawing.Point(5, 1);
            this.rb_clrExcel.Name = "rb_clrExcel";
            this.rb_clrExcel.Size = new System.Drawing.Size(51, 17);
            this.rb_clrExcel.TabIndex = 27;
            this.rb_clrExcel.TabStop = true;
            this.rb_clrExcel.Text = "Excel";
            this.rb_clrExcel.UseVisualStyleBackColor = true;
            // 
            // rb_clrTableStyle
            // 
            this.rb_clrTableStyle.AutoSize = true;
            this.rb_clrTableStyle.Location = new System.Drawing.Point(61, 1);
            this.rb_clrTableStyle.Name = "rb_clrTableStyle";
            this.rb_clrTableStyle.Size = new System.Drawing.Size(78, 17);
            this.rb_clrTableStyle.TabIndex = 28;
            this.rb_clrTableStyle.TabStop = true;
            this.rb_clrTableStyle.Text = "Table Style";
            this.rb_clrTableStyle.UseVisualStyleBackColor = true;
            // 
            // lb_text
            // 
            this.lb_text.AutoSize = true;
            this.lb_text.Location = new System.Drawing.Point(9, 108);
            this.lb_text.Name = "lb_text";
            this.lb_text.Size = new System.Drawing.Size(63, 13);
            this.lb_text.TabIndex = 32;
            this.lb_text.Text = "Text Colors:";
            // 
            // lb_border
            // 
            this.lb_border.AutoSize = true;
            this.lb_border.Location = new System.Drawing.Point(9, 87);
            this.lb_border.Name = "lb_border";
            this.lb_border.Size = new System.Drawing.Size(73, 13);
            this.lb_border.TabIndex = 29;
            this.lb_border.Text = "Border Colors:";
            // 
            // lb_background
            // 
            this.lb_background.AutoSize = true;
            this.lb_background.Location = new System.Drawing.Point(9, 66);
            this.lb_background.Name = "lb_background";
            this.lb_background.Size = new System.Drawing.Size(100, 13);
            this.lb_background.TabIndex = 26;
            this.lb_background.Text = "Background Colors:";
            // 
            // cb_columns
            // 
            this.cb_columns.AutoSize = true;
            this.cb_columns.Location = new System.Drawing.Point(9, 42);
            this.cb_columns.Name = "cb_columns";
            this.cb_columns.Size = new System.Drawing.Size(223, 17);
            this.cb_columns.TabIndex = 25;
            this.cb_columns.Text = "Minimize: Column widths and Row heights";
            this.cb_columns.UseVisualStyleBackColor = true;
            // 
            // btn_help
            // 
            this.btn_help.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_help.Location = new System.Drawing.Point(480, 520);
            this.btn_help.Name = "btn_help";
            this.btn_help.Size = new System.Drawing.Size(75, 23);
            this.btn_help.TabIndex = 37;
            this.btn_help.Text = "Help";
            this.btn_help.UseVisualStyleBackColor = true;
            this.btn_help.Click += new System.EventHandler(this.btn_help_Click);
            // 
            // AutoCADTablesForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(567, 574);
            this.Controls.Add(this.btn_help);
            this.Controls.Add(this.gb_format);
            this.Controls.Add(this.gb_text);
            this.Controls.Add(this.lb_error);
            this.Controls.Add(this.btn_OK);
            this.Controls.Add(this.btn_cancel);
            this.Controls.Add(this.gb_imput);
            this.MaximumSize = new System.Drawing.Size(800, 612);
            this.MinimumSize = new System.Drawing.Size(583, 612);
            this.Name = "AutoCADTablesForm";
            this.Text = "LorreZo: AutoCAD Linked Table Creation";
            this.SizeChanged += new System.EventHandler(this.AutoCADTablesForm_SizeChanged);
            this.gb_imput.ResumeLayout(false);
            this.gb_imput.PerformLayout();
            this.gb_text.ResumeLayout(false);
            this.gb_text.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nm_fontsize)).EndInit();
            this.gb_format.ResumeLayout(false);
            this.gb_format.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// The font size spinner for Excel format; btn_OK_Click reads its Value into fontsize as an
        /// int.
        /// </summary>
        private NumericUpDown nm_fontsize;

    }

}
