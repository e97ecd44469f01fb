// Stand-in for AutoCAD's tables: the Table entity with its cells, rows, columns, cell states, merged cells,
// grid lines and breaks; table styles, kept in the drawing's table-style dictionary; data links, kept in the
// named-object dictionary "ACAD_DATALINK". A data link's Excel adapter ("AcExcel") reads the .xlsx file named
// by its connection string "file[!sheet[!range or name]]" (with ClosedXML) into the link's cache: each cell's
// text and font size, the merged cells, the column widths and row heights in points. A table linked at a cell
// takes that cache: text heights and sizes of 1/72 unit a point. Text is measured as one character cell of
// the text height (times the style's width factor) a character.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using ClosedXML.Excel;

namespace Autodesk.AutoCAD.DatabaseServices
{
    [Flags] public enum RowType { DataRow = 1, TitleRow = 2, HeaderRow = 4 }
    /// <summary>
    /// Only some of AutoCAD's grid line types are named here, at AutoCAD's values. TableStyle.Lines
    /// reads any six-bit mask, so unnamed bits such as 2 and 16 still select lines.
    /// </summary>
    [Flags] public enum GridLineType { HorizontalTop = 1, HorizontalBottom = 4, VerticalLeft = 8, VerticalRight = 32, AllGridLines = 63 }
    [Flags] public enum CellStates { ContentModifiedAfterUpdate = 32, FormatModifiedAfterUpdate = 64 }
    public enum CellAlignment { TopCenter = 2, MiddleCenter = 5 }
    public enum Visibility { Visible = 0, Invisible = 1 }
    [Flags] public enum FormatOption { IgnoreMtextFormat = 8 }
    public enum UpdateDirection { SourceToData = 1 }
    [Flags] public enum UpdateOption { None = 0 }
    [Flags] public enum TableBreakOptions { RepeatTopLabels = 2, AllowManualPositions = 8, AllowManualHeights = 16 }
    [Flags] public enum DataLinkOption { PersistCache = 1 }

    public partial class TableStyle : DBObject
    {
        /// <summary>How the title, the header or the data rows look.</summary>
        internal sealed class RowFormat
        {
            internal Color color = Color.FromColorIndex(ColorMethod.ByBlock, 0);
            internal Color background = Color.FromColorIndex(ColorMethod.None, 257);
            internal double textHeight = 0.18;
            internal ObjectId textStyle;
            internal CellAlignment alignment = CellAlignment.TopCenter;
            internal Color[] gridColors = Enumerable.Repeat(Color.FromColorIndex(ColorMethod.ByBlock, 0), 6).ToArray();
            internal LineWeight[] gridLineWeights = Enumerable.Repeat(LineWeight.ByBlock, 6).ToArray();
        }

        internal RowFormat[] formats = { new RowFormat(), new RowFormat(), new RowFormat() };
        internal double horizontalCellMargin = 0.06, verticalCellMargin = 0.06;
        internal string description = "";

        internal RowFormat Format(RowType rowType) => formats[rowType == RowType.TitleRow ? 0 : rowType == RowType.HeaderRow ? 1 : 2];

        private IEnumerable<RowFormat> Formats(int rowTypes)
        {
            AssertWriteEnabled();
            return new[] { RowType.TitleRow, RowType.HeaderRow, RowType.DataRow }.Where(t => (rowTypes & (int)t) != 0).Select(Format).ToList();
        }

        /// <summary>The grid lines of a GridLineType mask, by their position 0-5.</summary>
        internal static IEnumerable<int> Lines(int gridLineTypes) => Enumerable.Range(0, 6).Where(i => (gridLineTypes & (1 << i)) != 0);

        public void SetColor(Color color, int rowTypes) { foreach (RowFormat f in Formats(rowTypes)) f.color = color; }
        public void SetTextHeight(double height, int rowTypes) { foreach (RowFormat f in Formats(rowTypes)) f.textHeight = height; }
        public void SetTextStyle(ObjectId id, int rowTypes) { foreach (RowFormat f in Formats(rowTypes)) f.textStyle = id; }
        public void SetAlignment(CellAlignment alignment, int rowTypes) { foreach (RowFormat f in Formats(rowTypes)) f.alignment = alignment; }
        public void SetGridColor(Color color, int gridLineTypes, int rowTypes)
        {
            foreach (RowFormat f in Formats(rowTypes)) foreach (int i in Lines(gridLineTypes)) f.gridColors[i] = color;
        }
        public void SetGridLineWeight(LineWeight lineWeight, int gridLineTypes, int rowTypes)
        {
            foreach (RowFormat f in Formats(rowTypes)) foreach (int i in Lines(gridLineTypes)) f.gridLineWeights[i] = lineWeight;
        }

