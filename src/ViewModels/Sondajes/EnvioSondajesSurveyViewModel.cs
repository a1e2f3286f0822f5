/*
 * Drives a screen that creates, edits and deletes one survey reading (depth, azimuth, dip,
 * measuring equipment and remark) of the drill hole held in CurrentSondaje. OnAppearing loads the
 * prefix lists from the server when Variables.OnLine is set, or from SQLite otherwise, fills the
 * pickers and either loads the reading passed in CurrentSondajeSurvey or proposes a starting
 * depth. Saving runs ValidateSondajeSurvey first. Online, it sends the hole's complete survey list
 * through SynchronizationViewModel; offline, it writes the single row to SQLite. CurrentSondaje,
 * and CurrentSondajeSurvey when editing, must be set before the page appears, and Prefijos must be
 * loaded before SelectedTiposRegistro is assigned, because that setter filters it.
 */
namespace DrameVia.ViewModels.Sondajes
{
    using DrameVia.Common;
    using DrameVia.Helpers;
    using DrameVia.Models;
    using DrameVia.Models.Administracion;
    using DrameVia.Models.Geologia;
    using DrameVia.Services.Sqlite;
    using DrameVia.ViewModels.Base;
    using DrameVia.Views;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;

    public class EnvioSondajesSurveyViewModel : BaseViewModel
    {
        #region Variables
        /// <summary>
        /// Re-entry guard for SaveCommandExecute: a second tap while a save is still awaiting
        /// returns false at once. It is cleared in the finally block, so every exit path resets it.
        /// </summary>
        private bool EnEjecucion = false;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceSondajeSurveyEnt _sqliteServiceSondajeSurveyEnt;
        private List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// Last option that was selected. The SelectedOpcion setter navigates only when the new
        /// value differs from this one, and OnAppearing presets it to the default option so that
        /// assigning that option on load does not navigate.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// Record type chosen when the page loaded. Until it is set, changing SelectedTiposRegistro
        /// only refills Opciones. After that, picking a different type also selects that type's
        /// first option.
        /// </summary>
        private SistemaPrefijoEnt auxTipo;
        public delegate void DelegateOptionMenu(int value);
        /// <summary>
        /// Raised once per load from OnAppearing with 1 when no reading is being edited and 2 when
        /// one is, so the subscriber can adapt its menu to the mode.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;
        #endregion

        #region Attributes

        /// <summary>
        /// Must be assigned before the page appears. Its iIdSondaje.Value, vSondaje and fVersion
        /// are read by loading, validation, saving and deleting, and fVersion is refreshed in
        /// OnAppearing.
        /// </summary>
        public SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// Null means a new reading. Non-null means edit mode: the fields are loaded from it, and
        /// its id, creator and creation date are kept when it is saved or deleted.
        /// </summary>
        public SondajeSurveyEnt CurrentSondajeSurvey { get; set; }
        /// <summary>
        /// Depth text as loaded for an edited reading. ValidateSondajeSurvey skips the
        /// duplicate-depth check when the entered depth still matches it, so a reading never
        /// collides with itself. For a new reading it stays empty and the check always runs.
        /// </summary>
        private string auxProfundidad = string.Empty;

        #endregion

        #region ProcessData
        /// <summary>
        /// Used for every online read (prefixes, holes, collars, surveys); offline reads go to the
        /// SQLite services instead.
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        #endregion

        #region Commands
        ICommand _saveCommand;
        ICommand _deleteCommand;
        ICommand _finishCommand;
        #endregion

        #region Properties

        private ObservableCollection<SistemaPrefijoEnt> equiposMedicion;
        /// <summary>
        /// Equipment picker source: entries of entity 57 plus one placeholder without an id, sorted
        /// together by description.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> EquiposMedicion
        {
            get { return equiposMedicion; }
            set { SetProperty(ref equiposMedicion, value); }
        }

        private SistemaPrefijoEnt selectedEquipoMedicion;
        public SistemaPrefijoEnt SelectedEquipoMedicion
        {
            get { return selectedEquipoMedicion; }
            set { SetProperty(ref selectedEquipoMedicion, value); }
        }

        private string profundidad = string.Empty;
        public string Profundidad
        {
            get { return profundidad; }
            set { SetProperty(ref profundidad, value); }
        }

        private string azimuth = string.Empty;
        public string Azimuth
        {
            get { return azimuth; }
            set { SetProperty(ref azimuth, value); }
        }

