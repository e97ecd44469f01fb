/*
 * Edits a drawing's text styles in a grid with one row per style. The constructor fills the font
 * drop-down and the rows from the passed DrawingValues, with _startup keeping the edit checks off
 * until it is done. Cell edits are checked as they happen, and OK checks every row again. If all
 * rows pass, OK writes each style through SMTools.SetDwg, appends the fixed SMSetup styles and
 * stores the list back before closing. KeyDown and KeyUp share _enter to move the cursor past the
 * grid's edges, and callers read OK and DrawingValues after the form closes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WW = VellaVo.Controls;
using DataGridView = System.Windows.Forms.DataGridView;

namespace VellaVo.ACADTools
{
	public class SetupTextStylesForm : Form
		{
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Becomes true only when OK succeeds; Cancel sets it false.
		/// </summary>
		private bool _ok			= false;
		private bool _enterFirst	= true;         // on first activation, set the current cell
		private bool _enter			= false;		// navigation key to be processed on KeyUp
		/// <summary>
		/// Set by CellValueChanged and btn_OK_Click and read by KeyUp, which sends the cursor back
		/// to the failing cell.
		/// </summary>
		private bool _error			= false;		// error on leaving for data type or range
		/// <summary>
		/// These default to row 0, column 1 (the name column) and hold the cell that failed most
		/// recently.
		/// </summary>
		private int _errorRowIdx	= 0;
		private int _errorColumnIdx	= 1;
		/// <summary>
		/// Without this, every value written while filling the rows would be checked and rewritten
		/// by CellValueChanged.
		/// </summary>
		private bool _startup		= true;			// control correctnessChecks during initial filling dgv_styles
		private GroupBox gb_styles;
		private VellaVo.Controls.CustomDataGridView dgv_styles;
		private Label lbl_error;
		private Button btn_Help;
		private Button btn_Cancel;
		private Button btn_OK;
		private DataGridViewTextBoxColumn StyleType;
		private DataGridViewTextBoxColumn StyleName;
		private DataGridViewTextBoxColumn StyleHeight;
		private DataGridViewTextBoxColumn StyleWidth;
		private DataGridViewTextBoxColumn StyleAngle;
		private DataGridViewComboBoxColumn StyleFont;
		private DataGridViewTextBoxColumn GetDwgName;
		/// <summary>
		/// Its TextStyles list is replaced by the edited list when OK succeeds.
		/// </summary>
		private SMSetup.DrawingValues _drawingValues;

		protected override void Dispose(bool disposing)
			{
			if (disposing && (components != null))
				{
				components.Dispose();
				}
			base.Dispose(disposing);
			}

		/// <summary>
		/// The column order fixes the indices used everywhere else: 0 type, 1 name, 2 height, 3
		/// width factor, 4 oblique angle, 5 font, 6 hidden GetDwgName. Empty numeric cells display
		/// 0.1, 1.0 and 0.0.
		/// </summary>
		private void InitializeComponent()
			{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			this.gb_styles = new System.Windows.Forms.GroupBox();
			this.dgv_styles = new WW.CustomDataGridView();
			this.lbl_error = new System.Windows.Forms.Label();
			this.btn_Help = new System.Windows.Forms.Button();
			this.btn_Cancel = new System.Windows.Forms.Button();
			this.btn_OK = new System.Windows.Forms.Button();
			this.StyleType = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.StyleName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.StyleHeight = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.StyleWidth = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.StyleAngle = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.StyleFont = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.GetDwgName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.gb_styles.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dgv_styles)).BeginInit();
			this.SuspendLayout();
			this.gb_styles.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.gb_styles.Controls.Add(this.dgv_styles);
			this.gb_styles.Location = new System.Drawing.Point(13, 13);
			this.gb_styles.Name = "gb_styles";
			this.gb_styles.Size = new System.Drawing.Size(619, 369);
			this.gb_styles.TabIndex = 0;
			this.gb_styles.TabStop = false;
			this.gb_styles.Text = "Styles";
			this.dgv_styles.AllowUserToAddRows = false;
			this.dgv_styles.AllowUserToDeleteRows = false;
			this.dgv_styles.AllowUserToResizeColumns = false;
			this.dgv_styles.AllowUserToResizeRows = false;
			this.dgv_styles.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.dgv_styles.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgv_styles.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dgv_styles.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.StyleType,
            this.StyleName,
            this.StyleHeight,
            this.StyleWidth,
            this.StyleAngle,
            this.StyleFont,
            this.GetDwgName});
			this.dgv_styles.Location = new System.Drawing.Point(6, 19);
			this.dgv_styles.MultiSelect = false;
			this.dgv_styles.Name = "dgv_styles";
			this.dgv_styles.RowHeadersVisible = false;
			this.dgv_styles.RowHeadersWidth = 120;
			this.dgv_styles.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.dgv_styles.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.dgv_styles.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
			this.dgv_styles.Size = new System.Drawing.Size(607, 342);
			this.dgv_styles.TabIndex = 6;
			this.dgv_styles.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgv_styles_CellValueChanged);
			this.dgv_styles.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dgv_styles_DataError);
			this.dgv_styles.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dgv_styles_KeyDown);
			this.dgv_styles.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dgv_styles_KeyUp);
			this.lbl_error.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lbl_error.AutoSize = true;
			this.lbl_error.Location = new System.Drawing.Point(13, 418);
			this.lbl_error.Name = "lbl_error";
			this.lbl_error.Size = new System.Drawing.Size(28, 13);
			this.lbl_error.TabIndex = 1;
			this.lbl_error.Text = "error";
			this.btn_Help.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btn_Help.Location = new System.Drawing.Point(556, 388);
			this.btn_Help.Name = "btn_Help";
			this.btn_Help.Size = new System.Drawing.Size(75, 23);
			this.btn_Help.TabIndex = 4;
			this.btn_Help.Text = "Help";
			this.btn_Help.UseVisualStyleBackColor = true;
			this.btn_Help.Click += new System.EventHandler(this.btn_Help_Click);
			this.btn_Cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btn_Cancel.Location = new System.Drawing.Point(475, 388);
			this.btn_Cancel.Name = "btn_Cancel";
			this.btn_Cancel.Size = new System.Drawing.Size(75, 23);
			this.btn_Cancel.TabIndex = 3;
			this.btn_Cancel.Text = "Cancel";
			this.btn_Cancel.UseVisualStyleBackColor = true;
			this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
			this.btn_OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btn_OK.Location = new System.Drawing.Point(394, 388);
			this.btn_OK.Name = "btn_OK";
			this.btn_OK.Size = new System.Drawing.Size(75, 23);
			this.btn_OK.TabIndex = 2;
			this.btn_OK.Text = "OK";
			this.btn_OK.UseVisualStyleBackColor = true;
			this.btn_OK.Click += new System.EventHandler(this.btn_OK_Click);
			this.StyleType.FillWeight = 120F;
			this.StyleType.HeaderText = "Type";
			this.StyleType.MinimumWidth = 150;
			this.StyleType.Name = "StyleType";
			this.StyleType.ReadOnly = true;
			this.StyleType.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.StyleType.ToolTipText = "LorreZo Text Style Type";
			this.StyleType.Width = 150;
			this.StyleName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.StyleName.FillWeight = 30F;
			this.StyleName.HeaderText = "Style Name";
			this.StyleName.MinimumWidth = 120;
			this.StyleName.Name = "StyleName";
			this.StyleName.ToolTipText = "Text Style Name";
			dataGridViewCellStyle1.Format = "N4";
			dataGridViewCellStyle1.NullValue = "0.1";
			this.StyleHeight.DefaultCellStyle = dataGridViewCellStyle1;
			this.StyleHeight.FillWeight = 60F;
			this.StyleHeight.HeaderText = "Height";
			this.StyleHeight.MinimumWidth = 60;
			this.StyleHeight.Name = "StyleHeight";
			this.StyleHeight.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.StyleHeight.ToolTipText = "Text Style Height";
			this.StyleHeight.Width = 60;
			dataGridViewCellStyle2.Format = "N4";
			dataGridViewCellStyle2.NullValue = "1.0";
			this.StyleWidth.DefaultCellStyle = dataGridViewCellStyle2;
			this.StyleWidth.FillWeight = 60F;
			this.StyleWidth.HeaderText = "Width Factor";
			this.StyleWidth.MinimumWidth = 60;
			this.StyleWidth.Name = "StyleWidth";
			this.StyleWidth.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.StyleWidth.ToolTipText = "Text Style Width Factor";
			this.StyleWidth.Width = 60;
			dataGridViewCellStyle3.Format = "N4";
			dataGridViewCellStyle3.NullValue = "0.0";
			this.StyleAngle.DefaultCellStyle = dataGridViewCellStyle3;
			this.StyleAngle.FillWeight = 60F;
			this.StyleAngle.HeaderText = "Oblique Angle";
			this.StyleAngle.MinimumWidth = 60;
			this.StyleAngle.Name = "StyleAngle";
			this.StyleAngle.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.StyleAngle.ToolTipText = "Text Style Oblique Angle";
			this.StyleAngle.Width = 60;
			this.StyleFont.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.StyleFont.FillWeight = 70F;
			this.StyleFont.HeaderText = "Font Name";
			this.StyleFont.MinimumWidth = 120;
			this.StyleFont.Name = "StyleFont";
			this.StyleFont.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.StyleFont.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
			this.StyleFont.ToolTipText = "Text Style Font File Name";
			this.GetDwgName.HeaderText = "getDwgName";
			this.GetDwgName.MinimumWidth = 100;
			this.GetDwgName.Name = "GetDwgName";
			this.GetDwgName.ReadOnly = true;
			this.GetDwgName.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			this.GetDwgName.Visible = false;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(644, 444);
			this.Controls.Add(this.btn_OK);
			this.Controls.Add(this.btn_Cancel);
			this.Controls.Add(this.btn_Help);
			this.Controls.Add(this.lbl_error);
			this.Controls.Add(this.gb_styles);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(2000, 482);
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(660, 482);
			this.Name = "SetupTextStylesForm";
			this.ShowIcon = false;
			this.Text = "Text Styles";
			this.Activated += new System.EventHandler(this.SetupTextStylesForm_Activated);
			this.gb_styles.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dgv_styles)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
			}

		public bool OK
			{
			get { return _ok; }
			}

		/// <summary>
		/// Read by the caller after closing, meaningful when OK is true.
		/// </summary>
		public SMSetup.DrawingValues DrawingValues
			{
			get { return _drawingValues; }
			}

		public SetupTextStylesForm(SMSetup.DrawingValues dwgVal)
			{
			InitializeComponent();

			List<string> fl = SMTools.GetACADFonts();	// get a copy of font list
			fl.Sort();                                  // sort the list
			// Built in the same loop as the combo items, so an index into sl gives the font's
			// original casing at the same index in fl.
			List<string> sl = new List<string>();       // and a lowercase copy for limited searching
			lbl_error.Text	= "";                       // clear any residual error condition
			_drawingValues	= dwgVal;                   // local copy of the TextStyles

			// fill the comboBox
			DataGridViewComboBoxColumn combo = new DataGridViewComboBoxColumn();
			// Column 5 is the font combo column; the items added here are the choices offered in
			// every row.
			combo = (DataGridViewComboBoxColumn)dgv_styles.Columns[5];

			foreach (string s in fl)		// load dgv_styles items
				{
				combo.Items.Add(s);     	// mix of cased as per the font names
				sl.Add(s.ToLower());		// lower cased to support searching
				}

			int itemCount	= combo.Items.Count;
			combo.DropDownWidth = 200;

			// for each text style add a row and fill the entries
			foreach (SMText.TextStyle ts in dwgVal.TextStyles)
				{
				int rowIdx	= dgv_styles.Rows.Add();

				try
					{
					dgv_styles.Rows[rowIdx].Cells[0].Value	= ts.Description;
					dgv_styles.Rows[rowIdx].Cells[1].Value	= ts.Name;
					dgv_styles.Rows[rowIdx].Cells[2].Value	= ts.Height;
					dgv_styles.Rows[rowIdx].Cells[3].Value	= ts.WidthFactor;
					dgv_styles.Rows[rowIdx].Cells[4].Value	= ts.ObliqueAngle;

					// Fonts are matched without regard to case: a style font "ROMANS" becomes
					// "romans", and if that is found the cell takes the casing from the font list.
					// Otherwise "monoplex" is tried, and after that the list entry at index 1.
					string font		= ts.Font.ToLower();
					if (sl.Contains(font))
						{
						int idx		= sl.BinarySearch(font);
						font		= fl[idx];
						dgv_styles.Rows[rowIdx].Cells[5].Value = font;
						}
					else if (sl.Contains("monoplex"))
						{
						int idx	= sl.BinarySearch("monoplex");
						font	= fl[idx];
						dgv_styles.Rows[rowIdx].Cells[5].Value = font;
						}
					else if (0 < itemCount)
						{
						int idx = 1;
						font	= fl[idx];
						dgv_styles.Rows[rowIdx].Cells[5].Value = font;
						}

					// The hidden column carries GetDwgName so btn_OK_Click can rebuild the style
					// and pass it to SMTools.SetDwg.
					dgv_styles.Rows[rowIdx].Cells[6].Value = ts.GetDwgName;
					}
				catch (Exception e)
					{
					// A failure on any row leaves Cancel as the only way to close with a result,
					// because both the grid and OK are disabled.
					lbl_error.Text = "Error: When filling styles " + e.Message;
					Console.Beep();
					dgv_styles.Enabled = false;
					btn_OK.Enabled = false;
					}
				}
			// From here on, cell edits are checked.
			_startup = false;
			}

		/// <summary>
		/// A true result from SMString.SNValid counts as invalid, and its ErrString is shown. On
		/// success the trimmed name goes back through the ref parameter and into the cell, and the
		/// error label is cleared.
		/// </summary>
		private bool CheckName(int rowIdx, int columnIdx, ref string value)		// true if name invalid, else false
			{
			string name = (value ?? "").Trim();							// insure no outer spaces
			bool err	= SMString.SNValid(name);							// check string suitable as part of SymbolTable name

			if ("" == name)
				{
				lbl_error.Text = "Error: Enter a Text STyle name";
				return true;
				}

			if (err)
				{
				lbl_error.Text = "Error: " + SMString.ErrString;
				return true;
				}

			lbl_error.Text = "";
			value = name;
			dgv_styles.Rows[rowIdx].Cells[columnIdx].Value = name;

			return false;
			}

		/// <summary>
		/// SMString.StrFloat returning true means the text is not an acceptable number. A valid
		/// value is rewritten as text through SMString.RToS and stored both in the cell and in the
		/// ref parameter.
		/// </summary>
		private bool CheckDouble(int rowIdx, int columnIdx, ref string value)		// true if invalid, else false
			{
			string svalue = value.Trim();									// insure no outer spaces

			if (SMString.StrFloat(svalue, 7))
				{
				lbl_error.Text = "Error: " + SMString.ErrString;
				return true;
				}

			lbl_error.Text = "";
			double fv = Convert.ToDouble(svalue);								// get double
			value = SMString.RToS(fv, 0, 4).ToString();						// reformat value a copy of value
			dgv_styles.Rows[rowIdx].Cells[columnIdx].Value = value;		// set the cell reformatted

			return false;
			}

		/// <summary>
		/// Same as CheckDouble but calls StrFloat with 1 and also enforces -85 to 85 inclusive: 85
		/// passes, while 85.5 or -90 fail.
		/// </summary>
		private bool CheckAngle(int rowIdx, int columnIdx, ref string value)		// true if invalid, else false
			{
			string svalue = value.Trim();									// insure no outer spaces

			if (SMString.StrFloat(svalue, 1))
				{
				lbl_error.Text = "Error: " + SMString.ErrString;
				return true;
				}

			lbl_error.Text = "";
			double fv = Convert.ToDouble(svalue);									// get double

			if ( (fv < -85.0) || ( 85.0 < fv))
				{
				lbl_error.Text = "Error: Oblquing angle too large. -85 to 85";
				return true;
				}

			value = SMString.RToS(fv, 0, 4).ToString();							// reformat value a copy of value
			dgv_styles.Rows[rowIdx].Cells[columnIdx].Value = value;			// set the cell reformatted

			return false;
			}

		private void btn_Help_Click(object sender, EventArgs e)
			{
			SMDefaults.Help("STYLE");
			}

		/// <summary>
		/// Checks the rows top to bottom and stops at the first failing cell, recording its row and
		/// column. _error is not cleared here, so a failure recorded earlier remains until a cell
		/// edit clears it.
		/// </summary>
		private void btn_OK_Click(object sender, EventArgs e)
			{
			// collect the styles as a list
			List<SMText.TextStyle> styles	= new List<SMText.TextStyle>();
			SMText.TextStyle ts;

			// validate entries and collect values
			int rowCount	= dgv_styles.RowCount;

			for (int rowIdx=0; rowIdx!=rowCount; rowIdx++)
				{
				string descript	= dgv_styles.Rows[rowIdx].Cells[0].Value as string;
				string name		= dgv_styles.Rows[rowIdx].Cells[1].Value as string;
				// Convert.ToString turns both the doubles loaded by the constructor and edited
				// text into strings; a null cell becomes an empty string.
				string sheight	= Convert.ToString(dgv_styles.Rows[rowIdx].Cells[2].Value);
				string swidth	= Convert.ToString(dgv_styles.Rows[rowIdx].Cells[3].Value);
				string sangle	= Convert.ToString(dgv_styles.Rows[rowIdx].Cells[4].Value);
				string font		= dgv_styles.Rows[rowIdx].Cells[5].Value as string;
				string getdname	= dgv_styles.Rows[rowIdx].Cells[6].Value as string;

				// subroutines check and move values into actual variables
				if (CheckName(rowIdx, 1, ref name))
					{
					_error			= true;
					_errorRowIdx	= rowIdx;
					_errorColumnIdx	= 1;
					break;
					}

				if (CheckDouble(rowIdx, 2, ref sheight))
					{
					_error			= true;
					_errorRowIdx	= rowIdx;
					_errorColumnIdx	= 2;
					break;
					}

				if (CheckDouble(rowIdx, 3, ref swidth))
					{
					_error			= true;
					_errorRowIdx	= rowIdx;
					_errorColumnIdx	= 3;
					break;
					}

				if (CheckAngle(rowIdx, 4, ref sangle))
					{
					_error			= true;
					_errorRowIdx	= rowIdx;
					_errorColumnIdx	= 4;
					break;
					}

				// string value validated, so convert and add
				double height		= System.Convert.ToDouble(sheight);
				double widthfactor	= System.Convert.ToDouble(swidth);
				double angle		= System.Convert.ToDouble(sangle);

				ts					= new SMText.TextStyle(name, font, height,
									  widthfactor, angle, descript, getdname);

				styles.Add(ts);
				}	// for rowIdx

			if (!_error)
				{
				// save changes
				foreach (SMText.TextStyle s in styles)		// foreach style
					{
					string getdname	= s.GetDwgName;
					// Each edited style is written back under the name held in its hidden
					// GetDwgName cell.
					SMTools.SetDwg(getdname, s);
					}

				// and the standards
				SMText.TextStyle ps	= SMSetup.GetStylePlanviewSmall();
				SMText.TextStyle pm	= SMSetup.GetStylePlanviewMedium();
				SMText.TextStyle pl	= SMSetup.GetStylePlanviewLarge();

				SMText.TextStyle sf	= SMSetup.GetStyleFilled();
				SMText.TextStyle ss	= SMSetup.GetStyleShadowed();
				SMText.TextStyle sd	= SMSetup.GetStyleDashed();
				SMText.TextStyle sdm	= SMSetup.GetStyleDimension();

				SMText.TextStyle profs	= SMSetup.GetStyleProfileSmall();
				SMText.TextStyle profm	= SMSetup.GetStyleProfileMedium();
				SMText.TextStyle profl	= SMSetup.GetStyleProfileLarge();

				SMText.TextStyle streetm	= SMSetup.GetStyleStreetMain();
				SMText.TextStyle streets	= SMSetup.GetStyleStreetSide();

				SMText.TextStyle lotr		= SMSetup.GetStyleLotRegular();
				SMText.TextStyle lots		= SMSetup.GetStyleLotShadowed();

				styles.Add(ps);
				styles.Add(pm);
				styles.Add(pl);

				styles.Add(profs);
				styles.Add(profm);
				styles.Add(profl);

				styles.Add(streetm);
				styles.Add(streets);

				styles.Add(lotr);
				styles.Add(lots);

				styles.Add(sf);	
				styles.Add(ss);
				styles.Add(sd);
				styles.Add(sdm);

				_drawingValues.TextStyles = styles;
				_ok			= true;
				Close();
				}
			else
				{
				// The form stays open with the failing cell selected.
				dgv_styles.CurrentCell = dgv_styles.Rows[_errorRowIdx].Cells[_errorColumnIdx];
				dgv_styles.Focus();
				dgv_styles.Select();
				Console.Beep();
				}
			}	// ok_Click

		private void btn_Cancel_Click(object sender, EventArgs e)
			{
			_ok = false;
			Close();
			}

		/// <summary>
		/// Only the first activation moves the cursor to the name cell of row 0; later activations
		/// leave it where it was.
		/// </summary>
		private void SetupTextStylesForm_Activated(object sender, EventArgs e)
			{
			if (_enterFirst)
				{
				dgv_styles.CurrentCell = dgv_styles.Rows[0].Cells[1];

				dgv_styles.Focus();
				dgv_styles.Select();
				}

			_enterFirst	= false;	// no repeat of above code
			}

		/// <summary>
		/// Picks the keys whose default grid handling is suppressed and whose move KeyUp performs
		/// instead: Return, Tab or Right in the font column; Left in column 0 or 1; Up on the first
		/// row or Down on the last; and Home or End anywhere. Comparing KeyData means keys with
		/// modifiers, such as Shift+Tab, are not flagged.
		/// </summary>
		private void dgv_styles_KeyDown(object sender, KeyEventArgs e)
			{
			DataGridViewCell dgvc	= dgv_styles.CurrentCell;
			int columnIdx			= dgvc.ColumnIndex;
			int rowIdx				= dgvc.RowIndex;
			int maxIdx				= dgv_styles.Rows.Count;
			int keyval				= e.KeyValue;

			if ( e.KeyData == Keys.Return   ||
				 e.KeyData == Keys.Tab      ||
				 e.KeyData == Keys.Right )
				{
				if (5 == columnIdx)
					{
					_enter = true;		// process on _KeyUp
					e.Handled = true;
					}
				}
			else if (e.KeyData == Keys.Left)
				{
				if ( 1 == columnIdx || 0 == columnIdx)
					{
					_enter = true;
					e.Handled = true;
					}
				}
			else if (e.KeyData == Keys.Up || e.KeyData == Keys.Down)
				{
				if (0 == rowIdx || (rowIdx+1) == maxIdx)
					{
					_enter = true;
					e.Handled = true;
					}
				}
			else if (e.KeyData == Keys.Home || e.KeyData == Keys.End)
				{
				_enter = true;
				e.Handled = true;
				}
			else
				{
				_enter = false;
				}
			}

		/// <summary>
		/// Performs the move flagged by KeyDown. Forward from the font column goes to the next
		/// row's name column, and from the last row it clears the selection and focuses OK. Left
		/// from column 0 or 1 goes to the previous row's font column, and from row 0 it focuses OK.
		/// Up and Down wrap: with 5 rows, Down on row 4 goes to row 0. Home goes to row 0, column
		/// 1, and End to the last row, column 5.
		/// </summary>
		private void dgv_styles_KeyUp(object sender, KeyEventArgs e)
			{
			bool fromBegin	= false;
			bool fromEnd	= false;
			int maxIdx		= dgv_styles.RowCount;
			int rowIdx		= dgv_styles.CurrentRow.Index;
			int columnIdx	= dgv_styles.CurrentCell.ColumnIndex;

			if (_enter)
				{
				_enter = false;

				if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Tab || e.KeyCode == Keys.Right)
					{
					if (5 == columnIdx)
						{
						columnIdx = 1;

						if ((rowIdx + 1) == maxIdx)
							{
							rowIdx		= 0;
							fromBegin	= true;
							}
						else
							rowIdx++;
						}	// end column 5
					else
						{
						columnIdx++;
						} // move right within the row

					if (fromBegin)
						{
						dgv_styles.ClearSelection();
						btn_OK.Focus();
						}
					else
						dgv_styles.CurrentCell = dgv_styles.Rows[rowIdx].Cells[columnIdx];
					}
				else if (e.KeyCode == Keys.Left)
					{
					if (1 == columnIdx || 0 == columnIdx)
						{
						columnIdx = 5;

						if (0 == rowIdx)
							{
							fromEnd = true;
							}
						else
							rowIdx--;
						}	// columIdx 1 or 0
					else
						{
						columnIdx--;

						}	// not 0
					if (fromEnd)
						{
						dgv_styles.ClearSelection();
						btn_OK.Focus();
						}
					else
						dgv_styles.CurrentCell = dgv_styles.Rows[rowIdx].Cells[columnIdx];
					}	//Keys.Left
				else if (e.KeyCode == Keys.Up)
					{
					if (0 == rowIdx)
						{
						rowIdx = maxIdx - 1;
						}
					else
						rowIdx--;
					dgv_styles.CurrentCell = dgv_styles.Rows[rowIdx].Cells[columnIdx];
					}	// Keys.Up
				else if (e.KeyCode == Keys.Down)
					{
					if ((rowIdx+1) == maxIdx)
						{
						rowIdx = 0;
						}
					else
						rowIdx++;
					dgv_styles.CurrentCell = dgv_styles.Rows[rowIdx].Cells[columnIdx];
					}	// Key down
				else if (e.KeyCode == Keys.Home)
					{
					rowIdx		= 0;
					columnIdx	= 1;
					dgv_styles.CurrentCell = dgv_styles.Rows[rowIdx].Cells[columnIdx];
					}
				else if (e.KeyCode == Keys.End)
					{
					rowIdx		= maxIdx - 1;
					columnIdx	= 5;
					dgv_styles.CurrentCell = dgv_styles.Rows[rowIdx].Cells[columnIdx];
					}

				base.OnKeyUp(e);
				}	// if _enter
			/*
			 * This code is a backup in case lost focus and other events did
			 * not report the errorRowIdx and errorColumn together as the
			 * current cell
			 */
			if (_error)
				{
				// After any key, a recorded error pulls the cursor back into the failing cell in
				// edit mode, so the keyboard cannot leave an invalid value behind.
				dgv_styles.CurrentCell = dgv_styles.Rows[_errorRowIdx].Cells[_errorColumnIdx];
				dgv_styles.BeginEdit(true);
				Console.Beep();
				}
			}

		/// <summary>
		/// Checks only the name, height, width and angle columns; the font column is not checked.
		/// _error is cleared first, so a valid edit removes the earlier error.
		/// </summary>
		private void dgv_styles_CellValueChanged(object sender, DataGridViewCellEventArgs e)
			{
			if (_startup)
				return;

			int rowIdx		= e.RowIndex;
			int columnIdx	= e.ColumnIndex;
			_error			= false;

			if (0 > rowIdx)			//	-1 if event from column header
				return;

			// "as string" yields null for non-string values, such as the doubles set by the
			// constructor, and those cells return early.
			string value = dgv_styles.Rows[rowIdx].Cells[columnIdx].Value as string;	// can only be a string

			if (null == value)
				return;

			if (1 == columnIdx)
				{
				if (CheckName(rowIdx, columnIdx, ref value))
					{
					_errorRowIdx	= rowIdx;
					_errorColumnIdx	= columnIdx;
					_error			= true;
					}
				}
			else if (2 == columnIdx || 3 == columnIdx)
				{
				if (CheckDouble(rowIdx, columnIdx, ref value))
					{
					_errorRowIdx	= rowIdx;
					_errorColumnIdx	= columnIdx;
					_error			= true;
					}
				}
			else if (4 == columnIdx)
				{
				if (CheckAngle(rowIdx, columnIdx, ref value))
					{
					_errorRowIdx	= rowIdx;
					_errorColumnIdx	= columnIdx;
					_error			= true;
					}
				}
			}

		/// <summary>
		/// Handling this event replaces the grid's default error dialog with a message naming the
		/// row and column.
		/// </summary>
		private void dgv_styles_DataError(object sender, DataGridViewDataErrorEventArgs e)
			{
			lbl_error.Text = "Error: Row: " + e.RowIndex + ", Column: " + e.ColumnIndex;
			}
		}	// end form class
	}	// end namespace VellaVo.ACADTools
