/*
 * Lists the QA/QC control samples of a dispatch held in currentDespacho, which the caller sets.
 * When the page appears, it loads record types and control samples from the server if online.
 * Offline, it loads them from SQLite, first linking unassigned control samples whose number falls
 * in the dispatch's ranges, then fills in description fields. The record type with id 2692 is
 * preselected and stored in aux. Choosing any other type navigates to that type's dispatch page.
 * Selecting a sample or running AddCommand opens the sample entry page.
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

namespace DrameVia.ViewModels
{
    public class ListEnvMuestrasQaqcEstandarViewModel : BaseViewModel
    {
        #region Properties
        private SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;
        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private SqliteServiceTipoMuestraEnt _SqliteServiceTipoMuestraEnt;
        private SqliteServiceSubTipoMuestraEnt _sqliteServiceSubTipoMuestraEnt;
        private SqliteServiceDespachoTramoEnt _sqliteServiceDespachoTramoEnt;
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;

        /// <summary>
        /// Holds the record type selected during loading. The SelectedTiposRegistro setter compares
        /// against it, so the programmatic default selection does not trigger navigation.
        /// </summary>
        private SistemaPrefijoEnt aux;
        /// <summary>
        /// When this is null, loading stops after the record types and the sample list is not
        /// refreshed.
        /// </summary>
        public DespachoEnt currentDespacho { get; set; }

        public DespachoTramoEnt currentDespachoTramo { get; set; }

        private ICommand _addCommand;
        private ICommand _finishCommand;
        private MuestraControlEnt _selectedItem;
        private ObservableCollection<MuestraControlEnt> items;
        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;

        private SistemaPrefijoEnt selectedTiposRegistro;

        /// <summary>
        /// Used only on the online path to read record types and control samples from the server.
        /// </summary>
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();

        private string vEnvio = string.Empty;
        #endregion
        #region Constructors        
        public ListEnvMuestrasQaqcEstandarViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitEnvios;
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _SqliteServiceTipoMuestraEnt = new SqliteServiceTipoMuestraEnt();
            _sqliteServiceSubTipoMuestraEnt = new SqliteServiceSubTipoMuestraEnt();
            _sqliteServiceDespachoTramoEnt = new SqliteServiceDespachoTramoEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            Items = new ObservableCollection<MuestraControlEnt>();
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // If the shared CurrentPage already names this view model, the appearance does
            // nothing. The list reloads only after some other page has set a different name.
            if (Variables.CurrentPage == "ListEnvMuestrasQaqcEstandarViewModel") { return; }

            Variables.CurrentPage = "ListEnvMuestrasQaqcEstandarViewModel";
            NavigateTo.ClearPages(page);
            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    // Online, record types come from the server for the current site and are
                    // filtered again locally so only entity 84 entries remain.
                    var listaTiposRegistros = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 84, "es-PE");
                    listaTiposRegistros = listaTiposRegistros.Where(x => x.iIdSistemaEntidad == 84).ToList();
                    TiposRegistro = listaTiposRegistros.ToObservableCollection();
                    await Task.Delay(100);
                    // aux is assigned before SelectedTiposRegistro, so the setter sees the same
                    // object and does not navigate. If no entry has id 2692, both are null and the
                    // setter's null check also skips navigation.
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2692).FirstOrDefault();
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2692).FirstOrDefault();
                    if (currentDespacho == null) { return; }
                    VEnvio = currentDespacho.vDespacho;
                    Items.Clear();
                    var listMuestrasControl = await processDataServer.GetAllMuestraControlByDespacho(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");
                    // Online, only control samples with a non-null iIdSubTipoMuestraControl are
                    // kept, and Items is replaced as a whole.
                    Items = listMuestrasControl.Where(x => x.iIdSubTipoMuestraControl != null).ToObservableCollection();


                }
                else
                {
                    await FillTiposRegistro();
                    if (currentDespacho == null) { return; }
                    VEnvio = currentDespacho.vDespacho;
                    Items.Clear();
                    // Linking runs before the dispatch's samples are read, so newly linked samples
                    // show up in this load.
                    await AsociarMuestraControlByDespacho();
                    // iIdDespacho.Value throws if the dispatch id is null; the catch block then
                    // shows the exception message.
                    var listMuestrasControl = await _sqliteServiceMuestraControlEnt.GetAllByDespacho(currentDespacho.iIdDespacho.Value);
                    foreach (var item in listMuestrasControl)
                    {
                        // Each sample gets its type description, sample code and QA/QC subtype
                        // description from SQLite. A missing type or sample leaves that field
                        // unchanged, but the sample is added to Items only when its subtype is
                        // found.
                        var muestraContro = await _SqliteServiceTipoMuestraEnt.Get(new TipoMuestraEnt { iIdTipoMuestra = item.iIdTipoMuestraControl });
                        if (muestraContro != null)
                            item.TipoMuestra = muestraContro.vDescripcion;
                        var muestra = await _sqliteServiceMuestraEnt.GetByID(new MuestraEnt { iIdMuestra = item.iIdMuestra });
                        if (muestra != null)
                            item.Muestra = muestra.vMuestra;
                        var subTipoMuestraControl = await _sqliteServiceSubTipoMuestraEnt.Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = item.iIdSubTipoMuestraControl });
                        if (subTipoMuestraControl != null)
                        {
                            item.TipoQAQC = subTipoMuestraControl.vDescripcion;
                            Items.Add(item);
                        }
                    }
                    // Offline, aux and the selection are set after the list is filled;
                    // FirstOrDefault yields null when tiposRegistro has no entry with id 2692.
                    aux = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2692).FirstOrDefault();

                    await Task.Delay(100);
                    SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 2692).FirstOrDefault();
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
        /// Loads the dispatch's ranges and all control samples with no dispatch. Each sample number
        /// parsed as a long that Validation.OnValidaRangos accepts is re-read by number, given this
        /// dispatch id and saved. A non-numeric vMuestraControl makes long.Parse throw, which stops
        /// the loop; updates already saved remain.
        /// </summary>
        private async Task AsociarMuestraControlByDespacho()
        {
            List<DespachoTramoEnt> tramos = await _sqliteServiceDespachoTramoEnt.GetByDespacho(currentDespacho.iIdDespacho.Value);
            var listaMuestrasControl = await _sqliteServiceMuestraControlEnt.GetAll();
            listaMuestrasControl = listaMuestrasControl.Where(x => x.iIdDespacho == null).ToList();
            foreach (var itemMuestraControl in listaMuestrasControl)
            {
                if (Validation.OnValidaRangos(long.Parse(itemMuestraControl.vMuestraControl), tramos.ToList()))
                {
                    var muestraControl = await _sqliteServiceMuestraControlEnt.GetByMuestra(itemMuestraControl.vMuestraControl);
                    // A null result from the lookup by sample number skips that sample without
                    // error.
                    if (muestraControl != null)
                    {
                        muestraControl.iIdDespacho = currentDespacho.iIdDespacho;
                        await _sqliteServiceMuestraControlEnt.Update(muestraControl);
                    }
                }
            }
        }

        #endregion
        #region Commands        
        async Task NewCommandExecute()
        {


            // Passing null as the sample opens the entry page for a new sample, unlike
            // SelectedItem, which passes the chosen one.
            await page.Navigation.PushAsync(new EnvioMuestrasQaqcEstandarPage(currentDespacho, null));

        }



        #endregion
        #region Functions


        private async Task FillTiposRegistro()
        {
            var listaTiposRegistros = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            listaTiposRegistros = listaTiposRegistros.Where(x => x.iIdSistemaEntidad == 84).ToList();
            TiposRegistro = listaTiposRegistros.ToObservableCollection();
        }
        #endregion



        #region Properties
        public MuestraControlEnt SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                if (_selectedItem != null)
                {
                    // Navigation is started without being awaited; clearing the selection to null
                    // does not navigate.
                    page.Navigation.PushAsync(new EnvioMuestrasQaqcEstandarPage(currentDespacho, _selectedItem));
                }
            }
        }

        public ObservableCollection<MuestraControlEnt> Items
        {
            get { return items; }
            set
            {
                SetProperty(ref items, value);
            }
        }
        #endregion
        #region Commands

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public ICommand AddCommand => _addCommand ??
            (_addCommand = new Command(async () => await NewCommandExecute()));

        public ICommand FinishCommand => _finishCommand ??
            (_finishCommand = new Command(async () => { await page.Navigation.PushAsync(new ListSearchEnvioMuestrasPage()); }));



        #endregion
        #region Properties

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }

        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro; set
            {
                SetProperty(ref selectedTiposRegistro, value);
                //cambiar sistema prefijo page listdespacho
                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null && currentDespacho != null)
                {
                    NavigateTo.ToDespachoPage(page, SelectedTiposRegistro, currentDespacho);
                }
            }
        }
        public string VEnvio { get => vEnvio; set => SetProperty(ref vEnvio, value); }
        #endregion
        #region Idiomas
        public string TitAgregar => Idiomas.TitAgregar;
        public string TitMenuInicio => Idiomas.TitMenuInicio;
        /// <summary>
        /// Removes every "De " occurrence from the localized label and appends ": "; for example "A
        /// De B" becomes "A B: ".
        /// </summary>
        public string TitNroEnvio => string.Format("{0}: ", Idiomas.TitNroEnvio.Replace("De ", string.Empty));
        public string TitOpciones => string.Format("{0}: ", Idiomas.TitOpciones);

        public string TitMuestra => Idiomas.TitMuestra;


        public string TitMuestraPrecedente => Idiomas.TitMuestraPrecedente;
        public string TitTipoDeMuestra => Idiomas.TitTipoDeMuestra;
        public string TitTipoQAQC => Idiomas.TitTipoQAQC;
        #endregion
    }
}
