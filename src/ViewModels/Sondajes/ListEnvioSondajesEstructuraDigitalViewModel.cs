/*
 * Loads and shows the structure log rows of one drill hole (CurrentSondaje) together with the
 * catalog choices used to draw them. The rows come from ProcessAllDataServer when Variables.OnLine
 * is true and from the local SQLite services otherwise. OnAppearing fills the prefix catalogs, the
 * version list, the rows, and CurrentEnvioSondaje (photos, photo partitions, rows), then sets the
 * default selections. Several selection setters push pages, including new instances of this same
 * page. The isChangeScale flag, the aux/auxTipo markers, CurrentSondaje.iFlagReload and
 * Variables.CurrentPage keep those setters and reloads from firing while the page fills itself in.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameVia.ViewModels.Base;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using Xamarin.Forms;
using DrameVia.Models;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Views;
using System.Windows.Input;

namespace DrameVia.ViewModels.Sondajes
{
    public class ListEnvioSondajesEstructuraDigitalViewModel : BaseViewModel
    {
        /// <summary>
        /// Local SQLite stores, used only on the offline path: photos, photo partitions, prefixes,
        /// structure log rows and structure definitions (the colour source).
        /// </summary>
        private SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        private SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceLogueoEstructuraEnt _sqliteServiceLogueoEstructuraEnt;
        private SqliteServiceEstructuraEnt _sqliteServiceEstructuraEnt;

        /// <summary>
        /// The whole prefix catalog from the most recent load. SelectedTiposRegistro reads it to
        /// build Opciones, so it must be filled before that property is set.
        /// </summary>
        private List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// The last option that was navigated to, or was pre-set during load. SelectedOpcion
        /// navigates only when a new value differs from it.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// The registro type chosen during load. SelectedTiposRegistro compares against it to
        /// decide whether to reset the option to the first entry.
        /// </summary>
        private SistemaPrefijoEnt auxTipo;
        public SondajeEnt CurrentSondaje { get; set; }
        public EnviarSondajesEnt CurrentEnvioSondaje { get; set; }
        private ICommand _addCommand;
        private ICommand _finishCommand;
        /// <summary>
        /// While false, assigning SelectedItemTipoEscala only stores the value. OnAppearing clears
        /// it around the default assignment so that loading does not push a page.
        /// </summary>
        private bool isChangeScale;
        private LogueoEstructuraEnt _selectedItem;
        private SistemaPrefijoEnt _selectedItemTipoLogueo;
        private SistemaPrefijoEnt _selectedItemTipoEscala;
        private ObservableCollection<LogueoEstructuraEnt> items;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;
        private ObservableCollection<SistemaPrefijoEnt> tiposLogueo;
        private ObservableCollection<SistemaPrefijoEnt> tiposEscala;
        private SistemaPrefijoEnt selectedTiposLogueo;
        private SistemaPrefijoEnt selectedTiposEscala;
        private ObservableCollection<SistemaPrefijoEnt> opciones;
        private SistemaPrefijoEnt selectedOpcion;
        /// <summary>
        /// Server client used for every online fetch, with the current site and a fixed culture
        /// string.
        /// </summary>
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        string vSondaje = string.Empty;
        /// <summary>
        /// Backing field of EscalaText. RecargarVersionLogueo reads it directly when choosing the
        /// scale for the pushed page.
        /// </summary>
        public string escalaText = string.Empty;
        private ICommand _generarEscalaCommand;
        private ObservableCollection<SondajeEnt> versionesSondaje;
        public SondajeEnt selectedVersion;

        /// <summary>
        /// Only Items is created here. The catalogs, Opciones and VersionesSondaje stay null until
        /// OnAppearing fills them, and CurrentSondaje must be assigned by the caller before the
        /// page appears.
        /// </summary>
        public ListEnvioSondajesEstructuraDigitalViewModel(Page page) : base(page)
        {
            Title = Helpers.Idiomas.TitSondajes;
            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceLogueoEstructuraEnt = new SqliteServiceLogueoEstructuraEnt();
            _sqliteServiceEstructuraEnt = new SqliteServiceEstructuraEnt();
            Items = new ObservableCollection<LogueoEstructuraEnt>();
        }

        /// <summary>
        /// async void, so callers cannot await the load. Exceptions thrown inside the try are shown
        /// in an alert, and IsBusy is always cleared at the end.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Skips reloading when this page is already the current one and no reload was
            // requested. For example, after a scale push the flag is 1, so the new page loads and
            // then resets the flag to 0. CurrentSondaje is dereferenced here, so it must be set.
            if (Variables.CurrentPage == "ListEnvioSondajesEstructuraDigitalViewModel" && CurrentSondaje.iFlagReload == 0)
            {
                return;
            }
            Variables.CurrentPage = "ListEnvioSondajesEstructuraDigitalViewModel";
            if (CurrentSondaje.iFlagReload > 0)
            {
                // Consumes the reload request, so the next appearance with the same page marker
                // takes the early return again.
                CurrentSondaje.iFlagReload = 0;
            }
            NavigateTo.ClearPages(page);
            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    Prefijos =
                        await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 0, "es-PE");
                    await Task.Delay(500); //esperar que se carguen todos los datos                    
                    // The single prefix list is split three ways by iIdSistemaEntidad: logueo
                    // types, photo-record types and drawing-scale types.
                    TiposLogueo = new ObservableCollection<SistemaPrefijoEnt>(Prefijos.Where(x => x.iIdSistemaEntidad == (int)PrefijosCatalogosSistema.TiposLogueoGeotecnico));
                    TiposRegistro = new ObservableCollection<SistemaPrefijoEnt>(Prefijos.Where(x => x.iIdSistemaEntidad == (int)PrefijosCatalogosSistema.TipoLogueoRegistroFotograficoGeotecnico));
                    TiposEscala = new ObservableCollection<SistemaPrefijoEnt>(Prefijos.Where(x => x.iIdSistemaEntidad == (int)PrefijosCatalogosSistema.EscalaDibujoEstructuraGeotecnico));

                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        // The version list comes from General.ObtenerVersionesSondaje. The chosen
                        // entry has the same fVersion as CurrentSondaje, so the SelectedVersion
                        // setter does not take its reload branch. That setter dereferences the
                        // value, so a match must exist.
                        VersionesSondaje = await new General().ObtenerVersionesSondaje(CurrentSondaje);
                        SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();

                        var result = await processDataServer.GetAllLogueoEstructuraVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                        // Server rows keep their own colour when one is present. Rows without one
                        // get "White" and hasColorHexa false, so the row template always has a
                        // colour value.
                        foreach (LogueoEstructuraEnt item in result)
                        {
                            if (item.colorHexa != null)
                            {
                                item.hasColorHexa = true;
                            }
                            else
                            {
                                item.colorHexa = "White";
                                item.hasColorHexa = false;
                            }

                            Items.Add(item);
                        }

                        CurrentEnvioSondaje = new EnviarSondajesEnt();
                        var resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                        var p = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");
                        CurrentEnvioSondaje.SondajeFoto = resultFoto;
                        CurrentEnvioSondaje.SondajeFotoParticion = p;
                        // On the server path the rows sent on are ordered by fDesde, while Items
                        // keeps the order in which the server returned them.
                        CurrentEnvioSondaje.SondajesLogueoEstructura = result.OrderBy(x => x.fDesde).ToList();
                    }

                    isChangeScale = false;
                    // Restores the scale saved on CurrentSondaje. isChangeScale is false at this
                    // point, so the setter does not navigate.
                    SelectedItemTipoEscala = tiposEscala.Where(x => x.iIdSistemaPrefijo == CurrentSondaje.iIdEscala).FirstOrDefault();
                    // A stored scale of 500 shows "500". A stored scale of 0 or less falls back to
                    // "200".
                    if (CurrentSondaje.EscalaText > 0)
                    {
                        EscalaText = CurrentSondaje.EscalaText.ToString();
                    }
                    else
                    {
                        EscalaText = "200";
                    }
                    // The setter navigates only for the photographic logueo type, so pre-selecting
                    // the structure type leaves the page in place.
                    SelectedItemTipoLogueo = TiposLogueo.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijosDigitalizacionEnum.LogueoGeotecnicoEstructuraSondaje).FirstOrDefault();
                    // Setting this rebuilds Opciones through the setter. auxTipo is assigned only
                    // afterwards, so on a first load it is still null and the option is not reset
                    // to the first entry.
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijosDigitalizacionEnum.RegistroFotograficoEstructurasSondaje).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    await Task.Delay(100);
                    // aux is set to the same option before SelectedOpcion. The setter then sees no
                    // change and does not call NavigateTo.ToSondajePage. Opciones must already be
                    // non-null, which requires a matching registro type.
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijosDigitalizacionEnum.OpcionLogueoEstructuraSondaje).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijosDigitalizacionEnum.OpcionLogueoEstructuraSondaje).FirstOrDefault();
                    isChangeScale = true;
                }
                else
                {
                    // Offline path. Each Fill method reads the whole prefix table again, and the
                    // last one leaves Prefijos set.
                    await FillTiposRegistro();
                    await FillTiposLogueo();
                    await FillTiposEscala();
                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        VersionesSondaje = await new General().ObtenerVersionesSondaje(CurrentSondaje);
                        SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();

                        var result = await _sqliteServiceLogueoEstructuraEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        // The store returns every version of the drill hole, so only rows of the
                        // current fVersion are kept.
                        result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                        foreach (LogueoEstructuraEnt item in result)
                        {
                            // Every row starts as "White" and keeps that default unless its
                            // structure record has all three colour parts.
                            item.colorHexa = "White";
                            item.hasColorHexa = false;
                            // One SQLite lookup per row, by iIdEstructura. It also supplies
                            // nameEstructura, which only this path sets.
                            var estructura = await _sqliteServiceEstructuraEnt.Get(new EstructuraEnt()
                            {
                                iIdEstructura = item.iIdEstructura
                            });
                            int r = 0;
                            int g = 0;
                            int b = 0;
                            String colorHexa = String.Empty;
                            if (estructura != null)
                            {
                                item.nameEstructura = estructura.vDescripcion;
                                if (estructura.fColorR != null)
                                {
                                    if (estructura.fColorG != null)
                                    {
                                        if (estructura.fColorB != null)
                                        {
                                            // Components are truncated to int and written as
                                            // two-digit uppercase hex. For example, R=255, G=128,
                                            // B=0.9 gives "#FF8000".
                                            r = (int)estructura.fColorR.Value;
                                            g = (int)estructura.fColorG.Value;
                                            b = (int)estructura.fColorB.Value;
                                            colorHexa = $"{r:X2}{g:X2}{b:X2}";
                                            item.colorHexa = "#" + colorHexa;
                                            item.hasColorHexa = true;
                                        }
                                    }
                                }
                            }
                            Items.Add(item);
                        }

                        CurrentEnvioSondaje = new EnviarSondajesEnt();
                        var resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        var p = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        CurrentEnvioSondaje.SondajeFoto = resultFoto;
                        CurrentEnvioSondaje.SondajeFotoParticion = p;
                        // Offline rows are sent in the order the store returned them, not sorted
                        // by fDesde.
                        CurrentEnvioSondaje.SondajesLogueoEstructura = result.ToList();

                    }
                    isChangeScale = false;
                    SelectedItemTipoEscala = tiposEscala.Where(x => x.iIdSistemaPrefijo == CurrentSondaje.iIdEscala).FirstOrDefault();
                    if (CurrentSondaje.EscalaText > 0)
                    {
                        EscalaText = CurrentSondaje.EscalaText.ToString();
                    }
                    else
                    {
                        EscalaText = "200";
                    }
                    SelectedItemTipoLogueo = TiposLogueo.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijosDigitalizacionEnum.LogueoGeotecnicoEstructuraSondaje).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijosDigitalizacionEnum.RegistroFotograficoEstructurasSondaje).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    await Task.Delay(100);
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijosDigitalizacionEnum.OpcionLogueoEstructuraSondaje).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (int)SistemaPrefijosDigitalizacionEnum.OpcionLogueoEstructuraSondaje).FirstOrDefault();
                    isChangeScale = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure during loading, online or offline, is reported with the exception
                // text. Whatever was filled before the failure stays on screen.
                await page.DisplayAlert(Helpers.Idiomas.TitPelbefenError, ex.Message, Helpers.Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }
        /// <summary>
        /// Opens the structure entry page with no selected row but with CurrentEnvioSondaje. The
        /// SelectedItem setter does the opposite, passing the row and no send object.
        /// </summary>
        public async Task AddCommandExecute()
        {
            // Records the return marker on the shared CurrentSondaje before the push.
            CurrentSondaje.PreviusPage = "ListEnvioSondajesEstructuraDigitalPage";
            await page.Navigation.PushAsync(new EnvioSondajesEstructuraPage(CurrentSondaje, null, CurrentEnvioSondaje));
        }

        /// <summary>
        /// Replaces Prefijos with the full SQLite prefix table and keeps only the photo-record
        /// types. The other two Fill methods follow the same pattern with a different
        /// iIdSistemaEntidad.
        /// </summary>
        async Task FillTiposRegistro()
        {
            var prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = prefijos as List<SistemaPrefijoEnt>;
            var item = Prefijos.Where(x => x.iIdSistemaEntidad == (int)PrefijosCatalogosSistema.TipoLogueoRegistroFotograficoGeotecnico).ToList();
            TiposRegistro = item.ToObservableCollection();
        }

        async Task FillTiposLogueo()
        {
            var prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = prefijos as List<SistemaPrefijoEnt>;
            var item = Prefijos.Where(x => x.iIdSistemaEntidad == (int)PrefijosCatalogosSistema.TiposLogueoGeotecnico).ToList();
            TiposLogueo = item.ToObservableCollection();
        }
        async Task FillTiposEscala()
        {
            var prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = prefijos as List<SistemaPrefijoEnt>;
            var item = Prefijos.Where(x => x.iIdSistemaEntidad == (int)PrefijosCatalogosSistema.EscalaDibujoEstructuraGeotecnico).ToList();
            TiposEscala = item.ToObservableCollection();
        }

        /// <summary>
        /// The command is created on first access and reused afterwards.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));

        /// <summary>
        /// Pushes the drill-hole search page on top of the stack instead of popping back.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => { await page.Navigation.PushAsync(new ListSearchSondajePage()); }));
        /// <summary>
        /// Assigned with a plain field write, so no change notification is raised. Any non-null row
        /// pushes its edit page, and the push is not awaited.
        /// </summary>
        public LogueoEstructuraEnt SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioSondajesEstructuraPage(CurrentSondaje, _selectedItem, null));
                }
            }
        }

        /// <summary>
        /// Only the photographic logueo type has an effect: it pushes the non-digital list page for
        /// the same drill hole. Other values are just stored.
        /// </summary>
        public SistemaPrefijoEnt SelectedItemTipoLogueo
        {
            get
            {
                return _selectedItemTipoLogueo;
            }
            set
            {
                SetProperty(ref _selectedItemTipoLogueo, value);
                if (SelectedItemTipoLogueo != null)
                {
                    if (SelectedItemTipoLogueo.iIdSistemaPrefijo == (int)SistemaPrefijosDigitalizacionEnum.LogueoFotograficoEstructuraSondaje)
                    {
                        page.Navigation.PushAsync(new ListEnvioSondajesEstructuraPage(CurrentSondaje));
                    }
                }
            }
        }

        /// <summary>
        /// Stored without change notification. When isChangeScale is true, the new scale is parsed
        /// from vValor1, which must be numeric, and a fresh copy of this page is pushed with it.
        /// </summary>
        public SistemaPrefijoEnt SelectedItemTipoEscala
        {
            get
            {
                return _selectedItemTipoEscala;
            }
            set
            {
                _selectedItemTipoEscala = value;
                if (SelectedItemTipoEscala != null)
                {
                    if (isChangeScale)
                    {
                        var escala = double.Parse(SelectedItemTipoEscala.vValor1);
                        CurrentSondaje.iIdEscala = SelectedItemTipoEscala.iIdSistemaPrefijo.Value;
                        // The raised flag makes the pushed page load instead of taking its early return.
                        CurrentSondaje.iFlagReload++;
                        page.Navigation.PushAsync(new ListEnvioSondajesEstructuraDigitalPage(CurrentSondaje, CurrentEnvioSondaje, escala));
                    }
                }
            }
        }

        public ObservableCollection<LogueoEstructuraEnt> Items
        {
            get
            {
                return items;
            }
            set
            {
                SetProperty(ref items, value);
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        /// <summary>
        /// Every non-null value rebuilds Opciones from Prefijos. The option is reset to the first
        /// entry only when the type differs from the one recorded at load (auxTipo), and that reset
        /// can itself navigate through SelectedOpcion.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro

        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    var itemsOpciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo);
                    Opciones = itemsOpciones.ToObservableCollection();
                    if(auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                    {
                        SelectedOpcion = opciones.FirstOrDefault();
                    }
                }
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposLogueo
        {
            get { return tiposLogueo; }
            set { SetProperty(ref tiposLogueo, value); }
        }


        public ObservableCollection<SistemaPrefijoEnt> TiposEscala
        {
            get { return tiposEscala; }
            set { SetProperty(ref tiposEscala, value); }
        }

        public SistemaPrefijoEnt SelectedTiposLogueo
        {
            get { return selectedTiposLogueo; }
            set { SetProperty(ref selectedTiposLogueo, value); }
        }


        public SistemaPrefijoEnt SelectedTiposEscala
        {
            get { return selectedTiposEscala; }
            set { SetProperty(ref selectedTiposEscala, value); }
        }

        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }

        /// <summary>
        /// Navigation happens only on a real change from aux. Re-assigning the current option, as
        /// OnAppearing does, stays on the page. A null value is stored without navigating.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion

        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);
                if ((aux != SelectedOpcion) && (SelectedOpcion != null))
                {
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        /// <summary>
        /// Drill-hole code shown in the header, copied from CurrentSondaje at load.
        /// </summary>
        public string VSondaje
        {
            get { return vSondaje; }
            set { SetProperty(ref vSondaje, value); }
        }

        /// <summary>
        /// Scale text typed by the user. GenerarEscalaCommandExecute and RecargarVersionLogueo
        /// parse it as a double.
        /// </summary>
        public string EscalaText
        {

            get { return escalaText; }
            set { SetProperty(ref escalaText, value); }
        }

        /// <summary>
        /// The command property is named SaveParticionCommand but runs the scale-generation method.
        /// </summary>
        public ICommand SaveParticionCommand => _generarEscalaCommand ?? (_generarEscalaCommand = new Command(async () => await GenerarEscalaCommandExecute()));
        /// <summary>
        /// Saves the chosen scale id and the typed scale on CurrentSondaje and pushes a redrawn
        /// copy of this page. The push happens only when the flag becomes 1: with the flag at 0 a
        /// tap pushes, and a second tap before the new page resets it raises the flag to 2 and
        /// pushes nothing.
        /// </summary>
        public async Task<bool> GenerarEscalaCommandExecute()
        {
            try
            {
                if (SelectedItemTipoEscala != null)
                {
                    if (SelectedItemTipoEscala.iIdSistemaPrefijo != null)
                    {
                        CurrentSondaje.iIdEscala = SelectedItemTipoEscala.iIdSistemaPrefijo.Value;
                        // Non-numeric text such as "abc" throws here and ends the method through
                        // the empty catch. By then iIdEscala has already been stored. The method
                        // returns false in every case.
                        CurrentSondaje.EscalaText = double.Parse(EscalaText);
                        CurrentSondaje.iFlagReload++;
                        if (CurrentSondaje.iFlagReload == 1)
                        {
                            await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraDigitalPage(CurrentSondaje, CurrentEnvioSondaje, double.Parse(EscalaText)));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return false;

        }

        public ObservableCollection<SondajeEnt> VersionesSondaje
        {
            get
            {
                return versionesSondaje;
            }
            set
            {
                SetProperty(ref versionesSondaje, value);

            }
        }

        /// <summary>
        /// Choosing a different version copies its fVersion and bEsRelogueo onto CurrentSondaje and
        /// reloads. A null value would throw on the comparison.
        /// </summary>
        public SondajeEnt SelectedVersion
        {
            get
            {
                return selectedVersion;
            }
            set
            {
                SetProperty(ref selectedVersion, value);
                if (CurrentSondaje.fVersion != selectedVersion.fVersion)
                {
                    CurrentSondaje.fVersion = selectedVersion.fVersion;
                    CurrentSondaje.bEsRelogueo = selectedVersion.bEsRelogueo;
                    // Changing the page marker makes the early-return check in the pushed page's
                    // OnAppearing fail, so that page loads the new version.
                    Variables.CurrentPage = "ListEnvioSondajesEstructuraDigitalPage_ChangeVersion";
                    // Started without awaiting. The setter returns before the rows are fetched and
                    // the page is pushed.
                    RecargarVersionLogueo();
                }
            }
        }

        /// <summary>
        /// Fetches the rows of the newly selected version and pushes a new copy of this page.
        /// Online rows are ordered by fDesde, and offline rows are filtered and coloured as in
        /// OnAppearing. Only SondajesLogueoEstructura is replaced, so the photos and partitions
        /// loaded earlier are carried over.
        /// </summary>
        async void RecargarVersionLogueo()
        {
            List<LogueoEstructuraEnt> listaLogueoEstructura = new List<LogueoEstructuraEnt>();
            if (Variables.OnLine)
            {
                var listaResult = await processDataServer.GetAllLogueoEstructuraVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                listaLogueoEstructura = listaResult.OrderBy(x => x.fDesde).ToList();
            }
            else
            {
                var result = await _sqliteServiceLogueoEstructuraEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);


                foreach (LogueoEstructuraEnt item in result)
                {
                    item.colorHexa = "White";
                    item.hasColorHexa = false;
                    var estructura = await _sqliteServiceEstructuraEnt.Get(new EstructuraEnt()
                    {
                        iIdEstructura = item.iIdEstructura
                    });
                    int r = 0;
                    int g = 0;
                    int b = 0;
                    String colorHexa = String.Empty;
                    if (estructura != null)
                    {
                        item.nameEstructura = estructura.vDescripcion;
                        if (estructura.fColorR != null)
                        {
                            if (estructura.fColorG != null)
                            {
                                if (estructura.fColorB != null)
                                {
                                    r = (int)estructura.fColorR.Value;
                                    g = (int)estructura.fColorG.Value;
                                    b = (int)estructura.fColorB.Value;
                                    colorHexa = $"{r:X2}{g:X2}{b:X2}";
                                    item.colorHexa = "#" + colorHexa;
                                    item.hasColorHexa = true;
                                }
                            }
                        }
                    }
                    listaLogueoEstructura.Add(item);
                }
            }

            CurrentEnvioSondaje.SondajesLogueoEstructura = listaLogueoEstructura;

            if (SelectedItemTipoEscala != null)
            {
                // The typed scale text takes priority over the prefix's vValor1 when it is a
                // number.
                var scale = double.Parse(SelectedItemTipoEscala.vValor1);
                // For example, a vValor1 of "500" with EscalaText "250" gives 250. An empty
                // EscalaText keeps 500.
                if (double.TryParse(escalaText, out double escalaEscrita))
                {
                    scale = escalaEscrita;
                }
                CurrentSondaje.iIdEscala = SelectedItemTipoEscala.iIdSistemaPrefijo.Value;
                await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraDigitalPage(CurrentSondaje, CurrentEnvioSondaje, scale));
            }
            else
            {
                // With no scale selected, the page is pushed with 200.
                await page.Navigation.PushAsync(new ListEnvioSondajesEstructuraDigitalPage(CurrentSondaje, CurrentEnvioSondaje, 200));
            }


        }

        public string TitSelVersion => Helpers.Idiomas.TitSelVersion;

        /// <summary>
        /// IsEnabledVersion is always true, so this returns the version label followed by ": " with
        /// no number.
        /// </summary>
        public string TitVersionSondaje
        {
            get
            {
                if (!IsEnabledVersion)
                {
                    return $"{Helpers.Idiomas.TitVersion}: {CurrentSondaje.fVersion}";
                }
                else
                {
                    return $"{Helpers.Idiomas.TitVersion}: ";
                }

            }
        }

        /// <summary>
        /// Fixed values: the version picker is always shown and enabled.
        /// </summary>
        public bool IsVisibleVersion => true;
        public bool IsEnabledVersion => true;
        /// <summary>
        /// Header labels taken from the localized resources in Helpers.Idiomas, some with a
        /// trailing ": ".
        /// </summary>
        public string TitOpciones => $"{Helpers.Idiomas.TitOpciones}: ";
        public string TitNroSondaje => $"{Helpers.Idiomas.TitNroSondaje}: ";
        public string TitDesde => Helpers.Idiomas.TitDesde;
        public string TitHasta => Helpers.Idiomas.TitHasta;
        public string TitTipoEstructura => Helpers.Idiomas.TitTipoEstructura;

    }
}
