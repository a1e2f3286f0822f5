/*
 * Builds the form state for creating, editing or deleting one alteration interval of a canal: from
 * and to depths, up to three alterations, intensities, styles and minerals, a magnetic class, a
 * susceptibility value, a fracture density and a remark. OnAppearing fills the picker lists either
 * from the server (when Variables.OnLine is true) or from the local SQLite services, and for an
 * existing record it copies the stored values into the bound properties. Saving first runs
 * ValidateCanalAlteracion, which checks the numbers, rejects overlaps with the canal's other
 * intervals through OnValidaRangos and sets CurrentMuestra; FillCanalAlteracion then turns the
 * selections into an entity. Online, that entity travels inside a payload holding all of the
 * canal's child lists. Offline, it is inserted or updated in SQLite, and deletion follows the same
 * online/offline split.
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
    /// CurrentCanal must be assigned before the page appears, and CurrentCanalAlteracion too when
    /// an existing record is edited. CurrentCanal is dereferenced without a null check in
    /// OnAppearing, in validation and in every save and delete path.
    /// </summary>
    public class EnvioCanalesAlteracionViewModel : BaseViewModel
    {
        /// <summary>
        /// Read and written only by SaveCommandExecute. DeleteCommandExecute does not consult it.
        /// </summary>
        private bool EnEjecucion;
        #region Services
        /// <summary>
        /// The SQLite services are used on the offline paths. Each one is created once in the
        /// constructor and reused for the life of the view model.
        /// </summary>
        private SqliteServiceAlteracionEnt _sqliteServiceAlteracionEnt;
        private SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        private SqliteServiceAlteracionIntensidadEnt _sqliteServiceAlteracionIntensidadEnt;
        private SqliteServiceAlteracionEstiloEnt _sqliteServiceAlteracionEstiloEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceCanalAlteracionEnt _sqliteServiceCanalAlteracionEnt;
        private SqliteServiceCanalMineralogiaEnt _sqliteServiceCanalMineralogiaEnt;
        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        #endregion
        /// <summary>
        /// Desde and Hasta as they were loaded from an edited record. For a new record they stay
        /// empty, and because a parsed number never formats to an empty string,
        /// ValidateCanalAlteracion then always runs the overlap check.
        /// </summary>
        private string auxDesde = string.Empty;
        private string auxHasta = string.Empty;
        /// <summary>
        /// Must be set before OnAppearing. Its iIdCanal keys every server and SQLite lookup of
        /// sibling records, and its vCanal is copied into VCanal on load.
        /// </summary>
        public CanalEnt CurrentCanal { get; set; }
        /// <summary>
        /// Filled by ValidateCanalAlteracion with the sample whose from and to match the entered
        /// interval exactly. FillCanalAlteracion copies its iIdMuestra, so validation has to run
        /// before the entity is built.
        /// </summary>
        public MuestraEnt CurrentMuestra { get; set; }
        /// <summary>
        /// Null means the page creates a new record. Non-null means an edit: it picks menu option
        /// 2, makes saving update instead of insert, and is the only case in which delete does
        /// anything.
        /// </summary>
        public CanalAlteracionEnt CurrentCanalAlteracion { get; set; }
        /// <summary>
        /// Written by OnValidaRangos when it finds an overlap and shown by ValidateCanalAlteracion
        /// immediately afterwards. It holds meaningful text only straight after a failed range
        /// check.
        /// </summary>
        string MsgValidacionTramos = string.Empty;
        /// <summary>
        /// Remote source for catalogs, sibling lists and samples whenever Variables.OnLine is true.
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Holds the ALTERACION entry of the record-type list. The SelectedTiposRegistro setter
        /// navigates only when the chosen entry is a different object, so this must be assigned
        /// before the programmatic selection in OnAppearing.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// Creates the services and empty collections so that bindings see non-null lists before
        /// OnAppearing replaces them with loaded data.
        /// </summary>
        public EnvioCanalesAlteracionViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceAlteracionEnt = new SqliteServiceAlteracionEnt();
            _sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            _sqliteServiceAlteracionIntensidadEnt = new SqliteServiceAlteracionIntensidadEnt();
            _sqliteServiceAlteracionEstiloEnt = new SqliteServiceAlteracionEstiloEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceCanalAlteracionEnt = new SqliteServiceCanalAlteracionEnt();
            _sqliteServiceCanalMineralogiaEnt = new SqliteServiceCanalMineralogiaEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            Alteraciones = new ObservableCollection<AlteracionEnt>();
            Intensidades = new ObservableCollection<AlteracionIntensidadEnt>();
            Estilos = new ObservableCollection<AlteracionEstiloEnt>();
            Minerales = new ObservableCollection<MineralEnt>();
            AlteracionesAux = new ObservableCollection<AlteracionEnt>();
            IntensidadesAux = new ObservableCollection<AlteracionIntensidadEnt>();
            EstilosAux = new ObservableCollection<AlteracionEstiloEnt>();
            MineralesAux = new ObservableCollection<MineralEnt>();
            Magneticos = new ObservableCollection<SistemaPrefijoEnt>();
            DensidadesF = new ObservableCollection<SistemaPrefijoEnt>();
        }

        /// <summary>
        /// Loads the pickers and, for an edit, pushes the stored values into the bound properties.
        /// Because the method is async void, every exception is caught inside it and shown as an
        /// alert. IsBusy is cleared in finally on every path that gets past the page guard.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            #region overriders
            base.OnAppearing(navigationContext);
            #endregion

            #region current_view_model

            // Skips the whole load while this view model is already registered in
            // Variables.CurrentPage. Another page has to overwrite that value before this one
            // reloads its lists.
            if (Variables.CurrentPage == "EnvioCanalesAlteracionViewModel")
                return;

            Variables.CurrentPage = "EnvioCanalesAlteracionViewModel";

            #endregion

            IsBusy = true;

            try
            {
                #region functions_call
                // Tells subscribers which menu to show: 1 when creating and 2 when editing. With
                // no handler attached, the ?. skips the call.
                if (CurrentCanalAlteracion == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                // Throws if CurrentCanal is null. The catch below then shows the message, and no
                // list is loaded.
                VCanal = CurrentCanal.vCanal;

                // In the online branch every list comes from the server for Variables.CurrentSede.
                // The else branch rebuilds the same lists from SQLite through the Fill* helpers
                // and then applies the same edit-mode copy.
                if(Variables.OnLine)
                {
                    
                    // Three server calls, one per system entity, are merged into one list. Record
                    // types, magnetic classes and fracture densities can then be split out by
                    // iIdSistemaEntidad further down.
                    List<SistemaPrefijoEnt> prefijos = new List<SistemaPrefijoEnt>();
                    
                    var lstKeys = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (long)TablaMaestraEnum.LOCALIZACION_TIPO_REGISTRO_GEOLOGICO);
                    foreach (var prefijo in lstKeys)
                        prefijos.Add(prefijo);

                    lstKeys = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (long)TablaMaestraEnum.JERARQUIA_ALTERACION_MAGNETICO);
                    foreach (var prefijo in lstKeys)
                        prefijos.Add(prefijo);

                    lstKeys = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (long)TablaMaestraEnum.MUESTRA_DENSIDAD_FRACTURACION);
                    foreach (var prefijo in lstKeys)
                        prefijos.Add(prefijo);

                    // Only record-type entries are kept for the type picker. The two other
                    // entities stay in prefijos for the magnetic and density lists below.
                    TiposRegistro = prefijos.Where(x => x.iIdSistemaEntidad == (long)TablaMaestraEnum.LOCALIZACION_TIPO_REGISTRO_GEOLOGICO).ToList().ToObservableCollection();
                    await Task.Delay(500);

                    // aux is assigned before SelectedTiposRegistro, so the setter sees the same
                    // object and does not navigate. The picker just shows ALTERACION as selected.
                    // If no entry has that id, both are null and the setter's null check also
                    // stops navigation.
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (long)TipoRegistroEnum.ALTERACION).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (long)TipoRegistroEnum.ALTERACION).FirstOrDefault();

                    // The plain list keeps only active entries sorted by description. A
                    // placeholder is then appended to the same source list, so only the *Aux list
                    // contains it. The placeholder has no id, which lets slots 2 and 3 be cleared:
                    // picking it saves a null id.
                    var alteraciones = await processDataServer.GetAllAlteracion(Variables.CurrentSede);
                    Alteraciones = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    alteraciones.Add(new AlteracionEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    AlteracionesAux = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    // Same build as for the alterations: active entries first, then the
                    // placeholder, added only to IntensidadesAux.
                    var intensidades = await processDataServer.GetAllAlteracionIntensidad(Variables.CurrentSede);
                    Intensidades = intensidades.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    intensidades.Add(new AlteracionIntensidadEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    IntensidadesAux = intensidades.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    // Minerals follow the same pattern. Minerales has no blank choice, and
                    // MineralesAux has one.
                    var minerales = await processDataServer.GetAllMineral(Variables.CurrentSede);
                    Minerales = minerales.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    minerales.Add(new MineralEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    MineralesAux = minerales.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    // Styles follow the same pattern, which ends the four catalog lists.
                    var estilos = await processDataServer.GetAllAlteracionEstilo(Variables.CurrentSede);
                    Estilos = estilos.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    estilos.Add(new AlteracionEstiloEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    EstilosAux = estilos.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    // The placeholder carries the magnetic entity id so that it passes the filter,
                    // and it is ordered by vAbreviatura along with the other entries.
                    prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = (long)TablaMaestraEnum.JERARQUIA_ALTERACION_MAGNETICO });
                    Magneticos = prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad== (long)TablaMaestraEnum.JERARQUIA_ALTERACION_MAGNETICO).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    // This placeholder is added after Magneticos was built and carries the density
                    // entity id. The first placeholder is filtered out here, so each of the two
                    // lists gets exactly one blank entry.
                    prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = (long)TablaMaestraEnum.MUESTRA_DENSIDAD_FRACTURACION });
                    DensidadesF = prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == (long)TablaMaestraEnum.MUESTRA_DENSIDAD_FRACTURACION).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    // Edit mode copies the stored record into the editable fields and the pickers.
                    if (CurrentCanalAlteracion != null)
                    {
                        Desde = CurrentCanalAlteracion.fDesde.ToString();
                        Hasta = CurrentCanalAlteracion.fHasta.ToString();
                        // The loaded values are kept as strings in the same format that
                        // ValidateCanalAlteracion compares against. Example: fDesde 2.5 loads as
                        // "2.5" in the current culture. If the user leaves it alone, it parses
                        // back to 2.5 and formats to "2.5", so the overlap check is skipped.
                        auxDesde = Desde;
                        auxHasta = Hasta;

                        // Slot 1 is looked up in the full server list just loaded, which includes
                        // inactive entries and the placeholder. Slots 2 and 3 are looked up in the
                        // active *Aux list. FirstOrDefault leaves a selection null when the stored
                        // id is not found.
                        SelectedAlteracion1 = alteraciones.Where(x => x.iIdAlteracion == CurrentCanalAlteracion.iIdAlteracion1).FirstOrDefault();
                        SelectedAlteracion2 = alteracionesAux.Where(x => x.iIdAlteracion == CurrentCanalAlteracion.iIdAlteracion2).FirstOrDefault();
                        SelectedAlteracion3 = alteracionesAux.Where(x => x.iIdAlteracion == CurrentCanalAlteracion.iIdAlteracion3).FirstOrDefault();

                        SelectedIntensidad1 = intensidades.Where(x => x.iIdAlteracionIntensidad == CurrentCanalAlteracion.iIdAlteracionIntensidad1).FirstOrDefault();
                        SelectedIntensidad2 = intensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentCanalAlteracion.iIdAlteracionIntensidad2).FirstOrDefault();
                        SelectedIntensidad3 = intensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentCanalAlteracion.iIdAlteracionIntensidad3).FirstOrDefault();

                        SelectedEstilo1 = estilos.Where(x => x.iIdAlteracionEstilo == CurrentCanalAlteracion.iIdAlteracionEstilo1).FirstOrDefault();
                        SelectedEstilo2 = estilosAux.Where(x => x.iIdAlteracionEstilo == CurrentCanalAlteracion.iIdAlteracionEstilo2).FirstOrDefault();
                        SelectedEstilo3 = estilosAux.Where(x => x.iIdAlteracionEstilo == CurrentCanalAlteracion.iIdAlteracionEstilo3).FirstOrDefault();

                        SelectedMineral1 = minerales.Where(x => x.iIdMineral == CurrentCanalAlteracion.iIdMineral1).FirstOrDefault();
                        SelectedMineral2 = mineralesAux.Where(x => x.iIdMineral == CurrentCanalAlteracion.iIdMineral2).FirstOrDefault();
                        SelectedMineral3 = mineralesAux.Where(x => x.iIdMineral == CurrentCanalAlteracion.iIdMineral3).FirstOrDefault();

                        // Magnetic class and fracture density are matched by iIdSistemaPrefijo in
                        // the filtered lists that contain their placeholder.
                        SelectedMagnetico = Magneticos.Where(x => x.iIdSistemaPrefijo == CurrentCanalAlteracion.iIdMagnetico).FirstOrDefault();
                        // Susceptibility is shown as text. A stored 0, which is also what a blank
                        // field saves as, comes back as "0".
                        Susceptibi = CurrentCanalAlteracion.fSusceptibilidadMagnetica.ToString();

                        SelectedDensidadFractu = DensidadesF.Where(x => x.iIdSistemaPrefijo == CurrentCanalAlteracion.iIdDensidadFracturacion).FirstOrDefault();

                        // The remark is copied unchanged, and a null stays null.
                        Observacion = CurrentCanalAlteracion.vObservacion;

                        // A label text is set only for a found entry that has an id. A missing or
                        // placeholder selection leaves the label as it was, which is empty on
                        // first load. The same rule repeats for each slot below.
                        if (SelectedAlteracion1 != null)
                            if (SelectedAlteracion1.iIdAlteracion.HasValue)
                                Alteracion1Text = SelectedAlteracion1.vDescripcion;

                        if (SelectedIntensidad1 != null)
                            if (SelectedIntensidad1.iIdAlteracionIntensidad.HasValue)
                                Intensidad1Text = SelectedIntensidad1.vDescripcion;

                        if (SelectedEstilo1 != null)
                            if (SelectedEstilo1.iIdAlteracionEstilo.HasValue)
                                Estilo1Text = SelectedEstilo1.vDescripcion;

                        if (SelectedMineral1 != null)
                            if (SelectedMineral1.iIdMineral.HasValue)
                                Mineral1Text = SelectedMineral1.vDescripcion;

                        if (SelectedAlteracion2 != null)
                            if (SelectedAlteracion2.iIdAlteracion.HasValue)
                                Alteracion2Text = SelectedAlteracion2.vDescripcion;

                        if (SelectedIntensidad2 != null)
                            if (SelectedIntensidad2.iIdAlteracionIntensidad.HasValue)
                                Intensidad2Text = SelectedIntensidad2.vDescripcion;

                        if (SelectedEstilo2 != null)
                            if (SelectedEstilo2.iIdAlteracionEstilo.HasValue)
                                Estilo2Text = SelectedEstilo2.vDescripcion;

                        if (SelectedMineral2 != null)
                            if (SelectedMineral2.iIdMineral.HasValue)
                                Mineral2Text = SelectedMineral2.vDescripcion;

                        if (SelectedAlteracion3 != null)
                            if (SelectedAlteracion3.iIdAlteracion.HasValue)
                                Alteracion3Text = SelectedAlteracion3.vDescripcion;

                        if (SelectedIntensidad3 != null)
                            if (SelectedIntensidad3.iIdAlteracionIntensidad.HasValue)
                                Intensidad3Text = SelectedIntensidad3.vDescripcion;

                        if (SelectedEstilo3 != null)
                            if (SelectedEstilo3.iIdAlteracionEstilo.HasValue)
                                Estilo3Text = SelectedEstilo3.vDescripcion;

                        if (SelectedMineral3 != null)
                            if (SelectedMineral3.iIdMineral.HasValue)
                                Mineral3Text = SelectedMineral3.vDescripcion;

                        // The magnetic and density labels follow the same rule as the catalog
                        // slots.
                        if (SelectedMagnetico != null)
                            if (SelectedMagnetico.iIdSistemaPrefijo.HasValue)
                                MagneticoText = SelectedMagnetico.vDescripcion;

                        if (SelectedDensidadFractu != null)
                            if (SelectedDensidadFractu.iIdSistemaPrefijo.HasValue)
                                DensidadText = SelectedDensidadFractu.vDescripcion;

                    }
                }
                else
                {
                    // Offline, the record types are loaded first so that aux and the type
                    // selection are in place before the catalog lists are filled.
                    await FillTiposRegistro();
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (long)TipoRegistroEnum.ALTERACION).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (long)TipoRegistroEnum.ALTERACION).FirstOrDefault();

                    // Each Fill* helper assigns both the plain and the *Aux collection, and the
                    // lookups below read the resulting fields.
                    await FillAlteraciones();
                    await FillIntensidades();
                    await FillMinerales();

                    await FillEstilos();
                    // The magnetic and density lists are built from every locally stored prefix,
                    // split by entity.
                    await FillMagneticoAndDensidades();

                    if (CurrentCanalAlteracion != null)
                    {
                        // The same copy as in the online branch, so an unchanged interval also
                        // skips the overlap check offline.
                        Desde = CurrentCanalAlteracion.fDesde.ToString();
                        Hasta = CurrentCanalAlteracion.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;

                        // Offline, slot 1 is looked up in the active list without the placeholder,
                        // and slots 2 and 3 in the *Aux list. An id that belongs to an inactive
                        // entry yields a null selection.
                        SelectedAlteracion1 = this.alteraciones.Where(x => x.iIdAlteracion == CurrentCanalAlteracion.iIdAlteracion1).FirstOrDefault();
                        SelectedAlteracion2 = alteracionesAux.Where(x => x.iIdAlteracion == CurrentCanalAlteracion.iIdAlteracion2).FirstOrDefault();
                        SelectedAlteracion3 = alteracionesAux.Where(x => x.iIdAlteracion == CurrentCanalAlteracion.iIdAlteracion3).FirstOrDefault();

                        SelectedIntensidad1 = this.intensidades.Where(x => x.iIdAlteracionIntensidad == CurrentCanalAlteracion.iIdAlteracionIntensidad1).FirstOrDefault();
                        SelectedIntensidad2 = intensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentCanalAlteracion.iIdAlteracionIntensidad2).FirstOrDefault();
                        SelectedIntensidad3 = intensidadesAux.Where(x => x.iIdAlteracionIntensidad == CurrentCanalAlteracion.iIdAlteracionIntensidad3).FirstOrDefault();

                        SelectedEstilo1 = this.estilos.Where(x => x.iIdAlteracionEstilo == CurrentCanalAlteracion.iIdAlteracionEstilo1).FirstOrDefault();
                        SelectedEstilo2 = estilosAux.Where(x => x.iIdAlteracionEstilo == CurrentCanalAlteracion.iIdAlteracionEstilo2).FirstOrDefault();
                        SelectedEstilo3 = estilosAux.Where(x => x.iIdAlteracionEstilo == CurrentCanalAlteracion.iIdAlteracionEstilo3).FirstOrDefault();

                        SelectedMineral1 = this.minerales.Where(x => x.iIdMineral == CurrentCanalAlteracion.iIdMineral1).FirstOrDefault();
                        SelectedMineral2 = mineralesAux.Where(x => x.iIdMineral == CurrentCanalAlteracion.iIdMineral2).FirstOrDefault();
                        SelectedMineral3 = mineralesAux.Where(x => x.iIdMineral == CurrentCanalAlteracion.iIdMineral3).FirstOrDefault();

                        // Matched in the filtered lists built by FillMagneticoAndDensidades.
                        SelectedMagnetico = Magneticos.Where(x => x.iIdSistemaPrefijo == CurrentCanalAlteracion.iIdMagnetico ).FirstOrDefault();
                        Susceptibi = CurrentCanalAlteracion.fSusceptibilidadMagnetica.ToString();

                        SelectedDensidadFractu = DensidadesF.Where(x => x.iIdSistemaPrefijo == CurrentCanalAlteracion.iIdDensidadFracturacion).FirstOrDefault();

                        Observacion = CurrentCanalAlteracion.vObservacion;

                        // The label rules are identical to the online branch: a text is set only
                        // when an entry was found and has an id.
                        if (SelectedAlteracion1 != null)
                            if (SelectedAlteracion1.iIdAlteracion.HasValue)
                                Alteracion1Text = SelectedAlteracion1.vDescripcion;

                        if (SelectedIntensidad1 != null)
                            if (SelectedIntensidad1.iIdAlteracionIntensidad.HasValue)
                                Intensidad1Text = SelectedIntensidad1.vDescripcion;

                        if (SelectedEstilo1 != null)
                            if (SelectedEstilo1.iIdAlteracionEstilo.HasValue)
                                Estilo1Text = SelectedEstilo1.vDescripcion;

                        if (SelectedMineral1 != null)
                            if (SelectedMineral1.iIdMineral.HasValue)
                                Mineral1Text = SelectedMineral1.vDescripcion;

                        if (SelectedAlteracion2 != null)
                            if (SelectedAlteracion2.iIdAlteracion.HasValue)
                                Alteracion2Text = SelectedAlteracion2.vDescripcion;

                        if (SelectedIntensidad2 != null)
                            if (SelectedIntensidad2.iIdAlteracionIntensidad.HasValue)
                                Intensidad2Text = SelectedIntensidad2.vDescripcion;

                        if (SelectedEstilo2 != null)
                            if (SelectedEstilo2.iIdAlteracionEstilo.HasValue)
                                Estilo2Text = SelectedEstilo2.vDescripcion;

                        if (SelectedMineral2 != null)
                            if (SelectedMineral2.iIdMineral.HasValue)
                                Mineral2Text = SelectedMineral2.vDescripcion;

                        if (SelectedAlteracion3 != null)
                            if (SelectedAlteracion3.iIdAlteracion.HasValue)
                                Alteracion3Text = SelectedAlteracion3.vDescripcion;

                        if (SelectedIntensidad3 != null)
                            if (SelectedIntensidad3.iIdAlteracionIntensidad.HasValue)
                                Intensidad3Text = SelectedIntensidad3.vDescripcion;

                        if (SelectedEstilo3 != null)
                            if (SelectedEstilo3.iIdAlteracionEstilo.HasValue)
                                Estilo3Text = SelectedEstilo3.vDescripcion;

                        if (SelectedMineral3 != null)
                            if (SelectedMineral3.iIdMineral.HasValue)
                                Mineral3Text = SelectedMineral3.vDescripcion;

                        if (SelectedMagnetico != null)
                            if (SelectedMagnetico.iIdSistemaPrefijo.HasValue)
                                MagneticoText = SelectedMagnetico.vDescripcion;

                        if (SelectedDensidadFractu != null)
                            if (SelectedDensidadFractu.iIdSistemaPrefijo.HasValue)
                                DensidadText = SelectedDensidadFractu.vDescripcion;

                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure ends the load with an alert, and lists that were already assigned
                // keep their new content.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                // Clears the busy flag on success and on failure alike.
                IsBusy = false;
            }
        }
        #region objects
        /// <summary>
        /// The commands are created on first access and cached, so the view always binds to one
        /// instance of each.
        /// </summary>
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;

        /// <summary>
        /// Pushes the canal search page on top of the navigation stack instead of popping back.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () =>
        {
            await page.Navigation.PushAsync(new ListSearchCanalesPage());
        }));

        /// <summary>
        /// Wraps SaveCommandExecute. The Command ignores the returned bool, which only direct
        /// callers of the method can see.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));

        /// <summary>
        /// Returns true after a save and page pop. Returns false when a save is already running,
        /// validation fails, the server replies with an error or an exception is shown. EnEjecucion blocks a second tap until finally
        /// clears it.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (EnEjecucion)
                return false;

            try
            {
                EnEjecucion = true;
                // IsBusyPopUp is cleared before each alert below and again in finally, so an alert
                // is never hidden behind the popup.
                IsBusyPopUp = true;

                // Validation must come first. Besides checking the input, it sets CurrentMuestra,
                // which FillCanalAlteracion reads without a null check.
                var flag = await ValidateCanalAlteracion();
                if (!flag)
                    return false;
                
                CanalAlteracionEnt objCanalAlteracion = new CanalAlteracionEnt();

                if (Variables.OnLine)
                {
                    // An online save resends the whole canal: the canal itself, flagged with
                    // Status true and SendTask -2, plus all seven child lists fetched fresh from
                    // the server. Only the alteration list is changed to hold the new or edited
                    // record.
                    SynchronizationViewModel syncVM = new SynchronizationViewModel(null);
                    EnviarCanalesEnt objSendEnviar = new EnviarCanalesEnt();
                    CanalEnt objCanal = new CanalEnt();

                    objSendEnviar.Sede = Variables.CurrentSede;
                    objCanal = CurrentCanal;
                    objCanal.Status = true;
                    objCanal.SendTask = -2;
                    objSendEnviar.Canal = objCanal;

                    // Each child list is fetched by the canal id as a string, one awaited call
                    // after another.
                    objSendEnviar.CanalesSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                    objSendEnviar.CanalesLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                    objSendEnviar.CanalesLitologiaBrecha = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                    objSendEnviar.CanalesAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                    objSendEnviar.CanalesAlteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                    objSendEnviar.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                    objSendEnviar.CanalesEstructura = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());

                    // A new record gets a fresh Guid, and the current user and date as creator. It
                    // is appended to the fetched alteration list.
                    if (CurrentCanalAlteracion == null)
                    {
                        objCanalAlteracion = FillCanalAlteracion(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                        objSendEnviar.CanalesAlteracion.Add(objCanalAlteracion);
                    }
                    else
                    {
                        // An edit keeps the original id, creator and creation date, and records
                        // the current user and date as modifier. The loop replaces the fetched
                        // entry with the same id, and Remove followed by Add moves it to the end.
                        // If no fetched entry has that id, the list is sent without the edited
                        // record.
                        objCanalAlteracion = FillCanalAlteracion(CurrentCanalAlteracion.iIdCanalAlteracion.Value, CurrentCanalAlteracion.vUsuarioCreacion, CurrentCanalAlteracion.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                        for (int j = 0; j < objSendEnviar.CanalesAlteracion.Count; j++)
                        {
                            if (objSendEnviar.CanalesAlteracion[j].iIdCanalAlteracion == objCanalAlteracion.iIdCanalAlteracion)
                            {
                                objSendEnviar.CanalesAlteracion.RemoveAt(j);
                                objSendEnviar.CanalesAlteracion.Add(objCanalAlteracion);
                                break;
                            }
                        }
                    }
                    
                    // The reply is read as text. Exactly "true" means success. A reply starting
                    // with "-1" carries its message after the first '|', so "-1|text" shows
                    // "text". Any other reply of two or more characters shows a generic error.
                    var responseJson = await syncVM.ServiceSendDataCanalGetString(objSendEnviar);
                    // A reply shorter than two characters skips all three checks, shows no alert,
                    // and still pops the page and returns true. A "-1" reply without '|' makes
                    // resMsg[1] throw, and the catch shows that exception.
                    if (responseJson.Length >= 2)
                    {
                        IsBusyPopUp = false;
                        if (responseJson == "true")
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitAlteracion), Idiomas.MsgOk);
                        }
                        else if (responseJson.Substring(0, 2) == "-1")
                        {
                            string[] resMsg = responseJson.Split('|');
                            await page.DisplayAlert(Idiomas.TitPelbefenError, resMsg[1], Idiomas.MsgOk);
                            return false;
                        }
                        else
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                            return false;
                        }
                    }
                    // Reached after the success alert or after a short reply. It closes this page
                    // and reports success.
                    await page.Navigation.PopAsync();
                    return true;

                }
                else
                {
                    // Offline, a new record is inserted with a fresh Guid, and an edit updates the
                    // row that has the original id, creator and creation date.
                    if (CurrentCanalAlteracion == null)
                    {
                        objCanalAlteracion = FillCanalAlteracion(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                        await _sqliteServiceCanalAlteracionEnt.Insert(objCanalAlteracion);
                    }
                    else
                    {
                        objCanalAlteracion = FillCanalAlteracion(CurrentCanalAlteracion.iIdCanalAlteracion.Value, CurrentCanalAlteracion.vUsuarioCreacion, CurrentCanalAlteracion.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                        await _sqliteServiceCanalAlteracionEnt.Update(objCanalAlteracion);
                    }

                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitAlteracion), Idiomas.MsgOk);

                    // After the local write, the parent canal is passed to UpdateExportado by its
                    // id. CurrentCanal.iIdCanal.Value throws if that id is null, and the catch
                    // then reports it even though the alteration row was already written.
                    SqliteServiceCanalEnt _sqliteServiceCanalEnt = new SqliteServiceCanalEnt();
                    await _sqliteServiceCanalEnt.UpdateExportado(CurrentCanal.iIdCanal.Value);

                    await page.Navigation.PopAsync();
                    return true;
                }

            }
            catch (Exception ex)
            {
                // Any exception, including a parse failure inside FillCanalAlteracion or a failed
                // server call, ends with an alert and the final return false.
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                // Released in finally, so the next tap can save again even after an exception.
                EnEjecucion = false;
                IsBusyPopUp = false;
            }
            return false;
        }

        /// <summary>
        /// Builds the entity from the bound selections. Slot 1 of each catalog and CurrentMuestra
        /// are dereferenced without checks, which relies on ValidateCanalAlteracion having rejected
        /// nulls first. Slots 2 and 3, the magnetic class and the density turn a null selection
        /// into a null id. usuarioModif and fechaModif stay null for a new record.
        /// </summary>
        private CanalAlteracionEnt FillCanalAlteracion(Guid idCanalAlteracion, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif = null, DateTime? fechaModif = null)
        {
            // Each property is read once into a local, and the initializer below works only from
            // these locals.
            AlteracionEnt selectedAlteracion1 = SelectedAlteracion1;
            AlteracionEnt selectedAlteracion2 = SelectedAlteracion2;
            AlteracionEnt selectedAlteracion3 = SelectedAlteracion3;
            AlteracionIntensidadEnt selectedIntensidad1 = SelectedIntensidad1;
            AlteracionIntensidadEnt selectedIntensidad2 = SelectedIntensidad2;
            AlteracionIntensidadEnt selectedIntensidad3 = SelectedIntensidad3;
            AlteracionEstiloEnt selectedEstilo1 = SelectedEstilo1;
            AlteracionEstiloEnt selectedEstilo2 = SelectedEstilo2;
            AlteracionEstiloEnt selectedEstilo3 = SelectedEstilo3;
            MineralEnt selectedMineral1 = SelectedMineral1;
            MineralEnt selectedMineral2 = SelectedMineral2;
            MineralEnt selectedMineral3 = SelectedMineral3;
            SistemaPrefijoEnt selectedMagnetico = SelectedMagnetico;
            SistemaPrefijoEnt selectedDensidadF = SelectedDensidadFractu;

            // A blank susceptibility becomes 0, and Trim makes whitespace-only input count as
            // blank. Example: "  " gives 0, while "1.5" is parsed after ParseCultureString.
            double susceptibi = 0;
            if (!string.IsNullOrEmpty(Susceptibi.Trim()))
                susceptibi = double.Parse(Susceptibi.ParseCultureString());

            // Desde and Hasta are parsed again here after validation. fVersion is set to 1,
            // bExportado to false and bActivo to true on every create and every edit.
            CanalAlteracionEnt obj = new CanalAlteracionEnt
            {
                iIdCanalAlteracion = idCanalAlteracion,
                iIdCanal = CurrentCanal.iIdCanal,
                iIdMuestra= CurrentMuestra.iIdMuestra,
                fDesde = double.Parse(Desde.ParseCultureString()),
                fHasta = double.Parse(Hasta.ParseCultureString()),
                iIdAlteracion1 = selectedAlteracion1.iIdAlteracion,
                iIdAlteracion2 = selectedAlteracion2 == null ? (Guid?)null : selectedAlteracion2.iIdAlteracion,
                iIdAlteracion3 = selectedAlteracion3 == null ? (Guid?)null : selectedAlteracion3.iIdAlteracion,
                iIdAlteracionIntensidad1 = selectedIntensidad1.iIdAlteracionIntensidad,
                iIdAlteracionIntensidad2 = selectedIntensidad2 == null ? (Guid?)null : selectedIntensidad2.iIdAlteracionIntensidad,
                iIdAlteracionIntensidad3 = selectedIntensidad3 == null ? (Guid?)null : selectedIntensidad3.iIdAlteracionIntensidad,
                iIdAlteracionEstilo1 = selectedEstilo1.iIdAlteracionEstilo,
                iIdAlteracionEstilo2 = selectedEstilo2 == null ? (Guid?)null : selectedEstilo2.iIdAlteracionEstilo,
                iIdAlteracionEstilo3 = selectedEstilo3 == null ? (Guid?)null : selectedEstilo3.iIdAlteracionEstilo,
                iIdMineral1 = selectedMineral1.iIdMineral,
                iIdMineral2 = selectedMineral2 == null ? (Guid?)null : selectedMineral2.iIdMineral,
                iIdMineral3 = selectedMineral3 == null ? (Guid?)null : selectedMineral3.iIdMineral,
                iIdMagnetico = selectedMagnetico == null ? (long?)null : selectedMagnetico.iIdSistemaPrefijo,
                fSusceptibilidadMagnetica = susceptibi,
                iIdDensidadFracturacion = selectedDensidadF == null ? (long?)null : selectedDensidadF.iIdSistemaPrefijo,
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
            return obj;
        }

        /// <summary>
        /// Same lazy creation as SaveCommand. DeleteCommandExecute returns no result.
        /// </summary>
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));

        /// <summary>
        /// Does nothing for a new record or when the user answers no. After a yes, the online path
        /// resends the canal with the alteration list minus this record, and the offline path
        /// removes the row from SQLite. On success the page is popped. A false server result shows
        /// an alert and keeps the page open.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentCanalAlteracion != null)
                {
                    bool answer = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitAlteracion), Idiomas.MsgSi, Idiomas.MsgNo);
                    if (answer)
                    {
                        if (Variables.OnLine)
                        {
                            // Every remaining alteration record is marked bExportado false before
                            // sending, and the one with the current id is taken out. If none
                            // matches, Remove(null) changes nothing and the full list is sent.
                            var lstDelete = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                            lstDelete.ForEach(x => x.bExportado = false);
                            var removeItem = lstDelete.Where(x => x.iIdCanalAlteracion == CurrentCanalAlteracion.iIdCanalAlteracion).FirstOrDefault();
                            lstDelete.Remove(removeItem);

                            // The payload is built as in SaveCommandExecute, except that
                            // CanalesAlteracion is the trimmed list and the call returns a bool
                            // instead of a text reply.
                            SynchronizationViewModel syncVM = new SynchronizationViewModel(null);
                            EnviarCanalesEnt objSendEnviar = new EnviarCanalesEnt();
                            CanalEnt objCanal = new CanalEnt();

                            objSendEnviar.Sede = Variables.CurrentSede;
                            objCanal = CurrentCanal;
                            objCanal.Status = true;
                            objCanal.SendTask = -2;
                            objSendEnviar.Canal = objCanal;

                            objSendEnviar.CanalesSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                            objSendEnviar.CanalesLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                            objSendEnviar.CanalesLitologiaBrecha = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                            objSendEnviar.CanalesAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                            objSendEnviar.CanalesAlteracion = lstDelete;
                            objSendEnviar.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                            objSendEnviar.CanalesEstructura = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());

                            // A true result pops the page straight away, with no confirmation
                            // alert.
                            var result = await syncVM.ServiceSendDataCanal(objSendEnviar);
                            if (result)
                            {
                                await this.page.Navigation.PopAsync();
                                return;
                            }
                                            
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            return;
                        }
                        else
                        {
                            // Offline, the row is removed by passing the loaded entity, and the
                            // page is popped without an alert.
                            await _sqliteServiceCanalAlteracionEnt.Remove(CurrentCanalAlteracion);
                            await page.Navigation.PopAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a null CurrentCanal, shows its message and leaves the
                // page open.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }
        #endregion
        #region funciones_auxiliares
        /// <summary>
        /// Returns true at the first existing interval that overlaps [desde, hasta) and writes its
        /// bounds into MsgValidacionTramos. Touching ends are allowed. Example with an existing
        /// 2–5: 3–6 hits the first test (2 &lt;= 3 and 5 &gt; 3), 0–3 the second (2 &lt; 3 and 5
        /// &gt; 3), and 1–6 the third (2 &gt;= 1 and 5 &lt;= 6). Both 5–7 and 0–2 pass all three
        /// tests. An empty list returns false.
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<CanalAlteracionEnt> tramos)
        {
            bool result = false;
            foreach (var tramo in tramos)
            {
                // The existing interval contains the new start. An identical interval, such as 2–5
                // against 2–5, is caught here.
                if (tramo.fDesde <= desde && tramo.fHasta > desde)
                {
                    result = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, tramo.fDesde, tramo.fHasta);
                    break;
                }
                else if (tramo.fDesde < hasta && tramo.fHasta > hasta)
                {
                    result = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, tramo.fDesde, tramo.fHasta);
                    break;
                }
                else if (tramo.fDesde >= desde && tramo.fHasta <= hasta)
                {
                    result = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, tramo.fDesde, tramo.fHasta);
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// The checks run in order and stop at the first failure, each with its own alert: numeric
        /// from and to, to greater than from, no overlap, a matching sample, the four slot-1
        /// selections, and a numeric susceptibility if one was typed. The matching sample is stored
        /// in CurrentMuestra. An exception returns false with no alert.
        /// </summary>
        private async Task<bool> ValidateCanalAlteracion()
        {
            MuestraEnt objM = null;
            List<CanalAlteracionEnt> listAlteraciones;

            try
            {
                // The text is parsed with the current culture, and from here on the parsed
                // numbers, not the text, are compared and used.
                if (!double.TryParse(this.Desde, out double desde))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }
                if (!double.TryParse(this.Hasta, out double hasta))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }

                // Equal ends are rejected as well: 3 to 3 fails just like 5 to 3.
                if (hasta <= desde)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }

                #region validacion_rango
                // The overlap check is skipped when both ends format the same as when they were
                // loaded, so an edit that keeps its interval is not compared again. A new record
                // always runs the check because auxDesde is empty.
                if (auxDesde != desde.ToString() || auxHasta != hasta.ToString())
                {
                    listAlteraciones = new List<CanalAlteracionEnt>();
                    if (Variables.OnLine)
                    {
                        listAlteraciones = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                    }
                    else
                    {
                        listAlteraciones = await _sqliteServiceCanalAlteracionEnt.GetByCanal(CurrentCanal.iIdCanal.Value);
                    }

                    // The record being edited is left out. Otherwise a change such as 2–5 to 2–6
                    // would collide with its own old range at the first test of OnValidaRangos.
                    if (CurrentCanalAlteracion != null)
                    {
                        listAlteraciones = listAlteraciones.Where(x => x.iIdCanalAlteracion != CurrentCanalAlteracion.iIdCanalAlteracion).ToList();
                    }

                    if (OnValidaRangos(desde, hasta, listAlteraciones.ToList()))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }
                #endregion 
                // A sample must exist for this canal with exactly the same from and to. Online the
                // match comes from the server's assay list using == on doubles, and offline from
                // GetByFromTo. Example: a sample covering 2–5 does not match an interval 2–4.
                if (Variables.OnLine)
                {
                    objM = (await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString())).Where(x => x.fDesde == desde && x.fHasta == hasta && x.iIdCanal == CurrentCanal.iIdCanal).FirstOrDefault();
                }
                else
                {
                    objM = await _sqliteServiceMuestraEnt.GetByFromTo(desde, hasta, CurrentCanal.iIdCanal.Value);
                }
                #region validaciones
                if (objM == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgTramoSinMuestra, desde, hasta), Idiomas.MsgOk);
                    return false;
                }

                // Stored before the remaining checks, so a later failure still leaves
                // CurrentMuestra updated.
                CurrentMuestra = objM;
                // Slot 1 of each catalog is mandatory. Slots 2 and 3 are never checked and may
                // stay null.
                if (SelectedAlteracion1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format("{0} 1", Idiomas.TitSelAlteracion), Idiomas.MsgOk);
                    return false;
                }

                if (SelectedIntensidad1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format("{0} 1", Idiomas.TitSelIntensidad), Idiomas.MsgOk);
                    return false;
                }

                if (SelectedEstilo1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format("{0} 1", Idiomas.TitSelEstilo), Idiomas.MsgOk);
                    return false;
                }

                if (SelectedMineral1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format("{0} 1", Idiomas.TitSelMineral), Idiomas.MsgOk);
                    return false;
                }

                // Susceptibility is optional, but if something was typed it must parse. Trim
                // throws when the value is null, and the catch turns that into false.
                if (!string.IsNullOrEmpty(this.Susceptibi.Trim()))
                {
                    if (!double.TryParse(this.Susceptibi, out double val))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitSusceptibilidadMagnetica), Idiomas.MsgOk);
                        return false;
                    }
                }

                return true;
                #endregion
            }
            catch (Exception)
            {
                // Any exception fails validation silently, for example a null CurrentCanal or a
                // failed server call. The caller's finally still clears the busy popup.
                return false;
            }
        }

        /// <summary>
        /// Offline record types are every locally stored prefix whose entity is the record-type
        /// entity.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var lstKeys = await _sqliteServiceSistemaPrefijoEnt.GetAll();

            lstKeys = lstKeys.Where(x => x.iIdSistemaEntidad == (long)TablaMaestraEnum.LOCALIZACION_TIPO_REGISTRO_GEOLOGICO).ToList();
            TiposRegistro = lstKeys.ToObservableCollection();
        }


        /// <summary>
        /// Reads every local prefix once and splits it into the magnetic and fracture-density
        /// lists. Each list gets its own placeholder, exactly as in the online branch, because the
        /// second placeholder is added only after Magneticos is built.
        /// </summary>
        private async Task FillMagneticoAndDensidades()
        {
            var lstKeys = await _sqliteServiceSistemaPrefijoEnt.GetAll();

            lstKeys.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = (long)TablaMaestraEnum.JERARQUIA_ALTERACION_MAGNETICO });
            Magneticos = lstKeys.Where(x => x.bActivo && x.iIdSistemaEntidad == (long)TablaMaestraEnum.JERARQUIA_ALTERACION_MAGNETICO).OrderBy(e => e.vAbreviatura).ToObservableCollection();

            lstKeys.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = (long)TablaMaestraEnum.MUESTRA_DENSIDAD_FRACTURACION });
            DensidadesF = lstKeys.Where(x => x.bActivo && x.iIdSistemaEntidad == (long)TablaMaestraEnum.MUESTRA_DENSIDAD_FRACTURACION).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }
             
        /// <summary>
        /// The four catalog helpers share one pattern. The plain list holds the active entries
        /// ordered by description. A placeholder with no id is then appended to the source, and the
        /// *Aux list is built from that, so only *Aux offers the blank choice.
        /// </summary>
        private async Task FillEstilos()
        {
            var lstAlte = await _sqliteServiceAlteracionEstiloEnt.GetAll();
            Estilos = lstAlte.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            lstAlte.Add(new AlteracionEstiloEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            EstilosAux = lstAlte.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        private async Task FillMinerales()
        {
            var lstAlte = await _sqliteServiceMineralEnt.GetAll();
            Minerales = lstAlte.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            lstAlte.Add(new MineralEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            MineralesAux = lstAlte.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        private async Task FillIntensidades()
        {
            var lstAlte = await _sqliteServiceAlteracionIntensidadEnt.GetAll();
            Intensidades = lstAlte.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            lstAlte.Add(new AlteracionIntensidadEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            IntensidadesAux = lstAlte.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        private async Task FillAlteraciones()
        {
            var lstAlte = await _sqliteServiceAlteracionEnt.GetAll();
            Alteraciones = lstAlte.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
            lstAlte.Add(new AlteracionEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            AlteracionesAux = lstAlte.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }
        #endregion
        #region objetos
        /// <summary>
        /// Raised once per load, with 1 for a new record and 2 for an edit.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);
        public event DelegateOptionMenu onOptionsMenu;
        /// <summary>
        /// The text inputs start as empty strings, so Trim and parse checks begin from blank rather
        /// than null.
        /// </summary>
        private string desde = string.Empty;
        private string hasta = string.Empty;
        private string observacion = string.Empty;
        private string susceptibi = string.Empty;
        private string vCanal = string.Empty;
        /// <summary>
        /// Backing fields for the *Text label properties. They are filled from the selections only
        /// when an existing record is loaded.
        /// </summary>
        public string alteracion1Text = string.Empty;
        public string intensidad1Text = string.Empty;
        public string estilo1Text = string.Empty;
        public string mineral1Text = string.Empty;
        public string alteracion2Text = string.Empty;
        public string intensidad2Text = string.Empty;
        public string estilo2Text = string.Empty;
        public string mineral2Text = string.Empty;
        public string alteracion3Text = string.Empty;
        public string intensidad3Text = string.Empty;
        public string estilo3Text = string.Empty;
        public string mineral3Text = string.Empty;
        public string magneticoText = string.Empty;
        public string densidadText = string.Empty;

        /// <summary>
        /// The catalog list without a placeholder. It is replaced wholesale on each load rather
        /// than edited in place.
        /// </summary>
        public ObservableCollection<AlteracionEnt> Alteraciones
        {
            get
            {
                return alteraciones;
            }
            set
            {
                SetProperty(ref alteraciones, value);
            }
        }

        /// <summary>
        /// Kept as text so the user can type freely. It is parsed only in ValidateCanalAlteracion
        /// and FillCanalAlteracion.
        /// </summary>
        public string Desde
        {
            get { return desde; }
            set
            {
                SetProperty(ref desde, value);
            }
        }


        public string Hasta
        {
            get { return hasta; }
            set
            {
                SetProperty(ref hasta, value);
            }
        }

        /// <summary>
        /// The same active entries plus the placeholder. The slot 2 and 3 lookups in OnAppearing
        /// read this list.
        /// </summary>
        public ObservableCollection<AlteracionEnt> AlteracionesAux
        {
            get
            {
                return alteracionesAux;
            }
            set
            {
                SetProperty(ref alteracionesAux, value);
            }
        }

        public ObservableCollection<AlteracionIntensidadEnt> Intensidades
        {
            get
            {
                return intensidades;
            }
            set
            {
                SetProperty(ref intensidades, value);
            }
        }
                
        /// <summary>
        /// Required by validation, so a null value here blocks saving.
        /// </summary>
        public AlteracionEnt SelectedAlteracion1
        {
            get
            {
                return selectedAlteracion1;
            }
            set
            {
                SetProperty(ref selectedAlteracion1, value);
            }
        }

        /// <summary>
        /// Optional. A null value or the placeholder is saved as a null id.
        /// </summary>
        public AlteracionEnt SelectedAlteracion2
        {
            get
            {
                return selectedAlteracion2;
            }
            set
            {
                SetProperty(ref selectedAlteracion2, value);
            }
        }

        public AlteracionEnt SelectedAlteracion3
        {
            get
            {
                return selectedAlteracion3;
            }
            set
            {
                SetProperty(ref selectedAlteracion3, value);
            }
        }

        public ObservableCollection<AlteracionIntensidadEnt> IntensidadesAux
        {
            get
            {
                return intensidadesAux;
            }
            set
            {
                SetProperty(ref intensidadesAux, value);
            }
        }

        /// <summary>
        /// Required, like SelectedAlteracion1.
        /// </summary>
        public AlteracionIntensidadEnt SelectedIntensidad1
        {
            get
            {
                return selectedIntensidad1;
            }
            set
            {
                SetProperty(ref selectedIntensidad1, value);
            }
        }

        /// <summary>
        /// Optional, with the same null rule as the other slot-2 selections.
        /// </summary>
        public AlteracionIntensidadEnt SelectedIntensidad2
        {
            get
            {
                return selectedIntensidad2;
            }
            set
            {
                SetProperty(ref selectedIntensidad2, value);
            }
        }

        public AlteracionIntensidadEnt SelectedIntensidad3
        {
            get
            {
                return selectedIntensidad3;
            }
            set
            {
                SetProperty(ref selectedIntensidad3, value);
            }
        }

        public ObservableCollection<AlteracionEstiloEnt> Estilos
        {
            get
            {
                return estilos;
            }
            set
            {
                SetProperty(ref estilos, value);
            }
        }

        public ObservableCollection<AlteracionEstiloEnt> EstilosAux
        {
            get
            {
                return estilosAux;
            }
            set
            {
                SetProperty(ref estilosAux, value);
            }
        }

        /// <summary>
        /// Required: validation rejects a null style in slot 1.
        /// </summary>
        public AlteracionEstiloEnt SelectedEstilo1
        {
            get
            {
                return selectedEstilo1;
            }
            set
            {
                SetProperty(ref selectedEstilo1, value);
            }
        }

        public AlteracionEstiloEnt SelectedEstilo2
        {
            get
            {
                return selectedEstilo2;
            }
            set
            {
                SetProperty(ref selectedEstilo2, value);
            }
        }

        public AlteracionEstiloEnt SelectedEstilo3
        {
            get
            {
                return selectedEstilo3;
            }
            set
            {
                SetProperty(ref selectedEstilo3, value);
            }
        }

        public ObservableCollection<MineralEnt> Minerales
        {
            get
            {
                return minerales;
            }
            set
            {
                SetProperty(ref minerales, value);
            }
        }

        public ObservableCollection<MineralEnt> MineralesAux
        {
            get
            {
                return mineralesAux;
            }
            set
            {
                SetProperty(ref mineralesAux, value);
            }
        }

        /// <summary>
        /// Required: validation rejects a null mineral in slot 1.
        /// </summary>
        public MineralEnt SelectedMineral1
        {
            get
            {
                return selectedMineral1;
            }
            set
            {
                SetProperty(ref selectedMineral1, value);
            }
        }

        public MineralEnt SelectedMineral2
        {
            get
            {
                return selectedMineral2;
            }
            set
            {
                SetProperty(ref selectedMineral2, value);
            }
        }

        public MineralEnt SelectedMineral3
        {
            get
            {
                return selectedMineral3;
            }
            set
            {
                SetProperty(ref selectedMineral3, value);
            }
        }

        /// <summary>
        /// Magnetic classes plus one placeholder that carries the magnetic entity id.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> Magneticos
        {
            get
            {
                return magneticos;
            }
            set
            {
                SetProperty(ref magneticos, value);
            }
        }

        /// <summary>
        /// Optional. A null value is saved as a null iIdMagnetico.
        /// </summary>
        public SistemaPrefijoEnt SelectedMagnetico
        {
            get
            {
                return selectedMagnetico;
            }
            set
            {
                SetProperty(ref selectedMagnetico, value);
            }
        }

        /// <summary>
        /// Fracture densities plus their own placeholder.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> DensidadesF
        {
            get
            {
                return densidadesF;
            }
            set
            {
                SetProperty(ref densidadesF, value);
            }
        }

        /// <summary>
        /// Optional. A null value is saved as a null iIdDensidadFracturacion.
        /// </summary>
        public SistemaPrefijoEnt SelectedDensidadFractu
        {
            get
            {
                return selectedDensidadFractu;
            }
            set
            {
                SetProperty(ref selectedDensidadFractu, value);
            }
        }

        public string Observacion
        {
            get { return observacion; }
            set
            {
                SetProperty(ref observacion, value);
            }
        }

        /// <summary>
        /// Empty or whitespace text is saved as 0. Any other text must parse as a number.
        /// </summary>
        public string Susceptibi
        {
            get { return susceptibi; }
            set
            {
                SetProperty(ref susceptibi, value);
            }
        }

        /// <summary>
        /// Record types. Choosing one of them can switch to another canal page through
        /// SelectedTiposRegistro.
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get
            {
                return tiposRegistro;
            }
            set
            {
                SetProperty(ref tiposRegistro, value);
            }
        }

        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get
            {
                return selectedTiposRegistro;
            }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                // Selecting any type other than aux hands off to NavigateTo.ToCanalPage with the
                // current canal. The programmatic selection in OnAppearing equals aux and stays on
                // this page. Nothing happens when the value or CurrentCanal is null.
                if(aux != SelectedTiposRegistro)
                    if (SelectedTiposRegistro != null)
                        if (CurrentCanal != null)
                            NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);
            }
        }

        /// <summary>
        /// The canal label, copied from CurrentCanal.vCanal on each load.
        /// </summary>
        public string VCanal
        {
            get { return vCanal; }
            set
            {
                SetProperty(ref vCanal, value);
            }
        }
        
        /// <summary>
        /// Backing stores for the bound lists and selections above. They are replaced by the
        /// loaders and by the pickers.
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
        private ObservableCollection<SistemaPrefijoEnt> magneticos;
        private SistemaPrefijoEnt selectedMagnetico;
        private ObservableCollection<SistemaPrefijoEnt> densidadesF;
        private SistemaPrefijoEnt selectedDensidadFractu;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;
        #region Getter_Setter_Text
        /// <summary>
        /// Display text for a selection. It is set only when an existing record is loaded, and
        /// picking another entry does not change it in the code shown here.
        /// </summary>
        public string Alteracion1Text
        {
            get { return alteracion1Text; }
            set
            {
                SetProperty(ref alteracion1Text, value);
            }
        }

        public string Intensidad1Text
        {
            get { return intensidad1Text; }
            set
            {
                SetProperty(ref intensidad1Text, value);
            }
        }

        public string Estilo1Text
        {
            get { return estilo1Text; }
            set
            {
                SetProperty(ref estilo1Text, value);
            }
        }

        public string Mineral1Text
        {
            get { return mineral1Text; }
            set
            {
                SetProperty(ref mineral1Text, value);
            }
        }

        public string Alteracion2Text
        {
            get { return alteracion2Text; }
            set
            {
                SetProperty(ref alteracion2Text, value);
            }
        }

        public string Intensidad2Text
        {
            get { return intensidad2Text; }
            set
            {
                SetProperty(ref intensidad2Text, value);
            }
        }

        public string Estilo2Text
        {
            get { return estilo2Text; }
            set
            {
                SetProperty(ref estilo2Text, value);
            }
        }

        public string Mineral2Text
        {
            get { return mineral2Text; }
            set
            {
                SetProperty(ref mineral2Text, value);
            }
        }

        public string Alteracion3Text
        {
            get { return alteracion3Text; }
            set
            {
                SetProperty(ref alteracion3Text, value);
            }
        }

        public string Intensidad3Text
        {
            get { return intensidad3Text; }
            set
            {
                SetProperty(ref intensidad3Text, value);
            }
        }

        public string Estilo3Text
        {
            get { return estilo3Text; }
            set
            {
                SetProperty(ref estilo3Text, value);
            }
        }

        public string Mineral3Text
        {
            get { return mineral3Text; }
            set
            {
                SetProperty(ref mineral3Text, value);
            }
        }

        public string MagneticoText
        {
            get { return magneticoText; }
            set
            {
                SetProperty(ref magneticoText, value);
            }
        }

        public string DensidadText
        {
            get { return densidadText; }
            set
            {
                SetProperty(ref densidadText, value);
            }
        }

        #endregion



        /// <summary>
        /// Label texts come from Idiomas. The ": " suffix and the " (*)" suffix are added here, and
        /// " (*)" appears only on Desde and Hasta, the two text fields that ValidateCanalAlteracion
        /// always requires.
        /// </summary>
        public string TitNroCanal
        {
            get
            {
                return $"{Idiomas.TitNroCanal}: ";
            }
        }
        public string TitOpciones
        {
            get
            {
                return $"{Idiomas.TitOpciones}: ";
            }
        }
        public string TitDesde
        {
            get
            {
                return $"{Idiomas.TitDesde} (*)";
            }
        }
        /// <summary>
        /// These titles pass through to Idiomas and are read again on each access.
        /// </summary>
        public string TitHasta { get => $"{Idiomas.TitHasta} (*)"; }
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
