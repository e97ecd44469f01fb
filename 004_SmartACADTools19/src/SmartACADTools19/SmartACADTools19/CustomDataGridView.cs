using System.Windows.Forms;

namespace VellaVo.Controls
{
    /// <summary>
    /// The grid of LorreZo's setup dialogs; it tells of a cell's change only when the value differs from the one
    /// whose change is being handled (a handler that writes back the value it checked is not called again)
    /// </summary>
    public class CustomDataGridView : DataGridView
    {
        private object _changing;

        protected override void OnCellValueChanged(DataGridViewCellEventArgs e)
        {
            object value = e.RowIndex < 0 || e.ColumnIndex < 0 ? null : this[e.ColumnIndex, e.RowIndex].Value;
            if (value != null && value.Equals(_changing))
                return;
            object outer = _changing;
            _changing = value;
            try { base.OnCellValueChanged(e); }
            finally { _changing = outer; }
        }
    }
}
