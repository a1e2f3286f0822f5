/*
 * Backs a form for adding, editing or deleting one depth interval of lithology logging on a drill
 * hole, in two modes chosen by Variables.OnLine: server calls through ProcessAllDataServer, or
 * local SQLite services. OnAppearing loads the catalogs, fills the form when
 * CurrentLogueoLitologia is set, and otherwise proposes a start depth that follows the deepest
 * existing interval. Setting a lithology or a subtype filters the dependent picker lists from the
 * catalogs held in the underscore fields and clears the choices below it, so the order of
 * assignments matters. SaveCommandExecute validates the depths for overlap against the other
 * intervals of the same version, then either sends the whole interval list to the server or writes
 * the single row locally. After a save or delete it navigates to the page named by
 * CurrentSondaje.PreviusPage, or rebuilds CurrentEnvioSondaje and opens the digital log page.
 */
using DrameVia.Common;
using DrameVia.Models.Administracion;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using DrameVia.Helpers;
using System.Threading.Tasks;

namespace DrameVia.ViewModels.Sondajes
{
    public class EnvioSondajesLitologiaViewModel : BaseViewModel
    {

        #region Variables

        /// <summary>
        /// Re-entry guard for SaveCommandExecute. It is set before validation starts and reset in
        /// its finally block, so a second save requested while one is still awaiting returns false
        /// without doing anything.
        /// </summary>
        bool EnEjecucion = false;

        SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceLogueoLitologiaEnt _sqliteServiceLogueoLitologiaEnt;
        /// <summary>
        /// Full active subtype catalog for every lithology. SubTipos, which the picker shows, is a
        /// filtered copy rebuilt in the SelectedLitologia setter, so this field must be loaded
        /// before a lithology is selected.
        /// </summary>
        ObservableCollection<LitologiaSubtipoEnt> _litologiasSubTipo;
        SqliteServiceLitologiaEnt _sqliteServiceLitologiaEnt;
        SqliteServiceLitologiaSubtipoEnt _sqliteServiceLitologiaSubtipoEnt;
        SqliteServiceLitologiaComposicionEnt _sqliteServiceLitologiaComposicionEnt;
        SqliteServiceLitologiaFormaEnt _sqliteServiceLitologiaFormaEnt;
        SqliteServiceFormacionEnt _sqliteServiceFormacionEnt;
        SqliteServiceLitologiaAmbienteEnt _sqliteServiceLitologiaAmbienteEnt;
        SqliteServiceTamanoGranoEnt _sqliteServiceTamanoGranoEnt;
        SqliteServiceLitologiaTexturaEnt _sqliteServiceLitologiaTexturaEnt;
        /// <summary>
        /// Combined prefix list. Online it holds the server prefixes of entities 59 and 82 appended
        /// in that order; offline it holds every prefix from SQLite. TiposRegistro shows only
        /// entity 59, while obtenerOpcionesSondajeLogueo receives the whole list.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// Record type chosen during OnAppearing. While it is null, the SelectedTiposRegistro
        /// setter does not reset SelectedOpcion, which lets the first programmatic selection pass
        /// without triggering navigation.
        /// </summary>
        SistemaPrefijoEnt auxTipo = null;
        /// <summary>
        /// Full composition catalog across all lithologies. It is filtered by lithology id into
        /// Composiciones and searched directly when an existing interval is loaded.
        /// </summary>
        ObservableCollection<LitologiaComposicionEnt> _litologiasComposicion;
        ObservableCollection<LitologiaFormaEnt> _litologiasForma;
        ObservableCollection<LitologiaAmbienteEnt> _litologiasAmbiente;
        ObservableCollection<LitologiaTexturaEnt> _litologiasTextura;
        /// <summary>
        /// Text of the start depth as loaded for edit, compared in ValidateSondajeLitologia. For a
        /// new interval it keeps its initial value, so the overlap check always runs.
        /// </summary>
        string auxDesde = string.Empty;
        /// <summary>
        /// Text of the end depth as loaded for edit. When both this value and auxDesde still match
        /// the re-parsed inputs, ValidateSondajeLitologia skips the overlap search.
        /// </summary>
        string auxHasta = string.Empty;
        /// <summary>
        /// Message written by OnValidaRangos with the bounds of the first conflicting interval,
        /// then shown by ValidateSondajeLitologia. It keeps its previous text when no overlap is
        /// found.
        /// </summary>
        string MsgValidacionTramos = string.Empty;
        /// <summary>
        /// Last option that was navigated to or preset. The SelectedOpcion setter navigates only
        /// when the new value is a different instance, so OnAppearing assigns the same instance
        /// here first and the initial selection does not leave the page.
        /// </summary>
        SistemaPrefijoEnt aux;
        #endregion

        #region Propiedades

        /// <summary>
        /// Drill hole being logged. It must be set before OnAppearing runs, because that method and
        /// the save and delete paths read its id, name and version without a null check.
        /// </summary>
        public DrameVia.Models.Geologia.SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// Interval being edited. Null means the form creates a new interval; this choice decides
        /// the options menu, the form prefill, whether Save inserts or updates, and whether Delete
        /// does anything.
        /// </summary>
        public DrameVia.Models.LogueoLitologiaEnt CurrentLogueoLitologia { get; set; }
        /// <summary>
        /// Log model with intervals and photos, rebuilt after loading an existing interval and
        /// before opening the digital log page.
        /// </summary>
        public DrameVia.Models.EnviarSondajesEnt CurrentEnvioSondaje { get; set; }
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        private ICommand _saveCommand;
        private ICommand _deleteCommand;
        private ICommand _finishCommand;
        //DELEGATE
        public delegate void DelegateOptionMenu(int value);
        /// <summary>
        /// Raised once per OnAppearing, with 1 when creating and 2 when editing, so the view can
        /// adjust its menu.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        private ObservableCollection<LitologiaEnt> litologias;
        public ObservableCollection<LitologiaEnt> Litologias
        {
            get { return litologias; }
            set
            {
                SetProperty(ref litologias, value);
            }
        }
        private LitologiaEnt selectedLitologia;
        /// <summary>
        /// Changing the lithology narrows the subtype and composition lists to rows with the same
        /// iIdLitologia and clears the current subtype and composition choices along with their
        /// texts. A null value leaves the lists as they were.
        /// </summary>
        public LitologiaEnt SelectedLitologia
        {
            get { return selectedLitologia; }
            set
            {
                SetProperty(ref selectedLitologia, value);
                if (this.Litologias != null)
                {
                    var litologia = selectedLitologia;
                    if (litologia != null)
                    {
                        // The filtered rows come from the cached catalog, so this step needs no
                        // database or server call.
                        var tmpSubTipos = _litologiasSubTipo.Where(x => x.iIdLitologia == litologia.iIdLitologia).ToList();
                        // The existing collection is emptied before the property is replaced with
                        // the new filtered copy.
                        SubTipos.Clear();
                        SubTipos = tmpSubTipos.ToObservableCollection();

                        var tmpComposicion = _litologiasComposicion.Where(x => x.iIdLitologia == litologia.iIdLitologia).ToList();
                        Composiciones.Clear();
                        Composiciones = tmpComposicion.ToObservableCollection();
                        // Clearing here means that any code restoring a saved interval must set
                        // the subtype and composition after the lithology, or they would be wiped.
                        SelectedSubTipo = null;
                        SubTipoText = string.Empty;
                        SelectedComposicion = null;
                        ComposicionText = string.Empty;
                    }
                }
            }
        }
        private ObservableCollection<LitologiaSubtipoEnt> subTipos;
        public ObservableCollection<LitologiaSubtipoEnt> SubTipos
        {
            get
            {
                return subTipos;
            }
            set
            {
                SetProperty(ref subTipos, value);
            }
        }
        private LitologiaSubtipoEnt selectedSubTipo;
        /// <summary>
        /// Changing the subtype rebuilds the form, environment and texture lists for that subtype
        /// id and clears all of those selections and their texts. This is why, when an interval is
        /// loaded, SelectedForma, SelectedAmbiente and the textures are assigned after
        /// SelectedSubTipo.
        /// </summary>
        public LitologiaSubtipoEnt SelectedSubTipo
        {
            get { return selectedSubTipo; }
            set
            {
                SetProperty(ref selectedSubTipo, value);
                if (this.SubTipos != null)
                {
                    var sub = selectedSubTipo;
                    if (sub != null)
                    {
                        var tmpFormas = _litologiasForma.Where(x => x.iIdLitologiaSubtipo == sub.iIdLitologiaSubtipo).ToList();
                        // A placeholder row carrying only the MsgInitPicker description is added
                        // to the filtered copy, not to the cached catalog, so repeated subtype
                        // changes never stack placeholders. Sorting by description puts it among
                        // the real rows by its text.
                        tmpFormas.Add(new LitologiaFormaEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                        Formas.Clear();
                        Formas = tmpFormas.OrderBy(e => e.vDescripcion).ToObservableCollection();

                        var tmpAmbientes = _litologiasAmbiente.Where(x => x.iIdLitologiaSubtipo == sub.iIdLitologiaSubtipo).ToList();
                        tmpAmbientes.Add(new LitologiaAmbienteEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                        Ambientes.Clear();
                        Ambientes = tmpAmbientes.OrderBy(e => e.vDescripcion).ToObservableCollection();

                        // The same texture list serves all three texture slots, so each slot can
                        // pick any texture allowed for the subtype.
                        var tmpTexturas = _litologiasTextura.Where(x => x.iIdLitologiaSubtipo == sub.iIdLitologiaSubtipo).ToList();
                        tmpTexturas.Add(new LitologiaTexturaEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                        Texturas.Clear();
                        Texturas = tmpTexturas.OrderBy(e => e.vDescripcion).ToObservableCollection();
                        SelectedForma = null;
                        FormaText = string.Empty;
                        SelectedAmbiente = null;
                        AmbienteText = string.Empty;
                        SelectedTextura1 = null;
                        Textura1Text = string.Empty;
                        SelectedTextura2 = null;
                        Textura2Text = string.Empty;
                        SelectedTextura3 = null;
                        Textura3Text = string.Empty;
                    }
                }
            }
        }
        private ObservableCollection<LitologiaComposicionEnt> composiciones;
        public ObservableCollection<LitologiaComposicionEnt> Composiciones
        {
            get
            {
                return composiciones;
            }
            set
            {
                SetProperty(ref composiciones, value);
            }
        }
        private LitologiaComposicionEnt selectedComposicion;
        public LitologiaComposicionEnt SelectedComposicion
        {
            get { return selectedComposicion; }
            set
            {
                SetProperty(ref selectedComposicion, value);
            }
        }
        private ObservableCollection<LitologiaFormaEnt> formas;
        public ObservableCollection<LitologiaFormaEnt> Formas
        {
            get
            {
                return formas;
            }
            set
            {
                SetProperty(ref formas, value);
            }
        }
        private LitologiaFormaEnt selectedForma;
        public LitologiaFormaEnt SelectedForma
        {
            get { return selectedForma; }
            set
            {
                SetProperty(ref selectedForma, value);
            }
        }
        private ObservableCollection<LitologiaAmbienteEnt> ambientes;
        public ObservableCollection<LitologiaAmbienteEnt> Ambientes
        {
            get
            {
                return ambientes;
            }
            set
            {
                SetProperty(ref ambientes, value);
            }
        }
        private LitologiaAmbienteEnt selectedAmbiente;
        public LitologiaAmbienteEnt SelectedAmbiente
        {
            get { return selectedAmbiente; }
            set
            {
                SetProperty(ref selectedAmbiente, value);
            }
        }
        private ObservableCollection<DrameVia.Models.FormacionEnt> formaciones;
        public ObservableCollection<DrameVia.Models.FormacionEnt> Formaciones
        {
            get
            {
                return formaciones;
            }
            set
            {
                SetProperty(ref formaciones, value);
            }
        }
        private DrameVia.Models.FormacionEnt selectedFormacion;
        public DrameVia.Models.FormacionEnt SelectedFormacion
        {
            get { return selectedFormacion; }
            set
            {
                SetProperty(ref selectedFormacion, value);
            }
        }
        private ObservableCollection<TamanoGranoEnt> tamaños;
        public ObservableCollection<TamanoGranoEnt> Tamaños
        {
            get
            {
                return tamaños;
            }
            set
            {
                SetProperty(ref tamaños, value);
            }
        }
        private TamanoGranoEnt selectedTamaño;
        public TamanoGranoEnt SelectedTamaño
        {
            get { return selectedTamaño; }
            set
            {
                SetProperty(ref selectedTamaño, value);
            }
        }
        private ObservableCollection<LitologiaTexturaEnt> texturas;
        public ObservableCollection<LitologiaTexturaEnt> Texturas
        {
            get
            {
                return texturas;
            }
            set
            {
                SetProperty(ref texturas, value);
            }
        }
        private LitologiaTexturaEnt selectedTextura1;
        public LitologiaTexturaEnt SelectedTextura1
        {
            get { return selectedTextura1; }
            set
            {
                SetProperty(ref selectedTextura1, value);
            }
        }
        private LitologiaTexturaEnt selectedTextura2;
        public LitologiaTexturaEnt SelectedTextura2
        {
            get { return selectedTextura2; }
            set
            {
                SetProperty(ref selectedTextura2, value);
            }
        }
        private LitologiaTexturaEnt selectedTextura3;
        public LitologiaTexturaEnt SelectedTextura3
        {
            get { return selectedTextura3; }
            set
            {
                SetProperty(ref selectedTextura3, value);
            }
        }

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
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
        private SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// Selecting a record type rebuilds Opciones from Prefijos for that prefix id, so Prefijos
        /// must already be loaded. When auxTipo is set, a type with a different prefix id moves
        /// SelectedOpcion to the first option, which may navigate away through the SelectedOpcion
        /// setter.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    // If no record type matches, this is skipped and Opciones keeps its previous
                    // value, which is null before the first successful selection.
                    Opciones = new General().obtenerOpcionesSondajeLogueo(this.Prefijos, this.SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    if (auxTipo != null)
                    {
                        // This compares by prefix id, so a different instance with the same prefix
                        // id does not count as a change.
                        if (auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                        {
                            SelectedOpcion = Opciones.FirstOrDefault();
                        }
                    }
                }
            }

        }
        
        private ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set
            {
                SetProperty(ref opciones, value);
            }
        }
        private SistemaPrefijoEnt selectedOpcion;
        /// <summary>
        /// A non-null option that is a different instance from aux is remembered in aux and, when a
        /// drill hole is set, opens the page for that option through NavigateTo.ToSondajePage.
        /// Setting null, or setting the instance already held in aux, stays on this page.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);
                if (aux != SelectedOpcion)
                {
                    if (SelectedOpcion != null)
                    {
                        aux = selectedOpcion;
                        if (CurrentSondaje != null) NavigateTo.ToSondajePage(page, selectedOpcion, CurrentSondaje);
                    }
                }
            }
        }

