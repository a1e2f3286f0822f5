/*
 * Lists the photo records of the current sondaje and lets the user open one, add a new one, or
 * jump to another section through a type and option selector. OnAppearing loads prefixes from the
 * server when Variables.OnLine is set, and otherwise from SQLite. It fills TiposRegistro, presets
 * type 263 and option 2708, and fills Items. Choosing a type rebuilds Opciones from Prefijos.
 * Choosing an option navigates away, unless the option equals the one remembered in aux. The
 * preset order therefore matters: aux is written before SelectedOpcion, so the initial preset does
 * not navigate.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    /// <summary>
    /// Holds the photo list, the selector state and the navigation commands for one sondaje, which
    /// CurrentSondaje supplies.
    /// </summary>
    public class ListEnvioSondajesFotoViewModel : BaseViewModel
    {
        #region Atributos
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        SqliteServiceAlteracionEnt _sqliteServiceAlteracionEnt;
        /// <summary>
        /// All loaded prefixes: entities 59 and 82 when online, every stored row when offline.
        /// Opciones is computed from this list.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// aux is the last option accepted by SelectedOpcion, and navigation only happens when a
        /// new option differs from it. auxTipo is the type set during loading, and
        /// SelectedTiposRegistro compares against it to decide whether to reset the option.
        /// </summary>
        SistemaPrefijoEnt aux, auxTipo;
        public SondajeEnt CurrentSondaje { get; set; }
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        #endregion
        private ICommand _addCommand, _finishCommand;
        #region Propiedades
        private SondajeFotoEnt _selectedItem;
        private ObservableCollection<SondajeFotoEnt> items;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;
        private ObservableCollection<SistemaPrefijoEnt> opciones;
        private SistemaPrefijoEnt selectedOpcion;
        private string vSondaje = string.Empty;
        #endregion

        #region Constructor
        public ListEnvioSondajesFotoViewModel(Page page)
            : base(page)
        {
            Title = Idiomas.TitSondajes;

            Prefijos = new List<SistemaPrefijoEnt>();

            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceAlteracionEnt = new SqliteServiceAlteracionEnt();

            Items = new ObservableCollection<SondajeFotoEnt>();
        }
        #endregion

        #region Metodos

        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Returns without reloading while Variables.CurrentPage still names this view model. A
            // reload happens only after another page has overwritten that value.
            if (Variables.CurrentPage == "ListEnvioSondajesFotoViewModel")
            {
                return;
            }
            Variables.CurrentPage = "ListEnvioSondajesFotoViewModel";
            NavigateTo.ClearPages(page);
            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    Prefijos = new List<SistemaPrefijoEnt>();
                    // Two server calls, for entities 59 and 82, are merged into one list.
                    // TiposRegistro takes only entity 59, while the option lookup receives the
                    // whole merged list.
                    IList<SistemaPrefijoEnt> sistemaPrefijo1 = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE");
                    foreach (var item in sistemaPrefijo1)
                    {
                        Prefijos.Add(item);
                    }
                    IList<SistemaPrefijoEnt> sistemaPrefijo2 = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE");
                    foreach (var item in sistemaPrefijo2)
                    {
                        Prefijos.Add(item);
                    }
                    await Task.Delay(500);
                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToObservableCollection();
                    // This assignment runs the SelectedTiposRegistro setter, which builds
                    // Opciones. auxTipo still holds its earlier value at that moment, and on first
                    // load it is null, so the option is not reset.
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    await Task.Delay(100);
                    // aux is set to the same object first, so the SelectedOpcion setter sees no
                    // change and does not navigate. If 2708 is absent, both values are null, and
                    // no navigation happens either.
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2708).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2708).FirstOrDefault();
                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        IList<SondajeFotoEnt> resulSondFoto = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                        // Server rows are shown in ascending fDesde order.
                        foreach (var item in resulSondFoto.OrderBy(e => e.fDesde).ToList())
                        {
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
                        // Offline rows keep the order returned by GetBySondaje, without sorting by
                        // fDesde.
                        IList<SondajeFotoEnt> resulSondaje = await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                        foreach (var item in resulSondaje)
                        {
                            Items.Add(item);
                        }
                    }
                    // Offline, the type and option are preset after Items is filled, with the same
                    // aux guard as the online branch.
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    await Task.Delay(100);
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2708).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2708).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // Any failure in either branch is shown as an alert with the exception message.
                // The finally block still clears IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task AddCommandExecute()
        {
            // Passes null as the photo record, where selecting an item in SelectedItem passes the
            // tapped record.
            await page.Navigation.PushAsync(new EnvioSondajesFotoPage(CurrentSondaje, null));
        }

        async Task FillTiposRegistro()
        {
            var prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            // Replaces Prefijos with every stored prefix, and TiposRegistro then keeps only entity
            // 59.
            Prefijos = prefijos as List<SistemaPrefijoEnt>;
            var tiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            TiposRegistro = tiposRegistro.ToObservableCollection();
        }
        #endregion
        #region Metodos
        public ICommand AddCommand
        {
            get
            {
                // The command is created on first access and then reused.
                return _addCommand ??
                    (_addCommand =
                    new Command(async () =>
                    {
                        await AddCommandExecute();
                    }));
            }
        }
        public ICommand FinishCommand
        {
            get
            {
            return _finishCommand ??
                (_finishCommand =
                new Command(async () =>
                    {
                        // Pushes the sondaje search page onto the navigation stack.
                        await page.Navigation.PushAsync(new ListSearchSondajePage());
                    }));
            }
        }
        public SondajeFotoEnt SelectedItem
        {
            get { return _selectedItem; }
            // Every non-null assignment pushes the edit page for the current sondaje and that
            // record. The push is not awaited, and the selection is not cleared afterwards.
            set
            {
                _selectedItem = value;
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioSondajesFotoPage(CurrentSondaje, _selectedItem));
                }
            }
        }
        public ObservableCollection<SondajeFotoEnt> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                // Setting null leaves Opciones unchanged.
                if (SelectedTiposRegistro != null)
                {
                    // Options are derived from Prefijos for the chosen type id, so Prefijos must
                    // be loaded before a type is set.
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos,SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    if (auxTipo != null)
                    {
                        // When the chosen type differs from the one remembered at load, the first
                        // option of the new list is selected. That option differs from aux, so
                        // navigation follows.
                        if (auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                        {
                            SelectedOpcion = opciones.FirstOrDefault();
                        }
                    }
                }
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }

        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);
                // The comparison is by reference. Navigation happens only for a non-null option
                // different from aux, and aux is updated before navigating.
                if (aux != SelectedOpcion)
                {
                    if (SelectedOpcion!=null)
                    {
                        aux = SelectedOpcion;
                        NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                    }
                }
            }
        }
        public string VSondaje
        {
            get { return vSondaje; }
            // Shows the vSondaje of CurrentSondaje, which is copied in during loading.
            set { SetProperty(ref vSondaje, value); }
        }
        #endregion
        #region Idiomas
        public string TitAgregar => Idiomas.TitAgregar;
        public string TitMenuInicio => Idiomas.TitMenuInicio;
        /// <summary>
        /// Labels used before a value get ": " appended.
        /// </summary>
        public string TitOpciones => Idiomas.TitOpciones + ": ";
        public string TitNroSondaje => Idiomas.TitNroSondaje + ": ";
        public string TitFoto => Idiomas.TitFoto;
        public string TitDesde => Idiomas.TitDesde;
        public string TitHasta => Idiomas.TitHasta;
        #endregion

        #region asistencia remota
        /// <summary>
        /// Both flags are constant false.
        /// </summary>
        public bool IsVisibleVersion => false;
        public bool IsEnabledVersion => false;
        #endregion
    }
}
