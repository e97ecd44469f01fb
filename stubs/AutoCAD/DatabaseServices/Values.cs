// Stand-in for AutoCAD's Autodesk.AutoCAD.DatabaseServices value types: ObjectId, Handle, TypedValue,
// ResultBuffer, DxfCode and the id collection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// ForNotify is absent here; AutoCAD's OpenMode also has it.
    /// </summary>
    public enum OpenMode { ForRead = 0, ForWrite = 1 }

    public partial struct Handle : IEquatable<Handle>
    {
        private readonly long value;
        public Handle(long value) { this.value = value; }
        public long Value => value;
        public static Handle Parse(string hex) => new Handle(long.Parse(hex, NumberStyles.HexNumber));
        public bool Equals(Handle h) => value == h.value;
        public override bool Equals(object o) => o is Handle h && Equals(h);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString("X");
    }

    public partial struct ObjectId : IEquatable<ObjectId>, IComparable<ObjectId>
    {
        internal readonly Database db;
        internal readonly long handle;
        internal ObjectId(Database db, long handle) { this.db = db; this.handle = handle; }
        public static ObjectId Null => default(ObjectId);
        public bool IsNull => db == null || handle == 0;
        public bool IsValid => !IsNull && db.objects.ContainsKey(handle);
        public bool IsErased => IsValid && db.objects[handle].IsErased;
        public Handle Handle => new Handle(handle);
        public Database Database => db;
        public Runtime.RXClass ObjectClass => IsValid ? Runtime.RXClass.GetClass(db.objects[handle].GetType()) : null;
        internal DBObject Target
        {
            get
            {
                if (IsNull) throw new Runtime.Exception(ErrorStatus.NullObjectId);
                if (!db.objects.TryGetValue(handle, out DBObject o)) throw new Runtime.Exception(ErrorStatus.NotInDatabase);
                return o;
            }
        }
        public DBObject GetObject(OpenMode mode) => GetObject(mode, false);
        public DBObject GetObject(OpenMode mode, bool openErased)
        {
            Transaction tr = db?.TransactionManager.TopTransaction;
            if (tr == null) throw new Runtime.Exception(ErrorStatus.NotApplicable, "No transaction is active.");
            return tr.GetObject(this, mode, openErased);
        }
        public bool Equals(ObjectId o) => handle == o.handle && (handle == 0 || db == o.db);
        public override bool Equals(object o) => o is ObjectId id && Equals(id);
        public override int GetHashCode() => handle.GetHashCode();
        public int CompareTo(ObjectId o) => handle.CompareTo(o.handle);
        public static bool operator ==(ObjectId a, ObjectId b) => a.Equals(b);
        public static bool operator !=(ObjectId a, ObjectId b) => !a.Equals(b);
        /// <summary>
        /// This prints the handle in decimal inside parentheses. AutoCAD prints the id's internal
        /// number.
        /// </summary>
        public override string ToString() => "(" + handle + ")";
    }

    public partial class ObjectIdCollection : IEnumerable
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { this.ids.AddRange(ids); }
        public int Count => ids.Count;
        public ObjectId this[int index] => ids[index];
        public int Add(ObjectId id) { ids.Add(id); return ids.Count - 1; }
        public bool Contains(ObjectId id) => ids.Contains(id);
        public void Clear() => ids.Clear();
        public IEnumerator GetEnumerator() => ids.GetEnumerator();
    }

    public enum DxfCode
    {
        /// <summary>
        /// Only the group codes this stub reads are listed. AutoCAD's DxfCode names many more.
        /// </summary>
        Operator = -4, Start = 0, Text = 1, LayerName = 8, Real = 40, Int32 = 90, Bool = 290, ExtendedDataRegAppName = 1001
    }

    public partial struct TypedValue : IEquatable<TypedValue>
    {
        public TypedValue(int typeCode) : this(typeCode, null) { }
        public TypedValue(int typeCode, object value) { TypeCode = (short)typeCode; Value = value; }
        public short TypeCode { get; }
        public object Value { get; }
        public bool Equals(TypedValue t) => TypeCode == t.TypeCode && Equals(Value, t.Value);
        public override bool Equals(object o) => o is TypedValue t && Equals(t);
        public override int GetHashCode() => TypeCode ^ (Value?.GetHashCode() ?? 0);
        public override string ToString() => "(" + TypeCode + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";
    }

    public sealed partial class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        internal readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public TypedValue[] AsArray() => values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => values.GetEnumerator();
        /// <summary>
        /// There is nothing to release here. AutoCAD's ResultBuffer frees its native buffer on
        /// Dispose.
        /// </summary>
        public void Dispose() { }
        public override string ToString() => "(" + string.Join(",", values.Select(v => v.ToString())) + ")";
    }
}
