/*
 * Saves the assay data typed on the screen for a channel sample, or for a blank or duplicate
 * control sample. It sends the data to the server or writes it to the local SQLite store,
 * depending on Variables.OnLine. SaveCommandExecute tests the canal, blank and duplicate sections
 * in that order, each gated by its IsVisible flag and its validator, and builds records with the
 * FillMuestra, FillCanalLitologia and FillMuestraControl helpers. Online, the channel path
 * downloads every child collection of the channel, patches the sample and lithology entries into
 * them and sends the whole snapshot; offline, it inserts or updates rows directly. A section that
 * completes shows an alert, pops the page and returns true.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    public partial class EnvioCanalesAssayViewModel : BaseViewModel
    {
        /// <summary>
        /// Returns true only after a section has finished and the page has been popped. It returns
        /// false when a save is already running, when no visible section's validator returns true,
        /// when a control's reference sample isn't found, or when an exception is caught.
        /// EnEjecucion blocks re-entry and IsBusyPopUp drives the busy indicator; finally resets
        /// both.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            // A second tap while a save is still awaiting skips the whole body and returns false,
            // so the same sample isn't sent or inserted twice.
            if (!EnEjecucion)
            {
                try
                {
                    // The flag is set before the first await, so a call that starts during any
                    // later await already sees it.
                    EnEjecucion = true;
                    IsBusyPopUp = true;
                    // The sections are tested one after another, not as alternatives. If the canal
                    // validator returns false, control falls through to the blank and duplicate
                    // checks. Once a canal save starts, both its online and offline branches
                    // return, so the later sections never run.
                    if (IsVisibleCanal)
                    {
                        // A true result lets this section save; false skips it and moves on to the
                        // next section.
                        bool withError = await ValidateMuestraCanal();
                        if (withError)
                        {
                            // Both start as empty objects so every branch below has a value to
                            // overwrite with the built records.
                            MuestraEnt muestra = new MuestraEnt();
                            CanalLitologiaEnt lstCanalLito = new CanalLitologiaEnt();
                            if (Variables.OnLine)
                            {
                                // The online path fills an EnviarCanalesEnt with the sede, the
                                // channel marked Status true and SendTask -2, and every child
                                // collection of the channel as the server holds it. It then sends
                                // the bundle in one call.
                                var sync = new SynchronizationViewModel();
                                EnviarCanalesEnt detallePerforacionDatosEnt = new EnviarCanalesEnt();
                                CanalEnt canal = new CanalEnt();
                                detallePerforacionDatosEnt.Sede = Variables.CurrentSede;
                                canal = CurrentCanal;
                                canal.Status = true;
                                canal.SendTask = -2;//Medición de Assay Canal
                                detallePerforacionDatosEnt.Canal = canal;
                                // Each collection is fetched by sede and the channel id as a
                                // string, one await after another. The assay and lithology lists
                                // are then edited in place, so the payload is the server state
                                // plus this screen's change.
                                detallePerforacionDatosEnt.CanalesSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                                detallePerforacionDatosEnt.CanalesLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                                detallePerforacionDatosEnt.CanalesLitologiaBrecha = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                                detallePerforacionDatosEnt.CanalesAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                                detallePerforacionDatosEnt.CanalesAlteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                                detallePerforacionDatosEnt.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());
                                detallePerforacionDatosEnt.CanalesEstructura = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString());

                                // The sample code is looked up on the server and only the first
                                // match is used. An empty result goes to the two branches after
                                // this block.
                                var lstMuestra = await processDataServer.GetAllMuestra(Variables.CurrentSede, Muestra);
                                var item = lstMuestra.FirstOrDefault();
                                if (item != null)
                                {
                                    // A type id of 5 keeps the server record's dispatch id and
                                    // writes the current user and date as both the creation and
                                    // the modification stamps. Any other type takes its id and
                                    // creation stamps from CurrentMuestra, drops the dispatch id
                                    // and stamps only the modification.
                                    if (item.iIdTipoMuestra == 5)
                                    {
                                        muestra = FillMuestra((Guid)item.iIdMuestra,
                                              item.iIdDespacho, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(),
                                              Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), item);

                                        // Replace-by-id: the old entry is removed and the new one
                                        // appended, so its position in the list changes. If no
                                        // entry matches, the sample is appended to the list.
                                        for (int izx = 0; izx < detallePerforacionDatosEnt.CanalesAssay.Count; izx++)
                                        {
                                            if (detallePerforacionDatosEnt.CanalesAssay[izx].iIdMuestra == muestra.iIdMuestra)
                                            {
                                                detallePerforacionDatosEnt.CanalesAssay.RemoveAt(izx);
                                                detallePerforacionDatosEnt.CanalesAssay.Add(muestra);
                                                break;
                                            }
                                        }
                                        // This check runs after the loop. When the loop has
                                        // already swapped the entry in, Any finds it and nothing
                                        // is added a second time.
                                        if (!detallePerforacionDatosEnt.CanalesAssay.Any(a => a.iIdMuestra == muestra.iIdMuestra))
                                            detallePerforacionDatosEnt.CanalesAssay.Add(muestra);
                                    }
                                    else
                                    {
                                        // The sample id comes from CurrentMuestra, not from the
                                        // server record, but the server record is still passed to
                                        // FillMuestra as its last argument.
                                        muestra = FillMuestra((Guid)CurrentMuestra.iIdMuestra,
                                              null, CurrentMuestra.vUsuarioCreacion, CurrentMuestra.dFechaCreacion,
                                              Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), item);

                                        // This loop only replaces. Unlike the type 5 branch, there
                                        // is no append after it, so if CanalesAssay has no entry
                                        // with this id the list is sent unchanged.
                                        for (int izx = 0; izx < detallePerforacionDatosEnt.CanalesAssay.Count; izx++)
                                        {
                                            if (detallePerforacionDatosEnt.CanalesAssay[izx].iIdMuestra == muestra.iIdMuestra)
                                            {
                                                detallePerforacionDatosEnt.CanalesAssay.RemoveAt(izx);
                                                detallePerforacionDatosEnt.CanalesAssay.Add(muestra);
                                                break;
                                            }
                                        }
                                    }

                                    // A null CurrentMuestra means the screen is creating a sample,
                                    // so a lithology interval with a fresh Guid is appended.
                                    // Otherwise the interval identified by CurrentCanalLitologia
                                    // is rebuilt around the sample and swapped into the list by
                                    // id.
                                    if (CurrentMuestra == null)
                                    {
                                        lstCanalLito = FillCanalLitologia(Guid.NewGuid(), muestra, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                        detallePerforacionDatosEnt.CanalesLitologia.Add(lstCanalLito);
                                    }
                                    else
                                    {
                                        // In this branch the creation stamps are the current user
                                        // and date, not CurrentMuestra's. The edit path below,
                                        // used when the server has no record, keeps
                                        // CurrentMuestra's creation stamps instead.
                                        lstCanalLito = FillCanalLitologia((Guid)CurrentCanalLitologia.iIdCanalLitologia, muestra, Variables.CurrentUsuario.vUsuario,
                                                                              new General().GetCurrentDate(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                        for (int ixz = 0; ixz < detallePerforacionDatosEnt.CanalesLitologia.Count; ixz++)
                                        {
                                            if (detallePerforacionDatosEnt.CanalesLitologia[ixz].iIdCanalLitologia == lstCanalLito.iIdCanalLitologia)
                                            {
                                                detallePerforacionDatosEnt.CanalesLitologia.RemoveAt(ixz);
                                                detallePerforacionDatosEnt.CanalesLitologia.Add(lstCanalLito);
                                                break;
                                            }
                                        }
                                    }
                                }
                                else if (CurrentMuestra == null)
                                {
                                    // No sample with this code exists on the server and none is
                                    // loaded, so both the sample and its lithology interval are
                                    // new. They get fresh Guids and are appended with no lookup.
                                    muestra = FillMuestra(Guid.NewGuid(),
                                        null, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(),
                                        null, null, null);
                                    lstCanalLito = FillCanalLitologia(Guid.NewGuid(), muestra, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                    detallePerforacionDatosEnt.CanalesAssay.Add(muestra);
                                    detallePerforacionDatosEnt.CanalesLitologia.Add(lstCanalLito);
                                }
                                else
                                {
                                    // A sample is loaded on screen but the server has no record
                                    // under the typed code. Both entries are rebuilt from
                                    // CurrentMuestra and CurrentCanalLitologia, keeping the
                                    // original creation user and date, and swapped into their
                                    // lists by id.
                                    muestra = FillMuestra((Guid)CurrentMuestra.iIdMuestra,
                                        null, CurrentMuestra.vUsuarioCreacion, CurrentMuestra.dFechaCreacion,
                                        Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null);

                                    for (int izx = 0; izx < detallePerforacionDatosEnt.CanalesAssay.Count; izx++)
                                    {
                                        if (detallePerforacionDatosEnt.CanalesAssay[izx].iIdMuestra == muestra.iIdMuestra)
                                        {
                                            detallePerforacionDatosEnt.CanalesAssay.RemoveAt(izx);
                                            detallePerforacionDatosEnt.CanalesAssay.Add(muestra);
                                            break;
                                        }
                                    }

                                    lstCanalLito = FillCanalLitologia((Guid)CurrentCanalLitologia.iIdCanalLitologia,
                                        muestra, CurrentMuestra.vUsuarioCreacion,
                                        CurrentMuestra.dFechaCreacion,
                                        Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                    for (int ixz = 0; ixz < detallePerforacionDatosEnt.CanalesLitologia.Count; ixz++)
                                    {
                                        if (detallePerforacionDatosEnt.CanalesLitologia[ixz].iIdCanalLitologia == lstCanalLito.iIdCanalLitologia)
                                        {
                                            detallePerforacionDatosEnt.CanalesLitologia.RemoveAt(ixz);
                                            detallePerforacionDatosEnt.CanalesLitologia.Add(lstCanalLito);
                                            break;
                                        }
                                    }
                                }

                                // The server answers with a string. "true" means the data was
                                // saved. A reply starting with "-1" carries a message after a
                                // pipe, so "-1|text" shows "text". Any other reply of two or more
                                // characters shows the generic error.
                                string respuesta = await sync.ServiceSendDataCanalGetString(detallePerforacionDatosEnt);
                                // A reply shorter than two characters shows no alert at all. This
                                // length check is also what keeps the Substring(0, 2) below from
                                // throwing ArgumentOutOfRangeException.
                                if (respuesta.Length >= 2)
                                {
                                    // The busy popup is cleared before the alert is awaited.
                                    // Otherwise finally would clear it only after the user
                                    // dismisses the dialog.
                                    IsBusyPopUp = false;
                                    if (respuesta == "true")
                                    {
                                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                        string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitAssay), Idiomas.MsgOk);
                               
                                    }
                                    else if (respuesta.Substring(0, 2) == "-1")
                                    {
                                        // Only the text between the first and second pipe is
                                        // shown. A reply of "-1" with no pipe makes index 1 throw,
                                        // and the catch block shows that exception's message
                                        // instead.
                                        string[] mensajeServidor = respuesta.Split(new[] { '|' });
                                        await page.DisplayAlert(Idiomas.TitPelbefenError,
                                                    mensajeServidor[1], Idiomas.MsgOk);
                                     
                                    }
                                    else
                                    {
                                        await page.DisplayAlert(Idiomas.TitPelbefenError,
                                                    Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                                    }
                                }
                                // The page is popped and true is returned whatever the reply was,
                                // error replies included.
                                await page.Navigation.PopAsync();
                                return true;
                            }
                            else
                            {
                                // The offline path makes the same decisions against SQLite. Get
                                // returns a single MuestraEnt matched on vMuestra, and a null
                                // result takes the else branch below.
                                var lst = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = Muestra });
                                if (lst != null)
                                {
                                    if (lst.iIdTipoMuestra == 5)
                                    {
                                        // For a type 5 sample linked to a dispatch, the link is
                                        // kept only while the numeric sample code lies inside the
                                        // tranche's inclusive range iDesde to iHasta. With a
                                        // tranche of 1000 to 1099, code "1050" keeps the link and
                                        // "1100" sets it to null.
                                        if (lst.iIdDespacho != null)
                                        {
                                            // The tranche is fetched by dispatch id; the nullable
                                            // id passes through ToString and Guid.Parse to become
                                            // a Guid.
                                            var ls = await _sqliteServiceDespachoTramoEnt.Get(new DespachoTramoEnt() { iIdDespacho = Guid.Parse(lst.iIdDespacho.ToString()) });
                                            // Convert.ToInt64 throws FormatException for a
                                            // non-numeric code, which ends in the catch block
                                            // showing that message.
                                            if (Convert.ToInt64(lst.vMuestra) >= ls.iDesde
                                            && Convert.ToInt64(lst.vMuestra) <= ls.iHasta)
                                            {
                                                lst.iIdDespacho = lst.iIdDespacho;
                                            }
                                            else
                                            {
                                                lst.iIdDespacho = null;
                                            }
                                        }

                                        // The sample is built from the local row with its possibly
                                        // cleared dispatch id, then written by sample id.
                                        muestra = FillMuestra((Guid)lst.iIdMuestra,
                                            lst.iIdDespacho, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(),
                                            Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), lst);

                                        await _sqliteServiceMuestraEnt.UpdateByIdMuestra(muestra);
                                    }
                                    else
                                    {
                                        // As in the online path, other types take the id and
                                        // creation stamps from CurrentMuestra and carry no
                                        // dispatch id.
                                        muestra = FillMuestra((Guid)CurrentMuestra.iIdMuestra,
                                            null, CurrentMuestra.vUsuarioCreacion, CurrentMuestra.dFechaCreacion,
                                            Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), lst);

                                        await _sqliteServiceMuestraEnt.UpdateByIdMuestra(muestra);
                                    }

                                    // This is the same insert-or-update choice as online, but
                                    // written straight to the lithology table: Insert for a new
                                    // interval, Update for the one held in CurrentCanalLitologia.
                                    if (CurrentMuestra == null)
                                    {
                                        lstCanalLito = FillCanalLitologia(Guid.NewGuid(), muestra, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                        await _sqliteServiceCanalLitologiaEnt.Insert(lstCanalLito);
                                    }
                                    else
                                    {
                                        lstCanalLito = FillCanalLitologia((Guid)CurrentCanalLitologia.iIdCanalLitologia, muestra, Variables.CurrentUsuario.vUsuario,
                                                                              new General().GetCurrentDate(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                        await _sqliteServiceCanalLitologiaEnt.Update(lstCanalLito);
                                    }

                                }
                                else
                                {
                                    // No local row has this code. With no sample loaded, a new
                                    // sample and interval are inserted, the sample row first. With
                                    // a sample loaded, both are updated under their existing ids
                                    // and keep CurrentMuestra's creation stamps.
                                    if (CurrentMuestra == null)
                                    {
                                        muestra = FillMuestra(Guid.NewGuid(),
                                            null, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(),
                                            null, null, null);
                                        await _sqliteServiceMuestraEnt.Insert(muestra);
                                        lstCanalLito = FillCanalLitologia(Guid.NewGuid(), muestra, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                                        await _sqliteServiceCanalLitologiaEnt.Insert(lstCanalLito);
                                    }
                                    else
                                    {
                                        muestra = FillMuestra((Guid)CurrentMuestra.iIdMuestra,
                                         null,
                                         CurrentMuestra.vUsuarioCreacion,
                                         CurrentMuestra.dFechaCreacion,
                                         Variables.CurrentUsuario.vUsuario,
                                         new General().GetCurrentDate(),
                                             null);
                                        await _sqliteServiceMuestraEnt.UpdateByIdMuestra(muestra);
                                        lstCanalLito = FillCanalLitologia((Guid)CurrentCanalLitologia.iIdCanalLitologia,
                                        muestra, CurrentMuestra.vUsuarioCreacion,
                                        CurrentMuestra.dFechaCreacion,
                                        Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                                        await _sqliteServiceCanalLitologiaEnt.Update(lstCanalLito);
                                    }
                                }

                                // Every offline canal outcome ends here. The alert is awaited
                                // before the channel is marked exported, so the flag is set only
                                // after the user dismisses it. If UpdateExportado throws, the
                                // sample and lithology rows are already written.
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitAssay), Idiomas.MsgOk);
                                await new SqliteServiceCanalEnt().UpdateExportado((Guid)CurrentCanal.iIdCanal);
                                await page.Navigation.PopAsync();
                                return true;
                            }
                        }
                    }

                    // This is the blank control section. It is reached only when the canal section
                    // didn't return.
                    if (IsVisibleQaqcBlanco)
                    {
                        bool withError = await ValidateMuestraControlEstandar();
                        if (withError)
                        {
                            if (Variables.OnLine)
                            {
                                // The reference sample is the one named in MuestraPrecedente,
                                // trimmed. If the server has none, nothing is sent, no message is
                                // shown, and execution continues to the duplicate check.
                                var lst = await processDataServer.GetAllMuestra(Variables.CurrentSede, MuestraPrecedente.Trim());
                                if (lst.FirstOrDefault() != null)
                                {
                                    // Control records built on the online path never carry a
                                    // dispatch id.
                                    Guid? iIdDespacho = null;
                                    var muestraControlDetalle = FillMuestraControlEstandar(Guid.NewGuid(),
                                       lst.FirstOrDefault(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(),
                                   null, null, iIdDespacho);

                                    var sync = new SynchronizationViewModel();
                                    EnviarMuestraControlEnt control = new EnviarMuestraControlEnt();
                                    control.Sede = Variables.CurrentSede;
                                    control.MuestraControl = muestraControlDetalle;
                                    // The send result isn't inspected. The success alert follows
                                    // as soon as the call returns without throwing.
                                    await sync.ServiceSendData(control);

                                    IsBusyPopUp = false;
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                    string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitAssay), Idiomas.MsgOk);
                                    await page.Navigation.PopAsync();
                                    return true;
                                }
                            }
                            else
                            {
                                // Offline, the reference sample must exist locally. If it is
                                // missing, this section is skipped with no message.
                                var lst = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = MuestraPrecedente.Trim().ToString() });
                                if (lst != null)
                                {
                                    // If the control's own code is already stored as a type 5
                                    // sample, that sample row is deleted by name before the
                                    // control record is created.
                                    var lst2 = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = Muestra });
                                    if (lst2 != null)
                                    {
                                        if (lst2.iIdTipoMuestra == 5)
                                        {
                                            await _sqliteServiceMuestraEnt.RemoveByNameMuestra(lst2.vMuestra);
                                        }
                                    }
                                    Guid? iIdDespacho = null;
                                    // The dispatch tranche is looked up by the trimmed control
                                    // code. When one is found, the first tranche's dispatch id is
                                    // stored on the control and that dispatch is marked exported;
                                    // otherwise the control has no dispatch id.
                                    var lstDespacho = await _sqliteServiceDespachoTramoEnt.GetByCodigoMuestra(Muestra.Trim());
                                    if (lstDespacho != null && lstDespacho.Count > 0)
                                    {
                                        iIdDespacho = lstDespacho[0].iIdDespacho;
                                        await new SqliteServiceDespachoEnt().UpdateExportado((Guid)iIdDespacho);
                                    }
                                    var muestraControlDetalle = FillMuestraControlEstandar(Guid.NewGuid(),
                                        lst, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(),
                                    null, null, iIdDespacho);
                                    // The control record is inserted only after the cleanup and
                                    // dispatch steps above, so it carries the dispatch id found
                                    // there.
                                    await _sqliteServiceMuestraControlEnt.Insert(muestraControlDetalle);

                                    IsBusyPopUp = false;
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                    string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitAssay), Idiomas.MsgOk);
                                    await page.Navigation.PopAsync();
                                    return true;
                                }
                            }
                        }
                    }

                    // The duplicate control section follows the blank section step for step. The
                    // reference sample comes from Original, and FillMuestraControlDuplicate builds
                    // the record.
                    if (IsVisibleDuplicado)
                    {
                        bool withError = await ValidateMuestraControlDuplicate();
                        if (withError)
                        {
                            if (Variables.OnLine)
                            {
                                // As with blanks, an Original the server doesn't know sends
                                // nothing, and the method returns false with no message.
                                var lst = await processDataServer.GetAllMuestra(Variables.CurrentSede, Original.Trim());
                                if (lst.FirstOrDefault() != null)
                                {
                                    Guid? iIdDespacho = null;
                                    var muestraControlDetalle = FillMuestraControlDuplicate(Guid.NewGuid(),
                                       lst.FirstOrDefault(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(),
                                   null, null, iIdDespacho);

                                    var sync = new SynchronizationViewModel();
                                    EnviarMuestraControlEnt control = new EnviarMuestraControlEnt();
                                    control.Sede = Variables.CurrentSede;
                                    control.MuestraControl = muestraControlDetalle;
                                    await sync.ServiceSendData(control);

                                    IsBusyPopUp = false;
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                    string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitAssay), Idiomas.MsgOk);
                                    await page.Navigation.PopAsync();
                                    return true;
                                }
                            }
                            else
                            {
                                var lst = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = Original.Trim().ToString() });
                                if (lst != null)
                                {
                                    // This is the same cleanup as the blank path: a type 5 sample
                                    // stored under the duplicate's own code is deleted by name.
                                    var lst2 = await _sqliteServiceMuestraEnt.Get(new MuestraEnt() { vMuestra = Muestra });
                                    if (lst2 != null)
                                    {
                                        if (lst2.iIdTipoMuestra == 5)
                                        {
                                            await _sqliteServiceMuestraEnt.RemoveByNameMuestra(lst2.vMuestra);
                                        }
                                    }

                                    Guid? iIdDespacho = null;
                                    // The first tranche that matches the trimmed code supplies the
                                    // dispatch id and is marked exported. With no match, the
                                    // record is inserted without a dispatch id.
                                    var lstDespacho = await _sqliteServiceDespachoTramoEnt.GetByCodigoMuestra(Muestra.Trim());
                                    if (lstDespacho != null && lstDespacho.Count > 0)
                                    {
                                        iIdDespacho = lstDespacho[0].iIdDespacho;
                                        await new SqliteServiceDespachoEnt().UpdateExportado((Guid)iIdDespacho);
                                    }
                                    var muestraControlDetalle = FillMuestraControlDuplicate(Guid.NewGuid(),
                                        lst, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(),
                                    null, null, iIdDespacho);
                                    await _sqliteServiceMuestraControlEnt.Insert(muestraControlDetalle);

                                    IsBusyPopUp = false;
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro,
                                    string.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitAssay), Idiomas.MsgOk);
                                    await page.Navigation.PopAsync();
                                    return true;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from a lookup, conversion, send or write lands here. The busy
                    // popup is hidden and the exception message shown, then the method returns
                    // false. Writes made before the exception stay in place.
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally
                {
                    // This runs on every exit, including the return-true paths after PopAsync, so
                    // the guard reopens for the next call.
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }
            // This is reached when a save was already running, when no section completed, or after
            // an exception.
            return false;
        }

    }
}
