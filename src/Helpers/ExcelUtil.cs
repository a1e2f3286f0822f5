/*
 * Builds Excel workbooks and passes them to the platform IFileViewerService for display. One path
 * streams a list of ExpandoObject items into a single-sheet xlsx. GenerateSpreadsheet stores the
 * list in the lista field, then writes column widths, a header row taken from the first item, and
 * one data row per item, in that order. The other path, used by the three Rpt methods, loads an
 * embedded xlsx template through the static workbookCache and fills fixed cells. When there are
 * more tramo rows than the template holds, it rebuilds the sheet with extra rows before exporting
 * it to a MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using System.Dynamic;
using Telerik.Documents.SpreadsheetStreaming;
using System.IO;
using DrameVia.Services;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders.OpenXml.Xlsx;
using DrameVia.Models.Administracion;
using DrameVia.Models.Seguridad;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using System.Reflection;
using Telerik.Windows.Documents.Spreadsheet.Model;

namespace DrameVia.Helpers
{
    

    public class ExcelUtil
    {
        /// <summary>
        /// Items being exported. GenerateSpreadsheet assigns it, and ExportColumnWidths and
        /// ExportData read it, so those two only work after it is set. The header-row methods take
        /// the list as a parameter instead.
        /// </summary>
        private List<ExpandoObject> lista;
        /// <summary>
        /// Static, so one imported template is shared by every instance and call. It holds a single
        /// workbook and keeps no record of which template file it came from.
        /// </summary>
        private static Workbook workbookCache;

        /// <summary>
        /// Exports ListaGenerica as an xlsx whose header row shows the member names of the first
        /// item. Returns what the file viewer reports, or false when any step throws.
        /// </summary>
        public async Task<Boolean> GenerateSpreadsheet(object obj, string fileName, List<ExpandoObject> ListaGenerica)
        {
            Boolean util = false;
            lista = ListaGenerica;
            // Timestamped file name built from the local clock, with month, day, hour, minute and
            // second padded to two digits. For example, fileName Muestras gives
            // Muestras_yyyyMMdd_HHmmss.xlsx.
            string resultFile = string.Format("{0}_{1}{2}{3}_{4}{5}{6}.xlsx", fileName, DateTime.Now.Year, DateTime.Now.Month.ToString("00"), DateTime.Now.Day.ToString("00"), DateTime.Now.Hour.ToString("00"), DateTime.Now.Minute.ToString("00"), DateTime.Now.Second.ToString("00"));
            try
            {
                // The stream exists only inside this block, so the awaited View call must finish
                // before the stream is disposed.
                using (Stream fileStream = new MemoryStream())
                {
                    // Disposing this exporter completes the xlsx inside fileStream, which is why
                    // the viewer is called only after this block closes.
                    using (IWorkbookExporter workbookExporter = SpreadExporter.CreateWorkbookExporter(SpreadDocumentFormat.Xlsx, fileStream))
                    {
                        using (IWorksheetExporter worksheetExporter = workbookExporter.CreateWorksheetExporter("Hoja1"))
                        {
                            // The streaming exporter writes in sequence, so columns are declared
                            // before any row, and the header row is written before the data rows.
                            ExportColumnWidths(worksheetExporter);
                            ExportDocumentHeaderRow(worksheetExporter, lista);
                            ExportData(worksheetExporter);
                        }
                    }

                    // The caller receives false on any exception, including an empty list.
                    util = await DependencyService.Get<IFileViewerService>().View(fileStream, resultFile);
                    }
            }
            catch (Exception ex) {
                util = false;
            }
            
            return util;
        }

        /// <summary>
        /// Follows the same flow as the other overload, with two differences. The sheet name is
        /// Idiomas.TitHoja followed by 1, and the header shows labels from arrNombreCabeceras only
        /// for members listed in arrPropiedades. Widths and data rows still cover every member of
        /// each item.
        /// </summary>
        public async Task<Boolean> GenerateSpreadsheet(object obj, string fileName, List<ExpandoObject> ListaGenerica,string[] arrPropiedades, string[] arrNombreCabeceras)
        {
            Boolean util = false;
            // Must be set before ExportColumnWidths and ExportData run, because both read the
            // field rather than a parameter.
            lista = ListaGenerica;
            string resultFile = string.Format("{0}_{1}{2}{3}_{4}{5}{6}.xlsx", fileName, DateTime.Now.Year, DateTime.Now.Month.ToString("00"), DateTime.Now.Day.ToString("00"), DateTime.Now.Hour.ToString("00"), DateTime.Now.Minute.ToString("00"), DateTime.Now.Second.ToString("00"));
            try
            {
                using (Stream fileStream = new MemoryStream())
                {
                    using (IWorkbookExporter workbookExporter = SpreadExporter.CreateWorkbookExporter(SpreadDocumentFormat.Xlsx, fileStream))
                    {
                        using (IWorksheetExporter worksheetExporter = workbookExporter.CreateWorksheetExporter(string.Format("{0}1", Idiomas.TitHoja)))
                        {
                            ExportColumnWidths(worksheetExporter);
                            ExportDocumentHeaderRow(worksheetExporter, lista, arrPropiedades, arrNombreCabeceras);
                            ExportData(worksheetExporter);
                        }
                    }

                    // Runs after both exporters are disposed, so the viewer receives the finished
                    // workbook bytes.
                    util = await DependencyService.Get<IFileViewerService>().View(fileStream, resultFile);
                }
            }
            catch (Exception ex)
            {
                // The exception is dropped here, so callers see only false and not the cause.
                util = false;
            }

            return util;
        }

        /// <summary>
        /// Sets one width per member of the first item, counted in characters. Each width is the
        /// longest of the member name (taken from the first item only) and the value text in every
        /// item. For example, items {Codigo:"A1", Ley:3.25} and {Codigo:"ABC123", Ley:10} give
        /// widths 6 and 4.
        /// </summary>
        private void ExportColumnWidths(IWorksheetExporter worksheetExporter)
        {
            // The array size comes from the first item. Later items are expected to list their
            // members in the same order and to have no more members than the first, since member i
            // of every item updates colsWidth[i].
            int[] colsWidth = new int[lista[0].Count()];
            // True only while the first item is scanned, so each member name is measured once.
            bool flag = true;
            foreach (ExpandoObject l in lista)
            {
                int i = 0;
                foreach (var p in l)
                {

                    if (flag)
                    {
                        // Header text is the member name, so the column must be at least that
                        // wide, e.g. 6 for Codigo.
                        colsWidth[i] = Math.Max(colsWidth[i], p.Key.ToString().Length);
                    }

                    // Widths are measured in characters of ToString(), and a null value counts
                    // as empty.
                    colsWidth[i] = Math.Max(colsWidth[i], (p.Value?.ToString() ?? "").Length);

                    i++;

                }
                flag = false;
            }

            // j is both the column index into colsWidth and the guard that stops after the first
            // item. It is 0 when the first item starts, and by the second item it has grown past
            // 0, which triggers the break.
            int j = 0;
            foreach (ExpandoObject l in lista)
            {
                if (j == 0)
                {
                    foreach (var p in l)
                    {
                        // One column exporter per member, each disposed before the next is
                        // created, so consecutive columns are set from A onward.
                        using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
                        {
                            // Because j counts the members of the first item, the column widths
                            // follow that item's member order.
                            columnExporter.SetWidthInCharacters(colsWidth[j]);
                        }
                        j++;
                    }

                }
                else
                    break;
            }

        }
        /// <summary>
        /// Writes a single header row in bold 12pt Arial on a light grey fill. Its cells are the
        /// member names of the first item, in that item's member order.
        /// </summary>
        private static void ExportDocumentHeaderRow(IWorksheetExporter worksheetExporter, List<ExpandoObject> lista)
        {

            int i = 0;
            using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
            {
                SpreadCellFormat headerCellFormat = new SpreadCellFormat
                {
                    Fill = SpreadPatternFill.CreateSolidFill(new SpreadColor(220, 220, 220)),
                    IsBold = true,
                    FontSize = 12,
                    FontFamily = new SpreadThemableFontFamily("Arial")
                };

                // i becomes 1 after the first item, so only that item contributes header cells.
                foreach (ExpandoObject l in lista)
                {
                    if (i != 0)
                        break;

                    foreach (var p in l)
                    {
                        // Each cell exporter is disposed before the next one is created, which
                        // moves the writer one column to the right.
                        using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                        {
                            cellExporter.SetValue(p.Key);
                            cellExporter.SetFormat(headerCellFormat);
                        }
                    }

                    i++;
                }
            }

        }

        /// <summary>
        /// A member gets a header cell only if its name appears in arrPropiedades. The cell shows
        /// the label at the same index in arrNombreCabeceras, and cells follow the item's member
        /// order, not the array order. Example: arrPropiedades [vCodigo, dFecha] with labels
        /// [Codigo, Fecha] and members vCodigo, vExtra, dFecha give two cells, Codigo then Fecha.
        /// </summary>
        private static void ExportDocumentHeaderRow(IWorksheetExporter worksheetExporter, List<ExpandoObject> lista, string[] arrPropiedades, string[] arrNombreCabeceras)
        {

            int i = 0;
            using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
            {
                SpreadCellFormat headerCellFormat = new SpreadCellFormat
                {
                    Fill = SpreadPatternFill.CreateSolidFill(new SpreadColor(220, 220, 220)),
                    IsBold = true,
                    FontSize = 12,
                    FontFamily = new SpreadThemableFontFamily("Arial")
                };

                // Holds the matched index for the current member, or -1 when the name is not
                // listed.
                int pos = -1;

                foreach (ExpandoObject l in lista)
                {
                    if (i != 0)
                        break;

                    foreach (var p in l)
                    {
                        // Copies the array to a list and searches it for every member, so a name
                        // listed twice always maps to its first position. A matched index past the
                        // end of arrNombreCabeceras throws IndexOutOfRangeException.
                        pos = arrPropiedades.ToList().IndexOf(p.Key);
                        if (pos >= 0)
                        {
                            using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                            {
                                cellExporter.SetValue(arrNombreCabeceras[pos]);
                                cellExporter.SetFormat(headerCellFormat);                                
                            }
                        }
                    }

                    i++;
                }
            }

        }

        /// <summary>
        /// Writes one row per item below the header row, with one cell per member in that item's
        /// own order. Each ExpandoObject is read through its IDictionary&lt;string, object&gt;
        /// interface.
        /// </summary>
        private void ExportData(IWorksheetExporter worksheetExporter)
        {

            foreach (IDictionary<string, object> o in lista)
            {
                // Disposing the row exporter ends the row, so the next item starts on the
                // following sheet row.
                using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
                {
                    foreach (var p in o)
                    {

                        using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                        {

                            // The exact runtime type is compared, so nullable wrappers, float,
                            // short and other types fall through to ToString(). A null value
                            // is written as empty text.
                            var tipoPropiedad = p.Value == null ? typeof(string) : p.Value.GetType();

                            // DateTime values are stored as text in the Idiomas.FormatoFecha
                            // pattern, so the cell holds a string rather than a date serial.
                            if (compararTipos(tipoPropiedad, typeof(DateTime)))
                            {
                                DateTime val = (DateTime)p.Value; 
                                cellExporter.SetValue(val.ToString(Idiomas.FormatoFecha));
                            }
                            else if (compararTipos(tipoPropiedad, typeof(Boolean)))
                            {
                                // Booleans keep their type and become logical cells.
                                cellExporter.SetValue((Boolean)p.Value);
                            }
                            else if (compararTipos(tipoPropiedad, typeof(double)))
                            {
                                // double, int and decimal are formatted and parsed back under the
                                // current culture to get a double. For example, int 42 becomes the
                                // numeric cell 42, and a decimal with more precision than double
                                // keeps only the nearest double.
                                cellExporter.SetValue(double.Parse(p.Value.ToString()));
                            }
                            else if (compararTipos(tipoPropiedad, typeof(int)))
                            {
                                cellExporter.SetValue(double.Parse(p.Value.ToString()));
                            }
                            else if (compararTipos(tipoPropiedad, typeof(long)))
                            {
                                // long is parsed and then cast to double, so magnitudes above 2^53
                                // round to the nearest double. For example, 9007199254740993
                                // becomes 9007199254740992.
                                cellExporter.SetValue((double)long.Parse(p.Value.ToString()));
                            }
                            else if (compararTipos(tipoPropiedad, typeof(decimal)))
                            {
                                cellExporter.SetValue(double.Parse(p.Value.ToString()));
                            }
                            else
                            {
                                cellExporter.SetValue(p.Value?.ToString() ?? "");
                            }

                        }

                    }
                }

            }

        }

        /// <summary>
        /// Returns true only when tipoDato is a Type equal to tipoPropiedad. Any other object,
        /// including null, gives false. The comparison is exact, so a derived type never matches
        /// its base type.
        /// </summary>
        private bool compararTipos(Type tipoPropiedad, object tipoDato)
        {
            bool validador = false;
            Type t = tipoDato as Type;

            if (t != null)       
                validador = tipoPropiedad.Equals(t);            

            return validador;
        }

        /// <summary>
        /// Builds the internal tracking report: loads the RepSeguimientoInterno template, fills it
        /// through AgregarDatosReporteSeguimiento, and passes it to GuardarReporteAsync, returning
        /// the viewer's result. Failures are not caught here and reach the caller.
        /// </summary>
        public async Task<bool> RptSeguimientoInterno(DespachoEnt despacho, List<DespachoTramoEnt> listaDespachoTramo,
                                                    List<MuestraControlEnt> listaMuestraControlQAQC,
                                                    List<MuestraControlEnt> listaMuestraControlQAQCDup,
                                                    SistemaPrefijoEnt mandarFacturaEnt,
                                                    List<UsuarioEnt> listaUsuarioAccesoWeb,
                                                    List<UsuarioEnt> listaUsuarioResultado,
                                                    string vDescripcionLaboratorio,
                                                    string vMetodosAnalisisSuite)
        {
            string fileNamePlantilla = "RepSeguimientoInterno.xlsx";
            // Each / in vDespacho is replaced with - so it can sit in a file name. For example,
            // D/015 gives RepSeguimientoInternoD-015_yyyyMMdd.xlsx. A null vDespacho throws
            // NullReferenceException.
            string resultFile = string.Format("RepSeguimientoInterno{0}_{1}.xlsx", despacho.vDespacho.Replace("/", "-"), DateTime.Now.ToString("yyyyMMdd"));
            // Forces ImportAndCacheWorkbookAsync to import this report's template instead of
            // returning a template cached by an earlier report.
            workbookCache = null;
            Workbook workbook = await GenerarReporteAsync(fileNamePlantilla);
            workbook = AgregarDatosReporteSeguimiento(workbook, despacho, listaDespachoTramo, listaMuestraControlQAQC, listaMuestraControlQAQCDup, mandarFacturaEnt, listaUsuarioAccesoWeb, listaUsuarioResultado, vDescripcionLaboratorio, vMetodosAnalisisSuite);
            return await GuardarReporteAsync(workbook, resultFile);            
        }

        /// <summary>
        /// Fills the first template sheet at fixed zero-based positions, Cells[row, column]. The
        /// template reserves ten tramo rows, filled from row 30. When more tramos arrive, the sheet
        /// is rebuilt with extra rows, and every row from 31 on moves down by the surplus. Later
        /// writes add that surplus as rowDespachoTramoCountDataOffset.
        /// </summary>
        private Workbook AgregarDatosReporteSeguimiento(Workbook workbook, DespachoEnt despacho, List<DespachoTramoEnt> listaDespachoTramo,
                                                            List<MuestraControlEnt> listaMuestraControlQAQC,
                                                            List<MuestraControlEnt> listaMuestraControlQAQCDup,
                                                            SistemaPrefijoEnt mandarFacturaEnt,
                                                            List<UsuarioEnt> listaUsuarioAccesoWeb,
                                                            List<UsuarioEnt> listaUsuarioResultado,
                                                            string vDescripcionLaboratorio,
                                                            string vMetodosAnalisisSuite)
        {
            var sheetIndex = 0;
            // Template row that holds the pattern repeated for each surplus tramo row; the rebuild
            // shifts everything from this row down.
            int rowDespachoTramoIniIndex = 31;
            // Turns off undo history so the many edits below are not recorded.
            workbook.History.IsEnabled = false;
            // The first sheet is made active because all the single-cell writes below go through
            // ActiveWorksheet.
            workbook.ActiveSheet = workbook.Worksheets[sheetIndex];

            // Values written before the rebuild move with their rows. Rows 0 to 30 keep their
            // place and rows 31 to 70 move down by the surplus, so Cells[43,4] ends up at row 43
            // plus the surplus.
            workbook.ActiveWorksheet.Cells[2, 2].SetValue(despacho.vDespacho);
            workbook.ActiveWorksheet.Cells[5, 6].SetValue(despacho.vDespacho);
            workbook.ActiveWorksheet.Cells[7, 2].SetValue(vDescripcionLaboratorio);
            workbook.ActiveWorksheet.Cells[11, 6].SetValue(despacho.vTransportista);
            workbook.ActiveWorksheet.Cells[40, 3].SetValue(despacho.iCantidadMuestra.ToString());
            workbook.ActiveWorksheet.Cells[43, 4].SetValue(despacho.vObservacion);
            // dFechaCreacion must have a value, because Value on an empty nullable throws
            // InvalidOperationException.
            workbook.ActiveWorksheet.Cells[5, 2].SetValue(despacho.dFechaCreacion.Value.ToString(Idiomas.FormatoFecha2));
            workbook.ActiveWorksheet.Cells[11, 2].SetValue(despacho.dFechaCreacion.Value.ToString(Idiomas.FormatoFecha2));
            workbook.ActiveWorksheet.Cells[9, 2].SetValue(despacho.vUsuarioCreacion);
  
            //Esta seccion es exclusiva para Reporte de Seguimiento
            int rowMuestraControlIniIdx = 30;
            // Number of tramo rows the template provides.
            int numOffsetMuestraControl = 10;
            int rowDespachoTramoOffsetIdx = 0;
            // Surplus tramo rows. For example, 13 tramos give 3, 10 give 0, and 4 give -6, which
            // the else branch resets to 0.
            int rowDespachoTramoCountDataOffset = listaDespachoTramo.Count - numOffsetMuestraControl;
            int rowDespachoTramoCountDataEndIndex = 70;
            CellBorder borderBottom = new CellBorder(CellBorderStyle.Medium, new Telerik.Documents.Common.Model.ThemableColor(Telerik.Documents.Media.Colors.Black));
            var cellBorders = new CellBorders();
            cellBorders.Bottom = borderBottom;

            // Rebuilds on a new sheet because the template only has room for ten tramos. It copies
            // column widths, then rows 0 to 30 with their heights, repeats the row 31 pattern once
            // per surplus row, and pastes rows 31 to 70 below those copies. Finally it replaces
            // the template sheet while keeping its name.
            if (rowDespachoTramoCountDataOffset > 0)
            {                
                workbook.Worksheets.Add();                

                var copyOptions = new PasteOptions(PasteType.All, false);
                var copyOptionsMerge = new PasteOptions(PasteType.Formats, false);
                var copyOptionsColWidth = new PasteOptions(PasteType.ColumnWidths, false);
                // Only the column widths of columns 0 to 10 are taken from this one-row fragment,
                // which sizes the new sheet's columns before content arrives.
                var worksheetFragment = workbook.Worksheets[0].Cells[0, 0, 0, 10].Copy();
                workbook.Worksheets[1].Cells[0, 0].Paste(worksheetFragment, copyOptionsColWidth);

                worksheetFragment = workbook.Worksheets[0].Cells[0, 0, rowDespachoTramoIniIndex - 1, 10].Copy();
                workbook.Worksheets[1].Cells[0, 0].Paste(worksheetFragment, copyOptions);

                for (int i = 0; i < rowDespachoTramoIniIndex; i++)
                {
                    // Copies row heights for rows 0 to 30 one by one. GetHeight().Value expects
                    // every row to report a height.
                    workbook.Worksheets[1].Rows[i].SetHeight(workbook.Worksheets[0].Rows[i].GetHeight().Value);
                }

                worksheetFragment = workbook.Worksheets[0].Cells[rowDespachoTramoIniIndex, 0, rowDespachoTramoIniIndex, 10].Copy();
                // Pastes the row 31 pattern with all content and then again as formats, once per
                // surplus row. For example, a surplus of 3 fills rows 31, 32 and 33. The loop
                // leaves rowDespachoTramoOffsetIdx equal to the surplus, which positions the next
                // paste.
                for (; rowDespachoTramoOffsetIdx < rowDespachoTramoCountDataOffset; rowDespachoTramoOffsetIdx++)
                {
                    workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex + rowDespachoTramoOffsetIdx, 0].Paste(worksheetFragment, copyOptions);
                    workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex + rowDespachoTramoOffsetIdx, 0].Paste(worksheetFragment, copyOptionsMerge);
                }

                // Data - Fila       
                worksheetFragment = workbook.Worksheets[0].Cells[rowDespachoTramoIniIndex, 0, rowDespachoTramoCountDataEndIndex, 10].Copy();
                // Template rows 31 to 70 land at row 31 plus the surplus, e.g. row 34 for a
                // surplus of 3.
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex + rowDespachoTramoOffsetIdx, 0].Paste(worksheetFragment, copyOptions);

                // Despacho Tramo - Borde bottom
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex - 1, 5, rowDespachoTramoIniIndex + numOffsetMuestraControl + rowDespachoTramoCountDataOffset - 2, 5].Merge();
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex - 1, 5, rowDespachoTramoIniIndex + numOffsetMuestraControl + rowDespachoTramoCountDataOffset - 2, 5].SetBorders(cellBorders);
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex - 1, 5, rowDespachoTramoIniIndex + numOffsetMuestraControl + rowDespachoTramoCountDataOffset - 2, 5].SetHorizontalAlignment(RadHorizontalAlignment.Center);
                var currentSheetName = workbook.Worksheets[0].Name;
                // Removing the template sheet makes the rebuilt sheet index 0; it then takes the
                // template sheet's name.
                workbook.Worksheets.RemoveAt(0);
                workbook.Worksheets[0].Name = currentSheetName;
            }
            else
            {
                // Clamped so that a short list does not move later rows up. The template's own
                // column 5 range, rows 30 to 39, is merged instead.
                rowDespachoTramoCountDataOffset = 0;
                workbook.Worksheets[0].Cells[rowDespachoTramoIniIndex - 1, 5, rowDespachoTramoIniIndex + numOffsetMuestraControl - 2, 5].Merge();
                workbook.Worksheets[0].Cells[rowDespachoTramoIniIndex - 1, 5, rowDespachoTramoIniIndex + numOffsetMuestraControl - 2, 5].SetBorders(cellBorders);
                workbook.Worksheets[0].Cells[rowDespachoTramoIniIndex - 1, 5, rowDespachoTramoIniIndex + numOffsetMuestraControl - 2, 5].SetHorizontalAlignment(RadHorizontalAlignment.Center);
            }

            // Control samples fill columns 8 to 10 from row 10, capped at 27 entries plus the
            // surplus, which is rows 10 to 36 when there is no surplus. The duplicate list
            // continues right after the first list under the same cap.
            int i2 = 0;
            for (; i2 < listaMuestraControlQAQC.Count; i2++)
            {
                if (i2 == (rowMuestraControlIniIdx - 3 + rowDespachoTramoCountDataOffset))
                    break;

                workbook.ActiveWorksheet.Cells[i2 + 10, 8].SetValue(listaMuestraControlQAQC[i2].vMuestraControl);
                workbook.ActiveWorksheet.Cells[i2 + 10, 10].SetValue(listaMuestraControlQAQC[i2].Muestra == null ? "" : listaMuestraControlQAQC[i2].Muestra);
                workbook.ActiveWorksheet.Cells[i2 + 10, 9].SetValue(listaMuestraControlQAQC[i2].TipoQAQC == null ? "" : listaMuestraControlQAQC[i2].TipoQAQC);
            }
            i2 = 0;
            for (; i2 < listaMuestraControlQAQCDup.Count; i2++)
            {
                int iDup = listaMuestraControlQAQC.Count + i2;
                if (iDup >= (rowMuestraControlIniIdx - 3 + rowDespachoTramoCountDataOffset))
                    break;

                workbook.ActiveWorksheet.Cells[iDup + 10, 8].SetValue(listaMuestraControlQAQCDup[i2].vMuestraControl);
                workbook.ActiveWorksheet.Cells[iDup + 10, 10].SetValue(listaMuestraControlQAQCDup[i2].Muestra == null ? "" : listaMuestraControlQAQCDup[i2].Muestra);
                // Column 9 holds TipoMuestra for duplicates, where the first list uses TipoQAQC.
                workbook.ActiveWorksheet.Cells[iDup + 10, 9].SetValue(listaMuestraControlQAQCDup[i2].TipoMuestra == null ? "" : listaMuestraControlQAQCDup[i2].TipoMuestra);
            }
                       
            // Footer values follow the tramo block and move with the surplus: invoice values at
            // row 49, web-access users from row 50, and result users from row 55, each plus the
            // surplus.
            var rIni = 49 + rowDespachoTramoCountDataOffset;
            workbook.ActiveWorksheet.Cells[rIni, 3].SetValue(mandarFacturaEnt.vValor1);
            workbook.ActiveWorksheet.Cells[rIni, 6].SetValue(mandarFacturaEnt.vValor2);
            int itrC = 0;

            foreach (UsuarioEnt usuario in listaUsuarioAccesoWeb)
            {
                rIni = 50 + rowDespachoTramoCountDataOffset + itrC;
                workbook.ActiveWorksheet.Cells[rIni, 3].SetValue(usuario.vNombreCompleto);
                workbook.ActiveWorksheet.Cells[rIni, 6].SetValue(usuario.vCorreo);
                itrC++;
            }
            itrC = 0;
            foreach (UsuarioEnt usuario in listaUsuarioResultado)
            {
                rIni = 55 + rowDespachoTramoCountDataOffset + itrC;
                workbook.ActiveWorksheet.Cells[rIni, 3].SetValue(usuario.vNombreCompleto);
                workbook.ActiveWorksheet.Cells[rIni, 6].SetValue(usuario.vCorreo);
                itrC++;
            }
            
            rIni = rowMuestraControlIniIdx;
            long totalMuestra = 0;

            // Tramo rows start at row 30, one row above rowDespachoTramoIniIndex. Column 3 holds
            // the inclusive sample count, e.g. iDesde 101 and iHasta 110 give 10, and totalMuestra
            // adds these counts up. A null iNumeroSaco leaves column 0 empty.
            for (int i = 0; i < listaDespachoTramo.Count; i++)
            {
                workbook.ActiveWorksheet.Cells[rIni, 0].SetValue(listaDespachoTramo[i].iNumeroSaco == null ? "" : listaDespachoTramo[i].iNumeroSaco.ToString());
                workbook.ActiveWorksheet.Cells[rIni, 1].SetValue(listaDespachoTramo[i].iDesde.ToString());
                workbook.ActiveWorksheet.Cells[rIni, 2].SetValue(listaDespachoTramo[i].iHasta.ToString());
                workbook.ActiveWorksheet.Cells[rIni, 3].SetValue(listaDespachoTramo[i].iHasta - listaDespachoTramo[i].iDesde + 1);
                workbook.ActiveWorksheet.Cells[rIni, 4].SetValue(despacho.vMetodoPreparacion);
                workbook.ActiveWorksheet.Cells[rIni, 5].SetValue(vMetodosAnalisisSuite);
                workbook.ActiveWorksheet.Cells[rIni, 6].SetValue(listaDespachoTramo[i].vObservacion);
                totalMuestra = totalMuestra + (listaDespachoTramo[i].iHasta - listaDespachoTramo[i].iDesde + 1);
                rIni++;
            }

            //Despacho Tramo - Fila
            rIni = 40 + rowDespachoTramoCountDataOffset;
            // The computed total replaces the iCantidadMuestra value written earlier at row 40,
            // because that cell moved to row 40 plus the surplus during the rebuild.
            workbook.ActiveWorksheet.Cells[rIni, 3].SetValue(totalMuestra.ToString());            

            return workbook;
        }


        /// <summary>
        /// Builds the internal laboratory report from the RepLaboratorioInterno template, using the
        /// same reset, load, fill and save sequence as RptSeguimientoInterno. Failures reach the
        /// caller.
        /// </summary>
        public async Task<bool> RptLaboratorioInterno(DespachoEnt despacho, List<DespachoTramoEnt> listaDespachoTramo,
                                                    List<MuestraControlEnt> listaMuestraControlQAQC,
                                                    List<MuestraControlEnt> listaMuestraControlQAQCDup,
                                                    SistemaUsuarioEnt usuarioEnvio, string vMina, string vSedeDescrip, string vCorreosResultado)
        {
            string fileNamePlantilla = "RepLaboratorioInterno.xlsx";
            string resultFile = string.Format("RepLaboratorioInterno{0}_{1}.xlsx", despacho.vDespacho.Replace("/", "-"), DateTime.Now.ToString("yyyyMMdd"));
            workbookCache = null;
            Workbook workbook = await GenerarReporteAsync(fileNamePlantilla);
            workbook = AgregarDatosReporteLabInterno(workbook, despacho, listaDespachoTramo, listaMuestraControlQAQC, listaMuestraControlQAQCDup, usuarioEnvio, vMina, vSedeDescrip, vCorreosResultado);
            return await GuardarReporteAsync(workbook, resultFile);            
        }

        /// <summary>
        /// Fills the internal lab template, whose tramo block starts at row 24 and holds 20 rows,
        /// followed by a footer that reaches row 56. With more tramos, the sheet is rebuilt with a
        /// taller block, the footer is moved down, and a SUM formula is set over the counts column.
        /// Tramo values are then written from row 24.
        /// </summary>
        private Workbook AgregarDatosReporteLabInterno(Workbook workbook, DespachoEnt despacho, List<DespachoTramoEnt> listaDespachoTramo,
                                                            List<MuestraControlEnt> listaMuestraControlQAQC,
                                                            List<MuestraControlEnt> listaMuestraControlQAQCDup,
                                                            SistemaUsuarioEnt usuarioEnvio,
                                                            string vMina, string vSedeDescrip, string vCorreosResultado)
        {
            var sheetIndex = 0;
            int rowDespachoTramoIniIndex = 24;
            // A null usuarioEnvio gives an empty name, and the name and e-mail cells below are
            // then left as the template has them.
            string vNombreCompletoUsuario = usuarioEnvio == null ? "" : string.Format("{0} {1}", usuarioEnvio.vNombre, usuarioEnvio.vApellido);

            workbook.History.IsEnabled = false;
            workbook.ActiveSheet = workbook.Worksheets[sheetIndex];

            // Column widths are set on the first sheet before any rebuild, so the ColumnWidths
            // paste below carries them over to the new sheet.
            workbook.ActiveWorksheet.Columns[0].SetWidth(new ColumnWidth(74, true));
            workbook.ActiveWorksheet.Columns[1].SetWidth(new ColumnWidth(84, true));
            workbook.ActiveWorksheet.Columns[2].SetWidth(new ColumnWidth(97, true));
            workbook.ActiveWorksheet.Columns[3].SetWidth(new ColumnWidth(97, true));
            workbook.ActiveWorksheet.Columns[4].SetWidth(new ColumnWidth(97, true));
            workbook.ActiveWorksheet.Columns[5].SetWidth(new ColumnWidth(97, true));
            workbook.ActiveWorksheet.Columns[6].SetWidth(new ColumnWidth(97, true));

            workbook.ActiveWorksheet.Cells[3, 6].SetValue(despacho.vDespacho);
            // SetValueAsText keeps the formatted date as a string, so it is not reinterpreted as a
            // number or date.
            workbook.ActiveWorksheet.Cells[5, 1].SetValueAsText(despacho.dFechaCreacion.Value.ToString(Idiomas.FormatoFecha2));

            if (usuarioEnvio != null)
            {
                workbook.ActiveWorksheet.Cells[7, 3].SetValue(vNombreCompletoUsuario);
                workbook.ActiveWorksheet.Cells[13, 1].SetValue(vNombreCompletoUsuario);
                workbook.ActiveWorksheet.Cells[14, 1].SetValue(usuarioEnvio.vCorreo.ToLower());
            }

            workbook.ActiveWorksheet.Cells[8, 3].SetValue(vMina);
            workbook.ActiveWorksheet.Cells[9, 0].SetValue(vSedeDescrip);
            // vCorreosResultado must not be null, since ToLower is called on it.
            workbook.ActiveWorksheet.Cells[16, 0].SetValue(vCorreosResultado.ToLower());
            workbook.ActiveWorksheet.Cells[47, 0].SetValue(despacho.vObservacion);

            //Esta seccion es exclusiva para Reporte Lab Interno
            int numLineaData = 20;
            int numOffsetFooter = 56;
            // Surplus beyond the 20 template rows; e.g. 25 tramos give 5.
            var despachoTramoCountDataOffset = listaDespachoTramo.Count - numLineaData;

            // On the new sheet: header rows 0 to 23 are copied, and the date cell's format is
            // applied across the whole tramo block. Then column widths are copied, the block is
            // centred, and columns 4 and 6 are each merged into a single cell over all tramo rows.
            if (despachoTramoCountDataOffset > 0)
            {
                workbook.Worksheets.Add();

                var copyOptions = new PasteOptions(PasteType.All, false);
                var copyOptionsMerge = new PasteOptions(PasteType.Formats, false);
                var copyOptionsColWidth = new PasteOptions(PasteType.ColumnWidths, false);
                var worksheetFragment = workbook.Worksheets[0].Cells[0, 0, rowDespachoTramoIniIndex - 1, 7].Copy();
                workbook.Worksheets[1].Cells[0, 0].Paste(worksheetFragment, copyOptions);

                worksheetFragment = workbook.Worksheets[0].Cells[5, 1].Copy();
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 0, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 6].Paste(worksheetFragment, copyOptionsMerge);
                
                worksheetFragment = workbook.Worksheets[0].Cells[0, 0, 0, 6].Copy();
                workbook.Worksheets[1].Cells[0, 0].Paste(worksheetFragment, copyOptionsColWidth);

                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 0, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 6].SetHorizontalAlignment(RadHorizontalAlignment.Center);
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 0, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 6].SetVerticalAlignment(RadVerticalAlignment.Center);
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 4, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 4].Merge();
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 6, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 6].Merge();

                // Footer rows 44 to 56 move down by the surplus. With 25 tramos, the footer starts
                // at row 49, and its column 3 gets =SUM(D25:D49), the A1 names of zero-based rows
                // 24 to 48, which are all 25 tramo counts.
                worksheetFragment = workbook.Worksheets[0].Cells[rowDespachoTramoIniIndex + numLineaData, 0, numOffsetFooter, 7].Copy();
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset, 0].Paste(worksheetFragment, copyOptions);
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset, 3].SetValue(string.Format("=SUM(D{0}:D{1})", rowDespachoTramoIniIndex + 1, (rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset)));
                // Dropping the template sheet makes the rebuilt sheet index 0.
                workbook.Worksheets.RemoveAt(0);
            }
            
            for (int i= 0; i < listaDespachoTramo.Count; i++)
            {
                // Tramo i goes to row 24 + i. Column 3 is the inclusive count hasta minus desde
                // plus one, and column 5 gets no value here.
                workbook.ActiveWorksheet.Cells[i + rowDespachoTramoIniIndex, 0].SetValue(listaDespachoTramo[i].iNumeroSaco == null ? "" : listaDespachoTramo[i].iNumeroSaco.ToString());
                workbook.ActiveWorksheet.Cells[i + rowDespachoTramoIniIndex, 1].SetValue(listaDespachoTramo[i].iDesde);
                workbook.ActiveWorksheet.Cells[i + rowDespachoTramoIniIndex, 2].SetValue(listaDespachoTramo[i].iHasta);
                workbook.ActiveWorksheet.Cells[i + rowDespachoTramoIniIndex, 3].SetValue(listaDespachoTramo[i].iHasta - listaDespachoTramo[i].iDesde + 1);
                workbook.ActiveWorksheet.Cells[i + rowDespachoTramoIniIndex, 4].SetValue(despacho.vTipoMuestreoDescrip);
                workbook.ActiveWorksheet.Cells[i + rowDespachoTramoIniIndex, 6].SetValue(despacho.vConjuntoAnalisisAbrev);
            }

            ((Worksheet)workbook.Worksheets[0]).Name = "Hoja1";

            return workbook;
        }

        


        /// <summary>
        /// Builds the external laboratory report from the RepLaboratorioExterno template, using the
        /// same reset, load, fill and save sequence as the other reports. laboratorio and
        /// mandarFacturaEnt must not be null, because their fields are read directly.
        /// </summary>
        public async Task<bool> RptLaboratorioExterno(DespachoEnt despacho, List<DespachoTramoEnt> listaDespachoTramo,
                                                    List<MuestraControlEnt> listaMuestraControlQAQC,
                                                    List<MuestraControlEnt> listaMuestraControlQAQCDup, 
                                                    SistemaUsuarioEnt usuarioEnvio, LaboratorioEnt laboratorio,SistemaPrefijoEnt mandarFacturaEnt,
                                                    List<UsuarioEnt> listaUsuarioAccesoWeb,
                                                    string vMina, string vSedeDescrip, 
                                                    string vCorreosResultado, 
                                                    string RechazoFino,
                                                    string RechazoGrueso,
                                                    string vMetodosAnalisisSuite)
        {
            string fileNamePlantilla = "RepLaboratorioExterno.xlsx";
            string resultFile = string.Format("RepLaboratorioExterno{0}_{1}.xlsx", despacho.vDespacho.Replace("/", "-"), DateTime.Now.ToString("yyyyMMdd"));
            workbookCache = null;

            Workbook workbook = await GenerarReporteAsync(fileNamePlantilla);
            workbook = AgregarDatosReporteLabExterno(workbook, despacho, 
                                                    listaDespachoTramo,
                                                    listaMuestraControlQAQC,
                                                    listaMuestraControlQAQCDup,
                                                    usuarioEnvio, laboratorio, mandarFacturaEnt, listaUsuarioAccesoWeb, vMina, vSedeDescrip, vCorreosResultado,
                                                    RechazoFino, RechazoGrueso, vMetodosAnalisisSuite);
            return await GuardarReporteAsync(workbook, resultFile);
        }

        /// <summary>
        /// Fills the external lab template in this order: header and laboratory details, sender,
        /// web-access users from row 53, and X marks for the two reject options. It then fills a
        /// tramo block that starts at row 32 and holds 10 rows before a footer reaching row 56. The
        /// totals row follows the tramo block in both layouts.
        /// </summary>
        private Workbook AgregarDatosReporteLabExterno(Workbook workbook, DespachoEnt despacho,
                                                        List<DespachoTramoEnt> listaDespachoTramo,
                                                        List<MuestraControlEnt> listaMuestraControlQAQC,
                                                        List<MuestraControlEnt> listaMuestraControlQAQCDup,
                                                        SistemaUsuarioEnt usuarioEnvio,
                                                        LaboratorioEnt laboratorio, SistemaPrefijoEnt mandarFacturaEnt,
                                                        List<UsuarioEnt> listaUsuarioAccesoWeb,
                                                        string vMina, string vSedeDescrip, 
                                                        string vCorreosResultado, 
                                                        string RechazoFino,
                                                        string RechazoGrueso,
                                                        string vMetodosAnalisisSuite)
        {
            var sheetIndex = 0; 
            int i, rowMuestraControlIniIndex = 0,
                rowDespachoTramoIniIndex;
            int numLineaData = 10;
            long totalMuestra = 0;
            string vNombreCompletoUsuario = usuarioEnvio == null ? "" : string.Format("{0} {1}", usuarioEnvio.vNombre, usuarioEnvio.vApellido);
            workbook.History.IsEnabled = false;
            workbook.ActiveSheet = workbook.Worksheets[sheetIndex];

            workbook.ActiveWorksheet.Columns[0].SetWidth(new ColumnWidth(85, true));
            workbook.ActiveWorksheet.Columns[1].SetWidth(new ColumnWidth(84, true));
            workbook.ActiveWorksheet.Columns[2].SetWidth(new ColumnWidth(78, true));
            workbook.ActiveWorksheet.Columns[3].SetWidth(new ColumnWidth(78, true));
            workbook.ActiveWorksheet.Columns[4].SetWidth(new ColumnWidth(91, true));
            workbook.ActiveWorksheet.Columns[5].SetWidth(new ColumnWidth(85, true));
            workbook.ActiveWorksheet.Columns[6].SetWidth(new ColumnWidth(113, true));

            // The creation date is stored as text; dFechaCreacion must have a value or Value
            // throws.
            workbook.ActiveWorksheet.Cells[3, 1].SetValueAsText(despacho.dFechaCreacion.Value.ToString(Idiomas.FormatoFecha2));
            workbook.ActiveWorksheet.Cells[3, 6].SetValue(despacho.vDespacho);
            workbook.ActiveWorksheet.Cells[6, 1].SetValue(laboratorio.vDescripcion);
            workbook.ActiveWorksheet.Cells[6, 5].SetValue(laboratorio.vTelefono1);
            workbook.ActiveWorksheet.Cells[7, 1].SetValue(laboratorio.vContacto);
            workbook.ActiveWorksheet.Cells[7, 5].SetValue(laboratorio.vDireccion);

            if (usuarioEnvio != null)
            {
                workbook.ActiveWorksheet.Cells[10, 1].SetValue(vNombreCompletoUsuario);
                workbook.ActiveWorksheet.Cells[10, 5].SetValue(usuarioEnvio.vCorreo.ToLower());
                workbook.ActiveWorksheet.Cells[15, 1].SetValue(vNombreCompletoUsuario);
                workbook.ActiveWorksheet.Cells[16, 1].SetValue(usuarioEnvio.vCorreo.ToLower());
            }
            
            workbook.ActiveWorksheet.Cells[11, 1].SetValue(vMina);
            workbook.ActiveWorksheet.Cells[12, 1].SetValue(despacho.vTransportista);
            workbook.ActiveWorksheet.Cells[18, 0].SetValue(vCorreosResultado.ToLower());
            workbook.ActiveWorksheet.Cells[45, 0].SetValue(despacho.vObservacion);
            // Invoice values sit at fixed row 50, which is not shifted by the surplus.
            workbook.ActiveWorksheet.Cells[50, 1].SetValue(mandarFacturaEnt.vValor1);
            workbook.ActiveWorksheet.Cells[50, 5].SetValue(mandarFacturaEnt.vValor2);

            // Web-access users are listed one per row from row 53 downward, with no limit on how
            // many rows they take.
            rowMuestraControlIniIndex = 53;

            foreach(UsuarioEnt usuario in listaUsuarioAccesoWeb)
            {
                workbook.ActiveWorksheet.Cells[rowMuestraControlIniIndex, 1].SetValue(usuario.vNombreCompleto);
                workbook.ActiveWorksheet.Cells[rowMuestraControlIniIndex, 5].SetValue(usuario.vCorreo);
                rowMuestraControlIniIndex++;
            }


            //Despacho Tramo - MaxMin
            if(RechazoFino != null)
            {
                // Each recognised code marks one of four cells, in rows 26 or 27 and columns 2 or
                // 6, with X. Any other value, or null, leaves them blank.
                if (RechazoFino == "20")
                {
                    workbook.ActiveWorksheet.Cells[26, 2].SetValue("X");
                }
                else if(RechazoFino == "21")
                {
                    workbook.ActiveWorksheet.Cells[27, 2].SetValue("X");
                }
                else if (RechazoFino == "386")
                {
                    workbook.ActiveWorksheet.Cells[26, 6].SetValue("X");
                }
                else if (RechazoFino == "19")
                {
                    workbook.ActiveWorksheet.Cells[27, 6].SetValue("X");
                }
            }

            // Uses the same code-to-cell mapping as RechazoFino, so the two parameters can mark
            // the same cell or two different cells.
            if (RechazoGrueso != null)
            {
                if (RechazoGrueso == "20")
                {
                    workbook.ActiveWorksheet.Cells[26, 2].SetValue("X");
                }
                else if (RechazoGrueso == "21")
                {
                    workbook.ActiveWorksheet.Cells[27, 2].SetValue("X");
                }
                else if (RechazoGrueso == "386")
                {
                    workbook.ActiveWorksheet.Cells[26, 6].SetValue("X");
                }
                else if (RechazoGrueso == "19")
                {
                    workbook.ActiveWorksheet.Cells[27, 6].SetValue("X");
                }
            }

            // Start of the tramo block. This variable then advances one row per tramo while
            // writing and ends on the totals row.
            rowDespachoTramoIniIndex = 32;

            //Esta seccion es exclusiva para Reporte Lab Externo
            int numOffsetFooter = 56;
            // Surplus beyond the 10 template rows; e.g. 14 tramos give 4.
            var despachoTramoCountDataOffset = listaDespachoTramo.Count - numLineaData;

            // The rebuild mirrors the internal lab report. Header rows 0 to 31 are copied, the
            // date cell's format is applied across the tramo block, widths are copied, and the
            // block is centred. Columns 4, 5 and 6 are merged over every tramo row, and footer
            // rows 42 to 56 are pasted at row 42 plus the surplus. The total is computed in code
            // rather than by a formula.
            if (despachoTramoCountDataOffset > 0)
            {
                workbook.Worksheets.Add();

                var copyOptions = new PasteOptions(PasteType.All, false);
                var copyOptionsColWidth = new PasteOptions(PasteType.ColumnWidths, false);
                var copyOptionsMerge = new PasteOptions(PasteType.Formats, false);
                var worksheetFragment = workbook.Worksheets[sheetIndex].Cells[0, 0, rowDespachoTramoIniIndex - 1, 7].Copy();
                workbook.Worksheets[1].Cells[0, 0].Paste(worksheetFragment, copyOptions);                

                // Fila Header
                worksheetFragment = workbook.Worksheets[0].Cells[3, 1].Copy();
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 0, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 6].Paste(worksheetFragment, copyOptionsMerge);
                worksheetFragment = workbook.Worksheets[0].Cells[0, 0, 0, 6].Copy();

                // Th Columnas
                workbook.Worksheets[1].Cells[0, 0].Paste(worksheetFragment, copyOptionsColWidth);
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 0, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 6].SetHorizontalAlignment(RadHorizontalAlignment.Center);
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 0, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 6].SetVerticalAlignment(RadVerticalAlignment.Center);
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 4, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 4].Merge();
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 5, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 5].Merge();
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex, 6, rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset - 1, 6].Merge();

                // Fila - Footer
                worksheetFragment = workbook.Worksheets[sheetIndex].Cells[rowDespachoTramoIniIndex + numLineaData, 0, numOffsetFooter, 7].Copy();
                workbook.Worksheets[1].Cells[rowDespachoTramoIniIndex + numLineaData + despachoTramoCountDataOffset, 0].Paste(worksheetFragment, copyOptions);
                // After removal, index sheetIndex (0) refers to the rebuilt sheet.
                workbook.Worksheets.RemoveAt(sheetIndex);
            }
            // Clears contents, but not formats, of rows 32 to 42 in columns 0 to 6: the ten
            // template rows plus the row after them, before tramo values are written.
            workbook.Worksheets[sheetIndex].Cells[rowDespachoTramoIniIndex, 0, rowDespachoTramoIniIndex + numLineaData, 6].Clear(ClearType.Contents);
            
            // After this loop, i equals the tramo count and rowDespachoTramoIniIndex equals 32
            // plus that count.
            for (i = 0; i < listaDespachoTramo.Count; i++)
            {
                // A null iNumeroSaco leaves column 0 empty. Columns 4 to 6 repeat the same
                // despacho-level values on every tramo row.
                workbook.ActiveWorksheet.Cells[rowDespachoTramoIniIndex, 0].SetValue(listaDespachoTramo[i].iNumeroSaco == null? "": listaDespachoTramo[i].iNumeroSaco.ToString());
                workbook.ActiveWorksheet.Cells[rowDespachoTramoIniIndex, 1].SetValue(listaDespachoTramo[i].iDesde);
                workbook.ActiveWorksheet.Cells[rowDespachoTramoIniIndex, 2].SetValue(listaDespachoTramo[i].iHasta);
                workbook.ActiveWorksheet.Cells[rowDespachoTramoIniIndex, 3].SetValue(listaDespachoTramo[i].iHasta - listaDespachoTramo[i].iDesde + 1);
                totalMuestra = totalMuestra + (listaDespachoTramo[i].iHasta - listaDespachoTramo[i].iDesde + 1);
                workbook.ActiveWorksheet.Cells[rowDespachoTramoIniIndex, 4].SetValue(despacho.vMetodoPreparacion);
                workbook.ActiveWorksheet.Cells[rowDespachoTramoIniIndex, 5].SetValue(despacho.vConjuntoAnalisisAbrev);
                workbook.ActiveWorksheet.Cells[rowDespachoTramoIniIndex, 6].SetValue(vMetodosAnalisisSuite);
                rowDespachoTramoIniIndex++;
            }            

            // Without a rebuild, the totals row is fixed at 42. For example, 4 tramos end the loop
            // at row 36, and 10 - 4 = 6 more rows reach 42. With a rebuild, the loop already ends
            // at 42 plus the surplus, the first footer row.
            if (despachoTramoCountDataOffset <= 0)
            {
                rowDespachoTramoIniIndex += (numLineaData - i);
            }

            workbook.ActiveWorksheet.Cells[rowDespachoTramoIniIndex, 0].SetValue("TOTAL MUESTRAS");
            // totalMuestra is the sum of the inclusive counts from column 3, written as text.
            workbook.ActiveWorksheet.Cells[rowDespachoTramoIniIndex, 3].SetValue(totalMuestra.ToString());
            
            ((Worksheet)workbook.ActiveWorksheet).Name = "Hoja1";

            return workbook;
        }
        
        /// <summary>
        /// Produces a new workbook holding a copy of the template's first worksheet, under the same
        /// name, so edits never touch the cached template. If the import failed, t.Result rethrows
        /// its error wrapped in an AggregateException.
        /// </summary>
        private static Task<Telerik.Windows.Documents.Spreadsheet.Model.Workbook> GenerarReporteAsync(string templateFile)
        {
            return ImportAndCacheWorkbookAsync(templateFile).ContinueWith(t =>
            {
                var template = t.Result;

                // A fresh workbook starts with no sheets, so one is added before CopyFrom; only
                // the template's first sheet is used.
                var workbook = new Telerik.Windows.Documents.Spreadsheet.Model.Workbook();
                workbook.Worksheets.Add();

                workbook.ActiveWorksheet.CopyFrom(template.Worksheets[0]);
                (workbook.ActiveWorksheet as Telerik.Windows.Documents.Spreadsheet.Model.Worksheet).Name = (template.Worksheets[0] as Telerik.Windows.Documents.Spreadsheet.Model.Worksheet).Name;

                return workbook;
            });
        }

        /// <summary>
        /// Imports on a thread-pool thread only when the cache is empty. Otherwise it returns the
        /// cached workbook, whatever templateFile names, which is why each Rpt method clears the
        /// cache first.
        /// </summary>
        private static Task<Telerik.Windows.Documents.Spreadsheet.Model.Workbook> ImportAndCacheWorkbookAsync(string templateFile)
        {
            return System.Threading.Tasks.Task.Run(() =>
            {
                if (workbookCache == null)
                {
                    workbookCache = ImportWorkbook(templateFile);
                }

                return workbookCache;
            });
        }

        /// <summary>
        /// Finds the first embedded resource whose name contains templateFile, e.g. a name ending
        /// in RepLaboratorioInterno.xlsx, and imports it as xlsx. First throws
        /// InvalidOperationException when no resource matches, and the resource stream is disposed
        /// once Import returns.
        /// </summary>
        private static Telerik.Windows.Documents.Spreadsheet.Model.Workbook ImportWorkbook(string templateFile)
        {
            Assembly executingAssembly = typeof(ExcelUtil).Assembly;

            string path = executingAssembly.GetManifestResourceNames().First(n => n.Contains(templateFile));

            using (Stream stream = executingAssembly.GetManifestResourceStream(path))
            {
                var provider = new XlsxFormatProvider();
                return provider.Import(stream);
            }
        }        

        /// <summary>
        /// Exports the workbook on a background thread, then awaits the viewer, disposing the
        /// stream only after View finishes. Exceptions from export or viewing reach the caller, and
        /// the return value is whatever View reports.
        /// </summary>
        private static async Task<bool> GuardarReporteAsync(Telerik.Windows.Documents.Spreadsheet.Model.Workbook workbook, string fileName)
        {
            Boolean util = false;
            using (Stream stream = await OpenStreamAsync(workbook))
                util = await DependencyService.Get<IFileViewerService>().View(stream, fileName);
               
            return util;
        }

        private static Task<Stream> OpenStreamAsync(Telerik.Windows.Documents.Spreadsheet.Model.Workbook workbook)
        {
            return Task.Run(() =>
            {
                return OpenStream(workbook);
            });
        }

        /// <summary>
        /// Returns the MemoryStream holding the exported xlsx bytes. The caller owns it and
        /// disposes it, as GuardarReporteAsync does.
        /// </summary>
        private static Stream OpenStream(Telerik.Windows.Documents.Spreadsheet.Model.Workbook workbook)
        {
            var provider = new XlsxFormatProvider();
            var stream = new MemoryStream();
            provider.Export(workbook, stream);
            return stream;
        }

    }

}
