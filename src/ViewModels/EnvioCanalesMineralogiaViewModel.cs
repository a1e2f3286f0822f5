/*
 * Backs a page that creates, edits or deletes one mineralogy interval of the channel in
 * CurrentCanal. Each interval is a Desde–Hasta range with up to three minerals and styles, their
 * percentages and three prefix picks. OnAppearing fills the pickers from the remote server when
 * Variables.OnLine is set, or from SQLite otherwise, and copies CurrentCanalMinarologia into the
 * inputs when editing. SaveCommandExecute validates, builds the record with FillCanalMineralogia
 * and then either sends the channel's full data set to the server or writes SQLite.
 * DeleteCommandExecute follows the same online/offline split.
 */
#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Xamarin.Forms;

#endregion

namespace DrameVia.ViewModels
{
    /// <summary>
    /// Callers assign CurrentCanal, and CurrentCanalMinarologia for an edit, before the page
    /// appears. A null CurrentCanalMinarologia means a new interval: save inserts it under a fresh
    /// Guid, and delete does nothing.
    /// </summary>
    public class EnvioCanalesMineralogiaViewModel : BaseViewModel
    {
        #region Eventos

        /// <summary>
        /// Handler type for onOptionsMenu. OnAppearing passes 1 when no stored interval is loaded
        /// and 2 when one is being edited.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);

        /// <summary>
        /// Channel that owns the interval. OnAppearing reads its vCanal, and validation, save and
        /// delete read its iIdCanal, so it must be set before the page appears. If it is null, the
        /// load fails into the error alert in OnAppearing's catch.
        /// </summary>
        public CanalEnt CurrentCanal { get; set; }

        /// <summary>
        /// Sample whose range equals the interval's range. ValidateCanalMineralogia assigns it and
        /// FillCanalMineralogia reads its iIdMuestra, so a record can only be built after
        /// validation has passed.
        /// </summary>
        public MuestraEnt CurrentMuestra { get; set; }

        /// <summary>
        /// Interval being edited, or null for a new one. Its iIdCanalMineralogia is kept on update,
        /// excluded from the overlap check and used to pick the matching row out of server lists.
        /// </summary>
        public CanalMineralogiaEnt CurrentCanalMinarologia { get; set; }

        /// <summary>
        /// Raised once per loading run of OnAppearing, before any list is fetched.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        /// <summary>
        /// Range text as loaded from CurrentCanalMinarologia. ValidateCanalMineralogia compares the
        /// parsed input against these strings and skips the overlap query when neither has changed.
        /// For a new interval both stay empty, so the query always runs.
        /// </summary>
        private string auxDesde = string.Empty;
        private string auxHasta = string.Empty;
        /// <summary>
        /// Written by OnValidaRangos when it finds an overlap and shown by ValidateCanalMineralogia
        /// straight after. Between overlaps it keeps the last message.
        /// </summary>
        private string MsgValidacionTramos = string.Empty;
        /// <summary>
        /// Re-entry guard for SaveCommandExecute. It is set at the start of a save and cleared in
        /// that method's finally block, so a second tap while a save is still awaiting returns
        /// false at once.
        /// </summary>
        private bool EnEjecucion;
        /// <summary>
        /// Remote data source for lookups and channel lists; it is called only on paths where
        /// Variables.OnLine is true.
        /// </summary>
        private readonly ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        #endregion

        #region Variables Privadas

        /// <summary>
        /// Backing fields for the bound inputs. They start empty rather than null because
        /// validation and FillCanalMineralogia call Trim and parse methods on them, which would
        /// throw on null.
        /// </summary>
        private string desde = string.Empty;
        private string hasta = string.Empty;
        private string mineralPercent1 = string.Empty;
        private string mineralPercent2 = string.Empty;
        private string mineralPercent3 = string.Empty;
        private string limonitaPercent = string.Empty;
        private string venilla = string.Empty;
        private string observacion = string.Empty;
        private string vCanal = string.Empty;
        /// <summary>
        /// Display texts for the current picker choices, written only while an existing interval is
        /// loaded.
        /// </summary>
        public string mineral1Text = string.Empty;
        public string estilo1Text = string.Empty;
        public string mineral2Text = string.Empty;
        public string estilo2Text = string.Empty;
        public string mineral3Text = string.Empty;
        public string estilo3Text = string.Empty;
        public string jarositaText = string.Empty;
        public string hematitaText = string.Empty;
        public string geotitaText = string.Empty;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the SQLite services and empties five of the picker collections, so bindings have
        /// non-null lists before OnAppearing replaces them with loaded ones.
        /// </summary>
        public EnvioCanalesMineralogiaViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceAlteracionEstiloEnt = new SqliteServiceAlteracionEstiloEnt();
            _sqliteServiceCanalMineralogiaEnt = new SqliteServiceCanalMineralogiaEnt();
            _sqliteServiceCanalEstructuraEnt = new SqliteServiceCanalEstructuraEnt();
            _sqliteServiceMineralEstiloEnt = new SqliteServiceMineralEstiloEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            Minerales = new ObservableCollection<MineralEnt>();
            Estilos = new ObservableCollection<MineralEstiloEnt>();
            Jarositas = new ObservableCollection<SistemaPrefijoEnt>();
            Hematitas = new ObservableCollection<SistemaPrefijoEnt>();
            Geotitas = new ObservableCollection<SistemaPrefijoEnt>();
        }

        #endregion

        #region OnAppearing

