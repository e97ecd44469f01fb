using System.Windows.Forms;

namespace VellaVo.Controls
{
    /// <summary>
    /// The grid of LorreZo's setup dialogs
    /// </summary>
    public class CustomDataGridView : DataGridView
    {
    }
}
