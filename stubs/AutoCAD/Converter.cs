// Stand-in for AutoCAD's Autodesk.AutoCAD.Runtime.Converter: a distance written as text in decimal units to
// the given number of places (the drawing's LUPREC when none is given), as RTOS writes it.
using System;
using System.Globalization;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum DistanceUnitFormat { Decimal = 2 }
}

namespace Autodesk.AutoCAD.Runtime
{
    public static partial class Converter
    {
        public static string DistanceToString(double value, DistanceUnitFormat format, int precision)
        {
            if (precision < 0) precision = Convert.ToInt32(HostApplicationServices.WorkingDatabase.GetVariable("LUPREC"));
            return value.ToString("F" + precision, CultureInfo.InvariantCulture);
        }
    }
}
