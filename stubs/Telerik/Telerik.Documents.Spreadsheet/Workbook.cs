// Stand-in for Telerik Document Processing (spreadsheet), written from the app's callers, writing through ClosedXML.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;

namespace Telerik.Windows.Documents.Spreadsheet.Model
{
    /// <summary>
    /// A workbook held in memory as a ClosedXML workbook. A new one has no sheets; one read by
    /// XlsxFormatProvider.Import has the file's sheets.
    /// </summary>
    public class Workbook
    {
        private Worksheet activeSheet;

        public Workbook()
            : this(new XLWorkbook())
        {
        }

        internal Workbook(XLWorkbook xl)
        {
            Xl = xl;
            Worksheets = new WorksheetCollection(this);
            History = new WorkbookHistory();
            activeSheet = Worksheets.Items.FirstOrDefault(s => s.Xl.TabActive) ?? Worksheets.Items.FirstOrDefault();
        }

        internal XLWorkbook Xl { get; }

        public WorksheetCollection Worksheets { get; }

        /// <summary>Undo history. Nothing is recorded, so switching it off changes nothing.</summary>
        public WorkbookHistory History { get; }

        /// <summary>
        /// The sheet the reports write to. A workbook whose active sheet was removed falls back to
        /// the sheet that took its place.
        /// </summary>
        public Worksheet ActiveSheet
        {
            get
            {
                if (activeSheet != null && Worksheets.Items.Contains(activeSheet))
                    return activeSheet;
                return Worksheets.Items.FirstOrDefault();
            }
            set
            {
                if (value != null && !Worksheets.Items.Contains(value))
                    throw new ArgumentException("The sheet does not belong to this workbook.", nameof(value));
                activeSheet = value;
            }
        }

        public Worksheet ActiveWorksheet => ActiveSheet;

        internal void OnRemoved(Worksheet removed, int index)
        {
            if (activeSheet != removed)
                return;
            var items = Worksheets.Items;
            activeSheet = items.Count == 0 ? null : items[Math.Min(index, items.Count - 1)];
        }

        /// <summary>Marks the active sheet as the one selected and shown when the file opens.</summary>
        internal void SyncActiveTab()
        {
            var active = ActiveSheet;
            foreach (var sheet in Worksheets.Items)
                sheet.Xl.TabSelected = sheet == active;
            if (active != null)
                active.Xl.SetTabActive();
        }
    }

    /// <summary>The workbook's sheets, in tab order.</summary>
    public class WorksheetCollection
    {
        private readonly Workbook workbook;

        internal WorksheetCollection(Workbook workbook)
        {
            this.workbook = workbook;
            Items = workbook.Xl.Worksheets
                .OrderBy(ws => ws.Position)
                .Select(ws => new Worksheet(workbook, ws))
                .ToList();
        }

        internal List<Worksheet> Items { get; }

        public Worksheet this[int index] => Items[index];

        /// <summary>Appends a sheet named SheetN; the first sheet of an empty workbook becomes active.</summary>
        public Worksheet Add()
        {
            var xl = workbook.Xl.Worksheets.Add(NewSheetName("Sheet"));
            var sheet = new Worksheet(workbook, xl);
            Items.Add(sheet);
            if (Items.Count == 1)
                workbook.ActiveSheet = sheet;
            return sheet;
        }

        public void RemoveAt(int index)
        {
            var sheet = Items[index];
            sheet.Xl.Delete();
            Items.RemoveAt(index);
            workbook.OnRemoved(sheet, index);
        }

        internal string NewSheetName(string prefix)
        {
            for (int n = 1; ; n++)
            {
                string name = prefix + n;
                if (!workbook.Xl.Worksheets.Contains(name))
                    return name;
            }
        }
    }

    public class WorkbookHistory
    {
        public bool IsEnabled { get; set; } = true;
    }
}
