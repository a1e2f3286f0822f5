/*
 * Drives a search screen that lists users' security assignments, filtered by site and user, and
 * exports the results to an xlsx workbook. OnAppearing fills the option, site and user pickers
 * from the server and a local loader, and puts an "all" entry at the top of the site and user
 * lists. SearchCommandExecute turns the picker choices into filters, queries the server and stores
 * the full result in ListaSistemaUsuarioSeguridad. It then feeds that list page by page into a
 * load-on-demand collection through the shared skipLista cursor. ExportCommandExecute checks that
 * the same list is not empty and calls GenerateSpreadsheet, which reports back through the
 * successExport field. GenerateSpreadsheet writes column widths, then a header row, then the data
 * rows.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Seguridad;
using DrameVia.Services;
using DrameVia.ViewModels.Base;
using Plugin.Settings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Documents.SpreadsheetStreaming;
using Telerik.XamarinForms.Common;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Administracion
{
    public class ITAdmListadoUsuariosSearchViewModel : BaseViewModel
    {
        /// <summary>
        /// Default option recorded at the end of each OnAppearing load; the SelectedOpciones setter
        /// compares new choices against it, and while it is still null no navigation can happen.
        /// </summary>
        private SistemaPrefijoEnt auxOpcion;
        /// <summary>
        /// Page size for the on-demand list: the first fill and every later load each take the next
        /// 10 items of ListaSistemaUsuarioSeguridad.
        /// </summary>
        private const int TakeItemsCount = 10;
        private const int SkipItemsStep = 10;
        /// <summary>
        /// Paging cursor into ListaSistemaUsuarioSeguridad, reset to 0 by every search. Example
        /// with 25 results: the search adds items 0-9 and sets it to 10, the first load returns
        /// 10-19 (cursor 20), and the next returns 20-24 (cursor 30).
        /// </summary>
        private int skipLista = 0;
        /// <summary>
        /// Set only in GenerateSpreadsheet's finally block and read by ExportCommandExecute after
        /// awaiting it; it is reset to false before every export.
        /// </summary>
        private bool successExport = false;
        #region Declration & Instantiation

        public ITAdmListadoUsuariosSearchViewModel(Page page) : base(page)
        {
            IsBusyMessage = string.Empty;
            Title = Idiomas.TitMenuITAdmin;
            OpcionesITAdmin = new ObservableCollection<SistemaPrefijoEnt>();
            ListaSistemaUsuarioSeguridad = new ObservableCollection<SistemaUsuarioSeguridadEnt>();
        }
        #endregion

        #region Instance of Attributes and Event calls

        SistemaPrefijoEnt selectedOpciones;
        public SistemaPrefijoEnt SelectedOpciones
        {
            get => selectedOpciones;
            set
            {
                // SetProperty runs first so that the checks below read the new value.
                SetProperty(ref selectedOpciones, value);
                if (SelectedOpciones != null)
                {
                    // Navigates only when a default has been recorded and the new option is a
                    // different object with a different iIdSistemaPrefijo. Setting null never
                    // navigates. On a repeat load, auxOpcion still holds the old option with id
                    // 2722 and the re-selected option has the same id, so the reload does not
                    // trigger navigation.
                    if (auxOpcion != null && auxOpcion != SelectedOpciones && auxOpcion.iIdSistemaPrefijo != SelectedOpciones.iIdSistemaPrefijo)
                    {
                        NavigateTo.ToITAdminPage(page, SelectedOpciones);
                    }
                }
            }
        }

        ObservableCollection<SistemaPrefijoEnt> opcionesITAdmin;
        public ObservableCollection<SistemaPrefijoEnt> OpcionesITAdmin
        {
            get => opcionesITAdmin;
            set => SetProperty(ref opcionesITAdmin, value);
        }

        List<SedeEnt> sedes;
        public List<SedeEnt> Sedes
        {
            get => sedes;
            set => SetProperty(ref sedes, value);
        }

        SedeEnt selectedSede;
        public SedeEnt SelectedSede
        {
            get => selectedSede;
            set => SetProperty(ref selectedSede, value);
        }

        ObservableCollection<SistemaUsuarioEnt> listaUsuarios;
        public ObservableCollection<SistemaUsuarioEnt> ListaUsuarios
        {
            get => listaUsuarios;
            set => SetProperty(ref listaUsuarios, value);
        }

        SistemaUsuarioEnt selectedUsuario;
        public SistemaUsuarioEnt SelectedUsuario
        {
            get => selectedUsuario;
            set => SetProperty(ref selectedUsuario, value);
        }

        string textSede = string.Empty;
        public string TextSede
        {
            get => textSede;
            set => SetProperty(ref textSede, value);
        }

        string textUsuario = string.Empty;
        public string TextUsuario
        {
            get => textUsuario;
            set => SetProperty(ref textUsuario, value);
        }

        ObservableCollection<SistemaUsuarioSeguridadEnt> listaSistemaUsuarioSeguridad;
        public ObservableCollection<SistemaUsuarioSeguridadEnt> ListaSistemaUsuarioSeguridad
        {
            get => listaSistemaUsuarioSeguridad;
            set => SetProperty(ref listaSistemaUsuarioSeguridad, value);
        }

        LoadOnDemandCollection<SistemaUsuarioSeguridadEnt> listSistemaUsuarioSeguridadOnDemand;
        public LoadOnDemandCollection<SistemaUsuarioSeguridadEnt> ListSistemaUsuarioSeguridadOnDemand
        {
            get => listSistemaUsuarioSeguridadOnDemand;
            set => SetProperty(ref listSistemaUsuarioSeguridadOnDemand, value);
        }

        /// <summary>
        /// Record count shown in the results label, set as text after every search.
        /// </summary>
        string cant;
        public string Cant
        {
            get => cant;
            // TitRegistrosEncontrados is computed from Cant, so its change is raised here as well,
            // or the label would keep showing the old count.
            set { SetProperty(ref cant, value); OnPropertyChanged(nameof(TitRegistrosEncontrados)); }
        }
        #endregion

        #region method
        /// <summary>
        /// async void override: every exception is caught inside so nothing escapes to the caller,
        /// and IsBusy is cleared in finally.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Skips reloading while the shared page marker already names this view model, so the
            // pickers load once until something else changes Variables.CurrentPage.
            if (Variables.CurrentPage == "ITAdmListadoUsuariosSearchViewModel")
                return;

            Variables.CurrentPage = "ITAdmListadoUsuariosSearchViewModel";

            IsBusy = true;

            try
            {
                // When offline nothing is queried and the pickers keep whatever they held before.
                if (Variables.OnLine)
                {
                    ProcessAllDataServer processDataServer = new ProcessAllDataServer();
                    string usuarioSel = null;
                    string sedeSel = null;

                    #region consulta a la tabla SistemaPrefijo

                    List<SistemaPrefijoEnt> lista = new List<SistemaPrefijoEnt>();
                    lista = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 89, "es-PE");

                    // Keeps only active options of entity 89, matching the id passed to the query.
                    OpcionesITAdmin = lista.Where(x => x.iIdSistemaEntidad == 89 & x.bActivo == true).ToObservableCollection();

                    // The selection is cleared first and the default assigned afterwards.
                    // auxOpcion is updated only after that assignment, so the setter compares the
                    // new default against the previous one.
                    if (SelectedOpciones != null)
                    {
                        SelectedOpciones = null;
                    }
                    SelectedOpciones = opcionesITAdmin.Where(x => x.iIdSistemaPrefijo == 2722).FirstOrDefault();
                    auxOpcion = selectedOpciones;
                    #endregion consulta a la tabla SistemaPrefijo

                    #region consulta a la tabla Sede
                    Sedes = new DataLoader().LoadXmlSedes();
                    // Placeholder "all" site at index 0. It carries only a description, which is
                    // why the search turns it into a null site filter rather than reading its
                    // vAbreviatura.
                    Sedes.Insert(0, new SedeEnt
                    {
                        vDescripcion = Idiomas.MsgInitPickerAll,
                        bActivo = true
                    });

                    // The freshly loaded list holds new objects, so the previous choice is found
                    // again by description. If no entry matches, FirstOrDefault leaves the
                    // selection null.
                    if (SelectedSede != null)
                    {
                        sedeSel = SelectedSede.vDescripcion;
                        SelectedSede = null;
                        SelectedSede = Sedes.Where(x => x.vDescripcion.Equals(sedeSel)).FirstOrDefault();
                    }
                    else
                    {
                        SelectedSede = Sedes.Where(x => x.bActivo && x.vDescripcion.Equals(Idiomas.MsgInitPickerAll)).FirstOrDefault();
                    }

                    #endregion consulta a la tabla Sede


                    //buscar todos los usuarios
                    List<SistemaUsuarioEnt> sistemaUsuario = new List<SistemaUsuarioEnt>();

                    // All users are fetched (second argument null), only active ones are kept, and
                    // the "all" placeholder is put at index 0 as with the sites.
                    sistemaUsuario = await processDataServer.GetAllSistemaUsuarioPELBEFEN(Variables.CurrentSede, null, "es-PE");

                    ListaUsuarios = sistemaUsuario.Where(x => x.bActivo).ToObservableCollection();
                    ListaUsuarios.Insert(0, new SistemaUsuarioEnt { vUsuario = Idiomas.MsgInitPickerAll, bActivo = true});

                    // Same restore-by-value step as for sites, matched on vUsuario against the new
                    // list.
                    if (SelectedUsuario != null)
                    {
                        usuarioSel = SelectedUsuario.vUsuario;
                        SelectedUsuario = null;
                        SelectedUsuario = listaUsuarios.Where(x => x.vUsuario.Equals(usuarioSel)).FirstOrDefault();
                    }
                    else
                    {
                        SelectedUsuario = listaUsuarios.Where(x => x.bActivo && x.vUsuario.Equals(Idiomas.MsgInitPickerAll)).FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any load failure is shown as an alert with the exception message; the finally
                // block still clears IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

       
        /// <summary>
        /// Returns at once while a search or load is running, so overlapping requests are dropped
        /// rather than queued.
        /// </summary>
        public async Task SearchCommandExecute()
        {
            if (IsBusy) return;

            try
            {
                IsBusyMessage = Idiomas.MsgConsultandoDatosServidor;
                IsBusy = true;

                if (Variables.OnLine)
                {
                    // The cursor is reset and the old results cleared before querying, so a failed
                    // query leaves an empty list and a count of 0.
                    skipLista = 0;
                    ListaSistemaUsuarioSeguridad.Clear();

                    ProcessAllDataServer processDataServer = new ProcessAllDataServer();
                    string mSede = null;
                    string mUsuario = null;

                    // An empty text box means the user cleared the picker. The backing field is
                    // reset to the placeholder directly, bypassing SetProperty, so no change
                    // notification is raised for it.
                    if (string.IsNullOrEmpty(TextSede))
                    {
                        selectedSede = Sedes.Where(x => x.bActivo && x.vDescripcion.Equals(Idiomas.MsgInitPickerAll)).FirstOrDefault();
                    }

                    if (string.IsNullOrEmpty(TextUsuario))
                    {
                        selectedUsuario = listaUsuarios.Where(x => x.bActivo && x.vUsuario.Equals(Idiomas.MsgInitPickerAll)).FirstOrDefault();
                    }

                    // The placeholder becomes a null filter; a real site filters by its
                    // vAbreviatura. Example: site "all" with user "x" gives mSede null and
                    // mUsuario "x".
                    if (SelectedSede != null)
                    {
                        if (!SelectedSede.vDescripcion.Equals(Idiomas.MsgInitPickerAll))
                            mSede = SelectedSede.vAbreviatura;
                    }

                    if (SelectedUsuario != null)
                    {
                        if (!SelectedUsuario.vUsuario.Equals(Idiomas.MsgInitPickerAll))
                        {
                            mUsuario = SelectedUsuario.vUsuario;
                        }
                    }

                    List<SistemaUsuarioSeguridadEnt> sistemaUsuarioSeguridad = new List<SistemaUsuarioSeguridadEnt>();
                    // If the server returns null, ListaSistemaUsuarioSeguridad stays the
                    // collection cleared above.
                    sistemaUsuarioSeguridad = await processDataServer.GetAllSistemaUsuarioSeguridadSearchList(Variables.CurrentSede, Variables.AppName, mSede, mUsuario, "es-PE");

                    if (sistemaUsuarioSeguridad != null)
                    {
                        ListaSistemaUsuarioSeguridad = sistemaUsuarioSeguridad.ToObservableCollection();
                    }

                    // Each on-demand request blocks for 500 ms, cancellable through the token,
                    // then returns the next slice and advances the shared cursor by 10.
                    ListSistemaUsuarioSeguridadOnDemand = new LoadOnDemandCollection<SistemaUsuarioSeguridadEnt>(token =>
                    {
                        Task.Delay(500, token).Wait();

                        var result = GetItemsUsuarioSeguridad(skipLista, TakeItemsCount);
                        skipLista += TakeItemsCount;

                        return result;
                    });

                    // Adds the first page straight away, because the collection starts empty;
                    // after this the cursor points at item 10.
                    foreach (var item in GetItemsUsuarioSeguridad(skipLista, TakeItemsCount))
                    {
                        ListSistemaUsuarioSeguridadOnDemand.Add(item);
                    }
                    skipLista += TakeItemsCount;
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
                // Set in finally so the label updates even after an error. It shows the size of
                // the full result list, not how many pages have been loaded into the on-demand
                // collection.
                Cant = ListaSistemaUsuarioSeguridad.Count.ToString();
            }
        }

        /// <summary>
        /// Guarded by IsBusyPopUp, a flag separate from the IsBusy used by search and load.
        /// </summary>
        public async Task ExportCommandExecute()
        {
            if (IsBusyPopUp) return;

            try
            {
                IsBusyPopUp = true;

                // Exports only when a non-empty result list exists; null and zero items both get
                // the same validation alert.
                if (ListaSistemaUsuarioSeguridad == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);
                    return;
                }

                if (ListaSistemaUsuarioSeguridad.Count < 1)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);
                    return;
                }

                // The success alert appears only when the viewer reports success. On failure
                // GenerateSpreadsheet has already shown its own error alert, so nothing more is
                // shown here.
                successExport = false;
                await GenerateSpreadsheet(this);

                if (successExport)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgExportarOk, Idiomas.MsgOk);
                }
            }
            catch (Exception ex)
            {
                // IsBusyPopUp is cleared before each alert so the popup indicator is gone while
                // the alert is showing; finally clears it again on every path.
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusyPopUp = false;
            }
        }

        async Task GenerateSpreadsheet(object obj)
        {
            bool success = false;

            // The name is built from the local time as year, then month, day, hour, minute and
            // second, each padded to two digits.
            string outputFileName = string.Format("RptListadoUsuarios_{0}{1}{2}_{3}{4}{5}.xlsx"
                , DateTime.Now.Year, DateTime.Now.Month.ToString("00"), DateTime.Now.Day.ToString("00")
                , DateTime.Now.Hour.ToString("00"), DateTime.Now.Minute.ToString("00"), DateTime.Now.Second.ToString("00"));

            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // The worksheet and workbook exporters are disposed before the stream is
                    // handed to the viewer, so the workbook has been fully written by then.
                    using (IWorkbookExporter workbookExporter = SpreadExporter.CreateWorkbookExporter(SpreadDocumentFormat.Xlsx, stream))
                    {
                        using (IWorksheetExporter worksheetExporter = workbookExporter.CreateWorksheetExporter(Idiomas.TitHoja + "1"))
                        {
                            // Columns must be exported before any row in the streaming exporter.
                            // The header row then comes first, followed by one row per result.
                            ExportColumnWidths(worksheetExporter);
                            ExportDocumentHeaderRow(worksheetExporter);
                            ExportData(worksheetExporter);
                        }
                    }

                    //Save Document and open
                    success = await DependencyService.Get<IFileViewerService>().View(stream, outputFileName);
                }
            }
            catch (Exception)
            {
                // Any exception while writing or viewing counts as a failure; finally copies the
                // outcome into successExport for ExportCommandExecute.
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
        /// Each width starts at its header's length and grows to the longest trimmed value in that
        /// column. Example: a 7-character header and a longest trimmed name of 12 give a width of
        /// 12. The six columns are created in the same order as the header and data cells.
        /// </summary>
        private void ExportColumnWidths(IWorksheetExporter worksheetExporter)
        {
            int wUsuario = Idiomas.TitUsuario.Length;
            int wNombres = Idiomas.TitNombres.Length;
            int wApellidos = Idiomas.TitApellidos.Length;
            int wRol = Idiomas.TitRol.Length;
            int wSede = Idiomas.TitSede.Length;
            int wProyecto = Idiomas.TitProyecto.Length;

            foreach (var instance in ListaSistemaUsuarioSeguridad)
            {
                wUsuario = Math.Max(wUsuario, instance.vUsuario.Trim().Length);
                wNombres = Math.Max(wNombres, instance.vNombre.Trim().Length);
                wApellidos = Math.Max(wApellidos, instance.vApellido.Trim().Length);
                wRol = Math.Max(wRol, instance.vRol.Trim().Length);
                wSede = Math.Max(wSede, instance.vSede.Trim().Length);
                wProyecto = Math.Max(wProyecto, instance.vProyecto.Trim().Length);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(wUsuario);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(wNombres);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(wApellidos);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(wRol);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(wSede);
            }

            using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
            {
                columnExporter.SetWidthInCharacters(wProyecto);
            }
        }

        /// <summary>
        /// Writes one header row of six cells with a light grey fill and bold 12-point Arial; the
        /// last column uses a copy of that format that is also centred.
        /// </summary>
        private static void ExportDocumentHeaderRow(IWorksheetExporter worksheetExporter)
        {
            using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
            {
                SpreadCellFormat headerFormat = new SpreadCellFormat()
                {
                    Fill = SpreadPatternFill.CreateSolidFill(new SpreadColor(0xDC, 0xDC, 0xDC)),
                    IsBold = true,
                    FontSize = 12,
                    FontFamily = new SpreadThemableFontFamily("Arial"),
                };

                SpreadCellFormat headerFormatTransportador = new SpreadCellFormat()
                {
                    Fill = headerFormat.Fill,
                    IsBold = headerFormat.IsBold,
                    FontSize = headerFormat.FontSize,
                    FontFamily = headerFormat.FontFamily,
                    HorizontalAlignment = SpreadHorizontalAlignment.Center
                };

                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitUsuario);
                    cellExporter.SetFormat(headerFormat);
                }

                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitNombres);
                    cellExporter.SetFormat(headerFormat);
                }

                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitApellidos);
                    cellExporter.SetFormat(headerFormat);
                }

                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitRol);
                    cellExporter.SetFormat(headerFormat);
                }

                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitSede);
                    cellExporter.SetFormat(headerFormat);
                }

                using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                {
                    cellExporter.SetValue(Idiomas.TitProyecto);
                    cellExporter.SetFormat(headerFormatTransportador);
                }
            }
        }

        /// <summary>
        /// One row per result, in list order, with values written as they are, untrimmed and
        /// unformatted; the cell order matches the header.
        /// </summary>
        private void ExportData(IWorksheetExporter worksheetExporter)
        {
            foreach (var instance in ListaSistemaUsuarioSeguridad)
            {
                using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
                {
                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(instance.vUsuario);
                    }

                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(instance.vNombre);
                    }

                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(instance.vApellido);
                    }

                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(instance.vRol);
                    }

                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(instance.vSede);
                    }

                    using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                    {
                        cellExporter.SetValue(instance.vProyecto);
                    }
                }
            }
        }
        #endregion method

        #region common function
        /// <summary>
        /// Skip and Take are deferred, so the list is read when the result is enumerated, with the
        /// skip value already fixed. A skip past the end gives an empty sequence, which ends
        /// on-demand loading with no more items.
        /// </summary>
        private IEnumerable<SistemaUsuarioSeguridadEnt> GetItemsUsuarioSeguridad(int skip, int take)
        {
            return ListaSistemaUsuarioSeguridad.Skip(skip).Take(take);
        }

        /// <summary>
        /// Localized captions for binding; this one and TitResultadoDeBusqueda append ": " to the
        /// text from Idiomas.
        /// </summary>
        public string TitOpciones
        {
            get
            {
                return String.Format("{0}: ", Idiomas.TitOpciones);
            }
        }

        public string TitSede
        {
            get
            {
                return Idiomas.TitSede;
            }
        }

        public string MsgInitPickerAll
        {
            get
            {
                return Idiomas.MsgInitPickerAll;
            }
        }

        public string TitUsuario
        {
            get
            {
                return Idiomas.TitUsuario;
            }
        }

        /// <summary>
        /// Combines the localized caption with Cant, the count text set after each search.
        /// </summary>
        public string TitRegistrosEncontrados
        {
            get
            {
                // Before the first search, Cant is null and the number part is blank.
                return String.Format("{0}: {1}", Idiomas.TitRegistrosEncontrados, Cant);
            }
        }

        public string TitResultadoDeBusqueda
        {
            get
            {
                return String.Format("{0}: ", Idiomas.TitResultadoDeBusqueda);
            }
        }

        public string TitNombres
        {
            get
            {
                return Idiomas.TitNombres;
            }
        }

        public string TitApellidos
        {
            get
            {
                return Idiomas.TitApellidos;
            }
        }

        public string TitRol
        {
            get
            {
                return Idiomas.TitRol;
            }
        }

        public string TitProyecto
        {
            get
            {
                return Idiomas.TitProyecto;
            }
        }
        #endregion common function
    }
}
