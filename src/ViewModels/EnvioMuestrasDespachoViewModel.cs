/*
 * Drives a Xamarin.Forms screen that creates, edits and deletes a DespachoEnt shipment and builds
 * its Excel reports. It reads and writes through the server client when Common.Variables.OnLine is
 * true, and through the local SQLite services otherwise. OnAppearing loads the lookup lists, picks
 * a project, proposes a new shipment code and, when currentDespacho is set, restores that
 * shipment's choices. The selection setters cascade: laboratory to preparation methods, analysis
 * set to laboratory methods, card type to sampling types, and project to prospects. Save and
 * report share the EnEjecucion guard, and onOptionsMenu tells the page whether a shipment exists.
 */
#region Resources
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using static DrameVia.Common.General;
using DrameVia.Services.Sqlite;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using DrameVia.Common;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Xamarin.Essentials;
using DrameVia.Models.Seguridad;

#endregion

namespace DrameVia.ViewModels
{
    /// <summary>
    /// currentDespacho decides the mode of the whole screen. When it is null, a new shipment is
    /// being entered; otherwise one is being edited. OnAppearing, SaveCommandExecute,
    /// DeleteCommandExecute and GenerarRptCommandExecute each branch on it.
    /// </summary>
    public class EnvioMuestrasDespachoViewModel : BaseViewModel
    {

        /// <summary>
        /// Set while SaveCommandExecute or GenerarRptCommandExecute runs and cleared in their
        /// finally blocks. Either method returns at once while it is set, so a second tap cannot
        /// start a parallel save or report. DeleteCommandExecute does not check it.
        /// </summary>
        private bool EnEjecucion;

        #region Services
        private SqliteServiceDespachoTramoEnt _sqliteServiceDespachoTramoEnt;
        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceLaboratorioEnt _sqliteServiceLaboratorioEnt;
        private SqliteServiceMetodoPreparacionEntEnt _sqliteServiceMetodoPreparacionEnt;
        private SqliteServiceConjuntoAnalisisEnt _sqliteServiceConjuntoAnalisisEnt;
        private SqliteServiceTipoMuestreoEnt _sqliteServiceTipoMuestreoEnt;
        private SqliteServiceProspectoEnt _sqliteServiceProspectoEnt;
        private SqliteServiceConjuntoAnalisisMetodoEnt _sqliteServiceConjuntoAnalisisMetodoEnt;
        private SqliteServiceDespachoEnt _sqliteServiceDespachoEnt;
        private SqliteServiceMetodoLaboratorioEnt _sqliteServiceMetodoLaboratorioEnt;
        #endregion
        /// <summary>
        /// Null while a new shipment is entered. It is public and settable, so it can be given
        /// before the page appears to open an existing shipment. A successful save replaces it with
        /// the saved shipment.
        /// </summary>
        public DespachoEnt currentDespacho { get; set; }
        public event DelegateOptionMenu onOptionsMenu;
        /// <summary>
        /// Holds the record-type entry that OnAppearing selects itself. The SelectedTiposRegistro
        /// setter compares each new value with it, so this initial selection does not trigger
        /// navigation.
        /// </summary>
        private SistemaPrefijoEnt aux;
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;
        private ICommand _generarRptCommand;
        /// <summary>
        /// Unfiltered lookup lists. The SelectedLaboratorio, SelectedSistemaPrefijos and
        /// SelectedConjuntoAnalisis setters filter these into the bound ObservableCollections, so
        /// these lists must be loaded before any of those selections is made.
        /// </summary>
        private List<MetodoPreparacionEnt> _metodosPreparacion;
        private List<TipoMuestreoEnt> _tiposMuestreo;
        private List<ConjuntoAnalisisMetodoEnt> _ConjuntoAnalisisMetodos;
        private List<MetodoLaboratorioEnt> _MetodosLaboratorio;
        private string auxMuestra = string.Empty;
        private ObservableCollection<ProyectoEnt> proyectos;
        private ObservableCollection<SistemaPrefijoEnt> sistemaPrefijos;
        private ObservableCollection<LaboratorioEnt> laboratorios;
        private ObservableCollection<MetodoPreparacionEnt> metodosPreparacion;
        private ObservableCollection<ConjuntoAnalisisEnt> conjuntoAnalisis;
        private ObservableCollection<TipoMuestreoEnt> tiposMuestreo;
        /// <summary>
        /// _Prospectos keeps every loaded prospect plus the placeholder entry. prospectos holds
        /// only the active prospects of the current project, which is the list the picker shows.
        /// </summary>
        private ObservableCollection<ProspectoEnt> _Prospectos;
        private ObservableCollection<ProspectoEnt> prospectos;
        private ObservableCollection<MetodoLaboratorioEnt> conjuntoAnalisisMetodos;
        private ProyectoEnt selectedProyectos;
        private ProspectoEnt selectedProspectos;
        private LaboratorioEnt selectedLaboratorio;
        private MetodoPreparacionEnt selectedMetodo;
        private ConjuntoAnalisisEnt selectedConjuntoAnalisis;
        private SistemaPrefijoEnt selectedSistemaPrefijos;
        private TipoMuestreoEnt selectedTiposMuestreo;
        /// <summary>
        /// Server client used for every online read in this class. Offline reads go to the SQLite
        /// services above instead.
        /// </summary>
        private DrameVia.Common.ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        private string vDespacho = string.Empty;
        private string vTransportista = string.Empty;
        private string vLugarEnvio = string.Empty;
        private string comment = string.Empty;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;
        private string vEnvio = string.Empty;
        public string minaProyectoText = string.Empty;
        public string vetaText = string.Empty;
        public string laboratorioText = string.Empty;
        public string metodoPreparacionText = string.Empty;
        public string analisisSuiteText = string.Empty;
        public string tipoTarjetaText = string.Empty;
        public string tipoMuestreoText = string.Empty;
        public string msgGenerandoReporte = string.Empty;

        /// <summary>
        /// Creates one instance of each SQLite service and empty lists. MetodosPreparacion,
        /// TiposMuestreo and ConjuntoAnalisisMetodos must start non-null because the cascade
        /// setters call Clear() on them before replacing them. TiposRegistro and Prospectos stay
        /// null until OnAppearing fills them.
        /// </summary>
        public EnvioMuestrasDespachoViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitEnvios;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            MsgGenerandoReporte = string.Empty;
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceLaboratorioEnt = new SqliteServiceLaboratorioEnt();
            _sqliteServiceMetodoPreparacionEnt = new SqliteServiceMetodoPreparacionEntEnt();
            _sqliteServiceConjuntoAnalisisEnt = new SqliteServiceConjuntoAnalisisEnt();
            _sqliteServiceTipoMuestreoEnt = new SqliteServiceTipoMuestreoEnt();
            _sqliteServiceProspectoEnt = new SqliteServiceProspectoEnt();
            _sqliteServiceConjuntoAnalisisMetodoEnt = new SqliteServiceConjuntoAnalisisMetodoEnt();
            _sqliteServiceDespachoEnt = new SqliteServiceDespachoEnt();
            _sqliteServiceDespachoTramoEnt = new SqliteServiceDespachoTramoEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
            _sqliteServiceMetodoLaboratorioEnt = new SqliteServiceMetodoLaboratorioEnt();

            _metodosPreparacion = new List<MetodoPreparacionEnt>();
            _tiposMuestreo = new List<TipoMuestreoEnt>();
            _ConjuntoAnalisisMetodos = new List<ConjuntoAnalisisMetodoEnt>();
            _MetodosLaboratorio = new List<MetodoLaboratorioEnt>();
            MetodosPreparacion = new ObservableCollection<MetodoPreparacionEnt>();
            SistemaPrefijos = new ObservableCollection<SistemaPrefijoEnt>();
            Laboratorios = new ObservableCollection<LaboratorioEnt>();
            ConjuntoAnalisis = new ObservableCollection<ConjuntoAnalisisEnt>();
            _Prospectos = new ObservableCollection<ProspectoEnt>();
            TiposMuestreo = new ObservableCollection<TipoMuestreoEnt>();
            ConjuntoAnalisisMetodos = new ObservableCollection<MetodoLaboratorioEnt>();
            Proyectos = new ObservableCollection<ProyectoEnt>();
        }

        /// <summary>
        /// Returns early while Common.Variables.CurrentPage already names this view model;
        /// otherwise it records itself there and loads. The load runs under IsBusy, and any
        /// exception becomes an alert, because an async void method cannot pass an exception to its
        /// caller.
        /// </summary>
        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            if (Common.Variables.CurrentPage == nameof(EnvioMuestrasDespachoViewModel))
                return;

            Common.Variables.CurrentPage = nameof(EnvioMuestrasDespachoViewModel);

            IsBusy = true;

