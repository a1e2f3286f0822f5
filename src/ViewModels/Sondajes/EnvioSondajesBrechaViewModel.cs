/*
 * Runs the form for logging one breccia interval of a drill hole, and online and offline work
 * follow the same path through it. OnAppearing fills the pickers once per visit, from the server
 * or from SQLite depending on Variables.OnLine. For an edit it also copies the stored interval
 * into the fields, and the component picker then narrows the compositions and textures.
 * SaveCommandExecute runs ValidateBrecha, whose overlap checks read the intervals of the same
 * version, builds the record with FillLogueoBrecha and stores it, while DeleteCommandExecute
 * removes it. The aux and auxTipo fields guard the record-type and option pickers, whose setters
 * can navigate to another logging page.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    /// <summary>
    /// Screen state for one breccia interval of CurrentSondaje, in the hole's current version. It
    /// loads its catalogues from the server when online and from SQLite otherwise, validates the
    /// interval and saves or deletes it: online by resending the version's whole breccia list,
    /// offline in the local table followed by the hole's version update.
    /// </summary>
    public class EnvioSondajesBrechaViewModel : BaseViewModel
    {
        #region Variables

        /// <summary>
        /// True while a save is running, so a second tap returns false at once.
        /// </summary>
        bool EnEjecucion = false;

        /// <summary>
        /// Each SQLite service is created once in the constructor and used only by the offline
        /// branches.
        /// </summary>
        SqliteServiceComposicionBrechaEnt _sqliteServiceComposicionBrechaEnt;
        SqliteServiceTexturaBrechaEnt _sqliteServiceTexturaBrechaEnt;
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        SqliteServiceAlteracionIntensidadEnt _sqliteServiceAlteracionIntensidadEnt;
        SqliteServiceAlteracionEnt _sqliteServiceAlteracionEnt;
        SqliteServiceLogueoLitologiaBrechaEnt _sqliteServiceLogueoLitologiaBrechaEnt;
        /// <summary>
        /// Every prefix row loaded on appearing. Components, record types and the options built by
        /// SelectedTiposRegistro are all taken from it by entity id.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// Full active catalogue sorted by abbreviation. The SelectedComponente setter copies the
        /// rows of the chosen component from here into ComposicionesBrecha.
        /// </summary>
        ObservableCollection<ComposicionBrechaEnt> _ComposicionesBrecha;
        /// <summary>
        /// Same role for textures, feeding TexturasBrecha.
        /// </summary>
        ObservableCollection<TexturaBrechaEnt> _TexturasBrecha;
        /// <summary>
        /// Last option that SelectedOpcion acted on. Assigning the same option again does not
        /// navigate.
        /// </summary>
        SistemaPrefijoEnt aux;
        /// <summary>
        /// Record type chosen on load and never reassigned afterwards, so every later type change
        /// is compared with it.
        /// </summary>
        SistemaPrefijoEnt auxTipo;
        /// <summary>
        /// Range and component as loaded for an edited interval. ValidateBrecha skips the
        /// repeat and crossing checks when none of them changed.
        /// </summary>
        string auxDesde = string.Empty;
        string auxHasta = string.Empty;
        long? auxiIdComponente;
        /// <summary>
        /// Filled by OnValidaRangos just before it returns true, then shown by ValidateBrecha.
        /// Otherwise it keeps the text of the last conflict.
        /// </summary>
        string MsgValidacionTramos = string.Empty;
        /// <summary>
        /// Same for the exact-repeat message written by OnValidaComponenteRangos.
        /// </summary>
        string MsgValidacionComponenteTramos = string.Empty;
        /// <summary>
        /// Server client shared by loading, validation, save and delete whenever Variables.OnLine
        /// is true.
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        #endregion

        /// <summary>
        /// Must be set before OnAppearing. Its number, id and fVersion scope every read and write,
        /// and a successful save changes its bEsRelogueo.
        /// </summary>
        public SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// Null for a new interval. Save assigns the stored record here, so from then on the model
        /// treats it as an edit and Delete can act on it.
        /// </summary>
        public LogueoLitologiaBrechaEnt CurrentLogueoBrecha { get; set; }

        //DELEGATE
        public delegate void DelegateOptionMenu(int value);
        /// <summary>
        /// Raised only on the first OnAppearing of a visit. With no subscriber the call is skipped.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        /// <summary>
        /// All bound collections start empty, so the pickers and the component setter have lists to
        /// read before OnAppearing replaces them.
        /// </summary>
        public EnvioSondajesBrechaViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceComposicionBrechaEnt = new SqliteServiceComposicionBrechaEnt();
            _sqliteServiceTexturaBrechaEnt = new SqliteServiceTexturaBrechaEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            _sqliteServiceAlteracionIntensidadEnt = new SqliteServiceAlteracionIntensidadEnt();
            _sqliteServiceAlteracionEnt = new SqliteServiceAlteracionEnt();
            _sqliteServiceLogueoLitologiaBrechaEnt = new SqliteServiceLogueoLitologiaBrechaEnt();
            Prefijos = new List<SistemaPrefijoEnt>();

            _ComposicionesBrecha = new ObservableCollection<ComposicionBrechaEnt>();
            _TexturasBrecha = new ObservableCollection<TexturaBrechaEnt>();

            Componentes = new ObservableCollection<SistemaPrefijoEnt>();
            ComposicionesBrecha = new ObservableCollection<ComposicionBrechaEnt>();
            TexturasBrecha = new ObservableCollection<TexturaBrechaEnt>();
            Minerales = new ObservableCollection<MineralEnt>();
            Intensidades = new ObservableCollection<AlteracionIntensidadEnt>();
            Alteraciones = new ObservableCollection<AlteracionEnt>();
        }

        /// <summary>
        /// This is async void, so the caller cannot await the load. Any exception is shown in an
        /// alert, and the busy flag is cleared in finally.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // A second OnAppearing on this screen reloads nothing, so choices already made on
            // screen are kept.
            if (Variables.CurrentPage == nameof(EnvioSondajesBrechaViewModel))
            {
                return;
            }
            // Set before the first await, so an OnAppearing that arrives during the load also
            // returns at once.
            Variables.CurrentPage = nameof(EnvioSondajesBrechaViewModel);
            IsBusy = true;
            try
            {
                // Tells the page whether this is a new interval (1) or an edit (2).
                if (CurrentLogueoBrecha == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                // If CurrentSondaje was not set, a NullReferenceException is thrown here and the
                // catch below turns it into an alert.
                VSondaje = CurrentSondaje.vSondaje;

                if (Variables.OnLine)
                {
                    // Entity 59 gives the record types, 82 the sondaje options and 62 the breccia
                    // components.
                    Prefijos = new List<SistemaPrefijoEnt>();
                    // The three calls run one after the other, and their rows are concatenated in
                    // this order.
                    Prefijos.AddRange(await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE"));
                    Prefijos.AddRange(await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE"));
                    Prefijos.AddRange(await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 62, "es-PE"));

                    // Minerals, alterations and intensities go straight to the bound lists because
                    // they do not depend on the component.
                    List<MineralEnt> minerales = await processDataServer.GetAllMineral(Variables.CurrentSede, "es-PE");
                    Minerales = minerales.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                    List<AlteracionEnt> alteraciones = await processDataServer.GetAllAlteracion(Variables.CurrentSede, "es-PE");
                    Alteraciones = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                    List<AlteracionIntensidadEnt> intensidades = await processDataServer.GetAllAlteracionIntensidad(Variables.CurrentSede, "es-PE");
                    Intensidades = intensidades.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                    List<TexturaBrechaEnt> texturasBrecha = await processDataServer.GetAllTexturaBrecha(Variables.CurrentSede, "es-PE");
                    // Textures and compositions go to the private catalogues instead. Only the
                    // component setter exposes them, filtered to one component.
                    _TexturasBrecha = texturasBrecha.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                    List<ComposicionBrechaEnt> composicionesBrecha = await processDataServer.GetAllComposicionBrecha(Variables.CurrentSede, "es-PE");
                    _ComposicionesBrecha = composicionesBrecha.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                }
                else
                {
                    // Offline, the whole prefix table is read at once, and the entity filters
                    // below pick out the rows they need.
                    Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll() as List<SistemaPrefijoEnt>;
                    Minerales = (await _sqliteServiceMineralEnt.GetAll()).Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                    Alteraciones = (await _sqliteServiceAlteracionEnt.GetAll()).Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                    Intensidades = (await _sqliteServiceAlteracionIntensidadEnt.GetAll()).Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                    _TexturasBrecha = (await _sqliteServiceTexturaBrechaEnt.GetAll()).Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                    _ComposicionesBrecha = (await _sqliteServiceComposicionBrechaEnt.GetAll()).Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                }
                // Only active components are offered, whereas the record types below are taken
                // regardless of bActivo.
                Componentes = Prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == 62).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToObservableCollection();
                // Reads the backing field just filled. The setter rebuilds Opciones, which the
                // option lookup below depends on, so this assignment must come first.
                SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();
                // auxTipo is assigned after SelectedTiposRegistro, so the setter does not reset
                // SelectedOpcion during this load.
                auxTipo = SelectedTiposRegistro;
                // aux must hold the breccia option before SelectedOpcion is set, so the initial
                // selection does not navigate away.
                aux = opciones.Where(x => x.iIdSistemaPrefijo == 2680).FirstOrDefault();
                SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2680).FirstOrDefault();

                if (CurrentLogueoBrecha != null)
                {
                    // Stored depths are shown using the current culture's ToString. ValidateBrecha
                    // formats its parsed values the same way when it compares them with auxDesde
                    // and auxHasta.
                    Desde = CurrentLogueoBrecha.fDesde.ToString();
                    Hasta = CurrentLogueoBrecha.fHasta.ToString();
                    Observacion = CurrentLogueoBrecha.vObservacion;
                    auxDesde = Desde;
                    auxHasta = Hasta;
                    auxiIdComponente = CurrentLogueoBrecha.iIdComponente;
                    // The component goes first: its setter refilters compositions and textures
                    // and clears both selections.
                    SelectedComponente = componentes.Where(x => x.iIdSistemaPrefijo == CurrentLogueoBrecha.iIdComponente).FirstOrDefault();
                    // These lookups search the lists just filtered by component, so a stored
                    // composition or texture is found only if it belongs to the component selected
                    // above.
                    SelectedComposicionBrecha = composicionesBrecha.Where(x => x.iIdComposicionBrecha == CurrentLogueoBrecha.iIdComposicionBrecha).FirstOrDefault();
                    SelectedTexturaBrecha = texturasBrecha.Where(x => x.iIdTexturaBrecha == CurrentLogueoBrecha.iIdTexturaBrecha).FirstOrDefault();
                    // Minerals, alterations and intensities are looked up by id in the full active
                    // lists. An inactive or missing stored value leaves the pick null, and saving
                    // then fails validation until one is chosen.
                    SelectedMineral = minerales.Where(x => x.iIdMineral == CurrentLogueoBrecha.iIdMineral).FirstOrDefault();
                    SelectedAlteracion = alteraciones.Where(x => x.iIdAlteracion == CurrentLogueoBrecha.iIdAlteracion).FirstOrDefault();
                    SelectedIntensidad = intensidades.Where(x => x.iIdAlteracionIntensidad == CurrentLogueoBrecha.iIdAlteracionIntensidad).FirstOrDefault();

                    // A label is filled only when a stored value was found.
                    if (SelectedComponente != null)
                        ComponenteText = SelectedComponente.vDescripcion;
                    if (SelectedComposicionBrecha != null)
                        ComposicionBrechaText = SelectedComposicionBrecha.vDescripcion;
                    if (SelectedTexturaBrecha != null)
                        TexturaBrechaText = SelectedTexturaBrecha.vDescripcion;
                    if (SelectedMineral != null)
                        MineralText = SelectedMineral.vDescripcion;
                    if (SelectedAlteracion != null)
                        AlteracionText = SelectedAlteracion.vDescripcion;
                    if (SelectedIntensidad != null)
                        IntensidadText = SelectedIntensidad.vDescripcion;
                }
            }
            catch (Exception ex)
            {
                // The alert shows the exception message. Fields loaded before the failure keep
                // their values.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Validates, then saves online or offline and goes back to the breccia list. Returns true
        /// only when the interval was stored.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            // Checked and set before the first await, so a second call made while this one is
            // awaiting returns false without doing anything.
            if (EnEjecucion)
                return false;
            EnEjecucion = true;
            // The popup stays up through validation. Each early exit hides it before its alert,
            // and finally hides it again.
            IsBusyPopUp = true;
            try
            {
                // Validation runs first, so invalid input never reaches the server or SQLite.
                if (!await ValidateBrecha())
                    return false;

                LogueoLitologiaBrechaEnt logueoBrecha;
                if (CurrentLogueoBrecha == null)
                {
                    // A new interval gets a fresh Guid and the current user and date as creator.
                    logueoBrecha = FillLogueoBrecha(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                }
                else
                {
                    // An edit keeps the original id, creator and creation date.
                    logueoBrecha = FillLogueoBrecha(CurrentLogueoBrecha.iIdLogueoLitologiaBrecha, CurrentLogueoBrecha.vUsuarioCreacion, CurrentLogueoBrecha.dFechaCreacion.Value, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                }

                // Both branches check collar and survey before writing, each reading from its own
                // source.
                if (Variables.OnLine)
                {
                    // All three reads finish before the blocked check, so a blocked hole still
                    // costs the collar and survey requests.
                    List<SondajeEnt> lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                    List<SondajeCollarEnt> lstCollar = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                    List<SondajeSurveyEnt> lstSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                    // A drill hole blocked on the server cannot be saved.
                    if (lstSondaje.Count > 0 && lstSondaje.FirstOrDefault().bBloqueado)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                        return false;
                    }
                    // A false result ends the save with nothing sent, and the finally block still
                    // clears the busy flags.
                    if (!await ValidateCollarSurvey(lstCollar, lstSurvey))
                        return false;

                    // The server receives the complete breccia list of this version, with the new
                    // interval appended or the edited one replaced.
                    List<LogueoLitologiaBrechaEnt> lstBrecha = await processDataServer.GetAllSondajeLitBrechaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                    // For a new interval the fresh Guid matches nothing, so Add simply appends.
                    // For an edit the old copy is removed and the new one goes to the end, so [A,
                    // B, C] with B edited becomes [A, C, B'].
                    lstBrecha.RemoveAll(x => x.iIdLogueoLitologiaBrecha == logueoBrecha.iIdLogueoLitologiaBrecha);
                    lstBrecha.Add(logueoBrecha);

                    // SendBrechaVersion changes the server's hole object in place before sending.
                    // Only a true or false result comes back.
                    bool sendDataSondaje = await SendBrechaVersion(lstSondaje.FirstOrDefault(), lstBrecha);
                    IsBusyPopUp = false;
                    if (!sendDataSondaje)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                        return false;
                    }
                }
                else
                {
                    // Offline, collar and survey rows come from SQLite by hole id, and there is no
                    // blocked check.
                    var lstCollar = await new SqliteServiceSondajeCollarEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                    var lstSurvey = await new SqliteServiceSondajeSurveyEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                    if (!await ValidateCollarSurvey(lstCollar, lstSurvey))
                        return false;

                    // Insert stores a new interval or overwrites the one with the same id.
                    await _sqliteServiceLogueoLitologiaBrechaEnt.Insert(logueoBrecha);
                    // The hole's version update runs after the row is written, in the same order
                    // as in the offline delete.
                    await new General().AcutalizarSondajeVersion(CurrentSondaje);
                    IsBusyPopUp = false;
                }

                // The re-logging flag is cleared once the version holds data.
                CurrentSondaje.bEsRelogueo = false;
                // Keeping the stored record lets a later save or delete on this model target the
                // same id.
                CurrentLogueoBrecha = logueoBrecha;
                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitBrecha), Idiomas.MsgOk);
                // A new list page is pushed on top instead of popping back, whereas delete pops.
                await page.Navigation.PushAsync(new Views.ListEnvioSondajesBrechaPage(CurrentSondaje));
                return true;
            }
            catch (Exception ex)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusyPopUp = false;
                EnEjecucion = false;
            }
            // Reached only after an exception, whose message has already been shown.
            return false;
        }

        /// <summary>
        /// Deletes the interval being edited after confirmation. With no CurrentLogueoBrecha
        /// nothing happens.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            // Exceptions from the confirmation, the server or SQLite all end in the same alert.
            try
            {
                if (CurrentLogueoBrecha != null)
                {
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, String.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitBrecha), Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        // Unlike saving, deletion checks neither collar nor survey and leaves
                        // bEsRelogueo as it is.
                        if (Variables.OnLine)
                        {
                            List<SondajeEnt> lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            // Same server-side block as in Save: a blocked hole keeps its
                            // interval.
                            if (lstSondaje.Count > 0 && lstSondaje.FirstOrDefault().bBloqueado)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return;
                            }

                            // Online deletion resends the version's breccia list without this
                            // interval.
                            List<LogueoLitologiaBrechaEnt> lstBrecha = await processDataServer.GetAllSondajeLitBrechaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                            // If the id is not on the server, the list is resent unchanged.
                            lstBrecha.RemoveAll(x => x.iIdLogueoLitologiaBrecha == CurrentLogueoBrecha.iIdLogueoLitologiaBrecha);

                            // The page closes only after a successful send; otherwise it stays
                            // open and shows an error.
                            if (await SendBrechaVersion(lstSondaje.FirstOrDefault(), lstBrecha))
                            {
                                await page.Navigation.PopAsync();
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            }
                        }
                        else
                        {
                            // Offline, the local row is removed and the hole's version updated.
                            await _sqliteServiceLogueoLitologiaBrechaEnt.Remove(CurrentLogueoBrecha);
                            await new General().AcutalizarSondajeVersion(CurrentSondaje);
                            // Offline deletion pops once both awaits complete. A failure in either
                            // goes to the catch instead.
                            await page.Navigation.PopAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Sends the server's copy of the hole, in the version being logged, with the version's
        /// whole breccia list, which replaces the stored one.
        /// </summary>
        private async Task<bool> SendBrechaVersion(SondajeEnt sondaje, List<LogueoLitologiaBrechaEnt> lstBrecha)
        {
            // The sync model is created without a page and is used only for this one send.
            SynchronizationViewModel sync = new SynchronizationViewModel(null);
            EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
            envioSondaje.Sede = Variables.CurrentSede;
            // The object comes from GetSondaje, so its other fields keep the server's values.
            sondaje.Status = true;
            sondaje.SendTask = -2;
            // Version and re-logging flag are copied from CurrentSondaje, so the list is filed
            // under the version being logged. In Save this runs before bEsRelogueo is cleared, so
            // the first save of a re-logged version sends true.
            sondaje.fVersion = CurrentSondaje.fVersion;
            sondaje.bEsRelogueo = CurrentSondaje.bEsRelogueo;
            envioSondaje.Sondaje = sondaje;
            envioSondaje.SondajesLogueoBrecha = lstBrecha;
            // Callers act only on this flag.
            return await sync.ServiceSendDataSondajeVersion(envioSondaje);
        }

        /// <summary>
        /// Builds the interval from the current selections in the hole's current version. Desde
        /// and Hasta are parsed again here, so ValidateBrecha must have accepted them first.
        /// </summary>
        private LogueoLitologiaBrechaEnt FillLogueoBrecha(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModificacion, DateTime? fechaModificacion)
        {
            // Required picks are used without null checks and rely on ValidateBrecha; only the
            // optional composition uses ?. Every save, edits included, writes bExportado false and
            // bActivo true, and the version is always CurrentSondaje.fVersion.
            return new LogueoLitologiaBrechaEnt
            {
                iIdLogueoLitologiaBrecha = id,
                // The link to a lithology interval is kept as loaded; a new interval has none.
                iIdLogueoLitologia = CurrentLogueoBrecha?.iIdLogueoLitologia,
                iIdSondaje = CurrentSondaje.iIdSondaje.Value,
                fDesde = double.Parse(Desde.ParseCultureString()),
                fHasta = double.Parse(Hasta.ParseCultureString()),
                iIdComponente = SelectedComponente.iIdSistemaPrefijo,
                iIdComposicionBrecha = SelectedComposicionBrecha?.iIdComposicionBrecha,
                iIdTexturaBrecha = SelectedTexturaBrecha.iIdTexturaBrecha,
                iIdMineral = SelectedMineral.iIdMineral,
                iIdAlteracion = SelectedAlteracion.iIdAlteracion,
                iIdAlteracionIntensidad = SelectedIntensidad.iIdAlteracionIntensidad,
                vObservacion = Observacion,
                fVersion = CurrentSondaje.fVersion,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion
            };
        }

        /// <summary>
        /// Numeric from/to, from &lt; to, no repeat or crossing with an interval of the same
        /// component in this version, and every required pick (composition is optional).
        /// </summary>
        private async Task<bool> ValidateBrecha()
        {
            // Both depths are parsed again from their text, and the range checks use these parsed
            // values rather than the fields.
            double result1;
            double result2;
            // Parsed with the current culture. FillLogueoBrecha parses the same text again after
            // ParseCultureString.
            if (!double.TryParse(Desde, out result1))
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                return false;
            }
            if (!double.TryParse(Hasta, out result2))
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                return false;
            }
            // Equal depths are rejected as well: 10 to 10 fails, while 10 to 10.5 passes.
            if (result2 <= result1)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                return false;
            }
            // Needed before the overlap checks, which compare intervals by its id.
            if (SelectedComponente == null)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelComponente, Idiomas.MsgOk);
                return false;
            }

            // The repeat and crossing checks are skipped when an edit leaves range and component
            // unchanged.
            if (!(auxDesde == result1.ToString() && auxHasta == result2.ToString() && auxiIdComponente == SelectedComponente.iIdSistemaPrefijo))
            {
                // Reaching this block means an edit changed something or the interval is new; a
                // new interval's saved texts are empty and never equal a formatted number. A value
                // loaded as 12.5 and retyped as 12.50 still counts as unchanged, because 12.50
                // parses to 12.5 and formats back to the loaded text.
                List<LogueoLitologiaBrechaEnt> tramos;
                // Online the server's list for this version is used. Offline it is the hole's
                // local rows, filtered to the same version.
                if (Variables.OnLine)
                {
                    tramos = await processDataServer.GetAllSondajeLitBrechaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                }
                else
                {
                    tramos = (await _sqliteServiceLogueoLitologiaBrechaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value)).FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                }
                // The interval being edited cannot collide with itself.
                if (CurrentLogueoBrecha != null)
                {
                    tramos = tramos.Where(x => x.iIdLogueoLitologiaBrecha != CurrentLogueoBrecha.iIdLogueoLitologiaBrecha).ToList();
                }

                // The repeat check runs first because an exact repeat also passes the crossing
                // test and would otherwise get the less specific message. For example, 10 to 20
                // against a stored 10 to 20 meets 10 <= 10 and 20 > 10.
                if (OnValidaComponenteRangos(result1, result2, tramos, SelectedComponente.iIdSistemaPrefijo))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionComponenteTramos, Idiomas.MsgOk);
                    return false;
                }
                if (OnValidaRangos(result1, result2, tramos, SelectedComponente.iIdSistemaPrefijo))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                    return false;
                }
            }

            // The remaining picks are checked in this order, and only the first missing one is
            // reported.
            if (SelectedTexturaBrecha == null)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTexturaBrecha, Idiomas.MsgOk);
                return false;
            }
            if (SelectedMineral == null)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelMineral, Idiomas.MsgOk);
                return false;
            }
            if (SelectedAlteracion == null)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelAlteracion, Idiomas.MsgOk);
                return false;
            }
            if (SelectedIntensidad == null)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelIntensidad, Idiomas.MsgOk);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reports an exact repeat: same from, same to and same component.
        /// </summary>
        private bool OnValidaComponenteRangos(double desde, double hasta, List<LogueoLitologiaBrechaEnt> tramos, long? iIdComponente)
        {
            // Returns at the first match, so the message names that interval.
            foreach (LogueoLitologiaBrechaEnt obj in tramos)
            {
                // Compares doubles exactly: 12.5 matches a stored 12.5, but 12.50001 does not.
                if (obj.fDesde == desde && obj.fHasta == hasta && obj.iIdComponente == iIdComponente)
                {
                    // The component name comes from SelectedComponente, whose id equals obj's by
                    // the test above.
                    MsgValidacionComponenteTramos = String.Format(Idiomas.MsgValidacionComponenteTramos, obj.fDesde, obj.fHasta, SelectedComponente.vDescripcion);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Reports a crossing with an interval of the same component; touching ends are allowed
        /// and other components never conflict.
        /// </summary>
        private bool OnValidaRangos(double desde, double hasta, List<LogueoLitologiaBrechaEnt> tramos, long? iIdComponente)
        {
            // Stops at the first crossing found, so list order decides which interval the message
            // names.
            foreach (LogueoLitologiaBrechaEnt obj in tramos)
            {
                // With an existing 10 to 20, the interval 15 to 25 crosses because 10 <= 15 and 20
                // > 15, and 12 to 18 crosses through its start. The intervals 5 to 10 and 20 to 30
                // only touch at an end and pass.
                if (obj.iIdComponente == iIdComponente
                    && ((obj.fDesde <= desde && obj.fHasta > desde) || (obj.fDesde < hasta && obj.fHasta > hasta)))
                {
                    // The message shows the bounds of the existing interval.
                    MsgValidacionTramos = String.Format(Idiomas.MsgValidacionCruceTramos, obj.fDesde, obj.fHasta);
                    return true;
                }
            }
            return false;
        }

        #region Propiedades

        /// <summary>
        /// Holds the raw text as typed and stays text until ValidateBrecha parses it.
        /// </summary>
        string desde = string.Empty;
        public string Desde
        {
            get { return desde; }
            set { SetProperty(ref desde, value); }
        }

        string hasta = string.Empty;
        public string Hasta
        {
            get { return hasta; }
            set { SetProperty(ref hasta, value); }
        }

        /// <summary>
        /// Saved as typed; it may be empty.
        /// </summary>
        string observacion = string.Empty;
        public string Observacion
        {
            get { return observacion; }
            set { SetProperty(ref observacion, value); }
        }

        /// <summary>
        /// Active components of entity 62, set once per load.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> componentes;
        public ObservableCollection<SistemaPrefijoEnt> Componentes
        {
            get { return componentes; }
            set { SetProperty(ref componentes, value); }
        }

        SistemaPrefijoEnt selectedComponente;
        public SistemaPrefijoEnt SelectedComponente
        {
            get { return selectedComponente; }
            set
            {
                // The block below runs on every assignment, even of the same component, because
                // SetProperty's result is not checked, so re-selecting a component also clears
                // composition and texture. A null assignment skips the block and keeps the earlier
                // lists and picks.
                SetProperty(ref selectedComponente, value);
                if (selectedComponente != null)
                {
                    // A chosen component narrows compositions and textures to its own, and
                    // discards the earlier picks, which may belong to another component.
                    ComposicionesBrecha = _ComposicionesBrecha.Where(x => x.iIdComponente == selectedComponente.iIdSistemaPrefijo).ToObservableCollection();
                    TexturasBrecha = _TexturasBrecha.Where(x => x.iIdComponente == selectedComponente.iIdSistemaPrefijo).ToObservableCollection();
                    SelectedComposicionBrecha = null;
                    ComposicionBrechaText = string.Empty;
                    SelectedTexturaBrecha = null;
                    TexturaBrechaText = string.Empty;
                }
            }
        }

        /// <summary>
        /// Assigned only by the constructor and the component setter. OnAppearing fills the private
        /// catalogue instead.
        /// </summary>
        ObservableCollection<ComposicionBrechaEnt> composicionesBrecha;
        public ObservableCollection<ComposicionBrechaEnt> ComposicionesBrecha
        {
            get { return composicionesBrecha; }
            set { SetProperty(ref composicionesBrecha, value); }
        }

        /// <summary>
        /// May stay null, in which case FillLogueoBrecha stores no composition.
        /// </summary>
        ComposicionBrechaEnt selectedComposicionBrecha;
        public ComposicionBrechaEnt SelectedComposicionBrecha
        {
            get { return selectedComposicionBrecha; }
            set { SetProperty(ref selectedComposicionBrecha, value); }
        }

        /// <summary>
        /// Per-component view of _TexturasBrecha, assigned the same way as ComposicionesBrecha.
        /// </summary>
        ObservableCollection<TexturaBrechaEnt> texturasBrecha;
        public ObservableCollection<TexturaBrechaEnt> TexturasBrecha
        {
            get { return texturasBrecha; }
            set { SetProperty(ref texturasBrecha, value); }
        }

        /// <summary>
        /// ValidateBrecha requires this before saving.
        /// </summary>
        TexturaBrechaEnt selectedTexturaBrecha;
        public TexturaBrechaEnt SelectedTexturaBrecha
        {
            get { return selectedTexturaBrecha; }
            set { SetProperty(ref selectedTexturaBrecha, value); }
        }

        /// <summary>
        /// Active minerals sorted by abbreviation and not tied to the component.
        /// </summary>
        ObservableCollection<MineralEnt> minerales;
        public ObservableCollection<MineralEnt> Minerales
        {
            get { return minerales; }
            set { SetProperty(ref minerales, value); }
        }

        MineralEnt selectedMineral;
        public MineralEnt SelectedMineral
        {
            get { return selectedMineral; }
            set { SetProperty(ref selectedMineral, value); }
        }

        /// <summary>
        /// Loaded by the same rule as Minerales.
        /// </summary>
        ObservableCollection<AlteracionIntensidadEnt> intensidades;
        public ObservableCollection<AlteracionIntensidadEnt> Intensidades
        {
            get { return intensidades; }
            set { SetProperty(ref intensidades, value); }
        }

        AlteracionIntensidadEnt selectedIntensidad;
        public AlteracionIntensidadEnt SelectedIntensidad
        {
            get { return selectedIntensidad; }
            set { SetProperty(ref selectedIntensidad, value); }
        }

        /// <summary>
        /// Loaded by the same rule as Minerales.
        /// </summary>
        ObservableCollection<AlteracionEnt> alteraciones;
        public ObservableCollection<AlteracionEnt> Alteraciones
        {
            get { return alteraciones; }
            set { SetProperty(ref alteraciones, value); }
        }

        AlteracionEnt selectedAlteracion;
        public AlteracionEnt SelectedAlteracion
        {
            get { return selectedAlteracion; }
            set { SetProperty(ref selectedAlteracion, value); }
        }

        /// <summary>
        /// Label texts. This model fills them on an edit load only when the value was found, and
        /// the component setter clears the composition and texture labels.
        /// </summary>
        string componenteText = string.Empty;
        public string ComponenteText
        {
            get { return componenteText; }
            set { SetProperty(ref componenteText, value); }
        }

        string composicionBrechaText = string.Empty;
        public string ComposicionBrechaText
        {
            get { return composicionBrechaText; }
            set { SetProperty(ref composicionBrechaText, value); }
        }

        string texturaBrechaText = string.Empty;
        public string TexturaBrechaText
        {
            get { return texturaBrechaText; }
            set { SetProperty(ref texturaBrechaText, value); }
        }

        string mineralText = string.Empty;
        public string MineralText
        {
            get { return mineralText; }
            set { SetProperty(ref mineralText, value); }
        }

        string alteracionText = string.Empty;
        public string AlteracionText
        {
            get { return alteracionText; }
            set { SetProperty(ref alteracionText, value); }
        }

        string intensidadText = string.Empty;
        public string IntensidadText
        {
            get { return intensidadText; }
            set { SetProperty(ref intensidadText, value); }
        }

        #endregion

        #region Combos (SondajeOptionsTemplate)

        /// <summary>
        /// Hole number for the header, copied from CurrentSondaje on load.
        /// </summary>
        string vSondaje = string.Empty;
        public string VSondaje
        {
            get { return vSondaje; }
            set { SetProperty(ref vSondaje, value); }
        }

        /// <summary>
        /// Record types of entity 59, including inactive ones.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                // The comparison below is with the load-time type. Picking another type rebuilds
                // the options and selects the first, which differs from aux and navigates. Picking
                // the load-time type again only rebuilds the list.
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    // Options are rebuilt from Prefijos on every type change; a real change from
                    // auxTipo resets the option, which navigates.
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                    {
                        SelectedOpcion = opciones.FirstOrDefault();
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilt whenever a non-null record type is assigned.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }

        SistemaPrefijoEnt selectedOpcion;
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);
                // Navigates only on a non-null option that differs from the last one handled.
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    // aux is updated before navigating, so assigning the same option again does
                    // nothing.
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        #endregion

        #region Titles

        /// <summary>
        /// The trailing ": " lets the view place the value right after the label.
        /// </summary>
        public string TitOpciones { get { return $"{Idiomas.TitOpciones}: "; } }
        public string TitNroSondaje { get { return $"{Idiomas.TitNroSondaje}: "; } }
        public string TitSelVersion { get { return Idiomas.TitSelVersion; } }
        /// <summary>
        /// The version cannot be changed on an edit page, so the label shows the current one.
        /// </summary>
        public string TitVersionSondaje { get { return !IsEnabledVersion ? $"{Idiomas.TitVersion}: {CurrentSondaje.fVersion}" : $"{Idiomas.TitVersion}: "; } }
        /// <summary>
        /// These values are fixed: the version row is always shown and never editable here, so
        /// TitVersionSondaje always takes its first branch.
        /// </summary>
        public bool IsVisibleVersion { get { return true; } }
        public bool IsEnabledVersion { get { return false; } }

        /// <summary>
        /// "(*)" marks the fields ValidateBrecha requires; the composition is optional.
        /// </summary>
        public string TitDesde { get { return $"{Idiomas.TitDesde} (*)"; } }
        public string TitHasta { get { return $"{Idiomas.TitHasta} (*)"; } }
        public string TitComponente { get { return $"{Idiomas.TitComponente} (*)"; } }
        /// <summary>
        /// The TitSel titles for component, texture, mineral, alteration and intensity are the same
        /// strings ValidateBrecha shows when that pick is missing.
        /// </summary>
        public string TitSelComponente { get { return Idiomas.TitSelComponente; } }
        public string TitComposicion { get { return Idiomas.TitComposicionBrecha; } }
        public string TitSelComposicion { get { return Idiomas.TitSelComposicionBrecha; } }
        public string TitTextura { get { return $"{Idiomas.TitTexturaBrecha} (*)"; } }
        public string TitSelTextura { get { return Idiomas.TitSelTexturaBrecha; } }
        public string TitMineral { get { return $"{Idiomas.TitMineral} (*)"; } }
        public string TitSelMineral { get { return Idiomas.TitSelMineral; } }
        public string TitAlteracion { get { return $"{Idiomas.TitAlteracion} (*)"; } }
        public string TitSelAlteracion { get { return Idiomas.TitSelAlteracion; } }
        public string TitIntensidad { get { return $"{Idiomas.TitIntensidad} (*)"; } }
        public string TitSelIntensidad { get { return Idiomas.TitSelIntensidad; } }
        public string TitObservacion { get { return Idiomas.TitObservacion; } }

        #endregion
    }
}
