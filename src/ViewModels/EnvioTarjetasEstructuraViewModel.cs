/*
 * Drives the screen where a sample's structure card is viewed, created, edited or deleted, working
 * against the server when Variables.OnLine is true and against the local SQLite store otherwise.
 * OnAppearing loads the record for CurrentTarjeta, fills the picker lists and, when a record
 * exists, copies its values into the bound properties. SaveCommandExecute validates those
 * properties, builds a TarjetaEstructuraEnt through FillTarjetaEstructura, and then either sends
 * it with the card's other sections or inserts or updates it locally. DeleteCommandExecute removes
 * the record in the same two ways. The onOptionsMenu event tells the page whether a record exists:
 * 1 when none is loaded, 2 when one is loaded or has just been saved.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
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
    /// CurrentTarjeta must be set before the page appears: loading reads its vMuestra, and saving
    /// and deleting read its iIdMuestra.
    /// </summary>
    public class EnvioTarjetasEstructuraViewModel : BaseViewModel
    {

        /// <summary>
        /// Representa la muestra actual
        /// </summary>
        public MuestraEnt CurrentTarjeta { get; set; }

        /// <summary>
        /// Representa la tarjeta estructura actual
        /// </summary>
        public TarjetaEstructuraEnt CurrentTarjetaEstructura { get; set; }

        public delegate void DelegateOptionMenu(int value);

        /// <summary>
        /// Raised with 1 after loading when no structure record was found, and with 2 after loading
        /// a record or after any completed save; subscribers use the value to switch the menu
        /// options.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        /// <summary>
        /// Bandera si existe ejcución despues de guardar
        /// </summary>
        private bool EnEjecucion;

        /// <summary>
        /// Server access used on every online path, both to read picker lists and to fetch the
        /// card's sections that make up a send.
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// These SQLite services serve the offline path; FillTiposRelleno replaces the relleno
        /// service with a fresh instance each time it runs.
        /// </summary>
        private Services.Sqlite.SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;

        private Services.Sqlite.SqliteServiceTipoRellenoEnt _sqliteServiceTipoRellenoEnt;

        private Services.Sqlite.SqliteServiceEstructuraEnt _sqliteServiceEstructuraEnt;

        private Services.Sqlite.SqliteServiceTarjetaEstructuraEnt _sqliteServiceTarjetaEstructuraEnt;

        /// <summary>
        /// Holds the registro-type entry preselected during OnAppearing; the SelectedTiposRegistro
        /// setter compares against it so that only a different choice triggers navigation.
        /// </summary>
        private SistemaPrefijoEnt aux;

        /// <summary>
        /// Each command is created on first access and cached in its field, so the view always
        /// binds to the same instance.
        /// </summary>
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;

        /// <summary>
        /// Pushes the card search page on top of the current navigation stack.
        /// </summary>
        public ICommand FinishCommand =>
            _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchTarjetasPage())));

        public ICommand SaveCommand =>
            _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));

        public ICommand DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));

        /// <summary>
        /// Creates the services and empty picker collections, so bindings see non-null lists before
        /// OnAppearing replaces them.
        /// </summary>
        public EnvioTarjetasEstructuraViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitTarjetas;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceSistemaPrefijoEnt = new Services.Sqlite.SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceTipoRellenoEnt = new Services.Sqlite.SqliteServiceTipoRellenoEnt();
            _sqliteServiceEstructuraEnt = new Services.Sqlite.SqliteServiceEstructuraEnt();
            _sqliteServiceTarjetaEstructuraEnt = new Services.Sqlite.SqliteServiceTarjetaEstructuraEnt();
            TiposRelleno = new System.Collections.ObjectModel.ObservableCollection<TipoRellenoEnt>();
            TiposEstrustura = new System.Collections.ObjectModel.ObservableCollection<EstructuraEnt>();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it; every failure inside the try is shown
        /// as an alert instead of being propagated.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Guard against reloading: when the shared CurrentPage marker already names this view
            // model the method returns, so reappearing keeps whatever the user has entered. Only
            // the first appearance sets the marker and calls ClearPages.
            if (Common.Variables.CurrentPage == nameof(EnvioTarjetasEstructuraViewModel))
            {
                return;
            }
            else
            {
                Common.Variables.CurrentPage = nameof(EnvioTarjetasEstructuraViewModel);
                NavigateTo.ClearPages(page);
            }

            this.IsBusy = true;
            try
            {
                //Obtener tarjeta estructura
                if (CurrentTarjeta != null)
                {
                    // Online takes the first structure record the server returns for the sample;
                    // offline asks SQLite for the one stored for it. With no sample both reads are
                    // skipped and CurrentTarjetaEstructura keeps whatever value it already had.
                    if (DrameVia.Common.Variables.OnLine)
                    {
                        var tarjetasEstructura = await processDataServer.GetAllTarjetaEstructura(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                        CurrentTarjetaEstructura = tarjetasEstructura.FirstOrDefault();
                    }
                    else
                    {
                        var ob = await _sqliteServiceTarjetaEstructuraEnt.GetByMuestra(CurrentTarjeta.iIdMuestra.Value);
                        CurrentTarjetaEstructura = ob;
                    }
                }

                // 1 means no record exists yet for this sample, 2 means one was found.
                if (CurrentTarjetaEstructura == null)
                {
                    onOptionsMenu?.Invoke(1);
                }
                else
                {
                    onOptionsMenu?.Invoke(2);
                }

                // Copies the shared project list and preselects its first entry, which through the
                // setter also updates Variables.CurrentProyecto.
                Proyectos = Variables.Proyectos.ToObservableCollection();
                SelectedProyectos = proyectos.FirstOrDefault();

                if (DrameVia.Common.Variables.OnLine)
                {

                    List<SistemaPrefijoEnt> prefijos = new List<SistemaPrefijoEnt>();


                    // The server call is given entity 83 and the result is filtered on the same
                    // entity again, matching FillTiposRegistro on the offline path.
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 83, "es-PE"))
                    {
                        prefijos.Add(item);
                    }

                    TiposRegistro = prefijos.Where(x => x.iIdSistemaEntidad == 83).ToList().ToObservableCollection();
                    // aux must be assigned before SelectedTiposRegistro: the setter compares the
                    // two, and because both hold the same entry no navigation happens. If no entry
                    // with id 2687 exists, both are null and the setter's null check likewise
                    // stops navigation.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2687).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2687).FirstOrDefault();

                    var tiposRelleno = await processDataServer.GetAllTipoRelleno(Variables.CurrentSede, "es-PE");
                    // A placeholder entry with the picker prompt text is added with bActivo true
                    // so it survives the active filter; sorting by vDescripcion places it among
                    // the real entries by its text. Its id is not set here, so choosing it behaves
                    // like choosing no relleno.
                    tiposRelleno.Add(new TipoRellenoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    TiposRelleno = tiposRelleno.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    var estructura = await processDataServer.GetAllEstructura(Variables.CurrentSede, "es-PE");
                    // Only active structures are kept, sorted by abbreviation.
                    TiposEstrustura = estructura.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
                    VTarjeta = CurrentTarjeta.vMuestra;

                    // An existing record is projected back into the form: project, structure and
                    // relleno are matched by id in the loaded lists, and the numbers become
                    // strings in the current culture, the same culture double.TryParse uses in
                    // validation, so an unchanged value passes. An id missing from its list leaves
                    // that selection null and its text unchanged.
                    if(CurrentTarjetaEstructura != null)
                    {
                        SelectedProyectos = Proyectos.Where(x => x.iIdProyecto == CurrentTarjeta.iIdProyecto).FirstOrDefault();
                        SelectedTipoEstructura = TiposEstrustura.Where(x => x.iIdEstructura == CurrentTarjetaEstructura.iIdEstructura).FirstOrDefault();
                        SelectedTipoRelleno = TiposRelleno.Where(x => x.iIdTipoRelleno == CurrentTarjetaEstructura.iIdTipoRelleno).FirstOrDefault();
                        DipDirection = CurrentTarjetaEstructura.fDipDirection.ToString();
                        Dip = CurrentTarjetaEstructura.fDip.ToString();
                        Observacion = CurrentTarjetaEstructura.vObservacion;
                        if (SelectedTipoEstructura != null)
                        {
                            if (SelectedTipoEstructura.iIdEstructura != null)
                            {
                                TipoEstructuraText = SelectedTipoEstructura.vDescripcion;
                            }
                        }
                        if (SelectedTipoRelleno != null)
                        {
                            if (SelectedTipoRelleno.iIdTipoRelleno != null)
                            {
                                TipoRellenoText = SelectedTipoRelleno.vDescripcion;
                            }
                        }
                    }

                }
                else
                {
                    // Offline mirror of the branch above, reading the same lists from SQLite; aux
                    // is again assigned before the selection for the same reason.
                    await FillTiposRegistro();
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2687).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2687).FirstOrDefault();

                    await FillTiposRelleno();
                    await FillTiposEstructura();
                    VTarjeta = CurrentTarjeta.vMuestra;
                    // Same projection of the stored record into the form as in the online branch.
                    if (CurrentTarjetaEstructura != null)
                    {
                        SelectedProyectos = Proyectos.Where(x => x.iIdProyecto == CurrentTarjeta.iIdProyecto).FirstOrDefault();
                        SelectedTipoEstructura = TiposEstrustura.Where(x => x.iIdEstructura == CurrentTarjetaEstructura.iIdEstructura).FirstOrDefault();
                        SelectedTipoRelleno = TiposRelleno.Where(x => x.iIdTipoRelleno == CurrentTarjetaEstructura.iIdTipoRelleno).FirstOrDefault();
                        DipDirection = CurrentTarjetaEstructura.fDipDirection.ToString();
                        Dip = CurrentTarjetaEstructura.fDip.ToString();
                        Observacion = CurrentTarjetaEstructura.vObservacion;
                        if (SelectedTipoEstructura != null)
                        {
                            if (SelectedTipoEstructura.iIdEstructura != null)
                            {
                                TipoEstructuraText = SelectedTipoEstructura.vDescripcion;
                            }
                        }
                        if (SelectedTipoRelleno != null)
                        {
                            if (SelectedTipoRelleno.iIdTipoRelleno != null)
                            {
                                TipoRellenoText = SelectedTipoRelleno.vDescripcion;
                            }
                        }
                    }

                }

            }
            catch (Exception ez)
            {
                // Any failure in the loading steps lands here; the finally clears IsBusy on every
                // path once it has been set.
                await this.page.DisplayAlert(Idiomas.TitPelbefenError, ez.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task FinishCommandExecute()
        {
            await page.Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Returns true once a save has run, and false when a save is already in progress,
        /// validation fails or an exception occurs. EnEjecucion blocks a second run while the first
        /// is still awaiting, e.g. on a double tap: the second call sees true and returns false at
        /// once, and finally resets the flag on every exit.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    IsBusyPopUp = true;

                    // Validation shows its own alert and clears the busy popup when it fails, so
                    // nothing more happens here in that case.
                    if(await ValidateCanalEstructura())
                    {
                        TarjetaEstructuraEnt tarjetaEstruc = new TarjetaEstructuraEnt();

                        if (DrameVia.Common.Variables.OnLine)
                        {
                            // The server receives the whole card, not just the structure section:
                            // the sample plus the first record of each other section and the
                            // complete brecha list, all fetched fresh, are sent alongside the
                            // edited structure.
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarTarjetasEnt sendEnviar = new EnviarTarjetasEnt();

                            MuestraEnt tarjet = new MuestraEnt();
                            sendEnviar.Sede = Variables.CurrentSede;
                            tarjet = CurrentTarjeta;
                            tarjet.Status = true;
                            tarjet.SendTask = -2;
                            sendEnviar.Tarjeta = tarjet;

                            List<TarjetaAlteracionEnt> tarjetaAlteraciones = await processDataServer.GetAllTarjetaAlteracion(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaLitologiaEnt> tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaLitologiaBrechaEnt> tarjetaLitologiaBrechas = await processDataServer.GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaMineralogiaEnt> tarjetaMineralogias = await processDataServer.GetAllTarjetaMineralogia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            // The structure list fetched here is only a placeholder in the bundle;
                            // it is overwritten below by the record built from the form.
                            List<TarjetaEstructuraEnt> tarjetaEstructuras = await processDataServer.GetAllTarjetaEstructura(Variables.CurrentSede,CurrentTarjeta.iIdMuestra,"es-PE");
                            List<TarjetaHorizonteDescriptorEnt> tarjetaHorizonteDescriptors = await processDataServer.GetAllTarjetaHorizonteDescriptor(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            sendEnviar.TarjetaLitologia = tarjetaLitologias.FirstOrDefault();
                            sendEnviar.TarjetaAlteracion = tarjetaAlteraciones.FirstOrDefault();
                            sendEnviar.TarjetaMineralogia = tarjetaMineralogias.FirstOrDefault();
                            sendEnviar.TarjetaEstructura = tarjetaEstructuras.FirstOrDefault();
                            sendEnviar.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
                            sendEnviar.TarjetaDescriptor = tarjetaHorizonteDescriptors.FirstOrDefault();
                            // New record: a fresh Guid, the current user and date as creator, and
                            // no modification data. Existing record: its id, creator and creation
                            // date are kept, and the current user and date go into the
                            // modification fields, so an edit never changes who created the
                            // record.
                            if (CurrentTarjetaEstructura == null)
                            {
                                tarjetaEstruc = FillTarjetaEstructura(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new
                                    General().GetCurrentDate(), null, null);
                                sendEnviar.TarjetaEstructura = tarjetaEstruc;
                                this.CurrentTarjetaEstructura = tarjetaEstruc;
                            }
                            else
                            {
                                tarjetaEstruc = FillTarjetaEstructura(CurrentTarjetaEstructura.iIdTarjetaEstructura.Value,
                                    CurrentTarjetaEstructura.vUsuarioCreacion, CurrentTarjetaEstructura.dFechaCreacion,
                                    Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                sendEnviar.TarjetaEstructura = tarjetaEstruc;
                                this.CurrentTarjetaEstructura = tarjetaEstruc;
                            }
                            // The send result only chooses which alert is shown; the method
                            // returns true either way and tells the page that a record exists.
                            var scc = await sync.ServiceSendDataTarjeta(sendEnviar);
                            IsBusyPopUp = false;
                            if (scc)
                            {
                                await this.page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, Idiomas.TitEstructura), Idiomas.MsgOk);
                            }
                            else
                            {
                                await this.page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                            }
                            onOptionsMenu?.Invoke(2);
                            return true;
                        }
                        else
                        {
                            // Offline, the record is inserted when new and updated when existing,
                            // in the local store only.
                            if (CurrentTarjetaEstructura == null)
                            {
                                tarjetaEstruc = FillTarjetaEstructura(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new
                                    General().GetCurrentDate(), null, null);
                                await _sqliteServiceTarjetaEstructuraEnt.Insert(tarjetaEstruc);
                                this.CurrentTarjetaEstructura = tarjetaEstruc;
                            }
                            else
                            {
                                tarjetaEstruc = FillTarjetaEstructura(CurrentTarjetaEstructura.iIdTarjetaEstructura.Value,
                                     CurrentTarjetaEstructura.vUsuarioCreacion, CurrentTarjetaEstructura.dFechaCreacion,
                                     Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                await _sqliteServiceTarjetaEstructuraEnt.Update(tarjetaEstruc);
                                this.CurrentTarjetaEstructura = tarjetaEstruc;
                            }
                            // After the record is written, the sample itself is passed by id to
                            // UpdateExportado.
                            await new Services.Sqlite.SqliteServiceMuestraEnt().UpdateExportado(CurrentTarjeta.iIdMuestra.Value);
                            IsBusyPopUp = false;
                            await this.page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, Idiomas.TitEstructura), Idiomas.MsgOk);
                            onOptionsMenu?.Invoke(2);
                            return true;
                        }
                    }

                }
                catch (Exception e)
                {
                    // Any exception, such as a failed server fetch, is shown as an alert, and the
                    // method falls through to return false.
                    IsBusyPopUp = false;
                    await this.page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
                }
                finally
                {
                    EnEjecucion = false;
                    this.IsBusyPopUp = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the entity from the form, so it must only run after validation: the structure
        /// selection is dereferenced without a null check, and both numeric fields go through
        /// double.Parse, which throws on text that does not parse. With no relleno selected the id
        /// is null. fVersion is 1 and bExportado false on every build, for new and edited records
        /// alike.
        /// </summary>
        TarjetaEstructuraEnt FillTarjetaEstructura(Guid id,string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            var t = SelectedTipoEstructura;
            var r = SelectedTipoRelleno;
            var val = new TarjetaEstructuraEnt
            {
                iIdTarjetaEstructura = id,
                iIdMuestra = this.CurrentTarjeta.iIdMuestra,
                iIdEstructura = t.iIdEstructura,
                iIdTipoRelleno = r == null ? default(Guid?) : r.iIdTipoRelleno,
                fDipDirection = double.Parse(DipDirection.ParseCultureString()),
                fDip = double.Parse(Dip.ParseCultureString()),
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vObservacion = this.Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };

            return val;
        }

        /// <summary>
        /// Acts only when a record is loaded and the user confirms. Both the online and offline
        /// paths end by pushing the collar card page for the same sample; a failed send shows an
        /// alert and stays on this page.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {

                if (CurrentTarjetaEstructura != null)
                {
                    var _result = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitEstructura), Idiomas.MsgSi, Idiomas.MsgNo);
                    if (_result)
                    {
                        if (DrameVia.Common.Variables.OnLine)
                        {
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarTarjetasEnt sendEnviar = new EnviarTarjetasEnt();

                            MuestraEnt tarjet = new MuestraEnt();
                            sendEnviar.Sede = Variables.CurrentSede;
                            tarjet = CurrentTarjeta;
                            tarjet.Status = true;
                            tarjet.SendTask = -2;
                            sendEnviar.Tarjeta = tarjet;

                            List<TarjetaAlteracionEnt> tarjetaAlteraciones = await processDataServer.GetAllTarjetaAlteracion(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaLitologiaEnt> tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaLitologiaBrechaEnt> tarjetaLitologiaBrechas = await processDataServer.GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaMineralogiaEnt> tarjetaMineralogias = await processDataServer.GetAllTarjetaMineralogia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaHorizonteDescriptorEnt> tarjetaHorizonteDescriptors = await processDataServer.GetAllTarjetaHorizonteDescriptor(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            sendEnviar.TarjetaLitologia = tarjetaLitologias.FirstOrDefault();
                            sendEnviar.TarjetaAlteracion = tarjetaAlteraciones.FirstOrDefault();
                            sendEnviar.TarjetaMineralogia = tarjetaMineralogias.FirstOrDefault();
                            // Online deletion resends the card with the structure section set to
                            // null, which is why the structure list is not fetched here as it is
                            // when saving.
                            sendEnviar.TarjetaEstructura = null;
                            sendEnviar.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
                            sendEnviar.TarjetaDescriptor = tarjetaHorizonteDescriptors.FirstOrDefault();
                            var scc = await sync.ServiceSendDataTarjeta(sendEnviar);
                            if (scc)
                            {
                                await page.Navigation.PushAsync(new EnvioTarjetasCollarPage(CurrentTarjeta));
                            }
                            else
                            {
                                await this.page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            }
                        }
                        else
                        {
                            // Offline deletion removes only the local record before navigating.
                            await _sqliteServiceTarjetaEstructuraEnt.Remove(CurrentTarjetaEstructura);
                            await page.Navigation.PushAsync(new EnvioTarjetasCollarPage(CurrentTarjeta));
                        }
                    }
                }

            }
            catch (Exception e)
            {
                await this.page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Método que valida los campos obligatorios de la tarjeta estructura
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ValidateCanalEstructura()
        {
            try
            {
                
                
                // Checks run in order: structure type, then dip direction, then dip. The first
                // failure shows an alert and returns false. Relleno and observation are not
                // checked, matching the labels that mark only these three fields with (*).
                if (SelectedTipoEstructura == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoEstructura, Idiomas.MsgOk);
                    return false;
                }

                // The string fields start empty, so an untouched form fails here, because TryParse
                // of empty text returns false. The parsed values are discarded;
                // FillTarjetaEstructura parses the text again.
                if (!double.TryParse(DipDirection, out double _ddd))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico,Idiomas.TitDipDireccion), Idiomas.MsgOk);
                    return false;
                }

                if (!double.TryParse(Dip, out double _dddc))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDip), Idiomas.MsgOk);
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                // An exception while showing an alert is also treated as invalid input.
                return false;
            }
        }

        /// <summary>
        /// Keeps only prefix entries of entity 83, as the online branch does.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var list = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            list = list.Where(x => x.iIdSistemaEntidad == 83).ToList();
            TiposRegistro = list.ToObservableCollection();
        }

        /// <summary>
        /// Active structures sorted by abbreviation, matching the online list.
        /// </summary>
        private async Task FillTiposEstructura()
        {
            var tiposEstructura = await _sqliteServiceEstructuraEnt.GetAll();
            TiposEstrustura = tiposEstructura.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// A new service instance is created on each call before reading, and the placeholder entry
        /// is added exactly as in the online branch.
        /// </summary>
        private async Task FillTiposRelleno()
        {
            _sqliteServiceTipoRellenoEnt = new Services.Sqlite.SqliteServiceTipoRellenoEnt();
            var list = await _sqliteServiceTipoRellenoEnt.GetAll();
            list.Add(new TipoRellenoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            TiposRelleno = list.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        #region Proyecto

        private ObservableCollection<ProyectoEnt> proyectos;

        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get => proyectos;
            set => SetProperty(ref proyectos, value);
        }

        private ProyectoEnt selectedProyectos;

        public ProyectoEnt SelectedProyectos
        {
            get => selectedProyectos;

            // A non-null project also updates the shared Variables.CurrentProyecto, so the
            // preselection in OnAppearing changes it too; setting null leaves the shared value
            // untouched.
            set
            {
                SetProperty(ref selectedProyectos, value);
                if (SelectedProyectos != null)
                    Common.Variables.CurrentProyecto = SelectedProyectos;
            }
        }

        #endregion

        #region EstructuraEnt

        private ObservableCollection<EstructuraEnt> tiposEstrustura;

        public ObservableCollection<EstructuraEnt> TiposEstrustura
        {
            get => tiposEstrustura;
            set => SetProperty(ref tiposEstrustura, value);
        }

        private EstructuraEnt selectedTipoEstructura;

        public EstructuraEnt SelectedTipoEstructura
        {
            get => selectedTipoEstructura;
            set => SetProperty(ref selectedTipoEstructura, value);
        }

        #endregion

        #region TipoRelleno

        private ObservableCollection<TipoRellenoEnt> tiposRelleno;

        public ObservableCollection<TipoRellenoEnt> TiposRelleno
        {
            get => tiposRelleno;
            set => SetProperty(ref tiposRelleno, value);
        }

        private TipoRellenoEnt selectedTipoRelleno;

        public TipoRellenoEnt SelectedTipoRelleno
        {
            get => selectedTipoRelleno;
            set => SetProperty(ref selectedTipoRelleno, value);
        }

        #endregion

        #region DipDirection

        private string dipDirection = string.Empty;

        public string DipDirection
        {
            get => dipDirection;
            set => SetProperty(ref dipDirection, value);
        }

        #endregion

        #region Dip

        private string dip = string.Empty;

        public string Dip
        {
            get => dip;
            set => SetProperty(ref dip, value);
        }

        #endregion

        #region Observacion

        private string observacion = string.Empty;

        public string Observacion
        {
            get => observacion;
            set => SetProperty(ref observacion, value);
        }

        #endregion

        #region SistemaPrefijoEnt

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        private SistemaPrefijoEnt selectedTiposRegistro;

        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;

            // After storing the value, any non-null choice that differs from aux navigates to the
            // page for that registro type with the current card. For example, if aux holds entry
            // A, selecting B calls ToTarjetaPage, while reselecting A does nothing.
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (aux != SelectedTiposRegistro)
                {
                    if (SelectedTiposRegistro != null)
                    {
                        NavigateTo.ToTarjetaPage(page, SelectedTiposRegistro, CurrentTarjeta);
                    }
                }

            }
        }

        #endregion

        #region VTarjeta

        private string vTarjeta = string.Empty;

        public string VTarjeta
        {
            get => vTarjeta;
            set => SetProperty(ref vTarjeta, value);
        }

        #endregion

        #region TipoEstructuraText

        public string tipoEstructuraText = string.Empty;

        public string TipoEstructuraText
        {
            get => tipoEstructuraText;
            set => SetProperty(ref tipoEstructuraText, value);
        }

        #endregion

        #region TipoRellenoText

        public string tipoRellenoText = string.Empty;

        public string TipoRellenoText
        {
            get => tipoRellenoText;
            set => SetProperty(ref tipoRellenoText, value);
        }

        #endregion

        #region Texto de labels -- private string =>

        /// <summary>
        /// Label texts for the view; the (*) suffix marks exactly the fields that
        /// ValidateCanalEstructura requires.
        /// </summary>
        public string TitNroTarjeta => $"{Idiomas.TitNroTarjeta}: ";

        public string TitOpciones => $"{Idiomas.TitOpciones}: ";

        public string TitTipoEstructura => $"{Idiomas.TitTipoEstructura} (*)";

        public string TitSelTipoEstructura => $"{Idiomas.TitSelTipoEstructura}";

        public string TitTipoRelleno => $"{Idiomas.TitTipoRelleno}";

        public string TitSelTipoRelleno => $"{Idiomas.TitSelTipoRelleno}";

        public string TitDipDireccion => $"{Idiomas.TitDipDireccion} (*)";

        public string TitDip => $"{Idiomas.TitDip} (*)";
        public string TitObservacion => $"{Idiomas.TitObservacion}";

        #endregion
    }
}
