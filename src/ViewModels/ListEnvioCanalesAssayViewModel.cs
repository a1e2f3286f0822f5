/*
 * Loads and lists the assay samples of one channel (CurrentCanal), and lets the user open a
 * sample, add one, or switch to another record type. OnAppearing fetches the CANAL record types
 * and the channel's samples. It reads them from the server when Variables.OnLine is set and from
 * the local SQLite services otherwise. The aux field and the SelectedTiposRegistro setter work
 * together: aux holds the AGREGAR_3 entry that the page preselects, so only a different choice
 * leads to NavigateTo.ToCanalPage.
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

namespace DrameVia.ViewModels
{
    public class ListEnvioCanalesAssayViewModel : BaseViewModel
    {
        public CanalEnt CurrentCanal { get; set; }

        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// Record type this page preselects. The SelectedTiposRegistro setter compares against it
        /// by reference, so it must be assigned before the selection is set.
        /// </summary>
        SistemaPrefijoEnt aux;

        private ICommand _addCommand;

        private ICommand _finishCommand;

        private string vCanal = string.Empty;

        private MuestraEnt _selectedItem;
        private ObservableCollection<MuestraEnt> items;

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;

        public ListEnvioCanalesAssayViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            Items = new ObservableCollection<MuestraEnt>();
        }

        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Loading runs only when the shared Variables.CurrentPage marker names another page; a
            // repeat appearance with the marker already set to this view model returns without
            // reloading.
            if (Variables.CurrentPage == nameof(ListEnvioCanalesAssayViewModel)) return;
            Variables.CurrentPage = nameof(ListEnvioCanalesAssayViewModel);
            NavigateTo.ClearPages(page);

            // If a load is already running, a second entry returns here instead of starting a
            // parallel fetch.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                #region Tipo registro
                if (Variables.OnLine)
                {

                    // The result is filtered on iIdSistemaEntidad again, so only CANAL types reach
                    // TiposRegistro whatever the server returns.
                    List<SistemaPrefijoEnt> result = (await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)Enumerados.EnumSistemaEntidad.CANAL));
                    result = result.Where(x => x.iIdSistemaEntidad == (int)Enumerados.EnumSistemaEntidad.CANAL).ToList();

                    TiposRegistro = result.ToObservableCollection();

                    await Task.Delay(500); 
                    // aux gets the same instance that is selected next. With the order reversed,
                    // the setter would still see the old aux (null on first load) and navigate
                    // away at once. If no AGREGAR_3 entry exists, both are null and the setter's
                    // null check blocks navigation.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)Enumerados.EnumCanalTipoRegistro.AGREGAR_3).FirstOrDefault();

                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)Enumerados.EnumCanalTipoRegistro.AGREGAR_3).FirstOrDefault();

                    // Empties the list first; it is replaced by a new collection only when a
                    // channel is set, otherwise it stays empty.
                    Items.Clear();
                    if (CurrentCanal != null)
                    {
                        VCanal = CurrentCanal.vCanal;

                        List<MuestraEnt> items = (await processDataServer.GetAllCanalAssay(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString()));

                        Items = items.ToObservableCollection();
                    }
                }
                else
                {
                    Items.Clear();
                    // Offline, types come from SQLite, and the preselection waits until after the
                    // samples load, still keeping the aux-first order.
                    await FillTiposRegistro();
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)Enumerados.EnumCanalTipoRegistro.AGREGAR_3).FirstOrDefault();

                    if (CurrentCanal != null)
                    {
                        VCanal = CurrentCanal.vCanal;

                        List<MuestraEnt> items = (await _sqliteServiceMuestraEnt.GetByCanal(CurrentCanal.iIdCanal));

                        Items = items.ToObservableCollection();
                    }

                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)Enumerados.EnumCanalTipoRegistro.AGREGAR_3).FirstOrDefault();
                }
                #endregion
                }
            catch (Exception ex)
            {
                // Any failure in either path shows the exception message in an alert; finally
                // always clears IsBusy so a later appearance can load.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// A null sample opens the edit page to create a new entry for CurrentCanal.
        /// </summary>
        private async Task AddCommandExecute()
        {
            await ((NavigableElement)page).Navigation.PushAsync(new EnvioCanalesAssayPage(CurrentCanal, null));
        }

        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> result = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            result = result.Where(x => x.iIdSistemaEntidad == (int)Enumerados.EnumSistemaEntidad.CANAL).ToList();

            TiposRegistro = result.ToObservableCollection();
        }

        public MuestraEnt SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // A non-null choice pushes the edit page for that sample; the navigation task is
                // discarded, not awaited.
                _selectedItem = value;

                if (SelectedItem != null)
                {
                    _ = ((NavigableElement)page).Navigation.PushAsync(new EnvioCanalesAssayPage(CurrentCanal, _selectedItem));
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

        public ICommand AddCommand
        {
            get
            {
                // Built once on first access and cached, so bindings always get the same command
                // instance.
                return _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));
            }
        }

        public ICommand FinishCommand
        {
            get
            {
                return _finishCommand ?? (_finishCommand = new Command(async () => await ((NavigableElement)page).Navigation.PushAsync(new ListSearchCanalesPage())));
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

                // Navigates only when the new value differs from aux by reference, is non-null and
                // a channel is loaded. For example, OnAppearing selecting the AGREGAR_3 entry
                // equals aux, so the page stays.
                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null && CurrentCanal != null)
                {
                    NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);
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

        /// <summary>
        /// Adds ": " after the localized text, as TitOpciones does, so the label can prefix a
        /// value.
        /// </summary>
        public string TitNroCanal
        {get
            {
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
