// Stand-in for AutoCAD's Database header properties that LorreZo reads and sets (current layer, text style
// and size, ortho, plot style mode, tile mode, UCS), each kept in the drawing's system variable; the plot
// style of a layer; flags kept as 1/0; and ResultBuffer equality by content, as AutoCAD compares them.
using System;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class Database
    {
        public ObjectId Clayer
        {
            get => LayerTable()[(string)GetVariable("CLAYER")];
            set => SetVariable("CLAYER", ((LayerTableRecord)value.Target).Name);
        }
        public ObjectId Textstyle
        {
            get => ((SymbolTable)TextStyleTableId.Target)[(string)GetVariable("TEXTSTYLE")];
            set => SetVariable("TEXTSTYLE", ((TextStyleTableRecord)value.Target).Name);
        }
        public double Textsize => (double)GetVariable("TEXTSIZE");
        public bool Orthomode { get => (short)GetVariable("ORTHOMODE") != 0; set => SetVariable("ORTHOMODE", (short)(value ? 1 : 0)); }
        /// <summary>True when the drawing plots by colour-dependent styles (PSTYLEMODE 1).</summary>
        public bool PlotStyleMode => (short)GetVariable("PSTYLEMODE") == 1;
        public bool TileMode { get => (short)GetVariable("TILEMODE") == 1; set => SetVariable("TILEMODE", (short)(value ? 1 : 0)); }
        /// <summary>The drawing has no viewport objects: paper space is seen through none.</summary>
        public ObjectId PaperSpaceVportId => ObjectId.Null;
        public Point3d Ucsorg => (Point3d)GetVariable("UCSORG");
        public Vector3d Ucsxdir => (Vector3d)GetVariable("UCSXDIR");
        public Vector3d Ucsydir => (Vector3d)GetVariable("UCSYDIR");
        public Point3d Pucsorg => (Point3d)GetVariable("PUCSORG");
        public Vector3d Pucsxdir => (Vector3d)GetVariable("PUCSXDIR");
        public Vector3d Pucsydir => (Vector3d)GetVariable("PUCSYDIR");
        public ObjectId TableStyleDictionaryId => NamedDictionary("ACAD_TABLESTYLE");
    }

    public sealed partial class LayerTableRecord
    {
        internal string plotStyleName = "Normal";
        /// <summary>Only a drawing plotting by named styles gives layers a plot style name.</summary>
        public string PlotStyleName
        {
            get => plotStyleName;
            set
            {
                if (db != null && db.PlotStyleMode) throw new Runtime.Exception(Runtime.ErrorStatus.NotApplicable, "The drawing uses colour-dependent plot styles.");
                Set(ref plotStyleName, value);
            }
        }
    }

    public partial struct TypedValue
    {
        /// <summary>The value as the drawing keeps it: a flag (codes 290-299) as 1 or 0 (Int16).</summary>
        internal static TypedValue Stored(TypedValue v) => v.TypeCode >= 290 && v.TypeCode <= 299 && v.Value is bool b ? new TypedValue(v.TypeCode, (short)(b ? 1 : 0)) : v;
    }

    public sealed partial class ResultBuffer
    {
        public override bool Equals(object o) => o is ResultBuffer rb && values.SequenceEqual(rb.values);
        public override int GetHashCode() => values.Count;
    }
}
