/*
 * Lets the user add, edit or delete one breccia interval record (CanalLitologiaBrechaEnt) of a
 * channel. It works against the server through ProcessAllDataServer when Variables.OnLine is set,
 * and against the local SQLite services otherwise. OnAppearing loads the lookup lists and, when
 * CurrentCanalBrecha is set, copies that record into the bound properties; choosing a component
 * then narrows the texture and composition lists. Saving runs ValidateBrecha first, which also
 * picks the sample the record is tied to, then builds the record with FillCanalBrecha and either
 * sends the whole channel package to the server or inserts or updates it locally.
 */
using DrameVia.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using DrameVia.Common;
using DrameVia.Services.Sqlite;
using DrameVia.Models.Administracion;
using DrameVia.Views;
using DrameVia.ViewModels.Base;
using DrameVia.Models.Geologia;
using DrameVia.Models;

namespace DrameVia.ViewModels
{
    /// <summary>
    /// Callers set CurrentCanal, and CurrentCanalBrecha only when editing, before the page appears.
    /// A null CurrentCanalBrecha means a new record. The null check decides insert or update, which
    /// menu option is raised and whether delete does anything.
    /// </summary>
    public class EnvioCanalesBrechaViewModel : BaseViewModel
    {
        /// <summary>
        /// Set while SaveCommandExecute runs so that a second tap on Save returns false at once
        /// instead of sending or inserting twice. The finally block of that method clears it on
        /// every exit path.
        /// </summary>
        bool EnEjecucion = false;
        /// <summary>
        /// Channel the interval belongs to. Its iIdCanal keys every server query and local lookup,
        /// and OnAppearing reads vCanal from it, so it must be non-null before the page appears.
        /// </summary>
        public CanalEnt CurrentCanal { get; set; }
        /// <summary>
        /// Local SQLite services, used only on the offline paths. All are created once in the
        /// constructor.
        /// </summary>
        SqliteServiceComposicionBrechaEnt _sqliteServiceComposicionBrechaEnt;
        SqliteServiceTexturaBrechaEnt _sqliteServiceTexturaBrechaEnt;
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        SqliteServiceAlteracionIntensidadEnt _sqliteServiceAlteracionIntensidadEnt;
        SqliteServiceAlteracionEnt _sqliteServiceAlteracionEnt;
        SqliteServiceCanalLitologiaBrechaEnt _sqliteServiceCanalLitologiaBrechaEnt;
        SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        SqliteServiceLitologiaEnt _sqliteServiceLitologiaEnt;
        SqliteServiceCanalLitologiaEnt _sqliteServiceCanalLitologiaEnt;
        /// <summary>
        /// Record type selected during load (prefix id 2671). The SelectedTiposRegistro setter
        /// compares against it so the selection made while loading does not trigger navigation. It
        /// is assigned only in OnAppearing.
        /// </summary>
        SistemaPrefijoEnt aux;
        /// <summary>
        /// Component of the record being edited, taken at load together with auxDesde and auxHasta.
        /// ValidateBrecha skips the overlap checks when all three are unchanged.
        /// </summary>
        long? auxiIdComponente;
        /// <summary>
        /// Unfiltered master lists of active compositions and textures. The SelectedComponente
        /// setter filters them by iIdComponente into the bound ComposicionesBrecha and
        /// TexturasBrecha.
        /// </summary>
        ObservableCollection<ComposicionBrechaEnt> _ComposicionesBrecha;
        ObservableCollection<TexturaBrechaEnt> _TexturasBrecha;
        /// <summary>
        /// Server-side data source used whenever Variables.OnLine is true.
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Sample matched to the entered range. ValidateBrecha sets it, and FillCanalBrecha reads
        /// its iIdMuestra, so it only holds a valid value after a successful validation.
        /// </summary>
        public MuestraEnt CurrentMuestra { get; set; }
        /// <summary>
        /// Record being edited, or null for a new one. It is compared by iIdCanalLitologiaBrecha to
        /// exclude itself from overlap checks and to replace its server copy.
        /// </summary>
        public CanalLitologiaBrechaEnt CurrentCanalBrecha { get; set; }
        string desde = string.Empty;
        string hasta = string.Empty;
        /// <summary>
        /// Text of the loaded range, compared as strings in ValidateBrecha. For example, fDesde 1.5
        /// loads as "1.5"; if the user types "1.50", TryParse gives 1.5, whose ToString is "1.5",
        /// so the range still counts as unchanged. For a new record these stay empty and never
        /// match.
        /// </summary>
        string auxDesde = string.Empty;
        string auxHasta = string.Empty;
        string vCanal = string.Empty;
        /// <summary>
        /// Filled by OnValidaRangos (and OnValidaRangos_old) with the message for the first
        /// conflicting interval. ValidateBrecha shows it right after a true result.
        /// </summary>
        string MsgValidacionTramos = string.Empty;
        /// <summary>
        /// Filled by OnValidaComponenteRangos when an exact duplicate is found, then shown by
        /// ValidateBrecha.
        /// </summary>
        string MsgValidacionComponenteTramos = string.Empty;
        /// <summary>
        /// Creates the services and empty collections so that bindings, and the SelectedComponente
        /// setter (which calls Clear on ComposicionesBrecha and TexturasBrecha), never see null
        /// collections before OnAppearing replaces them.
        /// </summary>
        public EnvioCanalesBrechaViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            _sqliteServiceComposicionBrechaEnt = new SqliteServiceComposicionBrechaEnt();
            _sqliteServiceTexturaBrechaEnt = new SqliteServiceTexturaBrechaEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            _sqliteServiceAlteracionIntensidadEnt = new SqliteServiceAlteracionIntensidadEnt();
            _sqliteServiceAlteracionEnt = new SqliteServiceAlteracionEnt();
            _sqliteServiceCanalLitologiaBrechaEnt = new SqliteServiceCanalLitologiaBrechaEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceLitologiaEnt = new SqliteServiceLitologiaEnt();
            _sqliteServiceCanalLitologiaEnt = new SqliteServiceCanalLitologiaEnt();

