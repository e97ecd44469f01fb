/*
 * Angle and rounding helpers: degree and radian conversion, normalizing radians into [0, 2π), a
 * direction flip that accounts for the view twist, the counterclockwise sweep between two angles,
 * and rounding or truncating to a number of decimals, where negative precision works on tens,
 * hundreds and so on.
 */
using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;

using System;
namespace LorreZo
{
    public class SMMath
    {
        public static double SMDTR(double angle)
        {
            return Math.PI * (angle / 180);
        }

        public static double SMRTD(double angle)
        {
            return angle * 180 / Math.PI;
        }

        /// <summary>
        /// Adds or subtracts 2π, one recursive step at a time, until the value lies in [0, 2π):
        /// -π/2 becomes 3π/2 and 5π becomes π.
        /// </summary>
        public static double SMNormR(double angle) //double angle -radians
        {
            if (angle < 0) return SMNormR(angle + (2 * Math.PI));
            else if (angle >= 2 * Math.PI) return SMNormR(angle - (2 * Math.PI));
            else return angle;
        }

        /// <summary>
        /// Adds VIEWTWIST to angle. When the normalized sum lies strictly between 100° and 280°, it
        /// returns angle turned by π; otherwise angle is returned unchanged. With no twist, 180°
        /// gives 0 and 90° stays 90°.
        /// </summary>
        public static double SMLATR(double angle) //double angle in radians
        {
            object oSys = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("VIEWTWIST");
            double viewTwist = (double)oSys;

            double delt = SMDTR(10.0);

            if ((SMNormR(angle + viewTwist) > ((Math.PI / 2) + delt)) && (SMNormR(angle + viewTwist) < ((3 * (Math.PI / 2) + delt))))
            {
                return SMNormR(angle + Math.PI);
            }
            else
            {
                return angle;
            }
        }

        /// <summary>
        /// Counterclockwise sweep from sangle to eangle: start 3π/2 and end π/2 give 2π + π/2 −
        /// 3π/2 = π, and equal angles give 0.
        /// </summary>
        public static double SMAATR(double sangle, double eangle)
        {
            if (sangle < eangle)
            {

                return eangle - sangle;

            }
            else if (eangle < sangle)
            {

                return (Math.PI * 2) + eangle - sangle;

            }
            else
            {

                return 0.0;
            }
        }

        public static double SMRound(double number, int precision)
        {
            //round a double from a precision
            double factor, intVal, result;
            factor = System.Math.Pow(10, System.Math.Abs(precision));
            intVal = 0.0;
            result = 0.0;
            // Negative precision rounds to a power of ten: 1234 with -2 becomes 12.34, then 12,
            // then 1200. Math.Round's default midpoint-to-even rule applies, so 2.5 rounds to 2.
            if (precision < 0)
            {
                intVal = (number / factor);
                //aplies traditional rounding to a whole number
                result = System.Math.Round(intVal, 0);
                //re-applie the factor to re-create the original power
                return result * factor;
            }
            else
            {
                return System.Math.Round(number, precision);
            }
        }

        public static double SMFix(double number, int precision)
        {
            //round a double
            double factor, intVal, result, floatVal, floatRslt;
            factor = System.Math.Pow(10, System.Math.Abs(precision));
            intVal = 0.0;
            result = 0.0;
            floatVal = 0.0;
            floatRslt = 0.0;
            if (precision < 0)
            {
                intVal = (number / factor);
                result = System.Math.Truncate(intVal);
                return result * factor;
            }
            else if (precision == 0)
            {
                return System.Math.Truncate(number);
            }
            else
            {
                // Truncates toward zero at the given decimals: 3.789 with 2 keeps 3 and 0.78,
                // giving 3.78, and -3.789 gives -3.78.
                intVal = System.Math.Truncate(number);
                floatVal = number - intVal;
                floatRslt = System.Math.Truncate(floatVal * factor);
                floatRslt = floatRslt / factor;
                return intVal + floatRslt;
            }
        }
    }
}