        /// <summary>
        /// Loads picker data and, when editing, the stored interval. IsBusy stays up for the whole
        /// load and is cleared in finally on every path, including the online early return and any
        /// exception. An exception is shown as an alert.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Variables.CurrentPage works as a once-per-visit latch: when it already names this
            // view model the load is skipped, so the inputs the user has typed survive. It is set
            // before the first await, so a second call made while this load is still running also
            // returns here.
            if (Variables.CurrentPage == "EnvioCanalesMineralogiaViewModel")
                return;
            Variables.CurrentPage = "EnvioCanalesMineralogiaViewModel";
            IsBusy = true; // Mostrar barra modal.
            try
            {
                // Tells the view which menu variant to show: 1 for a new interval, 2 for an edit.
                if (CurrentCanalMinarologia == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);
                VCanal = CurrentCanal.vCanal;
                // Online path. All lookups come from the server, and the branch ends with its own
                // return, so the offline loading further down never runs after it.
                if (Variables.OnLine)
                {
                    // Prefix rows of four system entities (81, 3, 5 and 6) are fetched one after
                    // another and merged into one list. Entity 81 feeds TiposRegistro, and the
                    // other three feed the prefix pickers further down.
                    var prefijos = new List<SistemaPrefijoEnt>();
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(
                                                                                      Variables.CurrentSede, 81, "es-PE"))
                        prefijos.Add(item);
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(
                                                                                      Variables.CurrentSede, 3, "es-PE"))
                        prefijos.Add(item);
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(
                                                                                      Variables.CurrentSede, 5, "es-PE"))
                        prefijos.Add(item);
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(
                                                                                      Variables.CurrentSede, 6, "es-PE"))
                        prefijos.Add(item);
                    TiposRegistro =
                        Extensions.ToObservableCollection(
                                                          prefijos.Where(x => x.iIdSistemaEntidad == 81).ToList());

                    //Inicializar controles necesarios de la interfaz
                    await Task.Delay(500); //Esperar milisegundos antes de mostrar los Msg Alert.

                    // aux must be set before SelectedTiposRegistro, because that setter navigates
                    // whenever the new value differs from aux. Setting both to the same item
                    // selects the default without navigating. If no row has id 2669, both become
                    // null and the setter's null test also blocks navigation.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2669).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2669).FirstOrDefault();
                    //FIN

                    var minerales = await processDataServer.GetAllMineral(Variables.CurrentSede, "es-PE");
                    // Minerales is built before the placeholder is added, so it holds only active
                    // rows. MineralesAux is the same set plus one entry showing
                    // Idiomas.MsgInitPicker, sorted by description together with the rest.
                    Minerales = Extensions.ToObservableCollection(minerales.Where(x => x.bActivo)
                                                                           .OrderBy(e => e.vDescripcion));
                    minerales.Add(new MineralEnt {vDescripcion = Idiomas.MsgInitPicker, bActivo = true});
                    MineralesAux = Extensions.ToObservableCollection(
                                                                     minerales.Where(x => x.bActivo)
                                                                              .OrderBy(e => e.vDescripcion));

                    // Styles follow the same split: Estilos without the placeholder, EstilosAux
                    // with it.
                    var alteraciones = await processDataServer.GetAllMineralEstilo(
                                                                    Variables.CurrentSede, "es-PE");
                    Estilos = Extensions.ToObservableCollection(alteraciones.Where(x => x.bActivo)
                                                                            .OrderBy(e => e.vDescripcion));
                    alteraciones.Add(new MineralEstiloEnt {vDescripcion = Idiomas.MsgInitPicker, bActivo = true});
                    EstilosAux = Extensions.ToObservableCollection(alteraciones.Where(x => x.bActivo)
                                                                               .OrderBy(e => e.vDescripcion));

                    // Each placeholder carries the entity id of the list it belongs to, so exactly
                    // one lands in each filtered list. Because prefijos keeps growing, later
                    // filters also see the earlier placeholders, but their different entity ids
                    // keep them out.
                    prefijos.Add(new SistemaPrefijoEnt
                    {
                        vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 3
                    });
                    Jarositas = Extensions.ToObservableCollection(
                                                                  prefijos.Where(
                                                                                 x => x.bActivo &&
                                                                                      x.iIdSistemaEntidad == 3)
                                                                          .OrderBy(e => e.vAbreviatura));
                    prefijos.Add(new SistemaPrefijoEnt
                    {
                        vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 5
                    });
                    Hematitas = Extensions.ToObservableCollection(
                                                                  prefijos.Where(
                                                                                 x => x.bActivo &&
                                                                                      x.iIdSistemaEntidad == 5)
                                                                          .OrderBy(e => e.vAbreviatura));
                    prefijos.Add(new SistemaPrefijoEnt
                    {
                        vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 6
                    });
                    Geotitas = Extensions.ToObservableCollection(
                                                                 prefijos.Where(
                                                                                x => x.bActivo &&
                                                                                     x.iIdSistemaEntidad == 6)
                                                                         .OrderBy(e => e.vAbreviatura));
                    // Edit mode copies the stored interval into the inputs. auxDesde and auxHasta
                    // get the same strings, so the overlap query is skipped if the range is saved
                    // unchanged.
                    if (CurrentCanalMinarologia != null)
                    {
                        Desde = CurrentCanalMinarologia.fDesde.ToString();
                        Hasta = CurrentCanalMinarologia.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;
                        // Mineral 1 is searched in the fetched list, which here already includes
                        // the placeholder; minerals 2 and 3 are searched in mineralesAux. An id
                        // with no match leaves that selection null.
                        SelectedMineral1 = minerales.Where(
                                                           x => x.iIdMineral ==
                                                           CurrentCanalMinarologia.iIdMineral1)
                                                    .FirstOrDefault();
                        SelectedMineral2 = mineralesAux.Where(
                                                              x => x.iIdMineral ==
                                                              CurrentCanalMinarologia.iIdMineral2)
                                                       .FirstOrDefault();
                        SelectedMineral3 = mineralesAux.Where(
                                                              x => x.iIdMineral ==
                                                              CurrentCanalMinarologia.iIdMineral3)
                                                       .FirstOrDefault();
                        // Style 1 is searched in the fetched style list, which includes its
                        // placeholder, and styles 2 and 3 in estilosAux.
                        SelectedEstilo1 = alteraciones.Where(
                                                              x => x.iIdMineralEstilo ==
                                                              CurrentCanalMinarologia.iIdMineralEstilo1)
                                                       .FirstOrDefault();
                        SelectedEstilo2 = estilosAux.Where(
                                                              x => x.iIdMineralEstilo ==
                                                              CurrentCanalMinarologia.iIdMineralEstilo2)
                                                       .FirstOrDefault();
                        SelectedEstilo3 = estilosAux.Where(
                                                              x => x.iIdMineralEstilo ==
                                                              CurrentCanalMinarologia.iIdMineralEstilo3)
                                                       .FirstOrDefault();
                        // The optional values are nullable doubles, so a stored null becomes an
                        // empty string here. Validation treats an empty string as not entered, and
                        // FillCanalMineralogia stores it as null again.
                        MineralPercent1 = CurrentCanalMinarologia.fPorcentajeMineral1.ToString();
                        MineralPercent2 = CurrentCanalMinarologia.fPorcentajeMineral2.ToString();
                        MineralPercent3 = CurrentCanalMinarologia.fPorcentajeMineral3.ToString();
                        SelectedJarosita = Jarositas.Where(
                                                           x => x.iIdSistemaPrefijo ==
                                                           CurrentCanalMinarologia.iIdJarosita)
                                                    .FirstOrDefault();
                        SelectedHematita = Hematitas.Where(
                                                           x => x.iIdSistemaPrefijo ==
                                                           CurrentCanalMinarologia.iIdHematita)
                                                    .FirstOrDefault();
                        SelectedGeotita = Geotitas.Where(
                                                         x => x.iIdSistemaPrefijo ==
                                                         CurrentCanalMinarologia.iIdGoetita)
                                                  .FirstOrDefault();
                        LimonitaPercent = CurrentCanalMinarologia.fPorcentajeLimonita.ToString();
                        Venilla = CurrentCanalMinarologia.fVenilla.ToString();
                        Observacion = CurrentCanalMinarologia.vObservacion;
                        // A display text is set only when a selection was found and its id is not
                        // null; an unmatched id leaves the text empty.
                        if (SelectedMineral1 != null)
                        {
                            if (SelectedMineral1.iIdMineral != null)
                                Mineral1Text = SelectedMineral1.vDescripcion;
                        }
                        if (SelectedEstilo1 != null)
                        {
                            if (SelectedEstilo1.iIdMineralEstilo != null)
                                Estilo1Text = SelectedEstilo1.vDescripcion;
                        }
                        if (SelectedMineral2 != null)
                        {
                            if (SelectedMineral2.iIdMineral != null)
                                Mineral2Text = SelectedMineral2.vDescripcion;
                        }
                        if (SelectedEstilo2 != null)
                        {
                            if (SelectedEstilo2.iIdMineralEstilo != null)
                                Estilo2Text = SelectedEstilo2.vDescripcion;
                        }
                        if (SelectedMineral3 != null)
                        {
                            if (SelectedMineral3.iIdMineral != null)
                                Mineral3Text = SelectedMineral3.vDescripcion;
                        }
                        if (SelectedEstilo3 != null)
                        {
                            if (SelectedEstilo3.iIdMineralEstilo != null)
                                Estilo3Text = SelectedEstilo3.vDescripcion;
                        }
                        if (SelectedJarosita != null)
                        {
                            if (SelectedJarosita.iIdSistemaPrefijo != null)
                                JarositaText = SelectedJarosita.vDescripcion;
                        }
                        if (SelectedHematita != null)
                        {
                            if (SelectedHematita.iIdSistemaPrefijo != null)
                                HematitaText = SelectedHematita.vDescripcion;
                        }
                        if (SelectedGeotita != null)
                        {
                            if (SelectedGeotita.iIdSistemaPrefijo != null)
                                GeotitaText = SelectedGeotita.vDescripcion;
                        }
                    }
                    // Leaving here skips the offline block; the finally still clears IsBusy.
                    return;
                }
                else
                {
                    // Offline path. TiposRegistro comes from SQLite, and the default selection
                    // below uses the same aux-first order as the online path.
                    await FillTiposRegistro();
                }
                aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2669).FirstOrDefault();
                SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2669).FirstOrDefault();

                // The three fills must finish before the edit block below, which searches the
                // lists they assign.
                await FillMinerales();
                await FillEstilos();
                await FillOthers();

                if (CurrentCanalMinarologia != null)
                {
                    Desde = CurrentCanalMinarologia.fDesde.ToString();
                    Hasta = CurrentCanalMinarologia.fHasta.ToString();
                    auxDesde = Desde;
                    auxHasta = Hasta;
                    // Offline, mineral 1 is searched in Minerales and style 1 in Estilos, neither
                    // of which has the placeholder. Minerals and styles 2 and 3 use the lists that
                    // include it.
                    SelectedMineral1 = minerales.Where(x => x.iIdMineral ==
                                                            CurrentCanalMinarologia.iIdMineral1)
                                                .FirstOrDefault();
                    SelectedMineral2 = mineralesAux.Where(x => x.iIdMineral ==
                                                               CurrentCanalMinarologia.iIdMineral2)
                                                   .FirstOrDefault();
                    SelectedMineral3 = mineralesAux.Where(x => x.iIdMineral ==
                                                               CurrentCanalMinarologia.iIdMineral3)
                                                   .FirstOrDefault();
                    SelectedEstilo1 = Estilos.Where(x => x.iIdMineralEstilo ==
                                                         CurrentCanalMinarologia.iIdMineralEstilo1)
                                             .FirstOrDefault();
                    SelectedEstilo2 = estilosAux.Where(x => x.iIdMineralEstilo ==
                                                            CurrentCanalMinarologia.iIdMineralEstilo2)
                                                .FirstOrDefault();
                    SelectedEstilo3 = estilosAux.Where(x => x.iIdMineralEstilo ==
                                                            CurrentCanalMinarologia.iIdMineralEstilo3)
                                                .FirstOrDefault();
                    MineralPercent1 = CurrentCanalMinarologia.fPorcentajeMineral1.ToString();
                    MineralPercent2 = CurrentCanalMinarologia.fPorcentajeMineral2.ToString();
                    MineralPercent3 = CurrentCanalMinarologia.fPorcentajeMineral3.ToString();
                    SelectedJarosita = Jarositas.Where(x => x.iIdSistemaPrefijo ==
                                                            CurrentCanalMinarologia.iIdJarosita)
                                                .FirstOrDefault();
                    SelectedHematita = Hematitas.Where(x => x.iIdSistemaPrefijo ==
                                                            CurrentCanalMinarologia.iIdHematita)
                                                .FirstOrDefault();
                    SelectedGeotita = Geotitas.Where(x => x.iIdSistemaPrefijo ==
                                                          CurrentCanalMinarologia.iIdGoetita)
                                              .FirstOrDefault();
                    // Limonita, venilla and the observation follow the same copy into the inputs
                    // as the percentages.
                    LimonitaPercent = CurrentCanalMinarologia.fPorcentajeLimonita.ToString();
                    Venilla = CurrentCanalMinarologia.fVenilla.ToString();
                    Observacion = CurrentCanalMinarologia.vObservacion;
                    if (SelectedMineral1 != null)
                    {
                        if (SelectedMineral1.iIdMineral != null)
                            Mineral1Text = SelectedMineral1.vDescripcion;
                    }
                    if (SelectedEstilo1 != null)
                    {
                        if (SelectedEstilo1.iIdMineralEstilo != null)
                            Estilo1Text = SelectedEstilo1.vDescripcion;
                    }
                    if (SelectedMineral2 != null)
                    {
                        if (SelectedMineral2.iIdMineral != null)
                            Mineral2Text = SelectedMineral2.vDescripcion;
                    }
                    if (SelectedEstilo2 != null)
                    {
                        if (SelectedEstilo2.iIdMineralEstilo != null)
                            Estilo2Text = SelectedEstilo2.vDescripcion;
                    }
                    if (SelectedMineral3 != null)
                    {
                        if (SelectedMineral3.iIdMineral != null)
                            Mineral3Text = SelectedMineral3.vDescripcion;
                    }
                    if (SelectedEstilo3 != null)
                    {
                        if (SelectedEstilo3.iIdMineralEstilo != null)
                            Estilo3Text = SelectedEstilo3.vDescripcion;
                    }
                    if (SelectedJarosita != null)
                    {
                        if (SelectedJarosita.iIdSistemaPrefijo != null)
                            JarositaText = SelectedJarosita.vDescripcion;
                    }
                    if (SelectedHematita != null)
                    {
                        if (SelectedHematita.iIdSistemaPrefijo != null)
                            HematitaText = SelectedHematita.vDescripcion;
                    }
                    if (SelectedGeotita != null)
                    {
                        if (SelectedGeotita.iIdSistemaPrefijo != null)
                            GeotitaText = SelectedGeotita.vDescripcion;
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure while loading, such as a null CurrentCanal or a failed server call,
                // is shown as an alert. Lists assigned before the failure stay in place.
                await page.DisplayAlert(Idiomas.TitPelbefenError, exc.Message, Idiomas.MsgOk);
            }
            finally
            {
                // Runs on every path, including the online return, so the busy overlay never stays
                // up after a load.
                IsBusy = false;
            }
        }

        #endregion

        #region CommandPersona

        /// <summary>
        ///     Comando para Guardar un Registro
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            //Evito la multiple ejecución del boton guardar
            if (EnEjecucion)
                return false;

            // Returns true only when the record was stored and the page was popped. Validation
            // failures, any server reply other than "true", and exceptions all return false with
            // the page still open. The finally clears the guard and the popup on each of these
            // paths.
            try
            {
                // The flag is raised inside try, so the finally that clears it always runs after
                // it.
                EnEjecucion = true;
                IsBusyPopUp = true;
                // Validation also assigns CurrentMuestra, which FillCanalMineralogia reads, so the
                // record is built only after this returns true. Each failed check has already
                // shown its own alert.
                if (await ValidateCanalMineralogia())
                {
                    //Tramo Canal Mineralogia
                    var TramoCanalMineralogia = new CanalMineralogiaEnt();

                    //Guardar en el nube
                    if (Variables.OnLine)
                    {
                        // An online save sends the whole channel at once: the channel object, with
                        // Status true and SendTask -2, plus every related list fetched fresh from
                        // the server for this channel. Only the mineralogy list is changed to
                        // carry this interval.
                        var sync = new SynchronizationViewModel(null);
                        var sendEnviar = new EnviarCanalesEnt();
                        var canalSave = new CanalEnt();
                        sendEnviar.Sede = Variables.CurrentSede;
                        canalSave = CurrentCanal;
                        canalSave.Status = true;
                        canalSave.SendTask = -2;
                        sendEnviar.Canal = canalSave;

                        //Obtener de la Base de Datos Para Subir a la nube
                        sendEnviar.CanalesSurvey =
                            await processDataServer.GetAllCanalSurvey(Variables.CurrentSede,
                                                                                      CurrentCanal.iIdCanal.ToString(),
                                                                                      "es-PE");
                        sendEnviar.CanalesLitologia =
                            await processDataServer.GetAllCanalLitologia(Variables.CurrentSede,
                                                                                       CurrentCanal.iIdCanal.ToString(),
                                                                                       "es-PE");
                        sendEnviar.CanalesLitologiaBrecha =
                            await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede,
                                                                                          CurrentCanal.iIdCanal.ToString(),
                                                                                          "es-PE");
                        sendEnviar.CanalesAssay =
                            await processDataServer.GetAllCanalAssay(Variables.CurrentSede,
                                                                                   CurrentCanal.iIdCanal.ToString(),
                                                                                   "es-PE");
                        sendEnviar.CanalesAlteracion =
                            await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede,
                                                                                      CurrentCanal.iIdCanal.ToString(),
                                                                                      "es-PE");
                        sendEnviar.CanalesMineralogia =
                            await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede,
                                                                                      CurrentCanal.iIdCanal.ToString(),
                                                                                      "es-PE");
                        sendEnviar.CanalesEstructura =
                            await processDataServer.GetAllCanalEstructura(Variables.CurrentSede,
                                                                                      CurrentCanal.iIdCanal.ToString(),
                                                                                      "es-PE");
                        // A new interval gets a fresh Guid, the current user and date as creation
                        // data and no modification data, and is appended to the fetched mineralogy
                        // list.
                        if (CurrentCanalMinarologia == null)
                        {
                            TramoCanalMineralogia = FillCanalMineralogia(Guid.NewGuid(),
                                                                         Variables.CurrentUsuario.vUsuario,
                                                                         new General().GetCurrentDate(), null, null);
                            sendEnviar.CanalesMineralogia.Add(TramoCanalMineralogia);
                        }
                        else
                        {
                            // An edit keeps the stored creation user and date and records the
                            // current user and date as the modification. The server's copy with
                            // the same id is removed and the new record is appended at the end. If
                            // no row with that id came back, the loop adds nothing and the list is
                            // sent as fetched.
                            TramoCanalMineralogia =
                                FillCanalMineralogia(CurrentCanalMinarologia.iIdCanalMineralogia.Value,
                                                                                   CurrentCanalMinarologia
                                                                                      .vUsuarioCreacion,
                                                                                   CurrentCanalMinarologia
                                                                                      .dFechaCreacion,
                                                                                   Variables.CurrentUsuario
                                                                                      .vUsuario,
                                                                                   new General().GetCurrentDate());
                            for (var i = 0; i < sendEnviar.CanalesMineralogia.Count; i++)
                                if (sendEnviar.CanalesMineralogia[i].iIdCanalMineralogia ==
                                    TramoCanalMineralogia.iIdCanalMineralogia)
                                {
                                    sendEnviar.CanalesMineralogia.RemoveAt(i);
                                    sendEnviar.CanalesMineralogia.Add(TramoCanalMineralogia);
                                    break;
                                }
                        }

                        var serviceCanal = await sync.ServiceSendDataCanalGetString(sendEnviar);
                        // The length check keeps Substring(0, 2) from throwing. A reply of "true"
                        // means saved. A reply starting with "-1" carries the error text after the
                        // first '|'. Any other reply of two or more characters gets the generic
                        // error alert, and a shorter reply gets the generic error alert below.
                        if (serviceCanal.Length >= 2 &&
                            serviceCanal != string.Empty)
                        {
                            IsBusyPopUp = false;
                            if (serviceCanal == "true")
                                await page.DisplayAlert(
                                                        Idiomas.TitPelbefenRegistro,
                                                        string.Format(
                                                                      Idiomas.MsgGuardarRegistroTipoOk,
                                                                      Idiomas.TitCanal,
                                                                      Idiomas.TitMineralogia),
                                                        Idiomas.MsgOk);
                            else if (serviceCanal.Substring(0, 2) == "-1")
                            {
                                var bug = serviceCanal.Split('|');
                                await page.DisplayAlert(Idiomas.TitPelbefenError, bug[1], Idiomas.MsgOk);
                            }
                            else
                                await page.DisplayAlert(
                                                        Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError,
                                                        Idiomas.MsgOk);
                        }
                        // The page closes and true is returned only when the reply is "true". Any
                        // other reply keeps the page open and returns false.
                        if (serviceCanal != "true")
                        {
                            if (serviceCanal.Length < 2)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(
                                                        Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError,
                                                        Idiomas.MsgOk);
                            }
                            return false;
                        }
                        await page.Navigation.PopAsync();
                        return true;
                    }

                    // An offline save writes SQLite. A new interval is inserted under a fresh
                    // Guid; an edited one is updated under its existing id, with its creation data
                    // kept.
                    if (CurrentCanalMinarologia == null)
                    {
                        TramoCanalMineralogia = FillCanalMineralogia(Guid.NewGuid(),
                                                                     Variables.CurrentUsuario.vUsuario,
                                                                     new General().GetCurrentDate(), null, null);
                        await
                            _sqliteServiceCanalMineralogiaEnt
                                .Insert(TramoCanalMineralogia);
                    }
                    else
                    {
                        TramoCanalMineralogia = FillCanalMineralogia(CurrentCanalMinarologia.iIdCanalMineralogia.Value,
                                                                    CurrentCanalMinarologia.vUsuarioCreacion,
                                                                    CurrentCanalMinarologia.dFechaCreacion,
                                                                    Variables.CurrentUsuario.vUsuario,
                                                                    new General().GetCurrentDate());
                        await
                            _sqliteServiceCanalMineralogiaEnt
                                .Update(TramoCanalMineralogia);
                    }
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk,Idiomas.TitCanal, Idiomas.TitMineralogia), Idiomas.MsgOk);
                    // This runs only on the offline path: after the local write, the channel id
                    // goes to UpdateExportado, and then the page closes.
                    var sqliteService = new SqliteServiceCanalEnt();
                await sqliteService.UpdateExportado(CurrentCanal.iIdCanal.Value);
                    
                    await page.Navigation.PopAsync();
                    return true;
                }
                // Reached when validation fails; ValidateCanalMineralogia has already shown the
                // reason.
                return false;
            }
            catch (Exception exc)
            {
                // Unexpected errors, such as a failed server call, are shown as alerts and
                // reported as a failed save.
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, exc.Message, Idiomas.MsgOk);
                return false;
            }
            finally
            {
                EnEjecucion = false;
                IsBusyPopUp = false;
            }
        }

        /// <summary>
        /// Builds a complete record from the current inputs; the caller makes it a new row or an
        /// update through the id, creation and modification arguments. Desde, Hasta and
        /// MineralPercent1 are parsed with no check here, so this relies on
        /// ValidateCanalMineralogia having accepted them, and CurrentMuestra must already be set.
        /// </summary>
        private CanalMineralogiaEnt FillCanalMineralogia(Guid idCanalMineralogia, string usuarioCreacion,
                                                                DateTime fechaCreacion,
                                                                string usuarioModif, DateTime? fechaModifi)
        {
            // Each selection is read once into a local, and a null selection becomes a null id
            // through the ?. access in the initializer.
            var jaro = SelectedJarosita;
            var hem = SelectedHematita;
            var goe = SelectedGeotita;
            var est1 = SelectedEstilo1;
            var est2 = SelectedEstilo2;
            var est3 = SelectedEstilo3;
            var min1 = SelectedMineral1;
            var min2 = SelectedMineral2;
            var min3 = SelectedMineral3;
            // Percentages 2 and 3 are kept only when IsNumber accepts the text; any other text is
            // stored as null.
            double? minPercent2 = null;
            if (MineralPercent2.IsNumber())
                minPercent2 = double.Parse(MineralPercent2.ParseCultureString());
            double? minPercent3 = null;
            if (MineralPercent3.IsNumber())
                minPercent3 = double.Parse(MineralPercent3.ParseCultureString());
            // Limonita and venilla are tested only for blank text, so a value of "  " gives null
            // and any other text goes to double.Parse. ValidateCanalMineralogia checks both with
            // double.TryParse before a save reaches this point.
            double? percentLimonita = null;
            if (!string.IsNullOrEmpty(LimonitaPercent.Trim()))
                percentLimonita = double.Parse(LimonitaPercent.ParseCultureString());
            double? venilla = null;
            if (!string.IsNullOrEmpty(Venilla.Trim()))
                venilla = double.Parse(Venilla.ParseCultureString());
            // Every record is written with fVersion 1, bExportado false and bActivo true, whether
            // it is new or an update.
            var TramoCanalMineralogia = new CanalMineralogiaEnt
            {
                iIdCanalMineralogia = idCanalMineralogia,
                iIdCanal = CurrentCanal.iIdCanal,
                iIdMuestra = CurrentMuestra.iIdMuestra,
                fDesde = double.Parse(Desde.ParseCultureString()),
                fHasta = double.Parse(Hasta.ParseCultureString()),
                iIdMineral1 = min1?.iIdMineral,
                iIdMineral2 = min2?.iIdMineral,
                iIdMineral3 = min3?.iIdMineral,
                iIdMineralEstilo1 = est1?.iIdMineralEstilo,
                iIdMineralEstilo2 = est2?.iIdMineralEstilo,
                iIdMineralEstilo3 = est3?.iIdMineralEstilo,
                fPorcentajeMineral1 = double.Parse(MineralPercent1.ParseCultureString()),
                fPorcentajeMineral2 = minPercent2,
                fPorcentajeMineral3 = minPercent3,
                iIdJarosita = jaro?.iIdSistemaPrefijo,
                iIdHematita = hem?.iIdSistemaPrefijo,
                iIdGoetita = goe?.iIdSistemaPrefijo,
                fPorcentajeLimonita = percentLimonita,
                fVenilla = venilla,
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModifi
            };
            return TramoCanalMineralogia;
        }

        /// <summary>
        /// Deletes the interval being edited after a yes/no confirmation, and does nothing when
        /// CurrentCanalMinarologia is null. Online, the server gets the channel's data with this
        /// interval left out of the mineralogy list; offline, the row is removed from SQLite. The
        /// page closes only after the deletion succeeds, and any exception is shown as an alert.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                //Borrar En la nube
                if (CurrentCanalMinarologia != null)
                {
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion,
                                                string.Format(
                                                              Idiomas.MsgConfirmaEliminarRegistro,
                                                              Idiomas.TitMineralogia), Idiomas.MsgSi,
                                                Idiomas.MsgNo))
                    {
                        //Guardar en el nube
                        if (Variables.OnLine)
                        {
                            //Obtener de la Base de datos para subir al nube
                            var lstDelete =
                                await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede,
                                                                                 CurrentCanal.iIdCanal.ToString(),
                                                                                 "es-PE");
                            // Every remaining row is marked as not exported, and the row with this
                            // interval's id is dropped. If nothing matches, Remove receives null
                            // and the list stays as fetched.
                            lstDelete.ForEach(x => { x.bExportado = false; });
                            var tramo =
                                lstDelete.Where(
                                                x => x.iIdCanalMineralogia ==
                                                     CurrentCanalMinarologia.iIdCanalMineralogia)
                                         .FirstOrDefault();
                            lstDelete.Remove(tramo);
                            // The rest of the package is built the same way as in the online save,
                            // with lstDelete used as the mineralogy list.
                            var sync = new SynchronizationViewModel(null);
                            var sendEnviar = new EnviarCanalesEnt();
                            var canalSave = new CanalEnt();
                            sendEnviar.Sede = Variables.CurrentSede;
                            canalSave = CurrentCanal;
                            canalSave.Status = true;
                            canalSave.SendTask = -2;
                            sendEnviar.Canal = canalSave;
                            //Obtener de la Base de Datos Para Subir a la nube
                            sendEnviar.CanalesSurvey =
                                await processDataServer.GetAllCanalSurvey(Variables.CurrentSede,
                                                                                      CurrentCanal.iIdCanal.ToString(),
                                                                                      "es-PE");
                            sendEnviar.CanalesLitologia =
                                await processDataServer.GetAllCanalLitologia(Variables.CurrentSede,
                                                                                       CurrentCanal.iIdCanal.ToString(),
                                                                                       "es-PE");
                            sendEnviar.CanalesLitologiaBrecha =
                                await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede,
                                                                                          CurrentCanal.iIdCanal.ToString(),
                                                                                          "es-PE");
                            sendEnviar.CanalesAssay =
                                await processDataServer.GetAllCanalAssay(Variables.CurrentSede,
                                                                                   CurrentCanal.iIdCanal.ToString(),
                                                                                   "es-PE");
                            sendEnviar.CanalesAlteracion =
                                await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede,
                                                                                      CurrentCanal.iIdCanal.ToString(),
                                                                                      "es-PE");
                            sendEnviar.CanalesMineralogia = lstDelete;
                            sendEnviar.CanalesEstructura =
                                await processDataServer.GetAllCanalEstructura(Variables.CurrentSede,
                                                                                      CurrentCanal.iIdCanal.ToString(),
                                                                                      "es-PE");
                            // Unlike the string reply used on save, this send returns a bool.
                            // False keeps the page open and shows a not-deleted alert.
                            if (await sync.ServiceSendDataCanal(sendEnviar))
                                await page.Navigation.PopAsync();
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro,
                                                        Idiomas.MsgOk);
                            // Ends the online path, so the SQLite removal below runs only offline.
                            return;
                        }

                            // Offline removal takes the loaded entity itself; the page closes
                            // right after the awaited call.
                            await
                                _sqliteServiceCanalMineralogiaEnt
                                    .Remove(CurrentCanalMinarologia);
                            await page.Navigation.PopAsync();
                        
                    }
                }
            }
            catch (Exception exc)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, exc.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Returns true when the new range clashes with any interval in tramos, and stores a
        /// message naming the first clash in MsgValidacionTramos. desde clashes when fDesde &lt;=
        /// desde &lt; fHasta, and hasta clashes when fDesde &lt; hasta &lt; fHasta. With an
        /// existing 10–20, a new 15–25 clashes on desde and 5–15 on hasta, while 20–25 and 5–10
        /// pass because touching ends are allowed. An empty list returns false.
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<CanalMineralogiaEnt> tramos)
        {
            var validacion = false;
            foreach (var item in tramos)
            {
                if (item.fDesde <= desde && item.fHasta > desde)
                {
                    validacion = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde,
                                                        item.fHasta);
                    break;
                }
                if (item.fDesde < hasta && item.fHasta > hasta)
                {
                    validacion = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde,
                                                        item.fHasta);
                    break;
                }
            }
            return validacion;
        }



        /// <summary>
        ///     Validación de todos los campos requeridos
        /// </summary>
        private async Task<bool> ValidateCanalMineralogia()
        {
            // The checks run in a fixed order and stop at the first failure: range, overlap,
            // matching sample, mineral 1, the percentages, style 1, limonita and venilla. Each
            // failure clears IsBusyPopUp before its alert, so the popup does not cover it. An
            // exception anywhere returns false with no alert.
            try
            {
                double desde;
                double hasta;

                //VALIDACION TRAMO
                if (!double.TryParse(Desde, out desde))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                            string.Format(
                                                          Idiomas.MsgValidaCampoNumerico,
                                                          Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }
                if (!double.TryParse(Hasta, out hasta))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                            string.Format(
                                                          Idiomas.MsgValidaCampoNumerico,
                                                          Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }
                // Hasta must be strictly greater than Desde, so 10–10 and 12–10 are both rejected.
                if (hasta <= desde)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta,
                                            Idiomas.MsgOk);
                    return false;
                }

                // The overlap query runs only when the range differs from the one loaded for
                // editing. When an interval loaded as 10–20 is saved unchanged, both sides compare
                // as "10" and "20" and the query is skipped. For a new interval auxDesde is empty,
                // so the check always runs.
                if (auxDesde != desde.ToString() || auxHasta != hasta.ToString())
                {
                    var tramos = new List<CanalMineralogiaEnt>();
                    
                    if (Variables.OnLine)
                        tramos =
                            await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede,
                                                                             CurrentCanal.iIdCanal.ToString(), "es-PE");
                    else
                        tramos = await _sqliteServiceCanalMineralogiaEnt.GetByCanal(CurrentCanal.iIdCanal.Value);

                    // The interval being edited is removed from the list, so its old range cannot
                    // clash with itself.
                    if (CurrentCanalMinarologia != null)
                        tramos = tramos.Where(x => x.iIdCanalMineralogia != CurrentCanalMinarologia.iIdCanalMineralogia)
                                       .ToList();
                    if (OnValidaRangos(desde, hasta, tramos.ToList()))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos,
                                                Idiomas.MsgOk);
                        return false;
                    }
                }

                // Every interval must coincide with a sample of the same channel. Online, the
                // channel's assay rows are searched for equal fDesde and fHasta; offline, SQLite
                // is asked by range. Equality is exact, so 10–20 does not match a sample stored as
                // 10–20.5.
                MuestraEnt muestra = null;
                
                if (Variables.OnLine)
                    muestra =
                        (await processDataServer.GetAllCanalAssay(Variables.CurrentSede,
                                                                    CurrentCanal.iIdCanal.ToString(), "es-PE"))
                        .Where(
                               x => x.fDesde == desde && x.fHasta == hasta &&
                                    x.iIdCanal == CurrentCanal.iIdCanal)
                        .FirstOrDefault();
                else
                    muestra =
                        await _sqliteServiceMuestraEnt.GetByFromTo(desde, hasta,
                                                                                      CurrentCanal.iIdCanal.Value);

                if (muestra == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                            string.Format(
                                                          Idiomas.MsgTramoSinMuestra, desde,
                                                          hasta), Idiomas.MsgOk);
                    return false;
                }
                // Kept for FillCanalMineralogia, which writes this sample's iIdMuestra into the
                // record.
                CurrentMuestra = muestra;

                //VALIDACION MINERAL 1
                if (SelectedMineral1 == null)
                {
                    // Mineral 1 must be chosen. Minerals 2 and 3 and their styles have no
                    // selection check.
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                            string.Format("{0} 1", Idiomas.TitSelMineral), Idiomas.MsgOk);
                    return false;
                }
                double mineralPercent1;
                if (!double.TryParse(MineralPercent1, out mineralPercent1))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                            string.Format(
                                                          Idiomas.MsgValidaCampoNumerico,
                                                          "% " + Idiomas.TitMineral + " 1"),
                                            Idiomas.MsgOk);
                    return false;
                }
                // Percentages must lie in (0, 100]: 0 and 100.5 are rejected, while 0.1 and 100
                // are accepted. The same bound applies to minerals 2 and 3 and to limonita when
                // they are filled in.
                if (mineralPercent1 <= 0 || mineralPercent1 > 100)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                            string.Format(
                                                          Idiomas.MsgValidaCampoRangoPermitido,
                                                          "% " + Idiomas.TitMineral + " 1", 0,
                                                          100), Idiomas.MsgOk);
                    return false;
                }

                //VALIDACION MINERAL 2
                if (MineralPercent2.Trim() != string.Empty)
                {
                    // Reached only when mineral 2's text is not blank. A blank value skips these
                    // checks and is later stored as null; mineral 3 follows the same rule.
                    double mineralPercent2;
                    if (!double.TryParse(MineralPercent2.Trim(), out mineralPercent2))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                                string.Format(
                                                              Idiomas.MsgValidaCampoNumerico,
                                                              "% " + Idiomas.TitMineral + " 2"),
                                                Idiomas.MsgOk);
                        return false;
                    }
                    if (mineralPercent2 <= 0 || mineralPercent2 > 100)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                                string.Format(
                                                              Idiomas.MsgValidaCampoRangoPermitido,
                                                              "% " + Idiomas.TitMineral + " 2", 0,
                                                              100), Idiomas.MsgOk);
                        return false;
                    }
                }

                //VALIDACION MINERAL 3
                if (MineralPercent3.Trim() != string.Empty)
                {
                    double mineralPercent3;
                    if (!double.TryParse(MineralPercent3.Trim(), out mineralPercent3))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                                string.Format(
                                                              Idiomas.MsgValidaCampoNumerico,
                                                              "% " + Idiomas.TitMineral + " 3"),
                                                Idiomas.MsgOk);
                        return false;
                    }
                    if (mineralPercent3 <= 0 || mineralPercent3 > 100)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                                string.Format(
                                                              Idiomas.MsgValidaCampoRangoPermitido,
                                                              "% " + Idiomas.TitMineral + " 3", 0,
                                                              100), Idiomas.MsgOk);
                        return false;
                    }
                }

                //VALIDACION ESTILO 1
                if (SelectedEstilo1 == null)
                {
                    // Style 1 is the only required style; styles 2 and 3 may stay unselected and
                    // are stored as null.
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                            string.Format("{0} 1", Idiomas.TitSelEstilo), Idiomas.MsgOk);
                    return false;
                }

                //VALIDACION LIMONITA
                if (LimonitaPercent.Trim() != string.Empty)
                {
                    // Limonita is optional, but when filled in it must parse and fall within the
                    // same (0, 100] range as the minerals.
                    double limonitaPercent;
                    if (!double.TryParse(LimonitaPercent.Trim(), out limonitaPercent))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                                string.Format(
                                                              Idiomas.MsgValidaCampoNumerico,
                                                              "% " + Idiomas.TitLimonita),
                                                Idiomas.MsgOk);
                        return false;
                    }
                    if (limonitaPercent <= 0 || limonitaPercent > 100)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                                string.Format(
                                                              Idiomas.MsgValidaCampoRangoPermitido,
                                                              "% " + Idiomas.TitLimonita, 0,
                                                              100), Idiomas.MsgOk);
                        return false;
                    }
                }

                //VALIDACION VENILLA
                if (Venilla.Trim() != string.Empty)
                {
                    // Venilla only has to parse; it has no range limit, so 0 or 250 both pass.
                    double venilla;
                    if (!double.TryParse(Venilla.Trim(), out venilla))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                                string.Format(
                                                              Idiomas.MsgValidaCampoNumerico,
                                                              Idiomas.TitVenilla), Idiomas.MsgOk);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Any exception, such as a failed lookup call, returns false with no alert. The
                // caller's finally then clears the popup.
                return false;
            }
        }

        #endregion


        #region FillComboBox

        /// <summary>
        /// Offline source for TiposRegistro: every stored prefix row of entity 81, with no bActivo
        /// filter or ordering, unlike the fills below.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var programas = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            programas = programas.Where(x => x.iIdSistemaEntidad == 81).ToList();
            TiposRegistro = Extensions.ToObservableCollection(programas);
        }

        /// <summary>
        /// Offline counterpart of the online prefix loading. One SQLite read supplies three lists,
        /// each holding the active rows of its entity plus one placeholder with the same entity id,
        /// ordered by vAbreviatura. The placeholders go into the shared list one at a time, and
        /// their distinct entity ids keep each one out of the other two lists.
        /// </summary>
        private async Task FillOthers()
        {
            var prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            prefijos.Add(new SistemaPrefijoEnt
            {
                vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 3
            });
            Jarositas = Extensions.ToObservableCollection(
                                                          prefijos.Where(
                                                                         x => x.bActivo &&
                                                                              x.iIdSistemaEntidad == 3)
                                                                  .OrderBy(e => e.vAbreviatura));
            prefijos.Add(new SistemaPrefijoEnt
            {
                vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 5
            });
            Hematitas = Extensions.ToObservableCollection(
                                                          prefijos.Where(
                                                                         x => x.bActivo &&
                                                                              x.iIdSistemaEntidad == 5)
                                                                  .OrderBy(e => e.vAbreviatura));
            prefijos.Add(new SistemaPrefijoEnt
            {
                vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 6
            });
            Geotitas = Extensions.ToObservableCollection(
                                                         prefijos.Where(
                                                                        x => x.bActivo &&
                                                                             x.iIdSistemaEntidad == 6)
                                                                 .OrderBy(e => e.vAbreviatura));
        }

        /// <summary>
        /// Estilos is built before the placeholder is added, so only EstilosAux contains it. Both
        /// lists hold active rows only, sorted by description.
        /// </summary>
        private async Task FillEstilos()
        {
            var alteracionEst = await _sqliteServiceMineralEstiloEnt.GetAll();
            Estilos = Extensions.ToObservableCollection(
                                                        alteracionEst.Where(x => x.bActivo)
                                                                     .OrderBy(e => e.vDescripcion));
            alteracionEst.Add(new MineralEstiloEnt {vDescripcion = Idiomas.MsgInitPicker, bActivo = true});
            EstilosAux = Extensions.ToObservableCollection(
                                                        alteracionEst.Where(x => x.bActivo)
                                                                     .OrderBy(e => e.vDescripcion));
        }

        /// <summary>
        /// Same split as FillEstilos: Minerales without the placeholder, MineralesAux with it, both
        /// active rows only, sorted by description.
        /// </summary>
        private async Task FillMinerales()
        {
            var minerales = await _sqliteServiceMineralEnt.GetAll();
            Minerales = Extensions.ToObservableCollection(minerales.Where(x => x.bActivo)
                                                                   .OrderBy(e => e.vDescripcion));
            minerales.Add(new MineralEnt {vDescripcion = Idiomas.MsgInitPicker, bActivo = true});
            MineralesAux = Extensions.ToObservableCollection(minerales.Where(x => x.bActivo)
                                                                      .OrderBy(e => e.vDescripcion));
        }

        #endregion

        #region Command

        private ICommand _finishCommand;

        /// <summary>
        /// Each command is created on first access and cached in its field, so the view always
        /// binds to the same instance. This one pushes a new ListSearchCanalesPage on top of the
        /// current page.
        /// </summary>
        public ICommand FinishCommand =>
            _finishCommand ?? (_finishCommand = new Command(async () =>
                                                             {
                                                                         await page.Navigation.PushAsync(
                                                                                                            new
                                                                                                               ListSearchCanalesPage());
                                                             }));

        private ICommand _saveCommand;

        /// <summary>
        /// The bool returned by SaveCommandExecute is dropped here; the alerts inside it tell the
        /// user the outcome.
        /// </summary>
        public ICommand SaveCommand =>
            _saveCommand ?? (_saveCommand = new Command(async () => { await SaveCommandExecute(); }));

        private ICommand _deleteCommand;

        /// <summary>
        /// Runs the delete flow. Its own confirmation dialog decides whether anything changes.
        /// </summary>
        public ICommand DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new Command(async () => { await DeleteCommandExecute(); }));

        #endregion

        #region Getter y Setter

        /// <summary>
        /// SQLite services created in the constructor. The channel service used after an offline
        /// save is created locally in SaveCommandExecute instead.
        /// </summary>
        private readonly SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        private readonly SqliteServiceAlteracionEstiloEnt _sqliteServiceAlteracionEstiloEnt;
        private readonly SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private readonly SqliteServiceMineralEstiloEnt _sqliteServiceMineralEstiloEnt;
        private readonly SqliteServiceCanalMineralogiaEnt _sqliteServiceCanalMineralogiaEnt;
        private readonly SqliteServiceCanalEstructuraEnt _sqliteServiceCanalEstructuraEnt;
        private readonly SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        /// <summary>
        /// The default TiposRegistro item chosen in OnAppearing. The SelectedTiposRegistro setter
        /// compares against it to tell the initial selection from a user's change.
        /// </summary>
        private SistemaPrefijoEnt aux;

        /// <summary>
        /// Raw text of the range start. It is parsed in validation and in FillCanalMineralogia, not
        /// here, so any text can be typed.
        /// </summary>
        public string Desde {
            get => desde;
            set => SetProperty(ref desde, value);
        }

        public string Hasta {
            get => hasta;
            set => SetProperty(ref hasta, value);
        }

        /// <summary>
        /// Required percentage: it must parse and lie in (0, 100].
        /// </summary>
        public string MineralPercent1 {
            get => mineralPercent1;
            set => SetProperty(ref mineralPercent1, value);
        }

        /// <summary>
        /// Optional percentages 2 and 3: blank is stored as null, and any other value must lie in
        /// (0, 100].
        /// </summary>
        public string MineralPercent2 {
            get => mineralPercent2;
            set => SetProperty(ref mineralPercent2, value);
        }

        public string MineralPercent3 {
            get => mineralPercent3;
            set => SetProperty(ref mineralPercent3, value);
        }

        private ObservableCollection<MineralEstiloEnt> estilos;

        /// <summary>
        /// Active styles without the placeholder; style 1 is looked up here on the offline path.
        /// </summary>
        public ObservableCollection<MineralEstiloEnt> Estilos {
            get => estilos;
            set => SetProperty(ref estilos, value);
        }

        private ObservableCollection<MineralEstiloEnt> estilosAux;

        /// <summary>
        /// The same styles plus the placeholder entry; styles 2 and 3 are looked up here.
        /// </summary>
        public ObservableCollection<MineralEstiloEnt> EstilosAux
        {
            get => estilosAux;
            set => SetProperty(ref estilosAux, value);
        }

        private MineralEstiloEnt selectedEstilo1;

        public MineralEstiloEnt SelectedEstilo1 {
            get => selectedEstilo1;
            set => SetProperty(ref selectedEstilo1, value);
        }

        private MineralEstiloEnt selectedEstilo2;

        public MineralEstiloEnt SelectedEstilo2 {
            get => selectedEstilo2;
            set => SetProperty(ref selectedEstilo2, value);
        }

        private MineralEstiloEnt selectedEstilo3;

        public MineralEstiloEnt SelectedEstilo3 {
            get => selectedEstilo3;
            set => SetProperty(ref selectedEstilo3, value);
        }

        private ObservableCollection<MineralEnt> minerales;

        /// <summary>
        /// Active minerals without the placeholder; mineral 1 is looked up here on the offline
        /// path.
        /// </summary>
        public ObservableCollection<MineralEnt> Minerales {
            get => minerales;
            set => SetProperty(ref minerales, value);
        }

        private ObservableCollection<MineralEnt> mineralesAux;

        /// <summary>
        /// The same minerals plus the placeholder entry; minerals 2 and 3 are looked up here.
        /// </summary>
        public ObservableCollection<MineralEnt> MineralesAux
        {
            get => mineralesAux;
            set => SetProperty(ref mineralesAux, value);
        }

        private MineralEnt selectedMineral1;

        /// <summary>
        /// Required by validation; its iIdMineral is written to iIdMineral1.
        /// </summary>
        public MineralEnt SelectedMineral1 {
            get => selectedMineral1;
            set => SetProperty(ref selectedMineral1, value);
        }

        private MineralEnt selectedMineral2;

        /// <summary>
        /// Optional; a null selection stores a null iIdMineral2, and mineral 3 works the same way.
        /// </summary>
        public MineralEnt SelectedMineral2 {
            get => selectedMineral2;
            set => SetProperty(ref selectedMineral2, value);
        }

        private MineralEnt selectedMineral3;

        public MineralEnt SelectedMineral3 {
            get => selectedMineral3;
            set => SetProperty(ref selectedMineral3, value);
        }

        private ObservableCollection<SistemaPrefijoEnt> jarositas;

        public ObservableCollection<SistemaPrefijoEnt> Jarositas {
            get => jarositas;
            set => SetProperty(ref jarositas, value);
        }

        private SistemaPrefijoEnt selectedJarosita;

        /// <summary>
        /// Optional prefix picks: a null selection stores a null id in the record's matching field.
        /// </summary>
        public SistemaPrefijoEnt SelectedJarosita {
            get => selectedJarosita;
            set => SetProperty(ref selectedJarosita, value);
        }

        private ObservableCollection<SistemaPrefijoEnt> hematitas;

        public ObservableCollection<SistemaPrefijoEnt> Hematitas {
            get => hematitas;
            set => SetProperty(ref hematitas, value);
        }

        private SistemaPrefijoEnt selectedHematita;

        public SistemaPrefijoEnt SelectedHematita {
            get => selectedHematita;
            set => SetProperty(ref selectedHematita, value);
        }

        private ObservableCollection<SistemaPrefijoEnt> geotitas;

        public ObservableCollection<SistemaPrefijoEnt> Geotitas {
            get => geotitas;
            set => SetProperty(ref geotitas, value);
        }

        private SistemaPrefijoEnt selectedGeotita;

        /// <summary>
        /// Its iIdSistemaPrefijo is written to the record's iIdGoetita field.
        /// </summary>
        public SistemaPrefijoEnt SelectedGeotita {
            get => selectedGeotita;
            set => SetProperty(ref selectedGeotita, value);
        }

        /// <summary>
        /// Optional; blank is allowed, and any other value must lie in (0, 100].
        /// </summary>
        public string LimonitaPercent
        {
            get => limonitaPercent;
            set => SetProperty(ref limonitaPercent, value);
        }

        /// <summary>
        /// Optional; it must be numeric but has no range limit.
        /// </summary>
        public string Venilla {
            get => venilla;
            set => SetProperty(ref venilla, value);
        }

        /// <summary>
        /// Copied unchanged into vObservacion. It may be null after loading an interval that has
        /// none.
        /// </summary>
        public string Observacion {
            get => observacion;
            set => SetProperty(ref observacion, value);
        }

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;

        /// <summary>
        /// Record types of entity 81, used to move from this page to another page of the same
        /// channel.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        private SistemaPrefijoEnt selectedTiposRegistro;

        /// <summary>
        /// The value is stored first, and navigation is decided afterwards from the stored value.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro {
            get => selectedTiposRegistro;
            set {
                SetProperty(ref selectedTiposRegistro, value);
                // Navigates only for a non-null selection that differs from aux while a channel is
                // set. Picking another record type passes that choice and CurrentCanal to
                // NavigateTo.ToCanalPage. Picking the default item again matches aux and does not
                // navigate.
                if (aux != SelectedTiposRegistro &&
                    SelectedTiposRegistro != null &&
                    CurrentCanal != null)
                {
                    NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);
                }
            }
        }

        /// <summary>
        /// Channel label shown on the page, copied from CurrentCanal.vCanal on each load.
        /// </summary>
        public string VCanal
        {
            get => vCanal;
            set => SetProperty(ref vCanal, value);
        }

        /// <summary>
        /// The display text properties are written only while an existing interval is loaded; each
        /// has a public backing field declared above.
        /// </summary>
        public string Mineral1Text {
            get => mineral1Text;
            set => SetProperty(ref mineral1Text, value);
        }

        public string Estilo1Text {
            get => estilo1Text;
            set => SetProperty(ref estilo1Text, value);
        }

        public string Mineral2Text {
            get => mineral2Text;
            set => SetProperty(ref mineral2Text, value);
        }

        public string Estilo2Text {
            get => estilo2Text;
            set => SetProperty(ref estilo2Text, value);
        }

        public string Mineral3Text {
            get => mineral3Text;
            set => SetProperty(ref mineral3Text, value);
        }

        public string Estilo3Text {
            get => estilo3Text;
            set => SetProperty(ref estilo3Text, value);
        }

        public string JarositaText {
            get => jarositaText;
            set => SetProperty(ref jarositaText, value);
        }

        public string HematitaText {
            get => hematitaText;
            set => SetProperty(ref hematitaText, value);
        }

        public string GeotitaText {
            get => geotitaText;
            set => SetProperty(ref geotitaText, value);
        }
        /// <summary>
        /// Label texts for the view, read from Idiomas each time they are accessed.
        /// </summary>
        public string TitNroCanal => Idiomas.TitNroCanal + ": ";

        public string TitOpciones => Idiomas.TitOpciones + ": ";

        /// <summary>
        /// The two range labels, whose fields validation always requires, carry a (*) suffix.
        /// </summary>
        public string TitDesde => Idiomas.TitDesde + " (*)";

        public string TitHasta => Idiomas.TitHasta + " (*)";

        public string TitMineral => Idiomas.TitMineral;

        public string TitSelMineral => Idiomas.TitSelMineral;

        public string TitEstilon => Idiomas.TitEstilon;

        public string TitSelEstilo => Idiomas.TitSelEstilo;

        public string TitJarosita => Idiomas.TitJarosita;

        public string TitSelJarosita => Idiomas.TitSelJarosita;

        public string TitHematita => Idiomas.TitHematita;

        public string TitSelHematita => Idiomas.TitSelHematita;

        public string TitGoethita => Idiomas.TitGoethita;

        public string TitSelGoethita => Idiomas.TitSelGoethita;

        public string TitLimonita => Idiomas.TitLimonita;

        public string TitVenilla => Idiomas.TitVenilla;

        public string TitObservacion => Idiomas.TitObservacion;

        #endregion
    }
}
