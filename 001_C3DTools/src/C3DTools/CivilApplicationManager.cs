/*
 * Gives other code a shared string constant and a static shortcut to the active Civil 3D document.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;


namespace VellaVo.C3DTools
{
    public class CivilApplicationManager
    {
        public const string  m_sSitelessName = "*Siteless*";

        /// <summary>
        /// Nothing is cached, so each read returns whichever document CivilApplication currently
        /// reports as active.
        /// </summary>
        public static Autodesk.Civil.ApplicationServices.CivilDocument ActiveCivilDocument
        { get { return Autodesk.Civil.ApplicationServices.CivilApplication.ActiveDocument; } }
    }
}
