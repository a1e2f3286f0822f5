/*
 * Backs a Xamarin.Forms screen that edits the TarjetaAlteracionEnt record tied to one sample card,
 * CurrentTarjeta. OnAppearing loads that record and every pick list, from the server through
 * ProcessAllDataServer when Variables.OnLine is true or from local SQLite services otherwise, then
 * preselects the stored choices and fills the description labels. SaveCommandExecute checks the
 * first slot of each group and builds a fresh record with FillCanalAlteracion. It then either
 * sends the card with all its sections through SynchronizationViewModel or inserts or updates the
 * local row. DeleteCommandExecute splits the same way between online and local, and onOptionsMenu
 * tells the page whether a record exists.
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

namespace DrameVia.ViewModels
{
    /// <summary>
    /// The caller must set CurrentTarjeta before the page appears, because loading, saving and
    /// deleting all read its iIdMuestra. Each pick group has three slots. OnAppearing matches slot
    /// 1 against the plain list (Alteraciones, Intensidades, Estilos, Minerales) and slots 2 and 3
    /// against the matching Aux list, which adds a placeholder entry with no id.
    /// </summary>
    public class EnvioTarjetasAlteracionViewModel : BaseViewModel
    {
        #region Properties

        /// <summary>
        /// The sample card being described. Its iIdMuestra keys the record on the server and in
        /// SQLite, its vMuestra becomes VTarjeta, and its iIdProyecto picks the project when a
        /// stored record is loaded.
        /// </summary>
        public MuestraEnt CurrentTarjeta { get; set; }
        /// <summary>
        /// Null means the card has no alteration record yet. In that case OnAppearing raises
        /// onOptionsMenu with 1 and a save creates a new id instead of updating. Each save replaces
        /// it with the record just built, so later saves keep the same iIdTarjetaAlteracion and
        /// creation data.
        /// </summary>
        public TarjetaAlteracionEnt CurrentTarjetaAlteracion { get; set; }

        /// <summary>
        /// Guards against overlapping saves. While one SaveCommandExecute runs, another call
        /// returns false at once. The finally block clears it on every exit.
        /// </summary>
        private bool EnEjecucion;
        /// <summary>
        /// Server gateway used only in the Variables.OnLine branches. Every call passes
        /// Variables.CurrentSede and the culture string "es-PE".
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Local SQLite services, one per table, used by the offline branches of loading, saving
        /// and deleting.
        /// </summary>
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceAlteracionEnt _sqliteServiceAlteracionEnt;
        private SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        private SqliteServiceAlteracionIntensidadEnt _sqliteServiceAlteracionIntensidadEnt;
        private SqliteServiceAlteracionEstiloEnt _sqliteServiceAlteracionEstiloEnt;
        private SqliteServiceTarjetaAlteracionEnt _sqliteServiceTarjetaAlteracionEnt;

        private string observacion = string.Empty;
        /// <summary>
        /// Raw susceptibility text as typed. It starts empty rather than null because
        /// ValidateTarjetaAlteracion and FillCanalAlteracion call Trim on it; blank text is saved
        /// as 0.
        /// </summary>
        private string susceptibi = string.Empty;
        private string vTarjeta = string.Empty;
        /// <summary>
        /// Backing fields for Alteracion1Text and the other description labels. They are public, so
        /// writing them directly skips the change notification that the matching properties raise
        /// through SetProperty.
        /// </summary>
        public string alteracion1Text = string.Empty;
        public string alteracion2Text = string.Empty;
        public string alteracion3Text = string.Empty;
        public string intensidad1Text = string.Empty;
        public string intensidad2Text = string.Empty;
        public string intensidad3Text = string.Empty;
        public string estilo1Text = string.Empty;
        public string estilo2Text = string.Empty;
        public string estilo3Text = string.Empty;
        public string mineral1Text = string.Empty;
        public string mineral2Text = string.Empty;
        public string mineral3Text = string.Empty;
        public string magneticoText = string.Empty;
        public string susceptibleText = string.Empty;
        public string densidadText = string.Empty;
        /// <summary>
        /// Holds the record-type entry whose iIdSistemaPrefijo is 2685, captured just before
        /// SelectedTiposRegistro is set to that same entry. The setter compares by reference
        /// against this field, so the preselection made in OnAppearing does not navigate, while any
        /// other choice does.
        /// </summary>
        private SistemaPrefijoEnt aux;

        /// <summary>
        /// Created on first access by the properties in the Commands region and reused after that.
        /// </summary>
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;

        /// <summary>
        /// Filled from Variables.Proyectos. The selected entry also becomes the global current
        /// project (see SelectedProyectos).
        /// </summary>
        private ObservableCollection<ProyectoEnt> proyectos;
        private ProyectoEnt selectedProyectos;

        /// <summary>
        /// Alteraciones holds active entries sorted by description. alteracionesAux holds the same
        /// entries plus a placeholder with no iIdAlteracion. Intensities, styles and minerals below
        /// use the same pairing.
        /// </summary>
        private ObservableCollection<AlteracionEnt> alteraciones;
        private ObservableCollection<AlteracionEnt> alteracionesAux;
        private AlteracionEnt selectedAlteracion1;
        private AlteracionEnt selectedAlteracion2;
        private AlteracionEnt selectedAlteracion3;

        private ObservableCollection<AlteracionIntensidadEnt> intensidades;
        private ObservableCollection<AlteracionIntensidadEnt> intensidadesAux;
        private AlteracionIntensidadEnt selectedIntensidad1;
        private AlteracionIntensidadEnt selectedIntensidad2;
        private AlteracionIntensidadEnt selectedIntensidad3;

        private ObservableCollection<AlteracionEstiloEnt> estilos;
        private ObservableCollection<AlteracionEstiloEnt> estilosAux;
        private AlteracionEstiloEnt selectedEstilo1;
        private AlteracionEstiloEnt selectedEstilo2;
        private AlteracionEstiloEnt selectedEstilo3;

        private ObservableCollection<MineralEnt> minerales;
        private ObservableCollection<MineralEnt> mineralesAux;
        private MineralEnt selectedMineral1;
        private MineralEnt selectedMineral2;
        private MineralEnt selectedMineral3;

        /// <summary>
        /// Magneticos and DensidadesF each carry their own placeholder entry, tagged with entity id
        /// 10 or 8 so that the filters building them keep it.
        /// </summary>
        private ObservableCollection<SistemaPrefijoEnt> magneticos;
        private SistemaPrefijoEnt selectedMagnetico;

        private ObservableCollection<SistemaPrefijoEnt> densidadesF;
        private SistemaPrefijoEnt selectedDensidadFractu;

        /// <summary>
        /// Entries of system entity 83. Choosing one other than aux sends the user to another card
        /// page through NavigateTo.ToTarjetaPage.
        /// </summary>
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;

        #endregion Properties

        #region Events

        /// <summary>
        /// The page subscribes to this event. This class raises it with 1 when the card has no
        /// alteration record and with 2 once one exists.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);
        public event DelegateOptionMenu onOptionsMenu;

        #endregion Events

        #region Constructors

        /// <summary>
        /// Creates the SQLite services and empty collections for five of the lists, so bindings
        /// have something before OnAppearing runs. Minerales, Proyectos, TiposRegistro and the Aux
        /// lists stay null until OnAppearing assigns them.
        /// </summary>
        public EnvioTarjetasAlteracionViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitTarjetas;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceAlteracionEnt = new SqliteServiceAlteracionEnt();
            _sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            _sqliteServiceAlteracionIntensidadEnt = new SqliteServiceAlteracionIntensidadEnt();
            _sqliteServiceAlteracionEstiloEnt = new SqliteServiceAlteracionEstiloEnt();
            _sqliteServiceTarjetaAlteracionEnt = new SqliteServiceTarjetaAlteracionEnt();

            Alteraciones = new ObservableCollection<AlteracionEnt>();
            Intensidades = new ObservableCollection<AlteracionIntensidadEnt>();
            Estilos = new ObservableCollection<AlteracionEstiloEnt>();
            Magneticos = new ObservableCollection<SistemaPrefijoEnt>();
            DensidadesF = new ObservableCollection<SistemaPrefijoEnt>();
        }
        #endregion Constructors

        /// <summary>
        /// Loads everything the screen shows. It is async void, so callers cannot await it. All
        /// errors are caught here and shown as an alert, and IsBusy is cleared in finally on every
        /// exit, including the early return when no record is stored.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Variables.CurrentPage is global. While it still names this view model, a later
            // OnAppearing returns here without reloading, so pending edits are kept. A reload
            // happens only after something else changes the marker.
            if (Variables.CurrentPage == "EnvioTarjetasAlteracionViewModel")
            {
                return;
            }
            Variables.CurrentPage = "EnvioTarjetasAlteracionViewModel";
            NavigateTo.ClearPages(page);
            // Set after the guard, so the early return above never shows the busy state.
            IsBusy = true;
            try
            {

                // Both lookups key on CurrentTarjeta.iIdMuestra. When the card is null neither
                // runs, and CurrentTarjetaAlteracion keeps its previous value.
                if (CurrentTarjeta != null)
                {
                    if (Variables.OnLine)
                    {
                        // The server returns a list for the sample. Only its first element is
                        // used, and an empty list leaves the record null.
                        List<TarjetaAlteracionEnt> guardados = await processDataServer.GetAllTarjetaAlteracion(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                        CurrentTarjetaAlteracion = guardados.FirstOrDefault();
                    }
                    else
                    {
                        // Offline lookup by sample id. .Value requires iIdMuestra to have a value.
                        TarjetaAlteracionEnt currentTarjeta = await _sqliteServiceTarjetaAlteracionEnt.GetByMuestra(CurrentTarjeta.iIdMuestra.Value);
                        CurrentTarjetaAlteracion = currentTarjeta;
                    }
                }

                // Raised before the pick lists load, so the page can set up its menu while the
                // data is still loading.
                if (CurrentTarjetaAlteracion == null)
                {
                    onOptionsMenu?.Invoke(1);
                }
                else
                {
                    onOptionsMenu?.Invoke(2);
                }


                // Setting SelectedProyectos also writes Variables.CurrentProyecto through its
                // setter, so even this default first-project pick changes the global project.
                Proyectos = Variables.Proyectos.ToObservableCollection();
                SelectedProyectos = proyectos.FirstOrDefault();

                if (Variables.OnLine)
                {
                    List<SistemaPrefijoEnt> prefijos = new List<SistemaPrefijoEnt>();
                    // Fetches the system-prefix entries of entities 83, 10 and 8 in three calls
                    // and merges them into one list. Entity 83 feeds TiposRegistro, 10 feeds
                    // Magneticos and 8 feeds DensidadesF.
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 83, "es-PE"))
                    {
                        prefijos.Add(item);
                    }

                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 10, "es-PE"))
                    {
                        prefijos.Add(item);
                    }

                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 8, "es-PE"))
                    {
                        prefijos.Add(item);
                    }

                    // Not filtered by bActivo and not sorted, the same as FillTiposRegistro in the
                    // offline branch.
                    TiposRegistro = prefijos.Where(x => x.iIdSistemaEntidad == 83).ToList().ToObservableCollection();
                    // aux must be assigned before SelectedTiposRegistro, because the setter
                    // navigates when the new value differs by reference from aux. If there is no
                    // entry 2685, both are null, and ReferenceEquals(null, null) is true, so
                    // nothing happens.
                    aux = (from x in tiposRegistro where x.iIdSistemaPrefijo == 2685 select x).FirstOrDefault();
                    SelectedTiposRegistro = (from x in tiposRegistro where x.iIdSistemaPrefijo == 2685 select x).FirstOrDefault();

                    // This local list shadows the alteraciones field for the rest of this branch.
                    // Alteraciones is built before the placeholder is added and AlteracionesAux
                    // after, so only the Aux list holds it. Both keep active entries sorted by
                    // description, so the placeholder sits at its alphabetical place rather than
                    // first.
                    List<AlteracionEnt> alteraciones = await processDataServer.GetAllAlteracion(Variables.CurrentSede, "es-PE");
                    Alteraciones = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    alteraciones.Add(new AlteracionEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    AlteracionesAux = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    // Same pattern as above: a local list that shadows the intensidades field,
                    // with the placeholder added only before IntensidadesAux is built.
                    List<AlteracionIntensidadEnt> intensidades = await processDataServer.GetAllAlteracionIntensidad(Variables.CurrentSede, "es-PE");
                    Intensidades = intensidades.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    intensidades.Add(new AlteracionIntensidadEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    IntensidadesAux = intensidades.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    // Same pattern for minerals, with a local list that shadows the minerales
                    // field.
                    List<MineralEnt> minerales = await processDataServer.GetAllMineral(Variables.CurrentSede, "es-PE");
                    Minerales = minerales.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    minerales.Add(new MineralEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    MineralesAux = minerales.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    // Same pattern for styles, with a local list that shadows the estilos field.
                    List<AlteracionEstiloEnt> estilos = await processDataServer.GetAllAlteracionEstilo(Variables.CurrentSede, "es-PE");
                    Estilos = estilos.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    estilos.Add(new AlteracionEstiloEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    EstilosAux = estilos.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    // The placeholder has no vAbreviatura, and the default string comparer sorts
                    // null before any text. So the placeholder comes first unless another entry
                    // also lacks an abbreviation.
                    prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 10 });
                    Magneticos = prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == 10).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    // Added to the same merged list. The entity filter keeps the earlier
                    // placeholder, tagged 10, out of DensidadesF.
                    prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 8 });
                    DensidadesF = prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == 8).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    // Set before the record check, so the card number shows even when no
                    // alteration exists yet.
                    VTarjeta = CurrentTarjeta.vMuestra;

                    // With no stored record, the pickers keep their defaults and the labels stay
                    // empty. The finally block still clears IsBusy.
                    if (CurrentTarjetaAlteracion == null)
                    {
                        return;
                    }
                    // Matches the card's project. If none matches, the selection becomes null and
                    // the setter leaves Variables.CurrentProyecto unchanged.
                    SelectedProyectos = proyectos.Where(x => x.iIdProyecto == CurrentTarjeta.iIdProyecto).FirstOrDefault();
                    // Here alteraciones is the local server list, which still holds inactive
                    // entries and the placeholder; the offline branch matches slot 1 against the
                    // active-only field instead. Slots 2 and 3 use the Aux field, where a null
                    // stored id equals the placeholder's null id, so an empty slot resolves to the
                    // placeholder.
                    SelectedAlteracion1 = alteraciones.Where(x => x.iIdAlteracion == CurrentTarjetaAlteracion.iIdAlteracion1).FirstOrDefault();
                    SelectedAlteracion2 = alteracionesAux.Where(x => x.iIdAlteracion == CurrentTarjetaAlteracion.iIdAlteracion2).FirstOrDefault();
                    SelectedAlteracion3 = alteracionesAux.Where(x => x.iIdAlteracion == CurrentTarjetaAlteracion.iIdAlteracion3).FirstOrDefault();

                    // Same matching for intensities: slot 1 against the local list, slots 2 and 3
                    // against the IntensidadesAux field.
                    SelectedIntensidad1 = intensidades.Where(x => x.iIdAlteracionIntensidad == CurrentTarjetaAlteracion.iIdAlteracionIntensidad1).FirstOrDefault();
                    SelectedIntensidad2 = intensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentTarjetaAlteracion.iIdAlteracionIntensidad2).FirstOrDefault();
                    SelectedIntensidad3 = intensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentTarjetaAlteracion.iIdAlteracionIntensidad3).FirstOrDefault();

                    SelectedEstilo1 = estilos.Where(x => x.iIdAlteracionEstilo == CurrentTarjetaAlteracion.iIdAlteracionEstilo1).FirstOrDefault();
                    SelectedEstilo2 = estilosAux.Where(x => x.iIdAlteracionEstilo == CurrentTarjetaAlteracion.iIdAlteracionEstilo2).FirstOrDefault();
                    SelectedEstilo3 = estilosAux.Where(x => x.iIdAlteracionEstilo == CurrentTarjetaAlteracion.iIdAlteracionEstilo3).FirstOrDefault();

                    SelectedMineral1 = minerales.Where(x => x.iIdMineral == CurrentTarjetaAlteracion.iIdMineral1).FirstOrDefault();
                    SelectedMineral2 = mineralesAux.Where(x => x.iIdMineral == CurrentTarjetaAlteracion.iIdMineral2).FirstOrDefault();
                    SelectedMineral3 = mineralesAux.Where(x => x.iIdMineral == CurrentTarjetaAlteracion.iIdMineral3).FirstOrDefault();

                    // magneticos is the field and includes the placeholder, so a null iIdMagnetico
                    // selects the placeholder rather than null.
                    SelectedMagnetico = magneticos.Where(x => x.iIdSistemaPrefijo == CurrentTarjetaAlteracion.iIdMagnetico).FirstOrDefault();
                    // A record saved with a blank field holds 0 (see FillCanalAlteracion), so it
                    // reloads as "0". The text uses the current culture's number format.
                    Susceptibi = CurrentTarjetaAlteracion.fSusceptibilidadMagnetica.ToString();

                    // Same null-id matching as the magnetic value, against the density list.
                    SelectedDensidadFractu = densidadesF.Where(x => x.iIdSistemaPrefijo == CurrentTarjetaAlteracion.iIdDensidadFracturacion).FirstOrDefault();

                    Observacion = CurrentTarjetaAlteracion.vObservacion;

                    // Labels are filled only when the selection has an id, so a placeholder
                    // selection leaves its label as it was. These blocks only ever assign labels
                    // and never clear them.
                    if (SelectedAlteracion1 != null)
                    {
                        if (SelectedAlteracion1.iIdAlteracion.HasValue)
                        {
                            Alteracion1Text = SelectedAlteracion1.vDescripcion;
                        }
                    }
                    if (SelectedIntensidad1 != null)
                    {
                        if (SelectedIntensidad1.iIdAlteracionIntensidad.HasValue)
                        {
                            Intensidad1Text = SelectedIntensidad1.vDescripcion;
                        }
                    }
                    if (SelectedEstilo1 != null)
                    {
                        if (SelectedEstilo1.iIdAlteracionEstilo.HasValue)
                        {
                            Estilo1Text = SelectedEstilo1.vDescripcion;
                        }
                    }
                    if (SelectedMineral1 != null)
                    {
                        if (SelectedMineral1.iIdMineral.HasValue)
                        {
                            Mineral1Text = SelectedMineral1.vDescripcion;
                        }
                    }
                    if (SelectedAlteracion2 != null)
                    {
                        if (SelectedAlteracion2.iIdAlteracion.HasValue)
                        {
                            Alteracion2Text = SelectedAlteracion2.vDescripcion;
                        }
                    }
                    if (SelectedIntensidad2 != null)
                    {
                        if (SelectedIntensidad2.iIdAlteracionIntensidad.HasValue)
                        {
                            Intensidad2Text = SelectedIntensidad2.vDescripcion;
                        }
                    }
                    if (SelectedEstilo2 != null)
                    {
                        if (SelectedEstilo2.iIdAlteracionEstilo.HasValue)
                        {
                            Estilo2Text = SelectedEstilo2.vDescripcion;
                        }
                    }
                    if (SelectedMineral2 != null)
                    {
                        if (SelectedMineral2.iIdMineral.HasValue)
                        {
                            Mineral2Text = SelectedMineral2.vDescripcion;
                        }
                    }
                    if (SelectedAlteracion3 != null)
                    {
                        if (SelectedAlteracion3.iIdAlteracion.HasValue)
                        {
                            Alteracion3Text = SelectedAlteracion3.vDescripcion;
                        }
                    }
                    if (SelectedIntensidad3 != null)
                    {
                        if (SelectedIntensidad3.iIdAlteracionIntensidad.HasValue)
                        {
                            Intensidad3Text = SelectedIntensidad3.vDescripcion;
                        }
                    }
                    if (SelectedEstilo3 != null)
                    {
                        if (SelectedEstilo3.iIdAlteracionEstilo.HasValue)
                        {
                            Estilo3Text = SelectedEstilo3.vDescripcion;
                        }
                    }
                    if (SelectedMineral3 != null)
                    {
                        if (SelectedMineral3.iIdMineral.HasValue)
                        {
                            Mineral3Text = SelectedMineral3.vDescripcion;
                        }
                    }
                    if (SelectedMagnetico != null)
                    {
                        if (SelectedMagnetico.iIdSistemaPrefijo.HasValue)
                        {
                            MagneticoText = SelectedMagnetico.vDescripcion;
                        }
                    }
                    if (SelectedDensidadFractu != null)
                    {
                        if (SelectedDensidadFractu.iIdSistemaPrefijo.HasValue)
                        {
                            DensidadText = SelectedDensidadFractu.vDescripcion;
                        }
                    }
                }
                else
                {
                    // Offline path. The Fill methods read SQLite and assign the fields, so the
                    // lookups below use the fields. The slot 1 lists hold no placeholder, so a
                    // null stored id gives a null selection there.
                    await FillTiposRegistro();
                    // Same ordering rule as in the online branch: aux first, then the selection,
                    // so the preselection does not navigate.
                    aux = (from x in tiposRegistro where x.iIdSistemaPrefijo == 2685 select x).FirstOrDefault();
                    SelectedTiposRegistro = (from x in tiposRegistro where x.iIdSistemaPrefijo == 2685 select x).FirstOrDefault();

                    // Each Fill call replaces its lists through the property setters. None of them
                    // reads another's result, so their order does not matter.
                    await FillAlteraciones();
                    await FillIntensidades();
                    await FillMinerales();
                    await FillEstilos();
                    await FillMagneticoAndDensidades();

                    VTarjeta = CurrentTarjeta.vMuestra;

                    // The matching and label steps below repeat the online branch step for step,
                    // except that every list here is a field.
                    if (CurrentTarjetaAlteracion != null)
                    {
                        SelectedProyectos = proyectos.Where(x => x.iIdProyecto == CurrentTarjeta.iIdProyecto).FirstOrDefault();
                        // Slot 1 uses the active-only Alteraciones list. A record whose first
                        // alteration is now inactive loads with slot 1 empty and must be
                        // reselected before saving.
                        SelectedAlteracion1 = alteraciones.Where(x => x.iIdAlteracion == CurrentTarjetaAlteracion.iIdAlteracion1).FirstOrDefault();
                        SelectedAlteracion2 = alteracionesAux.Where(x => x.iIdAlteracion == CurrentTarjetaAlteracion.iIdAlteracion2).FirstOrDefault();
                        SelectedAlteracion3 = alteracionesAux.Where(x => x.iIdAlteracion == CurrentTarjetaAlteracion.iIdAlteracion3).FirstOrDefault();

                        SelectedIntensidad1 = intensidades.Where(x => x.iIdAlteracionIntensidad == CurrentTarjetaAlteracion.iIdAlteracionIntensidad1).FirstOrDefault();
                        SelectedIntensidad2 = intensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentTarjetaAlteracion.iIdAlteracionIntensidad2).FirstOrDefault();
                        SelectedIntensidad3 = intensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentTarjetaAlteracion.iIdAlteracionIntensidad3).FirstOrDefault();

                        SelectedEstilo1 = estilos.Where(x => x.iIdAlteracionEstilo == CurrentTarjetaAlteracion.iIdAlteracionEstilo1).FirstOrDefault();
                        SelectedEstilo2 = estilosAux.Where(x => x.iIdAlteracionEstilo == CurrentTarjetaAlteracion.iIdAlteracionEstilo2).FirstOrDefault();
                        SelectedEstilo3 = estilosAux.Where(x => x.iIdAlteracionEstilo == CurrentTarjetaAlteracion.iIdAlteracionEstilo3).FirstOrDefault();

                        SelectedMineral1 = minerales.Where(x => x.iIdMineral == CurrentTarjetaAlteracion.iIdMineral1).FirstOrDefault();
                        SelectedMineral2 = mineralesAux.Where(x => x.iIdMineral == CurrentTarjetaAlteracion.iIdMineral2).FirstOrDefault();
                        SelectedMineral3 = mineralesAux.Where(x => x.iIdMineral == CurrentTarjetaAlteracion.iIdMineral3).FirstOrDefault();

                        SelectedMagnetico = magneticos.Where(x => x.iIdSistemaPrefijo == CurrentTarjetaAlteracion.iIdMagnetico).FirstOrDefault();
                        Susceptibi = CurrentTarjetaAlteracion.fSusceptibilidadMagnetica.ToString();

                        SelectedDensidadFractu = densidadesF.Where(x => x.iIdSistemaPrefijo == CurrentTarjetaAlteracion.iIdDensidadFracturacion).FirstOrDefault();

                        Observacion = CurrentTarjetaAlteracion.vObservacion;

                        if (SelectedAlteracion1 != null)
                        {
                            if (SelectedAlteracion1.iIdAlteracion.HasValue)
                            {
                                Alteracion1Text = SelectedAlteracion1.vDescripcion;
                            }
                        }
                        if (SelectedIntensidad1 != null)
                        {
                            if (SelectedIntensidad1.iIdAlteracionIntensidad.HasValue)
                            {
                                Intensidad1Text = SelectedIntensidad1.vDescripcion;
                            }
                        }
                        if (SelectedEstilo1 != null)
                        {
                            if (SelectedEstilo1.iIdAlteracionEstilo.HasValue)
                            {
                                Estilo1Text = SelectedEstilo1.vDescripcion;
                            }
                        }
                        if (SelectedMineral1 != null)
                        {
                            if (SelectedMineral1.iIdMineral.HasValue)
                            {
                                Mineral1Text = SelectedMineral1.vDescripcion;
                            }
                        }
                        if (SelectedAlteracion2 != null)
                        {
                            if (SelectedAlteracion2.iIdAlteracion.HasValue)
                            {
                                Alteracion2Text = SelectedAlteracion2.vDescripcion;
                            }
                        }
                        if (SelectedIntensidad2 != null)
                        {
                            if (SelectedIntensidad2.iIdAlteracionIntensidad.HasValue)
                            {
                                Intensidad2Text = SelectedIntensidad2.vDescripcion;
                            }
                        }
                        if (SelectedEstilo2 != null)
                        {
                            if (SelectedEstilo2.iIdAlteracionEstilo.HasValue)
                            {
                                Estilo2Text = SelectedEstilo2.vDescripcion;
                            }
                        }
                        if (SelectedMineral2 != null)
                        {
                            if (SelectedMineral2.iIdMineral.HasValue)
                            {
                                Mineral2Text = SelectedMineral2.vDescripcion;
                            }
                        }
                        if (SelectedAlteracion3 != null)
                        {
                            if (SelectedAlteracion3.iIdAlteracion.HasValue)
                            {
                                Alteracion3Text = SelectedAlteracion3.vDescripcion;
                            }
                        }
                        if (SelectedIntensidad3 != null)
                        {
                            if (SelectedIntensidad3.iIdAlteracionIntensidad.HasValue)
                            {
                                Intensidad3Text = SelectedIntensidad3.vDescripcion;
                            }
                        }
                        if (SelectedEstilo3 != null)
                        {
                            if (SelectedEstilo3.iIdAlteracionEstilo.HasValue)
                            {
                                Estilo3Text = SelectedEstilo3.vDescripcion;
                            }
                        }
                        if (SelectedMineral3 != null)
                        {
                            if (SelectedMineral3.iIdMineral.HasValue)
                            {
                                Mineral3Text = SelectedMineral3.vDescripcion;
                            }
                        }
                        if (SelectedMagnetico != null)
                        {
                            if (SelectedMagnetico.iIdSistemaPrefijo.HasValue)
                            {
                                MagneticoText = SelectedMagnetico.vDescripcion;
                            }
                        }
                        if (SelectedDensidadFractu != null)
                        {
                            if (SelectedDensidadFractu.iIdSistemaPrefijo.HasValue)
                            {
                                DensidadText = SelectedDensidadFractu.vDescripcion;
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Shows the exception message. The screen keeps whatever was loaded before the
                // failure.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns true once a save path completes, and false when a save is already running,
        /// validation fails or an exception is caught. The online path returns true after the send
        /// attempt whether or not the server accepted it; the alert tells the user which.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    // The popup stays up for the whole save. ValidateTarjetaAlteracion hides it
                    // before each of its alerts.
                    IsBusyPopUp = true;

                    if (await ValidateTarjetaAlteracion())
                    {
                        // This initial instance is always replaced by FillCanalAlteracion below.
                        TarjetaAlteracionEnt tarjetaAlteracion = new TarjetaAlteracionEnt();
                        if (Variables.OnLine)
                        {
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            // The send carries every section of the card, so the other sections
                            // are first read back from the server and then sent along unchanged.
                            EnviarTarjetasEnt sendEnviar = new EnviarTarjetasEnt();

                            sendEnviar.Sede = Variables.CurrentSede;

                            // The card is flagged with Status true and SendTask -2 before it is
                            // attached to the bundle.
                            var _tarjeta = CurrentTarjeta;
                            _tarjeta.Status = true;
                            _tarjeta.SendTask = -2;
                            sendEnviar.Tarjeta = _tarjeta;

                            // Six server reads per save. If any of them throws, control goes to
                            // the catch block and nothing is sent.
                            List<TarjetaAlteracionEnt> tarjetaAlteraciones = await processDataServer.GetAllTarjetaAlteracion(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaLitologiaEnt> tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaLitologiaBrechaEnt> tarjetaLitologiaBrechas = await processDataServer.GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaMineralogiaEnt> tarjetaMineralogias = await processDataServer.GetAllTarjetaMineralogia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaEstructuraEnt> tarjetaEstructuras = await processDataServer.GetAllTarjetaEstructura(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaHorizonteDescriptorEnt> tarjetaDescriptors = await processDataServer.GetAllTarjetaHorizonteDescriptor(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");

                            // Each section that comes back as a list is sent as its first element
                            // or null. The brecha section is sent as the whole list.
                            sendEnviar.TarjetaLitologia = tarjetaLitologias.FirstOrDefault();
                            sendEnviar.TarjetaAlteracion = tarjetaAlteraciones.FirstOrDefault();
                            sendEnviar.TarjetaMineralogia = tarjetaMineralogias.FirstOrDefault();
                            sendEnviar.TarjetaEstructura = tarjetaEstructuras.FirstOrDefault();
                            sendEnviar.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
                            sendEnviar.TarjetaDescriptor = tarjetaDescriptors.FirstOrDefault();

                            // A new record gets a fresh Guid, the current user and date as
                            // creator, and no modification fields. An existing one keeps its id
                            // and creation data and is stamped with the current user and date as
                            // modifier. Either result replaces, in the bundle, the alteration read
                            // from the server.
                            if (CurrentTarjetaAlteracion == null)
                            {
                                tarjetaAlteracion = FillCanalAlteracion(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                sendEnviar.TarjetaAlteracion = tarjetaAlteracion;
                                // Stored before the send result is known, so the next save takes
                                // the update branch with this id even if this send failed.
                                CurrentTarjetaAlteracion = tarjetaAlteracion;
                            }
                            else
                            {
                                // The stored id is a nullable Guid, and .Value requires it to be
                                // set.
                                tarjetaAlteracion = FillCanalAlteracion(CurrentTarjetaAlteracion.iIdTarjetaAlteracion.Value, CurrentTarjetaAlteracion.vUsuarioCreacion, CurrentTarjetaAlteracion.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                sendEnviar.TarjetaAlteracion = tarjetaAlteracion;
                                CurrentTarjetaAlteracion = tarjetaAlteracion;
                            }
                            bool send = await sync.ServiceSendDataTarjeta(sendEnviar);
                            // Hidden before the alert so the popup does not sit over it.
                            IsBusyPopUp = false;
                            if (send)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, Idiomas.TitAlteracion), Idiomas.MsgOk);
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                            }

                            // The record now exists, so the page is told to show its state-2 menu.
                            onOptionsMenu?.Invoke(2);
                            return true;
                        }
                        else
                        {
                            // Offline path: inserts or updates the local row with the same id and
                            // audit rules as the online branch.
                            if (CurrentTarjetaAlteracion == null)
                            {
                                tarjetaAlteracion = FillCanalAlteracion(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                await _sqliteServiceTarjetaAlteracionEnt.Insert(tarjetaAlteracion);
                                CurrentTarjetaAlteracion = tarjetaAlteracion;
                            }
                            else
                            {
                                tarjetaAlteracion = FillCanalAlteracion(CurrentTarjetaAlteracion.iIdTarjetaAlteracion.Value, CurrentTarjetaAlteracion.vUsuarioCreacion, CurrentTarjetaAlteracion.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                await _sqliteServiceTarjetaAlteracionEnt.Update(tarjetaAlteracion);
                                CurrentTarjetaAlteracion = tarjetaAlteracion;
                            }
                            // Runs after both insert and update, for the sample that owns the
                            // record.
                            await new SqliteServiceMuestraEnt().UpdateExportado(CurrentTarjeta.iIdMuestra.Value);
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, Idiomas.TitAlteracion), Idiomas.MsgOk);
                            onOptionsMenu?.Invoke(2);
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from validation, the server, SQLite or number parsing end up
                    // here, and the method then returns false.
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally
                {
                    // Runs on every exit, including the returns inside try, so neither the guard
                    // nor the popup stays set.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new record from the current selections; nothing is copied from
        /// CurrentTarjetaAlteracion except what the caller passes in. Slot 1 of each group is
        /// dereferenced directly, so ValidateTarjetaAlteracion must have passed first. Slots 2 and
        /// 3, the magnetic value and the density use ?. and store null when empty. A placeholder
        /// selection also stores null, because its id is null.
        /// </summary>
        private TarjetaAlteracionEnt FillCanalAlteracion(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            AlteracionEnt alteracion1 = SelectedAlteracion1;
            AlteracionEnt alteracion2 = SelectedAlteracion2;
            AlteracionEnt alteracion3 = SelectedAlteracion3;

            AlteracionIntensidadEnt intensidad1 = SelectedIntensidad1;
            AlteracionIntensidadEnt intensidad2 = SelectedIntensidad2;
            AlteracionIntensidadEnt intensidad3 = SelectedIntensidad3;

            AlteracionEstiloEnt estilo1 = SelectedEstilo1;
            AlteracionEstiloEnt estilo2 = SelectedEstilo2;
            AlteracionEstiloEnt estilo3 = SelectedEstilo3;

            MineralEnt mineral1 = SelectedMineral1;
            MineralEnt mineral2 = SelectedMineral2;
            MineralEnt mineral3 = SelectedMineral3;

            SistemaPrefijoEnt magnetico = SelectedMagnetico;
            SistemaPrefijoEnt densidadFracturacion = SelectedDensidadFractu;
            // Blank or whitespace-only text is stored as 0. For example, "   " trims to empty and
            // gives 0. Any other text goes through Extensions.ParseCultureString and then
            // double.Parse, which throws on a string it cannot read.
            double sus = 0;
            if (!string.IsNullOrEmpty(Susceptibi.Trim()))
            {
                sus = double.Parse(Extensions.ParseCultureString(Susceptibi));
            }

            // fVersion 1, bExportado false and bActivo true are set on every build, whether new or
            // updated.
            TarjetaAlteracionEnt tarjetaAlteracionEnt = new TarjetaAlteracionEnt
            {
                iIdTarjetaAlteracion = id,
                iIdMuestra = CurrentTarjeta.iIdMuestra,
                iIdAlteracion1 = alteracion1.iIdAlteracion,
                iIdAlteracion2 = alteracion2?.iIdAlteracion,
                iIdAlteracion3 = alteracion3?.iIdAlteracion,
                iIdAlteracionIntensidad1 = intensidad1.iIdAlteracionIntensidad,
                iIdAlteracionIntensidad2 = intensidad2?.iIdAlteracionIntensidad,
                iIdAlteracionIntensidad3 = intensidad3?.iIdAlteracionIntensidad,
                iIdAlteracionEstilo1 = estilo1.iIdAlteracionEstilo,
                iIdAlteracionEstilo2 = estilo2?.iIdAlteracionEstilo,
                iIdAlteracionEstilo3 = estilo3?.iIdAlteracionEstilo,
                iIdMineral1 = mineral1.iIdMineral,
                iIdMineral2 = mineral2?.iIdMineral,
                iIdMineral3 = mineral3?.iIdMineral,
                iIdMagnetico = magnetico?.iIdSistemaPrefijo,
                fSusceptibilidadMagnetica = sus,
                iIdDensidadFracturacion = densidadFracturacion?.iIdSistemaPrefijo,
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,

                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
            return tarjetaAlteracionEnt;
        }

        /// <summary>
        /// Does nothing when there is no record. After the user confirms, the online path resends
        /// the card with its alteration section empty, and the local path removes the SQLite row.
        /// On success, both open a new EnvioTarjetasCollarPage for the same card. Errors are shown
        /// as an alert.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentTarjetaAlteracion != null)
                {
                    // DisplayAlert with two buttons returns true when the first button, MsgSi, is
                    // chosen.
                    bool answer = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitAlteracion), Idiomas.MsgSi, Idiomas.MsgNo);
                    if (answer)
                    {
                        if (Variables.OnLine)
                        {
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarTarjetasEnt sendEnviar = new EnviarTarjetasEnt();
                            sendEnviar.Sede = Variables.CurrentSede;

                            // Built like the bundle in SaveCommandExecute, with the same flags set
                            // on the card.
                            var _tarjeta = CurrentTarjeta;
                            _tarjeta.Status = true;
                            _tarjeta.SendTask = -2;
                            sendEnviar.Tarjeta = _tarjeta;

                            List<TarjetaLitologiaEnt> tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaLitologiaBrechaEnt> tarjetaLitologiaBrechas = await processDataServer.GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaMineralogiaEnt> tarjetaMineralogias = await processDataServer.GetAllTarjetaMineralogia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaEstructuraEnt> tarjetaEstructuras = await processDataServer.GetAllTarjetaEstructura(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaHorizonteDescriptorEnt> tarjetaDescriptors = await processDataServer.GetAllTarjetaHorizonteDescriptor(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");

                            sendEnviar.TarjetaLitologia = tarjetaLitologias.FirstOrDefault();
                            // Leaving the alteration section null is the one difference from the
                            // bundle SaveCommandExecute sends. The alteration is not read from the
                            // server here.
                            sendEnviar.TarjetaAlteracion = null;
                            sendEnviar.TarjetaMineralogia = tarjetaMineralogias.FirstOrDefault();
                            sendEnviar.TarjetaEstructura = tarjetaEstructuras.FirstOrDefault();
                            sendEnviar.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
                            sendEnviar.TarjetaDescriptor = tarjetaDescriptors.FirstOrDefault();

                            // On a false result, the user is told the record was not deleted and
                            // remains on this screen.
                            var resultSend = await sync.ServiceSendDataTarjeta(sendEnviar);
                            if (resultSend)
                            {
                                await page.Navigation.PushAsync(new EnvioTarjetasCollarPage(CurrentTarjeta));
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            }
                        }
                        else
                        {
                            // The local row is removed before navigating. CurrentTarjetaAlteracion
                            // itself is left as it was.
                            await _sqliteServiceTarjetaAlteracionEnt.Remove(CurrentTarjetaAlteracion);
                            await page.Navigation.PushAsync(new EnvioTarjetasCollarPage(CurrentTarjeta));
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
        /// Checks the first slot of alteration, intensity, style and mineral, in that order. It
        /// stops at the first empty one with a single alert showing that group's label followed by
        /// " 1". Only slot 1 of each group is required. A non-blank susceptibility must pass
        /// double.TryParse in the current culture, while FillCanalAlteracion later parses the
        /// output of Extensions.ParseCultureString, so the text must satisfy both.
        /// </summary>
        private async Task<bool> ValidateTarjetaAlteracion()
        {
            try
            {
                if (SelectedAlteracion1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, $"{Idiomas.TitSelAlteracion} 1", Idiomas.MsgOk);
                    return false;
                }

                if (SelectedIntensidad1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, $"{Idiomas.TitSelIntensidad} 1", Idiomas.MsgOk);
                    return false;
                }
                if (SelectedEstilo1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, $"{Idiomas.TitSelEstilo} 1", Idiomas.MsgOk);
                    return false;
                }

                if (SelectedMineral1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, $"{Idiomas.TitSelMineral} 1", Idiomas.MsgOk);
                    return false;
                }

                if (!string.IsNullOrEmpty(Susceptibi.Trim()))
                {
                    double number;
                    bool isTrue = double.TryParse(Susceptibi, out number);

                    if (!isTrue)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitSusceptibilidadMagnetica), Idiomas.MsgOk);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Offline source for TiposRegistro: all prefix rows, keeping only entity 83.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> listaTarjetas = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            listaTarjetas = listaTarjetas.Where(x => x.iIdSistemaEntidad == 83).ToList();
            TiposRegistro = listaTarjetas.ToObservableCollection();
        }
        /// <summary>
        /// One SQLite read feeds both lists. Each group gets its own placeholder tagged with its
        /// entity id, and both lists are sorted by vAbreviatura, which puts the placeholder first
        /// unless another entry also lacks an abbreviation.
        /// </summary>
        private async Task FillMagneticoAndDensidades()
        {
            IList<SistemaPrefijoEnt> list = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            list.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 10 });
            Magneticos = list.Where(x => x.bActivo && x.iIdSistemaEntidad == 10).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            list.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 8 });
            DensidadesF = list.Where(x => x.bActivo && x.iIdSistemaEntidad == 8).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Estilos is built before the placeholder is added, so only EstilosAux contains it. Both
        /// keep active entries sorted by description.
        /// </summary>
        private async Task FillEstilos()
        {
            IList<AlteracionEstiloEnt> list = await _sqliteServiceAlteracionEstiloEnt.GetAll();
            Estilos = list.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            list.Add(new AlteracionEstiloEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            EstilosAux = list.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Same pattern as FillEstilos, for minerals.
        /// </summary>
        private async Task FillMinerales()
        {
            IList<MineralEnt> minerales = await _sqliteServiceMineralEnt.GetAll();
            Minerales = minerales.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            minerales.Add(new MineralEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            MineralesAux = minerales.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Same pattern as FillEstilos, for intensities.
        /// </summary>
        private async Task FillIntensidades()
        {
            IList<AlteracionIntensidadEnt> intensidades = await _sqliteServiceAlteracionIntensidadEnt.GetAll();
            Intensidades = intensidades.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            intensidades.Add(new AlteracionIntensidadEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            IntensidadesAux = intensidades.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Same pattern as FillEstilos, for alterations.
        /// </summary>
        private async Task FillAlteraciones()
        {
            IList<AlteracionEnt> alteraciones = await _sqliteServiceAlteracionEnt.GetAll();
            Alteraciones = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            alteraciones.Add(new AlteracionEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            AlteracionesAux = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        #region Commands

        /// <summary>
        /// Opens the card search list by pushing a new page.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchTarjetasPage())));

        /// <summary>
        /// The bool result of SaveCommandExecute is discarded here. Callers that need it must call
        /// the method directly.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));

        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));

        #endregion Commands

        #region Geters/Seters

        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get { return proyectos; }
            set { SetProperty(ref proyectos, value); }
        }
        /// <summary>
        /// Besides raising the change notification, a non-null value is copied to
        /// Variables.CurrentProyecto. So every selection here, including the automatic ones in
        /// OnAppearing, changes the global project.
        /// </summary>
        public ProyectoEnt SelectedProyectos
        {
            get { return selectedProyectos; }
            set
            {
                SetProperty(ref selectedProyectos, value);
                if (SelectedProyectos != null)
                {
                    Variables.CurrentProyecto = SelectedProyectos;
                }
            }
        }

        /// <summary>
        /// The list setters replace the whole collection and notify through SetProperty. This class
        /// never adds items to these collections after they are assigned.
        /// </summary>
        public ObservableCollection<AlteracionEnt> Alteraciones
        {
            get { return alteraciones; }
            set { SetProperty(ref alteraciones, value); }
        }
        public ObservableCollection<AlteracionEnt> AlteracionesAux
        {
            get { return alteracionesAux; }
            set { SetProperty(ref alteracionesAux, value); }
        }
        /// <summary>
        /// Slot 1 is required by ValidateTarjetaAlteracion. Slots 2 and 3 may stay null or hold the
        /// placeholder.
        /// </summary>
        public AlteracionEnt SelectedAlteracion1
        {
            get { return selectedAlteracion1; }
            set { SetProperty(ref selectedAlteracion1, value); }
        }
        public AlteracionEnt SelectedAlteracion2
        {
            get { return selectedAlteracion2; }
            set { SetProperty(ref selectedAlteracion2, value); }
        }
        public AlteracionEnt SelectedAlteracion3
        {
            get { return selectedAlteracion3; }
            set { SetProperty(ref selectedAlteracion3, value); }
        }

        public ObservableCollection<AlteracionIntensidadEnt> Intensidades
        {
            get { return intensidades; }
            set { SetProperty(ref intensidades, value); }
        }
        public ObservableCollection<AlteracionIntensidadEnt> IntensidadesAux
        {
            get { return intensidadesAux; }
            set { SetProperty(ref intensidadesAux, value); }
        }
        public AlteracionIntensidadEnt SelectedIntensidad1
        {
            get { return selectedIntensidad1; }
            set { SetProperty(ref selectedIntensidad1, value); }
        }
        public AlteracionIntensidadEnt SelectedIntensidad2
        {
            get { return selectedIntensidad2; }
            set { SetProperty(ref selectedIntensidad2, value); }
        }
        public AlteracionIntensidadEnt SelectedIntensidad3
        {
            get { return selectedIntensidad3; }
            set { SetProperty(ref selectedIntensidad3, value); }
        }

        public ObservableCollection<AlteracionEstiloEnt> Estilos
        {
            get { return estilos; }
            set { SetProperty(ref estilos, value); }
        }
        public ObservableCollection<AlteracionEstiloEnt> EstilosAux
        {
            get { return estilosAux; }
            set { SetProperty(ref estilosAux, value); }
        }
        public AlteracionEstiloEnt SelectedEstilo1
        {
            get { return selectedEstilo1; }
            set { SetProperty(ref selectedEstilo1, value); }
        }
        public AlteracionEstiloEnt SelectedEstilo2
        {
            get { return selectedEstilo2; }
            set { SetProperty(ref selectedEstilo2, value); }
        }
        public AlteracionEstiloEnt SelectedEstilo3
        {
            get { return selectedEstilo3; }
            set { SetProperty(ref selectedEstilo3, value); }
        }

        public ObservableCollection<MineralEnt> Minerales
        {
            get { return minerales; }
            set { SetProperty(ref minerales, value); }
        }
        public ObservableCollection<MineralEnt> MineralesAux
        {
            get { return mineralesAux; }
            set { SetProperty(ref mineralesAux, value); }
        }
        public MineralEnt SelectedMineral1
        {
            get { return selectedMineral1; }
            set { SetProperty(ref selectedMineral1, value); }
        }
        public MineralEnt SelectedMineral2
        {
            get { return selectedMineral2; }
            set { SetProperty(ref selectedMineral2, value); }
        }
        public MineralEnt SelectedMineral3
        {
            get { return selectedMineral3; }
            set { SetProperty(ref selectedMineral3, value); }
        }

        public ObservableCollection<SistemaPrefijoEnt> Magneticos
        {
            get { return magneticos; }
            set { SetProperty(ref magneticos, value); }
        }
        public SistemaPrefijoEnt SelectedMagnetico
        {
            get { return selectedMagnetico; }
            set { SetProperty(ref selectedMagnetico, value); }
        }

        public ObservableCollection<SistemaPrefijoEnt> DensidadesF
        {
            get { return densidadesF; }
            set { SetProperty(ref densidadesF, value); }
        }
        public SistemaPrefijoEnt SelectedDensidadFractu
        {
            get { return selectedDensidadFractu; }
            set { SetProperty(ref selectedDensidadFractu, value); }
        }

        public string Observacion
        {
            get { return observacion; }
            set { SetProperty(ref observacion, value); }
        }
        /// <summary>
        /// Bound text for susceptibility. See ValidateTarjetaAlteracion and FillCanalAlteracion for
        /// how it is parsed.
        /// </summary>
        public string Susceptibi
        {
            get { return susceptibi; }
            set { SetProperty(ref susceptibi, value); }
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }
        /// <summary>
        /// SetProperty runs first, so the value passed to NavigateTo is the new one. Any non-null
        /// value that is not the same object as aux opens that card type's page through
        /// NavigateTo.ToTarjetaPage. Choosing the default entry again, or clearing the selection,
        /// does nothing.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                if (!object.ReferenceEquals(aux, SelectedTiposRegistro))
                {
                    if (SelectedTiposRegistro != null)
                        NavigateTo.ToTarjetaPage(page, this.SelectedTiposRegistro, CurrentTarjeta);
                }
            }
        }

        /// <summary>
        /// The sample's vMuestra, shown as the card number.
        /// </summary>
        public string VTarjeta
        {
            get { return vTarjeta; }
            set { SetProperty(ref vTarjeta, value); }
        }
        /// <summary>
        /// Label text for a stored selection, filled in OnAppearing only when the selection has an
        /// id.
        /// </summary>
        public string Alteracion1Text
        {
            get { return alteracion1Text; }
            set { SetProperty(ref alteracion1Text, value); }
        }
        public string Alteracion2Text
        {
            get { return alteracion2Text; }
            set { SetProperty(ref alteracion2Text, value); }
        }
        public string Alteracion3Text
        {
            get { return alteracion3Text; }
            set { SetProperty(ref alteracion3Text, value); }
        }
        public string Intensidad1Text
        {
            get { return intensidad1Text; }
            set { SetProperty(ref intensidad1Text, value); }
        }
        public string Intensidad2Text
        {
            get { return intensidad2Text; }
            set { SetProperty(ref intensidad2Text, value); }
        }
        public string Intensidad3Text
        {
            get { return intensidad3Text; }
            set { SetProperty(ref intensidad3Text, value); }
        }
        public string Estilo1Text
        {
            get { return estilo1Text; }
            set { SetProperty(ref estilo1Text, value); }
        }
        public string Estilo2Text
        {
            get { return estilo2Text; }
            set { SetProperty(ref estilo2Text, value); }
        }
        public string Estilo3Text
        {
            get { return estilo3Text; }
            set { SetProperty(ref estilo3Text, value); }
        }
        public string Mineral1Text
        {
            get { return mineral1Text; }
            set { SetProperty(ref mineral1Text, value); }
        }
        public string Mineral2Text
        {
            get { return mineral2Text; }
            set { SetProperty(ref mineral2Text, value); }
        }
        public string Mineral3Text
        {
            get { return mineral3Text; }
            set { SetProperty(ref mineral3Text, value); }
        }
        public string MagneticoText
        {
            get { return magneticoText; }
            set { SetProperty(ref magneticoText, value); }
        }
        public string SusceptibleText
        {
            get { return susceptibleText; }
            set { SetProperty(ref susceptibleText, value); }
        }
        public string DensidadText
        {
            get { return densidadText; }
            set { SetProperty(ref densidadText, value); }
        }
        #endregion

        #region Literal

        /// <summary>
        /// Captions are read from Idiomas on every get. TitNroTarjeta and TitOpciones add ": " so
        /// they can be placed before a value.
        /// </summary>
        public string TitNroTarjeta { get => $"{Idiomas.TitNroTarjeta}: "; }

        public string TitOpciones { get => $"{Idiomas.TitOpciones}: "; }

        public string TitAlteracion { get => Idiomas.TitAlteracion; }

        public string TitSelAlteracion { get => Idiomas.TitSelAlteracion; }

        public string TitIntensidad { get => Idiomas.TitIntensidad; }

        public string TitSelIntensidad { get => Idiomas.TitSelIntensidad; }

        public string TitEstilon { get => Idiomas.TitEstilon; }

        public string TitSelEstilo { get => Idiomas.TitSelEstilo; }


        public string TitMineral { get => Idiomas.TitMineral; }

        public string TitSelMineral { get => Idiomas.TitSelMineral; }

        public string TitMagnetico { get => Idiomas.TitMagnetico; }

        public string TitSelMagnetico { get => Idiomas.TitSelMagnetico; }


        public string TitSusceptibilidadMagnetica { get => Idiomas.TitSusceptibilidadMagnetica; }

        public string TitDensidadFracturacion { get => Idiomas.TitDensidadFracturacion; }

        public string TitSelDensidadFracturacion { get => Idiomas.TitSelDensidadFracturacion; }

        public string TitObservacion { get => Idiomas.TitObservacion; }

        #endregion
    }
}
