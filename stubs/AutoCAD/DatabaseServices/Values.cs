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
    public enum OpenMode { ForRead = 0, ForWrite = 1, ForNotify = 2 }

    public partial struct Handle : IEquatable<Handle>
    {
        private readonly long value;
        public Handle(long value) { this.value = value; }
        public long Value => value;
        public static Handle Parse(string hex) => new Handle(long.Parse(hex, NumberStyles.HexNumber));
        public bool Equals(Handle h) => value == h.value;
        public override bool Equals(object o) => o is Handle h && Equals(h);
        public override int GetHashCode() => value.GetHashCode();
        public static bool operator ==(Handle a, Handle b) => a.value == b.value;
        public static bool operator !=(Handle a, Handle b) => a.value != b.value;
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
        public static bool operator <(ObjectId a, ObjectId b) => a.handle < b.handle;
        public static bool operator >(ObjectId a, ObjectId b) => a.handle > b.handle;
        public override string ToString() => "(" + handle + ")";
    }

    public partial class ObjectIdCollection : IEnumerable
    {
        private readonly List<ObjectId> ids = new List<ObjectId>();
        public ObjectIdCollection() { }
        public ObjectIdCollection(ObjectId[] ids) { this.ids.AddRange(ids); }
        public int Count => ids.Count;
        public ObjectId this[int index] { get => ids[index]; set => ids[index] = value; }
        public int Add(ObjectId id) { ids.Add(id); return ids.Count - 1; }
        public void Remove(ObjectId id) => ids.Remove(id);
        public void RemoveAt(int index) => ids.RemoveAt(index);
        public void Insert(int index, ObjectId id) => ids.Insert(index, id);
        public bool Contains(ObjectId id) => ids.Contains(id);
        public int IndexOf(ObjectId id) => ids.IndexOf(id);
        public void Clear() => ids.Clear();
        public void CopyTo(ObjectId[] array, int index) => ids.CopyTo(array, index);
        public IEnumerator GetEnumerator() => ids.GetEnumerator();
    }

    public enum DxfCode
    {
        Invalid = -9999, XDictionary = -6, PReactors = -5, Operator = -4, XDataStart = -3, FirstEntityId = -2,
        HeaderId = -2, End = -1, Start = 0, Text = 1, XRefPath = 1, ShapeName = 2, BlockName = 2, AttributeTag = 2,
        SymbolTableName = 2, MlineStyleName = 2, SymbolTableRecordName = 2, AttributePrompt = 3, DimStyleName = 3,
        LinetypeProse = 3, TextFontFile = 3, Description = 3, DimPostString = 3, TextBigFontFile = 4,
        DimensionAlternativePrefixSuffix = 4, CLShapeName = 4, SymbolTableRecordComments = 4, Handle = 5,
        DimensionBlock = 5, LinetypeName = 6, TextStyleName = 7, LayerName = 8, CLShapeText = 9, XCoordinate = 10,
        YCoordinate = 20, ZCoordinate = 30, Elevation = 38, Thickness = 39, Real = 40, TxtSize = 40,
        ViewportHeight = 40, TxtStyleXScale = 41, ViewWidth = 41, ViewportAspect = 41, TxtStylePSize = 42,
        ViewLensLength = 42, ViewFrontClip = 43, ViewBackClip = 44, ShapeXOffset = 44, ShapeYOffset = 45,
        ViewHeight = 45, ShapeScale = 46, PixelScale = 47, LinetypeScale = 48, DashLength = 49, MlineOffset = 49,
        LinetypeElement = 49, Angle = 50, ViewportSnapAngle = 50, ViewportTwist = 51, Visibility = 60,
        LayerLinetype = 61, Color = 62, HasSubentities = 66, ViewportVisibility = 67, ViewportActive = 68,
        ViewportNumber = 69, Int16 = 70, ViewMode = 71, CircleSides = 72, ViewportZoom = 73, ViewportIcon = 74,
        ViewportSnap = 75, ViewportGrid = 76, ViewportSnapStyle = 77, ViewportSnapPair = 78, RegAppFlags = 71,
        TxtStyleFlags = 71, LinetypeAlign = 72, LinetypePdc = 73, Int32 = 90, Subclass = 100,
        EmbeddedObjectStart = 101, ControlString = 102, DimVarHandle = 105, UcsOrg = 110, UcsOrientationX = 111,
        UcsOrientationY = 112, XReal = 140, ViewBrightness = 141, ViewContrast = 142, Int64 = 160, XInt16 = 170,
        NormalX = 210, NormalY = 220, NormalZ = 230, XXInt16 = 270, Int8 = 280, RenderMode = 281, Bool = 290,
        XTextString = 300, BinaryChunk = 310, ArbitraryHandle = 320, SoftPointerId = 330, HardPointerId = 340,
        SoftOwnershipId = 350, HardOwnershipId = 360, LineWeight = 370, PlotStyleNameType = 380,
        PlotStyleNameId = 390, ExtendedInt16 = 400, LayoutName = 410, ColorRgb = 420, ColorName = 430,
        Alpha = 440, GradientObjType = 450, GradientPatType = 451, GradientTintType = 452, GradientColCount = 453,
        GradientAngle = 460, GradientShift = 461, GradientTintVal = 462, GradientColVal = 463,
        GradientName = 470, Comment = 999, ExtendedDataAsciiString = 1000, ExtendedDataRegAppName = 1001,
        ExtendedDataControlString = 1002, ExtendedDataLayerName = 1003, ExtendedDataBinaryChunk = 1004,
        ExtendedDataHandle = 1005, ExtendedDataXCoordinate = 1010, ExtendedDataWorldXCoordinate = 1011,
        ExtendedDataWorldXDisp = 1012, ExtendedDataWorldXDir = 1013, ExtendedDataYCoordinate = 1020,
        ExtendedDataWorldYCoordinate = 1021, ExtendedDataWorldYDisp = 1022, ExtendedDataWorldYDir = 1023,
        ExtendedDataZCoordinate = 1030, ExtendedDataWorldZCoordinate = 1031, ExtendedDataWorldZDisp = 1032,
        ExtendedDataWorldZDir = 1033, ExtendedDataReal = 1040, ExtendedDataDist = 1041, ExtendedDataScale = 1042,
        ExtendedDataInteger16 = 1070, ExtendedDataInteger32 = 1071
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
        public static bool operator ==(TypedValue a, TypedValue b) => a.Equals(b);
        public static bool operator !=(TypedValue a, TypedValue b) => !a.Equals(b);
        public override string ToString() => "(" + TypeCode + "," + Convert.ToString(Value, CultureInfo.InvariantCulture) + ")";
    }

    public sealed partial class ResultBuffer : IEnumerable<TypedValue>, IDisposable
    {
        internal readonly List<TypedValue> values = new List<TypedValue>();
        public ResultBuffer() { }
        public ResultBuffer(params TypedValue[] values) { this.values.AddRange(values); }
        public void Add(TypedValue value) => values.Add(value);
        public void Add(object value) => values.Add((TypedValue)value);
        public TypedValue[] AsArray() => values.ToArray();
        public IEnumerator<TypedValue> GetEnumerator() => values.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => values.GetEnumerator();
        public void Dispose() { }
        public override string ToString() => "(" + string.Join(",", values.Select(v => v.ToString())) + ")";
    }
}
