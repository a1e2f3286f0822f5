// Stand-in for Telerik Document Processing (spreadsheet), written from the app's callers, writing through ClosedXML.
using System;
using System.IO;
using ClosedXML.Excel;

namespace Telerik.Documents.SpreadsheetStreaming
{
    /// <summary>The only output format the app asks for.</summary>
    public enum SpreadDocumentFormat
    {
        Xlsx,
    }

    /// <summary>
    /// Entry point of the streaming export. The callers declare columns, then rows of cells, and
    /// expect the .xlsx package on their stream once the workbook exporter is disposed.
    /// </summary>
    public static class SpreadExporter
    {
        public static IWorkbookExporter CreateWorkbookExporter(SpreadDocumentFormat documentFormat, Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            if (documentFormat != SpreadDocumentFormat.Xlsx)
                throw new NotSupportedException("Only SpreadDocumentFormat.Xlsx is supported.");
            return new WorkbookExporter(stream);
        }
    }

    /// <summary>
    /// Buffers the sheets in a ClosedXML workbook and saves it to the stream on Dispose. The
    /// stream is left open, positioned at the end of the package, as the callers hand it on
    /// without rewinding.
    /// </summary>
    internal sealed class WorkbookExporter : IWorkbookExporter
    {
        private readonly Stream stream;
        private XLWorkbook workbook = new XLWorkbook();

        internal WorkbookExporter(Stream stream)
        {
            this.stream = stream;
        }

        public IWorksheetExporter CreateWorksheetExporter(string name)
        {
            if (workbook == null)
                throw new ObjectDisposedException(nameof(IWorkbookExporter));
            return new WorksheetExporter(workbook.Worksheets.Add(name));
        }

        public void Dispose()
        {
            if (workbook == null)
                return;
            var book = workbook;
            workbook = null;
            using (book)
            {
                // An .xlsx package must hold at least one sheet.
                if (book.Worksheets.Count == 0)
                    book.Worksheets.Add("Sheet1");
                book.SaveAs(stream);
            }
        }
    }

    internal sealed class WorksheetExporter : IWorksheetExporter
    {
        private readonly IXLWorksheet sheet;
        private int columnCount;   // columns declared so far
        private int rowCount;      // rows started so far

        internal WorksheetExporter(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public IColumnExporter CreateColumnExporter()
        {
            if (rowCount > 0)
                throw new InvalidOperationException("Columns must be exported before any row.");
            columnCount++;
            return new ColumnExporter(sheet.Column(columnCount));
        }

        public IRowExporter CreateRowExporter()
        {
            rowCount++;
            return new RowExporter(sheet.Row(rowCount));
        }

        public void Dispose()
        {
        }
    }

    internal sealed class ColumnExporter : IColumnExporter
    {
        private readonly IXLColumn column;

        internal ColumnExporter(IXLColumn column)
        {
            this.column = column;
        }

        public void SetWidthInCharacters(double width)
        {
            column.Width = width;
        }

        public void Dispose()
        {
        }
    }

    internal sealed class RowExporter : IRowExporter
    {
        private readonly IXLRow row;
        private int cellCount;

        internal RowExporter(IXLRow row)
        {
            this.row = row;
        }

        public ICellExporter CreateCellExporter()
        {
            cellCount++;
            return new CellExporter(row.Cell(cellCount));
        }

        public void Dispose()
        {
        }
    }

    internal sealed class CellExporter : ICellExporter
    {
        private readonly IXLCell cell;

        internal CellExporter(IXLCell cell)
        {
            this.cell = cell;
        }

        // A string is written as text, as it is: no number, date or formula parsing.
        public void SetValue(string value)
        {
            if (value == null)
                cell.Value = Blank.Value;
            else
                cell.Value = value;
        }

        public void SetValue(double value)
        {
            cell.Value = value;
        }

        public void SetValue(bool value)
        {
            cell.Value = value;
        }

        public void SetFormat(SpreadCellFormat cellFormat)
        {
            if (cellFormat == null)
                return;
            var style = cell.Style;
            if (cellFormat.Fill != null)
            {
                style.Fill.PatternType = XLFillPatternValues.Solid;
                style.Fill.BackgroundColor = cellFormat.Fill.Color.ToXLColor();
            }
            if (cellFormat.IsBold.HasValue)
                style.Font.Bold = cellFormat.IsBold.Value;
            if (cellFormat.FontSize.HasValue)
                style.Font.FontSize = cellFormat.FontSize.Value;
            if (cellFormat.FontFamily != null && !string.IsNullOrEmpty(cellFormat.FontFamily.FamilyName))
                style.Font.FontName = cellFormat.FontFamily.FamilyName;
            if (cellFormat.ForeColor != null)
                style.Font.FontColor = cellFormat.ForeColor.Color.ToXLColor();
            if (cellFormat.HorizontalAlignment.HasValue)
                style.Alignment.Horizontal = ToXL(cellFormat.HorizontalAlignment.Value);
        }

        private static XLAlignmentHorizontalValues ToXL(SpreadHorizontalAlignment alignment)
        {
            switch (alignment)
            {
                case SpreadHorizontalAlignment.Center: return XLAlignmentHorizontalValues.Center;
                case SpreadHorizontalAlignment.Right: return XLAlignmentHorizontalValues.Right;
                default: return XLAlignmentHorizontalValues.General;
            }
        }

        public void Dispose()
        {
        }
    }
}
