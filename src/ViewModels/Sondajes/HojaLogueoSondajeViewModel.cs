/*
 * Builds a drill-hole logging sheet as a PDF, from the server when online or from local SQLite
 * data when offline. On appearing it loads prefix records into registration types and options,
 * selects the defaults and, online, loads the active report fields the user can pick as tokens,
 * then restores the user's saved token selection. Online generation saves that selection as a
 * preference, sends the sorted field codes to the server and turns the returned XML rows into
 * dynamic rows. Offline generation first rebuilds the interval table for the current hole and
 * version in SQLite, then reads it back and maps each entity's properties into rows. Both paths
 * hand the rows to the PDF exporter and publish the file path, while the aux and auxTipo fields
 * keep the default selections from triggering navigation.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Models.General;
using DrameVia.Models.Utilitario;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes

{
    public class HojaLogueoSondajeViewModel : BaseViewModel
    {
        /// <summary>
        /// Created only on the offline path in OnAppearing, just before FillTiposRegistro reads
        /// from it.
        /// </summary>
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        /// <summary>
        /// Combined prefix records; the registration types are filtered from it, and the
        /// SelectedTiposRegistro setter passes it to obtenerOpcionesSondajeLogueo to build the
        /// options.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Rows handed to the PDF exporter, each mapping a column name to its value; it is replaced
        /// on every online generation and in GetDatosHojaLogueoQuery.
        /// </summary>
        List<ExpandoObject> ListaResultado;
        /// <summary>
        /// Last option either set as default or navigated to; the SelectedOpcion setter navigates
        /// only when a new non-null value is a different object from this one.
        /// </summary>
        SistemaPrefijoEnt aux;
        /// <summary>
        /// Registration type chosen as the default on appearing; picking any other type makes the
        /// setter select the first option of the new list.
        /// </summary>
        SistemaPrefijoEnt auxTipo;

        string vSondaje = string.Empty;
        string textLoading = string.Empty;
        /// <summary>
        /// Active report fields loaded online; the preference loader resolves saved codes against
        /// this list, so it must be filled before that loader runs.
        /// </summary>
        List<ReporteCampoEnt> listaRep;
        ICommand _finishCommand;
        ICommand _generarPDFCommand;
        public string filePath;

        public SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// Holds ReporteCampoEnt items only, since guardarPreferencias and GenerarPDFCommandExecute
        /// cast every entry to that type.
        /// </summary>
        public ObservableCollection<object> SelectedTokens { get; set; }

        public ICommand LoadPreferencesCommand { get; set; }
        /// <summary>
        /// Starts with empty prefix, element and token collections so bindings have lists before
        /// OnAppearing fills them.
        /// </summary>
        public HojaLogueoSondajeViewModel(Page page) : base(page)
        {
            this.Title = Idiomas.TitSondajes;
            Prefijos = new List<SistemaPrefijoEnt>();
            ListaElementos = new ObservableCollection<ReporteCampoEnt>();

            SelectedTokens = new ObservableCollection<object>();

            LoadPreferencesCommand = new Xamarin.Forms.Command(OnloadLoadPreferencesCommandExecuted);
        }

        /// <summary>
        /// Restores saved tokens: for the "cboMetal" control the stored value is split on '_', and
        /// each code found in listaRep is added to SelectedTokens, so "A_B" adds the fields coded A
        /// and B and skips unknown codes. It does nothing while the preferences or listaRep are
        /// null, and errors are shown here because the caller does not await it.
        /// </summary>
        private async void OnloadLoadPreferencesCommandExecuted(object obj)
        {
            List<ReporteUsuarioEnt> listaPreferenciasUsuario = new List<ReporteUsuarioEnt>();
            try
            {
            listaPreferenciasUsuario = await processDataServer.GetListPreferenceFiltresByUser(Variables.CurrentSede, "40", Variables.CurrentUsuario.vUsuario);
            if (listaPreferenciasUsuario != null && listaRep != null)

            {
                foreach (var item in listaPreferenciasUsuario)
                {
                    if (item.ControlName.Equals("cboMetal"))
                    {
                        var seleccion = item.ControlValue.Split('_');

                        for (int i = 0; i < seleccion.Length; i++)
                        {
                            var metal = seleccion[i];
                            var sel = new ReporteCampoEnt();

                            sel = listaRep.Find(x => x.vCodigoCampo.Equals(metal));
                            if (sel != null)
                            {
                                SelectedTokens.Add(sel);
                            }
                        }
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
        /// Writes the selection in the format the loader splits: two tokens with codes A and B give
        /// ";cboMetal,A_B", and no tokens give just ";cboMetal,".
        /// </summary>
        async Task guardarPreferencias()
        {
            StringBuilder selection = new StringBuilder();
            var cont = 0;
            selection.Append(";cboMetal,");

            foreach (ReporteCampoEnt item in SelectedTokens)
            {
                selection.AppendFormat("{0}{1}", cont == 0 ? string.Empty : "_", item.vCodigoCampo);
                cont = cont + 1;
            }

            await processDataServer.SavePreferenciaUsuario(Variables.CurrentSede, "40", Variables.CurrentUsuario.vUsuario, selection.ToString());
        }


        /// <summary>
        /// The CurrentPage check stops a repeated appearance from reloading everything and
        /// resetting the selections.
        /// </summary>
        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            if (Variables.CurrentPage == "HojaLogueoSondajeViewModel")
            {
                return;
            }
            Variables.CurrentPage = "HojaLogueoSondajeViewModel";
            NavigateTo.ClearPages(page);
            // IsBusy stays set for the whole load and the finally block clears it even when an
            // alert is shown.
            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    IsVisibleListaElementos = true;
                    if (CurrentSondaje != null)
                        VSondaje = CurrentSondaje.vSondaje;

                    Prefijos = new List<SistemaPrefijoEnt>();
                    // Both prefix groups are merged into Prefijos: the SondajeRegistro group
                    // becomes the registration types, and the whole list is used later to build
                    // the options.
                    var prefijosregistroTokens = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, Enumerados.EnumEntidadRegistro.SondajeRegistro.GetHashCode(), "es-PE");
                    foreach (SistemaPrefijoEnt item in prefijosregistroTokens)
                    {
                        Prefijos.Add(item);
                    }

                    var entidadRegistro = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, Enumerados.EnumEntidadRegistro.Sondaje.GetHashCode(), "es-PE");
                    foreach (SistemaPrefijoEnt item in entidadRegistro)
                    {
                        Prefijos.Add(item);
                    }

                    await Task.Delay(500);
                    // Setting SelectedTiposRegistro fills Opciones through its setter; on the
                    // first load auxTipo is still null, so no option is forced and no navigation
                    // happens.
                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == (long)Enumerados.EnumEntidadRegistro.SondajeRegistro).ToList().ToObservableCollection();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (long)Enumerados.EnumSondajeTipoRegistro.LogueoLitologia).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(100);

                    // aux is set to the default option before SelectedOpcion, so the setter sees
                    // the same object and does not navigate; this relies on opciones having been
                    // filled when the type was set just above.
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == (long)Enumerados.EnumOpciones.ListaSondaje).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (long)Enumerados.EnumOpciones.ListaSondaje).FirstOrDefault();

                    listaRep = new List<ReporteCampoEnt>();
                    listaRep = await processDataServer.GetAllReporteCampo(Variables.CurrentSede, "16", "es-PE");
                    if (listaRep != null)
                    {
                        // Only active fields are offered, and the preference loader starts after
                        // listaRep is ready so saved codes can be resolved.
                        listaRep = listaRep.FindAll(x => x.bActivo);
                        ListaElementos = listaRep.ToObservableCollection();
                        OnloadLoadPreferencesCommandExecuted(null);
                    }
                }
                else
                {
                    // Offline the element list is hidden, so no tokens can be picked and the
                    // offline PDF is exported with an element count of 0.
                    IsVisibleListaElementos = false;
                    _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
                    if (CurrentSondaje != null)
                        VSondaje = CurrentSondaje.vSondaje;

                    await FillTiposRegistro();
                    // Reads the tiposRegistro field directly, which FillTiposRegistro has just
                    // filled through the property.
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (long)Enumerados.EnumSondajeTipoRegistro.LogueoLitologia).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == (long)Enumerados.EnumOpciones.ListaSondaje).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (long)Enumerados.EnumOpciones.ListaSondaje).FirstOrDefault();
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
        /// The IsBusy check ignores taps while a generation is running; every exit, including the
        /// early return for too many tokens, passes through the finally block that clears both busy
        /// flags.
        /// </summary>
        async Task GenerarPDFCommandExecute()
        {
            if (IsBusy)
                return;
            IsBusy = true;
            IsBusyPopUp = true;
            var vSonsaje = string.Empty;
            string vNombreProyecto = string.Empty;
            // Default name, used when no current hole is set.
            string vFileName = "HojaLogueo.pdf";
            string fVersion = "1";

            try
            {
                if (Variables.OnLine)
                {
                    TextLoading = string.Format(Idiomas.MsgGenerando, Idiomas.TitHojaLogueo);
                    // More than 7 elements is rejected before the preference is saved or the
                    // server is called.
                    if (SelectedTokens.Count > 7)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCantidadElementosSel, 7), Idiomas.MsgOk);
                        return;
                    }

                    RespuestaSQLEnt respuestaSQL = new RespuestaSQLEnt();
                    // The selection is stored as a preference even when the server later returns
                    // no rows.
                    await guardarPreferencias();
                    if (CurrentSondaje != null)
                    {
                        vSonsaje = CurrentSondaje.vSondaje;
                        fVersion = CurrentSondaje.fVersion.ToString();
                        // The name follows HojaLogueo_{hole}_v{version}_yyyyMMdd_HHmmss.pdf, with
                        // month, day and time parts padded to two digits from the device clock.
                        vFileName = $"HojaLogueo_{vSonsaje}_v{fVersion}_{DateTime.Now.Year}{DateTime.Now.Month.ToString("00")}{DateTime.Now.Day.ToString("00")}_{DateTime.Now.Hour.ToString("00")}{DateTime.Now.Minute.ToString("00")}{DateTime.Now.Second.ToString("00")}.pdf";
                        var proyecto = await processDataServer.GetAllProyecto(Variables.CurrentSede);
                        if (proyecto != null)
                        {
                            // The project is matched by abbreviation against vNameProject, and the
                            // first match's description is used; with no match the name stays
                            // empty.
                            proyecto = proyecto.FindAll(x => x.vAbreviatura.Equals(CurrentSondaje.vNameProject));

                            if (proyecto != null && proyecto.Count > 0)
                            {
                                vNombreProyecto = proyecto[0].vDescripcion;
                            }
                        }

                    }
                    StringBuilder selection = new StringBuilder();
                    if (SelectedTokens.Count > 0)
                    {
                        List<ReporteCampoEnt> olDto = new List<ReporteCampoEnt>();
                        foreach (ReporteCampoEnt obj in SelectedTokens)
                        {
                            olDto.Add(obj);
                        }

                        // Codes are sent in iOrden order, each followed by ';': tokens with orders
                        // 3 and 1 give "code1;code3;". With no tokens an empty string is sent.
                        olDto.Sort((x, y) => x.iOrden.CompareTo(y.iOrden));

                        foreach (var item in olDto)
                        {
                            selection.AppendFormat("{0};", item.vCodigoCampo);
                        }
                    }

                    respuestaSQL = await processDataServer.GetDatosHojaLogueo(Variables.CurrentSede, vSonsaje, fVersion, selection.ToString(), "es-PE");
                    // A null response, null XML or XML with no rows shows the no-data alert.
                    if (respuestaSQL != null && respuestaSQL.vResultadoXML != null)
                    {
                        IDictionary<string, object> objecto = new ExpandoObject();
                        ListaResultado = new List<ExpandoObject>();

                        XmlDocument doc = new XmlDocument();
                        // A null XmlResolver stops the document from fetching external resources
                        // while loading the server's XML.
                        doc.XmlResolver = null;
                        doc.LoadXml(respuestaSQL.vResultadoXML);

                        // Each NewDataSet/Table element becomes one row whose members are its
                        // child element names with their text as string values, so
                        // <Table><A>1</A></Table> yields A = "1".
                        string strTablaXML = "NewDataSet/Table";
                        foreach (XmlNode n in doc.SelectNodes(strTablaXML))
                        {
                            objecto = new ExpandoObject();
                            foreach (XmlNode d in n.ChildNodes)
                            {
                                objecto.Add(d.Name, d.InnerText);
                            }
                            ListaResultado.Add((ExpandoObject)objecto);
                        }

                        if (ListaResultado.Count > 0)
                        {
                            var objiTextSharp = new PdfiTextSharp();
                            // The number of selected elements is passed to the exporter; the
                            // offline path passes 0.
                            await objiTextSharp.ExportarHojaLogueoPDF(ListaResultado, vNombreProyecto, SelectedTokens.Count, vFileName);
                            FilePath = await objiTextSharp.GetFilePath(string.Empty, vFileName);

                        }
                        else
                            await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgNoHayRegistrosMostrar, Idiomas.MsgOk);
                    }
                    else
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgNoHayRegistrosMostrar, Idiomas.MsgOk);
                    }
                }
                else
                {
                    // Offline generation needs a current hole; without one, only ListaResultado as
                    // it already stands decides between exporting and the no-data alert.
                    if (CurrentSondaje != null)
                    {
                        // The flag is set right before its check, so the interval table is rebuilt
                        // on every offline generation.
                        bProcessSondajeLogueo = true;

                        if (bProcessSondajeLogueo)
                        {
                            await ProcessSondajeLogueo();
                        }
                        vSonsaje = CurrentSondaje.vSondaje;
                        fVersion = CurrentSondaje.fVersion.ToString();
                        vFileName = $"HojaLogueo_{vSonsaje}_v{fVersion}_{DateTime.Now.Year}{DateTime.Now.Month.ToString("00")}{DateTime.Now.Day.ToString("00")}_{DateTime.Now.Hour.ToString("00")}{DateTime.Now.Minute.ToString("00")}{DateTime.Now.Second.ToString("00")}.pdf";

                        List<ProyectoEnt> list = new List<ProyectoEnt>();
                        var proyectoService = new SqliteServiceProyectoEnt();
                        await proyectoService.GetAll();

                        if (!string.IsNullOrEmpty(CurrentSondaje.vNameProject))
                        {
                            vNombreProyecto = CurrentSondaje.vNameProject.Trim();
                        }

                        // Reads back the table that ProcessSondajeLogueo has just rewritten, so
                        // this call must come after it.
                        await GetDatosHojaLogueoQuery();
                    }

                    if (ListaResultado != null && ListaResultado.Count > 0)
                    {
                        var objiTextSharp = new PdfiTextSharp();
                        TextLoading = string.Format(Idiomas.MsgGenerando, Idiomas.TitHojaLogueo);

                        await objiTextSharp.ExportarHojaLogueoPDF(ListaResultado, vNombreProyecto, 0, vFileName);
                        FilePath = await objiTextSharp.GetFilePath(string.Empty, vFileName);
                    }
                    else
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgNoHayRegistrosMostrar, Idiomas.MsgOk);
                    }
                }

            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusyPopUp = false;
                IsBusy = false;
            }
        }

        /// <summary>
        /// Bound property; the setter raises a change notification once the exporter's path is
        /// known.
        /// </summary>
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                SetProperty(ref filePath, value);
            }
        }

        public ICommand FinishCommand
        {
            get
            {
                // Created on first access and cached; it pushes the hole search page.
                return _finishCommand ?? (_finishCommand = new Command(async () =>
                {
                    await page.Navigation.PushAsync(new ListSearchSondajePage());
                }));
            }
        }

        /// <summary>
        /// Created on first access and cached, wrapping GenerarPDFCommandExecute.
        /// </summary>
        public ICommand GenerarPDFCommand => _generarPDFCommand ??
            (_generarPDFCommand = new Command(async () => await GenerarPDFCommandExecute()));

        #region PROPIEDADES

        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get
            {
                return tiposRegistro;
            }
            set
            {
                SetProperty(ref tiposRegistro, value);
            }
        }

        SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get
            {
                return selectedTiposRegistro;
            }
            set
            {
                // Every non-null type rebuilds Opciones from Prefijos; a type other than the
                // default then selects the first option, and that navigates through the
                // SelectedOpcion setter.
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                    {
                        SelectedOpcion = Opciones.FirstOrDefault();
                    }

                }
            }
        }

        /// <summary>
        /// Set only in the offline branch of GenerarPDFCommandExecute.
        /// </summary>
        private bool bProcessSondajeLogueo
        {
            get; set;
        }

        ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get
            {
                return opciones;
            }
            set
            {
                SetProperty(ref opciones, value);
            }
        }

        SistemaPrefijoEnt selectedOpcion;
        public SistemaPrefijoEnt SelectedOpcion
        {
            get
            {
                return selectedOpcion;
            }
            set
            {
                SetProperty(ref selectedOpcion, value);
                // The comparison is by reference; aux is updated before navigating, so setting the
                // same option again does nothing.
                if (aux != SelectedOpcion)
                {
                    if (SelectedOpcion != null)
                    {
                        aux = SelectedOpcion;
                        NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                    }
                }
            }
        }

        bool isVisibleListaElementos;
        /// <summary>
        /// Online it is shown so tokens can be picked; offline it is hidden.
        /// </summary>
        public bool IsVisibleListaElementos { get => isVisibleListaElementos; set => SetProperty(ref isVisibleListaElementos, value); }

        ObservableCollection<ReporteCampoEnt> listaElementos;
        public ObservableCollection<ReporteCampoEnt> ListaElementos
        {
            get
            {
                return listaElementos;
            }
            set
            {
                SetProperty(ref listaElementos, value);
            }
        }

        public string VSondaje
        {
            get
            {
                return vSondaje;
            }
            set
            {
                SetProperty(ref vSondaje, value);
            }
        }

        public string TextLoading
        {
            get
            {
                return textLoading;
            }
            set
            {
                SetProperty(ref textLoading, value);
            }
        }

        #endregion PROPIEDADES

        #region METODOS PRIVADOS

        private async Task FillTiposRegistro()
        {
            // The as cast gives null for any collection other than List, and FindAll would then
            // throw into the caller's catch; only SondajeRegistro prefixes become registration
            // types.
            Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll() as List<SistemaPrefijoEnt>;

            var prefijosFilter = Prefijos.FindAll(x => x.iIdSistemaEntidad == (long)Enumerados.EnumEntidadRegistro.SondajeRegistro).ToList();
            TiposRegistro = prefijosFilter.ToObservableCollection();
        }

        /// <summary>
        /// Gathers the depth boundaries of the current version from four logging tables and the
        /// samples, cuts them into consecutive intervals while keeping each sample interval whole,
        /// then replaces the SondajeLogueo rows for this hole and version and marks the hole
        /// processed.
        /// </summary>
        async Task ProcessSondajeLogueo()
        {
            // Stays Guid.Empty when the hole has no id, and that value is used for every query and
            // row.
            Guid iIdSondaje = Guid.Empty;
            TextLoading = string.Format(Idiomas.MsgProcesandoDatos, Idiomas.TitHojaLogueo);

            List<double> listaValores = new List<double>();

            var _SqliteServiceLogueoLitologia = new SqliteServiceLogueoLitologiaEnt();
            var _SqliteServiceLogueoAlteracion = new SqliteServiceLogueoAlteracionEnt();
            var _SqliteServiceLogueoMineralogia = new SqliteServiceLogueoMineralogiaEnt();
            var _SqliteServiceLogueoEstructura = new SqliteServiceLogueoEstructuraEnt();
            var _SqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();

            if (CurrentSondaje.iIdSondaje.HasValue)
                iIdSondaje = CurrentSondaje.iIdSondaje.Value;

            try
            {
                var listaLogueoLitologia = await _SqliteServiceLogueoLitologia.GetBySondaje(iIdSondaje);
                if (listaLogueoLitologia != null)
                {
                    // Litology intervals are filtered to CurrentSondaje.fVersion, like the other
                    // four sources.
                    listaValores.AddRange(listaLogueoLitologia.FindAll(x => x.fVersion == CurrentSondaje.fVersion).Select(x => x.fDesde));
                    listaValores.AddRange(listaLogueoLitologia.FindAll(x => x.fVersion == CurrentSondaje.fVersion).Select(x => x.fHasta));
                }

                var listaLogueoAlteracion = await _SqliteServiceLogueoAlteracion.GetBySondaje(iIdSondaje);
                if (listaLogueoAlteracion != null)
                {
                    listaValores.AddRange(listaLogueoAlteracion.FindAll(x => x.fVersion == CurrentSondaje.fVersion).Select(x => x.fDesde));
                    listaValores.AddRange(listaLogueoAlteracion.FindAll(x => x.fVersion == CurrentSondaje.fVersion).Select(x => x.fHasta));
                }

                var listaLogueoMineralogia = await _SqliteServiceLogueoMineralogia.GetBySondaje(iIdSondaje);
                if (listaLogueoMineralogia != null)
                {
                    listaValores.AddRange(listaLogueoMineralogia.FindAll(x => x.fVersion == CurrentSondaje.fVersion).Select(x => x.fDesde));
                    listaValores.AddRange(listaLogueoMineralogia.FindAll(x => x.fVersion == CurrentSondaje.fVersion).Select(x => x.fHasta));
                }

                var listaLogueoEstructura = await _SqliteServiceLogueoEstructura.GetBySondaje(iIdSondaje);
                if (listaLogueoEstructura != null)
                {
                    listaValores.AddRange(listaLogueoEstructura.FindAll(x => x.fVersion == CurrentSondaje.fVersion).Select(x => x.fDesde));
                    listaValores.AddRange(listaLogueoEstructura.FindAll(x => x.fVersion == CurrentSondaje.fVersion).Select(x => x.fHasta));
                }

                var listaMuestrasBySondaje = await _SqliteServiceMuestraEnt.GetBySondaje(iIdSondaje);
                if (listaMuestrasBySondaje != null)
                {
                    // Sample depths are nullable, so only present values are taken; Cast<double>
                    // unboxes them into the shared list.
                    listaValores.AddRange(listaMuestrasBySondaje.FindAll(x => x.fVersion == CurrentSondaje.fVersion && x.fDesde.HasValue).Select(x => x.fDesde).Cast<double>());
                    listaValores.AddRange(listaMuestrasBySondaje.FindAll(x => x.fVersion == CurrentSondaje.fVersion && x.fHasta.HasValue).Select(x => x.fHasta).Cast<double>());
                }

                // Distinct drops boundaries shared between tables, such as one interval's end
                // matching the next one's start.
                listaValores = listaValores.Distinct().ToList();

                List<Logueo> listaLogueosFinal = new List<Logueo>();
                if (listaMuestrasBySondaje != null)
                {
                    // Each sample with both depths becomes an interval with midpoint (fDesde +
                    // fHasta) / 2 + 0.001, so 1 to 2 gives 1.501. Any boundaries inside it are
                    // replaced by its two ends: {0, 1, 1.5, 2, 3} with sample 1 to 2 becomes {0,
                    // 3, 1, 2}.
                    for (int i = 0; i < listaMuestrasBySondaje.Count; i++)
                    {
                        if (listaMuestrasBySondaje[i].fDesde.HasValue)
                        {
                            if (listaMuestrasBySondaje[i].fHasta.HasValue)
                            {
                                var fDesde = (double)listaMuestrasBySondaje[i].fDesde.Value;
                                var fHasta = (double)listaMuestrasBySondaje[i].fHasta.Value;

                                listaLogueosFinal.Add(new Logueo()
                                {
                                    iIdSondaje = iIdSondaje,
                                    fDesde = fDesde,
                                    fHasta = fHasta,
                                    fVersion = CurrentSondaje.fVersion,
                                    vMuestra = listaMuestrasBySondaje[i].vMuestra,
                                    fPuntoMedio = ((fDesde + fHasta) / 2.0) + 0.001
                                });

                                if (listaValores.Any(x => x >= fDesde && x <= fHasta))
                                {
                                    listaValores.RemoveAll(x => x >= fDesde && x <= fHasta);
                                    listaValores.Add(fDesde);
                                    listaValores.Add(fHasta);
                                }
                            }
                        }
                    }
                }

                // When no boundary was found at all, an alert is shown and nothing is deleted or
                // written.
                if (listaValores.Count > 0)
                {
                    // A 0 boundary is added when all depths are positive, so the first interval
                    // starts at 0.
                    if (listaValores.Min() > 0)
                    {
                        listaValores.Add(0);
                    }

                    listaValores = listaValores.Distinct().ToList();
                    listaValores.Sort();

                    // Consecutive sorted boundaries form the intervals: {0, 1, 2, 3} gives 0-1,
                    // 1-2 and 2-3, and 1-2 is skipped when a sample interval with those exact ends
                    // already exists.
                    for (int i = 0; i < listaValores.Count - 1; i++)
                    {
                        var fDesde = listaValores[i];
                        var fHasta = listaValores[i + 1];

                        if (!listaLogueosFinal.Any(x => x.fDesde == fDesde && x.fHasta == fHasta))
                        {
                            listaLogueosFinal.Add(new Logueo()
                            {
                                iIdSondaje = iIdSondaje,
                                fDesde = fDesde,
                                fHasta = fHasta,
                                fVersion = CurrentSondaje.fVersion,
                                fPuntoMedio = ((fDesde + fHasta) / 2.0)
                            });
                        }
                    }

                    // Sample and gap intervals are merged in depth order before their rows are
                    // built.
                    listaLogueosFinal.Sort((x, y) => x.fDesde.CompareTo(y.fDesde));

                    var _SqliteServiceSondajeLogueoEnt = new SqliteServiceSondajeLogueoEnt();
                    await _SqliteServiceSondajeLogueoEnt.GetAll();

                    // Existing rows for this hole and version are removed first, so running this
                    // again replaces the table rather than adding to it.
                    await _SqliteServiceSondajeLogueoEnt.RemoveByIdSondajeVersion(iIdSondaje, CurrentSondaje.fVersion);
                    await _SqliteServiceSondajeLogueoEnt.GetAll();

                    List<SondajeLogueoEnt> listaSondajeLogueo = new List<SondajeLogueoEnt>();

                    for (int i = 0; i < listaLogueosFinal.Count; i++)
                    {
                        IList<SondajeLogueoEnt> listaXTramo = null;

                        // Rows are built per interval from the hole, version, depths, midpoint and
                        // current user; each gets a new id, the active flag and the current date,
                        // and all are inserted in one call.
                        listaXTramo = await _SqliteServiceSondajeLogueoEnt.GetAllBySondajeTramoPuntoMedio(
                                                                                                        listaLogueosFinal[i].iIdSondaje,
                                                                                                        listaLogueosFinal[i].fVersion,
                                                                                                        listaLogueosFinal[i].fDesde,
                                                                                                        listaLogueosFinal[i].fHasta,
                                                                                                        listaLogueosFinal[i].fPuntoMedio,
                                                                                                        Variables.CurrentUsuario.vUsuario);

                        if (listaXTramo != null)
                        {
                            foreach (SondajeLogueoEnt item in listaXTramo)
                            {
                                item.iIdSondajeLogueo = Guid.NewGuid();
                                item.bActivo = true;
                                item.dFechaCreacion = new General().GetCurrentDate();

                                listaSondajeLogueo.Add(item);
                            }
                        }
                    }

                    await _SqliteServiceSondajeLogueoEnt.InsertAll(listaSondajeLogueo);
                    await _SqliteServiceSondajeLogueoEnt.GetAll();
                    var _SqliteServiceSondajeEnt = new SqliteServiceSondajeEnt();
                    // The hole is marked processed and saved only after the insert has completed.
                    CurrentSondaje.bProcesado = true;
                    await _SqliteServiceSondajeEnt.Update(CurrentSondaje);
                }
                else
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgNoHayRegistrosMostrar, Idiomas.MsgOk);
                }
            }
            catch (Exception ex)
            {
                // Errors are shown here and not rethrown, so the caller still goes on to read and
                // export whatever the table holds.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        async Task GetDatosHojaLogueoQuery()
        {
            TextLoading = string.Format(Idiomas.MsgObteniendoDatos, Idiomas.TitHojaLogueo);

            Guid iIdSondaje;
            int enumCodError = 0;
            Object enumError = null;
            // Reset before the query, so a failure or an empty result leaves an empty list and the
            // caller shows the no-data alert.
            ListaResultado = new List<ExpandoObject>();

            try
            {
                var _SqliteServiceSondajeLogueoEnt = new SqliteServiceSondajeLogueoEnt();
                // new Guid() equals Guid.Empty, the same id ProcessSondajeLogueo uses when the
                // hole has none.
                iIdSondaje = CurrentSondaje.iIdSondaje.HasValue ? CurrentSondaje.iIdSondaje.Value : new Guid();

                var _listSondajeHojaLogueo = await _SqliteServiceSondajeLogueoEnt.GetAllDatosHojaLogueo(iIdSondaje,
                    CurrentSondaje.fVersion);

                if (_listSondajeHojaLogueo != null && _listSondajeHojaLogueo.Count > 0)
                {
                    IDictionary<string, object> objecto = new ExpandoObject();

                    foreach (SondajeHojaLogueoEnt _SondajeHojaLogueoEnt in _listSondajeHojaLogueo)
                    {
                        objecto = new ExpandoObject();
                        // Every public property of the entity becomes a row member under its
                        // property name, and null values become empty strings, so a null property
                        // reaches the exporter as "".
                        foreach (var item in _SondajeHojaLogueoEnt.GetType().GetProperties())
                        {
                            objecto.Add(item.Name, item.GetValue(_SondajeHojaLogueoEnt) != null ? item.GetValue(_SondajeHojaLogueoEnt) : string.Empty);
                        }
                        ListaResultado.Add((ExpandoObject)objecto);
                    }
                }
            }
            catch (Exception ex)
            {
                enumCodError = 1;
                enumError = ex;

            }

            // The error is captured in the catch and shown afterward, with the message of the
            // caught exception.
            if (enumCodError == 1)
            {
                Exception exError = (Exception)enumError;
                await page.DisplayAlert(Idiomas.TitPelbefenError, exError.Message, Idiomas.MsgOk);
            }
        }

        #endregion METODOS PRIVADOS

        #region IDIOMAS

        public string TitGenerar { get { return Idiomas.TitGenerar; } }

        public string TitMenuInicio { get { return Idiomas.TitMenuInicio; } }

        /// <summary>
        /// These labels add ": " after the localized text so the bound value can follow on the same
        /// line.
        /// </summary>
        public string TitOpciones { get { return $"{Idiomas.TitOpciones}: "; } }

        public string TitNroSondaje { get { return $"{ Idiomas.TitNroSondaje}: "; } }

        public string TitElementos { get { return $"{ Idiomas.TitElementos}: "; } }

        #endregion IDIOMAS

        #region VISIBLE ENABLED

        /// <summary>
        /// Always false, so the version controls stay hidden and disabled on this screen.
        /// </summary>
        public bool IsVisibleVersion { get { return false; } }

        public bool IsEnabledVersion { get { return false; } }

        #endregion VISIBLE ENABLED


    }
}