        /// <summary>
        /// Interpreted lithology choices. They include a placeholder row and, after loading, only
        /// active entries.
        /// </summary>
        private ObservableCollection<LitologiaInterpretadaEnt> litologiasInterpretadas;
        public ObservableCollection<LitologiaInterpretadaEnt> LitologiasInterpretadas
        {
            get { return litologiasInterpretadas; }
            set
            {
                SetProperty(ref litologiasInterpretadas, value);
            }
        }
        private LitologiaInterpretadaEnt selectedInterpretada;
        public LitologiaInterpretadaEnt SelectedInterpretada
        {
            get { return selectedInterpretada; }
            set
            {
                SetProperty(ref selectedInterpretada, value);
            }
        }

        private string vSondaje = string.Empty;
        public string VSondaje
        {
            get { return vSondaje; }
            set
            {
                SetProperty(ref vSondaje, value);
            }
        }

        /// <summary>
        /// Start depth as typed. ValidateSondajeLitologia parses it with double.TryParse, and
        /// FillSondajeLitologia parses it again through ParseCultureString when building the row.
        /// </summary>
        private string desde = string.Empty;
        public string Desde
        {
            get { return desde; }
            set
            {
                SetProperty(ref desde, value);
            }
        }
        /// <summary>
        /// End depth as typed. It must parse and be strictly greater than Desde for a save to
        /// proceed.
        /// </summary>
        private string hasta = string.Empty;
        public string Hasta
        {
            get { return hasta; }
            set
            {
                SetProperty(ref hasta, value);
            }
        }
        /// <summary>
        /// Optional texture percentage for slot 1. When it is not blank it must parse to a value
        /// greater than 0 and at most 100; blank becomes null in the saved row.
        /// </summary>
        private string porcentaje1 = string.Empty;
        public string Porcentaje1
        {
            get { return porcentaje1; }
            set
            {
                SetProperty(ref porcentaje1, value);
            }
        }
        private string porcentaje2 = string.Empty;
        public string Porcentaje2
        {
            get { return porcentaje2; }
            set
            {
                SetProperty(ref porcentaje2, value);
            }
        }
        private string porcentaje3 = string.Empty;
        public string Porcentaje3
        {
            get { return porcentaje3; }
            set
            {
                SetProperty(ref porcentaje3, value);
            }
        }
        /// <summary>
        /// Text shown for the chosen lithology. On edit it is filled from the selection's
        /// description; elsewhere it is presumably written by the view.
        /// </summary>
        public string litologiaText = string.Empty;
        public string LitologiaText
        {
            get { return litologiaText; }
            set
            {
                SetProperty(ref litologiaText, value);
            }
        }
        /// <summary>
        /// Subtype display text. The SelectedLitologia setter clears it whenever the lithology
        /// changes.
        /// </summary>
        public string subTipoText = string.Empty;
        public string SubTipoText
        {
            get { return subTipoText; }
            set
            {
                SetProperty(ref subTipoText, value);
            }
        }
        public string composicionText = string.Empty;
        public string ComposicionText
        {
            get { return composicionText; }
            set
            {
                SetProperty(ref composicionText, value);
            }
        }
        /// <summary>
        /// Form display text. The SelectedSubTipo setter clears it together with the environment
        /// and texture texts.
        /// </summary>
        public string formaText = string.Empty;
        public string FormaText
        {
            get { return formaText; }
            set
            {
                SetProperty(ref formaText, value);
            }
        }
        public string ambienteText = string.Empty;
        public string AmbienteText
        {
            get { return ambienteText; }
            set
            {
                SetProperty(ref ambienteText, value);
            }
        }
        public string formacionText = string.Empty;
        public string FormacionText
        {
            get { return formacionText; }
            set
            {
                SetProperty(ref formacionText, value);
            }
        }
        public string tamanoText = string.Empty;
        public string TamanoText
        {
            get { return tamanoText; }
            set
            {
                SetProperty(ref tamanoText, value);
            }
        }
        public string textura1Text = string.Empty;
        public string Textura1Text
        {
            get { return textura1Text; }
            set
            {
                SetProperty(ref textura1Text, value);
            }
        }
        public string textura2Text = string.Empty;
        public string Textura2Text
        {
            get { return textura2Text; }
            set
            {
                SetProperty(ref textura2Text, value);
            }
        }
        public string textura3Text = string.Empty;
        public string Textura3Text
        {
            get { return textura3Text; }
            set
            {
                SetProperty(ref textura3Text, value);
            }
        }
        public string interpretadaText = string.Empty;
        public string InterpretadaText
        {
            get { return interpretadaText; }
            set
            {
                SetProperty(ref interpretadaText, value);
            }
        }
        /// <summary>
        /// Free-text remark, copied as-is into vObservacion of the saved row.
        /// </summary>
        private string observacion = string.Empty;
        public string Observacion
        {
            get { return observacion; }
            set
            {
                SetProperty(ref observacion, value);
            }
        }

        /// <summary>
        /// Optional pH as text. ValidateSondajeLitologia does not check it, so non-numeric input
        /// makes double.Parse in FillSondajeLitologia throw, and SaveCommandExecute's catch shows
        /// the exception message. Blank input is saved as null.
        /// </summary>
        public string txtPh = string.Empty;
        public string TxtPh
        {
            get { return txtPh; }
            set
            {
                SetProperty(ref txtPh, value);
            }
        }
        
