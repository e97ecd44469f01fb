// Stand-in for AutoCAD's Converter.AngleToString and SymbolUtilityServices.ValidateSymbolName: an angle (radians) in
// decimal degrees, grads ("g") or radians ("r") to the given places; a name checked against the characters AutoCAD
// does not allow in symbol names.
using System;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Runtime
{
    public enum AngularUnitFormat { DecimalDegrees = 0, Grads = 2, Radians = 3 }

    public static partial class Converter
    {
        public static string AngleToString(double value, AngularUnitFormat format, int precision)
        {
            string f = "F" + Math.Max(0, precision);
            switch (format)
            {
                case AngularUnitFormat.Grads: return (value * 200 / Math.PI).ToString(f, CultureInfo.InvariantCulture) + "g";
                case AngularUnitFormat.Radians: return value.ToString(f, CultureInfo.InvariantCulture) + "r";
                case AngularUnitFormat.DecimalDegrees: return (value * 180 / Math.PI).ToString(f, CultureInfo.InvariantCulture);
                default: throw new Exception(ErrorStatus.NotApplicable, "Angle format " + format);
            }
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public static partial class SymbolUtilityServices
    {
        /// <summary>Throws for an empty name or one holding &lt;&gt;/\":;?*,=` (or | when not allowed).</summary>
        public static void ValidateSymbolName(string name, bool allowVerticalBar)
        {
            if (string.IsNullOrEmpty(name) || name.IndexOfAny("<>/\\\":;?*,=`".ToCharArray()) >= 0 || (!allowVerticalBar && name.Contains("|")))
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput, "Invalid symbol name: " + name);
        }
    }
}
