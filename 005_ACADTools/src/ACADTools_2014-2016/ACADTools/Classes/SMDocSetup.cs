/*
 * Holds one static SMSetup instance, which every caller of SMDocument shares.
 */
using Autodesk.AutoCAD.EditorInput;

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
