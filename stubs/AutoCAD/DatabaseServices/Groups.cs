// Stand-in for AutoCAD's groups (named or anonymous sets of entities in the ACAD_GROUP dictionary) and a block's
// draw order table, which orders the block's entities (the last is drawn on top).
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Group : DBObject
    {
        internal string description = "";
        internal bool selectable = true;
        internal List<ObjectId> entities = new List<ObjectId>();

        public Group() { }
        public Group(string grpDesc, bool selectable) { description = grpDesc; this.selectable = selectable; }
        public string Description => description;
        /// <summary>The group's key in the group dictionary; anonymous groups get *A1, *A2...</summary>
        public string Name => ownerId.IsValid ? ((DBDictionary)ownerId.Target).NameAt(ObjectId) : "";

        public void Append(ObjectIdCollection ids) { AssertWriteEnabled(); entities.AddRange(ids.Cast<ObjectId>()); }
        public void InsertAt(int index, ObjectIdCollection ids) { AssertWriteEnabled(); entities.InsertRange(index, ids.Cast<ObjectId>()); }
        /// <summary>The members not erased.</summary>
        public ObjectId[] GetAllEntityIds() => entities.Where(id => id.IsValid && !id.IsErased).ToArray();
    }

    public sealed partial class BlockTableRecord
    {
        internal ObjectId drawOrderTable;
        /// <summary>The block's draw order table, made when first asked for.</summary>
        public ObjectId DrawOrderTableId => drawOrderTable.IsValid ? drawOrderTable : drawOrderTable = db.AddObject(new DrawOrderTable(), ObjectId);
    }

    public partial class DrawOrderTable : DBObject
    {
        private BlockTableRecord Block => (BlockTableRecord)ownerId.Target;

        private void Move(ObjectIdCollection ids, System.Func<List<ObjectId>, int> at)
        {
            AssertWriteEnabled();
            BlockTableRecord btr = Block;
            db.TransactionManager.TopTransaction?.Snapshot(btr);
            var moved = ids.Cast<ObjectId>().Where(btr.entities.Contains).ToList();
            btr.entities.RemoveAll(moved.Contains);
            btr.entities.InsertRange(at(btr.entities), moved);
        }

        public void MoveToTop(ObjectIdCollection objectIds) => Move(objectIds, l => l.Count);
        public void MoveToBottom(ObjectIdCollection objectIds) => Move(objectIds, l => 0);
        public void MoveAbove(ObjectIdCollection objectIds, ObjectId target) => Move(objectIds, l => l.IndexOf(target) + 1);
        public void MoveBelow(ObjectIdCollection objectIds, ObjectId target) => Move(objectIds, l => System.Math.Max(0, l.IndexOf(target)));
    }
}
