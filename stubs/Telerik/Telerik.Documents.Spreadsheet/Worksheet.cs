// Stand-in for Telerik Document Processing (spreadsheet), written from the app's callers, writing through ClosedXML.
using System;
using ClosedXML.Excel;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    /// <summary>
    /// One sheet. Row and column indices are 0-based here, as in the callers, and 1-based in
    /// ClosedXML.
    /// </summary>
    public class Worksheet
    {
        internal Worksheet(Workbook workbook, IXLWorksheet xl)
        {
            Workbook = workbook;
            Xl = xl;
        }

        internal Workbook Workbook { get; }

        /// <summary>The ClosedXML sheet; CopyFrom swaps it for a copy of another sheet.</summary>
        internal IXLWorksheet Xl { get; private set; }

        public string Name
        {
            get => Xl.Name;
            set => Xl.Name = value;
        }

        public Cells Cells => new Cells(this);

        public Rows Rows => new Rows(this);

        public Columns Columns => new Columns(this);

        /// <summary>
        /// Replaces this sheet's content (cells, styles, merges, column widths, row heights) with
        /// a copy of <paramref name="worksheet"/>, which may belong to another workbook. This
        /// sheet keeps its name and tab position.
        /// </summary>
        public void CopyFrom(Worksheet worksheet)
        {
            if (worksheet == null)
                throw new ArgumentNullException(nameof(worksheet));
            if (worksheet == this)
                return;
            var book = Workbook.Xl;
            int position = Xl.Position;
            string name = Xl.Name;
            var copy = worksheet.Xl.CopyTo(book, Workbook.Worksheets.NewSheetName("~copy"));
            Xl.Delete();
            copy.Position = position;
            copy.Name = name;
            Xl = copy;
        }
    }

    /// <summary>Cell access: Cells[row, column] and Cells[fromRow, fromColumn, toRow, toColumn].</summary>
    public class Cells
    {
        private readonly Worksheet worksheet;

        internal Cells(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public CellSelection this[int rowIndex, int columnIndex] =>
            new CellSelection(worksheet, rowIndex, columnIndex, rowIndex, columnIndex);

        public CellSelection this[int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex] =>
            new CellSelection(worksheet, fromRowIndex, fromColumnIndex, toRowIndex, toColumnIndex);
    }

    public class Rows
    {
        private readonly Worksheet worksheet;

        internal Rows(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public RowSelection this[int index] => new RowSelection(worksheet, index);
    }

    public class Columns
    {
        private readonly Worksheet worksheet;

        internal Columns(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public ColumnSelection this[int index] => new ColumnSelection(worksheet, index);
    }

    /// <summary>One row. Heights are in device-independent pixels (1/96 inch); ClosedXML keeps points.</summary>
    public class RowSelection
    {
        private readonly Worksheet worksheet;
        private readonly int index;

        internal RowSelection(Worksheet worksheet, int index)
        {
            CellSelection.CheckIndex(index, XLHelper.MaxRowNumber, nameof(index));
            this.worksheet = worksheet;
            this.index = index;
        }

        private IXLRow Row => worksheet.Xl.Row(index + 1);

        public RangePropertyValue<RowHeight> GetHeight()
        {
            var row = Row;
            return new RangePropertyValue<RowHeight>(new RowHeight(Units.PointsToDip(row.Height), row.Height != worksheet.Xl.RowHeight));
        }

        public void SetHeight(RowHeight height)
        {
            if (height == null)
                throw new ArgumentNullException(nameof(height));
            Row.Height = Units.DipToPoints(height.Value);
        }
    }

    /// <summary>One column. Widths are in device-independent pixels; ClosedXML keeps characters.</summary>
    public class ColumnSelection
    {
        private readonly Worksheet worksheet;
        private readonly int index;

        internal ColumnSelection(Worksheet worksheet, int index)
        {
            CellSelection.CheckIndex(index, XLHelper.MaxColumnNumber, nameof(index));
            this.worksheet = worksheet;
            this.index = index;
        }

        public void SetWidth(ColumnWidth width)
        {
            if (width == null)
                throw new ArgumentNullException(nameof(width));
            worksheet.Xl.Column(index + 1).Width = Units.DipToCharacters(width.Value);
        }
    }

    public class RowHeight
    {
        public RowHeight(double value, bool isCustom)
        {
            Value = value;
            IsCustom = isCustom;
        }

        /// <summary>Height in device-independent pixels.</summary>
        public double Value { get; }

        public bool IsCustom { get; }
    }

    public class ColumnWidth
    {
        public ColumnWidth(double value, bool isCustom)
        {
            Value = value;
            IsCustom = isCustom;
        }

        /// <summary>Width in device-independent pixels.</summary>
        public double Value { get; }

        public bool IsCustom { get; }
    }

    /// <summary>The value a property has over a selection.</summary>
    public class RangePropertyValue<T>
    {
        internal RangePropertyValue(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }

    internal static class Units
    {
        // Excel measures column widths in characters of the default font's widest digit, 7 pixels
        // wide for the default Calibri 11, plus 5 pixels of padding.
        private const double MaxDigitWidth = 7.0;
        private const double Padding = 5.0;

        internal static double PointsToDip(double points) => points * 96.0 / 72.0;

        internal static double DipToPoints(double dip) => dip * 72.0 / 96.0;

        internal static double DipToCharacters(double dip) =>
            Math.Max(0.0, Math.Truncate((dip - Padding) / MaxDigitWidth * 100.0 + 0.5) / 100.0);
    }
}
