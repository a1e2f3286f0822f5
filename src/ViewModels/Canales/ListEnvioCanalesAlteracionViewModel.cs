/*
 * Backs a page that lists the alteration records of one canal and lets the user open, add or
 * switch record types. On appearing it loads the prefix list for entity 81, either from the server
 * when online or from SQLite when offline. It preselects the entry with id 2668 and fills Items
 * for CurrentCanal. CurrentCanal must be set before the page appears, and aux must be set before
 * SelectedTiposRegistro so that the preselection does not navigate away. Picking an item or
 * running AddCommand opens the edit page for the canal.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Canales
{
    public class ListEnvioCanalesAlteracionViewModel : BaseViewModel
    {
        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private SqliteServiceCanalAlteracionEnt _sqliteServiceCanalAlteracionEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        /// <summary>
        /// Holds the prefix entry chosen during loading. The SelectedTiposRegistro setter compares
        /// against it by reference, so only a different choice by the user triggers navigation.
        /// </summary>
        private SistemaPrefijoEnt aux;

        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        private ICommand _addCommand;
        private ICommand _finishCommand;

        private CanalAlteracionEnt _selectedItem;
        private ObservableCollection<CanalAlteracionEnt> items;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;
        private string vCanal = string.Empty;

        /// <summary>
        /// Assigned by the caller before OnAppearing. When it is null, Items stays empty and
        /// choosing a type does not navigate.
        /// </summary>
        public CanalEnt CurrentCanal { get; set; }

        public ListEnvioCanalesAlteracionViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;

            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceCanalAlteracionEnt = new SqliteServiceCanalAlteracionEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();

            Items = new ObservableCollection<CanalAlteracionEnt>();
        }
        /// <summary>
        /// Exceptions raised inside the try block are shown as an alert, since an async void method
        /// cannot pass them to its caller.
        /// </summary>
        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);


            // Returns without reloading when the page marker already names this view model, so the
            // list is loaded only once per visit.
            if (Variables.CurrentPage == nameof(ListEnvioCanalesAlteracionViewModel))
            {
                return;
            }

            Variables.CurrentPage = nameof(ListEnvioCanalesAlteracionViewModel);
            NavigateTo.ClearPages(page);


            // Blocks a second load from starting while one is still running. The finally block
            // resets the flag, even after an error.
            if (IsBusy)
            {
                return;
            }

            IsBusy = true;

            try
            {
                if (Variables.OnLine)
                {
                    var list = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 81, "es-PE");
                    // The result is filtered to entity 81 again on the client, which matches the
                    // offline path in FillTiposRegistro.
                    list = list.Where(x => x.iIdSistemaEntidad == 81).ToList();
                    TiposRegistro = list.ToObservableCollection();

                    await Task.Delay(500);

                    // aux must be set before SelectedTiposRegistro. Both queries return the same
                    // instance from the same collection, so the setter sees no change and does not
                    // navigate. If id 2668 is absent, both are null and the null check stops
                    // navigation instead.
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2668).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2668).FirstOrDefault();

                    Items.Clear();

                    if (CurrentCanal != null)
                    {
                        VCanal = CurrentCanal.vCanal;

                        var canal_Alteracion = await processDataServer.GetAllCanalAlteracion(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        // Replaces the whole collection rather than adding to it, so SetProperty
                        // raises a change notice for the binding.
                        Items = canal_Alteracion.ToObservableCollection();

                    }
                }
                else
                {
                    await FillTiposRegistro();

                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2668).FirstOrDefault();

                    Items.Clear();

                    if (CurrentCanal != null)
                    {
                        VCanal = CurrentCanal.vCanal;

                        // Reads iIdCanal.Value, which throws InvalidOperationException if the
                        // canal has no id. Any such exception ends up in the alert below.
                        var canal_Alteracion = await _sqliteServiceCanalAlteracionEnt.GetByCanal(CurrentCanal.iIdCanal.Value);

                        foreach (var item in canal_Alteracion)
                        {
                            // Looks up the sample one record at a time to fill its display name.
                            // When no sample is found, MuestraName keeps whatever the stored
                            // record held.
                            var muestra = await _sqliteServiceMuestraEnt.GetByID(new MuestraEnt()
                            {
                                iIdMuestra = item.iIdMuestra
                            });

                            if (muestra != null)
                            {
                                item.MuestraName = muestra.vMuestra;
                            }

                            Items.Add(item);
                        }
                    }

                    // Set after the items load, and after aux, for the same reason as in the
                    // online branch.
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2668).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Passing null as the existing record opens the edit page for a new alteration of
        /// CurrentCanal.
        /// </summary>
        private async Task AddCommandExecute()
        {
            await page.Navigation.PushAsync(new EnvioCanalesAlteracionPage(CurrentCanal, null, null));
        }

        /// <summary>
        /// Offline counterpart of the server prefix call. It reads every stored prefix and keeps
        /// only entity 81.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var list = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            list = list.Where(x => x.iIdSistemaEntidad == 81).ToList();
            TiposRegistro = list.ToObservableCollection();
        }

        public ICommand AddCommand
        {
            get
            {
                // The command is created on first access and reused afterwards.
                return _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));
            }
        }

        public ICommand FinishCommand
        {
            get
            {
                return _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchCanalesPage())));
            }
        }

        public CanalAlteracionEnt SelectedItem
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
                    // Navigates each time a non-null item is assigned. The new page receives the
                    // chosen record, so it can edit that record.
                    page.Navigation.PushAsync(new EnvioCanalesAlteracionPage(CurrentCanal, null, _selectedItem));
                }
            }
        }

        public ObservableCollection<CanalAlteracionEnt> Items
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
            get
            {
                return tiposRegistro;
            }

            set
            {
                SetProperty(ref tiposRegistro, value);
            }
        }

        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get
            {
                return selectedTiposRegistro;
            }

            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                // Reference comparison: for example, a user picking any entry other than the
                // preloaded one navigates via ToCanalPage, while the programmatic preselection
                // does not.
                if (aux != SelectedTiposRegistro)
                {
                    if (SelectedTiposRegistro != null)
                    {
                        if (CurrentCanal != null)
                        {
                            NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);
                        }
                    }
                }
            }
        }

        public string VCanal
        {
            get
            {
                return vCanal;
            }

            set
            {
                SetProperty(ref vCanal, value);
            }
        }

        public string TitAgregar
        {
            get
            {
                return Idiomas.TitAgregar;
            }
        }

        public string TitMenuInicio
        {
            get
            {
                return Idiomas.TitMenuInicio;
            }
        }

        public string TitNroCanal
        {
            get
            {
                // Appends a colon and a space so the label can sit directly before the canal
                // value.
                return $"{Idiomas.TitNroCanal}: ";
            }
        }

        public string TitOpciones
        {
            get
            {
                return $"{Idiomas.TitOpciones}: ";
            }
        }

        public string TitMuestra
        {
            get
            {
                return Idiomas.TitMuestra;
            }
        }

        public string TitDesde
        {
            get
            {
                return Idiomas.TitDesde;
            }
        }

        public string TitHasta
        {
            get
            {
                return Idiomas.TitHasta;
            }
        }
    }
}
