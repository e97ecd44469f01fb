using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;

namespace VellaVo.ACADTools
{
	/// <summary>
	/// Validators share the static errString, and each call overwrites it, so read ErrString right
	/// after the call it belongs to. StrInt, StrFloat, StrTxt, StrName and SNValid return true when
	/// the input is invalid; StrExcelRange returns true when it is valid.
	/// </summary>
	public class SMString
	{
		private static string errString;

		public static string ErrString
		{
			get { return errString; }
		}

		/// <summary>
		/// bits selects the rules: 1 = a value is required, 2 = zero rejected, 4 = negative
		/// rejected, and combinations add, so 7 requires a positive nonzero value. With bits 0,
		/// empty text still fails parsing and is reported. Examples: ("-3", 5) is invalid with
		/// "Value must be positive."; ("", 4) is valid.
		/// </summary>
		public static bool StrInt(string txt, int bits)
		{
			string eTxt = "";
			errString = "";

			txt = txt.Trim();
			int iTxt;
			bool b = Int32.TryParse(txt, out iTxt);

			switch (bits)
			{
				case 2:
				case 3:
					eTxt = "Value must be nonzero.";
					break;
				case 4:
				case 5:
					eTxt = "Value must be positive.";
					break;
				case 6:
				case 7:
					eTxt = "Value must be positive and nonzero.";
					break;
				default:
					break;
			}

			if ("" == txt && (1 == bits || 3 == bits ||
				5 == bits || 7 == bits))
			{
				errString = "Requires an integer value.";
				return true;
			}
			if ("" == txt && (2 == bits || 4 == bits || 6 == bits))
			{
				return false;
			}

			if (!b)
			{
				errString = "Requires an integer value.";
				return true;
			}

			// Zero is accepted here before the sign test, so "-0" passes for bits 4 and 5 but
			// fails for 6 and 7.
			if (0 == Convert.ToInt32(txt) && (1 == bits ||
				4 == bits || 5 == bits))
			{
				return false;
			}

			// The sign is judged by the presence of '-' in the text, not by the parsed value.
			if (txt.Contains("-") && (4 == bits ||
				5 == bits || 6 == bits || 7 == bits))
			{
				errString = eTxt;
				return true;
			}

			if ((2 == bits || 3 == bits || 6 == bits || 7 == bits) &&
				0 == Convert.ToInt32(txt))
			{
				errString = eTxt;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same bit rules and messages as StrInt, but parsed with Double.TryParse.
		/// </summary>
		public static bool StrFloat(string txt, int bits)
		{
			string eTxt = "";
			errString = "";

			txt = txt.Trim();
			double dTxt;
			bool b = Double.TryParse(txt, out dTxt);

			switch (bits)
			{
				case 2:
				case 3:
					eTxt = "Value must be nonzero.";
					break;
				case 4:
				case 5:
					eTxt = "Value must be positive.";
					break;
				case 6:
				case 7:
					eTxt = "Value must be positive and nonzero.";
					break;
				default:
					break;
			}

			if ("" == txt && (1 == bits || 3 == bits ||
				5 == bits || 7 == bits))
			{
				errString = "Requires numeric value.";
				return true;
			}
			if ("" == txt && (2 == bits || 4 == bits || 6 == bits))
			{
				return false;
			}

			if (!b)
			{
				errString = "Requires numeric value.";
				return true;
			}

			if (0 == Convert.ToDouble(txt) && (1 == bits ||
				4 == bits || 5 == bits))
			{
				return false;
			}

			if (txt.Contains("-") && (4 == bits ||
				5 == bits || 6 == bits || 7 == bits))
			{
				errString = eTxt;
				return true;
			}

			if ((2 == bits || 3 == bits || 6 == bits || 7 == bits) &&
				0 == Convert.ToDouble(txt))
			{
				errString = eTxt;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Rejects digits, the listed ASCII punctuation and the space. Every other character
		/// passes, and an empty string is valid.
		/// </summary>
		public static bool StrTxt(string txt)
		{
			errString = "";
			char[] TxtBad1 = new char[]                                 // use for text ===
					  { '1', '2', '3', '4', '5', '6', '7', '8', '9',
						'0', '-', '=', '`' };
			char[] TxtBad2 = new char[]		 // use for text ===
					  { '~', '!', '@', '#', '$', '%', '^', '&', '*',
						'(', ')', '_', '+' };
			char[] TxtBad3 = new char[]		 // use for text ===
					  { '[', ']', '\\', '{', '}', '|', ';', '\'', ':', '\"',
						',',  '.', '/', '<', '>', '?' , ' '};

			if (0 <= (txt.IndexOfAny(TxtBad1)))
			{
				errString = "Requires alphabetic characters only.";
				return true;
			}
			if (0 <= (txt.IndexOfAny(TxtBad2)))
			{
				errString = "Requires alphabetic characters only.";
				return true;
			}
			if (0 <= (txt.IndexOfAny(TxtBad3)))
			{
				errString = "Requires alphabetic characters only, no spaces.";
				return true;
			}

			return false;
		}

		/// <summary>
		/// Whitespace-only names fail. The 255 limit counts the untrimmed text.
		/// </summary>
		public static bool StrName(string txt)
		{
			errString = "";
			char[] TxtBad1 = new char[]   // characters not allowed for names - use with Acad AN ATTN DT DN -
					  { '<', '>', '/', '\\', '\"', ':', '?', '*', '|', ',',
						'=', '`', ';' };

			if ("" == (txt.Trim()))
			{
				errString = "Requires at least one character.";
				return true;
			}

			if (0 <= (txt.IndexOfAny(TxtBad1)))
			{
				errString = "Invalid charater <>/\\\":?*|,=`; in name.";
				return true;
			}

			if (255 < (txt.Length))
			{
				errString = "Maximum length allowed is 255 charater.";
				return true;
			}

			return false;
		}

		public static bool SNValid(string txt)
		{
    try
    {
      // Returns false when the name is a valid symbol table name. The vertical bar is not allowed.
      SymbolUtilityServices.ValidateSymbolName(txt, false);
     return false;
    }
    catch
    {
      errString = "Invalid character(s) in name: <>/\\\":?*|,=`\"";
      return true;
    }

		}

		/// <summary>
		/// Formats a station as the leading whole digits + "+" + the last `location` whole digits
		/// and the decimals. Examples: 12345.68 with precision 2 and location 2 gives "123+45.68";
		/// 45 with precision 0 and location 2 gives "0+45"; 5.5 with precision 1 and location 2
		/// gives "0+05.5". The sign is stripped first and put back in front. Assumes the converted
		/// text has exactly `precision` decimals.
		/// </summary>
		public static string DoSta(double station, int precision, int location)
		{
			string aStaS;
			if (station < 0)
			{
				station = Math.Abs(station);
				aStaS = "-";
			}
			else
			{
				aStaS = "";
			}

			string convTxtSta = Converter.DistanceToString(station, DistanceUnitFormat.Decimal, precision); // Land

			string staS;
			int temp2;
			if (0 == precision)
			{
				temp2 = convTxtSta.Length;
			}  // adjust for number without decimal point
			else
			{
				// Subtracting precision + 1 removes the decimals and the point, leaving the number
				// of whole digits.
				temp2 = convTxtSta.Length - (precision + 1);
			}

			if (location < 1) // no plus wanted
			{
				return aStaS + convTxtSta;
			}
			else if (temp2 == location) // one digit longer the location
			{
				return aStaS + "0+" + convTxtSta;
			}
			else if (temp2 < location)
			{
				staS = "";
				for (int i = 0; i < (location - temp2); i++)
				{
					staS = staS + "0";
				}
				return aStaS + "0+" + staS + convTxtSta;
			}
			else
			{
				return aStaS + convTxtSta.Substring(0, temp2 - location) + "+" + convTxtSta.Substring(temp2 - location);
			}
		}

		public static string DoNum(Double num, int precision)
		{
			string aNumS = "";
			if (num < 0)
			{
				num = Math.Abs(num);
				aNumS = "-";
			}
			else
			{
				aNumS = "";
			}

			string convTxtNum = RToS(num, 0, precision);  // Land
			string convTxtZero = RToS(num, 0, 0);  // Land
			// extraZ is the number of decimals actually produced. If the converter returns fewer
			// digits than requested, precision is lowered so the whole-digit count below stays
			// right.
			int extraZ = convTxtNum.Length - convTxtZero.Length - 1;
			precision = Math.Min(precision, extraZ);

			int temp2;
			int decPnt1;
			int decPnt2;
			int Count = 1;
			if (0 == precision)
			{
				temp2 = convTxtNum.Length;
				decPnt1 = temp2;                      // index past decimal point
				decPnt2 = 0;                          // index of decimal point
			}  // adjust for number without decimal point
			else
			{
				temp2 = convTxtNum.Length - (precision + 1);
				decPnt1 = convTxtNum.Length;                    // index past decimal point
				decPnt2 = precision + 1;                        // index of decimal point
			}

			if (temp2 <= 3) // less than 3 whole digits - add negative sign
			{
				convTxtNum = aNumS + convTxtNum;
				return convTxtNum;
			}
			else
			{
				// Example: "1234567.50" has 7 whole digits, so floor(6/3) = 2 commas. Split
				// indexes are counted from the left of the original text, and each new comma lands
				// left of the previous one, so the prefix being split never shifts. The passes
				// give "1234,567.50", then "1,234,567.50".
				double czTemp = Math.Floor((temp2 - 1) / 3.0); // number of commas needed
				for (int i = 0; i < czTemp; i++)
				{
					int temp3 = decPnt1 - (decPnt2 + Count * 3);
					int temp4 = decPnt1 - (decPnt2 + Count * 3);

					string aNum = convTxtNum.Substring(0, temp3);                    // put in number with a comma
					string bNum = convTxtNum.Substring(temp4);
					convTxtNum = aNum + "," + bNum;
					Count++;           // count if there is mroe than one comma
				}  // end for loop i
				// The sign is added last so it is not counted as a digit.
				convTxtNum = aNumS + convTxtNum;
				return convTxtNum;
			}
		}
    
    /// <summary>
    /// To convert double to a string. by special rules.
    /// </summary>
    /// <param name="number">the number to be converted</param>
    /// <param name="truncate">the number of whole digits kept, 0 keeps all</param>
    /// <param name="precision">the number of the digital after decimal</param>
    /// <returns>converted string</returns>
    public static string RToS(Double number, int truncate, int precision)
    {
  			// Example: 12345.67 with truncate 2 keeps 45.67, and precision 2 gives "45.67". For
  			// negative numbers the remainder and the fraction are both negative, so the sign is
  			// kept.
  			precision = Math.Abs(precision);  // requires 0 or greater
  			long tens = (long)Math.Pow(10, Math.Abs(truncate));
  			long rem = 0;
  			double temp1 = 0.0;
  			double temp2 = 0.0;
  			double temp3 = 0.0;
  
        temp1 = Math.Truncate(number); 
        temp2 = number - temp1;
  			if (0 != truncate)
  			{
  				Math.DivRem((long)temp1, tens, out rem);
  				temp3 = Convert.ToDouble(rem);
  			}
  			else
  			{
  				temp3 = temp1;
  			} 
				return Converter.DistanceToString(temp3 + temp2, DistanceUnitFormat.Decimal, precision); 
    }

		/// <summary>
		/// To convert angle radian to a ddd.mmssss string.
		/// </summary>
		/// <param name="radian">the angle in radian</param>
		/// <returns>converted string</returns>
		public static string RtoDMS(double radian)
		{

			// -359d 59' 59.99" 

			string cvtxt = "";
			radian = SMMath.RTD(SMMath.NormR(radian));    	// convert radians to deg.dms   (-360<  <360)
			double deg = SMMath.Fix(radian, 0);
			double mints = 60 * (radian - deg);
			double secs = 60 * (mints - SMMath.Fix(mints, 0));
			mints = SMMath.Fix(mints, 0);
			// AUPREC picks the layout: 0 gives degrees only; 1-2 gives degrees and minutes; 3 or
			// more adds seconds with AUPREC - 4 decimals, with 3 treated as 4. For example, AUPREC
			// 6 shows seconds to 2 decimals.
			int aupr = (Int16)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("AUPREC");

			// Carries are done before the layout rounding. Seconds that would print as "60" become
			// the next minute, and minutes that would print as "60" become the next degree.
			if ("60" == RToS(secs,0,0))  // if 59.5 - 59.9  round
			{	
				mints++;
				secs = 0;
			}
			if ("60" == RToS(mints, 0, 0))   // if 59.5 -59.9 round   odd to have 59.6
			{
				deg++;
				mints = 0;
			}

			if (0 == aupr)  // 0 decimal places   Deg
			{
				// Degrees-only output rounds half up on the minutes; seconds are ignored.
				if (30 <= mints)
				{
					deg++;
				}
				
				// Only one zero is padded, so 5 gives "05" and three-digit degrees are unchanged.
				// %%D is the AutoCAD text code for the degree symbol.
				if (deg < 10)
				{ 
          cvtxt = "0" + RToS(deg, 0, 0) + "%%D";
				}
				else
				{
					cvtxt = RToS(deg, 0, 0) + "%%D";
				}
			}
			else if (aupr <= 2)  // Deg Mint
			{
				if (30 <= secs)
				{
					mints++;
				}
				// The carry from seconds just above can push minutes to 60.
				if (60 == mints)
				{
					deg++;
					mints = 0;
				}  	// Correct  59.95 out of range
				
				string d2;
				string m2;
				if (deg < 10)
				{
					d2 = "0" + RToS(deg, 0, 0) + "%%D";
				}
				else
				{
					d2 = RToS(deg, 0, 0) + "%%D";
				}
				if (mints < 10)
				{
					m2 = "0" + RToS(mints, 0, 0) + "'";
				}
				else
				{
					m2 = RToS(mints, 0, 0) + "'";
				}
				cvtxt = d2 + m2;
			}
			else
			{

				if (3 == aupr)
				{
					aupr = 4;
				}

        string d2;
        string m2;
        string s2;
        if (deg < 10)
        {
          d2 = "0" + RToS(deg, 0, 0) + "%%D";
        }
        else
        {
          d2 = RToS(deg, 0, 0) + "%%D";
        }
        if (mints < 10)
        {
          m2 = "0" + RToS(mints, 0, 0) + "'";
        }
        else
        {
          m2 = RToS(mints, 0, 0) + "'";
        }
				secs = SMMath.Round(secs, aupr - 4);
				if (secs < 10)
				{
					s2 = "0" + RToS(secs, 0, aupr - 4) + "\"";
				}
				else
				{
					s2 = RToS(secs, 0, aupr - 4) + "\"";
				}
        cvtxt = d2 + m2 + s2;
			}
			return cvtxt;
		}
    
		/// <summary>
		/// To convert angle radian to a ddd.mmssss string.
		/// </summary>
		/// <param name="radian">the angle in radian</param>
		/// <returns>converted string</returns>
		public static string RtoDMSP(double radian)
		{

			// -359d 59' 59.99" 

			string cvtxt = "";
			// Same as RtoDMS, but writes the Unicode degree sign instead of %%D, for text that
			// does not read AutoCAD control codes.
			radian = SMMath.RTD(SMMath.NormR(radian));    	// convert radians to deg.dms   (-360<  <360)
			double deg = SMMath.Fix(radian, 0);
			double mints = 60 * (radian - deg);
			double secs = 60 * (mints - SMMath.Fix(mints, 0));
			mints = SMMath.Fix(mints, 0);
			int aupr = (Int16)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("AUPREC");

			if ("60" == RToS(secs,0,0))  // if 59.5 - 59.9  round
			{	
				mints++;
				secs = 0;
			}
			if ("60" == RToS(mints, 0, 0))   // if 59.5 -59.9 round   odd to have 59.6
			{
				deg++;
				mints = 0;
			}
			
			if (0 == aupr)  // 0 decimal places   Deg
			{
				if (30 <= mints)
				{
					deg++;
				}

				if (deg < 10)
				{
					cvtxt = "0" + RToS(deg, 0, 0) + '\u00B0';
        }
				else
				{
					cvtxt = RToS(deg, 0, 0) + '\u00B0';
				}
			}
			else if (aupr <= 2)  // Deg Mint
			{
				if (30 <= secs)
				{
					mints++;
				}
				if (60 == mints)
				{
					deg++;
					mints = 0;
				}  	// Correct  59.95 out of range

				string d2;
				string m2;
				if (deg < 10)
				{
					d2 = "0" + RToS(deg, 0, 0) + '\u00B0';
				}
				else
				{
					d2 = RToS(deg, 0, 0) + '\u00B0';
				}
				if (mints < 10)
				{
					m2 = "0" + RToS(mints, 0, 0) + "'";
				}
				else
				{
					m2 = RToS(mints, 0, 0) + "'";
				}
				cvtxt = d2 + m2;
			}
			else
			{

				if (3 == aupr)
				{
					aupr = 4;
				}

        string d2;
        string m2;
        string s2;
        if (deg < 10)
        {
					d2 = "0" + RToS(deg, 0, 0) + '\u00B0';
        }
        else
        {
					d2 = RToS(deg, 0, 0) + '\u00B0';
        }
        if (mints < 10)
        {
          m2 = "0" + RToS(mints, 0, 0) + "'";
        }
        else
        {
          m2 = RToS(mints, 0, 0) + "'";
        }
				secs = SMMath.Round(secs, aupr - 4);
				if (secs < 10)
				{
					s2 = "0" + RToS(secs, 0, aupr - 4) + "\"";
				}
				else
				{
					s2 = RToS(secs, 0, aupr - 4) + "\"";
				}
        cvtxt = d2 + m2 + s2;
			} // end else
			return cvtxt;
		}   


		/// <summary>
		/// Shortens a path for display. The file name and the first segment are always kept.
		/// Folders are kept from the right while their summed length, separators not counted, stays
		/// under charCnt, and the rest become "\...\". Example: C:\a\bb\ccc\file.dwg with charCnt
		/// 12 gives C:\...\ccc\file.dwg. The result can exceed charCnt.
		/// </summary>
		public static string PathsFile(string filename, int charCnt)
		{
			List<string> txtLst = Str2Lst(filename, @"\");
			int i = 0;			
			int j = txtLst.Count;

			string fname = "";
			string aText = "";
			bool eSet = false;

			for (int k = j; 0 < k; k--)
			{
				aText = txtLst[k - 1];
				i += aText.Length;
				if (k == j) 
				{	// filename no change
					fname = aText;
				}
				else if (1 == k && eSet)
				{	// no other path changes and path would be 1 too many
					fname = aText + @"\...\" + fname;
				}
				else if (1 == k)
				{	// path and filename are now too long
					fname = aText + @"\" + fname;
				}
				else if (i < charCnt)
				{ // adding another path along has not exceeded charCnt
						fname = aText + @"\" + fname;
				}
				else
				{ // all other paths would exceed charCnt
					// i only grows, so once a folder is dropped, every folder to its left is
					// dropped too.
					eSet = true;
				}
			} // end for
			return fname;
		} // end PathsFile

		// List to String
		// This function converts a List<string> to a delimited string
		public static string Lst2Str(List<string> strLst)
		{
			// An empty item met while txt is still empty adds nothing, so {"", "a"} gives "a".
			string txt = "";
			foreach (string str in strLst)
			{
				if (txt == "")
				{
					txt = str;
				}
				else
				{
					txt = txt + "," + str;
				}
			}
			return txt;
		}

		// String to List Function
		public static List<string> Str2Lst(string txt, string delimiter)
		{
			// null gives an empty list. "" gives one empty item, and adjacent delimiters give an
			// empty item between them.
			List<string> lst = new List<string>();
			int dChars = delimiter.Length;

			int i = 0;
			int k = 0;

			if (null != txt)
			{
				while (0 <= (k = txt.IndexOf(delimiter, i)))
				{
					lst.Add(txt.Substring(i, k - i));
					i = k + dChars;
				}
				lst.Add(txt.Substring(i));
			}
			return lst;
		}

		// String to List of Integers using a delimiter
		public static List<int> Str2Int(string txt, string delimiter, bool sort)
		{
			// Each item becomes: empty → 0, integer text → its value, decimal text → truncated
			// toward zero, anything else → 0. Example: "3,,4.7,x" with "," gives [3,0,4,0], or
			// [3,4] when sort is true, since sorting also drops every zero. Also overwrites
			// ErrString through StrInt and StrFloat.
			List<int> Lst = new List<int>();
			int dChars = delimiter.Length;

			int counter = 0;
			int i = 0;
			string iText;
			int iValue;
			double fValue;

			while (0 <= (i = txt.IndexOf(delimiter, counter)))
			{
				iText = txt.Substring(counter, i - counter);

				if ("" == iText)
				{
					iValue = 0;
				}
				else if (false == StrInt(iText, 0))
				{
					iValue = System.Convert.ToInt32(iText);
				}
				else if (false == StrFloat(iText, 0)) // round decimal to integer
				{
					fValue = System.Convert.ToDouble(iText);
					fValue = Math.Truncate(fValue);
					// Convert.ToInt16 throws OverflowException for values outside -32768..32767.
					iValue = System.Convert.ToInt16(fValue);
				}
				else
				{
					iValue = 0; // bad data will be stored as 0
				}
				if (false == sort)
				{
					Lst.Add(iValue);
				}
				else if (true == sort && 0 != iValue)
				{
					Lst.Add(iValue);
				}

				counter = i + dChars;

			}
			// The text after the last delimiter is handled the same way as each item in the loop.
			iText = txt.Substring(counter);

			if ("" == iText)
			{
				iValue = 0;
			}
			else if (false == StrInt(iText, 0))
			{
				iValue = System.Convert.ToInt32(iText);
			}
			else if (false == StrFloat(iText, 0)) // round decimal to integer
			{
				fValue = System.Convert.ToDouble(iText);
				fValue = Math.Truncate(fValue);
				iValue = System.Convert.ToInt16(fValue);
			}
			else
			{
				iValue = 0; // bad data will be stored as 0
			}

			if (false == sort)
			{
				Lst.Add(iValue);
			}
			else if (true == sort && 0 != iValue)
			{
				Lst.Add(iValue);
			}
			if (true == sort)
			{
				Lst.Sort();
			}
			return Lst;
		}

		// A1:B33 = Col1, Row1, Col2, Row2 
		public static bool StrExcelRange(string txt)
		{
			// Returns true for a valid range, with errString cleared, and false with a message
			// otherwise. Columns may not go backwards. In the same column the second row must be
			// larger; across columns it may be equal.
			txt = txt.ToUpper();
			txt = txt.Trim();			// need to specify this pattern  RightToLeft

			// The pattern is not anchored, and the range must occur exactly once in the text.
			Regex patternA = new Regex(@"[A-Z]+[1-9][0-9]*[:][A-Z]+[1-9][0-9]*", RegexOptions.RightToLeft);
			MatchCollection matches = patternA.Matches(txt);
			
			if ("" == txt)
			{
				errString = "Enter a range of cells. Example: A1:E17";
				return false;
			}

			if (1 == matches.Count)    // there should be only one range
			{
				string[] splt1 = txt.Split(':');
				if (2 == splt1.Length)
				{
					string aText = splt1[0];
					string bText = splt1[1];

					// Find numbers and Strings
					patternA = new Regex(@"[1-9][0-9]*");
					string aNum = patternA.Replace(aText, "");		// column letters
					string bNum = patternA.Replace(bText, "");
					int aNumSum = 0;		// sum the column letters
					int bNumSum = 0;

					foreach (char ch in aNum)
					{
						// Letters are read as base 26 with A = 1, e.g. "AB" = 1*26 + 2 = 28.
						aNumSum = aNumSum * 26 + ch - 64;
					}
					foreach (char ch in bNum)
					{
						bNumSum = bNumSum * 26 + ch - 64;
					}

					patternA = new Regex(@"[A-Z]+");
					string aText2 = patternA.Replace(aText, "");		// row numbers
					string bText2 = patternA.Replace(bText, "");

					int aTextSum = Convert.ToInt32(aText2);
					int bTextSum = Convert.ToInt32(bText2);

					if (bNumSum < aNumSum)
					{
						errString = "Second column value must be after the first column value. ";
						return false;
					}

					// Comparing the letter strings here gives the same result as comparing the
					// column sums.
					if (aNum == bNum)        // same row column in earlier
					{
						if (aTextSum < bTextSum)
						{
							errString = "";
							return true;
						}
						else
						{
							errString = "Second row number must be larger than first row number. ";
							return false;
						}
					}
					else
					{
						if (aTextSum <= bTextSum)
						{
							errString = "";
							return true;
						}
						else
						{
							errString = "Second row number must be larger than first row number. ";
							return false;
						}
					} // end else		
				} // end if split lst = 2
				else
				{
					errString = "Invlaid range format. Example: A1:E17";
					return false;
				}
			} // end if match count
			else
			{
				errString = "Invlaid range format. Example: A1:E17";
				return false;
			}
		} // end StrExcelRange

		// A1:B33 = Col1, Row1, Col2, Row2    Matches2  One cell
		public static List<string> StrExcelRangeList(string txt)
		{
			// Returns {col1, row1, col2, row2} for a range, {col, row} for a single cell, and an
			// empty list with errString set otherwise. Callers tell the cases apart by Count.
			// errString is not cleared on success.
			txt = txt.ToUpper();
			txt = txt.Trim();
			List<string> results = new List<string>();

			Regex patternA = new Regex(@"[A-Z]+[1-9][0-9]*[:][A-Z]+[1-9][0-9]*", RegexOptions.RightToLeft);
			MatchCollection matches = patternA.Matches(txt);	// row range
			Regex patternB = new Regex(@"[A-Z]+[1-9][0-9]*", RegexOptions.RightToLeft);
			MatchCollection matches2 = patternB.Matches(txt);	// single cell


			if ("" == txt)
			{
				errString = "Enter a range of cells. Example: A1:E17";
				return results;
			}

			if (1 == matches.Count)    // there should be only one range
			{
				string[] splt1 = txt.Split(':');
				if (2 == splt1.Length)
				{
					string aText = splt1[0];
					string bText = splt1[1];

					// Find numbers and Strings
					patternA = new Regex(@"[1-9][0-9]*");
					string aNum = patternA.Replace(aText, "");		// column letters
					string bNum = patternA.Replace(bText, "");

					patternA = new Regex(@"[A-Z]+");
					string aText2 = patternA.Replace(aText, "");		// row numbers
					string bText2 = patternA.Replace(bText, "");

					// Fill List
					results.Add(aNum);
					results.Add(aText2);
					results.Add(bNum);
					results.Add(bText2);
					return results;
				} // end if split lst = 2
				else
				{
					errString = "Invlaid range format. Example: A1:E17";
					return results;
				}
			} // end if match count
			else if (1 == matches2.Count)    // there should be only one cell
			{
				// Find numbers and Strings
				patternA = new Regex(@"[1-9][0-9]*");
				string aNum = patternA.Replace(txt, "");		// column letters

				patternA = new Regex(@"[A-Z]+");
				string aText2 = patternA.Replace(txt, "");		// row numbers

				// Fill List
				results.Add(aNum);
				results.Add(aText2);
				return results;

			} // end if match count
			else
			{
				errString = "Invlaid range format. Example: A1:E17";
				return results;
			}
		} // end StrExcelRangeList

		// Int to Excel   Convert to two letter Excel Column Label
		public static string IntExcel2Let(int col)
		{
			// Converts a 1-based column number to letters of any length: 1 → A, 26 → Z, 27 → AA,
			// 702 → ZZ, 703 → AAA. Expects col ≥ 1.
			string rtnStr = "";
			char ch;
			int rem;

			do
			{
				Math.DivRem(col, 26, out rem);
				// There is no zero digit in this scheme. A remainder of 0 becomes Z and borrows
				// one from the next place, e.g. 52 → AZ.
				if (0 == rem)
				{
					ch = Convert.ToChar(26 + 64);
					col = (col / 26) - 1;
				}
				else
				{
					ch = Convert.ToChar(rem + 64);
					col = col / 26;
				}
				rtnStr = ch + rtnStr;
			} while (0 != col);

			return rtnStr;
		} // end function 

		// Extend Column Letter   for Start cell
		public static string StrSeqLet(string txt)
		{
			// Returns the next column label: "A" → "B", "AZ" → "BA", "ZZ" → "AAA". Expects
			// non-empty text of letters only.
			txt = txt.ToUpper();
			List<int> iCh = new List<int>();

			foreach (char ch in txt)
			{
				iCh.Add(Convert.ToInt32(ch));
			}
			// Reversed so index 0 is the rightmost letter and carries move to higher indexes. 90
			// is 'Z' and 65 is 'A'.
			iCh.Reverse();
			int j = iCh.Count;
			int i = 0;
			int next;

			bool loopAgain = true;
			while (loopAgain)
			{
				next = iCh[i];
				if (next < 90)
				{
					next++;
					iCh.RemoveAt(i);
					iCh.Insert(i,next);
					loopAgain = false;
				}
				else if (next == 90 && (i + 1) < j)
				{
					next = 65;
					iCh.RemoveAt(i);
					iCh.Insert(i,next);
					i++;
				}
				else
				{
					next = 65;
					iCh.RemoveAt(i);
					iCh.Insert(i,next);
					// Every letter was Z, so the label grows by one letter.
					iCh.Add(65);		//append new column
					loopAgain = false;

				}
			} // end while loopAgain

			txt = "";
			foreach (int chAge in iCh)
			{
				txt = Convert.ToChar(chAge) + txt;
			}
			return txt;
		} // end function Excel sequence

	} // end class
} // end namespace
