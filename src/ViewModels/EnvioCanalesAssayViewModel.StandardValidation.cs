/*
 * Validates a standard-control sample number and its preceding sample before a channel assay save,
 * and fills the lookup lists the form binds to. The save, delete and finish commands are created
 * once on first access and reused. Validation checks the server when Variables.OnLine is set and
 * local SQLite otherwise, and both paths apply the same rules in the same order. Every rejection
 * first sets IsBusyPopUp to false, then shows an alert on page and returns false. The Fill methods
 * load SQLite rows into the collections and fields the validation and the view read, such as
 * SelectedTipoMuestra and the QAQC types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing;

using ZXing.QrCode.Internal;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Xamarin.Forms.Xaml;
using Telerik.XamarinForms.DataControls;
using Telerik.XamarinForms.Input;

namespace DrameVia.ViewModels
{
    public partial class EnvioCanalesAssayViewModel : BaseViewModel
    {
        #region Primitive properties
        #region Bound properties
        #endregion

        #region Unbound properties
        #endregion
        #endregion

        #region Complex properties

        #region Bound properties


        /// <summary>
        /// The validation parses this text as an int and compares it with auxMuestra to decide
        /// whether the duplicate checks run.
        /// </summary>
        public string Muestra
        {
            get { return muestra; }
            set
            {
                SetProperty(ref muestra, value);
            }
        }
        public string Desde
        {
            get { return desde; }
            set
            {
                SetProperty(ref desde, value);
            }
        }
        #endregion
        #endregion

        #region Commands Properties

        #region Saves Sql

        /// <summary>
        /// The command is built on first read and kept in _saveCommand, so every binding gets the
        /// same instance.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new Command(async () => await SaveCommandExecute());
                }
                return _saveCommand;
            }
        }
        /// <summary>
        /// Same lazy pattern as SaveCommand, cached in _deleteCommand.
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    _deleteCommand = new Command(async () => await DeleteCommandExecute());
                }
                return _deleteCommand;
            }
        }
        /// <summary>
        /// Pushes the canal search page onto the navigation stack of page, so page must be set
        /// before this command runs.
        /// </summary>
        public ICommand FinishCommand
        {
            get
            {
                if (_finishCommand == null)
                {
                    _finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchCanalesPage()));
                }
                return _finishCommand;
            }
        }
        #endregion

        #endregion

        #region Data

        //Data   Read     Sql
        private async Task<bool> ValidateMuestraControlEstandar()
        {
            // Any exception in the checks below, including a server call or offline lookup that
            // fails, clears the busy popup, shows the error message and ends in false, so the
            // save does not go ahead.
            try
            {
                // The parse only checks that Muestra is a whole number in int range: "12A", an
                // empty string or "99999999999" all fail here.
                int value;
                // The parsed preceding number is reused later through ToString(), so the lookup
                // uses the normalized number rather than the typed text.
                int valueMuestraPrecedente = 0;
                if (!int.TryParse(Muestra, out value))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraEstandar), Idiomas.MsgOk);
                    return false;
                }
                // Both branches check the same things in the same order: Muestra duplicates,
                // preceding sample numeric, preceding sample not a conflicting type, preceding
                // sample exists, then both selections.
                if (Variables.OnLine)
                {
                    List<ValidaMuestraEnt> _muestraControlExist;
                    // The duplicate check is skipped when the number equals auxMuestra, so saving
                    // again with an unchanged number is not rejected as its own duplicate. muestra
                    // is non-null here because the parse above succeeded.
                    if (auxMuestra != muestra.ToString())
                    {
                        _muestraControlExist = await processDataServer.GetValidateMuestra(Variables.CurrentSede, Muestra, "es-PE");

                        // Only the first returned row is examined. A row with IIdTipoMuestra 5
                        // does not count as a conflict.
                        if (_muestraControlExist.Count > 0)
                        {
                            if (_muestraControlExist[0].IIdTipoMuestra != 5)
                            {
                                string messageExist = Idiomas.MsgMuestraYaExisteTramo;

                                IsBusyPopUp = false;
                                // Types 2 and 3 use the tramo message, filled with the canal or
                                // the sondaje plus the FDesde to FHasta range. Any other type gets
                                // the shorter message with the sample and its type only.
                                switch (_muestraControlExist[0].IIdTipoMuestra)
                                {
                                    case 2:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(messageExist, _muestraControlExist[0].VMuestra, _muestraControlExist[0].VTipoMuestra, _muestraControlExist[0].VCanal, _muestraControlExist[0].FDesde, _muestraControlExist[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    case 3:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(messageExist, _muestraControlExist[0].VMuestra, _muestraControlExist[0].VTipoMuestra, _muestraControlExist[0].VSondaje, _muestraControlExist[0].FDesde, _muestraControlExist[0].FHasta), Idiomas.MsgOk);
                                        break;
                                    default:
                                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, _muestraControlExist[0].VMuestra, _muestraControlExist[0].VTipoMuestra), Idiomas.MsgOk);
                                        break;
                                }

                                return false;
                            }
                        }
                    }

                    // The preceding sample must also be numeric. This is checked only after the
                    // Muestra duplicate check has passed.
                    if (!int.TryParse(MuestraPrecedente, out valueMuestraPrecedente))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                        return false;
                    }

                    // The raw preceding text is looked up. A match rejects only when the type is
                    // not 5 and VTabla is not "Muestra", so an existing ordinary sample row
                    // passes.
                    _muestraControlExist = await processDataServer.GetValidateMuestra(Variables.CurrentSede, MuestraPrecedente, "es-PE");

                    if (_muestraControlExist.Count > 0)
                    {
                        if (_muestraControlExist[0].IIdTipoMuestra != 5 && _muestraControlExist[0].VTabla != "Muestra")
                        {
                            string messageExist = Idiomas.MsgMuestraYaExisteTramo;

                            IsBusyPopUp = false;
                            switch (_muestraControlExist[0].IIdTipoMuestra)
                            {
                                case 2:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(messageExist, _muestraControlExist[0].VMuestra, _muestraControlExist[0].VTipoMuestra, _muestraControlExist[0].VCanal, _muestraControlExist[0].FDesde, _muestraControlExist[0].FHasta), Idiomas.MsgOk);
                                    break;
                                case 3:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(messageExist, _muestraControlExist[0].VMuestra, _muestraControlExist[0].VTipoMuestra, _muestraControlExist[0].VSondaje, _muestraControlExist[0].FDesde, _muestraControlExist[0].FHasta), Idiomas.MsgOk);
                                    break;
                                default:
                                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExiste, _muestraControlExist[0].VMuestra, _muestraControlExist[0].VTipoMuestra), Idiomas.MsgOk);
                                    break;
                            }

                            return false;
                        }
                    }

                    // The second lookup uses the normalized number, for example "0042" becomes
                    // "42". An empty list means the preceding sample does not exist and blocks the
                    // save, while a null result skips this check.
                    var _muestraPrecedenteExist = await processDataServer.GetValidateMuestra(Variables.CurrentSede, valueMuestraPrecedente.ToString(), "es-PE");
                    if (_muestraPrecedenteExist != null && _muestraPrecedenteExist.Count == 0)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                        return false;
                    }


                    // The selections are checked last, so errors about the sample numbers are
                    // shown first.
                    if (SelectedTipoMuestra == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                        return false;
                    }
                    if (SelectedTiposQAQC == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoQAQC, Idiomas.MsgOk); return false;
                    }
                    return true;
                }
                else
                {
                    // The offline path uses the same auxMuestra gate as the online one.
                    if (auxMuestra != muestra.ToString())
                    {
                        // Any match in the local control-sample table rejects Muestra. The alert
                        // text depends on whether that record has a subtype.
                        var _muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt() { vMuestraControl = Muestra });

                        if (_muestraControlExist != null)
                        {

                            // The two ifs below test opposite conditions, so exactly one alert is
                            // shown before the return.
                            if (_muestraControlExist.iIdSubTipoMuestraControl.HasValue)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt() { iIdTipoMuestra = _muestraControlExist.iIdTipoMuestraControl });
                                var subTipoMuestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt() { iIdSubTipoMuestra = _muestraControlExist.iIdSubTipoMuestraControl.Value });
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, Muestra, tipoMuestra.vDescripcion, subTipoMuestra.vDescripcion), Idiomas.MsgOk);
                            }

                            if (!_muestraControlExist.iIdSubTipoMuestraControl.HasValue)
                            {
                                var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt() { iIdTipoMuestra = _muestraControlExist.iIdTipoMuestraControl });
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                            }
                            return false;
                        }

                        // A match in the local sample table rejects Muestra only when its type is
                        // not Sondaje.
                        var _muestraExist = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = Muestra });

                        if (_muestraExist != null && _muestraExist.iIdTipoMuestra != (long)EnumTipoMuestra.Sondaje)
                        {
                            var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt() { iIdTipoMuestra = _muestraExist.iIdTipoMuestra });

                            // When the existing sample has a despacho, all tramo rows are loaded
                            // and filtered in memory to that despacho. getTramos then builds text
                            // that is appended in parentheses to the alert. long.Parse cannot fail
                            // here because the int parse already passed.
                            var registros = await _sqliteServiceDespachoTramoEnt.GetAll();
                            var tramos = string.Empty;
                            if (_muestraExist.iIdDespacho != null)
                            {
                                registros = registros.Where(x => x.iIdDespacho == _muestraExist.iIdDespacho).ToList();
                                tramos = getTramos(long.Parse(Muestra), registros.ToList());
                            }

                            // The alert is shown only if the type row is found, but the method
                            // returns false either way.
                            if (tipoMuestra != null)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, tipoMuestra.vDescripcion + (string.IsNullOrEmpty(tramos) ? "" : "(" + tramos + ")")), Idiomas.MsgOk);
                            }
                            return false;
                        }
                    }
                    if (!int.TryParse(MuestraPrecedente, out valueMuestraPrecedente))
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                        return false;
                    }


                    // The preceding sample must not already exist locally as a control sample. The
                    // raw text is used for this lookup.
                    var muestraPrecedenteQAQCExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt() { vMuestraControl = MuestraPrecedente });

                    if (muestraPrecedenteQAQCExist != null)
                    {

                        if (muestraPrecedenteQAQCExist.iIdSubTipoMuestraControl.HasValue)
                        {
                            var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt() { iIdTipoMuestra = muestraPrecedenteQAQCExist.iIdTipoMuestraControl });
                            var subTipoMuestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt() { iIdSubTipoMuestra = muestraPrecedenteQAQCExist.iIdSubTipoMuestraControl.Value });
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, MuestraPrecedente, tipoMuestra.vDescripcion, subTipoMuestra.vDescripcion), Idiomas.MsgOk);
                        }

                        if (!muestraPrecedenteQAQCExist.iIdSubTipoMuestraControl.HasValue)
                        {
                            var tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt() { iIdTipoMuestra = muestraPrecedenteQAQCExist.iIdTipoMuestraControl });
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgMuestraYaExisteComo, MuestraPrecedente, tipoMuestra.vDescripcion), Idiomas.MsgOk);
                        }
                        return false;
                    }

                    // The preceding sample must exist in the local sample table under its
                    // normalized number. Unlike the Muestra check, any type is accepted here,
                    // including Sondaje.
                    var _muestraPrecedenteExist = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = valueMuestraPrecedente.ToString() });
                    if (_muestraPrecedenteExist == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraPrecedente), Idiomas.MsgOk);
                        return false;
                    }


                    if (SelectedTipoMuestra == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoDeMuestra, Idiomas.MsgOk);
                        return false;
                    }
                    if (SelectedTiposQAQC == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTipoQAQC, Idiomas.MsgOk); return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, ex.Message, Idiomas.MsgOk);
                return false;
            }
        }

        private async Task FillTiposRegistro()
        {
            var query_result = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            // Only prefix rows of the channel assay entity are offered as record types.
            query_result = query_result.Where(x => x.iIdSistemaEntidad == (int)SistemEntities.Muestra_Canal_Assay).ToList();

            // The filtered prefix rows replace the whole TiposRegistro collection.
            TiposRegistro = query_result.ToObservableCollection();
        }

        private async Task FillTipoMuestreo()
        {
            // The sampling type is found by its abbreviation. If no row matches, MetodosMuestreo
            // is left as it was; otherwise it gets the active methods of that type sorted by
            // description.
            var tipoMuestreo = await _SqliteServiceTipoMuestreoEnt.Get(new TipoMuestreoEnt { vAbreviatura = "R" });
            var query_result = await _sqliteServiceMetodoMuestreoEnt.GetAll();
            if (tipoMuestreo != null)
                MetodosMuestreo = query_result.Where(x => x.bActivo == true && x.iIdTipoMuestreo == tipoMuestreo.iIdTipoMuestreo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        private async Task FillDestinosAndVeta()
        {
            var query_result = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            // One query fills both lists, the prospects and the destinations, and each list keeps
            // only active rows sorted by description.
            Prospectos = query_result.Where(x => x.bActivo && x.iIdSistemaEntidad == (int)SistemEntities.Prospecto).OrderBy(e => e.vDescripcion).ToObservableCollection();
            Destinos = query_result.Where(x => x.bActivo && x.iIdSistemaEntidad == (int)SistemEntities.Destino).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }

        private async Task FillLitologiaComposicion()
        {
            var query_result = await _sqliteServiceLitologiaComposicionEnt.GetAll();
            // The projection swaps the two text fields. For abbreviation "Qz" and description
            // "Cuarzo", vDescripcion becomes "Qz - Cuarzo" and vAbreviatura becomes "Cuarzo", so
            // sorting on vAbreviatura sorts by the original description. The result is written to
            // the field directly, not through a property setter.
            _litologiasComposicion = query_result.Where(x => x.bActivo).Select(p => new LitologiaComposicionEnt() { iIdLitologia=p.iIdLitologia, iIdLitologiaComposicion=p.iIdLitologiaComposicion, vDescripcion= p.vAbreviatura + " - " + p.vDescripcion, vAbreviatura=p.vDescripcion}).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        private async Task FillLitologiaSubtipo()
        {
            var query_result = await _sqliteServiceLitologiaSubtipoEnt.GetAll();
            // Keeps only active subtypes, sorted by abbreviation, in the field directly.
            _litologiasSubTipo = query_result.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }
        private async Task FillLitologia()
        {
            var query_result = await _sqliteServiceLitologiaEnt.GetAll();
            // Keeps only active lithologies, sorted by description, and assigns them through the
            // Litologias property.
            Litologias = query_result.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();
        }
        private async Task FillAllTiposQAQC()
        {
            // Loads every subtype with no active filter and no sorting, and stores the result in
            // the field behind the QAQC choices.
            _tiposQAQC = (await _sqliteServiceSubTipoMuestraEnt.GetAll()).ToObservableCollection();
        }
        private async Task FillTiposMuestra()
        {
            // The list is built in three groups in display order. First come Fito types other than
            // Panel and Bls, then Fito Panel together with Bls of any entry type, then Geoquimica
            // Primaria. Rows that match no group are left out.
            var tiposMuestra = new List<TipoMuestraEnt>();
            var query_result = await _sqliteServiceTipoMuestraEnt.GetAll();
            var ordenFito = query_result.Where(x => x.iIdTipoMuestraIngreso == (long)EnumTipoMuestraIngreso.Fito
            && x.iIdTipoMuestra != (long)EnumTipoMuestra.Panel
            && x.iIdTipoMuestra != (long)EnumTipoMuestra.Bls).ToList();
            tiposMuestra.AddRange(ordenFito);
            var ordenMuestraControl = query_result.Where(x => (x.iIdTipoMuestraIngreso == (long)EnumTipoMuestraIngreso.Fito
            && x.iIdTipoMuestra == (long)EnumTipoMuestra.Panel)
            || x.iIdTipoMuestra == (long)EnumTipoMuestra.Bls).ToList();
            tiposMuestra.AddRange(ordenMuestraControl);
            var ordenGeo = query_result.Where(x => x.iIdTipoMuestraIngreso == (long)EnumTipoMuestraIngreso.Geoquimica
            && x.iIdTipoMuestra == (long)EnumTipoMuestra.Primaria).ToList();
            tiposMuestra.AddRange(ordenGeo);
            TiposMuestra = tiposMuestra.ToObservableCollection();
            // The default selection is the first Geoquimica Primaria type. If none exists,
            // SelectedTipoMuestra is null and TipoMuestraText is left unchanged, and the
            // validation then blocks the save until the user picks a type.
            SelectedTipoMuestra = tiposMuestra.Where(x => x.iIdTipoMuestraIngreso == (long)EnumTipoMuestraIngreso.Geoquimica && x.iIdTipoMuestra == (long)EnumTipoMuestra.Primaria).FirstOrDefault();
            if (SelectedTipoMuestra != null)
            {
                TipoMuestraText = SelectedTipoMuestra.vDescripcion;
            }
        }
        #endregion
        #region Constructors

        #endregion
    }
}
