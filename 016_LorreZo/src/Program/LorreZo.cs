/*
 * Supplies folder and file lookups, help-file handling and text validation and formatting helpers
 * for an AutoCAD add-in. SMDefaults takes its root folder from wherever the host finds the menu
 * customization file. It derives the setup INI, the template folder and block drawing paths from
 * that root, and checks the disk again on every read. SMString holds static validators that report
 * problems through a shared ErrString, plus converters for station labels, number truncation,
 * shortened paths, delimited lists and spreadsheet cell references. Most validators return true on
 * error, but SMStrExcelRange returns true when the range is valid.
 */
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using LorreZo;
using Autodesk.AutoCAD.Runtime;
using System;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal.Forms;

namespace LorreZo
{
    /// <summary>
    /// Static path and settings lookups; nothing is cached between calls except the last computed
    /// value in each backing field.
    /// </summary>
    public class SMDefaults
    {
        /// <summary>
        /// Holds the last result of SMRootPath; the getter overwrites it on every read and never
        /// reads it back.
        /// </summary>
        static string smRootPath = "";
        private const string smProgVers = "8.5.17";
        private const string smProgHelp = "SMART";
        private const string smCopyRght = "LorreZo, Inc.";
        private const string smProfKeyName = "FixedProfiles\\LorreZo";
        private const string smdictKeyName = "RAC_DWG_Values";
        private const string smMnuGrp = "LorreZo";
        public static string SMRootPath
        {
            get
            {
                // The search runs against the working database, so the result can depend on which
                // drawing is current.
                Database db = HostApplicationServices.WorkingDatabase;

                string customFile = HostApplicationServices.Current.FindFile("smart.cui", db, FindFileHint.Default);
                // The trailing backslash lets callers append names directly, as in SMRootPath +
                // "RACSETUP.INI".
                string m = System.IO.Path.GetDirectoryName(customFile)+@"\";
                return smRootPath = m;
            }
        }
        public static string SMTemplateFile(string fileName)
        {
            // The folder name comes from SMTools.SMGetDwg, with "Default" as its fallback
            // argument. For fileName "x.dwg" with folder "Civil", the file is looked up at
            // <template path>\Civil\x.dwg.
            string f = SMTools.SMGetDwg("Template", "Default");
            string r = SMDefaults.SMTemplatePath;
            if (System.IO.File.Exists(r + @"\" + f + @"\" + fileName))
            {
                return r + @"\" + f + @"\" + fileName;
            }
            else
            {
                // This fallback path is returned without checking that it exists.
                return r + @"\Default\" + fileName;
            }
        }

        /// <summary>
        /// Resolves a block name or path to what should be inserted, returned without the .dwg
        /// extension. A block already defined in the drawing wins and comes back as its bare name.
        /// Otherwise the search tries the template subfolder, then the SYM folder under the root,
        /// then the caller's own folder, then the host's support-path search, and finally falls
        /// back to the bare name.
        /// </summary>
        public static string SMBlock(string fileName)
        {
            Database db = HostApplicationServices.WorkingDatabase;
            // The transaction is used only to read the block table and is disposed in the finally
            // block below.
            Transaction Acttrans = db.TransactionManager.StartTransaction();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            BlockTable blktbl = (BlockTable)Acttrans.GetObject(db.BlockTableId, OpenMode.ForWrite);
            string fName = System.IO.Path.GetFileNameWithoutExtension(fileName);
            // For a bare name, GetDirectoryName gives an empty string, so fPath becomes a lone
            // backslash and is cleared on the next line, leaving candidates such as fName + ".dwg"
            // relative.
            string fPath = System.IO.Path.GetDirectoryName(fileName)+ @"\";
            if (fPath == @"\") { fPath = ""; };
            string fDefault = "";

            try
            {
                if (blktbl.Has(fName))
                {
                    fileName = fName;
                }
                else
                {
                    try
                    {
                        // A failed support-path search is treated as no result: fDefault stays
                        // empty, and File.Exists("") is false, so that branch is skipped.
                        fDefault = HostApplicationServices.Current.FindFile(fName + ".dwg", db, FindFileHint.Default);
                    }
                    catch
                    {
                        fDefault = "";
                    }
                    string r = SMDefaults.SMTemplatePath;
                    if (r == "")
                    {
                        if (System.IO.File.Exists(SMDefaults.SMRootPath + @"SYM\" + fName + ".dwg"))
                        {
                            fileName = SMDefaults.SMRootPath + @"SYM\" + fName;
                        }
                        else if (System.IO.File.Exists(fPath + fName + ".dwg"))
                        {
                            fileName = fPath + fName;
                        }
                        else if (System.IO.File.Exists(fDefault))
                        {
                            // Rebuilds the found path without its extension, to match the other
                            // branches, which all return extension-less names.
                            fileName = System.IO.Path.GetDirectoryName(fDefault)+@"\"+System.IO.Path.GetFileNameWithoutExtension(fDefault);
                        }
                        else
                        {
                            fileName = fName;
                        }
                    }
                    else
                    {
                        
                        // Unlike SMTemplateFile, an empty string is passed as the fallback, so an
                        // unset template selection is detectable here.
                        string f = SMTools.SMGetDwg("Template", "");
                        string fileBlock = r + @"\" + f + @"\" + fName + ".dwg";
                        // With no template folder selected, the root SYM path is returned without
                        // checking that the file exists.
                        if (f == "")
                        {
                            fileName = SMDefaults.SMRootPath + @"SYM\" + fName;
                        }
                        else if (System.IO.File.Exists(fileBlock))
                        {
                            fileName = r + @"\" + f + @"\" + fName;
                        }
                        else if (System.IO.File.Exists(SMDefaults.SMRootPath + @"SYM\" + fName + ".dwg"))
                        {
                            fileName = SMDefaults.SMRootPath + @"SYM\" + fName;
                        }
                        else if (System.IO.File.Exists(fPath + fName + ".dwg"))
                        {
                            fileName = fPath + fName;
                        }
                        else if (System.IO.File.Exists(fDefault))
                        {
                            fileName = System.IO.Path.GetDirectoryName(fDefault) + @"\" + System.IO.Path.GetFileNameWithoutExtension(fDefault);
                        }
                        else
                        {
                            fileName = fName;
                        }
                    }
                }
            }
            finally
            {
                Acttrans.Dispose();
            }

            return fileName;
        }
        
        /// <summary>
        /// Static field initializers run in text order when the class is first touched, so this
        /// line already performs the FindFile lookup of SMRootPath. Any first use of SMDefaults
        /// therefore needs a working database.
        /// </summary>
        static string smSetFile = SMRootPath + "RACSETUP.INI";
        public static string SMSetFile
        {
            // Prefers RACSETUP.INI in the root folder and falls back to SMART.INI. When neither
            // exists, it still returns the RACSETUP.INI path, so callers must check existence
            // themselves.
            get
            {
                string sourceFile = SMDefaults.SMRootPath + @"RACSETUP.INI";
                string oldSource = SMDefaults.SMRootPath + @"SMART.INI";
                try
                {
                    if (System.IO.File.Exists(sourceFile))
                    {
                        smSetFile = sourceFile;
                    }
                    else if (System.IO.File.Exists(oldSource))
                    {
                        smSetFile = oldSource;
                    }
                    else
                    {
                        smSetFile = sourceFile;
                    }
                }
                catch
                {
                    smSetFile = sourceFile;
                }
                return smSetFile;
            }
        }
        
        /// <summary>
        /// Also evaluated at type initialization; the getter below recomputes and overwrites it on
        /// every read.
        /// </summary>
        static string smTemplatePath = SMRootPath + "TEMPLATE";
        public static string SMTemplatePath
        {
            // Reads the TemplateFdlr key in the Program section of the setup INI. A non-empty
            // value is used as given. An empty value, a missing INI or any exception gives root +
            // "TEMPLATE". No trailing backslash is added, so callers insert their own.
            get
            {
                string sourceFile = SMSetFile;
                string strRoot;
                try
                {
                    if (System.IO.File.Exists(sourceFile))
                    {
                        IniTools.IniFile iniFile = new IniTools.IniFile(sourceFile);
                        strRoot = iniFile.IniReadValue("Program", "TemplateFdlr");
                        if ("" != strRoot)
                        {
                            smTemplatePath = strRoot;
                        }
                        else
                        {
                            smTemplatePath = SMDefaults.SMRootPath + @"TEMPLATE";
                        }
                    }
                    else
                    {
                        strRoot = SMDefaults.SMRootPath + @"TEMPLATE";
                        smTemplatePath = strRoot;
                    }
                }
                catch
                {
                    strRoot = SMDefaults.SMRootPath + @"TEMPLATE";
                    smTemplatePath = strRoot;
                }
                return smTemplatePath;
            }
        }

        /// <summary>
        /// Returns true only when both files exist and their UTC last-write times are exactly
        /// equal; a missing file gives false.
        /// </summary>
        public static bool SMIsDateEq(string sFNm, string dFNm)
        {
            bool result = false;
            bool qSF = System.IO.File.Exists(sFNm);
            bool qDF = System.IO.File.Exists(dFNm);

            if (System.IO.File.Exists(sFNm) && System.IO.File.Exists(dFNm))
            {
                System.IO.FileInfo sourceFile = new System.IO.FileInfo(sFNm);
                DateTime st = sourceFile.LastWriteTimeUtc;

                System.IO.FileInfo destFile = new System.IO.FileInfo(dFNm);
                DateTime dt = destFile.LastWriteTimeUtc;

                if (DateTime.Equals(st, dt)) result = true; else result = false;

            }
            return result;
        }
        
        /// <summary>
        /// Opens the given topic in the help file chosen by SMHelpGetFileName; when that file is
        /// missing, nothing happens and no error is reported.
        /// </summary>
        public static void SMHelp(string topic)
        {
            string filename = SMHelpGetFileName();

            if (System.IO.File.Exists(filename))
            {
                HelpProvider hp = new HelpProvider();
                hp.HelpFileName = filename;
                hp.InvokeHelp(topic);
            }
        }
        /// <summary>
        /// Prefers a copy of the help file in the shared folder from SMMakeAllUsers. The copy is
        /// used when its timestamp matches the root file. Otherwise a copy is attempted, and the
        /// root file is kept if the copy fails, for example because the target already exists,
        /// since File.Copy is called without overwrite.
        /// </summary>
        public static string SMHelpGetFileName()
        {
            string filename = SMRootPath + SMProgHelp + ".chm";
            string allUserfn = "";
            // When SMMakeAllUsers falls back to the root folder, allUserfn equals filename, so the
            // date check compares the file with itself and the root file is used.
            string pathAllUser = SMMakeAllUsers();
            if ("" != pathAllUser)
            {
                allUserfn = pathAllUser + SMProgHelp + ".chm";
                if (SMIsDateEq(filename, allUserfn)) filename = allUserfn;
                else
                {
                    try
                    {
                        System.IO.File.Copy(filename, allUserfn);
                        filename = allUserfn;
                    }
                    catch
                    {
                    }
                }
            }
            
            return filename;
        }
        /// <summary>
        /// Makes sure a named subfolder exists under the common application data folder. It then
        /// returns the common application data folder itself with a trailing backslash, not the
        /// subfolder. If the subfolder cannot be created, it returns SMRootPath instead.
        /// </summary>
        public static string SMMakeAllUsers()
        {
            string pathCom = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData);
            string pathAllUser = pathCom+@"\SmartDraft";
            System.IO.DirectoryInfo di = new System.IO.DirectoryInfo(pathAllUser);
            if (!di.Exists)
            {
                try
                {
                    di.Create();
                }
                catch (System.Exception)
                {
                }
            }
            // The DirectoryInfo is checked again after Create, so a failed create, whose exception
            // is swallowed above, leads to the root-folder fallback.
            if (di.Exists) pathAllUser = pathCom + @"\"; else pathAllUser = SMRootPath;
            return pathAllUser;
        }
        public static string SMMnuGrp
        {
            get
            {
                return smMnuGrp;
            }
        }
        public static string SMProfKeyName
        {
            get
            {
                return smProfKeyName;
            }
        }
        public static string SMDictKeyName
        {
            get
            {
                return smdictKeyName;
            }
        }
        public static string SMProgVers
        {
            get
            {
                return smProgVers;
            }
        }
        public static string SMProgHelp
        {
            get
            {
                return smProgHelp;
            }
        }
        public static string SMCopyRght
        {
            get
            {
                return smCopyRght;
            }
        }
        public static string SMHelpFileName
        {
            get
            {
                return SMHelpGetFileName();
            }
        }
    }


    /// <summary>
    /// Static text helpers; each validator clears or sets the shared errString, so callers should
    /// read ErrString right after the call it belongs to.
    /// </summary>
    public class SMString
    {

        static string errString;

        /// <summary>
        /// Writes a numbered marker to the active document's command line.
        /// </summary>
        public static void test(int testCnt)
        {
            Editor ed = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Editor;
            ed.WriteMessage("\nTest: " + testCnt);

        }
        public static string ErrString
        {
            get
            {
                return errString;
            }
        }



        /// <summary>
        /// Returns true on error. The bits value acts as flags: 1 means a value is required, 2
        /// rejects zero and 4 rejects a minus sign. For example, bits 5 accepts "0" and rejects ""
        /// and "-3", while bits 6 accepts "" and rejects "0" and "-3". With bits 0, an empty string
        /// fails parsing and is reported as an error.
        /// </summary>
        public static bool SMStrInt(string txt, int bits)//Boool: 0 for neither or, 1 for not empty field, 2 for not 0 or , 3 for not empty and not 0
        {
            string err = "";
            errString = "";
            // Trimming first means whitespace-only text counts as empty.
            txt = txt.Trim();
            int i = 0;
            // The parsed value is not used; later checks reparse with Convert.ToInt32, which is
            // reached only after TryParse has succeeded.
            Boolean qInt = int.TryParse(txt, out i);

            switch (bits)
            {
                case 2: case 3: err = "Value must be nonzero."; break;
                case 4: case 5: err = "Value must be positive."; break;
                case 6: case 7: err = "Value must be positive and nonzero."; break; 
            }
            if ((txt == "") && ((bits == 1) || (bits == 3) || (bits == 5) || (bits==7))){errString = "Requires an integer value."; return true;}
            else if ((txt == "") && ((bits == 2) || (bits == 4) || (bits== 6))) return false;
            else if (!qInt) {errString = "Requires an integer value."; return true;}
            else if ((Convert.ToInt32(txt) == 0) && ((bits == 1)||(bits==4)||(bits==5))) return false;

            else if ((txt.Contains("-")) && ((bits == 4)||(bits==5)||(bits ==6)||(bits==7))) { errString = err; return true; }
            else if (((bits == 2)||(bits == 3) || (bits == 6) || (bits == 7)) && (0 == Convert.ToInt32(txt))) { errString = err; return true; }

            else return false;
        }

        /// <summary>
        /// The same flag rules as SMStrInt, applied to doubles parsed with the current culture.
        /// Bits 4 and 5 detect negatives by a "-" in the text, so "-0" passes those modes because
        /// the zero check comes first.
        /// </summary>
        public static bool SMStrFloat(string txt, int bits)
        {
            string err = "";
            errString = "";
            txt = txt.Trim();
            double i = 0;
            Boolean qFloat = double.TryParse(txt, out i);
            switch (bits)
            {
                case 2: case 3: err = "Value must be nonzero."; break;
                case 4: case 5: err = "Value must be positive."; break;
                case 6: case 7: err = "Value must be positive and nonzero."; break; 
            }
            if ((txt == "") && ((bits == 1) || (bits == 3) || (bits == 5) || (bits == 7))) { errString = "Requires numeric value."; return true; }
            else if ((txt == "") && ((bits == 2) || (bits == 4) || (bits == 6))) return false;
            else if (!qFloat) { errString = "Requires numeric value."; return true; }
            else if ((Convert.ToDouble(txt) == 0) && ((bits == 1) || (bits == 4) || (bits == 5))) return false;

            else if ((txt.Contains("-")) && ((bits == 4) || (bits == 5) || (bits == 6)||(bits==7))) { errString = err; return true; }
            else if (((bits == 2) || (bits == 3) || (bits == 6) || (bits == 7)) && (0 == Convert.ToDouble(txt))) { errString = err; return true; }

            else return false;
        }

        /// <summary>
        /// Returns true on error. It rejects digits, the listed symbols, punctuation and the space
        /// character. Any other character, including letters, tabs and non-ASCII letters, passes,
        /// and an empty string passes too.
        /// </summary>
        public static bool SMStrTxt(string txt)//true is error
        {
            errString = "";

            char[] num = { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0', '-', '=', '`' };
            char[] symb = { '~', '!', '@', '#', '$', '%', '^', '&', '*', '(', ')', '_', '+'};
            char[] punc = { '[', ']', '\\', '{', '}', '|', ';', '\'', ':', '"', ',', '.', '/', '<', '>', '?', ' ' };

            if (0 <= txt.IndexOfAny(num))
            {
                errString = "Requires alphabetic characters only.";
                return true;
            }
            else if (0 <= txt.IndexOfAny(symb))
            {
                errString = "Requires alphabetic characters only.";
                return true;
            }
            else if (0 <= txt.IndexOfAny(punc))
            {
                errString = "Requires alphabetic characters only, no spaces.";
                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns true on error. It rejects blank text, any of the listed reserved characters, and
        /// names longer than 255 characters; the length check uses the untrimmed text.
        /// </summary>
        public static bool SMStrName(string txt)//true is error
        {
            errString = "";

            char[] name = { '<', '>', '/', '\\', '"', ':', '?', '*', '|', ',', '=', '`', ';' };

            if ("" == txt.Trim())
            {
                errString = "Requires at least one character.";
                return true;
            }
            if (0 <= txt.IndexOfAny(name))
            {
                errString = "Invalid charater <>/\\\":?*|,=`; in name.";
                return true;
            }
            else if (255 < txt.Length)
            {
                errString = "Maximum length allowed is 255 charater.";
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true for any text.
        /// </summary>
        public static bool SMSNValid(string txt)
        {
            return true;
        }
        /// <summary>
        /// Formats a station value as a plus-separated label, with location giving the number of
        /// integer digits to the right of the plus. Example: 12345.678 with precision 2 and
        /// location 2 gives "12345.68", so q is 5 and the result is "123+45.68". A value of 5 with
        /// precision 0 gives "0+05", and a location below 1 gives no plus at all.
        /// </summary>
        public static string SMDoSta(double station, int precision, int location) //0 has no decimal
        {
            string sign;
            if (station < 0)
            {
                sign = "-";
            }
            else
            {
                sign = "";
            }

            // The absolute value is formatted so the sign can be put back in front of the whole
            // label rather than inside it.
            string sido = Converter.DistanceToString(Math.Abs(station), DistanceUnitFormat.Decimal, precision);
            long q;
            if (precision == 0)
            {
                q = sido.Length;
            }
            else
            {
                // q counts only the integer digits, by dropping the decimal point and the
                // precision digits from the formatted length.
                q = sido.Length - (precision + 1);
            }

            if (location < 1)
            {
                return sign + sido;
            }
            if (q == location)
            {
                return sign + "0+" + sido;
            }
            if (q < location)
            {
                string z = "";
                for (int i = 0; i < (location - q); i++)
                {
                    z = z + "0";
                }
                return sign + "0+" + z + sido;
            }
            else
            {
                return sign + sido.Substring(0, (int)(q - location)) + "+" + sido.Substring((int)(q - location));
            }
        }

        /// <summary>
        /// Keeps only the last |truncate| digits of the integer part, keeps the fraction, and
        /// formats the result to |precision| decimals. Example: 12345.67 with truncate 2 and
        /// precision 1 leaves 45 + 0.67, formatted as "45.7". A truncate of 0 keeps the whole
        /// number.
        /// </summary>
        public static string SMRToS(double number, int truncate, int precision)
        {
            precision = Math.Abs(precision);

            long mod = (long)Math.Pow(10, Math.Abs(truncate));
            long m = 0;
            double intergal = 0;
            double fraction = 0;
            double sumDb = 0;

            intergal = Math.Truncate(number);
            fraction = number - intergal;
            if (truncate != 0)
            {
                // DivRem keeps the sign of the dividend, so negative numbers keep their sign in
                // the remainder, for example -12345.67 becoming -45.67.
                Math.DivRem((long)intergal, (long)mod, out m);

                sumDb = Convert.ToDouble(m);
            }
            else
            {
                sumDb = intergal;
            }

            string s = Converter.DistanceToString(sumDb + fraction, DistanceUnitFormat.Decimal, precision);
            return s;
        }

        /// <summary>
        /// Shortens a backslash path for display. The last and first segments are always kept, and
        /// middle segments are added from the right while their running length, not counting
        /// separators, stays below charCnt. After that, "\...\" is placed after the first segment.
        /// Example: "C:\Proj\Sub\Draw\a.dwg" with charCnt 12 gives "C:\...\Draw\a.dwg".
        /// </summary>
        public static string SMPathsFile(string filename, int charCnt)
        {
            System.Collections.Generic.List<string> strCollection = SMStr2Lst(filename, @"\");
            int cnt = 0;
            int itemCnt = strCollection.Count;
            string str = "";
            string fName = "";
            bool more = false;

            for (int i = itemCnt; 0 < i; i--)
            {
                fName = strCollection[i - 1];

                cnt = cnt + fName.Length;

                if (i == itemCnt)
                {
                    str = fName;
                }
                else if ((i == 1) && (true == more))
                {
                    str = fName + @"\...\" + str;
                }
                else if (i == 1)
                {
                    str = fName + @"\" + str;
                }
                else if (cnt < charCnt)
                {
                    str = fName + @"\" + str;
                }
                else
                {
                    // cnt only grows, so once one middle segment is too long, every segment to its
                    // left except the first is dropped as well.
                    more = true;
                }
            }
            return str;
        }

        /// <summary>
        /// Joins with commas, but an item that arrives while the text is still empty replaces it
        /// instead of being appended. So leading empty items vanish: ["", "a"] gives "a", while
        /// ["a", ""] gives "a,".
        /// </summary>
        public static string SMLst2Str(System.Collections.Generic.List<string> strLst)
        {
            string txt = "";

            foreach (string s in strLst)
            {
                if ((txt == ""))
                {
                    txt = s;
                }
                else
                {
                    txt = txt + "," + s;
                }
            }

            return txt;
        }

        /// <summary>
        /// Splits on the whole delimiter string and keeps empty pieces. "a\b\" gives "a", "b" and
        /// "", and text without the delimiter gives a one-item list.
        /// </summary>
        public static System.Collections.Generic.List<string> SMStr2Lst(string txt, string delimiter)
        {
            System.Collections.Generic.List<string> strLst = new System.Collections.Generic.List<string>();
            int length = delimiter.Length;

            int index = 0;
            int p=0;
            while (!(0 > (p =  txt.IndexOf(delimiter, index))))
            {
                strLst.Add(txt.Substring(index, p - index));
                index = p + length;
            }

            strLst.Add(txt.Substring(index));
            return strLst;
        }

        /// <summary>
        /// Splits like SMStr2Lst and converts each piece to an int. Empty and unparsable pieces
        /// become 0, and decimal pieces are truncated. Example: "3,,1.7,x" with "," gives 3, 0, 1,
        /// 0. With sort true, zeros are dropped and the rest sorted ascending, giving 1, 3.
        /// </summary>
        public static System.Collections.Generic.List<int> SMStr2Int(string txt, string delimiter, bool sort) //false adds a 0 value as an element
        {//adding or disregarding empty elements
            System.Collections.Generic.List<int> intLst = new System.Collections.Generic.List<int>();
            int length = delimiter.Length;

            int index = 0;
            int p = 0;
            while (!(0 > (p = txt.IndexOf(delimiter, index))))
            {
                string x = txt.Substring(index, p - index);
                int val;
                if (x == "") val = 0;
                else if (!SMStrInt(x, 0)) val = Convert.ToInt32(x);
                else if (!SMStrFloat(x, 0))
                {
                    double f = Convert.ToDouble(x);
                    f = Math.Truncate(f);
                    val = Convert.ToInt16(f);
                }
                else val = 0;
                if (!sort) intLst.Add(val);
                else if ((sort == true) && (val != 0)) intLst.Add(val);
                
                index = p + length;
            }

            // The text after the last delimiter is converted with the same rules as the pieces in
            // the loop.
            string y = txt.Substring(index);
            int val2;
            if (y == "") val2 = 0;
            else if (!SMStrInt(y, 0)) val2 = Convert.ToInt32(y);
            else if (!SMStrFloat(y, 0))
            {
                double f = Convert.ToDouble(y);
                f = Math.Truncate(f);
                val2 = Convert.ToInt16(f);
            }
            else val2 = 0;
            if (!sort) intLst.Add(val2);
            else if ((sort == true) && (val2 != 0)) intLst.Add(val2);
            if (sort) intLst.Sort();

            return intLst;
        }

        /// <summary>
        /// Returns true when the text is a valid range such as A1:E17; errString is set on failure.
        /// The letters of the second cell must not come before those of the first. With equal
        /// letters, the second number must be strictly larger; with different letters, it may be
        /// equal or larger.
        /// </summary>
        public static bool SMStrExcelRange(string txt)
        {
            txt = txt.ToUpper();
            txt = txt.Trim();

            // The pattern is not anchored, so it can match inside longer text; exactly one match
            // is required below.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[A-Z]+[1-9][0-9]*[:][A-Z]+[1-9][0-9]*", System.Text.RegularExpressions.RegexOptions.RightToLeft);
            System.Text.RegularExpressions.MatchCollection m = regex.Matches(txt);
            // Regular Expression Explained:
            //[A-Z]+  Must start with one or more characters a through Z.
            //[1-9][0-9]*  Start with any character 1 through 9 followed by any character 0 through 9 any number of times.
            //[:]  Must contain ":"
            // Repeat these two steps one more time.

            if ("" == txt)
            {
                errString = "Enter a range of cells. Example: A1:E17";
                return false;
            }
            else if(1 == m.Count)
            {
                string[] strItem = txt.Split(':');
                if (2 == strItem.Length)
                {
                    string A = strItem[0];
                    string B = strItem[1];

                    regex = new System.Text.RegularExpressions.Regex(@"[1-9][0-9]*");

                    // Deleting the digits leaves the letter part of each cell, which these
                    // variables hold despite their names.
                    string rowA = regex.Replace(A, "");
                    string rowB = regex.Replace(B, "");
                    int rowANum = 0; //ascii value that adds for more than 1 digit letters
                    int rowBNum = 0; //ascii value that adds for more than 1 digit letters

                    foreach (char c in rowA)
                    {
                        // Letters are read as bijective base 26 with A=1 (ASCII 65 minus 64), so
                        // "AB" becomes 1*26+2 = 28 and "Z" becomes 26.
                        rowANum = rowANum * 26 + c - 64;
                    }
                    foreach (char c in rowB)
                    {
                        rowBNum = rowBNum * 26 + c - 64;
                    }

                    regex = new System.Text.RegularExpressions.Regex(@"[A-Z]+");
                    // Deleting the letters leaves the numeric part; the regex match guarantees it
                    // starts with 1-9, so Convert.ToInt32 sees digits only.
                    string colA = regex.Replace(A, "");
                    string colB = regex.Replace(B, "");

                    int colI = Convert.ToInt32(colA);
                    int colII = Convert.ToInt32(colB);

                    if (rowBNum < rowANum) 
                    {
                        errString = "Second column value must be after the first column value. ";
                        return false;
                    }
                    else if (rowA == rowB)
                    {
                        if (colI < colII)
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
                        if (colI <= colII)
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
                }
                else
                {
                    errString = "Invlaid range format. Example: A1:E17";
                    return false;
                }

            }
            else
            {
                errString = "Invlaid range format. Example: A1:E17";
                return false;
            }
        }
        /// <summary>
        /// On error, returns an empty list with errString set. A range gives four entries,
        /// alternating letter part and number part for each cell. A single cell such as "C7" gives
        /// only "C" and "7".
        /// </summary>
        public static System.Collections.Generic.List<string> SMStrExcelRangeList(string txt) //returns a list of format rowA, colA, rowB, colB
        {
            txt = txt.ToUpper();
            txt = txt.Trim();
            System.Collections.Generic.List<string> strLst = new System.Collections.Generic.List<string>();

            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"[A-Z]+[1-9][0-9]*[:][A-Z]+[1-9][0-9]*", System.Text.RegularExpressions.RegexOptions.RightToLeft);
            System.Text.RegularExpressions.MatchCollection m = regex.Matches(txt);
            // Counts single-cell matches; a range gives two of these, which is why the range test
            // comes first.
            regex = new System.Text.RegularExpressions.Regex(@"[A-Z]+[1-9][0-9]*", System.Text.RegularExpressions.RegexOptions.RightToLeft);
            System.Text.RegularExpressions.MatchCollection mA = regex.Matches(txt);

            if ("" == txt)
            {
                errString = "Enter a range of cells. Example: A1:E17";
                return strLst;
            }
            else if (1 == m.Count)
            {
                string[] strItem = txt.Split(':');
                if (2 == strItem.Length)
                {
                    string A = strItem[0];
                    string B = strItem[1];

                    regex = new System.Text.RegularExpressions.Regex(@"[1-9][0-9]*");

                    string rowA = regex.Replace(A, "");
                    string rowB = regex.Replace(B, "");

                    regex = new System.Text.RegularExpressions.Regex(@"[A-Z]+");
                    string colA = regex.Replace(A, "");
                    string colB = regex.Replace(B, "");

                    strLst.Add(rowA);
                    strLst.Add(colA);
                    strLst.Add(rowB);
                    strLst.Add(colB);

                    return strLst;
                }
                else
                {
                    errString = "Invlaid range format. Example: A1:E17";
                    return strLst;
                }

            }
            else if (1 == mA.Count)
            {
                regex = new System.Text.RegularExpressions.Regex(@"[1-9][0-9]*");
                string rowA = regex.Replace(txt, "");
                regex = new System.Text.RegularExpressions.Regex(@"[A-Z]+");
                string colA = regex.Replace(txt, "");

                strLst.Add(rowA);
                strLst.Add(colA);

                return strLst;
            }
            else
            {
                errString = "Invlaid range format. Example: A1:E17";
                return strLst;
            }
        }

        /// <summary>
        /// Converts a column number of 1 or more to spreadsheet letters in bijective base 26.
        /// Example: 28 gives remainder 2 ('B') and then 1 ('A'), so "AB". 52 gives remainder 0, so
        /// 'Z' with the quotient reduced by one, then 'A', giving "AZ".
        /// </summary>
        public static string SMIntExcel2Let(int col)
        {
            string s = "";
            char let;
            int rem = 0;

            do
            {
                Math.DivRem(col, 26, out rem);

                if (rem == 0)
                {
                    let = Convert.ToChar(90);
                    // A remainder of 0 stands for 'Z', which borrows one from the next digit,
                    // because this numbering has no zero digit.
                    col = col / 26 - 1;
                }
                else
                {
                    let = Convert.ToChar(rem + 64);
                    col = col / 26;
                }

                    s = let + s;
            } while (col != 0);
           
            
            return s;
        }

        /// <summary>
        /// Returns the next letter sequence in spreadsheet-column order after upper-casing: "C"
        /// gives "D", "AZ" gives "BA" and "ZZ" gives "AAA".
        /// </summary>
        public static string SMStrSeqLet(string txt)
        {
            txt = txt.ToUpper();
            System.Collections.Generic.List<int> lstNum = new System.Collections.Generic.List<int>();

            foreach (char c in txt)
            {
                lstNum.Add(Convert.ToInt32(c));
            }

            // Reversing puts the last letter at index 0, so the carry moves forward through the
            // list.
            lstNum.Reverse();

            int cnt = lstNum.Count;
            int indx = 0;

            bool keepGoing = true;
            int segChar;
            while (keepGoing)
            {
                segChar = lstNum[indx];
                if (segChar < 90)
                {
                    segChar++;
                    lstNum.RemoveAt(indx);
                    lstNum.Insert(indx, segChar);
                    keepGoing = false;
                }
                else if ((segChar == 90) && ((indx + 1) < cnt))
                {
                    segChar = 65;
                    lstNum.RemoveAt(indx);
                    lstNum.Insert(indx, segChar);
                    indx++;
                }
                else
                {
                    // A carry out of the leftmost letter resets it to 'A' and adds a new 'A',
                    // which becomes the new leftmost letter once the list is reversed back.
                    segChar = 65;
                    lstNum.RemoveAt(indx);
                    lstNum.Insert(indx, segChar);
                    lstNum.Add(65);
                    keepGoing = false;
                }
            }

            txt = "";
            foreach (int a in lstNum)
            {
                // Prepending each code restores the original left-to-right order.
                txt = Convert.ToChar(a) + txt;
            }

            return txt;
        }
    }
}
