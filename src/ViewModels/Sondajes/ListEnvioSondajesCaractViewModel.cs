/*
 * Loads and shows the SondajeCaracteristicaEnt records of one SondajeEnt (CurrentSondaje), and
 * navigates when the user picks a record, an option or a command. On appearing it fills the
 * Prefijos lookup list and the TiposRegistro choices, from the server through ProcessAllDataServer
 * when Variables.OnLine is set or from the local SQLite services otherwise. It then loads the
 * records sorted by fDesde and fills their display names from Prefijos. Choosing a
 * SelectedTiposRegistro rebuilds Opciones from its child prefixes. Setting SelectedOpcion to a
 * value other than aux navigates away, so aux and auxTipo are set before the load's own
 * preselection to keep it from navigating.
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
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    public class ListEnvioSondajesCaractViewModel : BaseViewModel
    {
        #region Interfaces and Services
        private readonly SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private readonly SqliteServiceSondajeCaracteristicaEnt _sqliteServiceSondajeCaracteristicaEnt;
        #endregion

        #region Properties
        /// <summary>
        /// Lookup list used to resolve record names and as the source of Opciones. Online it holds
        /// the prefixes of four fixed entity ids; offline it holds the whole local prefix table.
        /// </summary>
        private List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// aux is the option already handled by SelectedOpcion, and auxTipo is the type preselected
        /// during loading; both are compared in the setters below.
        /// </summary>
        private SistemaPrefijoEnt aux, auxTipo;

        /// <summary>
        /// Set by the caller before the page appears. When it is null no records are loaded,
        /// otherwise its iIdSondaje must have a value.
        /// </summary>
        public SondajeEnt CurrentSondaje { get; set; }


        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        #endregion

        #region Variables
        private string vSondaje = string.Empty;

        #endregion

        #region Constructor
        public ListEnvioSondajesCaractViewModel(Page  page) : base(page)
        {
            this.Title = Idiomas.TitSondajes;

            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeCaracteristicaEnt = new SqliteServiceSondajeCaracteristicaEnt();

            Items = new ObservableCollection<SondajeCaracteristicaEnt>();
        }

        #endregion

        #region Override functions
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Variables.CurrentPage is shared state: while it still names this view model, a later
            // OnAppearing skips all loading.
            if (Variables.CurrentPage == nameof(ListEnvioSondajesCaractViewModel))
            return;
            Variables.CurrentPage = nameof(ListEnvioSondajesCaractViewModel);

            NavigateTo.ClearPages(page);

            // IsBusy is cleared in finally, so it resets even when loading throws.
            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    // Prefijos is rebuilt on every online load, so earlier loads never leave
                    // duplicate lookup rows behind.
                    Prefijos = new List<SistemaPrefijoEnt>();
                    var tempPrefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59);
                    foreach (var temp in tempPrefijos)
                    {
                        Prefijos.Add(temp);
                    }

                    tempPrefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82);
                    foreach (var temp in tempPrefijos)
                    {
                        Prefijos.Add(temp);
                    }

                    tempPrefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 31);
                    foreach (var temp in tempPrefijos)
                    {
                        Prefijos.Add(temp);
                    }

                    tempPrefijos = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 32);
                    foreach (var temp in tempPrefijos)
                    {
                        Prefijos.Add(temp);
                    }

                    await Task.Delay(500);

                    // Prefijos must be complete before this point, because the
                    // SelectedTiposRegistro setter below builds Opciones by filtering Prefijos.
                    TiposRegistro = (await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59 )).ToObservableCollection();
                    // Preselects the type with id 262; its setter fills Opciones with that type's
                    // children. If no such type exists, the selection is null and Opciones stays
                    // as it was.
                    SelectedTiposRegistro =
                        TiposRegistro.Where(x => x.iIdSistemaPrefijo == 262L)
                            .FirstOrDefault();

                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(100);

                    // aux is set to the same option before SelectedOpcion, so the setter finds
                    // them equal and returns without navigating.
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2675L)
                        .FirstOrDefault();

                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2675L)
                        .FirstOrDefault();

                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;

                        // The server query takes the id as a string; records are shown in
                        // ascending fDesde order.
                        var vItems = (await processDataServer.GetAllSondajeCaracteristica(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString()))
                                     .OrderBy(e => e.fDesde).ToList();

                        foreach (var item in vItems)
                        {
                            // Type and diameter names are looked up by id in Prefijos; an id with
                            // no match leaves the name unchanged.
                            var dataType = Prefijos.Where(x => x.iIdSistemaPrefijo == item.iIdTipoSondaje).FirstOrDefault();
                            if (dataType != null)
                                item.TipoSondajeName = dataType.vAbreviatura;

                            var dataSize = Prefijos.Where(x => x.iIdSistemaPrefijo == item.iIdTamanoTaladro).FirstOrDefault();
                            if (dataSize != null) item.DiametroName = dataSize.vAbreviatura;


                            Items.Add(item);
                        }
                    }
                }
                else
                {
                    // Offline, FillTiposRegistro must run first so that Prefijos is filled for the
                    // name lookups and for the Opciones filter.
                    await FillTiposRegistro();

                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;

                        var vItems = (await _sqliteServiceSondajeCaracteristicaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value))
                                     .OrderBy(e => e.fDesde).ToList();

                        foreach (var item in vItems)
                        {
                            var dataType = Prefijos.Where(x => x.iIdSistemaPrefijo == item.iIdTipoSondaje).FirstOrDefault();
                            if (dataType != null)
                                item.TipoSondajeName = dataType.vAbreviatura;

                            var dataSize = Prefijos.Where(x => x.iIdSistemaPrefijo == item.iIdTamanoTaladro).FirstOrDefault();
                            if (dataSize != null) item.DiametroName = dataSize.vAbreviatura;


                            Items.Add(item);
                        }
                    }

                    SelectedTiposRegistro =
                        TiposRegistro.Where(x => x.iIdSistemaPrefijo == 262L)
                            .FirstOrDefault();

                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(100);

                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2675L)
                        .FirstOrDefault();

                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2675L)
                        .FirstOrDefault();
                }
            }
            catch (Exception e)
            {
                // Any failure in either path is shown as an alert with the exception message
                // instead of propagating.
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region Methods
        private async Task AddCommandExecute()
        {
            // Passing null as the record opens the edit page for a new record of CurrentSondaje.
            await page.Navigation.PushAsync(new EnvioSondajesCaractPage(CurrentSondaje, null));
        }

        private async Task FillTiposRegistro()
        {
            var data = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            // Replaces Prefijos with the full local prefix table; only the entity 59 rows become
            // TiposRegistro, matching the online source.
            Prefijos = data as List<SistemaPrefijoEnt>;
            var dataFilter =  Prefijos.Where(x => x.iIdSistemaEntidad == 59L).ToList();
            TiposRegistro = (dataFilter).ToObservableCollection();
        }
        #endregion

        #region Commands

        /// <summary>
        /// The command is created on first access and cached in _addCommand.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));
        private ICommand _addCommand;
        /// <summary>
        /// Opens the search page for SondajeEnt records.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));
        private ICommand _finishCommand;
        #endregion

        #region Bindings
        /// <summary>
        /// Setting a non-null record opens the edit page for it with CurrentSondaje; null only
        /// clears the field.
        /// </summary>
        public SondajeCaracteristicaEnt SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioSondajesCaractPage(CurrentSondaje , _selectedItem));
                }

            }
        }
        private SondajeCaracteristicaEnt _selectedItem;
        public ObservableCollection<SondajeCaracteristicaEnt> Items
        {
            get { return items; } set { SetProperty(ref items, value); }
        }
        private ObservableCollection<SondajeCaracteristicaEnt> items;

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; } set { SetProperty(ref tiposRegistro, value); }
        }
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                if (SelectedTiposRegistro != null)
                {
                    // Opciones becomes the prefixes whose parent id equals the chosen type's id.
                    Opciones =
                    Prefijos.Where(x => x.iIdSistemaPrefijoPadre == SelectedTiposRegistro.iIdSistemaPrefijo)
                        .ToObservableCollection();

                    // When the user picks a type other than the preselected auxTipo, the first
                    // child option is selected, which navigates through SelectedOpcion unless that
                    // option equals aux. Example: auxTipo is 262, the user picks another type, and
                    // its first child becomes SelectedOpcion and opens its page. auxTipo itself is
                    // not updated here.
                    if (auxTipo != null)
                    {
                        if (auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                            SelectedOpcion = opciones.FirstOrDefault();
                    }
                }
            }
        }
        private SistemaPrefijoEnt selectedTiposRegistro;

        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }
        private ObservableCollection<SistemaPrefijoEnt> opciones;

        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);
                // A value equal to aux is stored but does not navigate. This lets the load set the
                // default option quietly.
                if (aux == SelectedOpcion)
                    return;
                if (SelectedOpcion != null)
                {
                    // aux is updated before navigating, so setting the same option again does not
                    // navigate a second time.
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }
        private SistemaPrefijoEnt selectedOpcion;

        public string VSondaje
        {
            get { return vSondaje; }
            set { SetProperty(ref vSondaje, value); }
        }
        #endregion

        #region Text resources
        public string TitAgregar => Idiomas.TitAgregar;
        public string TitMenuInicio => Idiomas.TitMenuInicio;


        /// <summary>
        /// These labels carry a trailing ": " so that the value can follow them directly.
        /// </summary>
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}: ";

        public string TitDesde => Idiomas.TitDesde;
        public string TitHasta => Idiomas.TitHasta;


        public string TitTipoSondaje => Idiomas.TitTipoSondaje;
        public string TitDiametro => Idiomas.TitDiametro;



        /// <summary>
        /// Version controls are always hidden and disabled on this page.
        /// </summary>
        public bool IsVisibleVersion => false;
        public bool IsEnabledVersion => false;


        #endregion
    }
}
