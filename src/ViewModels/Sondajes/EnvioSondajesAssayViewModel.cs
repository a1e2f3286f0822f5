/*
 * Manages the screen for entering or editing one assay sample interval of a drill hole held in
 * CurrentSondaje. On first appearance it loads picker catalogs, from the server through
 * processDataServer when Variables.OnLine is set or from the local store through the Fill helpers
 * otherwise. It then fills the form from CurrentMuestra, or for a new sample proposes the next
 * sample number and start depth from the deepest stored sample. DeleteCommandExecute removes
 * CurrentMuestra. Online, it resends the hole with the remaining assay list, and offline it
 * deletes the local row. Callers set CurrentSondaje, and CurrentMuestra when editing, before the
 * page appears.
 */
using DrameVia.Common;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Plugin.FilePicker.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    public partial class EnvioSondajesAssayViewModel : BaseViewModel
    {
        private bool EnEjecucion;

        /// <summary>
        /// Null means the screen is creating a new sample and non-null means it is editing this
        /// one. OnAppearing and DeleteCommandExecute both branch on it.
        /// </summary>
        public MuestraEnt CurrentMuestra { get; set; }
        /// <summary>
        /// The hole being worked on. OnAppearing reads its vSondaje and iIdSondaje, and
        /// DeleteCommandExecute uses both to look up and resend the hole.
        /// </summary>
        public SondajeEnt CurrentSondaje { get; set; }

        /// <summary>
        /// Raised on first appearance so the page can show its menu: SondajeAssaySave for a new
        /// sample, SondajeAssayRegister for an edit. With no subscriber, the null-conditional call
        /// does nothing.
        /// </summary>
        public event DelegateOptionMenu onOptionsMenu;

        //Servicios Solicitados
        SqliteServiceDespachoTramoEnt _sqliteServiceDespachoTramoEnt;
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;
        SqliteServiceTipoMuestraEnt _sqliteServiceTipoMuestraEnt;
        SqliteServiceSubTipoMuestraEnt _sqliteServiceSubTipoMuestraEnt;
        SqliteServiceProspectoEnt _sqliteServiceProspectoEnt;

        //Control
        string auxDesde = String.Empty;
        /// <summary>
        /// Together with auxDesde and auxMuestra, keeps the values loaded from CurrentMuestra when
        /// editing, so they can be compared with what the user types later.
        /// </summary>
        string auxHasta = String.Empty;
        string MsgValidacionTramos = String.Empty;
        string auxMuestra = String.Empty;

        /// <summary>
        /// Online loading puts every sample subtype here, sorted by description. It is kept
        /// separate from the bound TiposQAQC collection.
        /// </summary>
        ObservableCollection<SubTipoMuestraEnt> _tiposQAQC;

        /// <summary>
        /// Server client used for catalogs and hole data whenever Variables.OnLine is true.
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        //Combos
        List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// Holds the ESTILO1 option picked as the default on load.
        /// </summary>
        SistemaPrefijoEnt aux;
        /// <summary>
        /// Holds the ASSAY record type selected on load.
        /// </summary>
        SistemaPrefijoEnt auxTipo;

        ObservableCollection<ProspectoEnt> _Prospectos;
        ObservableCollection<TipoMuestraEnt> tiposMuestra;
        TipoMuestraEnt selectedTipoMuestra;
        ObservableCollection<ProspectoEnt> prospectos;
        ProspectoEnt selectedProspecto;
        bool isVisibleSondaje;
        bool isVisibleDuplicado;
        bool isVisibleQaqcBlanco;
        ObservableCollection<SubTipoMuestraEnt> tiposQAQC;
        SubTipoMuestraEnt selectedTiposQAQC;
        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        SistemaPrefijoEnt selectedTiposRegistro;
        ObservableCollection<SistemaPrefijoEnt> opciones;
        SistemaPrefijoEnt selectedOpcion;

        /// <summary>
        /// Backing fields for the form text. Numeric depths and sample numbers are stored here as
        /// strings produced by ToString.
        /// </summary>
        string muestra = String.Empty;
        string desde = String.Empty;
        string hasta = String.Empty;
        string longitud = String.Empty;
        string observacion = String.Empty;
        string muestraPrecedente = String.Empty;
        string original = String.Empty;
        string comentario = String.Empty;
        string vSondaje = String.Empty;
        public string tipoMuestraText = String.Empty;
        public string tipoQAQCText = String.Empty;
        public string vetaText = String.Empty;

        #region Command
        ICommand _saveCommand;

        ICommand _deleteCommand;

        ICommand _finishCommand;

        #endregion

        /// <summary>
        /// Creates the SQLite services and empty collections. Bindings therefore see valid lists
        /// before OnAppearing fills them.
        /// </summary>
        public EnvioSondajesAssayViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceDespachoTramoEnt = new SqliteServiceDespachoTramoEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
            _sqliteServiceTipoMuestraEnt = new SqliteServiceTipoMuestraEnt();
            _sqliteServiceSubTipoMuestraEnt = new SqliteServiceSubTipoMuestraEnt();
            _sqliteServiceProspectoEnt = new SqliteServiceProspectoEnt();

            Prefijos = new List<SistemaPrefijoEnt>();
            TiposQAQC = new ObservableCollection<SubTipoMuestraEnt>();
            Prospectos = new ObservableCollection<ProspectoEnt>();
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // The page-name marker stops later appearances from reloading catalogs and overwriting
            // entered values. This return happens before IsBusy is set, so no busy state is left
            // behind.
            if (Variables.CurrentPage == "EnvioSondajesAssayViewModel") return;

            Variables.CurrentPage = "EnvioSondajesAssayViewModel";
            IsBusy = true;

            IsVisibleSondaje = true;
            IsVisibleDuplicado = false;
            IsVisibleQaqcBlanco = false;

            try
            {
                if (CurrentSondaje != null)
                {
                    // Refreshes the hole's fVersion from the current stored version and clears the
                    // relogging flag before any edit is made.
                    CurrentSondaje.fVersion = await new DrameVia.Common.General().obtenerVersionActualSondaje(CurrentSondaje);
                    CurrentSondaje.bEsRelogueo = false;
                }

                if (CurrentMuestra == null)
                    onOptionsMenu?.Invoke(NavigationMenu.SondajeAssaySave);
                else
                    onOptionsMenu?.Invoke(NavigationMenu.SondajeAssayRegister);

                VSondaje = CurrentSondaje.vSondaje;

                // Both branches pick the same defaults, the ASSAY record type and the ESTILO1
                // option. Only the source of the catalogs differs.
                if (Variables.OnLine)
                {
                    Prefijos = new List<SistemaPrefijoEnt>();
                    // Merges the TIPO_FORMATO and VISIBILIDAD catalogs into one Prefijos list.
                    // Record types are then picked from it by iIdSistemaEntidad.
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)EnumCatalogo.TIPO_FORMATO, "es-PE"))
                    {
                        Prefijos.Add(item);
                    }
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)EnumCatalogo.VISIBILIDAD, "es-PE"))
                    {
                        Prefijos.Add(item);
                    }

                    await Task.Delay(500);

                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == (long)EnumSistemaEntidad.TIPO_FORMATO).ToObservableCollection();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (long)EnumTipoFormato.ASSAY).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    aux = opciones.Where(x => x.iIdSistemaPrefijo == (long)EnumDefecto.ESTILO1).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (long)EnumDefecto.ESTILO1).FirstOrDefault();

                    var tiposMuestra = new List<TipoMuestraEnt>();
                    var mym = await processDataServer.GetAllTipoMuestra(Variables.CurrentSede, "es-PE");
                    // Builds the sample-type list in three groups. First come field-entry types
                    // other than packer duplicate and packer blank. Next, because && binds tighter
                    // than ||, come field-entry packer duplicates plus packer blanks of any entry
                    // type. Last come diamond-drill types entered upstream by the client.
                    var currentIngreso = mym.Where(x => x.iIdTipoMuestraIngreso == (int)EnumTipoIngresoMuestra.CAMPO && x.iIdTipoMuestra != (int)EnumTipoMuestra.PACKER_DUPLICADO && x.iIdTipoMuestra != (int)EnumTipoMuestra.PACKER_BLANCO).ToList();
                    tiposMuestra.AddRange(currentIngreso);

                    var currentQAQCDuplicado = mym.Where(x => (x.iIdTipoMuestraIngreso == (int)EnumTipoIngresoMuestra.CAMPO && x.iIdTipoMuestra == (int)EnumTipoMuestra.PACKER_DUPLICADO) || x.iIdTipoMuestra == (int)EnumTipoMuestra.PACKER_BLANCO).ToList();
                    tiposMuestra.AddRange(currentQAQCDuplicado);

                    var current = mym.Where(x => x.iIdTipoMuestraIngreso == (int)EnumTipoIngresoMuestra.ARRIBA_CLIENTE && x.iIdTipoMuestra == (int)EnumTipoMuestra.DIAMANTINA).ToList();
                    tiposMuestra.AddRange(current);

                    TiposMuestra = tiposMuestra.ToObservableCollection();

                    // Defaults to the client-side diamond type. If none exists the selection stays
                    // null and TipoMuestraText is not set.
                    SelectedTipoMuestra = tiposMuestra.Where(x => x.iIdTipoMuestraIngreso == (int)EnumTipoIngresoMuestra.ARRIBA_CLIENTE && x.iIdTipoMuestra == (int)EnumTipoMuestra.DIAMANTINA).FirstOrDefault();

                    if (SelectedTipoMuestra != null)
                        TipoMuestraText = SelectedTipoMuestra.vDescripcion;

                    var tiposubmuestra = await processDataServer.GetAllSubTipoMuestra(Variables.CurrentSede, "es-PE");
                    tiposubmuestra = tiposubmuestra.OrderBy(x => x.vDescripcion).ToList();

                    _tiposQAQC = tiposubmuestra.ToObservableCollection();

                    var VarProspectos = await processDataServer.GetAllProspecto(Variables.CurrentSede, "es-PE");
                    // Adds a "--" placeholder that is active and tied to the current project, so
                    // it survives the filter below and sorts by its description with the real
                    // entries.
                    VarProspectos.Add(new ProspectoEnt
                    {
                        vAbreviatura = "--", vDescripcion = Idiomas.MsgInitPicker, bActivo = true, iIdProyecto = Variables.CurrentProyecto.iIdProyecto
                    });
                    // Keeps only active prospects of the current project, ordered by description.
                    Prospectos = VarProspectos.Where(x => x.bActivo == true && x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto).OrderBy(e => e.vDescripcion).ToObservableCollection();
                }
                else
                {
                    await FillTiposRegistro();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (long)EnumTipoFormato.ASSAY).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    aux = opciones.Where(x => x.iIdSistemaPrefijo == (long)EnumDefecto.ESTILO1).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (long)EnumDefecto.ESTILO1).FirstOrDefault();

                    await FillTiposMuestra();
                    await FillAllTiposQAQC();
                    await FillProspectos();
                }

                //Cuando son registros cargados desde interfaz, se procede a validar si tiene algún valor para mostrar los datos en pantalla.
                if (CurrentMuestra != null)
                {
                    // Edit mode fills the form from the stored sample. Longitud is fHasta minus
                    // fDesde, so 12.5 to 14 gives "1.5".
                    Muestra = CurrentMuestra.vMuestra.ToString();
                    Desde = CurrentMuestra.fDesde.ToString();
                    Hasta = CurrentMuestra.fHasta.ToString();
                    auxDesde = Desde;
                    auxHasta = Hasta;
                    Longitud = ((CurrentMuestra.fHasta - CurrentMuestra.fDesde)).ToString();
                    auxMuestra = Muestra;

                    await Task.Delay(250);

                    // Matches the stored prospect by iIdProspecto. If it is not in the loaded
                    // list, the selection is null and VetaText is left unchanged.
                    SelectedProspecto = prospectos.Where(x => x.iIdProspecto == CurrentMuestra.iIdProspecto).FirstOrDefault();

                    Observacion = CurrentMuestra.vObservacion;

                    if (SelectedTipoMuestra != null)
                        TipoMuestraText = SelectedTipoMuestra.vDescripcion;

                    // TipoQAQCText shows the subtype abbreviation, while the other two texts show
                    // descriptions.
                    if (SelectedTiposQAQC != null)
                        TipoQAQCText = SelectedTiposQAQC.vAbreviatura;

                    if (SelectedProspecto != null)
                        VetaText = SelectedProspecto.vDescripcion;
                }
                else
                {
                    //Si no han registrado datos, procedo a capturar información importante para completar los datos.
                    var UltimaMuestra = (await _sqliteServiceMuestraEnt.GetBySondaje(CurrentSondaje.iIdSondaje)).OrderByDescending(x => x.fHasta).FirstOrDefault();

                    // A new sample continues from the deepest sample stored locally, chosen by
                    // fHasta, even in online mode. If the last sample is "1045" ending at 30.5,
                    // Muestra becomes "1046" and Desde "30.5". With no samples, Desde is "0" and
                    // Muestra stays empty. A non-numeric vMuestra makes double.Parse throw, and
                    // the catch below reports it.
                    if (UltimaMuestra != null)
                    {
                        Muestra = ((double.Parse(UltimaMuestra.vMuestra)) + 1).ToString();
                        Desde = UltimaMuestra.fHasta.ToString();
                    }
                    else
                    {
                        Desde = "0";
                    }
                }
            }
            catch (Exception ex)
            {
                // Every load failure ends here as an alert with the exception text. The finally
                // block always clears IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Does nothing when CurrentMuestra is null. Otherwise it asks for confirmation and then
        /// deletes either on the server or locally, depending on Variables.OnLine.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentMuestra != null)
                {
                    var confirmacion = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitAssay), Idiomas.MsgSi, Idiomas.MsgNo);
                    if (confirmacion)
                    {
                        if (Variables.OnLine)
                        {
                            // A hole found on the server with bBloqueado set cannot be changed.
                            // The user is told and the method stops before anything is sent.
                            var currentSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");

                            if (currentSondaje.Count > 0)
                            {
                                if (currentSondaje.FirstOrDefault().bBloqueado)
                                {
                                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                    return;
                                }
                            }

                            // Deletion works by resending the hole's full assay list without the
                            // target sample, with every entry marked not exported. If no
                            // iIdMuestra matches, Remove gets null and the list goes out
                            // unchanged.
                            var muestras = await processDataServer.GetAllSondajeAssay(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                            muestras.ForEach(x => x.bExportado = false);
                            var EliminarMuestra = muestras.Where(x => x.iIdMuestra == CurrentMuestra.iIdMuestra).FirstOrDefault();
                            muestras.Remove(EliminarMuestra);

                            var currentsondaje = new SondajeEnt();
                            var sendEnviarSondaje = new EnviarSondajesEnt();

                            sendEnviarSondaje.Sede = Variables.CurrentSede;
                            // Fetches the hole again and flags it with Status true, SendTask
                            // DESHABILITAR_ENDOFHOLE and bDeleteAssay, so the send is treated as
                            // an assay deletion.
                            currentsondaje = (await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE")).FirstOrDefault();
                            currentsondaje.Status = true;
                            currentsondaje.SendTask = (int)EnumSendTask.DESHABILITAR_ENDOFHOLE;
                            sendEnviarSondaje.Sondaje = currentsondaje;

                            sendEnviarSondaje.Sondaje.bDeleteAssay = true;
                            sendEnviarSondaje.SondajesAssay = muestras;
                            // A SynchronizationViewModel with no page is used only to send. On
                            // success the user goes to the hole's assay list, and a false result
                            // shows a not-deleted alert.
                            SynchronizationViewModel sendSondajes = new SynchronizationViewModel(null);
                            if (await sendSondajes.ServiceSendDataSondajeVersion(sendEnviarSondaje))
                            {
                                await page.Navigation.PushAsync(new ListEnvioSondajesAssayPage(CurrentSondaje));
                            }
                            else
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                            }
                        }
                        else
                        {
                            // Offline, removes the local sample and updates the hole's exported
                            // state locally. The user then returns to the assay list.
                            await _sqliteServiceMuestraEnt.Remove(CurrentMuestra);
                            await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);

                            await page.Navigation.PushAsync(new ListEnvioSondajesAssayPage(CurrentSondaje));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures from either path, including the server calls, appear as an alert with
                // the exception message.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }
    }
}
