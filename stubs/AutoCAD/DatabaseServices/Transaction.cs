// Stand-in for AutoCAD's transactions: nested, each remembers what it opened for write and what was
// appended under it, so that one disposed without Commit puts the drawing back as it was.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class TransactionManager
    {
        internal readonly Database db;
        internal readonly Stack<Transaction> stack = new Stack<Transaction>();
        internal TransactionManager(Database db) { this.db = db; }

        public Transaction TopTransaction => stack.Count == 0 ? null : stack.Peek();

        public Transaction StartTransaction()
        {
            var tr = new Transaction(this);
            stack.Push(tr);
            return tr;
        }

        public void AddNewlyCreatedDBObject(DBObject obj, bool add) => TopTransaction?.AddNewlyCreatedDBObject(obj, add);

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased)
        {
            Transaction tr = TopTransaction;
            // A call with no open transaction throws NotApplicable here. AutoCAD reports
            // NoActiveTransactions.
            if (tr == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "No transaction is active.");
            return tr.GetObject(id, mode, openErased);
        }
    }

    public partial class Transaction : IDisposable
    {
        private readonly TransactionManager manager;
        private readonly Dictionary<DBObject, string> snapshots = new Dictionary<DBObject, string>();
        private readonly List<DBObject> appended = new List<DBObject>();
        private readonly HashSet<DBObject> opened = new HashSet<DBObject>();
        private bool ended;

        internal Transaction(TransactionManager manager) { this.manager = manager; }

        public TransactionManager TransactionManager => manager;

        public DBObject GetObject(ObjectId id, OpenMode mode) => GetObject(id, mode, false, false);
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased) => GetObject(id, mode, openErased, false);
        /// <summary>
        /// This stub ignores forceOpenOnLockedLayer and never checks the layer. AutoCAD refuses to
        /// open an entity on a locked layer for write unless the call forces it.
        /// </summary>
        public DBObject GetObject(ObjectId id, OpenMode mode, bool openErased, bool forceOpenOnLockedLayer)
        {
            DBObject obj = id.Target;
            if (obj.erased && !openErased) throw new Runtime.Exception(ErrorStatus.WasErased);
            opened.Add(obj);
            if (mode == OpenMode.ForWrite) Snapshot(obj);
            if (obj.openMode != OpenMode.ForWrite) obj.openMode = mode;
            return obj;
        }

        /// <summary>
        /// The add flag is ignored, so false does not take the object out of the transaction as it
        /// does in AutoCAD. An object with no database is not tracked at all.
        /// </summary>
        public void AddNewlyCreatedDBObject(DBObject obj, bool add) { if (obj.db != null) opened.Add(obj); }

        /// <summary>Remembers how the object was before this transaction changed it.</summary>
        internal void Snapshot(DBObject obj)
        {
            if (obj.db == null || snapshots.ContainsKey(obj) || appended.Contains(obj)) return;
            snapshots[obj] = DrawingFile.Write(obj);
            opened.Add(obj);
        }

        internal void Appended(DBObject obj) { appended.Add(obj); opened.Add(obj); }

        public void Commit()
        {
            if (ended) return;
            End();
            Transaction parent = manager.TopTransaction;
            if (parent != null)
            {
                foreach (var s in snapshots) if (!parent.snapshots.ContainsKey(s.Key) && !parent.appended.Contains(s.Key)) parent.snapshots[s.Key] = s.Value;
                parent.appended.AddRange(appended);
                parent.opened.UnionWith(opened);
            }
        }

        public void Abort()
        {
            if (ended) return;
            End();
            foreach (var s in snapshots) DrawingFile.Restore(s.Key, s.Value);
            foreach (DBObject obj in appended)
            {
                manager.db.objects.Remove(obj.handle);
                obj.db = null;
            }
        }

        private void End()
        {
            ended = true;
            if (manager.stack.Count > 0 && manager.stack.Peek() == this) manager.stack.Pop();
            else if (manager.stack.Contains(this))
            {
                var rest = manager.stack.Where(t => t != this).Reverse().ToList();
                manager.stack.Clear();
                foreach (var t in rest) manager.stack.Push(t);
            }
            if (manager.stack.Count == 0)
                foreach (DBObject obj in opened) obj.openMode = null;
        }

        public void Dispose() { if (!ended) Abort(); }
    }
}
