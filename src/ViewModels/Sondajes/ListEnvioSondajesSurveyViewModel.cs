/*
 * View model for a page listing the survey records of the current sondaje (CurrentSondaje), plus
 * two linked pickers: a record type and an option under it. OnAppearing fills Prefijos and
 * TiposRegistro, either from the server when online or from local SQLite when offline, then
 * preselects a type and an option and loads the sondaje's surveys into Items. Setting
 * SelectedTiposRegistro rebuilds Opciones from the children of that type in Prefijos, so Prefijos
 * must be filled before a type is selected. Setting SelectedOpcion to an option other than the one
 * remembered in aux navigates away. Picking a list item or running AddCommand opens the survey
 * edit page.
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
    /// Vista de modelo de inspección de sondaje
    /// </summary>
    public class ListEnvioSondajesSurveyViewModel : BaseViewModel
    {
        #region Miembros y Propiedades
        /// <summary>
        /// Local store for prefix records, used only on the offline path.
        /// </summary>
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;

        private SqliteServiceSondajeSurveyEnt _sqliteServiceSondajeSurveyEnt;

        /// <summary>
        /// Combined catalog that SelectedTiposRegistro filters by parent id to build Opciones.
        /// Online it holds the entries of both requested entities; offline it holds every local
        /// prefix.
        /// </summary>
        private List<SistemaPrefijoEnt> Prefijos = new List<SistemaPrefijoEnt>();

        /// <summary>
        /// Last option that needs no navigation. OnAppearing sets it to the preselected option
        /// before assigning SelectedOpcion, so the preselection does not trigger a page change.
        /// </summary>
        private SistemaPrefijoEnt aux;

        /// <summary>
        /// Type selected during OnAppearing. It is null on the first selection, so that selection
        /// keeps the current option instead of resetting it.
        /// </summary>
        private SistemaPrefijoEnt auxTipo;

        public SondajeEnt CurrentSondaje { get; set; }

        private ICommand _addCommand;

        private ICommand _finishCommand;


        private SondajeSurveyEnt _selectedItem;

        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        private ObservableCollection<SondajeSurveyEnt> items;

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;

        private SistemaPrefijoEnt selectedTiposRegistro;

        private ObservableCollection<SistemaPrefijoEnt> opciones;

        private SistemaPrefijoEnt selectedOpcion;

        private string vSondaje = string.Empty;
        #endregion

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        /// <param name="page"></param>
        public ListEnvioSondajesSurveyViewModel(Xamarin.Forms.Page page) : base(page)
        {
            Title = Helpers.Idiomas.TitSondajes;
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeSurveyEnt = new SqliteServiceSondajeSurveyEnt();
            Items = new ObservableCollection<SondajeSurveyEnt>();
        }

        #region Metodos
        /// <summary>
        /// Método que se ejecuta de forma asíncrona cuando aparece la vista
        /// </summary>
        public async override void OnAppearing(object navigationContext)
        {

            base.OnAppearing(navigationContext);

            // Returns early when this view model is already marked as the current page, so the
            // lists are not reloaded and the pickers are not reset.
            if (Common.Variables.CurrentPage == nameof(ListEnvioSondajesSurveyViewModel))
            {
                return;
            }
            Common.Variables.CurrentPage = nameof(ListEnvioSondajesSurveyViewModel);
            NavigateTo.ClearPages(page);
            IsBusy = true;
            try
            {
                if (Common.Variables.OnLine)
                {
                    // Replaced with a new list rather than cleared, so SelectedTiposRegistro
                    // always filters the freshly downloaded catalog.
                    Prefijos = new List<SistemaPrefijoEnt>();

                    var prefijosPadres = await processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede,59, "es-PE");

                    foreach (var item in prefijosPadres)
                    {
                        Prefijos.Add(item);
                    }

                    var prefijosHijos = await processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede, 82, "es-PE");

                    foreach (var item in prefijosHijos)
                    {
                        Prefijos.Add(item);
                    }

                    await Task.Delay(500);

                    // Asks the server again for entity 59 alone, so TiposRegistro holds only the
                    // top-level types and not the entity 82 entries in Prefijos.
                    TiposRegistro = (await processDataServer.GetAllSistemaPrefijo(Common.Variables.CurrentSede, 59, "es-PE")).ToObservableCollection();
                    // Setting the type runs its setter, which fills Opciones. The option lookups
                    // below depend on this.
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 262).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(100);

                    // aux is set to the same object that is then assigned to SelectedOpcion, so
                    // the setter sees no change and does not navigate.
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2674).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2674).FirstOrDefault();

                    Items.Clear();
                    if (CurrentSondaje != null)
                    {

                        VSondaje = CurrentSondaje.vSondaje;

                        var items = new List<SondajeSurveyEnt>();

                        // The server call takes the sondaje id as a string; the offline path
                        // passes the numeric value instead.
                        items = await processDataServer.GetAllSondajeSurvey(Common.Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                        foreach (var item in items)
                        {
                            Items.Add(item);
                        }

                        
                    }
                }
                else
                {
                    // Offline, both Prefijos and TiposRegistro come from one local read, filtered
                    // by entity 59.
                    await FillTiposRegistro();

                    Items.Clear();
                    if (CurrentSondaje != null)
                    {

                        VSondaje = CurrentSondaje.vSondaje;

                        var items = new List<SondajeSurveyEnt>();
                        items = await _sqliteServiceSondajeSurveyEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                        foreach (var item in items)
                        {
                            Items.Add(item);
                        }
                    }
                    // Offline, the type and option are selected after the surveys load; online,
                    // they are selected before.
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 262).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;

                    await Task.Delay(100);
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2674).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2674).FirstOrDefault();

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
        /// Método asíncrono que llama a la pantalla de registro de survey del sondaje
        /// </summary>
        /// <returns></returns>
        private async Task AddCommandExecute()
        {
            await page.Navigation.PushAsync(new EnvioSondajesSurveyPage(CurrentSondaje, null));
        }

        /// <summary>
        /// Loads every local prefix into Prefijos and keeps those with entity 59 as the type list.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = prefijos as List<SistemaPrefijoEnt>;
            var TmpTiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToList();
            TiposRegistro = TmpTiposRegistro.ToObservableCollection();
        }

        #endregion
        /// <summary>
        /// Propiedad interfaz ICommand que cuando se acciona llama al método asíncrono AddCommandExecute
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));

        /// <summary>
        /// Opens the sondaje search page as a new page on the navigation stack.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));

        /// <summary>
        /// Propiedad SondajeSurveyEnt que almacena los valores del survey seleccionado
        /// </summary>
        public SondajeSurveyEnt SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                // Only a non-null selection navigates, so clearing the selection does nothing. The
                // edit page gets the chosen survey; AddCommand passes null to start a new one.
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioSondajesSurveyPage(CurrentSondaje, _selectedItem));
                }
            }
        }

        /// <summary>
        /// Propiedad ObservableCollection de tipo SondajeSurveyEnt que alamacena una lista de los surveys del sondaje actual
        /// </summary>
        public ObservableCollection<SondajeSurveyEnt> Items { get => items; set => SetProperty(ref items, value); }

        /// <summary>
        /// Propiedad ObservableCollection de tipo SistemaPrefijoEnt que alamacena una lista de los tipos de registro
        /// </summary>
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro { get => tiposRegistro; set { SetProperty(ref tiposRegistro, value); } }

        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;set {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    // Options are the prefixes whose parent id equals the selected type's id, so
                    // they come only from what is already in Prefijos.
                    Opciones = Prefijos.Where(x => x.iIdSistemaPrefijoPadre == SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    // Only a change away from the type remembered in auxTipo resets the option.
                    // For example, with auxTipo at 262, choosing another type sets the first
                    // option of the new list. That option differs from aux, so the app then
                    // navigates to its page.
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                    {
                        SelectedOpcion = opciones.FirstOrDefault();
                    }
                }
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> Opciones { get => opciones; set => SetProperty(ref opciones, value); }

        public SistemaPrefijoEnt SelectedOpcion
        {
            get => selectedOpcion; set
            {
                SetProperty(ref selectedOpcion, value);
                // Navigates only when the new option is non-null and not the remembered one. aux
                // is updated first, so setting the same option again does not navigate twice.
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion ,CurrentSondaje);
                }
            }
        }

        /// <summary>
        /// Sondaje name shown on the page. It is copied from CurrentSondaje when the page appears.
        /// </summary>
        public string VSondaje { get => vSondaje; set => SetProperty(ref vSondaje, value); }

        public string TitAgregar { get => Idiomas.TitAgregar; }

        public string TitMenuInicio { get => Idiomas.TitMenuInicio; }

        /// <summary>
        /// Label text with ": " added after the localized title.
        /// </summary>
        public string TitOpciones { get => $@"{Idiomas.TitOpciones}: "; }

        public string TitNroSondaje { get => $@"{Idiomas.TitNroSondaje}: "; }

        public string TitProfundidad { get => Idiomas.TitProfundidad; }

        public string TitAzimuth { get => Idiomas.TitAzimuth; }

        public string TitDip { get => Idiomas.TitDip; }

        /// <summary>
        /// Always false, so any version element bound to it stays hidden.
        /// </summary>
        public bool IsVisibleVersion { get => false; }

        /// <summary>
        /// Always false, so any version element bound to it stays disabled.
        /// </summary>
        public bool IsEnabledVersion { get => false; }
    }
}
