/*
 * Returns the names of the font families installed on the system, read through System.Drawing, as
 * a list of strings.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using System.Drawing;

namespace VellaVo.ACADTools
{
    public class WindowsTools
    {
        public static List<string> GetWindowsFonts()
        {
            FontFamily[] ffl = FontFamily.Families;
            List<string> sl = new List<string>();
            // Names are added in the order the Families array gives them, so no installed fonts
            // yields an empty list.
            foreach (FontFamily ff in ffl)
            {
                sl.Add(ff.Name);
            }
            return sl;
        }
    }
}
