/*
 * Backs a Xamarin.Forms page that creates, edits and deletes one depth section of a sondaje. A
 * section has Desde/Hasta, a type, a diameter and a note. The page works against the server when
 * Variables.OnLine is set and against local SQLite otherwise. OnAppearing loads the prefix
 * catalogues into Prefijos and fills the pick lists; it then either loads the edited section or
 * proposes a start depth after the deepest existing one. Save first runs
 * ValidateSondajeCaracteristicas, which uses OnValidaRangos to check overlap. Online, save and
 * delete fetch the sondaje's whole section list, change it in memory and send it back in one
 * EnviarSondajesEnt; offline they write the single row locally.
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

namespace DrameVia.ViewModels.Sondajes
{
    /// <summary>
    /// CurrentSondaje must be set before the page appears. CurrentSondajeCaracteristica chooses the
    /// mode: when set the page edits that section, when null it creates a new one.
    /// </summary>
    public class EnvioSondajesCaractViewModel : BaseViewModel
    {
        #region Constantes...
        #endregion

        #region Evento...
        /// <summary>
        /// Raised during each OnAppearing load: 1 in create mode and 2 in edit mode, so the
        /// subscriber can tell the two apart.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;
        #endregion

        #region Propiedades...
        /// <summary>
        /// OnAppearing refreshes fVersion on this object, and FillSondajeCaract copies that version
        /// into every section it builds. Its iIdSondaje must have a value for every server and
        /// SQLite lookup.
        /// </summary>
        public SondajeEnt CurrentSondaje { get; set; }
        #endregion

        #region Variables...
        /// <summary>
        /// Snapshot of the Desde/Hasta text of the section being edited.
        /// ValidateSondajeCaracteristicas skips the overlap check while the entered values still
        /// format back to these strings. They stay empty in create mode, so a new section is always
        /// checked.
        /// </summary>
        string auxDesde = string.Empty;
        string auxHasta = string.Empty;
        /// <summary>
        /// Written by OnValidaRangos with the bounds of the first clashing section, then shown by
        /// ValidateSondajeCaracteristicas; it only holds a meaningful text right after
        /// OnValidaRangos returned true.
        /// </summary>
        string MsgValidacionTramos = string.Empty;

        /// <summary>
        /// Null means create mode; a value means edit mode. Save and delete read its id, creator
        /// and creation date.
        /// </summary>
        public SondajeCaracteristicaEnt CurrentSondajeCaracteristica { get; set; }

        /// <summary>
        /// Every server call made through this object passes the current sede and the fixed culture
        /// string "es-PE".
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// Set while SaveCommandExecute runs. A second tap during a save returns false at once, so
        /// the same section is not sent or inserted twice.
        /// </summary>
        private bool EnEjecucion;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceSondajeCaracteristicaEnt _sqliteServiceSondajeCaracteristicaEnt;
        private SqliteServiceSondajeEnt _sqliteServiceSondajeEnt;
        /// <summary>
        /// Catalogue of prefix rows behind every list on the page. The list filters and the
        /// SelectedTiposRegistro setter read from it, so it must be loaded before
        /// SelectedTiposRegistro is assigned.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;

        private string desde = string.Empty;
        private string hasta = string.Empty;
        private string observacion = string.Empty;
        private string vSondaje = string.Empty;

        /// <summary>
        /// Public backing fields of TipoSondajeText and DiametroText, set only for edit mode in
        /// OnAppearing.
        /// </summary>
        public string tipoSondajeText = string.Empty;
        public string diametroText = string.Empty;
        #endregion

        #region Constructores...
        /// <summary>
        /// Only creates the SQLite services; no data is read until OnAppearing.
        /// </summary>
        public EnvioSondajesCaractViewModel(Page page)
           : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeCaracteristicaEnt = new SqliteServiceSondajeCaracteristicaEnt();
            _sqliteServiceSondajeEnt = new SqliteServiceSondajeEnt();
        }
        #endregion

        #region Metodos y Funciones...
        /// <summary>
        /// async void, so failures are caught here and shown as an alert instead of reaching the
        /// caller; IsBusy is cleared in every case.
        /// </summary>
        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Variables.CurrentPage is a shared marker. If OnAppearing runs again while the marker
            // still names this view model, the load is skipped and the values in the form are not
            // overwritten.
            if (Variables.CurrentPage == "EnvioSondajesCaractViewModel")
                return;

            Variables.CurrentPage = "EnvioSondajesCaractViewModel";

            IsBusy = true;

            try
            {
                if (CurrentSondaje != null)
                {
                    // The version is read fresh on each load because FillSondajeCaract stamps it
                    // into the section that is saved.
                    CurrentSondaje.fVersion = await new General().obtenerVersionActualSondaje(CurrentSondaje);
                    CurrentSondaje.bEsRelogueo = false;
                }

                if (CurrentSondajeCaracteristica == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                this.VSondaje = CurrentSondaje.vSondaje;

                if (Variables.OnLine)
                {
                    // Online: four catalogues, requested by entity ids 59, 82, 31 and 32, are
                    // merged into one list. The Opciones filter then searches that list by parent
                    // id.
                    this.Prefijos = new List<SistemaPrefijoEnt>();

                    var listTiposRegistro = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE");

                    foreach (SistemaPrefijoEnt item in listTiposRegistro)
                        this.Prefijos.Add(item);

                    var listTipoSondaje = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE");

                    foreach (SistemaPrefijoEnt item in listTipoSondaje)
                        this.Prefijos.Add(item);

                    var listDiametro = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 31, "es-PE");

                    foreach (SistemaPrefijoEnt item in listDiametro)
                        this.Prefijos.Add(item);

                    var listOpciones = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 32, "es-PE");

                    foreach (SistemaPrefijoEnt item in listOpciones)
                        this.Prefijos.Add(item);

                    await Task.Delay(500);

                    this.TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToObservableCollection();
                    // Assigning the type runs its setter, which builds Opciones from the children
                    // of prefix 262. auxTipo is still null at this point, so the setter does not
                    // reset SelectedOpcion; auxTipo is assigned only afterwards.
                    this.SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 262).FirstOrDefault();
                    this.auxTipo = SelectedTiposRegistro;
                    // aux gets option 2675 before SelectedOpcion is set to the same row. The
                    // SelectedOpcion setter therefore sees no change and does not navigate away
                    // during the load. Swapping these two lines would trigger navigation.
                    this.aux = Opciones.Where(x => x.iIdSistemaPrefijo == 2675).FirstOrDefault();
                    this.SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == 2675).FirstOrDefault();
                    this.TiposSondaje = Prefijos.Where(x => x.iIdSistemaEntidad == 31).ToList().ToObservableCollection();
                    this.Diametros = Prefijos.Where(x => x.iIdSistemaEntidad == 32).ToList().ToObservableCollection();
                }
                else
                {
                    // Offline the same sequence runs on the SQLite catalogue. FillTiposRegistro
                    // must come first because it loads Prefijos.
                    await FillTiposRegistro();
                    this.SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 262).FirstOrDefault();
                    this.auxTipo = SelectedTiposRegistro;
                    this.aux = Opciones.Where(x => x.iIdSistemaPrefijo == 2675).FirstOrDefault();
                    this.SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == 2675).FirstOrDefault();
                    FillTipoSondaje();
                    FillDiametros();
                }

                if (CurrentSondajeCaracteristica != null)
                {
                    // Edit mode: the lists are searched by the stored ids. A stored id missing
                    // from the catalogue leaves that selection null, and validation will later ask
                    // for it.
                    this.SelectedDiametro = this.Diametros.Where(x => x.iIdSistemaPrefijo == CurrentSondajeCaracteristica.iIdTamanoTaladro).FirstOrDefault();
                    this.Desde = CurrentSondajeCaracteristica.fDesde.ToString();
                    this.Hasta = CurrentSondajeCaracteristica.fHasta.ToString();
                    // Taken after Desde/Hasta are set so that they hold exactly the stored values'
                    // text.
                    this.auxDesde = Desde;
                    this.auxHasta = Hasta;
                    this.SelectedTipoSondaje = this.TiposSondaje.Where(x => x.iIdSistemaPrefijo == CurrentSondajeCaracteristica.iIdTipoSondaje).FirstOrDefault();
                    this.Observacion = CurrentSondajeCaracteristica.vObservacion;

                    // The read-only texts are filled only when a matching catalogue row was found:
                    // the description for the type and the abbreviation for the diameter.
                    if (this.SelectedTipoSondaje != null && this.SelectedTipoSondaje.iIdSistemaPrefijo != null)
                        this.TipoSondajeText = SelectedTipoSondaje.vDescripcion;

                    if (SelectedDiametro != null && SelectedDiametro.iIdSistemaPrefijo != null)
                        this.DiametroText = SelectedDiametro.vAbreviatura;
                }
                else
                {
                    // Create mode: Desde is proposed as the end of the deepest existing section.
                    // Hasta stays empty for the user to fill.
                    SondajeCaracteristicaEnt auxSondajeCaracteristica = null;
                    List<SondajeCaracteristicaEnt> lstSondajeCaracteristicas = new List<SondajeCaracteristicaEnt>();

                    if (Variables.OnLine)
                    {
                        lstSondajeCaracteristicas = await processDataServer.GetAllSondajeCaracteristica(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                        auxSondajeCaracteristica = lstSondajeCaracteristicas.OrderByDescending(x => x.fHasta).FirstOrDefault();
                    }
                    else
                    {
                        var lstSondajeCaract = await _sqliteServiceSondajeCaracteristicaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        auxSondajeCaracteristica = lstSondajeCaract.OrderByDescending(x => x.fHasta).FirstOrDefault();
                        lstSondajeCaracteristicas = lstSondajeCaract;
                    }

                    // With no sections Desde becomes "0". With sections 0–12.5 and 12.5–30, the
                    // largest fHasta is 30, so Desde becomes "30".
                    if (lstSondajeCaracteristicas.Count < 1)
                        this.Desde = "0";

                    if (auxSondajeCaracteristica != null)
                        this.Desde = auxSondajeCaracteristica.fHasta.ToString();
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
        /// Returns false when a save is already running, when validation fails, when the sondaje is
        /// blocked, when collar or survey data is missing, or when an exception occurs. It returns
        /// true once a send or local write was carried out.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (EnEjecucion)
                return false;

            try
            {
                EnEjecucion = true;

                IsBusyPopUp = true;

                // On failure the validator has already cleared IsBusyPopUp and shown its own
                // alert.
                bool IsValidate = await this.ValidateSondajeCaracteristicas();

                if (IsValidate)
                {
                    SondajeCaracteristicaEnt entSondajeCaracteristica = new SondajeCaracteristicaEnt();

                    if (Variables.OnLine)
                    {
                        // Three server reads happen before anything is written: the sondaje for
                        // its lock flag, and its collar and survey lists.
                        var lstExistenciaSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                        var lstCollar = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                        var lstSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                        // A blocked sondaje, judged by the first row returned, cannot take section
                        // changes.
                        if (lstExistenciaSondaje.Count > 0 && lstExistenciaSondaje.FirstOrDefault().bBloqueado)
                        {
                            this.IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                            return false;
                        }

                        // Sections can only be saved after the sondaje has at least one collar
                        // record and at least one survey record.
                        if (lstCollar.Count == 0)
                        {
                            this.IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                            return false;
                        }

                        if (lstSurvey.Count == 0)
                        {
                            this.IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                            return false;
                        }

                        // Created with a null page and used only to send the package.
                        var sync = new SynchronizationViewModel(null);

                        var sendEnviarSondaje = new EnviarSondajesEnt();

                        sendEnviarSondaje.Sede = Variables.CurrentSede;

                        var res = new SondajeEnt();

                        // The sondaje is read again from the server and sent with Status true and
                        // SendTask -2 set on it.
                        res = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();

                        res.Status = true;
                        res.SendTask = -2;
                        sendEnviarSondaje.Sondaje = res;
                        // The full server list of sections is sent, with the new or edited section
                        // merged into it.
                        sendEnviarSondaje.SondajesCaracteristica = await processDataServer.GetAllSondajeCaracteristica(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                        // New section: it gets a fresh Guid, the current user and date as creator,
                        // and no modification fields.
                        if (CurrentSondajeCaracteristica == null)
                        {
                            var sondajeCaract = FillSondajeCaract(Guid.NewGuid(),
                                                                  Variables.CurrentUsuario.vUsuario,
                                                                  new General().GetCurrentDate(),
                                                                  null,
                                                                  null);

                            sendEnviarSondaje.SondajesCaracteristica.Add(sondajeCaract);
                        }
                        else
                        {
                            // Edit: the original id, creator and creation date are kept and the
                            // current user and date are stamped as modifier. dFechaCreacion must
                            // have a value, or .Value throws and the exception alert is shown.
                            var sondajeCaract = FillSondajeCaract(CurrentSondajeCaracteristica.iIdSondajeCaracteristica,
                                                                  CurrentSondajeCaracteristica.vUsuarioCreacion,
                                                                  CurrentSondajeCaracteristica.dFechaCreacion.Value,
                                                                  Variables.CurrentUsuario.vUsuario,
                                                                  new General().GetCurrentDate());

                            // The server copy with the same id is removed and the edited one is
                            // appended, so the edited section ends up last in the list.
                            for (int i = 0; i < sendEnviarSondaje.SondajesCaracteristica.Count; i++)
                            {
                                if (sendEnviarSondaje.SondajesCaracteristica[i].iIdSondajeCaracteristica == sondajeCaract.iIdSondajeCaracteristica)
                                {
                                    sendEnviarSondaje.SondajesCaracteristica.RemoveAt(i);
                                    sendEnviarSondaje.SondajesCaracteristica.Add(sondajeCaract);
                                    break;
                                }
                            }
                        }

                        var response = await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);

                        this.IsBusyPopUp = false;

                        // The response only chooses between the success alert with navigation and
                        // the error alert; the method returns true in both cases.
                        if (response)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitCaracteristica), Idiomas.MsgOk);
                            await page.Navigation.PushAsync(new ListEnvioSondajesCaractPage(CurrentSondaje));
                        }
                        else
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                        }

                        return true;
                    }
                    else
                    {
                        // Offline checks the local collar and survey tables. No lock check is made
                        // on this path.
                        var lstCollar = await new SqliteServiceSondajeCollarEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        var lstSurvey = await new SqliteServiceSondajeSurveyEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        if (lstCollar.Count == 0)
                        {
                            this.IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                            return false;
                        }

                        if (lstSurvey.Count == 0)
                        {
                            this.IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                            return false;
                        }

                        if (CurrentSondajeCaracteristica == null)
                        {
                            var sondajeCaract = FillSondajeCaract(Guid.NewGuid(),
                                                                  Variables.CurrentUsuario.vUsuario,
                                                                  new General().GetCurrentDate(),
                                                                  null,
                                                                  null);

                            // Insert for a new section, Update for an edited one; both rows come
                            // from FillSondajeCaract.
                            await _sqliteServiceSondajeCaracteristicaEnt.Insert(sondajeCaract);
                        }
                        else
                        {
                            var sondajeCaract = FillSondajeCaract(CurrentSondajeCaracteristica.iIdSondajeCaracteristica,
                                                                  CurrentSondajeCaracteristica.vUsuarioCreacion,
                                                                  CurrentSondajeCaracteristica.dFechaCreacion.Value,
                                                                  Variables.CurrentUsuario.vUsuario,
                                                                  new General().GetCurrentDate());

                            await _sqliteServiceSondajeCaracteristicaEnt.Update(sondajeCaract);
                        }

                        // Called for the sondaje after every local write, on both the insert and
                        // update paths.
                        await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);

                        this.IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitCaracteristica), Idiomas.MsgOk);
                        await page.Navigation.PushAsync(new ListEnvioSondajesCaractPage(CurrentSondaje));

                        return true;
                    }

                }
            }
            catch (Exception e)
            {
                // Clears the popup before the alert. The finally block clears it again and resets
                // the re-entry guard, also after the early returns above.
                this.IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
            finally
            {
                EnEjecucion = false;

                IsBusyPopUp = false;
            }

            return false;
        }
        /// <summary>
        /// Acts only in edit mode and only after the user confirms. In both modes it ends by
        /// pushing the section list page.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentSondajeCaracteristica != null)
                {
                    bool answer = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitCaracteristica), Idiomas.MsgSi, Idiomas.MsgNo);

                    if (answer == true)
                    {
                        if (Variables.OnLine)
                        {
                            var lstExistenciaSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");

                            // Same lock rule as saving. A blocked sondaje returns here without
                            // navigating.
                            if (lstExistenciaSondaje.Count > 0 && lstExistenciaSondaje.FirstOrDefault().bBloqueado)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return;
                            }

                            var res = new SondajeEnt();

                            var sendEnviarSondaje = new EnviarSondajesEnt();

                            sendEnviarSondaje.Sede = Variables.CurrentSede;

                            res = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();

                            res.Status = true;
                            res.SendTask = -2;
                            sendEnviarSondaje.Sondaje = res;
                            sendEnviarSondaje.SondajesCaracteristica = await processDataServer.GetAllSondajeCaracteristica(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            // Every remaining section is sent with bExportado false.
                            sendEnviarSondaje.SondajesCaracteristica.ForEach(x => x.bExportado = false);

                            // bDeleteCaracteristica becomes true only when the edited section was
                            // found in the server list and removed from it.
                            sendEnviarSondaje.Sondaje.bDeleteCaracteristica = false;

                            for (int i = 0; i < sendEnviarSondaje.SondajesCaracteristica.Count; i++)
                            {
                                if (sendEnviarSondaje.SondajesCaracteristica[i].iIdSondajeCaracteristica == CurrentSondajeCaracteristica.iIdSondajeCaracteristica)
                                {
                                    sendEnviarSondaje.SondajesCaracteristica.RemoveAt(i);
                                    sendEnviarSondaje.Sondaje.bDeleteCaracteristica = true;
                                    break;
                                }
                            }

                            var sync = new SynchronizationViewModel(null);
                            await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);
                        }
                        else
                        {
                            // Offline the row is removed locally, and UpdateExportado is called
                            // for the sondaje as on the save path.
                            await _sqliteServiceSondajeCaracteristicaEnt.Remove(CurrentSondajeCaracteristica);
                            await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);
                        }

                        await page.Navigation.PushAsync(new ListEnvioSondajesCaractPage(CurrentSondaje));
                    }

                }
            }
            catch (Exception e)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
        }
        /// <summary>
        /// Builds the entity from the form fields. It relies on SelectedTipoSondaje and
        /// SelectedDiametro being non-null and on Desde/Hasta parsing, which is why it is called
        /// only after ValidateSondajeCaracteristicas returned true. Every row it builds has
        /// bExportado false and bActivo true.
        /// </summary>
        private SondajeCaracteristicaEnt FillSondajeCaract(Guid id,
                                                            string usuarioCreacion,
                                                            DateTime fechaCreacion,
                                                            string usuarioModificacion,
                                                            DateTime? fechaModificacion)
        {
            var entSondajeCaracteristica = new SondajeCaracteristicaEnt()
            {
                iIdSondajeCaracteristica = id,
                iIdSondaje = CurrentSondaje.iIdSondaje,
                iIdTipoSondaje = SelectedTipoSondaje.iIdSistemaPrefijo,
                iIdTamanoTaladro = SelectedDiametro.iIdSistemaPrefijo,
                fDesde = double.Parse(Desde.ParseCultureString()),
                fHasta = double.Parse(Hasta.ParseCultureString()),
                fVersion = CurrentSondaje.fVersion,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion
            };

            return entSondajeCaracteristica;
        }
        /// <summary>
        /// Treats each section as a half-open range [fDesde, fHasta), so sections may touch but not
        /// overlap. It stops at the first clash and returns false for an empty list. Example with
        /// an existing section 10–20: a new 20–30 passes every test, while a new 15–25 fails the
        /// first test because 15 lies in [10,20).
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<SondajeCaracteristicaEnt> tramos)
        {
            bool value = false;

            foreach (var item in tramos)
            {
                if ((desde >= item.fDesde && desde < item.fHasta) ||
                     (hasta > item.fDesde && hasta <= item.fHasta))
                {
                    value = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    break;
                }
                else if ((item.fDesde >= desde && item.fDesde < hasta) ||
                        (item.fHasta > desde && item.fHasta <= hasta))
                {
                    // The second test catches an existing section lying inside the new range. For
                    // example, an existing 10–20 against a new 5–25 is caught because 10 ≥ 5 and
                    // 10 < 25.
                    value = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    break;
                }
            }

            return value;
        }
        /// <summary>
        /// Checks run in order and stop at the first failure, which shows its own alert: numbers,
        /// order, overlap, then the two selections. An unexpected exception returns false without
        /// an alert.
        /// </summary>
        private async Task<bool> ValidateSondajeCaracteristicas()
        {
            try
            {
                double auxDesdeDouble;
                // Desde and Hasta must parse with double.TryParse under the current culture.
                if (!double.TryParse(Desde, out auxDesdeDouble))
                {
                    this.IsBusyPopUp = false;

                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }

                double auxHastaDouble;

                if (!double.TryParse(Hasta, out auxHastaDouble))
                {
                    this.IsBusyPopUp = false;

                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }

                // Hasta must be strictly greater than Desde: 10 to 10 is rejected, 10 to 10.1
                // passes.
                if (auxHastaDouble <= auxDesdeDouble)
                {
                    this.IsBusyPopUp = false;

                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }

                // The overlap check runs only when a bound changed. For example, an edited 10.5–20
                // left untouched formats back to "10.5" and "20", so it matches auxDesde/auxHasta
                // and the check is skipped.
                if (auxDesde != auxDesdeDouble.ToString() || auxHasta != auxHastaDouble.ToString())
                {
                    var lstExisteTramo = new List<SondajeCaracteristicaEnt>();

                    if (Variables.OnLine)
                        lstExisteTramo = await processDataServer.GetAllSondajeCaracteristica(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                    else
                        lstExisteTramo = await _sqliteServiceSondajeCaracteristicaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                    // The edited section is removed from the comparison list so it cannot clash
                    // with its own stored range.
                    if (CurrentSondajeCaracteristica != null)
                        lstExisteTramo = lstExisteTramo.Where(x => x.iIdSondajeCaracteristica != CurrentSondajeCaracteristica.iIdSondajeCaracteristica).ToList();

                    var answer = OnValidaRangos(auxDesdeDouble, auxHastaDouble, lstExisteTramo.ToList());

                    if (answer)
                    {
                        this.IsBusyPopUp = false;

                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }

                // These two checks guarantee the non-null selections that FillSondajeCaract reads.
                if (SelectedTipoSondaje == null)
                {
                    this.IsBusyPopUp = false;

                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoSondaje, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedDiametro == null)
                {
                    this.IsBusyPopUp = false;

                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelDiametro, Idiomas.MsgOk);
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
        /// Loads the whole local prefix table into Prefijos. It must run before FillTipoSondaje,
        /// FillDiametros and the first SelectedTiposRegistro assignment, because all of them filter
        /// Prefijos.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var tmp = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = tmp as List<SistemaPrefijoEnt>;
            var entPrefijos = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            this.TiposRegistro = entPrefijos.ToObservableCollection();
        }
        /// <summary>
        /// Sondaje types are the prefixes with entity id 31, the same filter used on the online
        /// path.
        /// </summary>
        private void FillTipoSondaje()
        {
            var entPrefijos = Prefijos.Where(x => x.iIdSistemaEntidad == 31).ToList();
            this.TiposSondaje = entPrefijos.ToObservableCollection();
        }
        /// <summary>
        /// Diameters are the prefixes with entity id 32, the same filter used on the online path.
        /// </summary>
        private void FillDiametros()
        {
            var entPrefijos = Prefijos.Where(x => x.iIdSistemaEntidad == 32).ToList();
            this.Diametros = entPrefijos.ToObservableCollection(); ;
        }
        #endregion

        #region DelegateCommand...
        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));
        /// <summary>
        /// Leaves the form for the sondaje search page without saving.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));
        #endregion

        #region Variables Input...
        /// <summary>
        /// Signature of onOptionsMenu; the value is 1 for create mode or 2 for edit mode.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);

        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;

        /// <summary>
        /// Last option seen by the SelectedOpcion setter. It is compared by reference so that
        /// reassigning the same row does not navigate again.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// Registration type chosen during OnAppearing. It is set only there, so the
        /// SelectedTiposRegistro setter always compares against that loaded type.
        /// </summary>
        private SistemaPrefijoEnt auxTipo;

        private ObservableCollection<SistemaPrefijoEnt> tiposSondaje;
        public ObservableCollection<SistemaPrefijoEnt> TiposSondaje
        {
            get { return tiposSondaje; }
            set { SetProperty(ref tiposSondaje, value); }
        }

        private SistemaPrefijoEnt selectedTipoSondaje;
        /// <summary>
        /// Read by validation and by FillSondajeCaract for iIdTipoSondaje.
        /// </summary>
        public SistemaPrefijoEnt SelectedTipoSondaje
        {
            get { return selectedTipoSondaje; }
            set { SetProperty(ref selectedTipoSondaje, value); }
        }

        private ObservableCollection<SistemaPrefijoEnt> diametros;
        public ObservableCollection<SistemaPrefijoEnt> Diametros
        {
            get { return diametros; }
            set { SetProperty(ref diametros, value); }
        }

        private SistemaPrefijoEnt selectedDiametro;
        /// <summary>
        /// Read by validation and by FillSondajeCaract for iIdTamanoTaladro.
        /// </summary>
        public SistemaPrefijoEnt SelectedDiametro
        {
            get { return selectedDiametro; }
            set { SetProperty(ref selectedDiametro, value); }
        }

        /// <summary>
        /// Held as text for the entry field; it is converted to a number only during validation and
        /// in FillSondajeCaract.
        /// </summary>
        public string Desde
        {
            get { return desde; }
            set { SetProperty(ref desde, value); }
        }

        public string Hasta
        {
            get { return hasta; }
            set { SetProperty(ref hasta, value); }
        }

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
        /// <summary>
        /// Each change rebuilds Opciones from the Prefijos rows whose parent is the chosen type.
        /// Choosing a type other than auxTipo selects its first option, and through the
        /// SelectedOpcion setter that navigates to that option's page.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                if (SelectedTiposRegistro != null)
                {
                    this.Opciones = Prefijos.Where(x => x.iIdSistemaPrefijoPadre == SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection<SistemaPrefijoEnt>();

                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                        this.SelectedOpcion = this.opciones.FirstOrDefault();

                }
            }
        }

        private ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }

        private SistemaPrefijoEnt selectedOpcion;
        /// <summary>
        /// A non-null option that differs from aux is recorded in aux first and then opens its page
        /// through NavigateTo, but only when CurrentSondaje is set.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);

                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;

                    if (this.CurrentSondaje != null)
                        NavigateTo.ToSondajePage(this.page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        public string VSondaje
        {
            get { return vSondaje; }
            set { SetProperty(ref vSondaje, value); }
        }

        public string TipoSondajeText
        {
            get { return tipoSondajeText; }
            set { SetProperty(ref tipoSondajeText, value); }
        }

        public string DiametroText
        {
            get { return diametroText; }
            set { SetProperty(ref diametroText, value); }
        }

        public string TitOpciones
        {
            get
            {
                return string.Format("{0}: ", Idiomas.TitOpciones);
            }
        }

        public string TitNroSondaje
        {
            get
            {
                return string.Format("{0}: ", Idiomas.TitNroSondaje);
            }
        }

        /// <summary>
        /// The "(*)" suffix appears on the four labels whose fields validation requires: Desde,
        /// Hasta, type and diameter.
        /// </summary>
        public string TitDesde
        {
            get
            {
                return string.Format("{0} (*)", Idiomas.TitDesde);
            }
        }

        public string TitHasta
        {
            get
            {
                return string.Format("{0} (*)", Idiomas.TitHasta);
            }
        }

        public string TitTipoSondaje
        {
            get
            {
                return string.Format("{0} (*)", Idiomas.TitTipoSondaje);
            }
        }

        public string TitSelTipoSondaje
        {
            get
            {
                return Idiomas.TitSelTipoSondaje;
            }
        }

        public string TitDiametro
        {
            get
            {
                return string.Format("{0} (*)", Idiomas.TitDiametro);
            }
        }

        public string TitSelDiametro
        {
            get
            {
                return Idiomas.TitSelDiametro;
            }
        }

        public string TitObservacion
        {
            get
            {
                return Idiomas.TitObservacion;
            }
        }

        /// <summary>
        /// Fixed at false, so the version controls bound to these two properties stay hidden and
        /// disabled.
        /// </summary>
        public bool IsVisibleVersion
        {
            get
            {
                return false;
            }
        }

        public bool IsEnabledVersion
        {
            get
            {
                return false;
            }
        }
        #endregion
    }
}
