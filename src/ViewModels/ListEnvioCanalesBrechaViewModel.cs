/*
 * Lists the CanalLitologiaBrechaEnt records of one channel (CurrentCanal), and lets the user open
 * one, start a new one, or switch to another record type. OnAppearing loads three things in order:
 * the CANAL record types, the active CANAL_LITOLOGIA_BRECHA components, then the channel's
 * records. It reads them from the server when Variables.OnLine is set and from SQLite otherwise.
 * Offline, each record is given its sample name and component description from those lookups
 * before it is listed. aux holds the AGREGAR entry that the page preselects, and the
 * SelectedTiposRegistro setter navigates only for a different choice.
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
    public class ListEnvioCanalesBrechaViewModel : BaseViewModel
    {
        public CanalEnt CurrentCanal { get; set; }

        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private SqliteServiceCanalLitologiaBrechaEnt _sqliteServiceCanalLitologiaBrechaEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// Preselected record type. SelectedTiposRegistro compares against it by reference, so it
        /// must be assigned before any selection is made.
        /// </summary>
        SistemaPrefijoEnt aux;

        private ICommand _addCommand;

        private ICommand _finishCommand;

        private string vCanal = string.Empty;

        private CanalLitologiaBrechaEnt _selectedItem;
        private ObservableCollection<CanalLitologiaBrechaEnt> items;

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;

        /// <summary>
        /// Active components, sorted by vAbreviatura. Offline, this collection is also the lookup
        /// for each record's Componente text, so it must be filled before the records load.
        /// </summary>
        private ObservableCollection<SistemaPrefijoEnt> componentes;

        public ListEnvioCanalesBrechaViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceCanalLitologiaBrechaEnt = new SqliteServiceCanalLitologiaBrechaEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            Items = new ObservableCollection<CanalLitologiaBrechaEnt>();
        }

        public async override void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Runs the load only when the shared Variables.CurrentPage marker names another page;
            // otherwise it returns without reloading.
            if (Variables.CurrentPage == nameof(ListEnvioCanalesBrechaViewModel)) return;
            Variables.CurrentPage = nameof(ListEnvioCanalesBrechaViewModel);
            NavigateTo.ClearPages(page);

            // If a load is already in progress, this entry returns instead of fetching in
            // parallel.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                #region Tipo de Registro
                if (Variables.OnLine)
                {
                    List<SistemaPrefijoEnt> result = (await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)Enumerados.EnumSistemaEntidad.CANAL));
                    // The result is filtered again on iIdSistemaEntidad, so TiposRegistro holds
                    // only CANAL types.
                    result = result.Where(x => x.iIdSistemaEntidad == (int)Enumerados.EnumSistemaEntidad.CANAL).ToList();

                    TiposRegistro = result.ToObservableCollection();

                    await Task.Delay(500);
                    // aux must be set before SelectedTiposRegistro. Otherwise the setter would see
                    // the old aux (null on first load) and call NavigateTo.ToCanalPage at once.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)Enumerados.EnumCanalTipoRegistro.AGREGAR).FirstOrDefault();

                    // The online path selects the AGREGAR entry here and again after the records
                    // load; both times it equals aux, so neither navigates.
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)Enumerados.EnumCanalTipoRegistro.AGREGAR).FirstOrDefault();

                    result = (await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, (int)Enumerados.EnumSistemaEntidad.CANAL_LITOLOGIA_BRECHA));

                    // Keeps active components of this entity only. For example, entries with
                    // abbreviations "B" and "A", one inactive, leave a single item; two active
                    // ones are listed "A" then "B".
                    Componentes = result.Where(x => x.bActivo == true && x.iIdSistemaEntidad == (int)Enumerados.EnumSistemaEntidad.CANAL_LITOLOGIA_BRECHA)
                                        .OrderBy(e => e.vAbreviatura)
                                        .ToObservableCollection();

                    Items.Clear();

                    if (CurrentCanal != null)
                    {
                        VCanal = CurrentCanal.vCanal;

                        // Server records go into Items as received; the name lookups below run
                        // only on the offline path.
                        List<CanalLitologiaBrechaEnt> items = (await processDataServer.GetAllCanalLitologiaBrecha(Variables.CurrentSede, CurrentCanal.iIdCanal.ToString()));

                        Items = items.ToObservableCollection();
                    }

                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)Enumerados.EnumCanalTipoRegistro.AGREGAR).FirstOrDefault();
                }
                else
                {
                    // Offline order matters: types, then aux, then components; the component
                    // lookup in the loop below depends on them.
                    await FillTiposRegistro();

                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)Enumerados.EnumCanalTipoRegistro.AGREGAR).FirstOrDefault();

                    await FillComponentes();
                    
                    Items.Clear();

                    if (CurrentCanal != null)
                    {
                        VCanal = CurrentCanal.vCanal;

                        // Uses iIdCanal.Value, so iIdCanal must hold a value; otherwise the
                        // exception reaches the catch and shows as an alert.
                        List<CanalLitologiaBrechaEnt> items = (await _sqliteServiceCanalLitologiaBrechaEnt.GetByCanal(CurrentCanal.iIdCanal.Value));
                        
                        foreach (var item in items)
                        {
                            // One SQLite lookup per record. If no sample matches, MuestraName
                            // keeps whatever the record already had.
                            MuestraEnt muestra = await _sqliteServiceMuestraEnt.GetByID(new MuestraEnt { iIdMuestra = item.iIdMuestra });

                            if (muestra != null)
                            {
                                item.MuestraName = muestra.vMuestra;
                            }

                            // Matches the record's iIdComponente against iIdSistemaPrefijo. For
                            // example, iIdComponente 7 copies the vDescripcion of prefix 7. An
                            // inactive or unknown component is not in the list, so Componente
                            // stays unset.
                            SistemaPrefijoEnt componente = componentes
                                .Where(x => x.iIdSistemaPrefijo == item.iIdComponente)
                                .FirstOrDefault();

                            if (componente != null)
                            {
                                item.Componente = componente.vDescripcion;
                            }

                            // Records are added one by one to the cleared collection instead of
                            // replacing it, so each enriched record appears as it is added.
                            Items.Add(item);
                        }
                    }

                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == (int)Enumerados.EnumCanalTipoRegistro.AGREGAR).FirstOrDefault();
                }
            #endregion
            }
            catch (Exception ex)
            {
                // Any failure is shown in an alert with its message; finally always clears IsBusy
                // so a later appearance can load again.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task AddCommandExecute()
        {
            // Both nulls open the edit page to create a new record for CurrentCanal.
            await ((NavigableElement)page).Navigation.PushAsync(new EnvioCanalesBrechaPage(CurrentCanal, null, null));
        }

        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> result = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            result = result.Where(x => x.iIdSistemaEntidad == (int)Enumerados.EnumSistemaEntidad.CANAL).ToList();

            TiposRegistro = result.ToObservableCollection();
        }

        public ICommand AddCommand
        {
            get
            {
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

        public CanalLitologiaBrechaEnt SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // A non-null choice pushes the edit page for that record; the navigation task is
                // discarded, not awaited.
                _selectedItem = value;

                if (SelectedItem != null)
                {
                    _ = ((NavigableElement)page).Navigation.PushAsync(new EnvioCanalesBrechaPage(CurrentCanal, null, _selectedItem));
                }
            }
        }

        public ObservableCollection<CanalLitologiaBrechaEnt> Items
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

                // Navigates only when the new value differs from aux by reference, is non-null and
                // a channel is loaded. OnAppearing's AGREGAR selection equals aux, so the page
                // stays.
                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null && CurrentCanal != null)
                {
                    NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);
                }
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> Componentes
        {
            get
            {
                return componentes;
            }
            set
            {
                SetProperty(ref componentes, value);
            }
        }

        /// <summary>
        /// Offline counterpart of the online component load. It uses the same active-and-entity
        /// filter and the same vAbreviatura ordering, but reads every prefix from SQLite.
        /// </summary>
        private async Task FillComponentes()
        {
            IList<SistemaPrefijoEnt> result = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Componentes = result.Where(x => x.bActivo == true && x.iIdSistemaEntidad == (int)Enumerados.EnumSistemaEntidad.CANAL_LITOLOGIA_BRECHA)
                                .OrderBy(e => e.vAbreviatura)
                                .ToObservableCollection();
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
        {
            get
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

        public string TitComponente
        {
            get
            {
                return Idiomas.TitComponente;
            }
        }
    }
}