            try
            {
                // Menu mode 1 is sent for a new shipment and 2 for an existing one.
                // SaveCommandExecute also sends 2 after a successful save.
                if (currentDespacho == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                this.Proyectos = Common.Variables.Proyectos.ToObservableCollection();

                // Prefers the first active project whose iIdOrigenProyecto is 63, and falls back
                // to the first active project. Each assignment goes through the SelectedProyectos
                // setter, which also sets Common.Variables.CurrentProyecto and refilters the
                // prospect list.
                SelectedProyectos = proyectos.Where(x => x.iIdOrigenProyecto == 63 && x.bActivo.Equals(true)).FirstOrDefault();

                if (SelectedProyectos == null)
                {
                    SelectedProyectos = proyectos.Where(x => x.bActivo.Equals(true)).FirstOrDefault();
                }

                // With no active project there is no abbreviation for the shipment code, so
                // loading stops here. The finally block still clears IsBusy.
                if (SelectedProyectos == null)
                    return;

                MinaProyectoText = SelectedProyectos.vDescripcion;

                if (Common.Variables.OnLine)
                {
                    // Record types are the prefix entries of entity 84, and the result is filtered
                    // to entity 84 again before use. This list feeds the SelectedTiposRegistro
                    // navigation picker.
                    var listaPrefijo = await processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede, 84, "es-PE");
                    listaPrefijo = listaPrefijo.Where(x => x.iIdSistemaEntidad == 84).ToList();

                    TiposRegistro = listaPrefijo.ToObservableCollection();

                    // aux must be set to the same entry before SelectedTiposRegistro is assigned.
                    // The setter returns early when the new value equals aux, so this default
                    // selection neither navigates to a detail page nor shows the missing-shipment
                    // alert.
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2690).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2690).FirstOrDefault();

