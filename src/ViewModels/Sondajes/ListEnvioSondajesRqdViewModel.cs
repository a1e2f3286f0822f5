/*
 * Lists the RQD records of CurrentSondaje and lets the user open, add or switch to other record
 * pages. OnAppearing loads prefix entries, from the server when Variables.OnLine is set or from
 * SQLite otherwise, and fills TiposRegistro with those of entity 59. It then preselects type 263
 * and option 2681 and loads the records into Items. Choosing a type rebuilds Opciones, and
 * choosing a different option navigates through NavigateTo.ToSondajePage. The aux fields hold the
 * preselected values so that setting them from code does not trigger navigation. CurrentSondaje
 * must be assigned before the page appears, or Items stays empty.
 */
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
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    public class ListEnvioSondajesRqdViewModel : BaseViewModel
    {
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceSondajeRqdEnt _sqliteServiceSondajeRqdEnt;
        /// <summary>
        /// Source list for both the type filter and General.obtenerOpcionesSondajeLogueo. It holds
        /// the entity 59 and 82 prefixes when online, and all local prefixes when offline.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        public SondajeEnt CurrentSondaje { get; set; }
        /// <summary>
        /// The option last accepted. SelectedOpcion navigates only when its new value differs from
        /// this one.
        /// </summary>
        SistemaPrefijoEnt aux;
        /// <summary>
        /// The type preselected at load. Switching to any other type makes the setter pick the
        /// first option.
        /// </summary>
        SistemaPrefijoEnt auxTipo;

        #region Constructor

        public ListEnvioSondajesRqdViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeRqdEnt = new SqliteServiceSondajeRqdEnt();
            Items = new ObservableCollection<SondajeRqdEnt>();
        }

        #endregion

        #region Methods

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Reloading is skipped while Variables.CurrentPage still names this view model. The
            // flag is set right after this check, so only an appearance after another page has
            // changed it reloads.
            if (Variables.CurrentPage == "ListEnvioSondajesRqdViewModel") return;
            Variables.CurrentPage = "ListEnvioSondajesRqdViewModel";
            NavigateTo.ClearPages(page);
            IsBusy = true;
            
            try
            {
                if(Variables.OnLine)
                {
                    Prefijos = new List<SistemaPrefijoEnt>();
                    // Both entity sets go into one list, but only entity 59 entries become
                    // registration types. The combined list feeds the option lookup.
                    IEnumerable<SistemaPrefijoEnt> liAux1 = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59);
                    foreach (var item in liAux1)
                    {
                        Prefijos.Add(item);
                    }
                    IEnumerable<SistemaPrefijoEnt> liAux2 = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82);
                    foreach (var item in liAux2)
                    {
                        Prefijos.Add(item);
                    }

                    await Task.Delay(500);
                    // Setting SelectedTiposRegistro runs its setter, which builds Opciones.
                    // auxTipo is still unset on first load, so that setter does not force the
                    // first option.
                    TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToObservableCollection();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(100);
                    // aux must be assigned before SelectedOpcion. The setter then sees equal
                    // values and does not navigate on load. If option 2681 is missing, both are
                    // null and nothing happens.
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2681).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2681).FirstOrDefault();

                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        // Online rows are sorted ascending by fDesde. Offline rows keep the order
                        // GetBySondaje returns.
                        foreach (var sondaje in (await processDataServer.GetAllSondajeRQD(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString())).OrderBy(e => e.fDesde).ToList())
                        {
                            Items.Add(sondaje);
                        }
                    }
                }
                else
                {
                    // Offline, only the types are filled here, and the type and option are
                    // selected after the records load.
                    await FillTiposRegistro();

                    Items.Clear();
                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;
                        // A null iIdSondaje throws here, which the catch below reports as an
                        // alert.
                        foreach (var sondaje in await _sqliteServiceSondajeRqdEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value))
                        {
                            Items.Add(sondaje);
                        }
                    }

                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(100);
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2681).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2681).FirstOrDefault();
                }                
            }
            catch (Exception ex)
            {
                // Any load failure is shown to the user instead of propagating. The finally block
                // still clears IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task AddCommandExecute()
        {
            await page.Navigation.PushAsync(new EnvioSondajesRqdPage(CurrentSondaje));
        }

        async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> temp = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = temp as List<SistemaPrefijoEnt>;

            // Only entity 59 prefixes are shown as registration types. Prefijos keeps the full
            // list for option lookup.
            List<SistemaPrefijoEnt> aux = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            TiposRegistro = aux.ToObservableCollection();
        }

        #endregion

        #region Commands

        ICommand _addCommand;
        /// <summary>
        /// The command is created once on first access and reused afterwards.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));

        ICommand _finishCommand;
        /// <summary>
        /// Finishing opens the search page.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));

        #endregion

        #region Propiedades

        SondajeRqdEnt _selectedItem;
        public SondajeRqdEnt SelectedItem
        {
            get => _selectedItem;

            set
            {
                _selectedItem = value;
                // Any non-null selection immediately pushes the edit page for that record. The
                // push is not awaited, and _selectedItem is never cleared.
                if (SelectedItem != null) page.Navigation.PushAsync(new EnvioSondajesRqdPage(CurrentSondaje, _selectedItem));
            }
        }

        ObservableCollection<SondajeRqdEnt> items;
        public ObservableCollection<SondajeRqdEnt> Items { get => items; set => SetProperty(ref items, value); }

        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro { get => tiposRegistro; set => SetProperty(ref tiposRegistro, value); }

        SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    // Opciones is rebuilt from Prefijos for each non-null type, using the type's
                    // iIdSistemaPrefijo as the key.
                    Opciones = new General().obtenerOpcionesSondajeLogueo(Prefijos, SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();

                    // Example: at load auxTipo is type 263. If the user then picks another type,
                    // the first option is selected, and that navigates when it differs from aux.
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                    {
                        SelectedOpcion = opciones.FirstOrDefault();
                    }
                }
            }
        }

        ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones { get => opciones; set => SetProperty(ref opciones, value); }

        SistemaPrefijoEnt selectedOpcion;
        public SistemaPrefijoEnt SelectedOpcion
        {
            get => selectedOpcion;

            set
            {
                SetProperty(ref selectedOpcion, value);
                // aux is updated before navigating, so setting the same option again does not
                // navigate twice.
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        string vSondaje = string.Empty;
        public string VSondaje { get => vSondaje; set => SetProperty(ref vSondaje, value); }

        #endregion

        #region Propiedades visibilidad y translate

        public string TitAgregar => Idiomas.TitAgregar;
        public string TitMenuInicio => Idiomas.TitMenuInicio;
        /// <summary>
        /// These labels include a trailing ": " separator for display before their values.
        /// </summary>
        public string TitOpciones => $"{ Idiomas.TitOpciones }: ";
        public string TitNroSondaje => $"{ Idiomas.TitNroSondaje }: ";
        public string TitDesde => Idiomas.TitDesde;
        public string TitHasta => Idiomas.TitHasta;
        public string TitRecuperacion => Idiomas.TitRecuperacion;
        public string TitRQD => Idiomas.TitRQD;
        /// <summary>
        /// Version controls are always hidden and disabled on this page.
        /// </summary>
        public bool IsVisibleVersion => false;
        public bool IsEnabledVersion => false;
        #endregion
    }
}
