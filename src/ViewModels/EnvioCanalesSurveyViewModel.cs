/*
 * Drives a form for entering one survey reading (depth, azimuth, dip and observation) for the
 * canal in CurrentCanal, either editing CurrentCanalSurvey or creating a new reading when it is
 * null. OnAppearing loads the record-type list and prefills the fields. SaveCommandExecute checks
 * the input through ValidateSurvey, builds the record with FillCanalSurvey and stores it.
 * DeleteCommandExecute removes the current reading after a confirmation. When Variables.OnLine is
 * set, save and delete both fetch all of the canal's related lists from the server, change the
 * survey list and send the whole bundle back; otherwise they work on the local SQLite tables.
 * CurrentCanal and CurrentCanalSurvey are read as set from outside before the page appears.
 */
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

namespace DrameVia.ViewModels
{
    /// <summary>
    /// View model behind the canal survey form; it inherits page, IsBusy and IsBusyPopUp from
    /// BaseViewModel and uses page for alerts and navigation.
    /// </summary>
    public class EnvioCanalesSurveyViewModel : BaseViewModel
    {
        #region Instance Variables
        /// <summary>
        /// Depth text as loaded from the reading being edited. ValidateSurvey skips its
        /// duplicate-depth check when the entered depth, parsed and turned back into text, equals
        /// this value. It stays empty for a new reading, so the check always runs then.
        /// </summary>
        private string auxProfundidad = string.Empty;
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Set while SaveCommandExecute runs, so a second tap during its awaits returns false at
        /// once instead of saving twice; the finally block clears it.
        /// </summary>
        private bool EnEjecucion = false;

        private SqliteServiceCanalSurveyEnt _sqliteServiceCanalSurveyEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        /// <summary>
        /// The record-type entry with id 2666 chosen on load; the SelectedTiposRegistro setter
        /// compares against it so that setting this default does not trigger navigation.
        /// </summary>
        private SistemaPrefijoEnt aux;

        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        #endregion

        #region Constructors
        /// <summary>
        /// Sets the title and busy text and creates the two SQLite services used for offline reads
        /// and writes.
        /// </summary>
        public EnvioCanalesSurveyViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceCanalSurveyEnt = new SqliteServiceCanalSurveyEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// The load runs only when Variables.CurrentPage holds another name and then stores this
        /// view model's name there, so appearing again while the name is unchanged keeps whatever
        /// the user has typed.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            if (Variables.CurrentPage != "EnvioCanalesSurveyViewModel")
            {
                Variables.CurrentPage = "EnvioCanalesSurveyViewModel";
                this.IsBusy = true;
                try
                {
                    // Raises onOptionsMenu with 1 for a new reading and 2 for an existing one, so
                    // a subscriber can tell the two cases apart.
                    if (CurrentCanalSurvey == null)
                    {
                        onOptionsMenu?.Invoke(1);
                    }
                    else
                    {
                        onOptionsMenu?.Invoke(2);
                    }

                    // Reading CurrentCanal here means a null canal throws, and the catch below
                    // shows the error instead of loading.
                    VCanal = CurrentCanal.vCanal;
                    if (Variables.OnLine)
                    {
                        // Asks the server for the prefix entries of entity 81 for the current
                        // site, then filters the result to iIdSistemaEntidad 81 again before
                        // binding it.
                        var lct = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 81, "es-PE");
                        lct = lct.Where(x => x.iIdSistemaEntidad == 81L).ToList();
                        TiposRegistro = lct.ToObservableCollection();

                        // aux must be assigned before SelectedTiposRegistro: the setter then sees
                        // the same object and does not navigate. If no entry has id 2666, both are
                        // null and the setter's null check likewise prevents navigation.
                        aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2666).FirstOrDefault();
                        SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2666).FirstOrDefault();

