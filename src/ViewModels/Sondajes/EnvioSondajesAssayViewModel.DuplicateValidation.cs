/*
 * Checks a control sample number and the original sample it refers to, returning true only when
 * every check passes and showing an alert for the first check that fails. When Variables.OnLine is
 * set, lookups go to the server through processDataServer.GetValidateMuestra; otherwise they go to
 * local SQLite tables for control samples, samples, dispatch intervals, channels, holes and sample
 * types. Both branches check in the same order: sample is numeric, sample is not already
 * registered, original is numeric, sample differs from original, original is not registered
 * elsewhere, original exists, a sample type is selected. Any exception ends the check with false
 * and no alert.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Services;
using DrameVia.Services.Sqlite;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace DrameVia.ViewModels.Sondajes
{
    public partial class EnvioSondajesAssayViewModel : Base.BaseViewModel
    {
        /// <summary>
        /// Valida que la muestra y original no estten registradas
        /// </summary>
        /// <returns></returns>
        private async Task<bool> ValidateMuestraControlDuplicate()
        {
            // Every failure inside the try, including a null Muestra or Original reaching Trim,
            // falls to the catch and returns false without telling the user why.
            try
            {
                int muestraReview = 0;
                int muestraOriginal = 0;

                // Only the numeric form is checked here; the later lookups still send the Muestra
                // text itself, while muestraReview is kept for the comparison with the original.
                if (!int.TryParse(Muestra.Trim(), out muestraReview))
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestra), Idiomas.MsgOk);
                    return false;
                }
                //validar que la muestra no se repita
                List<ValidaMuestraEnt> myoriginal;
                List<ValidaMuestraEnt> listExists;
                // Chooses the server branch or the local SQLite branch; the two use different
                // duplicate rules, so a change to one rule usually needs the matching change in
                // the other.
                if (Variables.OnLine)
                {
                    // When Muestra equals auxMuestra the duplicate lookup is skipped, so that
                    // value is never rejected as already registered; the original checks below
                    // still run.
                    if (auxMuestra != muestra.ToString())
                    {
                        // The server call uses the current site and the fixed culture "es-PE", and
                        // only the first row of the result is inspected.
                        listExists = await processDataServer.GetValidateMuestra(DrameVia.Common.Variables.CurrentSede, Muestra, "es-PE");
                        if (listExists.Count > 0)
                        {


                            // A match of Ore type does not block the sample; any other type is
                            // reported as a duplicate and fails.
                            if (listExists[0].IIdTipoMuestra != (int)EnumTiposMuestra.Ore)
                            {
                                // This message takes five values: sample, type name, channel or
                                // hole, from depth and to depth.
                                var message = Idiomas.MsgMuestraYaExisteTramo;
                                switch (listExists[0].IIdTipoMuestra)
                                {
                                    // Sondaje matches show the channel (VCanal) in the third slot,
                                    // while ManualQAQC matches show the hole (VSondaje) there.
                                    case (int)EnumTiposMuestra.Sondaje:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(message, listExists[0].VMuestra, listExists[0].VTipoMuestra, listExists[0].VCanal, listExists[0].FDesde, listExists[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    case (int)EnumTiposMuestra.ManualQAQC:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(message, listExists[0].VMuestra, listExists[0].VTipoMuestra, listExists[0].VSondaje, listExists[0].FDesde, listExists[0].FHasta), Idiomas.MsgOk);

                                        break;
                                    // Other types use the shorter message with only the sample and
                                    // its type.
                                    default:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, listExists[0].VMuestra, listExists[0].VTipoMuestra), Idiomas.MsgOk);
                                        break;
                                }
                                return false;
                            }
                        }
                    }
                    // The original is parsed only after the sample has passed the duplicate check.
                    if (!int.TryParse(Original.Trim(), out muestraOriginal))
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraOriginal), Idiomas.MsgOk);
                        return false;
                    }

                    //validar que la muestra no sea igual a la muestra original
                    if (muestraReview == muestraOriginal)
                    {
                        // The comparison is on parsed integers, so sample "0012" and original "12"
                        // count as the same number and fail.
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaMuestraIgualOriginal, Idiomas.MsgOk);
                        return false;
                    }

                    //validar que muestra Original no exista como tal
                    listExists = await processDataServer.GetValidateMuestra(DrameVia.Common.Variables.CurrentSede, Original, "es-PE");
                    if (listExists.Count > 0)
                    {
                        // Unlike the sample check, a match whose VTabla is the Muestra table is
                        // allowed, since the original has to be a regular sample; only non-Ore
                        // matches from other tables fail.
                        if (listExists[0].IIdTipoMuestra != (int)EnumTiposMuestra.Ore &&
                            listExists[0].VTabla != EnumTablasBD.Muestra.ToString())
                        {

                            // Same three-way message choice as for the sample itself, applied to
                            // the original.
                            var message = Idiomas.MsgMuestraYaExisteTramo;
                            switch (listExists[0].IIdTipoMuestra)
                            {
                                case (int)EnumTiposMuestra.Sondaje:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(message, listExists[0].VMuestra, listExists[0].VTipoMuestra, listExists[0].VCanal, listExists[0].FDesde, listExists[0].FHasta), Idiomas.MsgOk);
                                    break;
                                case (int)EnumTiposMuestra.ManualQAQC:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(message, listExists[0].VMuestra, listExists[0].VTipoMuestra, listExists[0].VSondaje, listExists[0].FDesde, listExists[0].FHasta), Idiomas.MsgOk);
                                    break;
                                default:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, listExists[0].VMuestra, listExists[0].VTipoMuestra), Idiomas.MsgOk);
                                    break;
                            }
                            return false;
                        }
                    }

                    //validar que Original Exista
                    myoriginal = await processDataServer.GetValidateMuestra(DrameVia.Common.Variables.CurrentSede, muestraOriginal.ToString(), "es-PE");
                    // Only an empty list counts as missing; a null result passes this check.
                    if (myoriginal != null && myoriginal.Count == 0)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraOriginal), Idiomas.MsgOk);
                        return false;
                    }

                    // The sample type is checked last, so errors in the number fields are reported
                    // first.
                    if (SelectedTipoMuestra == null)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                        return false;
                    }

                }
                else
                {
                    // Offline version of the auxMuestra skip.
                    if (auxMuestra != muestra.ToString())
                    {
                        // The control-sample table is searched first; any control match fails,
                        // whatever its type.
                        var muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = Muestra });
                        if (muestraControlExist != null)
                        {
                            // With a subtype the QAQC message shows both the type and subtype
                            // descriptions; the next block handles the case without one, so
                            // exactly one alert is shown.
                            if (muestraControlExist.iIdSubTipoMuestraControl != null)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                                var subtipoMuestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = muestraControlExist.iIdSubTipoMuestraControl.Value });
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                    string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, Muestra, tipoMuestra.vDescripcion, subtipoMuestra.vDescripcion),
                                    Idiomas.MsgOk);
                            }
                            if (muestraControlExist.iIdSubTipoMuestraControl == null)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl });
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                            }
                            // Reached after either alert, so an existing control sample always
                            // fails.
                            return false;
                        }
                        // Only when no control sample matches is the regular sample table
                        // searched; an Ore sample passes, as online.
                        var muestraExist = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = Muestra });
                        if (muestraExist != null)
                        {
                            if (muestraExist.iIdTipoMuestra != (int)EnumTiposMuestra.Ore)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraExist.iIdTipoMuestra });
                                // All dispatch intervals are loaded and then narrowed to the
                                // sample's dispatch; without an iIdDespacho the interval text
                                // stays empty.
                                var tramosMuestra = (await _sqliteServiceDespachoTramoEnt.GetAll());
                                string getTramosMuestra = string.Empty;
                                if (muestraExist.iIdDespacho.HasValue)
                                {
                                    tramosMuestra = tramosMuestra.Where(x => x.iIdDespacho == muestraExist.iIdDespacho.Value).ToList();
                                    // getTramos receives the sample as a long and the narrowed
                                    // interval list, and its text fills the last slot of the
                                    // message.
                                    getTramosMuestra = getTramos(Convert.ToInt64(Muestra), tramosMuestra.ToList());

                                }
                                // If the type lookup finds nothing no alert is shown, but the
                                // method still returns false below.
                                if (tipoMuestra != null)
                                {
                                    // Removing " - {4}" leaves four slots, so the single interval
                                    // text in {3} takes the place of the separate from and to
                                    // depths used online.
                                    var msg = Idiomas.MsgMuestraYaExisteTramo.Replace(" - {4}", string.Empty);
                                    switch (muestraExist.iIdTipoMuestra)
                                    {
                                        case (int)EnumTiposMuestra.Sondaje:
                                            // The channel is found by iIdCanal among all channels;
                                            // a Sondaje duplicate shows its channel name.
                                            var canal = (await new SqliteServiceCanalEnt().GetAll()).Where(x => x.iIdCanal == muestraExist.iIdCanal).FirstOrDefault();
                                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(msg, Muestra, tipoMuestra.vDescripcion, canal.vCanal, getTramosMuestra), Idiomas.MsgOk);
                                            break;
                                        case (int)EnumTiposMuestra.ManualQAQC:
                                            // A ManualQAQC duplicate shows the hole name found by
                                            // iIdSondaje among all holes.
                                            var iid = (await new SqliteServiceSondajeEnt().GetAll()).Where(x => x.iIdSondaje == muestraExist.iIdSondaje).FirstOrDefault();
                                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(msg, Muestra, tipoMuestra.vDescripcion, iid.vSondaje, getTramosMuestra), Idiomas.MsgOk);
                                            break;
                                        // Other non-Ore types use the shorter message with only
                                        // the sample and its type name.
                                        default:
                                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, Muestra, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                                            break;
                                    }
                                }
                                return false;

                            }
                        }
                    }

                    // From here the offline branch repeats the numeric and equality checks on the
                    // original.
                    if (!int.TryParse(Original.Trim(), out muestraOriginal))
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraOriginal), Idiomas.MsgOk);
                        return false;
                    }

                    //validar que la muestra no sea igual a la muestra original
                    if (muestraReview == muestraOriginal)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaMuestraIgualOriginal, Idiomas.MsgOk);
                        return false;
                    }
                    //validar que muestra Original no exista como tal
                    var muestraControlOriginalExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = Original });
                    if (muestraControlOriginalExist != null)
                    {
                        // Same subtype or no-subtype message choice as for the sample itself,
                        // shown for the original.
                        if (muestraControlOriginalExist.iIdSubTipoMuestraControl != null)
                        {
                            var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlOriginalExist.iIdTipoMuestraControl });
                            var subtipoMuestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = muestraControlOriginalExist.iIdSubTipoMuestraControl.Value });
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion,
                                string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, Original, tipoMuestra.vDescripcion, subtipoMuestra.vDescripcion),
                                Idiomas.MsgOk);
                        }
                        if (muestraControlOriginalExist.iIdSubTipoMuestraControl == null)
                        {
                            var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlOriginalExist.iIdTipoMuestraControl });
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, Original, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                        }
                        return false;
                    }

                    //validar que Original Exista
                    var muestraOriginalExist = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraOriginal.ToString() });
                    if (muestraOriginalExist == null)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraOriginal), Idiomas.MsgOk);
                        return false;
                    }
                    // The control table is searched again with the normalized number; this key
                    // differs from the earlier lookup only when Original had spaces or leading
                    // zeros, such as "045" versus "45".
                    var muestraOriginalControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = muestraOriginal.ToString() });
                    if (muestraOriginalControlExist != null)
                    {
                        var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraOriginalControlExist.iIdTipoMuestraControl });
                        // This alert always uses the message without a subtype, even when the
                        // control has one.
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, muestraOriginal, tipoMuestra.vDescripcion), Idiomas.MsgOk);

                        return false;
                    }

                    // Same final sample-type check as in the online branch.
                    if (SelectedTipoMuestra == null)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                        return false;
                    }
                }

                // Reached only when every check in the chosen branch has passed.
                return true;
            }
            catch (Exception)
            {
                // The exception is discarded; callers see the same false as for a failed check.
                return false;
            }
        }

    }
}
