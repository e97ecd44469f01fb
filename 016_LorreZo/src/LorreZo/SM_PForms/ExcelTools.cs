/*
 * Reads information from a Microsoft Excel instance over COM for AutoCAD code: whether Excel is
 * running, the active workbook's path, the active sheet's name, the selection's address, defined
 * names, worksheet names, and the column widths and row heights of a range. The query methods
 * first attach to a running Excel through Marshal.GetActiveObject. They switch DisplayAlerts off
 * while they work and put the saved value back afterwards. GetExcelSheetNames and
 * GetExcelSheetSizes can instead start their own visible Excel when attaching fails; at the end
 * they close that workbook without saving and quit that instance. The private ReturnWorkBook finds
 * or opens each workbook, and COM references are dropped with Marshal release calls followed by
 * GC.Collect and WaitForPendingFinalizers.
 */
using System; 
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Excel = Microsoft.Office.Interop.Excel;

namespace LorreZo
{
    public  class ExcelTools
    {
        /// <summary>
        /// Returns true only when GetActiveObject finds a running Excel, and as a side effect makes
        /// a hidden running instance visible. Any exception, including the COMException raised when
        /// no instance is registered, is swallowed and gives false.
        /// </summary>
        public static bool IsExcelOpen()
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            bool isExOpen = false;
            object Nothing = Type.Missing;
            Excel.Application _myExApp = null;
            try
            {
                _myExApp = (Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                bool vi = _myExApp.Visible;
                if (vi == false)
                {
                    _myExApp.Visible = true;
                }
                isExOpen = true;
            }
            catch
            {
            }
            return isExOpen;
        }

