/*
 * Lists the LogueoLitologiaBrechaEnt records of one drill hole version and lets the user open or
 * add a record, pick a registry type and option, or switch to another version. On appearing, the
 * view model fills the shared Prefijos catalogue and the record list from the server when
 * Variables.OnLine is set, or from the local SQLite store otherwise, then preselects a registry
 * type and an option. Choosing a type rebuilds Opciones. Choosing an option, a record or a
 * different version navigates away. The fields aux and auxTipo hold the selections made in code,
 * so that the property setters can tell them apart from user choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Xamarin.Forms;
using Idiomas = DrameVia.Helpers.Idiomas;

namespace DrameVia.ViewModels.Sondajes
{
    public class ListEnvioSondajesBrechaViewModel : BaseViewModel
    {

        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private SqliteServiceLogueoLitologiaBrechaEnt _sqliteServiceLogueoLitologiaBrechaEnt;
        /// <summary>
        /// Shared prefix catalogue that feeds TiposRegistro, Opciones and each record's
        /// ComponenteName; each load replaces it wholesale rather than merging into it.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;

        //combos
        SistemaPrefijoEnt aux;
        /// <summary>
        /// auxTipo holds the type preselected in OnAppearing, and aux holds the last option
        /// applied; the setters compare against them to decide whether to reset or navigate.
        /// </summary>
        SistemaPrefijoEnt auxTipo;

        ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// Must be set before the page appears; when null, no versions or records are loaded.
        /// SelectedVersion mutates this same instance in place.
        /// </summary>
        public DrameVia.Models.Geologia.SondajeEnt CurrentSondaje { get; set; }

        public ListEnvioSondajesBrechaViewModel(Page page)
            : base(page)
        {
            Title = Idiomas.TitSondajes;
            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceLogueoLitologiaBrechaEnt = new SqliteServiceLogueoLitologiaBrechaEnt();
            Items = new ObservableCollection<LogueoLitologiaBrechaEnt>();
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Returns early when this view model name is already recorded as the current page, so
            // a repeated appearance does not reload; SelectedVersion writes a different marker
            // before pushing a new list page.
            if (Variables.CurrentPage == "ListEnvioSondajesBrechaViewModel")
            {
                return;
            }
            Variables.CurrentPage = "ListEnvioSondajesBrechaViewModel";
            NavigateTo.ClearPages(page);
            IsBusy = true;
            try
            {

                if (Variables.OnLine)
                {
                    // Rebuilt from empty so that repeated online loads do not duplicate prefixes.
                    // The three server calls below append their results in order, under entity ids
                    // 59, 82 and 62.
                    Prefijos = new List<SistemaPrefijoEnt>();
                    List<SistemaPrefijoEnt> prefijosLito = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE");
                    foreach (var itemPrefijo in prefijosLito)
                    {
                        Prefijos.Add(itemPrefijo);
                    }

                    List<SistemaPrefijoEnt> prefijosMin = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE");
                    foreach (var itemPrefijo in prefijosMin)
                    {
                        Prefijos.Add(itemPrefijo);
                    }

                    List<SistemaPrefijoEnt> prefijosAlt = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 62, "es-PE");
                    foreach (var itemPrefijo in prefijosAlt)
                    {
                        Prefijos.Add(itemPrefijo);
                    }
                    await Task.Delay(500);
                    // Only prefixes of entity 59 become registry types; the other two groups stay
                    // in Prefijos for option building and component lookup.
                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToObservableCollection();

                    // Assigning this runs the setter, which builds Opciones. Because auxTipo is
                    // still the previous value at this point, on a first load it is null and the
                    // setter does not reset SelectedOpcion.
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();

                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(500);

                    // aux is set to the same instance before SelectedOpcion is assigned, so the
                    // setter sees aux equal to the new value and does not navigate to another
                    // page.
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2680).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2680).FirstOrDefault();
                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        VersionesSondaje = await new General().ObtenerVersionesSondaje(CurrentSondaje);
                        SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();
                        // Server records arrive for the current version and are sorted by fDesde,
                        // so the table runs from the shallowest interval down.
                        List<LogueoLitologiaBrechaEnt> lista = (await processDataServer.GetAllSondajeLitBrechaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondaje.fVersion, "es-PE")).OrderBy(e => e.fDesde).ToList();
                        foreach (var item in lista)
                        {
                            // Matches the record's iIdComponente against the catalogue; if no
                            // prefix matches, ComponenteName is left as it was. For example, a
                            // record with iIdComponente 300 shows the vAbreviatura of prefix 300.
                            SistemaPrefijoEnt componenteBrecha = Prefijos.Where(x => x.iIdSistemaPrefijo == item.iIdComponente).FirstOrDefault();
                            if (componenteBrecha != null)
                            {
                                item.ComponenteName = componenteBrecha.vAbreviatura;
                            }
                            Items.Add(item);
                        }
                    }
                }
                else
                {
                    await FillTiposRegistro();
                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        VersionesSondaje = await new General().ObtenerVersionesSondaje(CurrentSondaje);
                        SelectedVersion = versionesSondaje.Where(x => x.fVersion == CurrentSondaje.fVersion).FirstOrDefault();
                        // Offline, all local records of the drill hole are read and only those
                        // whose fVersion equals the current version are kept; unlike the online
                        // path, they keep store order. iIdSondaje must have a value here.
                        List<LogueoLitologiaBrechaEnt> lista = (await _sqliteServiceLogueoLitologiaBrechaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value)).FindAll(x => x.fVersion == CurrentSondaje.fVersion);
                        foreach (var item in lista)
                        {
                            SistemaPrefijoEnt componenteBrecha = Prefijos.Where(x => x.iIdSistemaPrefijo == item.iIdComponente).FirstOrDefault();
                            if (componenteBrecha != null)
                            {
                                item.ComponenteName = componenteBrecha.vAbreviatura;
                            }
                            Items.Add(item);
                        }
                    }

                    // Offline, the type and option preselection runs after the records are loaded,
                    // with the same aux trick that suppresses navigation.
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();

                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(100);

                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2680).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2680).FirstOrDefault();
                }

            }
            catch (Exception e)
            {
                // Any failure in either path is shown as an alert with the exception message; the
                // finally block still clears IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }

        }

        async Task FillTiposRegistro()
        {
            // Replaces Prefijos with every locally stored prefix, not only the three groups that
            // the online path fetches.
            Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll() as List<SistemaPrefijoEnt>;
            List<SistemaPrefijoEnt> tipos = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            TiposRegistro = tipos.ToObservableCollection();

        }

        public async Task AddCommandExecute()
        {
            // Passing null as the record opens the edit page for a new entry of the current drill
            // hole.
            await page.Navigation.PushAsync(new EnvioSondajesBrechaPage(CurrentSondaje, null));
        }

        ICommand _addCommand;
        /// <summary>
        /// Created lazily on first access and reused afterwards.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));

        ICommand _finishCommand;
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));

        LogueoLitologiaBrechaEnt _selectedItem;
        public LogueoLitologiaBrechaEnt SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;

                // Every non-null selection pushes the edit page for that record. The push is not
                // awaited, so the setter returns before navigation finishes.
                if (SelectedItem != null)
                {
                    //al seleccionar un item debo pasarlo a la vista EnvioSondajesBrechaPage
                    page.Navigation.PushAsync(new EnvioSondajesBrechaPage(CurrentSondaje, _selectedItem));
                }
            }
        }

        private ObservableCollection<LogueoLitologiaBrechaEnt> items;
        public ObservableCollection<LogueoLitologiaBrechaEnt> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }

        #region Combos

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
                    // Options are derived from the whole Prefijos catalogue for the chosen type
                    // id, so Prefijos must be filled before a type is set.
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    // Only a type that differs from the preselected one resets the option to the
                    // first entry; with aux still holding the earlier option, that reset then
                    // navigates through SelectedOpcion.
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
                // Navigates only when the new option is non-null and not the instance already held
                // in aux, then records it, so assigning the same instance again does nothing.
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        #endregion

        #region PARA VERSIONES
        public DrameVia.Models.Geologia.SondajeEnt selectedVersion;

        string vSondaje = string.Empty;
        public string VSondaje
        {
            get => vSondaje;
            set => SetProperty(ref vSondaje, value);
        }

        private ObservableCollection<DrameVia.Models.Geologia.SondajeEnt> versionesSondaje;
        public ObservableCollection<DrameVia.Models.Geologia.SondajeEnt> VersionesSondaje
        {
            get => versionesSondaje;
            set => SetProperty(ref versionesSondaje, value);
        }

        public DrameVia.Models.Geologia.SondajeEnt SelectedVersion
        {
            get => selectedVersion;
            set
            {
                SetProperty(ref selectedVersion, value);

                // Acts only when a different version is picked. For example, with
                // CurrentSondaje.fVersion 2 and version 3 chosen, the shared drill hole is
                // switched to version 3, taking its bEsRelogueo too, and a new list page is pushed
                // for it. CurrentSondaje must be non-null here.
                if (selectedVersion != null && CurrentSondaje.fVersion != selectedVersion.fVersion)
                {
                    CurrentSondaje.fVersion = selectedVersion.fVersion;
                    CurrentSondaje.bEsRelogueo = selectedVersion.bEsRelogueo;
                    // Writes a marker that differs from the name OnAppearing checks, so the
                    // early-return guard does not stop the pushed page from loading.
                    DrameVia.Common.Variables.CurrentPage = "ListEnvioSondajesBrechaPage_ChangeVersion";
                    page.Navigation.PushAsync(new DrameVia.Views.ListEnvioSondajesBrechaPage(CurrentSondaje));
                }
            }
        }

        public string TitSelVersion => Idiomas.TitSelVersion;
        /// <summary>
        /// With IsEnabledVersion fixed at true, this always yields the label without the version
        /// number appended.
        /// </summary>
        public string TitVersionSondaje => !IsEnabledVersion ? $"{Idiomas.TitVersion}: {CurrentSondaje.fVersion}" : $"{Idiomas.TitVersion}: ";
        public bool IsVisibleVersion => true;
        public bool IsEnabledVersion => true;
        #endregion
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";


        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}: ";
        //para la tabla
        public string TitDesde => Idiomas.TitDesde;
        public string TitHasta => Idiomas.TitHasta;
        public string TitComponente => Idiomas.TitComponente;
    }
}
