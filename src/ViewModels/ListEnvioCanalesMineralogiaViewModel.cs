/*
 * Lists the mineralogy rows of the current canal and lets the user open one, add one, or move to
 * another record type. OnAppearing fills the entity 81 record types and the canal's mineralogy
 * rows. It reads them from the server through ProcessAllDataServer when Common.Variables.OnLine is
 * true, and otherwise from the local SQLite services, where each row is also given its sample
 * name. The type with prefix 2669 is kept in aux before it becomes SelectedTiposRegistro. This way
 * the setter calls Common.NavigateTo.ToCanalPage only when the user later picks a different type.
 * Rows load only when CurrentCanal was set before the page appeared.
 */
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
    public class ListEnvioCanalesMineralogiaViewModel : BaseViewModel
    {
        readonly SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        readonly SqliteServiceCanalMineralogiaEnt _sqliteServiceCanalMineralogiaEnt;
        readonly SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        /// <summary>
        /// Canal whose mineralogy rows are listed. If it is null, the record types still load,
        /// Items stays empty, and changing the type does not navigate.
        /// </summary>
        public CanalEnt CurrentCanal { get; set; }
        /// <summary>
        /// Server client used only when the device is online.
        /// </summary>
        private Common.ProcessAllDataServer processDataServer = new Common.ProcessAllDataServer();
        private string vCanal = string.Empty;

        public ListEnvioCanalesMineralogiaViewModel(Page page) : base(page)
        {
            Title = Helpers.Idiomas.TitCanales;
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceCanalMineralogiaEnt = new SqliteServiceCanalMineralogiaEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            Items = new ObservableCollection<CanalMineralogiaEnt>();

        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Returns at once when this view model's name is already in
            // Common.Variables.CurrentPage. The load therefore runs only after another page has
            // replaced that value.
            if (Common.Variables.CurrentPage == "ListEnvioCanalesMineralogiaViewModel") return;

            Common.Variables.CurrentPage = "ListEnvioCanalesMineralogiaViewModel";
            Common.NavigateTo.ClearPages(page);

            // IsBusy prevents overlapping loads and is cleared in the finally block even when
            // loading fails.
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (Common.Variables.OnLine)
                {
                    List<SistemaPrefijoEnt> u = await processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede, 81, "es-PE");
                    // Rows are filtered to entity 81 again after the server call, keeping only
                    // matching iIdSistemaEntidad values.
                    u = u.Where(x => x.iIdSistemaEntidad == 81).ToList();
                    TiposRegistro = u.ToObservableCollection();

                    await Task.Delay(500);

                    // Setting aux before the selection makes the setter see equal values, so
                    // selecting the 2669 default here does not navigate. When that id is absent,
                    // both are null and nothing happens.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2669).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2669).FirstOrDefault();

                    // The online branch clears the collection and then replaces it with a new one
                    // from the server data, which SetProperty reports to the view.
                    Items.Clear();

                    if (CurrentCanal != null)
                    {
                        VCanal = CurrentCanal.vCanal;
                        List<CanalMineralogiaEnt> data = await processDataServer.GetAllCanalMineralogia(Common.Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        Items = data.ToObservableCollection();
                    }
                }
                else
                {
                    await FillTiposRegistro();

                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2669).FirstOrDefault();
                    Items.Clear();

                    if (CurrentCanal != null)
                    {
                        VCanal = CurrentCanal.vCanal;
                        // The offline query uses iIdCanal.Value, so a canal without an id raises
                        // an exception that is shown by the catch alert.
                        List<CanalMineralogiaEnt> items = await _sqliteServiceCanalMineralogiaEnt.GetByCanal(CurrentCanal.iIdCanal.Value);
                        foreach (CanalMineralogiaEnt item in items)
                        {
                            // The sample is fetched separately for each row. If no sample is
                            // found, the row's existing MuestraName is left unchanged.
                            MuestraEnt muestra = await _sqliteServiceMuestraEnt.GetByID(new MuestraEnt() { iIdMuestra = item.iIdMuestra });
                            if (muestra != null) item.MuestraName = muestra.vMuestra;

                            Items.Add(item);
                        }
                    }

                    // The default type is assigned after the rows are filled; it equals aux, so
                    // the setter does not navigate.
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2669).FirstOrDefault();
                }
            }
            catch (Exception exp)
            {
                // Errors from either branch are reported as an alert with the exception message
                // and are not rethrown.
                await page.DisplayAlert(Helpers.Idiomas.TitPelbefenError, exp.Message, Helpers.Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        async Task AddCommandExecute()
        {
            // Opens the mineralogy entry page for the current canal with no row selected, used for
            // adding.
            await page.Navigation.PushAsync(new EnvioCanalesMineralogiaPage(CurrentCanal, null, null));
        }

        async Task FillTiposRegistro()
        {
            // Reads all local prefixes and keeps entity 81, matching the online filter.
            IList<SistemaPrefijoEnt> data = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            data = data.Where(x => x.iIdSistemaEntidad == 81).ToList();
            TiposRegistro = data.ToObservableCollection();
        }

        private ICommand _addCommand;
        SistemaPrefijoEnt aux;
        /// <summary>
        /// Each command is created lazily once and returned on later reads.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => { await AddCommandExecute(); }));

        private ICommand _finishCommand;
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => { await page.Navigation.PushAsync(new ListSearchCanalesPage()); }));

        private CanalMineralogiaEnt _selectedItem;
        public CanalMineralogiaEnt SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                // A non-null row opens the entry page with that row passed as the third argument;
                // null only resets the field.
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioCanalesMineralogiaPage(CurrentCanal, null, _selectedItem));
                }
            }
        }

        private ObservableCollection<CanalMineralogiaEnt> items;
        public ObservableCollection<CanalMineralogiaEnt> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        private SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                // Navigation to the chosen type's page needs three things: a value different from
                // aux, a non-null value, and a current canal. For example, choosing any type other
                // than 2669 while a canal is loaded.
                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null && CurrentCanal != null)
                    Common.NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);
            }
        }

        public string VCanal
        {
            get { return vCanal; }
            set { SetProperty(ref vCanal, value); }
        }

        public string TitAgregar => Helpers.Idiomas.TitAgregar;
        public string TitMenuInicio => Helpers.Idiomas.TitMenuInicio;
        /// <summary>
        /// These labels add a trailing colon and space after the localized text.
        /// </summary>
        public string TitNroCanal => $"{Helpers.Idiomas.TitNroCanal}: ";
        public string TitOpciones => $"{Helpers.Idiomas.TitOpciones}: ";
        public string TitMuestra => Helpers.Idiomas.TitMuestra;
        public string TitDesde => Helpers.Idiomas.TitDesde;
        public string TitHasta => Helpers.Idiomas.TitHasta;
    }
}
