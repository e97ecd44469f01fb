// Stand-in for AutoCAD's COM interop (Autodesk.AutoCAD.Interop): the running AutoCAD application as a COM
// object, which Application.AcadApplication gives.
namespace Autodesk.AutoCAD.Interop
{
    public partial interface IAcadApplication { }
    public partial interface AcadApplication : IAcadApplication { }

    /// <summary>The AutoCAD application; the command line is the one running.</summary>
    public partial class AcadApplicationClass : AcadApplication
    {
        internal static readonly AcadApplicationClass Running = new AcadApplicationClass();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        public static object AcadApplication => Interop.AcadApplicationClass.Running;
    }
}
