using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    /// <summary>
    /// Table list of the intervals of one logging topic (T, the topic's interval entity) of
    /// CurrentSondaje for its current version. It loads them from the server when
    /// Variables.OnLine is set, or else from SQLite, drives the record-type, option, version and
    /// logging-type combos, and copies the intervals of another version into the current one
    /// ("Copiar tema"). Each topic's view model supplies its entity's storage, server calls,
    /// name lookups, pages and texts.
    /// </summary>
    public abstract class ListEnvioSondajesLogueoViewModel<T> : BaseViewModel where T : class, ILogueoTramoEnt
    {
        #region Variables

        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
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

        protected ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        #endregion

        public SondajeEnt CurrentSondaje { get; set; }

        protected ListEnvioSondajesLogueoViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;
            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            Items = new ObservableCollection<T>();
            VersionesSondajeCopy = new ObservableCollection<SondajeEnt>();
        }

        #region Tema

        /// <summary>
        /// Name of the topic's table-list page, kept in PreviusPage and in the version-change
        /// marker.
        /// </summary>
        protected abstract string NombrePaginaLista { get; }

        /// <summary>
        /// Id of the option that stands for this page in the options combo.
        /// </summary>
        protected abstract long IdOpcionLogueo { get; }

        /// <summary>
        /// The topic's local table of intervals.
        /// </summary>
        protected abstract ISqliteService<T> SqliteServiceLogueo { get; }

        /// <summary>
        /// A new table-list page of the topic for CurrentSondaje.
        /// </summary>
        protected abstract Page CrearPaginaLista();

        /// <summary>
        /// The topic's editor for CurrentSondaje, on the interval given or on a new one (null).
        /// </summary>
        protected abstract Page CrearPaginaEdicion(T tramo);

        /// <summary>
        /// The topic's digital strip log for CurrentSondaje with the intervals and photos given.
        /// </summary>
        protected abstract Page CrearPaginaDigital(EnviarSondajesEnt envioSondaje);

        /// <summary>
        /// The server's intervals of the topic for CurrentSondaje at version fVersion.
        /// </summary>
        protected abstract Task<List<T>> GetTramosServidor(double fVersion);

        /// <summary>
        /// The local intervals of the topic for CurrentSondaje, of every version.
        /// </summary>
        protected abstract Task<List<T>> GetTramosLocales();

        /// <summary>
        /// Fills the names (and colour, through AsignarColor) of a local interval from the
        /// topic's catalogues.
        /// </summary>
        protected abstract Task CargarNombres(T tramo);

        /// <summary>
        /// Puts the intervals in the topic's list of envioSondaje.
        /// </summary>
        protected abstract void AsignarTramos(EnviarSondajesEnt envioSondaje, List<T> tramos);

        /// <summary>
        /// Gives a copied interval a new id of the topic's key.
        /// </summary>
        protected abstract void AsignarNuevoId(T tramo);

        /// <summary>
        /// Gives the interval the colour of a catalogue row. A colour is built only when all three
        /// channels are present.
        /// </summary>
        protected void AsignarColor(T tramo, double? fColorR, double? fColorG, double? fColorB)
        {
            if (fColorR != null && fColorG != null && fColorB != null)
            {
                int r = (int)fColorR.Value;
                int g = (int)fColorG.Value;
                int b = (int)fColorB.Value;
                tramo.colorHexa = "#" + r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
                tramo.hasColorHexa = true;
            }
        }

        #endregion

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // A repeated OnAppearing on the same page (return from a page pushed over it) skips
            // the reload. Changing the version, re-logging and saving an interval all write a
            // different marker, so the list page they push loads. The marker is the name of the
            // topic's view model.
            if (Variables.CurrentPage == GetType().Name)
            {
                return;
            }
            Variables.CurrentPage = GetType().Name;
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
                aux = opciones.Where(x => x.iIdSistemaPrefijo == IdOpcionLogueo).FirstOrDefault();
                SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == IdOpcionLogueo).FirstOrDefault();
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
        /// with names and colour; local rows get them from the topic's catalogues.
        /// </summary>
        async Task LoadItems()
        {
            List<T> lista;
            if (Variables.OnLine)
            {
                lista = (await GetTramosServidor(CurrentSondaje.fVersion)).OrderBy(x => x.fDesde).ToList();
                foreach (var item in lista)
                {
                    // A missing colour is shown as "White", and hasColorHexa tells it apart from
                    // a real one.
                    item.hasColorHexa = item.colorHexa != null;
                    if (item.colorHexa == null)
                    {
                        item.colorHexa = "White";
                    }
                }
            }
            else
            {
                // Local rows cover every version of the hole, so only the current fVersion is
                // kept.
                lista = (await GetTramosLocales()).FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                foreach (var item in lista)
                {
                    item.colorHexa = "White";
                    item.hasColorHexa = false;
                    await CargarNombres(item);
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
            CurrentSondaje.PreviusPage = NombrePaginaLista;
            await page.Navigation.PushAsync(CrearPaginaEdicion(null));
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
                AsignarTramos(envioSondaje, Items.OrderBy(x => x.fDesde).ToList());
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
                await page.Navigation.PushAsync(CrearPaginaDigital(envioSondaje));
            }
            catch (Exception e)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
        }

        T _selectedItem;
        public T SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;

                // Only a non-null selection opens the editor. Clearing the selection does nothing.
                if (SelectedItem != null)
                {
                    CurrentSondaje.PreviusPage = NombrePaginaLista;
                    page.Navigation.PushAsync(CrearPaginaEdicion(_selectedItem));
                }
            }
        }

        private ObservableCollection<T> items;
        public ObservableCollection<T> Items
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
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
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
                    Variables.CurrentPage = $"{NombrePaginaLista}_ChangeVersion";
                    page.Navigation.PushAsync(CrearPaginaLista());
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
        /// page). Online the whole new list is sent as the version's topic, like the editor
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

                    List<T> origen = await GetTramosServidor(SelectedVersionCopy.fVersion);

                    EnviarSondajesEnt envioSondaje = new EnviarSondajesEnt();
                    envioSondaje.Sede = Variables.CurrentSede;
                    SondajeEnt sondaje = lstSondaje.FirstOrDefault();
                    sondaje.Status = true;
                    sondaje.SendTask = -2;
                    sondaje.fVersion = CurrentSondaje.fVersion;
                    sondaje.bEsRelogueo = CurrentSondaje.bEsRelogueo;
                    envioSondaje.Sondaje = sondaje;
                    // The server takes this list as the complete topic of the version.
                    AsignarTramos(envioSondaje, CopiarTramos(origen));

                    copiado = await new SynchronizationViewModel(null).ServiceSendDataSondajeVersion(envioSondaje);
                }
                else
                {
                    List<T> locales = await GetTramosLocales();
                    List<T> origen = locales.FindAll(x => x.fVersion == SelectedVersionCopy.fVersion);

                    foreach (var item in locales.FindAll(x => x.fVersion == CurrentSondaje.fVersion))
                    {
                        await SqliteServiceLogueo.Remove(item);
                    }
                    foreach (var item in CopiarTramos(origen))
                    {
                        await SqliteServiceLogueo.Insert(item);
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
        List<T> CopiarTramos(List<T> origen)
        {
            foreach (var item in origen)
            {
                AsignarNuevoId(item);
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
        public string TitAceptar => Idiomas.TitAceptar;
        public string TitCancelar => Idiomas.TitCancelar;
        //para la tabla
        public string TitDesde => Idiomas.TitDesde;
        public string TitHasta => Idiomas.TitHasta;
    }
}
