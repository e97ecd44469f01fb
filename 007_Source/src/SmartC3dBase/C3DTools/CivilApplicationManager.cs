/*
 * Exposes the active Civil 3D document statically and defines a siteless-name constant.
 */
using Autodesk.Civil.ApplicationServices;

namespace VellaVo.C3DTools
{
    public class CivilApplicationManager
    {
        public static CivilDocument ActiveCivilDocument
        {
            // Read anew on every access, never cached.
            get { return CivilApplication.ActiveDocument; }
        }

        public CivilApplicationManager() { }
        public const string m_sSitelessName = "*Siteless*";
    }
}
