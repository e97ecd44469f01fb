// Stand-in for AutoCAD's Database properties of drawing settings that LorreZo saves, sets and restores (units, angles,
// precisions, current colour, dimension and multileader style, linetype scales, the current annotation scale), each
// kept in the drawing's system variable.
using System;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum UnitsValue { Undefined = 0, Inches = 1, Feet = 2, Miles = 3, Millimeters = 4, Centimeters = 5, Meters = 6, Kilometers = 7 }

    public partial class Database
    {
        private int Int(string name) => Convert.ToInt32(GetVariable(name));
        private void Int(string name, int value) => SetVariable(name, (short)value);

        public int Aunits { get => Int("AUNITS"); set => Int("AUNITS", value); }
        public int Auprec => Int("AUPREC");
        public int Lunits { get => Int("LUNITS"); set => Int("LUNITS", value); }
        public int Luprec => Int("LUPREC");
        public int Dimzin => Int("DIMZIN");
        public bool Angdir { get => Int("ANGDIR") == 1; set => Int("ANGDIR", value ? 1 : 0); }
        public bool Regenmode { get => Int("REGENMODE") == 1; set => Int("REGENMODE", value ? 1 : 0); }
        public UnitsValue Insunits { get => (UnitsValue)Int("INSUNITS"); set => Int("INSUNITS", (int)value); }
        public double Angbase { get => (double)GetVariable("ANGBASE"); set => SetVariable("ANGBASE", value); }
        public double Celtscale { get => (double)GetVariable("CELTSCALE"); set => SetVariable("CELTSCALE", value); }
        public double Plinewid { get => (double)GetVariable("PLINEWID"); set => SetVariable("PLINEWID", value); }
        public double Dimscale => (double)GetVariable("DIMSCALE");
        public double Ltscale { get => (double)GetVariable("LTSCALE"); set => SetVariable("LTSCALE", value); }

        /// <summary>CECOLOR: BYLAYER, BYBLOCK or a colour number.</summary>
        public Color Cecolor
        {
            get
            {
                string c = (string)GetVariable("CECOLOR");
                // Only BYLAYER, BYBLOCK and colour numbers are read; a true colour, which CECOLOR
                // can hold in AutoCAD (such as an RGB value), fails to parse here.
                return c == "BYLAYER" ? Color.FromColorIndex(ColorMethod.ByLayer, 256) : c == "BYBLOCK" ? Color.FromColorIndex(ColorMethod.ByBlock, 0) : Color.FromColorIndex(ColorMethod.ByAci, short.Parse(c));
            }
            // A true colour is stored as its colour number only, unlike AutoCAD, which keeps the
            // true colour in CECOLOR.
            set => SetVariable("CECOLOR", value.IsByLayer ? "BYLAYER" : value.IsByBlock ? "BYBLOCK" : value.ColorIndex.ToString());
        }

        public ObjectId Dimstyle
        {
            get => ((SymbolTable)DimStyleTableId.Target)[(string)GetVariable("DIMSTYLE")];
            set => SetVariable("DIMSTYLE", ((SymbolTableRecord)value.Target).Name);
        }

        /// <summary>The current multileader style of the ACAD_MLEADERSTYLE dictionary; Null when the drawing has none.</summary>
        public ObjectId MLeaderstyle
        {
            get
            {
                var nod = (DBDictionary)NamedObjectsDictionaryId.Target;
                if (!nod.Contains("ACAD_MLEADERSTYLE")) return ObjectId.Null;
                var styles = (DBDictionary)nod.GetAt("ACAD_MLEADERSTYLE").Target;
                string name = (string)GetVariable("CMLEADERSTYLE");
                return styles.Contains(name) ? styles.GetAt(name) : ObjectId.Null;
            }
            set { if (!value.IsNull) SetVariable("CMLEADERSTYLE", ((DBDictionary)value.Target.ownerId.Target).NameAt(value)); }
        }

        /// <summary>The current annotation scale: CANNOSCALE names it, CANNOSCALEVALUE is paper units over drawing units.</summary>
        public AnnotationScale Cannoscale
        {
            get => new AnnotationScale { Name = (string)GetVariable("CANNOSCALE"), PaperUnits = 1, DrawingUnits = 1 / (double)GetVariable("CANNOSCALEVALUE") };
            set { SetVariable("CANNOSCALE", value.Name); SetVariable("CANNOSCALEVALUE", value.PaperUnits / value.DrawingUnits); }
        }
    }

    public class AnnotationScale
    {
        public string Name { get; set; }
        public double PaperUnits { get; set; }
        public double DrawingUnits { get; set; }
        public double Scale => PaperUnits / DrawingUnits;
    }
}
