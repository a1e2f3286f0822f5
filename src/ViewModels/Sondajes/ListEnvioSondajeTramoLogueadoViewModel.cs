/*
 * Shows the SondajeTramoLogueadoEnt records of CurrentSondaje, sorted by fDesde, and drives two
 * linked pickers: TiposRegistro and Opciones. Opciones holds the prefixes whose parent id is the
 * selected type. When Variables.OnLine is set, OnAppearing loads prefixes and records from
 * processDataServer; otherwise it reads them from the SQLite services. Prefijos must be filled
 * before SelectedTiposRegistro is set, because that setter filters Prefijos to build Opciones. The
 * aux and auxTipo fields hold the last-applied selections so that the initial assignments do not
 * navigate, while a real change of option calls NavigateTo.ToSondajePage.
 */
using System;
using System.Collections.Generic;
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
    public class ListEnvioSondajeTramoLogueadoViewModel : BaseViewModel
    {
        //Servicios SQLite
        private readonly SqliteServiceSistemaPrefijoEnt
            _sqliteServiceSistemaPrefijoEnt;

        private readonly SqliteServiceSondajeTramoLogueadoEnt
            _sqliteServiceSondajeTramoLogueadoEnt;

        /// <summary>
        /// Holds every prefix loaded for the current source. It is the pool that the
        /// SelectedTiposRegistro setter filters by iIdSistemaPrefijoPadre.
        /// </summary>
        private List<SistemaPrefijoEnt> Prefijos;

        private string vSondaje = string.Empty;
        public SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// Last option applied through SelectedOpcion. The setter compares new values against it by
        /// reference and navigates only on a difference.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// Type selection in effect after loading. While it is null, the SelectedTiposRegistro
        /// setter does not reset SelectedOpcion.
        /// </summary>
        private SistemaPrefijoEnt auxTipo;
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        public ListEnvioSondajeTramoLogueadoViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeTramoLogueadoEnt = new SqliteServiceSondajeTramoLogueadoEnt();
            Items = new System.Collections.ObjectModel.ObservableCollection<SondajeTramoLogueadoEnt>();
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Returns early when Variables.CurrentPage already names this view model, so the page
            // reloads only after another page has set CurrentPage.
            if (Variables.CurrentPage == nameof(ListEnvioSondajeTramoLogueadoViewModel))
            {
                return;
            }

            Variables.CurrentPage = nameof(ListEnvioSondajeTramoLogueadoViewModel);
            NavigateTo.ClearPages(page);
            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    // Recreated on each load so that prefixes from a previous visit are not added
                    // twice. It collects the results for both entity ids 59 and 82, so child
                    // options can come from either set.
                    Prefijos = new List<SistemaPrefijoEnt>();
                    var responseOb1 = await processDataServer.GetAllSistemaPrefijo(
                        Variables.CurrentSede, 59, "es-PE");
                    foreach (var item in responseOb1)
                    {
                        Prefijos.Add(item);
                    }
                    var responseOb2 = await processDataServer.GetAllSistemaPrefijo(
                        Variables.CurrentSede, 82, "es-PE");
                    foreach (var item in responseOb2)
                    {
                        Prefijos.Add(item);
                    }

                    await Task.Delay(500);
                    // The type picker gets only the id 59 results, while Prefijos keeps the
                    // combined list for building the options.
                    TiposRegistro = (await processDataServer.GetAllSistemaPrefijo(
                        Variables.CurrentSede, 59, "es-PE")).ToObservableCollection();
                    //Get Tipo Sondaje Tramo Logueado
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 262).FirstOrDefault();
                    // Set only after SelectedTiposRegistro, so the setter still saw auxTipo as
                    // null on the first load and did not replace the option chosen below.
                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(100);
                    //Get Sondaje Tramo Logueado
                    aux = Opciones.Where(x => x.iIdSistemaPrefijo == 2689).FirstOrDefault();
                    SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == 2689).FirstOrDefault();

                    // Cleared before the null check, so the list stays empty when there is no
                    // CurrentSondaje.
                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        var listEnvioSondajes = new List<SondajeTramoLogueadoEnt>();

                        // Accessing iIdSondaje.Value throws when the id is null. That exception
                        // reaches the catch below and is shown as an alert.
                        var items = (await processDataServer.GetAllSondajeTramoLogueado(
                            Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(),
                            "es-PE")).OrderBy(e => e.fDesde).ToList();
                        foreach (var item in items)
                        {
                            Items.Add(item);
                        }
                    }
                }
                else
                {
                    // Offline, the types come from SQLite, and the records are loaded before the
                    // selections are applied.
                    await FillTiposRegistro();

                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        var listEnvioSondajes = new List<SondajeTramoLogueadoEnt>();

                        var items = (await _sqliteServiceSondajeTramoLogueadoEnt.GetBySondaje(
                            CurrentSondaje.iIdSondaje.Value)).OrderBy(e => e.fDesde).ToList();
                        foreach (var item in items)
                        {
                            Items.Add(item);
                        }
                    }

                    //Get Tipo Sondaje Tramo Logueado
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 262).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(100);
                    //Get Sondaje Tramo Logueado
                    aux = Opciones.Where(x => x.iIdSistemaPrefijo == 2689).FirstOrDefault();
                    SelectedOpcion = Opciones.Where(x => x.iIdSistemaPrefijo == 2689).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // Any failure in either branch ends up here as an alert. The finally block then
                // clears IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task AddCommandExecute()
        {
            // Passing null as the second argument opens the edit page without an existing record.
            // SelectedItem passes the tapped record instead.
            await page.Navigation.PushAsync(new EnvioSondajeTramoLogueadoPage(CurrentSondaje, null));
        }

        private async Task FillTiposRegistro()
        {
            List<SistemaPrefijoEnt> list;

            var responseOb = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            // Replaces Prefijos with every stored prefix, so the options can later be filtered
            // from the full local set.
            Prefijos = responseOb as List<SistemaPrefijoEnt>;

            // Uses the same entity id 59 that the online branch requests for the type picker.
            list = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            TiposRegistro = list.ToObservableCollection();
        }
        #region Commands

        ICommand _addCommand;
        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        public ICommand AddCommand =>
            _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));

        ICommand _finishCommand;
        public ICommand FinishCommand =>
            _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));

        #endregion

        #region Properties
        SondajeTramoLogueadoEnt _selectedItem;
        /// <summary>
        /// Setting any non-null value pushes the edit page for that record together with
        /// CurrentSondaje. Setting null only stores the value.
        /// </summary>
        public SondajeTramoLogueadoEnt SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioSondajeTramoLogueadoPage(CurrentSondaje, _selectedItem));
                }
            }
        }

        #region Section List

        System.Collections.ObjectModel.ObservableCollection<SondajeTramoLogueadoEnt> items;
        public System.Collections.ObjectModel.ObservableCollection<SondajeTramoLogueadoEnt> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }

        #endregion
        #region Section Tips

        System.Collections.ObjectModel.ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public System.Collections.ObjectModel.ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// For example, if auxTipo has id 262 and the user picks another type X, Opciones becomes
        /// X's children and the first child is selected. That child differs from aux, so the
        /// SelectedOpcion setter navigates to it.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    Opciones = Prefijos.Where(x => x.iIdSistemaPrefijoPadre == SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    if (auxTipo != null)
                    {
                        if (auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                        {
                            // If X has no children, FirstOrDefault returns null and no navigation
                            // follows.
                            SelectedOpcion = Opciones.FirstOrDefault();
                        }
                    }
                }
            }
        }

        System.Collections.ObjectModel.ObservableCollection<SistemaPrefijoEnt> opciones;
        public System.Collections.ObjectModel.ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get => opciones;
            set => SetProperty(ref opciones, value);
        }

        SistemaPrefijoEnt selectedOpcion;
        /// <summary>
        /// aux is updated before navigating, so assigning the same object again does not trigger a
        /// second navigation.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion
        {
            get => selectedOpcion;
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
        #endregion

        #region Section Datos Header

        /// <summary>
        /// Header text, filled with CurrentSondaje.vSondaje during OnAppearing.
        /// </summary>
        public string VSondaje
        {
            get => vSondaje;
            set => SetProperty(ref vSondaje, value);
        }
        #endregion
        #endregion

        public string TitAgregar => Idiomas.TitAgregar;
        public string TitMenuInicio => Idiomas.TitMenuInicio;

        /// <summary>
        /// Label texts with a trailing ": " so that a value can follow them directly.
        /// </summary>
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";

        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}: ";

        public string TitDesde => Idiomas.TitDesde;
        public string TitHasta => Idiomas.TitHasta;

        public string TitGeologo => Idiomas.TitGeologo;

        /// <summary>
        /// Both version flags are fixed to false, so any UI element bound to them stays hidden and
        /// disabled.
        /// </summary>
        public bool IsVisibleVersion => false;

        public bool IsEnabledVersion => false;
    }
}
