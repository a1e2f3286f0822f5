using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    /// <summary>
    /// Table list of the alteration intervals of CurrentSondaje for its current version. It loads
    /// them from the server when Variables.OnLine is set, or else from SQLite, drives the
    /// record-type, option, version and logging-type combos, and copies the intervals of another
    /// version into the current one ("Copiar tema").
    /// </summary>
    public class ListEnvioSondajesAlteracionViewModel : BaseViewModel
    {
        #region Variables

        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceLogueoAlteracionEnt _sqliteServiceLogueoAlteracionEnt;
        SqliteServiceAlteracionEnt _sqliteServiceAlteracionEnt;
        SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;
        List<SistemaPrefijoEnt> Prefijos;

        //combos
        SistemaPrefijoEnt aux;
        SistemaPrefijoEnt auxTipo;

        /// <summary>
        /// True while a copy is running, so a second tap on Aceptar is ignored.
        /// </summary>
        bool EnEjecucion = false;

        ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        #endregion

        public SondajeEnt CurrentSondaje { get; set; }

        public ListEnvioSondajesAlteracionViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceLogueoAlteracionEnt = new SqliteServiceLogueoAlteracionEnt();
            _sqliteServiceAlteracionEnt = new SqliteServiceAlteracionEnt();
            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            Items = new ObservableCollection<LogueoAlteracionEnt>();
            VersionesSondajeCopy = new ObservableCollection<SondajeEnt>();
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // A repeated OnAppearing on the same page (return from a page pushed over it) skips
            // the reload. Changing the version, re-logging and saving an interval all write a
            // different marker, so the list page they push loads.
            if (Variables.CurrentPage == nameof(ListEnvioSondajesAlteracionViewModel))
            {
                return;
            }
            Variables.CurrentPage = nameof(ListEnvioSondajesAlteracionViewModel);
            NavigateTo.ClearPages(page);
            IsBusy = true;
            try
            {
                // One prefix list feeds the record-type, option and logging-type combos.
                if (Variables.OnLine)
                {
                    Prefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 0, "es-PE");
                }
                else
                {
                    Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll() as List<SistemaPrefijoEnt>;
                }
                TiposLogueo = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaEntidadEnum.TipoLogueoLitologia).ToObservableCollection();
                TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == (int)SistemaEntidadEnum.TipoLogueo).ToObservableCollection();

                if (CurrentSondaje != null)
                {
                    VSondaje = CurrentSondaje.vSondaje;
                    VersionesSondaje = await new General().ObtenerVersionesSondaje(CurrentSondaje);
                    SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();
                    await LoadItems();
                }

                // The manual (table) type is this page. Only choosing the digital type navigates.
                SelectedItemTipoLogueo = tiposLogueo.Where(x => x.iIdSistemaPrefijo == (long)TipoLogueoLitologiaEnum.ManualLitologia).FirstOrDefault();
                SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)TipoLogueoEnum.SondajeLogueo).FirstOrDefault();
                // auxTipo is assigned after SelectedTiposRegistro, so the setter does not reset
                // SelectedOpcion during this load.
                auxTipo = SelectedTiposRegistro;
                await Task.Delay(100);
                // aux must equal the option before SelectedOpcion is set, so this assignment does
                // not leave the page.
                aux = opciones.Where(x => x.iIdSistemaPrefijo == (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_LOGUEO_ALTERACION).FirstOrDefault();
                SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_LOGUEO_ALTERACION).FirstOrDefault();
            }
            catch (Exception e)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Reloads Items with the intervals of CurrentSondaje's current version. Server rows come
        /// with names and colour; local rows get them from the alteration catalogue.
        /// </summary>
        async Task LoadItems()
        {
            List<LogueoAlteracionEnt> lista;
            if (Variables.OnLine)
            {
                lista = (await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE")).OrderBy(x => x.fDesde).ToList();
                foreach (var item in lista)
                {
                    // A missing colour is shown as "White", and hasColorHexa tells it apart from
                    // a real one.
                    if (item.colorHexa != null)
                    {
                        item.hasColorHexa = true;
                    }
                    else
                    {
                        item.colorHexa = "White";
                        item.hasColorHexa = false;
                    }
                }
            }
            else
            {
                // Local rows cover every version of the hole, so only the current fVersion is
                // kept.
                lista = (await _sqliteServiceLogueoAlteracionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value)).FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                foreach (var item in lista)
                {
                    item.colorHexa = "White";
                    item.hasColorHexa = false;

                    if (item.iIdAlteracion1 != null)
                    {
                        var alteracion = await _sqliteServiceAlteracionEnt.Get(new AlteracionEnt() { iIdAlteracion = item.iIdAlteracion1 });
                        if (alteracion != null)
                        {
                            item.alteracion1Name = alteracion.vAbreviatura;
                            // A colour is built only when all three channels are present.
                            if (alteracion.fColorR != null && alteracion.fColorG != null && alteracion.fColorB != null)
                            {
                                int r = (int)alteracion.fColorR;
                                int g = (int)alteracion.fColorG;
                                int b = (int)alteracion.fColorB;
                                item.colorHexa = "#" + r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
                                item.hasColorHexa = true;
                            }
                        }
                    }
                }
            }

            Items.Clear();
            foreach (var item in lista)
            {
                Items.Add(item);
            }
        }

        /// <summary>
        /// Opens the editor for a new interval. PreviusPage brings the editor back to this table
        /// list after saving.
        /// </summary>
        public async Task AddCommandExecute()
        {
            CurrentSondaje.PreviusPage = nameof(ListEnvioSondajesAlteracionPage);
            await page.Navigation.PushAsync(new EnvioSondajesAlteracionPage(CurrentSondaje, null, null));
        }

        /// <summary>
        /// Switches to the digital strip log of the same version, with the intervals already
        /// listed and the hole's photos.
        /// </summary>
        async void AbrirLogueoDigital()
        {
            try
            {
                EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                envioSondaje.SondajesLogueoAlteracion = Items.OrderBy(x => x.fDesde).ToList();
                envioSondaje.lstHastaTramo = new List<hastaTramo>();
                if (Variables.OnLine)
                {
                    envioSondaje.SondajeFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                    envioSondaje.SondajeFotoParticion = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");
                }
                else
                {
                    envioSondaje.SondajeFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                    envioSondaje.SondajeFotoParticion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                }

                // Same defaults as the editor uses when it returns to the digital log.
                CurrentSondaje.iIdEscala = (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_ESCALA_20_METROS;
                if (CurrentSondaje.EscalaText <= 0)
                {
                    CurrentSondaje.EscalaText = 200;
                }
                await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionDigitalPage(CurrentSondaje, envioSondaje, CurrentSondaje.EscalaText));
            }
            catch (Exception e)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
        }

        LogueoAlteracionEnt _selectedItem;
        public LogueoAlteracionEnt SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;

                // Only a non-null selection opens the editor. Clearing the selection does nothing.
                if (SelectedItem != null)
                {
                    CurrentSondaje.PreviusPage = nameof(ListEnvioSondajesAlteracionPage);
                    page.Navigation.PushAsync(new EnvioSondajesAlteracionPage(CurrentSondaje, _selectedItem, null));
                }
            }
        }

        private ObservableCollection<LogueoAlteracionEnt> items;
        public ObservableCollection<LogueoAlteracionEnt> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }

        #region Combos

        private ObservableCollection<SistemaPrefijoEnt> tiposLogueo;
        public ObservableCollection<SistemaPrefijoEnt> TiposLogueo
        {
            get => tiposLogueo;
            set => SetProperty(ref tiposLogueo, value);
        }

        SistemaPrefijoEnt _selectedItemTipoLogueo;
        /// <summary>
        /// Choosing the digital type opens the digital strip log. Choosing manual stays on this
        /// page.
        /// </summary>
        public SistemaPrefijoEnt SelectedItemTipoLogueo
        {
            get => _selectedItemTipoLogueo;
            set
            {
                SetProperty(ref _selectedItemTipoLogueo, value);
                if (SelectedItemTipoLogueo != null && SelectedItemTipoLogueo.iIdSistemaPrefijo == (long)TipoLogueoLitologiaEnum.DigitalLitologia)
                {
                    AbrirLogueoDigital();
                }
            }
        }

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        private SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                if (SelectedTiposRegistro != null)
                {
                    // Options are rebuilt from Prefijos on every type change. The option is reset
                    // only on a real change from the type remembered in auxTipo.
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    if (auxTipo != null && auxTipo != SelectedTiposRegistro)
                    {
                        SelectedOpcion = opciones.FirstOrDefault();
                    }
                }
            }
        }

        private ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get => opciones;
            set => SetProperty(ref opciones, value);
        }

        private SistemaPrefijoEnt selectedOpcion;
        public SistemaPrefijoEnt SelectedOpcion
        {
            get => selectedOpcion;
            set
            {
                SetProperty(ref selectedOpcion, value);
                // Navigation happens only on a non-null option that differs from the last one
                // handled.
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        #endregion

        #region PARA VERSIONES

        string vSondaje = string.Empty;
        public string VSondaje
        {
            get => vSondaje;
            set => SetProperty(ref vSondaje, value);
        }

        private ObservableCollection<SondajeEnt> versionesSondaje;
        public ObservableCollection<SondajeEnt> VersionesSondaje
        {
            get => versionesSondaje;
            set => SetProperty(ref versionesSondaje, value);
        }

        SondajeEnt selectedVersion;
        public SondajeEnt SelectedVersion
        {
            get => selectedVersion;
            set
            {
                SetProperty(ref selectedVersion, value);

                // A different version changes CurrentSondaje in place and opens a new list page
                // for it. The marker lets that page's OnAppearing run its load.
                if (selectedVersion != null && CurrentSondaje.fVersion != selectedVersion.fVersion)
                {
                    CurrentSondaje.fVersion = selectedVersion.fVersion;
                    CurrentSondaje.bEsRelogueo = selectedVersion.bEsRelogueo;
                    Variables.CurrentPage = $"{nameof(ListEnvioSondajesAlteracionPage)}_ChangeVersion";
                    page.Navigation.PushAsync(new ListEnvioSondajesAlteracionPage(CurrentSondaje));
                }
            }
        }

        public string TitSelVersion => Idiomas.TitSelVersion;
        /// <summary>
        /// IsEnabledVersion is always true, so this yields just the label with no version number.
        /// </summary>
        public string TitVersionSondaje => !IsEnabledVersion ? $"{Idiomas.TitVersion}: {CurrentSondaje.fVersion}" : $"{Idiomas.TitVersion}: ";
        public bool IsVisibleVersion => true;
        public bool IsEnabledVersion => true;

        #endregion

        #region Copiar tema

        bool isVisibleCopy;
        /// <summary>
        /// Opens and closes the copy popup (its IsOpen and content visibility are bound to it).
        /// </summary>
        public bool IsVisibleCopy
        {
            get => isVisibleCopy;
            set => SetProperty(ref isVisibleCopy, value);
        }

        private ObservableCollection<SondajeEnt> versionesSondajeCopy;
        public ObservableCollection<SondajeEnt> VersionesSondajeCopy
        {
            get => versionesSondajeCopy;
            set => SetProperty(ref versionesSondajeCopy, value);
        }

        SondajeEnt selectedVersionCopy;
        public SondajeEnt SelectedVersionCopy
        {
            get => selectedVersionCopy;
            set => SetProperty(ref selectedVersionCopy, value);
        }

        /// <summary>
        /// Loads the versions the user may copy from (the page has already removed the current
        /// one). SetVersionCopy then preselects one and opens the popup.
        /// </summary>
        public void ShowPopUp(List<SondajeEnt> versiones)
        {
            VersionesSondajeCopy = versiones.OrderBy(x => x.fVersion).ToObservableCollection();
            SelectedVersionCopy = null;
        }

        /// <summary>
        /// Preselects the first version offered and opens the copy popup.
        /// </summary>
        public void SetVersionCopy()
        {
            SelectedVersionCopy = VersionesSondajeCopy.FirstOrDefault();
            IsVisibleCopy = true;
        }

        /// <summary>
        /// Copies the intervals of SelectedVersionCopy into the current version of the hole. The
        /// copies replace the intervals the current version had (the user confirmed that on the
        /// page). Online the whole new list is sent as the version's alteration, like the editor
        /// saves; offline the local rows are replaced and the hole's version updated.
        /// </summary>
        public async Task CopyThemeExecute()
        {
            if (EnEjecucion)
            {
                return;
            }
            if (SelectedVersionCopy == null)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.TitSelVersion, Idiomas.MsgOk);
                return;
            }

            try
            {
                EnEjecucion = true;
                IsVisibleCopy = false;
                IsBusyPopUp = true;
                bool copiado;

                if (Variables.OnLine)
                {
                    List<SondajeEnt> lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                    // A drill hole blocked on the server cannot be changed.
                    if (lstSondaje.Count > 0 && lstSondaje.FirstOrDefault().bBloqueado)
                    {
                        IsBusyPopUp = false;
                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, String.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                        return;
                    }

                    List<LogueoAlteracionEnt> origen = await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), SelectedVersionCopy.fVersion, "es-PE");

                    EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                    envioSondaje.Sede = Variables.CurrentSede;
                    SondajeEnt sondaje = lstSondaje.FirstOrDefault();
                    sondaje.Status = true;
                    sondaje.SendTask = -2;
                    sondaje.fVersion = CurrentSondaje.fVersion;
                    sondaje.bEsRelogueo = CurrentSondaje.bEsRelogueo;
                    envioSondaje.Sondaje = sondaje;
                    // The server takes this list as the complete alteration of the version.
                    envioSondaje.SondajesLogueoAlteracion = CopiarTramos(origen);

                    copiado = await new SynchronizationViewModel(null).ServiceSendDataSondajeVersion(envioSondaje);
                }
                else
                {
                    List<LogueoAlteracionEnt> locales = await _sqliteServiceLogueoAlteracionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                    List<LogueoAlteracionEnt> origen = locales.FindAll(x => x.fVersion == SelectedVersionCopy.fVersion);

                    foreach (var item in locales.FindAll(x => x.fVersion == CurrentSondaje.fVersion))
                    {
                        await _sqliteServiceLogueoAlteracionEnt.Remove(item);
                    }
                    foreach (var item in CopiarTramos(origen))
                    {
                        await _sqliteServiceLogueoAlteracionEnt.Insert(item);
                    }

                    await new General().AcutalizarSondajeVersion(CurrentSondaje);
                    copiado = true;
                }

                IsBusyPopUp = false;
                if (copiado)
                {
                    CurrentSondaje.bEsRelogueo = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgCopiarDatosOk, Idiomas.MsgOk);
                }
                else
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                }

                await LoadItems();
            }
            catch (Exception e)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
            finally
            {
                EnEjecucion = false;
                IsBusyPopUp = false;
            }
        }

        /// <summary>
        /// Turns the intervals of the source version into new intervals of the current version:
        /// new id, current version, created now by the current user, not exported.
        /// </summary>
        List<LogueoAlteracionEnt> CopiarTramos(List<LogueoAlteracionEnt> origen)
        {
            foreach (var item in origen)
            {
                item.iIdLogueoAlteracion = Guid.NewGuid();
                item.iIdSondaje = CurrentSondaje.iIdSondaje.Value;
                item.fVersion = CurrentSondaje.fVersion;
                item.bExportado = false;
                item.bActivo = true;
                item.vUsuarioCreacion = Variables.CurrentUsuario.vUsuario;
                item.dFechaCreacion = new General().GetCurrentDate();
                item.vUsuarioModificacion = null;
                item.dFechaModificacion = null;
            }
            return origen.OrderBy(x => x.fDesde).ToList();
        }

        #endregion

        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}: ";
        public string TitTipo => Idiomas.TitTipo;
        public string TitSelTipo => Idiomas.TitSelTipo;
        public string TitCopiarTemaAlteracion => $"{Idiomas.TitCopiarTema} {Idiomas.TitAlteracion}";
        public string TitAceptar => Idiomas.TitAceptar;
        public string TitCancelar => Idiomas.TitCancelar;
        //para la tabla
        public string TitDesde => Idiomas.TitDesde;
        public string TitHasta => Idiomas.TitHasta;
        public string TitAlteracion => Idiomas.TitAlteracion;
    }
}
