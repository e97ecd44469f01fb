// Stand-in for AutoCAD's Application.ShowModalDialog (the plug-in's form opens as a modal window) and the document's
// CommandFailed event, raised when a command stops on an error.
using System.Windows.Forms;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static DialogResult ShowModalDialog(Form formToShow) => formToShow.ShowDialog();
    }

    public partial class Document
    {
        internal void RaiseCommandFailed(string name) => CommandFailed?.Invoke(this, new CommandEventArgs(name));
        public event CommandEventHandler CommandFailed;
    }
}
