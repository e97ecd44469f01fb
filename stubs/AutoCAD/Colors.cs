// Stand-in for AutoCAD's Autodesk.AutoCAD.Colors: a colour by layer, by block, by index or by RGB.
using System;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod { ByLayer = 192, ByBlock = 193, ByColor = 194, ByAci = 195, None = 200 }

    public sealed partial class Color
    {
        internal ColorMethod method;
        internal short index;
        internal byte red, green, blue;

        public ColorMethod ColorMethod => method;
        public short ColorIndex => index;
        public bool IsByLayer => method == ColorMethod.ByLayer;
        public bool IsByBlock => method == ColorMethod.ByBlock;

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            if (colorMethod == ColorMethod.ByLayer) colorIndex = 256;
            if (colorMethod == ColorMethod.ByBlock) colorIndex = 0;
            return new Color { method = colorMethod, index = colorIndex };
        }

        public static Color FromRgb(byte red, byte green, byte blue) =>
            new Color { method = ColorMethod.ByColor, index = -1, red = red, green = green, blue = blue };

        public override bool Equals(object o) => o is Color c && c.method == method && c.index == index && c.red == red && c.green == green && c.blue == blue;
        public override int GetHashCode() => (int)method ^ index ^ (red << 16 | green << 8 | blue);
        public override string ToString() => method == ColorMethod.ByColor ? red + "," + green + "," + blue : method == ColorMethod.ByAci ? index.ToString() : method.ToString().Substring(2).ToUpperInvariant();
    }
}
