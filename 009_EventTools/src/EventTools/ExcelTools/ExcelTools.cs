/*
 * Reads information from Excel through COM interop: the active workbook's path, the active sheet's
 * name, the current selection as an A1 range, a workbook's named ranges, its sheet names, and the
 * column widths and row heights of a sheet range. The active-workbook queries and
 * GetExcelNamedRanges first call IsExcelOpen, then attach to the running Excel again themselves,
 * and never start Excel. GetExcelSheetSizes and GetExcelSheetNames start a new visible Excel when
 * none is running and quit it afterwards. Files are located through ReturnWorkBook, which reuses
 * an open workbook with the same file name or opens the file. Each method saves Excel's
 * DisplayAlerts and turns it off while working; it restores the setting on a running instance,
 * then releases its COM wrappers and forces a garbage collection.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
namespace VellaVo.ExcelTools
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state beyond the Excel instance
    /// they attach to.
    /// </summary>
    public class ExcelTools
    {
        /// <summary>
        /// Determines whether Excel.Application object is opened by another process.
        /// If it is, it makes the application visible.
        /// </summary>
        /// <returns>Returns whether the Excel.Application is open or not.</returns>
        public static bool IsExcelOpen()
        {
            //check if Excel Application is open
            bool isExcelOpen = false;
            object missing = System.Type.Missing;

            //Get the running Excel Application object.
            Microsoft.Office.Interop.Excel.Application xlApp = null;
            try
            {
                // GetActiveObject throws when no Excel instance is registered as running; the
                // empty catch turns that, and any other failure here, into a false result.
                xlApp = (Microsoft.Office.Interop.Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                // As a side effect, a hidden running instance is made visible, so using this as a
                // test for Excel changes what the user sees.
                if (!xlApp.Visible) { xlApp.Visible = true; }
                isExcelOpen = true;
            }
            catch
            {
                //Excel not open
            }

            return isExcelOpen;
        }

        /// <summary>
        /// Gets the file path and name of the active Excel workbook.
        /// If Excel is not open or there are no active workbooks, it returns an empty string.
        /// </summary>
        /// <returns>The file path and name of the active workbook.</returns>
        public static string GetExcelActiveFile()
        {
            // Stays empty when Excel is not running or has no active workbook.
            string excelActiveFile = "";

            if (IsExcelOpen())
            {
                #region check if workboo

                Microsoft.Office.Interop.Excel.Application xlApp = null;
                Microsoft.Office.Interop.Excel.Workbook xlWorkbook = null;

                // Attaches to the running instance again, because IsExcelOpen returns only a flag.
                xlApp = (Microsoft.Office.Interop.Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                // The user's DisplayAlerts setting is saved so it can be put back before the
                // application wrapper is released.
                bool displayAlerts = xlApp.DisplayAlerts;
                xlApp.DisplayAlerts = false;

                // ActiveWorkbook is null when Excel has no workbook open, which the null checks
                // below handle.
                xlWorkbook = xlApp.ActiveWorkbook;
                if (xlWorkbook != null)
                {
                    // FullName is the folder plus the file name, not the file name alone.
                    excelActiveFile = xlWorkbook.FullName;
                }

                // Releasing the workbook and application wrappers, then collecting and waiting for
                // finalizers, drops the references this process holds to Excel's objects. The
                // running Excel itself is left open.
                if (xlWorkbook != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbook); }
                xlApp.DisplayAlerts = displayAlerts;
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlApp);
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

                xlWorkbook = null;
                xlApp = null;

                #endregion
            }

            return excelActiveFile;
        }

        /// <summary>
        /// Gets the worksheet name of the active Excel workbook.
        /// If Excel is not open or there are no active workbooks, it returns an empty string.
        /// </summary>
        /// <returns>The name of the active worksheet.</returns>
        public static string GetExcelActiveSheet()
        {
            // Stays empty when Excel is not running.
            string excelActiveSheet = "";

            if (IsExcelOpen())
            {
                #region check if workbook

                Microsoft.Office.Interop.Excel.Application xlApp = null;
                Microsoft.Office.Interop.Excel.Worksheet xlWorksheet = null;

                xlApp = (Microsoft.Office.Interop.Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                bool displayAlerts = xlApp.DisplayAlerts;
                xlApp.DisplayAlerts = false;

                // The active sheet is cast to Worksheet so that its Name can be read.
                xlWorksheet = (Microsoft.Office.Interop.Excel.Worksheet)xlApp.ActiveSheet;
                if (xlWorksheet != null)
                {
                    excelActiveSheet = xlWorksheet.Name;
                }

                // The worksheet wrapper is released with ReleaseComObject, which lowers its
                // reference count by one. The application wrapper uses FinalReleaseComObject,
                // which drops it to zero.
                if (xlWorksheet != null) { System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorksheet); }
                xlApp.DisplayAlerts = displayAlerts;
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlApp);
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

                xlWorksheet = null;
                xlApp = null;
                #endregion
            }

            return excelActiveSheet;
        }
        
        /// <summary>
        /// Gets a dictionary with the NamedRanges stored in an Excel workbook,
        /// keyed by the range name, with the sheet name as value.
        /// </summary>
        /// <param name="fileName">The file path and name of the Excel workbook to get data from.</param>
        /// <returns>A dictionary containing the NamedRanges and the sheetnames.</returns>
        public static Dictionary<string, string> GetExcelNamedRanges(string fileName)
        {
            // The path is split so that ReturnWorkBook can match an open workbook by file name
            // alone and can reopen it by folder plus name. The added backslash joins the two parts
            // back together.
            string fnmExcel = Path.GetFileName(fileName);
            string pathExcel = Path.GetDirectoryName(fileName) + "\\";
            object missing = System.Type.Missing;
            Dictionary<string, string> dicData = new Dictionary<string, string>();

            // Nothing is read unless Excel is already running, so for a closed Excel the
            // dictionary comes back empty.
            if (IsExcelOpen())
            {
                #region Open and read workbook

                Microsoft.Office.Interop.Excel.Application xlApp = null;
                Microsoft.Office.Interop.Excel.Workbooks xlWorkbooks = null;
                Microsoft.Office.Interop.Excel.Workbook xlWorkbook = null;

                xlApp = (Microsoft.Office.Interop.Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                bool displayAlerts = xlApp.DisplayAlerts;
                xlApp.DisplayAlerts = false;
                xlWorkbooks = xlApp.Workbooks;

                // Gets an already open workbook with the same file name or opens the file. It gets
                // null after a warning message box if the open fails.
                xlWorkbook = ReturnWorkBook(xlWorkbooks, pathExcel, fnmExcel);

                if (xlWorkbook != null)
                {
                    Microsoft.Office.Interop.Excel.Names xlNames = xlWorkbook.Names;

                    foreach (Microsoft.Office.Interop.Excel.Name xlName in xlNames)
                    {
                        string sName = xlName.Name;
                        string sValue = xlName.Value;
                        // Each name's value is a reference formula. Trimming '=' from both ends
                        // and keeping the text before the first '!' leaves the sheet part, e.g.
                        // "=Sheet1!$A$1:$B$4" becomes "Sheet1". A value with no '!' is kept whole
                        // after trimming.
                        sValue = sValue.Trim(new char[] { '=' });
                        sValue = sValue.Split(new char[] { '!' })[0];
                        // Dictionary.Add throws if the same name text appears twice, so the loop
                        // only finishes when every name is distinct.
                        dicData.Add(sName, sValue);
                    }

                    System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlNames);
                }

                // The workbook stays open in Excel, even when ReturnWorkBook opened it for this
                // call; only the wrappers are released.
                if (xlWorkbook != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbook); }
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbooks);
                xlApp.DisplayAlerts = displayAlerts;
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlApp);
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

                xlWorkbook = null;
                xlApp = null;
                #endregion
            }

            return dicData;
        }
        
        /// <summary>
        /// Gets a string with the range of the selected cells in the current Excel workbook.
        /// </summary>
        /// <returns>A string containing the range of the selected cells.</returns>
        public static string GetExcelActiveSelection()
        {
            // Stays empty unless Excel is running and a block of at least two rows and two columns
            // is selected.
            string excelActiveSelection = "";

            if (IsExcelOpen())
            {
                #region Open and read workbook

                Microsoft.Office.Interop.Excel.Application xlApp = null;
                Microsoft.Office.Interop.Excel.Workbook xlWorkbook = null;

                xlApp = (Microsoft.Office.Interop.Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                bool displayAlerts = xlApp.DisplayAlerts;
                xlApp.DisplayAlerts = false;
                xlWorkbook = xlApp.ActiveWorkbook;

                if (xlWorkbook != null)
                {
                    Microsoft.Office.Interop.Excel.Worksheet xlWorksheet = (Microsoft.Office.Interop.Excel.Worksheet)xlApp.ActiveSheet;

                    Microsoft.Office.Interop.Excel.Range usedRange = xlWorksheet.UsedRange;
                    // The last row and column of the used range are its start plus its counts
                    // minus one. E.g. a used range starting at C3 with counts of 10 rows and 4
                    // columns gives final row 12 and final column 6.
                    int usedRangeIniRow = usedRange.Row;
                    int usedRangeIniCol = usedRange.Column;
                    int shtEndRow = usedRange.EntireRow.Count;
                    int shtEndCol = usedRange.EntireColumn.Count;
                    int shtFinRow = usedRangeIniRow + shtEndRow - 1;
                    int shtFinCol = usedRangeIniCol + shtEndCol - 1;

                    //get selection range
                    Microsoft.Office.Interop.Excel.Range selectedRange = xlApp.Selection as Microsoft.Office.Interop.Excel.Range;
                    // Selection is not a Range when, for example, a shape or chart is selected;
                    // the as-cast then gives null and the result stays empty.
                    if (selectedRange != null)
                    {
                        int selectedRangeIniRow = selectedRange.Row;
                        int selectedRangeIniCol = selectedRange.Column;
                        int selectedRows = selectedRange.EntireRow.Count;
                        int selectedCols = selectedRange.EntireColumn.Count;

                        //if a whole row or column is selected, change selectedRows or selectedCols accordingly
                        if (selectedRows == xlWorksheet.Rows.Count) { selectedRows = shtFinRow; }
                        // Whole-row or whole-column selections are clipped to the used range. With
                        // final row 12, selecting the whole columns B to D gives selectedRows 12
                        // and ends the range at row 12.
                        if (selectedCols == xlWorksheet.Columns.Count) { selectedCols = shtFinCol; }

                        // Single cells, single rows and single columns give no result, because at
                        // least one count is 1.
                        if (!(selectedRows == 1 || selectedCols == 1))
                        {
                            string selectedRange1Let = VellaVo.ACADTools.SMString.IntExcel2Let(selectedRangeIniCol);
                            string selectedRange2Let = VellaVo.ACADTools.SMString.IntExcel2Let(selectedRangeIniCol + selectedCols - 1);
                            // Built as start column letters and start row, a colon, then end
                            // column letters and end row. A selection starting at column 2, row 5,
                            // with 3 columns and 4 rows gives an end column of 4 and an end row of
                            // 8, each column turned into letters by IntExcel2Let.
                            excelActiveSelection = selectedRange1Let + selectedRangeIniRow + ":" + selectedRange2Let + (selectedRangeIniRow + selectedRows - 1);
                        }
                    }
                }

                // Cleanup matches GetExcelActiveFile and leaves the running Excel and its workbook
                // open.
                if (xlWorkbook != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbook); }
                xlApp.DisplayAlerts = displayAlerts;
                System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlApp);
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

                xlWorkbook = null;
                xlApp = null;
                #endregion
            }

            return excelActiveSelection;
        }

        /// <summary>
        /// Get excel sheet row and colum sizes of the specified range. 
        /// </summary>
        /// <param name="fileName">The path and name of the excel file</param>
        /// <param name="sheetName">The name of the excel sheet to process</param>
        /// <param name="rangeExcel">The range of the excel sheet to process, empty for full used range.</param>
        /// <param name="columnSizes">ArrayList of Doubles with the sizes in Characters width for Excel.</param>
        /// <param name="rowSizes">ArrayList of Doubles with the sizes in Characters height for Excel.</param>
        /// <returns>Returns Boolean if successful</returns>
        public static bool GetExcelSheetSizes(string fileName, string sheetName, string rangeExcel, out ArrayList columnSizes, out ArrayList rowSizes)
        {
            string fileNameExcel = Path.GetFileName(fileName);
            string pathNameExcel = Path.GetDirectoryName(fileName) + "\\";
            // prevOpenExcel stays true unless this call starts its own Excel. At the end it
            // decides whether to quit Excel or only restore its DisplayAlerts.
            bool prevOpenExcel = true;
            bool displayAlerts = true;
            object missing = System.Type.Missing;
            ArrayList goodData = new ArrayList();
            Microsoft.Office.Interop.Excel.Application xlApp = null;
            Microsoft.Office.Interop.Excel.Workbook xlWorkbook = null;
            Microsoft.Office.Interop.Excel.Workbooks xlWorkbooks = null;
            Microsoft.Office.Interop.Excel.Sheets xlSheets = null;
            // resultOk becomes true only when the named sheet is found and its range text is
            // accepted; sheetFound carries that result out of the loop.
            bool resultOk = false;
            bool sheetFound = false;

            // Both out lists are created first so callers get empty lists, not null, on every
            // failure path.
            columnSizes = new ArrayList();
            rowSizes = new ArrayList();


            //Try to Get current Excel Application
            try
            {
                // Any exception in this block, including from GetActiveObject when no Excel is
                // running, moves on to starting a new instance.
                xlApp = (Microsoft.Office.Interop.Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                displayAlerts = xlApp.DisplayAlerts;
                xlApp.DisplayAlerts = false;

                xlWorkbooks = xlApp.Workbooks;
                xlWorkbook = ReturnWorkBook(xlWorkbooks, pathNameExcel, fileNameExcel);
            }
            catch
            {
                //Excel not open, so start it
                try
                {
                    // The new instance is shown and its alerts are turned off. Its DisplayAlerts
                    // is not saved, because the instance is quit at the end.
                    xlApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    xlApp.Visible = true;
                    xlApp.DisplayAlerts = false;

                    xlWorkbooks = xlApp.Workbooks;
                    xlWorkbook = ReturnWorkBook(xlWorkbooks, pathNameExcel, fileNameExcel);

                    // Set only after the workbook lookup returns. If creating Excel throws, the
                    // flag stays true, and the cleanup below then takes the branch that restores
                    // alerts, guarded by a null check on xlApp.
                    prevOpenExcel = false;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    // Errors are shown through AutoCAD's alert dialog, and the method goes on with
                    // a null workbook, ending in the no-workbook cleanup.
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("Error accessing Excel: " + e.ToString());
                }
                catch (Exception e)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("Error: " + e.ToString());
                }
            }

            if (xlWorkbook != null)
            {
                try
                {
                    // Sheets are matched by name without regard to case, so "data" matches a sheet
                    // named "Data".
                    xlSheets = xlWorkbook.Worksheets;

                    foreach (Microsoft.Office.Interop.Excel.Worksheet xlWorksheet in xlSheets)
                    {
                        //sheet to process
                        if (sheetName.ToUpper() == xlWorksheet.Name.ToUpper())
                        {
                            Microsoft.Office.Interop.Excel.Range xlUsedRange = null;
                            Microsoft.Office.Interop.Excel.Range excelRange = null;

                            //set range
                            if (rangeExcel == "")
                            {
                                //left empty so get whole sheet
                                xlUsedRange = xlWorksheet.UsedRange;
                                // With an empty range text, the sheet's used range is the range
                                // measured.
                                sheetFound = true;
                            }
                            else
                            {
                                // StrExcelRange decides whether the range text is accepted. If it
                                // is not, the sheet counts as not found, nothing is measured and
                                // false is returned.
                                if (VellaVo.ACADTools.SMString.StrExcelRange(rangeExcel))
                                {
                                    string range1 = "";
                                    string range2 = "";
                                    string rangeEx = rangeExcel.ToUpper();
                                    rangeEx = rangeEx.Trim();

                                    // The upper-cased, trimmed text must split on ':' into exactly
                                    // two parts, e.g. "b2:d5" gives "B2" and "D5". Any other shape
                                    // leaves sheetFound unset.
                                    string[] rangeEx1 = rangeEx.Split(new char[] { ':' });
                                    if (2 == rangeEx1.Length)
                                    {
                                        range1 = rangeEx1[0];
                                        range2 = rangeEx1[1];
                                        xlUsedRange = xlWorksheet.get_Range(range1, range2);
                                        sheetFound = true;
                                    }
                                }
                                else
                                {
                                    sheetFound = false;
                                }
                            }
                            if (sheetFound)
                            {
                                int columncount = xlUsedRange.Columns.Count;
                                int rowcount = xlUsedRange.Rows.Count;
                                // The range's A1 address without dollar signs, e.g. "B2:D5", is
                                // passed to StrExcelRangeList. Its first item is used as the
                                // starting column letters and its second as the starting row
                                // number.
                                string usedRangeXL = xlUsedRange.get_Offset(0, 0).get_Address(false, false, Microsoft.Office.Interop.Excel.XlReferenceStyle.xlA1, missing, missing);
                                List<string> usedRangeXY = VellaVo.ACADTools.SMString.StrExcelRangeList(usedRangeXL);
                                string usedColumnLetter = usedRangeXY[0];
                                string usedRowNumber = usedRangeXY[1];

                                string iniLetter = usedColumnLetter;
                                int iniNumber = Convert.ToInt32(usedRowNumber);
                                string cellRange = "";
                                double width;
                                double heigth;

                                //get column sizes
                                for (int k = 0; k < columncount; k++)
                                {
                                    // Columns are measured by stepping across the starting row one
                                    // cell at a time, with StrSeqLet giving the next column
                                    // letters. For B2:D5 the cells read are B2, C2 and D2.
                                    cellRange = iniLetter + usedRowNumber;
                                    excelRange = xlWorksheet.get_Range(cellRange, missing);
                                    iniLetter = VellaVo.ACADTools.SMString.StrSeqLet(iniLetter);

                                    width = (double)excelRange.Width;
                                    // Each width is divided by 6.5 before it is stored, e.g. a
                                    // width of 65 becomes 10; heights below use the same divisor.
                                    width = width / 6.5;
                                    columnSizes.Add(width);
                                }

                                //get rows sizes
                                for (int k = 0; k < rowcount; k++)
                                {
                                    // Rows are measured down the starting column, e.g. B2, B3, B4
                                    // and B5 for B2:D5, so the list has one entry per row of the
                                    // range.
                                    cellRange = usedColumnLetter + iniNumber.ToString();
                                    iniNumber++;
                                    excelRange = xlWorksheet.get_Range(cellRange, missing);

                                    heigth = (double)excelRange.Height;
                                    heigth = heigth / 6.5;
                                    rowSizes.Add(heigth);
                                }

                            }

                        }
                        // Every worksheet wrapper seen in the loop is released, whether or not its
                        // name matched.
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorksheet);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(xlSheets);
                    xlSheets = null;
                }
                finally
                {
                    // The finally block runs even when reading the sizes throws, so Excel is
                    // cleaned up before the exception leaves the method.
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();

                    // Only an Excel started by this call is closed: the workbook is closed without
                    // saving and the instance quits. A running Excel keeps the workbook open and
                    // gets its alert setting back.
                    if (!prevOpenExcel)
                    {
                        // xlSheets is still set here only if the loop threw before the collection
                        // was released.
                        if (xlSheets != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlSheets); }
                        xlWorkbook.Close(false, missing, missing);
                        xlApp.Quit();

                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbook);
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbooks);
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlApp);

                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                    }
                    else
                    {
                        xlApp.DisplayAlerts = displayAlerts;
                    }
                    xlWorkbook = null;
                    xlWorkbooks = null;
                    xlApp = null;
                    // resultOk is set inside finally, but while an exception is propagating the
                    // return below is never reached.
                    if (sheetFound) { resultOk = true; }
                }
            }
            else
            {
                //no workbook, release Excel and close it if it was started here
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

                if (xlSheets != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlSheets); }
                if (xlWorkbook != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbook); }
                if (xlWorkbooks != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbooks); }

                // When Excel was started here and no workbook was found, the new instance is quit
                // before its wrapper is released.
                if (!prevOpenExcel)
                {
                    xlApp.Quit();
                }
                else if (xlApp != null)
                {
                    xlApp.DisplayAlerts = displayAlerts;
                }
                if (xlApp != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlApp); }

                xlWorkbook = null;
                xlWorkbooks = null;
                xlApp = null;
            }

            return resultOk;
        }

        /// <summary>
        /// Get excel sheet names.
        /// </summary>
        /// <param name="fileName">The path and name of the excel file</param>
        /// <returns>ArrayList of strings with the sheet names</returns>
        public static ArrayList GetExcelSheetNames(string fileName)
        {
            // The list holds sheet names in the order the Worksheets collection enumerates them.
            // It is empty when the file cannot be opened or Excel cannot be reached.
            string fileNameExcel = Path.GetFileName(fileName);
            string pathNameExcel = Path.GetDirectoryName(fileName) + "\\";
            bool prevOpenExcel = true;
            bool displayAlerts = true;
            object missing = System.Type.Missing;
            ArrayList sheetNames = new ArrayList();

            Microsoft.Office.Interop.Excel.Application xlApp = null;
            Microsoft.Office.Interop.Excel.Workbook xlWorkbook = null;
            Microsoft.Office.Interop.Excel.Workbooks xlWorkbooks = null;
            Microsoft.Office.Interop.Excel.Sheets xlSheets = null;

            //Try to Get current Excel Application
            try
            {
                // Falls back to starting a new Excel on any failure, in the same way as
                // GetExcelSheetSizes.
                xlApp = (Microsoft.Office.Interop.Excel.Application)System.Runtime.InteropServices.Marshal.GetActiveObject("Excel.Application");
                displayAlerts = xlApp.DisplayAlerts;
                xlApp.DisplayAlerts = false;

                xlWorkbooks = xlApp.Workbooks;
                xlWorkbook = ReturnWorkBook(xlWorkbooks, pathNameExcel, fileNameExcel);
            }
            catch
            {
                //Excel not open, so start it
                try
                {
                    xlApp = new Microsoft.Office.Interop.Excel.ApplicationClass();
                    xlApp.Visible = true;
                    xlApp.DisplayAlerts = false;

                    xlWorkbooks = xlApp.Workbooks;
                    xlWorkbook = ReturnWorkBook(xlWorkbooks, pathNameExcel, fileNameExcel);

                    prevOpenExcel = false;
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("Error accessing Excel: " + e.ToString());
                }
                catch (Exception e)
                {
                    Autodesk.AutoCAD.ApplicationServices.Application.ShowAlertDialog("Error: " + e.ToString());
                }
            }

            if (xlWorkbook != null)
            {
                try
                {
                    // Only sheets in the Worksheets collection are listed, so chart sheets are not
                    // included.
                    xlSheets = xlWorkbook.Worksheets;

                    foreach (Microsoft.Office.Interop.Excel.Worksheet xlWorksheet in xlSheets)
                    {
                        string strValue = xlWorksheet.Name;
                        sheetNames.Add(strValue);
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(xlWorksheet);
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(xlSheets);
                    xlSheets = null;
                }
                finally
                {
                    System.GC.Collect();
                    System.GC.WaitForPendingFinalizers();

                    if (!prevOpenExcel)
                    {
                        // The workbook in an Excel started by this call is closed without saving
                        // before the instance quits.
                        xlWorkbook.Close(false, false, missing);
                        xlApp.Quit();

                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbook);
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbooks);
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlApp);

                        System.GC.Collect();
                        System.GC.WaitForPendingFinalizers();
                    }
                    else
                    {
                        // A running Excel keeps the workbook open; only its alert setting is put
                        // back.
                        xlApp.DisplayAlerts = displayAlerts;
                    }
                    xlWorkbook = null;
                    xlWorkbooks = null;
                    xlApp = null;
                }
            }
            else
            {
                //no workbook, release Excel and close it if it was started here
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

                if (xlWorkbook != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbook); }
                if (xlWorkbooks != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlWorkbooks); }

                // A new instance started here is quit when no workbook could be found in it.
                if (!prevOpenExcel)
                {
                    xlApp.Quit();
                }
                else if (xlApp != null)
                {
                    xlApp.DisplayAlerts = displayAlerts;
                }
                if (xlApp != null) { System.Runtime.InteropServices.Marshal.FinalReleaseComObject(xlApp); }

                xlWorkbook = null;
                xlWorkbooks = null;
                xlApp = null;
            }

            return sheetNames;
        }

        /// <summary>
        /// Gets a workbook from the open Excel workbooks, or opens it from the folder.
        /// </summary>
        /// <param name="wbs">Array of excel workboks</param>
        /// <param name="path">Path to the excel file</param>
        /// <param name="fnmBs">Name of the excel file</param>
        /// <returns>Returns an excel workbook if it exists in the path specified</returns>
        public static Microsoft.Office.Interop.Excel.Workbook ReturnWorkBook(Microsoft.Office.Interop.Excel.Workbooks wbs, string path, string fnmBs)
        {
            Microsoft.Office.Interop.Excel.Workbook wb = null;
            object missing = System.Type.Missing;

            // With no workbooks open, the file is opened read-only, because the third Open
            // argument is true. A failing Open, such as for a missing file, shows a warning and
            // returns null.
            if (wbs.Count == 0)
            {
                try
                {
                    wb = wbs.Open(path + fnmBs, missing, true, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                    return wb;
                }
                catch
                {
                    System.Windows.Forms.MessageBox.Show("Warning! File " + fnmBs + " not found! ");
                    return null;
                }
            }
            else
            {
                // Open workbooks are compared by file name only, ignoring case, so a same-named
                // workbook from another folder is returned instead of opening the requested path.
                foreach (Microsoft.Office.Interop.Excel.Workbook wbi in wbs)
                {
                    if (fnmBs.ToUpper() == wbi.Name.ToUpper())
                    {
                        // The matched wrapper is handed to the caller, who must release it.
                        // Wrappers for workbooks passed over before it have already been released.
                        return wbi;
                    }
                    else
                    {
                        // Non-matching workbook wrappers are released at once; those workbooks
                        // stay open in Excel.
                        System.Runtime.InteropServices.Marshal.FinalReleaseComObject(wbi);
                    }
                }
                if (wb == null)
                {
                    try
                    {
                        // When no open workbook matches, the file is opened with default options,
                        // so not read-only, unlike the case with no workbooks open.
                        wb = wbs.Open(path + fnmBs, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing, missing);
                        return wb;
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
