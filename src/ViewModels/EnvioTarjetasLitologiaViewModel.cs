/*
 * Drives the lithology card screen for one sample held in CurrentTarjeta. OnAppearing loads the
 * lookup lists from the server through ProcessAllDataServer when Variables.OnLine is set, or from
 * the local SQLite services otherwise, then restores every picker from any existing lithology
 * record. Choosing a lithology narrows the subtype and composition lists from private full caches,
 * and choosing a subtype narrows the form, environment and texture lists, so selections must be
 * set parent first. Saving validates the input, builds a TarjetaLitologiaEnt and either sends the
 * whole card bundle to the server or inserts or updates it locally; deleting follows the same two
 * paths.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Base;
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
    /// View model behind the lithology card page: it keeps full lookup caches in private fields and
    /// exposes filtered copies for binding, and it raises onOptionsMenu with 1 when no lithology
    /// record is loaded and 2 once one exists.
    /// </summary>
    public class EnvioTarjetasLitologiaViewModel : BaseViewModel
    {
        #region Instance varianble
        /// <summary>
        /// Re-entry guard for SaveCommandExecute: it is true while a save is awaiting, so a second
        /// tap returns false at once instead of starting a parallel save.
        /// </summary>
        bool EnEjecucion;        
        /// <summary>
        /// Sample whose lithology card is edited; it must be set before OnAppearing, because its
        /// iIdMuestra, iIdProyecto and vMuestra are read there and again on save and delete.
        /// </summary>
        public MuestraEnt CurrentTarjeta { get; set; }
        /// <summary>
        /// Single server client shared by every online fetch in OnAppearing, SaveCommandExecute and
        /// DeleteCommandExecute.
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        private Services.Sqlite.SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        /// <summary>
        /// Full cache of active subtypes; SubTipos is rebuilt from it, filtered by lithology, each
        /// time SelectedLitologia changes.
        /// </summary>
        private ObservableCollection<LitologiaSubtipoEnt> _litologiasSubTipo;
        private Services.Sqlite.SqliteServiceLitologiaEnt _sqliteServiceLitologiaEnt;
        private Services.Sqlite.SqliteServiceLitologiaSubtipoEnt _sqliteServiceLitologiaSubtipoEnt;
        private Services.Sqlite.SqliteServiceLitologiaComposicionEnt _sqliteServiceLitologiaComposicionEnt;
        private Services.Sqlite.SqliteServiceLitologiaFormaEnt _sqliteServiceLitologiaFormaEnt;
        private Services.Sqlite.SqliteServiceFormacionEnt _sqliteServiceFormacionEnt;
        private Services.Sqlite.SqliteServiceLitologiaAmbienteEnt _sqliteServiceLitologiaAmbienteEnt;
        private Services.Sqlite.SqliteServiceTamanoGranoEnt _sqliteServiceTamanoGranoEnt;
        private Services.Sqlite.SqliteServiceLitologiaTexturaEnt _sqliteServiceLitologiaTexturaEnt;
        /// <summary>
        /// Local store for lithology records, read by sample id on load and used for insert, update
        /// and remove when offline.
        /// </summary>
        private Services.Sqlite.SqliteServiceTarjetaLitologiaEnt _sqliteServiceTarjetaLitologiaEnt;
        /// <summary>
        /// Register-type entry picked during load; SelectedTiposRegistro's setter compares against
        /// it so the initial assignment does not navigate and only a different user choice does.
        /// </summary>
        private SistemaPrefijoEnt aux = null;
        #endregion
        #region Property
        /// <summary>
        /// Full caches for composition, form, environment and texture; the public Composiciones,
        /// Formas, Ambientes and Texturas are filtered copies rebuilt from these by the selection
        /// setters.
        /// </summary>
        ObservableCollection<LitologiaComposicionEnt> _litologiasComposicion;
        ObservableCollection<LitologiaFormaEnt> _litologiasForma;
        ObservableCollection<LitologiaAmbienteEnt> _litologiasAmbiente;
        ObservableCollection<LitologiaTexturaEnt> _litologiasTextura;
        /// <summary>
        /// Backing fields for the three commands, created lazily on first read of the matching
        /// property.
        /// </summary>
        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;
        private ObservableCollection<ProyectoEnt> proyectos;
        private ProyectoEnt selectedProyectos;

        private ObservableCollection<LitologiaEnt> litologias;
        private LitologiaEnt selectedLitologia;

        private ObservableCollection<LitologiaSubtipoEnt> subTipos;
        private LitologiaSubtipoEnt selectedSubTipo;

        private ObservableCollection<LitologiaComposicionEnt> composiciones;
        private LitologiaComposicionEnt selectedComposicion;

        private ObservableCollection<LitologiaFormaEnt> formas;
        private LitologiaFormaEnt selectedForma;

        private ObservableCollection<LitologiaAmbienteEnt> ambientes;
        private LitologiaAmbienteEnt selectedAmbiente;

        private ObservableCollection<FormacionEnt> formaciones;
        private FormacionEnt selectedFormacion;

        private ObservableCollection<TamanoGranoEnt> tamaños;
        private TamanoGranoEnt selectedTamaño;

        /// <summary>
        /// Texture picker options shared by three separate texture slots, each with its own
        /// selection and percentage.
        /// </summary>
        private ObservableCollection<LitologiaTexturaEnt> texturas;
        private LitologiaTexturaEnt selectedtextura1;
        private LitologiaTexturaEnt selectedtextura2;
        private LitologiaTexturaEnt selectedtextura3;

        /// <summary>
        /// List of interpreted lithologies loaded on both paths, active entries only, ordered by
        /// abbreviation.
        /// </summary>
        private ObservableCollection<LitologiaInterpretadaEnt> litologiasInterpretadas;
        private LitologiaInterpretadaEnt selectedInterpretada;

        /// <summary>
        /// Register types used to switch to another card page through SelectedTiposRegistro.
        /// </summary>
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;

        /// <summary>
        /// Sample name shown on the page, copied from CurrentTarjeta.vMuestra during load.
        /// </summary>
        private string vTarjeta = string.Empty;
        /// <summary>
        /// Texture percentages kept as text; an empty or blank value means not entered, otherwise
        /// ValidateTarjetaLitologia and FillTarjetaLitologia parse it.
        /// </summary>
        private string porcentaje1 = string.Empty;
        private string porcentaje2 = string.Empty;
        private string porcentaje3 = string.Empty;
        private string observacion = string.Empty;
        private string anchoRoca = string.Empty;
        private string largoRoca = string.Empty;

        /// <summary>
        /// Backing fields for the picker display texts; load fills them from the matched entries'
        /// descriptions, and the selection setters clear the dependent ones.
        /// </summary>
        public string litologiaText = string.Empty;
        public string subTipoText = string.Empty;
        public string composicionText = string.Empty;
        public string formaText = string.Empty;
        public string formacionesText = string.Empty;
        public string tamanosText = string.Empty;
        public string textura1Text = string.Empty;
        public string textura2Text = string.Empty;
        public string textura3Text = string.Empty;

        #endregion
        #region Constructor
        /// <summary>
        /// Creates every SQLite service and empty collections up front, so bindings and the Clear
        /// calls inside the selection setters have non-null lists before OnAppearing fills them.
        /// </summary>
        public EnvioTarjetasLitologiaViewModel(Page page) : base(page)
        {
            // Page title and the message shown while busy come from the Idiomas resources.
            Title = Idiomas.TitTarjetas;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceSistemaPrefijoEnt = new Services.Sqlite.SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceLitologiaEnt = new Services.Sqlite.SqliteServiceLitologiaEnt();
            _sqliteServiceLitologiaSubtipoEnt = new Services.Sqlite.SqliteServiceLitologiaSubtipoEnt();
            _sqliteServiceLitologiaComposicionEnt = new Services.Sqlite.SqliteServiceLitologiaComposicionEnt();
            _sqliteServiceLitologiaFormaEnt = new Services.Sqlite.SqliteServiceLitologiaFormaEnt();
            _sqliteServiceFormacionEnt = new Services.Sqlite.SqliteServiceFormacionEnt();
            _sqliteServiceLitologiaAmbienteEnt = new Services.Sqlite.SqliteServiceLitologiaAmbienteEnt();
            _sqliteServiceTamanoGranoEnt = new Services.Sqlite.SqliteServiceTamanoGranoEnt();
            _sqliteServiceLitologiaTexturaEnt = new Services.Sqlite.SqliteServiceLitologiaTexturaEnt();
            _sqliteServiceTarjetaLitologiaEnt = new Services.Sqlite.SqliteServiceTarjetaLitologiaEnt();

            // Private caches start empty so a selection setter run before loading filters an empty
            // list instead of failing on null.
            _litologiasSubTipo = new ObservableCollection<LitologiaSubtipoEnt>();
            _litologiasComposicion = new ObservableCollection<LitologiaComposicionEnt>();
            _litologiasForma = new ObservableCollection<LitologiaFormaEnt>();
            _litologiasAmbiente = new ObservableCollection<LitologiaAmbienteEnt>();
            _litologiasTextura = new ObservableCollection<LitologiaTexturaEnt>();

            // Public lists are created through their properties so the page can bind to them
            // before the asynchronous load replaces them.
            Litologias = new ObservableCollection<LitologiaEnt>();
            SubTipos = new ObservableCollection<LitologiaSubtipoEnt>();
            Composiciones = new ObservableCollection<LitologiaComposicionEnt>();
            Formas = new ObservableCollection<LitologiaFormaEnt>();
            Ambientes = new ObservableCollection<LitologiaAmbienteEnt>();
            Formaciones = new ObservableCollection<FormacionEnt>();
            Tamaños = new ObservableCollection<TamanoGranoEnt>();
            Texturas = new ObservableCollection<LitologiaTexturaEnt>();
        }


        /// <summary>
        /// Loads everything the page shows; async void, so any failure is caught here and shown as
        /// an alert rather than reaching the caller, and IsBusy is always cleared in finally.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);


            // Variables.CurrentPage is a shared marker: if it already names this view model, the
            // page is treated as already loaded and nothing is fetched again; otherwise the marker
            // is claimed before loading.
            if (Variables.CurrentPage == nameof(EnvioTarjetasLitologiaViewModel))
                return;
            else
                Variables.CurrentPage = nameof(EnvioTarjetasLitologiaViewModel);

            // Page stack handling is passed to NavigateTo.ClearPages before the busy indicator is
            // raised.
            Common.NavigateTo.ClearPages(page);
            //On/Off visible menu
            IsBusy = true;
            try
            {

                #region Data by Server
                // When a sample is set, look up its existing lithology record: online takes the
                // first item of the server list, or null if it is empty; offline reads it by
                // sample id, which needs iIdMuestra to have a value. With no sample,
                // CurrentTarjetaLitologia keeps whatever it held before.
                if (CurrentTarjeta != null)
                {
                    if (Variables.OnLine)
                    {
                        List<TarjetaLitologiaEnt> tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                        CurrentTarjetaLitologia = tarjetaLitologias.FirstOrDefault();
                    }
                    else
                    {
                        TarjetaLitologiaEnt tarjetaLitologia = await _sqliteServiceTarjetaLitologiaEnt.GetByMuestra(CurrentTarjeta.iIdMuestra.Value);
                        CurrentTarjetaLitologia = tarjetaLitologia;
                    }

                }

                // Tells the page which options to show: 1 while there is no record to edit or
                // delete, 2 when one was found.
                if (CurrentTarjetaLitologia == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);


                // The first project is selected by default; the SelectedProyectos setter also
                // copies it into Variables.CurrentProyecto.
                Proyectos = Variables.Proyectos.ToObservableCollection();
                SelectedProyectos = proyectos.FirstOrDefault();

                if (Variables.OnLine)
                {
                    List<SistemaPrefijoEnt> prefijos = new List<SistemaPrefijoEnt>();
                    // Prefixes are requested for entity 83 and then filtered again on
                    // iIdSistemaEntidad == 83, so only entries of that entity reach TiposRegistro
                    // even if the server returns others.
                    foreach (SistemaPrefijoEnt litologia in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 83, "es-PE"))
                        prefijos.Add(litologia);

                    TiposRegistro = prefijos.Where(x => x.iIdSistemaEntidad == 83).ToList().ToObservableCollection();

                    // aux must be set before SelectedTiposRegistro: the setter only navigates when
                    // the new value differs from aux, so assigning the same entry here keeps the
                    // load from leaving the page. If no entry has id 2684, both are null and the
                    // setter's null check also prevents navigation.
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2684).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2684).FirstOrDefault();

                    List<LitologiaEnt> litologias = await processDataServer.GetAllLitologia(Variables.CurrentSede, "es-PE");
                    // Only active lithologies are offered, ordered by abbreviation.
                    Litologias = litologias.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    List<LitologiaSubtipoEnt> _subTipos = await processDataServer.GetAllLitologiaSubtipo(Variables.CurrentSede, "es-PE");
                    // Subtypes and compositions go only to the private caches; the visible
                    // SubTipos and Composiciones are filled later, when a lithology is selected.
                    _litologiasSubTipo = _subTipos.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    List<LitologiaComposicionEnt> _composiciones = await processDataServer.GetAllLitologiaComposicion(Variables.CurrentSede, "es-PE");
                    _litologiasComposicion = _composiciones.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    List<LitologiaFormaEnt> _formas = await processDataServer.GetAllLitologiaForma(Variables.CurrentSede, "es-PE");
                    // Forms, environments and textures are cached without the bActivo filter used
                    // for the lists above.
                    _litologiasForma = _formas.ToObservableCollection();

                    List<LitologiaAmbienteEnt> _ambientes = await processDataServer.GetAllLitologiaAmbiente(Variables.CurrentSede, "es-PE");
                    _litologiasAmbiente = _ambientes.ToObservableCollection();

                    List<FormacionEnt> formaciones = await processDataServer.GetAllFormacion(Variables.CurrentSede, "es-PE");
                    // A placeholder entry with the picker prompt text and no id is added so the
                    // picker offers a no-choice row; choosing it leaves iIdFormacion null when the
                    // record is built. The ordering by description decides where the placeholder
                    // sits among the real entries.
                    formaciones.Add(new FormacionEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    Formaciones = formaciones.OrderBy(e => e.vDescripcion).ToObservableCollection();

                    List<TamanoGranoEnt> _tamaños = await processDataServer.GetAllTamanoGrande(Variables.CurrentSede, "es-PE");
                    // Same placeholder pattern as formations: the prompt row carries no
                    // iIdTamanoGrano, so it saves as null.
                    _tamaños.Add(new TamanoGranoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    Tamaños = _tamaños.OrderBy(e => e.vDescripcion).ToObservableCollection();

                    List<LitologiaTexturaEnt> _textura = await processDataServer.GetAllLitologiaTextura(Variables.CurrentSede, "es-PE");
                    _litologiasTextura = _textura.ToObservableCollection();

                    List<LitologiaInterpretadaEnt> _litologiaInterpretadas = await processDataServer.GetAllLitologiaInterpretada(Variables.CurrentSede, "es-PE");
                    // Interpreted lithologies are filtered to active entries and ordered by
                    // abbreviation like the other main lists.
                    LitologiasInterpretadas = _litologiaInterpretadas.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    // CurrentTarjeta is dereferenced here without a null check, so this path needs
                    // a sample to be set.
                    VTarjeta = CurrentTarjeta.vMuestra;

                    // Restore the saved selections. The order matters: setting SelectedLitologia
                    // rebuilds SubTipos and Composiciones and resets their selections to null, and
                    // setting SelectedSubTipo rebuilds Formas, Ambientes and Texturas and clears
                    // forma and the three textures. Setting a child before its parent would
                    // therefore wipe it.
                    if (CurrentTarjetaLitologia != null)
                    {
                        // The project is matched by the sample's iIdProyecto; if none matches, the
                        // selection becomes null and the setter leaves Variables.CurrentProyecto
                        // unchanged.
                        SelectedProyectos = proyectos.Where(x => x.iIdProyecto == CurrentTarjeta.iIdProyecto).FirstOrDefault();
                        //litologia
                        SelectedLitologia = litologias.Where(x => x.iIdLitologia == CurrentTarjetaLitologia.iIdLitologia)?.FirstOrDefault();
                        // Subtype, composition, form, environment and textures are found in the
                        // full private caches; each is null when the stored id is null or not
                        // present, and a stored null id can also match a placeholder row that has
                        // no id.
                        SelectedSubTipo = _litologiasSubTipo.Where(x => x.iIdLitologiaSubtipo == CurrentTarjetaLitologia.iIdLitologiaSubtipo).FirstOrDefault();
                        SelectedComposicion = _litologiasComposicion.Where(x => x.iIdLitologiaComposicion == CurrentTarjetaLitologia.iIdLitologiaComposicion).FirstOrDefault();
                        SelectedForma = _litologiasForma.Where(x => x.iIdLitologiaForma == CurrentTarjetaLitologia.iIdLitologiaForma).FirstOrDefault();
                        SelectedAmbiente = _litologiasAmbiente.Where(x => x.iIdLitologiaAmbiente == CurrentTarjetaLitologia.iIdLitologiaAmbiente).FirstOrDefault();
                        // In this branch formaciones and _tamaños are the local server lists,
                        // which already include the placeholder rows, so a null stored id can
                        // match the placeholder.
                        SelectedFormacion = formaciones.Where(x => x.iIdFormacion == CurrentTarjetaLitologia.iIdFormacion).FirstOrDefault();
                        SelectedTamaño = _tamaños.Where(x => x.iIdTamanoGrano == CurrentTarjetaLitologia.iIdTamanoGrano).FirstOrDefault();
                        Selectedtextura1 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentTarjetaLitologia.iIdLitologiaTextura1).FirstOrDefault();
                        Selectedtextura2 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentTarjetaLitologia.iIdLitologiaTextura2).FirstOrDefault();
                        Selectedtextura3 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentTarjetaLitologia.iIdLitologiaTextura3).FirstOrDefault();

                        // Nullable doubles with no value give an empty string from ToString, which
                        // later counts as not entered; stored values are written with the current
                        // culture's formatting.
                        Porcentaje1 = CurrentTarjetaLitologia.fTexturaPorcentaje1.ToString();
                        Porcentaje2 = CurrentTarjetaLitologia.fTexturaPorcentaje2.ToString();
                        Porcentaje3 = CurrentTarjetaLitologia.fTexturaPorcentaje3.ToString();
                        Observacion = CurrentTarjetaLitologia.vObservacion;

                        // Display texts are set only when an entry matched and has a real id, so
                        // placeholder rows leave the text empty. They are written after all
                        // selections because the selection setters clear SubTipoText,
                        // ComposicionText, FormaText and the texture texts.
                        if (SelectedLitologia != null)
                            if (SelectedLitologia.iIdLitologia != null)
                                LitologiaText = SelectedLitologia.vDescripcion;

                        if(SelectedSubTipo != null)
                            if(SelectedSubTipo.iIdLitologiaSubtipo != null)
                                SubTipoText = SelectedSubTipo.vDescripcion;

                        if(SelectedComposicion != null)
                            if (SelectedComposicion.iIdLitologiaComposicion != null)
                                ComposicionText = SelectedComposicion.vDescripcion;

                        if(SelectedForma != null)
                            if(SelectedForma.iIdLitologiaForma != null)
                                FormaText = SelectedForma.vDescripcion;

                        if(SelectedFormacion != null)
                            if(SelectedFormacion.iIdFormacion != null)
                                FormacionesText = SelectedFormacion.vDescripcion;

                        // Grain size and the three textures follow the same rule: description only
                        // for a matched entry with an id.
                        if (SelectedTamaño != null)
                            if (SelectedTamaño.iIdTamanoGrano != null)
                                TamanosText = SelectedTamaño.vDescripcion;
                        if (Selectedtextura1 != null)
                            if (Selectedtextura1.iIdLitologiaTextura != null)
                                Textura1Text = Selectedtextura1.vDescripcion;

                        if (Selectedtextura2 != null)
                            if(Selectedtextura2.iIdLitologiaTextura != null)
                                Textura2Text = Selectedtextura2.vDescripcion;

                        if (Selectedtextura3 != null)
                            if(Selectedtextura3.iIdLitologiaTextura != null)
                                Textura3Text = Selectedtextura3.vDescripcion;
                    }

                }
                #endregion
                #region Data Local
                else
                {
                    // Offline path: the Fill methods read the same lookups from SQLite.
                    // FillTiposRegistro runs first because aux and SelectedTiposRegistro are read
                    // from TiposRegistro, and every cache must be filled before the selections
                    // below are restored.
                    await FillTiposRegistro();
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2684).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2684).FirstOrDefault();
                    await FillLitologia();
                    await FillLitologiaSubtipo();
                    await FillLitologiaComposicion();
                    await FillLitologiaForma();
                    await FillLitologiaAmbiente();
                    await FillFormacion();
                    await FillTamañosGranos();
                    await FillLitologiaTextura();
                    await FillLitologiaInterpretada();

                    // Same precondition as the online path: CurrentTarjeta must be non-null here.
                    VTarjeta = CurrentTarjeta.vMuestra;

                    // Same parent-first restore as the online branch; here litologias, formaciones
                    // and tamaños are the fields filled by the Fill methods, so lithology lookups
                    // span active entries only.
                    if (CurrentTarjetaLitologia != null)
                    {
                        SelectedProyectos = proyectos.Where(x => x.iIdProyecto == CurrentTarjeta.iIdProyecto).FirstOrDefault();
                        //litologia
                        SelectedLitologia = litologias.Where(x => x.iIdLitologia == CurrentTarjetaLitologia.iIdLitologia)?.FirstOrDefault();
                        SelectedSubTipo = _litologiasSubTipo.Where(x => x.iIdLitologiaSubtipo == CurrentTarjetaLitologia.iIdLitologiaSubtipo).FirstOrDefault();
                        SelectedComposicion = _litologiasComposicion.Where(x => x.iIdLitologiaComposicion == CurrentTarjetaLitologia.iIdLitologiaComposicion).FirstOrDefault();

                        SelectedForma = _litologiasForma.Where(x => x.iIdLitologiaForma == CurrentTarjetaLitologia.iIdLitologiaForma).FirstOrDefault();
                        SelectedAmbiente = _litologiasAmbiente.Where(x => x.iIdLitologiaAmbiente == CurrentTarjetaLitologia.iIdLitologiaAmbiente).FirstOrDefault();
                        SelectedFormacion = formaciones.Where(x => x.iIdFormacion == CurrentTarjetaLitologia.iIdFormacion).FirstOrDefault();
                        SelectedTamaño = tamaños.Where(x => x.iIdTamanoGrano == CurrentTarjetaLitologia.iIdTamanoGrano).FirstOrDefault();
                        Selectedtextura1 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentTarjetaLitologia.iIdLitologiaTextura1).FirstOrDefault();
                        Selectedtextura2 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentTarjetaLitologia.iIdLitologiaTextura2).FirstOrDefault();
                        Selectedtextura3 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentTarjetaLitologia.iIdLitologiaTextura3).FirstOrDefault();

                        // Empty strings stand for missing percentages, as in the online branch.
                        Porcentaje1 = CurrentTarjetaLitologia.fTexturaPorcentaje1.ToString();
                        Porcentaje2 = CurrentTarjetaLitologia.fTexturaPorcentaje2.ToString();
                        Porcentaje3 = CurrentTarjetaLitologia.fTexturaPorcentaje3.ToString();
                        Observacion = CurrentTarjetaLitologia.vObservacion;

                        // Display texts again come last so the setters' clearing does not
                        // overwrite them.
                        if (SelectedLitologia != null)
                            if (SelectedLitologia.iIdLitologia != null)
                                LitologiaText = SelectedLitologia.vDescripcion;

                        if (SelectedSubTipo != null)
                            if (SelectedSubTipo.iIdLitologiaSubtipo != null)
                                SubTipoText = SelectedSubTipo.vDescripcion;

                        if (SelectedComposicion != null)
                            if (SelectedComposicion.iIdLitologiaComposicion != null)
                                ComposicionText = SelectedComposicion.vDescripcion;

                        if (SelectedForma != null)
                            if (SelectedForma.iIdLitologiaForma != null)
                                FormaText = SelectedForma.vDescripcion;

                        if (SelectedFormacion != null)
                            if (SelectedFormacion.iIdFormacion != null)
                                FormacionesText = SelectedFormacion.vDescripcion;

                        if (SelectedTamaño != null)
                            if (SelectedTamaño.iIdTamanoGrano != null)
                                TamanosText = SelectedTamaño.vDescripcion;
                        if (Selectedtextura1 != null)
                            if (Selectedtextura1.iIdLitologiaTextura != null)
                                Textura1Text = Selectedtextura1.vDescripcion;

                        if (Selectedtextura2 != null)
                            if (Selectedtextura2.iIdLitologiaTextura != null)
                                Textura2Text = Selectedtextura2.vDescripcion;

                        if (Selectedtextura3 != null)
                            if (Selectedtextura3.iIdLitologiaTextura != null)
                                Textura3Text = Selectedtextura3.vDescripcion;
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Any failure during loading, including a null CurrentTarjeta or a failed server
                // call, ends here as an alert; lists already assigned before the failure stay on
                // screen.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                //On/Off visible menu
                IsBusy = false;
            }
        }


        /// <summary>
        /// Saves the current form and returns true only when the record was stored, or, online,
        /// when the send reported success. It returns false when a save is already running,
        /// validation fails, or an exception is caught.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            // Only one save runs at a time; the flag is set inside try and always reset in
            // finally.
            if (EnEjecucion == false)
            {
                try
                {
                    EnEjecucion = true;
                    IsBusyPopUp = true;

                    // Validation shows its own alert and clears IsBusyPopUp on failure, so a false
                    // result simply falls through to return false.
                    if (await ValidateTarjetaLitologia())
                    {
                        TarjetaLitologiaEnt tarjetaLitologia = new TarjetaLitologiaEnt();

                        if (Variables.OnLine)
                        {
                            // Online save goes through SynchronizationViewModel, created with no
                            // page, which sends a bundle of the sample and all its cards in a
                            // single call.
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);

                            EnviarTarjetasEnt sendEnviar = new EnviarTarjetasEnt();

                            MuestraEnt muestraSend = new MuestraEnt();

                            sendEnviar.Sede = Variables.CurrentSede;

                            // The object sent as the sample is CurrentTarjeta itself, marked with
                            // Status true and SendTask -2 before it is attached to the bundle.
                            muestraSend = CurrentTarjeta;
                            muestraSend.Status = true;
                            muestraSend.SendTask = -2;

                            sendEnviar.Tarjeta = muestraSend;

                            // Every other card type for the same sample is fetched so the bundle
                            // carries them unchanged; only the first item of each list is sent,
                            // except the breccia cards, which are sent as the whole list.
                            List<TarjetaAlteracionEnt> tarjetaAlteraciones = await processDataServer.GetAllTarjetaAlteracion(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaLitologiaEnt> tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaLitologiaBrechaEnt> tarjetaLitologiaBrechas = await processDataServer.GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaMineralogiaEnt> tarjetaMineralogias = await processDataServer.GetAllTarjetaMineralogia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaEstructuraEnt> tarjetaEstructuras = await processDataServer.GetAllTarjetaEstructura(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaHorizonteDescriptorEnt> listTarjetaDescriptor = await processDataServer.GetAllTarjetaHorizonteDescriptor(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");

                            // This server copy is replaced just below by the record built from the
                            // form, so the form's values are what get sent.
                            sendEnviar.TarjetaLitologia = tarjetaLitologias.FirstOrDefault();
                            sendEnviar.TarjetaAlteracion = tarjetaAlteraciones.FirstOrDefault();
                            sendEnviar.TarjetaMineralogia = tarjetaMineralogias.FirstOrDefault();
                            sendEnviar.TarjetaEstructura = tarjetaEstructuras.FirstOrDefault();
                            sendEnviar.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
                            sendEnviar.TarjetaDescriptor = listTarjetaDescriptor.FirstOrDefault();

                            // With no loaded record a new one is built with a fresh Guid and the
                            // current user and date as creator; otherwise the existing id and
                            // creation stamps are kept and the current user and date become the
                            // modification stamps.
                            if (CurrentTarjetaLitologia == null)
                            {
                                tarjetaLitologia = FillTarjetaLitologia(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                sendEnviar.TarjetaLitologia = tarjetaLitologia;
                                // CurrentTarjetaLitologia is replaced with the built record, so a
                                // later save updates it and delete has a target.
                                CurrentTarjetaLitologia = tarjetaLitologia;
                            }
                            else
                            {
                                tarjetaLitologia = FillTarjetaLitologia(CurrentTarjetaLitologia.iIdTarjetaLitologia.Value, CurrentTarjetaLitologia.vUsuarioCreacion, CurrentTarjetaLitologia.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                sendEnviar.TarjetaLitologia = tarjetaLitologia;
                                CurrentTarjetaLitologia = tarjetaLitologia;
                            }

                            // ServiceSendDataTarjeta reports whether the server accepted the
                            // bundle; that flag decides the alert and the return value.
                            bool newRegister = await sync.ServiceSendDataTarjeta(sendEnviar);
                            // The popup is hidden before the alert so it does not cover the
                            // message.
                            IsBusyPopUp = false;
                            if (newRegister)
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, Idiomas.TitLitologia), Idiomas.MsgOk);
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);

                            // Options menu 2 is raised after the send whichever alert was shown.
                            onOptionsMenu?.Invoke(2);

                            return newRegister;
                        }
                        else
                        {
                            // Offline save uses the same new-versus-existing rule as online,
                            // writing with Insert or Update instead of sending.
                            if (CurrentTarjetaLitologia == null)
                            {
                                tarjetaLitologia = FillTarjetaLitologia(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                await _sqliteServiceTarjetaLitologiaEnt.Insert(tarjetaLitologia);
                                CurrentTarjetaLitologia = tarjetaLitologia;
                            }
                            else
                            {
                                tarjetaLitologia = FillTarjetaLitologia(CurrentTarjetaLitologia.iIdTarjetaLitologia.Value, CurrentTarjetaLitologia.vUsuarioCreacion, CurrentTarjetaLitologia.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                await _sqliteServiceTarjetaLitologiaEnt.Update(tarjetaLitologia);
                                CurrentTarjetaLitologia = tarjetaLitologia;
                            }
                            // After the local write the sample row is passed to UpdateExportado
                            // with its id, which needs iIdMuestra to have a value.
                            Services.Sqlite.SqliteServiceMuestraEnt muestraEnt = new Services.Sqlite.SqliteServiceMuestraEnt();
                            await muestraEnt.UpdateExportado(CurrentTarjeta.iIdMuestra.Value);

                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitTarjeta, Idiomas.TitLitologia), Idiomas.MsgOk);
                            onOptionsMenu?.Invoke(2);

                            // Offline save reports success as soon as the local writes finish.
                            return true;
                        }

                    }
                }
                catch (Exception ex)
                {
                    // An exception from validation, parsing or the send is shown as an alert, and
                    // the method then returns false.
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally
                {
                    // Runs on every path so the next save is allowed and the popup is hidden.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }

            return false;
        }

        /// <summary>
        /// Deletes the loaded lithology record after the user confirms; with no record loaded it
        /// does nothing. On success it opens EnvioTarjetasCollarPage for the same sample.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentTarjetaLitologia != null)
                {
                    // The confirmation dialog returns true only when the user picks the yes
                    // option.
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitLitologia), Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        if (Variables.OnLine)
                        {
                            // Online delete resends the sample's full card bundle with
                            // TarjetaLitologia set to null, so the server receives the card
                            // without its lithology part.
                            SynchronizationViewModel sync = new SynchronizationViewModel(null);

                            EnviarTarjetasEnt sendEnviar = new EnviarTarjetasEnt();

                            MuestraEnt muestraSend = new MuestraEnt();

                            sendEnviar.Sede = Variables.CurrentSede;

                            // As in save, CurrentTarjeta itself is marked with Status true and
                            // SendTask -2 and sent as the sample.
                            muestraSend = CurrentTarjeta;
                            muestraSend.Status = true;
                            muestraSend.SendTask = -2;

                            sendEnviar.Tarjeta = muestraSend;

                            List<TarjetaAlteracionEnt> tarjetaAlteraciones = await processDataServer.GetAllTarjetaAlteracion(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            // The server's lithology list is fetched but not used, since
                            // TarjetaLitologia is forced to null below.
                            List<TarjetaLitologiaEnt> tarjetaLitologias = await processDataServer.GetAllTarjetaLitologia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaLitologiaBrechaEnt> tarjetaLitologiaBrechas = await processDataServer.GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaMineralogiaEnt> tarjetaMineralogias = await processDataServer.GetAllTarjetaMineralogia(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaEstructuraEnt> tarjetaEstructuras = await processDataServer.GetAllTarjetaEstructura(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");
                            List<TarjetaHorizonteDescriptorEnt> listTarjetaDescriptor = await processDataServer.GetAllTarjetaHorizonteDescriptor(Variables.CurrentSede, CurrentTarjeta.iIdMuestra, "es-PE");

                            sendEnviar.TarjetaLitologia = null;
                            sendEnviar.TarjetaAlteracion = tarjetaAlteraciones.FirstOrDefault();
                            sendEnviar.TarjetaMineralogia = tarjetaMineralogias.FirstOrDefault();
                            sendEnviar.TarjetaEstructura = tarjetaEstructuras.FirstOrDefault();
                            sendEnviar.TarjetaLitologiaBrecha = tarjetaLitologiaBrechas;
                            sendEnviar.TarjetaDescriptor = listTarjetaDescriptor.FirstOrDefault();

                            // Navigation happens only when the send reports success; otherwise a
                            // not-deleted message is shown and the page stays.
                            bool newRegister = await sync.ServiceSendDataTarjeta(sendEnviar);
                            if (newRegister == true)
                                await page.Navigation.PushAsync(new Views.EnvioTarjetasCollarPage(CurrentTarjeta));
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);

                        }
                        else
                        {
                            // Offline delete removes the loaded record from SQLite and then opens
                            // the sample's collar card page.
                            await _sqliteServiceTarjetaLitologiaEnt.Remove(CurrentTarjetaLitologia);
                            await page.Navigation.PushAsync(new Views.EnvioTarjetasCollarPage(CurrentTarjeta));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including in the confirmation or navigation, is shown as an alert.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Builds the record from the current form. The caller supplies the id and audit stamps: a
        /// new Guid with creator stamps for a new record, or the stored ones plus modification
        /// stamps for an update.
        /// </summary>
        private TarjetaLitologiaEnt FillTarjetaLitologia(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModificacion, DateTime? fechaModificacion)
        {
            double? porc1 = null;
            double? porc2 = null;
            double? porc3 = null;
            // A percentage is parsed only when it has non-blank text; for example "  " trims to
            // empty and stays null, while "35" becomes 35. Parsing goes through ParseCultureString
            // and can throw, which SaveCommandExecute catches.
            if (!string.IsNullOrEmpty(Porcentaje1.Trim()))
                porc1 = double.Parse(Porcentaje1.ParseCultureString());

            if (!string.IsNullOrEmpty(Porcentaje2.Trim()))
                porc2 = double.Parse(Porcentaje2.ParseCultureString());

            if (!string.IsNullOrEmpty(Porcentaje3.Trim()))
                porc3 = double.Parse(Porcentaje3.ParseCultureString());

            // Lithology, subtype and composition use .Value and require non-null ids; validation
            // only guarantees the entries are selected. The optional fields use ?. and become null
            // when nothing or a placeholder row is chosen.
            TarjetaLitologiaEnt tarjetaLitologia = new TarjetaLitologiaEnt
            {
                iIdTarjetaLitologia = id,
                iIdMuestra = CurrentTarjeta.iIdMuestra,
                iIdLitologia = SelectedLitologia.iIdLitologia.Value,
                iIdLitologiaSubtipo = SelectedSubTipo.iIdLitologiaSubtipo.Value,
                iIdLitologiaComposicion = SelectedComposicion.iIdLitologiaComposicion.Value,
                iIdLitologiaForma = SelectedForma?.iIdLitologiaForma,
                iIdLitologiaAmbiente = SelectedAmbiente?.iIdLitologiaAmbiente,
                iIdFormacion = SelectedFormacion?.iIdFormacion,
                iIdTamanoGrano = SelectedTamaño?.iIdTamanoGrano,
                iIdLitologiaTextura1 = Selectedtextura1?.iIdLitologiaTextura,
                iIdLitologiaTextura2 = Selectedtextura2?.iIdLitologiaTextura,
                iIdLitologiaTextura3 = Selectedtextura3?.iIdLitologiaTextura,
                iIdLitologiaTextura4 = null,
                iIdLitologiaTextura5 = null,
                iIdLitologiaTextura6 = null,
                fTexturaPorcentaje1 = porc1,
                fTexturaPorcentaje2 = porc2,
                fTexturaPorcentaje3 = porc3,
                fTexturaPorcentaje4 = null,
                fTexturaPorcentaje5 = null,
                fTexturaPorcentaje6 = null,
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion,
            };

            return tarjetaLitologia;
        }

        /// <summary>
        /// Checks the form in order and stops at the first problem, showing one alert for it and
        /// returning false; an exception also returns false, with no message.
        /// </summary>
        private async Task<bool> ValidateTarjetaLitologia()
        {
            try
            {
                // The three required pickers, marked (*) on their labels, are checked before any
                // percentage.
                if (SelectedLitologia == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelLitologia, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedSubTipo == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelSubTipo, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedComposicion == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelComposicion, Idiomas.MsgOk);
                    return false;
                }

                // Blank percentages are allowed. A filled one must parse with double.TryParse in
                // the current culture and fall in the range greater than 0 and up to 100: "0" is
                // rejected, "100" passes, "100.5" is rejected, and NaN fails both comparisons and
                // is rejected.
                if (!string.IsNullOrEmpty(Porcentaje1.Trim()))
                {
                    double val = 0;
                    bool numeric = double.TryParse(Porcentaje1, out val);

                    if (numeric == false)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitPorcentaje + " 1"), Idiomas.MsgOk);
                        return false;
                    }
                    else
                    {
                        if (!(val > 0) || !(val <= 100))
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% 1", 0, 100), Idiomas.MsgOk);
                            return false;
                        }
                    }

                }

                // Second percentage follows exactly the same parse-then-range rule as the first.
                if (!string.IsNullOrEmpty(Porcentaje2.Trim()))
                {
                    double val = 0;
                    bool numeric = double.TryParse(Porcentaje2, out val);

                    if (numeric == false)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitPorcentaje + " 2"), Idiomas.MsgOk);
                        return false;
                    }
                    else
                    {
                        if (!(val > 0) || !(val <= 100))
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% 2", 0, 100), Idiomas.MsgOk);
                            return false;
                        }
                    }
                }

                // Third percentage, same rule; only after all three pass is the form valid.
                if (!string.IsNullOrEmpty(Porcentaje3.Trim()))
                {
                    double val = 0;
                    bool numeric = double.TryParse(Porcentaje3, out val);

                    if (numeric == false)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitPorcentaje + " 3"), Idiomas.MsgOk);
                        return false;
                    }
                    else
                    {
                        if (!(val > 0) || !(val <= 100))
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% 3", 0, 100), Idiomas.MsgOk);
                            return false;
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #endregion
        #region Database Local
        /// <summary>
        /// Local register types, kept to entity 83 like the online path.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var tipos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            tipos = tipos.Where(x => x.iIdSistemaEntidad == 83).ToList();
            TiposRegistro = tipos.ToObservableCollection();
        }

        /// <summary>
        /// Local compositions go into the private cache only, active entries ordered by
        /// abbreviation; Composiciones is filled when a lithology is selected.
        /// </summary>
        private async Task FillLitologiaComposicion()
        {
            var litologias = await _sqliteServiceLitologiaComposicionEnt.GetAll();
            _litologiasComposicion = litologias.ToList().Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Assigned straight to the bound list, active entries ordered by abbreviation.
        /// </summary>
        private async Task FillLitologiaInterpretada()
        {
            var interpretadas = await new Services.Sqlite.SqliteServiceLitologiaInterpretadaEnt().GetAll();
            LitologiasInterpretadas = interpretadas.ToList().Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Subtypes feed the private cache that SelectedLitologia filters from.
        /// </summary>
        private async Task FillLitologiaSubtipo()
        {
            var litologias = await _sqliteServiceLitologiaSubtipoEnt.GetAll();
            _litologiasSubTipo = litologias.ToList().Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Assigned through the Litologias property, so the picker sees the new list.
        /// </summary>
        private async Task FillLitologia()
        {
            var litologias = await _sqliteServiceLitologiaEnt.GetAll();
            this.Litologias = litologias.ToList().Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Forms, environments and textures are cached locally without an active filter, matching
        /// the online path.
        /// </summary>
        private async Task FillLitologiaForma()
        {
            var litologias = await _sqliteServiceLitologiaFormaEnt.GetAll();
            _litologiasForma = litologias.ToList().ToObservableCollection();
        }

        private async Task FillLitologiaAmbiente()
        {
            var litologias = await _sqliteServiceLitologiaAmbienteEnt.GetAll();
            _litologiasAmbiente = litologias.ToList().ToObservableCollection();
        }

        /// <summary>
        /// Adds the same no-id placeholder row as the online path before ordering by description.
        /// </summary>
        private async Task FillFormacion()
        {
            var formaciones = await _sqliteServiceFormacionEnt.GetAll();
            formaciones.Add(new FormacionEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            Formaciones = formaciones.OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        /// <summary>
        /// Grain sizes get the placeholder row too, so the picker can show no choice.
        /// </summary>
        private async Task FillTamañosGranos()
        {
            var tamaños = await _sqliteServiceTamanoGranoEnt.GetAll();
            tamaños.Add(new TamanoGranoEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            Tamaños = tamaños.OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        private async Task FillLitologiaTextura()
        {
            var texturas = await _sqliteServiceLitologiaTexturaEnt.GetAll();
            _litologiasTextura = texturas.ToList().ToObservableCollection();
        }
        #endregion
        #region Property
        /// <summary>
        /// Created once on first access and reused; it opens the card search list page.
        /// </summary>
        public ICommand FinishCommand =>
            _finishCommand ?? (_finishCommand = new Command(async () =>
            {
                await page.Navigation.PushAsync(new Views.ListSearchTarjetasPage());
            }));

        /// <summary>
        /// The bool result of SaveCommandExecute is not used by the command; alerts already tell
        /// the user the outcome.
        /// </summary>
        public ICommand SaveCommand =>
            _saveCommand ?? (_saveCommand = new Command(async () =>
            {
                await SaveCommandExecute();
            }));

        /// <summary>
        /// Confirmation and navigation both happen inside DeleteCommandExecute.
        /// </summary>
        public ICommand DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new Command(async () =>
            {
                await DeleteCommandExecute();
            }));

        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get => proyectos;
            set => SetProperty(ref proyectos, value);
        }
        /// <summary>
        /// Besides storing the value, a non-null selection is copied into the shared
        /// Variables.CurrentProyecto; a null selection leaves that shared value alone.
        /// </summary>
        public ProyectoEnt SelectedProyectos
        {
            get => selectedProyectos;
            set
            {
                SetProperty(ref selectedProyectos, value);
                if (SelectedProyectos != null)
                {
                    Variables.CurrentProyecto = SelectedProyectos;
                }
            }
        }

        public ObservableCollection<LitologiaEnt> Litologias
        {
            get => litologias;
            set => SetProperty(ref litologias, value);
        }

        /// <summary>
        /// Selecting a lithology rebuilds the subtype and composition lists from the caches,
        /// keeping entries whose iIdLitologia matches, ordered by description; for example choosing
        /// the lithology with id 5 shows only cached subtypes with iIdLitologia 5. The dependent
        /// selections and their texts are then reset. Setting null leaves the lists unchanged.
        /// </summary>
        public LitologiaEnt SelectedLitologia
        {
            get => selectedLitologia;
            set
            {
                SetProperty(ref selectedLitologia, value);
                if (Litologias != null)
                {
                    var filterLitologia = selectedLitologia;
                    if (filterLitologia != null)
                    {
                        var filterSubTipos = _litologiasSubTipo.Where(x => x.iIdLitologia == filterLitologia.iIdLitologia).ToList();

                        // The old collection instance is cleared before being replaced, so
                        // anything still bound to it sees it empty.
                        SubTipos.Clear();
                        SubTipos = filterSubTipos.OrderBy(e => e.vDescripcion).ToObservableCollection();

                        IList<LitologiaComposicionEnt> filterLitologiaComposicion = _litologiasComposicion.Where(x => x.iIdLitologia == selectedLitologia.iIdLitologia).ToList();

                        Composiciones.Clear();
                        Composiciones = filterLitologiaComposicion.OrderBy(e => e.vDescripcion).ToObservableCollection();

                        // Resetting these runs the SelectedSubTipo setter with null, which skips
                        // its own filtering, so form, environment and texture lists keep their
                        // previous contents until a new subtype is chosen.
                        SelectedSubTipo = null;
                        SubTipoText = string.Empty;
                        SelectedComposicion = null;
                        ComposicionText = string.Empty;
                    }
                }
            }
        }
        public ObservableCollection<LitologiaSubtipoEnt> SubTipos
        {
            get => subTipos;
            set => SetProperty(ref subTipos, value);
        }
        /// <summary>
        /// Selecting a subtype rebuilds the form, environment and texture lists from the caches by
        /// iIdLitologiaSubtipo, each with a placeholder row added and ordered by description, then
        /// clears form and all three textures. SelectedAmbiente is not reset here.
        /// </summary>
        public LitologiaSubtipoEnt SelectedSubTipo
        {
            get => selectedSubTipo;
            set
            {
                SetProperty(ref selectedSubTipo, value);

                if (SubTipos != null)
                {
                    var filterSubTipo = selectedSubTipo;
                    if (filterSubTipo != null)
                    {
                        var filterLitologiaForma = _litologiasForma.Where(x => x.iIdLitologiaSubtipo == filterSubTipo.iIdLitologiaSubtipo).ToList();
                        // The placeholder row has no id, so leaving it selected stores null for
                        // the form.
                        filterLitologiaForma.Add(new LitologiaFormaEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                        Formas.Clear();
                        Formas = filterLitologiaForma.OrderBy(e => e.vDescripcion).ToObservableCollection();

                        var filterLitologiaAmbiente = _litologiasAmbiente.Where(x => x.iIdLitologiaSubtipo == filterSubTipo.iIdLitologiaSubtipo).ToList();
                        filterLitologiaAmbiente.Add(new LitologiaAmbienteEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                        Ambientes.Clear();
                        Ambientes = filterLitologiaAmbiente.OrderBy(e => e.vDescripcion).ToObservableCollection();

                        // One filtered texture list serves all three texture pickers.
                        var filterLitologiaTextura = _litologiasTextura.Where(x => x.iIdLitologiaSubtipo == filterSubTipo.iIdLitologiaSubtipo).ToList();
                        filterLitologiaTextura.Add(new LitologiaTexturaEnt { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                        Texturas.Clear();
                        Texturas = filterLitologiaTextura.OrderBy(e => e.vDescripcion).ToObservableCollection();

                        // Clearing the textures drops every previously chosen texture whenever the
                        // subtype changes, which is why load restores textures after the subtype.
                        SelectedForma = null;
                        FormaText = string.Empty;
                        Selectedtextura1 = null;
                        Textura1Text = string.Empty;
                        Selectedtextura2 = null;
                        Textura2Text = string.Empty;
                        Selectedtextura3 = null;
                        Textura3Text = string.Empty;

                    }
                }
            }
        }
        public ObservableCollection<LitologiaComposicionEnt> Composiciones
        {
            get => composiciones;
            set => SetProperty(ref composiciones, value);
        }
        /// <summary>
        /// Plain selection; composition has no dependent lists.
        /// </summary>
        public LitologiaComposicionEnt SelectedComposicion
        {
            get => selectedComposicion;
            set
            {
                SetProperty(ref selectedComposicion, value);
            }
        }
        public ObservableCollection<LitologiaFormaEnt> Formas
        {
            get => formas;
            set => SetProperty(ref formas, value);
        }
        public LitologiaFormaEnt SelectedForma
        {
            get => selectedForma;
            set => SetProperty(ref selectedForma, value);
        }
        public ObservableCollection<LitologiaAmbienteEnt> Ambientes
        {
            get => ambientes;
            set => SetProperty(ref ambientes, value);
        }
        public LitologiaAmbienteEnt SelectedAmbiente
        {
            get => selectedAmbiente;
            set => SetProperty(ref selectedAmbiente, value);
        }
        public ObservableCollection<FormacionEnt> Formaciones
        {
            get => formaciones;
            set => SetProperty(ref formaciones, value);
        }
        public FormacionEnt SelectedFormacion
        {
            get => selectedFormacion;
            set => SetProperty(ref selectedFormacion, value);
        }
        public ObservableCollection<TamanoGranoEnt> Tamaños
        {
            get => tamaños;
            set => SetProperty(ref tamaños, value);
        }
        public TamanoGranoEnt SelectedTamaño
        {
            get => selectedTamaño;
            set => SetProperty(ref selectedTamaño, value);
        }
        public ObservableCollection<LitologiaTexturaEnt> Texturas
        {
            get => texturas;
            set => SetProperty(ref texturas, value);
        }
        /// <summary>
        /// The three texture selections are independent; nothing here stops the same texture from
        /// being chosen in more than one slot.
        /// </summary>
        public LitologiaTexturaEnt Selectedtextura1
        {
            get => selectedtextura1;
            set
            {
                SetProperty(ref selectedtextura1, value);
            }
        }
        public LitologiaTexturaEnt Selectedtextura2
        {
            get => selectedtextura2;
            set => SetProperty(ref selectedtextura2, value);
        }
        public LitologiaTexturaEnt Selectedtextura3
        {
            get => selectedtextura3;
            set => SetProperty(ref selectedtextura3, value);
        }
        public ObservableCollection<LitologiaInterpretadaEnt> LitologiasInterpretadas
        {
            get => litologiasInterpretadas;
            set => SetProperty(ref litologiasInterpretadas, value);
        }

        public LitologiaInterpretadaEnt SelectedInterpretada
        {
            get => selectedInterpretada;
            set
            {
                SetProperty(ref selectedInterpretada, value);
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }
        /// <summary>
        /// A non-null selection that differs from aux hands control to NavigateTo.ToTarjetaPage
        /// with the chosen type and the current sample, so choosing another register type switches
        /// to that card's page.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null)
                {
                    Common.NavigateTo.ToTarjetaPage(page, SelectedTiposRegistro, CurrentTarjeta);
                }
            }
        }

        public string VTarjeta
        {
            get => vTarjeta;
            set => SetProperty(ref vTarjeta, value);
        }
        /// <summary>
        /// Kept as text so partial or invalid input can be typed and then rejected by validation
        /// instead of by the binding.
        /// </summary>
        public string Porcentaje1
        {
            get => porcentaje1;
            set => SetProperty(ref porcentaje1, value);
        }
        public string Porcentaje2
        {
            get => porcentaje2;
            set => SetProperty(ref porcentaje2, value);
        }
        public string Porcentaje3
        {
            get => porcentaje3;
            set => SetProperty(ref porcentaje3, value);
        }
        public string Observacion
        {
            get => observacion;
            set => SetProperty(ref observacion, value);
        }
        public string AnchoRoca
        {
            get => anchoRoca;
            set => SetProperty(ref anchoRoca, value);
        }
        public string LargoRoca
        {
            get => largoRoca;
            set => SetProperty(ref largoRoca, value);
        }

        /// <summary>
        /// Display texts filled on load from the matched entries and cleared by the parent
        /// selection setters.
        /// </summary>
        public string LitologiaText
        {
            get => litologiaText;
            set => SetProperty(ref litologiaText, value);
        }
        public string SubTipoText
        {
            get => subTipoText;
            set => SetProperty(ref subTipoText, value);
        }
        public string ComposicionText
        {
            get => composicionText;
            set => SetProperty(ref composicionText, value);
        }
        public string FormaText
        {
            get => formaText;
            set => SetProperty(ref formaText, value);
        }
        public string FormacionesText
        {
            get => formacionesText;
            set => SetProperty(ref formacionesText, value);
        }
        public string TamanosText
        {
            get => tamanosText;
            set => SetProperty(ref tamanosText, value);
        }
        public string Textura1Text
        {
            get => textura1Text;
            set => SetProperty(ref textura1Text, value);
        }
        public string Textura2Text
        {
            get => textura2Text;
            set => SetProperty(ref textura2Text, value);
        }
        public string Textura3Text
        {
            get => textura3Text;
            set => SetProperty(ref textura3Text, value);
        }

        /// <summary>
        /// Labels built from Idiomas resources, with a trailing colon for these two.
        /// </summary>
        public string TitNroTarjeta => string.Format("{0}: ", Idiomas.TitNroTarjeta);
        public string TitOpciones => string.Format("{0}: ", Idiomas.TitOpciones);

        /// <summary>
        /// Required fields get "(*)" appended, matching the three pickers ValidateTarjetaLitologia
        /// requires.
        /// </summary>
        public string TitLitologia => string.Format("{0} (*)", Idiomas.TitLitologia);
        public string TitSelLitologia => Idiomas.TitSelLitologia;
        public string TitSubTipo => string.Format("{0} (*)", Idiomas.TitSubTipo);
        public string TitSelSubTipo => Idiomas.TitSelSubTipo;
        public string TitComposicion => string.Format("{0} (*)", Idiomas.TitComposicion);
        public string TitSelComposicion => Idiomas.TitSelComposicion;
        public string TitForma => Idiomas.TitForma;
        public string TitSelForma => Idiomas.TitSelForma;

        public string TitFormacion => Idiomas.TitFormacion;
        public string TitSelFormacion => Idiomas.TitSelFormacion;
        public string TitTamanioGrano => Idiomas.TitTamanioGrano;
        public string TitSelTamanioGrano => Idiomas.TitSelTamanioGrano;

        public string TitTextura => Idiomas.TitTextura;
        public string TitSelTextura => Idiomas.TitSelTextura;
        public string TitPorcentaje => Idiomas.TitPorcentaje;
        public string TitObservacion => Idiomas.TitObservacion;

        /// <summary>
        /// Record being edited: null means none exists yet, so save inserts or sends a new one and
        /// delete does nothing. Load and save both replace it.
        /// </summary>
        public TarjetaLitologiaEnt CurrentTarjetaLitologia { get; set; }

        /// <summary>
        /// Callback used to tell the page which options menu to show; the view model raises it with
        /// 1 or 2.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);
        public event DelegateOptionMenu onOptionsMenu;      
        #endregion
    }
}
