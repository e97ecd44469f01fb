// Stand-in for AutoCAD's multileaders (multiline text or a block with attributes as content) and dimensions (the
// measured value, its text override, format settings and text background fill).
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum ContentType { BlockContent = 1, MTextContent = 2 }

    public partial class MLeader : Entity
    {
        internal ContentType contentType = ContentType.MTextContent;
        internal MText mText = new MText();
        internal ObjectId blockContentId;
        internal Dictionary<string, string> attributes = new Dictionary<string, string>();

        public ContentType ContentType => contentType;
        /// <summary>A copy of the text; setting it replaces the leader's text.</summary>
        public MText MText { get => (MText)mText.Clone(); set => Set(ref mText, (MText)value.Clone()); }
        public ObjectId BlockContentId => blockContentId;

        /// <summary>The leader's attribute of the block content's attribute definition: the definition's text unless set.</summary>
        public AttributeReference GetBlockAttribute(ObjectId attdefId)
        {
            var def = (AttributeDefinition)attdefId.Target;
            var att = new AttributeReference();
            att.SetAttributeFromBlock(def, Matrix3d.Identity);
            if (attributes.TryGetValue(attdefId.Handle.ToString(), out string text)) att.textString = text;
            return att;
        }
        /// <summary>
        /// The extents here come from the text alone and leave out the leader lines and arrowhead,
        /// which AutoCAD's extents include.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints() => mText.ExtentPoints();
    }

    public abstract partial class Dimension : Entity
    {
        internal string dimensionText = "", dimpost = "", prefix = "", suffix = "";
        internal int dimtfill, dimdec = 4, dimzin, dimaunit, dimadec;

        public abstract double Measurement { get; }
        public string DimensionText { get => dimensionText; set => Set(ref dimensionText, value); }
        public string Dimpost => dimpost;
        public string Prefix => prefix;
        public string Suffix { get => suffix; set => Set(ref suffix, value); }
        public int Dimtfill { get => dimtfill; set => Set(ref dimtfill, value); }
        public int Dimdec { get => dimdec; set => Set(ref dimdec, value); }
        public int Dimzin { get => dimzin; set => Set(ref dimzin, value); }
        public int Dimaunit => dimaunit;
        public int Dimadec => dimadec;
    }

    public partial class AlignedDimension : Dimension
    {
        internal Point3d xLine1Point, xLine2Point, dimLinePoint;
        /// <summary>
        /// The dimensionStyle argument is ignored in this stub, whereas AutoCAD gives the new
        /// dimension that style.
        /// </summary>
        public AlignedDimension(Point3d xLine1Point, Point3d xLine2Point, Point3d dimLinePoint, string dimensionText, ObjectId dimensionStyle)
        {
            this.xLine1Point = xLine1Point; this.xLine2Point = xLine2Point; this.dimLinePoint = dimLinePoint; this.dimensionText = dimensionText;
        }
        public override double Measurement => xLine1Point.DistanceTo(xLine2Point);
        /// <summary>
        /// Only the three defining points count here, unlike AutoCAD, whose extents also take in
        /// the text and arrows.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints() => new[] { xLine1Point, xLine2Point, dimLinePoint };
        public override void TransformBy(Matrix3d m) { AssertWriteEnabled(); xLine1Point = m * xLine1Point; xLine2Point = m * xLine2Point; dimLinePoint = m * dimLinePoint; }
    }
}
