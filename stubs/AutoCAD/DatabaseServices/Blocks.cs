// Stand-in for AutoCAD's block attributes (definitions in a block, references on an insert), a block's
// external-reference state, and Database.Insert, which defines a block from another drawing's model space,
// bringing the layers and text styles its entities use.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class AttributeDefinition : DBText
    {
        internal string tag = "";
        internal bool constant;
        public string Tag { get => tag; set => Set(ref tag, value); }
        public bool Constant { get => constant; set => Set(ref constant, value); }
    }

    public partial class AttributeReference : DBText
    {
        internal string tag = "";
        public string Tag { get => tag; set => Set(ref tag, value); }

        /// <summary>Takes the definition's tag, text and text properties, placed by the insert's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attributeDefinition, Matrix3d blockTransform)
        {
            AttributeDefinition d = attributeDefinition;
            AssertWriteEnabled();
            tag = d.tag; textString = d.textString; position = d.position; alignmentPoint = d.alignmentPoint;
            rotation = d.rotation; height = d.height; oblique = d.oblique; justify = d.justify; textStyle = d.textStyle;
            layer = d.layer; color = d.color;
            TransformBy(blockTransform);
        }

        /// <summary>The position and alignment point stand as set: text is not measured here.</summary>
        public void AdjustAlignment(Database alignmentDb) => AssertWriteEnabled();
    }

    public sealed partial class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;
        internal AttributeCollection(BlockReference owner) { this.owner = owner; }
        public int Count => owner.attributes.Count;

        public ObjectId AppendAttribute(AttributeReference attribute)
        {
            owner.AssertWriteEnabled();
            if (owner.db == null) throw new Runtime.Exception(ErrorStatus.NotInDatabase, "The block reference is not in a drawing.");
            ObjectId id = owner.db.AddObject(attribute, owner.ObjectId);
            owner.attributes.Add(id);
            return id;
        }

        public IEnumerator GetEnumerator() => owner.attributes.GetEnumerator();
    }

    public partial class BlockReference
    {
        internal List<ObjectId> attributes = new List<ObjectId>();
        public AttributeCollection AttributeCollection => new AttributeCollection(this);
    }

    public sealed partial class BlockTableRecord
    {
        /// <summary>A block attached from another drawing keeps that drawing's path.</summary>
        internal string pathName = "";
        public bool IsFromExternalReference => pathName != "";
    }

    public partial class Database
    {
        /// <summary>A new block named blockName holding copies of the source drawing's model-space entities.</summary>
        public ObjectId Insert(string blockName, Database dataBase, bool preserveSourceDatabase)
        {
            // preserveSourceDatabase is ignored in this stub, and the source drawing is only read.
            // AutoCAD may leave the source drawing unusable when that argument is false.
            var block = new BlockTableRecord { Name = blockName };
            ObjectId blockId = AddRecord(BlockTable(), block);
            foreach (ObjectId id in (BlockTableRecord)dataBase.BlockTable()[BlockTableRecord.ModelSpace].Target)
            {
                var e = (Entity)((Entity)id.Target).Clone();
                Import(dataBase.LayerTable()[e.layer], LayerTable());
                if (e is DBText t) t.textStyle = Import(t.textStyle, (SymbolTable)TextStyleTableId.Target);
                block.entities.Add(AddObject(e, blockId));
            }
            return blockId;
        }

        private ObjectId AddRecord(SymbolTable table, SymbolTableRecord record)
        {
            TransactionManager.TopTransaction?.Snapshot(table);
            ObjectId id = AddObject(record, table.ObjectId);
            table.records.Add(id);
            return id;
        }

        /// <summary>This drawing's record of the same name as another drawing's record, copied when missing.</summary>
        private ObjectId Import(ObjectId sourceRecord, SymbolTable table)
        {
            if (sourceRecord.IsNull) return sourceRecord;
            var record = (SymbolTableRecord)sourceRecord.Target;
            return table.Has(record.name) ? table[record.name] : AddRecord(table, (SymbolTableRecord)record.Clone());
        }
    }
}
