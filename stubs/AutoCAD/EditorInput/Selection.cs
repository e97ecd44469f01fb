// Stand-in for AutoCAD's selection of every entity that passes a filter (Editor.SelectAll): entities of all
// layouts, matched on entity type (DXF code 0) and layer (code 8) with AutoCAD's wildcards (* ? and
// comma-separated alternatives); "<and" / "and>" groups add nothing to the conditions, which all must hold.
// Also the editor's current UCS, from the drawing's UCS variables.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        /// <summary>The DXF names of entity kinds whose name differs from the upper-cased type name.</summary>
        internal static readonly Dictionary<string, string> DxfNames = new Dictionary<string, string>
        {
            ["Polyline"] = "LWPOLYLINE", ["Polyline2d"] = "POLYLINE", ["Polyline3d"] = "POLYLINE", ["DBPoint"] = "POINT",
            ["BlockReference"] = "INSERT", ["DBText"] = "TEXT", ["AttributeDefinition"] = "ATTDEF", ["AttributeReference"] = "ATTRIB", ["Table"] = "ACAD_TABLE",
        };

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            Database db = document.Database;
            var ids = new List<ObjectId>();
            foreach (ObjectId btrId in db.BlockTable())
            {
                var btr = (BlockTableRecord)btrId.Target;
                if (!btr.IsLayout) continue;
                foreach (ObjectId id in btr)
                    if (filter.values.All(v => Passes((Entity)id.Target, v))) ids.Add(id);
            }
            return new PromptSelectionResult(ids.Count > 0 ? PromptStatus.OK : PromptStatus.Error, new SelectionSet(ids));
        }

        private static bool Passes(Entity e, TypedValue condition)
        {
            switch (condition.TypeCode)
            {
                case (short)DxfCode.Operator: return "<and".Equals(condition.Value) || "and>".Equals(condition.Value) ? true : throw new NotSupportedException("Filter operator " + condition.Value);
                case (short)DxfCode.Start: return WildcardMatch(DxfNames.TryGetValue(e.GetType().Name, out string n) ? n : e.GetType().Name.ToUpperInvariant(), (string)condition.Value);
                case (short)DxfCode.LayerName: return WildcardMatch(e.Layer, (string)condition.Value);
                default: throw new NotSupportedException("Filter group code " + condition.TypeCode);
            }
        }

        private static bool WildcardMatch(string text, string pattern) =>
            pattern.Split(',').Any(p => Regex.IsMatch(text, "^" + Regex.Escape(p).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase));

        public Matrix3d CurrentUserCoordinateSystem
        {
            get
            {
                Database db = document.Database;
                return Matrix3d.AlignCoordinateSystem(Point3d.Origin, Vector3d.XAxis, Vector3d.YAxis, Vector3d.ZAxis,
                    db.Ucsorg, db.Ucsxdir, db.Ucsydir, db.Ucsxdir.CrossProduct(db.Ucsydir));
            }
            set
            {
                CoordinateSystem3d cs = value.CoordinateSystem3d;
                document.Database.SetVariable("UCSORG", cs.Origin); document.Database.SetVariable("UCSXDIR", cs.Xaxis); document.Database.SetVariable("UCSYDIR", cs.Yaxis);
            }
        }

        /// <summary>The drawing has no viewport objects: the view is seen through none.</summary>
        public ObjectId CurrentViewportObjectId => ObjectId.Null;
    }

    public sealed partial class SelectionFilter
    {
        internal readonly TypedValue[] values;
        public SelectionFilter(TypedValue[] value) { values = value; }
    }

    public sealed partial class SelectionSet
    {
        private readonly List<ObjectId> ids;
        internal SelectionSet(List<ObjectId> ids) { this.ids = ids; }
        public ObjectId[] GetObjectIds() => ids.ToArray();
    }

    public sealed partial class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus status, SelectionSet value) : base(status, "") { Value = value; }
        public SelectionSet Value { get; }
    }
}
