/*
 * Builds, all inside the constructor, a scrollable depth log of a drill hole's photo intervals
 * next to its alteration entries. Above the log sit an options row, a type picker, a scale entry
 * with an apply button, and a zoom slider from 1 to 2000. A four-column grid shows photo depths,
 * rotated photos, alteration depths, and a table of alteration name and observation. Each interval
 * and each gap between intervals becomes a row whose height frHeight derives from its length and
 * pixelToCM. Double-tapping an alteration label opens its edit page. The apply button and the
 * slider write EscalaText on the view model and call GenerarEscalaCommandExecute.
 */
using DrameVia.Common;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels.Sondajes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Color = Xamarin.Forms.Color;
using Aspect = Xamarin.Forms.Aspect;
using Android.Graphics;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajesAlteracionDigitalPage : CommonToolbarPage
    {
        /// <summary>
        /// Zoom slider with range 1 to 2000, created in the constructor; its StopedDraging event is
        /// what copies the chosen value into EscalaText and triggers regeneration.
        /// </summary>
        private CustomSlider SliderMain;
        /// <summary>
        /// Same instance as the page's BindingContext, so the picker and scale entry bound below
        /// write into the object whose EscalaText the handlers read.
        /// </summary>
        ListEnvioSondajesAlteracionDigitalViewModel ListEnvioSondajesAlteracionDigitalViewModel;
        /// <summary>
        /// lbl1 and img1 are scratch fields reassigned for every label and photo the constructor
        /// creates; each previous object stays alive only through the grid it was added to.
        /// </summary>
        private Label lbl1;
        private Image img1;
        /// <summary>
        /// Factor frHeight multiplies every interval by; set once from escalaView in the
        /// constructor and not changed by any later code in this class.
        /// </summary>
        private double pixelToCM = 0;

        /// <summary>
        /// Builds the whole layout once from the given hole and its send data; escalaView is both
        /// the slider's starting value and the source of pixelToCM. An exception inside the try
        /// block is caught and reported in an alert.
        /// </summary>
        public ListEnvioSondajesAlteracionDigitalPage(SondajeEnt sondaje, EnviarSondajesEnt envioSondaje, double escalaView = 200)
        {
            // The navigation bar has no back arrow and OnBackButtonPressed swallows the system
            // back press, so the toolbar options are the way out of this page.
            NavigationPage.SetHasBackButton(this, false);

            InitializeComponent();

            // Toolbar is cleared, the secondary menu added, then the hole-list options loaded; the
            // numbered choices arrive through onMenuOpciones.
            ClearToolBar();
            SecondaryMenu();
            LoadToolBarOpcionListaSondaje(false);
            onMenuOpciones += ListEnvioSondajesAlteracionDigitalPage_onMenuOpciones;

            // The view model gets this page and the current hole; menu option 3 later passes
            // CurrentSondaje to the relogueo command.
            ListEnvioSondajesAlteracionDigitalViewModel = new ListEnvioSondajesAlteracionDigitalViewModel(this);
            ListEnvioSondajesAlteracionDigitalViewModel.CurrentSondaje = sondaje;

            BindingContext = ListEnvioSondajesAlteracionDigitalViewModel;

            pixelToCM = escalaView;
            if (escalaView > 0)
            {
                // Worked example: escalaView 200 gives 4000 / 20000 = 0.2, so a length of 1
                // becomes a row 20 high; 400 gives 0.1 and halves every row. For zero or a
                // negative value the division is skipped and pixelToCM keeps that value, so zero
                // makes every computed row zero high.
                double escala = 4000 / (escalaView * 100);
                pixelToCM = escala;
            }

            // Double-tap handler for an Image: the Image's AutomationId must hold an alteration
            // entry's Guid as text.
            TapGestureRecognizer imgToque = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            imgToque.Tapped += (s, e) =>
            {
                Image label = (Image)s;
                Guid iIdLogueoAlteracion = Guid.Parse(label.AutomationId);

                // FirstOrDefault yields null when no entry has that id, and that null is what the
                // edit page then receives.
                var item = envioSondaje.SondajesLogueoAlteracion.Where(x => x.iIdLogueoAlteracion == iIdLogueoAlteracion).FirstOrDefault();

                sondaje.PreviusPage = nameof(ListEnvioSondajesAlteracionDigitalPage);
                // The current scale is stored on the sondaje that goes to the edit page, when
                // EscalaText holds a number.
                if (double.TryParse(ListEnvioSondajesAlteracionDigitalViewModel.EscalaText, out double escalaImg))
                    sondaje.EscalaText = escalaImg;

                // PushAsync is not awaited, so the handler returns at once; when the edit page is
                // popped, OnAppearing here runs again.
                Navigation.PushAsync(new EnvioSondajesAlteracionPage(sondaje, item, envioSondaje));
            };

            // One recognizer instance is added to every depth label and table label of the
            // alteration entries; the tapped label's AutomationId picks which entry is opened.
            TapGestureRecognizer lblToque = new TapGestureRecognizer { NumberOfTapsRequired = 2 };
            lblToque.Tapped += (s, e) =>
            {
                Label label = (Label)s;
                // Guid.Parse throws FormatException when AutomationId is not Guid text; the labels
                // built below set it from iIdLogueoAlteracion.ToString().
                Guid iIdLogueoAlteracion = Guid.Parse(label.AutomationId);

                var item = envioSondaje.SondajesLogueoAlteracion.Where(x => x.iIdLogueoAlteracion == iIdLogueoAlteracion).FirstOrDefault();

                sondaje.PreviusPage = nameof(ListEnvioSondajesAlteracionDigitalPage);
                if (double.TryParse(ListEnvioSondajesAlteracionDigitalViewModel.EscalaText, out double escalaTap))
                    sondaje.EscalaText = escalaTap;

                Navigation.PushAsync(new EnvioSondajesAlteracionPage(sondaje, item, envioSondaje));
            };

            // Holds "fHasta, fDesde" of the last interval being drawn, so the catch block can show
            // where building stopped.
            string infoTramo = String.Empty;
            try
            {

                // First row: the options template alone in an auto-sized single cell.
                var sondajeOptions = new Templates.SondajeOptionsTemplate();

                StackLayout sl = new StackLayout();
                ScrollView sv = new ScrollView();

                sl.Children.Add(new Grid
                {
                    RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                    ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                    Children =
                {
                    { sondajeOptions, 0, 0 }
                }
                });

                // Items and selection bind to the view model's TiposLogueo and
                // SelectedItemTipoLogueo; each item is displayed through its vDescripcion
                // property.
                Picker pickerTipo = new Picker
                {
                    Title = Idiomas.TitTipo
                };
                pickerTipo.SetBinding(Picker.ItemsSourceProperty, nameof(ListEnvioSondajesAlteracionDigitalViewModel.TiposLogueo));
                pickerTipo.SetBinding(Picker.SelectedItemProperty, nameof(ListEnvioSondajesAlteracionDigitalViewModel.SelectedItemTipoLogueo));
                pickerTipo.ItemDisplayBinding = new Binding("vDescripcion");

                // Entry.Text binds two-way by default, so typed text lands in EscalaText, which
                // btnGenerar_Clicked clamps and uses.
                Entry entryEscala = new Entry
                {
                    Keyboard = Keyboard.Numeric,
                    WidthRequest = 60,
                };
                entryEscala.SetBinding(Entry.TextProperty, nameof(ListEnvioSondajesAlteracionDigitalViewModel.EscalaText));

                // The button has a single-space text next to its icon; a click runs
                // btnGenerar_Clicked.
                Button btnGenerar = new Button
                {
                    Text=" ",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.FromHex("#182140"), TextColor = Color.White,
                    Image = "ic_action_check.png"
                };
                btnGenerar.Clicked += btnGenerar_Clicked;

                // Column widths 50, 90, 50, star, 50 and 5 hold the type label, picker, scale
                // label, scale entry, apply button and a right margin.
                sl.Children.Add(new Grid
                {

                    RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) },
                },
                    ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(90, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Absolute) }
                },
                    Children = {
                    { new Label
                    {
                        Text = string.Format("{0}:", Idiomas.TitTipo),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                    }, 0, 0 },
                    {
                        pickerTipo,
                        1, 0
                    },
                    {
                        new Label
                    {
                        Text = string.Format("{0}:", Idiomas.TitEscala),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start
                    },
                        2, 0
                    },
                    {
                        entryEscala,
                        3, 0
                    },
                    {
                        btnGenerar,
                        4, 0
                    },
                }
                });

                // The range 1 to 2000 matches the clamping in btnGenerar_Clicked and OnTextChanged
                // and the end labels "1" and "2000" drawn beside the slider.
                SliderMain = new CustomSlider
                {
                    Maximum = 2000,
                    Minimum = 1,
                    ThumbColor = Color.FromHex("#182140"),
                    MaximumTrackColor = Color.FromHex("#182140"),
                    MinimumTrackColor= Color.FromHex("#182140"),
                };
                // A Slider coerces Value into its range, so an escalaView outside 1 to 2000 shows
                // at the nearest end while pixelToCM still uses the uncoerced number.
                SliderMain.Value = escalaView;
                SliderMain.StopedDraging += OnSliderStoppedDraging;

                sl.Children.Add(new Grid
                {

                    RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) },
                },
                    ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(20, GridUnitType.Absolute) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) },

                },
                    Children = {
                    { new Label
                    {
                        Text = string.Format("{0}:", Idiomas.TitZoom),
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        FontSize=16,
                    }, 0, 0 },
                    { new Label
                    {
                        Text = "1",
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.End,
                        FontSize=13,
                        TextColor=Color.Black
                    }, 1, 0 },
                    { SliderMain, 2, 0 },
                    { new Label
                    {
                        Text = "2000",
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalTextAlignment = TextAlignment.Start,
                        FontSize=13,
                        TextColor=Color.Black
                    }, 3, 0 },
                }
                });

                // The black background shows through the 1-unit spacing between white cells as
                // thin grid lines; the four equal star columns receive col1, col3, col4 and col2,
                // left to right.
                Grid grid1 = new Grid { Padding = new Thickness(0, 0, 0, 0), Margin = new Thickness(0, 0, 0, 0), RowSpacing = 1, ColumnSpacing = 1, BackgroundColor = Color.Black };
                grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                // Each column grid has a 1-unit row 0 and a 20-high header row 1, so its data rows
                // start at index 2, where rowColPos and row3col4 begin.
                Grid col1 = new Grid { Padding = new Thickness(0, 0, 0, 0), Margin = new Thickness(0, 0, 0, 0), RowSpacing = 1, ColumnSpacing = 1, BackgroundColor = Color.Black };
                col1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
                col1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
                col1.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });

                Grid col2 = new Grid { Padding = new Thickness(0, 0, 0, 0), Margin = new Thickness(0, 0, 0, 0), RowSpacing = 1, ColumnSpacing = 1, BackgroundColor = Color.Black };
                col2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
                // col2 differs from the others: its row 1 is star-sized because it holds the whole
                // header-plus-table grid instead of a header cell.
                col2.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                col2.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                Grid col3 = new Grid { Padding = new Thickness(0, 0, 0, 0), Margin = new Thickness(0, 0, 0, 0), RowSpacing = 1, ColumnSpacing = 1, BackgroundColor = Color.Black };
                col3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
                col3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
                col3.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });

                Grid col4 = new Grid { Padding = new Thickness(0, 0, 0, 0), Margin = new Thickness(0, 0, 0, 0), RowSpacing = 1, ColumnSpacing = 1, BackgroundColor = Color.Black };
                col4.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) });
                col4.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
                col4.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });

                // Light grey header cells; of the three narrow columns only col3's header carries
                // text.
                col1.Children.Add(new Label { Text = @" ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                col1.Children.Add(new Label { Text = @" ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);

                col3.Children.Add(new Label { Text = @" ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                col3.Children.Add(new Label { Text = Idiomas.TitFoto, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);

                col4.Children.Add(new Label { Text = @" ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                col4.Children.Add(new Label { Text = @" ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);

                col2.Children.Add(new Label { Text = @" ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);

                // tramos collects boundary depths and tramosOrganizado their ascending distinct
                // copy; both lists are rebuilt for the photo pass and again for the alteration
                // pass.
                double altTramo = 0;
                List<hastaTramo> tramos = new List<hastaTramo>();
                List<hastaTramo> tramosOrganizado = new List<hastaTramo>();
                // With no alteration entries only the table headers are shown, in one 1000-high
                // white row without black lines; photos are not drawn because the method returns
                // here.
                if (envioSondaje.SondajesLogueoAlteracion.Count == 0)
                {
                    Grid fotoGrid = new Grid { RowSpacing = 0, ColumnSpacing = 0, BackgroundColor = Color.White };
                    fotoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) });
                    fotoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(500, GridUnitType.Absolute) });
                    fotoGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
                    fotoGrid.Children.Add(new Label { Text = $"{Idiomas.TitAlteracion} 1", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                    fotoGrid.Children.Add(new Label { Text = Idiomas.TitObservaciones, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 1, 0);

                    col2.Children.Add(fotoGrid, 0, 1);

                    // Replaces grid1's only row definition, the star row added above, with a fixed
                    // height.
                    grid1.RowDefinitions[0] = new RowDefinition() { Height = new GridLength(1000, GridUnitType.Absolute) };
                    grid1.RowSpacing = 0; grid1.ColumnSpacing = 0; grid1.BackgroundColor = Color.White;
                    col1.BackgroundColor = Color.White;
                    col2.BackgroundColor = Color.White;
                    col3.BackgroundColor = Color.White;
                    col4.BackgroundColor = Color.White;


                    grid1.Children.Add(col1, 0, 0);
                    grid1.Children.Add(col3, 1, 0);
                    grid1.Children.Add(col4, 2, 0);
                    grid1.Children.Add(col2, 3, 0);
                    sv.Content = grid1;
                    sl.Children.Add(sv);
                    Content = sl;

                    return;
                }

                // Photo pass: boundaries are seeded with depth 0 so the first gap is measured from
                // the top of the hole.
                altTramo = 0;
                tramos = new List<hastaTramo>();
                hastaTramo hTramos;
                hTramos = new hastaTramo();
                hTramos.hasta = 0;
                tramos.Add(hTramos);

                if (envioSondaje.SondajeFotoParticion.Count > 0)
                {
                    // Sorts the photo list in place by fDesde, so the list on envioSondaje stays
                    // sorted and index i - 1 below is the next-shallower photo.
                    envioSondaje.SondajeFotoParticion.Sort((x, y) => x.fDesde.CompareTo(y.fDesde));
                    if (envioSondaje.SondajesLogueoAlteracion.Count > 0)
                    {
                        hTramos = new hastaTramo();
                        // The first alteration entry's start is added only when it lies above the
                        // first photo.
                        hTramos.hasta = envioSondaje.SondajesLogueoAlteracion[0].fDesde;
                        if (hTramos.hasta < envioSondaje.SondajeFotoParticion[0].fDesde)
                        {
                            tramos.Add(hTramos);
                        }
                    }

                    foreach (SondajeFotoParticionEnt foto in envioSondaje.SondajeFotoParticion)
                    {
                        hTramos = new hastaTramo();
                        hTramos.hasta = foto.fDesde;

                        tramos.Add(hTramos);

                        hTramos = new hastaTramo();
                        hTramos.hasta = foto.fHasta;

                        tramos.Add(hTramos);
                    }
                }



                //ordenación y eliminar duplicados

                tramosOrganizado = new List<hastaTramo>();
                if (tramos.Count > 0)
                {
                    // Worked example: photos 0–2 and 2–5 give tramos 0, 0, 2, 2, 5, which become
                    // 0, 2, 5 after DistinctBy and OrderBy, so tramosCerrar is 2.
                    tramosOrganizado = new List<hastaTramo>(tramos.DistinctBy(x => x.hasta).OrderBy(y => y.hasta).ToList());
                }

                // The loop bound is the boundary count minus 1, but the break below also stops it
                // at the photo count; each pass draws one photo and, before it, an optional gap
                // row.
                int tramosCerrar = tramosOrganizado.Count() - 1;
                // Next free row index shared by col1 and col3, which always gain rows together so
                // depth labels and photos line up.
                int rowColPos = 2;
                for (int i = 0; i < tramosCerrar; i++)
                {

                    altTramo = 0;
                    if (i >= envioSondaje.SondajeFotoParticion.Count)
                    {
                        break;
                    }

                    //Para cada tramo calcula una fila de altura en base al metro de intérvalo

                    if (i > 0)
                    {
                        // Gap between the previous photo's fHasta and this photo's fDesde; zero or
                        // a negative overlap adds no row.
                        altTramo = envioSondaje.SondajeFotoParticion[i].fDesde - envioSondaje.SondajeFotoParticion[i - 1].fHasta;

                        if (altTramo > 0)
                        {
                            col1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });
                            col3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });

                            col1.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowColPos);
                            col3.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowColPos);

                            rowColPos += 1;
                        }
                    }
                    else
                    {
                        // First photo: gap from the smallest boundary, normally the seeded 0,
                        // labelled "0". Starting at 1.5 with the default scale gives 1.5 × 100 ×
                        // 0.2 = 30.
                        altTramo = envioSondaje.SondajeFotoParticion[i].fDesde - tramosOrganizado[0].hasta;
                        if (altTramo > 0)
                        {

                            col1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });
                            col3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });

                            col1.Children.Add(new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center, Text = "0" }, 0, rowColPos);
                            col3.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowColPos);
                            rowColPos += 1;
                        }
                    }

                    double altTramo2 = 400;
                    infoTramo = envioSondaje.SondajeFotoParticion[i].fHasta.ToString();
                    infoTramo = infoTramo + ", " + envioSondaje.SondajeFotoParticion[i].fDesde.ToString();

                    // Photo row height from its own length, e.g. 2.0 to 3.5 gives 1.5 and, at the
                    // default scale, a 30-high row.
                    altTramo = (envioSondaje.SondajeFotoParticion[i].fHasta - envioSondaje.SondajeFotoParticion[i].fDesde);
                    altTramo2 = frHeight(altTramo);

                    col1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(altTramo2, GridUnitType.Absolute) });
                    col3.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });

                    Grid row1col1 = new Grid { RowSpacing = 0, ColumnSpacing = 1, BackgroundColor = Color.White, VerticalOptions = LayoutOptions.FillAndExpand };

                    Grid row1col2 = new Grid { RowSpacing = 0, ColumnSpacing = 1, BackgroundColor = Color.White, VerticalOptions = LayoutOptions.FillAndExpand };

                    row1col1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    row1col2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });


                    // The depth cell is split into two half-height rows, fDesde at the top and
                    // fHasta at the bottom; the second height is computed as the remainder so both
                    // rows add up to altTramo2.
                    row1col1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(altTramo2 / 2, GridUnitType.Absolute) });
                    lbl1 = new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center, Text = envioSondaje.SondajeFotoParticion[i].fDesde.ToString() };

                    if (i > 0)
                    {
                        // Compares the text forms: when this photo starts exactly where the
                        // previous one ended, the shared depth is shown only once, as the previous
                        // row's bottom label.
                        if (envioSondaje.SondajeFotoParticion[i].fDesde.ToString() == envioSondaje.SondajeFotoParticion[i - 1].fHasta.ToString())
                        {
                            lbl1.Text = "";
                        }
                    }

                    row1col1.Children.Add(lbl1, 0, 0);
                    row1col1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(altTramo2 - (altTramo2 / 2), GridUnitType.Absolute) });
                    lbl1 = new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Center, Text = envioSondaje.SondajeFotoParticion[i].fHasta.ToString() };
                    row1col1.Children.Add(lbl1, 0, 1);

                    row1col2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                    // The stored photo bytes are decoded with Android's BitmapFactory and turned
                    // 90 degrees with a Matrix; the final true argument of CreateBitmap asks for
                    // filtered scaling.
                    byte[] fotoRotate = envioSondaje.SondajeFotoParticion[i].vbFotoTestigo;

                    Bitmap bitmap = BitmapFactory.DecodeByteArray(fotoRotate, 0, fotoRotate.Length);
                    Matrix matrix = new Matrix();
                    matrix.PostRotate(90f);

                    // The decoded and the rotated bitmap are recycled once the copy is encoded, so a
                    // hole with many photo intervals does not run out of native memory.
                    Bitmap original = bitmap;
                    bitmap = Android.Graphics.Bitmap.CreateBitmap(bitmap, 0, 0, bitmap.Width, bitmap.Height, matrix, true);
                    original.Recycle();

                    MemoryStream memoryStreamRotate = new MemoryStream();
                    // Re-encoded as JPEG at quality 100; the resulting array is captured by the
                    // lambda below, which returns a fresh MemoryStream over it on every call so
                    // the image can be reloaded.
                    bitmap.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, memoryStreamRotate);
                    bitmap.Recycle();
                    fotoRotate = memoryStreamRotate.ToArray();


                    // Aspect.Fill stretches the photo to the whole cell, so its drawn height
                    // follows the interval's scaled length and not the picture's proportions.
                    img1 = new Image
                    {
                        Aspect = Aspect.Fill,
                        Source = ImageSource.FromStream(
                          () => new MemoryStream(fotoRotate)
                        ),
                    };




                    row1col2.Children.Add(img1, 0, 0);

                    // Both cells go into the same rowColPos row, which keeps the depth labels
                    // beside their photo.
                    col1.Children.Add(row1col1, 0, rowColPos);

                    col3.Children.Add(row1col2, 0, rowColPos);

                    rowColPos += 1;
                }

                // Photos absent but alteration entries present: a white filler cell is placed at
                // the next index of col1 and col3 without adding a row definition for it.
                if (envioSondaje.SondajeFotoParticion.Count == 0 && envioSondaje.SondajesLogueoAlteracion.Count > 0)
                {

                    col1.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowColPos);

                    col3.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowColPos);

                }
                // When the deepest alteration end lies below the deepest photo end, the photo
                // columns get the same trailing white filler cell.
                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoAlteracion.Count > 0)
                {
                    if (envioSondaje.SondajesLogueoAlteracion.Max(x => x.fHasta) > envioSondaje.SondajeFotoParticion.Max(x => x.fHasta))
                    {
                        col1.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowColPos);
                        col3.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowColPos);
                    }
                }

                // Alteration pass: the same construction as the photo pass, with entries and
                // photos in swapped roles, filling col4.
                altTramo = 0;
                tramos = new List<hastaTramo>();
                hTramos = new hastaTramo();
                hTramos.hasta = 0;
                tramos.Add(hTramos);
                if (envioSondaje.SondajesLogueoAlteracion.Count > 0)
                {
                    if (envioSondaje.SondajeFotoParticion.Count > 0)
                    {
                        hTramos = new hastaTramo();
                        hTramos.hasta = envioSondaje.SondajeFotoParticion[0].fDesde;
                        // The first photo's start is added only when it lies above the first
                        // alteration entry.
                        if (hTramos.hasta < envioSondaje.SondajesLogueoAlteracion[0].fDesde)
                        {
                            tramos.Add(hTramos);
                        }
                    }

                    // Entries are used in their stored order; unlike the photos, this list is not
                    // sorted first.
                    foreach (LogueoAlteracionEnt tram in envioSondaje.SondajesLogueoAlteracion)
                    {
                        hTramos = new hastaTramo();
                        hTramos.hasta = tram.fDesde;

                        tramos.Add(hTramos);

                        hTramos = new hastaTramo();
                        hTramos.hasta = tram.fHasta;

                        tramos.Add(hTramos);
                    }
                }



                //ordenación y eliminar duplicados

                tramosOrganizado = new List<hastaTramo>();
                if (tramos.Count > 0)
                {
                    tramosOrganizado = new List<hastaTramo>(tramos.DistinctBy(x => x.hasta).OrderBy(y => y.hasta).ToList());
                }

                // Recomputed from the alteration boundaries; it also bounds the table loop further
                // down.
                tramosCerrar = tramosOrganizado.Count() - 1;
                // Next free row index in col4, starting after its two header rows.
                int row3col4 = 2;
                for (int i = 0; i < tramosCerrar; i++)
                {
                    if (i >= envioSondaje.SondajesLogueoAlteracion.Count)
                    {
                        break;
                    }

                    if (i > 0)
                    {
                        altTramo = envioSondaje.SondajesLogueoAlteracion[i].fDesde - envioSondaje.SondajesLogueoAlteracion[i - 1].fHasta;

                        if (altTramo > 0)
                        {
                            col4.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });
                            col4.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, row3col4);
                            row3col4 += 1;
                        }
                    }
                    else
                    {
                        // First entry: gap from the smallest boundary to its fDesde, labelled "0"
                        // at the top.
                        altTramo = envioSondaje.SondajesLogueoAlteracion[i].fDesde - tramosOrganizado[0].hasta;
                        if (altTramo > 0)
                        {

                            col4.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });
                            col4.Children.Add(new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center, Text = "0" }, 0, row3col4);
                            row3col4 += 1;
                        }
                    }

                    double altTramo2 = 400;
                    infoTramo = envioSondaje.SondajesLogueoAlteracion[i].fHasta.ToString();
                    infoTramo = infoTramo + ", " + envioSondaje.SondajesLogueoAlteracion[i].fDesde.ToString();
                    altTramo = (envioSondaje.SondajesLogueoAlteracion[i].fHasta - envioSondaje.SondajesLogueoAlteracion[i].fDesde);
                    altTramo2 = frHeight(altTramo);
                    // Entry row height from its own length, by the same formula as the photo rows.
                    col4.RowDefinitions.Add(new RowDefinition { Height = new GridLength(altTramo2, GridUnitType.Absolute) });

                    Grid col1a = new Grid { RowSpacing = 0, ColumnSpacing = 1, BackgroundColor = Color.White, VerticalOptions = LayoutOptions.FillAndExpand };

                    col1a.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    string id = string.Empty;
                    // The entry's id becomes the AutomationId of both depth labels; lblToque
                    // parses it back to a Guid to find the entry.
                    id = envioSondaje.SondajesLogueoAlteracion[i].iIdLogueoAlteracion.ToString();

                    col1a.RowDefinitions.Add(new RowDefinition { Height = new GridLength(altTramo2 / 2, GridUnitType.Absolute) });
                    lbl1 = new Label { AutomationId = id, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center };
                    lbl1.GestureRecognizers.Add(lblToque);
                    lbl1.Text = envioSondaje.SondajesLogueoAlteracion[i].fDesde.ToString();

                    if (i > 0)
                    {
                        // A start depth equal, as text, to the previous entry's end is blanked so
                        // the shared boundary appears once.
                        if (envioSondaje.SondajesLogueoAlteracion[i].fDesde.ToString() == envioSondaje.SondajesLogueoAlteracion[i - 1].fHasta.ToString())
                        {
                            lbl1.Text = "";
                        }
                    }

                    col1a.Children.Add(lbl1, 0, 0);
                    col1a.RowDefinitions.Add(new RowDefinition { Height = new GridLength(altTramo2 - (altTramo2 / 2), GridUnitType.Absolute) });
                    lbl1 = new Label { AutomationId = id, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Center };
                    lbl1.GestureRecognizers.Add(lblToque);
                    lbl1.Text = envioSondaje.SondajesLogueoAlteracion[i].fHasta.ToString();
                    col1a.Children.Add(lbl1, 0, 1);


                    col4.Children.Add(col1a, 0, row3col4);
                    row3col4 += 1;
                }



                if (envioSondaje.SondajesLogueoAlteracion.Count == 0 && envioSondaje.SondajeFotoParticion.Count > 0)
                {
                    col4.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, row3col4);
                }
                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoAlteracion.Count > 0)
                {
                    // When photos reach deeper than the alteration entries, col4 gets a white
                    // filler cell after its last row.
                    if (envioSondaje.SondajeFotoParticion.Max(x => x.fHasta) > envioSondaje.SondajesLogueoAlteracion.Max(x => x.fHasta))
                    {
                        col4.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, row3col4);
                    }
                }



                // Alteration table: black background with 1-unit spacing for cell borders, columns
                // 80 and 400 wide, and a 20-high header row 0, so entry rows are placed at rowa1 +
                // 1.
                Grid alterLogueo = new Grid { RowSpacing = 1, ColumnSpacing = 1, BackgroundColor = Color.Black };
                alterLogueo.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) });
                alterLogueo.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(400, GridUnitType.Absolute) });
                alterLogueo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });
                alterLogueo.Children.Add(new Label { Text = $"{Idiomas.TitAlteracion} 1", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                alterLogueo.Children.Add(new Label { Text = Idiomas.TitObservaciones, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 1, 0);

                // Counts rows below the table header; each gap row and entry row advances it,
                // following the same sequence of heights as col4 so table rows sit beside their
                // depth labels.
                int rowa1 = 0;
                for (int i = 0; i < tramosCerrar; i++)
                {
                    if (i >= envioSondaje.SondajesLogueoAlteracion.Count)
                    {
                        break;
                    }

                    if (i > 0)
                    {
                        // The same gap rule as col4: a positive distance from the previous entry's
                        // end adds a blank white row of that scaled height.
                        altTramo = envioSondaje.SondajesLogueoAlteracion[i].fDesde - envioSondaje.SondajesLogueoAlteracion[i - 1].fHasta;

                        if (altTramo > 0)
                        {
                            alterLogueo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });
                            alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowa1 + 1);
                            alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 1, rowa1 + 1);
                            alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 2, rowa1 + 1);
                            alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 3, rowa1 + 1);
                            rowa1 += 1;
                        }
                    }
                    else
                    {
                        altTramo = envioSondaje.SondajesLogueoAlteracion[i].fDesde - tramosOrganizado[0].hasta;
                        if (altTramo > 0)
                        {
                            alterLogueo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });
                            alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowa1 + 1);
                            alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 1, rowa1 + 1);
                            alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 2, rowa1 + 1);
                            alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 3, rowa1 + 1);
                            rowa1 += 1;
                        }
                    }

                    // Entry row height from its own length, the same value used for its row in
                    // col4.
                    altTramo = (envioSondaje.SondajesLogueoAlteracion[i].fHasta - envioSondaje.SondajesLogueoAlteracion[i].fDesde);
                    alterLogueo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });

                    string id = string.Empty;
                    id = envioSondaje.SondajesLogueoAlteracion[i].iIdLogueoAlteracion.ToString();

                    string color = string.Empty;
                    // A null or empty colorHexa becomes the "White" marker, which keeps the
                    // default white cell; any other value goes through Color.FromHex, and only for
                    // the alteration-name cell.
                    color = envioSondaje.SondajesLogueoAlteracion[i].colorHexa;

                    if (string.IsNullOrEmpty(color))
                    {
                        color = "White";
                    }


                    lbl1 = new Label { AutomationId = id, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
                    if (color != "White")
                    {
                        lbl1.BackgroundColor = Color.FromHex(color);
                    }

                    // Both table cells of an entry carry its id and the shared double-tap
                    // recognizer, so tapping the name or the observation opens the same edit page.
                    lbl1.GestureRecognizers.Add(lblToque);
                    lbl1.Text = envioSondaje.SondajesLogueoAlteracion[i].alteracion1Name;
                    alterLogueo.Children.Add(lbl1, 0, rowa1 + 1);

                    lbl1 = new Label { AutomationId = id, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
                    lbl1.GestureRecognizers.Add(lblToque);
                    lbl1.Text = envioSondaje.SondajesLogueoAlteracion[i].vObservacion;
                    alterLogueo.Children.Add(lbl1, 1, rowa1 + 1);
                    rowa1 += 1;
                }

                if (envioSondaje.SondajesLogueoAlteracion.Count == 0 && envioSondaje.SondajeFotoParticion.Count > 0)
                {
                    double maxFoto = envioSondaje.SondajeFotoParticion.Max(x => x.fHasta);
                    double minFoto = envioSondaje.SondajeFotoParticion.Max(x => x.fDesde);
                    altTramo = (maxFoto - minFoto);
                    alterLogueo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });
                    alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowa1 + 1);
                    alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 1, rowa1 + 1);
                }
                // Photos deeper than the alteration entries get one trailing blank table row for
                // the difference: ends at 12 and 10 give a length of 2, i.e. 40 high at the
                // default scale.
                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoAlteracion.Count > 0)
                {
                    double maxFoto = envioSondaje.SondajeFotoParticion.Max(x => x.fHasta);
                    double maxAlteracion = envioSondaje.SondajesLogueoAlteracion.Max(x => x.fHasta);
                    if (maxFoto > maxAlteracion)
                    {
                        altTramo = (maxFoto - maxAlteracion);
                        alterLogueo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altTramo), GridUnitType.Absolute) });
                        alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, rowa1 + 1);
                        alterLogueo.Children.Add(new Label { TextColor = Color.White, BackgroundColor = Color.White }, 1, rowa1 + 1);
                    }
                }

                // The table fills col2 below its 1-unit top row, then all four columns go into
                // grid1 in display order.
                col2.Children.Add(alterLogueo, 0, 1);
                grid1.Children.Add(col1, 0, 0);
                grid1.Children.Add(col3, 1, 0);
                grid1.Children.Add(col4, 2, 0);
                grid1.Children.Add(col2, 3, 0);


                // Only grid1 is inside the ScrollView; the options, type and zoom rows above it
                // stay outside the scrolled area.
                sv.Content = grid1;
                sl.Children.Add(sv);
                Content = sl;
            }
            catch (Exception ex)
            {
                // The message is appended to the last interval text; DisplayAlert is not awaited
                // because a constructor cannot await.
                infoTramo = infoTramo + " | " + ex.Message;
                DisplayAlert(Idiomas.TitPelbefenError, infoTramo, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// async void menu handler: 1 runs the finish command for this page, 2 the view model's add
        /// command, 3 relogueo for the current hole; any other number does nothing.
        /// </summary>
        private async void ListEnvioSondajesAlteracionDigitalPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case 1:
                    await new General().FinishCommandExecute(this);
                    break;
                case 2:
                    await ListEnvioSondajesAlteracionDigitalViewModel.AddCommandExecute();
                    break;
                case 3:
                    await new General().RelogueoCommandExecute(this, ListEnvioSondajesAlteracionDigitalViewModel.CurrentSondaje);
                    break;
            }
        }

        /// <summary>
        /// Calls the view model's OnAppearing with null each time the page shows, including on
        /// return from the edit page opened by a double tap.
        /// </summary>
        protected override void OnAppearing()
        {
            if (BindingContext is ListEnvioSondajesAlteracionDigitalViewModel vm)
            {
                vm.OnAppearing(null);
            }
        }

        /// <summary>
        /// Returning true consumes the system back press, so it never pops this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Interval length × 100 × pixelToCM, rounded to two decimals: 1.25 at the default scale
        /// gives 125 × 0.2 = 25.
        /// </summary>
        private double frHeight(double pDistanciaTramo)
        {
            return Math.Round(pDistanciaTramo * 100 * pixelToCM, 2);
        }

        /// <summary>
        /// Clamps EscalaText into 1 to 2000 before asking the view model to regenerate, e.g. "0.5"
        /// becomes "1" and "3500" becomes "2000".
        /// </summary>
        private async void btnGenerar_Clicked(object sender, EventArgs e)
        {
            try
            {
                double escala = 0;
                // A failed parse leaves escala at 0, which the next branch treats like an empty
                // value and replaces with "1"; a negative number falls to the "< 1" check.
                double.TryParse(ListEnvioSondajesAlteracionDigitalViewModel.EscalaText, out escala);
                if (escala == 0)
                {
                    ListEnvioSondajesAlteracionDigitalViewModel.EscalaText = "1";
                }
                else
                {
                    if (escala > 2000)
                    {
                        ListEnvioSondajesAlteracionDigitalViewModel.EscalaText = "2000";
                    }
                    if (escala < 1)
                    {
                        ListEnvioSondajesAlteracionDigitalViewModel.EscalaText = "1";
                    }
                }
                // Runs after the clamping, so the command reads the corrected EscalaText; its
                // errors are shown in the alert below.
                await ListEnvioSondajesAlteracionDigitalViewModel.GenerarEscalaCommandExecute();
            }
            catch (Exception ex)
            {
                await DisplayAlert(Idiomas.TitPelbefenFoto, ex.Message, Idiomas.MsgOk);
            }
        }
        /// <summary>
        /// Text-change handler that clamps the entry: empty text becomes "1", values above 2000
        /// become "2000", values below 1 become "1".
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            var entry = sender as Entry;
            var val = entry.Text;

            // Assigning Text raises the event again; "1" and "2000" pass the checks unchanged, so
            // the second call stops there.
            if (val.Length == 0) { entry.Text = "1"; return; }

            var isValid = double.Parse(val);

            if (isValid > 2000d) { entry.Text = "2000"; }
            if (isValid < 1) { entry.Text = "1"; }
        }



        /// <summary>
        /// Rounds the new value, e.g. 347.6 gives "348", and regenerates on every value change,
        /// whereas OnSliderStoppedDraging regenerates only once when a drag ends.
        /// </summary>
        async void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            var slider = sender as Slider;
            slider.Value = e.NewValue;
            ListEnvioSondajesAlteracionDigitalViewModel.EscalaText = Math.Round(e.NewValue).ToString();
            await ListEnvioSondajesAlteracionDigitalViewModel.GenerarEscalaCommandExecute();
        }

        /// <summary>
        /// Subscribed to StopedDraging in the constructor; the slider's SliderValue text is copied
        /// into EscalaText unchanged and the view model regenerates.
        /// </summary>
        async void OnSliderStoppedDraging(object sender, EventArgs e)
        {
            var slider = (CustomSlider)sender;
            ListEnvioSondajesAlteracionDigitalViewModel.EscalaText = slider.SliderValue;
            await ListEnvioSondajesAlteracionDigitalViewModel.GenerarEscalaCommandExecute();
        }
    }

}