        public double HorizontalCellMargin { get => horizontalCellMargin; set => Set(ref horizontalCellMargin, value); }
        public double VerticalCellMargin { get => verticalCellMargin; set => Set(ref verticalCellMargin, value); }
        public string Description { get => description; set => Set(ref description, value); }
        public Color BackgroundColor(RowType rowType) => Format(rowType).background;
        /// <summary>The colour of the first grid line the mask names.</summary>
        public Color GridColor(GridLineType gridLineType, RowType rowType) => Format(rowType).gridColors[Lines((int)gridLineType).First()];

        /// <summary>Adds the style to the drawing's table-style dictionary under the name.</summary>
        public ObjectId PostTableStyleToDatabase(Database db, string name)
        {
            var styles = (DBDictionary)db.TableStyleDictionaryId.Target;
            if (!styles.IsWriteEnabled) styles.UpgradeOpen();
            return styles.SetAt(name, this);
        }
    }

    /// <summary>
    /// Only Color and Visibility are kept here. AutoCAD's GridPropertyParameter also carries a
    /// property mask, line style, line weight, linetype and double-line spacing.
    /// </summary>
    public struct GridPropertyParameter
    {
        public Color Color { get; set; }
        public Visibility Visibility { get; set; }
    }

    public partial class DataLink : DBObject
    {
        internal string dataAdapterId = "", name = "", description = "", connectionString = "";
        internal DataLinkOption dataLinkOption;
        internal string[][] texts;
        internal double[][] fontSizes;
        internal double[] columnWidths, rowHeights;
        internal int[][] merges;

        public string DataAdapterId { get => dataAdapterId; set => Set(ref dataAdapterId, value); }
        public string Name { get => name; set => Set(ref name, value); }
        public string Description { get => description; set => Set(ref description, value); }
        public string ConnectionString { get => connectionString; set => Set(ref connectionString, value); }
        public DataLinkOption DataLinkOption { get => dataLinkOption; set => Set(ref dataLinkOption, value); }

        /// <summary>
        /// The option argument is ignored. Any direction but SourceToData throws here, whereas
        /// AutoCAD's Excel data links can also write table changes back to the file.
        /// </summary>
        public void Update(UpdateDirection direction, UpdateOption option)
        {
            AssertWriteEnabled();
            if (direction != UpdateDirection.SourceToData) throw new Runtime.Exception(ErrorStatus.NotApplicable, "The Excel adapter only reads its file.");
            Read();
        }

        /// <summary>Reads the linked range: the named range, the address, or the sheet's (else the first sheet's) used cells.</summary>
        internal void Read()
        {
            string[] parts = connectionString.Split('!');
            using (var book = new XLWorkbook(parts[0].Replace('\\', System.IO.Path.DirectorySeparatorChar)))
            {
                IXLWorksheet sheet = parts.Length > 1 && parts[1] != "" ? book.Worksheet(parts[1]) : book.Worksheet(1);
                IXLRange range = parts.Length < 3 ? sheet.RangeUsed() ?? sheet.Range("A1")
                    : book.DefinedNames.TryGetValue(parts[2], out IXLDefinedName named) ? named.Ranges.First() : sheet.Range(parts[2]);
                sheet = range.Worksheet;
                int top = range.RangeAddress.FirstAddress.RowNumber, left = range.RangeAddress.FirstAddress.ColumnNumber;
                IEnumerable<int> rows = Enumerable.Range(top, range.RowCount()), columns = Enumerable.Range(left, range.ColumnCount());
                texts = rows.Select(r => columns.Select(c => sheet.Cell(r, c).GetFormattedString()).ToArray()).ToArray();
                fontSizes = rows.Select(r => columns.Select(c => sheet.Cell(r, c).Style.Font.FontSize).ToArray()).ToArray();
                columnWidths = columns.Select(c => Math.Round(sheet.Column(c).Width * 7 + 5) * 0.75).ToArray();
                rowHeights = rows.Select(r => sheet.Row(r).Height).ToArray();
                merges = sheet.MergedRanges.Where(m => m.Intersects(range)).Select(m => new[]
                {
                    m.RangeAddress.FirstAddress.RowNumber - top, m.RangeAddress.FirstAddress.ColumnNumber - left,
                    m.RangeAddress.LastAddress.RowNumber - top, m.RangeAddress.LastAddress.ColumnNumber - left
                }).ToArray();
            }
        }
    }