        /// <summary>
        /// Returns the full path of the active workbook. It returns an empty string when Excel
        /// isn't running or has no workbook open. IsExcelOpen runs first, so the second
        /// GetActiveObject below is expected to find the same running instance.
        /// </summary>
        public static string GetExcelActiveFile()
        {
            string strExcelActiveFile = "";
            if (IsExcelOpen())
            {
                Excel.Application _myExApp = null;
                Excel.Workbook _myExWbook = null;
                _myExApp = (Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                bool _alerts = _myExApp.DisplayAlerts;
                // Alerts are suppressed while reading and restored from _alerts before release, so
                // the user's own setting in Excel is left as it was.
                _myExApp.DisplayAlerts = false;
                _myExWbook = _myExApp.ActiveWorkbook;
                if (_myExWbook != null)
                {
                    strExcelActiveFile = _myExWbook.FullName;
                }
                _myExApp.DisplayAlerts = _alerts;
                // FinalReleaseComObject drops the runtime callable wrappers. The forced collection
                // plus the finalizer wait then clear any wrappers still pending, so this process
                // doesn't keep Excel objects referenced.
                if (_myExWbook != null) Marshal.FinalReleaseComObject(_myExWbook);
                Marshal.FinalReleaseComObject(_myExApp);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                _myExWbook = null;
                _myExApp = null;
            }
            return strExcelActiveFile;
        }

        /// <summary>
        /// Returns the active sheet's name, or an empty string when Excel isn't running. When no
        /// workbook is open, ActiveSheet is null, the null check is skipped and the empty string is
        /// returned.
        /// </summary>
        public static string GetExcelActiveSheet()
        {
            string strExcelActiveSheet = "";
            if (IsExcelOpen())
            {
                Excel.Application _myExApp = null;
                Excel.Worksheet _myExWsheet = null;
                _myExApp = (Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                bool _alerts = _myExApp.DisplayAlerts;
                _myExApp.DisplayAlerts = false;
                _myExWsheet = (Excel.Worksheet)_myExApp.ActiveSheet;
                if (_myExWsheet != null)
                {
                    strExcelActiveSheet = _myExWsheet.Name;
                }
                if (_myExWsheet != null) Marshal.ReleaseComObject(_myExWsheet);
                _myExApp.DisplayAlerts = _alerts;
                Marshal.FinalReleaseComObject(_myExApp);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                _myExWsheet = null;
                _myExApp = null;
            }
            return strExcelActiveSheet;
        }

        /// <summary>
        /// Maps each defined name in workbook fileName to the sheet part of its reference. For a
        /// name whose Value is =Sheet1!$A$1:$B$4, trimming '=' from both ends and splitting on '!'
        /// leaves Sheet1. A Value without '!' is stored whole, minus its '='. Dictionary.Add throws
        /// if the same name text appears twice. The dictionary is empty when Excel isn't running or
        /// the workbook can't be found or opened.
        /// </summary>
        public static Dictionary<string, string> GetExcelNamedRanges(string fileName)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string fnmBase = System.IO.Path.GetFileName(fileName);
            // fileName is split so ReturnWorkBook can match open books by file name alone and open
            // the file from path plus name. The trailing backslash is needed because the two parts
            // are joined by plain concatenation.
            string path = System.IO.Path.GetDirectoryName(fileName) + @"\";
            object Nothing = Type.Missing;
            Dictionary<string, string> dctRangeSheets = new Dictionary<string, string>();
            if (IsExcelOpen())
            {
                Excel.Application _myExApp = null;
                Excel.Workbooks _myExWbooks = null;
                Excel.Workbook _myExWbook = null;
                _myExApp = (Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                bool _alerts = _myExApp.DisplayAlerts;
                _myExApp.DisplayAlerts = false;
                _myExWbooks = _myExApp.Workbooks;
                // If the file isn't already open, ReturnWorkBook opens it in the running Excel,
                // and nothing here closes it, so it stays open after this method returns.
                _myExWbook = ReturnWorkBook(_myExWbooks, path, fnmBase);
                if (_myExWbook != null)
                {
                    Excel.Names _names = _myExWbook.Names;
                    foreach (Excel.Name fName in _names)
                    {
                        // Display Name and refers to values for the Name.
                        string _name = fName.Name;
                        string _sheetRange = fName.Value;
                        // Sheet names that Excel quotes, such as 'My Sheet', keep their quotes,
                        // because only '=' is trimmed.
                        string _sheet = _sheetRange.Trim(new Char[] { '=' });
                        string[] _temp = _sheet.Split(new Char[] { '!' });
                        _sheet = _temp[0];
                        dctRangeSheets.Add(_name, _sheet);
                    }
                    Marshal.FinalReleaseComObject(_names);
                }
                if (_myExWbook != null) Marshal.FinalReleaseComObject(_myExWbook);
                Marshal.FinalReleaseComObject(_myExWbooks);
                _myExApp.DisplayAlerts = _alerts;
                Marshal.FinalReleaseComObject(_myExApp);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                _myExWbook = null;
                _myExApp = null;
            }
            return dctRangeSheets;
        }

        /// <summary>
        /// Returns the selection as range text built from the selection's first row and column and
        /// its row and column counts. It returns an empty string when Excel isn't running, no
        /// workbook is active, the selection isn't a Range, or the selection is only one row high
        /// or one column wide.
        /// </summary>
        public static string GetExcelActiveSelection()
        {
            string strExcelActiveSelection = "";
            if (IsExcelOpen())
            {
                Excel.Application _myExApp = null;
                Excel.Workbook _myExWbook = null;
                _myExApp = (Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                bool _alerts = _myExApp.DisplayAlerts;
                _myExApp.DisplayAlerts = false;
                _myExWbook = _myExApp.ActiveWorkbook;
                if (_myExWbook != null)
                {
                    Excel.Worksheet _myExWsheet = (Excel.Worksheet)_myExApp.ActiveSheet;
                    Excel.Range range = _myExWsheet.UsedRange;
                    int row1 = range.Row;
                    int col1 = range.Column;
                    int rowcount = range.EntireRow.Count;
                    int colcount = range.EntireColumn.Count;
                    // rowall and colall are the last used row and column numbers: a used range
                    // starting at row 3 with 8 rows ends at row 3 + 8 - 1 = 10.
                    int rowall = row1 + rowcount - 1;
                    int colall = col1 + colcount - 1;
                    Excel.Range range1 = _myExApp.Selection as Excel.Range;
                    if (range1 != null)
                    {
                        int row1sel = range1.Row;
                        int col1sel = range1.Column;
                        int rowcountsel = range1.EntireRow.Count;
                        int colcountsel = range1.EntireColumn.Count;
                        // A selection whose row count equals the sheet's total row count (whole
                        // columns) is cut to rowall rows, and whole rows are cut to colall
                        // columns, so the result doesn't run to the sheet's edge. The cut count is
                        // added to the selection's first row, so the end matches the used range's
                        // last row when the selection starts at row 1 or column 1.
                        if (rowcountsel == _myExWsheet.Rows.Count)
                        {
                            rowcountsel = rowall;
                        }
                        if (colcountsel == _myExWsheet.Columns.Count)
                        {
                            colcountsel = colall;
                        }
                        // Single rows or single columns give no result. Example: a selection
                        // starting at row 2, column 2 with 4 rows and 3 columns yields the
                        // SMIntExcel2Let text for column 2, then "2:", then the text for column 2
                        // + 3 - 1 = 4, then row 2 + 4 - 1 = 5.
                        if (rowcountsel != 1 && colcountsel != 1)
                        {
                            string colA = SMString.SMIntExcel2Let(col1sel);
                            string colB = SMString.SMIntExcel2Let(col1sel + colcountsel - 1);
                            strExcelActiveSelection = colA + row1sel + ":" + colB + (row1sel + rowcountsel - 1);
                        }
                    }
                }
                if (_myExWbook != null) Marshal.FinalReleaseComObject(_myExWbook);
                _myExApp.DisplayAlerts = _alerts;
                Marshal.FinalReleaseComObject(_myExApp);
                GC.Collect();
                GC.WaitForPendingFinalizers();
                _myExWbook = null;
                _myExApp = null;
            }
            return strExcelActiveSelection;
        }

        /// <summary>
        /// Fills columnSizes with cell widths and rowSizes with cell heights, each in points
        /// divided by 6.5, for the range rangeExcel on sheet sheetName of workbook fileName. Sheet
        /// names are compared case-insensitively. An empty rangeExcel means the sheet's used range;
        /// otherwise the text must pass SMString.SMStrExcelRange and split on ':' into exactly two
        /// parts. Returns true only when the workbook was found, a matching sheet's range was read
        /// and no exception escaped.
        /// </summary>
        public static bool GetExcelSheetSizes(string fileName, string sheetName, string rangeExcel, out ArrayList columnSizes, out ArrayList rowSizes)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string fnmBase = System.IO.Path.GetFileName(fileName);
            string path = System.IO.Path.GetDirectoryName(fileName) + @"\";
            // runApp_ stays true while an already running Excel is used, and becomes false only
            // after this method has started its own instance. The cleanup reads it to choose
            // between restoring DisplayAlerts and closing the workbook and quitting Excel.
            bool runApp_ = true;
            bool _alerts = true;
            object Nothing = Type.Missing;
            ArrayList _names = new ArrayList();
            Excel.Application _myExApp = null;
            Excel.Workbook _myExWbook = null;
            Excel.Workbooks _myExWbooks = null;
            Excel.Sheets _myExWsheets = null;
            bool retSizes = false;
            bool rangeReadable = false;
            columnSizes = new ArrayList();
            rowSizes = new ArrayList();
            try
            {
                _myExApp = (Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                _alerts = _myExApp.DisplayAlerts;
                _myExApp.DisplayAlerts = false;
                _myExWbooks = _myExApp.Workbooks;
                _myExWbook = ReturnWorkBook(_myExWbooks, path, fnmBase);
            }
            catch
            {
                try
                {
                    // Reached when attaching to a running Excel, or any later step in that try,
                    // throws. A new visible instance is started and the workbook is looked up or
                    // opened in it. If this also throws, an alert dialog shows the exception and
                    // _myExWbook stays null.
                    _myExApp = new Excel.ApplicationClass();
                    _myExApp.Visible = true;
                    _myExApp.DisplayAlerts = false;
                    _myExWbooks = _myExApp.Workbooks;
                    _myExWbook = ReturnWorkBook(_myExWbooks, path, fnmBase);
                    runApp_ = false;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("Error accessing Excel: " + e.ToString());
                }
                catch (System.Exception e)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("Error: " + e.ToString());
                }
            }
            if (_myExWbook != null)
            {
                try
                {
                    _myExWsheets = _myExWbook.Worksheets;
                    foreach (Excel.Worksheet _myExWsheet in _myExWsheets)
                    {
                        if (sheetName.ToUpper() == _myExWsheet.Name.ToUpper())
                        {
                            Excel.Range _myRange = null;
                            Excel.Range _myInterior = null;
                            if (rangeExcel == "")
                            {
                                _myRange = _myExWsheet.UsedRange;
                                rangeReadable = true;
                            }
                            else if (SMString.SMStrExcelRange(rangeExcel))
                            {
                                string _startname_ = "";
                                string _endname_ = "";
                                string _range_ = rangeExcel.ToUpper();
                                _range_ = _range_.Trim();
                                char[] sep = { ':' };
                                string[] _se = _range_.Split(sep);
                                // A reference without ':' gives one part, so rangeReadable stays
                                // false and nothing is measured for that sheet.
                                if (2 == _se.Length)
                                {
                                    _startname_ = _se[0];
                                    _endname_ = _se[1];
                                    _myRange = _myExWsheet.get_Range(_startname_, _endname_);
                                    rangeReadable = true;
                                }
                            }
                            else
                            {
                                rangeReadable = false;
                            }
                            if (rangeReadable)
                            {
                                int columns = _myRange.Columns.Count;
                                int rows = _myRange.Rows.Count;
                                // The top-left cell's address is taken without $ signs, for
                                // example B3 for the range B3:D6. The first item from
                                // SMStrExcelRangeList is used as the column text, and the second,
                                // converted to int, as the starting row.
                                string _StartCol = _myRange.get_Offset(0, 0).get_Address(false, false, Excel.XlReferenceStyle.xlA1, Nothing, Nothing);
                                List<string> l_StartCol = SMString.SMStrExcelRangeList(_StartCol);
                                string _startcane = l_StartCol[0];
                                string _startCol = l_StartCol[1];
                                string _tempHeight = _startcane;
                                int _tempWidth = Convert.ToInt32(_startCol);
                                string _tempRange = "";
                                // Each pass measures one cell in the starting row and then
                                // advances the column text with SMStrSeqLet, so B3:D6 gives three
                                // widths taken along row 3, starting at B3.
                                for (int ci = 0; ci < columns; ci++)
                                {
                                    _tempRange = _tempHeight + _startCol;
                                    _myInterior = _myExWsheet.get_Range(_tempRange, Nothing);
                                    _tempHeight = SMString.SMStrSeqLet(_tempHeight);
                                    double cwidth = (double)_myInterior.Width;
                                    // Width and Height come back from Excel in points, and both
                                    // are scaled by the same 6.5 divisor before being stored.
                                    cwidth /= 6.5;
                                    columnSizes.Add(cwidth);
                                }
                                // Rows are measured down the starting column: for B3:D6 that is B3
                                // through B6, giving four heights.
                                for (int ri = 0; ri < rows; ri++)
                                {
                                    _tempRange = _startcane + _tempWidth.ToString();
                                    _tempWidth++;
                                    _myInterior = _myExWsheet.get_Range(_tempRange, Nothing);
                                    double cheight = (double)_myInterior.Height;
                                    cheight /= 6.5;
                                    rowSizes.Add(cheight);
                                }
                            }        
                        }
                        // Each enumerated worksheet wrapper is released, whether or not its name
                        // matched.
                        Marshal.ReleaseComObject(_myExWsheet);
                    }
                    Marshal.ReleaseComObject(_myExWsheets);
                    _myExWsheets = null;
                }
                finally
                {
                    // This runs even if reading throws. An instance started here gets its workbook
                    // closed without saving and is quit, while a user's running Excel keeps the
                    // workbook open and gets its DisplayAlerts value back.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    if (runApp_ == false)
                    {
                        if (_myExWsheets != null) Marshal.FinalReleaseComObject(_myExWsheets);
                        _myExWbook.Close(false, false, Nothing);
                        _myExApp.Quit();

                        Marshal.FinalReleaseComObject(_myExWbook);
                        Marshal.FinalReleaseComObject(_myExWbooks);
                        Marshal.FinalReleaseComObject(_myExApp);

                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    else
                    {
                        _myExApp.DisplayAlerts = _alerts;
                    }
                    _myExWbook = null;
                    _myExWbooks = null;
                    _myExApp = null;
                    // retSizes is set inside finally, but an exception from the try still
                    // propagates, so true can only be returned after normal completion.
                    if (rangeReadable)
                    {
                        retSizes = true;
                    }
                }
            }
            else
            {
                // The workbook wasn't found or opened. Whatever wrappers were obtained are
                // released, an Excel started here is quit, and a running instance only gets its
                // DisplayAlerts setting back.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                if (_myExWsheets != null) Marshal.FinalReleaseComObject(_myExWsheets);
                if (_myExWbook != null) Marshal.FinalReleaseComObject(_myExWbook);
                if (_myExWbooks != null) Marshal.FinalReleaseComObject(_myExWbooks);
                if (runApp_ == false)
                {
                    _myExApp.Quit();
                }
                else if (_myExApp != null)
                {
                    _myExApp.DisplayAlerts = _alerts;
                }
                if (_myExApp != null) Marshal.FinalReleaseComObject(_myExApp);
                _myExWbook = null;
                _myExWbooks = null;
                _myExApp = null;
            }
            return retSizes;
        }

        /// <summary>
        /// Returns the worksheet names of fileName in the workbook's Worksheets order. It uses the
        /// same attach-or-start, find-or-open and cleanup steps as GetExcelSheetSizes. The list is
        /// empty when the workbook can't be found or opened.
        /// </summary>
        public static ArrayList GetExcelSheetNames(string fileName)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            Editor ed = doc.Editor;
            string fnmBase = System.IO.Path.GetFileName(fileName);
            string path = System.IO.Path.GetDirectoryName(fileName) + @"\";
            bool runApp_ = true;
            bool _alerts = true;
            object Nothing = Type.Missing;
            ArrayList _names = new ArrayList();
            Excel.Application _myExApp = null;
            Excel.Workbook _myExWbook = null;
            Excel.Workbooks _myExWbooks = null;
            Excel.Sheets _myExWsheets = null;
            try
            {
                _myExApp = (Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                _alerts = _myExApp.DisplayAlerts;
                _myExApp.DisplayAlerts = false;
                _myExWbooks = _myExApp.Workbooks;
                _myExWbook = ReturnWorkBook(_myExWbooks, path, fnmBase);
            }
            catch
            {
                try
                {
                    _myExApp = new Excel.ApplicationClass();
                    _myExApp.Visible = true;
                    _myExApp.DisplayAlerts = false;
                    _myExWbooks = _myExApp.Workbooks;
                    _myExWbook = ReturnWorkBook(_myExWbooks, path, fnmBase);
                    runApp_ = false;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("Error accessing Excel: " + e.ToString());
                }
                catch (System.Exception e)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("Error: " + e.ToString());
                }
            }
            if (_myExWbook != null)
            {
                try
                {
                    _myExWsheets = _myExWbook.Worksheets;
                    foreach (Excel.Worksheet _myExWsheet in _myExWsheets)
                    {
                        string _sheetName = _myExWsheet.Name;
                        _names.Add(_sheetName);
                        Marshal.ReleaseComObject(_myExWsheet);
                    }
                    Marshal.ReleaseComObject(_myExWsheets);
                    _myExWsheets = null;
                }
                finally
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    if (runApp_ == false)
                    {
                        _myExWbook.Close(false, false, Nothing);
                        _myExApp.Quit();

                        Marshal.FinalReleaseComObject(_myExWbook);
                        Marshal.FinalReleaseComObject(_myExWbooks);
                        Marshal.FinalReleaseComObject(_myExApp);

                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                    }
                    else
                    {
                        _myExApp.DisplayAlerts = _alerts;
                    }
                    _myExWbook = null;
                    _myExWbooks = null;
                    _myExApp = null;
                }
            }
            else
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                if (_myExWbook != null) Marshal.FinalReleaseComObject(_myExWbook);
                if (_myExWbooks != null) Marshal.FinalReleaseComObject(_myExWbooks);
                if (runApp_ == false)
                {
                    _myExApp.Quit();
                }
                else if (_myExApp != null)
                {
                    _myExApp.DisplayAlerts = _alerts;
                }
                if (_myExApp != null) Marshal.FinalReleaseComObject(_myExApp);
                _myExWbook = null;
                _myExWbooks = null;
                _myExApp = null;
            }
            return _names;
        }

