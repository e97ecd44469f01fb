using Autodesk.AutoCAD.ApplicationServices;

namespace VellaVo.ACADTools
{
    /// <summary>
    /// Messages to the active drawing's command line
    /// </summary>
    public class EditorUtils
    {
        public static void Write(string message, params object[] args)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null) doc.Editor.WriteMessage(message, args);
        }
    }
}