    public sealed class DataLinkManager
    {
        private readonly Database db;
        internal DataLinkManager(Database db) { this.db = db; }

        private DBDictionary Links(bool create)
        {
            var nod = (DBDictionary)db.NamedObjectsDictionaryId.Target;
            if (nod.Contains("ACAD_DATALINK")) return (DBDictionary)nod.GetAt("ACAD_DATALINK").Target;
            if (!create) return null;
            if (!nod.IsWriteEnabled) nod.UpgradeOpen();
            return (DBDictionary)nod.SetAt("ACAD_DATALINK", new DBDictionary()).Target;
        }

        /// <summary>The data link of that name, or ObjectId.Null.</summary>
        public ObjectId GetDataLink(string name)
        {
            DBDictionary links = Links(false);
            return links != null && links.Contains(name) ? links.GetAt(name) : ObjectId.Null;
        }

        public ObjectId AddDataLink(DataLink dataLink)
        {
            DBDictionary links = Links(true);
            if (!links.IsWriteEnabled) links.UpgradeOpen();
            return links.SetAt(dataLink.Name, dataLink);
        }
    }

    public partial class Database
    {
        public DataLinkManager DataLinkManager => new DataLinkManager(this);
        /// <summary>The current table style (CTABLESTYLE).</summary>
        public ObjectId Tablestyle => ((DBDictionary)TableStyleDictionaryId.Target).GetAt((string)GetVariable("CTABLESTYLE"));
    }

    /// <summary>A block of cells, from its top-left to its bottom-right cell.</summary>
    public partial class CellRange
    {
        internal readonly Table table;
        /// <summary>
        /// Unlike AutoCAD's CellRange, this one keeps no bottom row, so a range's height is lost.
        /// GetMergeRange drops a merge's last row, m[2], for that reason.
        /// </summary>
        internal CellRange(Table table, int topRow, int leftColumn, int rightColumn)
        {
            this.table = table; TopRow = topRow; LeftColumn = leftColumn; RightColumn = rightColumn;
        }
        public int TopRow { get; }
        public int LeftColumn { get; }
        public int RightColumn { get; }
        public Cell this[int row, int column] => new Cell(table, row, column);
    }

    /// <summary>One cell; what it does not set itself comes from the table style's row format.</summary>
    public partial class Cell : CellRange
    {
        internal Cell(Table table, int row, int column) : base(table, row, column, column) { }
        private Table.CellData Data => table.cells[TopRow][LeftColumn];
        private T Write<T>(T value) { table.AssertWriteEnabled(); return value; }

        public CellStates State { get => Data.state; set => Data.state = Write(value); }
        public string TextString { get => Data.text; set => Data.text = Write(value ?? ""); }
        public double? TextHeight
        {
            get => Data.textHeight > 0 ? Data.textHeight : table.Format(TopRow).textHeight;
            set => Data.textHeight = Write(value ?? 0);
        }
        public ObjectId? TextStyleId
        {
            get => !Data.textStyle.IsNull ? Data.textStyle : !table.Format(TopRow).textStyle.IsNull ? table.Format(TopRow).textStyle : table.db?.Textstyle ?? ObjectId.Null;
            set => Data.textStyle = Write(value ?? ObjectId.Null);
        }
        public Color BackgroundColor
        {
            get => Data.backgroundNone ? Color.FromColorIndex(ColorMethod.None, 257) : Data.background ?? table.Format(TopRow).background;
            set { Data.background = Write(value); Data.backgroundNone = false; }
        }
        public bool IsBackgroundColorNone { get => Data.backgroundNone; set => Data.backgroundNone = Write(value); }
        /// <summary>The link of the table, on the cell it was set at.</summary>
        public ObjectId DataLink
        {
            // Setting the link on any cell links the whole table from its top-left cell, and only
            // cell (0,0) reads the link back. In AutoCAD the link applies to the range at the cell
            // it was set on.
            get => TopRow == 0 && LeftColumn == 0 ? table.dataLink : ObjectId.Null;
            set => table.Link(Write(value));
        }

