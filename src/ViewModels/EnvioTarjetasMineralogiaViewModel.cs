/*
 * Backs a mineralogy card screen for one sample: it loads the sample's saved mineralogy record,
 * fills the pickers, lets the user edit and save the record, and lets the user delete it. Every
 * load, save and delete branches on Variables.OnLine. When online it uses ProcessAllDataServer and
 * a SynchronizationViewModel that sends the whole card bundle. When offline it reads and writes
 * the local SQLite services. CurrentTarjeta must be assigned before the page appears, because
 * OnAppearing and FillTarjetaMineralogia read its sample id. CurrentTarjetaMineralogia holds the
 * loaded or last saved record and decides between insert and update. The onOptionsMenu event
 * reports 1 when no record exists yet and 2 once one does.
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
    /// Holds the picker sources, the selections and the text inputs of the mineralogy form.
    /// OnAppearing fills them, SaveCommandExecute turns them into a TarjetaMineralogiaEnt, and
    /// DeleteCommandExecute removes that record.
    /// </summary>
    public class EnvioTarjetasMineralogiaViewModel : BaseViewModel
    {
        #region Propiedades
        /// <summary>
        /// The sample whose card is being edited. OnAppearing reads its vMuestra for VTarjeta
        /// without a null check, and saving reads its iIdMuestra and iIdProyecto, so it has to be
        /// set before the page is shown.
        /// </summary>
        public MuestraEnt CurrentTarjeta { get; set; }
        /// <summary>
        /// Null means no mineralogy record exists yet for the sample. SaveCommandExecute then
        /// creates a new id, and otherwise it keeps the stored id and creation data. After each
        /// successful local write or server send it is replaced with the entity that was just
        /// built.
        /// </summary>
        public TarjetaMineralogiaEnt CurrentTarjetaMineralogia { get; set; }
        /// <summary>
        /// Server client used only while Variables.OnLine is true. It is queried for the card
        /// record, the picker lists and the sibling card sections that go into the send bundle.
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Re-entry flag for SaveCommandExecute. While one save is awaiting, a second tap on the
        /// command finds it true and returns false without doing anything.
        /// </summary>
        private bool EnEjecucion;
        /// <summary>
        /// Text of the first mineral percentage. Validation requires it to parse to a number
        /// greater than 0 and at most 100, so "0" and "100.5" are rejected and "100" passes.
        /// </summary>
        string mineralPercent1 = string.Empty;
        public string MineralPercent1
        {
            get { return mineralPercent1; }
            set { SetProperty(ref mineralPercent1, value); }
        }

        /// <summary>
        /// Optional second mineral percentage. An empty or blank value skips validation and is
        /// stored as null by FillTarjetaMineralogia.
        /// </summary>
        string mineralPercent2 = string.Empty;
        public string MineralPercent2
        {
            get { return mineralPercent2; }
            set { SetProperty(ref mineralPercent2, value); }
        }

        /// <summary>
        /// Optional third mineral percentage, with the same empty-means-null and (0, 100] rules as
        /// the second.
        /// </summary>
        string mineralPercent3 = string.Empty;
        public string MineralPercent3
        {
            get { return mineralPercent3; }
            set { SetProperty(ref mineralPercent3, value); }
        }
        /// <summary>
        /// Active styles sorted by description, without the placeholder entry. The first style is
        /// restored from this list in the offline branch, and validation requires that first style
        /// to be chosen.
        /// </summary>
        ObservableCollection<MineralEstiloEnt> estilos;
        public ObservableCollection<MineralEstiloEnt> Estilos
        {
            get { return estilos; }
            set
            {
                SetProperty(ref estilos, value);
            }
        }

        /// <summary>
        /// Like Estilos but with an extra placeholder whose description is Idiomas.MsgInitPicker
        /// and whose id is unset. Choosing the placeholder for style 2 or 3 stores a null style id.
        /// </summary>
        ObservableCollection<MineralEstiloEnt> estilosAux;
        public ObservableCollection<MineralEstiloEnt> EstilosAux
        {
            get { return estilosAux; }
            set
            {
                SetProperty(ref estilosAux, value);
            }
        }
        /// <summary>
        /// Required style. ValidateTarjetalMineralogia stops the save when it is null. Its
        /// iIdMineralEstilo goes to iIdMineralEstilo1.
        /// </summary>
        MineralEstiloEnt selectedEstilo1;
        public MineralEstiloEnt SelectedEstilo1
        {
            get { return selectedEstilo1; }
            set
            {
                SetProperty(ref selectedEstilo1, value);
            }
        }

        /// <summary>
        /// Optional style. When the stored iIdMineralEstilo2 is null, the restore lookup in
        /// EstilosAux matches the placeholder because its id is also null.
        /// </summary>
        MineralEstiloEnt selectedEstilo2;
        public MineralEstiloEnt SelectedEstilo2
        {
            get { return selectedEstilo2; }
            set
            {
                SetProperty(ref selectedEstilo2, value);
            }
        }

        /// <summary>
        /// Optional style restored from EstilosAux in the same way as the second. The placeholder
        /// leaves Estilo3Text unchanged.
        /// </summary>
        MineralEstiloEnt selectedEstilo3;
        public MineralEstiloEnt SelectedEstilo3
        {
            get { return selectedEstilo3; }
            set
            {
                SetProperty(ref selectedEstilo3, value);
            }
        }
   

        /// <summary>
        /// Active minerals sorted by description, without a placeholder. This is the source for the
        /// required first mineral.
        /// </summary>
        ObservableCollection<MineralEnt> minerales;
        public ObservableCollection<MineralEnt> Minerales
        {
            get { return minerales; }
            set
            {
                SetProperty(ref minerales, value);
            }
        }
        /// <summary>
        /// Active minerals plus one placeholder entry (description MsgInitPicker, no id), sorted by
        /// description. This is the source for the optional second and third minerals.
        /// </summary>
        ObservableCollection<MineralEnt> mineralesAux;
        public ObservableCollection<MineralEnt> MineralesAux
        {
            get { return mineralesAux; }
            set
            {
                SetProperty(ref mineralesAux, value);
            }
        }

        /// <summary>
        /// Required mineral. A null value fails validation before anything is built or sent.
        /// </summary>
        MineralEnt selectedMineral1;
        public MineralEnt SelectedMineral1
        {
            get { return selectedMineral1; }
            set
            {
                SetProperty(ref selectedMineral1, value);
            }
        }
        /// <summary>
        /// Optional mineral. A placeholder selection yields a null iIdMineral2 in the saved entity.
        /// </summary>
        MineralEnt selectedMineral2;
        public MineralEnt SelectedMineral2
        {
            get { return selectedMineral2; }
            set
            {
                SetProperty(ref selectedMineral2, value);
            }
        }

        /// <summary>
        /// Optional mineral. Restoring it from MineralesAux with a null stored id selects the
        /// placeholder, and Mineral3Text then stays as it was.
        /// </summary>
        MineralEnt selectedMineral3;
        public MineralEnt SelectedMineral3
        {
            get { return selectedMineral3; }
            set
            {
                SetProperty(ref selectedMineral3, value);
            }
        }
        /// <summary>
        /// Active prefixes whose iIdSistemaEntidad is 3, plus a placeholder tagged with entity 3 so
        /// that it passes the same filter. The list is ordered by vAbreviatura.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> jarositas;
        public ObservableCollection<SistemaPrefijoEnt> Jarositas
        {
            get { return jarositas; }
            set
            {
                SetProperty(ref jarositas, value);
            }
        }

        /// <summary>
        /// Its iIdSistemaPrefijo is saved as iIdJarosita. The placeholder has no id, so choosing it
        /// saves null.
        /// </summary>
        SistemaPrefijoEnt selectedJarosita;
        public SistemaPrefijoEnt SelectedJarosita
        {
            get { return selectedJarosita; }
            set
            {
                SetProperty(ref selectedJarosita, value);
            }
        }

        /// <summary>
        /// Active prefixes of entity 5 plus their own placeholder, ordered by vAbreviatura.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> hematitas;
        public ObservableCollection<SistemaPrefijoEnt> Hematitas
        {
            get { return hematitas; }
            set
            {
                SetProperty(ref hematitas, value);
            }
        }

        /// <summary>
        /// Saved as iIdHematita. It is restored by matching iIdSistemaPrefijo against the stored
        /// id.
        /// </summary>
        SistemaPrefijoEnt selectedHematita;
        public SistemaPrefijoEnt SelectedHematita
        {
            get { return selectedHematita; }
            set
            {
                SetProperty(ref selectedHematita, value);
            }
        }

        /// <summary>
        /// Active prefixes of entity 6 plus their own placeholder, ordered by vAbreviatura.
        /// </summary>
        ObservableCollection<SistemaPrefijoEnt> geotitas;
        public ObservableCollection<SistemaPrefijoEnt> Geotitas
        {
            get { return geotitas; }
            set
            {
                SetProperty(ref geotitas, value);
            }
        }

        /// <summary>
        /// Saved as iIdGoetita and restored from that same field.
        /// </summary>
        SistemaPrefijoEnt selectedGeotita;
        public SistemaPrefijoEnt SelectedGeotita
        {
            get { return selectedGeotita; }
            set
            {
                SetProperty(ref selectedGeotita, value);
            }
        }

        /// <summary>
        /// Optional percentage. When it is blank after trimming it is saved as null. Otherwise it
        /// must parse and lie in (0, 100].
        /// </summary>
        string limonitaPercent = string.Empty;
        public string LimonitaPercent
        {
            get { return limonitaPercent; }
            set { SetProperty(ref limonitaPercent, value); }
        }

        /// <summary>
        /// Optional numeric value. Validation only checks that it parses, with no range limit. A
        /// blank value is saved as null.
        /// </summary>
        string venilla = string.Empty;
        public string Venilla
        {
            get { return venilla; }
            set { SetProperty(ref venilla, value); }
        }
        string observacion = string.Empty;
        public string Observacion
        {
            get { return observacion; }
            set { SetProperty(ref observacion, value); }
        }

        /// <summary>
        /// Copied from Variables.Proyectos on every full load.
        /// </summary>
        ObservableCollection<ProyectoEnt> proyectos;
        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get { return proyectos; }
            set { SetProperty(ref proyectos, value); }
        }

        /// <summary>
        /// Selecting a project also writes it to Variables.CurrentProyecto. Every assignment here,
        /// including the defaults and restores in OnAppearing, therefore changes that shared value.
        /// A null assignment leaves the shared value untouched.
        /// </summary>
        ProyectoEnt selectedProyectos;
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

        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        /// <summary>
        /// Changing the record type leaves this card for the page of the chosen type through
        /// NavigateTo.ToTarjetaPage. A value equal to aux, or null, does not navigate. This is why
        /// OnAppearing assigns aux first and then sets this property to the same entry.
        /// </summary>
        SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null)
                {
                    NavigateTo.ToTarjetaPage(page, SelectedTiposRegistro, CurrentTarjeta);
                }
            }
        }

        /// <summary>
        /// The record type that belongs to this page, the prefix with id 2686. The
        /// SelectedTiposRegistro setter compares against it to tell a user change from the initial
        /// selection.
        /// </summary>
        SistemaPrefijoEnt aux;

        /// <summary>
        /// The sample's vMuestra, shown as the card number. It is set on each full load.
        /// </summary>
        string vTarjeta = string.Empty;
        public string VTarjeta
        {
            get { return vTarjeta; }
            set { SetProperty(ref vTarjeta, value); }
        }

        #endregion

        #region Constructores
        /// <summary>
        /// Only creates services and empty collections. No data is loaded until OnAppearing runs.
        /// </summary>
        public EnvioTarjetasMineralogiaViewModel(Page page)
            : base(page)
        {
            Title = Helpers.Idiomas.TitTarjetas;
            IsBusyMessage = Helpers.Idiomas.MsgEspereUnMomento;
            // The local services are created once per view model and are used by the offline
            // branches of load, save and delete.
            this._sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            this._sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            this._sqliteServiceMineralEstiloEnt = new SqliteServiceMineralEstiloEnt();
            this._sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            this._sqliteServiceAlteracionEstiloEnt = new SqliteServiceAlteracionEstiloEnt();
            this._sqliteServiceTarjetaMineralogiaEnt = new SqliteServiceTarjetaMineralogiaEnt();
            // Starts the picker sources as empty collections so that bindings have a non-null list
            // before the asynchronous load replaces them.
            this.Minerales = new ObservableCollection<MineralEnt>();
            this.Estilos = new ObservableCollection<MineralEstiloEnt>();
            this.Jarositas = new ObservableCollection<SistemaPrefijoEnt>();
            this.Hematitas = new ObservableCollection<SistemaPrefijoEnt>();
            this.Geotitas = new ObservableCollection<SistemaPrefijoEnt>();
        }

        #endregion

        /// <summary>
        /// async void, so exceptions must not escape. Everything after the guard sits in try/catch,
        /// and any failure is shown as an alert while IsBusy is cleared in finally.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Variables.CurrentPage holds the name of the last page that loaded. When it already
            // names this view model the method returns early, so showing the page again does not
            // reload the form and overwrite the user's edits.
            if (Variables.CurrentPage == nameof(EnvioTarjetasMineralogiaViewModel))
            {
                return;
            }

            Variables.CurrentPage = nameof(EnvioTarjetasMineralogiaViewModel);
            // Clears the navigation history through NavigateTo.ClearPages before the form is
            // loaded.
            NavigateTo.ClearPages(page);

            IsBusy = true;
            try
            {
                // Without a CurrentTarjeta no fetch is made and CurrentTarjetaMineralogia keeps
                // whatever value it had.
                if (CurrentTarjeta != null)
                {
                    if (Variables.OnLine)
                    {
                        // The server returns a list, and only its first element is used. An empty
                        // list leaves CurrentTarjetaMineralogia null, so the form opens as a new
                        // record.
                        var tarjetaMineralogiaEnt = await processDataServer.GetAllTarjetaMineralogia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                        CurrentTarjetaMineralogia = tarjetaMineralogiaEnt.FirstOrDefault();
                    }
                    else
                    {
                        // The cast to Guid throws when iIdMuestra is null, and the exception ends
                        // in the catch alert.
                        TarjetaMineralogiaEnt tarjetaMineralogiaEnt = await _sqliteServiceTarjetaMineralogiaEnt.GetByMuestra((Guid)CurrentTarjeta.iIdMuestra);
                        CurrentTarjetaMineralogia = tarjetaMineralogiaEnt;
                    }
                }

                //Mostrar opciones
                if (CurrentTarjetaMineralogia == null)
                {
                    // The view receives 1 when no record exists and 2 when one exists, and sets
                    // its options menu from that value.
                    onOptionsMenu?.Invoke(1);
                }
                else
                {
                    onOptionsMenu?.Invoke(2);
                }

                //Proyectos
                Proyectos = Variables.Proyectos.ToObservableCollection();
                // Defaults to the first project, or null when the list is empty. When a record
                // exists, the branch below replaces this with the sample's own project.
                SelectedProyectos = proyectos.FirstOrDefault();

                if (Variables.OnLine)
                {
                    // Collects the prefixes of entities 83, 3, 5 and 6 in one list. Each picker is
                    // later filtered from it by iIdSistemaEntidad.
                    List<SistemaPrefijoEnt> prefijos = new List<SistemaPrefijoEnt>();

                    #region Tipos Registro
                    var oSistemaResgistro = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 83, "es-PE");
                    foreach (var item in oSistemaResgistro)
                        prefijos.Add(item);

                    var oJarositas = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 3, "es-PE");
                    foreach (var item in oJarositas)
                        prefijos.Add(item);

                    var oHematitas = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 5, "es-PE");
                    foreach (var item in oHematitas)
                        prefijos.Add(item);

                    var oGeotitas = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 6, "es-PE");
                    foreach (var item in oGeotitas)
                        prefijos.Add(item);

                    // The record-type picker gets only entity 83 and no placeholder.
                    TiposRegistro = prefijos.Where((x) => x.iIdSistemaEntidad == 83).ToList().ToObservableCollection();
                    // aux must be assigned before SelectedTiposRegistro. If the order were
                    // reversed, the setter would see a value different from aux and navigate away
                    // during loading.
                    aux = TiposRegistro.Where((x) => x.iIdSistemaPrefijo == 2686).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where((x) => x.iIdSistemaPrefijo == 2686).FirstOrDefault();
                    #endregion

                    #region Minerales
                    var minerales = await processDataServer.GetAllMineral(Variables.CurrentSede, "es-PE");
                    // Minerales is built before the placeholder is added, so it never contains
                    // one.
                    Minerales = minerales.Where((x) => x.bActivo).OrderBy((e) => e.vDescripcion).ToObservableCollection();
                    // Adding the placeholder to the fetched list changes that list itself. The
                    // restore lookup for SelectedMineral1 below searches this list, so it can see
                    // the placeholder too.
                    minerales.Add(new MineralEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    MineralesAux = minerales.Where((x) => x.bActivo).OrderBy((e) => e.vDescripcion).ToObservableCollection();
                    #endregion

                    #region Estilos
                    // Styles follow the same pattern as minerals. Estilos is built from the raw
                    // list first, and EstilosAux is built after the placeholder has been added.
                    var estilos = await processDataServer.GetAllMineralEstilo(Variables.CurrentSede, "es-PE");
                    Estilos = estilos.Where((x) => x.bActivo).OrderBy((e) => e.vDescripcion).ToObservableCollection();
                    estilos.Add(new MineralEstiloEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    EstilosAux = estilos.Where((x) => x.bActivo).OrderBy((e) => e.vDescripcion).ToObservableCollection();
                    #endregion

                    #region Jarositas, Hematitas y Geotitas

                    // Each placeholder is added just before the filter for its entity and carries
                    // that entity id, so each picker receives exactly one placeholder.
                    prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 3 });
                    Jarositas = prefijos.Where((x) => x.bActivo && x.iIdSistemaEntidad == 3).OrderBy((e) => e.vAbreviatura).ToObservableCollection();
                    prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 5 });
                    Hematitas = prefijos.Where((x) => x.bActivo && x.iIdSistemaEntidad == 5).OrderBy((e) => e.vAbreviatura).ToObservableCollection();
                    prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 6 });
                    Geotitas = prefijos.Where((x) => x.bActivo && x.iIdSistemaEntidad == 6).OrderBy((e) => e.vAbreviatura).ToObservableCollection();

                    #endregion

                    //Se está enviando la tarjeta
                    VTarjeta = CurrentTarjeta.vMuestra;

                    //Actualizar Tarjeta
                    if (CurrentTarjetaMineralogia != null)
                    {
                        //Settear proyecto
                        SelectedProyectos = proyectos.Where((x) => x.iIdProyecto == CurrentTarjeta.iIdProyecto).FirstOrDefault();

                        // In this branch minerales and estilos are the local lists just fetched,
                        // which now include the placeholder. The second and third lookups use the
                        // Aux collections.
                        SelectedMineral1 = minerales.Where((mi) => mi.iIdMineral == CurrentTarjetaMineralogia.iIdMineral1).FirstOrDefault();
                        SelectedMineral2 = mineralesAux.Where((mi) => mi.iIdMineral == CurrentTarjetaMineralogia.iIdMineral2).FirstOrDefault();
                        SelectedMineral3 = mineralesAux.Where((mi) => mi.iIdMineral == CurrentTarjetaMineralogia.iIdMineral3).FirstOrDefault();

                        //Estilos
                        SelectedEstilo1 = estilos.Where((mi) => mi.iIdMineralEstilo == CurrentTarjetaMineralogia.iIdMineralEstilo1).FirstOrDefault();
                        SelectedEstilo2 = estilosAux.Where((mi) => mi.iIdMineralEstilo == CurrentTarjetaMineralogia.iIdMineralEstilo2).FirstOrDefault();
                        SelectedEstilo3 = estilosAux.Where((mi) => mi.iIdMineralEstilo == CurrentTarjetaMineralogia.iIdMineralEstilo3).FirstOrDefault();

                        // The percentages come back through ToString, so a null value shows as an
                        // empty field. Validation treats an empty field as not given, which
                        // round-trips the null.
                        MineralPercent1 = CurrentTarjetaMineralogia.fPorcentajeMineral1.ToString();
                        MineralPercent2 = CurrentTarjetaMineralogia.fPorcentajeMineral2.ToString();
                        MineralPercent3 = CurrentTarjetaMineralogia.fPorcentajeMineral3.ToString();

                        // Each prefix selection is restored by matching iIdSistemaPrefijo with the
                        // stored id. An id that is not in the active list leaves the selection
                        // null.
                        SelectedJarosita = Jarositas.Where((x) => x.iIdSistemaPrefijo == CurrentTarjetaMineralogia.iIdJarosita).FirstOrDefault();
                        SelectedHematita = Hematitas.Where((x) => x.iIdSistemaPrefijo == CurrentTarjetaMineralogia.iIdHematita).FirstOrDefault();
                        SelectedGeotita = Geotitas.Where((x) => x.iIdSistemaPrefijo == CurrentTarjetaMineralogia.iIdGoetita).FirstOrDefault();
                        LimonitaPercent = CurrentTarjetaMineralogia.fPorcentajeLimonita.ToString();
                        Venilla = CurrentTarjetaMineralogia.fVenilla.ToString();
                        Observacion = CurrentTarjetaMineralogia.vObservacion;

                        //Variables
                        if (SelectedMineral1 != null)
                        {
                            if (SelectedMineral1.iIdMineral != null)
                                Mineral1Text = SelectedMineral1.vDescripcion;
                        }
                        if (SelectedEstilo1 != null)
                        {
                            if (SelectedEstilo1.iIdMineralEstilo != null)
                                Estilo1Text = SelectedEstilo1.vDescripcion;
                        }

                        if (SelectedMineral2 != null)
                        {
                            if (SelectedMineral2.iIdMineral != null)
                                Mineral2Text = SelectedMineral2.vDescripcion;
                        }
                        if (SelectedEstilo2 != null)
                        {
                            if (SelectedEstilo2.iIdMineralEstilo != null)
                                Estilo2Text = SelectedEstilo2.vDescripcion;
                        }

                        if (SelectedMineral3 != null)
                        {
                            if (SelectedMineral3.iIdMineral != null)
                                Mineral3Text = SelectedMineral3.vDescripcion;
                        }
                        if (SelectedEstilo3 != null)
                        {
                            if (SelectedEstilo3.iIdMineralEstilo != null)
                                Estilo3Text = SelectedEstilo3.vDescripcion;
                        }

                        if (SelectedJarosita != null)
                        {
                            if (SelectedJarosita.iIdSistemaPrefijo != null)
                                JarositaText = SelectedJarosita.vDescripcion;
                        }
                        if (SelectedHematita != null)
                        {
                            if (SelectedHematita.iIdSistemaPrefijo != null)
                                HematitaText = SelectedHematita.vDescripcion;
                        }
                        if (SelectedGeotita != null)
                        {
                            if (SelectedGeotita.iIdSistemaPrefijo != null)
                                GeotitaText = SelectedGeotita.vDescripcion;
                        }
                    }
                }
                else
                {
                    // Offline loading uses the helper methods, which read the same groups from
                    // SQLite and shape them the same way as the online branch.
                    await FillTiposRegistro();
                    // As in the online branch, aux is set first so that the following assignment
                    // does not trigger navigation.
                    aux = TiposRegistro.Where((x) => x.iIdSistemaPrefijo == 2686).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where((x) => x.iIdSistemaPrefijo == 2686).FirstOrDefault();

                    //Llenar picker minerales
                    await FillMinerales();

                    //Llenar picker estilos
                    await FillEstilos();

                    //Llenar Jarositas, Hematitas y Geotitas
                    await FillOthers();

                    //Se está enviando la tarjeta
                    VTarjeta = CurrentTarjeta.vMuestra;

                    //Actualizar Tarjeta
                    if (CurrentTarjetaMineralogia != null)
                    {
                        //Settear proyecto
                        SelectedProyectos = proyectos.Where((x) => x.iIdProyecto == CurrentTarjeta.iIdProyecto).FirstOrDefault();

                        // Here minerales is the field, the list without a placeholder. Restore
                        // then reads MineralesAux for minerals 2 and 3.
                        SelectedMineral1 = minerales.Where((mi) => mi.iIdMineral == CurrentTarjetaMineralogia.iIdMineral1).FirstOrDefault();
                        SelectedMineral2 = mineralesAux.Where((mi) => mi.iIdMineral == CurrentTarjetaMineralogia.iIdMineral2).FirstOrDefault();
                        SelectedMineral3 = mineralesAux.Where((mi) => mi.iIdMineral == CurrentTarjetaMineralogia.iIdMineral3).FirstOrDefault();

                        //Estilos
                        SelectedEstilo1 = Estilos.Where((mi) => mi.iIdMineralEstilo == CurrentTarjetaMineralogia.iIdMineralEstilo1).FirstOrDefault();
                        SelectedEstilo2 = EstilosAux.Where((mi) => mi.iIdMineralEstilo == CurrentTarjetaMineralogia.iIdMineralEstilo2).FirstOrDefault();
                        SelectedEstilo3 = EstilosAux.Where((mi) => mi.iIdMineralEstilo == CurrentTarjetaMineralogia.iIdMineralEstilo3).FirstOrDefault();

                        MineralPercent1 = CurrentTarjetaMineralogia.fPorcentajeMineral1.ToString();
                        MineralPercent2 = CurrentTarjetaMineralogia.fPorcentajeMineral2.ToString();
                        MineralPercent3 = CurrentTarjetaMineralogia.fPorcentajeMineral3.ToString();

                        SelectedJarosita = Jarositas.Where((x) => x.iIdSistemaPrefijo == CurrentTarjetaMineralogia.iIdJarosita).FirstOrDefault();
                        SelectedHematita = Hematitas.Where((x) => x.iIdSistemaPrefijo == CurrentTarjetaMineralogia.iIdHematita).FirstOrDefault();
                        SelectedGeotita = Geotitas.Where((x) => x.iIdSistemaPrefijo == CurrentTarjetaMineralogia.iIdGoetita).FirstOrDefault();
                        LimonitaPercent = CurrentTarjetaMineralogia.fPorcentajeLimonita.ToString();
                        Venilla = CurrentTarjetaMineralogia.fVenilla.ToString();
                        Observacion = CurrentTarjetaMineralogia.vObservacion;

                        //Variables
                        if (SelectedMineral1 != null)
                        {
                            if (SelectedMineral1.iIdMineral != null)
                                Mineral1Text = SelectedMineral1.vDescripcion;
                        }
                        if (SelectedEstilo1 != null)
                        {
                            if (SelectedEstilo1.iIdMineralEstilo != null)
                                Estilo1Text = SelectedEstilo1.vDescripcion;
                        }

                        if (SelectedMineral2 != null)
                        {
                            if (SelectedMineral2.iIdMineral != null)
                                Mineral2Text = SelectedMineral2.vDescripcion;
                        }
                        if (SelectedEstilo2 != null)
                        {
                            if (SelectedEstilo2.iIdMineralEstilo != null)
                                Estilo2Text = SelectedEstilo2.vDescripcion;
                        }

                        if (SelectedMineral3 != null)
                        {
                            if (SelectedMineral3.iIdMineral != null)
                                Mineral3Text = SelectedMineral3.vDescripcion;
                        }
                        if (SelectedEstilo3 != null)
                        {
                            if (SelectedEstilo3.iIdMineralEstilo != null)
                                Estilo3Text = SelectedEstilo3.vDescripcion;
                        }

                        if (SelectedJarosita != null)
                        {
                            if (SelectedJarosita.iIdSistemaPrefijo != null)
                                JarositaText = SelectedJarosita.vDescripcion;
                        }
                        if (SelectedHematita != null)
                        {
                            if (SelectedHematita.iIdSistemaPrefijo != null)
                                HematitaText = SelectedHematita.vDescripcion;
                        }
                        if (SelectedGeotita != null)
                        {
                            if (SelectedGeotita.iIdSistemaPrefijo != null)
                                GeotitaText = SelectedGeotita.vDescripcion;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure while loading is shown as an alert with the exception message. The
                // fields filled before the failure keep their values.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// The command is created on first access and reused after that.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await ExecuteFinishCommand()));
        ICommand _finishCommand;

        private async Task ExecuteFinishCommand()
        {
            // Pushes the card list page. No save happens here.
            await page.Navigation.PushAsync(new ListSearchTarjetasPage());
        }

        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));
        ICommand _saveCommand;

        /// <summary>
        /// Returns true once an online send has been attempted or a local insert or update has
        /// finished. It returns false when a save is already running, when validation fails, or
        /// after an exception.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            // A second invocation while EnEjecucion is set falls straight through to return false.
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    IsBusyPopUp = true;

                    //Validar data
                    if (await ValidateTarjetalMineralogia())
                    {
                        TarjetaMineralogiaEnt tarjetaMineralogia = new TarjetaMineralogiaEnt();
                        //On Line
                        if (Variables.OnLine)
                        {
                            // Created without a page, only to use its ServiceSendDataTarjeta.
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarTarjetasEnt sendEnviar = new EnviarTarjetasEnt();

                            MuestraEnt sendMuestra = new MuestraEnt();
                            sendEnviar.Sede = Variables.CurrentSede;

                            // This assigns the CurrentTarjeta reference itself, so the Status and
                            // SendTask values below are written onto CurrentTarjeta. The
                            // MuestraEnt created just above is discarded.
                            sendMuestra = CurrentTarjeta;
                            sendMuestra.Status = true;
                            sendMuestra.SendTask = -2;
                            sendEnviar.Tarjeta = sendMuestra;

                            //Obtener data de las demás tablas para enviar la tarjeta
                            var tarjetaAlteraciones = await processDataServer.GetAllTarjetaAlteracion(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaLitologiaBrechas = await processDataServer.GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaMineralogias = await processDataServer.GetAllTarjetaMineralogia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaEstructuras = await processDataServer.GetAllTarjetaEstructura(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaDescriptores = await processDataServer.GetAllTarjetaHorizonteDescriptor(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                           
                            sendEnviar.TarjetaLitologia = tarjetaLitologias.FirstOrDefault();
                            sendEnviar.TarjetaAlteracion = tarjetaAlteraciones.FirstOrDefault();
                            // This server copy is overwritten in both branches below by the entity
                            // built from the form.
                            sendEnviar.TarjetaMineralogia = tarjetaMineralogias.FirstOrDefault();
                            sendEnviar.TarjetaEstructura = tarjetaEstructuras.FirstOrDefault();
                            sendEnviar.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
                            sendEnviar.TarjetaDescriptor = tarjetaDescriptores.FirstOrDefault();


                            if (CurrentTarjetaMineralogia == null)
                            {
                                // New record: a fresh Guid, with the current user and
                                // GetCurrentDate as the creation data and no modification data.
                                tarjetaMineralogia = FillTarjetaMineralogia(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                sendEnviar.TarjetaMineralogia = tarjetaMineralogia;
                                CurrentTarjetaMineralogia = tarjetaMineralogia;
                            }
                            else
                            {
                                // Existing record: keeps its id, creator and creation date, and
                                // adds the current user and date as the modifier. The cast throws
                                // when the stored id is null, and that path ends in the catch
                                // alert.
                                tarjetaMineralogia = FillTarjetaMineralogia((Guid)CurrentTarjetaMineralogia.iIdTarjetaMineralogia,
                                  CurrentTarjetaMineralogia.vUsuarioCreacion, CurrentTarjetaMineralogia.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                sendEnviar.TarjetaMineralogia = tarjetaMineralogia;
                                CurrentTarjetaMineralogia = tarjetaMineralogia;
                            }

                            // The popup is turned off before the alert so that it does not cover
                            // the dialog. The boolean result only chooses between the success and
                            // error messages.
                            var resultado = await sync.ServiceSendDataTarjeta(sendEnviar);
                            IsBusyPopUp = false;
                            if (resultado)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, Idiomas.TitMineralogia), Idiomas.MsgOk);
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                            }

                            // Reports 2 because CurrentTarjetaMineralogia now holds a record.
                            onOptionsMenu?.Invoke(2);
                            return true;
                        }

                        //Off Line
                        if (CurrentTarjetaMineralogia == null)
                        {
                            tarjetaMineralogia = FillTarjetaMineralogia(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                            await _sqliteServiceTarjetaMineralogiaEnt.Insert(tarjetaMineralogia);
                            CurrentTarjetaMineralogia = tarjetaMineralogia;
                        }
                        else
                        {
                            tarjetaMineralogia = FillTarjetaMineralogia((Guid)CurrentTarjetaMineralogia.iIdTarjetaMineralogia,
                                CurrentTarjetaMineralogia.vUsuarioCreacion, CurrentTarjetaMineralogia.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                            await _sqliteServiceTarjetaMineralogiaEnt.Update(tarjetaMineralogia);
                            CurrentTarjetaMineralogia = tarjetaMineralogia;
                        }

                        //Actualizar muestra
                        await new SqliteServiceMuestraEnt().UpdateExportado((Guid)CurrentTarjeta.iIdMuestra);

                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, Idiomas.TitMineralogia), Idiomas.MsgOk);
                        onOptionsMenu?.Invoke(2);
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
                    // Runs on every path, including early returns, so a later tap can save again.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }
            return false;
        }

        /// <summary>
        /// Builds a new entity from the current bound values every time and never changes
        /// CurrentTarjetaMineralogia. Optional numbers and selections become null when blank or
        /// unselected. fPorcentajeMineral1 is parsed without a guard because validation has already
        /// required it. fVersion is fixed at 1, bExportado at false and bActivo at true.
        /// </summary>
        private TarjetaMineralogiaEnt FillTarjetaMineralogia(Guid id, string usuarioCreacion, DateTime fechaCreacion,
             string usuarioModif = null, DateTime? fechaModifi = null)
        {
            // The selections are copied into locals, and the null checks in the initializer turn
            // an absent selection into a null id.
            var tarjetaJarosita = SelectedJarosita;
            var tarjetaHematita = SelectedHematita;
            var tarjetaGeotita = SelectedGeotita;
            var idEstiloMineral1 = SelectedEstilo1;
            var idEstiloMineral2 = SelectedEstilo2;
            var idEstiloMineral3 = SelectedEstilo3;
            var idMineral1 = SelectedMineral1;
            var idMineral2 = SelectedMineral2;
            var idMineral3 = SelectedMineral3;

            double? porcentajeMineral2 = null;
            // IsNumber decides whether the second percentage is parsed. Otherwise it stays null.
            if (MineralPercent2.IsNumber())
            {
                porcentajeMineral2 = double.Parse(MineralPercent2.ParseCultureString());
            }

            double? porcentajeMineral3 = null;
            if (MineralPercent3.IsNumber())
            {
                porcentajeMineral3 = double.Parse(MineralPercent3.ParseCultureString());
            }

            double? porcentajeLimonita = null;
            // A blank value after trimming, such as "  ", leaves porcentajeLimonita null. Any
            // other text is parsed with double.Parse after ParseCultureString.
            if (!string.IsNullOrEmpty(LimonitaPercent.Trim()))
            {
                porcentajeLimonita = double.Parse(LimonitaPercent.ParseCultureString());
            }

            double? venilla = null;
            // The same blank-means-null rule applies to the venilla value.
            if (!string.IsNullOrEmpty(Venilla.Trim()))
            {
                venilla = double.Parse(Venilla.ParseCultureString());
            }

            //Save
            TarjetaMineralogiaEnt tarjetaMineralogiaEnt = new TarjetaMineralogiaEnt
            {
                iIdTarjetaMineralogia = id,
                iIdMuestra = CurrentTarjeta.iIdMuestra,
                iIdMineral1 = (idMineral1 != null ? idMineral1.iIdMineral : null),
                iIdMineral2 = (idMineral2 != null ? idMineral2.iIdMineral : null),
                iIdMineral3 = (idMineral3 != null ? idMineral3.iIdMineral : null),
                iIdMineralEstilo1 = (idEstiloMineral1 != null ? idEstiloMineral1.iIdMineralEstilo : null),
                iIdMineralEstilo2 = (idEstiloMineral2 != null ? idEstiloMineral2.iIdMineralEstilo : null),
                iIdMineralEstilo3 = (idEstiloMineral3 != null ? idEstiloMineral3.iIdMineralEstilo : null),
                fPorcentajeMineral1 = double.Parse(MineralPercent1.ParseCultureString()),
                fPorcentajeMineral2 = porcentajeMineral2,
                fPorcentajeMineral3 = porcentajeMineral3,
                iIdJarosita = (tarjetaJarosita != null ? tarjetaJarosita.iIdSistemaPrefijo : null),
                iIdHematita = (tarjetaHematita != null ? tarjetaHematita.iIdSistemaPrefijo : null),
                iIdGoetita = (tarjetaGeotita != null ? tarjetaGeotita.iIdSistemaPrefijo : null),
                fPorcentajeLimonita = porcentajeLimonita,
                fVenilla = venilla,
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModifi,
            };

            // Persisting or sending the result is left to the caller.
            return tarjetaMineralogiaEnt;
        }

        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));
        ICommand _deleteCommand;

        /// <summary>
        /// Does nothing unless a record exists and the user confirms the dialog. Exceptions are
        /// shown as an alert.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentTarjetaMineralogia != null)
                {
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion
                        , string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitMineralogia), Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        // Online deletion re-sends the card bundle without a mineralogy section,
                        // instead of calling a delete operation.
                        if (Variables.OnLine)
                        {
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarTarjetasEnt sendEnviar = new EnviarTarjetasEnt();

                            MuestraEnt sendMuestra = new MuestraEnt();
                            sendEnviar.Sede = Variables.CurrentSede;

                            // As in saving, Status and SendTask are set directly on
                            // CurrentTarjeta.
                            sendMuestra = CurrentTarjeta;
                            sendMuestra.Status = true;
                            sendMuestra.SendTask = -2;
                            sendEnviar.Tarjeta = sendMuestra;

                            // Mineralogy is not fetched here because the bundle deliberately
                            // carries none.
                            var tarjetaAlteraciones = await processDataServer.GetAllTarjetaAlteracion(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaLitologiaBrechas = await processDataServer.GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaEstructuras = await processDataServer.GetAllTarjetaEstructura(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            var tarjetaDescriptores = await processDataServer.GetAllTarjetaHorizonteDescriptor(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");

                            sendEnviar.TarjetaLitologia = tarjetaLitologias.FirstOrDefault();
                            sendEnviar.TarjetaAlteracion = tarjetaAlteraciones.FirstOrDefault();
                            // The mineralogy slot is set to null, the only difference from the
                            // save bundle.
                            sendEnviar.TarjetaMineralogia = null;
                            sendEnviar.TarjetaEstructura = tarjetaEstructuras.FirstOrDefault();
                            sendEnviar.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
                            sendEnviar.TarjetaDescriptor = tarjetaDescriptores.FirstOrDefault();

                            var resultado = await sync.ServiceSendDataTarjeta(sendEnviar);
                            // On success the user is sent to the collar page. On failure an alert
                            // is shown and the form stays as it is.
                            if (resultado)
                            {
                                await page.Navigation.PushAsync(new EnvioTarjetasCollarPage(CurrentTarjeta));
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            }
                            // Returns so that the offline removal below does not also run.
                            return;
                        }

                        // Offline deletion removes the local row and then opens the collar page
                        // for the same sample.
                        await _sqliteServiceTarjetaMineralogiaEnt.Remove(CurrentTarjetaMineralogia);
                        await page.Navigation.PushAsync(new EnvioTarjetasCollarPage(CurrentTarjeta));
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Validar datos
        /// </summary>
        private async Task<bool> ValidateTarjetalMineralogia()
        {
            try
            {
                if (SelectedMineral1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, $"{Idiomas.TitSelMineral} 1", Idiomas.MsgOk);
                    return false;
                }

                double porcentaje1 = 0;
                // Percentage 1 is parsed without Trim. Double.TryParse with its default style
                // accepts surrounding white space and uses the current culture.
                if (!Double.TryParse(MineralPercent1, out porcentaje1))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, "% " + Idiomas.TitMineral + " 1"), Idiomas.MsgOk);
                    return false;
                }

                // Zero is excluded and 100 is included, so "0" fails, "0.5" passes and "100"
                // passes.
                if (!(porcentaje1 > 0 && porcentaje1 <= 100.0))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% " + Idiomas.TitMineral + " 1", 0, 100), Idiomas.MsgOk);
                    return false;
                }

                double porcentaje2 = 0;
                // An empty or blank second percentage skips both checks.
                if (!string.IsNullOrEmpty(MineralPercent2.Trim()))
                {
                    if (!Double.TryParse(MineralPercent2.Trim(), out porcentaje2))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, "% " + Idiomas.TitMineral + " 2"), Idiomas.MsgOk);
                        return false;
                    }

                    if (!(porcentaje2 > 0 && porcentaje2 <= 100.0))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% " + Idiomas.TitMineral + " 2" , 0, 100), Idiomas.MsgOk);
                        return false;
                    }
                }

                double porcentaje3 = 0;
                if (!string.IsNullOrEmpty(MineralPercent3.Trim()))
                {
                    if (!Double.TryParse(MineralPercent3.Trim(), out porcentaje3))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, "% " + Idiomas.TitMineral + " 3"), Idiomas.MsgOk);
                        return false;
                    }

                    if (!(porcentaje3 > 0 && porcentaje3 <= 100.0))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% " + Idiomas.TitMineral + " 3", 0, 100), Idiomas.MsgOk);
                        return false;
                    }
                }

                // The first style is checked only after all mineral percentages have passed.
                if (SelectedEstilo1 == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, $"{Idiomas.TitSelEstilo} 1", Idiomas.MsgOk);
                    return false;
                }

                double limonita = 0;
                if (!string.IsNullOrEmpty(LimonitaPercent.Trim()))
                {
                    if (!Double.TryParse(LimonitaPercent.Trim(), out limonita))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, "% " + Idiomas.TitLimonita), Idiomas.MsgOk);
                        return false;
                    }

                    // Limonite uses the same exclusive-zero, inclusive-100 range as the mineral
                    // percentages.
                    if (!(limonita > 0 && limonita <= 100.0))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% " + Idiomas.TitLimonita, 0, 100), Idiomas.MsgOk);
                        return false;
                    }
                }

                double venilla = 0;
                if (!string.IsNullOrEmpty(Venilla.Trim()))
                {
                    // Venilla only has to parse. Negative values or values above 100 pass.
                    if (!Double.TryParse(Venilla.Trim(), out venilla))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitVenilla + " x M"), Idiomas.MsgOk);
                        return false;
                    }
                }

                return true;
            }
            catch (Exception)
            {
                // Any exception returns false with no alert. The caller's finally block clears the
                // popup.
                return false;
            }
        }


        /// <summary>
        /// Llenar tipos de registros
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var lstTiposRegistro = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            lstTiposRegistro = lstTiposRegistro.Where((x) => x.iIdSistemaEntidad == 83).ToList();
            this.TiposRegistro = lstTiposRegistro.ToObservableCollection();
        }

        /// <summary>
        /// Llenar jarositas, hematitas, geotitas
        /// </summary>
        private async Task FillOthers()
        {
            //Llenar Picker Jarositas, Hematitas y Geotitas
            var prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            // Each placeholder carries the entity id it is meant for, so the following filter
            // keeps it in just one picker.
            prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 3 });
            this.Jarositas = prefijos.Where((x) => x.bActivo && x.iIdSistemaEntidad == 3).OrderBy((e) => e.vAbreviatura).ToObservableCollection();
            prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 5 });
            this.Hematitas = prefijos.Where((x) => x.bActivo && x.iIdSistemaEntidad == 5).OrderBy((e) => e.vAbreviatura).ToObservableCollection();
            prefijos.Add(new SistemaPrefijoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdSistemaEntidad = 6 });
            this.Geotitas = prefijos.Where((x) => x.bActivo && x.iIdSistemaEntidad == 6).OrderBy((e) => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Llenar estilos
        /// </summary>
        private async Task FillEstilos()
        {
            //Llenar picker estilos
            var estilos = await _sqliteServiceMineralEstiloEnt.GetAll();
            this.Estilos = estilos.Where((x) => x.bActivo).OrderBy((e) => e.vDescripcion).ToObservableCollection();
            // The placeholder is added after Estilos has been built, so only EstilosAux contains
            // it.
            estilos.Add(new MineralEstiloEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            this.EstilosAux = estilos.Where((x) => x.bActivo).OrderBy((e) => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Llenar minerales
        /// </summary>
        private async Task FillMinerales()
        {
            //Llenar picker minerales
            var minerales = await _sqliteServiceMineralEnt.GetAll();
            this.Minerales = minerales.Where((x) => x.bActivo).OrderBy((e) => e.vDescripcion).ToObservableCollection();
            // As with styles, only MineralesAux receives the placeholder.
            minerales.Add(new MineralEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            this.MineralesAux = minerales.Where((x) => x.bActivo).OrderBy((e) => e.vDescripcion).ToObservableCollection();
        }

        #region Variables Cabecera
        /// <summary>
        /// The header text fields are filled only by OnAppearing when a saved record is restored.
        /// Changing a picker in this class does not update them.
        /// </summary>
        public string mineral1Text = string.Empty;
        public string Mineral1Text
        {
            get { return mineral1Text; }
            set { SetProperty(ref mineral1Text, value); }
        }

        public string estilo1Text = string.Empty;
        public string Estilo1Text
        {
            get { return estilo1Text; }
            set { SetProperty(ref estilo1Text, value); }
        }

        public string mineral2Text = string.Empty;
        public string Mineral2Text
        {
            get { return mineral2Text; }
            set { SetProperty(ref mineral2Text, value); }
        }

        public string estilo2Text = string.Empty;
        public string Estilo2Text
        {
            get { return estilo2Text; }
            set { SetProperty(ref estilo2Text, value); }
        }

        public string mineral3Text = string.Empty;
        public string Mineral3Text
        {
            get { return mineral3Text; }
            set { SetProperty(ref mineral3Text, value); }
        }

        public string estilo3Text = string.Empty;
        public string Estilo3Text
        {
            get { return estilo3Text; }
            set { SetProperty(ref estilo3Text, value); }
        }

        public string jarositaText = string.Empty;
        public string JarositaText
        {
            get { return jarositaText; }
            set { SetProperty(ref jarositaText, value); }
        }

        public string hematitaText = string.Empty;
        public string HematitaText
        {
            get { return hematitaText; }
            set { SetProperty(ref hematitaText, value); }
        }

        public string geotitaText = string.Empty;
        public string GeotitaText
        {
            get { return geotitaText; }
            set { SetProperty(ref geotitaText, value); }
        }
        #endregion

        #region Handles

        /// <summary>
        /// Callback signature for the options menu. The int is 1 when no record exists and 2 when
        /// one does.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);
        /// <summary>
        /// Raised through a null-conditional call, so the view model works with no subscriber
        /// attached.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        #endregion

        #region Variables

        /// <summary>
        /// Localized label with ": " appended for display before the card number.
        /// </summary>
        public string TitNroTarjeta
        {
            get { return $"{Idiomas.TitNroTarjeta}: "; }
        }

        /// <summary>
        /// Localized label with ": " appended.
        /// </summary>
        public string TitOpciones
        {
            get { return $"{Idiomas.TitOpciones}: "; }
        }

        public string TitMineral
        {
            get { return Idiomas.TitMineral; }
        }

        public string TitSelMineral
        {
            get { return Idiomas.TitSelMineral; }
        }

        public string TitEstilon
        {
            get { return Idiomas.TitEstilon; }
        }

        public string TitSelEstilo
        {
            get { return Idiomas.TitSelEstilo; }
        }

        public string TitJarosita
        {
            get { return Idiomas.TitJarosita; }
        }

        public string TitSelJarosita
        {
            get { return Idiomas.TitSelJarosita; }
        }

        public string TitHematita
        {
            get { return Idiomas.TitHematita; }
        }

        public string TitSelHematita
        {
            get { return Idiomas.TitSelHematita; }
        }

        public string TitGoethita
        {
            get { return Idiomas.TitGoethita; }
        }

        public string TitSelGoethita
        {
            get { return Idiomas.TitSelGoethita; }
        }

        /// <summary>
        /// Prefixes "% " to the localized limonite label. Validation messages build the same text
        /// for the field name.
        /// </summary>
        public string TitLimonita
        {
            get { return $"% {Idiomas.TitLimonita}"; }
        }

        public string TitVenilla
        {
            get { return Idiomas.TitVenilla ; }
        }

        public string TitObservacion
        {
            get { return Idiomas.TitObservacion; }
        }
        #endregion
        #region Servicios Locales
        /// <summary>
        /// Local data services, each assigned once in the constructor. They are read by the offline
        /// paths.
        /// </summary>
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        SqliteServiceMineralEstiloEnt _sqliteServiceMineralEstiloEnt;
        SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        SqliteServiceAlteracionEstiloEnt _sqliteServiceAlteracionEstiloEnt;
        SqliteServiceTarjetaMineralogiaEnt _sqliteServiceTarjetaMineralogiaEnt;
        #endregion
    }
}
