/*
 * Backs a page that creates, edits or deletes one breccia record (TarjetaLitologiaBrechaEnt)
 * belonging to the sample in CurrentTarjeta, so callers must set CurrentTarjeta, and
 * CurrentTarjetaLitologiaBrecha when editing, before the page appears. OnAppearing fills every
 * lookup list either from the server through ProcessAllDataServer when Common.Variables.OnLine is
 * true, or from the local SQLite services otherwise, then preselects the stored values of an
 * existing record. The SelectedComponente setter narrows the composition and texture lists from
 * the unfiltered backing lists, so those backing lists must be loaded before a component is
 * chosen. Saving validates first, then either sends the sample's whole card bundle to the server
 * or writes the record to SQLite. Deleting uses the same two routes.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Models.General;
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
    /// State is kept as one full list plus one selected item per lookup, with a matching *Text
    /// string that is filled only when an existing record's value is preselected on load.
    /// </summary>
    public class EnvioTarjetasBrechaViewModel : BaseViewModel
    {
        /// <summary>
        /// Re-entry guard for SaveCommandExecute: it is set at the start of a save and cleared in
        /// the finally block, so a second tap while the first save is still awaiting returns false
        /// at once instead of sending or inserting twice.
        /// </summary>
        private bool EnEjecucion = false;
        private readonly SqliteServiceComposicionBrechaEnt _sqliteServiceComposicionBrechaEnt;
        private readonly SqliteServiceTexturaBrechaEnt _sqliteServiceTexturaBrechaEnt;
        private readonly SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        private readonly SqliteServiceAlteracionIntensidadEnt _sqliteServiceAlteracionIntensidadEnt;
        private readonly SqliteServiceAlteracionEnt _sqliteServiceAlteracionEnt;
        private readonly SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private readonly SqliteServiceLitologiaEnt _sqliteServiceLitologiaEnt;
        private readonly SqliteServiceTarjetaLitologiaBrechaEnt _sqliteServiceTarjetaLitologiaBrechaEnt;

        /// <summary>
        /// The sample that owns the breccia record; iIdMuestra, vMuestra and iIdProyecto are read
        /// from it, and the online save and delete set Status and SendTask on the object they take
        /// from this property before sending it.
        /// </summary>
        public MuestraEnt CurrentTarjeta { get; set; }
        /// <summary>
        /// Null means the page is creating a new record and non-null means it is editing one; this
        /// decides the menu option raised on load, insert versus update on save, whether the
        /// duplicate-component check runs, and whether delete does anything. After a save it holds
        /// the record just built.
        /// </summary>
        public TarjetaLitologiaBrechaEnt CurrentTarjetaLitologiaBrecha { get; set; }
        /// <summary>
        /// Active compositions for every component, sorted by abbreviation; the bound
        /// ComposicionesBrecha list is only ever a per-component subset of this, built in the
        /// SelectedComponente setter.
        /// </summary>
        private ObservableCollection<ComposicionBrechaEnt> _ComposicionesBrecha;
        /// <summary>
        /// Active textures for every component, sorted by abbreviation; TexturasBrecha is filtered
        /// from this in the SelectedComponente setter, so it must be loaded before a component is
        /// set.
        /// </summary>
        private ObservableCollection<TexturaBrechaEnt> _TexturasBrecha;
        /// <summary>
        /// Used for every server read in online mode: lookups while loading, the sample's card
        /// sections while saving and deleting, and the litologia checks in ValidateBrecha.
        /// </summary>
        private Common.ProcessAllDataServer processDataServer = new Common.ProcessAllDataServer();

        /// <summary>
        /// OnAppearing raises onOptionsMenu with 1 when no breccia record is loaded and with 2 when
        /// one is being edited; what each value changes is left to the subscriber.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);
        public event DelegateOptionMenu onOptionsMenu;

        /// <summary>
        /// Creates the SQLite services and starts every bound collection empty, so bindings and the
        /// Clear calls in the SelectedComponente setter never meet a null list before OnAppearing
        /// replaces them.
        /// </summary>
        public EnvioTarjetasBrechaViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitTarjetas;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            // This service field is not readonly and is declared further down with the other
            // private fields; FillTiposRegistro and FillComponentes read from it.
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceComposicionBrechaEnt = new SqliteServiceComposicionBrechaEnt();
            _sqliteServiceTexturaBrechaEnt = new SqliteServiceTexturaBrechaEnt();
            _sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            _sqliteServiceAlteracionIntensidadEnt = new SqliteServiceAlteracionIntensidadEnt();
            _sqliteServiceAlteracionEnt = new SqliteServiceAlteracionEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceLitologiaEnt = new SqliteServiceLitologiaEnt();
            _sqliteServiceTarjetaLitologiaBrechaEnt = new SqliteServiceTarjetaLitologiaBrechaEnt();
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
        /// Runs as async void, so nothing awaits it; any exception thrown while loading is caught
        /// below and shown as an alert, and IsBusy is always cleared in finally.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Reloading happens only when Common.Variables.CurrentPage holds another page's
            // marker; because this method writes its own marker, a repeated OnAppearing with the
            // marker unchanged returns here and keeps the user's current selections instead of
            // overwriting them.
            if (Common.Variables.CurrentPage == "EnvioTarjetasBrechaViewModel")
                return;
            else
                Common.Variables.CurrentPage = "EnvioTarjetasBrechaViewModel";

            NavigateTo.ClearPages(page);

            IsBusy = true;
            try
            {
                // A null record means a new entry (option 1); otherwise an existing record is
                // being edited (option 2).
                if (CurrentTarjetaLitologiaBrecha == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                // Setting SelectedProyectos also writes Common.Variables.CurrentProyecto through
                // its setter, so loading this page makes the first project current until an
                // existing record reselects its own project below.
                Proyectos = Common.Variables.Proyectos.ToObservableCollection();
                SelectedProyectos = proyectos.FirstOrDefault();

                // Both branches load the same lists in the same shape; online reads come from the
                // server for the current sede with the "es-PE" culture argument, offline reads
                // come from SQLite through the Fill* helpers.
                if (Common.Variables.OnLine)
                {
                    // Prefixes for entity ids 83 and 62 are fetched by two calls into one list and
                    // then split again by iIdSistemaEntidad: the 83 group becomes TiposRegistro
                    // with no bActivo filter or ordering, while only active 62 entries, sorted by
                    // abbreviation, become Componentes.
                    var prefijos = new List<SistemaPrefijoEnt>();
                    foreach (SistemaPrefijoEnt SistemaPrefijo in await processDataServer.GetAllSistemaPrefijo(
                       Common.Variables.CurrentSede, 83, "es-PE"))
                    {
                        prefijos.Add(SistemaPrefijo);
                    }
                    foreach (SistemaPrefijoEnt SistemaPrefijo in await processDataServer.GetAllSistemaPrefijo(
                       Common.Variables.CurrentSede, 62, "es-PE"))
                    {
                        prefijos.Add(SistemaPrefijo);
                    }

                    TiposRegistro = prefijos
                        .Where(x => x.iIdSistemaEntidad == 83)
                        .ToList()
                        .ToObservableCollection();
                    // aux must be set to the same item before SelectedTiposRegistro, because that
                    // setter navigates away whenever the new value differs from aux; in the other
                    // order the first load would compare against a null aux and open another card
                    // page. If no prefix 2688 exists, both stay null and the setter's null check
                    // stops navigation.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2688).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2688).FirstOrDefault();
                    // Each lookup keeps only entries with bActivo == true and is ordered by
                    // vAbreviatura, so an inactive value stored on an old record will not be found
                    // when preselecting and its selection stays null.
                    var minerales = await processDataServer.GetAllMineral(
                       Common.Variables.CurrentSede, "es-PE");
                    Minerales = minerales.Where(x => x.bActivo == true)
                        .OrderBy(e => e.vAbreviatura)
                        .ToObservableCollection();

                    var alteraciones = await processDataServer.GetAllAlteracion(
                       Common.Variables.CurrentSede, "es-PE");
                    Alteraciones = alteraciones.Where(x => x.bActivo == true)
                        .OrderBy(e => e.vAbreviatura)
                        .ToObservableCollection();
                    var intensidades = await processDataServer.GetAllAlteracionIntensidad(
                       Common.Variables.CurrentSede, "es-PE");

                    Intensidades = intensidades.Where(x => x.bActivo == true)
                        .OrderBy(e => e.vAbreviatura)
                        .ToObservableCollection();

                    Componentes = prefijos.Where(x => x.bActivo == true && x.iIdSistemaEntidad == 62)
                        .OrderBy(e => e.vAbreviatura)
                        .ToObservableCollection();

                    // Textures and compositions go into the private backing lists, not the bound
                    // properties, because they are only shown after the SelectedComponente setter
                    // filters them for one component.
                    var texturasB = await processDataServer.GetAllTexturaBrecha(
                       Common.Variables.CurrentSede, "es-PE");
                    _TexturasBrecha = texturasB.Where(x => x.bActivo == true)
                        .OrderBy(e => e.vAbreviatura)
                        .ToObservableCollection();

                    var ComposBrecha = await processDataServer.GetAllComposicionBrecha(
                       Common.Variables.CurrentSede, "es-PE");

                    _ComposicionesBrecha = ComposBrecha.Where(x => x.bActivo == true)
                        .OrderBy(e => e.vAbreviatura)
                        .ToObservableCollection();

                    // Shows the sample's vMuestra; CurrentTarjeta must already be set, since this
                    // line runs in both branches.
                    VTarjeta = CurrentTarjeta.vMuestra;

                    // Preselection for an existing record. SelectedComponente is set before the
                    // composition and texture lookups because its setter rebuilds
                    // composicionesBrecha and texturasBrecha for that component and clears their
                    // selections; the lookups that follow then search the freshly filtered lists,
                    // so a stored composition belonging to another component is not found.
                    if (CurrentTarjetaLitologiaBrecha != null)
                    {
                        SelectedProyectos = proyectos.Where(x => x.iIdProyecto == CurrentTarjeta.iIdProyecto).
                            FirstOrDefault();
                        SelectedComponente = componentes.Where(x => x.iIdSistemaPrefijo ==
                            CurrentTarjetaLitologiaBrecha.iIdComponente).FirstOrDefault();
                        SelectedComposicionBrecha = composicionesBrecha.Where(x => x.iIdComposicionBrecha ==
                            CurrentTarjetaLitologiaBrecha.iIdComposicionBrecha).FirstOrDefault();
                        SelectedTexturaBrecha = texturasBrecha.Where(x => x.iIdTexturaBrecha ==
                            CurrentTarjetaLitologiaBrecha.iIdTexturaBrecha).FirstOrDefault();
                        SelectedMineral = minerales.Where(x => x.iIdMineral == CurrentTarjetaLitologiaBrecha.iIdMineral)
                            .FirstOrDefault();
                        SelectedAlteracion = alteraciones.Where(x => x.iIdAlteracion ==
                            CurrentTarjetaLitologiaBrecha.iIdAlteracion).FirstOrDefault();
                        SelectedIntensidad = intensidades.Where(x =>
                            x.iIdAlteracionIntensidad == CurrentTarjetaLitologiaBrecha.iIdAlteracionIntensidad)
                            .FirstOrDefault();

                        // Each *Text string is set from the matched item's vDescripcion; the
                        // component text is set unconditionally, the others only when a match was
                        // found.
                        ComponenteText = SelectedComponente.vDescripcion;

                        // When nothing matched, ComposicionBrechaText and TexturaBrechaText keep
                        // the empty string that the SelectedComponente setter just wrote, and the
                        // other texts keep whatever value they held before.
                        if (SelectedComposicionBrecha != null)
                        {
                            if (SelectedComposicionBrecha.iIdComposicionBrecha != null)
                                ComposicionBrechaText = SelectedComposicionBrecha.vDescripcion;
                        }

                        if (SelectedTexturaBrecha != null)
                        {
                            if (SelectedTexturaBrecha.iIdTexturaBrecha != null)
                                TexturaBrechaText = SelectedTexturaBrecha.vDescripcion;
                        }

                        if (SelectedMineral != null)
                        {
                            if (SelectedMineral.iIdMineral != null)
                                MineralText = SelectedMineral.vDescripcion;
                        }

                        if (SelectedAlteracion != null)
                        {
                            if (SelectedAlteracion.iIdAlteracion != null)
                                AlteracionText = SelectedAlteracion.vDescripcion;
                        }

                        if (SelectedIntensidad != null)
                        {
                            if (SelectedIntensidad.iIdAlteracionIntensidad != null)
                                IntensidadText = SelectedIntensidad.vDescripcion;
                        }
                    }
                }
                else
                {
                    // Offline load reads the same lists from SQLite. The componentes, texturas and
                    // composiciones are all filled before the preselection block below sets
                    // SelectedComponente, which its filtering relies on.
                    await FillTiposRegistro();
                    // Same ordering as the online branch: aux first, so that assigning the default
                    // type does not trigger navigation.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2688).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2688).FirstOrDefault();
                    await FillMinerales();
                    await FillAlteraciones();
                    await FillIntensidades();
                    await FillComponentes();
                    await FillTexturasBrecha();
                    await FillComposicionesBrecha();

                    VTarjeta = CurrentTarjeta.vMuestra;

                    // Same preselection sequence as the online branch, with the component set
                    // first so the dependent lists are already filtered when the composition and
                    // texture lookups run.
                    if (CurrentTarjetaLitologiaBrecha != null)
                    {
                        SelectedProyectos = proyectos.Where(x => x.iIdProyecto == CurrentTarjeta.iIdProyecto).
                            FirstOrDefault();
                        SelectedComponente = componentes.Where(x => x.iIdSistemaPrefijo ==
                            CurrentTarjetaLitologiaBrecha.iIdComponente).FirstOrDefault();
                        SelectedComposicionBrecha = composicionesBrecha.Where(x => x.iIdComposicionBrecha ==
                            CurrentTarjetaLitologiaBrecha.iIdComposicionBrecha).FirstOrDefault();
                        SelectedTexturaBrecha = texturasBrecha.Where(x => x.iIdTexturaBrecha ==
                            CurrentTarjetaLitologiaBrecha.iIdTexturaBrecha).FirstOrDefault();
                        SelectedMineral = minerales.Where(x => x.iIdMineral == CurrentTarjetaLitologiaBrecha.iIdMineral)
                            .FirstOrDefault();
                        SelectedAlteracion = alteraciones.Where(x => x.iIdAlteracion ==
                            CurrentTarjetaLitologiaBrecha.iIdAlteracion).FirstOrDefault();
                        SelectedIntensidad = intensidades.Where(x => x.iIdAlteracionIntensidad ==
                            CurrentTarjetaLitologiaBrecha.iIdAlteracionIntensidad).FirstOrDefault();

                        ComponenteText = SelectedComponente.vDescripcion;

                        if (SelectedComposicionBrecha != null)
                        {
                            if (SelectedComposicionBrecha.iIdComposicionBrecha != null)
                                ComposicionBrechaText = SelectedComposicionBrecha.vDescripcion;
                        }

                        if (SelectedTexturaBrecha != null)
                        {
                            if (SelectedTexturaBrecha.iIdTexturaBrecha != null)
                                TexturaBrechaText = SelectedTexturaBrecha.vDescripcion;
                        }

                        if (SelectedMineral != null)
                        {
                            if (SelectedMineral.iIdMineral != null)
                                MineralText = SelectedMineral.vDescripcion;
                        }

                        if (SelectedAlteracion != null)
                        {
                            if (SelectedAlteracion.iIdAlteracion != null)
                                AlteracionText = SelectedAlteracion.vDescripcion;
                        }

                        if (SelectedIntensidad != null)
                        {
                            if (SelectedIntensidad.iIdAlteracionIntensidad != null)
                                IntensidadText = SelectedIntensidad.vDescripcion;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading is shown with the exception message; partially loaded
                // lists remain as they were when the exception occurred.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns false when a save is already running, when validation fails, or when an
        /// exception is caught. Otherwise the record is sent or stored, a message is shown, the
        /// page is popped and true is returned; in online mode that also holds after the server
        /// reports failure and an error alert is shown.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (EnEjecucion)
                return false;

            try
            {
                EnEjecucion = true;
                // The busy popup is cleared before every alert, both here and inside
                // ValidateBrecha, so it does not stay over the dialog; finally clears it again on
                // every exit.
                IsBusyPopUp = true;

                // ValidateBrecha shows its own alert for each rule it rejects, so a false result
                // here needs no further message.
                var ok = await ValidateBrecha();
                if (ok)
                {
                    TarjetaLitologiaBrechaEnt tarjetaBrecha = new TarjetaLitologiaBrechaEnt();
                    if (Common.Variables.OnLine)
                    {
                        // Constructed with a null page and used only for ServiceSendDataTarjeta.
                        var syn = new SynchronizationViewModel(null);
                        EnviarTarjetasEnt nSend = new EnviarTarjetasEnt();
                        MuestraEnt nTarjeta = new MuestraEnt();

                        // The online save sends a whole bundle for the sample: the sede, the
                        // sample with Status true and SendTask -2, the first server record of each
                        // single card section, and the full list of breccia records for the
                        // sample.
                        nSend.Sede = Common.Variables.CurrentSede;
                        nTarjeta = CurrentTarjeta;
                        nTarjeta.Status = true;
                        nTarjeta.SendTask = -2;
                        nSend.Tarjeta = nTarjeta;
                        var tarjetaAlteraciones = await processDataServer.GetAllTarjetaAlteracion(
                           Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                        var tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(
                           Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                        var tarjetaLitologiaBrechas = await processDataServer.GetAllTarjetaLitologiaBrecha(
                           Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                        var tarjetaMineralogias = await processDataServer.GetAllTarjetaMineralogia(
                           Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                        var tarjetaEstructuras = await processDataServer.GetAllTarjetaEstructura(
                           Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                        var descriptorTasks = await processDataServer.GetAllTarjetaHorizonteDescriptor(
                         Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");

                        nSend.TarjetaLitologia = tarjetaLitologias.FirstOrDefault();
                        nSend.TarjetaAlteracion = tarjetaAlteraciones.FirstOrDefault();
                        nSend.TarjetaMineralogia = tarjetaMineralogias.FirstOrDefault();
                        nSend.TarjetaEstructura = tarjetaEstructuras.FirstOrDefault();
                        // The breccia section is the complete server list, not one record, so the
                        // bundle carries every breccia of the sample: a new record is appended,
                        // and an edited one replaces its stored copy.
                        nSend.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
                        nSend.TarjetaDescriptor = descriptorTasks.FirstOrDefault();

                        // New record: a fresh Guid, the current user and date as creator, and null
                        // modification fields.
                        if (CurrentTarjetaLitologiaBrecha == null)
                        {
                            tarjetaBrecha = FillTarjetaBrecha(Guid.NewGuid(),
                                                              Common.Variables.CurrentUsuario.vUsuario,
                                                              new Common.General().GetCurrentDate(), null, null);

                            nSend.TarjetaLitologiaBrecha.Add(tarjetaBrecha);

                            CurrentTarjetaLitologiaBrecha = tarjetaBrecha;
                        }
                        else
                        {
                            // Existing record: keeps its id and original creator and creation
                            // date, and stamps the current user and date as modifier. The record
                            // must carry a non-null iIdTarjetaLitologiaBrecha for .Value to
                            // succeed.
                            tarjetaBrecha = FillTarjetaBrecha(
                                CurrentTarjetaLitologiaBrecha.iIdTarjetaLitologiaBrecha.Value,
                                CurrentTarjetaLitologiaBrecha.vUsuarioCreacion,
                                CurrentTarjetaLitologiaBrecha.dFechaCreacion,
                                Common.Variables.CurrentUsuario.vUsuario,
                                new Common.General().GetCurrentDate());

                            // The first server entry whose id matches is removed and the rebuilt
                            // record is appended, so after an edit it sits at the end of the list;
                            // the loop stops after that first match.
                            for (int i = 0; i < nSend.TarjetaLitologiaBrecha.Count; i++)
                            {
                                if (nSend.TarjetaLitologiaBrecha[i].iIdTarjetaLitologiaBrecha ==
                                    tarjetaBrecha.iIdTarjetaLitologiaBrecha)
                                {
                                    nSend.TarjetaLitologiaBrecha.RemoveAt(i);
                                    nSend.TarjetaLitologiaBrecha.Add(tarjetaBrecha);
                                    break;
                                }
                            }

                            // Keeping the rebuilt record means another save on this instance is
                            // treated as an edit of the same id.
                            CurrentTarjetaLitologiaBrecha = tarjetaBrecha;
                        }

                        // ServiceSendDataTarjeta reports success as a bool; either result shows
                        // one alert, and the page is popped afterwards in both cases.
                        if (await syn.ServiceSendDataTarjeta(nSend))
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk,
                                Idiomas.TitTarjeta, Idiomas.TitBrecha), Idiomas.MsgOk);
                        }
                        else
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                        }

                        await page.Navigation.PopAsync();
                        return true;
                    }
                    else
                    {
                        // Offline save writes the record to SQLite: Insert for a new one with a
                        // fresh Guid, Update for an existing one with the same creator, modifier
                        // and date rules as the online path.
                        if (CurrentTarjetaLitologiaBrecha == null)
                        {
                            tarjetaBrecha = FillTarjetaBrecha(Guid.NewGuid(),
                                                              Common.Variables.CurrentUsuario.vUsuario,
                                                              new Common.General().GetCurrentDate(), null, null);

                            await _sqliteServiceTarjetaLitologiaBrechaEnt.Insert(tarjetaBrecha);
                            CurrentTarjetaLitologiaBrecha = tarjetaBrecha;
                        }
                        else
                        {
                            tarjetaBrecha = FillTarjetaBrecha(
                                CurrentTarjetaLitologiaBrecha.iIdTarjetaLitologiaBrecha.Value,
                                CurrentTarjetaLitologiaBrecha.vUsuarioCreacion,
                                CurrentTarjetaLitologiaBrecha.dFechaCreacion,
                                Common.Variables.CurrentUsuario.vUsuario,
                                new Common.General().GetCurrentDate());

                            await _sqliteServiceTarjetaLitologiaBrechaEnt.Update(tarjetaBrecha);
                            CurrentTarjetaLitologiaBrecha = tarjetaBrecha;
                        }

                        // After the breccia write, UpdateExportado is called for the owning
                        // sample; iIdMuestra must be non-null here.
                        await _sqliteServiceMuestraEnt.UpdateExportado(
                            CurrentTarjeta.iIdMuestra.Value);

                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk,
                            Idiomas.TitTarjeta, Idiomas.TitBrecha), Idiomas.MsgOk);
                        await page.Navigation.PopAsync();
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from validation, server calls or SQLite end here: the message is
                // shown and false is returned without popping the page.
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early returns, so the popup is hidden and the
                // re-entry guard is released even after a failure.
                IsBusyPopUp = false;
                EnEjecucion = false;
            }
        }

        /// <summary>
        /// Builds a record from the current selections. Composition and intensity may be null
        /// (null-conditional and conditional reads), while component, texture, mineral and
        /// alteration are read directly and so must be set; ValidateBrecha checks all four before
        /// either caller gets here. Every build sets fVersion 1, bExportado false and bActivo true,
        /// for inserts and updates alike. Example: editing a record created by another user keeps
        /// that user and date in the creation fields and puts the current user and date in the
        /// modification fields.
        /// </summary>
        private TarjetaLitologiaBrechaEnt FillTarjetaBrecha(Guid id, string usuarioCreacion, DateTime fechaCreacion,
            string usuarioModif, DateTime? fechaModif)
        {
            var cBrecha = SelectedComposicionBrecha;
            var tBrecha = SelectedTexturaBrecha;
            var alteracion = SelectedAlteracion;
            var intensidad = SelectedIntensidad;
            var mineral = SelectedMineral;
            var componente = selectedComponente;

            TarjetaLitologiaBrechaEnt tarjetaNoResistenciaBrecha = new TarjetaLitologiaBrechaEnt
            {
                iIdTarjetaLitologiaBrecha = id,
                iIdMuestra = CurrentTarjeta.iIdMuestra,
                iIdComponente = componente.iIdSistemaPrefijo,
                iIdComposicionBrecha = cBrecha?.iIdComposicionBrecha,
                iIdTexturaBrecha = tBrecha.iIdTexturaBrecha,
                iIdMineral = mineral.iIdMineral,
                iIdAlteracion = alteracion.iIdAlteracion,
                iIdAlteracionIntensidad = SelectedIntensidad != null ? SelectedIntensidad.iIdAlteracionIntensidad : null,
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
            return tarjetaNoResistenciaBrecha;
        }

        /// <summary>
        /// Does nothing unless a record is loaded and the user confirms. Online, the deletion is
        /// expressed by sending the sample's bundle with this record left out of the breccia list;
        /// offline, the record is removed from SQLite. The page is popped on success, an alert is
        /// shown if the send fails, and exceptions are shown as alerts.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentTarjetaLitologiaBrecha != null)
                {
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion,
                        string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitBrecha), Idiomas.MsgSi,
                        Idiomas.MsgNo))
                    {
                        if (Common.Variables.OnLine)
                        {
                            // The server's current breccia list for the sample becomes the list
                            // that is sent back without the record being deleted.
                            var lstDelete = await processDataServer.GetAllTarjetaLitologiaBrecha(
                             Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");

                            // Every remaining record is marked bExportado = false before the list
                            // is sent back.
                            lstDelete.ForEach(x => x.bExportado = false);
                            // The record is matched by iIdTarjetaLitologiaBrecha and removed from
                            // the list, so the bundle below carries all other breccia records of
                            // the sample.
                            var remove = lstDelete.Where(x => x.iIdTarjetaLitologiaBrecha ==
                            CurrentTarjetaLitologiaBrecha.iIdTarjetaLitologiaBrecha)
                                                     .FirstOrDefault();
                            lstDelete.Remove(remove);

                            var syn = new SynchronizationViewModel(null);
                            // The rest of the bundle is built as in the online save: the sample
                            // with Status true and SendTask -2 and the first record of each other
                            // card section.
                            EnviarTarjetasEnt sendEnviar = new EnviarTarjetasEnt();
                            MuestraEnt tarjeta = new MuestraEnt();

                            sendEnviar.Sede = Common.Variables.CurrentSede;
                            tarjeta = CurrentTarjeta;
                            tarjeta.Status = true;
                            tarjeta.SendTask = -2;
                            sendEnviar.Tarjeta = tarjeta;
                            var tarjetaAlteraciones = await processDataServer.GetAllTarjetaAlteracion(
                           Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(
                           Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            // The breccia section uses the trimmed list from above rather than a
                            // fresh fetch; that omission is what carries the deletion to the
                            // server.
                            var tarjetaLitologiaBrechas = lstDelete;
                            var tarjetaMineralogias = await processDataServer.GetAllTarjetaMineralogia(
                           Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaEstructuras = await processDataServer.GetAllTarjetaEstructura(
                           Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var descriptorTasks = await processDataServer.GetAllTarjetaHorizonteDescriptor(
                         Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            sendEnviar.TarjetaLitologia = tarjetaLitologias.FirstOrDefault();
                            sendEnviar.TarjetaAlteracion = tarjetaAlteraciones.FirstOrDefault();
                            sendEnviar.TarjetaMineralogia = tarjetaMineralogias.FirstOrDefault();
                            sendEnviar.TarjetaEstructura = tarjetaEstructuras.FirstOrDefault();
                            sendEnviar.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
                            sendEnviar.TarjetaDescriptor = descriptorTasks.FirstOrDefault();

                            if (await syn.ServiceSendDataTarjeta(sendEnviar))
                            {
                                await page.Navigation.PopAsync();
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro,
                                    Idiomas.MsgOk);
                            }
                        }
                        else
                        {
                            await _sqliteServiceTarjetaLitologiaBrechaEnt.Remove(CurrentTarjetaLitologiaBrecha);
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
        /// Checks run in a fixed order and the first failure shows its message and returns false.
        /// The sample must already have a litologia card; its litologia must be found and its
        /// abbreviation, upper-cased, must contain "BX" (so "bx-a" passes and "AND" fails). A
        /// component is required and, for a new record only, must not already be used by another
        /// breccia of the sample. Texture, mineral, alteration and intensity are required;
        /// composition is not checked. Any exception returns false with no alert.
        /// </summary>
        private async Task<bool> ValidateBrecha()
        {
            try
            {
                // The online block returns on every path, so the SQLite checks below run only
                // offline; both apply the same rules in the same order.
                if (Common.Variables.OnLine)
                {
                    var tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(
                   Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                    // Only the first litologia card returned for the sample is checked.
                    var tarjetalLitologia = tarjetaLitologias.FirstOrDefault();

                    if (tarjetalLitologia != null)
                    {
                        var litologias = await processDataServer.GetAllLitologia(Common.Variables.CurrentSede,
                            "es-PE");
                        var litologia = litologias.Where(x => x.iIdLitologia == tarjetalLitologia.iIdLitologia)
                            .FirstOrDefault();

                        if (litologia != null)
                        {
                            // ToUpper then Contains makes the match case-insensitive and allows
                            // "BX" anywhere in the abbreviation; a null abbreviation throws and
                            // ends in the catch, returning false without an alert.
                            if (!litologia.vAbreviatura.ToUpper().Contains("BX"))
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaTipoLitBrecha,
                                    Idiomas.MsgOk);
                                return false;
                            }
                        }
                        else
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaTipoLitBrecha,
                                    Idiomas.MsgOk);
                            return false;
                        }
                    }
                    else
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaBrechaConLitologia,
                                    Idiomas.MsgOk);
                        return false;
                    }

                    // The component is checked before the duplicate scan because that scan reads
                    // SelectedComponente.iIdSistemaPrefijo.
                    if (SelectedComponente == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelComponente, Idiomas.MsgOk);
                        return false;
                    }

                    // The duplicate scan runs only for new records, so an edit that keeps its own
                    // component is not rejected for matching itself. Example: if a stored breccia
                    // has iIdComponente 7 and the user picks component 7 for a new record, the
                    // message names that component and validation stops.
                    if (CurrentTarjetaLitologiaBrecha == null)
                    {
                        var tarjetalogiaBrechasEx = await processDataServer.GetAllTarjetaLitologiaBrecha(
                        Common.Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");

                        foreach (TarjetaLitologiaBrechaEnt r in tarjetalogiaBrechasEx)
                        {
                            if (r.iIdComponente == SelectedComponente.iIdSistemaPrefijo)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                    string.Format(Idiomas.ValNoDuplicarComponenteBrecha,
                                    SelectedComponente.vDescripcion), Idiomas.MsgOk);
                                return false;
                            }
                        }
                    }

                    if (SelectedTexturaBrecha == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTexturaBrecha,
                            Idiomas.MsgOk);
                        return false;
                    }

                    if (SelectedMineral == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelMineral,
                            Idiomas.MsgOk);
                        return false;
                    }

                    if (SelectedAlteracion == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelAlteracion,
                                                Idiomas.MsgOk);
                        return false;
                    }

                    if (SelectedIntensidad == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelIntensidad,
                                                Idiomas.MsgOk);
                        return false;
                    }
                    return true;
                }

                // Offline, the sample's litologia card is read from SQLite by iIdMuestra, which
                // must be non-null for .Value.
                var tarjetaLitologia = await new SqliteServiceTarjetaLitologiaEnt().GetByMuestra(
                    CurrentTarjeta.iIdMuestra.Value);

                if (tarjetaLitologia != null)
                {
                    // The litologia is looked up with a LitologiaEnt that carries only
                    // iIdLitologia.
                    var litologia = await _sqliteServiceLitologiaEnt.Get(new LitologiaEnt
                    {
                        iIdLitologia = tarjetaLitologia.iIdLitologia
                    });

                    if (litologia != null)
                    {
                        if (!litologia.vAbreviatura.ToUpper().Contains("BX"))
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaTipoLitBrecha,
                                Idiomas.MsgOk);
                            return false;
                        }
                    }
                    else
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaTipoLitBrecha,
                                Idiomas.MsgOk);
                        return false;
                    }
                }
                else
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaBrechaConLitologia,
                                Idiomas.MsgOk);
                    return false;
                }

                if (SelectedComponente == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelComponente, Idiomas.MsgOk);
                    return false;
                }

                // Same new-records-only duplicate check, this time against the breccia records
                // stored locally for the sample.
                if (CurrentTarjetaLitologiaBrecha == null)
                {
                    var listTarjetalalogiaBrechas = await _sqliteServiceTarjetaLitologiaBrechaEnt.
                        GetByTarjeta(CurrentTarjeta.iIdMuestra.Value);
                    foreach (TarjetaLitologiaBrechaEnt r in listTarjetalalogiaBrechas)
                    {
                        if (r.iIdComponente == SelectedComponente.iIdSistemaPrefijo)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                string.Format(Idiomas.ValNoDuplicarComponenteBrecha,
                                SelectedComponente.vDescripcion), Idiomas.MsgOk);
                            return false;
                        }
                    }
                }

                if (SelectedTexturaBrecha == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTexturaBrecha,
                        Idiomas.MsgOk);
                    return false;
                }

                if (SelectedMineral == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelMineral,
                        Idiomas.MsgOk);
                    return false;
                }

                if (SelectedAlteracion == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelAlteracion,
                                            Idiomas.MsgOk);
                    return false;
                }

                if (SelectedIntensidad == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelIntensidad,
                                            Idiomas.MsgOk);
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
        /// Offline counterpart of the entity-83 list: all SQLite prefixes filtered to entity 83,
        /// with no bActivo filter and no ordering, as in the online branch.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var getTiposRegistro = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            getTiposRegistro = getTiposRegistro.Where(x => x.iIdSistemaEntidad == 83)
                .ToList();
            TiposRegistro = getTiposRegistro.ToObservableCollection();
        }

        /// <summary>
        /// Fills only the backing list; the bound ComposicionesBrecha is rebuilt from it when a
        /// component is selected.
        /// </summary>
        private async Task FillComposicionesBrecha()
        {
            var getComposBrecha = await _sqliteServiceComposicionBrechaEnt.GetAll();

            _ComposicionesBrecha = getComposBrecha.Where(x => x.bActivo == true)
                .OrderBy(e => e.vAbreviatura)
                .ToObservableCollection();
        }
        /// <summary>
        /// Fills only the backing list; TexturasBrecha is derived from it per component in the
        /// SelectedComponente setter.
        /// </summary>
        private async Task FillTexturasBrecha()
        {
            var getTexturasB = await _sqliteServiceTexturaBrechaEnt.GetAll();

            _TexturasBrecha = getTexturasB.Where(x => x.bActivo == true)
                .OrderBy(e => e.vAbreviatura)
                .ToObservableCollection();
        }

        /// <summary>
        /// Only active entity-62 prefixes, ordered by abbreviation, become selectable components.
        /// </summary>
        private async Task FillComponentes()
        {
            var getComponentes = await _sqliteServiceSistemaPrefijoEnt.GetAll();

            Componentes = getComponentes.Where(x => x.bActivo == true && x.iIdSistemaEntidad == 62)
                .OrderBy(e => e.vAbreviatura)
                .ToObservableCollection();
        }

        /// <summary>
        /// Active intensities ordered by abbreviation; intensity is required by ValidateBrecha.
        /// </summary>
        private async Task FillIntensidades()
        {
            var intensidades = await _sqliteServiceAlteracionIntensidadEnt.GetAll();

            Intensidades = intensidades.Where(x => x.bActivo == true)
                .OrderBy(e => e.vAbreviatura)
                .ToObservableCollection();
        }

        /// <summary>
        /// Active alterations ordered by abbreviation.
        /// </summary>
        private async Task FillAlteraciones()
        {
            var alteraciones = await _sqliteServiceAlteracionEnt.GetAll();

            Alteraciones = alteraciones.Where(x => x.bActivo == true)
                .OrderBy(e => e.vAbreviatura)
                .ToObservableCollection();
        }

        /// <summary>
        /// Active minerals ordered by abbreviation.
        /// </summary>
        private async Task FillMinerales()
        {
            var minerales = await _sqliteServiceMineralEnt.GetAll();

            Minerales = minerales.Where(x => x.bActivo == true)
                .OrderBy(e => e.vAbreviatura)
                .ToObservableCollection();
        }
        #region Commands
        /// <summary>
        /// Each command is created on first access and cached in its backing field. Finish pushes
        /// the card search page onto the navigation stack instead of popping this one.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ??
           (_finishCommand = new Command(async () =>
           {
               await page.Navigation.PushAsync(new ListSearchTarjetasPage());
           }));

        /// <summary>
        /// The bool from SaveCommandExecute is discarded here; alerts and navigation happen inside
        /// the method.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () =>
            await SaveCommandExecute()));

        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async ()
            => await DeleteCommandExecute()));
        #endregion

        #region Properties
        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get { return proyectos; }
            set
            {
                SetProperty(ref proyectos, value);
            }
        }

        /// <summary>
        /// A non-null value also becomes Common.Variables.CurrentProyecto; setting null leaves the
        /// global project unchanged.
        /// </summary>
        public new ProyectoEnt SelectedProyectos
        {
            get { return selectedProyectos; }
            set
            {
                SetProperty(ref selectedProyectos, value);

                if (SelectedProyectos != null)
                    Common.Variables.CurrentProyecto = SelectedProyectos;
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> Componentes
        {
            get { return componentes; }
            set
            {
                SetProperty(ref componentes, value);
            }
        }

        /// <summary>
        /// Cascade setter. After storing the value, a non-null component (with Componentes loaded)
        /// rebuilds the composition and texture lists from the backing lists, keeping entries whose
        /// iIdComponente equals the component's iIdSistemaPrefijo, then clears both dependent
        /// selections and their texts. Setting null leaves the dependent lists and selections as
        /// they were.
        /// </summary>
        public new SistemaPrefijoEnt SelectedComponente
        {
            get { return selectedComponente; }
            set
            {
                SetProperty(ref selectedComponente, value);

                if (Componentes != null)
                {
                    var sCompo = selectedComponente;

                    if (sCompo != null)
                    {
                        var fCompo = _ComposicionesBrecha.Where(x => x.iIdComponente == sCompo.iIdSistemaPrefijo).ToList();
                        // Clear empties the collection instance that may still be bound before the
                        // property is pointed at the new filtered collection; this requires
                        // ComposicionesBrecha and TexturasBrecha to be non-null, which the
                        // constructor ensures.
                        ComposicionesBrecha.Clear();
                        ComposicionesBrecha = fCompo.ToObservableCollection();

                        var fTexturas = _TexturasBrecha.Where(x => x.iIdComponente == sCompo.iIdSistemaPrefijo).ToList();
                        TexturasBrecha.Clear();
                        TexturasBrecha = fTexturas.ToObservableCollection();

                        // Resetting here stops a composition or texture chosen under another
                        // component from surviving the change; OnAppearing relies on this by
                        // setting the component before preselecting those two values.
                        SelectedComposicionBrecha = null;
                        ComposicionBrechaText = string.Empty;

                        SelectedTexturaBrecha = null;
                        TexturaBrechaText = string.Empty;
                    }
                }
            }
        }

        public ObservableCollection<ComposicionBrechaEnt> ComposicionesBrecha
        {
            get { return composicionesBrecha; }
            set
            {
                SetProperty(ref composicionesBrecha, value);
            }
        }

        public new ComposicionBrechaEnt SelectedComposicionBrecha
        {
            get { return selectedComposicionBrecha; }
            set
            {
                SetProperty(ref selectedComposicionBrecha, value);
            }
        }

        public ObservableCollection<TexturaBrechaEnt> TexturasBrecha
        {
            get { return texturasBrecha; }
            set
            {
                SetProperty(ref texturasBrecha, value);
            }
        }

        public new TexturaBrechaEnt SelectedTexturaBrecha
        {
            get { return selectedTexturaBrecha; }
            set
            {
                SetProperty(ref selectedTexturaBrecha, value);
            }
        }

        public ObservableCollection<MineralEnt> Minerales
        {
            get { return minerales; }
            set
            {
                SetProperty(ref minerales, value);
            }
        }

        public new MineralEnt SelectedMineral
        {
            get { return selectedMineral; }
            set
            {
                SetProperty(ref selectedMineral, value);
            }
        }

        public ObservableCollection<AlteracionIntensidadEnt> Intensidades
        {
            get { return intensidades; }
            set
            {
                SetProperty(ref intensidades, value);
            }
        }

        public new AlteracionIntensidadEnt SelectedIntensidad
        {
            get { return selectedIntensidad; }
            set
            {
                SetProperty(ref selectedIntensidad, value);
            }
        }

        public ObservableCollection<AlteracionEnt> Alteraciones
        {
            get { return alteraciones; }
            set
            {
                SetProperty(ref alteraciones, value);
            }
        }

        public new AlteracionEnt SelectedAlteracion
        {
            get { return selectedAlteracion; }
            set
            {
                SetProperty(ref selectedAlteracion, value);
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set
            {
                SetProperty(ref tiposRegistro, value);
            }
        }

        /// <summary>
        /// Choosing a registration type other than the default held in aux opens another card page
        /// for the same sample through NavigateTo.ToTarjetaPage; assigning the default itself, or
        /// null, stays on this page.
        /// </summary>
        public new SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null)
                    NavigateTo.ToTarjetaPage(page, SelectedTiposRegistro, CurrentTarjeta);
            }
        }

        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        /// <summary>
        /// The default registration type captured on load (prefix 2688, or null if absent), used
        /// only as the comparison value in the SelectedTiposRegistro setter.
        /// </summary>
        private SistemaPrefijoEnt aux;
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;

        private string vTarjeta = string.Empty;
        /// <summary>
        /// Shows the sample identifier, set from CurrentTarjeta.vMuestra on load.
        /// </summary>
        public string VTarjeta
        {
            get { return vTarjeta; }
            set
            {
                SetProperty(ref vTarjeta, value);
            }
        }

        private ObservableCollection<ProyectoEnt> proyectos;
        private ProyectoEnt selectedProyectos;

        private ObservableCollection<SistemaPrefijoEnt> componentes;
        private SistemaPrefijoEnt selectedComponente;
        /// <summary>
        /// The *Text backing fields are public; assigning the field directly bypasses SetProperty
        /// and raises no change notification, so bound labels update only through the properties.
        /// </summary>
        public string componenteText = string.Empty;
        public string ComponenteText
        {
            get { return componenteText; }
            set
            {
                SetProperty(ref componenteText, value);
            }
        }

        private ObservableCollection<ComposicionBrechaEnt> composicionesBrecha;
        private ComposicionBrechaEnt selectedComposicionBrecha;
        public string composicionBrechaText = string.Empty;
        public string ComposicionBrechaText
        {
            get { return composicionBrechaText; }
            set
            {
                SetProperty(ref composicionBrechaText, value);
            }
        }

        private ObservableCollection<TexturaBrechaEnt> texturasBrecha;
        private TexturaBrechaEnt selectedTexturaBrecha;
        public string texturaBrechaText = string.Empty;
        public string TexturaBrechaText
        {
            get { return texturaBrechaText; }
            set
            {
                SetProperty(ref texturaBrechaText, value);
            }
        }

        private ObservableCollection<MineralEnt> minerales;
        private MineralEnt selectedMineral;
        public string mineralText = string.Empty;
        public string MineralText
        {
            get { return mineralText; }
            set
            {
                SetProperty(ref mineralText, value);
            }
        }

        private ObservableCollection<AlteracionEnt> alteraciones;
        private AlteracionEnt selectedAlteracion;
        public string alteracionText = string.Empty;
        public string AlteracionText
        {
            get { return alteracionText; }
            set
            {
                SetProperty(ref alteracionText, value);
            }
        }

        private ObservableCollection<AlteracionIntensidadEnt> intensidades;
        private AlteracionIntensidadEnt selectedIntensidad;
        public string intensidadText = string.Empty;
        public string IntensidadText
        {
            get { return intensidadText; }
            set
            {
                SetProperty(ref intensidadText, value);
            }
        }

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;

        #endregion

        #region Text
        /// <summary>
        /// Labels read from Idiomas. The "(*)" suffix appears on component, texture, mineral,
        /// alteration and intensity, exactly the selections ValidateBrecha requires, while
        /// composition has none and is optional when saving.
        /// </summary>
        public string TitNroTarjeta => $"{Idiomas.TitNroTarjeta}: ";
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitComponente => $"{Idiomas.TitComponente} (*)";
        public string TitSelComponente => $"{Idiomas.TitSelComponente}";
        public string TitComposicionBrecha => $"{Idiomas.TitComposicionBrecha}";
        public string TitSelComposicionBrecha => $"{Idiomas.TitSelComposicionBrecha}";

        public string TitTexturaBrecha => $"{Idiomas.TitTexturaBrecha} (*)";
        public string TitSelTexturaBrecha => $"{Idiomas.TitSelTexturaBrecha}";

        public string TitMineral => $"{Idiomas.TitMineral} (*)";
        public string TitSelMineral => $"{Idiomas.TitSelMineral}";

        public string TitAlteracion => $"{Idiomas.TitAlteracion} (*)";
        public string TitSelAlteracion => $"{Idiomas.TitSelAlteracion}";

        public string TitIntensidad => $"{Idiomas.TitIntensidad} (*)";
        public string TitSelIntensidad => $"{Idiomas.TitSelIntensidad}";
        #endregion
    }
}
