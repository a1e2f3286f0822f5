/*
 * Builds the page in code, with lookup pickers and numeric fields bound in general, rock, sediment
 * and soil sections, plus a modal busy popup.
 */
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DrameVia.Controls;
using DrameVia.Views.Templates;
using Telerik.XamarinForms.Primitives;

namespace DrameVia.Views
{
    public partial class EnvioTarjetasCollarPage : CommonToolbarPage
    {
        public EnvioTarjetasCollarPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each picker shares one selection handler, and non-general sections show or hide through
        /// their visibility bindings.
        /// </summary>
        private void InitializeComponent()
        {
            Label CreateLabel(string path, string format = null)
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, path, stringFormat: format);
                return label;
            }

            Label CreateSectionTitle(string path)
            {
                var label = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 20
                };
                label.SetBinding(Label.TextProperty, path);
                return label;
            }

            Entry CreateEntry(string path)
            {
                var entry = new Entry { TextColor = Color.Gray, Keyboard = Keyboard.Numeric };
                entry.SetBinding(Entry.TextProperty, path);
                return entry;
            }

            Editor CreateEditor(string path)
            {
                var editor = new Editor { HeightRequest = 100, TextColor = Color.Gray };
                editor.SetBinding(Editor.TextProperty, path);
                return editor;
            }

            RadAutoCompleteView CreateAutoComplete(string itemsPath, string watermarkPath, string automationId, string textPath, string watermarkFormat = null)
            {
                var view = new RadAutoCompleteView
                {
                    TextSearchPath = "vDescripcion",
                    AutomationId = automationId
                };
                view.SetBinding(RadAutoCompleteView.ItemsSourceProperty, itemsPath);
                view.SetBinding(RadAutoCompleteView.WatermarkProperty, watermarkPath, stringFormat: watermarkFormat);
                view.SetBinding(RadAutoCompleteView.TextProperty, textPath, BindingMode.TwoWay);
                view.SuggestionItemSelected += ddlAutoCompleteView_ItemSelected;
                return view;
            }

            StackLayout CreateSection(string visiblePath)
            {
                var section = new StackLayout { Padding = new Thickness(20) };
                if (visiblePath != null)
                    section.SetBinding(VisualElement.IsVisibleProperty, visiblePath);
                return section;
            }

            EnvioTarjetasCollar = this;
            this.SetBinding(Page.TitleProperty, "Title");

            // Busy popup
            var busyLabel = new Label
            {
                TextColor = Color.Blue,
                HorizontalTextAlignment = TextAlignment.Center
            };
            busyLabel.SetBinding(Label.TextProperty, "IsBusyMessage");
            busyLabel.SetBinding(BindableObject.BindingContextProperty, new Binding("BindingContext", source: this));

            BusyIndicator = new RadBusyIndicator();
            BusyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusyPopUp");
            BusyIndicator.SetBinding(RadBusyIndicator.IsBusyProperty, "IsBusyPopUp");
            BusyIndicator.Style = (Style)Application.Current.Resources["CustomBusyPopUpIndicatorStyle"];
            BusyIndicator.BusyContent = busyLabel;

            var popupGrid = new Grid();
            popupGrid.SetBinding(VisualElement.IsVisibleProperty, "IsBusyPopUp");
            popupGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            popupGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(26) });
            popupGrid.Children.Add(BusyIndicator);

            var popupBorder = new RadBorder
            {
                CornerRadius = new Thickness(6),
                BackgroundColor = Color.White,
                Opacity = 0.4,
                Padding = new Thickness(15),
                Content = popupGrid
            };

            popup = new RadPopup
            {
                IsModal = true,
                OutsideBackgroundColor = Color.FromHex("#6F000000"),
                Placement = PlacementMode.Center
            };
            popup.SetBinding(RadPopup.IsOpenProperty, "IsBusyPopUp");
            popup.Content = popupBorder;

            // General data
            var general = CreateSection(null);

            var loadingIndicator = new RadBusyIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 60,
                WidthRequest = 60,
                AnimationContentColor = Color.Blue,
                AnimationType = AnimationType.Animation5
            };
            loadingIndicator.SetBinding(RadBusyIndicator.IsBusyProperty, "IsBusy");
            loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            general.Children.Add(loadingIndicator);

            general.Children.Add(CreateLabel("TitMina_Proyecto"));
            ddlProyecto = CreateAutoComplete("Proyectos", "TitSeleccionarMinaProy", "ddlProyecto", "ProyectoText");
            general.Children.Add(ddlProyecto);

            general.Children.Add(CreateLabel("TitVetaArea"));
            ddlVeta = CreateAutoComplete("Vetas", "TitSelVetaArea", "ddlVeta", "VetaText");
            general.Children.Add(ddlVeta);

            general.Children.Add(CreateLabel("TitTipoDeTarjeta"));
            ddlTipoTarjeta = CreateAutoComplete("TiposTarjeta", "TitSelTipoDeTarjeta", "ddlTipoTarjeta", "TipoTarjetaText");
            general.Children.Add(ddlTipoTarjeta);

            var sampleGrid = new Grid();
            sampleGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(18) });
            sampleGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            sampleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            sampleGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });

            var sampleLabel = CreateLabel("TitNroMuestra");
            sampleLabel.VerticalTextAlignment = TextAlignment.Center;
            sampleGrid.Children.Add(sampleLabel, 0, 0);

            entryBardCode = new Entry { TextColor = Color.Gray, Keyboard = Keyboard.Numeric };
            entryBardCode.SetBinding(Entry.TextProperty, "Muestra");
            sampleGrid.Children.Add(entryBardCode, 0, 1);

            var readerLabel = CreateLabel("TitLector");
            readerLabel.VerticalTextAlignment = TextAlignment.Center;
            sampleGrid.Children.Add(readerLabel, 1, 0);

            ToggledBarCode = new Switch { IsToggled = true, HorizontalOptions = LayoutOptions.Start };
            sampleGrid.Children.Add(ToggledBarCode, 1, 1);

            var sampleSection = new StackLayout();
            sampleSection.SetBinding(VisualElement.IsVisibleProperty, "IsVisibleByDate");
            sampleSection.Children.Add(sampleGrid);
            general.Children.Add(sampleSection);

            general.Children.Add(CreateLabel("TitOrigen"));
            ddlOrigen = CreateAutoComplete("Origenes", "TitSeleccionarOrigen", "ddlOrigen", "OrigenText");
            ddlOrigen.VerticalOptions = LayoutOptions.Center;
            ddlOrigen.SuggestionViewHeight = 140;
            general.Children.Add(ddlOrigen);

            general.Children.Add(CreateLabel("TitDatum"));
            ddlDatum = CreateAutoComplete("Datums", "TitSeleccionarDatum", "ddlDatum", "DatumText");
            general.Children.Add(ddlDatum);

            general.Children.Add(CreateLabel("TitTipoMuestreo"));
            ddlMuestreo = CreateAutoComplete("Muestreos", "TitSelTipoMuestreo", "ddlMuestreo", "MuestreoText");
            general.Children.Add(ddlMuestreo);

            general.Children.Add(CreateLabel("TitMaterialMuestreo"));
            ddlMaterial = CreateAutoComplete("Materiales", "TitSelMaterialMuestreo", "ddlMaterial", "MaterialText");
            general.Children.Add(ddlMaterial);

            general.Children.Add(CreateLabel("TitMetodoMuestreo"));
            ddlMetodo = CreateAutoComplete("Metodos", "TitSelMetodoMuestreo", "ddlMetodo", "MetodoText");
            general.Children.Add(ddlMetodo);

            var gpsLabel = new Label
            {
                VerticalOptions = LayoutOptions.Center,
                FontAttributes = FontAttributes.Bold,
                FontSize = 16
            };
            gpsLabel.SetBinding(Label.TextProperty, "TextGps");
            general.Children.Add(gpsLabel);

            general.Children.Add(CreateLabel("TitEste"));
            general.Children.Add(CreateEntry("Este"));
            general.Children.Add(CreateLabel("TitNorte"));
            general.Children.Add(CreateEntry("Norte"));
            general.Children.Add(CreateLabel("TitCota"));
            general.Children.Add(CreateEntry("Cota"));
            general.Children.Add(CreateLabel("TitObservaciones"));
            general.Children.Add(CreateEditor("Observacion"));

            // Rock
            var rock = CreateSection("IsVisibleRoca");
            rock.Children.Add(CreateLabel("TitAnchoRoca"));
            rock.Children.Add(CreateEntry("AnchoRoca"));
            rock.Children.Add(CreateLabel("TitLargoRoca"));
            rock.Children.Add(CreateEntry("LargoRoca"));

            // Sediment
            var sediment = CreateSection("IsVisibleSedimento");
            sediment.Children.Add(CreateSectionTitle("TitSedimento"));
            sediment.Children.Add(CreateLabel("TitProfundidad", "{0} (m)"));
            sediment.Children.Add(CreateEntry("ProfundidadSedimento"));
            sediment.Children.Add(CreateLabel("TitAnchoAgua"));
            sediment.Children.Add(CreateEntry("AnchoAgua"));
            sediment.Children.Add(CreateLabel("TitLongitudMuestreo"));
            sediment.Children.Add(CreateEntry("Longitud"));
            sediment.Children.Add(CreateLabel("TitPh"));
            sediment.Children.Add(CreateEntry("PhSedimento"));

            sediment.Children.Add(CreateLabel("TitFlujo"));
            ddlFlujo = CreateAutoComplete("Flujos", "TitSelFlujo", "ddlFlujo", "FlujoText");
            sediment.Children.Add(ddlFlujo);

            sediment.Children.Add(CreateLabel("TitAzimuthFlujo"));
            sediment.Children.Add(CreateEntry("AzimutFlujo"));
            sediment.Children.Add(CreateLabel("TitInclinacionPendiente"));
            sediment.Children.Add(CreateEntry("IncPendiente"));
            sediment.Children.Add(CreateLabel("TitPuntosAu"));
            sediment.Children.Add(CreateEntry("PuntosAu"));

            sediment.Children.Add(CreateLabel("TitFeO3"));
            ddlFe03 = CreateAutoComplete("Fe03", "TitSelFeO3", "ddlFe03", "Fe03Text");
            sediment.Children.Add(ddlFe03);

            sediment.Children.Add(CreateLabel("TitMnO3"));
            ddlMn03 = CreateAutoComplete("Mn03", "TitSelMnO3", "ddlMn03", "Mn03Text");
            sediment.Children.Add(ddlMn03);

            sediment.Children.Add(CreateLabel("TitAlO3"));
            ddlAl03 = CreateAutoComplete("Al03", "TitSelAlO3", "ddlAl03", "Al03Text");
            sediment.Children.Add(ddlAl03);

            sediment.Children.Add(CreateLabel("TitPresenciaMaterialOrg"));
            ddlPresencia = CreateAutoComplete("Presencias", "TitSelPresenciaMaterialOrg", "ddlPresencia", "PresenciaText");
            sediment.Children.Add(ddlPresencia);

            sediment.Children.Add(CreateLabel("TitTipoSuperficie"));
            ddlTipoSuperficie = CreateAutoComplete("TiposSuperficie", "TitSelTipoSuperficie", "ddlTipoSuperficie", "TipoSuperficieText");
            sediment.Children.Add(ddlTipoSuperficie);

            sediment.Children.Add(CreateLabel("TitTamizCampo"));
            ddlTamizCampo = CreateAutoComplete("TamizCampos", "TitSelTamizCampo", "ddlTamizCampo", "TamizCampoText");
            sediment.Children.Add(ddlTamizCampo);

            // Soil
            var soil = CreateSection("IsVisibleSuelo");
            soil.Children.Add(CreateSectionTitle("TitSuelo"));
            soil.Children.Add(CreateLabel("TitProfundidad"));
            soil.Children.Add(CreateEntry("ProfundidadSuelo"));
            soil.Children.Add(CreateLabel("TitDimMuestraAncho"));
            soil.Children.Add(CreateEntry("DMuestraAncho"));
            soil.Children.Add(CreateLabel("TitDimMuestraLargo"));
            soil.Children.Add(CreateEntry("DMuestraLargo"));

            soil.Children.Add(CreateLabel("TitHumedoSeco"));
            ddlHSeco = CreateAutoComplete("HSecos", "TitSelHumedoSeco", "ddlHSeco", "HSecoText");
            soil.Children.Add(ddlHSeco);

            soil.Children.Add(CreateLabel("TitPh"));
            soil.Children.Add(CreateEntry("Ph"));

            soil.Children.Add(CreateLabel("TitTipoSuperficie"));
            ddlTiposSuperficieSuelo = CreateAutoComplete("TiposSuperficie", "TitSelTipoSuperficie", "ddlTiposSuperficieSuelo", "TipoSuperficieSueloText");
            soil.Children.Add(ddlTiposSuperficieSuelo);

            soil.Children.Add(CreateLabel("TitTamizCampo"));
            ddlTamizCampoSuelo = CreateAutoComplete("TamizCampos", "TitSelTamizCampo", "ddlTamizCampoSuelo", "TamizCampoSueloText");
            soil.Children.Add(ddlTamizCampoSuelo);

            soil.Children.Add(CreateLabel("TitGrava"));
            soil.Children.Add(CreateEntry("PrcGrava"));
            soil.Children.Add(CreateLabel("TitArena"));
            soil.Children.Add(CreateEntry("PrcArena"));
            soil.Children.Add(CreateLabel("TitArenaFina"));
            soil.Children.Add(CreateEntry("PrcArenaFina"));
            soil.Children.Add(CreateLabel("TitArcilla"));
            soil.Children.Add(CreateEntry("PrcArcilla"));
            soil.Children.Add(CreateLabel("TitOrganico"));
            soil.Children.Add(CreateEntry("PrcOrganico"));

            soil.Children.Add(CreateLabel("TitHorizonte"));
            ddlHorizonte = CreateAutoComplete("Horizontes", "TitSelHorizonte", "ddlHorizonte", "HorizonteText");
            soil.Children.Add(ddlHorizonte);

            soil.Children.Add(CreateLabel("TitHorizonteDescriptor", "{0} 1 (*)"));
            ddlDescriptor1 = CreateAutoComplete("Descriptores", "TitSelHorizonteDescriptor", "ddlDescriptor1", "Descriptor1Text", "{0} 1");
            soil.Children.Add(ddlDescriptor1);

            soil.Children.Add(CreateLabel("TitHorizonteDescriptor", "{0} 2 (*)"));
            ddlDescriptor2 = CreateAutoComplete("Descriptores", "TitSelHorizonteDescriptor", "ddlDescriptor2", "Descriptor2Text", "{0} 2");
            soil.Children.Add(ddlDescriptor2);

            soil.Children.Add(CreateLabel("TitHorizonteDescriptor", "{0} 3 (*)"));
            ddlDescriptor3 = CreateAutoComplete("Descriptores", "TitSelHorizonteDescriptor", "ddlDescriptor3", "Descriptor3Text", "{0} 3");
            soil.Children.Add(ddlDescriptor3);

            soil.Children.Add(CreateLabel("TitObservacion"));
            soil.Children.Add(CreateEditor("ObservacionSuelo"));

            var mainStack = new StackLayout();
            mainStack.Children.Add(new TarjetasOptionsTemplate());
            mainStack.Children.Add(general);
            mainStack.Children.Add(rock);
            mainStack.Children.Add(sediment);
            mainStack.Children.Add(soil);

            var scroll = new ScrollView { Content = mainStack };
            scroll.SetValue(RadPopup.PopupProperty, popup);

            Content = scroll;
        }
    }
}
