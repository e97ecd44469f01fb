using Autodesk.AutoCAD.EditorInput;
using SmartCivil;

namespace VellaVo.ACADTools
{
    public class SMDocSetup
    {
        public SMDocSetup()
        {

        }

        public static SMSetup SMDocument = new SMSetup();
    }
}
