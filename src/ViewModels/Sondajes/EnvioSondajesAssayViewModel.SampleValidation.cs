/*
 * Builds and validates assay sample records for the current drill hole. FillMuestra copies the
 * form's text fields and the current headquarters, project and drill hole into a MuestraEnt. The
 * two FillMuestraControl builders create control-sample records tied to an already built
 * MuestraEnt, one with a QAQC subtype and one without. ValidateSonsajeAssay runs its checks in a
 * fixed order: numeric sample code, uniqueness of that code (on the server when online, in local
 * SQLite otherwise), numeric From/To, overlap with the hole's other intervals through
 * OnValidaRangos, and finally the allowed interval length. Each failed check shows one alert and
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    public partial class EnvioSondajesAssayViewModel : BaseViewModel
    {
        #region "Asignacion valores en Controles"

        /// <summary>
        /// When MuestraExistente is given, that same instance is updated and returned, so idMuestra
        /// and idDespacho are ignored and its existing ids are kept. Otherwise a new entity
        /// receives those ids. Every field assigned after the branch is overwritten in both cases.
        /// </summary>
        private MuestraEnt FillMuestra(Guid idMuestra, Guid? idDespacho, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif, MuestraEnt MuestraExistente)
        {
            MuestraEnt muestra = new MuestraEnt();
            if (MuestraExistente != null)
            {
                muestra = MuestraExistente;
            }
            else
            {
                muestra.iIdMuestra = idMuestra;
                muestra.iIdDespacho = idDespacho;
            }
            // Reads .Value on nullable ids, so the current sede, project and drill hole must be
            // set and carry ids, or this throws.
            muestra.iIdSede = Variables.CurrentSede.iIdSede.Value;
            muestra.iIdProyecto = Variables.CurrentProyecto.iIdProyecto.Value;
            // The prospect is optional and stays null when none is selected; the sample type is
            // always set to assay.
            muestra.iIdProspecto = (SelectedProspecto != null) ? SelectedProspecto.iIdProspecto : null;
            muestra.iIdSondaje = CurrentSondaje.iIdSondaje.Value;
            muestra.iIdDatum = CurrentSondaje.iIdDatum;
            muestra.iIdOrigenMuestreo = CurrentSondaje.iIdOrigenMuestreo;
            muestra.iIdTipoMuestra = (long)EnmTipoMuestra.eAssay;

            muestra.vMuestra = Muestra;
            // Desde/Hasta pass through ParseCultureString before double.Parse, which throws
            // FormatException on text it can't read. The sampler from/to fields get the same
            // values as the interval itself.
            muestra.fDesde = double.Parse(Desde.ParseCultureString());
            muestra.fHasta = double.Parse(Hasta.ParseCultureString());
            muestra.fDesdeMuestrero = double.Parse(Desde.ParseCultureString());
            muestra.fHastaMuestreo = double.Parse(Hasta.ParseCultureString());
            muestra.fVersion = CurrentSondaje.fVersion;
            muestra.bExportado = false;
            muestra.bActivo = true;
            muestra.vObservacion = this.Observacion;
            muestra.vUsuarioCreacion = usuarioCreacion;
            muestra.dFechaCreacion = fechaCreacion;
            muestra.vUsuarioModificacion = usuarioModif;
            muestra.dFechaModificacion = fechaModif;
            return muestra;
        }

        /// <summary>
        /// Builds a standard control sample from the selected type and QAQC subtype. The casts
        /// require SelectedTipoMuestra, SelectedTiposQAQC with a subtype id, and currentMuestra
        /// with an id; the code is stored trimmed and the sede id is kept nullable here.
        /// </summary>
        private MuestraControlEnt FillMuestraControlEstandar(Guid idMuestraControl, MuestraEnt currentMuestra, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif, Guid? iIdDespacho)
        {
            MuestraControlEnt muestraControl = new MuestraControlEnt
            {
                iIdMuestraControl = idMuestraControl,
                iIdSede = Variables.CurrentSede.iIdSede,
                iIdProyecto = (Guid)Variables.CurrentProyecto.iIdProyecto,
                iIdMuestra = (Guid)currentMuestra.iIdMuestra,
                iIdTipoMuestraControl = (long)SelectedTipoMuestra.iIdTipoMuestra,
                iIdSubTipoMuestraControl = (Guid)SelectedTiposQAQC.iIdSubTipoMuestra,
                iIdDespacho = iIdDespacho,

                vMuestraControl = Muestra.Trim(),
                vObservacion = Comentario,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
            return muestraControl;
        }

        /// <summary>
        /// Same as the standard builder except that iIdSubTipoMuestraControl is null.
        /// ValidateSonsajeAssay later reads that null to choose between its two "already exists as"
        /// messages.
        /// </summary>
        private MuestraControlEnt FillMuestraControlDuplicate(Guid idMuestraControl, MuestraEnt currentMuestra, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif, Guid? iIdDespacho)
        {
            MuestraControlEnt muestraControl = new MuestraControlEnt
            {
                iIdMuestraControl = idMuestraControl,
                iIdSede = Variables.CurrentSede.iIdSede,
                iIdProyecto = (Guid)Variables.CurrentProyecto.iIdProyecto,
                iIdMuestra = (Guid)currentMuestra.iIdMuestra,
                iIdTipoMuestraControl = (long)SelectedTipoMuestra.iIdTipoMuestra,
                iIdSubTipoMuestraControl = null,
                iIdDespacho = iIdDespacho,

                vMuestraControl = Muestra.Trim(),
                vObservacion = Comentario,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
            return muestraControl;
        }
        #endregion

        /// <summary>
        /// Returns true at the first interval in tramos that overlaps the new one and writes a
        /// message naming that interval into MsgValidacionTramos. When nothing overlaps, the
        /// message is left as it was. Ends may touch: new 1.0–2.0 against existing 2.0–3.0 fails
        /// all four tests, because 2.0 &lt; 2.0 and 2.0 &gt; 2.0 are both false.
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<MuestraEnt> tramos)
        {
            bool isCruce = false;
            foreach (var item in tramos)
            {
                // The tests catch four cases: the new start inside an existing interval, the new
                // end inside it, or the existing start or end inside the new one. The last two
                // catch an existing interval fully enclosed, e.g. new 1.0–3.0 over existing
                // 1.5–2.0 hits the third test. A null desde or hasta makes the lifted comparisons
                // false.
                if (desde >= item.fDesde && desde < item.fHasta)
                {
                    isCruce = true;
                    MsgValidacionTramos = String.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    break;
                }
                else if (hasta > item.fDesde && hasta <= item.fHasta)
                {
                    isCruce = true;
                    MsgValidacionTramos = String.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    break;
                }
                else if (item.fDesde >= desde && item.fDesde < hasta)
                {
                    isCruce = true;
                    MsgValidacionTramos = String.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    break;
                }
                else if (item.fHasta > desde && item.fHasta <= hasta)
                {
                    isCruce = true;
                    MsgValidacionTramos = String.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    break;
                }
            }
            return isCruce;
        }

        #region "Nuevas Validaciones"
        /// <summary>
        /// Any exception, including one from the server or SQLite calls, is caught and returned as
        /// false without an alert.
        /// </summary>
        private async Task<bool> ValidateSonsajeAssay()
        {
            try
            {
                double m;
                // The sample code is stored as text but must parse as a number.
                if (!double.TryParse(Muestra, out m))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestra), Idiomas.MsgOk);
                    return false;
                }



                // The uniqueness lookup runs only when auxMuestra differs from the parsed number's
                // string form. Input "0123" is therefore compared as "123".
                if (auxMuestra != m.ToString())
                {
                    if (Variables.OnLine)
                    {
                        // Online, only the first record returned for this code is inspected, and a
                        // record of type ePC does not block the code.
                        var dataa = await processDataServer.GetValidateMuestra(Variables.CurrentSede, Muestra, "es-PE");
                        if (dataa.Count > 0)
                        {
                            if (dataa[0].IIdTipoMuestra != (long)EnmTipoMuestra.ePC)
                            {
                                string msg = Idiomas.MsgMuestraYaExisteTramo;
                                IsBusyPopUp = false;
                                // For imported channel samples the message shows the channel, for
                                // imported assay samples the drill hole, each with that record's
                                // From/To. Other types use the shorter MsgMuestraYaExiste.
                                switch (dataa[0].IIdTipoMuestra)
                                {
                                    case (long)EnmTipoMuestra.eImportacionChannel:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(msg, dataa[0].VMuestra, dataa[0].VTipoMuestra, dataa[0].VCanal, dataa[0].FDesde, dataa[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    case (long)EnmTipoMuestra.eImportacionAssay:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(msg, dataa[0].VMuestra, dataa[0].VTipoMuestra, dataa[0].VSondaje, dataa[0].FDesde, dataa[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    default:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgMuestraYaExiste, dataa[0].VMuestra, dataa[0].VTipoMuestra), Idiomas.MsgOk);
                                        break;
                                }
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Offline, an existing control sample with this code is checked first. Its
                        // subtype decides which message appears, and the method returns false
                        // either way.
                        var muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = Muestra });

                        if (muestraControlExist != null)
                        {
                            if (muestraControlExist.iIdSubTipoMuestraControl != null)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl, });
                                var subtipoQaqc = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = (Guid)muestraControlExist.iIdSubTipoMuestraControl, });
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgMuestraYaExisteComoQaqc, Muestra, tipoMuestra.vDescripcion, subtipoQaqc.vDescripcion), Idiomas.MsgOk);
                            }
                            if (muestraControlExist.iIdSubTipoMuestraControl == null)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl, });
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                            }
                            return false;
                        }

                        // Next comes a regular sample with the same code; as online, only types
                        // other than ePC are rejected.
                        var muestraData = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = Muestra });

                        if (muestraData != null)
                        {
                            if (muestraData.iIdTipoMuestra != (long)EnmTipoMuestra.ePC)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraData.iIdTipoMuestra, });
                                var despachosAll = await _sqliteServiceDespachoTramoEnt.GetAll();
                                string getTramosMuestra = String.Empty;
                                // The interval text for the message is built by getTramos from the
                                // dispatch's tramos only when the sample has a dispatch. Otherwise
                                // it stays empty.
                                if (muestraData.iIdDespacho != null)
                                {
                                    despachosAll = despachosAll.Where(x => x.iIdDespacho == (Guid)muestraData.iIdDespacho).ToList();
                                    getTramosMuestra = getTramos(long.Parse(Muestra), despachosAll.ToList());
                                }
                                // If the type record isn't found, no alert is shown, but the
                                // method still returns false.
                                if (tipoMuestra != null)
                                {
                                    // Offline only four arguments ({0}–{3}) are supplied, the
                                    // fourth being the interval text. Removing the " - {4}"
                                    // placeholder keeps String.Format from throwing for a missing
                                    // argument.
                                    string msg = Idiomas.MsgMuestraYaExisteTramo.Replace(" - {4}", String.Empty);
                                    IsBusyPopUp = false;
                                    switch (muestraData.iIdTipoMuestra)
                                    {
                                        case (long)EnmTipoMuestra.eImportacionChannel:
                                            var serviceCanal = new SqliteServiceCanalEnt();
                                            var canalSelect = (await serviceCanal.GetAll()).Where(x => x.iIdCanal == muestraData.iIdCanal).FirstOrDefault();
                                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(msg, Muestra, tipoMuestra.vDescripcion, canalSelect.vCanal, getTramosMuestra), Idiomas.MsgOk);
                                            break;
                                        case (long)EnmTipoMuestra.eImportacionAssay:
                                            var sondajeService = new SqliteServiceSondajeEnt();
                                            var sondajeSelect = (await sondajeService.GetAll()).Where(x => x.iIdSondaje == muestraData.iIdSondaje).FirstOrDefault();
                                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(msg, Muestra, tipoMuestra.vDescripcion, sondajeSelect.vSondaje, getTramosMuestra), Idiomas.MsgOk);
                                            break;
                                        default:
                                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgMuestraYaExiste, Muestra, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                                            break;
                                    }
                                }

                                return false;
                            }
                        }
                    }
                }



                // From and To are parsed here with the current culture, without the
                // ParseCultureString step used in FillMuestra.
                double desde;
                if (!double.TryParse(Desde, out desde))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }
                double hasta;
                if (!double.TryParse(Hasta, out hasta))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }

                // Zero-length or reversed intervals are rejected, e.g. 5.0 to 5.0.
                if (hasta <= desde)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }

                // The overlap check runs only when From or To differ from auxDesde/auxHasta,
                // compared through the parsed values' ToString form.
                if (auxDesde != desde.ToString() || auxHasta != hasta.ToString())
                {
                    var muestras = new List<MuestraEnt>();
                    if (Variables.OnLine)
                    {
                        // Online, the hole's assay samples come from the server; offline, from
                        // local SQLite by drill hole id.
                        muestras = await processDataServer.GetAllSondajeAssay(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                    }
                    else
                    {
                        muestras = await _sqliteServiceMuestraEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                    }
                    // The current sample, if set, is excluded by id, so its own stored interval
                    // cannot count as an overlap.
                    if (this.CurrentMuestra != null)
                    {
                        muestras = muestras.Where(x => x.iIdMuestra != this.CurrentMuestra.iIdMuestra).ToList();
                    }


                    if (OnValidaRangos(desde, hasta, muestras.ToList()))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                        return false;
                    }
                }

                // Intervals longer than 1 are rejected unless the project's iIdOrigenProyecto is
                // 62. The test is strict: 10.0–11.0 passes, 10.0–11.5 fails.
                if ((hasta - desde) > 1)// si la diferencia es mayor a 1 m = 100cm le avisa al usuario
                {
                    if (Variables.CurrentProyecto.iIdOrigenProyecto != 62)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgDiferenciaTramoMax, Idiomas.MsgOk);
                        return false;
                    }
                }

                // The length is rounded to 3 decimals so floating-point noise doesn't fail a valid
                // minimum. For example, 0.7 − 0.4 evaluates just under 0.3 in double arithmetic
                // but rounds to 0.3 and passes, while 0.299 fails.
                if ((Math.Round(hasta - desde, 3)) < 0.3)// si la diferencia es menor a 30 cm le avisa al usuario
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgDiferenciaTramoMin, Idiomas.MsgOk);
                    return false;
                }

                // Reached only when every check above has passed.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Validates a duplicate control sample against local SQLite only. Its code and the
        /// original's code must both be integers and must differ. The original must exist as a
        /// regular sample and must not itself be a control sample, and a sample type must be
        /// selected. Unlike ValidateSonsajeAssay, failures here leave IsBusyPopUp unchanged, and
        /// exceptions still return false.
        /// </summary>
        private async Task<bool> ValidateMuestraControlDuplicate_Old()
        {
            try
            {
                int muestraReview = 0;
                int muestraOriginal = 0;

                // int.TryParse is stricter than the double check above, so a code such as "12.5"
                // is rejected here.
                if (!int.TryParse(Muestra.Trim(), out muestraReview))
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestra), Idiomas.MsgOk);
                    return false;
                }

                if (auxMuestra != muestra.ToString())
                {
                    // Same control-sample existence check and message choice as in the offline
                    // branch of ValidateSonsajeAssay.
                    var muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = Muestra });

                    if (muestraControlExist != null)
                    {
                        if (muestraControlExist.iIdSubTipoMuestraControl != null)
                        {
                            var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl, });
                            var subtipoQaqc = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = (Guid)muestraControlExist.iIdSubTipoMuestraControl, });
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, Muestra, tipoMuestra.vDescripcion, subtipoQaqc.vDescripcion), Idiomas.MsgOk);
                        }
                        if (muestraControlExist.iIdSubTipoMuestraControl == null)
                        {
                            var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl, });
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                        }
                        return false;
                    }
                }

                if (!int.TryParse(Original.Trim(), out muestraOriginal))
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraOriginal), Idiomas.MsgOk);
                    return false;
                }

                // The comparison uses the parsed integers, so "012" and "12" count as the same
                // sample.
                if (muestraReview == muestraOriginal)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaMuestraIgualOriginal, Idiomas.MsgOk);
                    return false;
                }


                // The original is looked up by its integer string form, so leading zeros typed in
                // Original are dropped before the lookup.
                var muestrData = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraOriginal.ToString() });
                if (muestrData == null)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraOriginal), Idiomas.MsgOk);
                    return false;
                }

                // An original that is registered as a control sample is rejected, and its message
                // names only the type.
                var muestraControl = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = muestraOriginal.ToString() });
                if (muestraControl != null)
                {
                    var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControl.iIdTipoMuestraControl, });
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgMuestraYaExisteComo, muestraOriginal, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                    return false;
                }

                // The type selection is checked last, after all lookups have run.
                if (SelectedTipoMuestra == null)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion
    }
}
