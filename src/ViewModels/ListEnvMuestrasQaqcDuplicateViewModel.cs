/*
 * Shows the control samples of one dispatch that have no subtype, and lets the user open one, add
 * a new one or switch to another record type. OnAppearing loads the record-type list and the
 * dispatch's samples. When Variables.OnLine is set it reads them from the server through
 * ProcessAllDataServer; otherwise it reads them from the local SQLite services, after first
 * linking unassigned local control samples to the dispatch. The caller must set currentDespacho
 * before the page appears, or only the record types load. Choosing a sample, the add command or a
 * different record type navigates to another page, and aux holds the default type so that setting
 * it on load does not navigate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Plugin.Geolocator;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.ViewModels
{
    public class ListEnvMuestrasQaqcDuplicateViewModel : BaseViewModel
    {
        private ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        #region SqliteService
        private readonly SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;
        private readonly SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private readonly SqliteServiceTipoMuestraEnt _SqliteServiceTipoMuestraEnt;
        private readonly SqliteServiceSubTipoMuestraEnt _sqliteServiceSubTipoMuestraEnt;
        private readonly SqliteServiceDespachoTramoEnt _sqliteServiceDespachoTramoEnt;
        private readonly SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        #endregion
        /// <summary>
        /// Default record type (prefix id 2693) picked on load; SelectedTiposRegistro navigates
        /// only when the new choice differs from it.
        /// </summary>
        SistemaPrefijoEnt aux;

        /// <summary>
        /// Needed before the page appears: OnAppearing returns early and the record-type setter
        /// skips navigation while it is null.
        /// </summary>
        public DespachoEnt currentDespacho { get; set; }
        public DespachoTramoEnt currentDespachoTramo { get; set; }
        private ICommand _finishCommand;
        private ICommand _addCommand;
        private string vEnvio = string.Empty;
        public ListEnvMuestrasQaqcDuplicateViewModel(Page page) : base(page)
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
            // Loads only when this view model is not already recorded as the current page, so
            // another OnAppearing without a page change in between keeps the list as it is.
            if (Variables.CurrentPage != nameof(ListEnvMuestrasQaqcDuplicateViewModel))
            {
                Variables.CurrentPage = nameof(ListEnvMuestrasQaqcDuplicateViewModel);
                NavigateTo.ClearPages(page);
                IsBusy = true;
                try
                {
                    if (Variables.OnLine)
                    {
                        //Se carga los tipos de registro (-Nuevo-, Despacho, Stock)
                        List<SistemaPrefijoEnt> data = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 84, "es-PE");
                        // Keeps only prefixes of entity 84, the same entity the request already
                        // asks for.
                        TiposRegistro = data.Where(x => x.iIdSistemaEntidad == 84).ToList().ToObservableCollection();
                        await Task.Delay(100);
                        // aux is taken from the same query before the selection is set, so the
                        // setter compares against the same object and does not navigate for this
                        // default. If the two lines were swapped, aux would be stale and the
                        // dispatch page would open on load.
                        aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2693).FirstOrDefault();
                        SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2693).FirstOrDefault();

                        if (currentDespacho == null)
                            return;

                        VEnvio = currentDespacho.vDespacho;
                        Items.Clear();
                        List<MuestraControlEnt> listMuestraC = await processDataServer.GetAllMuestraControlByDespacho(Variables.CurrentSede, currentDespacho.iIdDespacho.ToString(), "es-PE");                      
                        // The server list is filtered to samples without a subtype control id and
                        // replaces Items as a new collection, rather than filling the cleared one.
                        Items = listMuestraC.Where(x =>!x.iIdSubTipoMuestraControl.HasValue).ToObservableCollection();
                    }
                    else
                    {
                        //Se carga los tipos de registro (-Nuevo-, Despacho, Stock)
                        await FillTiposRegistro();

                        if (currentDespacho == null)
                            return;

                        VEnvio = currentDespacho.vDespacho;

                        Items.Clear();
                        // Runs before the local read so that control samples just linked to this
                        // dispatch are included in it.
                        await AsociarMuestraControlByDespacho();

                        #region 23/03/2021 Se quitan los stocks                        
                        IList<MuestraControlEnt> data = await _sqliteServiceMuestraControlEnt.GetAllByDespacho(currentDespacho.iIdDespacho.Value);
                        foreach (var item in data)
                        {
                            // Fills the type description and sample code of each sample from the
                            // local tables for display; when a lookup finds nothing, that field is
                            // left as it was.
                            TipoMuestraEnt tipo = await _SqliteServiceTipoMuestraEnt.Get(new TipoMuestraEnt { iIdTipoMuestra = item.iIdTipoMuestraControl });
                            if (tipo != null)
                            {
                                item.TipoMuestra = tipo.vDescripcion;
                            }
                            MuestraEnt muestra = await _sqliteServiceMuestraEnt.GetByID(new MuestraEnt { iIdMuestra = item.iIdMuestra });
                            if (muestra != null)
                            {
                                item.Muestra = muestra.vMuestra;
                            }
                            SubTipoMuestraEnt subTipo = await _sqliteServiceSubTipoMuestraEnt.Get(new SubTipoMuestraEnt { iIdSubTipoMuestra = item.iIdSubTipoMuestraControl });
                            // Lists only samples whose subtype id matches no local subtype, the
                            // offline counterpart of the HasValue filter in the online branch.
                            if (subTipo == null)
                                Items.Add(item);
                        }
                        #endregion

                        // Same order as online: aux first, then the selection, so the default type
                        // does not trigger navigation.
                        aux = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2693).FirstOrDefault();
                        await Task.Delay(100);
                        SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 2693).FirstOrDefault();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including a non-numeric sample code hitting long.Parse in
                    // AsociarMuestraControlByDespacho, is shown as an alert; IsBusy is cleared in
                    // either case.
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally
                {
                    IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Gives this dispatch to local control samples that have no dispatch yet and whose code,
        /// parsed as a long, Validation.OnValidaRangos accepts against the dispatch's tramos.
        /// Requires currentDespacho.iIdDespacho to have a value.
        /// </summary>
        private async Task AsociarMuestraControlByDespacho()
        {
            var tramos = await _sqliteServiceDespachoTramoEnt.GetByDespacho(currentDespacho.iIdDespacho.Value);
            var muestrasControl = await _sqliteServiceMuestraControlEnt.GetAll();
            muestrasControl = muestrasControl.Where(x => !x.iIdDespacho.HasValue).ToList();
            foreach (var item in muestrasControl)
            {
                if (Validation.OnValidaRangos(long.Parse(item.vMuestraControl), tramos.ToList()))
                {
                    // The record is read again by its code before updating, and is skipped if that
                    // lookup returns null.
                    var mctrol = await _sqliteServiceMuestraControlEnt.GetByMuestra(item.vMuestraControl);
                    if (mctrol != null)
                    {
                        mctrol.iIdDespacho = currentDespacho.iIdDespacho;
                        await _sqliteServiceMuestraControlEnt.Update(mctrol);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the entry page for the current dispatch with no sample passed in.
        /// </summary>
        private async Task NewCommandExecute()
        {
            await page.Navigation.PushAsync(new EnvioMuestrasQaqcDuplicatePage(currentDespacho, null));
        }

        /// <summary>
        /// Offline source of the record-type list, filtered to entity 84 as in the online branch.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            IList<SistemaPrefijoEnt> data = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            data = data.Where(x => x.iIdSistemaEntidad == 84).ToList();
            TiposRegistro = data.ToObservableCollection();
        }

        public MuestraControlEnt SelectedItem
        {
            set
            {
                _selectedItem = value;
                // Picking a row opens the entry page for that sample and the current dispatch;
                // setting null only clears the selection.
                if (_selectedItem != null)
                    page.Navigation.PushAsync(new EnvioMuestrasQaqcDuplicatePage(currentDespacho, _selectedItem));
            }
            get
            {
                return _selectedItem;
            }
        }

        private MuestraControlEnt _selectedItem;

        private ObservableCollection<MuestraControlEnt> items;
        public ObservableCollection<MuestraControlEnt> Items
        {
            get { return items; }
            set { SetProperty(ref items, value, string.Empty); }
        }

        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => {
            await page.Navigation.PushAsync(new ListSearchEnvioMuestrasPage());
        }));

        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => {
            await NewCommandExecute();
        }));

        private ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value, string.Empty); }
        }

        private SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value, string.Empty);
                // Opens the dispatch page for any chosen type other than aux, once both a type and
                // a dispatch exist.
                if (aux != SelectedTiposRegistro && SelectedTiposRegistro != null && currentDespacho != null)
                {
                    NavigateTo.ToDespachoPage(page, SelectedTiposRegistro, currentDespacho);
                }
            }
        }

        public string VEnvio
        {
            get { return vEnvio; }
            set
            {
                SetProperty(ref vEnvio, value, string.Empty);
            }
        }


        public string TitAgregar => Idiomas.TitAgregar;
        public string TitMenuInicio => Idiomas.TitMenuInicio;
        /// <summary>
        /// Removes "De " from the localized label and appends ": "; for example, "Nro De Envio"
        /// becomes "Nro Envio: ".
        /// </summary>
        public string TitNroEnvio => $"{Idiomas.TitNroEnvio.Replace("De ", string.Empty)}: ";
        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitMuestra => Idiomas.TitMuestra;
        public string TitOriginal => Idiomas.TitOriginal;
        public string TitTipoDeMuestra => Idiomas.TitTipoDeMuestra;
    }
}
