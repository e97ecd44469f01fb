// Stand-in for AutoCAD's nested-entity prompt: the answer names an entity by its handle (optionally followed by the
// picked point); an entity inside a block is reached through the first insert of that block, which is its container.
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        public PromptNestedEntityResult GetNestedEntity(string message)
        {
            PromptEntityResult r = GetEntity(message);
            if (r.Status != PromptStatus.OK) return new PromptNestedEntityResult(r.Status, r.ObjectId, r.PickedPoint, Matrix3d.Identity, new ObjectId[0]);
            ObjectId owner = r.ObjectId.Target.ownerId;
            BlockReference container = ((BlockTableRecord)owner.Target).IsLayout ? null : document.Database.objects.Values
                .OfType<BlockReference>().FirstOrDefault(b => !b.erased && b.blockTableRecord == owner);
            return container == null ? new PromptNestedEntityResult(PromptStatus.OK, r.ObjectId, r.PickedPoint, Matrix3d.Identity, new ObjectId[0])
                : new PromptNestedEntityResult(PromptStatus.OK, r.ObjectId, r.PickedPoint, container.BlockTransform, new[] { container.ObjectId });
        }
    }

    public sealed class PromptNestedEntityResult : PromptResult
    {
        private readonly ObjectId[] containers;
        internal PromptNestedEntityResult(PromptStatus s, ObjectId id, Point3d picked, Matrix3d transform, ObjectId[] containers) : base(s, "")
        {
            ObjectId = id; PickedPoint = picked; Transform = transform; this.containers = containers;
        }
        public ObjectId ObjectId { get; }
        public Point3d PickedPoint { get; }
        public Matrix3d Transform { get; }
        public ObjectId[] GetContainers() => (ObjectId[])containers.Clone();
    }
}
