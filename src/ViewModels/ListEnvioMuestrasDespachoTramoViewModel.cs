/*
 * Drives a Xamarin.Forms screen that lists the tramos of one despacho and shows a pie-chart
 * summary of sample counts per type. OnAppearing loads the data from local SQLite when
 * Variables.OnLine is false, or from the server through ProcessAllDataServer otherwise. It fills
 * Items, TiposRegistro, VEnvio, VTotalMuestras and SeriesData, then preselects the registro type
 * whose id is 2691. Offline, it first links loose muestra control records to the current despacho.
 * Picking a tramo, adding one, finishing, or choosing a different registro type each pushes
 * another page, and currentDespacho is read by both load paths and by the navigations.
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
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    public class ListEnvioMuestrasDespachoTramoViewModel : BaseViewModel
    {
        #region ATRIBUTOS

        #region ATRIBUTOS DE CLASE

        /// <summary>
        /// Server gateway used only by the online branch of OnAppearing.
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        #endregion


        #region ATRIBUTOS DE SERVICIO

        SqliteServiceDespachoTramoEnt _sqliteServiceDespachoTramoEnt;
        SqliteServiceDespachoEnt _sqliteServiceDespachoEnt;
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;
        /// <summary>
        /// Holds the registro type preselected on load. The SelectedTiposRegistro setter compares
        /// against it, so the programmatic preselection does not trigger navigation.
        /// </summary>
        private SistemaPrefijoEnt aux;

        #endregion

        #region ATRIBUTOS DE COMANDOS

        private ICommand _addCommand;
        private ICommand _finishCommand;


        #endregion

        #region ATRIBUTOS DE CONTROLES

        private string vEnvio = string.Empty;
        private DespachoTramoEnt _selectedItem;
        private ObservableCollection<DespachoTramoEnt> items;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        private SistemaPrefijoEnt selectedTiposRegistro;
        /// <summary>
        /// Total sample count as text, summed from the summary rows on each load.
        /// </summary>
        private string vTotalMuestras;

        private bool isVisibleByGrafico;
        private ObservableCollection<DataItem> seriesData;



        /// <summary>
        /// Despacho whose tramos are shown. It is not assigned in this class, but both load paths,
        /// the chart and every page push read it.
        /// </summary>
        public DespachoEnt currentDespacho { get; set; }
        #endregion

        #endregion

        #region PROPIEDADES DE CONTROLES

        /// <summary>
        /// Has no change notification. Any non-null selection immediately opens the tramo page for
        /// that tramo under currentDespacho.
        /// </summary>
        public DespachoTramoEnt SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;

                if (_selectedItem != null) page.Navigation.PushAsync(new EnvioMuestrasDespachoTramoPage(currentDespacho, _selectedItem));

            }
        }
        public ObservableCollection<DespachoTramoEnt> Items { get => items; set => SetProperty(ref items, value); }

        #endregion

        #region PROPIEDADES DE COMANDOS

        /// <summary>
        /// Created lazily once and reused. It opens the same tramo page as a selection, but with a
        /// null tramo.
        /// </summary>
        public ICommand AddCommand =>
                   _addCommand ?? (_addCommand = new Command(async () => await NewCommandExecute()));


        /// <summary>
        /// Lazily created command that pushes the search page of envios.
        /// </summary>
        public ICommand FinishCommand =>
                   _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchEnvioMuestrasPage())));

        #endregion

        /// <summary>
        /// Creates its own SQLite service instances and an empty Items collection, so bindings have
        /// a list before OnAppearing runs.
        /// </summary>
        public ListEnvioMuestrasDespachoTramoViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitEnvios;
            _sqliteServiceDespachoTramoEnt = new SqliteServiceDespachoTramoEnt();
            _sqliteServiceDespachoEnt = new SqliteServiceDespachoEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
            Items = new ObservableCollection<DespachoTramoEnt>();



        }

        #region METODOS EVENTO

        #region  METODO ASINCRONO DE NEW

        private async Task NewCommandExecute()
        {
            await page.Navigation.PushAsync(new EnvioMuestrasDespachoTramoPage(currentDespacho, null));
        }

        #endregion

        #region METODO ASINCRONO DE ONAPPEARING
        /// Carga de la informacion al iniciar el formulario
        public async override void OnAppearing(object navigationContext)
        {

            base.OnAppearing(navigationContext);
            // Skips the whole reload while Variables.CurrentPage already holds this view model's
            // name. Otherwise it records the name, clears the navigation stack through NavigateTo,
            // and loads.
            if (Variables.CurrentPage == "ListEnvioMuestrasDespachoTramoViewModel") return;
            Variables.CurrentPage = "ListEnvioMuestrasDespachoTramoViewModel";
            NavigateTo.ClearPages(page);
            IsBusy = true;
            try
            {
                
                // Empties the bound list first, so stale tramos aren't shown while the new data
                // loads.
                Items.Clear();
               

                if (!Variables.OnLine)///offline
                {

                    // Must run before the pie summary is read, so that newly linked muestra
                    // controls are counted for this despacho.
                    await AsociarMuestraControlByDespacho();

                    await FillTiposRegistro();

                    if (currentDespacho != null)
                    {
                        VEnvio = currentDespacho.vDespacho;
                        // Reads the tramos of the current despacho from local storage.
                        var lista = await _sqliteServiceDespachoTramoEnt.GetByDespacho(currentDespacho.iIdDespacho.Value);
                        

                        Items = lista.ToObservableCollection<DespachoTramoEnt>();

                        // The chart is shown only when the despacho has at least one tramo.
                        IsVisibleByGrafico = Items.Count > 0;    

                        double cantMuestras = 0;

                        // With no tramos, a freshly generated Guid is passed instead of the
                        // despacho id.
                        var resumen = await _sqliteServiceMuestraControlEnt.GetAllByDespachoPie(IsVisibleByGrafico ? currentDespacho.iIdDespacho.Value : Guid.NewGuid());

                        SeriesData = new ObservableCollection<DataItem>();
                        DataItem data = null;
                        double cantPerUnit = 0;
                       
                        // The first pass sums fVersion into the total. The second pass needs that
                        // total to compute each share.
                        foreach (var itemComboEnt in resumen)
                        {
                            cantMuestras += itemComboEnt.fVersion;
                        }
                        VTotalMuestras = cantMuestras.ToString();
                        foreach (var itemComboEnt in resumen)
                        {
                            data = new DataItem();
                            cantPerUnit = 0;
                            data.Value = itemComboEnt.fVersion;
                            if (data.Value > 0)
                            {
                              
                                // Share of the total as a percentage. For counts 3 and 1 the total
                                // is 4, and the first share is 3 / 4 * 100 = 75. Zero counts keep
                                // a share of 0, which also avoids dividing by a zero total.
                                cantPerUnit = (itemComboEnt.fVersion / cantMuestras) * 100;
                            }
                            // The label joins type, count and share, for example "TipoA(3 - 75%)".
                            // The "0.##" format turns 33.333 into 33.33 and 75 into 75.
                            data.Category = $"{itemComboEnt.TipoMuestra}({itemComboEnt.fVersion.ToString() + " - " + cantPerUnit.ToString("0.##") + "%"})";

                            

                            seriesData.Add(data);
                        }
                        SeriesData = seriesData;
                    }
                  
                    // aux is assigned before SelectedTiposRegistro, so the setter sees them equal
                    // and does not navigate. If no type has id 2691, both are null and nothing
                    // happens either.
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2691).FirstOrDefault();

                    await Task.Delay(100);

                    SelectedTiposRegistro = tiposRegistro
                                                    .Where(x => x.iIdSistemaPrefijo == 2691)
                                                    .FirstOrDefault();

                }
                else
                {
                    // Fetches prefixes for entity 84 in "es-PE". The result is filtered again by
                    // iIdSistemaEntidad locally.
                    var lista = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 84, "es-PE");

                    lista = lista.Where(x => x.iIdSistemaEntidad == 84).ToList();
                    TiposRegistro = lista.ToObservableCollection<SistemaPrefijoEnt>();

                    await Task.Delay(100);

                    aux = tiposRegistro
                           .Where(x => x.iIdSistemaPrefijo == 2691)
                           .FirstOrDefault();

                    SelectedTiposRegistro = tiposRegistro
                                                    .Where(x => x.iIdSistemaPrefijo == 2691)
                                                    .FirstOrDefault();

                    if (currentDespacho != null)
                    {
                        VEnvio = currentDespacho.vDespacho;
                        // The despacho id is sent as a string. Tramos use "es-PE", while the
                        // summary below uses the current language.
                        var listaDetalle = await processDataServer.GetAllDespachoTramo(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                        Items = listaDetalle.ToObservableCollection<DespachoTramoEnt>();

                        IsVisibleByGrafico = Items.Count > 0;

                        double cantMuestras = 0;
                        // Online summary rows carry Cant and vAbreviatura instead of fVersion and
                        // TipoMuestra.
                        var resumen = await processDataServer.GetAllDespachoTramoResumen(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString()   , Variables.language.Av);



                        SeriesData = new ObservableCollection<DataItem>();
                        DataItem data = null;
                        double cantPerUnit = 0;

                        foreach (var itemComboEnt in resumen)
                        {
                            cantMuestras += itemComboEnt.Cant;
                        }
                        VTotalMuestras = cantMuestras.ToString();
                        foreach (var itemComboEnt in resumen)
                        {
                            data = new DataItem();
                            cantPerUnit = 0;
                            data.Value = itemComboEnt.Cant;
                            if (data.Value > 0)
                            {

                                // cantMuestras is a double, so this is a floating division. For
                                // example, 1 of 3 gives 33.33 after formatting.
                                cantPerUnit = (double)((itemComboEnt.Cant) / cantMuestras) * 100;
                            }

                            data.Category = $"{itemComboEnt.vAbreviatura}({itemComboEnt.Cant.ToString() + " - " + cantPerUnit.ToString("0.##") + "%"})";



                            seriesData.Add(data);
                        }
                        SeriesData = seriesData;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure in either branch, including the offline linking step, ends the load
                // and is shown as an alert. IsBusy is still reset in the finally block.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;

            }
        }
        #endregion

        #region METODO ASINCRONO DE ASOCIAR DESPACHO

        /// <summary>
        /// Loads the current despacho's tramos and every muestra control, keeps only controls with
        /// no despacho, and tests each numeric vMuestraControl against the tramos' ranges through
        /// Validation.OnValidaRangos.
        /// </summary>
        private async Task AsociarMuestraControlByDespacho() 
        {

            

            var tramos = await _sqliteServiceDespachoTramoEnt.GetByDespacho(currentDespacho.iIdDespacho.Value);

            SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();

            var muestraControls = await _sqliteServiceMuestraControlEnt.GetAll();

            // Only unassigned controls are considered, so controls already linked to a despacho
            // are never moved.
            muestraControls = muestraControls.Where(x => x.iIdDespacho == null).ToList();

            foreach (var itemControl in muestraControls)
            {
                // long.Parse throws on a non-numeric code. That stops the loop, and the exception
                // surfaces through OnAppearing's alert.
                if (Validation.OnValidaRangos(long.Parse(itemControl.vMuestraControl), tramos.ToList()))
                {
                    // Re-reads the record by its code, then updates that copy with the despacho
                    // id.
                    var muestraControl = await _sqliteServiceMuestraControlEnt.GetByMuestra(itemControl.vMuestraControl);

                    if (muestraControl != null) 
                    {

                        muestraControl.iIdDespacho = currentDespacho.iIdDespacho;

                        await _sqliteServiceMuestraControlEnt.Update(muestraControl);
                    }
                   
                }
            }
        }
        #endregion


        #region METODO ASINCRONO DE FILL TIPOS DE UNIDADES

        /// <summary>
        /// Loads all local prefixes and keeps those of entity 84, which is the same filter the
        /// online branch applies.
        /// </summary>
        private async Task FillTiposRegistro()
        {

            var lista = await _sqliteServiceSistemaPrefijoEnt.GetAll();

            lista = lista.Where(x => x.iIdSistemaEntidad == 84).ToList();
            TiposRegistro = lista.ToObservableCollection<SistemaPrefijoEnt>();
             
        }
        #endregion

        #endregion

        #region PROPIEDADES
            

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro { get => tiposRegistro; set => SetProperty(ref tiposRegistro, value); }
        


        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);

                // Navigation happens only when the new value differs from the preselected aux and
                // both the value and currentDespacho are non-null. A user picking another type
                // therefore opens the despacho page for that type.
                if (aux != SelectedTiposRegistro)
                {
                    if (SelectedTiposRegistro != null && currentDespacho != null)
                    {
                        NavigateTo.ToDespachoPage(page, SelectedTiposRegistro, currentDespacho);
                    }
                }
            }
        }
        public String VEnvio
        {
            get => vEnvio;
            set
            {
                SetProperty(ref vEnvio, value);
            }
        }

        public String VTotalMuestras
        {
            get => vTotalMuestras;
            set
            {
                SetProperty(ref vTotalMuestras, value);
            }
        }

        public bool IsVisibleByGrafico
        {
            get => isVisibleByGrafico;
            set
            {
                SetProperty(ref isVisibleByGrafico, value);
            }
        }
       

        public ObservableCollection<DataItem> SeriesData
        {
            get => seriesData;
            set
            {
                SetProperty(ref seriesData, value);
            }
        }

        #endregion

        /// <summary>
        /// One pie slice, holding its label and count. ValueY is not set here.
        /// </summary>
        public class DataItem
        {
            public string Category { get; set; }
            public double Value { get; set; }
            public double ValueY { get; set; }
        }

        public String TitAgregar => Idiomas.TitAgregar;
        public String TitMenuInicio => Idiomas.TitMenuInicio;
        /// <summary>
        /// Removes every "De " from the localized title and appends ": ".
        /// </summary>
        public String TitNroEnvio => $"{Idiomas.TitNroEnvio.Replace("De ", string.Empty)}: ";
        public String TitOpciones => $"{Idiomas.TitOpciones}: ";
        public String TitDesde => Idiomas.TitDesde;
        public String TitHasta => Idiomas.TitHasta;
        public String TitNroSaco => Idiomas.TitNroSaco;
        /// <summary>
        /// Embeds VTotalMuestras as it stands when the property is read.
        /// </summary>
        public String TitMuestras => $"{Idiomas.TitMuestras}: {VTotalMuestras}";
    }
}
