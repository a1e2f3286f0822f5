/*
 * Turns the form's current entries into a geology sample entity and resets groups of form entries
 * by sample kind. FillMuestra reads the selected card type to choose between the soil and the
 * sediment pH, surface type and sieve. It then copies every other field whatever the card type,
 * parsing text entries to doubles and mapping each selection to its id. The clear methods null the
 * numeric entries and empty both the selections and their display text. Clearing a group before
 * FillMuestra runs keeps that group's old values out of the built sample, since all of these
 * methods share the same view-model properties.
 */
using System;
using DrameVia.Common;
using DrameVia.Models;
using Xamarin.Essentials;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using Plugin.Geolocator;
using DrameVia.ViewModels.Base;
using Plugin.FilePicker;
using DrameVia.Helpers;

namespace DrameVia.ViewModels
{
    public partial class EnvioTarjetasCollarViewModel : BaseViewModel
    {
        /// <summary>
        /// Arma la muestra de acuerdo a la entidad que se necesita
        /// </summary>
        private DrameVia.Models.Geologia.MuestraEnt FillMuestra(Guid idMuestra, Guid? idDespacho, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif, DrameVia.Models.Geologia.MuestraEnt MuestraExistente)
        {
            // All three are assigned on every branch below, so the entity setters further down
            // never see an unassigned value.
            Guid? tamiz;
            Guid? tipoSuperficie;
            double? ph;
            // Only soil cards read the soil entries (Ph, SelectedTipoSuperficie, SelectedTamiz);
            // SelectedTipoTarjeta must not be null here, because it is dereferenced without a null
            // check.
            if (SelectedTipoTarjeta.iIdSistemaPrefijo == TipoTarjetaSuelo)
            {
                ph = !string.IsNullOrEmpty(this.Ph) ? (double?)double.Parse(this.Ph.ParseCultureString()) : null;
                tipoSuperficie = SelectedTipoSuperficie?.iIdTipoSuperficie;
                tamiz = SelectedTamiz?.iIdTamiz;
            }
            else if(SelectedTipoTarjeta.iIdSistemaPrefijo == TipoTarjetaSedimento)
            {
                // Sediment cards read the sediment-specific selections, which are kept apart from the
                // soil ones so that both forms can hold values at once.
                tipoSuperficie = SelectedTipoSuperficieSedimento?.iIdTipoSuperficie;
                tamiz = SelectedTamizSedimento?.iIdTamiz;
                ph = !string.IsNullOrEmpty(this.PhSedimento) ? (double?)double.Parse(this.PhSedimento.ParseCultureString()) : null;
            }
            else
            {
                // Any card type other than soil or sediment stores no pH, surface type or sieve,
                // even if those form entries still hold values.
                ph = null;
                tipoSuperficie = null;
                tamiz = null;
            }

            DrameVia.Models.Geologia.MuestraEnt newMuestra = new DrameVia.Models.Geologia.MuestraEnt();
            // When an existing sample is passed, that same object is updated in place and
            // returned, and idMuestra and idDespacho are not applied, so it keeps its own id and
            // dispatch; otherwise the fresh entity takes both arguments.
            if (MuestraExistente != null)
                newMuestra = MuestraExistente;
            else
            {
                newMuestra.iIdMuestra = idMuestra;
                newMuestra.iIdDespacho = idDespacho;
            }

            // Both the current site and the current project must be set and carry ids, since
            // .Value on an empty nullable throws InvalidOperationException before anything is
            // returned.
            newMuestra.iIdSede = Variables.CurrentSede.iIdSede.Value;
            newMuestra.iIdProyecto = Variables.CurrentProyecto.iIdProyecto.Value;
            // Optional selections map through ?. so an unset picker stores null instead of
            // failing.
            newMuestra.iIdProspecto = SelectedVeta?.iIdProspecto;
            newMuestra.iIdSondaje = null;
            newMuestra.iIdTipoMuestra = 1;
            newMuestra.iIdTipoTarjeta = SelectedTipoTarjeta?.iIdSistemaPrefijo;
            newMuestra.vMuestra = this.Muestra;
            newMuestra.iIdOrigenMuestreo = SelectedOrigen?.iIdSistemaPrefijo;
            newMuestra.iIdDatum = SelectedDatum?.iIdDatum;
            newMuestra.iIdTipoMuestreo = SelectedMuestreo?.iIdTipoMuestreo;
            newMuestra.iIdMaterialMuestreo = SelectedMaterial?.iIdMaterialMuestreo;
            newMuestra.iIdMetodoMuestreo = SelectedMetodo?.iIdMetodoMuestreo;
            // East, north and elevation are required: unlike the optional entries below they have
            // no empty check, so an empty or non-numeric value makes double.Parse throw and no
            // sample is built.
            newMuestra.fEsteUtm = double.Parse(this.Este.ParseCultureString());
            newMuestra.fNorteUtm = double.Parse(this.Norte.ParseCultureString());
            newMuestra.fCotaUtm = double.Parse(this.Cota.ParseCultureString());
            // Optional numeric entries follow one pattern: null or empty text gives null, not 0,
            // so an unfilled AnchoRoca stays absent in the entity.
            newMuestra.fLargoRoca = !string.IsNullOrEmpty(this.LargoRoca) ? (double?)double.Parse(this.LargoRoca.ParseCultureString()) : null;
            newMuestra.fAnchoRoca = !string.IsNullOrEmpty(this.AnchoRoca) ? (double?)double.Parse(this.AnchoRoca.ParseCultureString()) : null;
            newMuestra.vComentarioVersion = this.Observacion;
            newMuestra.fPH = ph;
            newMuestra.iIdTipoSuperficie = tipoSuperficie;
            newMuestra.iIdTamiz = tamiz;
            // Sediment and soil measurements are copied regardless of card type, so a value left
            // in another kind's entries is stored unless that group was cleared first.
            newMuestra.fProfundidadSedimento = !string.IsNullOrEmpty(this.ProfundidadSedimento) ? (double?)double.Parse(this.ProfundidadSedimento.ParseCultureString()) : null;
            newMuestra.fAnchoSedimento = !string.IsNullOrEmpty(this.AnchoAgua) ? (double?)double.Parse(this.AnchoAgua.ParseCultureString()) : null;
            newMuestra.fLongitudMuestreoSedimento = !string.IsNullOrEmpty(this.Longitud) ? (double?)double.Parse(this.Longitud.ParseCultureString()) : null;
            newMuestra.iIdFlujo = SelectedFlujo?.iIdSistemaPrefijo;
            newMuestra.fAzimuthFlujoSedimento = !string.IsNullOrEmpty(this.AzimutFlujo) ? (double?)double.Parse(this.AzimutFlujo.ParseCultureString()) : null;
            newMuestra.fInclinacionPendienteSedimento = !string.IsNullOrEmpty(this.IncPendiente) ? (double?)double.Parse(this.IncPendiente.ParseCultureString()) : null;
            newMuestra.fPuntosAuSedimento = !string.IsNullOrEmpty(this.PuntosAu) ? (double?)double.Parse(this.PuntosAu.ParseCultureString()) : null;
            newMuestra.iIdFeO3 = SelectedFe03?.iIdSistemaPrefijo;
            newMuestra.iIdMnO3 = SelectedMn03?.iIdSistemaPrefijo;
            newMuestra.iIdAlO3 = SelectedAl03?.iIdSistemaPrefijo;
            newMuestra.iIdPresenciaMaterialOrganico = SelectedPresencia?.iIdSistemaPrefijo;
            newMuestra.fProfundidadSuelo = !string.IsNullOrEmpty(this.ProfundidadSuelo) ? (double?)double.Parse(this.ProfundidadSuelo.ParseCultureString()) : null;
            newMuestra.fAnchoSuelo = !string.IsNullOrEmpty(this.DMuestraAncho) ? (double?)double.Parse(this.DMuestraAncho.ParseCultureString()) : null;
            newMuestra.fLargoSuelo = !string.IsNullOrEmpty(this.DMuestraLargo) ? (double?)double.Parse(this.DMuestraLargo.ParseCultureString()) : null;
            newMuestra.iIdHumedoSeco = SelectedHumedoSeco?.iIdSistemaPrefijo;
            newMuestra.fPorcentajeGravaSuelo = !string.IsNullOrEmpty(this.PrcGrava) ? (double?)double.Parse(this.PrcGrava.ParseCultureString()) : null;
            newMuestra.fPorcentajeArenaSuelo = !string.IsNullOrEmpty(this.PrcArena) ? (double?)double.Parse(this.PrcArena.ParseCultureString()) : null;
            newMuestra.fPorcentajeArenaFinaSuelo = !string.IsNullOrEmpty(this.PrcArenaFina) ? (double?)double.Parse(this.PrcArenaFina.ParseCultureString()) : null;
            newMuestra.fPorcentajeArcillaSuelo = !string.IsNullOrEmpty(this.PrcArcilla) ? (double?)double.Parse(this.PrcArcilla.ParseCultureString()) : null;
            newMuestra.fPorcentajeOrganicoSuelo = !string.IsNullOrEmpty(this.PrcOrganico) ? (double?)double.Parse(this.PrcOrganico.ParseCultureString()) : null;
            newMuestra.iIdHorizonte = SelectedHorizonte?.iIdHorizonte;
            // Version, export flag and active flag are reset on every call, including updates of
            // an existing sample, so an edited record reads as version 1.0 and not yet exported.
            newMuestra.fVersion = 1.0;
            newMuestra.bExportado = false;
            newMuestra.bActivo = true;
            // Observacion feeds both this field and vComentarioVersion above.
            newMuestra.vObservacion = this.Observacion;
            // Creation and modification audit values come only from the arguments; for an existing
            // sample they overwrite whatever it held.
            newMuestra.vUsuarioCreacion = usuarioCreacion;
            newMuestra.dFechaCreacion = fechaCreacion;
            newMuestra.vUsuarioModificacion = usuarioModif;
            newMuestra.dFechaModificacion = fechaModif;
            return newMuestra;
        }

