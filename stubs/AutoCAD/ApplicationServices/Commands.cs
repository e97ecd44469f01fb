// Stand-in for AutoCAD's Application.ShowModalDialog (the plug-in's form opens as a modal window) and the document's
// CommandFailed event, which the plug-in's command reactor listens to.
using System.Windows.Forms;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static DialogResult ShowModalDialog(Form formToShow) => formToShow.ShowDialog();
    }

    public partial class Document
    {
        public event CommandEventHandler CommandFailed;
    }
}
