// Stand-in for AutoCAD's Autodesk.AutoCAD.Internal.Forms.HelpProvider: AutoCAD opens a help file at a topic;
// here the command line names the file and the topic it would show.
namespace Autodesk.AutoCAD.Internal.Forms
{
    public partial class HelpProvider
    {
        public string HelpFileName { get; set; }
        public void InvokeHelp(string topic) => ApplicationServices.Core.Application.Out.Write("\nHelp: " + HelpFileName + " (" + topic + ")\n");
    }
}
