/*
 * Lists the assay samples of one drill hole (CurrentSondaje) and drives navigation from that list.
 * OnAppearing loads prefix records from the server when online, or from local SQLite otherwise,
 * and builds TiposRegistro from them. It then preselects type 264 and option 2682 and loads the
 * samples sorted by fDesde. Picking a type rebuilds Opciones from Prefijos by parent id, and
 * picking a new option navigates through NavigateTo.ToSondajePage. The aux and auxTipo fields hold
 * the preselected values so that setting them in code does not navigate. Tapping a sample or
 * running AddCommand opens EnvioSondajesAssayPage.
 */
using DrameVia.Common;
using DrameVia.Helpers;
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
    public class ListEnvioSondajesAssayViewModel : BaseViewModel
    {
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;

        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;

        public SondajeEnt CurrentSondaje { get; set; }

        /// <summary>
        /// Server client used only on the online path of OnAppearing.
        /// </summary>
        Common.ProcessAllDataServer processDataServer = new Common.ProcessAllDataServer();

        /// <summary>
        /// Holds every loaded prefix, both record types and their children, and is the source that
        /// SelectedTiposRegistro filters Opciones from.
        /// </summary>
        private List<SistemaPrefijoEnt> Prefijos;

        private ICommand _addCommand;

        private ICommand _finishCommand;

        private MuestraEnt _selectedItem;

        private ObservableCollection<MuestraEnt> items;

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;

        private SistemaPrefijoEnt selectedTiposRegistro;

        private ObservableCollection<SistemaPrefijoEnt> opciones;

        private SistemaPrefijoEnt selectedOpcion;

        /// <summary>
        /// Last option preselected or navigated to; SelectedOpcion navigates only when the new
        /// value is a different object than this one.
        /// </summary>
        private SistemaPrefijoEnt aux;

        /// <summary>
        /// Type that was preselected, compared by id in SelectedTiposRegistro to tell a user change
        /// from the load-time selection.
        /// </summary>
        private SistemaPrefijoEnt auxTipo;

        private string vSondaje = string.Empty;

        public ListEnvioSondajesAssayViewModel(Page page)
            : base(page)
        {
            Title = Idiomas.TitSondajes;
            Prefijos = new List<SistemaPrefijoEnt>();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            Items = new ObservableCollection<MuestraEnt>();
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Skips the whole reload when this view model is already recorded as the current page.
            if (Variables.CurrentPage == "ListEnvioSondajesAssayViewModel")
            {
                return;
            }
            Variables.CurrentPage = "ListEnvioSondajesAssayViewModel";
            NavigateTo.ClearPages(page);
            IsBusy = true;
            try
            {
                try
                {
                    Items.Clear();
                    if (Variables.OnLine)
                    {
                        Prefijos = new List<SistemaPrefijoEnt>();
                        // Online, Prefijos gets the group-59 records followed by the group-82
                        // records, so children of a type can be found by parent id.
                        var prefijoTipoRegistro_ = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE");
                        var prefijoTaladro_ = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE");

                        foreach (var item in prefijoTipoRegistro_)
                        {
                            Prefijos.Add(item);
                        }

                        foreach (var item in prefijoTaladro_)
                        {
                            Prefijos.Add(item);
                        }

                        await Task.Delay(500);

                        // A separate fetch of group 59 feeds the picker; SelectedTiposRegistro
                        // matches children by id, so these objects need not be the ones stored in
                        // Prefijos.
                        TiposRegistro = (await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE")).ToObservableCollection();
                        SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 264).FirstOrDefault();
                        auxTipo = SelectedTiposRegistro;

                        await Task.Delay(100);

                        // Setting aux to the same object before SelectedOpcion makes the setter
                        // see aux == SelectedOpcion, so the preselection does not trigger
                        // navigation.
                        aux = opciones.Where(x => x.iIdSistemaPrefijo == 2682).FirstOrDefault();

                        SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2682).FirstOrDefault();

                        if (CurrentSondaje != null)
                        {
                            VSondaje = CurrentSondaje.vSondaje;

                            // Requires iIdSondaje to have a value; samples are ordered by fDesde
                            // ascending before display.
                            foreach (var item in (await processDataServer.GetAllSondajeAssay(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE")).OrderBy(e => e.fDesde).ToList())
                            {
                                // Rounds to three decimals by formatting and parsing again, e.g.
                                // 12.34567 becomes "12.346" and then 12.346.
                                item.fDesde = double.Parse(string.Format("{0:0.000}", item.fDesde.Value));
                                item.fHasta = double.Parse(string.Format("{0:0.000}", item.fHasta.Value));
                                Items.Add(item);
                            }
                        }
                    }
                    else
                    {
                        // Offline, Prefijos is filled with the whole local prefix table, so
                        // Opciones can be filtered from it as in the online case.
                        await FillTiposRegistro();
                        if (CurrentSondaje != null)
                        {
                            VSondaje = CurrentSondaje.vSondaje;

                            foreach (var item in (await _sqliteServiceMuestraEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value)).OrderBy(e => e.fDesde).ToList())
                            {
                                item.fDesde = double.Parse(string.Format("{0:0.000}", item.fDesde.Value));
                                item.fHasta = double.Parse(string.Format("{0:0.000}", item.fHasta.Value));
                                Items.Add(item);
                            }
                        }

                        SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 264).FirstOrDefault();
                        auxTipo = SelectedTiposRegistro;

                        await Task.Delay(100);

                        aux = opciones.Where(x => x.iIdSistemaPrefijo == 2682).FirstOrDefault();

                        SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2682).FirstOrDefault();
                    }
                }
                catch (Exception exp)
                {
                    // Any failure in either path is shown as an alert, and the finally block still
                    // clears IsBusy.
                    await page.DisplayAlert(Idiomas.TitPelbefenError, exp.Message, Idiomas.MsgOk);
                }
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task AddCommandExecute()
        {
            await page.Navigation.PushAsync(new EnvioSondajesAssayPage(CurrentSondaje, null));
        }

        /// <summary>
        /// The command is created on first access and reused afterwards; a null sample opens the
        /// page for a new entry.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));

        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));

        private async Task FillTiposRegistro()
        {
            // The result is cast with as, so Prefijos ends up null if GetAll does not return a
            // List.
            Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll() as List<SistemaPrefijoEnt>;
            // Keeps only the records whose entity id is 59, which matches the group used for
            // TiposRegistro on the online path.
            var itsp11_ = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            TiposRegistro = itsp11_.ToObservableCollection();
        }

        /// <summary>
        /// Assigning a non-null sample opens its edit page each time; no change notification is
        /// raised.
        /// </summary>
        public MuestraEnt SelectedItem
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
                    page.Navigation.PushAsync(new EnvioSondajesAssayPage(CurrentSondaje, _selectedItem));
                }
            }
        }

        public ObservableCollection<MuestraEnt> Items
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

        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    // Opciones is rebuilt from Prefijos with the selected type's id as parent,
                    // e.g. type 264 yields every prefix whose iIdSistemaPrefijoPadre is 264.
                    Opciones = Prefijos.Where(x => x.iIdSistemaPrefijoPadre == SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    // Only a change away from the preselected type picks the first option, which
                    // then navigates through SelectedOpcion. While auxTipo is still null on the
                    // first load, this step is skipped.
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                    {
                        SelectedOpcion = opciones.FirstOrDefault();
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
                // Navigation happens only for a non-null option that differs from aux; aux is
                // updated first so that the same option does not navigate again.
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        public string VSondaje
        {
            get => vSondaje;

            set
            {
                SetProperty(ref vSondaje, value);
            }
        }

        public string TitAgregar => Idiomas.TitAgregar;

        public string TitMenuInicio => Idiomas.TitMenuInicio;

        /// <summary>
        /// Label texts get a trailing ": " so that a value can follow them directly.
        /// </summary>
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";

        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}: ";

        public string TitMuestra => Idiomas.TitMuestra;

        public string TitDesde => Idiomas.TitDesde;

        public string TitHasta => Idiomas.TitHasta;

        /// <summary>
        /// Both version flags are fixed to false, so any binding to them stays hidden and disabled.
        /// </summary>
        public bool IsVisibleVersion => false;

        public bool IsEnabledVersion => false;

    }
}