        /// <summary>
        ///     Vacia las variables necesarias para los datos de suelo
        /// </summary>
        private void ClearSuelo()
        {
            // Numeric entries are set to null while Ph uses an empty string; FillMuestra checks
            // both with IsNullOrEmpty, so either gives null in the entity.
            this.ProfundidadSuelo = null;
            this.DMuestraAncho = null;
            this.DMuestraLargo = null;
            // Each selection is cleared together with its display text, so the picker does not
            // keep showing a label for a value that is gone.
            this.SelectedHumedoSeco = null;
            this.HSecoText = string.Empty;
            this.Ph = string.Empty;
            this.SelectedTipoSuperficie = null;
            this.TipoSuperficieSueloText = string.Empty;
            this.SelectedTamiz = null;
            this.TamizCampoSueloText = string.Empty;
            this.PrcGrava = null;
            this.PrcArena = null;
            this.PrcArenaFina = null;
            this.PrcArcilla = null;
            this.PrcOrganico = null;
            this.SelectedHorizonte = null;
            this.HorizonteText = string.Empty;
        }

        /// <summary>
        ///     Vacia las variables necesarias para los datos de sedimento
        /// </summary>
        private void ClearSedimento()
        {
            // Resets every sediment entry FillMuestra reads, including the sediment-only surface
            // type and sieve selections kept apart from the soil ones.
            this.ProfundidadSedimento = null;
            this.AnchoAgua = null;
            this.Longitud = null;
            this.PhSedimento = string.Empty;
            this.SelectedFlujo = null;
            this.AzimutFlujo = null;
            this.IncPendiente = null;
            this.PuntosAu = null;
            this.SelectedFe03 = null;
            this.Fe03Text = string.Empty;
            this.SelectedMn03 = null;
            this.Mn03Text = string.Empty;
            this.SelectedAl03 = null;
            this.Al03Text = string.Empty;
            this.SelectedPresencia = null;
            this.PresenciaText = string.Empty;
            this.SelectedTipoSuperficieSedimento = null;
            this.TipoSuperficieText = string.Empty;
            this.SelectedTamizSedimento = null;
            this.TamizCampoText = string.Empty;
        }

        /// <summary>
        ///     Vacia las variables necesarias para los datos de roca
        /// </summary>
        private void ClearRoca()
        {
            // Only the rock dimensions are reset; no selections belong to the rock group here.
            this.LargoRoca = null;
            this.AnchoRoca = null;
        }
    }
}
