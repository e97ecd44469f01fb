// Stand-in for AutoCAD's external references: an xref is a block holding copies of another drawing file's model
// space (a JSON drawing, looked for as FindFile does), its path kept on the block. Attach and overlay make it,
// reload reads the file again, unload empties the block, bind makes it an ordinary block, detach erases it with its
// inserts.
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public sealed partial class BlockTableRecord
    {
        internal bool isFromOverlayReference, isUnloaded;
        public string PathName => pathName;
    }

    public partial class Database
    {
        public ObjectId AttachXref(string fileName, string blockName) => Xref(fileName, blockName, false);
        public ObjectId OverlayXref(string fileName, string blockName) => Xref(fileName, blockName, true);

        private ObjectId Xref(string fileName, string blockName, bool overlay)
        {
            if (BlockTable().Has(blockName)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, blockName + " already exists.");
            ObjectId id = Insert(blockName, ReadXref(fileName), true);
            var btr = (BlockTableRecord)id.Target;
            btr.pathName = fileName;
            btr.isFromOverlayReference = overlay;
            return id;
        }

        private Database ReadXref(string fileName)
        {
            var source = new Database(false, true);
            source.ReadDwgFile(HostApplicationServices.Current.FindFile(fileName, this, FindFileHint.XRefDrawing), FileShare.Read, true, "");
            return source;
        }

        private static BlockTableRecord XrefBlock(ObjectId id)
        {
            var btr = (BlockTableRecord)id.Target;
            if (!btr.IsFromExternalReference) throw new Runtime.Exception(ErrorStatus.InvalidInput, btr.name + " is not an external reference.");
            btr.db.TransactionManager.TopTransaction?.Snapshot(btr);
            return btr;
        }

        private void EmptyBlock(BlockTableRecord btr)
        {
            foreach (ObjectId e in btr.entities) objects[e.handle].erased = true;
            btr.entities.Clear();
        }

        public void DetachXref(ObjectId xrefId)
        {
            BlockTableRecord btr = XrefBlock(xrefId);
            foreach (BlockReference r in objects.Values.OfType<BlockReference>().Where(r => r.blockTableRecord == xrefId && !r.erased).ToList()) r.erased = true;
            EmptyBlock(btr);
            btr.erased = true;
        }

        public void BindXrefs(ObjectIdCollection xrefIds, bool insertBind)
        {
            // The insertBind flag is ignored: binding only clears the path, and the block keeps
            // its name and contents. AutoCAD's bind also renames or merges the xref's dependent
            // symbols, as insertBind chooses.
            foreach (ObjectId id in xrefIds) XrefBlock(id).pathName = "";
        }

        public void UnloadXrefs(ObjectIdCollection xrefIds)
        {
            foreach (ObjectId id in xrefIds) { BlockTableRecord btr = XrefBlock(id); EmptyBlock(btr); btr.isUnloaded = true; }
        }

        public void ReloadXrefs(ObjectIdCollection xrefIds)
        {
            foreach (ObjectId id in xrefIds)
            {
                BlockTableRecord btr = XrefBlock(id);
                string name = btr.name, path = btr.pathName;
                EmptyBlock(btr);
                btr.name = "*reloading";
                var fresh = (BlockTableRecord)Insert(name, ReadXref(path), true).Target;
                btr.entities = fresh.entities;
                foreach (ObjectId e in btr.entities) objects[e.handle].ownerId = id;
                fresh.erased = true;
                btr.name = name;
                btr.isUnloaded = false;
            }
        }
    }
}
