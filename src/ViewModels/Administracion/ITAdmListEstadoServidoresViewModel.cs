/*
 * Drives an IT administration screen that checks database connectivity for each site and lets the
 * user export the results. OnAppearing loads the picker's administrator options, and changing that
 * selection navigates to another admin page. SearchCommandExecute runs a connection test per site
 * and fills ListaEstadoServidor. It then exposes that list in pages of ten through a
 * load-on-demand collection, whose loader shares the skipLista offset with the first page load.
 * ListaEstadoServidor is also the only source for the record count and for the xlsx file built by
 * ExportCommandExecute and GenerateSpreadsheet.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Services;
using DrameVia.ViewModels.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Documents.SpreadsheetStreaming;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Administracion
{
    /// <summary>
    /// Page view model for the server status list, which reports errors to the user through the
    /// page passed to the constructor.
    /// </summary>
    public class ITAdmListEstadoServidoresViewModel : BaseViewModel
    {
        #region Variables
        //Opcion seleccionada en el picker
        private SistemaPrefijoEnt auxOpcion;

        //Variables para el Ondemand
        private const int TakeItemsCount = 10;
        /// <summary>
        /// Equal to TakeItemsCount, so each later page starts exactly where the previous one ended:
        /// the first load takes records 0 to 9 and moves skipLista to 10, and the next demand takes
        /// 10 to 19.
        /// </summary>
        private const int SkipItemsStep = 10;
        /// <summary>
        /// Offset of the next record to hand to ListaEstadoServidorOndemand; it is reset on each
        /// search and advanced both by the first load and by the on-demand loader closure.
        /// </summary>
        private int skipLista = 0;
        /// <summary>
        /// Written in GenerateSpreadsheet's finally block and read by ExportCommandExecute, so it
        /// carries the export result back across the awaited call.
        /// </summary>
        private bool successExport = false;
        #endregion
        #region Propiedades
        //Opcion seleccionada en el picker
        private SistemaPrefijoEnt selectedOpciones;
        public SistemaPrefijoEnt SelectedOpciones
        {
            get
            {
                return selectedOpciones;
            }
            set
            {
                SetProperty(ref selectedOpciones, value);

                // Navigates only when the new option differs from auxOpcion by reference and by
                // iIdSistemaPrefijo. A null selection or an unset auxOpcion never navigates, and
                // neither does reloading the same option as a new object.
                if (SelectedOpciones != null && auxOpcion != null && auxOpcion != SelectedOpciones && auxOpcion.iIdSistemaPrefijo != SelectedOpciones.iIdSistemaPrefijo)
                {
                    NavigateTo.ToITAdminPage(page, SelectedOpciones);
                }
            }
        }

        //Lista de Opciones del IT Administrador
        private ObservableCollection<SistemaPrefijoEnt> opcionesITAdmin;
        public ObservableCollection<SistemaPrefijoEnt> OpcionesITAdmin
        {
            get
            {
                return opcionesITAdmin;
            }
            set
            {
                SetProperty(ref opcionesITAdmin, value);
            }
        }

        //Lista de Sedes
        private List<SedeEnt> sedes;
        public List<SedeEnt> Sedes
        {
            get
            {
                return sedes;
            }
            set
            {
                SetProperty(ref sedes, value);
            }
        }

        //Lista de Estado Servidor
        private ObservableCollection<EstadoServidorEnt> listaEstadoServidor;
        public ObservableCollection<EstadoServidorEnt> ListaEstadoServidor
        {
            get
            {
                return listaEstadoServidor;
            }
            set
            {
                SetProperty(ref listaEstadoServidor, value);
            }
        }

        //Lista ondemand de Estado Servidor
        private ObservableCollection<EstadoServidorEnt> listaEstadoServidorOndemand;
        public ObservableCollection<EstadoServidorEnt> ListaEstadoServidorOndemand
        {
            get
            {
                return listaEstadoServidorOndemand;
            }
            set
            {
                SetProperty(ref listaEstadoServidorOndemand, value);
            }
        }

        //Cantidad de registros
        private string cant;
        public string Cant
        {
            get
            {
                return cant;
            }
            set
            {
                SetProperty(ref cant, value);
                // TitRegistrosEncontrados is computed from Cant, so the bound label needs its own
                // change notification whenever the count changes.
                OnPropertyChanged(nameof(TitRegistrosEncontrados));
            }
        }
        #endregion
        #region Constructores
        /// <summary>
        /// The backing field is set directly, so the status list exists before the first search and
        /// the Clear and Count calls never find it null.
        /// </summary>
        public ITAdmListEstadoServidoresViewModel(Page page) : base(page)
        {
            IsBusyMessage = string.Empty;
            Title = Idiomas.TitMenuITAdmin;

            OpcionesITAdmin = new ObservableCollection<SistemaPrefijoEnt>();
            listaEstadoServidor = new ObservableCollection<EstadoServidorEnt>();
        }
        #endregion
        /// <summary>
        /// Loads the option list and preselects this page's own option; being async void,
        /// exceptions are handled here and shown in an alert.
        /// </summary>
        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            #region Controlando el doble llamado de este método
            // When Variables.CurrentPage already names this view model, the load is skipped, so a
            // repeated appearing event does not fetch the options or reset the selection again.
            if (Variables.CurrentPage == "ITAdmListEstadoServidoresViewModel")
            {
                return;
            }
            Variables.CurrentPage = "ITAdmListEstadoServidoresViewModel";
            #endregion
            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    //Obteniendo la lista de opciones del IT Administrador
                    var ProcessDataServer = new ProcessAllDataServer();
                    var listaMenu = new List<SistemaPrefijoEnt>();
                    // The result is filtered again to entity 89 and active options, so inactive or
                    // unrelated entries never reach the picker.
                    listaMenu = await ProcessDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 89, "es-PE");
                    OpcionesITAdmin = listaMenu.Where(x => x.iIdSistemaEntidad == 89 && x.bActivo == true).ToObservableCollection();

                    //Seleccionando la opción anterior del menú
                    if (SelectedOpciones != null)
                    {
                        // Clearing the selection first makes the next assignment a change from
                        // null, and the null value itself fails the navigation check in the
                        // setter.
                        SelectedOpciones = null;
                    }
                    // FirstOrDefault gives null when option 2723 is not in the list; auxOpcion
                    // then stays null and no picker change navigates until the page loads again.
                    SelectedOpciones = OpcionesITAdmin.Where(x => x.iIdSistemaPrefijo == 2723).FirstOrDefault();
                    // Remembers the page's own option so that only a later, different choice
                    // triggers navigation.
                    auxOpcion = SelectedOpciones;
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
        #region Comandos
        /// <summary>
        /// Rebuilds the status list from scratch; a second call while a search is still running
        /// returns at once because IsBusy is set.
        /// </summary>
        public async Task SearchCommandExecute()
        {
            if (IsBusy)
            {
                return;
            }

            try
            {
                IsBusyMessage = Idiomas.MsgConsultandoDatosServidor;
                IsBusy = true;

                if (Variables.OnLine)
                {
                    //Leemos el estado de las bases de datos en todas las sedes
                    var dataLoader = new DataLoader();
                    var processDataServer = new ProcessAllDataServer();
                    // Paging restarts from the first record because the list is about to be
                    // rebuilt.
                    skipLista = 0;

                    Sedes = dataLoader.LoadXmlSedes();

                    EstadoServidorEnt registroEstadoServidor = null;
                    if(Sedes != null)
                    {
                        // Previous results are cleared only when the site list loaded; if it is
                        // null, the old records stay and are paged again below.
                        ListaEstadoServidor.Clear();

                        foreach (var sede in Sedes)
                        {
                            //BD Origen - PELBEFEN
                            IsBusyMessage = $"{Idiomas.MsgVerificandoConexionSede}: {sede.vAbreviatura}";
                            // Sites are tested one after another, and each test updates the busy
                            // message; a null result adds no record for that site.
                            registroEstadoServidor = await processDataServer.GetTestConnection(sede);

                            if (registroEstadoServidor != null)
                            {
                                registroEstadoServidor.vSede = sede.vAbreviatura;
                                ListaEstadoServidor.Add(registroEstadoServidor);
                            }

                            // A second check runs only for sites with a non-empty
                            // vCadenaSeguridad, so each site adds zero to two records; three sites
                            // with two such strings give at most five.
                            if (!string.IsNullOrEmpty(sede.vCadenaSeguridad))
                            {
                                //BD Destino - Seguridad
                                registroEstadoServidor = await processDataServer.GetTestConnectionSeguridad(sede);

                                if (registroEstadoServidor != null)
                                {
                                    registroEstadoServidor.vSede = sede.vAbreviatura;
                                    ListaEstadoServidor.Add(registroEstadoServidor);
                                }
                            }
                        }
                    }
                    
                    // The loader runs whenever the list asks for more items. It blocks for 500 ms
                    // on a delay tied to the cancellation token, then returns the next slice and
                    // advances skipLista by ten.
                    ListaEstadoServidorOndemand = new LoadOnDemandCollection<EstadoServidorEnt>(CancelationToken =>
                    {                        
                        var task = Task.Delay(500, CancelationToken);
                        task.Wait();

                        var resultEL = GetItemsEstadoServidor(skipLista, SkipItemsStep);
                        skipLista += SkipItemsStep;
                        return resultEL;
                    });

                    // The first page is added directly rather than through the loader. With 23
                    // records it takes 0 to 9, then demands return 10 to 19 and 20 to 22, and any
                    // further demand returns nothing.
                    var itemsListaEstadoServidor = GetItemsEstadoServidor(skipLista, TakeItemsCount);
                    foreach (var item in itemsListaEstadoServidor)
                    {
                        ListaEstadoServidorOndemand.Add(item);
                    }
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
                // Runs even after an error, so the count shows however many records were added
                // before a failing test stopped the loop.
                Cant = ListaEstadoServidor.Count.ToString();
            }
        }
        /// <summary>
        /// Validates that there are records, then builds and opens the spreadsheet; IsBusyPopUp
        /// blocks a second export while one is running.
        /// </summary>
        public async Task ExportCommandExecute()
        {
            if (IsBusyPopUp)
            {
                return;
            }

            IsBusyPopUp = true;

            try
            {
                if (Variables.OnLine)
                {
                    // A null list and an empty list both end with the same validation message and
                    // no file.
                    if (ListaEstadoServidor == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);

                        return;
                    }

                    if (ListaEstadoServidor.Count < 1)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);
                        return;
                    }

                    successExport = false;

                    // The export is awaited, so successExport holds the file viewer's result when
                    // read.
                    await GenerateSpreadsheet(this);

                    // Only the success alert is shown here; GenerateSpreadsheet has already shown
                    // the error alert when the file could not be produced or opened.
                    if (successExport)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgExportarOk, Idiomas.MsgOk);
                    }
                }
            }
            catch (Exception ex)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusyPopUp = false;
            }
        }
        #endregion
        #region Métodos
        private async Task GenerateSpreadsheet(object obj)
        {
            var success = false;
            // Builds a timestamped name from separate DateTime.Now reads with two-digit padding,
            // so 9:05:07 becomes the suffix _090507 before the extension.
            var fileName = $@"RptEstadoServidores_{DateTime.Now.Year}{DateTime.Now.Month.ToString("00")}{DateTime.Now.Day.ToString("00")}_{DateTime.Now.Hour.ToString("00")}{DateTime.Now.Minute.ToString("00")}{DateTime.Now.Second.ToString("00")}.xlsx";

            try
            {
                using (var stream = new MemoryStream())
                {
                    using (var workbookExporter = SpreadExporter.CreateWorkbookExporter(SpreadDocumentFormat.Xlsx, stream))
                    {
                        //Workbook and a Worksheet have to be initialized so that we can start working with exporters.
                        using (var worksheetExporter = workbookExporter.CreateWorksheetExporter($"{Idiomas.TitHoja}1"))
                        {
                            // Column widths are written before any row, then the header row, then
                            // one row per record, matching the four-column layout.
                            ExportColumnWidths(worksheetExporter);
                            ExportDocumentHeaderRow(worksheetExporter);
                            ExportData(worksheetExporter);
                        }
                    }

                    // Called after the exporter using blocks have closed, so the workbook has been
                    // fully written into the stream; the stream itself stays open until the viewer
                    // returns.
                    success = await DependencyService.Get<IFileViewerService>().View(stream, fileName);
                }
            }
            catch (Exception)
            {
                // Any exception becomes a plain failure, and the user sees the generic error
                // message rather than the exception text.
                success = false;
            }
            finally
            {
                successExport = success;
            }

            if (!success)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Each column is as wide as the longest of its header title and its trimmed values. A
        /// 4-character header with values of 3 and 8 characters gives width 8; the cells themselves
        /// are written untrimmed.
        /// </summary>
        private void ExportColumnWidths(IWorksheetExporter worksheetExporter)
        {
            var maxLenSede = Idiomas.TitSede.Length;
            var maxLenServidor = Idiomas.TitServidor.Length;
            var maxLenBaseDatos = Idiomas.TitBaseDatos.Length;
            var maxLenEstado = Idiomas.TitEstado.Length;

            foreach (var registro in ListaEstadoServidor)
            {
                maxLenSede = Math.Max(maxLenSede, registro.vSede.Trim().Length);
                maxLenServidor = Math.Max(maxLenServidor, registro.vServidor.Trim().Length);
                maxLenBaseDatos = Math.Max(maxLenBaseDatos, registro.vBaseDatos.Trim().Length);
                maxLenEstado = Math.Max(maxLenEstado, registro.vDescripcionEstado.Trim().Length);
            }

            using (var columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(maxLenSede);
            }

            using (var columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(maxLenServidor);
            }

            using (var columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(maxLenBaseDatos);
            }

            using (var columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(maxLenEstado);
            }
        }

        /// <summary>
        /// Writes the single header row with bold Arial 12 on a light grey fill, in the same column
        /// order as ExportColumnWidths.
        /// </summary>
        private static void ExportDocumentHeaderRow(IWorksheetExporter worksheetExporter)
        {
            using (var rowExporter = worksheetExporter.CreateRowExporter())
            {
                //1. Cell format objects used for the header cells.
                var headerFormat = new SpreadCellFormat
                {
                    Fill = SpreadPatternFill.CreateSolidFill(new SpreadColor(220, 220, 220)),
                    IsBold = true,
                    FontSize = 12,
                    FontFamily = new SpreadThemableFontFamily("Arial")
                };

                var headerFormat2 = new SpreadCellFormat
                {
                    Fill = headerFormat.Fill,
                    IsBold = headerFormat.IsBold,
                    FontSize = headerFormat.FontSize,
                    FontFamily = headerFormat.FontFamily,
                    HorizontalAlignment = SpreadHorizontalAlignment.Right
                };

                //2. Create the header row cells - one value cell for each column in our data model.
                using (var cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitSede);
                    cellExporter.SetFormat(headerFormat);
                }

                using (var cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitServidor);
                    cellExporter.SetFormat(headerFormat);
                }

                using (var cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitBaseDatos);
                    cellExporter.SetFormat(headerFormat);
                }

                using (var cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitEstado);
                    cellExporter.SetFormat(headerFormat);
                }
            }
        }

        /// <summary>
        /// Writes one unformatted row per record, with sede, server, database and status
        /// description in header order.
        /// </summary>
        private void ExportData(IWorksheetExporter worksheetExporter)
        {
            foreach (var registroEstadoServidor in ListaEstadoServidor)
            {
                using (var rowExporter = worksheetExporter.CreateRowExporter())
                {
                    using (var cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(registroEstadoServidor.vSede);
                    }

                    using (var cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(registroEstadoServidor.vServidor);
                    }

                    using (var cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(registroEstadoServidor.vBaseDatos);
                    }

                    using (var cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(registroEstadoServidor.vDescripcionEstado);
                    }
                }
            }
        }

        /// <summary>
        /// Skip and Take run lazily over ListaEstadoServidor, so an offset past the end simply
        /// yields no items.
        /// </summary>
        private IEnumerable<EstadoServidorEnt> GetItemsEstadoServidor(int skipLista, int takeItemsCount)
        {
            return ListaEstadoServidor.Skip(skipLista).Take(takeItemsCount);
        }
        #endregion
        #region Titulos
        /// <summary>
        /// Label text ending in a colon and space, ready for a value after it.
        /// </summary>
        public string TitOpciones
        {
            get
            {
                return $"{Idiomas.TitOpciones}: ";
            }
        }
        /// <summary>
        /// Combines the localized label with Cant, and refreshes through the notification raised in
        /// the Cant setter.
        /// </summary>
        public string TitRegistrosEncontrados
        {
            get
            {
                return $"{Idiomas.TitRegistrosEncontrados}: {Cant}";
            }
        }
        public string TitResultadoDeBusqueda
        {
            get
            {
                return $"{ Idiomas.TitResultadoDeBusqueda}: ";
            }
        }
        public string TitServidor
        {
            get
            {
                return Idiomas.TitServidor;
            }
        }
        public string TitBaseDatos
        {
            get
            {
                return Idiomas.TitBaseDatos;
            }
        }
        public string TitEstado
        {
            get
            {
                return Idiomas.TitEstado;
            }
        }
        #endregion
    }
}
