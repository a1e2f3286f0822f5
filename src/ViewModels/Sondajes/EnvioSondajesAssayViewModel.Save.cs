/*
 * Saves one entry from a drill-hole assay registration screen and exposes the bindable text and
 * visibility state that the screen's sections use. SaveCommandExecute picks one of three flows
 * from the visible section: a drill-hole assay sample, a blank/standard control keyed to a
 * preceding sample, or a duplicate control keyed to an original sample. Each flow runs only after
 * its own Validate method passes. When Variables.OnLine is true the flow reads server data through
 * processDataServer and sends a payload through SynchronizationViewModel. Otherwise it writes to
 * the local SQLite services. EnEjecucion blocks re-entry, IsBusyPopUp drives the busy popup, and
 * each completed flow opens ListEnvioSondajesAssayPage for CurrentSondaje.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.Views;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    public partial class EnvioSondajesAssayViewModel:Base.BaseViewModel
    {
        #region Propertys
        /// <summary>
        /// Sample code typed by the user. The assay flow looks it up as the existing sample, and
        /// the offline control flows use it to find and remove a type-5 sample and to find dispatch
        /// ranges.
        /// </summary>
        private string _muestra;

        /// <summary>
        /// Backing field for MuestraDupliada, which nothing in this method reads.
        /// </summary>
        private string _muestradupliada;

        /// <summary>
        /// Visibility flags start false, except _isvisiblemuestraadd, so only the add-sample
        /// section shows until other code changes them.
        /// </summary>
        private bool _isvisiblelist = false;

        private bool _isvisiblequaqcblanco;

        private bool _isvisiblemuestra = false;

        /// <summary>
        /// The only visibility flag that starts true.
        /// </summary>
        private bool _isvisiblemuestraadd = true;

        private bool _isvisibleerror = false;

        private bool _isrefreshing;

        private bool _onTapping;

        private bool _listEnvioVisible = false;

        /// <summary>
        /// Backing field for ItemThreshold, initialised to 0.
        /// </summary>
        private int _itemthreshold = 0;
        
        private bool _isvisiblesondaje = false;

        private bool _isvisibleduplicado = false;

        /// <summary>
        /// Code of the original sample that the duplicate flow trims and looks up before it builds
        /// a duplicate control record.
        /// </summary>
        private string _original;

        /// <summary>
        /// Code of the preceding sample that the blank/standard flow trims and looks up before it
        /// builds its control record.
        /// </summary>
        private string _muestraprecedente;

        /// <summary>
        /// Backing field for VTarjetaControl, which nothing in this method reads.
        /// </summary>
        private string _vtarjetacontrol;

        /// <summary>
        /// Each property below follows one pattern: it compares with the backing field and raises
        /// OnPropertyChanged only on a real change, so assigning the same value again does not
        /// refresh bound views.
        /// </summary>
        public string MuestraDupliada
        {
            get => _muestradupliada;
            set
            {
                if (_muestradupliada != value)
                {
                    _muestradupliada = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Read by every save flow. The offline control flows call Muestra.Trim() on it, so a null
        /// value there throws, and the catch block turns that into an error alert.
        /// </summary>
        public string Muestra
        {
            get { return _muestra; }
            set
            {
                if (_muestra != value)
                {
                    _muestra = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsVisibleList
        {
            get { return _isvisiblelist; }
            set
            {
                if (_isvisiblelist != value)
                {
                    _isvisiblelist = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// When true, together with a passing ValidateMuestraControlEstandar, SaveCommandExecute
        /// runs the blank/standard control flow.
        /// </summary>
        public bool IsVisibleQaqcBlanco
        {
            get { return _isvisiblequaqcblanco; }
            set
            {
                if (_isvisiblequaqcblanco != value)
                {
                    _isvisiblequaqcblanco = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsVisibleMuestra
        {
            get { return _isvisiblemuestra; }
            set
            {
                if (_isvisiblemuestra != value)
                {
                    _isvisiblemuestra = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsVisibleMuestraAdd
        {
            get { return _isvisiblemuestraadd; }
            set
            {
                if (_isvisiblemuestraadd != value)
                {
                    _isvisiblemuestraadd = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsVisibleError
        {
            get { return _isvisibleerror; }
            set
            {
                if (_isvisibleerror != value)
                {
                    _isvisibleerror = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsRefreshing
        {
            get { return _isrefreshing; }
            set
            {
                if (_isrefreshing != value)
                {
                    _isrefreshing = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool OnTapping
        {
            get { return _onTapping; }
            set
            {
                if (_onTapping != value)
                {
                    _onTapping = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool ListEnvioVisible
        {
            get { return _listEnvioVisible; }
            set
            {
                if (_listEnvioVisible != value)
                {
                    _listEnvioVisible = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Stores the value as given; no range is enforced here.
        /// </summary>
        public int ItemThreshold
        {
            get { return _itemthreshold; }
            set
            {
                if (_itemthreshold != value)
                {
                    _itemthreshold = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool IsVisibleSondaje
        {
            get { return _isvisiblesondaje; }
            set
            {
                if (_isvisiblesondaje != value)
                {
                    _isvisiblesondaje = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// When true, together with a passing ValidateMuestraControlDuplicate, SaveCommandExecute
        /// runs the duplicate control flow.
        /// </summary>
        public bool IsVisibleDuplicado
        {
            get { return _isvisibleduplicado; }
            set
            {
                if (_isvisibleduplicado != value)
                {
                    _isvisibleduplicado = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Trimmed before lookup, so surrounding spaces typed by the user do not prevent a match.
        /// </summary>
        public string Original
        {
            get => _original;
            set
            {
                if (_original != value)
                {
                    _original = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Trimmed before lookup, like Original. A null value throws at Trim and ends in the catch
        /// alert.
        /// </summary>
        public string MuestraPrecedente
        {
            get => _muestraprecedente;
            set
            {
                if (_muestraprecedente != value)
                {
                    _muestraprecedente = value;
                    OnPropertyChanged();
                }
            }
        }
        public string VTarjetaControl
        {
            get => _vtarjetacontrol;
            set
            {
                if (_vtarjetacontrol != value)
                {
                    _vtarjetacontrol = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true only when one of the three flows ran to its navigation step. It returns
        /// false on re-entry, on a blocking alert, when no flow's flag and validation both pass, or
        /// after an exception. The flags are checked in a fixed order, so when more than one
        /// section is visible the first flow that passes wins.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            // A second tap while a save is running returns false at once. This check sits before
            // the try, so the finally block does not clear the flag that the running save still
            // owns.
            if (EnEjecucion)
                return false;

            try
            {
                // The flag is set inside the try, so the finally block always clears it, including
                // on the early returns below.
                EnEjecucion = true;
                IsBusyPopUp = true;

                // The validation is awaited only when the assay section is visible, because &&
                // short-circuits.
                if (IsVisibleSondaje && await ValidateSonsajeAssay())
                {
                    MuestraEnt muestra = new MuestraEnt();
                    // Online saves go to the server through a sync payload; offline saves update
                    // the local SQLite tables and mark the drill hole as exported.
                    if (Variables.OnLine)
                    {
                        // Three server reads feed the guards below. A blocked drill hole, no
                        // collar rows, or no survey rows each stop the save with an alert and
                        // return false.
                        List<SondajeEnt> sondajes = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                        List<SondajeCollarEnt> collars = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                        List<SondajeSurveyEnt> surveys = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                        // Only the first returned drill hole's bBloqueado is checked.
                        if (sondajes.Count > 0 && sondajes.FirstOrDefault().bBloqueado)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                            return false;
                        }
                        if (collars.Count == 0)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                            return false;
                        }
                        if (surveys.Count == 0)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                            return false;
                        }

                        // SynchronizationViewModel is created with a null argument and used only
                        // to send the payload built below.
                        SynchronizationViewModel synchronization = new SynchronizationViewModel(null);
                        EnviarSondajesEnt enviarSondajes = new EnviarSondajesEnt();
                        SondajeEnt sondaje = new SondajeEnt();
                        enviarSondajes.Sede = Variables.CurrentSede;
                        sondaje = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                        // The drill hole is reloaded from the server, then marked with Status true
                        // and SendTask -2 before it is attached to the payload.
                        sondaje.Status = true;
                        sondaje.SendTask = -2;
                        enviarSondajes.Sondaje = sondaje;
                        // The payload starts with every assay row already on the server for this
                        // drill hole. The branches below then add or replace the row for the
                        // current sample.
                        enviarSondajes.SondajesAssay = await processDataServer.GetAllSondajeAssay(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                        // Only the first server match for the typed sample code is used.
                        List<MuestraEnt> muestras = await processDataServer.GetAllMuestra(Variables.CurrentSede, Muestra, "es-PE");
                        MuestraEnt muestraExistente = muestras.FirstOrDefault();
                        if (muestraExistente != null)
                        {
                            // Type-5 samples keep their own id and have the current user and date
                            // written as both creator and modifier. Other existing samples keep
                            // CurrentMuestra's id and creation data.
                            if (muestraExistente.iIdTipoMuestra == 5)
                            {
                                // The dispatch link is kept only if the sample number falls in the
                                // first dispatch range on the server. The bounds are inclusive:
                                // with range 1000–1100, sample "1050" keeps it and "1200" loses
                                // it.
                                if (muestraExistente.iIdDespacho.HasValue)
                                {
                                    DespachoTramoEnt tramo = new DespachoTramoEnt();
                                    tramo = (await processDataServer.GetAllDespachoTramo(Variables.CurrentSede, muestraExistente.iIdDespacho.ToString(), "es-PE")).FirstOrDefault();
                                    // Convert.ToInt64 throws for a non-numeric code. The catch
                                    // block then shows the exception message, and nothing is sent.
                                    long numeroMuestra = Convert.ToInt64(muestraExistente.vMuestra);
                                    if (numeroMuestra >= tramo.iDesde && numeroMuestra <= tramo.iHasta)
                                        muestraExistente.iIdDespacho = muestraExistente.iIdDespacho;
                                    else
                                        muestraExistente.iIdDespacho = null;
                                }
                                // The new row is appended, so the payload can hold both the server
                                // copy and this one for the same sample.
                                muestra = FillMuestra(muestraExistente.iIdMuestra.Value, muestraExistente.iIdDespacho, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), muestraExistente);
                                enviarSondajes.SondajesAssay.Add(muestra);
                            }
                            else
                            {
                                // CurrentMuestra.iIdMuestra.Value is read here, so this path needs
                                // a current sample with an id.
                                muestra = FillMuestra(CurrentMuestra.iIdMuestra.Value, null, CurrentMuestra.vUsuarioCreacion, CurrentMuestra.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), muestraExistente);
                                enviarSondajes.SondajesAssay.Add(muestra);
                            }
                        }
                        else
                        {
                            // No sample on the server with this code: a brand-new sample gets a
                            // fresh Guid and no modifier, while an edited CurrentMuestra keeps its
                            // id and creation data.
                            if (CurrentMuestra == null)
                            {
                                muestra = FillMuestra(Guid.NewGuid(), null, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null, null);
                                enviarSondajes.SondajesAssay.Add(muestra);
                            }
                            else
                            {
                                // The edited sample replaces the payload entry that has the same
                                // iIdMuestra. The loop breaks right after RemoveAt and Add, so the
                                // shifted indexes are never visited.
                                muestra = FillMuestra(CurrentMuestra.iIdMuestra.Value, null, CurrentMuestra.vUsuarioCreacion, CurrentMuestra.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null);
                                // If no entry has a matching id, the payload is sent without this
                                // sample.
                                for (int i = 0; i < enviarSondajes.SondajesAssay.Count; i++)
                                {
                                    if (enviarSondajes.SondajesAssay[i].iIdMuestra == muestra.iIdMuestra)
                                    {
                                        enviarSondajes.SondajesAssay.RemoveAt(i);
                                        enviarSondajes.SondajesAssay.Add(muestra);
                                        break;
                                    }
                                }
                            }
                        }

                        // Both alert branches follow the send, and the method still navigates and
                        // returns true whether or not the server accepted it.
                        bool enviado = await synchronization.ServiceSendDataSondajeVersion(enviarSondajes);
                        IsBusyPopUp = false;
                        if (enviado)
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), Idiomas.MsgOk);
                        else
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                    }
                    else
                    {
                        // Offline the collar and survey checks read the local tables. This flow
                        // has no blocked-drill-hole check.
                        List<SondajeCollarEnt> collars = await new SqliteServiceSondajeCollarEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        List<SondajeSurveyEnt> surveys = await new SqliteServiceSondajeSurveyEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        if (collars.Count == 0)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                            return false;
                        }
                        if (surveys.Count == 0)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                            return false;
                        }

                        // The local lookup matches the sample by vMuestra alone.
                        MuestraEnt muestraExistente = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = Muestra });
                        if (muestraExistente != null)
                        {
                            if (muestraExistente.iIdTipoMuestra == 5)
                            {
                                if (muestraExistente.iIdDespacho.HasValue)
                                {
                                    // The dispatch id is converted to a string and parsed back to
                                    // a Guid to build the lookup key. The same inclusive range
                                    // test then decides whether the link is kept.
                                    DespachoTramoEnt tramo = await _sqliteServiceDespachoTramoEnt.Get(new DespachoTramoEnt() { iIdDespacho = Guid.Parse(muestraExistente.iIdDespacho.ToString()) });
                                    long numeroMuestra = Convert.ToInt64(muestraExistente.vMuestra);
                                    if (numeroMuestra >= tramo.iDesde && numeroMuestra <= tramo.iHasta)
                                        muestraExistente.iIdDespacho = muestraExistente.iIdDespacho;
                                    else
                                        muestraExistente.iIdDespacho = null;
                                }
                                muestra = FillMuestra(muestraExistente.iIdMuestra.Value, muestraExistente.iIdDespacho, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), muestraExistente);
                                // Existing local samples are updated by iIdMuestra, never inserted
                                // again.
                                await _sqliteServiceMuestraEnt.UpdateByIdMuestra(muestra);
                            }
                            else
                            {
                                muestra = FillMuestra(CurrentMuestra.iIdMuestra.Value, null, CurrentMuestra.vUsuarioCreacion, CurrentMuestra.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), muestraExistente);
                                await _sqliteServiceMuestraEnt.UpdateByIdMuestra(muestra);
                            }
                        }
                        else if (CurrentMuestra == null)
                        {
                            // Only a sample unknown both locally and as CurrentMuestra is
                            // inserted, with a new Guid.
                            muestra = FillMuestra(Guid.NewGuid(), null, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null, null);
                            await _sqliteServiceMuestraEnt.Insert(muestra);
                        }
                        else
                        {
                            // An edited CurrentMuestra with no local row under this code is
                            // updated by id rather than inserted.
                            muestra = FillMuestra(CurrentMuestra.iIdMuestra.Value, null, CurrentMuestra.vUsuarioCreacion, CurrentMuestra.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null);
                            await _sqliteServiceMuestraEnt.UpdateByIdMuestra(muestra);
                        }

                        // The busy popup is hidden before the alert so the alert is not covered,
                        // and the drill hole is marked exported only after the user dismisses it.
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), Idiomas.MsgOk);
                        await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);
                    }

                    await page.Navigation.PushAsync(new ListEnvioSondajesAssayPage(CurrentSondaje));
                    return true;
                }

                // Blank/standard control flow. Both its online and offline paths build the record
                // with FillMuestraControlEstandar, linked to the preceding sample.
                if (IsVisibleQaqcBlanco && await ValidateMuestraControlEstandar())
                {
                    if (Variables.OnLine)
                    {
                        // If no preceding sample matches on the server, nothing is sent and no
                        // alert appears, but the flow still navigates and returns true.
                        MuestraEnt muestraPrecedente = (await processDataServer.GetAllMuestra(Variables.CurrentSede, MuestraPrecedente.Trim(), "es-PE")).FirstOrDefault();
                        if (muestraPrecedente != null)
                        {
                            // Online the record carries no dispatch id; the last argument is null.
                            MuestraControlEnt muestraControl = FillMuestraControlEstandar(Guid.NewGuid(), muestraPrecedente, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null, null);
                            EnviarMuestraControlEnt enviarMuestraControl = new EnviarMuestraControlEnt();
                            enviarMuestraControl.Sede = Variables.CurrentSede;
                            enviarMuestraControl.MuestraControl = muestraControl;

                            // A new SynchronizationViewModel sends the single control record
                            // together with the current site.
                            bool enviado = await new SynchronizationViewModel(null).ServiceSendData(enviarMuestraControl);
                            IsBusyPopUp = false;
                            if (enviado)
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), Idiomas.MsgOk);
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                        }
                    }
                    else
                    {
                        // Offline, an unknown preceding sample likewise skips the save silently
                        // before navigation.
                        MuestraEnt muestraPrecedente = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = MuestraPrecedente.Trim().ToString() });
                        if (muestraPrecedente != null)
                        {
                            // A local type-5 sample under the typed code is deleted by name, so
                            // the code is stored only as a control record afterwards.
                            MuestraEnt muestraActual = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = Muestra });
                            if (muestraActual != null && muestraActual.iIdTipoMuestra == 5)
                                await _sqliteServiceMuestraEnt.RemoveByNameMuestra(muestraActual.vMuestra);

                            // The first dispatch range found for the typed code supplies the
                            // dispatch id, and that dispatch is marked exported. With no range the
                            // id stays null.
                            IList<DespachoTramoEnt> tramos = await _sqliteServiceDespachoTramoEnt.GetByCodigoMuestra(Muestra.Trim());
                            Guid? idDespacho = null;
                            if (tramos != null && tramos.Count > 0)
                            {
                                idDespacho = tramos[0].iIdDespacho;
                                await new SqliteServiceDespachoEnt().UpdateExportado(idDespacho.Value);
                            }

                            // The control record gets a new Guid, the preceding sample and the
                            // dispatch id found above, and is inserted locally.
                            MuestraControlEnt muestraControl = FillMuestraControlEstandar(Guid.NewGuid(), muestraPrecedente, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null, idDespacho);
                            await _sqliteServiceMuestraControlEnt.Insert(muestraControl);
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), Idiomas.MsgOk);
                        }
                    }

                    await page.Navigation.PushAsync(new ListEnvioSondajesAssayPage(CurrentSondaje));
                    return true;
                }

                // Duplicate control flow. It mirrors the blank/standard flow step for step, but
                // keys on Original and builds the record with FillMuestraControlDuplicate.
                if (IsVisibleDuplicado && await ValidateMuestraControlDuplicate())
                {
                    if (Variables.OnLine)
                    {
                        // No server match for the original code means nothing is sent, with no
                        // alert, yet the flow still navigates.
                        MuestraEnt muestraOriginal = (await processDataServer.GetAllMuestra(Variables.CurrentSede, Original.Trim(), "es-PE")).FirstOrDefault();
                        if (muestraOriginal != null)
                        {
                            MuestraControlEnt muestraControl = FillMuestraControlDuplicate(Guid.NewGuid(), muestraOriginal, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null, null);
                            EnviarMuestraControlEnt enviarMuestraControl = new EnviarMuestraControlEnt();
                            enviarMuestraControl.Sede = Variables.CurrentSede;
                            enviarMuestraControl.MuestraControl = muestraControl;

                            bool enviado = await new SynchronizationViewModel(null).ServiceSendData(enviarMuestraControl);
                            IsBusyPopUp = false;
                            if (enviado)
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), Idiomas.MsgOk);
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                        }
                    }
                    else
                    {
                        // The offline path uses the same steps as the blank/standard one: remove a
                        // local type-5 sample under Muestra, take the first dispatch range and
                        // mark it exported, then insert.
                        MuestraEnt muestraOriginal = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = Original.Trim().ToString() });
                        if (muestraOriginal != null)
                        {
                            MuestraEnt muestraActual = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = Muestra });
                            if (muestraActual != null && muestraActual.iIdTipoMuestra == 5)
                                await _sqliteServiceMuestraEnt.RemoveByNameMuestra(muestraActual.vMuestra);

                            // Muestra.Trim() throws if Muestra is null, which ends in the catch
                            // alert before anything is inserted.
                            IList<DespachoTramoEnt> tramos = await _sqliteServiceDespachoTramoEnt.GetByCodigoMuestra(Muestra.Trim());
                            Guid? idDespacho = null;
                            if (tramos != null && tramos.Count > 0)
                            {
                                idDespacho = tramos[0].iIdDespacho;
                                await new SqliteServiceDespachoEnt().UpdateExportado(idDespacho.Value);
                            }

                            // The duplicate record is linked to the original sample and to the
                            // dispatch id, which may be null.
                            MuestraControlEnt muestraControl = FillMuestraControlDuplicate(Guid.NewGuid(), muestraOriginal, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null, idDespacho);
                            await _sqliteServiceMuestraControlEnt.Insert(muestraControl);
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitAssay), Idiomas.MsgOk);
                        }
                    }

                    // Navigation happens for every outcome of this flow that is not an exception.
                    await page.Navigation.PushAsync(new ListEnvioSondajesAssayPage(CurrentSondaje));
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Any exception from the server calls, parsing or SQLite is shown to the user as
                // its message and the method falls through to return false.
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                // This reset runs after every return inside the try, so the busy popup never stays
                // open and the next save is not blocked.
                EnEjecucion = false;
                IsBusyPopUp = false;
            }

            // Reached when no flow ran or an exception was caught.
            return false;
        }
        #endregion
    }
}
