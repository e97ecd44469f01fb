// Stand-in for Excel's interop assembly (Microsoft.Office.Interop.Excel) as LorreZo's Excel tools call it: an
// Excel application with its open workbooks, their sheets, named ranges and cell ranges, over .xlsx files
// read with ClosedXML. The active workbook is the one opened last; its active sheet and selection are those
// saved in the file. Sizes are in points, as Excel gives them: a column of width w (characters of the default
// font) is w * 7 + 5 pixels wide, 0.75 point a pixel; a row has the height saved for it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlReferenceStyle { xlA1 = 1 }

    public interface Application
    {
        bool Visible { get; set; }
        bool DisplayAlerts { get; set; }
        Workbooks Workbooks { get; }
        Workbook ActiveWorkbook { get; }
        object ActiveSheet { get; }
        object Selection { get; }
        void Quit();
    }

    /// <summary>A newly started Excel, with no workbook open.</summary>
    public class ApplicationClass : Application
    {
        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; } = true;
        public Workbooks Workbooks { get; } = new Workbooks();
        public Workbook ActiveWorkbook => Workbooks.open.LastOrDefault();
        public object ActiveSheet => ActiveWorkbook?.ActiveSheet;
        public object Selection => ActiveWorkbook?.ActiveSheet.Selection;
        public void Quit() { foreach (Workbook w in Workbooks.open.ToList()) w.Close(false, Type.Missing, Type.Missing); }
    }

    public class Workbooks : IEnumerable
    {
        internal readonly List<Workbook> open = new List<Workbook>();
        public int Count => open.Count;

        /// <summary>Opens the file; a missing or unreadable file throws, as Excel's Open does. The other options do not change what is read.</summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            var wb = new Workbook(this, Path.GetFullPath(Filename.Replace('\\', Path.DirectorySeparatorChar)));
            open.Add(wb);
            return wb;
        }

        public IEnumerator GetEnumerator() => open.ToList().GetEnumerator();
    }

    public class Workbook
    {
        private readonly Workbooks owner;
        internal readonly XLWorkbook book;

        internal Workbook(Workbooks owner, string fullName)
        {
            this.owner = owner;
            book = new XLWorkbook(fullName);
            FullName = fullName;
        }

        public string FullName { get; }
        public string Name => Path.GetFileName(FullName);
        public Sheets Worksheets => new Sheets(book.Worksheets.Select(s => new Worksheet(s)));
        /// <summary>The workbook's names, each referring to "=Sheet!$A$1:$B$2".</summary>
        public Names Names => new Names(book.DefinedNames.Select(n => new DefinedName(n.Name, "=" + n.RefersTo)));
        internal Worksheet ActiveSheet => new Worksheet(book.Worksheets.FirstOrDefault(s => s.TabActive) ?? book.Worksheet(1));

        /// <summary>
        /// SaveChanges and Filename are ignored and nothing is written back to the file in this
        /// stub; Excel's Close saves the workbook when SaveChanges is true.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            owner.open.Remove(this);
            book.Dispose();
        }
    }

    public class Sheets : IEnumerable
    {
        private readonly List<Worksheet> sheets;
        internal Sheets(IEnumerable<Worksheet> sheets) { this.sheets = sheets.ToList(); }
        public IEnumerator GetEnumerator() => sheets.GetEnumerator();
    }

    public class Names : IEnumerable
    {
        private readonly List<Name> names;
        internal Names(IEnumerable<Name> names) { this.names = names.ToList(); }
        public IEnumerator GetEnumerator() => names.GetEnumerator();
    }

    public interface Name
    {
        string Name { get; }
        string Value { get; }
    }

    internal sealed class DefinedName : Name
    {
        private readonly string name, value;
        internal DefinedName(string name, string value) { this.name = name; this.value = value; }
        string Name.Name => name;
        string Name.Value => value;
    }

    public class Worksheet
    {
        internal readonly IXLWorksheet sheet;
        internal Worksheet(IXLWorksheet sheet) { this.sheet = sheet; }

        public string Name => sheet.Name;
        /// <summary>From the first to the last cell in use; A1 on an empty sheet.</summary>
        public Range UsedRange => new Range(sheet, sheet.RangeUsed()?.RangeAddress ?? sheet.Range("A1").RangeAddress);
        /// <summary>A cell ("B2") or the range between two cells.</summary>
        public Range get_Range(object Cell1, object Cell2) =>
            new Range(sheet, (Cell2 is string c2 ? sheet.Range((string)Cell1, c2) : sheet.Range((string)Cell1)).RangeAddress);
        internal Range Selection => new Range(sheet, (sheet.SelectedRanges.LastOrDefault() ?? sheet.Range("A1")).RangeAddress);
        /// <summary>All the sheet's rows and columns, as many as an .xlsx sheet holds.</summary>
        public Range Rows => Whole.Rows;
        public Range Columns => Whole.Columns;
        private Range Whole => new Range(sheet, sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber).RangeAddress);
    }

    public class Range
    {
        private readonly IXLWorksheet sheet;
        private readonly int row1, column1, row2, column2;

        internal Range(IXLWorksheet sheet, IXLRangeAddress a, int count = -1)
            : this(sheet, a.FirstAddress.RowNumber, a.FirstAddress.ColumnNumber, a.LastAddress.RowNumber, a.LastAddress.ColumnNumber, count) { }

        private Range(IXLWorksheet sheet, int row1, int column1, int row2, int column2, int count)
        {
            this.sheet = sheet; this.row1 = row1; this.column1 = column1; this.row2 = row2; this.column2 = column2;
            Count = count >= 0 ? count : (row2 - row1 + 1) * (column2 - column1 + 1);
        }

        public int Row => row1;
        public int Column => column1;
        /// <summary>The number of cells; of rows for Rows and EntireRow, of columns for Columns and EntireColumn.</summary>
        public int Count { get; }
        public Range Rows => new Range(sheet, row1, column1, row2, column2, row2 - row1 + 1);
        public Range Columns => new Range(sheet, row1, column1, row2, column2, column2 - column1 + 1);
        public Range EntireRow => new Range(sheet, row1, 1, row2, XLHelper.MaxColumnNumber, row2 - row1 + 1);
        public Range EntireColumn => new Range(sheet, 1, column1, XLHelper.MaxRowNumber, column2, column2 - column1 + 1);

        public Range get_Offset(object RowOffset, object ColumnOffset)
        {
            int r = Convert.ToInt32(RowOffset), c = Convert.ToInt32(ColumnOffset);
            return new Range(sheet, row1 + r, column1 + c, row2 + r, column2 + c, -1);
        }

        /// <summary>The A1 address, as "B2" or "B2:F10"; absolute parts marked with $.</summary>
        public string get_Address(object RowAbsolute, object ColumnAbsolute, XlReferenceStyle ReferenceStyle, object External, object RelativeTo)
        {
            // ReferenceStyle, External and RelativeTo are ignored here; Excel puts the workbook
            // and sheet name in front when External is true.
            string Cell(int r, int c) => (false.Equals(ColumnAbsolute) ? "" : "$") + XLHelper.GetColumnLetterFromNumber(c) + (false.Equals(RowAbsolute) ? "" : "$") + r;
            return row1 == row2 && column1 == column2 ? Cell(row1, column1) : Cell(row1, column1) + ":" + Cell(row2, column2);
        }

        public object Width => Enumerable.Range(column1, column2 - column1 + 1).Sum(c => Math.Round(sheet.Column(c).Width * 7 + 5) * 0.75);
        public object Height => Enumerable.Range(row1, row2 - row1 + 1).Sum(r => sheet.Row(r).Height);
    }
}
