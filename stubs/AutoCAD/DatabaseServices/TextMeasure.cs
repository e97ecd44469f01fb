// Stand-in for AutoCAD's measuring of text: a character is as wide as the text is high (times the width factor),
// a line of multiline text is spaced 5/3 of the height below the one before; the plain text of multiline text
// without its format codes; multiline text's background mask.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DBText
    {
        internal double widthFactor = 1;
        public double WidthFactor { get => widthFactor; set => Set(ref widthFactor, value); }
        public ObjectId TextStyleId { get => TextStyle; set => TextStyle = value; }

        /// <summary>The corners of the text's box from its position along its rotation.</summary>
        internal IEnumerable<Point3d> TextBox()
        {
            double w = textString.Length * height * widthFactor, c = Math.Cos(rotation), s = Math.Sin(rotation);
            foreach (var p in new[] { new Point2d(0, 0), new Point2d(w, 0), new Point2d(w, height), new Point2d(0, height) })
                yield return new Point3d(position.X + p.X * c - p.Y * s, position.Y + p.X * s + p.Y * c, position.Z);
        }
    }

    public partial class MText
    {
        internal bool backgroundFill, useBackgroundColor;
        internal double backgroundScaleFactor = 1.5;
        public bool BackgroundFill { get => backgroundFill; set => Set(ref backgroundFill, value); }
        public bool UseBackgroundColor { get => useBackgroundColor; set => Set(ref useBackgroundColor, value); }
        public double BackgroundScaleFactor { get => backgroundScaleFactor; set => Set(ref backgroundScaleFactor, value); }
        public ObjectId TextStyleId { get => TextStyle; set => TextStyle = value; }

        /// <summary>The text without format codes; \P breaks the line.</summary>
        public string Text => Regex.Replace(contents.Replace("\\P", "\r\n"), @"\\[ACFfHQTWp][^;]*;|\\[LlOoKk]|[{}]", "");
        private string[] Lines => Text.Split(new[] { "\r\n" }, StringSplitOptions.None);
        public double ActualWidth => Lines.Max(l => l.Length) * textHeight;
        public double ActualHeight => textHeight * (1 + (Lines.Length - 1) * 5.0 / 3.0);
    }
}
