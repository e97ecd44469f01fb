// Stand-in for AutoCAD's COM application as the Civil 3D files use it (Autodesk.AutoCAD.Interop.IAcadApplication):
// its visibility, and GetInterfaceObject, which starts an application's COM server inside AutoCAD by its ProgID:
// the class registered under that ProgID, made for this AutoCAD application. Also the namespace
// Autodesk.AutoCAD.Interop.Common, which the files import.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Autodesk.AutoCAD.Interop
{
    public partial interface IAcadApplication
    {
        bool Visible { get; set; }
        object GetInterfaceObject(string ProgID);
    }

    public partial class AcadApplicationClass
    {
        public bool Visible { get; set; }

        public object GetInterfaceObject(string ProgID)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = a.GetTypes(); }
                catch (ReflectionTypeLoadException) { continue; }
                Type t = types.FirstOrDefault(x => string.Equals(x.GetCustomAttribute<ProgIdAttribute>()?.Value, ProgID, StringComparison.OrdinalIgnoreCase));
                if (t != null) return Activator.CreateInstance(t, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { this }, null);
            }
            throw new COMException("Problem in loading application: " + ProgID, unchecked((int)0x800401F3));
        }
    }
}

namespace Autodesk.AutoCAD.Interop.Common { internal static class InteropCommonPlaceholder { } }
