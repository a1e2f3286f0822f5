// Stand-in for Telerik Document Processing (spreadsheet), written from the app's callers, writing through ClosedXML.
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    /// <summary>
    /// What CellSelection.Copy took: the cells (values, formulas and styles) kept on a sheet of a
    /// private ClosedXML workbook, the merged areas that lie wholly inside, and the column widths.
    /// Later changes to the source do not reach it.
    /// </summary>
    public class WorksheetFragment
    {
        private readonly IXLWorksheet cells;
        private readonly List<(int Row, int Column, int LastRow, int LastColumn)> merges;
        private readonly double[] columnWidths;

        private WorksheetFragment(IXLWorksheet cells, int rowCount, int columnCount,
            List<(int, int, int, int)> merges, double[] columnWidths)
        {
            this.cells = cells;
            RowCount = rowCount;
            ColumnCount = columnCount;
            this.merges = merges;
            this.columnWidths = columnWidths;
        }

        internal int RowCount { get; }

        internal int ColumnCount { get; }

        internal static WorksheetFragment Capture(IXLWorksheet source, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            int rows = toRow - fromRow + 1;
            int columns = toColumn - fromColumn + 1;

            var store = new XLWorkbook().AddWorksheet("Fragment");
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    store.Cell(r + 1, c + 1).CopyFrom(source.Cell(fromRow + r + 1, fromColumn + c + 1));

            var merges = new List<(int, int, int, int)>();
            foreach (var merged in source.MergedRanges)
            {
                int r1 = merged.RangeAddress.FirstAddress.RowNumber - 1;
                int c1 = merged.RangeAddress.FirstAddress.ColumnNumber - 1;
                int r2 = merged.RangeAddress.LastAddress.RowNumber - 1;
                int c2 = merged.RangeAddress.LastAddress.ColumnNumber - 1;
                if (r1 >= fromRow && r2 <= toRow && c1 >= fromColumn && c2 <= toColumn)
                    merges.Add((r1 - fromRow, c1 - fromColumn, r2 - fromRow, c2 - fromColumn));
            }

            var widths = new double[columns];
            for (int c = 0; c < columns; c++)
                widths[c] = source.Column(fromColumn + c + 1).Width;

            return new WorksheetFragment(store, rows, columns, merges, widths);
        }

        /// <summary>Pastes the fragment once with its top-left corner at the 0-based row and column.</summary>
        internal void PasteAt(IXLWorksheet target, int row, int column, PasteOptions options)
        {
            int lastRow = System.Math.Min(row + RowCount, XLHelper.MaxRowNumber) - 1;
            int lastColumn = System.Math.Min(column + ColumnCount, XLHelper.MaxColumnNumber) - 1;

            switch (options.PasteType)
            {
                case PasteType.ColumnWidths:
                    for (int c = column; c <= lastColumn; c++)
                        target.Column(c + 1).Width = columnWidths[c - column];
                    return;

                case PasteType.All:
                case PasteType.Formats:
                    UnmergeArea(target, row, column, lastRow, lastColumn);
                    for (int r = row; r <= lastRow; r++)
                    {
                        for (int c = column; c <= lastColumn; c++)
                        {
                            var from = cells.Cell(r - row + 1, c - column + 1);
                            if (options.SkipBlanks && from.IsEmpty())
                                continue;
                            var to = target.Cell(r + 1, c + 1);
                            if (options.PasteType == PasteType.All)
                                to.CopyFrom(from);
                            else
                                to.Style = from.Style;
                        }
                    }
                    foreach (var m in merges)
                    {
                        if (row + m.LastRow > lastRow || column + m.LastColumn > lastColumn)
                            continue;
                        target.Range(row + m.Row + 1, column + m.Column + 1, row + m.LastRow + 1, column + m.LastColumn + 1).Merge();
                    }
                    return;
            }
        }

        // A paste replaces the merged areas it touches.
        private static void UnmergeArea(IXLWorksheet target, int row, int column, int lastRow, int lastColumn)
        {
            var touched = target.MergedRanges
                .Where(m => m.RangeAddress.FirstAddress.RowNumber - 1 <= lastRow
                         && m.RangeAddress.LastAddress.RowNumber - 1 >= row
                         && m.RangeAddress.FirstAddress.ColumnNumber - 1 <= lastColumn
                         && m.RangeAddress.LastAddress.ColumnNumber - 1 >= column)
                .ToList();
            foreach (var merged in touched)
                merged.Unmerge();
        }
    }

    public enum PasteType
    {
        All,
        Formats,
        ColumnWidths,
    }

    public class PasteOptions
    {
        public PasteOptions(PasteType pasteType, bool skipBlanks)
        {
            PasteType = pasteType;
            SkipBlanks = skipBlanks;
        }

        internal PasteType PasteType { get; }

        internal bool SkipBlanks { get; }
    }
}
