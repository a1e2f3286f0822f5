/*
 * Builds a scrollable strip log of one drill hole, drawn to depth scale. Photographed core
 * intervals and logged mineralogy intervals sit side by side, and each interval's row height is
 * its length converted to pixels through the zoom value. The constructor does all the layout once.
 * It turns the photo list, sorted by fDesde, and the mineral list into four columns: photo depths,
 * rotated photos, mineral depths and mineral detail. Every row in these columns is sized by the
 * same FrHeight formula, so gaps and intervals line up across columns. Double-tapping a mineral
 * label opens that record's edit page, and the zoom entry, check button and slider write the view
 * model's EscalaText before running its scale command.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DrameVia.Helpers;
using DrameVia.Models;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajesMineralogiaDigitalPage : Controls.CommonToolbarPage
    {
        /// <summary>
        /// Pixels per hundredth of a depth unit, used by FrHeight. It starts as escalaView and, for
        /// a positive zoom, becomes 4000 / (escalaView * 100). Zoom 1 gives 40, zoom 200 gives 0.2
        /// and zoom 2000 gives 0.02, so a larger zoom number draws a shorter log.
        /// </summary>
        double pixelToCM;

        /// <summary>
        /// Zoom slider limited to 1..2000. Only its StopedDraging event is hooked, and that event
        /// pushes the chosen value into the view model.
        /// </summary>
        Controls.CustomSlider SliderMain;
        /// <summary>
        /// Temporary reused for many of the labels the constructor creates. After construction it
        /// refers to whichever label was assigned to it last.
        /// </summary>
        Label lbl1;
        /// <summary>
        /// Temporary for the photo Image built for each photo interval. It is reassigned on every
        /// pass of the photo loop.
        /// </summary>
        Image img1;

        /// <summary>
        /// View model that is also the BindingContext. The picker, the zoom entry and every zoom
        /// handler read or write its properties, above all EscalaText.
        /// </summary>
        ViewModels.Sondajes.ListEnvioSondajesMineralogiaDigitalViewModel ListEnvioSondajesMineralogiaDigitalViewModel;



        /// <summary>
        /// Builds the whole page once from the hole and its send package. Photos come from
        /// envioSondaje.SondajeFotoParticion and mineral records from
        /// envioSondaje.SondajesLogueoMineralogia, and both lists are laid out by their
        /// fDesde/fHasta depths. escalaView (default 200) sets both the starting slider position
        /// and the pixel scale. Exceptions thrown inside the layout block are caught and reported
        /// in an alert.
        /// </summary>
        public ListEnvioSondajesMineralogiaDigitalPage(Models.Geologia.SondajeEnt sondaje, Models.EnviarSondajesEnt envioSondaje, double escalaView = 200)
        {
            // Hides the navigation-bar back arrow. Together with OnBackButtonPressed returning
            // true, this page is not popped by either back control.
            NavigationPage.SetHasBackButton(this, false);

            InitializeComponent();

            // Base-page toolbar setup. The menu event it raises is routed to
            // ListEnvioSondajesMineralogiaDigitalPage_onMenuOpciones, which handles options 1 to
            // 3.
            ClearToolBar();
            SecondaryMenu();
            LoadToolBarOpcionListaSondaje(false);
            onMenuOpciones += ListEnvioSondajesMineralogiaDigitalPage_onMenuOpciones;

            // The view model receives this page. CurrentSondaje is assigned before the view model
            // becomes the BindingContext, so the bound controls first see a view model that
            // already holds the hole; menu option 3 later reads the hole back from it.
            ListEnvioSondajesMineralogiaDigitalViewModel = new ViewModels.Sondajes.ListEnvioSondajesMineralogiaDigitalViewModel(this);

            ListEnvioSondajesMineralogiaDigitalViewModel.CurrentSondaje = sondaje;
            BindingContext = ListEnvioSondajesMineralogiaDigitalViewModel;

            // A zero or negative zoom is kept as given; only a positive zoom is converted by the
            // formula below.
            pixelToCM = escalaView;

            if (escalaView > 0)
            {
                //1cm = 40pixel
                //2000m = 800000cm, zoomMax = 200000 pixel, escalaMax = 200000.
                //0.5m=50 cm, zoomMin = 2000, escalaMin = 2000


                //para llegar a 2000 pixeles => x = 4000/(pixel*100)

                double escala = 4000 / (escalaView * 100);
                // Worked example: escalaView = 200 gives 4000 / 20000 = 0.2, so a 1-unit interval
                // becomes FrHeight(1) = 1 * 100 * 0.2 = 20 px. escalaView = 1 gives 40, which
                // makes the same interval 4000 px.
                pixelToCM = escala;
            }


            // Double-tap recognizer for Image senders. Its handler matches tgr1's below except for
            // the cast.
            TapGestureRecognizer tgr2 = new TapGestureRecognizer();
            tgr2.NumberOfTapsRequired = 2;
            tgr2.Tapped += (s, e) =>
            {
                // The cast assumes the tapped view is an Image. Guid.Parse throws if its
                // AutomationId is not a GUID string.
                Image zdj = (Image)s;
                var iIdLogueoMineralogia = Guid.Parse(zdj.AutomationId);
                // FirstOrDefault yields null when no mineral record has that id, and that null is
                // passed on to the edit page.
                var LogueoMineCab = envioSondaje.SondajesLogueoMineralogia.Where(x => x.iIdLogueoMineralogia == iIdLogueoMineralogia).FirstOrDefault();
                // Stores this page's name on the hole object that is handed to the edit page.
                sondaje.PreviusPage = "ListEnvioSondajesMineralogiaDigitalPage";
                // A zoom text that does not parse leaves sondaje.EscalaText at its earlier value.
                if (double.TryParse(ListEnvioSondajesMineralogiaDigitalViewModel.EscalaText, out double escalaImg))
                    sondaje.EscalaText = escalaImg;
                // PushAsync is not awaited, so the tap handler returns while navigation runs.
                Navigation.PushAsync(new EnvioSondajesMineralogiaPage(sondaje, LogueoMineCab, envioSondaje));
            };

            // Single double-tap recognizer shared by the mineral depth labels and by the four
            // detail cells of each mineral row. One instance can serve all of them because the
            // sender's AutomationId identifies the record.
            TapGestureRecognizer tgr1 = new TapGestureRecognizer();
            tgr1.NumberOfTapsRequired = 2;
            tgr1.Tapped += (s, e) =>
            {
                // Every label this recognizer is attached to has AutomationId set to its record's
                // iIdLogueoMineralogia, written as text.
                Label zdl = (Label)s;

                var iIdLogueoMineralogia = Guid.Parse(zdl.AutomationId);
                // Looks the record up by id in SondajesLogueoMineralogia; a missing id gives null,
                // which is passed on unchanged.
                var LogueoMineCab = envioSondaje.SondajesLogueoMineralogia.Where(x => x.iIdLogueoMineralogia == iIdLogueoMineralogia).FirstOrDefault();
                sondaje.PreviusPage = "ListEnvioSondajesMineralogiaDigitalPage";
                // The current zoom text and this page's name are stored on the hole before the
                // edit page opens. The zoom is copied only when it is a number in the current
                // culture.
                if (double.TryParse(ListEnvioSondajesMineralogiaDigitalViewModel.EscalaText, out double escalaLbl))
                    sondaje.EscalaText = escalaLbl;
                // Opens the edit page for the tapped record with the same hole and send package.
                // The push is not awaited.
                Navigation.PushAsync(new EnvioSondajesMineralogiaPage(sondaje, LogueoMineCab, envioSondaje));
            };

            // Holds the "fHasta, fDesde" text of the interval being laid out. The catch block
            // appends the exception message to it, so the alert says which interval was in
            // progress.
            string detalleTramo = string.Empty;

            try
            {
                // Top panel, stacked vertically: the header template, the type/zoom row, the zoom
                // slider row, then the scrollable log.
                var Header = new Templates.SondajeOptionsTemplate();

                StackLayout panelSuperior = new StackLayout();

                // The log grid is placed inside this ScrollView so a long hole can be scrolled
                // below the fixed controls.
                var DataGridStack = new ScrollView();

                // ---------- Enlace URl ---------- //

                Grid gridUrl = new Grid()
                {
                    RowDefinitions =
                    {
                       new RowDefinition { Height = GridLength.Auto}
                    },

                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                };

                // The header template sits alone in a one-cell grid sized to its content.
                gridUrl.Children.Add(Header, 0, 0);
                panelSuperior.Children.Add(gridUrl);


                // Control row with six columns: type label, type picker, zoom label, zoom entry
                // (star width), check button, and a 5-px right margin.
                Grid columnDefinitionTipoLogueo = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(40) },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(50)},
                        new ColumnDefinition { Width = new GridLength(80)},
                        new ColumnDefinition { Width = new GridLength(50)},
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition {Width = new GridLength(50)},
                        new ColumnDefinition { Width = new GridLength(5)},
                    }
                };

                columnDefinitionTipoLogueo.Children.Add(lbl1 = new Label { Text = $"{Helpers.Idiomas.TitTipo}:", VerticalTextAlignment = TextAlignment.Center }, 0, 0);

                var pickerTipo = new Picker { Title = Helpers.Idiomas.TitTipo };
                // The picker lists TiposLogueo, shows each item's vDescripcion, and stores the
                // selected item in SelectedItemTipoLogueo.
                pickerTipo.SetBinding(Picker.ItemsSourceProperty, "TiposLogueo");
                pickerTipo.SetBinding(Picker.SelectedItemProperty, "SelectedItemTipoLogueo");
                pickerTipo.ItemDisplayBinding = new Binding("vDescripcion");
                columnDefinitionTipoLogueo.Children.Add(pickerTipo, 1, 0);

                columnDefinitionTipoLogueo.Children.Add(lbl1 = new Label { Text = $"{Helpers.Idiomas.TitEscala}:", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start }, 2, 0);

                var entryEscala = new Entry() { Keyboard = Keyboard.Numeric, WidthRequest = 60 };
                // The entry is bound to EscalaText, the same property that the check button clamps
                // and the slider handlers overwrite.
                entryEscala.SetBinding(Entry.TextProperty, "EscalaText");
                columnDefinitionTipoLogueo.Children.Add(entryEscala, 3, 0);

                // The check button is added fifth, so it becomes child index 4 of this grid.
                columnDefinitionTipoLogueo.Children.Add(new Button { Text = " ", HorizontalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.FromHex("#182140"), TextColor = Color.White, Image = "ic_action_check.png" }, 4, 0);

                panelSuperior.Children.Add(columnDefinitionTipoLogueo);


                // Children[4] depends on the add order above (label, picker, label, entry,
                // button). Inserting or reordering children there would make this cast fail or
                // hook the wrong control.
                Button btnGenerar = (Button)columnDefinitionTipoLogueo.Children[4];
                btnGenerar.Clicked += btnGenerar_Clicked;


                // Slider row: a zoom caption, a "1" label for the minimum, the slider, and a
                // "2000" label for the maximum.
                Grid SliderEscala = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition{ Height = new GridLength(20) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(50)},
                        new ColumnDefinition { Width = new GridLength(20)},
                        new ColumnDefinition{ Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(60)},
                    }
                };

                SliderEscala.Children.Add(new Label { Text = $"{Helpers.Idiomas.TitZoom}:", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, FontSize = 16 }, 0, 0);

                SliderEscala.Children.Add(lbl1 = new Label { Text = "1", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.End, FontSize = 13, TextColor = Color.Black }, 1, 0);

                // The slider range 1..2000 matches the clamp applied in btnGenerar_Clicked.
                SliderMain = new Controls.CustomSlider { Maximum = 2000, Minimum = 1, ThumbColor = Color.FromHex("#182140"), MaximumTrackColor = Color.FromHex("#182140"), MinimumTrackColor = Color.FromHex("#182140") };
                // The thumb starts at the zoom the page was built with, so it matches the current
                // scale.
                SliderMain.Value = escalaView;
                // The scale command runs when a drag ends, not for each value passed during the
                // drag.
                SliderMain.StopedDraging += OnSliderStoppedDraging;
                SliderEscala.Children.Add(SliderMain, 2, 0);

                SliderEscala.Children.Add(lbl1 = new Label { Text = "2000", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, FontSize = 13, TextColor = Color.Black }, 3, 0);

                panelSuperior.Children.Add(SliderEscala);






                // Outer log grid with four auto-width columns: photo depths, photos, mineral
                // depths and mineral detail. Its black background shows through the 1-px spacing
                // as cell borders.
                Grid DataGrid = new Grid
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    BackgroundColor = Color.Black,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto)},
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto)},
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto)},
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto)},
                    }
                };


                // Photo-depth column. Row 0 is a 1-px top line and row 1 a 20-px header, so
                // interval rows are appended from index 2; this is why k1 starts at 2.
                Grid columnDefinitionFotoEnvioSondaje = new Grid
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    BackgroundColor = Color.Black,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60)},
                    }
                };

                // Photo column with the same leading rows as the depth column beside it. Both
                // columns receive rows of equal height in the same order, so each photo lines up
                // with its depth labels.
                Grid columnDefinitionFoto = new Grid
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    BackgroundColor = Color.Black,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60)},
                    }
                };

                // Mineral-depth column with the same two leading rows. Its interval rows are
                // appended using counter k.
                Grid columnDefinitionMineralEnvioSondaje = new Grid
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    BackgroundColor = Color.Black,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60)},
                    }
                };

                // Mineral-detail column. Row 1 is Auto and holds the whole detail grid, whose own
                // 20-px header then sits level with row 1 of the three neighbouring columns; the
                // 1-px row spacing matches too.
                Grid columnDefinitionMineral = new Grid
                {
                    Padding = new Thickness(0, 0, 0, 0),
                    Margin = new Thickness(0, 0, 0, 0),
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    BackgroundColor = Color.Black,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto)},
                    }
                };

                // Header cells are filled in. Only the photo column gets a caption (TitFoto); the
                // other header cells stay blank gray.
                columnDefinitionFotoEnvioSondaje.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                columnDefinitionFotoEnvioSondaje.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);
                columnDefinitionFoto.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                columnDefinitionFoto.Children.Add(new Label { Text = Helpers.Idiomas.TitFoto, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);
                columnDefinitionMineralEnvioSondaje.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                columnDefinitionMineralEnvioSondaje.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);
                columnDefinitionMineral.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                //-----------------------------------------------------------------------------

                double a_alejar = 0;
                // Boundary depths collected for one column set. h_Tramos is the same list with
                // duplicates removed and sorted, and its count minus one caps each layout loop.
                List<hastaTramo> hastaTramos = new List<hastaTramo>();
                List<hastaTramo> h_Tramos = new List<hastaTramo>();
                var rowCount = 0;


                // cuando no se ingresa información de Mineralogia Logueo
                if (envioSondaje.SondajesLogueoMineralogia.Count == 0)
                {
                    #region /* Este es el bloque que crea el primer 'renglón' que muestra el detalle de Mineralogía */
                    // With no mineral records only a header row is drawn: four gray captions in
                    // the detail column. No photo rows are added even when photos exist, and the
                    // constructor then returns.
                    Grid ColumnDefinitionMineraloCab = new Grid
                    {
                        BackgroundColor = Color.White,

                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = new GridLength(80)},
                                new ColumnDefinition { Width = new GridLength(80)},
                                new ColumnDefinition { Width = new GridLength(80)},
                                new ColumnDefinition { Width = new GridLength(400)},

                            },
                        RowDefinitions =
                            {
                                new RowDefinition { Height = new GridLength(20)}

                            },
                    };

                    ColumnDefinitionMineraloCab.Children.Add(new Label { Text = Helpers.Idiomas.TitZonaMin, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                    ColumnDefinitionMineraloCab.Children.Add(new Label { Text = $"{Helpers.Idiomas.TitMineral} 1", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 1, 0);
                    ColumnDefinitionMineraloCab.Children.Add(new Label { Text = $"% {Helpers.Idiomas.TitMineral} 1", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 2, 0);
                    ColumnDefinitionMineraloCab.Children.Add(new Label { Text = $"{Helpers.Idiomas.TitObservaciones}", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 3, 0);

                    columnDefinitionMineral.Children.Add(ColumnDefinitionMineraloCab, 0, 1);
                    #endregion

                    // A fixed 1000-px body row and white backgrounds keep the black grid
                    // background, which normally shows as borders, from filling the empty area.
                    DataGrid.RowDefinitions[0] = new RowDefinition { Height = new GridLength(1000, GridUnitType.Absolute) };
                    DataGrid.RowSpacing = 0;
                    DataGrid.ColumnSpacing = 0;

                    DataGrid.BackgroundColor = Color.White;
                    columnDefinitionFotoEnvioSondaje.BackgroundColor = Color.White;
                    columnDefinitionFoto.BackgroundColor = Color.White;
                    columnDefinitionMineralEnvioSondaje.BackgroundColor = Color.White;
                    columnDefinitionMineral.BackgroundColor = Color.White;

                    DataGrid.Children.Add(columnDefinitionFotoEnvioSondaje, 0, 0);
                    DataGrid.Children.Add(columnDefinitionFoto, 1, 0);
                    DataGrid.Children.Add(columnDefinitionMineralEnvioSondaje, 2, 0);
                    DataGrid.Children.Add(columnDefinitionMineral, 3, 0);

                    DataGridStack.Content = DataGrid;
                    panelSuperior.Children.Add(DataGridStack);

                    Content = panelSuperior;

                    // Returns before the photo and mineral passes, which index
                    // SondajesLogueoMineralogia[0] and so need at least one record.
                    return;
                }
                else
                {
                    // Photo pass. Boundaries start at 0, so the first gap is measured from depth
                    // 0.
                    a_alejar = 0;
                    hastaTramos = new List<hastaTramo>();


                    //hasta de mineralogia, el primer renglon del campo de este reporte inicia en 0
                    var hasta = new hastaTramo();
                    hasta.hasta = 0;
                    hastaTramos.Add(hasta);

                    // Photos are sorted in place by fDesde, so below, i and i − 1 are neighbours
                    // in depth. The mineral list is used in the order it arrives.
                    if (envioSondaje.SondajeFotoParticion.Count > 0)
                    {
                        //comparador, por si viene de base de datos desordenado
                        envioSondaje.SondajeFotoParticion.Sort((x, y) => x.fDesde.CompareTo(y.fDesde));

                        //comparo, si el primer reg de sumilla(datos de mineralogía, o sea el de abajo) es mayor que el primer registro de fotos,
                        if (envioSondaje.SondajesLogueoMineralogia.Count > 0)
                        {
                            //consulto en la consulta el primer intervalo que está en la consulta de mineralogía
                            hasta = new hastaTramo();
                            // If the first mineral record starts above the first photo, its fDesde
                            // becomes a boundary too. Example: a mineral record from 1.0 with the
                            // first photo from 3.0 adds 1.0.
                            hasta.hasta = envioSondaje.SondajesLogueoMineralogia[0].fDesde;
                            if (hasta.hasta < envioSondaje.SondajeFotoParticion[0].fDesde)
                            {
                                //lo pongo en el arreglo
                                hastaTramos.Add(hasta);
                            }
                        }

                        // Each photo contributes both its fDesde and its fHasta.
                        foreach (var itemSondaje in envioSondaje.SondajeFotoParticion)
                        {
                            hasta = new hastaTramo();
                            hasta.hasta = itemSondaje.fDesde;
                            hastaTramos.Add(hasta);
                            hasta = new hastaTramo();
                            hasta.hasta = itemSondaje.fHasta;
                            hastaTramos.Add(hasta);
                        }
                    }

                    //ordeno.
                    h_Tramos = new List<hastaTramo>();
                    if (hastaTramos.Count > 0)
                    {
                        // Depths are deduplicated and sorted, so touching intervals share one
                        // boundary. Example: 0 plus photos 0–2 and 2–5 gives {0, 2, 5}.
                        var v_Tramo = hastaTramos.DistinctBy(x => x.hasta);
                        h_Tramos = new List<hastaTramo>(v_Tramo.ToList().OrderBy(y => y.hasta).ToList());
                    }

                    // With {0, 2, 5}, rowCount is 2, one row per touching photo. With a gap, for
                    // example photos 0–2 and 3–5, the boundaries {0, 2, 3, 5} give 3, and the loop
                    // ends at the break once both photos are drawn.
                    rowCount = h_Tramos.Count() - 1;

                    // Next free row in both photo columns; rows 0 and 1 are the top line and the
                    // header.
                    var k1 = 2;

                    for (int i = 0; i < rowCount; i++)
                    {
                        a_alejar = 0;
                        // Stops once every photo has been drawn, even when extra boundaries left
                        // rowCount larger.
                        if (i >= envioSondaje.SondajeFotoParticion.Count)
                        {
                            break;
                        }

                        if (i > 0)
                        {
                            // Gap between this photo's start and the previous photo's end. A
                            // positive gap adds one blank white row to both photo columns with
                            // height FrHeight(gap). Touching or overlapping photos (gap ≤ 0) add
                            // no row.
                            a_alejar = envioSondaje.SondajeFotoParticion[i].fDesde - envioSondaje.SondajeFotoParticion[i - 1].fHasta;
                            if (a_alejar > 0)
                            {
                                #region /* Fotos */
                                columnDefinitionFotoEnvioSondaje.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });
                                columnDefinitionFoto.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });

                                lbl1 = new Label
                                { 
                                    TextColor = Color.White,
                                    BackgroundColor = Color.White
                                };
                                columnDefinitionFotoEnvioSondaje.Children.Add(lbl1, 0, k1);

                                lbl1 = new Label
                                { 
                                    TextColor = Color.White,
                                    BackgroundColor = Color.White
                                };
                                columnDefinitionFoto.Children.Add(lbl1, 0, k1);
                                #endregion

                                // k1 advances once per row appended to both photo columns, which
                                // keeps their RowDefinitions and child rows in step.
                                k1++;
                            }

                        }
                        else
                        {
                            // For the first photo the gap is measured from the smallest boundary,
                            // normally 0. The blank row gets a "0" label marking that depth.
                            a_alejar = envioSondaje.SondajeFotoParticion[i].fDesde - h_Tramos[0].hasta;

                            if (a_alejar > 0)
                            {
                                #region /* Fotos */
                                columnDefinitionFotoEnvioSondaje.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });
                                columnDefinitionFoto.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });

                                lbl1 = new Label
                                { 
                                    TextColor = Color.Black, 
                                    BackgroundColor = Color.White,
                                    VerticalTextAlignment = TextAlignment.Start, 
                                    HorizontalTextAlignment = TextAlignment.Center 
                                };
                                lbl1.Text = "0";
                                columnDefinitionFotoEnvioSondaje.Children.Add(lbl1, 0, k1);

                                lbl1 = new Label
                                { 
                                    TextColor = Color.White,
                                    BackgroundColor = Color.White
                                };
                                columnDefinitionFoto.Children.Add(lbl1, 0, k1);
                                #endregion

                                k1++;
                            }

                        }


                        double ancho = 400;


                        // Updated for every photo so the catch alert can name this interval.
                        detalleTramo = envioSondaje.SondajeFotoParticion[i].fHasta.ToString();

                        detalleTramo += ", " + envioSondaje.SondajeFotoParticion[i].fDesde.ToString();
                     

                        // The interval length gives the row height, and both photo columns use the
                        // same value. Example: 2.0 to 4.5 at pixelToCM 0.2 gives 2.5 * 100 * 0.2 =
                        // 50 px.
                        a_alejar = envioSondaje.SondajeFotoParticion[i].fHasta - envioSondaje.SondajeFotoParticion[i].fDesde;
                        ancho = FrHeight(a_alejar);
                        var anchoFoto = FrHeight(a_alejar);

                        //fotos
                        columnDefinitionFotoEnvioSondaje.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ancho) });
                        columnDefinitionFoto.RowDefinitions.Add(new RowDefinition { Height = new GridLength(anchoFoto) });

                        // Grid1 holds the two depth labels for this interval; Grid2 below holds
                        // the photo.
                        var Grid1 = new Grid
                        {
                            BackgroundColor = Color.White,
                            RowSpacing = 0,
                            ColumnSpacing = 1,
                            VerticalOptions = LayoutOptions.FillAndExpand,

                        };

                        Grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        var Grid2 = new Grid
                        {
                            BackgroundColor = Color.White,
                            RowSpacing = 0,
                            ColumnSpacing = 1,
                            VerticalOptions = LayoutOptions.FillAndExpand,

                        };

                        Grid2.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                        // The top half shows fDesde. The bottom half uses ancho − ancho/2, so the
                        // two halves add up to exactly ancho.
                        Grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ancho / 2) });
                        lbl1 = new Label
                        { 
                            TextColor = Color.Black, 
                            BackgroundColor = Color.White,
                            VerticalTextAlignment = TextAlignment.Start, 
                            HorizontalTextAlignment = TextAlignment.Center 
                        };
                        lbl1.Text = envioSondaje.SondajeFotoParticion[i].fDesde.ToString();

                        //comparo, si en el caso que sea el primer reg., no traiga el registro anterior

                        if (i > 0)
                        {
                            // The comparison is on text, not numbers. When this photo starts where
                            // the previous one ended, the top label is blanked, so the shared
                            // depth appears once, as the previous interval's bottom label.
                            var Temp = envioSondaje.SondajeFotoParticion[i].fDesde.ToString();
                            if (Temp == envioSondaje.SondajeFotoParticion[i - 1].fHasta.ToString())
                            {
                                lbl1.Text = "";
                            }
                        }

                        Grid1.Children.Add(lbl1, 0, 0);

                        Grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(ancho - (ancho / 2)) });
                        lbl1 = new Label
                        { 
                            TextColor = Color.Black, 
                            BackgroundColor = Color.White,
                            VerticalTextAlignment = TextAlignment.End, 
                            HorizontalTextAlignment = TextAlignment.Center 
                        };
                        // The bottom half shows fHasta, aligned to the lower edge.
                        lbl1.Text = envioSondaje.SondajeFotoParticion[i].fHasta.ToString();

                        Grid1.Children.Add(lbl1, 0, 1);

                        // A single star row lets the photo fill the whole interval height.
                        Grid2.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });



                        // vbFotoTestigo holds the encoded photo bytes, and the whole array is
                        // decoded.
                        var fotoRotate = envioSondaje.SondajeFotoParticion[i].vbFotoTestigo;

                        //Creacion de la imagen con los datos ya cargados
                        Android.Graphics.Bitmap Pdf1 = Android.Graphics.BitmapFactory.DecodeByteArray(fotoRotate, 0, fotoRotate.Length);

                        //Rotando la imagen 90 grados a la derecha
                        Android.Graphics.Matrix matrix = new Android.Graphics.Matrix();
                        // PostRotate(90) adds a quarter turn clockwise to the matrix.
                        matrix.PostRotate(90);
                        // The decoded and the rotated bitmap are recycled once the copy is encoded, so a
                        // hole with many photo intervals does not run out of native memory.
                        Android.Graphics.Bitmap original = Pdf1;
                        // The rotated copy is built with filtering on; after a 90° turn its width
                        // and height are swapped.
                        Pdf1 = Android.Graphics.Bitmap.CreateBitmap(Pdf1, 0, 0, Pdf1.Width, Pdf1.Height, matrix, true);
                        original.Recycle();

                        //Creando la imagen rotada
                        MemoryStream ms = new MemoryStream();
                        // The rotated bitmap is re-encoded in memory as JPEG at quality 100.
                        Pdf1.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, ms);
                        Pdf1.Recycle();
                        // fotoRotate is declared inside the loop body, so each Image's stream
                        // factory captures its own array.
                        fotoRotate = ms.ToArray();
                       
                        // FromStream gets a factory that returns a new MemoryStream on every call,
                        // so the image source can be read more than once. Aspect.Fill stretches
                        // the photo to the row height set by FrHeight.
                        img1 = new Image() { Aspect = Aspect.Fill, Source = ImageSource.FromStream(() => new MemoryStream(fotoRotate)) };


                        Grid2.Children.Add(img1, 0, 0);

                        //grid
                        columnDefinitionFotoEnvioSondaje.Children.Add(Grid1, 0, k1);

                        //foto
                        columnDefinitionFoto.Children.Add(Grid2, 0, k1);

                        //----------------------------------------------------------------//
                        k1++;
                    }


                    //cuando no tiene fotos, no comparo nada, se pinta así mismo   
                    if (envioSondaje.SondajeFotoParticion.Count == 0 && envioSondaje.SondajesLogueoMineralogia.Count > 0)
                    {
                        // When there are mineral records but no photos, one blank white cell goes
                        // into row k1 (that is, 2) of each photo column, with no RowDefinition of
                        // its own.
                        columnDefinitionFotoEnvioSondaje.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, k1);
                        columnDefinitionFoto.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, k1);

                    }
                    //si existen tanto fotos como mineralogía
                    //consulto la Parte mineral de arriba     //Parte de la foto    
                    //comparo   
                    if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoMineralogia.Count > 0)
                    {

                        // When the minerals reach deeper than the last photo, a white filler goes
                        // into the next photo row, again without its own RowDefinition.
                        if (envioSondaje.SondajesLogueoMineralogia.Max(x => x.fHasta) > envioSondaje.SondajeFotoParticion.Max(x => x.fHasta))
                        {
                            columnDefinitionFotoEnvioSondaje.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, k1);
                            columnDefinitionFoto.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, k1);
                        }
                    }
                }



                #region /* mineral */

                //aqui se define lo que sigue después del 'renglón' primario que es mineralogía
                hastaTramos = new List<hastaTramo>();

                // Mineral pass, using the same boundary scheme with the roles swapped: 0, then the
                // first photo's fDesde if it lies above the first mineral record, then every
                // mineral fDesde and fHasta.
                var hasta1 = new hastaTramo();
                hasta1.hasta = 0;
                hastaTramos.Add(hasta1);

                if (envioSondaje.SondajesLogueoMineralogia.Count > 0)
                {
                    if (envioSondaje.SondajeFotoParticion.Count > 0)
                    {
                        hasta1 = new hastaTramo();
                        hasta1.hasta = envioSondaje.SondajeFotoParticion[0].fDesde;
                        if (hasta1.hasta < envioSondaje.SondajesLogueoMineralogia[0].fDesde)
                        {
                            hastaTramos.Add(hasta1);
                        }
                    }

                    foreach (var itemSondaje in envioSondaje.SondajesLogueoMineralogia)
                    {
                        hasta1 = new hastaTramo();
                        hasta1.hasta = itemSondaje.fDesde;
                        hastaTramos.Add(hasta1);
                        hasta1 = new hastaTramo();
                        hasta1.hasta = itemSondaje.fHasta;
                        hastaTramos.Add(hasta1);
                    }
                }

                h_Tramos = new List<hastaTramo>();
                if (hastaTramos.Count > 0)
                {
                    var v_Tramo = hastaTramos.DistinctBy(x => x.hasta);
                    h_Tramos = new List<hastaTramo>(v_Tramo.ToList().OrderBy(y => y.hasta).ToList());
                }

                // rowCount is recomputed from the mineral boundaries and reused by the detail loop
                // below, so both mineral loops walk the same records.
                rowCount = h_Tramos.Count() - 1;

                // Next free row in the mineral-depth column, after the top line and the header.
                int k = 2;
                for (int i = 0; i < rowCount; i++)
                {
                    if (i >= envioSondaje.SondajesLogueoMineralogia.Count)
                    {
                        break;
                    }
                    if (i > 0)
                    {
                        // A positive gap to the previous record adds a blank row. Records are
                        // taken in list order, so index i − 1 is treated as the record above.
                        a_alejar = envioSondaje.SondajesLogueoMineralogia[i].fDesde - envioSondaje.SondajesLogueoMineralogia[i - 1].fHasta;
                        if (a_alejar > 0)
                        {
                            columnDefinitionMineralEnvioSondaje.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });

                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            columnDefinitionMineralEnvioSondaje.Children.Add(lbl1, 0, k);

                            k++;
                        }

                    }
                    else
                    {
                        // For the first record the gap is measured from the smallest boundary and
                        // labelled "0", as in the photo column.
                        a_alejar = envioSondaje.SondajesLogueoMineralogia[i].fDesde - h_Tramos[0].hasta;

                        if (a_alejar > 0)
                        {
                            columnDefinitionMineralEnvioSondaje.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });

                            lbl1 = new Label
                            {
                                TextColor = Color.Black,
                                BackgroundColor = Color.White,
                                VerticalTextAlignment = TextAlignment.Start,
                                HorizontalTextAlignment = TextAlignment.Center
                            };
                            lbl1.Text = "0";
                            columnDefinitionMineralEnvioSondaje.Children.Add(lbl1, 0, k);

                            k++;
                        }

                    }

                    double anchoMineral = 400;

                    // Updated for every record so the catch alert names the mineral interval in
                    // progress.
                    detalleTramo = envioSondaje.SondajesLogueoMineralogia[i].fHasta.ToString();

                    detalleTramo += ", " + envioSondaje.SondajesLogueoMineralogia[i].fDesde.ToString();

                    a_alejar = envioSondaje.SondajesLogueoMineralogia[i].fHasta - envioSondaje.SondajesLogueoMineralogia[i].fDesde;
                    // Same height formula as for the photos, so equal depths line up across the
                    // photo and mineral columns.
                    anchoMineral = FrHeight(a_alejar);

                    columnDefinitionMineralEnvioSondaje.RowDefinitions.Add(new RowDefinition { Height = new GridLength(anchoMineral) });

                    var grid = new Grid();
                    grid.BackgroundColor = Color.White;
                    grid.RowSpacing = 0;
                    grid.ColumnSpacing = 1;
                    grid.VerticalOptions = LayoutOptions.FillAndExpand;
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    // The record's GUID, as text, goes into each label's AutomationId; tgr1 parses
                    // it back to find the record on a double-tap.
                    var Id = envioSondaje.SondajesLogueoMineralogia[i].iIdLogueoMineralogia.ToString();

                    // The top half shows fDesde and the bottom half fHasta, split in the same way
                    // as in the photo column.
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(anchoMineral / 2) });
                    lbl1 = new Label { AutomationId = Id, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center };

                    lbl1.GestureRecognizers.Add(tgr1);
                    lbl1.Text = envioSondaje.SondajesLogueoMineralogia[i].fDesde.ToString();

                    //comparo, si en el caso que sea el primer reg., no traiga el registro anterior
                    if (i > 0)
                    {
                        // A boundary shared with the previous record is printed only once; the
                        // comparison is on text.
                        var Temp = envioSondaje.SondajesLogueoMineralogia[i].fDesde.ToString();
                        if (Temp == envioSondaje.SondajesLogueoMineralogia[i - 1].fHasta.ToString())
                        {
                            lbl1.Text = "";
                        }
                    }
                    grid.Children.Add(lbl1, 0, 0);

                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(anchoMineral - (anchoMineral / 2)) });
                    lbl1 = new Label { AutomationId = Id, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Center };

                    lbl1.GestureRecognizers.Add(tgr1);
                    lbl1.Text = envioSondaje.SondajesLogueoMineralogia[i].fHasta.ToString();
                    grid.Children.Add(lbl1, 0, 1);

                    // Each record takes one row in the mineral-depth column, and k then moves past
                    // it.
                    columnDefinitionMineralEnvioSondaje.Children.Add(grid, 0, k);

                    k++;
                }


                //comparo si no tiene mineralogia y aún quedan intervalos de fotos
                if (envioSondaje.SondajesLogueoMineralogia.Count == 0 && envioSondaje.SondajeFotoParticion.Count > 0)
                {
                    columnDefinitionMineralEnvioSondaje.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, k);
                }
                //existiendo tanto fotos como Mineralogía
                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoMineralogia.Count > 0)
                {
                    // When the photos reach deeper than the minerals, a filler cell goes into the
                    // next mineral-depth row.
                    if (envioSondaje.SondajeFotoParticion.Max(x => x.fHasta) > envioSondaje.SondajesLogueoMineralogia.Max(x => x.fHasta))
                    {
                        columnDefinitionMineralEnvioSondaje.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, k);
                    }
                }

                //detalle de mineralogía
                Grid columnDefinitionMineralDetalle = new Grid
                {
                    BackgroundColor = Color.Black,
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(80)},
                            new ColumnDefinition { Width = new GridLength(80)},
                            new ColumnDefinition { Width = new GridLength(80)},
                            new ColumnDefinition { Width = new GridLength(400)},
                        },
                    RowDefinitions =
                        {
                            new RowDefinition { Height = new GridLength(20)}
                        },
                };

                // Header captions: zone, mineral 1, its percentage, and observations. The column
                // widths 80/80/80/400 with black 1-px spacing draw the borders.
                columnDefinitionMineralDetalle.Children.Add(new Label { Text = Helpers.Idiomas.TitZonaMin, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                columnDefinitionMineralDetalle.Children.Add(new Label { Text = $"{Helpers.Idiomas.TitMineral} 1", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 1, 0);
                columnDefinitionMineralDetalle.Children.Add(new Label { Text = $"% {Helpers.Idiomas.TitMineral} 1", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 2, 0);
                columnDefinitionMineralDetalle.Children.Add(new Label { Text = $"{Helpers.Idiomas.TitObservaciones}", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 3, 0);

                // Detail row counter. Row 0 is the header, so record rows go at fila + 1.
                int fila = 0;
                // Walks the same records and gaps as the mineral-depth loop above with identical
                // FrHeight values, so each detail row sits beside its depth labels.
                for (int i = 0; i < rowCount; i++)
                {
                    if (i >= envioSondaje.SondajesLogueoMineralogia.Count)
                    {
                        break;
                    }
                    if (i > 0)
                    {
                        a_alejar = envioSondaje.SondajesLogueoMineralogia[i].fDesde - envioSondaje.SondajesLogueoMineralogia[i - 1].fHasta;
                        if (a_alejar > 0)
                        {
                            // Gap row: blank white cells in all four columns keep the black
                            // background from filling the gap.
                            columnDefinitionMineralDetalle.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });

                            columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, fila + 1);
                            columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 1, fila + 1);
                            columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 2, fila + 1);
                            columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 3, fila + 1);

                            fila++;
                        }
                    }
                    else
                    {
                        a_alejar = envioSondaje.SondajesLogueoMineralogia[i].fDesde - h_Tramos[0].hasta;

                        if (a_alejar > 0)
                        {
                            columnDefinitionMineralDetalle.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });

                            columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, fila + 1);
                            columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 1, fila + 1);
                            columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 2, fila + 1);
                            columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 3, fila + 1);

                            fila++;
                        }
                    }

                    a_alejar = envioSondaje.SondajesLogueoMineralogia[i].fHasta - envioSondaje.SondajesLogueoMineralogia[i].fDesde;

                    // The record row height comes from the record's length. Example: 10.0 to 12.0
                    // at zoom 200 gives 2 * 100 * 0.2 = 40 px.
                    columnDefinitionMineralDetalle.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });

                    var Id = envioSondaje.SondajesLogueoMineralogia[i].iIdLogueoMineralogia.ToString();
                    // The zone cell's colour comes from colorHexa. Null or empty text falls back
                    // to "White", which is never parsed.
                    var colorHexa = string.Empty;
                    colorHexa = envioSondaje.SondajesLogueoMineralogia[i].colorHexa;
                    if (string.IsNullOrEmpty(colorHexa))
                    {
                        colorHexa = "White";
                    }

                    var lblA = new Label { AutomationId = Id, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };

                    if (colorHexa != "White")
                    {
                        // Color.FromHex parses the stored colour text; only the zone cell is
                        // tinted.
                        lblA.BackgroundColor = Color.FromHex(colorHexa);
                    }

                    // All four cells carry the record id and tgr1, so a double-tap anywhere on the
                    // row opens that record.
                    lblA.GestureRecognizers.Add(tgr1);
                    lblA.Text = envioSondaje.SondajesLogueoMineralogia[i].nameZonaMinAbreviatura;
                    columnDefinitionMineralDetalle.Children.Add(lblA, 0, fila + 1);

                    var lblB = new Label { AutomationId = Id, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };

                    lblB.GestureRecognizers.Add(tgr1);
                    lblB.Text = envioSondaje.SondajesLogueoMineralogia[i].nameMineral1;
                    columnDefinitionMineralDetalle.Children.Add(lblB, 1, fila + 1);

                    var lblC = new Label { AutomationId = Id, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };

                    lblC.GestureRecognizers.Add(tgr1);
                    // The percentage is shown with the default ToString, which follows the current
                    // culture.
                    lblC.Text = envioSondaje.SondajesLogueoMineralogia[i].fPorcentajeMineral1.ToString();
                    columnDefinitionMineralDetalle.Children.Add(lblC, 2, fila + 1);

                    var lblD = new Label { AutomationId = Id, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };

                    lblD.GestureRecognizers.Add(tgr1);
                    lblD.Text = envioSondaje.SondajesLogueoMineralogia[i].vObservacion;
                    columnDefinitionMineralDetalle.Children.Add(lblD, 3, fila + 1);

                    // After each row, lbl1 points at that row's observation cell.
                    lbl1 = lblD;

                    fila++;
                }


                //comparo si no tiene mineralogia y aún quedan intervalos de fotos
                if (envioSondaje.SondajesLogueoMineralogia.Count == 0 && envioSondaje.SondajeFotoParticion.Count > 0)
                {
                    // A blank tail row whose height comes from the difference between the largest
                    // photo fHasta and the largest photo fDesde.
                    a_alejar = envioSondaje.SondajeFotoParticion.Max(x => x.fHasta) - envioSondaje.SondajeFotoParticion.Max(x => x.fDesde);
                    columnDefinitionMineralDetalle.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });

                    columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, fila + 1);
                    columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 1, fila + 1);
                    columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 2, fila + 1);
                    columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 3, fila + 1);
                }
                //existiendo tanto fotos como Mineralogía
                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoMineralogia.Count > 0)
                {
                    //comparo,  amayor
                    if (envioSondaje.SondajeFotoParticion.Max(x => x.fHasta) > envioSondaje.SondajesLogueoMineralogia.Max(x => x.fHasta))
                    {
                        // Extra blank row so the detail column reaches as deep as the photos.
                        // Example: photos to 12 and minerals to 10 at zoom 200 give 2 * 100 * 0.2
                        // = 40 px.
                        a_alejar = envioSondaje.SondajeFotoParticion.Max(x => x.fHasta) - envioSondaje.SondajesLogueoMineralogia.Max(x => x.fHasta);
                        columnDefinitionMineralDetalle.RowDefinitions.Add(new RowDefinition { Height = new GridLength(FrHeight(a_alejar)) });

                        columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 0, fila + 1);
                        columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 1, fila + 1);
                        columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 2, fila + 1);
                        columnDefinitionMineralDetalle.Children.Add(lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White }, 3, fila + 1);
                    }
                }
                #endregion

                // The detail grid goes into row 1 of the detail column, under its 1-px top line.
                columnDefinitionMineral.Children.Add(columnDefinitionMineralDetalle, 0, 1);

                // The columns are added to the log grid only now, after all their rows exist.
                DataGrid.Children.Add(columnDefinitionFotoEnvioSondaje, 0, 0);
                DataGrid.Children.Add(columnDefinitionFoto, 1, 0);
                DataGrid.Children.Add(columnDefinitionMineralEnvioSondaje, 2, 0);
                DataGrid.Children.Add(columnDefinitionMineral, 3, 0);
                //-------------------------------------------------------------------------//
                DataGridStack.Content = DataGrid;
                panelSuperior.Children.Add(DataGridStack);

                // Replaces the page content with the finished panel.
                Content = panelSuperior;
            }
            catch (Exception ex)
            {
                // The alert shows the last interval reached, as "fHasta, fDesde", followed by the
                // exception message. DisplayAlert is not awaited here because a constructor cannot
                // await.
                detalleTramo += $" | {ex.Message}";
                DisplayAlert(Helpers.Idiomas.TitPelbefenError, detalleTramo, Helpers.Idiomas.MsgOk);
            }
        }




        /// <summary>
        /// Toolbar menu dispatcher. Option 1 runs Common.General's finish command for this page, 2
        /// runs the view model's add command, and 3 starts relogging of the view model's current
        /// hole. Any other number does nothing.
        /// </summary>
        private async void ListEnvioSondajesMineralogiaDigitalPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case 1:
                    // Definir comando para regresar
                    await new Common.General().FinishCommandExecute(this);
                    break;
                case 2:
                    await ListEnvioSondajesMineralogiaDigitalViewModel.AddCommandExecute();
                    break;
                case 3:
                    await new Common.General().RelogueoCommandExecute(this, ListEnvioSondajesMineralogiaDigitalViewModel.CurrentSondaje);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Forwards each appearance to the view model with a null argument. Nothing happens if the
        /// BindingContext is not this view model type.
        /// </summary>
        protected override void OnAppearing()
        {
            var vm = BindingContext as ViewModels.Sondajes.ListEnvioSondajesMineralogiaDigitalViewModel;
            if (vm != null)
                vm.OnAppearing(null);
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so it does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Converts a depth length to a row height in pixels: length × 100 × pixelToCM, rounded to
        /// 2 decimals. Example at zoom 200 (pixelToCM 0.2): 0.35 → 35 × 0.2 = 7 px. A zero length
        /// gives 0.
        /// </summary>
        private double FrHeight(double pDistanciaTramo)
        {


            return Math.Round((pDistanciaTramo * 100) * pixelToCM, 2);
        }

        //ejecuta el botón principal de el iVisor digital
        private async void btnGenerar_Clicked(object sender, EventArgs e)
        {
            // Clamps EscalaText to 1..2000 before the scale command runs. Text that fails to parse
            // leaves value at 0 and becomes "1"; "5000" becomes "2000"; "0.5" and "-3" become "1".
            // Values inside the range are left as typed.
            try
            {
                //Validando los rangos de la escala
                var value = 0.0;

                double.TryParse(ListEnvioSondajesMineralogiaDigitalViewModel.EscalaText, out value);

                if (value == 0)
                {
                    ListEnvioSondajesMineralogiaDigitalViewModel.EscalaText = "1";
                }
                else
                {
                    if (value > 2000)
                    {
                        ListEnvioSondajesMineralogiaDigitalViewModel.EscalaText = "2000";
                    }
                    if (value < 1)
                    {
                        ListEnvioSondajesMineralogiaDigitalViewModel.EscalaText = "1";
                    }
                }

                //manda llamar GenerarEscalaCommandExecute() que es el control del ícono 'ok'
                await ListEnvioSondajesMineralogiaDigitalViewModel.GenerarEscalaCommandExecute();
            }
            catch (Exception ex)
            {
                // Errors from the clamp or from the command are shown in an alert and do not
                // escape this async void handler.
                await DisplayAlert(Helpers.Idiomas.TitPelbefenFoto, ex.Message, Helpers.Idiomas.MsgOk);


            }
        }

        /// <summary>
        /// Range check for a zoom entry: empty text becomes "1", values above 2000 become "2000",
        /// and values below 1 become "1". double.Parse throws FormatException for text that is not
        /// a number, such as a lone "-".
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            // The sender is read as an Entry; the as-cast gives null for any other type.
            var entry = sender as Entry;

            var value = entry.Text;

            if (value.Length == 0)
            {
                entry.Text = "1";
                // Returns early so the empty string is never parsed.
                return;
            }
            //Validando los rangos de la escala
            var valor = double.Parse(value);

            if (valor > 2000)
            {
                entry.Text = "2000";
            }
            if (valor < 1)
            {
                entry.Text = "1";
            }
        }

        //Eventos del slider par modificar la escala
        private async void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            (sender as Slider).Value = e.NewValue;

            // The slider value is rounded with Math.Round, which rounds halves to even (2.5 → 2),
            // and written to EscalaText before the scale command runs.
            ListEnvioSondajesMineralogiaDigitalViewModel.EscalaText = Math.Round(e.NewValue).ToString();


            //manda llamar GenerarEscalaCommandExecute() que es el control del ícono 'ok'
            await ListEnvioSondajesMineralogiaDigitalViewModel.GenerarEscalaCommandExecute();


        }

        /// <summary>
        /// Drag-stop handler hooked when the slider is created. It copies CustomSlider.SliderValue,
        /// which is already text, into EscalaText and then runs the scale command; no clamping is
        /// done here.
        /// </summary>
        private async void OnSliderStoppedDraging(object sender, EventArgs e)
        {
            var slider = (Controls.CustomSlider)sender;

            ListEnvioSondajesMineralogiaDigitalViewModel.EscalaText = slider.SliderValue;

            //manda llamar GenerarEscalaCommandExecute() que es el control del ícono 'ok'
            await ListEnvioSondajesMineralogiaDigitalViewModel.GenerarEscalaCommandExecute();
        }
    }
}
