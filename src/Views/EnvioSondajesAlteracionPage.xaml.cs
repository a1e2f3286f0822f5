/*
 * Builds a form page entirely in code, binds every input to a view model and turns the view
 * model's commands into toolbar and back-button behaviour. The form has numeric entries, one
 * multi-line entry and catalogue autocomplete pickers. Picking a suggestion stores the chosen
 * object on a matching Selected property of the view model and shows its vDescripcion in the
 * picker. The base page's menu calls ResultonNewAndEditModeMenu, which prompts the user and runs
 * save or delete. The view model raises onOptionsMenu to rebuild the toolbar. The back button
 * either saves or navigates to one of two list pages, chosen by the current record's PreviusPage.
 */
using System;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Sondajes;
using DrameVia.Views.Templates;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesAlteracionPage : CommonToolbarPage
    {
        /// <summary>
        /// Points at this page and is set in InitializeComponent. It serves as the binding source
        /// that hands the page's BindingContext to the busy message label.
        /// </summary>
        private EnvioSondajesAlteracionPage EnvioSondajesAlteracion;
        /// <summary>
        /// Modal, centred popup that is open while IsBusyPopUp is true. It is attached to the
        /// scroll view through the RadPopup.Popup attached property.
        /// </summary>
        private RadPopup popup;
        private RadBusyIndicator BusyIndicator;
        /// <summary>
        /// Each picker is kept in a field so the selection handler can write its Text directly
        /// after a suggestion is chosen.
        /// </summary>
        private RadAutoCompleteView ddlAlteracion1;
        private RadAutoCompleteView ddlIntensidad1;
        private RadAutoCompleteView ddlEstilo1;
        private RadAutoCompleteView ddlMineral1;
        private RadAutoCompleteView ddlAlteracion2;
        private RadAutoCompleteView ddlIntensidad2;
        private RadAutoCompleteView ddlEstilo2;
        private RadAutoCompleteView ddlMineral2;
        private RadAutoCompleteView ddlAlteracion3;
        private RadAutoCompleteView ddlIntensidad3;
        private RadAutoCompleteView ddlEstilo3;
        private RadAutoCompleteView ddlMineral3;
        private RadAutoCompleteView ddlMagnetico;
        private RadAutoCompleteView ddlDensidad;
        private RadAutoCompleteView ddlMeteorizacion;
        private RadAutoCompleteView ddlAlteracionInterpretada;
        /// <summary>
        /// Assigned only by the three-argument constructor. The menu and back-button handlers call
        /// it directly rather than going through BindingContext.
        /// </summary>
        EnvioSondajesAlteracionViewModel EnvioSondajesAlteracionViewModel;

        /// <summary>
        /// Builds the layout only. It creates no view model, subscribes to no menu events and
        /// leaves BindingContext to the caller.
        /// </summary>
        public EnvioSondajesAlteracionPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The steps run in order: hide the back button, build the controls, hook both menu events,
        /// and load the three current entities into the view model. BindingContext is set last, so
        /// the bindings first resolve against a view model that already holds those entities.
        /// </summary>
        public EnvioSondajesAlteracionPage(SondajeEnt sondaje, LogueoAlteracionEnt logueoAlteracion, EnviarSondajesEnt envioSondaje)
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();
            onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
            EnvioSondajesAlteracionViewModel = new EnvioSondajesAlteracionViewModel(this);
            EnvioSondajesAlteracionViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
            EnvioSondajesAlteracionViewModel.CurrentSondaje = sondaje;
            EnvioSondajesAlteracionViewModel.CurrentLogueoAlteracion = logueoAlteracion;
            EnvioSondajesAlteracionViewModel.CurrentEnvioSondaje = envioSondaje;
            BindingContext = EnvioSondajesAlteracionViewModel;
        }

        /// <summary>
        /// Tree: a ScrollView carries the busy popup and holds a stack of SondajeOptionsTemplate
        /// followed by the form. The form lists from/to, three rows of alteration, intensity, style
        /// and mineral, then magnetic, susceptibility, fracture density, weathering, vein
        /// percentage, observation and interpreted alteration. Every binding path names a view
        /// model property. The busy label binds its BindingContext explicitly to the page, so
        /// IsBusyMessage resolves against the page's view model wherever the indicator places it.
        /// </summary>
        private void InitializeComponent()
        {
            EnvioSondajesAlteracion = this;
            this.SetBinding(TitleProperty, "Title");

            var mensaje = new Label { TextColor = Color.Blue, HorizontalTextAlignment = TextAlignment.Center };
            mensaje.SetBinding(Label.TextProperty, "IsBusyMessage");
            mensaje.SetBinding(BindingContextProperty, new Binding("BindingContext", source: EnvioSondajesAlteracion));

            BusyIndicator = new RadBusyIndicator();
            BusyIndicator.SetBinding(IsVisibleProperty, "IsBusyPopUp");
            BusyIndicator.SetBinding(RadBusyIndicator.IsBusyProperty, "IsBusyPopUp");
            BusyIndicator.SetDynamicResource(StyleProperty, "CustomBusyPopUpIndicatorStyle");
            BusyIndicator.BusyContent = mensaje;

            var contenedorPopup = new Grid();
            contenedorPopup.SetBinding(IsVisibleProperty, "IsBusyPopUp");
            contenedorPopup.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contenedorPopup.RowDefinitions.Add(new RowDefinition { Height = new GridLength(26) });
            contenedorPopup.Children.Add(BusyIndicator);

            var borde = new RadBorder
            {
                CornerRadius = new Thickness(6),
                BackgroundColor = Color.White,
                Opacity = 0.4,
                Padding = new Thickness(15),
                Content = contenedorPopup
            };

            popup = new RadPopup
            {
                IsModal = true,
                OutsideBackgroundColor = new Color(0, 0, 0, 0.43529412150382996),
                Placement = PlacementMode.Center
            };
            popup.SetBinding(RadPopup.IsOpenProperty, "IsBusyPopUp");
            popup.Content = borde;

            var scroll = new ScrollView();
            scroll.SetValue(RadPopup.PopupProperty, popup);

            var formulario = new StackLayout { Padding = new Thickness(20) };

            var indicadorCarga = new RadBusyIndicator
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 60,
                WidthRequest = 60,
                AnimationContentColor = Color.Blue,
                AnimationType = AnimationType.Animation5
            };
            indicadorCarga.SetBinding(RadBusyIndicator.IsBusyProperty, "IsBusy");
            indicadorCarga.SetBinding(IsVisibleProperty, "IsBusy");
            formulario.Children.Add(indicadorCarga);

            formulario.Children.Add(CrearEtiqueta("TitDesde"));
            formulario.Children.Add(CrearEntrada("Desde"));
            formulario.Children.Add(CrearEtiqueta("TitHasta"));
            formulario.Children.Add(CrearEntrada("Hasta"));

            formulario.Children.Add(CrearEtiqueta("TitAlteracion", "{0} 1 (*)"));
            ddlAlteracion1 = CrearAutoComplete("ddlAlteracion1", "Alteraciones", "TitSelAlteracion", "{0} 1", "Alteracion1Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlAlteracion1);
            formulario.Children.Add(CrearEtiqueta("TitIntensidad", "{0} 1"));
            ddlIntensidad1 = CrearAutoComplete("ddlIntensidad1", "Intensidades", "TitSelIntensidad", "{0} 1", "Intensidad1Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlIntensidad1);
            formulario.Children.Add(CrearEtiqueta("TitEstilon", "{0} 1"));
            ddlEstilo1 = CrearAutoComplete("ddlEstilo1", "Estilos", "TitSelEstilo", "{0} 1", "Estilo1Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlEstilo1);
            formulario.Children.Add(CrearEtiqueta("TitMineral", "{0} 1"));
            ddlMineral1 = CrearAutoComplete("ddlMineral1", "Minerales", "TitSelMineral", "{0} 1", "Mineral1Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlMineral1);

            formulario.Children.Add(CrearEtiqueta("TitAlteracion", "{0} 2"));
            ddlAlteracion2 = CrearAutoComplete("ddlAlteracion2", "AlteracionesAux", "TitSelAlteracion", "{0} 2", "Alteracion2Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlAlteracion2);
            formulario.Children.Add(CrearEtiqueta("TitIntensidad", "{0} 2"));
            ddlIntensidad2 = CrearAutoComplete("ddlIntensidad2", "IntensidadesAux", "TitSelIntensidad", "{0} 2", "Intensidad2Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlIntensidad2);
            formulario.Children.Add(CrearEtiqueta("TitEstilon", "{0} 2"));
            ddlEstilo2 = CrearAutoComplete("ddlEstilo2", "EstilosAux", "TitSelEstilo", "{0} 2", "Estilo2Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlEstilo2);
            formulario.Children.Add(CrearEtiqueta("TitMineral", "{0} 2"));
            ddlMineral2 = CrearAutoComplete("ddlMineral2", "MineralesAux", "TitSelMineral", "{0} 2", "Mineral2Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlMineral2);

            formulario.Children.Add(CrearEtiqueta("TitAlteracion", "{0} 3"));
            ddlAlteracion3 = CrearAutoComplete("ddlAlteracion3", "AlteracionesAux", "TitSelAlteracion", "{0} 3", "Alteracion3Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlAlteracion3);
            formulario.Children.Add(CrearEtiqueta("TitIntensidad", "{0} 3"));
            ddlIntensidad3 = CrearAutoComplete("ddlIntensidad3", "IntensidadesAux", "TitSelIntensidad", "{0} 3", "Intensidad3Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlIntensidad3);
            formulario.Children.Add(CrearEtiqueta("TitEstilon", "{0} 3"));
            ddlEstilo3 = CrearAutoComplete("ddlEstilo3", "EstilosAux", "TitSelEstilo", "{0} 3", "Estilo3Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlEstilo3);
            formulario.Children.Add(CrearEtiqueta("TitMineral", "{0} 3"));
            ddlMineral3 = CrearAutoComplete("ddlMineral3", "MineralesAux", "TitSelMineral", "{0} 3", "Mineral3Text",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlMineral3);

            formulario.Children.Add(CrearEtiqueta("TitMagnetico"));
            ddlMagnetico = CrearAutoComplete("ddlMagnetico", "Magneticos", "TitSelMagnetico", null, "MagneticoText",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlMagnetico);

            formulario.Children.Add(CrearEtiqueta("TitSusceptibilidadMagnetica"));
            formulario.Children.Add(CrearEntrada("Susceptibi"));

            formulario.Children.Add(CrearEtiqueta("TitDensidadFracturacion"));
            ddlDensidad = CrearAutoComplete("ddlDensidad", "DensidadesF", "TitSelDensidadFracturacion", null, "DensidadText",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlDensidad);

            formulario.Children.Add(CrearEtiqueta("TitMeteorizacion"));
            ddlMeteorizacion = CrearAutoComplete("ddlMeteorizacion", "Meteorizaciones", "TitSelMeteorizacion", null, "MeteorizacionText",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlMeteorizacion);

            formulario.Children.Add(CrearEtiqueta("TitVenilla", "% {0}"));
            formulario.Children.Add(CrearEntrada("PorcentajeVenilla"));

            formulario.Children.Add(CrearEtiqueta("TitObservacion"));
            var observacion = new Entry { HeightRequest = 200, TextColor = Color.Gray };
            observacion.SetBinding(Entry.TextProperty, "Observacion");
            formulario.Children.Add(observacion);

            formulario.Children.Add(CrearEtiqueta("TitAlteracionInterpretada"));
            ddlAlteracionInterpretada = CrearAutoComplete("ddlAlteracionInterpretada", "AlteracionesInterpretadas", "TitSelAlteracionInterpretada", null, "AlteracionInterpretadaText",
                CrearPlantillaSugerencia);
            formulario.Children.Add(ddlAlteracionInterpretada);

            var contenido = new StackLayout();
            contenido.Children.Add(new SondajeOptionsTemplate());
            contenido.Children.Add(formulario);

            scroll.Content = contenido;
            Content = scroll;
        }

        /// <summary>
        /// Binds the label text to a view model path, with an optional format. For example, path
        /// TitAlteracion with "{0} 1 (*)" and bound text "Alteración" displays "Alteración 1 (*)".
        /// </summary>
        private Label CrearEtiqueta(string ruta, string formato = null)
        {
            var etiqueta = new Label();
            etiqueta.SetBinding(Label.TextProperty, new Binding(ruta, stringFormat: formato));
            return etiqueta;
        }

        /// <summary>
        /// Entry.Text binds two-way by default in Xamarin.Forms, so typed values flow back to the
        /// view model. The numeric keyboard only shapes input and does not validate it.
        /// </summary>
        private Entry CrearEntrada(string ruta)
        {
            var entrada = new Entry { TextColor = Color.Gray };
            entrada.SetBinding(Entry.TextProperty, ruta);
            entrada.Keyboard = Keyboard.Numeric;
            return entrada;
        }

        /// <summary>
        /// The automationId doubles as the key in ddlAutoCompleteView_ItemSelected, so it must
        /// match one of that switch's cases. Items in origen must expose vDescripcion, which is
        /// used both for text search and for the suggestion row. A null formatoMarca shows the
        /// watermark text unchanged.
        /// </summary>
        private RadAutoCompleteView CrearAutoComplete(string automationId, string origen, string marca, string formatoMarca, string texto, Func<object> plantilla)
        {
            var autoComplete = new RadAutoCompleteView();
            autoComplete.SetBinding(RadAutoCompleteView.ItemsSourceProperty, origen);
            autoComplete.TextSearchPath = "vDescripcion";
            autoComplete.SetBinding(RadAutoCompleteView.WatermarkProperty, new Binding(marca, stringFormat: formatoMarca));
            autoComplete.AutomationId = automationId;
            autoComplete.SetBinding(RadAutoCompleteView.TextProperty, new Binding(texto, BindingMode.TwoWay));
            autoComplete.SuggestionItemSelected += ddlAutoCompleteView_ItemSelected;
            // Opening suggestions on focus lets the user pick from the list without typing first.
            autoComplete.Focused += ddlAutoCompleteView_Focused;
            // A new template instance is built per suggestion row by calling the given factory.
            autoComplete.SuggestionItemTemplate = new DataTemplate(plantilla);
            return autoComplete;
        }

        /// <summary>
        /// One suggestion row, shared by every catalogue picker on this page: the item's
        /// vDescripcion in black, size 14, with a 5-unit margin.
        /// </summary>
        private object CrearPlantillaSugerencia()
        {
            var fila = new Grid();
            fila.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var descripcion = new Label { Margin = new Thickness(5), FontSize = 14, TextColor = Color.Black };
            descripcion.SetBinding(Label.TextProperty, "vDescripcion");
            fila.Children.Add(descripcion);
            // Returning a ViewCell gives the DataTemplate a cell-shaped root.
            return new ViewCell { View = fila };
        }

        private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            ((RadAutoCompleteView)sender).ShowSuggestions();
        }

        /// <summary>
        /// Dispatches on the sender's AutomationId. A picker whose id matches no case is ignored.
        /// </summary>
        private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            // BindingContext is cast to EnvioSondajesAlteracionViewModel in every case, so the page
            // only works with that view model type bound.
            RadAutoCompleteView view = ((RadAutoCompleteView)sender);
            switch (view.AutomationId)
            {
                case "ddlAlteracion1":
                    AlteracionEnt alteracion;
                    // The cast assumes the control's ItemsSource holds AlteracionEnt; a different
                    // item type in that collection throws InvalidCastException.
                    alteracion = (AlteracionEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedAlteracion1 = alteracion;
                    // Text is bound two-way to Alteracion1Text, so this assignment also pushes the
                    // description back into the view model alongside SelectedAlteracion1.
                    ddlAlteracion1.Text = alteracion.vDescripcion;
                    break;
                case "ddlIntensidad1":
                    AlteracionIntensidadEnt intensidad;
                    intensidad = (AlteracionIntensidadEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedIntensidad1 = intensidad;
                    ddlIntensidad1.Text = intensidad.vDescripcion;
                    break;
                case "ddlEstilo1":
                    AlteracionEstiloEnt estilo;
                    estilo = (AlteracionEstiloEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedEstilo1 = estilo;
                    ddlEstilo1.Text = estilo.vDescripcion;
                    break;
                case "ddlMineral1":
                    MineralEnt mineral;
                    mineral = (MineralEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedMineral1 = mineral;
                    ddlMineral1.Text = mineral.vDescripcion;
                    break;
                // Rows 2 and 3 reuse the typed locals declared in row 1's cases. Their pickers
                // draw from the Aux collections rather than the row 1 lists.
                case "ddlAlteracion2":
                    alteracion = (AlteracionEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedAlteracion2 = alteracion;
                    ddlAlteracion2.Text = alteracion.vDescripcion;
                    break;
                case "ddlIntensidad2":
                    intensidad = (AlteracionIntensidadEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedIntensidad2 = intensidad;
                    ddlIntensidad2.Text = intensidad.vDescripcion;
                    break;
                case "ddlEstilo2":
                    estilo = (AlteracionEstiloEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedEstilo2 = estilo;
                    ddlEstilo2.Text = estilo.vDescripcion;
                    break;
                case "ddlMineral2":
                    mineral = (MineralEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedMineral2 = mineral;
                    ddlMineral2.Text = mineral.vDescripcion;
                    break;
                case "ddlAlteracion3":
                    alteracion = (AlteracionEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedAlteracion3 = alteracion;
                    ddlAlteracion3.Text = alteracion.vDescripcion;
                    break;
                case "ddlIntensidad3":
                    intensidad = (AlteracionIntensidadEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedIntensidad3 = intensidad;
                    ddlIntensidad3.Text = intensidad.vDescripcion;
                    break;
                case "ddlEstilo3":
                    estilo = (AlteracionEstiloEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedEstilo3 = estilo;
                    ddlEstilo3.Text = estilo.vDescripcion;
                    break;
                case "ddlMineral3":
                    mineral = (MineralEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedMineral3 = mineral;
                    ddlMineral3.Text = mineral.vDescripcion;
                    break;
                // The magnetic, fracture density and weathering pickers all carry
                // SistemaPrefijoEnt items and differ only in the target property.
                case "ddlMagnetico":
                    SistemaPrefijoEnt magponsondeo;
                    magponsondeo = (SistemaPrefijoEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedMagnetico = magponsondeo;
                    ddlMagnetico.Text = magponsondeo.vDescripcion;
                    break;
                case "ddlDensidad":
                    SistemaPrefijoEnt densidadesMG;
                    densidadesMG = (SistemaPrefijoEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedDensidadFractu = densidadesMG;
                    ddlDensidad.Text = densidadesMG.vDescripcion;
                    break;
                case "ddlMeteorizacion":
                    SistemaPrefijoEnt meteorizaciones;
                    meteorizaciones = (SistemaPrefijoEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedMeteorizacion = meteorizaciones;
                    ddlMeteorizacion.Text = meteorizaciones.vDescripcion;
                    break;
                case "ddlAlteracionInterpretada":
                    // The interpreted alteration list holds AlteracionInterpretadaEnt, not
                    // AlteracionEnt.
                    var interpretada = (AlteracionInterpretadaEnt)e.DataItem;
                    ((EnvioSondajesAlteracionViewModel)this.BindingContext).SelectedInterpretada = interpretada;
                    ddlAlteracionInterpretada.Text = interpretada.vDescripcion;
                    break;
            }
        }

        /// <summary>
        /// Option 1 is back, 2 is delete and 3 is save. On back, navigation after "yes" happens
        /// only when saving succeeds. Answering "no" leaves without saving.
        /// </summary>
        private async void ResultonNewAndEditModeMenu(int opcion)
        {
            if (opcion == 1) // regresar
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    // If the save reports failure, the user stays on this page. On success a new
                    // list page is pushed rather than this page popped.
                    if (await EnvioSondajesAlteracionViewModel.SaveCommandExecute())
                    {
                        await Navigation.PushAsync(new ListSearchSondajePage());
                    }
                }
                else
                {
                    await Navigation.PushAsync(new ListSearchSondajePage());
                }
            }
            else if (opcion == 2) // eliminar
            {
                // Delete runs without navigating away; any follow-up is left to the view model.
                await EnvioSondajesAlteracionViewModel.DeleteCommandExecute();
            }
            else if (opcion == 3) // guardar
            {
                // Unlike option 1, this saves without prompting and without leaving the page.
                await EnvioSondajesAlteracionViewModel.SaveCommandExecute();
            }
        }

        /// <summary>
        /// A value of 1 builds the new-mode toolbar; any other value builds the edit-mode one. The
        /// toolbar is cleared first so items do not pile up across calls. The secondary menu is
        /// appended in both cases.
        /// </summary>
        void ViewModel_onOptionsMenu(int value)
        {
            ClearToolBar();
            if (value == 1)
            {
                NewModeMenu();
            }
            else
            {
                EditModeMenu();
            }
            SecondaryMenu();
        }

        protected override void OnAppearing()
        {
            // The pattern cast skips the forwarding when the parameterless constructor was used
            // and no such view model is bound.
            var viewModel = BindingContext as EnvioSondajesAlteracionViewModel;
            if (viewModel != null)
                viewModel.OnAppearing();
        }

        /// <summary>
        /// The override cannot await, so the dialog is posted to the main thread. Returning true at
        /// once suppresses the default back navigation whatever the user answers.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
                {
                    // Answering "yes" saves but does not navigate from here, unlike the toolbar's
                    // back option.
                    await EnvioSondajesAlteracionViewModel.SaveCommandExecute();
                }
                else
                {
                    // Sets iIdEscala on the shared current record to a fixed value before either
                    // list page receives it.
                    EnvioSondajesAlteracionViewModel.CurrentSondaje.iIdEscala = 2710L;
                    // PreviusPage selects the destination. Any value other than
                    // ListEnvioSondajesAlteracionPage goes to the digital list page.
                    if (EnvioSondajesAlteracionViewModel.CurrentSondaje.PreviusPage == nameof(ListEnvioSondajesAlteracionPage))
                        await Navigation.PushAsync(new ListEnvioSondajesAlteracionPage(EnvioSondajesAlteracionViewModel.CurrentSondaje));
                    else
                    {
                        // A scale of zero or less is replaced before navigating. For example, 0 or
                        // -5 becomes 200, while 150 passes through unchanged.
                        if (EnvioSondajesAlteracionViewModel.CurrentSondaje.EscalaText <= 0)
                            EnvioSondajesAlteracionViewModel.CurrentSondaje.EscalaText = 200;
                        await Navigation.PushAsync(new ListEnvioSondajesAlteracionDigitalPage(EnvioSondajesAlteracionViewModel.CurrentSondaje, EnvioSondajesAlteracionViewModel.CurrentEnvioSondaje, EnvioSondajesAlteracionViewModel.CurrentSondaje.EscalaText));
                    }
                }
            });
            // True tells the platform the back press is handled, so the page never closes on its
            // own here.
            return true;
        }
    }
}