        private string dip = string.Empty;
        public string Dip
        {
            get { return dip; }
            set { SetProperty(ref dip, value); }
        }

        private string observacion = string.Empty;
        public string Observacion
        {
            get { return observacion; }
            set { SetProperty(ref observacion, value); }
        }

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        private SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            // Whenever a non-null type is assigned, Opciones is rebuilt from Prefijos as the
            // children whose iIdSistemaPrefijoPadre equals the type's id. Prefijos must therefore
            // already be filled.
            set { SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null) {
                    Opciones = new ObservableCollection<SistemaPrefijoEnt>(Prefijos.Where(x => x.iIdSistemaPrefijoPadre == SelectedTiposRegistro.iIdSistemaPrefijo).ToList());
                    if (auxTipo != null) {
                        // When the user switches away from the type chosen at load, the first
                        // child option is selected. That goes through the SelectedOpcion setter
                        // and can navigate away at once. If the type has no children, null is
                        // assigned and nothing happens.
                        if (auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo) {
                            SelectedOpcion = opciones.FirstOrDefault();
                        }
                    }
                } }
        }

        private ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }

        private SistemaPrefijoEnt selectedOpcion;
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set {
                // A non-null option that differs from aux becomes the new aux and, when a hole is
                // set, opens the page for that option through NavigateTo.ToSondajePage. Assigning
                // null leaves aux unchanged, so reselecting the previous option afterwards does
                // not navigate.
                SetProperty(ref selectedOpcion, value);
                if (aux != SelectedOpcion) {
                    if(SelectedOpcion != null) { 
                        aux = SelectedOpcion;
                        if(CurrentSondaje != null)
                        {
                            NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje); 
                        }
                    }
                }
            }
        }

        private string vSondaje = string.Empty;
        public string VSondaje
        {
            get { return vSondaje; }
            set { SetProperty(ref vSondaje, value); }
        }

        /// <summary>
        /// Caption properties built from the Idiomas resources. The three fields that
        /// ValidateSondajeSurvey requires to be numeric carry the "(*)" suffix.
        /// </summary>
        public string TitOpciones { get { return string.Format("{0}: ", Idiomas.TitOpciones); } }
        public string TitNroSondaje { get { return string.Format("{0}: ", Idiomas.TitNroSondaje); } }
        public string TitProfundidad { get { return string.Format("{0} (*)", Idiomas.TitProfundidad); } }
        public string TitAzimuth { get { return string.Format("{0} (*)", Idiomas.TitAzimuth); } }
        public string TitDip { get { return string.Format("{0} (*)", Idiomas.TitDip); } }
        public string TitEquipoMedicion { get { return Idiomas.TitEquipoMedicion; } }
        public string TitSelEquipoMedicion { get { return Idiomas.TitSelEquipoMedicion; } }
        public string TitObservacion { get { return Idiomas.TitObservacion; } }
        /// <summary>
        /// Both version flags are constant false and never raise change notifications.
        /// </summary>
        public bool IsVisibleVersion { get { return false; } }
        public bool IsEnabledVersion { get { return false; } }

        /// <summary>
        /// Shows the chosen equipment's description; it is filled only when an edited reading has a
        /// matching equipment entry.
        /// </summary>
        public string equipoMedicionText = string.Empty;
        public string EquipoMedicionText
        {
            get { return equipoMedicionText; }
            set { SetProperty(ref equipoMedicionText, value); }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// The page is handed to the base class and is used here for alerts and navigation. The two
        /// SQLite services are created once per view model and reused by every method.
        /// </summary>
        public EnvioSondajesSurveyViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeSurveyEnt = new SqliteServiceSondajeSurveyEnt();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Loads data only when Variables.CurrentPage does not already name this view model, so
        /// returning to this screen from a page it pushed keeps the entered values. Being async
        /// void, it cannot be awaited, so every failure is caught and shown as an alert, and IsBusy
        /// is cleared in finally.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            if (Variables.CurrentPage != "EnvioSondajesSurveyViewModel")
            {
                Variables.CurrentPage = "EnvioSondajesSurveyViewModel";
                IsBusy = true;
                try
                {
                    if (CurrentSondaje != null)
                    {
                        // The hole's version is refreshed from General before anything else,
                        // because FillSondajeSurvey and the depth validation both read
                        // CurrentSondaje.fVersion.
                        CurrentSondaje.fVersion = await new General().obtenerVersionActualSondaje(CurrentSondaje);
                        CurrentSondaje.bEsRelogueo = false;
                    }
                    if(CurrentSondajeSurvey == null)
                    {
                        onOptionsMenu?.Invoke(1);
                    }
                    else
                    {
                        onOptionsMenu?.Invoke(2);
                    }
                    VSondaje = CurrentSondaje.vSondaje;

                    if (Variables.OnLine)
                    {
                        // Online: entities 59, 82 and 57 are fetched for the current site with
                        // culture "es-PE" and merged into one Prefijos list. Record types and
                        // equipment are later split out of it by iIdSistemaEntidad.
                        Prefijos = new List<SistemaPrefijoEnt>();
                        foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE"))
                        {
                            Prefijos.Add(item);
                        }
                        foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE"))
                        {
                            Prefijos.Add(item);
                        }
                        foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 57, "es-PE"))
                        {
                            Prefijos.Add(item);
                        }
                        await Task.Delay(500);
                        TiposRegistro = new ObservableCollection<SistemaPrefijoEnt>(Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList());
                        // Type 262 is preselected while auxTipo is still null, so its setter only
                        // fills opciones. Option 2674 is written to aux before SelectedOpcion is
                        // assigned, so the setter sees no change and does not navigate on load.
                        SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 262).FirstOrDefault();
                        auxTipo = SelectedTiposRegistro;
                        aux = opciones.Where(x => x.iIdSistemaPrefijo == 2674).FirstOrDefault();
                        SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2674).FirstOrDefault();

                        // The placeholder gets entity 57 and no id, and it is sorted in with the
                        // real entries, so its position depends on the text of
                        // Idiomas.MsgInitPicker.
                        List<SistemaPrefijoEnt> equiposEnt = Prefijos.Where(x => x.iIdSistemaEntidad == 57).ToList();
                        equiposEnt.Add(new SistemaPrefijoEnt
                        {
                            vDescripcion = Idiomas.MsgInitPicker,
                            bActivo = true,
                            iIdSistemaEntidad = 57
                        });
                        EquiposMedicion = new ObservableCollection<SistemaPrefijoEnt>(equiposEnt.OrderBy(e => e.vDescripcion));
                    }
                    else
                    {
                        // Offline: the same preselection of type 262 and option 2674 follows, but
                        // the lists come from SQLite through FillTiposRegistro and
                        // FillEquiposMedicion.
                        await FillTiposRegistro();
                        SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 262).FirstOrDefault();
                        auxTipo = SelectedTiposRegistro;
                        aux = opciones.Where(x => x.iIdSistemaPrefijo == 2674).FirstOrDefault();
                        SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2674).FirstOrDefault();
                        FillEquiposMedicion();
                    }
                    if (CurrentSondajeSurvey != null)
                    {
                        // Edit mode: numbers are shown with ToString, and the depth text is kept
                        // in auxProfundidad. The equipment is matched by id and stays null when no
                        // entry matches.
                        Profundidad = CurrentSondajeSurvey.fProfundidad.ToString();
                        auxProfundidad = Profundidad;
                        Azimuth = CurrentSondajeSurvey.fAzimuth.ToString();
                        Dip = CurrentSondajeSurvey.fDip.ToString();
                        SelectedEquipoMedicion = EquiposMedicion.Where(x => x.iIdSistemaPrefijo == CurrentSondajeSurvey.iIdEquipoMedicion).FirstOrDefault();
                        Observacion = CurrentSondajeSurvey.vObservacion;
                        if (SelectedEquipoMedicion != null && SelectedEquipoMedicion.iIdSistemaPrefijo != null)
                        {
                            EquipoMedicionText = SelectedEquipoMedicion.vDescripcion;
                        }
                    }
                    else
                    {
                        // New reading: the hole's existing surveys are counted, from the server or
                        // SQLite. If there are none the depth starts at "0"; if there is at least
                        // one, the field is left empty for the user to fill.
                        var sondajesSurvey = new List<SondajeSurveyEnt>();
                        if (Variables.OnLine)
                        {
                            sondajesSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                        }
                        else
                        {
                            sondajesSurvey = await _sqliteServiceSondajeSurveyEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        }
                        if (sondajesSurvey.Count >= 1)
                        {
                            Profundidad = string.Empty;
                        }
                        else
                        {
                            Profundidad = "0";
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
        }

        #region Functionality
        /// <summary>
        /// Returns false on re-entry, failed validation, a blocked hole, a missing collar or an
        /// exception, each case reported by an alert. The online path returns true once the send
        /// has been attempted, whichever alert follows; the offline path returns true after the
        /// local write.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    IsBusyPopUp = true;
                    // ValidateSondajeSurvey shows its own alert and clears IsBusyPopUp before
                    // returning false.
                    if (await ValidateSondajeSurvey())
                    {
                        SondajeSurveyEnt sondajeSurvey = new SondajeSurveyEnt();
                        if (Variables.OnLine)
                        {
                            // Before anything is sent, the server copy of the hole must not be
                            // flagged bBloqueado and at least one collar record must exist for it.
                            // Either failure stops the save with its own message.
                            var lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            var sondajesCollar = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                            if(lstSondaje.Count > 0 && lstSondaje.FirstOrDefault().bBloqueado)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                        string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje),
                                        Idiomas.MsgOk);
                                return false;
                            }

                            if (sondajesCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                        string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar),
                                        Idiomas.MsgOk);
                                return false;
                            }

                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarSondajesEnt sendEnviarSondaje = new EnviarSondajesEnt();
                            SondajeEnt sondajeSend = new SondajeEnt();
                            sendEnviarSondaje.Sede = Variables.CurrentSede;
                            // The hole is fetched again and sent with Status true and SendTask -2,
                            // together with the full list of its current surveys. The server
                            // therefore receives the whole set, not only this reading.
                            sondajeSend = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            sondajeSend.Status = true;
                            sondajeSend.SendTask = -2;
                            sendEnviarSondaje.Sondaje = sondajeSend;
                            sendEnviarSondaje.SondajesSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                            if (CurrentSondajeSurvey == null)
                            {
                                // New reading: a fresh Guid, the current user and the current date
                                // are used, and the reading is appended to the list being sent.
                                sondajeSurvey = FillSondajeSurvey(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                sendEnviarSondaje.SondajesSurvey.Add(sondajeSurvey);
                            }
                            else
                            {
                                // Edited reading: the original id, creator and creation date are
                                // kept, and the modifier and modification date are set to now. The
                                // matching entry is removed and the new one appended, so it moves
                                // to the end of the list. If no entry matches, the list is sent
                                // without it.
                                sondajeSurvey = FillSondajeSurvey(CurrentSondajeSurvey.iIdSondajeSurvey, CurrentSondajeSurvey.vUsuarioCreacion, CurrentSondajeSurvey.dFechaCreacion.Value, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                // CASO: Desde sondajes se selecciona una ACTUALIZACIÓN en una survey.
                                for (int i = 0; i < sendEnviarSondaje.SondajesSurvey.Count; i++)
                                {
                                    // Buscar ese registro y reemplazarlo por el actualizado
                                    if (sendEnviarSondaje.SondajesSurvey[i].iIdSondajeSurvey == sondajeSurvey.iIdSondajeSurvey)
                                    {
                                        sendEnviarSondaje.SondajesSurvey.RemoveAt(i);
                                        sendEnviarSondaje.SondajesSurvey.Add(sondajeSurvey);
                                        break;
                                    }
                                }
                            }

                            // The send result only selects which alert is shown. On success the
                            // list page is pushed onto the navigation stack rather than popping
                            // back.
                            var opc = await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);
                            IsBusyPopUp = false;
                            if (opc)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                    string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitSurvey),
                                    Idiomas.MsgOk);
                                await page.Navigation.PushAsync(new ListEnvioSondajesSurveyPage(CurrentSondaje));
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError,
                                    Idiomas.MsgOcurrioError,
                                    Idiomas.MsgOk);
                            }
                            return true;
                        }
                        // Offline: the collar check uses the SQLite copy. The blocked-hole check
                        // exists only on the online path.
                        var collars = await new SqliteServiceSondajeCollarEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        if (collars.Count == 0)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar),
                                Idiomas.MsgOk);
                            return false;
                        }

                        if (CurrentSondajeSurvey == null)
                        {
                            sondajeSurvey = FillSondajeSurvey(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                            // A new reading is inserted and an edited one updated by its existing
                            // id. UpdateExportado is then called for the hole after either write.
                            await _sqliteServiceSondajeSurveyEnt.Insert(sondajeSurvey);
                        }
                        else
                        {
                            sondajeSurvey = FillSondajeSurvey(CurrentSondajeSurvey.iIdSondajeSurvey, CurrentSondajeSurvey.vUsuarioCreacion, CurrentSondajeSurvey.dFechaCreacion.Value, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                            await _sqliteServiceSondajeSurveyEnt.Update(sondajeSurvey);
                        }
                        await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                    string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitSurvey),
                                    Idiomas.MsgOk);
                        await page.Navigation.PushAsync(new ListEnvioSondajesSurveyPage(CurrentSondaje));
                        return true;

                    }
                }
                catch (Exception ex)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally
                {
                    // Runs after every return inside the try block, so the guard and the busy
                    // popup are always reset, including after validation failures and early
                    // returns.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }

            }
            return false;
        }

        /// <summary>
        /// Does nothing when no reading is being edited, and nothing unless the user confirms.
        /// Online, it rebuilds the hole's survey list without this reading and sends it. Offline,
        /// it removes the row from SQLite. On success, either path pushes the list page.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentSondajeSurvey != null)
                {
                    if(await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitSurvey), Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        if (Variables.OnLine)
                        {
                            var lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");

                            // Deletion on the server is refused for a hole flagged bBloqueado, the
                            // same rule that saving applies.
                            if (lstSondaje.Count > 0 && lstSondaje.FirstOrDefault().bBloqueado)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                        string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje),
                                        Idiomas.MsgOk);
                                return;
                            }

                            SondajeEnt sondajeSend = new SondajeEnt();
                            EnviarSondajesEnt sendEnviarSondaje = new EnviarSondajesEnt();
                            sendEnviarSondaje.Sede = Variables.CurrentSede;
                            sondajeSend = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            sondajeSend.Status = true;
                            sondajeSend.SendTask = -2;
                            sendEnviarSondaje.Sondaje = sondajeSend;
                            // bDeleteSurvey starts false and becomes true only when the reading is
                            // found and removed from the list. Every remaining survey is sent with
                            // bExportado set to false. If the id is not found, the unchanged list
                            // is sent with the flag still false.
                            sendEnviarSondaje.Sondaje.bDeleteSurvey = false;
                            sendEnviarSondaje.SondajesSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            sendEnviarSondaje.SondajesSurvey.ForEach(x => x.bExportado = false);
                            for (int i = 0; i < sendEnviarSondaje.SondajesSurvey.Count; i++)
                            {
                                if (sendEnviarSondaje.SondajesSurvey[i].iIdSondajeSurvey == CurrentSondajeSurvey.iIdSondajeSurvey)
                                {
                                    sendEnviarSondaje.SondajesSurvey.RemoveAt(i);
                                    sendEnviarSondaje.Sondaje.bDeleteSurvey = true;
                                    break;
                                }
                            }
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            // On a failed send, an alert is shown and the method returns without
                            // navigating, so the user stays on the edit screen.
                            if (!await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje))
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError,
                                    Idiomas.MsgOcurrioError,
                                    Idiomas.MsgOk);
                                return;
                            }
                        }
                        else
                        {
                            // Offline delete removes the stored row and then calls UpdateExportado
                            // for the hole, the same call the offline save makes.
                            await _sqliteServiceSondajeSurveyEnt.Remove(CurrentSondajeSurvey);
                            await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);
                        }
                        await page.Navigation.PushAsync(new ListEnvioSondajesSurveyPage(CurrentSondaje));
                    }
                    
                }
            }
            catch (Exception ex) { 
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Builds the entity from the current field values. Each number goes through
        /// Extensions.ParseCultureString before double.Parse, and double.Parse throws on text it
        /// cannot read, so callers run ValidateSondajeSurvey first. An unset equipment picker gives
        /// a null equipment id. The version is copied from the hole, and the entity is always
        /// active and not exported.
        /// </summary>
        private SondajeSurveyEnt FillSondajeSurvey(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModificacion, DateTime? fechaModificacion)
        {
            SondajeSurveyEnt sondajeSurvey = new SondajeSurveyEnt { iIdSondajeSurvey = id, 
                iIdEquipoMedicion = SelectedEquipoMedicion != null ?SelectedEquipoMedicion.iIdSistemaPrefijo : (long?)null, 
                iIdSondaje = CurrentSondaje.iIdSondaje,
                fProfundidad = double.Parse(Extensions.ParseCultureString(this.Profundidad)),
                fAzimuth = double.Parse(Extensions.ParseCultureString(this.Azimuth)),
                fDip = double.Parse(Extensions.ParseCultureString(this.Dip)),
                fVersion = CurrentSondaje.fVersion, 
                bExportado = false, 
                bActivo = true, 
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion
                };

            return sondajeSurvey;
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure with its own alert. Depth,
        /// azimuth and dip must be numeric; azimuth must lie in 0..360 and dip in -90..90, both
        /// inclusive. Depth may not exceed the larger of the planned depth and the hole's final
        /// depth. No other survey may already use the same depth. Any exception also yields false.
        /// </summary>
        private async Task<bool> ValidateSondajeSurvey()
        {
            try
            {
                double profundidad;
                if (!double.TryParse(Profundidad, out profundidad)){
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitProfundidad), Idiomas.MsgOk);
                    return false;
                }

                double azimuth;
                if (!double.TryParse(Azimuth, out azimuth)){
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitAzimuth), Idiomas.MsgOk);
                    return false;
                }
                if (azimuth > 360 || azimuth < 0){
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, Idiomas.TitAzimuth, 0, 360), Idiomas.MsgOk);
                    return false;
                }

                double dip;
                if (!double.TryParse(Dip, out dip)){
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDip), Idiomas.MsgOk);
                    return false;
                }
                if (dip > 90 || dip < -90){
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, Idiomas.TitDip, -90, 90), Idiomas.MsgOk);
                    return false;
                }
                // A hole without a planned depth counts as 0, so the final depth alone sets the
                // limit. Example: planned 150 and final 162.5 give a limit of 162.5, and a depth
                // of 170 is rejected.
                double profundidadMax = 0;
                double profFinSondaje = 0;
                if (CurrentSondaje.fProfundidadPlaneada.HasValue)
                {
                    profundidadMax = (double)CurrentSondaje.fProfundidadPlaneada.Value;
                }

                profFinSondaje = await new General().ObtenerProfundidadFinalSondaje(CurrentSondaje.iIdSondaje.Value, CurrentSondaje.fVersion);

                profundidadMax = Math.Max(profundidadMax, profFinSondaje);

                if (profundidad > profundidadMax)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaProfundidadSondaje, profundidad, profundidadMax), Idiomas.MsgOk);
                    return false;
                }
                // The typed depth is parsed and turned back into text before the comparison.
                // Example: an edited reading loaded as "120" and saved as "120" skips the
                // duplicate query, while a change to "125" runs it.
                if (auxProfundidad != profundidad.ToString())
                { 
                    List<SondajeSurveyEnt> sondajesSurvey = null;
                    if (Variables.OnLine)
                    {
                        sondajesSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                    }
                    else
                    {
                        sondajesSurvey = await _sqliteServiceSondajeSurveyEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                    }
                    if (sondajesSurvey != null)
                    {
                        // Depths are compared with exact double equality against every stored
                        // survey of the hole, from the server online or from SQLite offline.
                        if (sondajesSurvey.Where(x => x.fProfundidad == profundidad).FirstOrDefault() != null)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoYaExiste, Idiomas.TitProfundidad, profundidad), Idiomas.MsgOk);
                            return false;
                        }
                    }
                }
                
                return true;
            }
            catch (Exception ex)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                return false;
            }
        }

        /// <summary>
        /// Offline counterpart of the online fetch: Prefijos receives every prefix stored in
        /// SQLite, and only entity 59 goes to TiposRegistro. Later steps filter the same list for
        /// options and equipment.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> SistemaEntidad = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = SistemaEntidad as List<SistemaPrefijoEnt>;
            List<SistemaPrefijoEnt> entidad = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            TiposRegistro = new ObservableCollection<SistemaPrefijoEnt>(entidad);
        }

        /// <summary>
        /// Same list as the online branch of OnAppearing: entity 57 plus the placeholder, sorted by
        /// description. It relies on Prefijos being filled by FillTiposRegistro first.
        /// </summary>
        private void FillEquiposMedicion()
        {
            List<SistemaPrefijoEnt> equiposEnt = Prefijos.Where(x => x.iIdSistemaEntidad == 57).ToList();
            equiposEnt.Add(new SistemaPrefijoEnt
            {
                vDescripcion = Idiomas.MsgInitPicker,
                bActivo = true,
                iIdSistemaEntidad = 57
            });
            EquiposMedicion = new ObservableCollection<SistemaPrefijoEnt>(equiposEnt.OrderBy(e => e.vDescripcion));
        }

        #endregion

        #endregion

        #region Execute Event Result
        /// <summary>
        /// Each command is created on first access and then reused. SaveCommand discards the bool
        /// result of SaveCommandExecute, since the alerts and navigation already report the
        /// outcome.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));
        /// <summary>
        /// Finishing pushes the hole search page onto the navigation stack without saving or
        /// validating the fields.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));


        #endregion
    }
}