                    var lstSistemaPrefijos = await processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede, 26, "es-PE");
                    // Card types are the active prefix entries of entity 26. The laboratory list
                    // keeps only active labs, ordered by abbreviation.
                    SistemaPrefijos = lstSistemaPrefijos.Where(x => x.iIdSistemaEntidad == 26 && x.bActivo == true).ToObservableCollection();

                    var lstLaboratorio = await processDataServer.GetAllLaboratorio(Common.Variables.CurrentSede, "es-PE");
                    Laboratorios = lstLaboratorio.Where(e => e.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection<LaboratorioEnt>();

                    var lstConjAnalisis = await processDataServer.GetAllConjuntoAnalisis(Common.Variables.CurrentSede, "es-PE");
                    ConjuntoAnalisis = lstConjAnalisis.Where(x => x.bActivo == true).ToObservableCollection<ConjuntoAnalisisEnt>();

                    var lstProspectos = await processDataServer.GetAllProspecto(Common.Variables.CurrentSede, "es-PE");
                    // A placeholder prospect with abbreviation "--" and the MsgInitPicker text is
                    // appended. It carries the current project's id so it passes the project
                    // filter, and Prospectos is then sorted by description.
                    lstProspectos.Add(new ProspectoEnt { vAbreviatura = "--", vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdProyecto = Variables.CurrentProyecto.iIdProyecto });
                    _Prospectos = lstProspectos.ToObservableCollection<ProspectoEnt>();
                    Prospectos = _Prospectos.Where(x => x.bActivo == true && x.iIdProyecto == Common.Variables.CurrentProyecto.iIdProyecto).OrderBy(e => e.vDescripcion).ToObservableCollection<ProspectoEnt>();

                    // The four lists loaded next stay whole in private fields. The cascade setters
                    // read them, so they must be filled before the restore block below assigns
                    // laboratory, card type and analysis set.
                    _metodosPreparacion = await processDataServer.GetAllMetodoPreparacion(Common.Variables.CurrentSede, "es-PE");

                    _tiposMuestreo = await processDataServer.GetAllTipoMuestreo(Common.Variables.CurrentSede, "es-PE");

                    _ConjuntoAnalisisMetodos = await processDataServer.GetAllConjuntoAnalisisMetodo(Common.Variables.CurrentSede, "es-PE");

                    _MetodosLaboratorio = await processDataServer.GetAllMetodoLaboratorio(Common.Variables.CurrentSede, "es-PE");

                    var vAbreviatura = string.Empty;
                    // The code prefix comes from the selected project.
                    vAbreviatura = SelectedProyectos.vAbreviatura;
                    // A new code is proposed from the project abbreviation on every load. When an
                    // existing shipment is opened, the code is overwritten by that shipment's own
                    // vDespacho a few lines further down.
                    vAbreviatura = await getCodigoEnvioMovil(vAbreviatura, Variables.language.Av);
                    VDespacho = vAbreviatura;

                    if (currentDespacho != null)
                    {
                        // Restore order matters. The project goes first because its setter clears
                        // the prospect selection. The laboratory comes before the method, and the
                        // card type before the sampling type, because those setters rebuild and
                        // clear the dependent list that the following lookup searches.
                        SelectedProyectos = proyectos.Where(x => x.iIdProyecto == currentDespacho.iIdProyecto).FirstOrDefault();
                        VEnvio = currentDespacho.vDespacho;                      
                        SelectedProspectos = prospectos.Where(x => x.iIdProspecto == currentDespacho.iIdProspecto).FirstOrDefault();
                        VDespacho = currentDespacho.vDespacho;
                        SelectedLaboratorio = laboratorios.Where(x => x.iIdLaboratorio == currentDespacho.iIdLaboratorio).FirstOrDefault();
                        SelectedMetodo = metodosPreparacion.Where(x => x.iIdMetodoPreparacion == currentDespacho.iIdMetodoPreparacion).FirstOrDefault();
                        SelectedConjuntoAnalisis = conjuntoAnalisis.Where(x => x.iIdConjuntoAnalisis == currentDespacho.iIdConjuntoAnalisis).FirstOrDefault();
                        VTransportista = currentDespacho.vTransportista;
                        VLugarEnvio = currentDespacho.vLugarEnvio;
                        SelectedSistemaPrefijos = sistemaPrefijos.Where(x => x.iIdSistemaPrefijo == currentDespacho.iIdTipoTarjeta).FirstOrDefault();
                        SelectedTiposMuestreo = tiposMuestreo.Where(x => x.iIdTipoMuestreo == currentDespacho.iIdTipoMuestreo).FirstOrDefault();
                        Comment = currentDespacho.vObservacion;

                        await Task.Delay(100);

                        // The prospect list is fetched again and the shipment's prospect selected
                        // once more. This time the list is filtered by the shipment's project,
                        // which the SelectedProyectos assignment above made current.
                        var lstProspectos1 = await processDataServer.GetAllProspecto(Common.Variables.CurrentSede, "es-PE");
                        lstProspectos1.Add(new ProspectoEnt { vAbreviatura = "--", vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdProyecto = Variables.CurrentProyecto.iIdProyecto });
                        _Prospectos = lstProspectos1.ToObservableCollection<ProspectoEnt>();
                        Prospectos = _Prospectos.Where(x => x.bActivo == true && x.iIdProyecto == Common.Variables.CurrentProyecto.iIdProyecto).OrderBy(e => e.vDescripcion).ToObservableCollection<ProspectoEnt>();
                        SelectedProspectos = prospectos.Where(x => x.iIdProspecto == currentDespacho.iIdProspecto).FirstOrDefault();


                        // Each selection that was found copies its label into the matching Text
                        // property. In this online branch the preparation method and analysis set
                        // show abbreviations, while the offline branch shows descriptions.
                        if (SelectedProyectos != null)
                        {
                            if (SelectedProyectos.iIdProyecto != null)
                            {
                                MinaProyectoText = SelectedProyectos.vDescripcion;
                            }
                        }

                        // The prospect label is set only when the selected prospect carries a
                        // project id.
                        if (SelectedProspectos != null)
                        {
                            if (SelectedProspectos.iIdProyecto != null)
                            {
                                VetaText = SelectedProspectos.vDescripcion;
                            }
                        }

                        if (SelectedLaboratorio != null)
                        {
                            if (SelectedLaboratorio.iIdLaboratorio != null)
                            {
                                LaboratorioText = SelectedLaboratorio.vDescripcion;
                            }
                        }

                        if (SelectedMetodo != null)
                        {
                            if (SelectedMetodo.iIdMetodoPreparacion != null)
                            {
                                MetodoPreparacionText = SelectedMetodo.vAbreviatura;
                            }
                        }

                        if (SelectedConjuntoAnalisis != null)
                        {
                            if (SelectedConjuntoAnalisis.iIdConjuntoAnalisis != null)
                            {
                                AnalisisSuiteText = SelectedConjuntoAnalisis.vAbreviatura;
                            }
                        }

                        if (SelectedSistemaPrefijos != null)
                        {
                            if (SelectedSistemaPrefijos.iIdSistemaPrefijo != null)
                            {
                                TipoTarjetaText = SelectedSistemaPrefijos.vDescripcion;
                            }
                        }

                        if (SelectedTiposMuestreo != null)
                        {
                            if (SelectedTiposMuestreo.iIdTipoMuestreo != null)
                            {
                                TipoMuestreoText = SelectedTiposMuestreo.vDescripcion;
                            }
                        }
                    }
                }
                else
                {
                    // Offline, the same lookups come from the local SQLite tables through the Fill
                    // methods. These apply the same entity, active and project filters as the
                    // online branch, including the placeholder prospect.
                    await FillTiposRegistro();

                    // As in the online branch, aux is set before SelectedTiposRegistro so the
                    // default record type does not navigate.
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2690).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2690).FirstOrDefault();

                    await FillAllSistemaPrefijos();
                    await FillAllLaboratorios();
                    await FillAllConjuntoAnalisis();
                    await FillAllProspectos();
                    await FillAllMetodosPreparacion();
                    await FillAllTiposMuestreo();
                    await FillAllConjuntoAnalisisMetodos();
                    await FillMetodosLaboratorio();

                    string vAbreviatura = string.Empty;
                    vAbreviatura = SelectedProyectos.vAbreviatura;
                    // getCodigoEnvioMovil counts existing codes through the local SQLite shipment
                    // service in both branches, not through the server.
                    vAbreviatura = await getCodigoEnvioMovil(vAbreviatura, Variables.language.Av);
                    VDespacho = vAbreviatura;

                    if (currentDespacho != null)
                    {
                        // Same restore order as online: project, then prospect, laboratory before
                        // method, and card type before sampling type, so each lookup searches the
                        // list its parent setter just built.
                        SelectedProyectos = proyectos.Where(x => x.iIdProyecto == currentDespacho.iIdProyecto).FirstOrDefault();
                        VEnvio = currentDespacho.vDespacho;
                        SelectedProspectos = prospectos.Where(x => x.iIdProspecto == currentDespacho.iIdProspecto).FirstOrDefault();
                        VDespacho = currentDespacho.vDespacho;
                        SelectedLaboratorio = laboratorios.Where(x => x.iIdLaboratorio == currentDespacho.iIdLaboratorio).FirstOrDefault();
                        SelectedMetodo = metodosPreparacion.Where(x => x.iIdMetodoPreparacion == currentDespacho.iIdMetodoPreparacion).FirstOrDefault();
                        SelectedConjuntoAnalisis = conjuntoAnalisis.Where(x => x.iIdConjuntoAnalisis == currentDespacho.iIdConjuntoAnalisis).FirstOrDefault();
                        VTransportista = currentDespacho.vTransportista;
                        VLugarEnvio = currentDespacho.vLugarEnvio;
                        SelectedSistemaPrefijos = sistemaPrefijos.Where(x => x.iIdSistemaPrefijo == currentDespacho.iIdTipoTarjeta).FirstOrDefault();
                        SelectedTiposMuestreo = tiposMuestreo.Where(x => x.iIdTipoMuestreo == currentDespacho.iIdTipoMuestreo).FirstOrDefault();
                        Comment = currentDespacho.vObservacion;

                        await Task.Delay(100);

                        // FillAllProspectos reloads the prospects with CurrentProyecto now set to
                        // the shipment's project. The shipment's prospect is then selected from
                        // that list.
                        await FillAllProspectos();
                        SelectedProspectos = prospectos.Where(x => x.iIdProspecto == currentDespacho.iIdProspecto).FirstOrDefault();

                        if (SelectedProyectos != null)
                        {
                            if (SelectedProyectos.iIdProyecto != null)
                            {
                                MinaProyectoText = SelectedProyectos.vDescripcion;
                            }
                        }

                        if (SelectedProspectos != null)
                        {
                            if (SelectedProspectos.iIdProyecto != null)
                            {
                                VetaText = SelectedProspectos.vDescripcion;
                            }
                        }

                        if (SelectedLaboratorio != null)
                        {
                            if (SelectedLaboratorio.iIdLaboratorio != null)
                            {
                                LaboratorioText = SelectedLaboratorio.vDescripcion;
                            }
                        }

                        if (SelectedMetodo != null)
                        {
                            if (SelectedMetodo.iIdMetodoPreparacion != null)
                            {
                                // Offline, the preparation method and analysis set labels use
                                // vDescripcion rather than vAbreviatura.
                                MetodoPreparacionText = SelectedMetodo.vDescripcion;
                            }
                        }

                        if (SelectedConjuntoAnalisis != null)
                        {
                            if (SelectedConjuntoAnalisis.iIdConjuntoAnalisis != null)
                            {
                                AnalisisSuiteText = SelectedConjuntoAnalisis.vDescripcion;
                            }
                        }

                        if (SelectedSistemaPrefijos != null)
                        {
                            if (SelectedSistemaPrefijos.iIdSistemaPrefijo != null)
                            {
                                TipoTarjetaText = SelectedSistemaPrefijos.vDescripcion;
                            }
                        }

                        if (SelectedTiposMuestreo != null)
                        {
                            if (SelectedTiposMuestreo.iIdTipoMuestreo != null)
                            {
                                TipoMuestreoText = SelectedTiposMuestreo.vDescripcion;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure partway through leaves whatever lists and selections were already set.
                // The user only sees the exception message.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Builds a code shaped like GE-{project}-{MMM}{YY}-{NN}. MMM is a three-letter month, YY
        /// the year's last two digits, and NN one more than the count of stored codes with that
        /// prefix, kept to two digits. For example, project "AB" on day 10 of March with 4 stored
        /// codes gives GE-AB-MAR{YY}-05.
        /// </summary>
        async Task<string> getCodigoEnvioMovil(string vAbreviatura, string vLanguage)
        {
            // Only this normalized form matches the comparisons in the switch. Any other value,
            // including an empty one, gives the English abbreviations, and a null value throws on
            // Trim.
            if (vLanguage.Trim().ToUpper().Equals("ES-PE"))
            {
                vLanguage = "es-PE";
            }

            string newCodigoEnvio = "GE-{0}-{1}{2}-{3}";
            string CodProyecto = vAbreviatura;
            string MMM = "";
            string YY = "";
            string correlativo = "00";
            string _YY_MM_DD = "";
            int iCantidad = 0;

            DateTime dFechaActual = DateTime.Now;
            int iDay = 0;
            DateTime dFechaProceso = DateTime.Now;
            //Validar el último día del mes
            DateTime lastDayOfMonth = new DateTime(dFechaActual.Year, dFechaActual.Month, 1);
            DateTime firstDayOfNextMonth;
            // December needs its own branch because Month + 1 would be 13, which the DateTime
            // constructor rejects.
            if (dFechaActual.Month == 12)
            {
                firstDayOfNextMonth = new DateTime(dFechaActual.Year + 1, 1, 1);
            } 
            else
            {
                firstDayOfNextMonth = new DateTime(dFechaActual.Year, dFechaActual.Month + 1, 1);
            }
            
            TimeSpan iRange = firstDayOfNextMonth - lastDayOfMonth;

            int iDaysInMonth = (int)iRange.TotalDays;

            iDay = dFechaActual.Day;
            // Cut-off for moving to next month: in a 31-day month, days 26 to 31 move; in any
            // shorter month, days 25 onward move. So in a 30-day month day 24 stays and day 25
            // moves. AddMonths carries the year, so late December yields JAN/ENE with the next
            // year's YY.
            if (iDaysInMonth == 31)
            {
                if (iDay > 25)
                {
                    dFechaProceso = dFechaActual.AddMonths(1);
                }
            }
            else
            {
                if (iDay > 24)
                {
                    dFechaProceso = dFechaActual.AddMonths(1);
                }
            }

            // yyyyMMdd gives eight digits. Characters 2–3 are the year's last two digits and
            // characters 4–5 the month, which selects the abbreviation below.
            _YY_MM_DD = dFechaProceso.ToString("yyyyMMdd");
            YY = _YY_MM_DD.Substring(2, 2);

            switch (_YY_MM_DD.Substring(4, 2))
            {
                case "01":
                    MMM = vLanguage == "es-PE" ? "ENE" : "JAN";
                    break;
                case "02":
                    MMM = vLanguage == "es-PE" ? "FEB" : "FEB";
                    break;
                case "03":
                    MMM = vLanguage == "es-PE" ? "MAR" : "MAR";
                    break;
                case "04":
                    MMM = vLanguage == "es-PE" ? "ABR" : "APR";
                    break;
                case "05":
                    MMM = vLanguage == "es-PE" ? "MAY" : "MAY";
                    break;
                case "06":
                    MMM = vLanguage == "es-PE" ? "JUN" : "JUN";
                    break;
                case "07":
                    MMM = vLanguage == "es-PE" ? "JUL" : "JUL";
                    break;
                case "08":
                    MMM = vLanguage == "es-PE" ? "AGO" : "AUG";
                    break;
                case "09":
                    MMM = vLanguage == "es-PE" ? "SET" : "SEP";
                    break;
                case "10":
                    MMM = vLanguage == "es-PE" ? "OCT" : "OCT";
                    break;
                case "11":
                    MMM = vLanguage == "es-PE" ? "NOV" : "NOV";
                    break;
                case "12":
                    MMM = vLanguage == "es-PE" ? "DIC" : "DEC";
                    break;
            }

            // The count is requested for GE-{project}-{MMM}{YY}, without the trailing dash and
            // number.
            var vBusqueda = "GE-" + CodProyecto + "-" + MMM + YY;
            var cnts = await _sqliteServiceDespachoEnt.GetCountCodigo(vBusqueda);

            // The first row's iCantidadMuestra is taken as the number of codes already used. The
            // service must return at least one row, or the index throws.
            iCantidad = (int)cnts[0].iCantidadMuestra;

            // Prepends "00" and keeps the last two characters. A count of 4 gives "005", kept as
            // "05". A count of 11 gives "0012", kept as "12". A count of 99 gives "00100", kept as
            // "00".
            correlativo = correlativo + (iCantidad + 1).ToString();

            newCodigoEnvio = string.Format(newCodigoEnvio, CodProyecto, MMM, YY, correlativo.Substring(correlativo.Length - 2));

            return newCodigoEnvio;
        }

        /// <summary>
        /// Does nothing without a current shipment or when the user declines. Online, it sends the
        /// shipment with SendTask Delete and only warns if the server refuses. Offline, it removes
        /// the shipment and its tramos and passes each sample and control sample to
        /// DesasociarDespacho instead of removing them. In both cases the page is popped
        /// afterwards, even after a refused online delete.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (currentDespacho == null)
                    return;

                var ans = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, Idiomas.MsgConfirmarEliminarEnvio, Idiomas.MsgSi, Idiomas.MsgNo);
                if (!ans)
                    return;

                if (Common.Variables.OnLine)
                {
                    var sync = new SynchronizationViewModel(null);
                    var sendEnviar = new EnviarMuestrasEnt();
                    sendEnviar.Sede = Common.Variables.CurrentSede;

                    var xDespacho = currentDespacho;
                    xDespacho.Status = true;
                    xDespacho.SendTask = (int)EnumsRegisterTask.Delete;
                    sendEnviar.Despacho = xDespacho;

                    // The server receives the signed-in user as the modifier of the deleted
                    // shipment.
                    sendEnviar.Despacho.vUsuarioModificacion = Common.Variables.CurrentUsuario.vUsuario;
                    bool isSend = await sync.ServiceSendDataDespacho(sendEnviar);
                    if (!isSend)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                    }
                }
                else
                {
                    await _sqliteServiceDespachoEnt.Remove(currentDespacho);

                    // The shipment row is removed first, then its tramos are found by shipment id
                    // and removed one by one. iIdDespacho.Value throws if the id is null.
                    var tramos = await _sqliteServiceDespachoTramoEnt.GetByDespacho(currentDespacho.iIdDespacho.Value);
                    foreach (var tramo in tramos)
                    {
                        await _sqliteServiceDespachoTramoEnt.Remove(tramo);
                    }

                    List<MuestraEnt> muestras = await _sqliteServiceMuestraEnt.GetByIdDespacho(currentDespacho.iIdDespacho.Value);
                    foreach (var muestra in muestras)
                    {
                        await _sqliteServiceMuestraEnt.DesasociarDespacho(muestra);
                    }

                    IList<MuestraControlEnt> controls = await _sqliteServiceMuestraControlEnt.GetAllByDespacho(currentDespacho.iIdDespacho.Value);
                    foreach (var control in controls)
                    {
                        await _sqliteServiceMuestraControlEnt.DesasociarDespacho(control);
                    }
                }

                await page.Navigation.PopAsync();
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Each command is created on first access and cached in its backing field, so every
        /// binding gets the same instance. SaveCommand ignores the bool that SaveCommandExecute
        /// returns.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new Command(async () => { var success = await SaveCommandExecute(); }));
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new Command(async () => { await DeleteCommandExecute(); }));
            }
        }

        public ICommand FinishCommand
        {
            get
            {
                // FinishCommand pushes the shipment list page on top of this one rather than
                // popping back.
                return _finishCommand ?? (_finishCommand = new Command(async () => { await page.Navigation.PushAsync(new ListSearchEnvioMuestrasPage()); }));
            }
        }
        public ICommand GenerarRptCommand
        {
            get
            {
                return _generarRptCommand ?? (_generarRptCommand = new Command(async () => { await GenerarRptCommandExecute(); }));
            }
        }

        /// <summary>
        /// Builds the internal tracking workbook first. Only if that succeeds does it build the
        /// laboratory workbook: RptLaboratorioInterno when the selected laboratory's type equals
        /// Constantes.TipoLabInterno, and RptLaboratorioExterno otherwise. It returns silently when
        /// another save or report is running or no shipment is loaded.
        /// </summary>
        private async Task GenerarRptCommandExecute()
        {
            if (EnEjecucion)
                return;

            if (currentDespacho == null)
                return;

            EnEjecucion = true;
            IsBusy = true;
            MsgGenerandoReporte = Idiomas.MsgGenerandoReporte;

            List<DespachoTramoEnt> listaDespachoTramo = new List<DespachoTramoEnt>();
            List<MuestraControlEnt> listaMuestraControlQAQC = new List<MuestraControlEnt>();
            List<MuestraControlEnt> listaMuestraControlQAQCDup = new List<MuestraControlEnt>();
            List<SistemaPrefijoEnt> listaSistemaPrefijo = new List<SistemaPrefijoEnt>();
            SistemaPrefijoEnt sistemaPrefijoEnt = new SistemaPrefijoEnt();
            List<UsuarioEnt> listaUsuarioAccesoWeb = new List<UsuarioEnt>();
            List<UsuarioEnt> listaUsuarioResultado = new List<UsuarioEnt>();
            SistemaUsuarioEnt usuarioEnvio = new SistemaUsuarioEnt();

            string vLaboratorio = string.Empty;
            string vMetodosAnalisisSuite = string.Empty;
            string vCorreoResultado = string.Empty;
            string vRechazoFino = string.Empty;
            string vRechazoGrueso = string.Empty;
            string vMensajeError = string.Empty;

            bool resultado = false;
            SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            SqliteServiceSistemaUsuarioEnt _sqliteServiceSistemaUsuarioEnt = new SqliteServiceSistemaUsuarioEnt();

            try
            {
                if (Common.Variables.OnLine)
                {
                    // Online, the control samples are fetched twice and split by
                    // iIdSubTipoMuestraControl. Entries with a subtype form the QAQC standards
                    // list; entries without one form the duplicates list. The prefix list is
                    // requested with entity 0 and searched below by entity id.
                    listaDespachoTramo = await processDataServer.GetAllDespachoTramo(Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                    listaMuestraControlQAQC = await processDataServer.GetAllMuestraControlByDespacho(Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                    listaMuestraControlQAQC = listaMuestraControlQAQC.FindAll(x => x.iIdSubTipoMuestraControl != null);
                    listaMuestraControlQAQCDup = await processDataServer.GetAllMuestraControlByDespacho(Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                    listaMuestraControlQAQCDup = listaMuestraControlQAQCDup.FindAll(x => x.iIdSubTipoMuestraControl == null);
                    listaSistemaPrefijo = await processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede, 0, "es-PE");
                    var listaSistemaUsuario = await processDataServer.GetAllSistemaUsuarioPELBEFEN(Common.Variables.CurrentSede, null, "es-PE");

                    // The sending user is the shipment's creator, matched ignoring case and
                    // surrounding spaces, whose role contains ADMIN, GEOLOGO or MODELADOR. With no
                    // match, Find returns the default value and that is passed to the laboratory
                    // report.
                    usuarioEnvio = listaSistemaUsuario.Find(x => (x.vUsuario.Trim().ToUpper().Equals(currentDespacho.vUsuarioCreacion.Trim().ToUpper())) &&
                                                        (x.vRol.ToUpper().Contains("ADMIN") || x.vRol.ToUpper().Contains("GEOLOGO") || x.vRol.ToUpper().Contains("MODELADOR")));

                }
                else
                {
                    // Offline, standards and duplicates come from
                    // GetAllMuestraControlLocalDBAsync, which splits them by whether the subtype
                    // exists in the local table. The sending user is the user signed in now, not
                    // the shipment's creator.
                    listaDespachoTramo = await _sqliteServiceDespachoTramoEnt.GetByDespacho(currentDespacho.iIdDespacho.Value);
                    listaMuestraControlQAQC = await GetAllMuestraControlLocalDBAsync(true);
                    listaMuestraControlQAQCDup = await GetAllMuestraControlLocalDBAsync(false);

                    var listaSistemaPrefifjo = await _sqliteServiceSistemaPrefijoEnt.GetAll();
                    listaSistemaPrefijo = listaSistemaPrefifjo.ToList();

                    var listaSistemaUsuario = await _sqliteServiceSistemaUsuarioEnt.GetAll();

                    usuarioEnvio = listaSistemaUsuario.ToList().Find(x => (x.vUsuario.Trim().ToUpper().Equals(Common.Variables.CurrentUsuario.vUsuario.Trim().ToUpper())) &&
                                                        (x.vRol.ToUpper().Contains("ADMIN") || x.vRol.ToUpper().Contains("GEOLOGO") || x.vRol.ToUpper().Contains("MODELADOR")));
                }

                //Validar listaDespachoTramo
                if (listaDespachoTramo == null)
                {
                    vMensajeError = Idiomas.MsgDespachoSinMuestras;
                } else
                {
                    if (listaDespachoTramo.Count < 1)
                    {
                        vMensajeError = Idiomas.MsgDespachoSinMuestras;
                    }
                }                

                // Report building runs only when the tramo check left no message. Otherwise
                // resultado stays false and that message is shown.
                if(string.IsNullOrEmpty(vMensajeError)) {
                    // The AccesoWeb and EnviarResultado prefix entries hold comma-separated names
                    // in vValor1 and, in vValor2, the mails paired with them by position. The
                    // result mails are also passed whole as vCorreoResultado.
                    sistemaPrefijoEnt = listaSistemaPrefijo.FindAll(x => x.iIdSistemaEntidad == Constantes.AccesoWeb).FirstOrDefault();
                    if (sistemaPrefijoEnt != null)
                    {
                        listaUsuarioAccesoWeb = getListUsuarioSplit(sistemaPrefijoEnt.vValor1, sistemaPrefijoEnt.vValor2);
                    }

                    sistemaPrefijoEnt = listaSistemaPrefijo.FindAll(x => x.iIdSistemaEntidad == Constantes.EnviarResultado).FirstOrDefault();
                    if (sistemaPrefijoEnt != null)
                    {
                        listaUsuarioResultado = getListUsuarioSplit(sistemaPrefijoEnt.vValor1, sistemaPrefijoEnt.vValor2);
                        vCorreoResultado = sistemaPrefijoEnt.vValor2;
                    }

                    // A missing EnviarFactura entry is replaced by an empty SistemaPrefijoEnt, so
                    // the report methods always receive an object.
                    sistemaPrefijoEnt = listaSistemaPrefijo.Find(x => x.iIdSistemaEntidad == Constantes.EnviarFactura);
                    if (sistemaPrefijoEnt == null)
                    {
                        sistemaPrefijoEnt = new SistemaPrefijoEnt();
                    }

                    vLaboratorio = SelectedLaboratorio.vDescripcion;
                    // Joins the abbreviations of the laboratory methods currently listed, each
                    // followed by a space; for example, methods "M1" and "M2" give "M1 M2 ". The
                    // list is whatever the SelectedConjuntoAnalisis setter last built.
                    foreach (MetodoLaboratorioEnt metodoLaboratorio in ConjuntoAnalisisMetodos)
                    {
                        vMetodosAnalisisSuite = vMetodosAnalisisSuite + metodoLaboratorio.vAbreviatura + " ";
                    }

                    ExcelUtil objExcel = new ExcelUtil();

                    resultado = await objExcel.RptSeguimientoInterno(currentDespacho, listaDespachoTramo,
                                                        listaMuestraControlQAQC, listaMuestraControlQAQCDup, sistemaPrefijoEnt,
                                                        listaUsuarioAccesoWeb, listaUsuarioResultado, vLaboratorio, vMetodosAnalisisSuite);

                    if (resultado)
                    {
                        // The laboratory type alone picks which second workbook is built. The
                        // external one also receives the laboratory, the invoice prefix entry, the
                        // web-access users and the method text.
                        if (SelectedLaboratorio.iIdTipoLaboratorio.Equals(Constantes.TipoLabInterno))
                        {
                            resultado = await objExcel.RptLaboratorioInterno(currentDespacho, listaDespachoTramo,
                                                            listaMuestraControlQAQC, listaMuestraControlQAQCDup, usuarioEnvio, SelectedProyectos.vDescripcion,
                                                            Common.Variables.CurrentSede.vDescripcion, vCorreoResultado);
                        }
                        else
                        {
                            // vRechazoFino and vRechazoGrueso are passed as the empty strings they
                            // were initialized with.
                            resultado = await objExcel.RptLaboratorioExterno(currentDespacho, listaDespachoTramo,
                                                            listaMuestraControlQAQC, listaMuestraControlQAQCDup, usuarioEnvio, SelectedLaboratorio, sistemaPrefijoEnt,
                                                            listaUsuarioAccesoWeb, SelectedProyectos.vDescripcion,
                                                            Common.Variables.CurrentSede.vDescripcion, vCorreoResultado, vRechazoFino,
                                                            vRechazoGrueso, vMetodosAnalisisSuite);
                        }
                    }
                }

                if(resultado)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgReporteGeneradoOk, Idiomas.MsgOk);
                } else
                {
                    // A failed report shows the tramo message when one was set, and the generic
                    // report error otherwise.
                    await page.DisplayAlert(Idiomas.TitPelbefenError, string.IsNullOrEmpty(vMensajeError) ? Idiomas.MsgReporteGeneradoError : vMensajeError, Idiomas.MsgOk);
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                // Releases the guard and clears the busy state and progress message whether the
                // report succeeded, failed or threw.
                EnEjecucion = false;
                IsBusy = false;
                MsgGenerandoReporte = string.Empty;
            }
        }

        /// <summary>
        /// Splits both strings on Constantes.ComaSeparatorC, trims each part and pairs names with
        /// mails by position. Extra names get no vCorreo and extra mails are dropped: names "N1,
        /// N2" with mails "M1" give N1 with M1 and N2 without a mail. A null argument throws on
        /// Split.
        /// </summary>
        private List<UsuarioEnt> getListUsuarioSplit(string listaUsuario, string listaCorreo)
        {
            List<UsuarioEnt> listaUsuarioEnt = new List<UsuarioEnt>();
            int iPos = 0;

            string[] tempUsuario = listaUsuario.Split(Constantes.ComaSeparatorC);
            string[] tempCorreo = listaCorreo.Split(Constantes.ComaSeparatorC);

            foreach (string usuario in tempUsuario)
            {
                UsuarioEnt usuarioEnt = new UsuarioEnt();
                usuarioEnt.vNombreCompleto = usuario.Trim();
                if(iPos < tempCorreo.Length)
                {
                    usuarioEnt.vCorreo = tempCorreo[iPos].Trim();
                }
                listaUsuarioEnt.Add(usuarioEnt);
                iPos++;
            }

            return listaUsuarioEnt;
        }

        /// <summary>
        /// Loads the current shipment's local control samples and fills TipoMuestra and Muestra
        /// from the local type and sample tables. With bEsEstandar true, it keeps items whose
        /// subtype is found and sets TipoQAQC from it. With false, it keeps items whose subtype
        /// lookup returns null, including a subtype id that is set but missing locally. Every call
        /// repeats all lookups.
        /// </summary>
        private async Task<List<MuestraControlEnt>> GetAllMuestraControlLocalDBAsync(bool bEsEstandar)
        {
            List<MuestraControlEnt> resultado = new List<MuestraControlEnt>();
            // This local service instance hides the field of the same name inside this method.
            SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
            SqliteServiceTipoMuestraEnt _SqliteServiceTipoMuestraEnt = new SqliteServiceTipoMuestraEnt();
            SqliteServiceSubTipoMuestraEnt _sqliteServiceSubTipoMuestraEnt = new SqliteServiceSubTipoMuestraEnt();

            IList<MuestraControlEnt> items = await _sqliteServiceMuestraControlEnt.GetAllByDespacho(currentDespacho.iIdDespacho.Value);

            foreach (MuestraControlEnt item in items)
            {
                TipoMuestraEnt tipoMuestraEnt = await _SqliteServiceTipoMuestraEnt.Get(new TipoMuestraEnt { iIdTipoMuestra = item.iIdTipoMuestraControl });
                if (tipoMuestraEnt != null)
                {
                    item.TipoMuestra = tipoMuestraEnt.vAbreviatura;
                }

                MuestraEnt muestraEnt = await _sqliteServiceMuestraEnt.GetByID(new MuestraEnt { iIdMuestra = item.iIdMuestra });
                if (muestraEnt != null)
                {
                    item.Muestra = muestraEnt.vMuestra;
                }

                SubTipoMuestraEnt subTipoMuestraEnt = await _sqliteServiceSubTipoMuestraEnt.Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = item.iIdSubTipoMuestraControl });
                if(bEsEstandar.Equals(true))
                {
                    if (subTipoMuestraEnt != null)
                    {
                        item.TipoQAQC = subTipoMuestraEnt.vDescripcion;
                        resultado.Add(item);
                    }
                } 
                else 
                {
                    if (subTipoMuestraEnt == null)
                    {
                        resultado.Add(item);
                    }
                }
            }

            return resultado;
        }

        /// <summary>
        /// Returns false when another save or report is running, when validation fails, when the
        /// server refuses the shipment, or on an exception. Otherwise it returns true.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {
                try
                {
                    // The guard is set before validation, so a save blocked by validation also
                    // releases it in finally. IsBusyPopUp is cleared before each alert here and
                    // again in finally.
                    EnEjecucion = true;
                    IsBusyPopUp = true;

                    
                    if (await ValidateDespacho())
                    {
                        if (Common.Variables.OnLine)
                        {
                            var sync = new SynchronizationViewModel(null);
                            var sendEnviar = new EnviarMuestrasEnt();
                            sendEnviar.Sede = Common.Variables.CurrentSede;

                            sendEnviar.DespachoTramos = new List<DespachoTramoEnt>();
                            sendEnviar.Muestras = new List<MuestraEnt>();
                            sendEnviar.MuestrasControlEstandar = new List<MuestraControlEnt>();
                            sendEnviar.MuestrasControlDuplicadas = new List<MuestraControlEnt>();

                            // A new shipment gets a fresh Guid, the signed-in user as creator, the
                            // current date from GetCurrentDate and no modification data. Its tramo
                            // and sample lists stay empty.
                            if (currentDespacho == null)
                            {
                                var xDespacho = FillDespacho(Guid.NewGuid(), Common.Variables.CurrentUsuario.vUsuario, new DrameVia.Common.General().GetCurrentDate(), null, null);
                                xDespacho.Status = true;
                                xDespacho.SendTask =(int)EnumsRegisterTask.New;

                                sendEnviar.Despacho = xDespacho;
                            }
                            else
                            {
                                // For an existing shipment, the server's tramos, samples and
                                // control samples are sent with it, with controls split by
                                // iIdSubTipoMuestraControl as in the report. FillDespacho keeps
                                // the original id, creator and creation date, and stamps the
                                // signed-in user and current date as modifier.
                                sendEnviar.DespachoTramos = await processDataServer.GetAllDespachoTramo(Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                                sendEnviar.Muestras = await processDataServer.GetAllMuestraByDespacho(Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");

                                var listaMuestraControl = await processDataServer.GetAllMuestraControlByDespacho(Common.Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                                sendEnviar.MuestrasControlEstandar = listaMuestraControl.Where(x => x.iIdSubTipoMuestraControl != null).ToList();
                                sendEnviar.MuestrasControlDuplicadas = listaMuestraControl.Where(x => x.iIdSubTipoMuestraControl == null).ToList();

                                var xDespacho = FillDespacho((Guid)currentDespacho.iIdDespacho, currentDespacho.vUsuarioCreacion, (DateTime)currentDespacho.dFechaCreacion, Common.Variables.CurrentUsuario.vUsuario, new DrameVia.Common.General().GetCurrentDate());
                                xDespacho.Status = true;
                                xDespacho.SendTask = (int)EnumsRegisterTask.Modifiy;

                                sendEnviar.Despacho = xDespacho;
                            }

                            // Both counts come from the tramos being sent, so for a new shipment,
                            // whose list is empty, both are 0.
                            sendEnviar.Despacho.iCantidadSaco = (int)OnObtenerNroSaco(sendEnviar.DespachoTramos);
                            sendEnviar.Despacho.iCantidadMuestra = (int)OnObtenerNroMuestras(sendEnviar.DespachoTramos);
                            bool isSend = await sync.ServiceSendDataDespacho(sendEnviar);

                            IsBusyPopUp = false;

                            if (isSend)
                            {
                                // Only a shipment the server took becomes current, so a refused
                                // new one is sent as new again on the next save.
                                currentDespacho = sendEnviar.Despacho;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitDespacho, Idiomas.TitPrincipal), Idiomas.MsgOk);

                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                                return false;
                            }

                            // Mode 2 tells the page that a shipment now exists, the same value
                            // OnAppearing sends when editing.
                            onOptionsMenu?.Invoke(2);
                            return true;
                        }
                        else
                        {
                            // Offline, the shipment is inserted or updated locally and becomes
                            // current right away. The counts are not computed on this path, so
                            // iCantidadSaco keeps FillDespacho's 0.
                            DespachoEnt despacho;

                            if (currentDespacho == null)
                            {
                                despacho = FillDespacho(Guid.NewGuid(), Common.Variables.CurrentUsuario.vUsuario, new DrameVia.Common.General().GetCurrentDate(), null, null);
                                await _sqliteServiceDespachoEnt.Insert(despacho);

                                currentDespacho = despacho;
                            }
                            else
                            {
                                despacho = FillDespacho((Guid)currentDespacho.iIdDespacho, currentDespacho.vUsuarioCreacion, (DateTime)currentDespacho.dFechaCreacion,
                                    Common.Variables.CurrentUsuario.vUsuario, new DrameVia.Common.General().GetCurrentDate());
                                await _sqliteServiceDespachoEnt.Update(despacho);

                                currentDespacho = despacho;
                            }

                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitEnvio, Idiomas.TitPrincipal), Idiomas.MsgOk);

                            onOptionsMenu?.Invoke(2);
                            return true;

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
                    // Runs on every exit, including the early return after a refused online save,
                    // so the guard and popup are always released.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the form into a new DespachoEnt. It reads the selected laboratory, analysis set,
        /// card type, sampling type and preparation method without null checks, so ValidateDespacho
        /// must pass first. The project id comes from Common.Variables.CurrentProyecto, which the
        /// SelectedProyectos setter keeps in step, and a missing prospect is stored as null.
        /// </summary>
        private DespachoEnt FillDespacho(Guid idDespacho, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            var laboratorio = SelectedLaboratorio;
            var conjuntoAnalisis = SelectedConjuntoAnalisis;
            var sistemaPrefijo = SelectedSistemaPrefijos;
            var tipoMuestreo = SelectedTiposMuestreo;
            var metodoPreparacion = SelectedMetodo;
            var despacho = new DespachoEnt
            {
                iIdDespacho = idDespacho,
                iIdSede = Common.Variables.CurrentSede.iIdSede.Value,
                iIdProyecto = Variables.CurrentProyecto.iIdProyecto,
                iIdProspecto = SelectedProspectos != null ? SelectedProspectos.iIdProspecto : (Guid?)null,
                iIdLaboratorio = laboratorio.iIdLaboratorio,
                iIdConjuntoAnalisis = conjuntoAnalisis.iIdConjuntoAnalisis,
                iIdTipoTarjeta = sistemaPrefijo.iIdSistemaPrefijo,
                iIdTipoMuestreo = tipoMuestreo.iIdTipoMuestreo,
                iIdMetodoPreparacion = metodoPreparacion.iIdMetodoPreparacion,
                vDespacho = vDespacho,
                vTransportista = VTransportista,
                vLugarEnvio = VLugarEnvio,
                iCantidadSaco = 0,
                bExportado = false,
                bActivo = true,
                vObservacion = Comment,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
            // The method abbreviation, sampling type description and analysis set abbreviation are
            // copied alongside their ids.
            despacho.vMetodoPreparacion = metodoPreparacion.vAbreviatura;
            despacho.vTipoMuestreoDescrip = tipoMuestreo.vDescripcion;
            despacho.vConjuntoAnalisisAbrev = conjuntoAnalisis.vAbreviatura;

            return despacho;
        }

        /// <summary>
        /// Checks, in this order, vDespacho, laboratory, preparation method, analysis set,
        /// VTransportista, VLugarEnvio, card type and sampling type. The first missing one closes
        /// the busy popup, shows its message and returns false. Project and prospect are not
        /// checked. Any exception returns false without an alert.
        /// </summary>
        private async Task<bool> ValidateDespacho()
        {
            try
            {
                if (string.IsNullOrEmpty(vDespacho))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format("{0} {1}", Idiomas.TitIngresar, Idiomas.TitNroEnvio), Idiomas.MsgOk);
                    return false;
                }

                if (SelectedLaboratorio == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelLaboratorio, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedMetodo == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelMetodoPreparacion, Idiomas.MsgOk);
                    return false;
                }


                if (SelectedConjuntoAnalisis == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelAnalisisSuite, Idiomas.MsgOk);
                    return false;
                }

                if (string.IsNullOrEmpty(VTransportista))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format("{0} {1}", Idiomas.TitIngresar, Idiomas.TitTransportista), Idiomas.MsgOk);
                    return false;
                }

                if (string.IsNullOrEmpty(VLugarEnvio))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format("{0} {1}", Idiomas.TitIngresar, Idiomas.TitLugarDeEnvio), Idiomas.MsgOk);
                    return false;
                }

                if (SelectedSistemaPrefijos == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeTarjeta, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedTiposMuestreo == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoMuestreo, Idiomas.MsgOk);
                    return false;
                }
                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// Loads every laboratory method for the SelectedConjuntoAnalisis setter. The as cast
        /// leaves _MetodosLaboratorio null if GetAll returns an IList that is not a List.
        /// </summary>
        private async Task FillMetodosLaboratorio()
        {
            IList<MetodoLaboratorioEnt> temp = await _sqliteServiceMetodoLaboratorioEnt.GetAll();
            _MetodosLaboratorio = temp as List<MetodoLaboratorioEnt>;
        }

        #region Cargar Estructura

        /// <summary>
        /// Offline counterparts of the online loads in OnAppearing. Each reads a whole local table
        /// and applies the same filter before assigning the bound collection.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> items = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            items = items.Where(x => x.iIdSistemaEntidad == 84).ToList();
            TiposRegistro = items.ToObservableCollection<SistemaPrefijoEnt>();
        }

        private async Task FillAllSistemaPrefijos()
        {
            IList<SistemaPrefijoEnt> items = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            SistemaPrefijos = items.Where(x => x.iIdSistemaEntidad == 26 && x.bActivo == true).ToObservableCollection<SistemaPrefijoEnt>();
        }

        private async Task FillAllLaboratorios()
        {
            IList<LaboratorioEnt> items = await _sqliteServiceLaboratorioEnt.GetAll();
            Laboratorios = items.Where(e => e.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection<LaboratorioEnt>();
        }

        private async Task FillAllMetodosPreparacion()
        {
            IList<MetodoPreparacionEnt> temp = await _sqliteServiceMetodoPreparacionEnt.GetAll();
            // This and the other loaders that fill private lists keep the whole table for the
            // cascade setters. The as cast yields null for any IList other than List.
            _metodosPreparacion = temp as List<MetodoPreparacionEnt>;
        }

        private async Task FillAllConjuntoAnalisis()
        {
            IList<ConjuntoAnalisisEnt> items = await _sqliteServiceConjuntoAnalisisEnt.GetAll();
            ConjuntoAnalisis = items.Where(x => x.bActivo == true).ToObservableCollection<ConjuntoAnalisisEnt>();
        }

        /// <summary>
        /// Adds the placeholder prospect with the current project's id, then shows the active
        /// prospects of Common.Variables.CurrentProyecto ordered by description. CurrentProyecto
        /// must be set before the call.
        /// </summary>
        private async Task FillAllProspectos()
        {
            IList<ProspectoEnt> items = await _sqliteServiceProspectoEnt.GetAll();
            items.Add(new ProspectoEnt { vAbreviatura = "--", vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdProyecto = Variables.CurrentProyecto.iIdProyecto });
            _Prospectos = items.ToObservableCollection<ProspectoEnt>();
            Prospectos = _Prospectos.Where(x => x.bActivo == true && x.iIdProyecto == Common.Variables.CurrentProyecto.iIdProyecto).OrderBy(e => e.vDescripcion).ToObservableCollection<ProspectoEnt>();
        }

        private async Task FillAllTiposMuestreo()
        {
            IList<TipoMuestreoEnt> temp = await _sqliteServiceTipoMuestreoEnt.GetAll();
            _tiposMuestreo = temp as List<TipoMuestreoEnt>;
        }

        private async Task FillAllConjuntoAnalisisMetodos()
        {
            IList<ConjuntoAnalisisMetodoEnt> temp = await _sqliteServiceConjuntoAnalisisMetodoEnt.GetAll();
            _ConjuntoAnalisisMetodos = temp as List<ConjuntoAnalisisMetodoEnt>;

        }

        #endregion

        #region [ ComboProyecto ]
        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get { return proyectos; }
            set
            {
                SetProperty(ref proyectos, value);
            }
        }
        #endregion

        #region [ ComboSistemaPrefijo ]
        public ObservableCollection<SistemaPrefijoEnt> SistemaPrefijos
        {
            get { return sistemaPrefijos; }
            set
            {
                SetProperty(ref sistemaPrefijos, value);
            }
        }
        #endregion

        #region [ ComboLaboratorio ]
        public ObservableCollection<LaboratorioEnt> Laboratorios
        {
            get { return laboratorios; }
            set
            {
                SetProperty(ref laboratorios, value);
            }
        }
        #endregion

        #region [ ComboMetodoPreparacion ]
        public ObservableCollection<MetodoPreparacionEnt> MetodosPreparacion
        {
            get { return metodosPreparacion; }
            set
            {
                SetProperty(ref metodosPreparacion, value);
            }
        }
        #endregion

        #region [ ComboConjuntoAnalisis ]
        public ObservableCollection<ConjuntoAnalisisEnt> ConjuntoAnalisis
        {
            get { return conjuntoAnalisis; }
            set
            {
                SetProperty(ref conjuntoAnalisis, value);
            }
        }
        #endregion

        #region [ ComboTiposMuestreo ]
        public ObservableCollection<TipoMuestreoEnt> TiposMuestreo
        {
            get { return tiposMuestreo; }
            set
            {
                SetProperty(ref tiposMuestreo, value);
            }
        }
        #endregion

        #region [ ComboProspecto ]
        public ObservableCollection<ProspectoEnt> Prospectos
        {
            get { return prospectos; }
            set
            {
                SetProperty(ref prospectos, value);
            }
        }
        #endregion

        #region [ ComboConjuntoAnalisisMetodos ]
        public ObservableCollection<MetodoLaboratorioEnt> ConjuntoAnalisisMetodos
        {
            get { return conjuntoAnalisisMetodos; }
            set
            {
                SetProperty(ref conjuntoAnalisisMetodos, value);
            }
        }
        #endregion

        #region [ SelectedProspectos ]
        public ProspectoEnt SelectedProspectos
        {
            get { return selectedProspectos; }
            set
            {
                SetProperty(ref selectedProspectos, value);
            }
        }
        #endregion

        #region [ SelectedProyectos ]
        /// <summary>
        /// Keeps Common.Variables.CurrentProyecto in step with any non-null selection. It then
        /// rebuilds Prospectos from _Prospectos for that project, ordered by abbreviation here but
        /// by description in the loaders, and clears the prospect selection and VetaText. A null
        /// selection still refilters by the previous CurrentProyecto.
        /// </summary>
        public ProyectoEnt SelectedProyectos
        {
            get { return selectedProyectos; }
            set
            {
                SetProperty(ref selectedProyectos, value);

                if (SelectedProyectos != null)
                {
                    Common.Variables.CurrentProyecto = SelectedProyectos;
                }

                Prospectos = _Prospectos
                                .Where(x => x.bActivo == true && x.iIdProyecto == Common.Variables.CurrentProyecto.iIdProyecto)
                                .OrderBy(e => e.vAbreviatura)
                                .ToObservableCollection<ProspectoEnt>();

                SelectedProspectos = null;
                VetaText = string.Empty;
            }
        }
        #endregion

        #region [ SelectedLaboratorio ]
        /// <summary>
        /// A laboratory narrows MetodosPreparacion to the entries of _metodosPreparacion with its
        /// iIdLaboratorio, and clears the method selection and its label. A null laboratory leaves
        /// the method list and selection as they were.
        /// </summary>
        public LaboratorioEnt SelectedLaboratorio
        {
            get { return selectedLaboratorio; }
            set
            {
                SetProperty(ref selectedLaboratorio, value);
                if (Laboratorios != null)
                {
                    LaboratorioEnt laboratorio = selectedLaboratorio;

                    if (laboratorio != null)
                    {
                        List<MetodoPreparacionEnt> lista = _metodosPreparacion.Where(x => x.iIdLaboratorio == laboratorio.iIdLaboratorio).ToList();
                        // Clear() empties the old collection, raising its CollectionChanged,
                        // before the property is pointed at the new one.
                        MetodosPreparacion.Clear();
                        MetodosPreparacion = lista.ToObservableCollection<MetodoPreparacionEnt>();
                        SelectedMetodo = null;
                        MetodoPreparacionText = string.Empty;
                    }
                }
            }
        }
        #endregion

        #region [ SelectedMetodo ]
        public MetodoPreparacionEnt SelectedMetodo
        {
            get { return selectedMetodo; }
            set
            {
                SetProperty(ref selectedMetodo, value);
            }
        }
        #endregion

        #region [ SelectedConjuntoAnalisis ]
        /// <summary>
        /// Maps the chosen analysis set to laboratory methods in two steps. Its links in
        /// _ConjuntoAnalisisMetodos give iIdMetodoLaboratorio values, and each is looked up in
        /// _MetodosLaboratorio. The result follows link order and repeats a method linked twice;
        /// the report joins it into vMetodosAnalisisSuite. A null selection keeps the previous
        /// list.
        /// </summary>
        public ConjuntoAnalisisEnt SelectedConjuntoAnalisis
        {
            get { return selectedConjuntoAnalisis; }
            set
            {
                SetProperty(ref selectedConjuntoAnalisis, value);
                if (ConjuntoAnalisis != null)
                {
                    ConjuntoAnalisisEnt conjuntoAnalisis = selectedConjuntoAnalisis;
                    if (conjuntoAnalisis != null)
                    {
                        List<ConjuntoAnalisisMetodoEnt> temp = _ConjuntoAnalisisMetodos.Where(x => x.iIdConjuntoAnalisis == conjuntoAnalisis.iIdConjuntoAnalisis).ToList();

                        List<MetodoLaboratorioEnt> lista = new List<MetodoLaboratorioEnt>();

                        foreach (ConjuntoAnalisisMetodoEnt item in temp)
                        {
                            List<MetodoLaboratorioEnt> lstMetodoLaboratorioEnt = _MetodosLaboratorio.Where(x => x.iIdMetodoLaboratorio == item.iIdMetodoLaboratorio).ToList();
                            lista.AddRange(lstMetodoLaboratorioEnt);
                        }

                        ConjuntoAnalisisMetodos.Clear();
                        ConjuntoAnalisisMetodos = lista.ToObservableCollection<MetodoLaboratorioEnt>();
                    }
                }
            }
        }
        #endregion

        #region [ SelectedSistemaPrefijos ]
        /// <summary>
        /// A card type narrows TiposMuestreo to the entries of _tiposMuestreo whose iIdTipoTarjeta
        /// equals its iIdSistemaPrefijo, and clears the sampling type selection and label. A null
        /// card type changes nothing else.
        /// </summary>
        public SistemaPrefijoEnt SelectedSistemaPrefijos
        {
            get { return selectedSistemaPrefijos; }
            set
            {
                SetProperty(ref selectedSistemaPrefijos, value);

                if (SistemaPrefijos != null)
                {
                    SistemaPrefijoEnt prefijos = selectedSistemaPrefijos;
                    if (prefijos != null)
                    {
                        List<TipoMuestreoEnt> lista = _tiposMuestreo.Where(x => x.iIdTipoTarjeta == prefijos.iIdSistemaPrefijo).ToList();
                        TiposMuestreo.Clear();
                        TiposMuestreo = lista.ToObservableCollection<TipoMuestreoEnt>();
                        SelectedTiposMuestreo = null;
                        TipoMuestreoText = string.Empty;
                    }
                }
            }
        }
        #endregion

        #region [ SelectedTiposMuestreo ]
        public TipoMuestreoEnt SelectedTiposMuestreo
        {
            get { return selectedTiposMuestreo; }
            set
            {
                SetProperty(ref selectedTiposMuestreo, value);
            }
        }
        #endregion

        #region [ VDespacho ]
        public string VDespacho
        {
            get
            {
                return vDespacho;
            }
            set
            {
                SetProperty(ref vDespacho, value);
            }
        }

        #endregion

        #region [ VTransportista ]
        public string VTransportista
        {
            get
            {
                return vTransportista;
            }
            set
            {
                SetProperty(ref vTransportista, value);
            }
        }
        #endregion

        #region [ VLugarEnvio ]
        public string VLugarEnvio
        {
            get
            {
                return vLugarEnvio;
            }
            set
            {
                SetProperty(ref vLugarEnvio, value);
            }
        }
        #endregion

        #region [ Comment ]
        public string Comment
        {
            get
            {
                return comment;
            }
            set
            {
                SetProperty(ref comment, value);
            }
        }
        #endregion

        #region [ TiposRegistro ]
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set
            {
                SetProperty(ref tiposRegistro, value);
            }
        }
        #endregion

        #region [ SelectedTipoMuestra ]
        /// <summary>
        /// Picking a record type other than the one in aux opens its page for the current shipment
        /// through NavigateTo.ToDespachoPage. With no shipment yet, it shows MsgRegistroNoExiste
        /// instead. The alert is not awaited, because a property setter cannot await.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                if (aux == SelectedTiposRegistro)
                    return;

                if (SelectedTiposRegistro != null)
                {
                    if (currentDespacho != null)
                    {
                        NavigateTo.ToDespachoPage(page, SelectedTiposRegistro, currentDespacho);
                    }
                    else
                    {
                        page.DisplayAlert(Idiomas.TitPelbefenError, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitEnvio), Idiomas.MsgOk);
                    }

                }
            }
        }
        #endregion

        #region [ Envio ]
        public string VEnvio
        {
            get
            {
                return vEnvio;
            }
            set
            {
                SetProperty(ref vEnvio, value);
            }
        }
        #endregion


        #region [ MinaProyectoText ]
        public string MinaProyectoText
        {
            get
            {
                return minaProyectoText;
            }
            set
            {
                SetProperty(ref minaProyectoText, value);
            }
        }
        #endregion

        #region [ VetaText ]
        public string VetaText
        {
            get
            {
                return vetaText;
            }
            set
            {
                SetProperty(ref vetaText, value);
            }
        }
        #endregion

        #region [ LaboratorioText ]
        public string LaboratorioText
        {
            get
            {
                return laboratorioText;
            }
            set
            {
                SetProperty(ref laboratorioText, value);
            }
        }
        #endregion


        #region [ MetodoPreparacionText ]
        public string MetodoPreparacionText
        {
            get
            {
                return metodoPreparacionText;
            }
            set
            {
                SetProperty(ref metodoPreparacionText, value);
            }
        }
        #endregion

        #region [ AnalisisSuiteText ]
        public string AnalisisSuiteText
        {
            get
            {
                return analisisSuiteText;
            }
            set
            {
                SetProperty(ref analisisSuiteText, value);
            }
        }
        #endregion

        #region [ TipoTarjetaText ]
        public string TipoTarjetaText
        {
            get
            {
                return tipoTarjetaText;
            }
            set
            {
                SetProperty(ref tipoTarjetaText, value);
            }
        }
        #endregion

        #region [ TipoMuestreoText ]
        public string TipoMuestreoText
        {
            get
            {
                return tipoMuestreoText;
            }
            set
            {
                SetProperty(ref tipoMuestreoText, value);
            }
        }
        #endregion

        #region [ MsgGenerandoReporte ]
        public string MsgGenerandoReporte
        {
            get
            {
                return msgGenerandoReporte;
            }
            set
            {
                SetProperty(ref msgGenerandoReporte, value);
            }
        }
        #endregion

        /// <summary>
        /// Removes every "De " from the localized title and appends a colon and space.
        /// </summary>
        public string TitNroEnvio { get { return $"{Idiomas.TitNroEnvio.Replace("De ", string.Empty)}: "; } }

        public string TitOpciones { get { return $"{Idiomas.TitOpciones}: "; } }

        /// <summary>
        /// Labels that end with " (*)" carry that suffix after the localized text; the others
        /// return the localized text unchanged.
        /// </summary>
        public string TitMina_Proyecto { get { return $"{Idiomas.TitMina_Proyecto} (*)"; } }

        public string TitSeleccionarMinaProy { get { return $"{Idiomas.TitSeleccionarMinaProy}"; } }


        public string TitVetaArea { get { return $"{Idiomas.TitVetaArea}"; } }

        public string TitSelVetaArea { get { return $"{Idiomas.TitSelVetaArea}"; } }

        public string TitNroDeEnvio { get { return $"{Idiomas.TitNroEnvio} (*)"; } }


        public string TitLaboratorio { get { return $"{Idiomas.TitLaboratorio} (*)"; } }

        public string TitSelLaboratorio { get { return $"{Idiomas.TitSelLaboratorio}"; } }

        public string TitMetodoPreparacion { get { return $"{Idiomas.TitMetodoPreparacion} (*)"; } }

        public string TitSelMetodoPreparacion { get { return $"{Idiomas.TitSelMetodoPreparacion}"; } }

        public string TitAnalisisSuite { get { return $"{Idiomas.TitAnalisisSuite} (*)"; } }

        public string TitSelAnalisisSuite { get { return $"{Idiomas.TitSelAnalisisSuite}"; } }

        public string TitMetodoLaboratorio { get { return $"{Idiomas.TitMetodoLaboratorio}"; } }


        public string TitTransportista { get { return $"{Idiomas.TitTransportista} (*)"; } }

        public string TitDesde { get { return $"{Idiomas.TitDesde} (*)"; } }

        public string TitTipoDeTarjeta { get { return $"{Idiomas.TitTipoDeTarjeta} (*)"; } }

        public string TitSelTipoDeTarjeta { get { return $"{Idiomas.TitSelTipoDeTarjeta}"; } }

        public string TitTipoMuestreo { get { return $"{Idiomas.TitTipoMuestreo} (*)"; } }

        public string TitSelTipoMuestreo { get { return $"{Idiomas.TitSelTipoMuestreo}"; } }

        public string TitInstruccionesAnalisis { get { return $"{Idiomas.TitInstruccionesAnalisis}"; } }


        /// <summary>
        /// Receives the menu mode: 1 when no shipment is loaded, 2 once one is loaded or saved.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);

        /// <summary>
        /// Counts the distinct tramo entries, with distinctness defined by DespachoTramoEnt's
        /// equality. SaveCommandExecute stores the count as iCantidadSaco, and an empty list gives
        /// 0.
        /// </summary>
        long OnObtenerNroSaco(List<DespachoTramoEnt> tramos)
        {
            var billingCodes = tramos.Distinct().ToList().Count();
            return billingCodes;
        }

        long OnObtenerNroMuestras(List<DespachoTramoEnt> tramos)
        {
            // calculate the quantify of samples
            long iCantidadMuestra = 0;
            foreach (var tramo in tramos)
            {
                // Each tramo covers iDesde to iHasta inclusive, so tramos 10–14 and 20–20 give 5 +
                // 1 = 6.
                iCantidadMuestra = iCantidadMuestra + (tramo.iHasta - tramo.iDesde) + 1;
            }
            return iCantidadMuestra;

        }

    }
}
