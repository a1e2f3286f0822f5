/*
 * Builds a mineralogy entry form in code, with every control bound by property path to the page's
 * BindingContext. InitializeComponent puts an options template and a field stack inside a scroll
 * view. The CreateLabel, CreateEntry and CreateAutoComplete helpers give each control its
 * bindings. A modal popup with a busy indicator opens while IsBusyPopUp is true, and a separate
 * inline spinner follows IsBusy. The ddl fields keep references to the generated autocomplete
 * views.
 */
using DrameVia.Controls;
using DrameVia.Models;
using DrameVia.Services;
using DrameVia.Utils;
using DrameVia.Views.Templates;
using Xamarin.Forms;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.AutoComplete;
using Telerik.XamarinForms.Primitives;

namespace DrameVia.Views
{
    public partial class EnvioSondajesMineralogiaPage : CommonToolbarPage
    {
        /// <summary>
        /// Bound to IsVisible on mineral/style pairs 4 to 10, so those rows show or hide together
        /// with this view-model flag.
        /// </summary>
        private const string OrigenSedeVisibilityPath = "isVisibleFieldsByOrigenSede";

        /// <summary>
        /// Holds the page itself so the popup's busy message can bind to the page's BindingContext.
        /// </summary>
        private EnvioSondajesMineralogiaPage EnvioSondajesMineralogia;
        private RadPopup popup;
        private RadBusyIndicator BusyIndicator;
        private RadAutoCompleteView ddlMineral1;
        private RadAutoCompleteView ddlEstilo1;
        private RadAutoCompleteView ddlMineral2;
        private RadAutoCompleteView ddlEstilo2;
        private RadAutoCompleteView ddlMineral3;
        private RadAutoCompleteView ddlEstilo3;
        private RadAutoCompleteView ddlMineral4;
        private RadAutoCompleteView ddlEstilo4;
        private RadAutoCompleteView ddlMineral5;
        private RadAutoCompleteView ddlEstilo5;
        private RadAutoCompleteView ddlMineral6;
        private RadAutoCompleteView ddlEstilo6;
        private RadAutoCompleteView ddlMineral7;
        private RadAutoCompleteView ddlEstilo7;
        private RadAutoCompleteView ddlMineral8;
        private RadAutoCompleteView ddlEstilo8;
        private RadAutoCompleteView ddlMineral9;
        private RadAutoCompleteView ddlEstilo9;
        private RadAutoCompleteView ddlMineral10;
        private RadAutoCompleteView ddlEstilo10;
        private RadAutoCompleteView ddlJarosita;
        private RadAutoCompleteView ddlHematita;
        private RadAutoCompleteView ddlGeotita;
        private RadAutoCompleteView ddlZonaMineralizada;

        public EnvioSondajesMineralogiaPage()
        {
            InitializeComponent();  
        }       

        /// <summary>
        /// Ten mineral/style pairs are built in a loop. For number 3 the label format is "{0} 3",
        /// which shows the bound title followed by 3. Only pair 1 gets the " (*)" marker and the
        /// Minerales/Estilos sources; the later pairs use the Aux sources.
        /// </summary>
        private void InitializeComponent()
        {
            EnvioSondajesMineralogia = this;
            SetBinding(Page.TitleProperty, new Binding("Title"));

            var busyMessage = new Label
            {
                TextColor = Color.Blue,
                HorizontalTextAlignment = TextAlignment.Center
            };
            busyMessage.SetBinding(Label.TextProperty, new Binding("IsBusyMessage"));
            busyMessage.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: EnvioSondajesMineralogia));

            BusyIndicator = new RadBusyIndicator
            {
                Style = (Style)Application.Current.Resources["CustomBusyPopUpIndicatorStyle"],
                BusyContent = busyMessage
            };
            BusyIndicator.SetBinding(IsVisibleProperty, new Binding("IsBusyPopUp"));
            BusyIndicator.SetBinding(RadBusyIndicator.IsBusyProperty, new Binding("IsBusyPopUp"));

