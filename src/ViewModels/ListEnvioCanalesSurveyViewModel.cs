/*
 * Loads and shows the survey records of one channel, CurrentCanal, and offers navigation to add,
 * edit or finish. On appearing it uses server calls through ProcessAllDataServer when online, or
 * the local SQLite services when offline. It then fills TiposRegistro with the prefixes of entity
 * 81 and fills Items with the channel's surveys. The field aux keeps the default type (prefix
 * 2666) so that choosing the default during load does not trigger the type navigation in
 * SelectedTiposRegistro. For that reason aux must be assigned before SelectedTiposRegistro.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    public class ListEnvioCanalesSurveyViewModel : BaseViewModel
    {
        #region Servicios

        private readonly SqliteServiceCanalSurveyEnt _sqliteServiceCanalSurveyEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        /// <summary>
        /// Default record type chosen during load; the SelectedTiposRegistro setter compares the
        /// new selection against it.
        /// </summary>
        SistemaPrefijoEnt aux;

        #endregion

        #region Commands
        private ICommand _addCommand;
        /// <summary>
        /// Created on first access and cached. It opens the survey page for the current channel
        /// with no survey record, unlike SelectedItem, which passes the tapped one.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));
        private async Task AddCommandExecute()
        {
            await page.Navigation.PushAsync(new EnvioCanalesSurveyPage(CurrentCanal, null));
        }

        private ICommand _finishCommand;
        /// <summary>
        /// Lazily created like AddCommand; it opens the channel search page.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () =>
                                                                                         await page.Navigation.PushAsync(new ListSearchCanalesPage())));


        #endregion

        #region Fields

        private CanalSurveyEnt _selectedItem;
        private ObservableCollection<CanalSurveyEnt> items;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;
        public CanalEnt CurrentCanal { get; set; }

        #endregion

        #region Constructors

        private string vCanal = string.Empty;
        public ListEnvioCanalesSurveyViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;
            _sqliteServiceCanalSurveyEnt = new SqliteServiceCanalSurveyEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            Items = new ObservableCollection<CanalSurveyEnt>();
        }

        #endregion

        #region Overrides

        public override async void OnAppearing(object navigationContext)
        {

            base.OnAppearing(navigationContext);

            // Returns early when this view model is already marked as the current page, so the
            // reload runs once per arrival. The marker is set before the busy check, so a call
            // skipped by IsBusy is not retried.
            if (Common.Variables.CurrentPage == "ListEnvioCanalesSurveyViewModel") return;

            Common.Variables.CurrentPage = "ListEnvioCanalesSurveyViewModel";

            NavigateTo.ClearPages(page);

            if (IsBusy)
                return;

            IsBusy = true;

            try
            {

                #region ONLINE
                if (Common.Variables.OnLine)
                {
                    var resEntidadesPrefijos = await processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede, 81, "es-PE");
                    // Keeps only prefixes of entity 81, the same filter the offline
                    // FillTiposRegistro applies, even though the request already passes 81.
                    resEntidadesPrefijos = resEntidadesPrefijos.Where(x => x.iIdSistemaEntidad == 81).ToList();

                    TiposRegistro = resEntidadesPrefijos.ToObservableCollection();

                    await Task.Delay(500);

                    // aux is set before SelectedTiposRegistro so the setter sees them equal and
                    // does not navigate. If no prefix 2666 exists, both are null and likewise
                    // nothing happens.
                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2666).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2666).FirstOrDefault();


                    // Cleared before reloading so repeated loads do not stack duplicate rows. With
                    // no CurrentCanal the list stays empty.
                    Items.Clear();
                    if (CurrentCanal != null)
                    {
                        VCanal = CurrentCanal.vCanal;
                        var dataPrefijoMaster = await processDataServer.GetAllCanalSurvey(Common.Variables.CurrentSede, CurrentCanal.iIdCanal.ToString(), "es-PE");
                        foreach (var x in dataPrefijoMaster)
                        {
                            Items.Add(x);
                        }
                    }
                }
                #endregion

                #region OFFLINE
                else
                {
                    await FillTiposRegistro();

                    aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2666).FirstOrDefault();
                    Items.Clear();
                    if (CurrentCanal != null)
                    {
                        VCanal = CurrentCanal.vCanal;
                        // Offline, the channel's surveys come from the local SQLite store by
                        // channel id instead of from the server.
                        var dataPrefijoMaster = await _sqliteServiceCanalSurveyEnt.GetByCanal(CurrentCanal.iIdCanal.Value);
                        foreach (var x in dataPrefijoMaster)
                        {
                            Items.Add(x);
                        }
                    }

                    // Offline, the default is selected after Items are loaded, but still after aux
                    // is set, so the no-navigation rule holds.
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2666).FirstOrDefault();
                }
                #endregion
            }
            catch (Exception e)
            {
                // Any failure in either path is shown as an alert with the exception message, and
                // finally always releases IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Setting a non-null survey opens its edit page with the current channel; setting null
        /// only stores the null. The navigation push is not awaited, so the setter returns before
        /// the page appears.
        /// </summary>
        public CanalSurveyEnt SelectedItem
        {
            get => _selectedItem;
            set
            {

                _selectedItem = value;

                if (SelectedItem != null)
                {

                    page.Navigation.PushAsync(new EnvioCanalesSurveyPage(CurrentCanal, _selectedItem));

                }
            }
        }

        public ObservableCollection<CanalSurveyEnt> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }

        /// <summary>
        /// Offline counterpart of the server prefix request: reads every locally stored prefix and
        /// keeps those of entity 81.
        /// </summary>
        async Task FillTiposRegistro()
        {
            var resPrefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            resPrefijos = resPrefijos.Where(x => x.iIdSistemaEntidad == 81).ToList();

            TiposRegistro = resPrefijos.ToObservableCollection();
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {

                SetProperty(ref selectedTiposRegistro, value);

                // aux holds the default record type picked on load, so assigning that same
                // instance back does not navigate; only a different type the user picks opens that
                // type's page.
                if (aux != SelectedTiposRegistro)
                {
                    if (SelectedTiposRegistro != null && CurrentCanal != null)
                    {

                        NavigateTo.ToCanalPage(page, SelectedTiposRegistro, CurrentCanal);

                    }
                }
            }
        }

        /// <summary>
        /// Channel name shown on the page, copied from CurrentCanal.vCanal on each load.
        /// </summary>
        public string VCanal
        {
            get => vCanal;
            set => SetProperty(ref vCanal, value);
        }

        #endregion

        #region Literal

        /// <summary>
        /// Localized labels for the view; TitNroCanal and TitOpciones append ": " after the text.
        /// </summary>
        public string TitAgregar => Idiomas.TitAgregar;
        public string TitMenuInicio => Idiomas.TitMenuInicio;
        public string TitNroCanal => $"{Idiomas.TitNroCanal}: ";
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitProfundidad => Idiomas.TitProfundidad; 
        public string TitAzimuth => Idiomas.TitAzimuth;
        public string TitDip => Idiomas.TitDip;

        #endregion
    }
}