        /// <summary>
        /// Optional density as text. Like the other numeric fields from here on, blank becomes null
        /// and anything else is parsed when the row is built.
        /// </summary>
        public string txtDensidad = string.Empty;
        public string TxtDensidad
        {
            get { return txtDensidad; }
            set
            {
                SetProperty(ref txtDensidad, value);
            }
        }
        /// <summary>
        /// Optional rock-fragment percentage as text. Unlike the texture percentages, no 0 to 100
        /// range is enforced on it.
        /// </summary>
        public string txtPctFragmentoRoca = string.Empty;
        public string TxtPctFragmentoRoca
        {
            get { return txtPctFragmentoRoca; }
            set
            {
                SetProperty(ref txtPctFragmentoRoca, value);
            }
        }
        /// <summary>
        /// Optional yttrium value as text. The title shown for this field is TitItrioPpm.
        /// </summary>
        public string txtItrio = string.Empty;
        public string TxtItrio
        {
            get { return txtItrio; }
            set
            {
                SetProperty(ref txtItrio, value);
            }
        }
        public string txtTorio = string.Empty;
        public string TxtTorio
        {
            get { return txtTorio; }
            set
            {
                SetProperty(ref txtTorio, value);
            }
        }
        public string txtCerio = string.Empty;
        public string TxtCerio
        {
            get { return txtCerio; }
            set
            {
                SetProperty(ref txtCerio, value);
            }
        }

        #region Titles

        public string TitOpciones { get { return $"{Idiomas.TitOpciones}: "; } }

        public string TitNroSondaje { get { return $"{Idiomas.TitNroSondaje}: "; } }

        /// <summary>
        /// The "(*)" suffix marks the fields that ValidateSondajeLitologia requires: start, end,
        /// lithology, subtype and composition.
        /// </summary>
        public string TitDesde { get { return $"{Idiomas.TitDesde} (*)"; } }

        public string TitHasta { get { return $"{Idiomas.TitHasta} (*)"; } }

        public string TitLitologia { get { return $"{Idiomas.TitLitologia} (*)"; } }

        public string TitSelLitologia { get { return Idiomas.TitSelLitologia; } }

        public string TitSubTipo { get { return $"{Idiomas.TitSubTipo} (*)"; } }

        public string TitSelSubTipo { get { return Idiomas.TitSelSubTipo; } }

        public string TitComposicion { get { return $"{Idiomas.TitComposicion} (*)"; } }

        public string TitSelComposicion { get { return Idiomas.TitSelComposicion; } }
        public string TitForma { get { return Idiomas.TitForma; } }
        public string TitSelForma { get { return Idiomas.TitSelForma; } }
        public string TitAmbiente { get { return Idiomas.TitAmbiente; } }
        public string TitSelAmbiente { get { return Idiomas.TitSelAmbiente; } }
        public string TitFormacion { get { return Idiomas.TitFormacion; } }
        public string TitSelFormacion { get { return Idiomas.TitSelFormacion; } }
        public string TitTamanioGrano { get { return Idiomas.TitTamanioGrano; } }
        public string TitSelTamanioGrano { get { return Idiomas.TitSelTamanioGrano; } }
        public string TitTextura { get { return Idiomas.TitTextura; } }
        public string TitSelTextura { get { return Idiomas.TitSelTextura; } }

        public string TitPorcentaje { get { return Idiomas.TitPorcentaje; } }
        public string TitObservacion { get { return Idiomas.TitObservacion; } }
        public string TitInterpretada { get { return Idiomas.TitInterpretada; } }
        public string TitSelLitologiaInterpreatada { get { return Idiomas.TitSelLitologiaInterpreatada; } }

        /// <summary>
        /// IsEnabledVersion is always false, so this always reads CurrentSondaje.fVersion, which
        /// throws if it is bound before CurrentSondaje is set.
        /// </summary>
        public string TitVersionSondaje { get { return !IsEnabledVersion ? $"Versión: {CurrentSondaje.fVersion}" : "Versión: "; } }
        public bool IsVisibleVersion { get { return true; } }
        public bool IsEnabledVersion { get { return false; } }
        public string TitPh { get { return Idiomas.TitPh; } }
        public string TitDensidad { get { return Idiomas.TitDensidad; } }

        public string TitFragmentoDeRoca { get { return $"% {Idiomas.TitFragmentoDeRoca}"; } }
        public string TitItrioPpm { get { return Idiomas.TitItrioPpm; } }
        public string TitTorioPpm { get { return Idiomas.TitTorioPpm; } }
        public string TitCerioPpm { get { return Idiomas.TitCerioPpm; } }

        /// <summary>
        /// Assigned in OnAppearing from a per-site setting. Being a plain auto-property, it raises
        /// no change notification of its own.
        /// </summary>
        public bool isVisibleFieldsLitologia { get; set; }

        #endregion

        #endregion

        #region "Implementación constructor"

        /// <summary>
        /// Only creates the services and empty collections; data arrives in OnAppearing. The empty
        /// collections let the selection setters call Where and Clear before any catalog has
        /// loaded.
        /// </summary>
        public EnvioSondajesLitologiaViewModel(Page page) : base(page)
        {
            //INITIALIZATE
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            //SQLITE
            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceLogueoLitologiaEnt = new SqliteServiceLogueoLitologiaEnt();
            _sqliteServiceLitologiaEnt = new SqliteServiceLitologiaEnt();
            _sqliteServiceLitologiaSubtipoEnt = new SqliteServiceLitologiaSubtipoEnt();
            _sqliteServiceLitologiaComposicionEnt = new SqliteServiceLitologiaComposicionEnt();
            _sqliteServiceLitologiaFormaEnt = new SqliteServiceLitologiaFormaEnt();
            _sqliteServiceFormacionEnt = new SqliteServiceFormacionEnt();
            _sqliteServiceLitologiaAmbienteEnt = new SqliteServiceLitologiaAmbienteEnt();
            _sqliteServiceTamanoGranoEnt = new SqliteServiceTamanoGranoEnt();
            _sqliteServiceLitologiaTexturaEnt = new SqliteServiceLitologiaTexturaEnt();
            // Cached catalogs start empty, so filtering before OnAppearing finishes simply yields
            // empty picker lists.
            _litologiasSubTipo = new ObservableCollection<LitologiaSubtipoEnt>();
            _litologiasComposicion = new ObservableCollection<LitologiaComposicionEnt>();
            _litologiasForma = new ObservableCollection<LitologiaFormaEnt>();
            _litologiasAmbiente = new ObservableCollection<LitologiaAmbienteEnt>();
            _litologiasTextura = new ObservableCollection<LitologiaTexturaEnt>();

            //COLLECTION
            Litologias = new ObservableCollection<LitologiaEnt>();
            SubTipos = new ObservableCollection<LitologiaSubtipoEnt>();
            Composiciones = new ObservableCollection<LitologiaComposicionEnt>();
            Formas = new ObservableCollection<LitologiaFormaEnt>();
            Ambientes = new ObservableCollection<LitologiaAmbienteEnt>();
            Formaciones = new ObservableCollection<DrameVia.Models.FormacionEnt>();
            Tamaños = new ObservableCollection<TamanoGranoEnt>();
            Texturas = new ObservableCollection<LitologiaTexturaEnt>();
            
            
        }

        /// <summary>
        /// Loads catalogs and, depending on CurrentLogueoLitologia, either prefills the form or
        /// proposes a start depth. Any exception ends the load with an error alert, and IsBusy is
        /// reset in finally whatever path is taken.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Variables.CurrentPage is a shared marker. Once it names this view model, later
            // appearances return at once, which keeps user edits from being overwritten by a
            // reload.
            if (Variables.CurrentPage == nameof(EnvioSondajesLitologiaViewModel)) return;
            Variables.CurrentPage = nameof(EnvioSondajesLitologiaViewModel);

            IsBusy = true;

            try
            {
                if (CurrentLogueoLitologia == null)
                {
                    onOptionsMenu?.Invoke(1);
                }
                else
                {
                    onOptionsMenu?.Invoke(2);
                }


                // Decides whether the extra pH, density, fragment and element fields are shown.
                this.isVisibleFieldsLitologia = await new General().bMostrarColumnasOcultasPorOrigenSede();

                // Reads CurrentSondaje without a null check, so it must be assigned before
                // navigation reaches this page.
                this.VSondaje = CurrentSondaje.vSondaje;

                DrameVia.Models.EnviarSondajesEnt model;

                if (Variables.OnLine)
                {

                    // Online, the prefix list is rebuilt from two server requests for entities 59
                    // and 82, appended in that order.
                    Prefijos = new List<SistemaPrefijoEnt>();
                    var Prefijos59 = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE");
                    foreach (var item in Prefijos59)
                    {
                        Prefijos.Add(item);
                    }

                    var Prefijos82 = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE");
                    foreach (var item in Prefijos82)
                    {
                        Prefijos.Add(item);
                    }
                    await Task.Delay(500);
                    // Order matters here. The type is selected while auxTipo is still null, so no
                    // option reset happens. Then aux is preset to the same instance of option 2676
                    // that SelectedOpcion receives, so the setter sees no change and does not
                    // navigate. If prefix 263 is missing, Opciones stays null and the next line
                    // throws into the catch.
                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToObservableCollection();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();

                    this.auxTipo = SelectedTiposRegistro;
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2676).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2676).FirstOrDefault();


                    // Lithology, subtype and composition lists keep only active rows, sorted by
                    // abbreviation. Form, environment and texture catalogs are kept whole, because
                    // the SelectedSubTipo setter filters them.
                    var litologias = await processDataServer.GetAllLitologia(Variables.CurrentSede, "es-PE");
                    Litologias = litologias.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    var subTipos = await processDataServer.GetAllLitologiaSubtipo(Variables.CurrentSede, "es-PE");
                    _litologiasSubTipo = subTipos.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    var composiciones = await processDataServer.GetAllLitologiaComposicion(Variables.CurrentSede, "es-PE");
                    _litologiasComposicion = composiciones.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    var formas = await processDataServer.GetAllLitologiaForma(Variables.CurrentSede, "es-PE");
                    _litologiasForma = formas.ToObservableCollection();

                    var ambientes = await processDataServer.GetAllLitologiaAmbiente(Variables.CurrentSede, "es-PE");
                    _litologiasAmbiente = ambientes.ToObservableCollection();

