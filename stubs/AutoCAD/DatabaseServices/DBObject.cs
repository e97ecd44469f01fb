// Stand-in for AutoCAD's DBObject and Entity: objects of the in-memory drawing, with owner, XData,
// erase state and the open mode a transaction gave them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class DBObject : RXObject, IDisposable
    {
        [NonSerialized] internal Database db;
        [NonSerialized] internal OpenMode? openMode;
        internal long handle;
        internal ObjectId ownerId;
        internal bool erased;
        internal ResultBuffer xdata;

        public ObjectId ObjectId => db == null ? ObjectId.Null : new ObjectId(db, handle);
        public Handle Handle => new Handle(handle);
        public ObjectId OwnerId => ownerId;
        public bool IsErased => erased;
        public bool IsWriteEnabled => db == null || openMode == OpenMode.ForWrite;

        /// <summary>Throws as AutoCAD does when a resident object is changed without being opened for write.</summary>
        protected internal void AssertWriteEnabled()
        {
            if (!IsWriteEnabled) throw new Runtime.Exception(ErrorStatus.NotOpenForWrite);
        }

        /// <summary>Sets a field of this object after checking that it is open for write.</summary>
        protected void Set<T>(ref T field, T value)
        {
            AssertWriteEnabled();
            field = value;
        }

        public void UpgradeOpen()
        {
            if (db == null) return;
            if (openMode == OpenMode.ForWrite) throw new Runtime.Exception(ErrorStatus.WasOpenedForWrite);
            db.TransactionManager.TopTransaction?.Snapshot(this);
            openMode = OpenMode.ForWrite;
        }

        public void Erase() => Erase(true);

        public virtual void Erase(bool erasing)
        {
            AssertWriteEnabled();
            if (erased == erasing) return;
            erased = erasing;
            if (db != null) db.OnErased(this);
        }

        /// <summary>The XData of every application; setting it replaces the data of the applications it names.</summary>
        public ResultBuffer XData
        {
            get => xdata == null || xdata.values.Count == 0 ? null : new ResultBuffer(xdata.AsArray());
            set
            {
                AssertWriteEnabled();
                var apps = SplitXData(xdata);
                foreach (var app in SplitXData(value))
                {
                    if (db != null && !db.HasRegApp(app.Key)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "Application " + app.Key + " is not registered.");
                    if (app.Value.Count <= 1) apps.Remove(app.Key); else apps[app.Key] = app.Value;
                }
                xdata = apps.Count == 0 ? null : new ResultBuffer(apps.Values.SelectMany(v => v).ToArray());
            }
        }

        private static Dictionary<string, List<TypedValue>> SplitXData(ResultBuffer rb)
        {
            var apps = new Dictionary<string, List<TypedValue>>(StringComparer.OrdinalIgnoreCase);
            List<TypedValue> current = null;
            if (rb == null) return apps;
            foreach (TypedValue tv in rb)
            {
                if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                {
                    string name = (string)tv.Value;
                    apps[name] = current = new List<TypedValue> { tv };
                }
                else if (current != null) current.Add(tv);
                else throw new Runtime.Exception(ErrorStatus.InvalidInput, "XData must start with an application name.");
            }
            return apps;
        }

        /// <summary>A copy of this object that belongs to no database.</summary>
        public virtual object Clone()
        {
            var copy = (DBObject)DrawingFile.Copy(this);
            copy.db = null;
            copy.handle = 0;
            copy.ownerId = ObjectId.Null;
            copy.erased = false;
            copy.openMode = null;
            return copy;
        }

        /// <summary>
        /// Dispose does nothing in this stub; AutoCAD's Dispose releases the wrapped native object
        /// and deletes it when it belongs to no database.
        /// </summary>
        public void Dispose() { }
        public override string ToString() => GetType().Name + " " + Handle;
    }

    public abstract partial class Entity : DBObject
    {
        internal string layer = "0";
        internal Color color = Color.FromColorIndex(ColorMethod.ByLayer, 256);
        internal bool visible = true;

        public string Layer
        {
            get => layer;
            set
            {
                if (db != null && !db.LayerTable().Has(value)) throw new Runtime.Exception(ErrorStatus.KeyNotFound, "Layer " + value + " not found.");
                Set(ref layer, value);
            }
        }
        public ObjectId LayerId
        {
            get => db == null ? ObjectId.Null : db.LayerTable()[layer];
            set => Layer = ((SymbolTableRecord)value.Target).Name;
        }
        public Color Color { get => color; set => Set(ref color, value); }
        public int ColorIndex { get => color.ColorIndex; set => Color = Color.FromColorIndex(ColorMethod.ByAci, (short)value); }
        /// <summary>
        /// Entity.Visible has only a getter in this stub, so nothing outside the stub can hide an
        /// entity; AutoCAD's Entity.Visible can also be set.
        /// </summary>
        public bool Visible => visible;

        public void SetDatabaseDefaults() => SetDatabaseDefaults(db ?? HostApplicationServices.WorkingDatabase);
        /// <summary>
        /// This stub copies only the current layer (CLAYER) onto the entity; AutoCAD's
        /// SetDatabaseDefaults also applies the drawing's current color, linetype, linetype scale,
        /// lineweight and visibility.
        /// </summary>
        public void SetDatabaseDefaults(Database database)
        {
            if (database == null) return;
            layer = (string)database.GetVariable("CLAYER");
        }

        /// <summary>Moves, turns or scales the entity; each kind of entity transforms its own geometry.</summary>
        public virtual void TransformBy(Matrix3d transform) => AssertWriteEnabled();

        public Entity GetTransformedCopy(Matrix3d transform)
        {
            var copy = (Entity)Clone();
            copy.TransformBy(transform);
            return copy;
        }
    }
}
