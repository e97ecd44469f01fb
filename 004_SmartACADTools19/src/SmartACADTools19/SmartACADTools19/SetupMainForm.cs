/*
 * Builds a two-column table of labels and text boxes, one for each SMSetup.DrawingValues field
 * named before the '=' in _keys, and fills them by reflection. OK first converts every box into
 * its field's type and, only if all of them convert, writes each value into the drawing under the
 * setting named after the '='; the OK property then reads true. The Text Styles button opens a
 * second dialog on the same DrawingValues.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;

namespace VellaVo.ACADTools
{
    /// <summary>
    /// Drawing setup: the drawing values one per row, the way into the text styles, OK writes them into the drawing
    /// </summary>
    public class SetupMainForm : Form
    {
        // drawing value field = drawing setting it is kept under (LinearPrecision and AngularPrec are LUPREC / AUPREC)
        private static readonly string[] _keys = {
            "TemplateName=Template", "HorizontalScale=HorizScale", "UnitType=UnitType", "BearingType=BearType",
            "LinearPrecision=LUPREC", "AngularPrec=AUPREC", "CoordinatePrecision=CoorPrec", "ElevationPrecision=ElevPrec",
            "StationDelimiterPosition=StationDelimiterPosition", "PointNumber=PointNum", "Architectural=Architectural",
            "AnnotativeStyles=AnnotativeStyles", "DIMStyleName=DIMName", "DIMMLeaderName=MLDRName", "DimPostFeet=DIMFeetPost",
            "DimPostMeters=DIMMeterPost", "DimFeetToMeters=DIMFeetFAC", "DimMetersToFeet=DIMMeterFAC", "DIMArrowSize=DIMASZ",
            "DIMArrowFilled=DIMArrowTyp", "DIMALT=DIMALT", "DIMALTD=DIMFeetALTD", "DIMALTDM=DIMMeterALTD" };
        private readonly SMSetup.DrawingValues _drawingValues;
        /// <summary>
        /// Text boxes keyed by field name, so btn_OK_Click finds each box by splitting the same
        /// _keys entry.
        /// </summary>
        private readonly Dictionary<string, TextBox> _boxes = new Dictionary<string, TextBox>();
        private readonly Label lbl_error = new Label { Dock = DockStyle.Bottom };
        /// <summary>
        /// Stays false on Cancel, when the form is closed by its title bar, and whenever a value
        /// fails to convert.
        /// </summary>
        private bool _ok = false;

        public bool OK
        {
            get { return _ok; }
        }

        public SMSetup.DrawingValues DrawingValues
        {
            get { return _drawingValues; }
        }

        public SetupMainForm(SMSetup.DrawingValues dwgVal)
        {
            _drawingValues = dwgVal;
            Text = SMDefaults.ProgramName + " Drawing Setup";
            TableLayoutPanel grid = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoScroll = true };
            foreach (string key in _keys)
            {
                // Each name left of '=' must be a public instance field of SMSetup.DrawingValues;
                // a field holding null shows as an empty box.
                string field = key.Split('=')[0];
                TextBox box = new TextBox { Name = field, Width = 200, Text = Convert.ToString(typeof(SMSetup.DrawingValues).GetField(field).GetValue(dwgVal)) };
                grid.Controls.Add(new Label { Text = field, AutoSize = true });
                grid.Controls.Add(box);
                _boxes[field] = box;
            }
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35, FlowDirection = FlowDirection.RightToLeft };
            Button btn_OK = new Button { Name = "btn_OK", Text = "OK" }, btn_Cancel = new Button { Name = "btn_Cancel", Text = "Cancel" };
            Button btn_Styles = new Button { Name = "btn_Styles", Text = "Text Styles...", Width = 100 };
            btn_OK.Click += btn_OK_Click;
            btn_Cancel.Click += (s, e) => { _ok = false; Close(); };
            btn_Styles.Click += btn_Styles_Click;
            // A RightToLeft flow puts the first control at the right: Cancel is rightmost, then
            // OK, then Text Styles.
            buttons.Controls.AddRange(new Control[] { btn_Cancel, btn_OK, btn_Styles });
            // The grid is added first, so it is at the front of the z-order and is docked last; it
            // therefore fills the space the bottom-docked button row and error label leave.
            Controls.AddRange(new Control[] { grid, lbl_error, buttons });
            AcceptButton = btn_OK;
            CancelButton = btn_Cancel;
            ClientSize = new System.Drawing.Size(420, 600);
        }

        private void btn_Styles_Click(object sender, EventArgs e)
        {
            using (SetupTextStylesForm stylesForm = new SetupTextStylesForm(_drawingValues))
            {
                stylesForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Takes every value (a value that does not convert leaves the form open with the error shown) and writes them into the drawing
        /// </summary>
        private void btn_OK_Click(object sender, EventArgs e)
        {
            // This first pass only converts, so one bad box stops the method before the drawing
            // changes; fields converted before that box keep their new values in _drawingValues.
            foreach (string key in _keys)
            {
                FieldInfo field = typeof(SMSetup.DrawingValues).GetField(key.Split('=')[0]);
                try
                {
                    // The trimmed text goes through Convert.ChangeType with the current culture;
                    // for an Int32 field, text such as 2.5 throws and is handled in the catch.
                    field.SetValue(_drawingValues, Convert.ChangeType(_boxes[field.Name].Text.Trim(), field.FieldType));
                }
                catch (Exception)
                {
                    lbl_error.Text = "Error: " + field.Name + " requires a " + field.FieldType.Name + " value.";
                    _boxes[field.Name].Focus();
                    return;
                }
            }
            foreach (string key in _keys)
            {
                string name = key.Split('=')[1];
                object value = typeof(SMSetup.DrawingValues).GetField(key.Split('=')[0]).GetValue(_drawingValues);
                // Only names ending in upper-case PREC (LUPREC, AUPREC) become system variables,
                // which take a short, so those fields must hold an int: LinearPrecision 4 sets
                // LUPREC to 4. CoorPrec and ElevPrec end in lower case and go to SMTools.SetDwg.
                // Any field that is neither double nor int reaches the string cast.
                if (name.EndsWith("PREC")) Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable(name, (short)(int)value);
                else if (value is double) SMTools.SetDwg(name, (double)value);
                else if (value is int) SMTools.SetDwg(name, (int)value);
                else SMTools.SetDwg(name, (string)value);
            }
            // Reached only after every write has returned.
            _ok = true;
            Close();
        }
    }
}
