/*
 * Loads the data for a screen that creates or edits one assay sample of a channel (canal), then
 * pre-fills its fields. OnAppearing picks a source from Variables.OnLine: either processDataServer
 * requests or the local Fill methods and SQLite services. Both paths fill the pick lists first and
 * then either copy an existing CurrentMuestra into the form or work out the next sample number and
 * start depth from the channel's last sample. Shared state is read from Variables (CurrentPage,
 * OnLine, CurrentSede). IsBusy stays true until the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Base;

namespace DrameVia.ViewModels
{
    /// <inheritdoc />
    public partial class EnvioCanalesAssayViewModel : BaseViewModel
    {
        /// <inheritdoc />
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // When Variables.CurrentPage already holds this view model's name, the method returns
            // before any loading and before IsBusy is touched. The form is rebuilt only after
            // CurrentPage has been set to some other value.
            if (Variables.CurrentPage == nameof(EnvioCanalesAssayViewModel))
                return;

            // Setting the marker before loading means a second call that arrives while the awaits
            // below are still running also returns at the guard.
            Variables.CurrentPage = nameof(EnvioCanalesAssayViewModel);

            // These flags are set on every load, so each visit starts with the channel section
            // shown and the duplicate and blank QAQC sections hidden.
            IsBusy = true;
            IsVisibleCanal = true;
            IsVisibleDuplicado = false;
            IsVisibleQaqcBlanco = false;
            IsVisibleNext = true;

            try
            {
                // The menu callback gets 1 when no sample is being edited (new entry) and 2 when
                // CurrentMuestra is set; with no handler attached nothing happens.
                if (CurrentMuestra == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                // CurrentCanal must be set here; a null channel throws, and the catch below shows
                // the error as an alert.
                VCanal = CurrentCanal.vCanal;

                #region Server

                if (Variables.OnLine)
                {
                    var prefijos = new List<SistemaPrefijoEnt>();

                    // Three prefix queries for the current site are merged into one list, which is
                    // then split by iIdSistemaEntidad into record types, prospects and
                    // destinations.
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)SistemEntities.Muestra_Canal_Assay, "es-PE"))
                        prefijos.Add(item);

                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)SistemEntities.Prospecto, "es-PE"))
                        prefijos.Add(item);

                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)SistemEntities.Destino, "es-PE"))
                        prefijos.Add(item);

                    TiposRegistro = prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemEntities.Muestra_Canal_Assay).ToList().ToObservableCollection();
                    await Task.Delay(500);

                    // aux and SelectedTiposRegistro both get the MuestraAssay prefix; if the site
                    // has no such prefix, both are null.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)SystemPrefixEnt.MuestraAssay).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)SystemPrefixEnt.MuestraAssay).FirstOrDefault();

                    var tiposMuestra = new List<TipoMuestraEnt>();
                    var lstTipoMuestra = await processDataServer.GetAllTipoMuestra(Variables.CurrentSede, "es-PE");

                    // The sample-type list is built in a fixed order: ingress 71 types other than
                    // ids 12 and 13 first, then the entries matched by the second filter, then
                    // ingress 70 type 2, which becomes the default selection.
                    var auxTiposMuestra = lstTipoMuestra.Where(x => x.iIdTipoMuestraIngreso == 71 && x.iIdTipoMuestra != 12 && x.iIdTipoMuestra != 13).ToList();
                    tiposMuestra.AddRange(auxTiposMuestra);

                    var auxTiposMuestra2 = lstTipoMuestra.Where(x => x.iIdTipoMuestraIngreso == 71 && x.iIdTipoMuestra == 12 || x.iIdTipoMuestra == 13).ToList();
                    tiposMuestra.AddRange(auxTiposMuestra2);

                    var auxTiposMuestra3 = lstTipoMuestra.Where(x => x.iIdTipoMuestraIngreso == 70 && x.iIdTipoMuestra == 2).ToList();
                    tiposMuestra.AddRange(auxTiposMuestra3);

                    TiposMuestra = tiposMuestra.ToObservableCollection();
                    SelectedTipoMuestra = tiposMuestra.Where(x => x.iIdTipoMuestraIngreso == 70 && x.iIdTipoMuestra == 2).FirstOrDefault();

                    // If no ingress 70 type 2 entry exists, SelectedTipoMuestra is null and
                    // TipoMuestraText keeps its previous value.
                    if (SelectedTipoMuestra != null)
                        TipoMuestraText = SelectedTipoMuestra.vDescripcion;

                    var tiposQAQC = await processDataServer.GetAllSubTipoMuestra(Variables.CurrentSede, "es-PE");
                    // QAQC subtypes are kept unfiltered and unsorted, unlike the lithology lists
                    // below, which keep only active rows.
                    _tiposQAQC = tiposQAQC.ToObservableCollection();

                    var litologias = await processDataServer.GetAllLitologia(Variables.CurrentSede, "es-PE");
                    Litologias = litologias.Where(x => x.bActivo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    var litologiasSubtipo = await processDataServer.GetAllLitologiaSubtipo(Variables.CurrentSede, "es-PE");
                    _litologiasSubTipo = litologiasSubtipo.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    var litologiasComposicion = await processDataServer.GetAllLitologiaComposicion(Variables.CurrentSede, "es-PE");

                    // Each composition is rebuilt so the picker shows "abbreviation - description"
                    // while vAbreviatura holds the plain description. For example, abbreviation
                    // "Qz" and description "Cuarzo" give vDescripcion "Qz - Cuarzo" and
                    // vAbreviatura "Cuarzo", and the list is sorted by that plain text.
                    _litologiasComposicion = litologiasComposicion.Where(x => x.bActivo).Select(p => new LitologiaComposicionEnt
                    {
                        iIdLitologia = p.iIdLitologia,
                        iIdLitologiaComposicion = p.iIdLitologiaComposicion,
                        vDescripcion = $"{p.vAbreviatura} - {p.vDescripcion}",
                        vAbreviatura = p.vDescripcion
                    }).OrderBy(e => e.vAbreviatura).ToObservableCollection();

                    Prospectos = prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == (int)SistemEntities.Prospecto).OrderBy(e => e.vDescripcion).ToObservableCollection();
                    Destinos = prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == (int)SistemEntities.Destino).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    // The first sampling method whose abbreviation contains "R" in any case fixes
                    // a sampling type, and only active methods of that type are offered. If none
                    // matches, MetodosMuestreo is not assigned here.
                    var tipoMuestreo = (await processDataServer.GetAllMetodoMuestreo(Variables.CurrentSede, "es-PE")).Where(x => x.vAbreviatura.ToUpper().Contains("R")).FirstOrDefault();
                    var metodosMuestreo = await processDataServer.GetAllMetodoMuestreo(Variables.CurrentSede, "es-PE");

                    if (tipoMuestreo != null)
                        MetodosMuestreo = metodosMuestreo.Where(x => x.bActivo && x.iIdTipoMuestreo == tipoMuestreo.iIdTipoMuestreo).OrderBy(e => e.vDescripcion).ToObservableCollection();

                    // Edit path: the form is filled from the existing sample and its lithology
                    // row.
                    if (CurrentMuestra != null)
                    {
                        // All lithology rows of the channel are fetched, and the one for this
                        // sample is found by iIdMuestra; .Value throws on a null id, which ends in
                        // the alert.
                        var muestras = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        CurrentCanalLitologia = muestras.Where(x => x.iIdMuestra.Value == CurrentMuestra.iIdMuestra.Value).FirstOrDefault();

                        Muestra = CurrentMuestra.vMuestra.ToString();
                        Desde = CurrentMuestra.fDesde.ToString();
                        Hasta = CurrentMuestra.fHasta.ToString();
                        // The aux copies keep the values as loaded, next to the editable Desde,
                        // Hasta and Muestra.
                        auxDesde = Desde;
                        auxHasta = Hasta;
                        // Thickness is the interval length, for example fDesde 1.5 and fHasta 3.0
                        // give Potencia "1.5".
                        Potencia = (CurrentMuestra.fHasta - CurrentMuestra.fDesde).ToString();
                        auxMuestra = Muestra;

                        if (CurrentCanalLitologia != null)
                        {
                            // The match runs against the full fetched list, not the active-only
                            // Litologias, so a lithology marked inactive can still be selected for
                            // an existing sample.
                            SelectedLitologia = litologias.Where(x => x.iIdLitologia == CurrentCanalLitologia.iIdLitologia).FirstOrDefault();
                            SelectedSubTipo = subTipos.Where(x => x.iIdLitologiaSubtipo == CurrentCanalLitologia.iIdLitologiaSubtipo).FirstOrDefault();
                            SelectedComposicion = composiciones.Where(x => x.iIdLitologiaComposicion == CurrentCanalLitologia.iIdLitologiaComposicion).FirstOrDefault();
                        }

                        SelectedMetodoMuestreo = metodosMuestreo.Where(x => x.iIdMetodoMuestreo == CurrentMuestra.iIdMetodoMuestreo).FirstOrDefault();
                        // The prospect is matched by comparing the sample's iIdCajaVeta with the
                        // prefix id; the destination is matched by iIdDestino the same way.
                        SelectedProspecto = prospectos.Where(x => x.iIdSistemaPrefijo == CurrentMuestra.iIdCajaVeta).FirstOrDefault();
                        Selecteddestino = destinos.Where(x => x.iIdSistemaPrefijo == CurrentMuestra.iIdDestino).FirstOrDefault();

                        Observacion = CurrentMuestra.vObservacion;

                        // Each display text is set only when its selection and id are both
                        // non-null; otherwise the text keeps whatever value it already had.
                        if (SelectedTipoMuestra != null)
                            if (SelectedTipoMuestra.iIdTipoMuestra != null)
                                TipoMuestraText = SelectedTipoMuestra.vDescripcion;

                        // SelectedTiposQAQC is not assigned in this method, so this text reflects
                        // a selection made before the page appeared.
                        if (SelectedTiposQAQC != null)
                            if (SelectedTiposQAQC.iIdTipoMuestra != null)
                                TipoQAQCText = SelectedTiposQAQC.vAbreviatura;

                        if (SelectedLitologia != null)
                            if (SelectedLitologia.iIdLitologia != null)
                                LitologiaText = SelectedLitologia.vDescripcion;

                        if (SelectedSubTipo != null)
                            if (SelectedSubTipo.iIdLitologiaSubtipo != null)
                                SubTipoText = SelectedSubTipo.vDescripcion;

                        if (SelectedComposicion != null)
                            if (SelectedComposicion.iIdLitologiaComposicion != null)
                                ComposicionText = SelectedComposicion.vDescripcion;

                        if (SelectedMetodoMuestreo != null)
                            if (SelectedMetodoMuestreo.iIdMetodoMuestreo != null)
                                MetodoMuestreoText = SelectedMetodoMuestreo.vDescripcion;

                        if (SelectedProspecto != null)
                            if (SelectedProspecto.iIdSistemaPrefijo != null)
                                VetaText = SelectedProspecto.vDescripcion;

                        if (Selecteddestino != null)
                            if (Selecteddestino.iIdSistemaPrefijo != null)
                                DestinoText = Selecteddestino.vDescripcion;
                    }
                    else
                    {
                        // New-sample path: the channel's assay samples are fetched and only
                        // regular samples (SampleTypeEnt.Muestra) are used to find the last
                        // interval.
                        var muestras = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        var aux = muestras.Where(x => x.iIdTipoMuestra == (int)SampleTypeEnt.Muestra).ToList();

                        // The last sample is the one with the greatest fHasta, not the highest
                        // number.
                        var ultimaMuestra = aux.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        if (ultimaMuestra != null)
                        {
                            // The next number is the last number plus one and the new interval
                            // starts where the last ended. For example, vMuestra "1005" with
                            // fHasta 12.5 gives Muestra "1006" and Desde "12.5", in
                            // current-culture number format. A non-numeric vMuestra makes Parse
                            // throw, which ends in the alert.
                            var nuevaMuestra = double.Parse(ultimaMuestra.vMuestra) + 1;
                            Muestra = nuevaMuestra.ToString();
                            Desde = ultimaMuestra.fHasta.ToString();
                        }
                        else
                        {
                            // With no earlier sample, the number falls back to the channel code
                            // and the depth starts at "0".
                            Muestra = CurrentCanal.vCanal;
                            Desde = "0";
                        }
                    }
                }
                #endregion
                #region Client
                else
                {
                    // Offline path: the same steps as the server path, with the lists filled from
                    // local storage by the Fill methods awaited one after another.
                    await FillTiposRegistro();

                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)SystemPrefixEnt.MuestraAssay).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)SystemPrefixEnt.MuestraAssay).FirstOrDefault();

                    await FillTiposMuestra();
                    await FillAllTiposQAQC();
                    await FillLitologia();
                    await FillLitologiaSubtipo();
                    await FillLitologiaComposicion();
                    await FillDestinosAndVeta();
                    await FillTipoMuestreo();


                    if (CurrentMuestra != null)
                    {
                        // Unlike the server path, every local lithology row is read rather than
                        // one channel's, and the match is by sample id only.
                        var muestras = await _sqliteServiceCanalLitologiaEnt.GetAll();
                        CurrentCanalLitologia = muestras.Where(x => x.iIdMuestra.Value == CurrentMuestra.iIdMuestra.Value).FirstOrDefault();

                        Muestra = CurrentMuestra.vMuestra.ToString();
                        Desde = CurrentMuestra.fDesde.ToString();
                        Hasta = CurrentMuestra.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;
                        Potencia = (CurrentMuestra.fHasta - CurrentMuestra.fDesde).ToString();
                        auxMuestra = Muestra;

                        if (CurrentCanalLitologia != null)
                        {
                            SelectedLitologia = litologias.Where(x => x.iIdLitologia == CurrentCanalLitologia.iIdLitologia).FirstOrDefault();
                            SelectedSubTipo = subTipos.Where(x => x.iIdLitologiaSubtipo == CurrentCanalLitologia.iIdLitologiaSubtipo).FirstOrDefault();
                            SelectedComposicion = composiciones.Where(x => x.iIdLitologiaComposicion == CurrentCanalLitologia.iIdLitologiaComposicion).FirstOrDefault();
                        }

                        SelectedMetodoMuestreo = metodosMuestreo.Where(x => x.iIdMetodoMuestreo == CurrentMuestra.iIdMetodoMuestreo).FirstOrDefault();
                        SelectedProspecto = prospectos.Where(x => x.iIdSistemaPrefijo == CurrentMuestra.iIdCajaVeta).FirstOrDefault();
                        Selecteddestino = destinos.Where(x => x.iIdSistemaPrefijo == CurrentMuestra.iIdDestino).FirstOrDefault();

                        Observacion = CurrentMuestra.vObservacion;

                        if (SelectedTipoMuestra != null)
                            if (SelectedTipoMuestra.iIdTipoMuestra != null)
                                TipoMuestraText = SelectedTipoMuestra.vDescripcion;

                        if (SelectedTiposQAQC != null)
                            if (SelectedTiposQAQC.iIdTipoMuestra != null)
                                TipoQAQCText = SelectedTiposQAQC.vAbreviatura;

                        if (SelectedLitologia != null)
                            if (SelectedLitologia.iIdLitologia != null)
                                LitologiaText = SelectedLitologia.vDescripcion;

                        if (SelectedSubTipo != null)
                            if (SelectedSubTipo.iIdLitologiaSubtipo != null)
                                SubTipoText = SelectedSubTipo.vDescripcion;

                        if (SelectedComposicion != null)
                            if (SelectedComposicion.iIdLitologiaComposicion != null)
                                ComposicionText = SelectedComposicion.vDescripcion;

                        if (SelectedMetodoMuestreo != null)
                            if (SelectedMetodoMuestreo.iIdMetodoMuestreo != null)
                                MetodoMuestreoText = SelectedMetodoMuestreo.vDescripcion;

                        if (SelectedProspecto != null)
                            if (SelectedProspecto.iIdSistemaPrefijo != null)
                                VetaText = SelectedProspecto.vDescripcion;

                        if (Selecteddestino != null)
                            if (Selecteddestino.iIdSistemaPrefijo != null)
                                DestinoText = Selecteddestino.vDescripcion;
                    }
                    else
                    {
                        // The local query is made by channel id; the same last-sample rule and
                        // numbering follow.
                        var muestras = await _sqliteServiceMuestraEnt.GetByCanal(CurrentCanal.iIdCanal);
                        var aux = muestras.Where(x => x.iIdTipoMuestra == (int)SampleTypeEnt.Muestra).ToList();
                        var ultimaMuestra = aux.OrderByDescending(x => x.fHasta).FirstOrDefault();

                        if (ultimaMuestra != null)
                        {
                            var nuevaMuestra = double.Parse(ultimaMuestra.vMuestra) + 1;
                            Muestra = nuevaMuestra.ToString();
                            Desde = ultimaMuestra.fHasta.ToString();
                        }
                        else
                        {
                            Muestra = CurrentCanal.vCanal;
                            Desde = "0";
                        }
                    }
                }
                #endregion

            }
            catch (Exception ex)
            {
                // Any exception from either path is shown as an alert with its message instead of
                // escaping the async void method.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                // IsBusy is cleared whether loading succeeded or failed, but not when the guard at
                // the top returned early.
                IsBusy = false;
            }
        }
    }
}