        public void ClearStyleOverrides()
        {
            table.AssertWriteEnabled();
            table.cells[TopRow][LeftColumn] = new Table.CellData { text = Data.text, state = Data.state };
        }

        /// <summary>The merged block the cell lies in, or the cell alone.</summary>
        public CellRange GetMergeRange()
        {
            int[] m = table.merges.FirstOrDefault(x => x[0] <= TopRow && TopRow <= x[2] && x[1] <= LeftColumn && LeftColumn <= x[3]);
            return m == null ? new CellRange(table, TopRow, LeftColumn, LeftColumn) : new CellRange(table, m[0], m[1], m[3]);
        }
    }

    public partial class Row
    {
        private readonly Table table;
        private readonly int index;
        internal Row(Table table, int index) { this.table = table; this.index = index; }
        public double Height { get => table.rowHeights[index]; set { table.AssertWriteEnabled(); table.rowHeights[index] = value; } }
    }

    public partial class Column
    {
        private readonly Table table;
        private readonly int index;
        internal Column(Table table, int index) { this.table = table; this.index = index; }
        public double Width { get => table.columnWidths[index]; set { table.AssertWriteEnabled(); table.columnWidths[index] = value; } }
    }

    public partial class RowsCollection
    {
        private readonly Table table;
        internal RowsCollection(Table table) { this.table = table; }
        public int Count => table.rowHeights.Length;
        public Row this[int index] => new Row(table, index);
    }

    public partial class ColumnsCollection
    {
        private readonly Table table;
        internal ColumnsCollection(Table table) { this.table = table; }
        public int Count => table.columnWidths.Length;
        public Column this[int index] => new Column(table, index);
    }

    /// <summary>A table: a new one has one empty cell; linking a cell to a data link fills it from the link.</summary>
    public partial class Table : BlockReference
    {
        /// <summary>What a cell holds of its own; unset values come from the table style.</summary>
        internal sealed class CellData
        {
            internal string text = "";
            internal double textHeight;
            internal ObjectId textStyle;
            internal Color background;
            internal bool backgroundNone;
            internal CellStates state;
            internal GridPropertyParameter[] grid = new GridPropertyParameter[6];
        }

        internal ObjectId tableStyle, dataLink;
        internal CellData[][] cells = { new[] { new CellData() } };
        internal double[] rowHeights = { 0.0 }, columnWidths = { 0.0 };
        internal int[][] merges = new int[0][];
        internal bool titleSuppressed, headerSuppressed, breakEnabled;
        internal TableBreakOptions breakOptions;
        internal double breakSpacing;
        internal List<double> breakHeights = new List<double>();

        public ObjectId TableStyle { get => tableStyle; set => Set(ref tableStyle, value); }
        public CellRange Cells => new CellRange(this, 0, 0, columnWidths.Length - 1);
        public RowsCollection Rows => new RowsCollection(this);
        public ColumnsCollection Columns => new ColumnsCollection(this);
        public double Width => columnWidths.Sum();
        public bool IsTitleSuppressed { get => titleSuppressed; set => Set(ref titleSuppressed, value); }
        public bool IsHeaderSuppressed { get => headerSuppressed; set => Set(ref headerSuppressed, value); }
        public bool BreakEnabled { get => breakEnabled; set => Set(ref breakEnabled, value); }
        public TableBreakOptions BreakOptions { get => breakOptions; set => Set(ref breakOptions, value); }
        public void SetBreakSpacing(double spacing) => Set(ref breakSpacing, spacing);
        public void SetBreakHeight(int index, double height)
        {
            AssertWriteEnabled();
            while (breakHeights.Count <= index) breakHeights.Add(0.0);
            breakHeights[index] = height;
        }

        private TableStyle Style => tableStyle.IsValid ? (TableStyle)tableStyle.Target : new TableStyle();
        public Color BackgroundColor(RowType rowType) => Style.BackgroundColor(rowType);
        public Color GridColor(GridLineType gridLineType, RowType rowType) => Style.GridColor(gridLineType, rowType);