            var popupGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(26) }
                }
            };
            popupGrid.SetBinding(IsVisibleProperty, new Binding("IsBusyPopUp"));
            popupGrid.Children.Add(BusyIndicator);

            popup = new RadPopup
            {
                IsModal = true,
                OutsideBackgroundColor = Color.FromRgba(0, 0, 0, 111),
                Placement = PlacementMode.Center,
                Content = new RadBorder
                {
                    CornerRadius = new Thickness(6),
                    BackgroundColor = Color.White,
                    Opacity = 0.4,
                    Padding = new Thickness(15),
                    Content = popupGrid
                }
            };
            popup.SetBinding(PopupBase.IsOpenProperty, new Binding("IsBusyPopUp"));

            var loadingIndicator = new RadBusyIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 60,
                WidthRequest = 60,
                AnimationContentColor = Color.Blue,
                AnimationType = AnimationType.Animation5
            };
            loadingIndicator.SetBinding(RadBusyIndicator.IsBusyProperty, new Binding("IsBusy"));
            loadingIndicator.SetBinding(IsVisibleProperty, new Binding("IsBusy"));

            var fields = new StackLayout { Padding = new Thickness(20) };
            fields.Children.Add(loadingIndicator);
            fields.Children.Add(CreateLabel("TitDesde"));
            fields.Children.Add(CreateEntry("Desde", Keyboard.Numeric));
            fields.Children.Add(CreateLabel("TitHasta"));
            fields.Children.Add(CreateEntry("Hasta", Keyboard.Numeric));

            var minerales = new RadAutoCompleteView[10];
            var estilos = new RadAutoCompleteView[10];
            for (int i = 0; i < minerales.Length; i++)
            {
                int number = i + 1;
                string required = number == 1 ? " (*)" : string.Empty;
                string visibilityPath = number >= 4 ? OrigenSedeVisibilityPath : null;

                fields.Children.Add(CreateLabel("TitMineral", "{0} " + number + required, visibilityPath));
                minerales[i] = CreateAutoComplete(number == 1 ? "Minerales" : "MineralesAux", "TitSelMineral", "{0} " + number, "ddlMineral" + number, "Mineral" + number + "Text", visibilityPath);
                fields.Children.Add(minerales[i]);
                fields.Children.Add(CreateLabel("TitMineral", "% {0} " + number + required, visibilityPath));
                fields.Children.Add(CreateEntry("MineralPercent" + number, Keyboard.Numeric, visibilityPath));
                fields.Children.Add(CreateLabel("TitEstilon", "{0} " + number, visibilityPath));
                estilos[i] = CreateAutoComplete(number == 1 ? "Estilos" : "EstilosAux", "TitSelEstilo", "{0} " + number, "ddlEstilo" + number, "Estilo" + number + "Text", visibilityPath);
                fields.Children.Add(estilos[i]);
            }

            ddlMineral1 = minerales[0];
            ddlEstilo1 = estilos[0];
            ddlMineral2 = minerales[1];
            ddlEstilo2 = estilos[1];
            ddlMineral3 = minerales[2];
            ddlEstilo3 = estilos[2];
            ddlMineral4 = minerales[3];
            ddlEstilo4 = estilos[3];
            ddlMineral5 = minerales[4];
            ddlEstilo5 = estilos[4];
            ddlMineral6 = minerales[5];
            ddlEstilo6 = estilos[5];
            ddlMineral7 = minerales[6];
            ddlEstilo7 = estilos[6];
            ddlMineral8 = minerales[7];
            ddlEstilo8 = estilos[7];
            ddlMineral9 = minerales[8];
            ddlEstilo9 = estilos[8];
            ddlMineral10 = minerales[9];
            ddlEstilo10 = estilos[9];

            fields.Children.Add(CreateLabel("TitJarosita"));
            ddlJarosita = CreateAutoComplete("Jarositas", "TitSelJarosita", null, "ddlJarosita", "JarositaText");
            fields.Children.Add(ddlJarosita);

            fields.Children.Add(CreateLabel("TitHematita"));
            ddlHematita = CreateAutoComplete("Hematitas", "TitSelHematita", null, "ddlHematita", "HematitaText");
            fields.Children.Add(ddlHematita);

            fields.Children.Add(CreateLabel("TitGoethita"));
            ddlGeotita = CreateAutoComplete("Geotitas", "TitSelGoethita", null, "ddlGeotita", "GeotitaText");
            fields.Children.Add(ddlGeotita);

            fields.Children.Add(CreateLabel("TitLimonita", "% {0}"));
            fields.Children.Add(CreateEntry("LimonitaPercent", Keyboard.Numeric));

            fields.Children.Add(CreateLabel("TitVenillaPorTramo"));
            fields.Children.Add(CreateEntry("Venilla", Keyboard.Numeric));

            fields.Children.Add(CreateLabel("TitObservacion"));
            var observacion = CreateEntry("Observacion", null);
            observacion.HeightRequest = 200;
            fields.Children.Add(observacion);

            fields.Children.Add(CreateLabel("TitZonaMineralizada"));
            ddlZonaMineralizada = CreateAutoComplete("ZonasMin", "TitSelZonaMineraliazada", null, "ddlZonaMineralizada", "ZonaMineralizadaText");
            fields.Children.Add(ddlZonaMineralizada);

            var content = new StackLayout();
            content.Children.Add(new SondajeOptionsTemplate());
            content.Children.Add(fields);

            var scroll = new ScrollView { Content = content };
            scroll.SetValue(RadPopup.PopupProperty, popup);
            Content = scroll;
        }

        private static Label CreateLabel(string path, string format = null, string visibilityPath = null)
        {
            var label = new Label();
            // A null format leaves the bound text unformatted; a null visibilityPath leaves the
            // label always visible.
            label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: format));
            if (visibilityPath != null)
            {
                label.SetBinding(IsVisibleProperty, new Binding(visibilityPath));
            }
            return label;
        }

        private static Entry CreateEntry(string path, Keyboard keyboard, string visibilityPath = null)
        {
            var entry = new Entry { TextColor = Color.Gray };
            entry.SetBinding(Entry.TextProperty, new Binding(path));
            // Observacion passes null here, so it keeps the default keyboard.
            if (keyboard != null)
            {
                entry.Keyboard = keyboard;
            }
            if (visibilityPath != null)
            {
                entry.SetBinding(IsVisibleProperty, new Binding(visibilityPath));
            }
            return entry;
        }

        /// <summary>
        /// Suggestions are matched on vDescripcion. Text is bound two-way, so typed or picked text
        /// flows back to the view model.
        /// </summary>
        private RadAutoCompleteView CreateAutoComplete(string itemsSourcePath, string watermarkPath, string watermarkFormat, string automationId, string textPath, string visibilityPath = null)
        {
            var autoComplete = new RadAutoCompleteView
            {
                TextSearchPath = "vDescripcion",
                AutomationId = automationId
            };
            autoComplete.SetBinding(RadAutoCompleteView.ItemsSourceProperty, new Binding(itemsSourcePath));
            autoComplete.SetBinding(RadAutoCompleteView.WatermarkProperty, new Binding(watermarkPath, stringFormat: watermarkFormat));
            autoComplete.SetBinding(RadAutoCompleteView.TextProperty, new Binding(textPath, BindingMode.TwoWay));
            // Every autocomplete built here shares this one selection handler.
            autoComplete.SuggestionItemSelected += ddlAutoCompleteView_ItemSelected;
            if (visibilityPath != null)
            {
                autoComplete.SetBinding(IsVisibleProperty, new Binding(visibilityPath));
            }
            return autoComplete;
        }
    }
}
