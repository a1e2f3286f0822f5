/*
 * Backs the screen that creates, edits and deletes a hole header and shows its progress charts,
 * reading from the server through ProcessAllDataServer when Variables.OnLine is set and from local
 * SQLite services otherwise. OnAppearing loads the picker lists from whichever source applies,
 * copies an existing CurrentSondaje into the bound fields, and builds the chart series from its
 * characteristic, logging and sample rows. SaveCommandExecute runs ValidateSondaje, turns the
 * bound values into an entity with FillSondaje, and either sends it through
 * SynchronizationViewModel or writes it to SQLite; the saved entity then becomes CurrentSondaje.
 * Several setters have side effects: choosing a project rewrites Variables.CurrentProyecto and the
 * datum list, and choosing a different record option navigates away. Shared state in Variables
 * (CurrentPage, CurrentSede, CurrentProyecto, OnLine) decides what is loaded and where it is
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Models.General;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    /// <summary>
    /// The page passed to the constructor is the one every alert and navigation call in this class
    /// uses.
    /// </summary>
    public class EnvioSondajesIDViewModel : BaseViewModel
    {
        /// <summary>
        /// Null while a new hole is being entered and set by the caller to edit one. It is replaced
        /// by the saved entity after each successful save, and that switches OnAppearing,
        /// validation and FillSondaje into edit behaviour.
        /// </summary>
        public SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// Re-entry guard for SaveCommandExecute. It is set when a save starts and cleared in that
        /// method's finally block, so a tap that arrives while a save is awaiting returns false at
        /// once.
        /// </summary>
        private bool EnEjecucion;
        /// <summary>
        /// Server access for every online read, and for the lock checks made before save and
        /// delete.
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// One service per SQLite table, all created in the constructor. The offline loaders, the
        /// offline save and the chart queries use these instances.
        /// </summary>
        private SqliteServiceSondajeEnt _sqliteServiceSondajeEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceProyectoDatumEnt _sqliteServiceProyectoDatumEnt;
        private SqliteServiceDatumEnt _sqliteServiceDatumEnt;
        private SqliteServiceCanalSurveyEnt _sqliteServiceCanalSurveyEnt;
        private SqliteServiceZonaProyectoEnt _sqliteServiceZonaProyectoEnt;
        private SqliteServiceCompaniaPerforadoraEnt _sqliteServiceCompaniaPerforadoraEnt;
        private SqliteServiceSondajeCaracteristicaEnt _sqliteServiceSondajeCaracteristicaEnt;

        /// <summary>
        /// Lists fetched from the server on the online path. The offline path fills the bound
        /// collections straight from SQLite and leaves these lists as they are.
        /// </summary>
        private List<SistemaPrefijoEnt> lstTipoRegistro = new List<SistemaPrefijoEnt>();
        private List<SistemaPrefijoEnt> lstOpciones = new List<SistemaPrefijoEnt>();

        private List<ProyectoDatumEnt> lstProyectoDatum = new List<ProyectoDatumEnt>();
        private List<DatumEnt> lstDatum = new List<DatumEnt>();
        private List<SistemaPrefijoEnt> lstOrigen = new List<SistemaPrefijoEnt>();
        private List<ZonaProyectoEnt> lstZonaProyecto = new List<ZonaProyectoEnt>();
        private List<SistemaPrefijoEnt> lstObjetivo = new List<SistemaPrefijoEnt>();
        private List<CompaniaPerforadoraEnt> lstCiaPerforadora = new List<CompaniaPerforadoraEnt>();

        /// <summary>
        /// Prefix rows that the record-type setter searches for child options and that the chart
        /// builders search for abbreviations. Online it holds groups 59, 82, 31 and 32; offline it
        /// holds every prefix row in SQLite.
        /// </summary>
        private List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// Last option taken by SelectedOpcion. A new selection navigates only when it is a
        /// different object from this one.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// Record type selected during load. The record-type setter compares against it to decide
        /// whether to reset the option.
        /// </summary>
        private SistemaPrefijoEnt auxTipo;
        /// <summary>
        /// Link between the current project and its datum, used to preselect the datum for a new
        /// hole.
        /// </summary>
        private ProyectoDatumEnt _currentProyectoDatum;

        /// <summary>
        /// Command instances, created on first read of their properties and reused after that.
        /// </summary>
        ICommand _saveCommand;
        ICommand _deleteCommand;

        /// <summary>
        /// Stays true until an OnAppearing run reaches its last line. While it is true, a project
        /// change does not auto-select a datum.
        /// </summary>
        bool firstLoad = true;

        /// <summary>
        /// Full datum and project-datum tables. The project setter joins them to rebuild Datums, so
        /// a project change yields datums only after these have been loaded.
        /// </summary>
        ObservableCollection<ProyectoDatumEnt> _ProyectosDatum;
        ObservableCollection<DatumEnt> _Datum;

        ObservableCollection<ProyectoEnt> proyectos;
        ProyectoEnt selectedProyectos;
        /// <summary>
        /// Backing field of Sondaje. ValidateSondaje reads it directly.
        /// </summary>
        string sondaje = string.Empty;
        ObservableCollection<DatumEnt> datums;
        DatumEnt selectedDatum;
        ObservableCollection<SistemaPrefijoEnt> origenes;
        SistemaPrefijoEnt selectedOrigen;
        ObservableCollection<ZonaProyectoEnt> zonproy;
        ZonaProyectoEnt selectedZonProy;
        ObservableCollection<SistemaPrefijoEnt> objetivo;
        SistemaPrefijoEnt selectedObjetivo;
        ObservableCollection<CompaniaPerforadoraEnt> ciaperforadora;
        CompaniaPerforadoraEnt selectedciaperforadora;
        string este = string.Empty;
        string norte = string.Empty;
        string cota = string.Empty;
        string profundidadFinal = string.Empty;
        string profundidadplaneada = string.Empty;
        string textDateInit = string.Empty;
        string textDateEnd = string.Empty;
        bool orientado;
        string comment = string.Empty;
        ICommand _finishCommand;
        /// <summary>
        /// Start and end dates are filled through the TextDateInit and TextDateEnd setters rather
        /// than only through StartTime and EndTime.
        /// </summary>
        DateTime startTime;
        DateTime endTime;
        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        SistemaPrefijoEnt selectedTiposRegistro;
        ObservableCollection<SistemaPrefijoEnt> opciones;
        SistemaPrefijoEnt selectedOpcion;
        /// <summary>
        /// Hole name shown on the dashboard. It follows the saved name, while Sondaje follows the
        /// text being edited.
        /// </summary>
        string vSondaje = string.Empty;
        string vTotalMuestras;
        bool isVisibleByGrafico;
        /// <summary>
        /// Backing field of the sample pie series. OnAppearing builds into it and then assigns it
        /// through the property.
        /// </summary>
        ObservableCollection<DataItem> seriesDataMuestraSondaje;

        /// <summary>
        /// Set when the hole has at least one characteristic row, so the characteristic charts can
        /// be shown.
        /// </summary>
        bool isVisibleByGrafico1;

        /// <summary>
        /// Public fields behind the read-only text labels that show each picker's chosen value.
        /// </summary>
        public string minaProyectoText = string.Empty;
        public string datumText = string.Empty;
        public string origenText = string.Empty;
        public string zonaProyectoText = string.Empty;
        public string objetivoText = string.Empty;
        public string ciaPerforadoraText = string.Empty;

        /// <summary>
        /// Logging progress percentages for the dashboard, reset to zero at the start of each load.
        /// </summary>
        public double _Pct_LIT;
        public double _Pct_ALT;
        public double _Pct_MIN;
        public double _Pct_EST;
        public double _Pct_RQD;

        /// <summary>
        /// Creates every SQLite service and an empty collection for each list, so bindings never
        /// see a null list before OnAppearing runs. Both date texts start at the current time, and
        /// their setters also parse that text into the start and end dates, so the dates are valid
        /// even if the user never edits them.
        /// </summary>
        public EnvioSondajesIDViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceProyectoDatumEnt = new SqliteServiceProyectoDatumEnt();
            _sqliteServiceDatumEnt = new SqliteServiceDatumEnt();
            _sqliteServiceZonaProyectoEnt = new SqliteServiceZonaProyectoEnt();
            _sqliteServiceCompaniaPerforadoraEnt = new SqliteServiceCompaniaPerforadoraEnt();
            _sqliteServiceSondajeEnt = new SqliteServiceSondajeEnt();
            _sqliteServiceCanalSurveyEnt = new SqliteServiceCanalSurveyEnt();
            _sqliteServiceSondajeCaracteristicaEnt = new SqliteServiceSondajeCaracteristicaEnt();

            _ProyectosDatum = new ObservableCollection<ProyectoDatumEnt>();
            _Datum = new ObservableCollection<DatumEnt>();

            Proyectos = new ObservableCollection<ProyectoEnt>();
            Datums = new ObservableCollection<DatumEnt>();
            Origenes = new ObservableCollection<SistemaPrefijoEnt>();
            ZonaProyecto = new ObservableCollection<ZonaProyectoEnt>();
            Objetivo = new ObservableCollection<SistemaPrefijoEnt>();
            CiaPerforadora = new ObservableCollection<CompaniaPerforadoraEnt>();
            Prefijos = new List<SistemaPrefijoEnt>();
            TextDateInit = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            TextDateEnd = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Selects the first datum of the given list after half a second. Because the method is
        /// async void, it hands control back to the project setter at the await, so the selection
        /// lands after that setter has finished replacing Datums. An empty list leaves
        /// SelectedDatum null and DatumText unchanged.
        /// </summary>
        public async void GetFirstValues(ObservableCollection<DatumEnt> Datums)
        {
            await Task.Delay(500);
            SelectedDatum = Datums.FirstOrDefault();
            if (SelectedDatum != null)
            {
                DatumText = SelectedDatum.vDescripcion;
            }
        }

        /// <summary>
        /// Loads the lists and, for an existing hole, its fields and charts. Any exception is shown
        /// as an alert, and IsBusy is cleared on every path through the try block.
        /// </summary>
        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Returns at once while the shared page marker already names this view model.
            // Appearing again, for example after a pushed page is closed, therefore neither
            // reloads data nor resets the values the user entered.
            if (Variables.CurrentPage == "EnvioSondajesIDViewModel") return;
            Variables.CurrentPage = "EnvioSondajesIDViewModel";

            IsBusy = true;
            try
            {
                if (CurrentSondaje != null)
                {
                    // The version is refreshed first because the final-depth query further down is
                    // made for this version.
                    CurrentSondaje.fVersion = await new General().obtenerVersionActualSondaje(CurrentSondaje);
                    CurrentSondaje.bEsRelogueo = false;
                }

                // Tells subscribers which menu to show: 1 for a new hole, 2 for an existing one.
                if (CurrentSondaje == null)
                {
                    onOptionsMenu?.Invoke(1);
                }
                else
                {
                    onOptionsMenu?.Invoke(2);
                }

                // Charts are built only for an existing hole.
                IsVisibleByGrafico = CurrentSondaje == null ? false : true;

                // The project list comes from the shared Variables.Proyectos in both online and
                // offline mode.
                Proyectos = Variables.Proyectos.ToObservableCollection();
                // Prefers the active project whose iIdOrigenProyecto is 63, then falls back to any
                // active project. Assigning SelectedProyectos also sets Variables.CurrentProyecto
                // and rebuilds Datums from whatever datum tables are loaded at that moment.
                SelectedProyectos = proyectos.Where(x => x.iIdOrigenProyecto == 63L && x.bActivo == true).FirstOrDefault();
                if (SelectedProyectos == null)
                {
                    SelectedProyectos = proyectos.Where(x => x.bActivo == true).FirstOrDefault();
                }
                MinaProyectoText = SelectedProyectos?.vDescripcion;

                // With no active project nothing else is loaded. The finally block still clears
                // IsBusy, but firstLoad stays true.
                if (SelectedProyectos == null)
                {
                    return;
                }

                // Figures are reset before the source-specific reads, so a figure that no read
                // returns shows as zero.
                Pct_LIT = 0;
                Pct_ALT = 0;
                Pct_MIN = 0;
                Pct_EST = 0;
                Pct_RQD = 0;

                if (Variables.OnLine)
                {
                    // Merges four prefix groups into one list for option and abbreviation lookups.
                    // The record-type group is fetched again separately below.
                    Prefijos = new List<SistemaPrefijoEnt>();

                    foreach (var o in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE"))
                    {
                        Prefijos.Add(o);

                    }
                    foreach (var p in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE"))
                    {
                        Prefijos.Add(p);

                    }
                    foreach (var q in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 31, "es-PE"))
                    {
                        Prefijos.Add(q);

                    }
                    foreach (var r in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 32, "es-PE"))
                    {
                        Prefijos.Add(r);
                    }

                    await Task.Delay(500);

                    lstTipoRegistro = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE");
                    TiposRegistro = lstTipoRegistro.ToObservableCollection();

                    // The order of these steps matters. The type setter fills Opciones while
                    // auxTipo is still null on the first load, so it does not reset the option.
                    // Then auxTipo is recorded, and aux is set to the default option before
                    // SelectedOpcion, so the option setter sees no change and does not navigate.
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 262L).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2672L).FirstOrDefault();

                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2672L).FirstOrDefault();

                    lstProyectoDatum = await processDataServer.GetAllProyectoDatum(Variables.CurrentSede, "es-PE");
                    _ProyectosDatum = lstProyectoDatum.ToObservableCollection();
                    // Kept so that a new hole can default to the datum linked to this project.
                    _currentProyectoDatum = _ProyectosDatum.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto).FirstOrDefault();

                    lstDatum = await processDataServer.GetAllDatum(Variables.CurrentSede, "es-PE");
                    _Datum = lstDatum.ToObservableCollection();

                    // The inner join keeps only the datums linked to the current project and
                    // copies each one into a new DatumEnt. A datum linked twice appears twice.
                    // Because the copies are new objects, later code matches selections by
                    // iIdDatum rather than by reference.
                    var lstDatum2 = (from m in _Datum
                                     join t in _ProyectosDatum.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto)
                                     on m.iIdDatum equals t.iIdDatum
                                     select new { m, t }).Select(a => new DatumEnt
                                     {
                                         iIdDatum = a.m.iIdDatum,
                                         iIdPais = a.m.iIdPais,
                                         iIdTipoDatum = a.m.iIdTipoDatum,
                                         vAbreviatura = a.m.vAbreviatura,
                                         vDescripcion = a.m.vDescripcion,
                                         vTextoSistemaCoordenada = a.m.vTextoSistemaCoordenada,
                                         vDescripcionIdioma1 = a.m.vDescripcionIdioma1,
                                         bExportado = a.m.bExportado,
                                         bActivo = a.m.bActivo,
                                         vUsuarioCreacion = a.m.vUsuarioCreacion,
                                         dFechaCreacion = a.m.dFechaCreacion,
                                         vUsuarioModificacion = a.m.vUsuarioModificacion,
                                     }).ToList();
                    Datums = lstDatum2.ToObservableCollection();

                    // Group 21 is the same group that FillOrigenes filters on offline.
                    lstOrigen = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 21, "es-PE");
                    Origenes = lstOrigen.ToObservableCollection();

                    lstZonaProyecto = await processDataServer.GetAllZonaProyecto(Variables.CurrentSede, "es-PE");
                    // Adds a placeholder entry with no id so the picker can show its prompt text.
                    // It is marked active so it passes the filter, and it sorts by its text among
                    // the zones.
                    lstZonaProyecto.Add(new ZonaProyectoEnt { vDescripcion = Messages.MsgInitPicker, bActivo = true });
                    ZonaProyecto = lstZonaProyecto.Where(x => x.bActivo == true).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    lstObjetivo = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 33, "es-PE");
                    // Objective placeholder with no prefix id. The online objective list is not
                    // filtered by bActivo.
                    lstObjetivo.Add(new SistemaPrefijoEnt { vDescripcion = Messages.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 33 });
                    Objetivo = lstObjetivo.OrderBy(e => e.vDescripcion).ToObservableCollection();

                    lstCiaPerforadora = await processDataServer.GetAllCiaPerforadora(Variables.CurrentSede, "es-PE");
                    // Companies are used online in the order returned. Offline, FillCiaPerforadora
                    // also drops inactive ones and sorts by abbreviation.
                    CiaPerforadora = lstCiaPerforadora.ToObservableCollection();
                }
                else
                {
                    // Offline, FillTiposRegistro puts every prefix row into Prefijos before the
                    // record type is chosen, so the type setter can find child options.
                    await FillTiposRegistro();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 262L).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2672L).FirstOrDefault();

                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2672L).FirstOrDefault();

                    // Each of these replaces one bound list from SQLite. None of them reads a list
                    // that another one fills.
                    await FillDatum();
                    await FillOrigenes();
                    await FillZonaProyecto();
                    await FillObjetivo();
                    await FillCiaPerforadora();
                }

                // The lists start empty so a new hole, which skips the online chart queries, still
                // has lists to test below.
                List<SondajeCaracteristicaEnt> lstGraficoCaracteristica = new List<SondajeCaracteristicaEnt>();
                List<MuestraControlEnt> lstGraficoLogueo1 = new List<MuestraControlEnt>();
                List<MuestraControlEnt> lstGraficoLogueo2 = new List<MuestraControlEnt>();
                List<MuestraControlEnt> lstGraficoLogueo3 = new List<MuestraControlEnt>();
                List<MuestraControlEnt> lstGraficoLogueo4 = new List<MuestraControlEnt>();
                List<MuestraControlEnt> lstGraficoMuestraSondaje = new List<MuestraControlEnt>();

                if (Variables.OnLine)
                {
                    // The server queries take the hole id as a string.
                    string vIdSondaje = IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value.ToString() : Guid.NewGuid().ToString();
                    if (IsVisibleByGrafico)
                    {
                        // The letter passed to the logging query selects the series: the results
                        // feed the lithology, alteration, mineralogy and structure bars and the
                        // sample pie, in that order.
                        lstGraficoCaracteristica = await processDataServer.GetAllSondajeCaracteristica(Variables.CurrentSede, IsVisibleByGrafico ? vIdSondaje : Guid.NewGuid().ToString(), "es-PE");

                        lstGraficoLogueo1 = await processDataServer.GetAllSondajeGraficoLogueo(Variables.CurrentSede, "L", IsVisibleByGrafico ? vIdSondaje : Guid.NewGuid().ToString(), "es-PE");
                        lstGraficoLogueo2 = await processDataServer.GetAllSondajeGraficoLogueo(Variables.CurrentSede, "A", IsVisibleByGrafico ? vIdSondaje : Guid.NewGuid().ToString(), "es-PE");
                        lstGraficoLogueo3 = await processDataServer.GetAllSondajeGraficoLogueo(Variables.CurrentSede, "M", IsVisibleByGrafico ? vIdSondaje : Guid.NewGuid().ToString(), "es-PE");
                        lstGraficoLogueo4 = await processDataServer.GetAllSondajeGraficoLogueo(Variables.CurrentSede, "E", IsVisibleByGrafico ? vIdSondaje : Guid.NewGuid().ToString(), "es-PE");
                        // Only the sample query uses the app's language code; the others pass a
                        // fixed culture string.
                        lstGraficoMuestraSondaje = await processDataServer.GetAllSondajeGraficoLogueo(Variables.CurrentSede, "S", IsVisibleByGrafico ? vIdSondaje : Guid.NewGuid().ToString(), Variables.language.Av);

                        var lstAvance = await processDataServer.GetPorcAvanceLogueo(Variables.CurrentSede, IsVisibleByGrafico ? vIdSondaje : Guid.NewGuid().ToString(), "es-PE");
                        // The server returns one progress row per log, read by position: the first
                        // to fifth rows go to lithology, alteration, mineralogy, structure and
                        // RQD.
                        if (lstAvance != null && lstAvance.Count > 0)
                        {
                            Pct_LIT = lstAvance[0].dPorcAvance;
                            Pct_ALT = lstAvance[1].dPorcAvance;
                            Pct_MIN = lstAvance[2].dPorcAvance;
                            Pct_EST = lstAvance[3].dPorcAvance;
                            Pct_RQD = lstAvance[4].dPorcAvance;
                        }
                    }
                }
                else
                {
                    // Offline, a new hole is queried with a freshly generated GUID instead of a
                    // saved hole's id.
                    List<SondajeCaracteristicaEnt> lstGraficoCaracteristica_aux = await _sqliteServiceSondajeCaracteristicaEnt.GetBySondaje(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid());
                    IList<MuestraControlEnt> lstGraficoLogueo1_aux = await _sqliteServiceSondajeEnt.GetMaxLogueBySondaje(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid(), "LogueoLitologia");
                    IList<MuestraControlEnt> lstGraficoLogueo2_aux = await _sqliteServiceSondajeEnt.GetMaxLogueBySondaje(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid(), "LogueoAlteracion");
                    IList<MuestraControlEnt> lstGraficoLogueo3_aux = await _sqliteServiceSondajeEnt.GetMaxLogueBySondaje(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid(), "LogueoMineralogia");
                    IList<MuestraControlEnt> lstGraficoLogueo4_aux = await _sqliteServiceSondajeEnt.GetMaxLogueBySondaje(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid(), "LogueoEstructura");
                    IList<MuestraControlEnt> lstMuestraSondaje_aux = await _sqliteServiceSondajeEnt.GetAllBySondajePie(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid());

                    // The offline results are turned into lists so that both branches leave the
                    // same list types for the chart code.
                    lstGraficoCaracteristica = lstGraficoCaracteristica_aux;
                    lstGraficoLogueo1 = lstGraficoLogueo1_aux.ToList();
                    lstGraficoLogueo2 = lstGraficoLogueo2_aux.ToList();
                    lstGraficoLogueo3 = lstGraficoLogueo3_aux.ToList();
                    lstGraficoLogueo4 = lstGraficoLogueo4_aux.ToList();
                    lstGraficoMuestraSondaje = lstMuestraSondaje_aux.ToList();

                    // Each progress query names one table, and only its first row is used. An
                    // empty result leaves that figure at zero.
                    IList<MuestraControlEnt> lstAvanceLit = await _sqliteServiceSondajeEnt.GetPorcAvance(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid(), "LogueoLitologia");
                    IList<MuestraControlEnt> lstAvanceAlt = await _sqliteServiceSondajeEnt.GetPorcAvance(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid(), "LogueoAlteracion");
                    IList<MuestraControlEnt> lstAvanceMin = await _sqliteServiceSondajeEnt.GetPorcAvance(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid(), "LogueoMineralogia");
                    IList<MuestraControlEnt> lstAvanceEst = await _sqliteServiceSondajeEnt.GetPorcAvance(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid(), "LogueoEstructura");
                    IList<MuestraControlEnt> lstAvanceRQD = await _sqliteServiceSondajeEnt.GetPorcAvance(IsVisibleByGrafico ? CurrentSondaje.iIdSondaje.Value : Guid.NewGuid(), "SondajeRqd");

                    if (lstAvanceLit.Count > 0)
                    {
                        Pct_LIT = lstAvanceLit[0].dPorcAvance;
                    }
                    if (lstAvanceAlt.Count > 0)
                    {
                        Pct_ALT = lstAvanceAlt[0].dPorcAvance;
                    }
                    if (lstAvanceMin.Count > 0)
                    {
                        Pct_MIN = lstAvanceMin[0].dPorcAvance;
                    }
                    if (lstAvanceEst.Count > 0)
                    {
                        Pct_EST = lstAvanceEst[0].dPorcAvance;
                    }
                    if (lstAvanceRQD.Count > 0)
                    {
                        Pct_RQD = lstAvanceRQD[0].dPorcAvance;
                    }
                }
                // Turns on the characteristic charts only when rows came back.
                if (lstGraficoCaracteristica != null && lstGraficoCaracteristica.Count > 0)
                {
                    IsVisibleByGrafico1 = true;
                }

                if (CurrentSondaje != null)
                {
                    // Re-selecting the hole's own project updates Variables.CurrentProyecto and
                    // rebuilds Datums for that project. On the first run firstLoad is still true,
                    // so no datum is auto-selected here.
                    SelectedProyectos = proyectos
                                     .Where(x => x.iIdProyecto == CurrentSondaje.iIdProyecto)
                                     .FirstOrDefault();
                    // VSondaje and Sondaje both start from the stored name, but only Sondaje
                    // follows later edits.
                    VSondaje = CurrentSondaje.vSondaje;
                    Sondaje = CurrentSondaje.vSondaje;

                    await Task.Delay(500);

                    // Each picker selection is matched by id against the lists loaded above. An id
                    // that is not in a list leaves that selection null.
                    SelectedDatum = Datums.Where(x => x.iIdDatum == CurrentSondaje.iIdDatum).FirstOrDefault();
                    SelectedOrigen = Origenes.Where(x => x.iIdSistemaPrefijo == CurrentSondaje.iIdOrigenMuestreo).FirstOrDefault();
                    SelectedZonaProyecto = ZonaProyecto.Where(x => x.iIdZonaProyecto == CurrentSondaje.iIdZonaProyecto).FirstOrDefault();
                    SelectedObjetivo = Objetivo.Where(x => x.iIdSistemaPrefijo == CurrentSondaje.iIdObjetivo).FirstOrDefault();
                    // This writes the backing field, so no change is raised for
                    // SelectedCiaPerforadora. The company label set below shows the name instead.
                    selectedciaperforadora = ciaperforadora.Where(x => x.iIdCompaniaPerforadora == CurrentSondaje.iIdCompaniaPerforadora).FirstOrDefault();
                    // The plan bar below converts this string back to a double in the same
                    // culture it was formatted in.
                    ProfundidadPlaneada = CurrentSondaje.fProfundidadPlaneada.ToString();
                    // A null stored start or end date throws here, and the catch below shows the
                    // exception message.
                    TextDateInit = CurrentSondaje.dFechaInicio.Value.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
                    TextDateEnd = CurrentSondaje.dFechaFin.Value.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
                    Orientado = CurrentSondaje.bOrientado;
                    Comment = CurrentSondaje.vObservacion;

                    // Coordinates are shown only as text. FillSondaje takes them from
                    // CurrentSondaje, not from these fields.
                    Este = CurrentSondaje.fEste.ToString();
                    Norte = CurrentSondaje.fNorte.ToString();
                    Cota = CurrentSondaje.fCota.ToString();
                    // The final depth comes from a separate query for this hole and version, not
                    // from the stored entity.
                    ProfundidadFinal = (await new General().ObtenerProfundidadFinalSondaje(CurrentSondaje.iIdSondaje.Value, CurrentSondaje.fVersion)).ToString();

                    // A label is set only for a selection that was found; otherwise it keeps its
                    // earlier text.
                    if (SelectedProyectos != null) { MinaProyectoText = SelectedProyectos.vDescripcion; }
                    if (SelectedDatum != null) { DatumText = SelectedDatum.vDescripcion; }
                    if (SelectedOrigen != null) { OrigenText = SelectedOrigen.vDescripcion; }
                    // A zone or objective without an id is the placeholder entry, and its text is
                    // not copied into the label.
                    if (SelectedZonaProyecto != null) { if (SelectedZonaProyecto.iIdZonaProyecto != null) { ZonaProyectoText = SelectedZonaProyecto.vDescripcion; } }
                    if (SelectedObjetivo != null) { if (SelectedObjetivo.iIdSistemaPrefijo != null) { ObjetivoText = SelectedObjetivo.vDescripcion; } }
                    if (selectedciaperforadora != null) { CiaPerforadoraText = selectedciaperforadora.vDescripcion; }
                }
                else
                {
                    // For a new hole, preselects the datum linked to the current project.
                    SelectedDatum = Datums.Where(x => x.iIdDatum == _currentProyectoDatum.iIdDatum).FirstOrDefault();
                    if (SelectedDatum != null) { DatumText = SelectedDatum.vDescripcion; }
                }

                // Builds every dashboard series for an existing hole. Each series is a new
                // collection assigned through its property, so the bound chart receives a new
                // object.
                if (IsVisibleByGrafico)
                {
                    var r = new ObservableCollection<DataItem>
                    {
                        new DataItem(){
                            Category = String.Format("{0}({1})", VSondaje, Idiomas.TitPlan),
                            Value = Convert.ToDouble(profundidadplaneada)
                        },
                    };
                    var r1 = new ObservableCollection<DataItem>
                    {
                        new DataItem(){
                            Category = String.Format("{0}({1})",VSondaje, Idiomas.TitReal),
                            Value = Convert.ToDouble(ProfundidadFinal)
                        },
                    };
                    // Plan and real go into separate series so they can be drawn side by side.
                    SeriesDataResumen = r;
                    SecondSeriesDataResumen = r1;

                    // Builds stacked segments along the hole. Each row adds its length from the
                    // previous fHasta, so rows must arrive in ascending fHasta order. For fHasta
                    // 20, 55 and 100 the values are 20, 35 and 45, labelled with ranges 0-20,
                    // 20-55 and 55-100.
                    double value = 0;
                    var data = new ObservableCollection<DataItem>();
                    DataItem dataItem = null;
                    foreach (var item in lstGraficoCaracteristica)
                    {
                        dataItem = new DataItem();
                        dataItem.Value = item.fHasta - value;
                        // The abbreviation is stored in TipoSondajeName for the label. A type id
                        // that is not in Prefijos gives an empty name.
                        var Prefijo = Prefijos.Where(x => x.iIdSistemaPrefijo == item.iIdTipoSondaje).FirstOrDefault();
                        if (Prefijo != null) { item.TipoSondajeName = Prefijo.vAbreviatura; } else { item.TipoSondajeName = ""; }
                        dataItem.Category = Idiomas.TitTipo;                        
                        dataItem.Label = String.Format("{0}({1}-{2})", item.TipoSondajeName, value, item.fHasta);
                        data.Add(dataItem);
                        value = item.fHasta;
                    }
                    SeriesDataCaracteristica = data;

                    // Same segmentation for drill diameter. It reuses TipoSondajeName for the size
                    // abbreviation, which overwrites the type abbreviation set in the loop above.
                    value = 0;
                    dataItem = null;
                    data = new ObservableCollection<DataItem>();
                    foreach (var item in lstGraficoCaracteristica)
                    {
                        dataItem = new DataItem();
                        dataItem.Value = item.fHasta - value;
                        var Prefijo = Prefijos.Where(x => x.iIdSistemaPrefijo == item.iIdTamanoTaladro).FirstOrDefault();
                        if (Prefijo != null) { item.TipoSondajeName = Prefijo.vAbreviatura; } else { item.TipoSondajeName = ""; }
                        dataItem.Category = Idiomas.TitDiametro;
                        dataItem.Label = String.Format("{0}({1}-{2})", item.TipoSondajeName, value, item.fHasta);
                        data.Add(dataItem);
                        value = item.fHasta;
                    }
                    SecondSeriesDataCaracteristica = data;

                    // One bar per returned row for each log, valued at the deepest logged depth. A
                    // null list gives an empty series.
                    data = new ObservableCollection<DataItem>();
                    dataItem = null;
                    if (lstGraficoLogueo1 != null)
                    {
                        foreach (var item in lstGraficoLogueo1)
                        {
                            dataItem = new DataItem();
                            dataItem.Value = item.fMaxHasta;
                            dataItem.Category = Idiomas.TitLitologiaAbrev;
                            data.Add(dataItem);
                        }
                    }
                    SeriesDataLogueo = data;

                    data = new ObservableCollection<DataItem>();
                    dataItem = null;
                    if (lstGraficoLogueo2 != null)
                    {
                        foreach (var item in lstGraficoLogueo2)
                        {
                            dataItem = new DataItem();
                            dataItem.Value = item.fMaxHasta;
                            dataItem.Category = Idiomas.TitAlteracionAbrev;
                            data.Add(dataItem);
                        }
                    }
                    SecondSeriesDataLogueo = data;

                    data = new ObservableCollection<DataItem>();
                    dataItem = null;
                    if (lstGraficoLogueo3 != null)
                    {
                        foreach (var item in lstGraficoLogueo3)
                        {
                            dataItem = new DataItem();
                            dataItem.Value = item.fMaxHasta;
                            dataItem.Category = Idiomas.TitMineralogiaAbrev;
                            data.Add(dataItem);
                        }
                    }
                    TercerSeriesDataLogueo = data;

                    data = new ObservableCollection<DataItem>();
                    dataItem = null;
                    if (lstGraficoLogueo4 != null)
                    {
                        foreach (var item in lstGraficoLogueo4)
                        {
                            dataItem = new DataItem();
                            dataItem.Value = item.fMaxHasta;
                            dataItem.Category = Idiomas.TitEstructuraAbrev;
                            data.Add(dataItem);
                        }
                    }
                    CuarterSeriesDataLogueo = data;

                    // Sample pie: the first pass sums all counts, and the second pass sizes each
                    // slice and shows its count and share. For counts 3 and 1 the total is 4, and
                    // the slices read 3-75.00% and 1-25.00%.
                    double total_muestras = 0;
                    seriesDataMuestraSondaje = new ObservableCollection<DataItem>();
                    dataItem = null;
                    double porc = 0;

                    foreach (var item in lstGraficoMuestraSondaje)
                    {
                        total_muestras += item.iCantidad;
                    }

                    // The total is also shown in the TitMuestras caption through the
                    // VTotalMuestras setter.
                    VTotalMuestras = total_muestras.ToString();
                    foreach (var item in lstGraficoMuestraSondaje)
                    {
                        dataItem = new DataItem();
                        porc = 0;
                        dataItem.Value = item.iCantidad;

                        // Only positive counts are divided, so a zero total never reaches the
                        // division. A zero slice shows 0.00%.
                        if (dataItem.Value > 0)
                        {
                            // total_muestras is a double, so this division is done in floating
                            // point.
                            porc = ((item.iCantidad / total_muestras) * 100);
                        }
                        // The share is rounded to two places and formatted in the current culture,
                        // so the decimal separator follows the device.
                        dataItem.Category = item.TipoMuestra + "\n(" + item.iCantidad.ToString() + "-" + String.Format("{0:0.00}", Math.Round(porc, 2)) + "%)";
                        seriesDataMuestraSondaje.Add(dataItem);
                    }
                    SeriesDataMuestraSondaje = seriesDataMuestraSondaje;
                }
            }
            catch (Exception ex)
            {
                // Any exception during the load ends here as an alert with its message. Values
                // already assigned stay on screen.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }

            // Reached after a completed load or a caught exception, but not after the early
            // returns above.
            firstLoad = false;
        }

        /// <summary>
        /// Builds the entity to save from the bound selections and texts, so ValidateSondaje must
        /// run first. Datum, origin and drilling company are dereferenced without null checks, and
        /// the origin must have a prefix id. Zone and objective may be null or the placeholder,
        /// which gives a null id. Coordinates, prospect and version come from CurrentSondaje, with
        /// version 1 for a new hole. The project comes from Variables.CurrentProyecto, which the
        /// project setter keeps in line with the picker.
        /// </summary>
        SondajeEnt FillSondaje(Guid idSondaje, String usuarioCreacion, DateTime fechaCreacion, string usuarioModificacion, DateTime? fechaModificacion)
        {
            DatumEnt datum = SelectedDatum;
            SistemaPrefijoEnt origen = SelectedOrigen;
            ZonaProyectoEnt zonaProyecto = SelectedZonaProyecto;
            SistemaPrefijoEnt objetivo = SelectedObjetivo;
            CompaniaPerforadoraEnt ciaPerforadora = SelectedCiaPerforadora;

            // Planned depth must parse, while final depth becomes null when it is empty. Dates
            // come from StartTime and EndTime. Every save resets bExportado to false and bActivo
            // to true.
            SondajeEnt sondaje1 = new SondajeEnt
            {
                iIdSondaje = idSondaje,
                iIdSede = Variables.CurrentSede.iIdSede,
                iIdProyecto = Variables.CurrentProyecto.iIdProyecto,
                iIdProspecto = CurrentSondaje != null ? CurrentSondaje.iIdProspecto : null,
                vSondaje = Sondaje,

                iIdDatum = datum.iIdDatum,
                iIdOrigenMuestreo = origen.iIdSistemaPrefijo.Value,
                iIdZonaProyecto = zonaProyecto != null ? zonaProyecto.iIdZonaProyecto : null,
                iIdObjetivo = objetivo != null ? objetivo.iIdSistemaPrefijo : null,
                iIdCompaniaPerforadora = ciaPerforadora.iIdCompaniaPerforadora,

                fProfundidadPlaneada = Double.Parse(Extensions.ParseCultureString(ProfundidadPlaneada)),
                fProfundidad = !string.IsNullOrEmpty(profundidadFinal) ? Double.Parse(Extensions.ParseCultureString(profundidadFinal)) : (double?)null,
                fEste = CurrentSondaje != null ? CurrentSondaje.fEste : null,
                fNorte = CurrentSondaje != null ? CurrentSondaje.fNorte : null,
                fCota = CurrentSondaje != null ? CurrentSondaje.fCota : null,

                dFechaInicio = StartTime,
                dFechaFin = EndTime,
                bOrientado = this.Orientado,
                vObservacion = this.Comment,

                fVersion = CurrentSondaje != null ? CurrentSondaje.fVersion : 1,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion,
            };

            return sondaje1;
        }

        /// <summary>
        /// Asks for confirmation, then deletes the current hole. Online it sends the server's copy
        /// with SendTask -3 unless the server marks the hole locked; offline it removes the hole
        /// and its child rows from each listed SQLite table. Either way the hole list page is
        /// pushed afterwards. With no current hole nothing happens, and any exception becomes an
        /// alert.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentSondaje != null)
                {
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, Idiomas.MsgConfirmaEliminarSondaje, Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        if (Variables.OnLine)
                        {
                            // A locked hole on the server stops the delete with a message and no
                            // navigation.
                            var sondajes = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            if (sondajes.Count > 0)
                            {
                                if (sondajes.FirstOrDefault().bBloqueado == true)
                                {
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                    return;
                                }
                            }

                            // The entity sent is the server's copy fetched again by name, not
                            // CurrentSondaje, with this user recorded as the modifier.
                            SondajeEnt sondaje = new SondajeEnt();
                            EnviarSondajesEnt sendEnviarSondaje = new EnviarSondajesEnt();
                            sendEnviarSondaje.Sede = Variables.CurrentSede;
                            sondaje = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            sondaje.Status = true;
                            sondaje.SendTask = -3;
                            sendEnviarSondaje.Sondaje = sondaje;
                            sendEnviarSondaje.Sondaje.vUsuarioModificacion = Variables.CurrentUsuario.vUsuario;

                            SynchronizationViewModel synchronizationViewModel = new SynchronizationViewModel(null);
                            // The send result is not read; navigation follows whatever it returns.
                            await synchronizationViewModel.ServiceSendDataSondajeVersion(sendEnviarSondaje);
                        }
                        else
                        {
                            // Offline, the hole row and each child table keyed by its id are
                            // cleared one after another. If one call throws, the calls after it do
                            // not run.
                            await _sqliteServiceSondajeEnt.Remove(CurrentSondaje);
                            await new SqliteServiceLogueoAlteracionEnt().RemoveBySondaje(CurrentSondaje.iIdSondaje.Value);
                            await new SqliteServiceMuestraEnt().RemoveBySondaje(CurrentSondaje.iIdSondaje.Value);
                            await new SqliteServiceLogueoLitologiaBrechaEnt().RemoveBySondaje(CurrentSondaje.iIdSondaje.Value);
                            await new SqliteServiceSondajeCaracteristicaEnt().RemoveBySondaje(CurrentSondaje.iIdSondaje.Value);
                            await new SqliteServiceLogueoEstructuraEnt().RemoveBySondaje(CurrentSondaje.iIdSondaje.Value);
                            await new SqliteServiceLogueoLitologiaEnt().RemoveBySondaje(CurrentSondaje.iIdSondaje.Value);
                            await new SqliteServiceLogueoMineralogiaEnt().RemoveBySondaje(CurrentSondaje.iIdSondaje.Value);
                            await new SqliteServiceSondajeRqdEnt().RemoveBySondaje(CurrentSondaje.iIdSondaje.Value);
                            await new SqliteServiceSondajeTramoLogueadoEnt().RemoveBySondaje(CurrentSondaje.iIdSondaje.Value);
                            await new SqliteServiceSondajeSurveyEnt().DeleteBySondaje(CurrentSondaje.iIdSondaje.Value);
                            await new SqliteServiceSondajeCollarEnt().DeleteBySondaje(CurrentSondaje.iIdSondaje.Value);
                        }
                        // Pushing the list page follows both the online and offline deletes.
                        await page.Navigation.PushAsync(new ListSearchSondajePage());
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Returns false when a save is already running, when validation fails, when the server
        /// refuses the hole, or on an exception.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            // A second call while a save is running falls straight through to return false.
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    // Each exit path below clears IsBusyPopUp before its alert so the popup does
                    // not cover the message, and the finally block clears it again.
                    IsBusyPopUp = true;
                    if (await ValidateSondaje())
                    {
                        SondajeEnt sondaje = new SondajeEnt();

                        if (Variables.OnLine)
                        {
                            // For an existing hole, the server copy is checked for a lock and its
                            // coordinates replace the local ones. The entity built below therefore
                            // carries the server's coordinates.
                            if (CurrentSondaje != null)
                            {
                                var sondajes = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                                if (sondajes.Count > 0)
                                {
                                    if (sondajes.FirstOrDefault().bBloqueado == true)
                                    {
                                        IsBusyPopUp = false;
                                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                        return false;
                                    }
                                    CurrentSondaje.fEste = sondajes.FirstOrDefault().fEste;
                                    CurrentSondaje.fNorte = sondajes.FirstOrDefault().fNorte;
                                    CurrentSondaje.fCota = sondajes.FirstOrDefault().fCota;
                                }
                            }

                            SynchronizationViewModel synchronizationViewModel = new SynchronizationViewModel(null);
                            EnviarSondajesEnt send = new EnviarSondajesEnt();
                            send.Sede = Variables.CurrentSede;

                            // An existing hole keeps its id, creator and creation date, takes this
                            // user and now as modifier, and is sent with SendTask -2. A new hole
                            // gets a new GUID, this user as creator and SendTask 1.
                            if (CurrentSondaje != null)
                            {
                                sondaje = FillSondaje(CurrentSondaje.iIdSondaje.Value, CurrentSondaje.vUsuarioCreacion, CurrentSondaje.dFechaCreacion, Variables.CurrentUsuario.vUsuario, (new General()).GetCurrentDate());
                                sondaje.SendTask = -2;
                            }
                            else
                            {
                                sondaje = FillSondaje(System.Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, (new General()).GetCurrentDate(), null, null);
                                sondaje.SendTask = 1;
                            }
                            sondaje.Status = true;
                            send.Sondaje = sondaje;

                            // The boolean from the synchronization call decides success; a false
                            // result shows a generic error and leaves CurrentSondaje unchanged.
                            Boolean result = await synchronizationViewModel.ServiceSendDataSondajeVersion(send);

                            IsBusyPopUp = false;

                            if (result)
                            {
                                // Only a hole the server took becomes current, so the screen
                                // switches to edit mode and later saves go out as updates.
                                CurrentSondaje = sondaje;
                                VSondaje = CurrentSondaje.vSondaje;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgSondajeIDGuardarOk, Idiomas.MsgOk);
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                                return false;
                            }

                            // Switches the menu to the options for an existing hole.
                            onOptionsMenu?.Invoke(2);
                            return true;
                        }
                        else
                        {
                            // Offline, the row is updated or inserted directly in SQLite, and the
                            // save counts as successful once the call returns.
                            if (CurrentSondaje != null)
                            {
                                sondaje = FillSondaje(CurrentSondaje.iIdSondaje.Value, CurrentSondaje.vUsuarioCreacion, CurrentSondaje.dFechaCreacion, Variables.CurrentUsuario.vUsuario, (new General()).GetCurrentDate());
                                await _sqliteServiceSondajeEnt.Update(sondaje);
                            }
                            else
                            {
                                sondaje = FillSondaje(System.Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, (new General()).GetCurrentDate(), null, null);
                                await _sqliteServiceSondajeEnt.Insert(sondaje);
                            }

                            // Offline there is no server reply to wait for, so the saved entity
                            // becomes current at once.
                            CurrentSondaje = sondaje;
                            VSondaje = CurrentSondaje.vSondaje;
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgSondajeIDGuardarOk, Idiomas.MsgOk);

                            onOptionsMenu?.Invoke(2);

                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure after validation shows the exception message, and the method then
                    // returns false at its end.
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally
                {
                    // Runs on every exit, including the early returns, so the next save is never
                    // blocked.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks the form in a fixed order and stops at the first failure with one alert and a
        /// false result. The order is: name, datum, origin, objective, drilling company, planned
        /// depth as a number, planned depth against surveys, date order and, for a new hole, a
        /// unique name. Any exception returns false with no alert.
        /// </summary>
        async Task<bool> ValidateSondaje()
        {
            try
            {
                // Reads the backing field, which holds the same text as Sondaje.
                if (string.IsNullOrEmpty(sondaje))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgIngresarSondaje, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedDatum == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSeleccionarDatum, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedOrigen == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSeleccionarOrigen, Idiomas.MsgOk);
                    return false;
                }

                // The objective placeholder is a real list entry, so picking it passes this check
                // and saves a null objective.
                if (selectedObjetivo == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSeleccionarObjetivo, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedCiaPerforadora == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelCompaniaPerforadora, Idiomas.MsgOk);
                    return false;
                }

                double profundidadPlaneada;
                // The planned depth is parsed in the current culture, and the number is reused
                // below.
                if (!Double.TryParse(ProfundidadPlaneada, out profundidadPlaneada))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgProfundidadPlanEsNro, Idiomas.MsgOk);
                    return false;
                }

                // The plan is checked against surveys only for an existing hole, and only when the
                // plan exceeds the final depth; an unparsable final depth counts as 0. Any survey
                // deeper than the plan then blocks the save. With plan 150, final 120 and a survey
                // at 180, the alert reports 180 and 150.
                if (CurrentSondaje  != null)
                {
                    double valProfundidadFinal = 0;
                    Double.TryParse(profundidadFinal, out valProfundidadFinal);
                    if (profundidadPlaneada > valProfundidadFinal)
                    {
                        List<SondajeSurveyEnt> lstSondajeSurvey = new List<SondajeSurveyEnt>();
                        if (Variables.OnLine)
                        {
                            lstSondajeSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                        }
                        else
                        {
                            SqliteServiceSondajeSurveyEnt _sqliteServiceSondajeSurveyEnt = new SqliteServiceSondajeSurveyEnt();
                            lstSondajeSurvey = await _sqliteServiceSondajeSurveyEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        }

                        if (lstSondajeSurvey != null && lstSondajeSurvey.Count > 0)
                        {
                            // Keeps only the surveys below the planned depth; the deepest of them
                            // is the figure shown in the alert.
                            lstSondajeSurvey = lstSondajeSurvey.FindAll(x => x.fProfundidad > profundidadPlaneada);
                            if (lstSondajeSurvey.Count > 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaProfundidadSondaje, lstSondajeSurvey.Max(x => x.fProfundidad), profundidadPlaneada), Idiomas.MsgOk);
                                return false;
                            }
                        }
                    }
                }

                // TimeSpan.Days truncates toward zero, so only an end at least a full day before
                // the start is refused. An end 10 hours earlier gives Days 0 and passes; one 30
                // hours earlier gives -1 and fails.
                TimeSpan timeSpan = EndTime - StartTime;

                if (timeSpan.Days < 0)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionFechaFinal, Idiomas.MsgOk);
                    return false;
                }


                // A new hole must not reuse a name. Online the server is searched by name; offline
                // SQLite is queried with an entity that holds only the name.
                if (CurrentSondaje == null)
                {
                    SondajeEnt sondajeEnt = null;
                    List<SondajeEnt> lstSondaje = new List<SondajeEnt>();

                    if (Variables.OnLine)
                    {
                        lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, sondaje, "es-PE");
                        if (lstSondaje.Count > 0)
                        {
                            sondajeEnt = lstSondaje.FirstOrDefault();
                        }
                    }
                    else
                    {
                        sondajeEnt = await _sqliteServiceSondajeEnt.Get(new SondajeEnt { vSondaje = sondaje });
                    }

                    if (sondajeEnt != null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgSondajeYaExiste, Idiomas.MsgOk);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Any exception, such as a failed query, rejects the save without a message from
                // this method.
                return false;
            }
        }



        /// <summary>
        /// Loads every prefix row from SQLite into Prefijos, which the record-type setter and the
        /// chart labels search, and exposes group 59 as the record types.
        /// </summary>
        async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> lst = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = lst as List<SistemaPrefijoEnt>;
            var lst1 = Prefijos.Where(x => x.iIdSistemaEntidad == 59L).ToList();
            TiposRegistro = lst1.ToObservableCollection();
        }

        /// <summary>
        /// Offline counterpart of the online datum load. Both tables are replaced before the join,
        /// so this join and any later project change use current data.
        /// </summary>
        async Task FillDatum()
        {
            IList<ProyectoDatumEnt> _ProyectosDatum2 = await _sqliteServiceProyectoDatumEnt.GetAll();
            _ProyectosDatum = _ProyectosDatum2.ToObservableCollection();
            _currentProyectoDatum = _ProyectosDatum.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto).FirstOrDefault();

            IList<DatumEnt> _Datum2 = await _sqliteServiceDatumEnt.GetAll();
            _Datum = _Datum2.ToObservableCollection();

            var lst = (from m in _Datum
                       join t in _ProyectosDatum.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto)
                       on m.iIdDatum equals t.iIdDatum

                       select new { m, t }).Select(a => new DatumEnt
                       {
                           iIdDatum = a.m.iIdDatum,
                           iIdPais = a.m.iIdPais,
                           iIdTipoDatum = a.m.iIdTipoDatum,
                           vAbreviatura = a.m.vAbreviatura,
                           vDescripcion = a.m.vDescripcion,
                           vTextoSistemaCoordenada = a.m.vTextoSistemaCoordenada,
                           vDescripcionIdioma1 = a.m.vDescripcionIdioma1,
                           bExportado = a.m.bExportado,
                           bActivo = a.m.bActivo,
                           vUsuarioCreacion = a.m.vUsuarioCreacion,
                           dFechaCreacion = a.m.dFechaCreacion,
                           vUsuarioModificacion = a.m.vUsuarioModificacion,
                       }).ToList();
            Datums = lst.ToObservableCollection();
        }

        /// <summary>
        /// Reads all prefix rows and keeps group 21 as the origins.
        /// </summary>
        async Task FillOrigenes()
        {
            IList<SistemaPrefijoEnt> lst = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            lst = lst.Where(x => x.iIdSistemaEntidad == 21L).ToList();
            Origenes = lst.ToObservableCollection();
        }

        /// <summary>
        /// Mirrors the online zone list: the placeholder is added, inactive rows are dropped, and
        /// the result is sorted by description.
        /// </summary>
        async Task FillZonaProyecto()
        {
            IList<ZonaProyectoEnt> lst = await _sqliteServiceZonaProyectoEnt.GetAll();
            lst.Add(new ZonaProyectoEnt { vDescripcion = Messages.MsgInitPicker, bActivo = true });
            ZonaProyecto = lst.Where(x => x.bActivo == true).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// The placeholder is given entity 33 before the filter so that it survives it, and the
        /// list is then sorted by description.
        /// </summary>
        async Task FillObjetivo()
        {
            IList<SistemaPrefijoEnt> lst = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            lst.Add(new SistemaPrefijoEnt { vDescripcion = Messages.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 33L });
            lst = lst.Where(x => x.iIdSistemaEntidad == 33L).ToList();
            Objetivo = lst.OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Keeps only active companies, sorted by abbreviation.
        /// </summary>
        async Task FillCiaPerforadora()
        {
            IList<CompaniaPerforadoraEnt> lst = await _sqliteServiceCompaniaPerforadoraEnt.GetAll();
            CiaPerforadora = lst.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Each command is created on first read and cached in its field, so bindings always get
        /// the same instance. Finish only pushes the hole list page.
        /// </summary>
        public ICommand FinishCommand { get { return _finishCommand ?? (_finishCommand = new Command(async () => { await page.Navigation.PushAsync(new ListSearchSondajePage()); })); } }
        /// <summary>
        /// The command discards the boolean from SaveCommandExecute; a caller that needs the result
        /// calls the method directly.
        /// </summary>
        public ICommand SaveCommand { get { return _saveCommand ?? (_saveCommand = new Command(async () => { await SaveCommandExecute(); })); } }
        public ICommand DeleteCommand { get { return _deleteCommand ?? (_deleteCommand = new Command(async () => { await DeleteCommandExecute(); })); } }

        public string Este { get { return este; } set { SetProperty(ref este, value); } }

        public string Norte { get { return norte; } set { SetProperty(ref norte, value); } }

        public string Cota { get { return cota; } set { SetProperty(ref cota, value); } }

        public string ProfundidadFinal { get { return profundidadFinal; } set { SetProperty(ref profundidadFinal, value); } }

        public ObservableCollection<ProyectoEnt> Proyectos { get { return proyectos; } set { SetProperty(ref proyectos, value); } }

        /// <summary>
        /// A null project leaves Variables.CurrentProyecto as it was, and the datum list is still
        /// rebuilt for that project. After the first load, a project change also selects the first
        /// datum of the new list through GetFirstValues.
        /// </summary>
        public ProyectoEnt SelectedProyectos
        {
            get { return selectedProyectos; }
            set
            {
                SetProperty(ref selectedProyectos, value);

                if (SelectedProyectos != null)
                {
                    Variables.CurrentProyecto = SelectedProyectos;
                }

                // Same join as the loaders, run against whatever _Datum and _ProyectosDatum hold
                // now. Before those tables are loaded it yields an empty list.
                var lst = (from m in _Datum
                           join t in _ProyectosDatum.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto)
                           on m.iIdDatum equals t.iIdDatum

                           select new { m, t }).Select(a => new DatumEnt
                           {
                               iIdDatum = a.m.iIdDatum,
                               iIdPais = a.m.iIdPais,
                               iIdTipoDatum = a.m.iIdTipoDatum,
                               vAbreviatura = a.m.vAbreviatura,
                               vDescripcion = a.m.vDescripcion,
                               vTextoSistemaCoordenada = a.m.vTextoSistemaCoordenada,
                               vDescripcionIdioma1 = a.m.vDescripcionIdioma1,
                               bExportado = a.m.bExportado,
                               bActivo = a.m.bActivo,
                               vUsuarioCreacion = a.m.vUsuarioCreacion,
                               dFechaCreacion = a.m.dFechaCreacion,
                               vUsuarioModificacion = a.m.vUsuarioModificacion,
                           }).ToList();

                Datums = lst.ToObservableCollection();

                if (SelectedProyectos != null && !firstLoad)
                {
                    GetFirstValues(Datums);
                }
            }
        }

        /// <summary>
        /// Hole name as typed. ValidateSondaje and FillSondaje both read it.
        /// </summary>
        public string Sondaje { get { return sondaje; } set { SetProperty(ref sondaje, value); } }

        public ObservableCollection<DatumEnt> Datums { get { return datums; } set { SetProperty(ref datums, value); } }

        public DatumEnt SelectedDatum { get { return selectedDatum; } set { SetProperty(ref selectedDatum, value); } }

        public ObservableCollection<SistemaPrefijoEnt> Origenes { get { return origenes; } set { SetProperty(ref origenes, value); } }

        public SistemaPrefijoEnt SelectedOrigen { get { return selectedOrigen; } set { SetProperty(ref selectedOrigen, value); } }

        public ObservableCollection<ZonaProyectoEnt> ZonaProyecto { get { return zonproy; } set { SetProperty(ref zonproy, value); } }

        public ZonaProyectoEnt SelectedZonaProyecto { get { return selectedZonProy; } set { SetProperty(ref selectedZonProy, value); } }

        public ObservableCollection<SistemaPrefijoEnt> Objetivo { get { return objetivo; } set { SetProperty(ref objetivo, value); } }

        public SistemaPrefijoEnt SelectedObjetivo { get { return selectedObjetivo; } set { SetProperty(ref selectedObjetivo, value); } }

        public ObservableCollection<CompaniaPerforadoraEnt> CiaPerforadora { get { return ciaperforadora; } set { SetProperty(ref ciaperforadora, value); } }

        public CompaniaPerforadoraEnt SelectedCiaPerforadora { get { return selectedciaperforadora; } set { SetProperty(ref selectedciaperforadora, value); } }

        public string ProfundidadPlaneada { get { return profundidadplaneada; } set { SetProperty(ref profundidadplaneada, value); } }

        /// <summary>
        /// Each set parses the text with the localized date format in the invariant culture and
        /// writes the backing field of StartTime directly, so no StartTime change is raised. Text
        /// in any other format makes the setter throw FormatException.
        /// </summary>
        public string TextDateInit
        {
            get { return textDateInit; }
            set
            {
                SetProperty(ref textDateInit, value);
                startTime = DateTime.ParseExact(textDateInit, Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Same parsing for the end date, written to the backing field of EndTime.
        /// </summary>
        public string TextDateEnd
        {
            get { return textDateEnd; }
            set
            {
                SetProperty(ref textDateEnd, value);
                endTime = DateTime.ParseExact(textDateEnd, Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public bool Orientado { get { return orientado; } set { SetProperty(ref orientado, value); } }

        public string Comment { get { return comment; } set { SetProperty(ref comment, value); } }

        /// <summary>
        /// Read by validation and FillSondaje, and normally filled through the date text setters.
        /// </summary>
        public DateTime StartTime { get { return startTime; } set { SetProperty(ref startTime, value); } }

        public DateTime EndTime { get { return endTime; } set { SetProperty(ref endTime, value); } }



        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        /// <summary>
        /// Refills Opciones with the prefix rows whose parent is the chosen type. When the type
        /// differs from auxTipo, the first option is selected, and that navigates through
        /// SelectedOpcion's setter if the option differs from aux. While auxTipo is null, the
        /// option list changes but the selection does not.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    Opciones = Prefijos
                        .Where(x => x.iIdSistemaPrefijoPadre == this.selectedTiposRegistro.iIdSistemaPrefijo)
                        .ToObservableCollection();
                    if (auxTipo != null)
                    {
                        if (auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                        {
                            SelectedOpcion = Opciones.FirstOrDefault();
                        }
                    }
                }
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }

        /// <summary>
        /// Navigates to the page for a newly chosen option. aux is updated before CurrentSondaje is
        /// checked, so after the no-hole alert, choosing the same option again does nothing. The
        /// alert is not awaited, and a null option only updates the property.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);
                if (aux != SelectedOpcion)
                {
                    if (SelectedOpcion != null)
                    {
                        aux = SelectedOpcion;
                        if (CurrentSondaje != null)
                        {
                            NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                        }
                        else
                        {
                            page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgSondajeNoExiste, Idiomas.MsgOk);
                        }
                    }
                }
            }
        }

        public string VSondaje
        {
            get { return vSondaje; }
            set { SetProperty(ref vSondaje, value); }
        }

        /// <summary>
        /// Changing the total also raises TitMuestras, because that caption embeds the total.
        /// </summary>
        public string VTotalMuestras
        {
            get { return vTotalMuestras; }
            set { SetProperty(ref vTotalMuestras, value); OnPropertyChanged(nameof(TitMuestras)); }
        }

        /// <summary>
        /// True while an existing hole is shown; OnAppearing sets it.
        /// </summary>
        public bool IsVisibleByGrafico
        {
            get { return isVisibleByGrafico; }
            set { SetProperty(ref isVisibleByGrafico, value); }
        }

        /// <summary>
        /// Backing fields for the dashboard series: plan versus real, type and diameter segments,
        /// and the four log depth series.
        /// </summary>
        ObservableCollection<DataItem> seriesDataResumen, secondSeriesDataResumen, seriesDataCaracteristica, secondSeriesDataCaracteristica;
        ObservableCollection<DataItem> seriesDataLogueo, secondSeriesDataLogueo, tercerSeriesDataLogueo, cuarterSeriesDataLogueo;

        public ObservableCollection<DataItem> SeriesDataResumen { get { return seriesDataResumen; } set { SetProperty(ref seriesDataResumen, value); } }
        public ObservableCollection<DataItem> SecondSeriesDataResumen { get { return secondSeriesDataResumen; } set { SetProperty(ref secondSeriesDataResumen, value); } }

        public ObservableCollection<DataItem> SeriesDataCaracteristica { get { return seriesDataCaracteristica; } set { SetProperty(ref seriesDataCaracteristica, value); } }
        public ObservableCollection<DataItem> SecondSeriesDataCaracteristica { get { return secondSeriesDataCaracteristica; } set { SetProperty(ref secondSeriesDataCaracteristica, value); } }

        public ObservableCollection<DataItem> SeriesDataLogueo { get { return seriesDataLogueo; } set { SetProperty(ref seriesDataLogueo, value); } }
        public ObservableCollection<DataItem> SecondSeriesDataLogueo { get { return secondSeriesDataLogueo; } set { SetProperty(ref secondSeriesDataLogueo, value); } }
        public ObservableCollection<DataItem> TercerSeriesDataLogueo { get { return tercerSeriesDataLogueo; } set { SetProperty(ref tercerSeriesDataLogueo, value); } }
        public ObservableCollection<DataItem> CuarterSeriesDataLogueo { get { return cuarterSeriesDataLogueo; } set { SetProperty(ref cuarterSeriesDataLogueo, value); } }
        public ObservableCollection<DataItem> SeriesDataMuestraSondaje
        {
            get { return seriesDataMuestraSondaje; }
            set { SetProperty(ref seriesDataMuestraSondaje, value); }
        }

        public bool IsVisibleByGrafico1
        {
            get { return isVisibleByGrafico1; }
            set { SetProperty(ref isVisibleByGrafico1, value); }
        }

        /// <summary>
        /// Labels that show each picker's chosen value. OnAppearing fills them from the selections.
        /// </summary>
        public string MinaProyectoText { get { return minaProyectoText; } set { SetProperty(ref minaProyectoText, value); } }
        public string DatumText { get { return datumText; } set { SetProperty(ref datumText, value); } }
        public string OrigenText { get { return origenText; } set { SetProperty(ref origenText, value); } }
        public string ZonaProyectoText { get { return zonaProyectoText; } set { SetProperty(ref zonaProyectoText, value); } }
        public string ObjetivoText { get { return objetivoText; } set { SetProperty(ref objetivoText, value); } }
        public string CiaPerforadoraText { get { return ciaPerforadoraText; } set { SetProperty(ref ciaPerforadoraText, value); } }
        /// <summary>
        /// Progress percentages that OnAppearing fills from the server or SQLite. A figure stays
        /// zero when no value is returned.
        /// </summary>
        public double Pct_LIT { get { return _Pct_LIT; } set { SetProperty(ref _Pct_LIT, value); } }
        public double Pct_ALT { get { return _Pct_ALT; } set { SetProperty(ref _Pct_ALT, value); } }
        public double Pct_MIN { get { return _Pct_MIN; } set { SetProperty(ref _Pct_MIN, value); } }
        public double Pct_EST { get { return _Pct_EST; } set { SetProperty(ref _Pct_EST, value); } }
        public double Pct_RQD { get { return _Pct_RQD; } set { SetProperty(ref _Pct_RQD, value); } }
        /// <summary>
        /// Read-only localized captions that hold no state. A trailing (*) marks the fields the
        /// form treats as required.
        /// </summary>
        public string TitOpciones { get { return String.Format("{0}: ", Idiomas.TitOpciones); } }
        public string TitNroSondaje { get { return String.Format("{0}: ", Idiomas.TitNroSondaje); } }
        public string TitMina_Proyecto { get { return String.Format("{0} (*)", Idiomas.TitMina_Proyecto); } }
        public string TitSeleccionarMinaProy { get { return Idiomas.TitSeleccionarMinaProy; } }
        public string TitSondaje { get { return String.Format("{0} (*)", Idiomas.TitSondaje); } }
        public string TitLector { get { return Idiomas.TitLector; } }
        public string TitDatum { get { return String.Format("{0} (*)", Idiomas.TitDatum); } }
        public string TitSeleccionarDatum { get { return Idiomas.TitSeleccionarDatum; } }
        public string TitOrigen { get { return String.Format("{0} (*)", Idiomas.TitOrigen); } }
        public string TitSeleccionarOrigen { get { return Idiomas.TitSeleccionarOrigen; } }
        public string TitZonaProyectoTrim { get { return Idiomas.TitZonaProyectoTrim; } }
        public string TitSeleccionarZonaProyecto { get { return Idiomas.TitSeleccionarZonaProyecto; } }
        public string TitObjetivo { get { return String.Format("{0} (*)", Idiomas.TitObjetivo); } }
        public string TitSeleccionarObjetivo { get { return Idiomas.TitSeleccionarObjetivo; } }
        public string TitCompaniaPerforadora { get { return String.Format("{0} (*)", Idiomas.TitCompaniaPerforadora); } }
        public string TitSelCompaniaPerforadora { get { return Idiomas.TitSelCompaniaPerforadora; } }
        public string TitProfundidadPlaneada { get { return String.Format("{0} (*)", Idiomas.TitProfundidadPlaneada); } }
        public string TitProfundidadFinal { get { return Idiomas.TitProfundidadFinal; } }
        /// <summary>
        /// Removes every occurrence of "de " from the localized date captions.
        /// </summary>
        public string TitFechaInicio { get { return Idiomas.TitFechaInicio.Replace("de ", string.Empty); } }
        public string TitFechaFin { get { return Idiomas.TitFechaFin.Replace("de ", string.Empty); } }
        public string TitEsOrientado { get { return Idiomas.TitEsOrientado; } }
        public string TitComentario { get { return Idiomas.TitComentario; } }
        public string TitDashboard { get { return Idiomas.TitDashboard; } }
        public string TitPlanvsReal { get { return Idiomas.TitPlanvsReal; } }
        public string TitPlan { get { return Idiomas.TitPlan; } }
        public string TitReal { get { return Idiomas.TitReal; } }
        public string TitCaracteristicas { get { return Idiomas.TitCaracteristicas; } }
        public string TitTipo { get { return Idiomas.TitTipo; } }
        public string TitDiametro { get { return Idiomas.TitDiametro; } }
        public string TitLogueo { get { return Idiomas.TitLogueo; } }
        public string TitLitologia { get { return Idiomas.TitLitologia; } }
        public string TitAlteracion { get { return Idiomas.TitAlteracion; } }
        public string TitMineralogia { get { return Idiomas.TitMineralogia; } }
        public string TitEstructura { get { return Idiomas.TitEstructura; } }
        public string TitRQD { get { return Idiomas.TitRQD; } }
        /// <summary>
        /// Joins the caption with the current sample total, and is refreshed whenever
        /// VTotalMuestras changes.
        /// </summary>
        public string TitMuestras { get { return String.Format("{0}: {1}", Idiomas.TitMuestras, VTotalMuestras); } }
        public string TitLitologiaAbrev { get { return Idiomas.TitLitologiaAbrev; } }
        public string TitAlteracionAbrev { get { return Idiomas.TitAlteracionAbrev; } }
        public string TitMineralogiaAbrev { get { return Idiomas.TitMineralogiaAbrev; } }
        public string TitEstructuraAbrev { get { return Idiomas.TitEstructuraAbrev; } }
        /// <summary>
        /// The version controls are always hidden and disabled.
        /// </summary>
        public bool IsVisibleVersion { get { return false; } }
        public bool IsEnabledVersion { get { return false; } }

        /// <summary>
        /// Raised with 1 after a load without a hole, and with 2 once a hole is loaded or saved. A
        /// handler is optional, because every call uses ?.Invoke.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);
        public event DelegateOptionMenu onOptionsMenu;

        /// <summary>
        /// One chart point. Category holds the axis or slice text and Value its size; Label is set
        /// only on the characteristic segments.
        /// </summary>
        public class DataItem
        {
            public string Category { get; set; }
            public double Value { get; set; }
            public object Label { get; set; }
        }
    }
}
