/*
 * Edits a single RQD interval of a drill hole, identified by CurrentSondaje and, when an existing
 * interval is edited, CurrentSondajeRqd. OnAppearing loads the picker catalogs either from the
 * server (when Variables.OnLine is set) or from local SQLite, then either fills the form from the
 * record being edited or proposes a start depth for a new one. SaveCommandExecute validates the
 * form and then takes one of two paths. Online, it rebuilds the hole's whole RQD list and sends it
 * through SynchronizationViewModel. Offline, it inserts or updates the row locally and marks the
 * hole for export. DeleteCommandExecute follows the same two paths. Picker setters copy each
 * option's vValor1 into a matching value field, and choosing another option in the Opciones picker
 * navigates away.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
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
    /// View model behind the RQD form. It needs its CurrentSondaje set before OnAppearing runs,
    /// because every load, save and delete path reads its id, code or version.
    /// </summary>
    public class EnvioSondajesRqdViewModel : BaseViewModel
    {
        /// <summary>
        /// Raised once per load: with 1 when no existing interval is being edited and with 2 when
        /// CurrentSondajeRqd is set, so the page can adjust its menu to new versus edit mode.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);
        public event DelegateOptionMenu onOptionsMenu;

        /// <summary>
        /// Parent drill hole. OnAppearing refreshes its fVersion, and FillSondajeRqd copies that
        /// version into every saved row, so this must be set before the page appears.
        /// </summary>
        public SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// Null means the form creates a new interval; non-null means edit mode, which keeps the
        /// row's id and creation data on save and is the only case in which delete does anything.
        /// </summary>
        public SondajeRqdEnt CurrentSondajeRqd { get; set; }

        /// <summary>
        /// Re-entry flag for SaveCommandExecute. A second tap while a save is still awaiting falls
        /// straight through to return false instead of starting a parallel save.
        /// </summary>
        bool EnEjecucion = false;

        /// <summary>
        /// Interval text as loaded in edit mode. ValidateSondajeRqd skips the overlap query when
        /// the typed Desde and Hasta still match these; for a new record both stay empty, so the
        /// check always runs.
        /// </summary>
        string auxDesde = string.Empty;
        string auxHasta = string.Empty;
        /// <summary>
        /// Message built by OnValidaRangos for the first overlapping interval; ValidateSondajeRqd
        /// shows it right after that call returns true.
        /// </summary>
        string MsgValidacionTramos = string.Empty;

        /// <summary>
        /// Server access used for all online reads in this class; offline paths use the SQLite
        /// services instead.
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// Local store for RQD rows, used for offline loading, insert, update, delete and the
        /// offline overlap check.
        /// </summary>
        SqliteServiceSondajeRqdEnt _sqliteServiceSondajeRqdEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt = null;
        /// <summary>
        /// Pool of catalog entries from which every picker list is filtered. Online it is rebuilt
        /// from several server calls; offline it is replaced by the whole local catalog;
        /// FillPrefijos then appends one placeholder per catalog.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;

        /// <summary>
        /// Backing fields for the entry controls. They are kept as text and only parsed when
        /// validating or saving, so any typed string can sit here until then.
        /// </summary>
        string desde = string.Empty;
        string hasta = string.Empty;
        string recuperacion = string.Empty;
        string porcentajeRecuperacion = string.Empty;
        string rqd = string.Empty;
        string porcentajeRQD = string.Empty;
        string inclinacion = string.Empty;

        /// <summary>
        /// Numeric values that go with each picker choice. A picker setter overwrites the matching
        /// field with the chosen option's vValor1, but the user can still edit it afterwards.
        /// </summary>
        string valorResistencia = string.Empty;
        string valorEspaciamiento = string.Empty;
        string valorPersistencia = string.Empty;
        string valorApertura = string.Empty;
        string valorRugosidad = string.Empty;
        string valorRelleno = string.Empty;
        string valorAlteracion = string.Empty;
        string valorAgua = string.Empty;
        string valorRqdRmr = string.Empty;

        string observacion = string.Empty;
        string vSondaje = string.Empty;

        /// <summary>
        /// Only creates the services and an empty Prefijos. No data is loaded until OnAppearing.
        /// </summary>
        public EnvioSondajesRqdViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceSondajeRqdEnt = new SqliteServiceSondajeRqdEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            Prefijos = new List<SistemaPrefijoEnt>();
        }

        /// <summary>
        /// aux holds the option last treated as current, so the SelectedOpcion setter can tell a
        /// real change from the initial assignment. auxTipo plays the same role for
        /// SelectedTiposRegistro.
        /// </summary>
        SistemaPrefijoEnt aux;
        SistemaPrefijoEnt auxTipo;

        /// <summary>
        /// Loads catalogs and form values. It is async void, so callers cannot await it; IsBusy
        /// covers the whole load, and any exception is shown as an alert instead of propagating.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Runs the load only once while this view model is the recorded current page.
            // Returning to the page without Variables.CurrentPage being changed elsewhere keeps
            // the form as it was.
            if (Variables.CurrentPage == nameof(EnvioSondajesRqdViewModel))
                return;
            Variables.CurrentPage = nameof(EnvioSondajesRqdViewModel);

            IsBusy = true;

            try
            {
                // Refreshes the hole's version before anything else, because FillSondajeRqd copies
                // CurrentSondaje.fVersion into each saved row.
                if (CurrentSondaje != null)
                {
                    CurrentSondaje.fVersion = await new General().obtenerVersionActualSondaje(CurrentSondaje);
                    CurrentSondaje.bEsRelogueo = false;
                }
                // 1 = new interval, 2 = editing an existing one.
                if (CurrentSondajeRqd == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                // Dereferences CurrentSondaje without a null check; a null hole raises here and
                // ends in the catch alert, with no catalogs loaded.
                VSondaje = CurrentSondaje.vSondaje;

                // Online branch: catalogs come from the server, one call per catalog entity id,
                // each appended to a fresh Prefijos list in the order shown.
                if (Variables.OnLine)
                {
                    Prefijos = new List<SistemaPrefijoEnt>();

                    // The same sede and the fixed "es-PE" culture string are passed on every
                    // server call in this class.
                    var lstTipoRegistro = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoRegistro)
                        Prefijos.Add(item);

                    var lstTipoJuntas = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoJuntas)
                        Prefijos.Add(item);

                    var lstTipoDureza = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 51, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoDureza)
                        Prefijos.Add(item);

                    var lstTipoResistencia = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 48, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoResistencia)
                        Prefijos.Add(item);

                    var lstTipoEspaciamiento = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 45, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoEspaciamiento)
                        Prefijos.Add(item);

                    var lstTipoPersistencia = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 46, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoPersistencia)
                        Prefijos.Add(item);

                    var lstTipoApertura = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 44, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoApertura)
                        Prefijos.Add(item);

                    var lstTipoRugosidad = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 50, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoRugosidad)
                        Prefijos.Add(item);

                    var lstTipoRelleno = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 47, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoRelleno)
                        Prefijos.Add(item);

                    var lstTipoResistenciaAlteracion = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 42, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoResistenciaAlteracion)
                        Prefijos.Add(item);

                    var lstTipoResistenciaAgua = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 43, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoResistenciaAgua)
                        Prefijos.Add(item);

                    var lstTipoResistenciaRmr = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 49, "es-PE");
                    foreach (SistemaPrefijoEnt item in lstTipoResistenciaRmr)
                        Prefijos.Add(item);

                    await Task.Delay(500);

                    // TiposRegistro is built from the same pool that FillPrefijos will later
                    // extend with placeholders; the placeholders carry other entity ids, so they
                    // never appear here.
                    TiposRegistro = Prefijos
                        .Where(x => x.iIdSistemaEntidad == (long)NumSistemaEntidad.SistemaEntidad.TiposRegistro)
                        .ToObservableCollection();
                    // Setting this runs its setter, which builds Opciones. auxTipo is still null
                    // on the first load, so the setter does not reset SelectedOpcion here; auxTipo
                    // is recorded only afterwards.
                    SelectedTiposRegistro = tiposRegistro.Where(
                        x => x.iIdSistemaPrefijo == (long)NumSistemaEntidad.TiposRegistro.DatosEstructurale)
                        .FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    // aux must get the RQD option before SelectedOpcion is set. Both queries
                    // return the same object, so the setter sees no change and does not navigate
                    // away from this page.
                    aux = opciones.Where(
                        x => x.iIdSistemaPrefijo == (long)NumSistemaEntidad.Opciones.RQD)
                        .FirstOrDefault();
                    SelectedOpcion = opciones.Where(
                        x => x.iIdSistemaPrefijo == (long)NumSistemaEntidad.Opciones.RQD)
                        .FirstOrDefault();

                    // Must run after Prefijos is complete, because it filters the picker lists out
                    // of it; the edit-mode lookups below need these lists to exist.
                    FillPrefijos();

                    // Edit mode: copies the stored row into the form. Desde and Hasta are set
                    // first so the Recuperacion and RQD setters can compute a percentage, which
                    // the following lines then overwrite with the stored percentage.
                    if (CurrentSondajeRqd != null)
                    {
                        Desde = CurrentSondajeRqd.fDesde.ToString();
                        Hasta = CurrentSondajeRqd.fHasta.ToString();
                        // Remembers the loaded interval so that saving without moving it does not
                        // re-run the overlap check against the server or local store.
                        auxDesde = Desde;
                        auxHasta = Hasta;

                        Recuperacion = CurrentSondajeRqd.fRecuperacion.ToString();
                        PorcentajeRecuperacion = CurrentSondajeRqd.fRecuperacionPorcentaje.ToString();

                        RQD = CurrentSondajeRqd.fRqd.ToString();
                        PorcentajeRQD = CurrentSondajeRqd.fRqdPorcentaje.ToString();

                        // Each Selected* lookup yields null when the stored id is not in the list.
                        // For pickers with a value field, the setter first copies the option's
                        // vValor1, then the next line replaces it with the value stored in the
                        // row.
                        SelectedEstructura = estructuras.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdTipoJunta)
                            .FirstOrDefault();
                        Inclinacion = CurrentSondajeRqd.fInclinacion.ToString();
                        SelectedResistencia = resistencias.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdResistencia)
                            .FirstOrDefault();
                        ValorResistencia = CurrentSondajeRqd.iValorRqdResistencia.ToString();
                        SelectedEspaciamiento = espaciamientos.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdEspaciamiento)
                            .FirstOrDefault();
                        ValorEspaciamiento = CurrentSondajeRqd.iValorRqdEspaciamiento.ToString();
                        SelectedPersistencia = persistencias.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdPersistencia)
                            .FirstOrDefault();
                        ValorPersistencia = CurrentSondajeRqd.iValorRqdPersistencia.ToString();
                        SelectedApertura = aperturas.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdApertura)
                            .FirstOrDefault();
                        ValorApertura = CurrentSondajeRqd.iValorRqdApertura.ToString();
                        SelectedRugosidad = rugosidades.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdRugosidad)
                            .FirstOrDefault();
                        ValorRugosidad = CurrentSondajeRqd.iValorRqdRugosidad.ToString();
                        SelectedRelleno = rellenos.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdRelleno)
                            .FirstOrDefault();
                        ValorRelleno = CurrentSondajeRqd.iValorRqdRelleno.ToString();
                        SelectedAlteracion = alteraciones.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdAlteracion)
                            .FirstOrDefault();
                        ValorAlteracion = CurrentSondajeRqd.iValorRqdAlteracion.ToString();
                        SelectedAgua = aguas.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdAgua)
                            .FirstOrDefault();
                        ValorAgua = CurrentSondajeRqd.iValorRqdAgua.ToString();
                        SelectedRqd = rQDS.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdRmr)
                            .FirstOrDefault();
                        ValorRqdRmr = CurrentSondajeRqd.iValorRqdRmr.ToString();
                        SelectedIntemperismo = intemperismos.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdIntemperismo)
                            .FirstOrDefault();
                        Observacion = CurrentSondajeRqd.vObservacion;

                        // Fills the read-only summary labels. A null id marks the placeholder
                        // entry added by FillPrefijos, so the placeholder never becomes a summary
                        // text.
                        if ((SelectedEstructura != null) && (SelectedEstructura.iIdSistemaPrefijo != null))
                            TipoEstructuraText = SelectedEstructura.vDescripcion;
                        if ((SelectedResistencia != null) && (SelectedResistencia.iIdSistemaPrefijo != null))
                            ResistenciaText = SelectedResistencia.vDescripcion;
                        if ((SelectedEspaciamiento != null) && (SelectedEspaciamiento.iIdSistemaPrefijo != null))
                            EspaciamientoText = SelectedEspaciamiento.vDescripcion;
                        if ((SelectedPersistencia != null) && (SelectedPersistencia.iIdSistemaPrefijo != null))
                            PersistenciaText = SelectedPersistencia.vDescripcion;
                        if ((SelectedApertura != null) && (SelectedApertura.iIdSistemaPrefijo != null))
                            AperturaText = SelectedApertura.vDescripcion;
                        if ((SelectedRugosidad != null) && (SelectedRugosidad.iIdSistemaPrefijo != null))
                            RugosidadText = SelectedRugosidad.vDescripcion;
                        if ((SelectedRelleno != null) && (SelectedRelleno.iIdSistemaPrefijo != null))
                            RellenoText = SelectedRelleno.vDescripcion;
                        if ((SelectedAlteracion != null) && (SelectedAlteracion.iIdSistemaPrefijo != null))
                            AlteracionText = SelectedAlteracion.vDescripcion;
                        if ((SelectedAgua != null) && (SelectedAgua.iIdSistemaPrefijo != null))
                            AguaText = SelectedAgua.vDescripcion;
                        if ((SelectedRqd != null) && (SelectedRqd.iIdSistemaPrefijo != null))
                            RqdDSText = SelectedRqd.vDescripcion;
                        if ((SelectedIntemperismo != null) && (SelectedIntemperismo.iIdSistemaPrefijo != null))
                            IntemperismoText = SelectedIntemperismo.vDescripcion;
                    }
                    else
                    {
                        // New record: proposes the end of the deepest existing interval as the new
                        // start. Example: existing 0–3 and 3–7.5 gives Desde "7.5"; no intervals
                        // gives "0".
                        var lstSondajesRqd = await processDataServer.GetAllSondajeRQD(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");

                        var maxSondaje = lstSondajesRqd.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        // An empty list also leaves maxSondaje null, so only the "0" assignment
                        // applies in that case.
                        if (lstSondajesRqd.Count < 1)
                            Desde = "0";

                        if (maxSondaje != null)
                            Desde = maxSondaje.fHasta.ToString();
                    }
                }
                else
                {
                    // Offline branch: the whole local catalog becomes Prefijos. The picker lists
                    // are built before the record type is selected, which is the reverse of the
                    // online order.
                    await FillTiposRegistro();
                    FillPrefijos();

                    // Same selection sequence as online: auxTipo is recorded after the setter
                    // runs, and aux is set before SelectedOpcion so no navigation happens.
                    SelectedTiposRegistro = tiposRegistro.Where(
                        x => x.iIdSistemaPrefijo == (long)NumSistemaEntidad.TiposRegistro.DatosEstructurale)
                        .FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    aux = opciones.Where(
                        x => x.iIdSistemaPrefijo == (long)NumSistemaEntidad.Opciones.RQD)
                        .FirstOrDefault();
                    SelectedOpcion = opciones.Where(
                        x => x.iIdSistemaPrefijo == (long)NumSistemaEntidad.Opciones.RQD)
                        .FirstOrDefault();

                    // Identical form fill to the online edit case, with the same ordering reasons.
                    if (CurrentSondajeRqd != null)
                    {
                        Desde = CurrentSondajeRqd.fDesde.ToString();
                        Hasta = CurrentSondajeRqd.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;

                        Recuperacion = CurrentSondajeRqd.fRecuperacion.ToString();
                        PorcentajeRecuperacion = CurrentSondajeRqd.fRecuperacionPorcentaje.ToString();

                        RQD = CurrentSondajeRqd.fRqd.ToString();
                        PorcentajeRQD = CurrentSondajeRqd.fRqdPorcentaje.ToString();

                        SelectedEstructura = estructuras.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdTipoJunta)
                            .FirstOrDefault();
                        Inclinacion = CurrentSondajeRqd.fInclinacion.ToString();
                        SelectedResistencia = resistencias.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdResistencia)
                            .FirstOrDefault();
                        ValorResistencia = CurrentSondajeRqd.iValorRqdResistencia.ToString();
                        SelectedEspaciamiento = espaciamientos.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdEspaciamiento)
                            .FirstOrDefault();
                        ValorEspaciamiento = CurrentSondajeRqd.iValorRqdEspaciamiento.ToString();
                        SelectedPersistencia = persistencias.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdPersistencia)
                            .FirstOrDefault();
                        ValorPersistencia = CurrentSondajeRqd.iValorRqdPersistencia.ToString();
                        SelectedApertura = aperturas.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdApertura)
                            .FirstOrDefault();
                        ValorApertura = CurrentSondajeRqd.iValorRqdApertura.ToString();
                        SelectedRugosidad = rugosidades.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdRugosidad)
                            .FirstOrDefault();
                        ValorRugosidad = CurrentSondajeRqd.iValorRqdRugosidad.ToString();
                        SelectedRelleno = rellenos.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdRelleno)
                            .FirstOrDefault();
                        ValorRelleno = CurrentSondajeRqd.iValorRqdRelleno.ToString();
                        SelectedAlteracion = alteraciones.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdAlteracion)
                            .FirstOrDefault();
                        ValorAlteracion = CurrentSondajeRqd.iValorRqdAlteracion.ToString();
                        SelectedAgua = aguas.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdAgua)
                            .FirstOrDefault();
                        ValorAgua = CurrentSondajeRqd.iValorRqdAgua.ToString();
                        SelectedRqd = rQDS.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdRqdRmr)
                            .FirstOrDefault();
                        ValorRqdRmr = CurrentSondajeRqd.iValorRqdRmr.ToString();
                        SelectedIntemperismo = intemperismos.Where(
                            x => x.iIdSistemaPrefijo == CurrentSondajeRqd.iIdIntemperismo)
                            .FirstOrDefault();
                        Observacion = CurrentSondajeRqd.vObservacion;

                        if ((SelectedEstructura != null) && (SelectedEstructura.iIdSistemaPrefijo != null))
                            TipoEstructuraText = SelectedEstructura.vDescripcion;
                        if ((SelectedResistencia != null) && (SelectedResistencia.iIdSistemaPrefijo != null))
                            ResistenciaText = SelectedResistencia.vDescripcion;
                        if ((SelectedEspaciamiento != null) && (SelectedEspaciamiento.iIdSistemaPrefijo != null))
                            EspaciamientoText = SelectedEspaciamiento.vDescripcion;
                        if ((SelectedPersistencia != null) && (SelectedPersistencia.iIdSistemaPrefijo != null))
                            PersistenciaText = SelectedPersistencia.vDescripcion;
                        if ((SelectedApertura != null) && (SelectedApertura.iIdSistemaPrefijo != null))
                            AperturaText = SelectedApertura.vDescripcion;
                        if ((SelectedRugosidad != null) && (SelectedRugosidad.iIdSistemaPrefijo != null))
                            RugosidadText = SelectedRugosidad.vDescripcion;
                        if ((SelectedRelleno != null) && (SelectedRelleno.iIdSistemaPrefijo != null))
                            RellenoText = SelectedRelleno.vDescripcion;
                        if ((SelectedAlteracion != null) && (SelectedAlteracion.iIdSistemaPrefijo != null))
                            AlteracionText = SelectedAlteracion.vDescripcion;
                        if ((SelectedAgua != null) && (SelectedAgua.iIdSistemaPrefijo != null))
                            AguaText = SelectedAgua.vDescripcion;
                        if ((SelectedRqd != null) && (SelectedRqd.iIdSistemaPrefijo != null))
                            RqdDSText = SelectedRqd.vDescripcion;
                        if ((SelectedIntemperismo != null) && (SelectedIntemperismo.iIdSistemaPrefijo != null))
                            IntemperismoText = SelectedIntemperismo.vDescripcion;
                    }
                    else
                    {
                        // Offline start-depth proposal, read from the local RQD rows of this hole;
                        // the rule matches the online branch.
                        var lstSondajesRqd = await _sqliteServiceSondajeRqdEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        var maxSondaje = lstSondajesRqd.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        if (lstSondajesRqd.Count < 1)
                            Desde = "0";

                        if (maxSondaje != null)
                            Desde = maxSondaje.fHasta.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during loading (network, parsing, a null hole) ends here as an
                // alert; the form keeps whatever was filled before the exception.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                // Clears the busy indicator on every path, including the early return that happens
                // before the try block.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Validates and stores the current form. Returns true only after a record was sent or
        /// stored and navigation started; validation failures, missing collar or survey, a blocked
        /// hole, exceptions and re-entrant calls all return false.
        /// </summary>
        public async Task<Boolean> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {
                try
                {
                    // IsBusyPopUp is switched off again before each alert below, and once more in
                    // finally.
                    EnEjecucion = true;
                    IsBusyPopUp = true;

                    // ValidateSondajeRqd shows its own alert on failure, so a false result here
                    // just falls through to return false.
                    if (await ValidateSondajeRqd())
                    {
                        SondajeRqdEnt sendSondajeRqdEnt = new SondajeRqdEnt();

                        // Online path: the server holds the authoritative RQD list, so the whole
                        // list for the hole is sent back rather than a single row.
                        if (Variables.OnLine)
                        {
                            // Hole, collar and survey are fetched up front; an RQD interval is
                            // refused while the hole is blocked or lacks a collar or survey
                            // record.
                            var lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            var lstCollar = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            var lstSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                            // Only the first returned hole is checked for the blocked flag; an
                            // empty result passes this test.
                            if (lstSondaje.Count > 0 && lstSondaje.FirstOrDefault().bBloqueado)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                                        string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return false;
                            }

                            if (lstCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                                        string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                                return false;
                            }

                            if (lstSurvey.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                                        string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                                return false;
                            }

                            // Created with a null page and used here only for its send call.
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);

                            var sendEnviarSondaje = new EnviarSondajesEnt();

                            sendEnviarSondaje.Sede = Variables.CurrentSede;

                            var sendSondaje = new SondajeEnt();

                            // Fetches the hole again to send it back with Status true and SendTask
                            // set to the BDelete status. FirstOrDefault yields null on an empty
                            // result, and the next line would then raise into the catch alert.
                            sendSondaje = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            sendSondaje.Status = true;
                            sendSondaje.SendTask = (int)NumByte.Status.BDelete;

                            sendEnviarSondaje.Sondaje = sendSondaje;

                            // Starts from every RQD row the server has for this hole; the form's
                            // row is then added or swapped in before the whole set is sent.
                            var lstSondajesRqd = await processDataServer.GetAllSondajeRQD(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                            sendEnviarSondaje.SondajesRqd = lstSondajesRqd;

                            // New interval: a fresh Guid, the current user and the current date as
                            // creator, and no modification data.
                            if (CurrentSondajeRqd == null)
                            {
                                sendSondajeRqdEnt = FillSondajeRqd(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);

                                sendEnviarSondaje.SondajesRqd.Add(sendSondajeRqdEnt);
                            }
                            else
                            {
                                // Edit: keeps the original id, creator and creation date, and
                                // stamps the current user and date as modifier.
                                sendSondajeRqdEnt = FillSondajeRqd(CurrentSondajeRqd.iIdSondajeRqd, CurrentSondajeRqd.vUsuarioCreacion,
                                    CurrentSondajeRqd.dFechaCreacion.Value, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());

                                // Replaces the server copy that has the same id with the edited
                                // row, which moves it to the end of the list. Only an entry with a
                                // matching id is replaced.
                                for (int i = 0; i < sendEnviarSondaje.SondajesRqd.Count; i++)
                                {
                                    if (sendEnviarSondaje.SondajesRqd[i].iIdSondajeRqd == sendSondajeRqdEnt.iIdSondajeRqd)
                                    {
                                        sendEnviarSondaje.SondajesRqd.RemoveAt(i);
                                        sendEnviarSondaje.SondajesRqd.Add(sendSondajeRqdEnt);
                                        break;
                                    }
                                }
                            }

                            // A single call carries the hole and its complete RQD list; the
                            // boolean result only chooses which alert is shown.
                            bool response = await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);

                            IsBusyPopUp = false;

                            if (response)
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                                        string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitRQD), Idiomas.MsgOk);
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);

                            // Navigation to the hole's RQD list follows either alert, and the
                            // method then returns true.
                            await page.Navigation.PushAsync(new ListEnvioSondajesRqdPage(CurrentSondaje));
                        }
                        else
                        {
                            // Offline path: the same collar and survey requirement is checked
                            // against local tables. The blocked-hole check exists only on the
                            // online path.
                            var lstCollar = await new SqliteServiceSondajeCollarEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                            var lstSurvey = await new SqliteServiceSondajeSurveyEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                            if (lstCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                                        string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);
                                return false;
                            }

                            if (lstSurvey.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                                        string.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                                return false;
                            }

                            // Offline new interval: inserted locally with a fresh Guid.
                            if (CurrentSondajeRqd == null)
                            {
                                var sondajeRqd = FillSondajeRqd(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);

                                await _sqliteServiceSondajeRqdEnt.Insert(sondajeRqd);
                            }
                            else
                            {
                                // Offline edit: updates the row with its original id and creation
                                // data plus new modification data.
                                var sondajeRqd = FillSondajeRqd(CurrentSondajeRqd.iIdSondajeRqd, CurrentSondajeRqd.vUsuarioCreacion,
                                    CurrentSondajeRqd.dFechaCreacion.Value, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                await _sqliteServiceSondajeRqdEnt.Update(sondajeRqd);
                            }

                            // Marks the parent hole through UpdateExportado, as the offline delete
                            // path also does after a local change.
                            await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);

                            IsBusyPopUp = false;

                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                                        string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitRQD), Idiomas.MsgOk);

                            await page.Navigation.PushAsync(new ListEnvioSondajesRqdPage(CurrentSondaje));
                        }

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
                    // Always releases the re-entry flag, so a failed save can be retried.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds the entity to store from the form. It also writes the recomputed percentages back
        /// into PorcentajeRecuperacion and PorcentajeRQD, so the form shows what gets saved. It
        /// expects Desde, Hasta, Recuperacion and RQD to parse, which ValidateSondajeRqd checked
        /// first.
        /// </summary>
        private SondajeRqdEnt FillSondajeRqd(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            double? inclinacionValue = null;

            // Optional fields: any text that IsNumber rejects, including an empty entry, is stored
            // as null instead of failing the save. The same pattern repeats for each value field
            // below.
            if (!Inclinacion.IsNumber())
                inclinacionValue = null;
            else
                inclinacionValue = double.Parse(Inclinacion.ParseCultureString());

            int? valorResistenciaValue = null;

            if (!ValorResistencia.IsNumber())
                valorResistenciaValue = null;
            else
                valorResistenciaValue = int.Parse(ValorResistencia.ParseCultureString());

            int? valorEspaciamientoValue = null;

            if (!ValorEspaciamiento.IsNumber())
                valorEspaciamientoValue = null;
            else
                valorEspaciamientoValue = int.Parse(ValorEspaciamiento.ParseCultureString());

            int? valorPersistenciaValue = null;

            if (!ValorPersistencia.IsNumber())
                valorPersistenciaValue = null;
            else
                valorPersistenciaValue = int.Parse(ValorPersistencia.ParseCultureString());

            int? valorAperturaValue = null;

            if (!ValorApertura.IsNumber())
                valorAperturaValue = null;
            else
                valorAperturaValue = int.Parse(ValorApertura.ParseCultureString());

            int? valorRugosidadValue = null;

            if (!ValorRugosidad.IsNumber())
                valorRugosidadValue = null;
            else
                valorRugosidadValue = int.Parse(ValorRugosidad.ParseCultureString());

            int? valorRellenoValue = null;

            if (!ValorRelleno.IsNumber())
                valorRellenoValue = null;
            else
                valorRellenoValue = int.Parse(ValorRelleno.ParseCultureString());

            int? valorAlteracionValue = null;

            if (!ValorAlteracion.IsNumber())
                valorAlteracionValue = null;
            else
                valorAlteracionValue = int.Parse(ValorAlteracion.ParseCultureString());

            int? ValorAguaValue = null;

            if (!ValorAgua.IsNumber())
                ValorAguaValue = null;
            else
                ValorAguaValue = int.Parse(ValorAgua.ParseCultureString());

            int? valorRqdRmrValue = null;

            if (!ValorRqdRmr.IsNumber())
                valorRqdRmrValue = null;
            else
                valorRqdRmrValue = int.Parse(ValorRqdRmr.ParseCultureString());

            // Recovery as a percentage of the interval length, rounded to two decimals. Example:
            // Desde 10, Hasta 13, Recuperacion 2.7 gives 2.7 / 3 × 100 = 90.
            double calcRecuperacion = 0;

            calcRecuperacion = Math.Round(((double.Parse(Recuperacion.ParseCultureString())) / 
                                (double.Parse(Hasta.ParseCultureString()) - double.Parse(Desde.ParseCultureString()))) * 100, 2);

            // Results that are not above zero, including NaN, are stored as "0".
            if (calcRecuperacion > 0)
                PorcentajeRecuperacion = calcRecuperacion.ToString();
            else
                PorcentajeRecuperacion = "0";

            double calcRQD = 0;

            // Same formula for RQD. Example: RQD 1.5 over the 10–13 interval gives 50.
            calcRQD = Math.Round(((double.Parse(RQD.ParseCultureString())) / 
                                (double.Parse(Hasta.ParseCultureString()) - double.Parse(Desde.ParseCultureString()))) * 100, 2);

            if (calcRQD > 0)
                PorcentajeRQD = calcRQD.ToString();
            else
                PorcentajeRQD = "0";

            // Each picker contributes its selected id, or null when nothing is selected. The
            // placeholder option also has a null id, so choosing it stores null. bExportado starts
            // false on every save.
            var sondajeRqd = new SondajeRqdEnt
            {
                iIdSondajeRqd = id,
                iIdSondaje = CurrentSondaje.iIdSondaje.Value,
                fDesde = double.Parse(Desde.ParseCultureString()),
                fHasta = double.Parse(Hasta.ParseCultureString()),
                fRecuperacion = double.Parse(Recuperacion.ParseCultureString()),
                fRecuperacionPorcentaje = double.Parse(PorcentajeRecuperacion.ParseCultureString()),
                fRqd = double.Parse(RQD.ParseCultureString()),
                fRqdPorcentaje = double.Parse(porcentajeRQD.ParseCultureString()),
                iIdRqdTipoJunta = SelectedEstructura != null ? SelectedEstructura.iIdSistemaPrefijo : null,
                fInclinacion = inclinacionValue,
                iIdRqdResistencia = SelectedResistencia != null ? SelectedResistencia.iIdSistemaPrefijo : null,
                iValorRqdResistencia = valorResistenciaValue,
                iIdRqdEspaciamiento = SelectedEspaciamiento != null ? SelectedEspaciamiento.iIdSistemaPrefijo : null,
                iValorRqdEspaciamiento = valorEspaciamientoValue,
                iIdRqdPersistencia = SelectedPersistencia != null ? SelectedPersistencia.iIdSistemaPrefijo : null,
                iValorRqdPersistencia = valorPersistenciaValue,
                iIdRqdApertura = SelectedApertura != null ? SelectedApertura.iIdSistemaPrefijo : null,
                iValorRqdApertura = valorAperturaValue,
                iIdRqdRugosidad = SelectedRugosidad != null ? SelectedRugosidad.iIdSistemaPrefijo : null,
                iValorRqdRugosidad = valorRugosidadValue,
                iIdRqdRelleno = SelectedRelleno != null ? SelectedRelleno.iIdSistemaPrefijo : null,
                iValorRqdRelleno = valorRellenoValue,
                iIdRqdAlteracion = SelectedAlteracion != null ? SelectedAlteracion.iIdSistemaPrefijo : null,
                iValorRqdAlteracion = valorAlteracionValue,
                iIdRqdAgua = SelectedAgua != null ? SelectedAgua.iIdSistemaPrefijo : null,
                iValorRqdAgua = ValorAguaValue,
                iIdRqdRmr = SelectedRqd != null ? SelectedRqd.iIdSistemaPrefijo : null,
                iValorRqdRmr = valorRqdRmrValue,
                iIdIntemperismo = SelectedIntemperismo != null ? SelectedIntemperismo.iIdSistemaPrefijo : null,
                fVersion = CurrentSondaje.fVersion,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };

            return sondajeRqd;
        }

        /// <summary>
        /// Deletes the interval being edited after a yes/no confirmation. It does nothing when
        /// CurrentSondajeRqd is null, and errors end in an alert.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentSondajeRqd != null)
                {
                    bool response = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion,
                                                            string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitRQD), Idiomas.MsgSi, Idiomas.MsgNo);

                    if (response)
                    {
                        if (Variables.OnLine)
                        {
                            // The online delete is refused while the hole is blocked, using the
                            // same first-result check as save.
                            var sondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            if (sondaje.Count > 0 && sondaje.FirstOrDefault().bBloqueado)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                                        string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return;
                            }

                            // Online, deleting means sending the hole's full RQD list without this
                            // row. Every remaining row is marked as not exported before it is
                            // sent.
                            var allSondajes = await processDataServer.GetAllSondajeRQD(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");

                            allSondajes.ForEach(x => x.bExportado = false);

                            // Finds the server copy by id; if none matches, Remove(null) finds
                            // nothing and the full list is sent unchanged.
                            var sondajeRqd = allSondajes.Where(x => x.iIdSondajeRqd == CurrentSondajeRqd.iIdSondajeRqd).FirstOrDefault();

                            allSondajes.Remove(sondajeRqd);

                            var sendSondaje = new SondajeEnt();
                            var sendEnviarSondaje = new EnviarSondajesEnt();

                            sendEnviarSondaje.Sede = Variables.CurrentSede;

                            // The hole is re-fetched and sent with the same Status and SendTask
                            // values as in save, plus bDeleteRqd set.
                            sendSondaje = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            sendSondaje.Status = true;
                            sendSondaje.SendTask = (int)NumByte.Status.BDelete;

                            sendEnviarSondaje.Sondaje = sendSondaje;
                            sendEnviarSondaje.Sondaje.bDeleteRqd = true;
                            sendEnviarSondaje.SondajesRqd = allSondajes;

                            SynchronizationViewModel sync = new SynchronizationViewModel(null);

                            // On success the page moves to the RQD list; on failure it stays and
                            // shows an alert.
                            var response2 = await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);

                            if (response2)
                                await page.Navigation.PushAsync(new ListEnvioSondajesRqdPage(CurrentSondaje));
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                        }
                        else
                        {
                            // Offline: removes the local row, then marks the hole the same way as
                            // after an offline save.
                            await _sqliteServiceSondajeRqdEnt.Remove(CurrentSondajeRqd);
                            await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);

                            await page.Navigation.PushAsync(new ListEnvioSondajesRqdPage(CurrentSondaje));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError,ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Returns true when [desde, hasta] overlaps any given interval, and records a message
        /// naming the first one found. Shared endpoints do not count: with 0–3 stored, 3–6 passes
        /// and 2–4 fails. The second test catches a stored interval lying strictly inside the new
        /// one, such as 4–5 against 3–6.
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<SondajeRqdEnt> tramos)
        {
            bool tramosCruzados = false;

            foreach (var item in tramos)
            {
                // First test: either end of the new interval falls inside the stored one. Together
                // with the second test, this covers every real overlap.
                if (((desde >= item.fDesde) && (desde < item.fHasta))
                    || ((hasta > item.fDesde) && (hasta <= item.fHasta)))
                {
                    tramosCruzados = true;

                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);

                    break;
                }
                else if (((item.fDesde >= desde) && (item.fDesde < hasta))
                    || ((item.fHasta > desde) && (item.fHasta <= hasta)))
                {
                    tramosCruzados = true;

                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);

                    break;
                }
            }

            // With an empty list the loop does not run, and false is returned.
            return tramosCruzados;
        }

        /// <summary>
        /// Changing Desde or Hasta does not recompute the percentages; they refresh only when
        /// Recuperacion or RQD is set again, or when FillSondajeRqd runs at save.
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

        /// <summary>
        /// Setting recovery recomputes its percentage live whenever Recuperacion, Desde and Hasta
        /// are all numeric.
        /// </summary>
        public string Recuperacion
        {
            get { return recuperacion; }
            set
            {
                SetProperty(ref recuperacion, value);

                if (!string.IsNullOrEmpty(Recuperacion) && !string.IsNullOrEmpty(Desde) && !string.IsNullOrEmpty(Hasta) && Recuperacion.IsNumber()
                    && Desde.IsNumber() && Hasta.IsNumber())
                {
                    // Example: 2.7 over 10–13 gives 90. If Hasta equals Desde, the double division
                    // yields Infinity or NaN instead of throwing, and that text is what gets
                    // displayed.
                    double calcRecuperacion = Math.Round(((double.Parse(Recuperacion.ParseCultureString())) / (double.Parse(Hasta.ParseCultureString()) - double.Parse(Desde.ParseCultureString()))) * 100, 2);

                    PorcentajeRecuperacion = calcRecuperacion.ToString();
                }
            }
        }

        public string PorcentajeRecuperacion
        {
            get { return porcentajeRecuperacion; }
            set { SetProperty(ref porcentajeRecuperacion, value); }
        }

        /// <summary>
        /// Same live recomputation as Recuperacion, feeding PorcentajeRQD.
        /// </summary>
        public string RQD
        {
            get { return rqd; }
            set
            {
                SetProperty(ref rqd, value);

                if (!string.IsNullOrEmpty(RQD) && !string.IsNullOrEmpty(Desde) && !string.IsNullOrEmpty(Hasta) && RQD.IsNumber() && Desde.IsNumber() && Hasta.IsNumber())
                {
                    double calcRQD = Math.Round(((double.Parse(RQD.ParseCultureString())) / (double.Parse(Hasta.ParseCultureString()) - double.Parse(Desde.ParseCultureString()))) * 100, 2);

                    PorcentajeRQD = calcRQD.ToString();
                }
            }
        }

        public string PorcentajeRQD
        {
            get { return porcentajeRQD; }
            set { SetProperty(ref porcentajeRQD, value); }
        }

        /// <summary>
        /// Picker lists are rebuilt by FillPrefijos from Prefijos, each with its placeholder entry
        /// included.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> estructuras;
        public ObservableCollection<SistemaPrefijoEnt> Estructuras
        {
            get { return estructuras; }
            set { SetProperty(ref estructuras, value); }
        }

        SistemaPrefijoEnt selectedEstructura;
        public SistemaPrefijoEnt SelectedEstructura
        {
            get { return selectedEstructura; }
            set { SetProperty(ref selectedEstructura, value); }
        }

        public string Inclinacion
        {
            get { return inclinacion; }
            set { SetProperty(ref inclinacion, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> resistencias;
        public ObservableCollection<SistemaPrefijoEnt> Resistencias
        {
            get { return resistencias; }
            set { SetProperty(ref resistencias, value); }
        }

        SistemaPrefijoEnt selectedResistencia;
        /// <summary>
        /// Choosing an option fills ValorResistencia from its vValor1. The placeholder entry,
        /// recognised by its description, and null leave the typed value unchanged. The other value
        /// pickers below follow the same rule.
        /// </summary>
        public SistemaPrefijoEnt SelectedResistencia
        {
            get { return selectedResistencia; }
            set
            {
                SetProperty(ref selectedResistencia, value);

                if (SelectedResistencia != null)
                {
                    if (SelectedResistencia.vDescripcion != Idiomas.MsgInitPicker)
                    {
                        ValorResistencia = SelectedResistencia.vValor1.ToString();
                    }
                }
            }
        }

        public string ValorResistencia
        {
            get { return valorResistencia; }
            set { SetProperty(ref valorResistencia, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> espaciamientos;
        public ObservableCollection<SistemaPrefijoEnt> Espaciamientos
        {
            get { return espaciamientos; }
            set { SetProperty(ref espaciamientos, value); }
        }

        SistemaPrefijoEnt selectedEspaciamiento;
        public SistemaPrefijoEnt SelectedEspaciamiento
        {
            get { return selectedEspaciamiento; }
            set
            {
                SetProperty(ref selectedEspaciamiento, value);

                if (SelectedEspaciamiento != null)
                {
                    if (SelectedEspaciamiento.vDescripcion != Idiomas.MsgInitPicker)
                    {
                        ValorEspaciamiento = SelectedEspaciamiento.vValor1.ToString();
                    }
                }
            }
        }

        public string ValorEspaciamiento
        {
            get { return valorEspaciamiento; }
            set { SetProperty(ref valorEspaciamiento, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> persistencias;
        public ObservableCollection<SistemaPrefijoEnt> Persistencias
        {
            get { return persistencias; }
            set { SetProperty(ref persistencias, value); }
        }

        SistemaPrefijoEnt selectedPersistencia;
        /// <summary>
        /// Same rule as the other pickers; here vValor1 is assigned without a ToString call.
        /// </summary>
        public SistemaPrefijoEnt SelectedPersistencia
        {
            get { return selectedPersistencia; }
            set
            {
                SetProperty(ref selectedPersistencia, value);

                if (selectedPersistencia != null)
                {
                    if (selectedPersistencia.vDescripcion != Idiomas.MsgInitPicker)
                    {
                        ValorPersistencia = selectedPersistencia.vValor1;
                    }
                }
            }
        }

        public string ValorPersistencia
        {
            get { return valorPersistencia; }
            set { SetProperty(ref valorPersistencia, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> aperturas;
        public ObservableCollection<SistemaPrefijoEnt> Aperturas
        {
            get { return aperturas; }
            set { SetProperty(ref aperturas, value); }
        }

        SistemaPrefijoEnt selectedApertura;
        public SistemaPrefijoEnt SelectedApertura
        {
            get { return selectedApertura; }
            set
            {
                SetProperty(ref selectedApertura, value);

                if (SelectedApertura != null)
                {
                    if (SelectedApertura.vDescripcion != Idiomas.MsgInitPicker)
                    {
                        ValorApertura = SelectedApertura.vValor1.ToString();
                    }
                }
            }
        }

        public string ValorApertura
        {
            get { return valorApertura; }
            set { SetProperty(ref valorApertura, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> rugosidades;
        public ObservableCollection<SistemaPrefijoEnt> Rugosidades
        {
            get { return rugosidades; }
            set { SetProperty(ref rugosidades, value); }
        }

        SistemaPrefijoEnt selectedRugosidad;
        public SistemaPrefijoEnt SelectedRugosidad
        {
            get { return selectedRugosidad; }
            set
            {
                SetProperty(ref selectedRugosidad, value);

                if (SelectedRugosidad != null)
                {
                    if (SelectedRugosidad.vDescripcion != Idiomas.MsgInitPicker)
                    {
                        ValorRugosidad = SelectedRugosidad.vValor1.ToString();
                    }
                }
            }
        }

        public string ValorRugosidad
        {
            get { return valorRugosidad; }
            set { SetProperty(ref valorRugosidad, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> rellenos;
        public ObservableCollection<SistemaPrefijoEnt> Rellenos
        {
            get { return rellenos; }
            set { SetProperty(ref rellenos, value); }
        }

        SistemaPrefijoEnt selectedRelleno;
        public SistemaPrefijoEnt SelectedRelleno
        {
            get { return selectedRelleno; }
            set
            {
                SetProperty(ref selectedRelleno, value);

                if (SelectedRelleno != null)
                {
                    if (SelectedRelleno.vDescripcion != Idiomas.MsgInitPicker)
                    {
                        ValorRelleno = SelectedRelleno.vValor1.ToString();
                    }
                }
            }
        }

        public string ValorRelleno
        {
            get { return valorRelleno; }
            set { SetProperty(ref valorRelleno, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> alteraciones;
        public ObservableCollection<SistemaPrefijoEnt> Alteraciones
        {
            get { return alteraciones; }
            set { SetProperty(ref alteraciones, value); }
        }

        SistemaPrefijoEnt selectedAlteracion;
        public SistemaPrefijoEnt SelectedAlteracion
        {
            get { return selectedAlteracion; }
            set
            {
                SetProperty(ref selectedAlteracion, value);

                if (SelectedAlteracion != null)
                {
                    if (SelectedAlteracion.vDescripcion != Idiomas.MsgInitPicker)
                    {
                        ValorAlteracion = SelectedAlteracion.vValor1.ToString();
                    }
                }
            }
        }

        public string ValorAlteracion
        {
            get { return valorAlteracion; }
            set { SetProperty(ref valorAlteracion, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> aguas;
        public ObservableCollection<SistemaPrefijoEnt> Aguas
        {
            get { return aguas; }
            set { SetProperty(ref aguas, value); }
        }

        SistemaPrefijoEnt selectedAgua;
        public SistemaPrefijoEnt SelectedAgua
        {
            get { return selectedAgua; }
            set
            {
                SetProperty(ref selectedAgua, value);

                if (SelectedAgua != null)
                {
                    if (SelectedAgua.vDescripcion != Idiomas.MsgInitPicker)
                    {
                        ValorAgua = SelectedAgua.vValor1.ToString();
                    }
                }
            }
        }

        public string ValorAgua
        {
            get { return valorAgua; }
            set { SetProperty(ref valorAgua, value); }
        }

        /// <summary>
        /// RQD/RMR catalog list; its selection fills ValorRqdRmr and is saved as iIdRqdRmr.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> rQDS;
        public ObservableCollection<SistemaPrefijoEnt> RQDS
        {
            get { return rQDS; }
            set { SetProperty(ref rQDS, value); }
        }

        SistemaPrefijoEnt selectedRqd;
        public SistemaPrefijoEnt SelectedRqd
        {
            get { return selectedRqd; }
            set
            {
                SetProperty(ref selectedRqd, value);

                if (SelectedRqd != null)
                {
                    if (SelectedRqd.vDescripcion != Idiomas.MsgInitPicker)
                    {
                        ValorRqdRmr = SelectedRqd.vValor1.ToString();
                    }
                }
            }
        }

        public string ValorRqdRmr
        {
            get { return valorRqdRmr; }
            set { SetProperty(ref valorRqdRmr, value); }
        }


        /// <summary>
        /// Options for the weathering picker; its selection is saved as iIdIntemperismo and has no
        /// value field attached.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> intemperismos;
        public ObservableCollection<SistemaPrefijoEnt> Intemperismos
        {
            get { return intemperismos; }
            set { SetProperty(ref intemperismos, value); }
        }

        SistemaPrefijoEnt selectedIntemperismo;
        public SistemaPrefijoEnt SelectedIntemperismo
        {
            get { return selectedIntemperismo; }
            set { SetProperty(ref selectedIntemperismo, value); }
        }

        public string Observacion
        {
            get { return observacion; }
            set { SetProperty(ref observacion, value); }
        }

        /// <summary>
        /// Record types loaded with the catalogs; the selected type decides which entries appear in
        /// Opciones.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// Rebuilds Opciones for the chosen type. After the initial load (auxTipo set), switching
        /// to a different type selects the first option, which runs the SelectedOpcion setter and
        /// may navigate.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo)
                        .ToObservableCollection();

                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                        SelectedOpcion = opciones.FirstOrDefault();
                }
            }
        }

        ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }

        SistemaPrefijoEnt selectedOpcion;
        /// <summary>
        /// Navigates to the page for the chosen option whenever it differs from aux, updating aux
        /// first so the same choice does not trigger navigation twice.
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
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        private ICommand _finishCommand;
        /// <summary>
        /// Commands are created on first access and cached. Finish pushes the hole search page
        /// without saving.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () =>
        {
            await page.Navigation.PushAsync(new ListSearchSondajePage());
        }));

        private ICommand _saveCommand;
        /// <summary>
        /// Wraps SaveCommandExecute; the boolean result is ignored by the command.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () =>
        {
            await SaveCommandExecute();
        }));


        private ICommand _deleteCommand;
        /// <summary>
        /// Wraps DeleteCommandExecute, which itself asks for confirmation.
        /// </summary>
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () =>
        {
            await DeleteCommandExecute();
        }));

        /// <summary>
        /// Checks the form in this order: number format, Hasta greater than Desde, overlap with
        /// other intervals, number format of recovery and RQD, then both percentages within 0–100.
        /// It shows an alert and returns false at the first failure. Any exception returns false
        /// without an alert.
        /// </summary>
        private async Task<Boolean> ValidateSondajeRqd()
        {
            try
            {
                double desdeValue;
                // Parses with the current culture, while FillSondajeRqd parses through
                // ParseCultureString, so both readings of the same text must agree for a save to
                // succeed.
                if (!double.TryParse(Desde, out desdeValue))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }

                double hastaValue;
                if (!double.TryParse(Hasta, out hastaValue))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }

                // Zero-length intervals are rejected too: 10 to 10 fails here, which also keeps
                // the percentage divisions below from dividing by zero.
                if (hastaValue <= desdeValue)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }

                // Compares the typed interval with the loaded one as text. An edit that keeps the
                // same Desde and Hasta skips the lookup; a new record always runs it.
                if (auxDesde != desdeValue.ToString() || auxHasta != hastaValue.ToString())
                {
                    var lstSondajeRqd = new List<SondajeRqdEnt>();

                    if (Variables.OnLine)
                        lstSondajeRqd = await processDataServer.GetAllSondajeRQD(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                    else
                        lstSondajeRqd = await _sqliteServiceSondajeRqdEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                    // In edit mode the row's own stored interval is excluded, so it cannot collide
                    // with itself.
                    if (CurrentSondajeRqd != null)
                    {
                        lstSondajeRqd = lstSondajeRqd.Where(x => x.iIdSondajeRqd != CurrentSondajeRqd.iIdSondajeRqd).ToList();
                    }

                    // Example: intervals 0–3 and 3–6 exist and the user enters 5–8; it overlaps
                    // 3–6, the message names that interval, and validation stops here.
                    if (OnValidaRangos(desdeValue, hastaValue, lstSondajeRqd.ToList()))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }

                double recuperacionValue;
                if (!double.TryParse(Recuperacion, out recuperacionValue))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitRecuperacion), Idiomas.MsgOk);
                    return false;
                }

                double rqdValue;
                if (!double.TryParse(RQD, out rqdValue))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitRQD), Idiomas.MsgOk);
                    return false;
                }

                // These recompute the percentages from the current interval, as FillSondajeRqd
                // does before saving.
                double porcentajeRecuperacionValue = Math.Round((recuperacionValue / (hastaValue - desdeValue)) * 100, 2);
                // Example: 3.3 recovered over a 3-unit interval gives 110, which is rejected;
                // negative recovery is also rejected.
                if (porcentajeRecuperacionValue < 0 || porcentajeRecuperacionValue > 100)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                            string.Format(Idiomas.MsgValidaCampoRangoPermitido,
                                                string.Format("% {0}", Idiomas.TitRecuperacion), 0, 100), Idiomas.MsgOk);
                    return false;
                }

                double porcentajeRqdValue = Math.Round((rqdValue / (hastaValue - desdeValue)) * 100, 2);
                if (porcentajeRqdValue < 0 || porcentajeRqdValue > 100)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                            string.Format(Idiomas.MsgValidaCampoRangoPermitido,
                                                string.Format("% {0}", Idiomas.TitRQD), 0, 100), Idiomas.MsgOk);
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //[Filtro Logueo] :START
        async Task FillTiposRegistro()
        {
            // Offline catalog source: the whole local catalog replaces Prefijos, and TiposRegistro
            // is filtered from it.
            Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll() as List<SistemaPrefijoEnt>;
            var lstEntidadesTemp = Prefijos.Where(x => x.iIdSistemaEntidad == (long)NumSistemaEntidad.SistemaEntidad.TiposRegistro).ToList();
            TiposRegistro = lstEntidadesTemp.ToObservableCollection();
        }

        void FillPrefijos()
        {
            // Each list gets a placeholder entry with only a description, the active flag and the
            // entity id set. OrderBy on vAbreviatura places its null abbreviation before the other
            // entries, so it normally shows first. Because it is appended to Prefijos, each call
            // adds another placeholder per catalog.
            Prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 51 });
            Estructuras = Prefijos.Where(x => x.iIdSistemaEntidad == 51).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 48 });
            Resistencias = Prefijos.Where(x => x.iIdSistemaEntidad == 48).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 45 });
            Espaciamientos = Prefijos.Where(x => x.iIdSistemaEntidad == 45).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 46 });
            Persistencias = Prefijos.Where(x => x.iIdSistemaEntidad == 46).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 44 });
            Aperturas = Prefijos.Where(x => x.iIdSistemaEntidad == 44).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 50 });
            Rugosidades = Prefijos.Where(x => x.iIdSistemaEntidad == 50).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 47 });
            Rellenos = Prefijos.Where(x => x.iIdSistemaEntidad == 47).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 42 });
            Alteraciones = Prefijos.Where(x => x.iIdSistemaEntidad == 42).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 43 });
            Aguas = Prefijos.Where(x => x.iIdSistemaEntidad == 43).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 49 });
            RQDS = Prefijos.Where(x => x.iIdSistemaEntidad == 49).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            Intemperismos = Prefijos.Where(x => x.iIdSistemaEntidad == 49).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        
        /// <summary>
        /// Hole code shown in the form header, copied from CurrentSondaje during OnAppearing.
        /// </summary>
        public string VSondaje
        {
            get => vSondaje;
            set => SetProperty(ref vSondaje, value);
        }

        //[Resumen] :START

        public string tipoEstructuraText = string.Empty;
        /// <summary>
        /// Backing fields for the summary labels; OnAppearing fills them in edit mode only, from
        /// the selected options' descriptions.
        /// </summary>
        public string resistenciaText = string.Empty;
        public string espaciamientoText = string.Empty;
        public string persistenciaText = string.Empty;
        public string aperturaText = string.Empty;
        public string rugosidadText = string.Empty;
        public string rellenoText = string.Empty;
        public string alteracionText = string.Empty;
        public string aguaText = string.Empty;
        public string rqdDSText = string.Empty;
        public string intemperismoText = string.Empty;

        /// <summary>
        /// Summary text for the selected structure type; it stays empty for new records or when the
        /// placeholder is selected.
        /// </summary>
        public string TipoEstructuraText
        {
            get => tipoEstructuraText;
            set => SetProperty(ref tipoEstructuraText, value);
        }

        public string ResistenciaText
        {
            get => resistenciaText;
            set => SetProperty(ref resistenciaText, value);
        }

        public string EspaciamientoText
        {
            get => espaciamientoText;
            set => SetProperty(ref espaciamientoText, value);
        }

        public string PersistenciaText
        {
            get => persistenciaText;
            set => SetProperty(ref persistenciaText, value);
        }

        public string AperturaText
        {
            get => aperturaText;
            set => SetProperty(ref aperturaText, value);
        }

        public string RugosidadText
        {
            get => rugosidadText;
            set => SetProperty(ref rugosidadText, value);
        }

        public string RellenoText
        {
            get => rellenoText;
            set => SetProperty(ref rellenoText, value);
        }

        public string AlteracionText
        {
            get => alteracionText;
            set => SetProperty(ref alteracionText, value);
        }

        public string AguaText
        {
            get => aguaText;
            set => SetProperty(ref aguaText, value);
        }

        public string RqdDSText
        {
            get => rqdDSText;
            set => SetProperty(ref rqdDSText, value);
        }

        public string IntemperismoText
        {
            get => intemperismoText;
            set => SetProperty(ref intemperismoText, value);
        }

        /// <summary>
        /// Localised labels for the view. The ": " suffix is used for header captions.
        /// </summary>
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}: ";
        /// <summary>
        /// "(*)" marks Desde and Hasta, the two fields validation always requires to be numbers.
        /// </summary>
        public string TitDesde => $"{Idiomas.TitDesde} (*)";
        public string TitHasta => $"{Idiomas.TitHasta} (*)";
        public string TitRecuperacion => $"{Idiomas.TitRecuperacion}";
        public string TitRQD => $"{Idiomas.TitRQD}";
        public string TitTipoEstructura => $"{Idiomas.TitTipoEstructura}";
        public string TitSelTipoEstructura => $"{Idiomas.TitSelTipoEstructura}";
        public string TitInclinacion => $"{Idiomas.TitInclinacion}";
        public string TitResistencia => $"{Idiomas.TitResistencia}";
        public string TitSelResistencia => $"{Idiomas.TitSelResistencia}";
        public string TitValorResistencia => $"{Idiomas.TitValorResistencia}";
        public string TitEspaciamiento => $"{Idiomas.TitEspaciamiento}";
        public string TitSelEspaciamiento => $"{Idiomas.TitSelEspaciamiento}";
        public string TitValorEspaciamiento => $"{Idiomas.TitValorEspaciamiento}";
        public string TitPersistencia => $"{Idiomas.TitPersistencia}";
        public string TitSelPersistencia => $"{Idiomas.TitSelPersistencia}";
        public string TitValorPersistencia => $"{Idiomas.TitValorPersistencia}";
        public string TitApertura => $"{Idiomas.TitApertura}";
        public string TitSelApertura => $"{Idiomas.TitSelApertura}";
        public string TitValorApertura => $"{Idiomas.TitValorApertura}";
        public string TitRugosidad => $"{Idiomas.TitRugosidad}";
        public string TitSelRugosidad => $"{Idiomas.TitSelRugosidad}";
        public string TitValorRugosidad => $"{Idiomas.TitValorRugosidad}";
        public string TitRelleno => $"{Idiomas.TitRelleno}";
        public string TitSelRelleno => $"{Idiomas.TitSelRelleno}";
        public string TitValorRelleno => $"{Idiomas.TitValorRelleno}";
        public string TitAlteracion => $"{Idiomas.TitAlteracion}";
        public string TitSelAlteracion => $"{Idiomas.TitSelAlteracion}";
        public string TitValueAlteracion => $"{Idiomas.TitValueAlteracion}";
        public string TitAgua => $"{Idiomas.TitAgua}";
        public string TitSelAgua => $"{Idiomas.TitSelAgua}";
        public string TitValorAgua => $"{Idiomas.TitValorAgua}";
        public string TitRqdRmr => $"{Idiomas.TitRqdRmr}";
        public string TitSelRqdRmr => $"{Idiomas.TitSelRqdRmr}";
        public string TitValorRqdRmr => $"{Idiomas.TitValorRqdRmr}";
        public string TitIntemperismo => $"{Idiomas.TitIntemperismo}";
        public string TitSelIntemperismo => $"{Idiomas.TitSelIntemperismo}";
        public string TitObservacion => $"{Idiomas.TitObservacion}";

        /// <summary>
        /// Fixed to false, so version controls bound to these stay hidden and disabled on this
        /// form.
        /// </summary>
        public bool IsVisibleVersion => false;
        public bool IsEnabledVersion => false;

        //[/Resumen] :END
    }
}
