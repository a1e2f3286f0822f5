// Stand-in for Telerik Document Processing (spreadsheet), written from the app's callers, writing through ClosedXML.
using System;

namespace Telerik.Documents.SpreadsheetStreaming
{
    /// <summary>Writes one workbook; the package is written to the stream when it is disposed.</summary>
    public interface IWorkbookExporter : IDisposable
    {
        IWorksheetExporter CreateWorksheetExporter(string name);
    }

    /// <summary>Writes one sheet: all columns first, then rows top to bottom.</summary>
    public interface IWorksheetExporter : IDisposable
    {
        IColumnExporter CreateColumnExporter();

        IRowExporter CreateRowExporter();
    }

    /// <summary>The next column, left to right.</summary>
    public interface IColumnExporter : IDisposable
    {
        void SetWidthInCharacters(double width);
    }

    /// <summary>The next row; its cells are written left to right.</summary>
    public interface IRowExporter : IDisposable
    {
        ICellExporter CreateCellExporter();
    }

    /// <summary>The next cell of the row.</summary>
    public interface ICellExporter : IDisposable
    {
        void SetValue(string value);

        void SetValue(double value);

        void SetValue(bool value);

        void SetFormat(SpreadCellFormat cellFormat);
    }
}
