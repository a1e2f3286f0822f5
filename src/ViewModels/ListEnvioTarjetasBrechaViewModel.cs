/*
 * Shows the brecha lithology cards of the current sample (CurrentMuestra) and routes the user to
 * card-editing or other card-type pages. Each time the page appears, OnAppearing loads the data:
 * from the server when Variables.OnLine is set, otherwise from the local SQLite services. Offline
 * it also loads the component, composition and texture lookup lists, so that each card can show
 * descriptions instead of ids. The aux field and the SelectedTiposRegistro setter work together,
 * so that only a registration type the user actually changes triggers navigation.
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
    public class ListEnvioTarjetasBrechaViewModel : BaseViewModel
    {
        readonly SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        readonly SqliteServiceTarjetaLitologiaBrechaEnt _sqliteServiceTarjetaLitologiaBrechaEnt;
        readonly SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        readonly SqliteServiceComposicionBrechaEnt _sqliteServiceComposicionBrechaEnt;
        readonly SqliteServiceTexturaBrechaEnt _sqliteServiceTexturaBrechaEnt;
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Holds the registration type whose iIdSistemaPrefijo is 2688, the one the picker starts
        /// on. The SelectedTiposRegistro setter compares against it, so restoring that default does
        /// not navigate.
        /// </summary>
        SistemaPrefijoEnt aux;
        ICommand _addCommand;
        ICommand _finishCommand;
        string vTarjeta = string.Empty;
        TarjetaLitologiaBrechaEnt _selectedItem;
        ObservableCollection<TarjetaLitologiaBrechaEnt> items;
        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        SistemaPrefijoEnt selectedTiposRegistro;
        ObservableCollection<SistemaPrefijoEnt> componentes;
        ObservableCollection<ComposicionBrechaEnt> composicionesBrecha;
        ObservableCollection<TexturaBrechaEnt> texturasBrecha;
        public MuestraEnt CurrentMuestra { get; set; }
        public ListEnvioTarjetasBrechaViewModel(Page page)
           : base(page)
        {
            Title = Idiomas.TitTarjetas;
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceTarjetaLitologiaBrechaEnt = new SqliteServiceTarjetaLitologiaBrechaEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceComposicionBrechaEnt = new SqliteServiceComposicionBrechaEnt();
            _sqliteServiceTexturaBrechaEnt = new SqliteServiceTexturaBrechaEnt();
            Items = new ObservableCollection<TarjetaLitologiaBrechaEnt>();
        }
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Returns early when this view model is already recorded as the current page, so
            // repeated appear events do not reload or clear the navigation stack.
            if (Variables.CurrentPage == nameof(ListEnvioTarjetasBrechaViewModel))
                return;
            Variables.CurrentPage = nameof(ListEnvioTarjetasBrechaViewModel);
            NavigateTo.ClearPages(page);
            // The IsBusy flag stops a second load from starting while one is still running; the
            // finally block always resets it.
            if (IsBusy) return;
            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    List<SistemaPrefijoEnt> prefijos = new List<SistemaPrefijoEnt>();
                    var prefijosGuiaLine = await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 83, "es-PE");

                    foreach (var item in prefijosGuiaLine)
                        prefijos.Add(item);

                    // Keeps only the entries whose iIdSistemaEntidad is 83, the same value passed
                    // to the server call.
                    TiposRegistro = prefijos.Where((x) => x.iIdSistemaEntidad == 83).ToList().ToObservableCollection();
                    await Task.Delay(500);
                    // aux must be assigned before SelectedTiposRegistro. The setter then sees
                    // equal references and skips navigation. If no entry has id 2688, both are
                    // null, and the setter also skips navigation.
                    aux = TiposRegistro.Where((x) => x.iIdSistemaPrefijo == 2688).FirstOrDefault();
                    SelectedTiposRegistro = TiposRegistro.Where((x) => x.iIdSistemaPrefijo == 2688).FirstOrDefault();
                    Items.Clear();
                    if (CurrentMuestra != null)
                    {
                        VTarjeta = CurrentMuestra.vMuestra;
                        // Online, Items is replaced by a new collection taken from the server as
                        // returned, without the description lookups the offline branch performs.
                        Items = (await processDataServer.GetAllTarjetaLitologiaBrecha(Variables.CurrentSede, CurrentMuestra.iIdMuestra, "es-PE")).ToObservableCollection();
                    }
                }
                else
                {
                    // The order matters here. aux needs TiposRegistro, and the card loop below
                    // reads the componentes, composicionesBrecha and texturasBrecha fields, so all
                    // lookups must be filled first.
                    await FillTiposRegistro();
                    aux = TiposRegistro.Where((x) => x.iIdSistemaPrefijo == 2688).FirstOrDefault();
                    await FillComponentes();
                    await FillTexturasBrecha();
                    await FillComposicionesBrecha();
                    Items.Clear();
                    if (CurrentMuestra != null)
                    {
                        VTarjeta = CurrentMuestra.vMuestra;
                        // iIdMuestra is nullable. If it has no value, .Value throws, and the catch
                        // block shows the message as an alert.
                        var query = await _sqliteServiceTarjetaLitologiaBrechaEnt.GetByTarjeta(CurrentMuestra.iIdMuestra.Value);
                        foreach (var item in query)
                        {
                            // Each lookup uses the first match by id. When there is no match, the
                            // display field keeps the value it was loaded with.
                            SistemaPrefijoEnt auxMuestra = componentes.Where((x) => x.iIdSistemaPrefijo == item.iIdComponente).FirstOrDefault();
                            if (auxMuestra != null)
                                item.MuestraName = auxMuestra.vDescripcion;
                            ComposicionBrechaEnt composicion = composicionesBrecha.Where((x) => x.iIdComposicionBrecha == item.iIdComposicionBrecha).FirstOrDefault();
                            if (composicion != null)
                                item.ComposicionBX = composicion.vDescripcion;
                            TexturaBrechaEnt textura = texturasBrecha.Where((x) => x.iIdTexturaBrecha == item.iIdTexturaBrecha).FirstOrDefault();
                            if (textura != null)
                                item.TexturaBX = textura.vDescripcion;
                            Items.Add(item);
                        }
                    }
                    // The default type is selected only after the cards are loaded. Because it
                    // equals aux, this assignment does not trigger navigation.
                    SelectedTiposRegistro = TiposRegistro.Where((x) => x.iIdSistemaPrefijo == 2688).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // Any failure in either branch ends the load and shows the exception message.
                // IsBusy is still cleared in finally.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }
        private async Task AddCommandExecute()
        {
            // Passing null as the card opens the edit page for a new card of the current sample.
            await page.Navigation.PushAsync(new EnvioTarjetasBrechaPage(CurrentMuestra, null));
        }
        private async Task FillTiposRegistro()
        {
            var query = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            query = query.Where(x => x.iIdSistemaEntidad == 83).ToList();
            TiposRegistro = query.ToObservableCollection();
        }
        /// <summary>
        /// Each command is created on first access and then reused.
        /// </summary>
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));
        public ICommand FinishCommand => _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchTarjetasPage())));
        public TarjetaLitologiaBrechaEnt SelectedItem
        {
            get => _selectedItem;
            set
            {
                _selectedItem = value;
                // Choosing a card from the list pushes the edit page with that card. Setting null
                // only clears the selection.
                if (SelectedItem != null)
                    page.Navigation.PushAsync(new EnvioTarjetasBrechaPage(CurrentMuestra, _selectedItem));
            }
        }
        public ObservableCollection<TarjetaLitologiaBrechaEnt> Items
        {
            get => items;
            set => SetProperty(ref items, value);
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
                // Navigation happens only when the new value differs by reference from aux and
                // both the value and CurrentMuestra are non-null. For example, picking a type
                // other than 2688 opens its card page.
                if (aux != SelectedTiposRegistro)
                    if (SelectedTiposRegistro != null && CurrentMuestra != null)
                        NavigateTo.ToTarjetaPage(page, SelectedTiposRegistro, CurrentMuestra);
            }
        }
        public ObservableCollection<SistemaPrefijoEnt> Componentes
        {
            get => componentes;
            set => SetProperty(ref componentes, value);
        }
        public ObservableCollection<ComposicionBrechaEnt> ComposicionesBrecha
        {
            get => composicionesBrecha;
            set => SetProperty(ref composicionesBrecha, value);
        }
        public ObservableCollection<TexturaBrechaEnt> TexturasBrecha
        {
            get => texturasBrecha;
            set => SetProperty(ref texturasBrecha, value);
        }
        private async Task FillComponentes()
        {
            var query = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            // Components are the active prefixes with iIdSistemaEntidad 62, sorted by
            // abbreviation. Cards look up their iIdComponente in this list.
            Componentes = query.Where(x => x.bActivo == true && x.iIdSistemaEntidad == 62).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }
        private async Task FillComposicionesBrecha()
        {
            var query = await _sqliteServiceComposicionBrechaEnt.GetAll();
            // Only active compositions are kept, sorted by abbreviation. Cards whose
            // iIdComposicionBrecha is inactive or missing get no ComposicionBX text.
            ComposicionesBrecha = query.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }
        private async Task FillTexturasBrecha()
        {
            var query = await _sqliteServiceTexturaBrechaEnt.GetAll();
            // Only active textures are kept, sorted by abbreviation. This mirrors the composition
            // filter, and cards resolve TexturaBX through it.
            TexturasBrecha = query.Where(x => x.bActivo == true).OrderBy(e => e.vAbreviatura).ToObservableCollection();
        }

        /// <summary>
        /// Displays the sample name. OnAppearing sets it from CurrentMuestra.vMuestra.
        /// </summary>
        public string VTarjeta
        {
            get => vTarjeta;
            set => SetProperty(ref vTarjeta, value);
        }
        /// <summary>
        /// Localized label with ": " appended. For example, a resource text "Tarjeta" is shown as
        /// "Tarjeta: ".
        /// </summary>
        public string TitNroTarjeta
        {
            get => $"{Idiomas.TitNroTarjeta}: ";
        }
        public string TitOpciones
        {
            get => $"{Idiomas.TitOpciones}: ";
        }
        public string TitAgregar
        {
            get => Idiomas.TitAgregar;
        }
        public string TitMenuInicio
        {
            get => Idiomas.TitMenuInicio;
        }
        public string TitComponente
        {
            get => Idiomas.TitComponente;
        }
        /// <summary>
        /// Appends " Bx" to the localized composition label. TitTexturaBx below does the same for
        /// texture.
        /// </summary>
        public string TitComposicionBx
        {
            get => $"{Idiomas.TitComposicion} Bx";
        }
        public string TitTexturaBx
        {
            get => $"{Idiomas.TitTextura} Bx";
        }
    }
}
