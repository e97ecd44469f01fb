// Stand-in for AutoCAD's dynamic blocks: a block's dynamic parameters (name, units, default value) are kept with its
// definition as the drawing file gives them; each insert holds its own values, which its property collection reads
// and, when the insert is open for write, sets.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DynamicBlockReferencePropertyUnitsType { Distance = 2 }

    public sealed partial class BlockTableRecord
    {
        internal sealed class DynamicParameter { public string Name; public DynamicBlockReferencePropertyUnitsType UnitsType; public object Value; }
        internal List<DynamicParameter> dynamicParameters = new List<DynamicParameter>();
        public bool IsDynamicBlock => dynamicParameters.Count > 0;
    }

    public partial class BlockReference
    {
        internal Dictionary<string, object> dynamicValues = new Dictionary<string, object>();
        private BlockTableRecord Block => (BlockTableRecord)blockTableRecord.Target;
        public bool IsDynamicBlock => Block.IsDynamicBlock;
        /// <summary>
        /// Gives the same id as the insert's block, whereas AutoCAD returns the dynamic definition
        /// when the insert uses an anonymous copy of it.
        /// </summary>
        public ObjectId DynamicBlockTableRecord => blockTableRecord;
        public DynamicBlockReferencePropertyCollection DynamicBlockReferencePropertyCollection =>
            new DynamicBlockReferencePropertyCollection(Block.dynamicParameters.Select(p => new DynamicBlockReferenceProperty(this, p)).ToList());
    }

    public sealed class DynamicBlockReferencePropertyCollection : IEnumerable
    {
        private readonly List<DynamicBlockReferenceProperty> properties;
        internal DynamicBlockReferencePropertyCollection(List<DynamicBlockReferenceProperty> properties) { this.properties = properties; }
        public IEnumerator GetEnumerator() => properties.GetEnumerator();
    }

    public sealed class DynamicBlockReferenceProperty
    {
        private readonly BlockReference owner;
        private readonly BlockTableRecord.DynamicParameter parameter;
        internal DynamicBlockReferenceProperty(BlockReference owner, BlockTableRecord.DynamicParameter parameter) { this.owner = owner; this.parameter = parameter; }
        public string PropertyName => parameter.Name;
        public DynamicBlockReferencePropertyUnitsType UnitsType => parameter.UnitsType;
        public object Value
        {
            get => owner.dynamicValues.TryGetValue(parameter.Name, out object v) ? v : parameter.Value;
            // Setting a value only records it on this insert; AutoCAD also updates the insert's
            // geometry.
            set { owner.AssertWriteEnabled(); owner.dynamicValues[parameter.Name] = value; }
        }
    }
}
