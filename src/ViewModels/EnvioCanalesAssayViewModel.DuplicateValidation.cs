/*
 * Checks a control sample number and its original sample number before a sample is accepted, and
 * shows a localized alert for the first check that fails. ValidateMuestraControlDuplicate takes
 * one of two paths depending on Variables.OnLine. Online, it asks
 * processDataServer.GetValidateMuestra; offline, it reads the local SQLite tables for control
 * samples, samples, sample types, subtypes and dispatch segments. Both paths use the same order of
 * checks: the control number, then the original number, then the selected sample type. It relies
 * on the class's Muestra, Original, muestra, auxMuestra, SelectedTipoMuestra and page members, and
 * it sets IsBusyPopUp to false before each alert.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace DrameVia.ViewModels
{
    public partial class EnvioCanalesAssayViewModel : BaseViewModel
    {
        /// <summary>
        /// Returns true only when every check passes. Each rejection shows one alert and returns
        /// false at once, so later checks do not run. Any exception is caught and returns false
        /// with no alert, and IsBusyPopUp is left as it was.
        /// </summary>
        async Task<bool> ValidateMuestraControlDuplicate()
        {
            try
            {
                var muestraReview = 0;
                var muestraOriginal = 0;

                // The control number must be a whole number within int range. For example, " 123 "
                // passes after Trim, while "12a" or "9999999999" fail. A null Muestra throws at
                // Trim and ends in the catch block.
                if (!(int.TryParse(Muestra.Trim(), out muestraReview)))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestra), Idiomas.MsgOk);
                    return false;
                }

                if (Variables.OnLine)
                {
                    // The duplicate lookup for the control number runs only when auxMuestra
                    // differs from the string form of muestra. When they are equal, this lookup is
                    // skipped.
                    if (auxMuestra != muestra.ToString())
                    {
                        // Only the first returned row is inspected. A row whose IIdTipoMuestra is
                        // 5 does not block the number.
                        var getValidateMuestraControl = await processDataServer.GetValidateMuestra(Variables.CurrentSede, Muestra, "es-PE");

                        if (getValidateMuestraControl.Count > 0)
                        {
                            string dataValidacion;

                            if (getValidateMuestraControl[0].IIdTipoMuestra!=5)
                            {
                                dataValidacion = Idiomas.MsgMuestraYaExisteTramo;
                                IsBusyPopUp = false;

                                // Chooses the alert text from the type of the existing row. Type 2
                                // shows the VCanal interval and type 3 shows the VSondaje
                                // interval, both with FDesde and FHasta. Any other type shows only
                                // the sample and its type name.
                                switch (getValidateMuestraControl[0].IIdTipoMuestra)
                                {
                                    case 2:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(dataValidacion, getValidateMuestraControl[0].VMuestra, getValidateMuestraControl[0].VTipoMuestra, getValidateMuestraControl[0].VCanal, getValidateMuestraControl[0].FDesde, getValidateMuestraControl[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    case 3:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(dataValidacion, getValidateMuestraControl[0].VMuestra, getValidateMuestraControl[0].VTipoMuestra, getValidateMuestraControl[0].VSondaje, getValidateMuestraControl[0].FDesde, getValidateMuestraControl[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    default:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, getValidateMuestraControl[0].VMuestra, getValidateMuestraControl[0].VTipoMuestra), Idiomas.MsgOk);
                                        break;
                                }
                                return false;
                            }
                        }
                    }


                    // The original number is parsed only after the control number has passed its
                    // lookup. This keeps the order of alerts the same in both paths.
                    if (!(int.TryParse(Original.Trim(), out muestraOriginal)))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraOriginal), Idiomas.MsgOk);
                        return false;
                    }

                    // The comparison uses the parsed integers, not the raw text, so "0042" and
                    // "42" count as the same number.
                    if (muestraReview == muestraOriginal)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaMuestraIgualOriginal, Idiomas.MsgOk);
                        return false;
                    }


                    // The original is blocked only when the first row has a type other than 5 and
                    // its VTabla is not "Muestra". A row from the "Muestra" table is allowed here,
                    // because the original is expected to be an existing sample.
                    var muestraOriginalExist = await processDataServer.GetValidateMuestra(Variables.CurrentSede, Original, "es-PE");
                    if (muestraOriginalExist.Count > 0)
                    {
                        string dataValidacion;

                        if (muestraOriginalExist[0].IIdTipoMuestra!=5 && muestraOriginalExist[0].VTabla != "Muestra")
                        {
                            dataValidacion = Idiomas.MsgMuestraYaExisteTramo;
                            IsBusyPopUp = false;

                            switch (muestraOriginalExist[0].IIdTipoMuestra)
                            {
                                case 2:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(dataValidacion, muestraOriginalExist[0].VMuestra, muestraOriginalExist[0].VTipoMuestra, muestraOriginalExist[0].VCanal, muestraOriginalExist[0].FDesde, muestraOriginalExist[0].FHasta), Idiomas.MsgOk);
                                    break;
                                case 3:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(dataValidacion, muestraOriginalExist[0].VMuestra, muestraOriginalExist[0].VTipoMuestra, muestraOriginalExist[0].VSondaje, muestraOriginalExist[0].FDesde, muestraOriginalExist[0].FHasta), Idiomas.MsgOk);
                                    break;
                                default:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, muestraOriginalExist[0].VMuestra, muestraOriginalExist[0].VTipoMuestra), Idiomas.MsgOk);
                                    break;
                            }
                            return false;
                        }
                    }


                    // This second lookup uses the normalized integer text rather than the raw
                    // Original. For example, "007" is queried as "7".
                    var originalExist = await processDataServer.GetValidateMuestra(Variables.CurrentSede, muestraOriginal.ToString(), "es-PE");
                    // A null result skips the existence check. Only an empty list triggers the
                    // "record does not exist" alert.
                    if (originalExist != null)
                    {
                        if (originalExist.Count == 0)
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraOriginal), Idiomas.MsgOk);
                            return false;
                        }
                    }
                    // The sample type selection is checked last, after all the number checks.
                    if (SelectedTipoMuestra == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                        return false;
                    }

                }
                else
                {
                    // In the offline path, the lookups run in this order: the control-sample table
                    // first, then the sample table. The same auxMuestra condition applies as in
                    // the online path.
                    if (auxMuestra != muestra.ToString())
                    {

                        // An existing control sample always blocks the number. The alert includes
                        // the subtype description when iIdSubTipoMuestraControl is set, and only
                        // the type description when it is not.
                        MuestraControlEnt _muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = Muestra });
                        if (_muestraControlExist != null)
                        {
                            if (_muestraControlExist.iIdSubTipoMuestraControl != null)
                            {
                                var tipomuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = _muestraControlExist.iIdTipoMuestraControl });
                                var subtipomuestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = _muestraControlExist.iIdSubTipoMuestraControl });

                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, Muestra, tipomuestra.vDescripcion, subtipomuestra.vDescripcion), Idiomas.MsgOk);
                            }

                            if (_muestraControlExist.iIdSubTipoMuestraControl == null)
                            {
                                var tipomuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = _muestraControlExist.iIdTipoMuestraControl });
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, tipomuestra.vDescripcion), Idiomas.MsgOk);
                            }
                            return false;
                        }

                        // The number is also looked up among regular samples. As in the online
                        // path, type 5 does not block it.
                        MuestraEnt muestraEnt = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = Muestra });
                        if (muestraEnt != null)
                        {
                            if (muestraEnt.iIdTipoMuestra != 5)
                            {
                                var tipomuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraEnt.iIdTipoMuestra });
                                var tramosXdespacho = await _sqliteServiceDespachoTramoEnt.GetAll();
                                var strTramos = string.Empty;
                                // When the sample belongs to a dispatch, all dispatch segments are
                                // loaded and filtered to that iIdDespacho. getTramos then builds a
                                // text from the filtered segments using the numeric sample value.
                                // The text is added in parentheses after the type name only when
                                // it is not empty.
                                if (muestraEnt.iIdDespacho != null)
                                {
                                    tramosXdespacho = tramosXdespacho.Where(x => x.iIdDespacho == muestraEnt.iIdDespacho.Value).ToList();
                                    strTramos = getTramos(long.Parse(Muestra), tramosXdespacho.ToList());
                                }

                                // If the type row is missing, no alert is shown, but the method
                                // still returns false.
                                if (tipomuestra != null)
                                {
                                    IsBusyPopUp = false;
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, tipomuestra.vDescripcion + (string.IsNullOrEmpty(strTramos) ? "" : "(" + strTramos + ")")), Idiomas.MsgOk);
                                }
                                return false;
                            }
                        }
                    }

                    // Repeats the online numeric and equality checks for the original, so both
                    // paths reject the same inputs here.
                    if (!(int.TryParse(Original.Trim(), out muestraOriginal)))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraOriginal), Idiomas.MsgOk);
                        return false;
                    }

                    if (muestraReview == muestraOriginal)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidaMuestraIgualOriginal, Idiomas.MsgOk);
                        return false;
                    }


                    // The original must not already be a control sample. This first check uses the
                    // raw Original text. The check at 218 repeats it with the normalized integer
                    // text, so "007" is checked both as "007" and as "7".
                    MuestraControlEnt muestraControlOriginalExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = Original });
                    if (muestraControlOriginalExist != null)
                    {
                        if (muestraControlOriginalExist.iIdSubTipoMuestraControl != null)
                        {
                            var tipomuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlOriginalExist.iIdTipoMuestraControl });
                            var subtipomuestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = muestraControlOriginalExist.iIdSubTipoMuestraControl });

                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, Original, tipomuestra.vDescripcion, subtipomuestra.vDescripcion), Idiomas.MsgOk);
                        }

                        if (muestraControlOriginalExist.iIdSubTipoMuestraControl == null)
                        {
                            var tipomuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraControlOriginalExist.iIdTipoMuestraControl });
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, Original, tipomuestra.vDescripcion), Idiomas.MsgOk);
                        }
                        return false;
                    }

                    // The original must exist as a regular sample, looked up by its normalized
                    // integer text.
                    if (await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraOriginal.ToString() }) == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraOriginal), Idiomas.MsgOk);
                        return false;
                    }

                    // This check only shows the type description, even if a subtype is set.
                    var muestraOrigControl = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = muestraOriginal.ToString() });
                    if (muestraOrigControl != null)
                    {
                        var tipomuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = muestraOrigControl.iIdTipoMuestraControl });
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, muestraOriginal, tipomuestra.vDescripcion), Idiomas.MsgOk);
                        return false;
                    }

                    if (SelectedTipoMuestra == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                        return false;
                    }

                }

                // Reached only when no check has returned false.
                return true;
            }
            catch (Exception)
            {
                // Catches every exception, including failures from the server call or SQLite. In
                // that case the caller receives false with no explanation shown.
                return false;
            }

        }

    }
}
