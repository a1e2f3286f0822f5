/*
 * Checks the standard control sample and its preceding sample before they are sent, and returns
 * true only when every check passes. When Variables.OnLine is set it queries the server through
 * processDataServer.GetValidateMuestra; otherwise it queries the local SQLite tables for control
 * samples, samples, sample types, dispatch segments, channels and drill holes. Each failed check
 * shows one alert on page and returns false at once, so later checks run only after earlier ones
 * pass. Both branches check the sample number first, then the preceding sample, then the two
 * selections, in that order.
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
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    public partial class EnvioSondajesAssayViewModel : BaseViewModel
    {
        /// <summary>
        /// Both numeric fields are parsed here, so text that is not an Int32 (for example "12a", or
        /// "3000000000", which overflows) is refused before any lookup runs.
        /// </summary>
        private async Task<bool> ValidateMuestraControlEstandar()
        {
            try
            {
                // These start at 0 and are overwritten by int.TryParse; only
                // muestraPrecedenteValidate is read later, as the normalized preceding number.
                var muestraIntValidate = 0;
                var muestraPrecedenteValidate = 0;

                // Parsing here guarantees that long.Parse(Muestra) in the local branch cannot fail
                // on format.
                if (!int.TryParse(Muestra, out muestraIntValidate))
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraEstandar), Idiomas.MsgOk); //Cambiar a campo númerico
                    return false;
                }
                // The online branch asks the server; the else branch repeats the same order of
                // checks against local SQLite tables.
                if (Variables.OnLine)
                {
                    //validacion muestra existente en nube
                    if (auxMuestra != muestra.ToString())
                    {

                        // Only the first returned row is inspected; a match of type 5 is let
                        // through, and any other type refuses the sample.
                        var listMuestra = await processDataServer.GetValidateMuestra(Variables.CurrentSede, Muestra, "es-PE");
                        if (listMuestra.Count > 0)
                        {
                            if (listMuestra[0].IIdTipoMuestra != 5)
                            {
                                var mensajeerror = Idiomas.MsgMuestraYaExisteTramo;
                                // Types 2 and 3 fill the segment template with the channel or
                                // drill hole name plus FDesde and FHasta; any other type uses the
                                // shorter message with just the sample and its type.
                                switch (listMuestra[0].IIdTipoMuestra)
                                {
                                    case 2:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(mensajeerror, listMuestra[0].VMuestra, listMuestra[0].VTipoMuestra, listMuestra[0].VCanal, listMuestra[0].FDesde, listMuestra[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    case 3:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(mensajeerror, listMuestra[0].VMuestra, listMuestra[0].VTipoMuestra, listMuestra[0].VSondaje, listMuestra[0].FDesde, listMuestra[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    default:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, listMuestra[0].VMuestra, listMuestra[0].VTipoMuestra), Idiomas.MsgOk); //Ya exite la muestra
                                        break;
                                }
                                return false;
                            }
                        }
                    }
                    //validacion muestra precedente
                    if (!int.TryParse(MuestraPrecedente, out muestraPrecedenteValidate))
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                        return false;
                    }

                    //validacion muestra existente en nube
                    var listMuestraPrecedente = await processDataServer.GetValidateMuestra(Variables.CurrentSede, MuestraPrecedente, "es-PE");
                    if (listMuestraPrecedente.Count > 0)
                    {
                        // A match is refused only when both hold: its type is not 5 and VTabla is
                        // not "Muestra". For example, a type 2 row from another table is rejected,
                        // but a type 2 row whose VTabla is "Muestra" passes on to the existence
                        // check.
                        if (listMuestraPrecedente[0].IIdTipoMuestra != 5)
                        {
                            // On the server, a preceding sample is refused only when its match
                            // comes from another table than "Muestra" and its type is not 5.
                            if (listMuestraPrecedente[0].VTabla != "Muestra")
                            {
                                var mensajerroprecedente = Idiomas.MsgMuestraYaExisteTramo;
                                switch (listMuestraPrecedente[0].IIdTipoMuestra)
                                {
                                    case 2:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(mensajerroprecedente, listMuestraPrecedente[0].VMuestra, listMuestraPrecedente[0].VTipoMuestra, listMuestraPrecedente[0].VCanal, listMuestraPrecedente[0].FDesde, listMuestraPrecedente[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    case 3:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(mensajerroprecedente, listMuestraPrecedente[0].VMuestra, listMuestraPrecedente[0].VTipoMuestra, listMuestraPrecedente[0].VSondaje, listMuestraPrecedente[0].FDesde, listMuestraPrecedente[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    default:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, listMuestraPrecedente[0].VMuestra, listMuestraPrecedente[0].VTipoMuestra), Idiomas.MsgOk); //Ya exite la muestra
                                        break;
                                }
                                return false;
                            }
                        }
                    }
                    //validar la muestra Precedente exista
                    var listMuestraPreconsulta = await processDataServer.GetValidateMuestra(Variables.CurrentSede, muestraPrecedenteValidate.ToString(), "es-PE");
                    // A null result skips this check and lets validation continue.
                    if (listMuestraPreconsulta != null)
                        if (listMuestraPreconsulta.Count == 0)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                            return false;
                        }
                    // The selection checks come last, so the user is told about sample problems
                    // before missing choices.
                    if (SelectedTipoMuestra == null)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                        return false;
                    }
                    if (SelectedTiposQAQC == null)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoQAQC, Idiomas.MsgOk);
                        return false;
                    }
                    return true;
                }
                else
                {
                    //validacion muestra existente en local
                    if (auxMuestra != muestra.ToString())
                    {
                        // Locally, a sample number that is already registered as a control sample
                        // is refused before the ordinary sample table is consulted.
                        var _muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = Muestra });
                        if (_muestraControlExist != null)
                        {
                            // The two ifs are complementary, so exactly one alert is shown: with a
                            // subtype the message names both type and subtype descriptions,
                            // without one only the type.
                            if (_muestraControlExist.iIdSubTipoMuestraControl.HasValue)
                            {
                                var getMuestraTipo = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = _muestraControlExist.iIdTipoMuestraControl });
                                var getMuestraSTipo = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt
                                {
                                    iIdSubTipoMuestra = _muestraControlExist.iIdSubTipoMuestraControl.Value
                                });
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, Muestra, getMuestraTipo.vDescripcion, getMuestraSTipo.vDescripcion), Idiomas.MsgOk);
                            }
                            if (!_muestraControlExist.iIdSubTipoMuestraControl.HasValue)
                            {
                                var getMuestraTipo = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = _muestraControlExist.iIdTipoMuestraControl });
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, getMuestraTipo.vDescripcion), Idiomas.MsgOk);
                            }
                            return false;
                        }

                        // A local sample of type 5 is allowed; any other type is refused, and the
                        // alert names the sample's type.
                        var _muestraExist = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = Muestra });
                        if (_muestraExist != null)
                        {
                            if (_muestraExist.iIdTipoMuestra != 5)
                            {
                                TipoMuestraEnt _tipoMuestraExist = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = _muestraExist.iIdTipoMuestra });

                                // All dispatch segments are loaded, then narrowed to the sample's
                                // dispatch. When iIdDespacho is null, getTramosMuestra stays empty
                                // and the message gets an empty segment text.
                                var _getDespachotramoExist = await _sqliteServiceDespachoTramoEnt.GetAll();
                                string getTramosMuestra = string.Empty;
                                if (_muestraExist.iIdDespacho != null)
                                {
                                    _getDespachotramoExist = _getDespachotramoExist.Where(x => x.iIdDespacho == _muestraExist.iIdDespacho.Value).ToList();
                                    // Muestra was already parsed as int at the start, so this
                                    // parse cannot fail on format.
                                    getTramosMuestra = getTramos(long.Parse(Muestra), _getDespachotramoExist.ToList());
                                }


                                // When no type description is found, no alert is shown, but the
                                // sample is still refused at the return below.
                                if (_tipoMuestraExist != null)
                                {
                                    // Removes " - {4}" from the segment template so that the four
                                    // arguments below fill it, with the segment text from
                                    // getTramos going into {3}.
                                    string msg = Idiomas.MsgMuestraYaExisteTramo.Replace(" - {4}", string.Empty);
                                    switch (_muestraExist.iIdTipoMuestra)
                                    {
                                        case 2:
                                            // Type 2 names the channel and type 3 names the drill
                                            // hole, each found by scanning the full local table
                                            // for the sample's id.
                                            CanalEnt _canalEnt = (await new SqliteServiceCanalEnt().GetAll()).Where(x => x.iIdCanal == _muestraExist.iIdCanal).FirstOrDefault();
                                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(msg, Muestra, _tipoMuestraExist.vDescripcion, _canalEnt.vCanal, getTramosMuestra), Idiomas.MsgOk);
                                            break;
                                        case 3:
                                            SondajeEnt _sondajeEntidad = (await new SqliteServiceSondajeEnt().GetAll()).Where(x => x.iIdSondaje == _muestraExist.iIdSondaje).FirstOrDefault();
                                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(msg, Muestra, _tipoMuestraExist.vDescripcion, _sondajeEntidad.vSondaje, getTramosMuestra), Idiomas.MsgOk);
                                            break;
                                        default:
                                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, Muestra, _tipoMuestraExist.vDescripcion), Idiomas.MsgOk); //Ya exite la muestra
                                            break;
                                    }
                                }
                                return false;
                            }
                        }
                    }
                    //validacion muestra precedente
                    if (!int.TryParse(MuestraPrecedente, out muestraPrecedenteValidate))
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                        return false;
                    }

                    // A preceding number that is already a control sample is refused with the same
                    // type or subtype messages used for the sample.
                    var _muestraControlPrecedenteExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt { vMuestraControl = MuestraPrecedente });
                    if (_muestraControlPrecedenteExist != null)
                    {
                        if (_muestraControlPrecedenteExist.iIdSubTipoMuestraControl.HasValue)
                        {
                            var getMuestraTipo = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = _muestraControlPrecedenteExist.iIdTipoMuestraControl });
                            var getMuestraSTipo = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt
                            {
                                iIdSubTipoMuestra = _muestraControlPrecedenteExist.iIdSubTipoMuestraControl.Value
                            });
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, MuestraPrecedente, getMuestraTipo.vDescripcion, getMuestraSTipo.vDescripcion), Idiomas.MsgOk);
                        }
                        if (!_muestraControlPrecedenteExist.iIdSubTipoMuestraControl.HasValue)
                        {
                            var getMuestraTipo = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt { iIdTipoMuestra = _muestraControlPrecedenteExist.iIdTipoMuestraControl });
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, MuestraPrecedente, getMuestraTipo.vDescripcion), Idiomas.MsgOk);
                        }
                        return false;
                    }

                    // The preceding sample must exist in the local sample table, looked up by the
                    // normalized number as in the online branch. Any type is accepted here, unlike
                    // the check on the sample itself.
                    var _validateMuestraPrecedente = await _sqliteServiceMuestraEnt.Get(new MuestraEnt { vMuestra = muestraPrecedenteValidate.ToString() });
                    if (_validateMuestraPrecedente == null)
                    {

                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                        return false;
                    }
                    if (SelectedTipoMuestra == null)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                        return false;
                    }
                    if (SelectedTiposQAQC == null)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoQAQC, Idiomas.MsgOk);
                        return false;
                    }
                    return true;
                }

            }
            catch (Exception ex)
            {
                // Any exception thrown by a lookup or an alert ends validation with false and
                // shows no message.
                return false;
            }
        }

        /// <summary>
        /// Expression-bodied labels, so each read returns the current Idiomas text; the ones with "
        /// (*)" mark the sample, preceding sample and QAQC type, among others.
        /// </summary>
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}: ";
        public string TitTipoDeMuestra => Idiomas.TitTipoDeMuestra;
        public string TitSelTipoDeMuestra => Idiomas.TitSelTipoDeMuestra;
        public string TitNroMuestra => $"{Idiomas.TitNroMuestra} (*)";
        public string TitLector => Idiomas.TitLector;
        public string TitMuestraPrecedente => $"{Idiomas.TitMuestraPrecedente} (*)";
        public string TitTipoQAQC => $"{Idiomas.TitTipoQAQC} (*)";
        public string TitSelTipoQAQC => Idiomas.TitSelTipoQAQC;
        public string TitComentario => Idiomas.TitComentario;
        public string TitOriginal => $"{Idiomas.TitOriginal} (*)";
        public string TitDesde => $"{Idiomas.TitDesde} (*)";
        public string TitHasta => $"{Idiomas.TitHasta} (*)";
        public string TitLongitud => Idiomas.TitLongitud;
        public string TitVetaArea => Idiomas.TitVetaArea;
        public string TitSelVetaArea => Idiomas.TitSelVetaArea;
        public string TitObservacion => Idiomas.TitObservacion;
        /// <summary>
        /// Both are constant false, so anything bound to them stays hidden and disabled.
        /// </summary>
        public bool IsVisibleVersion => false;
        public bool IsEnabledVersion => false;
    }
}
