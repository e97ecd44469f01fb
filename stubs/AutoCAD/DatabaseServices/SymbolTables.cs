// Stand-in for AutoCAD's symbol tables and their records: named records kept in order, looked up by
// name without regard to case, as AutoCAD does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract partial class SymbolTable : DBObject, IEnumerable
    {
        internal List<ObjectId> records = new List<ObjectId>();

        private IEnumerable<SymbolTableRecord> Live =>
            records.Select(id => (SymbolTableRecord)id.Target).Where(r => !r.erased);

        public bool Has(string key) => Live.Any(r => string.Equals(r.name, key, StringComparison.OrdinalIgnoreCase));

        public ObjectId this[string key]
        {
            get
            {
                SymbolTableRecord r = Live.FirstOrDefault(x => string.Equals(x.name, key, StringComparison.OrdinalIgnoreCase));
                if (r == null) throw new Runtime.Exception(ErrorStatus.KeyNotFound, key + " not found.");
                return r.ObjectId;
            }
        }

        public ObjectId Add(SymbolTableRecord value)
        {
            if (db != null) AssertWriteEnabled();
            if (string.IsNullOrEmpty(value.name)) throw new Runtime.Exception(ErrorStatus.InvalidInput, "A record needs a name.");
            if (Has(value.name)) throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, value.name + " already exists.");
            ObjectId id = db.AddObject(value, ObjectId);
            records.Add(id);
            return id;
        }

        public IEnumerator GetEnumerator() => Live.Select(r => r.ObjectId).ToList().GetEnumerator();
    }

    public abstract partial class SymbolTableRecord : DBObject
    {
        internal string name = "";
        public string Name
        {
            get => name;
            set
            {
                if (db != null && ownerId.IsValid && !string.Equals(name, value, StringComparison.OrdinalIgnoreCase) && ((SymbolTable)ownerId.Target).Has(value))
                    throw new Runtime.Exception(ErrorStatus.DuplicateRecordName, value + " already exists.");
                Set(ref name, value);
            }
        }
    }

    public sealed partial class BlockTable : SymbolTable { }
    public sealed partial class LayerTable : SymbolTable { }
    public sealed partial class TextStyleTable : SymbolTable { }
    public sealed partial class LinetypeTable : SymbolTable { }
    public sealed partial class RegAppTable : SymbolTable { }
    public sealed partial class DimStyleTable : SymbolTable { }
    public sealed partial class UcsTable : SymbolTable { }
    public sealed partial class ViewTable : SymbolTable { }
    public sealed partial class ViewportTable : SymbolTable { }

    public sealed partial class BlockTableRecord : SymbolTableRecord, IEnumerable
    {
        public const string ModelSpace = "*Model_Space";
        public const string PaperSpace = "*Paper_Space";
        internal List<ObjectId> entities = new List<ObjectId>();
        internal Point3d origin;

        /// <summary>
        /// Origin has only a getter in this stub, so a block's base point cannot be set here;
        /// AutoCAD's BlockTableRecord.Origin can also be set.
        /// </summary>
        public Point3d Origin => origin;
        public bool IsLayout => name.StartsWith("*Model_Space", StringComparison.OrdinalIgnoreCase) || name.StartsWith("*Paper_Space", StringComparison.OrdinalIgnoreCase);

        public ObjectId AppendEntity(Entity entity)
        {
            AssertWriteEnabled();
            ObjectId id = db.AddObject(entity, ObjectId);
            entities.Add(id);
            return id;
        }

        public IEnumerator GetEnumerator() => entities.Where(id => !id.IsErased).ToList().GetEnumerator();
    }

    public sealed partial class LayerTableRecord : SymbolTableRecord
    {
        internal Color color = Color.FromColorIndex(ColorMethod.ByAci, 7);
        internal string linetype = "Continuous";
        internal bool isOff, isFrozen, isPlottable = true;
        internal string description = "";

        public Color Color { get => color; set => Set(ref color, value); }
        /// <summary>
        /// The layer keeps its linetype by name here, where AutoCAD keeps the linetype's id. The
        /// getter looks that name up again on each read, so after the linetype is renamed it throws
        /// KeyNotFound. A layer not yet in a drawing gives ObjectId.Null.
        /// </summary>
        public ObjectId LinetypeObjectId
        {
            get => db == null ? ObjectId.Null : db.LinetypeTable()[linetype];
            set => Set(ref linetype, ((SymbolTableRecord)value.Target).Name);
        }
        public bool IsOff { get => isOff; set => Set(ref isOff, value); }
        public bool IsFrozen { get => isFrozen; set => Set(ref isFrozen, value); }
        public bool IsPlottable { get => isPlottable; set => Set(ref isPlottable, value); }
        public string Description { get => description; set => Set(ref description, value); }
    }

    public sealed partial class TextStyleTableRecord : SymbolTableRecord
    {
        internal string fileName = "";
        internal double textSize, xScale = 1, obliquingAngle;

        public string FileName { get => fileName; set => Set(ref fileName, value); }
        public double TextSize { get => textSize; set => Set(ref textSize, value); }
        public double XScale { get => xScale; set => Set(ref xScale, value); }
        public double ObliquingAngle { get => obliquingAngle; set => Set(ref obliquingAngle, value); }
    }

    public sealed partial class LinetypeTableRecord : SymbolTableRecord
    {
        internal string comments = "";
        public string Comments { get => comments; set => Set(ref comments, value); }
    }

    public sealed partial class RegAppTableRecord : SymbolTableRecord { }
    public sealed partial class DimStyleTableRecord : SymbolTableRecord { }

    public static partial class SymbolUtilityServices
    {
        public static ObjectId GetBlockModelSpaceId(Database db) => db.BlockTable()[BlockTableRecord.ModelSpace];
    }
}
