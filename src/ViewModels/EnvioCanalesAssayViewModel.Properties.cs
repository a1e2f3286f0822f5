/*
 * Holds the bindable state of the channel assay form; each public property stores into a backing
 * field through SetProperty, so the view is notified of every change. A few setters do more than
 * store. Setting Hasta recomputes Potencia from Desde. Choosing a sample type switches which form
 * sections are visible and refills the QAQC list. Choosing a litologia refills and resets its
 * subtype and composition lists, and choosing a registro type navigates to the canal page. The
 * lookup lists _litologiasSubTipo, _litologiasComposicion and _tiposQAQC are read when those
 * selections change; _tiposQAQC is skipped while null.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using System.Linq;
using Telerik.XamarinForms.Common.Imaging;
using Xamarin.Essentials;

namespace DrameVia.ViewModels
{
    public partial class EnvioCanalesAssayViewModel : BaseViewModel
    {
        #region Referencias Publicas
        /// <summary>
        /// Setting the end value also recalculates Potencia as Hasta minus Desde, using Desde as it
        /// stands at this moment. This happens only when both strings are non-empty and pass
        /// IsNumber; otherwise Potencia keeps its previous value.
        /// </summary>
        public string Hasta
        {
            get { return hasta; }
            set
            {
                SetProperty(ref hasta, value);
                if (!string.IsNullOrEmpty(Desde) && !string.IsNullOrEmpty(Hasta) && Desde.IsNumber() && Hasta.IsNumber())
                {
                    // Both strings go through ParseCultureString before double.Parse. For example,
                    // Desde "2.5" and Hasta "4" give p = 1.5, stored through p.ToString(). A Hasta
                    // below Desde gives a negative Potencia, stored as is.
                    double p = double.Parse(Hasta.ParseCultureString()) - double.Parse(Desde.ParseCultureString());
                    Potencia = p.ToString();
                }
            }
        }

        /// <summary>
        /// Normally written by the Hasta setter; if set directly, it keeps the given text until
        /// Hasta is set again with two numeric values.
        /// </summary>
        public string Potencia
        {
            get { return potencia; }
            set { SetProperty(ref potencia, value); }
        }

        public ObservableCollection<TipoMuestraEnt> TiposMuestra
        {
            get { return tiposMuestra; }
            set { SetProperty(ref tiposMuestra, value); }
        }

        /// <summary>
        /// After storing the choice, the setter picks one of three layouts from the pair
        /// iIdTipoMuestraIngreso and iIdTipoMuestra. A null selection leaves all four visibility
        /// flags as they were.
        /// </summary>
        public TipoMuestraEnt SelectedTipoMuestra
        {
            get { return selectedTipoMuestra; }
            set
            {
                SetProperty(ref selectedTipoMuestra, value);
                if (selectedTipoMuestra != null)
                {
                    // Ingreso 71 with tipo 6, 7 or 8 shows only the Duplicado section and hides
                    // Next.
                    if ((selectedTipoMuestra.iIdTipoMuestraIngreso == 71 && selectedTipoMuestra.iIdTipoMuestra == 6) ||
                        (selectedTipoMuestra.iIdTipoMuestraIngreso == 71 && selectedTipoMuestra.iIdTipoMuestra == 7) ||
                        (selectedTipoMuestra.iIdTipoMuestraIngreso == 71 && selectedTipoMuestra.iIdTipoMuestra == 8))
                    {
                        IsVisibleCanal = false;
                        IsVisibleDuplicado = true;
                        IsVisibleQaqcBlanco = false;
                        IsVisibleNext = false;
                    }
                    else if ((selectedTipoMuestra.iIdTipoMuestraIngreso == 71 && selectedTipoMuestra.iIdTipoMuestra == 12) ||
                        (selectedTipoMuestra.iIdTipoMuestraIngreso == 71 && selectedTipoMuestra.iIdTipoMuestra == 13))
                    {
                        // Ingreso 71 with tipo 12 or 13 shows the QAQC blanco section. When the
                        // full QAQC list is loaded, TiposQAQC is rebuilt from the entries whose
                        // iIdTipoMuestra equals the chosen type; otherwise the current TiposQAQC
                        // is left untouched.
                        if (_tiposQAQC != null)
                        {
                            List<SubTipoMuestraEnt> filtro = _tiposQAQC.Where(x => x.iIdTipoMuestra == selectedTipoMuestra.iIdTipoMuestra).ToList();
                            // The current collection is emptied before a new one is assigned, so
                            // anything still holding the old instance sees no stale entries.
                            // SetProperty then announces the new instance.
                            TiposQAQC.Clear();
                            TiposQAQC = filtro.ToObservableCollection();
                        }
                        IsVisibleCanal = false;
                        IsVisibleDuplicado = false;
                        IsVisibleQaqcBlanco = true;
                        IsVisibleNext = false;
                    }
                    else
                    {
                        // Every other pair, including any other Ingreso value, shows the Canal
                        // section and the Next button.
                        IsVisibleCanal = true;
                        IsVisibleDuplicado = false;
                        IsVisibleQaqcBlanco = false;
                        IsVisibleNext = true;
                    }
                }
            }
        }

        public ObservableCollection<LitologiaEnt> Litologias
        {
            get { return litologias; }
            set { SetProperty(ref litologias, value); }
        }

        /// <summary>
        /// Choosing a litologia narrows SubTipos and Composiciones to entries with the same
        /// iIdLitologia. It also clears the earlier subtype and composition picks, so a subtype
        /// from one litologia cannot stay selected under another. Nothing beyond storing happens
        /// while Litologias is null or the new value is null.
        /// </summary>
        public LitologiaEnt SelectedLitologia
        {
            get { return selectedLitologia; }
            set
            {
                SetProperty(ref selectedLitologia, value);
                if (Litologias != null)
                {
                    LitologiaEnt l = selectedLitologia;
                    if (l != null)
                    {
                        // Filtering runs on the full lists _litologiasSubTipo and
                        // _litologiasComposicion, so each new litologia starts from every entry,
                        // not from the previous narrowed set.
                        List<LitologiaSubtipoEnt> subtipos = _litologiasSubTipo.Where(x => x.iIdLitologia == l.iIdLitologia).ToList();
                        SubTipos.Clear();
                        // Subtypes are ordered by vDescripcion; compositions below are ordered by
                        // vAbreviatura.
                        SubTipos = subtipos.OrderBy(e => e.vDescripcion).ToObservableCollection();

                        List<LitologiaComposicionEnt> composiciones = _litologiasComposicion.Where(x => x.iIdLitologia == l.iIdLitologia).ToList();
                        Composiciones.Clear();
                        Composiciones = composiciones.OrderBy(e => e.vAbreviatura).ToObservableCollection();

                        // The reset comes after both lists are replaced, so the cleared selections
                        // and texts start fresh against the new lists.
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
            get { return subTipos; }
            set { SetProperty(ref subTipos, value); }
        }

        public LitologiaSubtipoEnt SelectedSubTipo
        {
            get { return selectedSubTipo; }
            set { SetProperty(ref selectedSubTipo, value); }
        }

        public ObservableCollection<LitologiaComposicionEnt> Composiciones
        {
            get { return composiciones; }
            set { SetProperty(ref composiciones, value); }
        }

        public LitologiaComposicionEnt SelectedComposicion
        {
            get { return selectedComposicion; }
            set { SetProperty(ref selectedComposicion, value); }
        }

        public ObservableCollection<MetodoMuestreoEnt> MetodosMuestreo
        {
            get { return metodosMuestreo; }
            set { SetProperty(ref metodosMuestreo, value); }
        }

        public MetodoMuestreoEnt SelectedMetodoMuestreo
        {
            get { return selectedMetodoMuestreo; }
            set { SetProperty(ref selectedMetodoMuestreo, value); }
        }

        public ObservableCollection<SistemaPrefijoEnt> Prospectos
        {
            get { return prospectos; }
            set { SetProperty(ref prospectos, value); }
        }

        public SistemaPrefijoEnt SelectedProspecto
        {
            get { return selectedProspecto; }
            set { SetProperty(ref selectedProspecto, value); }
        }

        public ObservableCollection<SistemaPrefijoEnt> Destinos
        {
            get { return destinos; }
            set { SetProperty(ref destinos, value); }
        }

        public SistemaPrefijoEnt Selecteddestino
        {
            get { return selecteddestino; }
            set { SetProperty(ref selecteddestino, value); }
        }

        public string Observacion
        {
            get { return observacion; }
            set { SetProperty(ref observacion, value); }
        }

        /// <summary>
        /// SelectedTipoMuestra sets these four flags together. In each of its branches exactly one
        /// of Canal, Duplicado and QaqcBlanco is true, and Next is true only alongside Canal.
        /// </summary>
        public bool IsVisibleCanal
        {
            get { return isVisibleCanal; }
            set { SetProperty(ref isVisibleCanal, value); }
        }

        public bool IsVisibleDuplicado
        {
            get { return isVisibleDuplicado; }
            set { SetProperty(ref isVisibleDuplicado, value); }
        }

        public bool IsVisibleQaqcBlanco
        {
            get { return isVisibleQaqcBlanco; }
            set { SetProperty(ref isVisibleQaqcBlanco, value); }
        }

        public bool IsVisibleNext
        {
            get { return isVisibleNext; }
            set { SetProperty(ref isVisibleNext, value); }
        }

        public string MuestraPrecedente
        {
            get { return muestraPrecedente; }
            set { SetProperty(ref muestraPrecedente, value); }
        }

        public string Original
        {
            get { return original; }
            set { SetProperty(ref original, value); }
        }

        public string Comentario
        {
            get { return comentario; }
            set { SetProperty(ref comentario, value); }
        }

        /// <summary>
        /// Holds only the entries of _tiposQAQC that match the chosen sample type, as filtered by
        /// SelectedTipoMuestra, not the full list.
        /// </summary>
        public ObservableCollection<SubTipoMuestraEnt> TiposQAQC
        {
            get { return tiposQAQC; }
            set { SetProperty(ref tiposQAQC, value); }
        } 

        public SubTipoMuestraEnt SelectedTiposQAQC
        {
            get { return selectedTiposQAQC; }
            set { SetProperty(ref selectedTiposQAQC, value); }
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }  

        /// <summary>
        /// Storing a registro type triggers navigation to the canal page with that type and
        /// CurrentCanal. This happens only when the new value is not null, differs from aux, and
        /// CurrentCanal is set. In every other case the value is only stored.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if(aux != SelectedTiposRegistro && SelectedTiposRegistro != null)
                {
                    if (CurrentCanal != null)
                    {
                        NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);
                    }
                }
            }
        }

        public string VCanal
        {
            get { return vCanal; }
            set { SetProperty(ref vCanal, value); }
        }
        #endregion Referencias Publicas

        /// <summary>
        /// Returns the range "iDesde-iHasta" of the tramo whose bounds include iMuestra, inclusive
        /// at both ends. The loop does not stop at the first hit, so when tramos overlap, the last
        /// match in list order wins. With no match, an empty list or a null iMuestra, the result is
        /// string.Empty. Example: tramos 1-50 and 51-100 with iMuestra 51 give "51-100"; iMuestra
        /// 50 gives "1-50".
        /// </summary>
        public string getTramos(long? iMuestra, List<DespachoTramoEnt> tramos)
        {
            string respuesta = string.Empty;

            foreach (var item in tramos)
            {
                if (item.iDesde <= iMuestra && item.iHasta >= iMuestra)
                {
                    respuesta = item.iDesde.ToString() + "-" + item.iHasta.ToString();
                }
            }

            return respuesta;
        }

        #region TitulosYTextos
        /// <summary>
        /// Captions are read from Idiomas on every access; some get ": " or " (*)" appended here
        /// and the rest are returned unchanged. No change notification is raised for them.
        /// </summary>
        public string TitNroCanal => $"{Idiomas.TitNroCanal}: ";
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitTipoDeMuestra => Idiomas.TitTipoDeMuestra;
        public string TitSelTipoDeMuestra => Idiomas.TitSelTipoDeMuestra;
        public string TitMuestra => $"{Idiomas.TitMuestra} (*)";
        public string TitLector => Idiomas.TitLector;
        public string TitMuestraPrecedente => $"{Idiomas.TitMuestraPrecedente} (*)";
        public string TitTipoQAQC => $"{Idiomas.TitTipoQAQC} (*)";
        public string TitSelTipoQAQC => Idiomas.TitSelTipoQAQC;
        public string TitComentario => Idiomas.TitComentario;
        public string TitOriginal => $"{Idiomas.TitOriginal} (*)";
        public string TitDesde => $"{Idiomas.TitDesde} (*)";
        public string TitHasta => $"{Idiomas.TitHasta} (*)";
        public string TitPotencia => Idiomas.TitPotencia;
        public string TitLitologia => $"{Idiomas.TitLitologia} (*)";
        public string TitSelLitologia => Idiomas.TitSelLitologia;
        public string TitSubTipo => $"{Idiomas.TitSubTipo} (*)";
        public string TitSelSubTipo => Idiomas.TitSelSubTipo;
        public string TitComposicion => $"{Idiomas.TitComposicion} (*)";
        public string TitSelComposicion => Idiomas.TitSelComposicion;
        public string TitMetodoMuestreo => $"{Idiomas.TitMetodoMuestreo} (*)";
        public string TitSelMetodoMuestreo => Idiomas.TitSelMetodoMuestreo;
        public string TitCajaVeta => $"{Idiomas.TitCajaVeta} (*)";
        public string TitSelCajaVeta => Idiomas.TitSelCajaVeta;
        public string TitDestino => $"{Idiomas.TitDestino} (*)";
        public string TitSelDestino => Idiomas.TitSelDestino;
        public string TitObservacion => Idiomas.TitObservacion;

        /// <summary>
        /// Plain string state with change notification. SelectedLitologia clears SubTipoText and
        /// ComposicionText when a new litologia is chosen; the other texts change only when set
        /// directly.
        /// </summary>
        public string TipoMuestraText
        {
            get { return tipoMuestraText; }
            set { SetProperty(ref tipoMuestraText, value); }
        }

        public string TipoQAQCText
        {
            get { return tipoQAQCText; }
            set { SetProperty(ref tipoQAQCText, value); }
        }
        
        public string LitologiaText
        {
            get { return litologiaText; }
            set { SetProperty(ref litologiaText, value); }
        }

        public string SubTipoText
        {
            get { return subTipoText; }
            set { SetProperty(ref subTipoText, value); }
        }

        public string ComposicionText
        {
            get { return composicionText; }
            set { SetProperty(ref composicionText, value); }
        }

        public string MetodoMuestreoText
        {
            get { return metodoMuestreoText; }
            set { SetProperty(ref metodoMuestreoText, value); }
        }

        public string VetaText
        {
            get { return vetaText; }
            set { SetProperty(ref vetaText, value); }
        }

        public string DestinoText
        {
            get { return destinoText; }
            set { SetProperty(ref destinoText, value); }
        }
        #endregion TitulosYTextos
    }
}