        /// <summary>The first row is the title, the next the header, unless suppressed; the others are data.</summary>
        internal RowType TypeOf(int row)
        {
            if (!titleSuppressed && row-- == 0) return RowType.TitleRow;
            return !headerSuppressed && row == 0 ? RowType.HeaderRow : RowType.DataRow;
        }

        internal TableStyle.RowFormat Format(int row) => Style.Format(TypeOf(row));

        public GridPropertyParameter GetGridProperty(int row, int column, GridLineType gridLineType)
        {
            int line = DatabaseServices.TableStyle.Lines((int)gridLineType).First();
            GridPropertyParameter own = cells[row][column].grid[line];
            return own.Color != null ? own : new GridPropertyParameter { Color = Format(row).gridColors[line], Visibility = Visibility.Visible };
        }

        /// <summary>
        /// The whole parameter is stored on each line the mask names, and a stored value with a
        /// null Color counts as no override in GetGridProperty. AutoCAD applies only the properties
        /// named in the parameter's property mask.
        /// </summary>
        public void SetGridProperty(int row, int column, GridLineType gridLineType, GridPropertyParameter value)
        {
            AssertWriteEnabled();
            foreach (int line in DatabaseServices.TableStyle.Lines((int)gridLineType)) cells[row][column].grid[line] = value;
        }

        /// <summary>The cell's text; with IgnoreMtextFormat, without its MText codes.</summary>
        public string GetTextString(int row, int column, int contentIndex, FormatOption option)
        {
            string text = cells[row][column].text;
            return (option & FormatOption.IgnoreMtextFormat) != 0 ? Regex.Replace(text, @"\\[A-Za-z][^;\\{}]*;|[{}]", "") : text;
        }

        /// <summary>Each row at least its tallest text and each column at least its widest unmerged text, with the style's margins.</summary>
        public void GenerateLayout()
        {
            AssertWriteEnabled();
            TableStyle style = Style;
            for (int r = 0; r < rowHeights.Length; r++)
                for (int c = 0; c < columnWidths.Length; c++)
                {
                    var cell = new Cell(this, r, c);
                    double h = cell.TextHeight.Value;
                    rowHeights[r] = Math.Max(rowHeights[r], h + 2 * style.verticalCellMargin);
                    CellRange m = cell.GetMergeRange();
                    if (m.LeftColumn == m.RightColumn)
                        columnWidths[c] = Math.Max(columnWidths[c], Internal.Utils.GetTextExtents(cell.TextStyleId.Value, GetTextString(r, c, 0, FormatOption.IgnoreMtextFormat), h).X + 2 * style.horizontalCellMargin);
                }
        }

        /// <summary>
        /// The option is ignored, and any direction other than SourceToData does nothing here
        /// instead of writing the table back to its source.
        /// </summary>
        public void UpdateDataLink(UpdateDirection direction, UpdateOption option)
        {
            AssertWriteEnabled();
            if (direction == UpdateDirection.SourceToData && !dataLink.IsNull) Link(dataLink);
        }

        /// <summary>Links the table and takes the link's cells, reading its source if it has not been read.</summary>
        internal void Link(ObjectId id)
        {
            dataLink = id;
            if (id.IsNull) return;
            var link = (DataLink)id.Target;
            if (link.texts == null) link.Read();
            cells = link.texts.Select((row, r) => row.Select((text, c) => new CellData { text = text, textHeight = link.fontSizes[r][c] / 72 }).ToArray()).ToArray();
            rowHeights = link.rowHeights.Select(h => h / 72).ToArray();
            columnWidths = link.columnWidths.Select(w => w / 72).ToArray();
            merges = link.merges;
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public static partial class Utils
    {
        /// <summary>The width and height of the text in that style: a character cell of the height, times the style's width factor, a character.</summary>
        public static Geometry.Point2d GetTextExtents(DatabaseServices.ObjectId textStyleId, string text, double height)
        {
            double widthFactor = textStyleId.IsValid ? ((DatabaseServices.TextStyleTableRecord)textStyleId.Target).XScale : 1.0;
            return new Geometry.Point2d(text.Length * height * widthFactor, height);
        }
    }
}