                        if (CurrentCanalSurvey != null)
                        {
                            // Editing: the stored doubles are shown through ToString, and the
                            // depth text is copied to auxProfundidad so saving the same depth is
                            // not reported as a duplicate of itself.
                            Profundidad = CurrentCanalSurvey.fProfundidad.ToString();
                            Azimuth = CurrentCanalSurvey.fAzimuth.ToString();
                            Dip = CurrentCanalSurvey.fDip.ToString();
                            Observacion = CurrentCanalSurvey.vObservacion;
                            auxProfundidad = Profundidad;
                        }
                        else
                        {
                            // New reading: when the canal has no readings yet, the depth starts as
                            // "0"; otherwise it starts empty and must be typed.
                            var lcanales = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            if (lcanales.Count < 1)
                            {
                                Profundidad = "0";
                            }
                            else
                            {
                                Profundidad = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        // Offline branch: the same steps as above, with the record types and
                        // existing readings read from SQLite.
                        await FillTiposRegistro();

                        aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2666).FirstOrDefault();
                        SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2666).FirstOrDefault();

                        if (CurrentCanalSurvey != null)
                        {
                            Profundidad = CurrentCanalSurvey.fProfundidad.ToString();
                            Azimuth = CurrentCanalSurvey.fAzimuth.ToString();
                            Dip = CurrentCanalSurvey.fDip.ToString();
                            Observacion = CurrentCanalSurvey.vObservacion;
                            auxProfundidad = Profundidad;
                        }
                        else
                        {
                            var lcanales = await _sqliteServiceCanalSurveyEnt.GetByCanal(CurrentCanal.iIdCanal.Value);
                            if (lcanales.Count < 1)
                            {
                                Profundidad = "0";
                            }
                            else
                            {
                                Profundidad = string.Empty;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while loading, including a null CurrentCanal, is shown as an
                    // alert; the finally block clears IsBusy either way.
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public ICommand SaveCommand { get { return _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute())); } }
        
