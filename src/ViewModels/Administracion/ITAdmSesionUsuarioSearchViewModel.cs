/*
 * Backs a screen that searches user sessions by date range, session type and user, shows the
 * results page by page and exports them to an xlsx workbook. On its first appearance the screen
 * loads three pickers from the server: the admin option list, the session types and the active
 * users, and the last two get an "all" entry at the top. A search reads those pickers. It stores
 * the full result in ListSistemaUsuarioSesion, and a load-on-demand collection then slices that
 * list using the shared skipLista offset. Export reads the same list, writes the workbook to
 * memory and hands it to the platform file viewer. The search needs TipoSesionUsuario and
 * listaUsuarios, so OnAppearing must have filled them first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.Seguridad;
using DrameVia.Services;
using DrameVia.ViewModels.Base;
using Telerik.Documents.SpreadsheetStreaming;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataVisualization;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Administracion
{
    public class ITAdmSesionUsuarioSearchViewModel : BaseViewModel
    {
        /// <summary>
        /// Page size for the on-demand list. The first batch and each later request take this many
        /// items, and each advances skipLista by the same amount.
        /// </summary>
        private const int TakeItemsCount = 10;
        private const int SkipItemsStep = 10;
        /// <summary>
        /// Offset of the next item in ListSistemaUsuarioSesion to hand to the on-demand collection.
        /// It is reset to 0 on each search. With 25 results, the first batch covers items 0 to 9
        /// and leaves this at 10; later requests return 10 to 19, then 20 to 24, then nothing.
        /// </summary>
        private int skipLista;

        /// <summary>
        /// Option that was selected when the pickers were loaded. The SelectedOpciones setter
        /// compares against it so that it navigates only when the user picks a different option. It
        /// is still null during the first assignment, so loading never triggers navigation.
        /// </summary>
        SistemaPrefijoEnt auxOpcion;

        #region Specific declarations
        public ICommand GenerateSpreadsheetCommand { get; private set; }
        public ICommand GoBackCommand { get; private set; }
        /// <summary>
        /// Set by GenerateSpreadsheetAsync from the file viewer's result. ExportCommandExecute
        /// reads it after awaiting the export to decide whether to show the success message.
        /// </summary>
        public bool successExport = false;
        #endregion

        public ITAdmSesionUsuarioSearchViewModel(Page page) : base(page)
        {
            this.IsBusyMessage = string.Empty;
            Title = Idiomas.TitMenuITAdmin;

            OpcionesITAdmin = new ObservableCollection<SistemaPrefijoEnt>();
            ListSistemaUsuarioSesion = new ObservableCollection<SistemaUsuarioSesionEnt>();
            
            DateTime dateStart = DateTime.Now;
            // Moves to the first day of the current month. On day 17, for example, it adds 1 - 17
            // = -16 days. The TextDateInit setter parses the string back, so StartTime holds only
            // what FormatoFecha keeps.
            dateStart = dateStart.AddDays((1 - DateTime.Now.Day));
            TextDateInit = dateStart.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);

            dateStart = DateTime.Now;            
            // The end date defaults to today, and the TextDateEnd setter parses it into EndTime in
            // the same way.
            TextDateEnd = dateStart.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);

            // The command goes through an async void wrapper, because Command takes a plain
            // delegate.
            GenerateSpreadsheetCommand = new Command(GenerateSpreadsheet);
            GoBackCommand = new Command(GoBack);
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // The pickers load only once while this screen stays the current page. Appearing
            // again, for example after a popup closes, returns here and keeps the lists and
            // selections as they are.
            if (Variables.CurrentPage == nameof(ITAdmSesionUsuarioSearchViewModel))
                return;

            Variables.CurrentPage = nameof(ITAdmSesionUsuarioSearchViewModel);
            IsBusy = true;
            try
            {
                // When offline, nothing is loaded, and the pickers keep whatever collections they
                // already had.
                if (Variables.OnLine == true)
                {
                    ProcessAllDataServer processDataServer = new ProcessAllDataServer();
                    long iIdSistemaPrefijo = 0;
                    string vUsuario = null;

                    #region 1.- CARGAR CBO OPCIONES
                    List<SistemaPrefijoEnt> lstPrefijo = new List<SistemaPrefijoEnt>();
                    lstPrefijo = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 89, "es-PE");

                    // Keeps only the active entries of entity 89, which is the same entity
                    // requested from the server.
                    OpcionesITAdmin = lstPrefijo.Where(x => x.iIdSistemaEntidad == 89
                                                        && x.bActivo == true).ToList().ToObservableCollection();

                    // Clearing first and then assigning makes the setter run twice. The null
                    // assignment never navigates. On a reload, auxOpcion holds the previous
                    // instance, but the new entry with the same id 2721 compares equal by id, so
                    // no navigation happens either.
                    if (SelectedOpciones != null)
                        SelectedOpciones = null;
                    SelectedOpciones = opcionesITAdmin.Where(x => x.iIdSistemaPrefijo == 2721).FirstOrDefault();

                    // Remembers the option as loaded; a later pick is compared against this.
                    auxOpcion = SelectedOpciones;
                    #endregion

                    #region 2.- CARGAR CBO TIPO SESION USUARIO
                    lstPrefijo = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 76, "es-PE");
                    // Keeps only the session types whose parent is 267. An "all" entry with id 0
                    // is then inserted at index 0, and the search turns that entry into no filter.
                    TipoSesionUsuario = lstPrefijo.Where(x => x.iIdSistemaPrefijoPadre == 267).ToList().ToObservableCollection();
                    TipoSesionUsuario.Insert(0, new SistemaPrefijoEnt() { vDescripcion = Idiomas.MsgInitPickerAll, iIdSistemaPrefijoPadre = 267, iIdSistemaPrefijo = 0 });

                    // The list now holds new instances, so the previous choice is found again by
                    // id. Assigning null first forces the picker to see a change. A previous "all"
                    // choice has id 0 and matches the inserted entry.
                    if (SelectedTipoSesionUsuario != null)
                    {
                        iIdSistemaPrefijo = SelectedTipoSesionUsuario.iIdSistemaPrefijo.GetValueOrDefault();
                        SelectedTipoSesionUsuario = null;
                        SelectedTipoSesionUsuario = TipoSesionUsuario.Where(x => x.iIdSistemaPrefijo == iIdSistemaPrefijo).FirstOrDefault();
                    }
                    else
                        SelectedTipoSesionUsuario = TipoSesionUsuario.Where(x => x.iIdSistemaPrefijoPadre == 267 && x.vDescripcion.Equals(Idiomas.MsgInitPickerAll)).FirstOrDefault();

                    #endregion

                    #region 3.- CARGAR CBO LISTA USUARIOS
                    List<SistemaUsuarioEnt> lstUsuarios = new List<SistemaUsuarioEnt>();
                    lstUsuarios = await processDataServer.GetAllSistemaUsuarioPELBEFEN(Variables.CurrentSede, null, "es-PE");
                    // Keeps only active users; the "all" entry inserted next is also marked
                    // active, so the default lookup below finds it.
                    ListaUsuarios = lstUsuarios.Where(x => x.bActivo == true).ToList().ToObservableCollection();

                    //Agregar Opcion Todos al Comienzo del Combo
                    listaUsuarios.Insert(0, new SistemaUsuarioEnt() { vUsuario = Idiomas.MsgInitPickerAll, bActivo = true });

                    // The previous user is found again by name in the new list. If that user is
                    // missing now, FirstOrDefault leaves the selection null.
                    if (SelectedUsuario != null)
                    {
                        vUsuario = SelectedUsuario.vUsuario;
                        SelectedUsuario = null;
                        SelectedUsuario = listaUsuarios.Where(x => x.vUsuario.Equals(vUsuario)).FirstOrDefault();
                    }
                    else
                        SelectedUsuario = listaUsuarios.Where(x => x.bActivo == true && x.vUsuario.Equals(Idiomas.MsgInitPickerAll)).FirstOrDefault();

                    #endregion
                }
            }
            catch (Exception ex)
            {
                // A failure in any of the three loads shows its message, and finally clears the
                // busy flag either way.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                this.IsBusy = false;
            }

        }

        /// <summary>
        /// Runs the search and resets paging. The IsBusy check drops a second call while one is
        /// still running.
        /// </summary>
        public async Task SearchCommandExecute()
        {
            if (this.IsBusy)
                return;

            try
            {
                // TimeSpan.Days truncates toward zero, so only an end date a full day or more
                // before the start is rejected: start 10, end 9 gives -1. The same day, or a gap
                // of under 24 hours, gives 0 and passes.
                if ((EndTime - StartTime).Days < 0)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgValidacionFechaHasta, Idiomas.MsgOk);
                    return;
                }

                IsBusyMessage = Idiomas.MsgConsultandoDatosServidor;
                this.IsBusy = true;

                if(Variables.OnLine == true)
                {
                    // Restarts paging and empties the results before the new query, so a failed
                    // query leaves an empty list and not stale rows.
                    skipLista = 0;

                    ListSistemaUsuarioSesion.Clear();

                    DateTime fechaHasta = EndTime;
                    fechaHasta = fechaHasta.AddDays(1);

                    ProcessAllDataServer processDataServer = new ProcessAllDataServer();

                    long iIdSistemaPrefijo = 0;
                    string vUsuario = null;

                    // An empty picker text means the user cleared the picker. Selecting the "all"
                    // entry makes the checks below send no filter.
                    if (string.IsNullOrEmpty(TipoSesionText))
                        SelectedTipoSesionUsuario = TipoSesionUsuario.Where(x => x.iIdSistemaPrefijoPadre == 267 && x.vDescripcion.Equals(Idiomas.MsgInitPickerAll)).FirstOrDefault();

                    if (string.IsNullOrEmpty(UsuarioText))
                        SelectedUsuario = listaUsuarios.Where(x => x.bActivo == true && x.vUsuario.Equals(Idiomas.MsgInitPickerAll)).FirstOrDefault();

                    // "All" maps to type id 0 and a null user. Any other choice sends its id or
                    // user name.
                    if (SelectedTipoSesionUsuario != null && !SelectedTipoSesionUsuario.vDescripcion.Equals(Idiomas.MsgInitPickerAll))
                        iIdSistemaPrefijo = SelectedTipoSesionUsuario.iIdSistemaPrefijo.GetValueOrDefault();
                    if (SelectedUsuario != null && !SelectedUsuario.vUsuario.Equals(Idiomas.MsgInitPickerAll))
                       vUsuario = SelectedUsuario.vUsuario;

                    List<SistemaUsuarioSesionEnt> lstSistemaUsuarioSesion = new List<SistemaUsuarioSesionEnt>();
                    // Both dates are formatted with FormatoFechaEnvio. The type id is sent as
                    // text, so "all" becomes "0".
                    lstSistemaUsuarioSesion = await processDataServer.GetAllSistemaUsuarioSesionSearch(Variables.CurrentSede, StartTime.ToString(Idiomas.FormatoFechaEnvio)
                        , EndTime.ToString(Idiomas.FormatoFechaEnvio), iIdSistemaPrefijo.ToString(), vUsuario, "es-PE");
                    
                    // A null or empty result leaves the cleared collection in place, so the count
                    // shows 0 and export refuses to run.
                    if (lstSistemaUsuarioSesion != null && lstSistemaUsuarioSesion.Count > 0)
                        ListSistemaUsuarioSesion = lstSistemaUsuarioSesion.ToObservableCollection();

                    // Each request from the list control waits 100 ms on its thread, then returns
                    // the next page from the in-memory results and advances skipLista. If the
                    // token is cancelled during the wait, Wait throws.
                    this.ListSistemaUsuarioSesionOnDemand = new LoadOnDemandCollection<SistemaUsuarioSesionEnt>(cancelationToken =>
                    {
                        Task.Delay(100, cancelationToken).Wait();

                        IEnumerable<SistemaUsuarioSesionEnt> result = this.GetItemsSistemaUsuariosSesion(this.skipLista, SkipItemsStep);
                        this.skipLista += SkipItemsStep;

                        return result;
                    });

                    // The first page is added eagerly. skipLista then moves past it, so the first
                    // on-demand request starts at the eleventh item.
                    foreach (var SistemaUsuarioSesion in this.GetItemsSistemaUsuariosSesion(this.skipLista, SkipItemsStep))
                    {
                        this.ListSistemaUsuarioSesionOnDemand.Add(SistemaUsuarioSesion);
                    }

                    this.skipLista = this.skipLista + SkipItemsStep;
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
                // Runs even after an error, so the count always matches the list as it stands. The
                // Cant setter also refreshes the "records found" label.
                Cant = ListSistemaUsuarioSesion.Count.ToString();
            }

        }

        /// <summary>
        /// Exports the current results after checking there are any. The IsBusyPopUp check drops a
        /// repeated tap while an export is running.
        /// </summary>
        public async Task ExportCommandExecute()
        {
            if (this.IsBusyPopUp)
                return;

            try
            {                

                IsBusyPopUp = true;

                // A null list and an empty list get the same validation message, and the busy flag
                // is cleared before the alert.
                if (ListSistemaUsuarioSesion == null)
                {
                    this.IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);
                    return;
                }

                if (ListSistemaUsuarioSesion.Count < 1)
                {
                    this.IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);
                    return;
                }

                // Reset before each export so that a success from an earlier run cannot show the
                // message again. Failure alerts are shown inside GenerateSpreadsheetAsync, so only
                // success is handled here.
                successExport = false;
                await GenerateSpreadsheetAsync(this);

                if (successExport)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgExportarOk, Idiomas.MsgOk);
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

        private async void GenerateSpreadsheet(object obj)
        {
            await GenerateSpreadsheetAsync(obj);
        }

        /// <summary>
        /// Builds the workbook in a memory stream with column widths first, then the header row,
        /// then one row per session. The exporters are disposed before the stream is used, so the
        /// workbook has finished writing when the viewer receives it.
        /// </summary>
        private async Task GenerateSpreadsheetAsync(object obj)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (IWorkbookExporter exporter = SpreadExporter.CreateWorkbookExporter(SpreadDocumentFormat.Xlsx, stream))
                {
                    using (IWorksheetExporter worksheetExporter = exporter.CreateWorksheetExporter($"{Idiomas.TitHoja}1"))
                    {
                        ExportColumnWidths(worksheetExporter);

                        ExportDocumentHeaderRow(worksheetExporter);

                        ExportData(worksheetExporter);
                    }
                }

                bool success = false;
                // The name is the year, the zero-padded month and day, an underscore, then the
                // zero-padded hour, minute and second. For example, month 3 and day 5 become 0305,
                // and 9:07:03 becomes 090703.
                string nroArchivo = $"RptSesionesUsuario_{DateTime.Now.Year}{DateTime.Now.Month.ToString("00")}{DateTime.Now.Day.ToString("00")}_{DateTime.Now.Hour.ToString("00")}{DateTime.Now.Minute.ToString("00")}{DateTime.Now.Second.ToString("00")}.xlsx";
                try
                {
                    // The platform service is looked up from DependencyService. Its boolean result
                    // decides success.
                    success = await DependencyService.Get<IFileViewerService>().View(stream, nroArchivo);
                }
                catch (Exception ex)
                {
                    // An exception shows its own message, and then, because success stays false,
                    // the generic error alert below appears as well.
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                    success = false;
                }
                finally
                {
                    // Written in finally, so the caller sees the result even when the viewer
                    // throws.
                    this.successExport = success;
                }

                if (!success)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                }
            }
        }

        /// <summary>
        /// Sets each column width to the longest value in that column, in characters. For example,
        /// user names of 5 and 12 characters give a width of 12. Header texts are not measured. An
        /// empty list gives width 0, and a null field in any row throws here.
        /// </summary>
        private void ExportColumnWidths(IWorksheetExporter worksheetExporter)
        {
            int widthColTipoSesion = 0;
            int widthColUsuario = 0;
            int widthColPC = 0;
            int widthColIP = 0;
            int widthColVersionApp = 0;
            int widthColFecha = 0;

            foreach (SistemaUsuarioSesionEnt sistemaUsuarioSesion in ListSistemaUsuarioSesion)
            {
                widthColTipoSesion = Math.Max(widthColTipoSesion, sistemaUsuarioSesion.vTipoSesion.Length);
                widthColUsuario = Math.Max(widthColUsuario, sistemaUsuarioSesion.vUsuario.Length);
                widthColPC = Math.Max(widthColPC, sistemaUsuarioSesion.vPc.Length);
                widthColIP = Math.Max(widthColIP, sistemaUsuarioSesion.vIp.Length);
                widthColVersionApp = Math.Max(widthColVersionApp, sistemaUsuarioSesion.vVersionAPP.Length);
                // The date is measured in the same FormatoFecha text that ExportData writes, so
                // the width fits the written cell.
                widthColFecha = Math.Max(widthColFecha, sistemaUsuarioSesion.dFecha.ToString(Idiomas.FormatoFecha).Length);
            }

            // Columns are created in the same order as the header and data cells: type, user, PC,
            // IP, app version, date.
            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(widthColTipoSesion);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(widthColUsuario);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(widthColPC);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(widthColIP);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(widthColVersionApp);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(widthColFecha);
            }

        }

        /// <summary>
        /// Writes a one-cell title row: white 16-point Arial text, centered on a solid blue fill.
        /// </summary>
        private static void ExportDocumentTitleRow(IWorksheetExporter worksheetExporter)
        {
            using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
            {
                using (ICellExporter titleCellExporter = rowExporter.CreateCellExporter())
                {
                    titleCellExporter.SetValue("TituloDoc");
                    titleCellExporter.SetFormat(new SpreadCellFormat
                    {
                        Fill = SpreadPatternFill.CreateSolidFill(new SpreadColor(10, 144, 208)), //Azul
                        ForeColor = new SpreadThemableColor(new SpreadColor(255, 255, 255)), //Blanco
                        FontSize = 16,
                        FontFamily = new SpreadThemableFontFamily("Arial"),
                        HorizontalAlignment = SpreadHorizontalAlignment.Center
                    });
                }
            }
        }

        /// <summary>
        /// Writes the header row in grey, bold, 12-point Arial. The date header uses a copy of that
        /// format, right-aligned.
        /// </summary>
        private static void ExportDocumentHeaderRow(IWorksheetExporter worksheetExporter)
        {
            using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
            {
                SpreadCellFormat headerCellFormat = new SpreadCellFormat
                {
                    Fill = SpreadPatternFill.CreateSolidFill(new SpreadColor(220, 220, 220)),
                    IsBold = true,
                    FontSize = 12,
                    FontFamily = new SpreadThemableFontFamily("Arial")
                };

                // A separate format object is built for the date cell so that the right alignment
                // does not carry over to the other header cells.
                SpreadCellFormat headerCellFormatResult = new SpreadCellFormat
                {
                    Fill = headerCellFormat.Fill,
                    IsBold = headerCellFormat.IsBold,
                    FontSize = headerCellFormat.FontSize,
                    FontFamily = headerCellFormat.FontFamily,
                    HorizontalAlignment = SpreadHorizontalAlignment.Right
                };

                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitTipoSesion);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitUsuario);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitTerminal);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitIP);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitVersionApp);
                    cellExporter.SetFormat(headerCellFormat);
                }
                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitFecha);
                    cellExporter.SetFormat(headerCellFormatResult);
                }
            }
        }

        /// <summary>
        /// Writes one row per session, in list order, with six text cells in the same order as the
        /// header. The date is written as formatted text and not as a date value.
        /// </summary>
        private void ExportData(IWorksheetExporter worksheetExporter)
        {
            foreach (SistemaUsuarioSesionEnt sistemaUsuarioSesion in ListSistemaUsuarioSesion)
            {

                using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
                {
                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(sistemaUsuarioSesion.vTipoSesion);
                    }

                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(sistemaUsuarioSesion.vUsuario);
                    }

                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(sistemaUsuarioSesion.vPc);
                    }

                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(sistemaUsuarioSesion.vIp);
                    }

                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(sistemaUsuarioSesion.vVersionAPP);
                    }

                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(sistemaUsuarioSesion.dFecha.ToString(Idiomas.FormatoFecha));
                    }
                }
            }
        }

        private void GoBack(object obj)
        {
            // Sends the message with this view model as the sender; whatever subscribes to this
            // message string does the navigation.
            Xamarin.Forms.MessagingCenter.Send(this, "Messages.NavigateBack : Mensaje");
        }

        #region Methods ListaPcModel - 
        ///Metodo para obtener la lista de paginación
        private IEnumerable<SistemaUsuarioSesionEnt> GetItemsSistemaUsuariosSesion(int skip, int take)
        {
            // Slices the full result list. A skip at or beyond the end yields an empty sequence;
            // for example, skip 20 and take 10 on 25 items returns 5.
            return ListSistemaUsuarioSesion.Skip(skip).Take(take);

        }

        #endregion

        #region Properties

        private DateTime _StartTime;

        public DateTime StartTime
        {
            get { return _StartTime; }
            set { SetProperty(ref _StartTime, value); }
        }
        
        private DateTime _EndTime;

        public DateTime EndTime
        {
            get { return _EndTime; }
            set { SetProperty(ref _EndTime, value); }
        }

        private string textDateInit = string.Empty;
        public string TextDateInit
        {
            get { return textDateInit; }
            set
            {
                SetProperty(ref textDateInit, value);
                // Parses the text with FormatoFecha. Text that does not match makes ParseExact
                // throw a FormatException. The backing field is set directly, so no StartTime
                // change is raised.
                _StartTime = DateTime.ParseExact(textDateInit, Idiomas.FormatoFecha, CultureInfo.InvariantCulture);

            }
        }

        private string textDateEnd = string.Empty;
        public string TextDateEnd
        {
            get { return textDateEnd; }
            set
            {
                SetProperty(ref textDateEnd, value);
                // The same parsing as the start date; EndTime also changes without raising a
                // notification.
                _EndTime = DateTime.ParseExact(textDateEnd, Idiomas.FormatoFecha, CultureInfo.InvariantCulture);

            }
        }

        private SistemaPrefijoEnt selectedOpciones;
        public SistemaPrefijoEnt SelectedOpciones
        {
            get { return selectedOpciones; }
            set
            {
                SetProperty(ref selectedOpciones, value);

                //24.- OPCIONES
                if (SelectedOpciones != null && auxOpcion !=null && auxOpcion != SelectedOpciones)
                {
                    if (auxOpcion.iIdSistemaPrefijo != SelectedOpciones.iIdSistemaPrefijo)
                        NavigateTo.ToITAdminPage(page, SelectedOpciones);
                }
            }
        }

        private ObservableCollection<SistemaPrefijoEnt> opcionesITAdmin;
        public ObservableCollection<SistemaPrefijoEnt> OpcionesITAdmin
        {
            get { return opcionesITAdmin; }
            set { SetProperty(ref opcionesITAdmin, value); }
        }

        private SistemaPrefijoEnt selectedTipoSesionUsuario;
        public SistemaPrefijoEnt SelectedTipoSesionUsuario
        {
            get { return selectedTipoSesionUsuario; }
            set { SetProperty(ref selectedTipoSesionUsuario, value); }
        }
        private ObservableCollection<SistemaPrefijoEnt> tipoSesionUsuario;
        public ObservableCollection<SistemaPrefijoEnt> TipoSesionUsuario
        {
            get { return tipoSesionUsuario; }
            set { SetProperty(ref tipoSesionUsuario, value); }
        }

        private SistemaUsuarioEnt selectedUsuario;
        public SistemaUsuarioEnt SelectedUsuario
        {
            get { return selectedUsuario; }
            set { SetProperty(ref selectedUsuario, value); }
        }
        private ObservableCollection<SistemaUsuarioEnt> listaUsuarios;
        public ObservableCollection<SistemaUsuarioEnt> ListaUsuarios
        {
            get { return listaUsuarios; }
            set { SetProperty(ref listaUsuarios, value); }
        }

        private ObservableCollection<SistemaUsuarioSesionEnt> listSistemaUsuarioSesion;
        public ObservableCollection<SistemaUsuarioSesionEnt> ListSistemaUsuarioSesion
        {
            get { return listSistemaUsuarioSesion; }
            set { SetProperty(ref listSistemaUsuarioSesion, value); }
        }

        private LoadOnDemandCollection<SistemaUsuarioSesionEnt> listSistemaUsuarioSesionOnDemand;
        public LoadOnDemandCollection<SistemaUsuarioSesionEnt> ListSistemaUsuarioSesionOnDemand
        {
            get { return listSistemaUsuarioSesionOnDemand; }
            set { SetProperty(ref listSistemaUsuarioSesionOnDemand, value); }
        }

        private string tipoSesionText = string.Empty;
        public string TipoSesionText
        {
            get { return tipoSesionText; }
            set
            {
                SetProperty(ref tipoSesionText, value);
            }
        }

        private string usuarioText = string.Empty;
        public string UsuarioText
        {
            get { return usuarioText; }
            set
            {
                SetProperty(ref usuarioText, value);
            }
        }

        private string cant = string.Empty;
        public string Cant
        {
            get { return cant; }
            // TitRegistrosEncontrados includes Cant, so it must be raised whenever the count
            // changes.
            set { SetProperty(ref cant, value); OnPropertyChanged(nameof(TitRegistrosEncontrados)); }
        }
        #endregion

        #region Traduccion - I18N
        public string TitOpciones { get { return $"{Idiomas.TitOpciones}: "; } }
        public string TitDesde { get { return $"{Idiomas.TitDesde}(*): "; } }
        public string TitHasta { get { return $"{Idiomas.TitHasta}(*): "; } }
        public string MsgInitPickerAll { get { return Idiomas.MsgInitPickerAll; } }
        public string TitTipoSesion { get { return Idiomas.TitTipoSesion; } }
        public string TitUsuario { get { return Idiomas.TitUsuario; } }
        public string TitRegistrosEncontrados { get { return $"{Idiomas.TitRegistrosEncontrados}: {Cant}"; } }
        public string TitResultadoDeBusqueda { get { return $"{Idiomas.TitResultadoDeBusqueda}: "; } }
        public string TitTerminal { get { return Idiomas.TitTerminal; } }
        public string TitIP { get { return Idiomas.TitIP; } }
        public string TitVersionApp { get { return Idiomas.TitVersionApp; } }
        public string TitFecha { get { return Idiomas.TitFecha; } }
        #endregion

        /// <summary>
        /// True only when the current language code is ES, in any letter case.
        /// </summary>
        public bool isVisibleFechaLocal => Variables.currentLanguageAv.ToUpper().Equals("ES");

    }
}