            _ComposicionesBrecha = new ObservableCollection<ComposicionBrechaEnt>();
            _TexturasBrecha = new ObservableCollection<TexturaBrechaEnt>();

            Componentes = new ObservableCollection<SistemaPrefijoEnt>();
            ComposicionesBrecha = new ObservableCollection<ComposicionBrechaEnt>();
            TexturasBrecha = new ObservableCollection<TexturaBrechaEnt>();
            Minerales = new ObservableCollection<MineralEnt>();
            Intensidades = new ObservableCollection<AlteracionIntensidadEnt>();
            Alteraciones = new ObservableCollection<AlteracionEnt>();
        }
        /// <summary>
        /// If Variables.CurrentPage already names this view model, the method returns without
        /// reloading, so lists and user edits survive a reappearance unless other code has changed
        /// that marker. It is async void, so errors are handled here: any exception shows its
        /// message, and IsBusy is cleared in finally.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            if (Variables.CurrentPage == "EnvioCanalesBrechaViewModel")
            {
                return;
            }
            Variables.CurrentPage = "EnvioCanalesBrechaViewModel";
            IsBusy = true;
            try
            {
                // Raises menu option 1 for a new record and 2 when editing. With no subscriber,
                // the null-conditional call does nothing.
                if (CurrentCanalBrecha == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);
                VCanal = CurrentCanal.vCanal;
                if (Variables.OnLine)
                {
                    // Prefixes of entities 81 and 62 come in two server calls and are merged into
                    // one list. They are split again below: entity 81 rows become TiposRegistro,
                    // and active entity 62 rows, sorted by abbreviation, become Componentes.
                    List<SistemaPrefijoEnt> prefijos = new List<SistemaPrefijoEnt>();
                    foreach (SistemaPrefijoEnt obj in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 81, "es-PE"))
                        prefijos.Add(obj);
                    foreach(SistemaPrefijoEnt obj in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 62, "es-PE"))
                        prefijos.Add(obj);
                    TiposRegistro = prefijos.Where(x => x.iIdSistemaEntidad == 81).ToList().ToObservableCollection();
                    await Task.Delay(500);
                    // aux is assigned before SelectedTiposRegistro with the same lookup, so the
                    // setter sees them equal and does not navigate during load. If prefix 2671 is
                    // absent, both are null and the setter still does nothing.
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2671).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2671).FirstOrDefault();

                    List<MineralEnt> minerales = await processDataServer.GetAllMineral(Variables.CurrentSede, "es-PE");
                    Minerales = minerales.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
                    List<AlteracionEnt> alteraciones = await processDataServer.GetAllAlteracion(Variables.CurrentSede, "es-PE");
                    Alteraciones = alteraciones.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
                    List<AlteracionIntensidadEnt> intensidades = await processDataServer.GetAllAlteracionIntensidad(Variables.CurrentSede, "es-PE");
                    Intensidades = intensidades.Where(x => x.bActivo).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
                    Componentes = prefijos.Where(x => x.bActivo && x.iIdSistemaEntidad == 62).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
                    List<TexturaBrechaEnt> lstTexturasBrecha = await processDataServer.GetAllTexturaBrecha(Variables.CurrentSede, "es-PE");
                    _TexturasBrecha = lstTexturasBrecha.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
                    List<ComposicionBrechaEnt> lstComposicionesBrecha = await processDataServer.GetAllComposicionBrecha(Variables.CurrentSede, "es-PE");
                    _ComposicionesBrecha = lstComposicionesBrecha.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
                    // Editing order matters: SelectedComponente is set first because its setter
                    // refills the composition and texture lists and clears their selections. The
                    // composition and texture lookups that follow therefore search the freshly
                    // filtered lists. If the component is not found, those lists stay as they were
                    // and both lookups give null.
                    if (CurrentCanalBrecha != null)
                    {
                        // Bounds are shown using double.ToString. auxDesde and auxHasta keep the
                        // same text so ValidateBrecha can tell whether the user changed them.
                        Desde = CurrentCanalBrecha.fDesde.ToString();
                        Hasta = CurrentCanalBrecha.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;
                        auxiIdComponente = CurrentCanalBrecha.iIdComponente;
                        SelectedComponente = componentes.Where(x => x.iIdSistemaPrefijo == CurrentCanalBrecha.iIdComponente).FirstOrDefault();
                        SelectedComposicionBrecha = composicionesBrecha.Where(x => x.iIdComposicionBrecha == CurrentCanalBrecha.iIdComposicionBrecha).FirstOrDefault();
                        SelectedTexturaBrecha = texturasBrecha.Where(x => x.iIdTexturaBrecha == CurrentCanalBrecha.iIdTexturaBrecha).FirstOrDefault();
                        // In this online branch minerales, alteraciones and intensidades are the
                        // local server lists declared above, before the bActivo filter. An entry
                        // referenced by the record is therefore found even if it is inactive and
                        // missing from the bound list.
                        SelectedMineral = minerales.Where(x => x.iIdMineral == CurrentCanalBrecha.iIdMineral).FirstOrDefault();
                        SelectedAlteracion = alteraciones.Where(x => x.iIdAlteracion == CurrentCanalBrecha.iIdAlteracion).FirstOrDefault();
                        SelectedIntensidad = intensidades.Where(x => x.iIdAlteracionIntensidad == CurrentCanalBrecha.iIdAlteracionIntensidad).FirstOrDefault();
                        
                        // Display texts are set only when the lookup found an entry with a
                        // non-null id; otherwise they keep their current value. Composition and
                        // texture texts were just cleared by the SelectedComponente setter, so
                        // they come out empty when no match is found.
                        if (SelectedComponente != null)
                            if (SelectedComponente.iIdSistemaPrefijo != null)
                                ComponenteText = SelectedComponente.vDescripcion;
                        if (SelectedComposicionBrecha != null)
                            if (SelectedComposicionBrecha.iIdComposicionBrecha != null)
                                ComposicionBrechaText = SelectedComposicionBrecha.vDescripcion;
                        if (SelectedTexturaBrecha != null)
                            if (SelectedTexturaBrecha.iIdTexturaBrecha != null)
                                TexturaBrechaText = SelectedTexturaBrecha.vDescripcion;
                        if (SelectedMineral != null)
                            if (SelectedMineral.iIdMineral != null)
                                MineralText = SelectedMineral.vDescripcion;
                        if (SelectedAlteracion != null)
                            if (SelectedAlteracion.iIdAlteracion != null)
                                AlteracionText = SelectedAlteracion.vDescripcion;
                        if (SelectedIntensidad != null)
                            if (SelectedIntensidad.iIdAlteracionIntensidad != null)
                                IntensidadText = SelectedIntensidad.vDescripcion;
                    }
                }
                else
                {
                    // Offline path: the same sequence, built from SQLite through the Fill helpers.
                    // The masters and Componentes are all filled before the record's values are
                    // selected below.
                    await FillTiposRegistro();
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2671).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2671).FirstOrDefault();
                    await FillMinerales();
                    await FillAlteraciones();
                    await FillIntensidades();
                    await FillComponentes();
                    await FillTexturasBrecha();
                    await FillComposicionesBrecha();
                    if (CurrentCanalBrecha != null)
                    {
                        Desde = CurrentCanalBrecha.fDesde.ToString();
                        Hasta = CurrentCanalBrecha.fHasta.ToString();
                        auxDesde = Desde;
                        auxHasta = Hasta;
                        auxiIdComponente = CurrentCanalBrecha.iIdComponente;
                        // Here componentes, minerales, alteraciones and intensidades are the bound
                        // fields, already filtered to active entries. A record pointing to an
                        // inactive entry therefore ends up with a null selection and must be
                        // re-chosen before saving.
                        SelectedComponente = componentes.Where(x => x.iIdSistemaPrefijo == CurrentCanalBrecha.iIdComponente).FirstOrDefault();
                        SelectedComposicionBrecha = composicionesBrecha.Where(x => x.iIdComposicionBrecha == CurrentCanalBrecha.iIdComposicionBrecha).FirstOrDefault();
                        SelectedTexturaBrecha = texturasBrecha.Where(x => x.iIdTexturaBrecha == CurrentCanalBrecha.iIdTexturaBrecha).FirstOrDefault();
                        SelectedMineral = minerales.Where(x => x.iIdMineral == CurrentCanalBrecha.iIdMineral).FirstOrDefault();
                        SelectedAlteracion = alteraciones.Where(x => x.iIdAlteracion == CurrentCanalBrecha.iIdAlteracion).FirstOrDefault();
                        SelectedIntensidad = intensidades.Where(x => x.iIdAlteracionIntensidad == CurrentCanalBrecha.iIdAlteracionIntensidad).FirstOrDefault();

                        if (SelectedComponente != null)
                            if (SelectedComponente.iIdSistemaPrefijo != null)
                                ComponenteText = SelectedComponente.vDescripcion;
                        if (SelectedComposicionBrecha != null)
                            if (SelectedComposicionBrecha.iIdComposicionBrecha != null)
                                ComposicionBrechaText = SelectedComposicionBrecha.vDescripcion;
                        if (SelectedTexturaBrecha != null)
                            if (SelectedTexturaBrecha.iIdTexturaBrecha != null)
                                TexturaBrechaText = SelectedTexturaBrecha.vDescripcion;
                        if (SelectedMineral != null)
                            if (SelectedMineral.iIdMineral != null)
                                MineralText = SelectedMineral.vDescripcion;
                        if (SelectedAlteracion != null)
                            if (SelectedAlteracion.iIdAlteracion != null)
                                AlteracionText = SelectedAlteracion.vDescripcion;
                        if (SelectedIntensidad != null)
                            if (SelectedIntensidad.iIdAlteracionIntensidad != null)
                                IntensidadText = SelectedIntensidad.vDescripcion;
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Returns to the root page of the navigation stack.
        /// </summary>
        private async Task FinishCommandExecute()
        {
            await page.Navigation.PopToRootAsync();
        }
        /// <summary>
        /// Returns true only when the record was stored and the page was popped. It returns false
        /// on re-entry, failed validation, a server rejection or an exception. Exceptions show
        /// their message, and the finally block resets IsBusyPopUp and EnEjecucion even after the
        /// early returns.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (EnEjecucion)
                return false;
            EnEjecucion = true;
            IsBusyPopUp = true;
            try
            {
                // Validation must come first: besides rejecting bad input, it sets CurrentMuestra,
                // which FillCanalBrecha dereferences.
                if (await ValidateBrecha() == false)
                    return false;

                if (Variables.OnLine)
                {
                    // Online save sends the complete channel: the channel with SendTask Modify
                    // plus every child collection fetched fresh from the server. Only the breccia
                    // list is changed, to include the new or edited record.
                    SynchronizationViewModel sync = new SynchronizationViewModel(null);
                    CanalLitologiaBrechaEnt CurrentCanalBrecha2 = new CanalLitologiaBrechaEnt();
                    EnviarCanalesEnt sendEnviar = new EnviarCanalesEnt();
                    CanalEnt canal = new CanalEnt();
                    sendEnviar.Sede = Variables.CurrentSede;
                    canal = CurrentCanal;
                    canal.Status = true;
                    canal.SendTask = (int)Variables.SendTask.Modify;
                    sendEnviar.Canal = canal;
                    sendEnviar.CanalesSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");

                    sendEnviar.CanalesLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    sendEnviar.CanalesLitologiaBrecha = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    sendEnviar.CanalesAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    sendEnviar.CanalesAlteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    sendEnviar.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    sendEnviar.CanalesEstructura = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    if (CurrentCanalBrecha == null) {
                        // A new record gets a fresh Guid, the current user and date as creator,
                        // and no modification user or date.
                        CurrentCanalBrecha2 = FillCanalBrecha(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                        sendEnviar.CanalesLitologiaBrecha.Add(CurrentCanalBrecha2);
                    }
                    else
                    {
                        // An edit keeps the original id, creator and creation date and records the
                        // current user and date as modifier. Casting a null
                        // iIdCanalLitologiaBrecha to Guid throws, which lands in the catch below.
                        CurrentCanalBrecha2 = FillCanalBrecha((System.Guid)CurrentCanalBrecha.iIdCanalLitologiaBrecha, CurrentCanalBrecha.vUsuarioCreacion, CurrentCanalBrecha.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                        // The server copy with the same id is removed and the edited record is
                        // appended, so it moves to the end of the list. The loop stops at the
                        // first match.
                        for (int i = 0; i < sendEnviar.CanalesLitologiaBrecha.Count; i++)
                            if (sendEnviar.CanalesLitologiaBrecha[i].iIdCanalLitologiaBrecha == CurrentCanalBrecha2.iIdCanalLitologiaBrecha)
                            {
                                sendEnviar.CanalesLitologiaBrecha.RemoveAt(i);
                                sendEnviar.CanalesLitologiaBrecha.Add(CurrentCanalBrecha2);
                                break;
                            }
                    }
                    
                    // The reply string is read as follows. "true" means success: an alert is
                    // shown, the page is popped and the method returns true. A reply starting with
                    // "-1" carries a message after '|'; for example, "-1|text" shows "text". Any
                    // other reply of two or more characters shows a generic error. A reply shorter
                    // than two characters shows nothing, and all non-success cases return false.
                    string kk = await sync.ServiceSendDataCanalGetString(sendEnviar);
                    if (kk.Length >= 2)
                    {
                        IsBusyPopUp = false;
                        if (kk == "true")
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitBrecha), Idiomas.MsgOk);
                            await page.Navigation.PopAsync();
                            return true;
                        }
                        else if (kk.Substring(0, 2) == "-1")
                        {
                            string[] com = kk.Split('|');
                            await page.DisplayAlert(Idiomas.TitPelbefenError, com[1], Idiomas.MsgOk);
                        }
                        else
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                    }
                    return false;
                }
                else
                {
                    // Offline save inserts a new record or updates the existing one in SQLite.
                    // After the success alert it calls UpdateExportado for the channel, then pops
                    // the page.
                    if (CurrentCanalBrecha == null)
                    {
                        CanalLitologiaBrechaEnt tipoRegistro = FillCanalBrecha(Guid.NewGuid(), Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate(), null, null);
                        await _sqliteServiceCanalLitologiaBrechaEnt.Insert(tipoRegistro);
                    }
                    else
                    {
                        CanalLitologiaBrechaEnt tipoRegistro = FillCanalBrecha((System.Guid)CurrentCanalBrecha.iIdCanalLitologiaBrecha, CurrentCanalBrecha.vUsuarioCreacion, CurrentCanalBrecha.dFechaCreacion, Variables.CurrentUsuario.vUsuario, new General().GetCurrentDate());
                        await _sqliteServiceCanalLitologiaBrechaEnt.Update(tipoRegistro);
                    }
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgGuardarRegistroTipoOk, Idiomas.TitCanal, Idiomas.TitBrecha), Idiomas.MsgOk);

                    await new SqliteServiceCanalEnt().UpdateExportado((System.Guid)CurrentCanal.iIdCanal);
                    await page.Navigation.PopAsync();
                    return true;
                }
            }
            catch (Exception ex)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusyPopUp = false;
                EnEjecucion = false;
            }
            return false;
        }
        /// <summary>
        /// Builds the record from the current selections. Composition is optional
        /// (null-conditional), while component, texture, mineral, alteration, intensity and
        /// CurrentMuestra are dereferenced directly, so the non-null checks in ValidateBrecha must
        /// pass first. Both new and edited records get fVersion 1, bExportado false and bActivo
        /// true.
        /// </summary>
        private CanalLitologiaBrechaEnt FillCanalBrecha(Guid idCanalBrecha, string usuarioCreacion, DateTime fechaCreacion, string usuarioModif, DateTime? fechaModif)
        {
            ComposicionBrechaEnt _ComposicionBrecha = SelectedComposicionBrecha;
            TexturaBrechaEnt _TexturaBrecha = SelectedTexturaBrecha;
            AlteracionEnt _Alteracion = SelectedAlteracion;
            AlteracionIntensidadEnt _Intensidad = SelectedIntensidad;
            MineralEnt _Mineral = SelectedMineral;
            // Reads the backing field, which holds the same value as SelectedComponente.
            SistemaPrefijoEnt _selectedComponente = selectedComponente;
            return new CanalLitologiaBrechaEnt
            {
                iIdCanalLitologiaBrecha = idCanalBrecha,
                iIdCanal = CurrentCanal.iIdCanal,
                iIdMuestra = CurrentMuestra.iIdMuestra,
                fDesde = double.Parse(Desde.ParseCultureString()),
                fHasta = double.Parse(Hasta.ParseCultureString()),
                iIdComponente = _selectedComponente.iIdSistemaPrefijo,
                iIdComposicionBrecha = _ComposicionBrecha?.iIdComposicionBrecha,
                iIdTexturaBrecha = _TexturaBrecha.iIdTexturaBrecha,
                iIdMineral = _Mineral.iIdMineral,
                iIdAlteracion = _Alteracion.iIdAlteracion,
                iIdAlteracionIntensidad = _Intensidad.iIdAlteracionIntensidad,
                fVersion = 1,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = usuarioCreacion,
                dFechaCreacion = fechaCreacion,
                vUsuarioModificacion = usuarioModif,
                dFechaModificacion = fechaModif
            };
        }
        /// <summary>
        /// Does nothing unless a record is being edited and the user confirms. Online, it fetches
        /// the channel's breccia list, sets bExportado false on each entry, removes the record with
        /// the same id and sends the whole channel with SendTask PurgeRegister and the reduced
        /// list. The page is popped only when ServiceSendDataCanal returns true. Offline, it
        /// removes the local row and pops. Exceptions show their message.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentCanalBrecha != null)
                {
                    if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, String.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitBrecha), Idiomas.MsgSi, Idiomas.MsgNo))
                    {
                        if (Variables.OnLine)
                        {
                            List<CanalLitologiaBrechaEnt> lstDelete = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            lstDelete.ForEach(x => x.bExportado = false);
                            CanalLitologiaBrechaEnt eliminar = lstDelete.Where(x => x.iIdCanalLitologiaBrecha == CurrentCanalBrecha.iIdCanalLitologiaBrecha).FirstOrDefault();
                            lstDelete.Remove(eliminar);

                            SynchronizationViewModel sync = new SynchronizationViewModel(null);
                            EnviarCanalesEnt sendEnviar = new EnviarCanalesEnt();
                            CanalEnt canal = new CanalEnt();
                            sendEnviar.Sede = Variables.CurrentSede;
                            canal = CurrentCanal;
                            canal.Status = true;
                            canal.SendTask = (int)Variables.SendTask.PurgeRegister;
                            sendEnviar.Canal = canal;
                            sendEnviar.CanalesSurvey = await processDataServer.GetAllCanalSurvey(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesLitologia = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesLitologiaBrecha = lstDelete;
                            sendEnviar.CanalesAssay = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesAlteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesMineralogia = await processDataServer.GetAllCanalMineralogia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            sendEnviar.CanalesEstructura = await processDataServer.GetAllCanalEstructura(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                            if (await sync.ServiceSendDataCanal(sendEnviar))
                            {
                                await page.Navigation.PopAsync();
                            }
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                        }
                        else
                        {
                            await _sqliteServiceCanalLitologiaBrechaEnt.Remove(CurrentCanalBrecha);
                            await page.Navigation.PopAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }
        /// <summary>
        /// Overlap test that ignores the component. An existing interval conflicts when it contains
        /// the new start (start inclusive, end exclusive) or strictly contains the new end. It does
        /// not test the case where the new interval encloses an existing one. Its message uses
        /// SelectedComponente.vDescripcion, so a selected component is needed whenever a match is
        /// found.
        /// </summary>
        private bool OnValidaRangos_old(double? desde, double? hasta, List<CanalLitologiaBrechaEnt> tramos)
        {
            bool validacion = false;
            foreach (CanalLitologiaBrechaEnt obj in tramos)
            {
                if (obj.fDesde <= desde && obj.fHasta > desde)
                {
                    validacion = true;
                    MsgValidacionTramos = String.Format(Messages.MsgValidacionTramos, obj.fDesde, obj.fHasta, SelectedComponente.vDescripcion);
                    break;
                }
                else if (obj.fDesde < hasta && obj.fHasta > hasta)
                {
                    validacion = true;
                    MsgValidacionTramos = String.Format(Messages.MsgValidacionTramos, obj.fDesde, obj.fHasta, SelectedComponente.vDescripcion);
                    break;
                }
            }
            return validacion;
        }
        /// <summary>
        /// Detects an exact duplicate: same start, same end and same component, using exact double
        /// equality. For example, with existing 1.0–2.0 on component c, a new 1.0–2.0 on c is
        /// flagged, while 1.0–2.5 is left to OnValidaRangos. Only the first duplicate sets the
        /// message.
        /// </summary>
        private bool OnValidaComponenteRangos(double? desde, double? hasta, List<CanalLitologiaBrechaEnt> tramos, long? iIdComponente)
        {
            bool validacion = false;
            foreach (CanalLitologiaBrechaEnt obj in tramos)
            {
                if (obj.fDesde == desde && obj.fHasta == hasta && obj.iIdComponente == iIdComponente)
                {
                    validacion = true;
                    MsgValidacionComponenteTramos = String.Format(Idiomas.MsgValidacionComponenteTramos, obj.fDesde, obj.fHasta, SelectedComponente.vDescripcion);
                    break;
                }
            }
            return validacion;
        }
        /// <summary>
        /// Detects overlaps within the same component, where existing intervals are end-exclusive.
        /// Take existing 2–4: a new 3–5 hits the first case (2&lt;=3 and 4&gt;3). A new 1–3 hits
        /// the second (2&lt;3 and 4&gt;3). A new 1–5 hits the third (2&gt;=1 and 4&lt;=5). A new
        /// 4–6 matches none, so touching ends are allowed. Lifted comparisons with a null bound are
        /// false, so rows with null bounds never conflict.
        /// </summary>
        private bool OnValidaRangos(double? desde, double? hasta, List<CanalLitologiaBrechaEnt> tramos, long? iIdComponente)
        {
            bool validacion = false;
            foreach (CanalLitologiaBrechaEnt obj in tramos)
            {
                if ((obj.fDesde <= desde) && (obj.fHasta > desde) && (obj.iIdComponente == iIdComponente))
                {
                    validacion = true;
                    MsgValidacionTramos = String.Format(Idiomas.MsgValidacionCruceTramos, obj.fDesde, obj.fHasta);
                    break;
                }
                else if ((obj.fDesde < hasta) && (obj.fHasta > hasta) && (obj.iIdComponente == iIdComponente))
                {
                    validacion = true;
                    MsgValidacionTramos = String.Format(Idiomas.MsgValidacionCruceTramos, obj.fDesde, obj.fHasta);
                    break;
                }
                // The new interval fully contains the existing one.
                else if ((obj.fDesde >= desde) && (obj.fHasta <= hasta) && (obj.iIdComponente == iIdComponente))
                {
                    validacion = true;
                    MsgValidacionTramos = String.Format(Idiomas.MsgValidacionCruceTramos, obj.fDesde, obj.fHasta);
                    break;
                }
            }
            return validacion;
        }
        /// <summary>
        /// Checks run in a fixed order: Desde and Hasta are numeric, Hasta is greater than Desde,
        /// there is no duplicate or overlap (only when a component is selected and something
        /// changed), a sample has exactly these bounds, and that sample's lithology abbreviation
        /// contains "BX". Only then are the required selections checked. Every failure clears
        /// IsBusyPopUp, shows an alert and returns false. Any exception returns false without an
        /// alert.
        /// </summary>
        private async Task<bool> ValidateBrecha()
        {
            try
            {
                double result1;
                double result2;
                // double.TryParse here uses the current culture.
                if (!double.TryParse(Desde, out result1))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                    return false;
                }
                if (!double.TryParse(Hasta, out result2))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                    return false;
                }
                // Equal bounds are rejected too: Desde 2 and Hasta 2 fail here.
                if (result2 <= result1)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                    return false;
                }
                if (SelectedComponente != null)
                {
                    // The overlap checks are skipped only when editing with the same range text
                    // and the same component. For a new record, auxDesde and auxHasta are empty
                    // and never equal a number's text, so the checks always run.
                    if (!(auxDesde == result1.ToString() && auxHasta == result2.ToString() && auxiIdComponente == SelectedComponente.iIdSistemaPrefijo))
                    {
                        List<CanalLitologiaBrechaEnt> todos = new List<CanalLitologiaBrechaEnt>();
                        if (Variables.OnLine)
                            todos = await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        else
                            todos = await _sqliteServiceCanalLitologiaBrechaEnt.GetByCanal((System.Guid)CurrentCanal.iIdCanal);
                        // The record being edited is removed from the comparison set so it cannot
                        // conflict with itself.
                        if (CurrentCanalBrecha != null)
                            todos = todos.Where(x => x.iIdCanalLitologiaBrecha != CurrentCanalBrecha.iIdCanalLitologiaBrecha).ToList();
                        
                        //Tramo dentro de Tramos(Reporte de mensaje: De x a y tramo ya registrado)
                        if (OnValidaComponenteRangos(result1, result2, todos, SelectedComponente.iIdSistemaPrefijo))
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionComponenteTramos, Idiomas.MsgOk);
                            return false;
                        }
                        //Cruce de Tramos(Reporte de mensaje: De x a y hay cruce de tramos)
                        if (OnValidaRangos(result1, result2, todos, SelectedComponente.iIdSistemaPrefijo))
                        {
                            IsBusyPopUp = false;
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                            return false;
                        }
                    }
                }

                //obtener muestras
                MuestraEnt muestra = null;
                // The sample must match the bounds exactly. For example, Desde 1.0 and Hasta 2.0
                // with only a 0.0–2.0 sample finds nothing and is rejected with
                // MsgTramoSinMuestra.
                if (Variables.OnLine)
                {
                    List<MuestraEnt> muestras = await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                    muestra = muestras.Where(x => x.fDesde == result1 && x.fHasta == result2 && x.iIdCanal == CurrentCanal.iIdCanal).FirstOrDefault();
                }
                else
                {
                    muestra = await _sqliteServiceMuestraEnt.GetByFromTo(result1, result2, (System.Guid)CurrentCanal.iIdCanal);
                }
                if (muestra == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgTramoSinMuestra, result1, result2), Idiomas.MsgOk);
                    return false;
                }
                else
                {
                    //por cada muestra verificar litologia tenga un tipo = BX
                    CanalLitologiaEnt CanalLitologia = null;
                    if (Variables.OnLine)
                    {
                        List<CanalLitologiaEnt> canalLitologias = await processDataServer.GetAllCanalLitologia(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        CanalLitologia = canalLitologias.Where(x => x.iIdCanal == CurrentCanal.iIdCanal && x.iIdMuestra == muestra.iIdMuestra).FirstOrDefault();
                    }
                    else
                    {
                        CanalLitologia = await _sqliteServiceCanalLitologiaEnt.GetByCanalAndMuestra(CurrentCanal.iIdCanal, muestra.iIdMuestra);
                    }
                    // When the sample has no lithology row, or its lithology is not found, this
                    // block is skipped and the interval is rejected below.
                    CurrentMuestra = null;
                    // CurrentMuestra is cleared just above, so a sample from an earlier validation
                    // is never reused. It stays null unless the lithology checks below succeed.
                    if (CanalLitologia != null)
                    {
                        LitologiaEnt litologia = null;
                        if (Variables.OnLine)
                        {
                            List<LitologiaEnt> litologias = await processDataServer.GetAllLitologia(Variables.CurrentSede, "es-PE");
                            litologia = litologias.Where(x => x.iIdLitologia == CanalLitologia.iIdLitologia).FirstOrDefault();
                        }
                        else
                        {
                            LitologiaEnt ent = new LitologiaEnt();
                            ent.iIdLitologia = CanalLitologia.iIdLitologia;
                            litologia = await _sqliteServiceLitologiaEnt.Get(ent);
                        }
                        if (litologia != null)
                        {
                            // Case-insensitive substring test: abbreviations such as "bx" or "BXH"
                            // pass. A null vAbreviatura throws, which the outer catch turns into a
                            // silent false.
                            if (litologia.vAbreviatura.ToUpper().Contains("BX"))
                                CurrentMuestra = muestra;
                            else
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgTramoSinMuestraTipoBrecha, result1, result2), Idiomas.MsgOk);
                                return false;
                            }
                        }
                    }
                    // A null CurrentMuestra here means the sample had no lithology row, or its
                    // lithology was not found.
                    if (CurrentMuestra == null)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, String.Format(Idiomas.MsgTramoSinMuestraTipoBrecha, result1, result2), Idiomas.MsgOk);
                        return false;
                    }
                }

                // The component is checked only after the sample checks. With no component
                // selected, the overlap step was skipped, and the user sees sample errors before
                // being asked for a component.
                if (SelectedComponente == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelComponente, Idiomas.MsgOk);
                    return false;
                }

                if (SelectedTexturaBrecha == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelTexturaBrecha, Idiomas.MsgOk);
                    return false;
                }
                if (SelectedMineral == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelMineral, Idiomas.MsgOk);
                    return false;
                }
                if (SelectedAlteracion == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelAlteracion, Idiomas.MsgOk);
                    return false;
                }
                if (SelectedIntensidad == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.TitSelIntensidad, Idiomas.MsgOk);
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Loads all local prefixes of entity 81. Unlike the other fill helpers, it neither filters
        /// by bActivo nor sorts.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> prefijoEnts = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            prefijoEnts = prefijoEnts.Where(x => x.iIdSistemaEntidad == 81).ToList();
            TiposRegistro = prefijoEnts.ToObservableCollection();
        }
        /// <summary>
        /// Fills only the private master list. The bound list is filtered from it when a component
        /// is selected.
        /// </summary>
        private async Task FillComposicionesBrecha()
        {
            IList<ComposicionBrechaEnt> composicionBrechaEnts = await _sqliteServiceComposicionBrechaEnt.GetAll();
            _ComposicionesBrecha = composicionBrechaEnts.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
        }
        /// <summary>
        /// Same as compositions: only the master list is filled, later filtered by the
        /// SelectedComponente setter.
        /// </summary>
        private async Task FillTexturasBrecha()
        {
            IList<TexturaBrechaEnt> texturaBrechaEnts = await _sqliteServiceTexturaBrechaEnt.GetAll();
            _TexturasBrecha = texturaBrechaEnts.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
        }
        /// <summary>
        /// Components are the active prefixes of entity 62, sorted by abbreviation, matching the
        /// online branch.
        /// </summary>
        private async Task FillComponentes()
        {
            IList<SistemaPrefijoEnt> componenteEnts = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Componentes = componenteEnts.Where(x => x.bActivo == true && x.iIdSistemaEntidad == 62).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
        }
        /// <summary>
        /// This helper and the two after it replace the bound lists with active entries sorted by
        /// abbreviation, matching the filters of the online branch.
        /// </summary>
        private async Task FillIntensidades()
        {
            IList<AlteracionIntensidadEnt> todos = await _sqliteServiceAlteracionIntensidadEnt.GetAll();
            Intensidades = todos.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
        }
        private async Task FillAlteraciones()
        {
            IList<AlteracionEnt> todos = await _sqliteServiceAlteracionEnt.GetAll();
            Alteraciones = todos.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
        }
        private async Task FillMinerales()
        {
            IList<MineralEnt> todos = await _sqliteServiceMineralEnt.GetAll();
            Minerales = todos.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToList().ToObservableCollection();
        }
        /// <summary>
        /// Created on first access and reused. The Command runs SaveCommandExecute and discards its
        /// bool result.
        /// </summary>
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));
        private ICommand _saveCommand;

        /// <summary>
        /// Created on first access and reused.
        /// </summary>
        public ICommand DeleteCommand => _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));
        private ICommand _deleteCommand;

        /// <summary>
        /// Pushes ListSearchCanalesPage on top of the stack rather than popping back.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchCanalesPage())));
        private ICommand _finishCommand;

        public delegate void DelegateOptionMenu(int value);
        /// <summary>
        /// Raised by OnAppearing with 1 for a new record and 2 for an edit.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        /// <summary>
        /// Bound as raw text. ValidateBrecha parses it, and FillCanalBrecha parses it again when
        /// building the record.
        /// </summary>
        public string Desde
        {
            get { return desde; }
            set { SetProperty(ref desde, value); }
        }
        public string Hasta
        {
            get { return hasta; }
            set { SetProperty(ref hasta, value); }
        }
        ObservableCollection<SistemaPrefijoEnt> componentes;
        public ObservableCollection<SistemaPrefijoEnt> Componentes
        {
            get { return componentes; }
            set { SetProperty(ref componentes, value); }
        }
        SistemaPrefijoEnt selectedComponente;
        /// <summary>
        /// After assignment, a non-null component (with Componentes non-null) refilters
        /// compositions and textures from the master lists by iIdComponente. It also clears their
        /// selections and display texts, so every component change forces those two to be picked
        /// again. Setting null leaves lists and selections untouched. Clear empties the old
        /// collection before it is replaced.
        /// </summary>
        public SistemaPrefijoEnt SelectedComponente
        {
            get { return selectedComponente; }
            set
            {
                SetProperty(ref selectedComponente, value);
                if (Componentes != null)
                {
                    var componente = selectedComponente;
                    if (componente != null)
                    {
                        List<ComposicionBrechaEnt> nuevos = _ComposicionesBrecha.Where(x => x.iIdComponente== componente.iIdSistemaPrefijo).ToList();
                        ComposicionesBrecha.Clear();
                        ComposicionesBrecha = nuevos.ToObservableCollection();
                        List<TexturaBrechaEnt> nuevos2 = _TexturasBrecha.Where(x => x.iIdComponente == componente.iIdSistemaPrefijo).ToList();
                        TexturasBrecha.Clear();
                        TexturasBrecha = nuevos2.ToObservableCollection();
                        SelectedComposicionBrecha = null;
                        ComposicionBrechaText = string.Empty;
                        SelectedTexturaBrecha = null;
                        TexturaBrechaText = string.Empty;
                    }
                }
            }
        }
        ObservableCollection<ComposicionBrechaEnt> composicionesBrecha;
        public ObservableCollection<ComposicionBrechaEnt> ComposicionesBrecha
        {
            get { return composicionesBrecha; }
            set { SetProperty(ref composicionesBrecha, value); }
        }
        ComposicionBrechaEnt selectedComposicionBrecha;
        /// <summary>
        /// Optional: it is not checked in ValidateBrecha, and FillCanalBrecha stores a null id when
        /// nothing is chosen.
        /// </summary>
        public ComposicionBrechaEnt SelectedComposicionBrecha
        {
            get { return selectedComposicionBrecha; }
            set { SetProperty(ref selectedComposicionBrecha, value); }
        }
        ObservableCollection<TexturaBrechaEnt> texturasBrecha;
        public ObservableCollection<TexturaBrechaEnt> TexturasBrecha
        {
            get { return texturasBrecha; }
            set { SetProperty(ref texturasBrecha, value); }
        }
        TexturaBrechaEnt selectedTexturaBrecha;
        public TexturaBrechaEnt SelectedTexturaBrecha
        {
            get { return selectedTexturaBrecha; }
            set { SetProperty(ref selectedTexturaBrecha, value); }
        }
        ObservableCollection<MineralEnt> minerales;
        public ObservableCollection<MineralEnt> Minerales
        {
            get { return minerales; }
            set { SetProperty(ref minerales, value); }
        }
        MineralEnt selectedMineral;
        public MineralEnt SelectedMineral
        {
            get { return selectedMineral; }
            set { SetProperty(ref selectedMineral, value); }
        }
        ObservableCollection<AlteracionIntensidadEnt> intensidades;
        public ObservableCollection<AlteracionIntensidadEnt> Intensidades
        {
            get { return intensidades; }
            set { SetProperty(ref intensidades, value); }
        }
        AlteracionIntensidadEnt selectedIntensidad;
        public AlteracionIntensidadEnt SelectedIntensidad
        {
            get { return selectedIntensidad; }
            set { SetProperty(ref selectedIntensidad, value); }
        }
        ObservableCollection<AlteracionEnt> alteraciones;
        public ObservableCollection<AlteracionEnt> Alteraciones
        {
            get { return alteraciones; }
            set { SetProperty(ref alteraciones, value); }
        }
        AlteracionEnt selectedAlteracion;
        public AlteracionEnt SelectedAlteracion
        {
            get { return selectedAlteracion; }
            set { SetProperty(ref selectedAlteracion, value); }
        }
        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }
        SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// Navigates to the channel page for the chosen record type when the new value differs from
        /// aux, is non-null and CurrentCanal is set. Since aux is only assigned during load,
        /// choosing the load-time type again never navigates.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (aux != SelectedTiposRegistro)
                {
                    if (SelectedTiposRegistro != null)
                    {
                        if (CurrentCanal != null)
                        {
                            NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);
                        }
                    }
                }
            }
        }
        public string VCanal
        {
            get { return vCanal; }
            set
            {
                SetProperty(ref vCanal, value);
            }
        }
        public string componenteText = string.Empty;
        /// <summary>
        /// Display text for the selected component. It is set during load and is not cleared by the
        /// SelectedComponente setter.
        /// </summary>
        public string ComponenteText
        {
            get { return componenteText; }
            set { SetProperty(ref componenteText, value); }
        }
        public string composicionBrechaText = string.Empty;
        /// <summary>
        /// Display text for the composition. The SelectedComponente setter clears it whenever a
        /// component is chosen.
        /// </summary>
        public string ComposicionBrechaText
        {
            get { return composicionBrechaText; }
            set { SetProperty(ref composicionBrechaText, value); }
        }
        public string texturaBrechaText = string.Empty;
        /// <summary>
        /// Display text for the texture. Like the composition text, it is cleared on every
        /// component selection.
        /// </summary>
        public string TexturaBrechaText
        {
            get { return texturaBrechaText; }
            set { SetProperty(ref texturaBrechaText, value); }
        }
        public string mineralText = string.Empty;
        /// <summary>
        /// Display text for the mineral. This text, AlteracionText and IntensidadText are only set
        /// during load when editing.
        /// </summary>
        public string MineralText
        {
            get { return mineralText; }
            set { SetProperty(ref mineralText, value); }
        }
        public string alteracionText = string.Empty;
        public string AlteracionText
        {
            get { return alteracionText; }
            set { SetProperty(ref alteracionText, value); }
        }
        public string intensidadText = string.Empty;
        public string IntensidadText
        {
            get { return intensidadText; }
            set { SetProperty(ref intensidadText, value); }
        }
        /// <summary>
        /// Labels with "(*)" mark the fields ValidateBrecha requires: Desde, Hasta, component,
        /// texture, mineral, alteration and intensity. Composition has no marker and is optional.
        /// </summary>
        public string TitNroCanal { get { return String.Format("{0}: ", Idiomas.TitNroCanal); } }
        public string TitOpciones { get { return String.Format("{0}: ", Idiomas.TitOpciones); } }
        public string TitDesde { get { return String.Format("{0} (*)", Idiomas.TitDesde); } }
        public string TitHasta { get { return String.Format("{0} (*)", Idiomas.TitHasta); } }
        public string TitComponente { get { return String.Format("{0} (*)", Idiomas.TitComponente); } }
        public string TitSelComponente { get { return Idiomas.TitSelComponente; } }
        public string TitComposicionBrecha { get { return Idiomas.TitComposicionBrecha; } }
        public string TitSelComposicionBrecha { get { return Idiomas.TitSelComposicionBrecha; } }
        public string TitTexturaBrecha { get { return String.Format("{0} (*)", Idiomas.TitTexturaBrecha); } }
        public string TitSelTexturaBrecha { get { return Idiomas.TitSelTexturaBrecha; } }
        public string TitMineral { get { return String.Format("{0} (*)", Idiomas.TitMineral); } }
        public string TitSelMineral { get { return Idiomas.TitSelMineral; } }
        public string TitAlteracion { get { return String.Format("{0} (*)", Idiomas.TitAlteracion); } }
        public string TitSelAlteracion { get { return Idiomas.TitSelAlteracion; } }
        public string TitIntensidad { get { return String.Format("{0} (*)", Idiomas.TitIntensidad); } }
        public string TitSelIntensidad { get { return Idiomas.TitSelIntensidad; } }
    }
}
