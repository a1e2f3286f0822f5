/*
 * Drives an overlap search screen: when it appears it loads the option list and the active
 * projects from the server, then a search fetches every overlap for the current site, optional
 * project and hole id into ListaOverlaps. That full list is the single source for three consumers:
 * the count shown in TitRegistrosEncontrados, a load-on-demand collection that pages through it
 * ten items at a time, and an Excel export. The export writes column widths, a header row and one
 * row per overlap, in the same column order, into an in-memory workbook that is handed to a
 * platform file viewer. Picking a different option in the options picker navigates to another
 * admin page.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Controls;
using DrameVia.Common;
using DrameVia.Helpers;
using System.IO;
using Telerik.Documents.SpreadsheetStreaming;
using DrameVia.Services;
using DrameVia.Models.General;
using Telerik.XamarinForms.Common;
using DrameVia.ViewModels.Base;
using DrameVia.Models.Administracion;
using Telerik.XamarinForms.DataGrid;

namespace DrameVia.ViewModels.Administracion
{
    public class ITAdmOverlapSearchViewModel : BaseViewModel
    {
        #region Constructors
        /// <summary>
        /// Both collections are created here so that bindings and the Clear call at the start of a
        /// search never meet a null list.
        /// </summary>
        public ITAdmOverlapSearchViewModel(Page page) : base(page)
        {
            IsBusyMessage = string.Empty;
            Title = Idiomas.TitMenuITAdmin;
            OpcionesITAdmin = new ObservableCollection<SistemaPrefijoEnt>();
            ListaOverlaps = new ObservableCollection<OverlapEnt>();
        }
        #endregion

        #region Attributes

        /// <summary>
        /// Page size and page step are equal, so consecutive pages neither overlap nor leave gaps.
        /// </summary>
        private const int TakeItemsCount = 10;
        private const int SkipItemsStep = 10;
        /// <summary>
        /// Option that was selected when the screen last appeared; the SelectedOpciones setter
        /// compares new selections against it to decide whether to navigate.
        /// </summary>
        private SistemaPrefijoEnt auxOpcion;
        /// <summary>
        /// Offset of the next page to read from ListaOverlaps; reset to zero on each search and
        /// advanced by SkipItemsStep after every page.
        /// </summary>
        private int skipLista;
        /// <summary>
        /// Written by GenerateSpreadsheet and read by ExportCommandExecute after the export has
        /// been awaited.
        /// </summary>
        private bool successExport;
        private SistemaPrefijoEnt selectedOpciones;
        private ObservableCollection<SistemaPrefijoEnt> opcionesITAdmin;
        /// <summary>
        /// Created inline so that OnAppearing can insert the "all" entry even when the server
        /// returns no project list.
        /// </summary>
        private ObservableCollection<ProyectoEnt> proyectos = new ObservableCollection<ProyectoEnt>();
        private ProyectoEnt selectedProyecto;
        private ObservableCollection<OverlapEnt> listaOverlaps;
        private LoadOnDemandCollection<OverlapEnt> listaOverlapsOnDemand;
        private string txtHoleId;
        private string cant;
        /// <summary>
        /// Text typed into the project picker; when it is empty, a search falls back to the "all"
        /// entry.
        /// </summary>
        private string textProyecto = string.Empty;

        #endregion

        #region Properties

        public SistemaPrefijoEnt SelectedOpciones
        {
            get => selectedOpciones;
            set
            {
                SetProperty(ref selectedOpciones, value);
                // Navigation needs auxOpcion to be set and a different option id. On the first
                // appearance auxOpcion is still null, so the default selection made in OnAppearing
                // does not trigger it.
                if (SelectedOpciones != null && auxOpcion != null
                && auxOpcion != SelectedOpciones
                && auxOpcion.iIdSistemaPrefijo != SelectedOpciones.iIdSistemaPrefijo)
                {
                    NavigateTo.ToITAdminPage(page, SelectedOpciones);
                }
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> OpcionesITAdmin
        {
            get => opcionesITAdmin;
            set => SetProperty(ref opcionesITAdmin, value);
        }

        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get => proyectos;
            set => SetProperty(ref proyectos, value);
        }

        public ProyectoEnt SelectedProyecto
        {
            get => selectedProyecto;
            set => SetProperty(ref selectedProyecto, value);
        }

        public ObservableCollection<OverlapEnt> ListaOverlaps
        {
            get => listaOverlaps;
            set => SetProperty(ref listaOverlaps, value);
        }

        public LoadOnDemandCollection<OverlapEnt> ListaOverlapsOnDemand
        {
            get => listaOverlapsOnDemand;
            set => SetProperty(ref listaOverlapsOnDemand, value);
        }

        public string TxtHoleId
        {
            get => txtHoleId;
            set => SetProperty(ref txtHoleId, value);
        }

        /// <summary>
        /// Setting the count also refreshes TitRegistrosEncontrados, which embeds it.
        /// </summary>
        public string Cant
        {
            get => cant;
            set { SetProperty(ref cant, value); OnPropertyChanged(nameof(TitRegistrosEncontrados)); }
        }

        public string TextProyecto
        {
            get
            {
                return textProyecto;
            }
            set
            {
                SetProperty(ref textProyecto, value);
            }
        }

        public string TitOpciones => $"{Idiomas.TitOpciones}: ";

        public string TitProyecto => $"{Idiomas.TitProyecto}: ";

        public string MsgInitPickerAll => $"{Idiomas.MsgInitPickerAll}";

        public string TitHoleId => $"{Idiomas.TitHoleId}";

        public string TitRegistrosEncontrados => $"{Idiomas.TitRegistrosEncontrados}: {Cant}";

        public string TitResultadoDeBusqueda => $"{Idiomas.TitResultadoDeBusqueda}: ";

        public string TitTipo => Idiomas.TitTipo;

        public string TitTabla => Idiomas.TitTabla;

        public string TitSampleId => Idiomas.TitSampleId;

        public string TitDesde => Idiomas.TitDesde;

        public string TitHasta => Idiomas.TitHasta;

        public string TitMensaje => Idiomas.TitMensaje;

        public string TitFecha => Idiomas.TitFecha;

        /// <summary>
        /// True only when the current language code is "ES", compared without regard to case.
        /// </summary>
        public bool isVisibleFechaLocal => Variables.currentLanguageAv.ToUpper().Equals("ES");
        #endregion

        /// <summary>
        /// Loads picker data once per visit to this screen; it returns early when
        /// Variables.CurrentPage already names this view model, and when offline it only clears the
        /// busy flag.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            if (Variables.CurrentPage == "ITAdmOverlapSearchViewModel") //Si es la misma pantalla, no se actualiza
            { return; }
            Variables.CurrentPage = "ITAdmOverlapSearchViewModel";

            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    ProcessAllDataServer processDataServer = new ProcessAllDataServer();

                    string proyectoSel = null;
                    List<SistemaPrefijoEnt> opcionList = new List<SistemaPrefijoEnt>();
                    opcionList = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 89, "es-PE");
                    // Keeps only active options that belong to entity 89, the same entity
                    // requested from the server.
                    OpcionesITAdmin = opcionList.Where(x => x.iIdSistemaEntidad == 89L && x.bActivo == true).ToObservableCollection();
                    if (SelectedOpciones != null)
                        SelectedOpciones = null;
                    // Clearing first means the selection is always assigned afresh, and it goes
                    // through the setter's navigation check. The id 2725 is matched as it stands;
                    // when it is absent FirstOrDefault yields null.
                    SelectedOpciones = opcionesITAdmin.Where(x => x.iIdSistemaPrefijo == 2725).FirstOrDefault();
                    // Recording the default after assigning it keeps that assignment from causing
                    // navigation, and makes it the reference for later user choices.
                    auxOpcion = SelectedOpciones;

                    //CODIGO PARA OBTENER PROYECTOS
                    List<ProyectoEnt> lProyecto = await processDataServer.GetAllProyecto(Variables.CurrentSede);
                    if (lProyecto != null)
                        Proyectos = lProyecto.Where(x => x.bActivo == true).OrderBy(x => x.vDescripcion).ToObservableCollection();
                    // The "all" entry is inserted at index 0 with no vAbreviatura, so choosing it
                    // sends a null project filter to the search. When lProyecto is null it goes
                    // into the collection proyectos starts with.
                    proyectos.Insert(0, new ProyectoEnt { vDescripcion = Idiomas.MsgInitPickerAll, bActivo = true });
                    // A project chosen before this reload is looked up again by description in the
                    // rebuilt list, since the old object does not belong to the new collection.
                    if (selectedProyecto != null)
                    {
                        proyectoSel = selectedProyecto.vDescripcion;
                        // Clearing the backing field directly, without notification, makes the
                        // property assignment below start from null.
                        selectedProyecto = null;
                        SelectedProyecto = proyectos.Where(x => x.vDescripcion.Equals(proyectoSel)).FirstOrDefault();
                    }
                    else
                    {
                        // With no earlier choice, the default is the "all" entry inserted above.
                        SelectedProyecto = proyectos.Where(x => x.bActivo == true && x.vDescripcion.Equals(Idiomas.MsgInitPickerAll)).FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Runs one search at a time: while IsBusy is set a second call returns at once. When
        /// offline nothing is fetched, but the count is still refreshed from the current list.
        /// </summary>
        public async Task SearchCommandExecute()
        {
            if (IsBusy)
                return;

            try
            {
                IsBusyMessage = Idiomas.MsgConsultandoDatosServidor;
                IsBusy = true;
                if (Variables.OnLine)
                {
                    // Paging restarts from the first item because the list is rebuilt below.
                    skipLista = 0;
                    ListaOverlaps.Clear();
                    ProcessAllDataServer processDataServer = new ProcessAllDataServer();
                    List<OverlapEnt> list = new List<OverlapEnt>();

                    string proyectoSel = null;
                    // An empty picker text means the user cleared the project, so the selection is
                    // reset to "all" even if an object was still selected.
                    if (string.IsNullOrEmpty(textProyecto))  //En caso el campo esté vacío le aplicamos por defecto el valor ALL
                    {
                        SelectedProyecto = proyectos.Where(x => x.bActivo == true && x.vDescripcion.Equals(Idiomas.MsgInitPickerAll)).FirstOrDefault();
                    }
                    // The "all" entry has no abbreviation, so it, like a null selection, leaves
                    // proyectoSel null.
                    if (SelectedProyecto != null)
                    {
                        proyectoSel = SelectedProyecto.vAbreviatura;
                    }

                    list = await processDataServer.GetAllOverlapsSearchList(Variables.CurrentSede, Variables.CurrentSede.vAbreviatura, proyectoSel, TxtHoleId, "es-PE");

                    // When the server returns null, ListaOverlaps stays the collection cleared
                    // above, so the count becomes 0.
                    if (list != null)
                    {
                        ListaOverlaps = list.ToObservableCollection();
                    }

                    // Each on-demand request waits 500 ms, takes the next TakeItemsCount items
                    // from ListaOverlaps and advances skipLista. With 25 results, the initial load
                    // below gives items 0 to 9, the first request 10 to 19, the second 20 to 24
                    // and any later request nothing.
                    ListaOverlapsOnDemand = new LoadOnDemandCollection<OverlapEnt>((CancelationToken) =>
                    {
                        Task.Delay(500, CancelationToken).Wait();
                        var result = GetItemsOverlaps(skipLista, TakeItemsCount);
                        skipLista += SkipItemsStep;
                        return result;
                    });

                    //Initial load of items (UI thread blocking)
                    foreach (var item in GetItemsOverlaps(skipLista, TakeItemsCount))
                    {
                        // The first page is added directly on the calling thread, so the grid has
                        // items before any on-demand request.
                        ListaOverlapsOnDemand.Add(item);
                    }
                    // Moves the offset past the first page so the first on-demand request begins
                    // at item 10.
                    skipLista += SkipItemsStep;
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
                // Runs even after an error, so the count always matches the list the grid and
                // export read.
                if (ListaOverlaps != null)
                { Cant = ListaOverlaps.Count.ToString(); }
            }
        }

        /// <summary>
        /// Guarded by IsBusyPopUp instead of IsBusy, so an export can start while no search is
        /// running. An empty or missing list stops with a validation alert before any file is
        /// built.
        /// </summary>
        public async Task ExportCommandExecute()
        {
            if (IsBusyPopUp)
                return;

            try
            {
                IsBusyPopUp = true;

                if (ListaOverlaps == null) //En caso no tenga registros se da un alert
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);
                    return;
                }
                if (ListaOverlaps.Count < 1) //En caso no tenga registros se da un alert
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);
                    return;
                }

                // Reset so that a result left over from an earlier export can never show the
                // success alert.
                successExport = false;
                // The export is awaited, so successExport holds the file viewer's result. Failures
                // are reported by GenerateSpreadsheet itself.
                await GenerateSpreadsheet(this);

                // On failure nothing is shown here, since GenerateSpreadsheet has already
                // displayed its own error alert.
                if (successExport)
                {
                    //Mostramos el mensaje de exportación OK
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgExportarOk, Idiomas.MsgOk);
                }
            }
            catch (Exception ex)
            {
                //Mostramos el mensaje de error
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusyPopUp = false;
            }
        }

        /// <summary>
        /// Builds the workbook from ListaOverlaps and opens it through the platform file viewer.
        /// Any exception, or a false result from the viewer, becomes success = false, which is
        /// stored in successExport and reported with a generic error alert, so callers see no
        /// exception from this step.
        /// </summary>
        private async Task GenerateSpreadsheet(object obj)
        {
            bool success = false;

            try
            {
                // Name is RptOverlaps_ followed by year, then two-digit month and day, an
                // underscore, two-digit hour, minute and second, and the ".xlsx" extension
                // supplied as the last argument.
                string filename = string.Format(@"RptOverlaps_{0}{1}{2}_{3}{4}{5}{6}",
                    DateTime.Now.Year, DateTime.Now.Month.ToString("00"), DateTime.Now.Day.ToString("00"),
                    DateTime.Now.Hour.ToString("00"), DateTime.Now.Minute.ToString("00"), DateTime.Now.Second.ToString("00"), ".xlsx");

                // The worksheet and workbook exporters are disposed before the stream is given to
                // the viewer, so the workbook is completed first.
                using (MemoryStream stream = new MemoryStream())
                {
                    using (IWorkbookExporter spreadExporter = SpreadExporter.CreateWorkbookExporter(SpreadDocumentFormat.Xlsx, stream))
                    {
                        using (IWorksheetExporter worksheetExporter = spreadExporter.CreateWorksheetExporter($"{Idiomas.TitHoja}1"))
                        {
                            ExportColumnWidths(worksheetExporter);
                            ExportDocumentHeaderRow(worksheetExporter);
                            ExportData(worksheetExporter);
                        }
                    }

                    // The viewer is resolved through the Xamarin.Forms DependencyService, so each
                    // platform supplies its own IFileViewerService.
                    IFileViewerService fileViewerService = DependencyService.Get<IFileViewerService>();
                    success = await fileViewerService.View(stream, filename);
                }
            }
            catch (Exception)
            {
                // Any failure while building or viewing the file is folded into the same false
                // result as a viewer refusal.
                success = false;
            }
            finally
            {
                this.successExport = success;
            }

            if (!success)
            {
                //Mostramos el mensaje de error
                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Each width starts at its header's length and grows to the longest trimmed value in its
        /// column. For example, a header of 7 characters with values "DH-01 " and "DDH-0123" yields
        /// 8. The columns are created in the same order as the cells in ExportDocumentHeaderRow and
        /// ExportData, and that order must stay in step across all three.
        /// </summary>
        private void ExportColumnWidths(IWorksheetExporter worksheetExporter)
        {
            //Calculamos automáticamente el width de cada columna en base al tamaño de la cadena más larga. 
            int holeIdWidth = Idiomas.TitHoleId.Length;
            int typeWidth = Idiomas.TitTipo.Length;
            int tableWidth = Idiomas.TitTabla.Length;
            int sampleIdWidth = Idiomas.TitSampleId.Length;
            int fromWidth = Idiomas.TitDesde.Length;
            int toWidth = Idiomas.TitHasta.Length;
            int messageWidth = Idiomas.TitMensaje.Length;
            int dateWidth = Idiomas.TitFecha.Length;
            // vHoleId, vType, vTable and vMessage are dereferenced directly, so a null in any of
            // them throws; GenerateSpreadsheet catches that and reports the generic error.
            foreach (OverlapEnt overlap in ListaOverlaps)
            {
                holeIdWidth = Math.Max(holeIdWidth, overlap.vHoleId.Trim().Length);
                typeWidth = Math.Max(typeWidth, overlap.vType.Trim().Length);
                tableWidth = Math.Max(tableWidth, overlap.vTable.Trim().Length);
                // A null sample id counts as length 0, matching the empty string ExportData writes
                // for it.
                sampleIdWidth = Math.Max(sampleIdWidth, (overlap.vSampleID == null ? 0 : overlap.vSampleID.Trim().Length));
                fromWidth = Math.Max(fromWidth, overlap.fFrom.ToString().Trim().Length);
                toWidth = Math.Max(toWidth, overlap.fTo.ToString().Trim().Length);
                messageWidth = Math.Max(messageWidth, overlap.vMessage.ToString().Trim().Length);
                // The date is measured in the same format ExportData writes, so the column fits
                // the text actually exported.
                dateWidth = Math.Max(dateWidth, overlap.dDate.ToString(Idiomas.FormatoFecha).Length);
            }
            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(holeIdWidth);
            }
            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(typeWidth);
            }
            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(tableWidth);
            }
            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(sampleIdWidth);
            }
            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(fromWidth);
            }
            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(toWidth);
            }
            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(messageWidth);
            }
            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(dateWidth);
            }
        }

        /// <summary>
        /// Writes a single header row in gray bold 12-point Arial, in the same column order that
        /// ExportData uses.
        /// </summary>
        private static void ExportDocumentHeaderRow(IWorksheetExporter worksheetExporter)
        {
            using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
            {
                SpreadCellFormat headerCellFormat = new SpreadCellFormat()
                {
                    Fill = SpreadPatternFill.CreateSolidFill(new SpreadColor(220, 220, 220)),
                    IsBold = true,
                    FontSize = 12,
                    FontFamily = new SpreadThemableFontFamily("Arial")
                };
                // Copies the header style and adds right alignment; only the date header uses it.
                SpreadCellFormat lastCellFormat = new SpreadCellFormat()
                {
                    Fill = headerCellFormat.Fill,
                    IsBold = headerCellFormat.IsBold,
                    FontSize = headerCellFormat.FontSize,
                    FontFamily = headerCellFormat.FontFamily,
                    HorizontalAlignment = SpreadHorizontalAlignment.Right
                };

                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitHoleId);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitTipo);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitTabla);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitSampleId);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitDesde);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitHasta);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitMensaje);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitFecha);
                    cellExporter.SetFormat(lastCellFormat);
                }
            }
        }

        /// <summary>
        /// Writes one unformatted row per overlap, in the same column order as the header row.
        /// </summary>
        private void ExportData(IWorksheetExporter worksheetExporter)
        {
            foreach (OverlapEnt overlap in ListaOverlaps)
            {
                using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
                {
                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(overlap.vHoleId);
                    }
                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(overlap.vType);
                    }
                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(overlap.vTable);
                    }
                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        // A null sample id is written as an empty cell.
                        cellExporter.SetValue(overlap.vSampleID != null ? overlap.vSampleID : string.Empty);
                    }
                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(overlap.fFrom);
                    }
                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(overlap.fTo);
                    }
                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(overlap.vMessage);
                    }
                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        // The date goes in as text in Idiomas.FormatoFecha, not as a spreadsheet
                        // date value.
                        cellExporter.SetValue(overlap.dDate.ToString(Idiomas.FormatoFecha));
                    }
                }
            }
        }

        /// <summary>
        /// The parameters shadow the fields of the same names, so the offset is the value passed in
        /// at call time. The query is deferred and reads ListaOverlaps only when the caller
        /// enumerates it; an offset past the end yields an empty sequence.
        /// </summary>
        private IEnumerable<OverlapEnt> GetItemsOverlaps(int skipLista, int takeItemsCount)
        {
            return ListaOverlaps.Skip(skipLista).Take(takeItemsCount);
        }
    }
}
