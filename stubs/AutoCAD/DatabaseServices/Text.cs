// Stand-in for AutoCAD's text entities: single-line text (DBText) and multiline text (MText), with their
// insertion point, rotation, height, justification and text style; and a text style's annotative state.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
        BottomLeft = 7, BottomCenter = 8, BottomRight = 9, BaseLeft = 10, BaseCenter = 11, BaseRight = 12,
        BaseAlign = 13, BottomAlign = 14, MiddleAlign = 15, TopAlign = 16, BaseFit = 17, BottomFit = 18,
        MiddleFit = 19, TopFit = 20, BaseMid = 21, BottomMid = 22, MiddleMid = 23, TopMid = 24
    }

    public enum AnnotativeStates { NotApplicable = 0, False = 1, True = 2 }

    public sealed partial class TextStyleTableRecord
    {
        internal AnnotativeStates annotative = AnnotativeStates.False;
        public AnnotativeStates Annotative { get => annotative; set => Set(ref annotative, value); }
    }

    public partial class DBText : Entity
    {
        internal string textString = "";
        internal Point3d position, alignmentPoint;
        internal double rotation, height = 0.2, oblique;
        internal AttachmentPoint justify = AttachmentPoint.BaseLeft;
        internal ObjectId textStyle;
        internal AnnotativeStates annotative = AnnotativeStates.False;

        public string TextString { get => textString; set => Set(ref textString, value); }
        public Point3d Position { get => position; set => Set(ref position, value); }
        public Point3d AlignmentPoint { get => alignmentPoint; set => Set(ref alignmentPoint, value); }
        public double Rotation { get => rotation; set => Set(ref rotation, value); }
        public double Height { get => height; set => Set(ref height, value); }
        public double Oblique { get => oblique; set => Set(ref oblique, value); }
        public AttachmentPoint Justify { get => justify; set => Set(ref justify, value); }
        public ObjectId TextStyle { get => textStyle; set => Set(ref textStyle, value); }
        public AnnotativeStates Annotative { get => annotative; set => Set(ref annotative, value); }

        internal override IEnumerable<Point3d> ExtentPoints() => TextBox();

        /// <summary>
        /// Only position, alignment point, rotation and height follow the matrix here: rotation
        /// adds the angle of the transformed X axis, and height is multiplied by its length.
        /// AutoCAD's DBText also carries its normal through the transform.
        /// </summary>
        public override void TransformBy(Matrix3d m)
        {
            AssertWriteEnabled();
            Vector3d x = m * Vector3d.XAxis;
            position = m * position; alignmentPoint = m * alignmentPoint;
            rotation += Math.Atan2(x.Y, x.X); height *= x.Length;
        }
    }

    public partial class MText : Entity
    {
        internal string contents = "";
        internal Point3d location;
        internal double rotation, textHeight = 0.2;
        internal AttachmentPoint attachment = AttachmentPoint.TopLeft;
        internal ObjectId textStyle;
        internal AnnotativeStates annotative = AnnotativeStates.False;

        public string Contents { get => contents; set => Set(ref contents, value); }
        public Point3d Location { get => location; set => Set(ref location, value); }
        public double Rotation { get => rotation; set => Set(ref rotation, value); }
        public double TextHeight { get => textHeight; set => Set(ref textHeight, value); }
        public AttachmentPoint Attachment { get => attachment; set => Set(ref attachment, value); }
        public ObjectId TextStyle { get => textStyle; set => Set(ref textStyle, value); }
        public AnnotativeStates Annotative { get => annotative; set => Set(ref annotative, value); }

        /// <summary>
        /// Here the extents are the single location point. AutoCAD's MText extents span the whole
        /// text box.
        /// </summary>
        internal override IEnumerable<Point3d> ExtentPoints() { yield return location; }

        public override void TransformBy(Matrix3d m)
        {
            AssertWriteEnabled();
            Vector3d x = m * Vector3d.XAxis;
            location = m * location;
            rotation += Math.Atan2(x.Y, x.X); textHeight *= x.Length;
        }
    }
}
