// Stand-in for AutoCAD's nested-entity prompt result, which LorreZo's label functions (SMTools.InSide, InSideAng)
// take as an argument: the entity, the picked point, the transform of its container and the containers. No LorreZo
// command prompts for a nested entity, so nothing here makes one.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public sealed class PromptNestedEntityResult : PromptResult
    {
        private readonly ObjectId[] containers = new ObjectId[0];
        private PromptNestedEntityResult() : base(PromptStatus.None, "") { }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
        public Matrix3d Transform { get; }
        /// <summary>
        /// Always empty in this stub; AutoCAD lists the block references holding the entity.
        /// </summary>
        public ObjectId[] GetContainers() => (ObjectId[])containers.Clone();
    }
}