                    // Formations and grain sizes get a placeholder row and are sorted by
                    // description, with no active filter.
                    var formaciones = await processDataServer.GetAllFormacion(Variables.CurrentSede, "es-PE");
                    formaciones.Add(new DrameVia.Models.FormacionEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    Formaciones = formaciones.OrderBy(e => e.vDescripcion).ToObservableCollection();

                    var tamaños = await processDataServer.GetAllTamanoGrande(Variables.CurrentSede, "es-PE");
                    tamaños.Add(new TamanoGranoEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    Tamaños = tamaños.OrderBy(e => e.vDescripcion).ToObservableCollection();

                    var texturas = await processDataServer.GetAllLitologiaTextura(Variables.CurrentSede, "es-PE");
                    _litologiasTextura = texturas.ToObservableCollection();

                    // The placeholder is marked active so the active-only filter keeps it.
                    var litologiasInterpretadas = await processDataServer.GetAllLitologiaInterpretada(Variables.CurrentSede, "es-PE");
                    litologiasInterpretadas.Add(new LitologiaInterpretadaEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
                    LitologiasInterpretadas = litologiasInterpretadas.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    if (CurrentLogueoLitologia != null)
                    {
                        // Depths are shown with default double-to-string formatting. The same text
                        // is kept in auxDesde and auxHasta, so leaving them unchanged skips the
                        // overlap check on save.
                        Desde = CurrentLogueoLitologia.fDesde.ToString();
                        Hasta = CurrentLogueoLitologia.fHasta.ToString();

                        this.auxDesde = Desde;
                        this.auxHasta = Hasta;


                        // These selections are searched in the full server lists, including
                        // inactive lithologies, formations and interpreted lithologies, so an
                        // interval that points at an inactive entry still shows it. Lithology must
                        // be set before subtype, and subtype before form, environment and
                        // textures, because each setter clears the levels below it.
                        SelectedLitologia = litologias.Where(x => x.iIdLitologia == CurrentLogueoLitologia.iIdLitologia).FirstOrDefault();
                        SelectedSubTipo = _litologiasSubTipo.Where(x => x.iIdLitologiaSubtipo == CurrentLogueoLitologia.iIdLitologiaSubtipo).FirstOrDefault();
                        SelectedComposicion = _litologiasComposicion.Where(x => x.iIdLitologiaComposicion == CurrentLogueoLitologia.iIdLitologiaComposicion).FirstOrDefault();
                        SelectedForma = _litologiasForma.Where(x => x.iIdLitologiaForma == CurrentLogueoLitologia.iIdLitologiaForma).FirstOrDefault();
                        SelectedAmbiente = _litologiasAmbiente.Where(x => x.iIdLitologiaAmbiente == CurrentLogueoLitologia.iIdLitologiaAmbiente).FirstOrDefault();
                        // Searched in the local list, which includes the placeholder row whose id
                        // this code never sets.
                        SelectedFormacion = formaciones.Where(x => x.iIdFormacion == CurrentLogueoLitologia.iIdFormacion).FirstOrDefault();
                        SelectedTamaño = tamaños.Where(x => x.iIdTamanoGrano == CurrentLogueoLitologia.iIdTamanoGrano).FirstOrDefault();
                        SelectedTextura1 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentLogueoLitologia.iIdLitologiaTextura1).FirstOrDefault();
                        SelectedTextura2 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentLogueoLitologia.iIdLitologiaTextura2).FirstOrDefault();
                        SelectedTextura3 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentLogueoLitologia.iIdLitologiaTextura3).FirstOrDefault();
                        Porcentaje1 = CurrentLogueoLitologia.fTexturaPorcentaje1.ToString();
                        Porcentaje2 = CurrentLogueoLitologia.fTexturaPorcentaje2.ToString();
                        Porcentaje3 = CurrentLogueoLitologia.fTexturaPorcentaje3.ToString();

                        TxtPh = CurrentLogueoLitologia.fPh.ToString();
                        TxtDensidad = CurrentLogueoLitologia.fDensidad.ToString();
                        TxtPctFragmentoRoca = CurrentLogueoLitologia.fPorcentajeFragmentoRoca.ToString();
                        TxtItrio = CurrentLogueoLitologia.fItrio.ToString();
                        TxtTorio = CurrentLogueoLitologia.fTorio.ToString();
                        TxtCerio = CurrentLogueoLitologia.fCerio.ToString();

                        SelectedInterpretada = litologiasInterpretadas.Where(x => x.iIdLitologiaInterpretada == CurrentLogueoLitologia.iIdLitologiaInterpretada).FirstOrDefault();
                        Observacion = CurrentLogueoLitologia.vObservacion;

                        // Display texts are filled last, because the cascading setters above would
                        // otherwise blank them again.
                        if (SelectedLitologia != null)
                        {
                            if (SelectedLitologia.iIdLitologia != null)
                            {
                                LitologiaText = SelectedLitologia.vDescripcion;

                            }
                        }
                        if (SelectedSubTipo != null)
                        {
                            if (SelectedSubTipo.iIdLitologiaSubtipo != null)
                            {
                                SubTipoText = SelectedSubTipo.vDescripcion;
                            }
                        }
                        if (SelectedComposicion != null)
                        {
                            if (SelectedComposicion.iIdLitologiaComposicion != null)
                            {
                                ComposicionText = SelectedComposicion.vDescripcion;
                            }
                        }
                        if (SelectedForma != null)
                        {
                            if (SelectedForma.iIdLitologiaForma != null)
                            {
                                FormaText = SelectedForma.vDescripcion;
                            }
                        }
                        if (SelectedAmbiente != null)
                        {
                            if (SelectedAmbiente.iIdLitologiaAmbiente != null)
                            {
                                AmbienteText = SelectedAmbiente.vDescripcion;
                            }
                        }
                        if (SelectedFormacion != null)
                        {
                            if (SelectedFormacion.iIdFormacion != null)
                            {
                                FormacionText = SelectedFormacion.vDescripcion;
                            }
                        }
                        if (SelectedTamaño != null)
                        {
                            if (SelectedTamaño.iIdTamanoGrano != null)
                            {
                                TamanoText = SelectedTamaño.vDescripcion;
                            }
                        }
                        if (SelectedTextura1 != null)
                        {
                            if (SelectedTextura1.iIdLitologiaTextura != null)
                            {
                                Textura1Text = SelectedTextura1.vDescripcion;
                            }
                        }
                        if (SelectedTextura2 != null)
                        {
                            if (SelectedTextura2.iIdLitologiaTextura != null)
                            {
                                Textura2Text = SelectedTextura2.vDescripcion;
                            }
                        }
                        if (SelectedTextura3 != null)
                        {
                            if (SelectedTextura3.iIdLitologiaTextura != null)
                            {
                                Textura3Text = SelectedTextura3.vDescripcion;
                            }
                        }
                        if (SelectedInterpretada != null)
                        {
                            if (SelectedInterpretada.iIdLitologiaInterpretada != null)
                            {
                                InterpretadaText = SelectedInterpretada.vDescripcion;
                            }
                        }

                        // Builds the log of all intervals of this drill hole version for
                        // CurrentEnvioSondaje: server intervals ordered by fDesde, plus the photos
                        // and photo partitions from local SQLite.
                        model = new DrameVia.Models.EnviarSondajesEnt();

                        model.SondajesLogueoLitologia = new List<DrameVia.Models.LogueoLitologiaEnt>();
                        model.SondajeFoto = new List<DrameVia.Models.SondajeFotoEnt>();
                        model.SondajeFotoParticion = new List<DrameVia.Models.SondajeFotoParticionEnt>();
                        model.lstHastaTramo = new List<DrameVia.Models.hastaTramo>();
                        //LogueoLitologiaEnt
                        var result = await processDataServer.GetAllLogueoLitologiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                        // Server rows that carry a color are flagged as having one; rows without a
                        // color are shown as "White" with the flag off.
                        foreach (var lst in result)
                        {
                            if (lst.colorHexa != null)
                            {
                                lst.hasColorHexa = true;
                            }
                            else
                            {
                                lst.colorHexa = "White";
                                lst.hasColorHexa = false;
                            }

                        }
                        var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        var dataFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);


                        model.SondajesLogueoLitologia = (from data in result
                                                         orderby data.fDesde
                                                         select data).ToList();

                        model.SondajeFoto = resultFoto;
                        model.SondajeFotoParticion = dataFotoParticion;

