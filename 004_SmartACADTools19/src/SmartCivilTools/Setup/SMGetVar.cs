using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace VellaVo.ACADTools
{
    public partial class SMSetup
    {
        public partial class SMGetVar
        {
            public ObjectId CLayer, MLeaderstyle, DimStyle, TextStyle;
            public Point3d ViewCtr, UCSOrg, UCSXP1, UCSYP1;
            public Matrix3d CurrentUCS;
        }
    }
}
