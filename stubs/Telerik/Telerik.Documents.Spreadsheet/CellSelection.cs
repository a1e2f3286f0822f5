// Stand-in for Telerik Document Processing (spreadsheet), written from the app's callers, writing through ClosedXML.
using System;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;
using Telerik.Documents.Common.Model;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    /// <summary>A rectangle of cells on a sheet, 0-based and inclusive.</summary>
    public class CellSelection
    {
        private readonly Worksheet worksheet;
        private readonly int fromRow, fromColumn, toRow, toColumn;

        internal CellSelection(Worksheet worksheet, int fromRowIndex, int fromColumnIndex, int toRowIndex, int toColumnIndex)
        {
            CheckIndex(fromRowIndex, XLHelper.MaxRowNumber, nameof(fromRowIndex));
            CheckIndex(toRowIndex, XLHelper.MaxRowNumber, nameof(toRowIndex));
            CheckIndex(fromColumnIndex, XLHelper.MaxColumnNumber, nameof(fromColumnIndex));
            CheckIndex(toColumnIndex, XLHelper.MaxColumnNumber, nameof(toColumnIndex));
            this.worksheet = worksheet;
            fromRow = Math.Min(fromRowIndex, toRowIndex);
            toRow = Math.Max(fromRowIndex, toRowIndex);
            fromColumn = Math.Min(fromColumnIndex, toColumnIndex);
            toColumn = Math.Max(fromColumnIndex, toColumnIndex);
        }

        internal static void CheckIndex(int index, int max, string name)
        {
            if (index < 0 || index >= max)
                throw new ArgumentOutOfRangeException(name, index, "Index out of the sheet.");
        }

        private int RowCount => toRow - fromRow + 1;

        private int ColumnCount => toColumn - fromColumn + 1;

        private IXLWorksheet Sheet => worksheet.Xl;

        private IXLRange Range => Sheet.Range(fromRow + 1, fromColumn + 1, toRow + 1, toColumn + 1);

        private IXLCell Cell(int row, int column) => Sheet.Cell(row + 1, column + 1);

        /// <summary>
        /// Sets every selected cell as if the text were typed in: "=..." is a formula, a number in
        /// the current culture is a number, anything else is text.
        /// </summary>
        public void SetValue(string value)
        {
            bool isFormula = value != null && value.Length > 1 && value[0] == '=';
            bool isNumber = double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out double number);
            ForEachCell(cell =>
            {
                if (string.IsNullOrEmpty(value))
                    cell.Value = Blank.Value;
                else if (isFormula)
                    cell.FormulaA1 = value.Substring(1);
                else if (isNumber)
                    cell.Value = number;
                else
                    cell.Value = value;
            });
        }

        public void SetValue(double value)
        {
            ForEachCell(cell => cell.Value = value);
        }

        /// <summary>Sets every selected cell to the text as it is, without any parsing.</summary>
        public void SetValueAsText(string value)
        {
            ForEachCell(cell => cell.Value = value ?? string.Empty);
        }

        public void Merge()
        {
            if (RowCount == 1 && ColumnCount == 1)
                return;
            Range.Merge();
        }

        /// <summary>Sets the given outer edges of the selection; an edge left null is not changed.</summary>
        public void SetBorders(CellBorders cellBorders)
        {
            if (cellBorders == null)
                throw new ArgumentNullException(nameof(cellBorders));
            var bottom = cellBorders.Bottom;
            if (bottom != null)
            {
                for (int c = fromColumn; c <= toColumn; c++)
                {
                    var border = Cell(toRow, c).Style.Border;
                    border.BottomBorder = bottom.Style.ToXL();
                    if (bottom.Color != null)
                        border.BottomBorderColor = bottom.Color.ToXL();
                }
            }
        }

        public void SetHorizontalAlignment(RadHorizontalAlignment value)
        {
            Range.Style.Alignment.Horizontal = value.ToXL();
        }

        public void SetVerticalAlignment(RadVerticalAlignment value)
        {
            Range.Style.Alignment.Vertical = value.ToXL();
        }

        public void Clear(ClearType type)
        {
            switch (type)
            {
                case ClearType.Contents:
                    Range.Clear(XLClearOptions.Contents);
                    break;
                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        /// <summary>Takes a snapshot of the selection's cells, merges and column widths.</summary>
        public WorksheetFragment Copy()
        {
            return WorksheetFragment.Capture(Sheet, fromRow, fromColumn, toRow, toColumn);
        }

        /// <summary>
        /// Pastes a fragment with its top-left corner at the selection's top-left corner. Over a
        /// selection larger than the fragment, the fragment is repeated as many whole times as it
        /// fits (a one-cell fragment fills the selection).
        /// </summary>
        public void Paste(WorksheetFragment worksheetFragment, PasteOptions pasteOptions)
        {
            if (worksheetFragment == null)
                throw new ArgumentNullException(nameof(worksheetFragment));
            if (pasteOptions == null)
                throw new ArgumentNullException(nameof(pasteOptions));

            int fragmentRows = worksheetFragment.RowCount;
            int fragmentColumns = worksheetFragment.ColumnCount;
            bool singleCell = RowCount == 1 && ColumnCount == 1;
            int tilesDown = singleCell ? 1 : Math.Max(1, RowCount / fragmentRows);
            int tilesAcross = singleCell ? 1 : Math.Max(1, ColumnCount / fragmentColumns);

            for (int tr = 0; tr < tilesDown; tr++)
            {
                for (int tc = 0; tc < tilesAcross; tc++)
                {
                    worksheetFragment.PasteAt(Sheet, fromRow + tr * fragmentRows, fromColumn + tc * fragmentColumns, pasteOptions);
                }
            }
        }

        private void ForEachCell(Action<IXLCell> action)
        {
            for (int r = fromRow; r <= toRow; r++)
                for (int c = fromColumn; c <= toColumn; c++)
                    action(Cell(r, c));
        }
    }

    /// <summary>
    /// Only Center is defined in this stub; Telerik's RadHorizontalAlignment also has Left, Right,
    /// General, Fill, Justify and other values.
    /// </summary>
    public enum RadHorizontalAlignment
    {
        Center,
    }

    /// <summary>
    /// Only Center is defined in this stub; Telerik's RadVerticalAlignment also has Top, Bottom,
    /// Justify and Distributed.
    /// </summary>
    public enum RadVerticalAlignment
    {
        Center,
    }

    public enum ClearType
    {
        Contents,
    }

    /// <summary>
    /// Only None and Medium exist in this stub; Telerik's CellBorderStyle also has Thin, Thick,
    /// dashed and dotted styles, among others.
    /// </summary>
    public enum CellBorderStyle
    {
        None,
        Medium,
    }

    public class CellBorder
    {
        public CellBorder(CellBorderStyle style, ThemableColor color)
        {
            Style = style;
            Color = color;
        }

        internal CellBorderStyle Style { get; }

        internal ThemableColor Color { get; }
    }

    /// <summary>
    /// This stub's CellBorders has only a Bottom edge, so SetBorders draws only the bottom line of
    /// the selection; Telerik's CellBorders also carries left, top, right, inside and diagonal
    /// edges.
    /// </summary>
    public class CellBorders
    {
        public CellBorder Bottom { get; set; }
    }

    internal static class XLMapping
    {
        internal static XLAlignmentHorizontalValues ToXL(this RadHorizontalAlignment value)
        {
            switch (value)
            {
                case RadHorizontalAlignment.Center: return XLAlignmentHorizontalValues.Center;
                default: return XLAlignmentHorizontalValues.General;
            }
        }

        internal static XLAlignmentVerticalValues ToXL(this RadVerticalAlignment value)
        {
            switch (value)
            {
                case RadVerticalAlignment.Center: return XLAlignmentVerticalValues.Center;
                default: return XLAlignmentVerticalValues.Bottom;
            }
        }

        internal static XLBorderStyleValues ToXL(this CellBorderStyle value)
        {
            switch (value)
            {
                case CellBorderStyle.Medium: return XLBorderStyleValues.Medium;
                default: return XLBorderStyleValues.None;
            }
        }

        internal static XLColor ToXL(this ThemableColor color)
        {
            var c = color.LocalValue;
            return XLColor.FromArgb(c.A, c.R, c.G, c.B);
        }
    }
}
