/*
 * Backs a page that lists the alteration log intervals of one drill hole (CurrentSondaje) for its
 * current version, with pickers for log type, record type, options, scale and version. OnAppearing
 * fills the pickers and the list from the server when Variables.OnLine is set and from local
 * SQLite otherwise, and builds CurrentEnvioSondaje from the hole's photos, photo partitions and
 * intervals. Several picker setters navigate by pushing another page. The isChangeScale flag and
 * the aux and auxTipo fields stop the selections made during loading from navigating.
 * Variables.CurrentPage and CurrentSondaje.iFlagReload decide whether a repeat appearance reloads.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;
using System.Threading.Tasks;
using DrameVia.Views;
using DrameVia.ViewModels.Base;
using DrameVia.Services.Sqlite;
using DrameVia.Models;
using DrameVia.Helpers;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using DrameVia.Common;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;

namespace DrameVia.ViewModels.Sondajes
{

    public class ListEnvioSondajesAlteracionDigitalViewModel : BaseViewModel
    {
        private SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        private SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;
        public SondajeEnt CurrentSondaje { get; set; }
        public EnviarSondajesEnt CurrentEnvioSondaje { get; set; }
        /// <summary>
        /// Server access used only on the online paths; the offline paths use the SQLite services
        /// above instead.
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Holds the full prefix list from the last load, server or SQLite, and is the source that
        /// SelectedTiposRegistro filters to build Opciones.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceLogueoAlteracionEnt _sqliteServiceLogueoAlteracionEnt;
        private SqliteServiceAlteracionEnt _sqliteServiceAlteracionEnt;
        /// <summary>
        /// Last option chosen or preset; SelectedOpcion navigates only when the new value is a
        /// different instance from this one.
        /// </summary>
        SistemaPrefijoEnt aux;
        /// <summary>
        /// Record type preset by OnAppearing; a later record type with a different id resets
        /// SelectedOpcion to the first option.
        /// </summary>
        SistemaPrefijoEnt auxTipo;
        ICommand _addCommand;
        ICommand _finishCommand;
        string vSondaje = String.Empty;
        /// <summary>
        /// Only creates the local services and an empty Items collection; no data is read until
        /// OnAppearing runs.
        /// </summary>
        public ListEnvioSondajesAlteracionDigitalViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceLogueoAlteracionEnt = new SqliteServiceLogueoAlteracionEnt();
            _sqliteServiceAlteracionEnt = new SqliteServiceAlteracionEnt();

            Items = new ObservableCollection<LogueoAlteracionEnt>();
        }
        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // A repeat appearance of this page is skipped unless iFlagReload was raised, so
            // returning from an edit page does not refetch everything. GenerarEscalaCommandExecute,
            // a picked scale and a version change are the paths that force a reload.
            if (Variables.CurrentPage == "ListEnvioSondajesAlteracionDigitalViewModel" && CurrentSondaje.iFlagReload == 0) return;
            // Recording this page name arms the early return above for the next appearance.
            Variables.CurrentPage = "ListEnvioSondajesAlteracionDigitalViewModel";
            // The flag is cleared at once, so a later appearance without a new request takes the
            // early return.
            if (CurrentSondaje.iFlagReload > 0) CurrentSondaje.iFlagReload = 0;
            NavigateTo.ClearPages(page);
            IsBusy = true;
            try
            {
                // Colour components and hex text reused by the offline loop; they are reset for
                // each item so one interval's colour cannot leak into the next.
                int r = 0, g = 0, b = 0;
                string hexValue = string.Empty;
                List<LogueoAlteracionEnt> result;
                List<SondajeFotoEnt> resultFoto;
                if (Variables.OnLine)
                {
                    Prefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 0, "es-PE");
                    await Task.Delay(500);
                    // The three pickers are filtered out of one prefix list by entity id: 87 for
                    // log types, 59 for record types and 88 for scales, the same ids used by the
                    // offline Fill methods.
                    TiposLogueo = Prefijos.Where(x => x.iIdSistemaEntidad == 87).ToObservableCollection();
                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToObservableCollection();
                    TiposEscala = Prefijos.Where(x => x.iIdSistemaEntidad == 88).ToObservableCollection();
                    // Cleared before refilling, so a reload replaces the list rather than
                    // appending to it.
                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        VersionesSondaje = await new General().ObtenerVersionesSondaje(CurrentSondaje);
                        // The version matching the hole's own fVersion is chosen, so the
                        // SelectedVersion setter sees equal versions and does not start a reload.
                        SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();
                        result = await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");

                        foreach (var item in result)
                        {
                            // Server rows may already carry a colour; rows without one are shown
                            // white and flagged so the view can tell them apart.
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
                        // A new send object is built on each load, filled from the photos, photo
                        // partitions (no filter argument) and the intervals of the current
                        // version.
                        CurrentEnvioSondaje = new EnviarSondajesEnt();
                        resultFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                        var p = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");

                        CurrentEnvioSondaje.SondajeFoto = resultFoto;
                        CurrentEnvioSondaje.SondajeFotoParticion = p;
                        // Only this send copy is sorted by fDesde; Items keeps the order the
                        // server returned.
                        CurrentEnvioSondaje.SondajesLogueoAlteracion = result.OrderBy(x => x.fDesde).ToList();
                    }
                }
                else
                {
                    // Offline, each Fill method reads the full prefix table from SQLite and keeps
                    // one entity id, so the table is read three times.
                    await FillTiposRegistro();
                    await FillTiposLogueo();
                    await FillTiposEscala();
                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        VersionesSondaje = await new General().
 ObtenerVersionesSondaje(CurrentSondaje);
                        SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();
                        result = await _sqliteServiceLogueoAlteracionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        // The local store returns every version of the hole, so rows are narrowed
                        // to the hole's current fVersion here.
                        result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                        foreach (var item in result)
                        {
                            // White is the default; it is replaced only when the linked alteration
                            // has all three colour components.
                            item.colorHexa = "White";
                            item.hasColorHexa = false;
                            // iIdAlteracion1 is read with .Value, so a row without a first
                            // alteration throws and ends up in the catch alert.
                            var alteracion = await _sqliteServiceAlteracionEnt.Get(new AlteracionEnt { iIdAlteracion = item.iIdAlteracion1.Value });
                            r = 0; g = 0; b = 0; hexValue = string.Empty;
                            if (alteracion != null)
                            {
                                item.alteracion1Name = alteracion.vAbreviatura;
                                // Only when R, G and B are all present is a colour built; each is
                                // cast to int and written as two upper-case hex digits, e.g. 255,
                                // 128, 0 gives "#FF8000".
                                if (alteracion.fColorR.HasValue)
                                {
                                    if (alteracion.fColorG.HasValue)
                                    {
                                        if (alteracion.fColorB.HasValue)
                                        {
                                            r = (int)alteracion.fColorR.Value;
                                            g = (int)alteracion.fColorG.Value;
                                            b = (int)alteracion.fColorB.Value;
                                            hexValue = r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
                                            item.colorHexa = "#" + hexValue;
                                            item.hasColorHexa = true;

                                        }
                                    }
                                }
                            }
                            Items.Add(item);
                        }
                        CurrentEnvioSondaje = new EnviarSondajesEnt();
                        resultFoto = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        var particion = await _sqliteServiceSondajeFotoParticionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        CurrentEnvioSondaje.SondajeFoto = resultFoto;
                        CurrentEnvioSondaje.SondajeFotoParticion = particion;
                        // Offline the send list keeps the store's order, unlike the online path,
                        // which sorts by fDesde.
                        CurrentEnvioSondaje.SondajesLogueoAlteracion = result.ToList();
                    }
                }
                // While isChangeScale is false the SelectedItemTipoEscala setter only stores the
                // value, so restoring the saved scale below does not push a new page.
                isChangeScale = false;
                SelectedItemTipoEscala = tiposEscala.Where(x => x.iIdSistemaPrefijo == CurrentSondaje.iIdEscala).FirstOrDefault();
                // A saved scale value above zero is shown; zero or less falls back to "200", the
                // same default RecargarVersionLogueo uses when no scale is picked.
                if(CurrentSondaje.EscalaText > 0)
                {
                    EscalaText = CurrentSondaje.EscalaText.ToString();
                }
                else
                {
                    EscalaText = "200";
                }
                // Presetting log type 2707 does not navigate, because that setter only navigates
                // for 2706.
                SelectedItemTipoLogueo = tiposLogueo.Where(x => x.iIdSistemaPrefijo == 2707).FirstOrDefault();
                // auxTipo is set after this assignment, so on the first load the setter's
                // comparison is skipped and the option is not reset; the setter still rebuilds
                // Opciones.
                SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();
                auxTipo = SelectedTiposRegistro;
                await Task.Delay(100);
                // aux is set to the same instance before SelectedOpcion, so the SelectedOpcion
                // setter sees no change and does not navigate during loading.
                aux = Opciones.Where(x => x.iIdSistemaPrefijo == 2677).FirstOrDefault();
                SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == 2677).FirstOrDefault();
                // From here on a scale picked by the user pushes a reloaded page.
                isChangeScale = true;
            }
            catch (Exception ex)
            {
                // Any failure while loading, from the server, SQLite or a null CurrentSondaje, is
                // reported in an alert, and the finally still clears IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }

        }
        /// <summary>
        /// Opens the editor for a new interval: no existing item is passed, but the send object is,
        /// along with a note of which page to return to.
        /// </summary>
        public async Task AddCommandExecute()
        {
            CurrentSondaje.PreviusPage = "ListEnvioSondajesAlteracionDigitalPage";
            await page.Navigation.PushAsync(new EnvioSondajesAlteracionPage(CurrentSondaje, null, CurrentEnvioSondaje));
        }
        /// <summary>
        /// This and the next two methods differ only in the entity id they keep (59, 87, 88); each
        /// reloads the full table and replaces Prefijos.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            List<SistemaPrefijoEnt> result;
            var list = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = list as List<SistemaPrefijoEnt>;
            result = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            TiposRegistro = result.ToObservableCollection();
        }
        private async Task FillTiposLogueo()
        {
            List<SistemaPrefijoEnt> result;
            var list = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = list as List<SistemaPrefijoEnt>;
            result = Prefijos.Where(x => x.iIdSistemaEntidad == 87).ToList();
            TiposLogueo = result.ToObservableCollection();
        }
        private async Task FillTiposEscala()
        {
            List<SistemaPrefijoEnt> result;
            var list = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = list as List<SistemaPrefijoEnt>;
            result = Prefijos.Where(x => x.iIdSistemaEntidad == 88).ToList();
            TiposEscala = result.ToObservableCollection();
        }
        public ICommand AddCommand { get { return _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute())); } }
        /// <summary>
        /// Leaves this flow by pushing the hole search page.
        /// </summary>
        public ICommand FinishCommand { get { return _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage()))); } }
        LogueoAlteracionEnt _selectedItem;
        SistemaPrefijoEnt _selectedItemTipoLogueo;
        SistemaPrefijoEnt _selectedItemTipoEscala;
        /// <summary>
        /// Choosing a row opens the editor for that interval with no send object; the push is not
        /// awaited.
        /// </summary>
        public LogueoAlteracionEnt SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioSondajesAlteracionPage(CurrentSondaje, _selectedItem, null));
                }
            }
        }
        /// <summary>
        /// Picking log type 2706 switches to the non-digital list page for the same hole; other
        /// values are only stored.
        /// </summary>
        public SistemaPrefijoEnt SelectedItemTipoLogueo
        {
            get { return _selectedItemTipoLogueo; }
            set
            {
                SetProperty(ref _selectedItemTipoLogueo, value);
                if (SelectedItemTipoLogueo != null)
                {
                    if (SelectedItemTipoLogueo.iIdSistemaPrefijo == 2706)
                        page.Navigation.PushAsync(new ListEnvioSondajesAlteracionPage(CurrentSondaje));
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one neither raises a change notice nor reloads in place:
        /// after loading, a new scale is saved on the hole and a fresh copy of this page is pushed
        /// with vValor1 parsed as the scale.
        /// </summary>
        public SistemaPrefijoEnt SelectedItemTipoEscala
        {
            get { return _selectedItemTipoEscala; }
            set
            {
                _selectedItemTipoEscala = value;
                if (SelectedItemTipoEscala != null && isChangeScale)
                {
                    // vValor1 is parsed with double.Parse, so a non-numeric value throws here.
                    double vEscalaText = double.Parse(SelectedItemTipoEscala.vValor1);
                    CurrentSondaje.iIdEscala = SelectedItemTipoEscala.iIdSistemaPrefijo.Value;
                    // The raised flag makes the pushed page load instead of taking its early return.
                    CurrentSondaje.iFlagReload++;
                    page.Navigation.PushAsync(new ListEnvioSondajesAlteracionDigitalPage(CurrentSondaje, CurrentEnvioSondaje, vEscalaText));
                }
            }
        }
        
        ObservableCollection<LogueoAlteracionEnt> items;
        public ObservableCollection<LogueoAlteracionEnt> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// Changing the record type rebuilds Opciones from Prefijos for that type's id.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    // If the new type differs from the one preset on load, the first option is
                    // chosen; through SelectedOpcion this navigates when it is a new instance.
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo) SelectedOpcion = opciones.FirstOrDefault();
                }
            }
        }

        ObservableCollection<SistemaPrefijoEnt> tiposLogueo;
        public ObservableCollection<SistemaPrefijoEnt> TiposLogueo
        {
            get { return tiposLogueo; }
            set { SetProperty(ref tiposLogueo, value); }
        }

        ObservableCollection<SistemaPrefijoEnt> tiposEscala;
        public ObservableCollection<SistemaPrefijoEnt> TiposEscala
        {
            get { return tiposEscala; }
            set { SetProperty(ref tiposEscala, value); }
        }
        SistemaPrefijoEnt selectedTiposLogueo;
        public SistemaPrefijoEnt SelectedTiposLogueo
        {
            get { return selectedTiposLogueo; }
            set
            {
                SetProperty(ref selectedTiposLogueo, value);
            }
        }
        SistemaPrefijoEnt selectedTiposEscala;
        public SistemaPrefijoEnt SelectedTiposEscala
        {
            get { return selectedTiposEscala; }
            set
            {
                SetProperty(ref selectedTiposEscala, value);
            }
        }
        ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }
        SistemaPrefijoEnt selectedOpcion;
        /// <summary>
        /// Navigation happens only on a real change: aux is updated first, so setting the same
        /// option again does nothing.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }
        public String VSondaje
        {
            get { return vSondaje; }
            set { SetProperty(ref vSondaje, value); }
        }
        bool isChangeScale;
        /// <summary>
        /// Public field behind EscalaText; RecargarVersionLogueo reads it directly to get the typed
        /// scale.
        /// </summary>
        public String escalaText = string.Empty;
        public string EscalaText
        {
            get { return escalaText; }
            set { SetProperty(ref escalaText, value); }
        }
        ICommand _generarEscalaCommand;
        /// <summary>
        /// The save-partition command runs the scale generation below.
        /// </summary>
        public ICommand SaveParticionCommand { get { return _generarEscalaCommand ?? (_generarEscalaCommand = new Command(async () => await GenerarEscalaCommandExecute())); } }

        /// <summary>
        /// Stores the picked scale id and typed scale on the hole, then pushes a reloaded page only
        /// when the flag goes from 0 to 1: a second tap before OnAppearing clears the flag takes it
        /// to 2 and pushes nothing.
        /// </summary>
        public async Task<bool> GenerarEscalaCommandExecute()
        {
            try
            {
                if (SelectedItemTipoEscala != null)
                {
                    if (SelectedItemTipoEscala.iIdSistemaPrefijo.HasValue)
                    {
                        CurrentSondaje.iIdEscala = SelectedItemTipoEscala.iIdSistemaPrefijo.Value;
                        // A non-numeric EscalaText throws here; the empty catch swallows it, so
                        // nothing is stored or pushed.
                        CurrentSondaje.EscalaText = double.Parse(EscalaText);
                        CurrentSondaje.iFlagReload ++;
                        if(CurrentSondaje.iFlagReload == 1)
                        {
                            await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionDigitalPage(CurrentSondaje, CurrentEnvioSondaje, double.Parse(EscalaText)));
                        }
                    }
                }
            }
            catch (Exception)
            { }
            // Every path, success or failure, returns false.
            return false;
        }
        ObservableCollection<SondajeEnt> versionesSondaje;
        public ObservableCollection<SondajeEnt> VersionesSondaje
        {
            get { return versionesSondaje; }
            set { SetProperty(ref versionesSondaje, value); }
        }
        public SondajeEnt selectedVersion;
        /// <summary>
        /// Choosing a different version copies its number and relogging flag onto the hole and
        /// reloads; choosing the version already held changes nothing.
        /// </summary>
        public SondajeEnt SelectedVersion
        {
            get { return selectedVersion; }
            set
            {
                SetProperty(ref selectedVersion, value);
                if (CurrentSondaje.fVersion != selectedVersion.fVersion)
                {
                    CurrentSondaje.fVersion = selectedVersion.fVersion;
                    CurrentSondaje.bEsRelogueo = selectedVersion.bEsRelogueo;
                    // Changing the page name stops OnAppearing's early-return test from matching,
                    // so the page pushed next loads fully.
                    Variables.CurrentPage = "ListEnvioSondajesAlteracionDigitalPage_ChangeVersion";
                    // Called without awaiting; it is async void, so its exceptions are not caught
                    // here.
                    RecargarVersionLogueo();
                }
            }
        }
        /// <summary>
        /// Reloads the intervals of the newly chosen version into the send object, then pushes a
        /// fresh copy of this page, which loads Items itself.
        /// </summary>
        async void RecargarVersionLogueo()
        {

            List<LogueoAlteracionEnt> listaLogueoAlteracion = new List<LogueoAlteracionEnt>();
            if (DrameVia.Common.Variables.OnLine)
            {
                var result = await processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE");
                // Online rows are sorted by fDesde, matching the order OnAppearing gives the send
                // list.
                listaLogueoAlteracion = result.OrderBy(x => x.fDesde).ToList();
            }
            else
            {
                List<LogueoAlteracionEnt> result;
                result = await _sqliteServiceLogueoAlteracionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                result = result.FindAll(x => x.fVersion == CurrentSondaje.fVersion);

                int r = 0, g = 0, b = 0;
                string hexValue = string.Empty;
                // Same colouring as OnAppearing: white unless the alteration has R, G and B, e.g.
                // 0, 0, 255 gives "#0000FF".
                foreach (var item in result)
                {
                    item.colorHexa = "White";
                    item.hasColorHexa = false;
                    var alteracion = await _sqliteServiceAlteracionEnt.Get(new AlteracionEnt { iIdAlteracion = item.iIdAlteracion1.Value });
                    r = 0; g = 0; b = 0; hexValue = string.Empty;
                    if (alteracion != null)
                    {
                        item.alteracion1Name = alteracion.vAbreviatura;
                        if (alteracion.fColorR.HasValue)
                        {
                            if (alteracion.fColorG.HasValue)
                            {
                                if (alteracion.fColorB.HasValue)
                                {
                                    r = (int)alteracion.fColorR.Value;
                                    g = (int)alteracion.fColorG.Value;
                                    b = (int)alteracion.fColorB.Value;
                                    hexValue = r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
                                    item.colorHexa = "#" + hexValue;
                                    item.hasColorHexa = true;

                                }
                            }
                        }
                    }
                    listaLogueoAlteracion.Add(item);
                }
            }

            // The previous version's intervals in the send object are replaced by the new
            // version's.
            CurrentEnvioSondaje.SondajesLogueoAlteracion = listaLogueoAlteracion;

            if (SelectedItemTipoEscala != null)
            {
                // Example: picker vValor1 "100" and typed "250" push the page with 250; typed text
                // that is not a number keeps 100.
                double vEscalaText = double.Parse(SelectedItemTipoEscala.vValor1);
                // A typed scale value overrides the picker's vValor1 when it is a number.
                if (double.TryParse(escalaText, out double escalaEscrita)) vEscalaText = escalaEscrita;

                CurrentSondaje.iIdEscala = SelectedItemTipoEscala.iIdSistemaPrefijo.Value;
                await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionDigitalPage(CurrentSondaje, CurrentEnvioSondaje, vEscalaText));
            }
            else
            {
                // With no scale picked, the page is pushed with the default of 200.
                await page.Navigation.PushAsync(new ListEnvioSondajesAlteracionDigitalPage(CurrentSondaje, CurrentEnvioSondaje, 200.00));
            }
        }



        public String TitSelVersion { get { return Idiomas.TitSelVersion; } }
        /// <summary>
        /// IsEnabledVersion is always true, so the label shows the title with no version number
        /// after it.
        /// </summary>
        public String TitVersionSondaje
        {
            get
            {
                if (!IsEnabledVersion) return Idiomas.TitVersion + ": " + CurrentSondaje.fVersion;
                else return Idiomas.TitVersion + ": ";
            }
        }
        /// <summary>
        /// Both version flags are constant, so the version picker is always shown and enabled.
        /// </summary>
        public bool IsVisibleVersion { get { return true; } }
        public bool IsEnabledVersion { get { return true; } }

        public String TitOpciones { get { return Idiomas.TitOpciones + ": "; } }
        public String TitNroSondaje { get { return Idiomas.TitNroSondaje + ": "; } }
        public String TitDesde { get { return Idiomas.TitDesde; } }
        public String TitHasta { get { return Idiomas.TitHasta; } }
        public String TitAlteracion { get { return Idiomas.TitAlteracion; } }


    }
}
