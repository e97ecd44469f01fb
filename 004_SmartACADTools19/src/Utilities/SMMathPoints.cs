using Autodesk.AutoCAD.Geometry;

namespace VellaVo.ACADTools
{
    public partial class SMMath
    {
        public partial class ArcData { public Point3d midPnt, radPnt; }
        public partial class Bulge2Arc { public Point3d radPnt, midPnt; }
        public partial class Arc2Bulge { public Point3d stPnt, edPnt; }
        public partial class Arc3Pnts { public Point3d stPnt, radPnt, edPnt; }
    }
}