        /// <summary>
        /// Finds fnmBs among the open workbooks by file name only, compared case-insensitively, so
        /// an open book with the same name from another folder is returned rather than the file at
        /// path. With no books open, the file is opened read-only; with others open but none
        /// matching, it is opened with Excel's defaults. Any failed open shows a not-found message
        /// box and returns null, whatever caused the failure.
        /// </summary>
        private static Excel.Workbook ReturnWorkBook(Excel.Workbooks wbs, string path, string fnmBs)
        {
            Excel.Workbook _wb = null;
            Object Nothing = Type.Missing;
            if (wbs.Count == 0)//Open first workbook
            {
                try
                {
                    _wb = wbs.Open(path + fnmBs, Nothing, true, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing);
                    return _wb;
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Warning! File " + fnmBs + " not found! ");
                    return null;
                }
            }
            else//Look for workbooks
            {
                foreach (Excel.Workbook book in wbs)
                {
                    if (fnmBs.ToUpper() == book.Name.ToUpper())
                    {
                        return book;
                    }
                    // Non-matching workbook wrappers are released as the loop goes, while the
                    // matching one is returned unreleased and left to the caller to release.
                    Marshal.FinalReleaseComObject(book);
                }
                if (_wb == null)//New Workbook
                {
                    try
                    {
                        _wb = wbs.Open(path + fnmBs, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing, Nothing);
                        return _wb;
                    }
                    catch
                    {
                        System.Windows.Forms.MessageBox.Show("Warning! File " + fnmBs + " not found! ");
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
        }
    }
}