        public ICommand DeleteCommand { get { return _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute())); } }

        /// <summary>
        /// Finish pushes a fresh ListSearchCanalesPage on top of this page rather than popping
        /// back.
        /// </summary>
        public ICommand FinishCommand { get { return _finishCommand ?? (_finishCommand = new Command(async () => { await page.Navigation.PushAsync(new ListSearchCanalesPage()); })); } }
        
        private string profundidad = string.Empty;
        public string Profundidad { get { return profundidad; } set { SetProperty<string>(ref profundidad, value); } }

        private string azimuth = string.Empty;
        public string Azimuth { get { return azimuth; } set { SetProperty<string>(ref azimuth, value); } }

        private string dip = string.Empty;
        public string Dip { get { return dip; } set { SetProperty<string>(ref dip, value); } }

        private string observacion = string.Empty;
        public string Observacion { get { return observacion; } set { SetProperty<string>(ref observacion, value); } }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro { get { return tiposRegistro; } set { SetProperty<ObservableCollection<SistemaPrefijoEnt>>(ref tiposRegistro, value); } }

        private SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// Choosing a record type other than the default opens another canal page for that type.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty<SistemaPrefijoEnt>(ref selectedTiposRegistro, value);
                // Navigation needs a non-null value that is a different object from aux and a
                // known canal; reselecting the 2666 entry, which is the same object as aux, does
                // nothing.
                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null && CurrentCanal != null)
                {
                    NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);
                }
            }
        }

        private string vCanal = string.Empty;
        public string VCanal { get { return vCanal; } set { SetProperty<string>(ref vCanal, value); } }


        /// <summary>
        /// Null means the form creates a new reading; otherwise it edits this one.
        /// </summary>
        public CanalSurveyEnt CurrentCanalSurvey { get; set; }
        public CanalEnt CurrentCanal { get; set; }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true only when the reading was stored and the page popped; returns false on
        /// reentry, failed validation, a server answer other than "true", or an exception.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    IsBusyPopUp = true;

                    // ValidateSurvey shows its own alert and hides the popup when it rejects the
                    // input, so nothing more happens here in that case.
                    var validInfo = await ValidateSurvey();
                    if (validInfo)
                    {
                        var canalSurvey = new CanalSurveyEnt();
                        if (Variables.OnLine)
                        {
                            // Online save: the bundle holds the site, the canal and all seven of
                            // the canal's lists fetched fresh from the server. Because canal is
                            // assigned CurrentCanal, Status and SendTask are set on CurrentCanal
                            // itself.
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarCanalesEnt sendEnviar = new EnviarCanalesEnt();
                            CanalEnt canal = new CanalEnt();
                            sendEnviar.Sede = Variables.CurrentSede;
                            canal = CurrentCanal;
                            canal.Status = true;
                            canal.SendTask = (int)SendTask.Remover;
                            sendEnviar.Canal = canal;
                            // The survey list is fetched here and changed below before the bundle
                            // is sent.
                            sendEnviar.CanalesSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");                            

                            sendEnviar.CanalesLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");                            

                            sendEnviar.CanalesLitologiaBrecha = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");                           

                            sendEnviar.CanalesAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");                            

                            sendEnviar.CanalesAlteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");                           

                            sendEnviar.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");                            

                            sendEnviar.CanalesEstructura = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");

                            if (CurrentCanalSurvey == null)
                            {
                                // New reading: a new Guid, the current user and date as creator,
                                // no modification fields; it is appended to the fetched list.
                                canalSurvey = FillCanalSurvey(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                sendEnviar.CanalesSurvey.Add(canalSurvey); // Lo agrego porque no existe en la lista
                            }
                            else
                            {
                                // Edit: keeps the id, the original creator and creation date, and
                                // records the current user and date as modifier. The loop replaces
                                // the list entry with the same id by the new object, placed at the
                                // end of the list; break stops after the first match. If no entry
                                // matches, the list is sent without the edited reading.
                                canalSurvey = FillCanalSurvey((Guid)CurrentCanalSurvey.iIdCanalSurvey, CurrentCanalSurvey.vUsuarioCreacion, CurrentCanalSurvey.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());

                                //Modifica registro - Eliminar y agregar
                                for (int i = 0; i < sendEnviar.CanalesSurvey.Count; i++)
                                {
                                    if (sendEnviar.CanalesSurvey[i].iIdCanalSurvey == canalSurvey.iIdCanalSurvey)
                                    {
                                        sendEnviar.CanalesSurvey.RemoveAt(i); //Eliminar registro que necesito modificar
                                        sendEnviar.CanalesSurvey.Add(canalSurvey); // Agregar de nuevo modificado
                                        break;
                                    }
                                }
                            }


                            // The server answers with a string: "true" on success, or text
                            // starting with "-1" followed by '|' and a message, for example
                            // "-1|text", which Split turns into ["-1", "text"] so all[1] is shown.
                            var result = await sync.ServiceSendDataCanalGetString(sendEnviar);

                            // Substring(0, 2) below needs at least two characters. A shorter
                            // result shows no message, and the page stays open.
                            if (result.Length >= 2)
                            {
                                IsBusyPopUp = false;
                                if (result == "true")
                                {
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitSurvey), Idiomas.MsgOk);
                                }
                                else
                                {
                                    if (result.Substring(0, 2) == "-1")
                                    {
                                        var all = result.Split(new[] { '|' });
                                        await page.DisplayAlert(Idiomas.TitPelbefenError, all[1], Idiomas.MsgOk);
                                    }
                                    else
                                    {
                                        await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                                    }
                                }
                            }

                            // The page is popped only when the server confirmed the save; otherwise
                            // it stays open with the entered values.
                            if (result == "true")
                            {
                                await page.Navigation.PopAsync();
                                return true;
                            }
                        }
                        else
                        {                            
                            // Offline save: insert or update in SQLite by the same rules for ids,
                            // creator and modifier as the online branch.
                            if (CurrentCanalSurvey == null)
                            {
                                canalSurvey = FillCanalSurvey(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                await _sqliteServiceCanalSurveyEnt.Insert(canalSurvey);
                            }
                            else
                            {
                                canalSurvey = FillCanalSurvey((Guid)CurrentCanalSurvey.iIdCanalSurvey, CurrentCanalSurvey.vUsuarioCreacion, CurrentCanalSurvey.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                await _sqliteServiceCanalSurveyEnt.Update(canalSurvey);
                            }

                            // The popup is cleared before the alert so the success message is not
                            // hidden behind it.
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitSurvey), Idiomas.MsgOk);

                            SqliteServiceCanalEnt sCanal = new SqliteServiceCanalEnt();
                            await sCanal.UpdateExportado(CurrentCanal.iIdCanal.Value); //Marca el canal como pendiente de Exportar a BD HOST
                            
                            // Offline saves always pop the page and return true once the store
                            // calls complete.
                            await page.Navigation.PopAsync();
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from the server calls, the SQLite calls or the Double.Parse calls
                    // in FillCanalSurvey end here as an alert, and the method returns false.
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally
                {
                    // Runs on every exit path, including the early return true, so a later save is
                    // never locked out.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the record from the form text. The type id is fixed at 76 and the version at 1.0,
        /// and every record is marked active and not exported. Each text goes through
        /// ParseCultureString and then Double.Parse, so text that does not parse throws; it is
        /// called only after ValidateSurvey has accepted the fields.
        /// </summary>
        private CanalSurveyEnt FillCanalSurvey(Guid CanalSurvey, string usuarioCreacion, DateTime fechaCreacion, string usuarioModificacion, DateTime? fechaModificacion)
        {
            return new CanalSurveyEnt
            {
                iIdCanalSurvey = CanalSurvey,
                iIdCanal = CurrentCanal.iIdCanal,
                iIdTipoSurvey = 76,
                fProfundidad = Double.Parse(Profundidad.ParseCultureString()),
                fAzimuth = Double.Parse(Azimuth.ParseCultureString()),
                fDip = Double.Parse(Dip.ParseCultureString()),
                fVersion = 1.0,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion
            };
        }

        /// <summary>
        /// Does nothing without a current reading and asks for confirmation first. Online, it sends
        /// the server's survey list without this reading together with the other six lists.
        /// Offline, it removes the row from SQLite.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentCanalSurvey != null)
                {
                    var optionsDelete = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitSurvey), Idiomas.MsgSi, Idiomas.MsgNo);
                    if (optionsDelete)
                    {
                        if (Variables.OnLine)
                        {
                            var lcanales = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            // Every fetched reading is marked not exported before the list is sent
                            // back.
                            lcanales.ForEach(x => x.bExportado = false);
                            var found = lcanales.Where(x => x.iIdCanalSurvey == CurrentCanalSurvey.iIdCanalSurvey).FirstOrDefault();
                            // If no reading has the same id, found is null, Remove returns false
                            // and the list is sent unchanged.
                            lcanales.Remove(found);

                            #region Nuevo - Envio Medicion
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarCanalesEnt sendEnviar = new EnviarCanalesEnt();
                            CanalEnt canal = new CanalEnt();
                            sendEnviar.Sede = Variables.CurrentSede;
                            canal = CurrentCanal;
                            canal.Status = true;
                            // As in the save path, these flags are set on CurrentCanal itself
                            // because canal refers to the same object.
                            canal.SendTask = (int)SendTask.Remover;
                            sendEnviar.Canal = canal;
                            sendEnviar.CanalesSurvey = lcanales;
                            sendEnviar.CanalesLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesLitologiaBrecha = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesAlteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesEstructura = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");

                            // Unlike the save path, this call returns a bool: true pops the page,
                            // false shows the not-deleted message and keeps the page open.
                            var resultado = await sync.ServiceSendDataCanal(sendEnviar);
                            if (resultado)
                            {
                                await page.Navigation.PopAsync();
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            }
                            #endregion
                        }
                        else
                        {
                            // Offline deletion pops the page as soon as the SQLite call returns,
                            // with no further check.
                            await _sqliteServiceCanalSurveyEnt.Remove(CurrentCanalSurvey);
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
        /// Checks the form in a fixed order and stops at the first failure, each time hiding the
        /// popup, showing a validation alert and returning false. The order is: depth is numeric;
        /// azimuth is numeric and within 0 to 360; dip is numeric and within -90 to 90; depth is
        /// not already used by another reading of the canal. An exception returns false with no
        /// message. Example: azimuth "361" parses but fails the range check, so the alert names the
        /// limits 0 and 360.
        /// </summary>
        private async Task<bool> ValidateSurvey()
        {
            try
            {
                double profundidad;

                if (!double.TryParse(Profundidad, out profundidad))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitProfundidad), Idiomas.MsgOk);
                    return false;
                }

                double azimuth;
                if (!double.TryParse(Azimuth, out azimuth))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitAzimuth), Idiomas.MsgOk);
                    return false;
                }

                // Both limits are inclusive: 0 and 360 pass, while 360.5 fails.
                if (azimuth > 360 || azimuth < 0)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, Idiomas.TitAzimuth, 0, 360), Idiomas.MsgOk);
                    return false;
                }

                double dip;
                if (!double.TryParse(Dip, out dip))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDip), Idiomas.MsgOk);
                    return false;
                }

                // Both limits are inclusive: -90 and 90 pass, while -90.1 fails.
                if (dip > 90 || dip < -90)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, Idiomas.TitDip, -90, 90), Idiomas.MsgOk);
                    return false;
                }

                // Editing a reading at depth 12.5 and typing "12.50" gives profundidad.ToString()
                // "12.5", equal to auxProfundidad, so no lookup runs and the reading cannot clash
                // with itself. Changing it to 15 while another reading is at 15 fails the exact
                // double comparison below.
                if (auxProfundidad != profundidad.ToString()) //Valida si Profundidad ya existe
                {
                    List<CanalSurveyEnt> lSurvey = new List<CanalSurveyEnt>();
                    if (Variables.OnLine)
                        lSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    else
                        lSurvey = await _sqliteServiceCanalSurveyEnt.GetByCanal(CurrentCanal.iIdCanal.Value);

                    // A null list from either source skips the uniqueness check and the depth is
                    // accepted.
                    if (lSurvey != null)
                    {
                        if (lSurvey.Where(x => x.fProfundidad == profundidad).FirstOrDefault() != null)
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
                return false;
            }
        }

        /// <summary>
        /// Offline counterpart of the server fetch in OnAppearing: all prefix rows from SQLite,
        /// filtered to entity 81 and bound as TiposRegistro.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var lct = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            lct = lct.Where(x => x.iIdSistemaEntidad == 81L).ToList();
            TiposRegistro = lct.ToObservableCollection();
        }

        public delegate void DelegateOptionMenu(int value);
        /// <summary>
        /// Raised only from OnAppearing with 1 or 2; the null-conditional call there means having
        /// no subscriber is allowed.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;
        #endregion

        #region Texts Acces
        /// <summary>
        /// Localized labels for the form; the three fields that ValidateSurvey requires get " (*)"
        /// appended, and the first two labels end with ": ".
        /// </summary>
        public string TitNroCanal { get { return string.Format("{0}: ", Idiomas.TitNroCanal); } }
        public string TitOpciones { get { return string.Format("{0}: ", Idiomas.TitOpciones); } }
        public string TitProfundidad { get { return string.Format("{0} (*)", Idiomas.TitProfundidad); } }
        public string TitAzimuth { get { return string.Format("{0} (*)", Idiomas.TitAzimuth); } }
        public string TitDip { get { return string.Format("{0} (*)", Idiomas.TitDip); } }
        public string TitObservacion { get { return Idiomas.TitObservacion; } }
        #endregion
    }
}
