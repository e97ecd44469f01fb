// Stand-in for AutoCAD's entity line weight (Autodesk.AutoCAD.DatabaseServices.Entity.LineWeight).
namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class Entity
    {
        internal LineWeight lineWeight = LineWeight.ByLayer;
        public LineWeight LineWeight { get => lineWeight; set => Set(ref lineWeight, value); }
    }
}
