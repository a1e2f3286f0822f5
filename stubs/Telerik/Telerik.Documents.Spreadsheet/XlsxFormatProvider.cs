// Stand-in for Telerik Document Processing (spreadsheet), written from the app's callers, writing through ClosedXML.
using System;
using System.IO;
using ClosedXML.Excel;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx
{
    /// <summary>Reads and writes .xlsx packages.</summary>
    public class XlsxFormatProvider
    {
        /// <summary>Reads a whole .xlsx package from the stream into a new workbook.</summary>
        public Workbook Import(Stream input)
        {
            if (input == null)
                throw new ArgumentNullException(nameof(input));
            if (!input.CanSeek)
            {
                var buffer = new MemoryStream();
                input.CopyTo(buffer);
                buffer.Position = 0;
                input = buffer;
            }
            return new Workbook(new XLWorkbook(input));
        }

        /// <summary>Writes the workbook as an .xlsx package; the stream is left open, at its end.</summary>
        public void Export(Workbook workbook, Stream output)
        {
            if (workbook == null)
                throw new ArgumentNullException(nameof(workbook));
            if (output == null)
                throw new ArgumentNullException(nameof(output));
            workbook.SyncActiveTab();
            workbook.Xl.SaveAs(output);
        }
    }
}

namespace Telerik.Windows.Documents.Spreadsheet.FormatProviders
{
    // A page of the app imports this namespace without using any type from it.
    internal static class NamespaceAnchor
    {
    }
}