                        CurrentEnvioSondaje = model;

                    }
                    else
                    {
                        // For a new interval, the start depth defaults to the end of the deepest
                        // existing interval of this version. For example, with 0 to 5 and 5 to
                        // 12.5 it becomes "12.5", and with no intervals it becomes "0". Hasta is
                        // left as it was.
                        var tmpAllLogueoLitologia = await processDataServer.GetAllLogueoLitologiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                        var lastTramo = tmpAllLogueoLitologia.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        if (tmpAllLogueoLitologia.Count < 1)
                        {
                            Desde = "0";
                        }

                        if (lastTramo != null)
                        {
                            Desde = lastTramo.fHasta.ToString();
                        }

                    }
                }
                else
                {

                    // Offline, the record types are filled first so Prefijos exists for the option
                    // list. Then the same selection order as online is used, and every catalog
                    // comes from SQLite.
                    await FillTiposRegistro();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();

                    this.auxTipo = SelectedTiposRegistro;
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2676).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2676).FirstOrDefault();

                    await FillLitologia();
                    await FillLitologiaSubtipo();
                    await FillLitologiaComposicion();
                    await FillLitologiaForma();
                    await FillLitologiaAmbiente();
                    await FillFormacion();
                    await FillTamañosGranos();
                    await FillLitologiaTextura();
                    await FillLitologiaInterpretada();

                    if (CurrentLogueoLitologia != null)
                    {

                        Desde = CurrentLogueoLitologia.fDesde.ToString();
                        Hasta = CurrentLogueoLitologia.fHasta.ToString();

                        this.auxDesde = Desde;
                        this.auxHasta = Hasta;

                        // Unlike the online branch, these lookups use the bound, active-only
                        // lists, so a reference to an inactive lithology leaves the selection
                        // null.
                        SelectedLitologia = Litologias.Where(x => x.iIdLitologia == CurrentLogueoLitologia.iIdLitologia).FirstOrDefault();
                        SelectedSubTipo = _litologiasSubTipo.Where(x => x.iIdLitologiaSubtipo == CurrentLogueoLitologia.iIdLitologiaSubtipo).FirstOrDefault();
                        SelectedComposicion = _litologiasComposicion.Where(x => x.iIdLitologiaComposicion == CurrentLogueoLitologia.iIdLitologiaComposicion).FirstOrDefault();
                        SelectedForma = _litologiasForma.Where(x => x.iIdLitologiaForma == CurrentLogueoLitologia.iIdLitologiaForma).FirstOrDefault();
                        SelectedAmbiente = _litologiasAmbiente.Where(x => x.iIdLitologiaAmbiente == CurrentLogueoLitologia.iIdLitologiaAmbiente).FirstOrDefault();
                        SelectedFormacion = Formaciones.Where(x => x.iIdFormacion == CurrentLogueoLitologia.iIdFormacion).FirstOrDefault();
                        SelectedTamaño = Tamaños.Where(x => x.iIdTamanoGrano == CurrentLogueoLitologia.iIdTamanoGrano).FirstOrDefault();
                        SelectedTextura1 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentLogueoLitologia.iIdLitologiaTextura1).FirstOrDefault();
                        SelectedTextura2 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentLogueoLitologia.iIdLitologiaTextura2).FirstOrDefault();
                        SelectedTextura3 = _litologiasTextura.Where(x => x.iIdLitologiaTextura == CurrentLogueoLitologia.iIdLitologiaTextura3).FirstOrDefault();
                        Porcentaje1 = CurrentLogueoLitologia.fTexturaPorcentaje1.ToString();
                        Porcentaje2 = CurrentLogueoLitologia.fTexturaPorcentaje2.ToString();
                        Porcentaje3 = CurrentLogueoLitologia.fTexturaPorcentaje3.ToString();

                        TxtPh = CurrentLogueoLitologia.fPh.ToString();
                        TxtDensidad = CurrentLogueoLitologia.fDensidad.ToString();
                        TxtPctFragmentoRoca = CurrentLogueoLitologia.fPorcentajeFragmentoRoca.ToString();
                        TxtItrio = CurrentLogueoLitologia.fItrio.ToString();
                        TxtTorio = CurrentLogueoLitologia.fTorio.ToString();
                        TxtCerio = CurrentLogueoLitologia.fCerio.ToString();

                        SelectedInterpretada = litologiasInterpretadas.Where(x => x.iIdLitologiaInterpretada == CurrentLogueoLitologia.iIdLitologiaInterpretada).FirstOrDefault();
                        Observacion = CurrentLogueoLitologia.vObservacion;

                        if (SelectedLitologia != null)
                        {
                            if (SelectedLitologia.iIdLitologia != null)
                            {
                                LitologiaText = SelectedLitologia.vDescripcion;

                            }
                        }
                        if (SelectedSubTipo != null)
                        {
                            if (SelectedSubTipo.iIdLitologiaSubtipo != null)
                            {
                                SubTipoText = SelectedSubTipo.vDescripcion;
                            }
                        }
                        if (SelectedComposicion != null)
                        {
                            if (SelectedComposicion.iIdLitologiaComposicion != null)
                            {
                                ComposicionText = SelectedComposicion.vDescripcion;
                            }
                        }
                        if (SelectedForma != null)
                        {
                            if (SelectedForma.iIdLitologiaForma != null)
                            {
                                FormaText = SelectedForma.vDescripcion;
                            }
                        }
                        if (SelectedAmbiente != null)
                        {
                            if (SelectedAmbiente.iIdLitologiaAmbiente != null)
                            {
                                AmbienteText = SelectedAmbiente.vDescripcion;
                            }
                        }
                        if (SelectedFormacion != null)
                        {
                            if (SelectedFormacion.iIdFormacion != null)
                            {
                                FormacionText = SelectedFormacion.vDescripcion;
                            }
                        }
                        if (SelectedTamaño != null)
                        {
                            if (SelectedTamaño.iIdTamanoGrano != null)
                            {
                                TamanoText = SelectedTamaño.vDescripcion;
                            }
                        }
                        if (SelectedTextura1 != null)
                        {
                            if (SelectedTextura1.iIdLitologiaTextura != null)
                            {
                                Textura1Text = SelectedTextura1.vDescripcion;
                            }
                        }
                        if (SelectedTextura2 != null)
                        {
                            if (SelectedTextura2.iIdLitologiaTextura != null)
                            {
                                Textura2Text = SelectedTextura2.vDescripcion;
                            }
                        }
                        if (SelectedTextura3 != null)
                        {
                            if (SelectedTextura3.iIdLitologiaTextura != null)
                            {
                                Textura3Text = SelectedTextura3.vDescripcion;
                            }
                        }
                        if (SelectedInterpretada != null)
                        {
                            if (SelectedInterpretada.iIdLitologiaInterpretada != null)
                            {
                                InterpretadaText = SelectedInterpretada.vDescripcion;
                            }
                        }

                        model = new DrameVia.Models.EnviarSondajesEnt();

                        model.SondajesLogueoLitologia = new List<DrameVia.Models.LogueoLitologiaEnt>();
                        model.SondajeFoto = new List<DrameVia.Models.SondajeFotoEnt>();
                        model.SondajeFotoParticion = new List<DrameVia.Models.SondajeFotoParticionEnt>();
                        model.lstHastaTramo = new List<DrameVia.Models.hastaTramo>();
                        //LogueoLitologiaEnt

                        var result = await _sqliteServiceLogueoLitologiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        // GetBySondaje returns every version of the drill hole, so only rows of
                        // the current version are kept.
                        result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                        // Each local row is enriched one lookup at a time: the lithology
                        // abbreviation and color, then the subtype and composition abbreviations.
                        // Each defaults to no name and a "White" color when the catalog row is
                        // missing.
                        foreach (var item in result)
                        {
                            item.colorHexa = "White";
                            item.hasColorHexa = false;
                            //COLOR HEXA
                            var dataLitologia = await _sqliteServiceLitologiaEnt.Get(new LitologiaEnt() { iIdLitologia = item.iIdLitologia });
                            int R = 0, G = 0, B = 0;
                            string hex = string.Empty;
                            if (dataLitologia != null)
                            {
                                item.litologiaName = dataLitologia.vAbreviatura;
                                // A color is built only when all three components are present.
                                // Each is truncated to int and written with "X2" as at least two
                                // uppercase hex digits; for example R=255, G=128, B=0 gives
                                // "#FF8000".
                                if (dataLitologia.fColorR != null && dataLitologia.fColorG != null && dataLitologia.fColorB != null)
                                {

                                    R = (int)dataLitologia.fColorR;
                                    G = (int)dataLitologia.fColorG;
                                    B = (int)dataLitologia.fColorB;

                                    hex = string.Format("{0}{1}{2}", R.ToString("X2"), G.ToString("X2"), B.ToString("X2"));

                                    item.colorHexa = "#" + hex;
                                    item.hasColorHexa = true;
                                }
                            }

                            var dataLitologiaSubtipo = await _sqliteServiceLitologiaSubtipoEnt.Get(new LitologiaSubtipoEnt() { iIdLitologiaSubtipo = item.iIdLitologiaSubtipo });
                            if (dataLitologiaSubtipo != null)
                            {
                                item.subTipoName = dataLitologiaSubtipo.vAbreviatura;
                            }
                            var dataLitologiaComposicion = await _sqliteServiceLitologiaComposicionEnt.Get(new LitologiaComposicionEnt() { iIdLitologiaComposicion = item.iIdLitologiaComposicion });
                            if (dataLitologiaComposicion != null)
                            {
                                item.composicionName = dataLitologiaComposicion.vAbreviatura;
                            }
                        }


                        var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        var dataFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);


                        // No depth ordering is applied here, unlike the online branch, which
                        // orders by fDesde.
                        model.SondajesLogueoLitologia = (from data in result
                                                         select data).ToList();

                        model.SondajeFoto = resultFoto;
                        model.SondajeFotoParticion = dataFotoParticion;

                        CurrentEnvioSondaje = model;

                    }
                    else
                    {

                        // Same default start-depth rule as online, using only the local rows of
                        // the current version.
                        var allLogueoLitologia = await _sqliteServiceLogueoLitologiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        var tmpAllLogueoLitologia = allLogueoLitologia.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                        var lastTramo = tmpAllLogueoLitologia.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        if (tmpAllLogueoLitologia.Count < 1)
                        {
                            Desde = "0";
                        }

                        if (lastTramo != null)
                        {
                            Desde = lastTramo.fHasta.ToString();
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // A failed lookup or a null dereference anywhere in loading ends here. Whatever
                // had been filled before the failure stays on the form.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns true only after a successful save followed by navigation. Re-entry, a failed
        /// validation, a locked drill hole, missing collar or survey data, a failed send or an
        /// exception all return false.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {

                try
                {

                    EnEjecucion = true;
                    // Each early return below sets IsBusyPopUp back to false before its alert, so
                    // the busy popup is gone while the message shows. The finally block resets it
                    // again.
                    IsBusyPopUp = true;
                    var valid =
                    await ValidateSondajeLitologia();
                    if (valid)
                    {

                        DrameVia.Models.LogueoLitologiaEnt model = new DrameVia.Models.LogueoLitologiaEnt();

                        if (Variables.OnLine)
                        {

                            // Online, three server reads come before any write: the drill hole
                            // itself, to check whether it is locked, and its collar and survey
                            // rows, which must each exist.
                            var litologiaSondajes = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            var dataCollar = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            var lstSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                            //VALIDACION DE UN SONDAJE VALIDADO
                            if (litologiaSondajes.Count > 0)
                            {
                                // Only the first drill hole returned for the name is checked for
                                // the lock.
                                if (litologiaSondajes.FirstOrDefault().bBloqueado)
                                {
                                    IsBusyPopUp = false;
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                    return false;
                                }
                            }

                            if (dataCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);

                                return false;
                            }
                            if (lstSurvey.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                                return false;

                            }
                            // The server receives the full interval list for the version together
                            // with the drill hole header, not a single row. A synchronization view
                            // model with no page is created only to send it.
                            var syncDataServer = new SynchronizationViewModel(null);
                            DrameVia.Models.EnviarSondajesEnt envioSondaje = new DrameVia.Models.EnviarSondajesEnt();
                            DrameVia.Models.Geologia.SondajeEnt modelSondaje = new DrameVia.Models.Geologia.SondajeEnt();
                            // enviar el sondaje
                            envioSondaje.Sede = Variables.CurrentSede;
                            // The header is fetched again, flagged with Status true and SendTask
                            // -2, and given the version and relogueo flag of the current drill
                            // hole. If the server returns no header, setting its properties throws
                            // into the catch.
                            modelSondaje = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            modelSondaje.Status = true;
                            modelSondaje.SendTask = -2;
                            modelSondaje.fVersion = CurrentSondaje.fVersion;
                            modelSondaje.bEsRelogueo = CurrentSondaje.bEsRelogueo;
                            envioSondaje.Sondaje = modelSondaje;
                            envioSondaje.SondajesLogueoLitologia = await processDataServer.GetAllLogueoLitologiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                            // A new interval gets a fresh Guid and the current user and date as
                            // creator, with no modification data, and is appended to the server
                            // list.
                            if (CurrentLogueoLitologia == null)
                            {
                                model = FillSondajeLitologia(Guid.NewGuid(),
                                Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(),
                                null, null);

                                envioSondaje.SondajesLogueoLitologia.Add(model);
                            }
                            else
                            {
                                // An edit keeps the original id, creator and creation date, which
                                // is cast from a nullable and so must have a value, and stamps the
                                // current user and date as modifier.
                                model = FillSondajeLitologia(CurrentLogueoLitologia.iIdLogueoLitologia,
                                CurrentLogueoLitologia.vUsuarioCreacion,
                                (DateTime)CurrentLogueoLitologia.dFechaCreacion,
                                Variables.CurrentUsuario.vUsuario,
                                new General().GetCurrentDate());

                                // The first server row with the same id is removed and the new
                                // version appended at the end. If no row matches, the list is sent
                                // without the edited interval.
                                for (var lst = 0; lst < envioSondaje.SondajesLogueoLitologia.Count; lst++)
                                {
                                    if (envioSondaje.SondajesLogueoLitologia[lst].iIdLogueoLitologia == model.iIdLogueoLitologia)
                                    {
                                        envioSondaje.SondajesLogueoLitologia.RemoveAt(lst);
                                        envioSondaje.SondajesLogueoLitologia.Add(model);
                                        break;
                                    }
                                }//END FOR

                            }
                            bool sendDataSondaje = await syncDataServer.ServiceSendDataSondajeVersion(envioSondaje);
                            IsBusyPopUp = false;

                            // The alert depends on the send result. The navigation below and the
                            // true return value happen only after a successful send.
                            if (sendDataSondaje)
                            {

                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitLitologia), Idiomas.MsgOk);
                                // A successful send clears the relogueo flag on the in-memory
                                // drill hole.
                                CurrentSondaje.bEsRelogueo = false;
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                                return false;
                            }
                            // The previous page name chooses the destination: the interval list
                            // page, or the digital log, which needs a freshly rebuilt model.
                            if (CurrentSondaje.PreviusPage == "ListEnvioSondajesLitologiaPage")
                            {
                                
                                await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaPage(CurrentSondaje));

                            }
                            else
                            {
                                envioSondaje = new DrameVia.Models.EnviarSondajesEnt();

                                envioSondaje.SondajesLogueoLitologia = new List<DrameVia.Models.LogueoLitologiaEnt>();
                                envioSondaje.SondajeFoto = new List<DrameVia.Models.SondajeFotoEnt>();
                                envioSondaje.SondajeFotoParticion = new List<DrameVia.Models.SondajeFotoParticionEnt>();
                                envioSondaje.lstHastaTramo = new List<DrameVia.Models.hastaTramo>();

                                // Re-reads the intervals from the server after the send, so the
                                // digital log shows what the server now holds, ordered by depth.
                                // Photos still come from local SQLite.
                                var result = await processDataServer.GetAllLogueoLitologiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                                foreach (var lst in result)
                                {
                                    if (lst.colorHexa != null)
                                    {
                                        lst.hasColorHexa = true;
                                    }
                                    else
                                    {
                                        lst.colorHexa = "White";
                                        lst.hasColorHexa = false;
                                    }
                                }

                                var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                var dataFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                envioSondaje.SondajesLogueoLitologia = (from data in result
                                                                        orderby data.fDesde
                                                                        select data).ToList();

                                envioSondaje.SondajeFoto = resultFoto;
                                envioSondaje.SondajeFotoParticion = dataFotoParticion;

                                CurrentEnvioSondaje = envioSondaje;
                                // The scale id is set to 2710, and a missing or non-positive scale
                                // value defaults to 200 before the digital page is opened with it.
                                CurrentSondaje.iIdEscala = 2710;
                                if (CurrentSondaje.EscalaText <= 0)
                                    CurrentSondaje.EscalaText = 200;

                                await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));

                            }
                            
                            return true;

                        }
                        else
                        {
                            // Offline, collar and survey rows are checked in local SQLite. The
                            // locked-drill-hole check is made only in the online branch.
                            var dataCollar = await new SqliteServiceSondajeCollarEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                            var lstSurvey = await new SqliteServiceSondajeSurveyEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                            if (dataCollar.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitCollar), Idiomas.MsgOk);

                                return false;
                            }

                            if (lstSurvey.Count == 0)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgValidaFaltaRegistro, Idiomas.TitSurvey), Idiomas.MsgOk);
                                return false;

                            }

                            // A new interval is inserted as a single row; an existing one is
                            // updated under its original id. No other interval is rewritten.
                            if (CurrentLogueoLitologia == null)
                            {
                                model = FillSondajeLitologia(Guid.NewGuid(),
                                Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(),
                                null, null);

                                await _sqliteServiceLogueoLitologiaEnt.Insert(model);
                            }
                            else
                            {
                                model = FillSondajeLitologia(CurrentLogueoLitologia.iIdLogueoLitologia,
                                CurrentLogueoLitologia.vUsuarioCreacion,
                                (DateTime)CurrentLogueoLitologia.dFechaCreacion,
                                Variables.CurrentUsuario.vUsuario,
                                new General().GetCurrentDate());

                                await _sqliteServiceLogueoLitologiaEnt.Update(model);
                            }

                            // Called after the local write and before the success alert.
                            await new General().AcutalizarSondajeVersion(CurrentSondaje);
                            CurrentSondaje.bEsRelogueo = false;
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitLitologia), Idiomas.MsgOk);

                            if (CurrentSondaje.PreviusPage == "ListEnvioSondajesLitologiaPage")
                            {

                                await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaPage(CurrentSondaje));

                            }
                            else
                            {
                                DrameVia.Models.EnviarSondajesEnt envioSondaje = new DrameVia.Models.EnviarSondajesEnt();

                                envioSondaje.SondajesLogueoLitologia = new List<DrameVia.Models.LogueoLitologiaEnt>();
                                envioSondaje.SondajeFoto = new List<DrameVia.Models.SondajeFotoEnt>();
                                envioSondaje.SondajeFotoParticion = new List<DrameVia.Models.SondajeFotoParticionEnt>();
                                envioSondaje.lstHastaTramo = new List<DrameVia.Models.hastaTramo>();

                                // Rebuilds the digital log from local rows of the current version,
                                // with the same per-row color and abbreviation lookups as in
                                // OnAppearing.
                                var result = await _sqliteServiceLogueoLitologiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                                foreach (var lst in result)
                                {

                                    lst.colorHexa = "White";
                                    lst.hasColorHexa = false;

                                    var dataLitologia = await _sqliteServiceLitologiaEnt.Get(new LitologiaEnt() { iIdLitologia = lst.iIdLitologia });

                                    int R = 0, G = 0, B = 0;
                                    string hex = string.Empty;

                                    if (dataLitologia != null)
                                    {
                                        lst.litologiaName = dataLitologia.vAbreviatura;
                                        if (dataLitologia.fColorR != null && dataLitologia.fColorG != null && dataLitologia.fColorB != null)
                                        {

                                            R = (int)dataLitologia.fColorR;
                                            G = (int)dataLitologia.fColorG;
                                            B = (int)dataLitologia.fColorB;

                                            // Same color rule as in loading: for example R=0, G=0,
                                            // B=255 gives "#0000FF".
                                            hex = string.Format("{0}{1}{2}", R.ToString("X2"), G.ToString("X2"), B.ToString("X2"));

                                            lst.colorHexa = "#" + hex;
                                            lst.hasColorHexa = true;
                                        }
                                    }

                                    var dataLitologiaSubtipo = await _sqliteServiceLitologiaSubtipoEnt.Get(new LitologiaSubtipoEnt() { iIdLitologiaSubtipo = lst.iIdLitologiaSubtipo });
                                    if (dataLitologiaSubtipo != null)
                                    {
                                        lst.subTipoName = dataLitologiaSubtipo.vAbreviatura;
                                    }
                                    var dataLitologiaComposicion = await _sqliteServiceLitologiaComposicionEnt.Get(new LitologiaComposicionEnt() { iIdLitologiaComposicion = lst.iIdLitologiaComposicion });
                                    if (dataLitologiaComposicion != null)
                                    {
                                        lst.composicionName = dataLitologiaComposicion.vAbreviatura;
                                    }
                                }

                                var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                                var dataFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                envioSondaje.SondajesLogueoLitologia = (from data in result
                                                                        select data).ToList();
                                envioSondaje.SondajeFoto = resultFoto;
                                envioSondaje.SondajeFotoParticion = dataFotoParticion;

                                CurrentEnvioSondaje = envioSondaje;
                                CurrentSondaje.iIdEscala = 2710;
                                if (CurrentSondaje.EscalaText <= 0)
                                    CurrentSondaje.EscalaText = 200;

                                await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                            }

                            return true;
                        }
                    }

                }
                catch (Exception ex)
                {
                    // An exception shows its message and leaves the method returning false. The
                    // finally block always clears the guard and the popup.
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally
                {
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }
            // Reached on re-entry, after a failed validation, or after an exception.
            return false;
        }

        /// <summary>
        /// Does nothing unless an existing interval is being edited and the user confirms. Online,
        /// the deletion is sent as the version's full interval list without that interval; offline,
        /// the single row is removed from SQLite.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentLogueoLitologia != null)
                {
                    var answerResponse = 
                    await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, String.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitLitologia),  Idiomas.MsgSi, Idiomas.MsgNo);
                    if (answerResponse)
                    {

                        if (Variables.OnLine)
                        {

                            // A locked drill hole stops the deletion with a message, as it does
                            // for saving.
                            var litologiaSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");

                            //VALIDACION DE UN SONDAJE VALIDADO
                            if (litologiaSondaje.Count > 0)
                            {
                                if (litologiaSondaje.FirstOrDefault().bBloqueado)
                                {
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                    return;
                                }
                            }

                            var allSondajes = await processDataServer.GetAllLogueoLitologiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(),CurrentSondaje.fVersion, "es-PE");

                            // Every remaining interval is marked as not exported before the list
                            // is resent.
                            allSondajes.ForEach(x => { x.bExportado = false; });

                            // If the interval is not found on the server, Remove receives null,
                            // returns false, and the full list is sent unchanged.
                            var tmpAllSondajes = allSondajes.Where(x => x.iIdLogueoLitologia == CurrentLogueoLitologia.iIdLogueoLitologia).FirstOrDefault();
                            allSondajes.Remove(tmpAllSondajes);

                            var modelEnviar = new DrameVia.Models.Geologia.SondajeEnt();
                            DrameVia.Models.EnviarSondajesEnt envioSondaje = new DrameVia.Models.EnviarSondajesEnt();
                            envioSondaje.Sede = Variables.CurrentSede;
                            modelEnviar = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            modelEnviar.Status = true;
                            modelEnviar.SendTask = -2;
                            modelEnviar.fVersion = CurrentSondaje.fVersion;
                            modelEnviar.bEsRelogueo = CurrentSondaje.bEsRelogueo;
                            envioSondaje.Sondaje = modelEnviar;
                            // The bDeleteLitologia flag goes with the header so the server handles
                            // the list as the result of a deletion.
                            envioSondaje.Sondaje.bDeleteLitologia = true;
                            envioSondaje.SondajesLogueoLitologia = allSondajes;

                            var syncDataServer = new SynchronizationViewModel(null);
                            bool sendDataSondaje = await syncDataServer.ServiceSendDataSondajeVersion(envioSondaje);

                            if (sendDataSondaje)
                            {
                                CurrentSondaje.bEsRelogueo = false;
                                if (CurrentSondaje.PreviusPage == "ListEnvioSondajesLitologiaPage")
                                {

                                    await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaPage(CurrentSondaje));

                                }
                                else
                                {
                                    DrameVia.Models.EnviarSondajesEnt envioSondaje2 = new DrameVia.Models.EnviarSondajesEnt();

                                    envioSondaje2.SondajesLogueoLitologia = new List<DrameVia.Models.LogueoLitologiaEnt>();
                                    envioSondaje2.SondajeFoto = new List<DrameVia.Models.SondajeFotoEnt>();
                                    envioSondaje2.SondajeFotoParticion = new List<DrameVia.Models.SondajeFotoParticionEnt>();
                                    envioSondaje2.lstHastaTramo = new List<DrameVia.Models.hastaTramo>();

                                    var result = await processDataServer.GetAllLogueoLitologiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                                    foreach (var lst in result)
                                    {
                                        if (lst.colorHexa != null)
                                        {
                                            lst.hasColorHexa = true;
                                        }
                                        else
                                        {
                                            lst.colorHexa = "White";
                                            lst.hasColorHexa = false;
                                        }
                                    }

                                    // Unlike the save path, the photos and photo partitions for
                                    // the rebuilt log come from the server here.
                                    var resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");

                                    var dataFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(),null, "es-PE");

                                    envioSondaje2.SondajesLogueoLitologia = (from data in result
                                                                            orderby data.fDesde
                                                                             select data).ToList();

                                    envioSondaje2.SondajeFoto = resultFoto;
                                    envioSondaje2.SondajeFotoParticion = dataFotoParticion;

                                    CurrentEnvioSondaje = envioSondaje2;
                                    CurrentSondaje.iIdEscala = 2710;
                                    if (CurrentSondaje.EscalaText <= 0)
                                        CurrentSondaje.EscalaText = 200;

                                    await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));

                                }


                                return;
                            }
                            else
                            {
                                // A failed send shows a message and stays on the page, with no
                                // local change made.
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                                return;
                            }

                        }
                        else
                        {
                            // Offline deletion removes only the local row, then runs the same
                            // version update as saving.
                            await _sqliteServiceLogueoLitologiaEnt.Remove(CurrentLogueoLitologia);

                            await new General().AcutalizarSondajeVersion(CurrentSondaje);
                            CurrentSondaje.bEsRelogueo = false;
                            if (CurrentSondaje.PreviusPage == "ListEnvioSondajesLitologiaPage")
                            {

                                await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaPage(CurrentSondaje));

                            }
                            else
                            {
                                DrameVia.Models.EnviarSondajesEnt envioSondaje = new DrameVia.Models.EnviarSondajesEnt();

                                envioSondaje.SondajesLogueoLitologia = new List<DrameVia.Models.LogueoLitologiaEnt>();
                                envioSondaje.SondajeFoto = new List<DrameVia.Models.SondajeFotoEnt>();
                                envioSondaje.SondajeFotoParticion = new List<DrameVia.Models.SondajeFotoParticionEnt>();
                                envioSondaje.lstHastaTramo = new List<DrameVia.Models.hastaTramo>();

                                var result = await _sqliteServiceLogueoLitologiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                                foreach (var lst in result)
                                {

                                    lst.colorHexa = "White";
                                    lst.hasColorHexa = false;

                                    var dataLitologia = await _sqliteServiceLitologiaEnt.Get(new LitologiaEnt() { iIdLitologia = lst.iIdLitologia });

                                    int R = 0, G = 0, B = 0;
                                    string hex = string.Empty;

                                    if (dataLitologia != null)
                                    {
                                        lst.litologiaName = dataLitologia.vAbreviatura;
                                        if (dataLitologia.fColorR != null && dataLitologia.fColorG != null && dataLitologia.fColorB != null)
                                        {

                                            R = (int)dataLitologia.fColorR;
                                            G = (int)dataLitologia.fColorG;
                                            B = (int)dataLitologia.fColorB;

                                            hex = string.Format("{0}{1}{2}", R.ToString("X2"), G.ToString("X2"), B.ToString("X2"));

                                            lst.colorHexa = "#" + hex;
                                            lst.hasColorHexa = true;
                                        }
                                    }

                                    var dataLitologiaSubtipo = await _sqliteServiceLitologiaSubtipoEnt.Get(new LitologiaSubtipoEnt() { iIdLitologiaSubtipo = lst.iIdLitologiaSubtipo });
                                    if (dataLitologiaSubtipo != null)
                                    {
                                        lst.subTipoName = dataLitologiaSubtipo.vAbreviatura;
                                    }
                                    var dataLitologiaComposicion = await _sqliteServiceLitologiaComposicionEnt.Get(new LitologiaComposicionEnt() { iIdLitologiaComposicion = lst.iIdLitologiaComposicion });
                                    if (dataLitologiaComposicion != null)
                                    {
                                        lst.composicionName = dataLitologiaComposicion.vAbreviatura;
                                    }
                                }



                                var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                                var dataFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                                envioSondaje.SondajesLogueoLitologia = (from data in result
                                                                        select data).ToList();
                                envioSondaje.SondajeFoto = resultFoto;
                                envioSondaje.SondajeFotoParticion = dataFotoParticion;

                                CurrentEnvioSondaje = envioSondaje;
                                CurrentSondaje.iIdEscala = 2710;
                                if (CurrentSondaje.EscalaText <= 0)
                                    CurrentSondaje.EscalaText = 200;

                                await page.Navigation.PushAsync(new ListEnvioSondajesLitologiaDigitalPage(CurrentSondaje, CurrentEnvioSondaje, CurrentSondaje.EscalaText));
                            }
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // Any failure in confirmation, server calls or navigation ends here with its
                // message. No busy flag is set on this path.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Created once and cached. The bool result of SaveCommandExecute is discarded, because its
        /// outcome is already shown through alerts and navigation.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                return _saveCommand ?? (_saveCommand = new Command(async () =>
                {
                    await SaveCommandExecute();
                }));
            }
        }
        /// <summary>
        /// Cached the same way; DeleteCommandExecute handles its own confirmation and errors.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new Command(async () =>
                {
                    await DeleteCommandExecute();

                }));
            }
        }
        /// <summary>
        /// Pushes the drill hole search page without saving anything from the form.
        /// </summary>
        public ICommand FinishCommand
        {
            get
            {
                return _finishCommand ?? (_finishCommand = new Command(async () =>
                {
                    await page.Navigation.PushAsync(new ListSearchSondajePage());


                }));
            }
        }
        #endregion
        #region Functions
        /// <summary>
        /// Builds the row to persist from the form state and the given audit values. It assumes
        /// ValidateSondajeLitologia has already passed: lithology, subtype and composition are
        /// dereferenced, the first two are cast to Guid, and Desde and Hasta must parse.
        /// </summary>
        private DrameVia.Models.LogueoLitologiaEnt FillSondajeLitologia(Guid id, string usuarioCreacion, DateTime fechaCreacion, string usuarioModificacion, DateTime? fechaModificacion)
        {
            DrameVia.Models.LogueoLitologiaEnt model = new DrameVia.Models.LogueoLitologiaEnt();

            double? porcentaje1;
            // Each optional numeric field becomes null when blank after trimming, and is otherwise
            // parsed after ParseCultureString. For example, "  " gives null and "45" gives 45.
            // Text that does not parse throws.
            if (!string.IsNullOrEmpty(Porcentaje1.Trim()))
            {
                porcentaje1 = double.Parse(Porcentaje1.ParseCultureString());
            }
            else
            {
                porcentaje1 = null;
            }

            double? porcentaje2;
            if (!string.IsNullOrEmpty(Porcentaje2.Trim()))
            {
                porcentaje2 = double.Parse(Porcentaje2.ParseCultureString());
            }
            else
            {
                porcentaje2 = null;
            }

            double? porcentaje3;
            if (!string.IsNullOrEmpty(Porcentaje3.Trim()))
            {
                porcentaje3 = double.Parse(Porcentaje3.ParseCultureString());
            }
            else
            {
                porcentaje3 = null;
            }

            double? txtPh;
            if (!string.IsNullOrEmpty(this.txtPh.Trim()))
            {
                txtPh = double.Parse(this.TxtPh.ParseCultureString());
            }
            else
            {
                txtPh = null;
            }


            double? txtDensidad;
            if (!string.IsNullOrEmpty(this.txtDensidad.Trim()))
            {
                txtDensidad = double.Parse(this.TxtDensidad.ParseCultureString());
            }
            else
            {
                txtDensidad = null;
            }

            double? txtPctFragmentoRoca;
            if (!string.IsNullOrEmpty(this.txtPctFragmentoRoca.Trim()))
            {
                txtPctFragmentoRoca = double.Parse(this.TxtPctFragmentoRoca.ParseCultureString());
            }
            else
            {
                txtPctFragmentoRoca = null;
            }

            double? txtItrio;
            if (!string.IsNullOrEmpty(this.txtItrio.Trim()))
            {
                txtItrio = double.Parse(this.TxtItrio.ParseCultureString());
            }
            else
            {
                txtItrio = null;
            }

            double? txtTorio;
            if (!string.IsNullOrEmpty(this.txtTorio.Trim()))
            {
                txtTorio = double.Parse(this.TxtTorio.ParseCultureString());
            }
            else
            {
                txtTorio = null;
            }

            double? txtCerio;
            if (!string.IsNullOrEmpty(this.txtCerio.Trim()))
            {
                txtCerio = double.Parse(this.TxtCerio.ParseCultureString());
            }
            else
            {
                txtCerio = null;
            }

            // Only three texture slots are filled from the form; slots 4 to 6 and their
            // percentages are always null. Optional pickers left unset give null ids, and a chosen
            // placeholder row passes whatever id it carries.
            model = new DrameVia.Models.LogueoLitologiaEnt()
            {
                iIdLogueoLitologia = id,
                iIdLitologia = (Guid)SelectedLitologia.iIdLitologia,
                iIdLitologiaSubtipo = (Guid)SelectedSubTipo.iIdLitologiaSubtipo,
                iIdLitologiaComposicion = SelectedComposicion.iIdLitologiaComposicion,
                iIdSondaje = (Guid)CurrentSondaje.iIdSondaje,
                fDesde = double.Parse(Desde.ParseCultureString()),
                fHasta = double.Parse(Hasta.ParseCultureString()),
                iIdLitologiaForma = SelectedForma != null ? SelectedForma.iIdLitologiaForma : (Guid?)null,
                iIdLitologiaAmbiente = SelectedAmbiente != null ? SelectedAmbiente.iIdLitologiaAmbiente : (Guid?)null,
                iIdFormacion = SelectedFormacion != null ? SelectedFormacion.iIdFormacion : (Guid?)null,
                iIdTamanoGrano = SelectedTamaño != null ? SelectedTamaño.iIdTamanoGrano : (Guid?)null,
                iIdLitologiaTextura1 = SelectedTextura1 != null ? SelectedTextura1.iIdLitologiaTextura : (Guid?)null,
                iIdLitologiaTextura2 = SelectedTextura2 != null ? SelectedTextura2.iIdLitologiaTextura : (Guid?)null,
                iIdLitologiaTextura3 = SelectedTextura3 != null ? SelectedTextura3.iIdLitologiaTextura : (Guid?)null,
                iIdLitologiaTextura4 = null,
                iIdLitologiaTextura5 = null,
                iIdLitologiaTextura6 = null,
                fTexturaPorcentaje1 = porcentaje1,
                fTexturaPorcentaje2 = porcentaje2,
                fTexturaPorcentaje3 = porcentaje3,
                fTexturaPorcentaje4 = null,
                fTexturaPorcentaje5 = null,
                fTexturaPorcentaje6 = null,
                iIdLitologiaInterpretada = SelectedInterpretada != null ? SelectedInterpretada.iIdLitologiaInterpretada : (Guid?)null,
                fVersion = CurrentSondaje.fVersion,
                bExportado = false,
                bActivo = true,
                vObservacion = Observacion,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModificacion,
                dFechaModificacion = fechaModificacion,
                fPh = txtPh,
                fDensidad = txtDensidad,
                fPorcentajeFragmentoRoca = txtPctFragmentoRoca,
                fItrio = txtItrio,
                fTorio = txtTorio,
                fCerio = txtCerio,
            };

            return model;
        }

        /// <summary>
        /// Returns true at the first stored interval that overlaps the half-open range from desde
        /// up to hasta, and writes its bounds into MsgValidacionTramos. Intervals that only touch
        /// are allowed; for example, 10 to 15 against 5 to 10 passes every test.
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<DrameVia.Models.LogueoLitologiaEnt> tramos)
        {
            var seEncuentraCruce = false;
            foreach (var tramo in tramos)
            {

                // Checks whether the new start falls inside an existing interval, or the new end
                // falls inside one.
                if (desde >= tramo.fDesde && desde < tramo.fHasta ||
                    hasta > tramo.fDesde && hasta <= tramo.fHasta)
                {

                    seEncuentraCruce = true;
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, tramo.fDesde, tramo.fHasta);
                    break;
                }
                else
                {

                    // Catches a new range that contains an existing one. For example, 2 to 12
                    // against 5 to 10 fails the first test but matches here, because 5 is at least
                    // 2 and less than 12. A null stored bound makes its lifted comparisons false.
                    if (tramo.fDesde >= desde && tramo.fDesde < hasta ||
                    tramo.fHasta > desde && tramo.fHasta <= hasta)
                    {

                        seEncuentraCruce = true;
                        MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, tramo.fDesde, tramo.fHasta);
                        break;
                    }
                }

            }
            return seEncuentraCruce;
        }
        /// <summary>
        /// Runs in this order: both depths numeric, end greater than start, overlap with other
        /// intervals, required lithology, subtype and composition, then the optional percentages.
        /// It stops at the first failure with an alert; an exception returns false without an
        /// alert.
        /// </summary>
        private async Task<bool> ValidateSondajeLitologia()
        {
            try
            {

                double desde;
                if (!double.TryParse(Desde, out desde))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde ), Idiomas.MsgOk);
                    return false;
                }
                double hasta;
                if (!double.TryParse(Hasta, out hasta))
                {
                    IsBusyPopUp = false;

                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }

                // Equal depths are rejected too, so every interval has a positive length.
                if (hasta <= desde)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }
                
                // The parsed depths are re-formatted and compared with the loaded text, so typing
                // "10.0" over a loaded "10" counts as unchanged and skips the overlap search.
                if (this.auxDesde != desde.ToString() || this.auxHasta != hasta.ToString())
                {
                    List<DrameVia.Models.LogueoLitologiaEnt> allLogueoLitologia = new List<DrameVia.Models.LogueoLitologiaEnt>();

                    if (Variables.OnLine)
                    {
                        // The server list is not filtered by version here, because
                        // GetAllLogueoLitologiaVersion already receives the version. The local
                        // list has to be filtered.
                        allLogueoLitologia = await processDataServer.GetAllLogueoLitologiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                        
                    }
                    else
                    {
                        allLogueoLitologia = await _sqliteServiceLogueoLitologiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        allLogueoLitologia = allLogueoLitologia.FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                    }

                    // When editing, the interval's own stored row is excluded so it cannot
                    // conflict with itself.
                    if (CurrentLogueoLitologia != null)
                    {
                        allLogueoLitologia = (from data in allLogueoLitologia
                                              where data.iIdLogueoLitologia != CurrentLogueoLitologia.iIdLogueoLitologia
                                              select data).ToList();
                    }

                    var seEncuentraCruce = OnValidaRangos(desde, hasta, allLogueoLitologia.ToList());


                    if (seEncuentraCruce)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }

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
                // A blank percentage is allowed. A filled one must be numeric and greater than 0
                // and at most 100, so 0 and 100.5 are rejected while 100 is accepted.
                if (!string.IsNullOrEmpty(Porcentaje1.Trim()))
                {
                    double porcen1;
                    if (!double.TryParse(Porcentaje1, out porcen1))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitPorcentaje + " 1"), Idiomas.MsgOk);
                        return false;
                    }
                    else
                    {
                        if (porcen1 <= 0 || porcen1 > 100)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% 1", 0, 100), Idiomas.MsgOk);
                            return false;
                        }
                    }
                }
                if (!string.IsNullOrEmpty(Porcentaje2.Trim()))
                {
                    double porcen2;
                    if (!double.TryParse(Porcentaje2, out porcen2))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitPorcentaje + " 2"), Idiomas.MsgOk);
                        return false;
                    }
                    else
                    {
                        if (porcen2 <= 0 || porcen2 > 100)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoRangoPermitido, "% 2", 0, 100), Idiomas.MsgOk);
                            return false;
                        }
                    }

                }
                if (!string.IsNullOrEmpty(Porcentaje3.Trim()))
                {
                    double porcen3;
                    if (!double.TryParse(Porcentaje3, out porcen3))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitPorcentaje + " 3"), Idiomas.MsgOk);
                        return false;
                    }
                    else
                    {
                        if (porcen3 <= 0 || porcen3 > 100)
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

        /// <summary>
        /// Offline source of Prefijos, which holds every prefix stored locally. The record type
        /// list keeps entity 59, and the option list later draws from the whole set.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var dataPrefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = dataPrefijos as List<SistemaPrefijoEnt>;

            var tmpPrefijos = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();

            this.TiposRegistro = tmpPrefijos.ToObservableCollection();
        }

        /// <summary>
        /// Keeps active compositions sorted by abbreviation, matching the online filtering.
        /// </summary>
        private async Task FillLitologiaComposicion()
        {
            var dataLitologia = await _sqliteServiceLitologiaComposicionEnt.GetAll();
            _litologiasComposicion = dataLitologia.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// The placeholder is active so it survives the active-only filter, and it sorts by its
        /// description with the real entries.
        /// </summary>
        private async Task FillLitologiaInterpretada()
        {
            var tmpTamaños = await new SqliteServiceLitologiaInterpretadaEnt().GetAll();
            tmpTamaños.Add(new LitologiaInterpretadaEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            LitologiasInterpretadas = tmpTamaños.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        private async Task FillLitologiaSubtipo()
        {
            var dataLitologia = await _sqliteServiceLitologiaSubtipoEnt.GetAll();
            _litologiasSubTipo = dataLitologia.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Only this list is bound directly; subtypes and compositions stay in cached catalogs
        /// until a lithology is selected.
        /// </summary>
        private async Task FillLitologia()
        {
            var dataLitologia = await _sqliteServiceLitologiaEnt.GetAll();
            Litologias = dataLitologia.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Forms, environments and textures are cached unfiltered. The SelectedSubTipo setter
        /// narrows them by subtype and adds the placeholder.
        /// </summary>
        private async Task FillLitologiaForma()
        {
            var dataLitologia = await _sqliteServiceLitologiaFormaEnt.GetAll();
            _litologiasForma = dataLitologia.ToObservableCollection();
        }

        private async Task FillLitologiaAmbiente()
        {
            var dataLitologia = await _sqliteServiceLitologiaAmbienteEnt.GetAll();
            _litologiasAmbiente = dataLitologia.ToObservableCollection();
        }

        /// <summary>
        /// Formations and grain sizes get a placeholder and are not filtered by bActivo, the same
        /// as online.
        /// </summary>
        private async Task FillFormacion()
        {
            var tmpFormaciones = await _sqliteServiceFormacionEnt.GetAll();
            tmpFormaciones.Add(new DrameVia.Models.FormacionEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            Formaciones = tmpFormaciones.OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        private async Task FillTamañosGranos()
        {
            var tmpTamaños = await _sqliteServiceTamanoGranoEnt.GetAll();
            tmpTamaños.Add(new TamanoGranoEnt() { vDescripcion = Idiomas.MsgInitPicker, bActivo = true });
            Tamaños = tmpTamaños.OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        private async Task FillLitologiaTextura()
        {
            var dataLitologia = await _sqliteServiceLitologiaTexturaEnt.GetAll();
            _litologiasTextura = dataLitologia.ToObservableCollection();
        }
        #endregion

    }
}
