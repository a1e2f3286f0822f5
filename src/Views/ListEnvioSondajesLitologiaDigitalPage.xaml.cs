/*
 * Builds, entirely in code, a scrolling depth log for one sondaje. Photo intervals from
 * SondajeFotoParticion and logged intervals from SondajesLogueoLitologia become bands whose pixel
 * height comes from frHeight, so columns of depth labels, rotated photos and a four-column
 * description table line up by depth. The constructor does all the layout once, with a factor
 * derived from escalaView. The scale entry, the check button and the slider feed a new scale back
 * by writing EscalaText on the view model and calling GenerarEscalaCommandExecute. Double-tapping
 * a depth label or a table cell finds its interval through the Guid kept in AutomationId and
 * pushes EnvioSondajesLitologiaPage for it. A layout exception is caught and shown in an alert
 * together with the depths of the interval being processed.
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
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajesLitologiaDigitalPage : CommonToolbarPage
    {

        /// <summary>
        /// Zoom slider with a range of 1 to 2000, starting at the constructor's escalaView. When a
        /// drag ends, its value is written to the view model and the scale is regenerated.
        /// </summary>
        CustomSlider SliderMain;
        /// <summary>
        /// Scratch reference reused for nearly every label the constructor creates. After
        /// construction it holds only the last one made, so it does not identify any particular
        /// control.
        /// </summary>
        Label lbl1;
        /// <summary>
        /// Scratch reference to the most recently created photo Image.
        /// </summary>
        Image img1;
        /// <summary>
        /// Factor that frHeight multiplies by to turn an interval length into pixels. It is set
        /// only in the constructor from escalaView; the scale controls on this page do not change
        /// it.
        /// </summary>
        double pixelToCM;

        /// <summary>
        /// Bound as BindingContext. It holds EscalaText, which the entry, the button and the slider
        /// handlers write before asking it to regenerate, and CurrentSondaje, which menu option 3
        /// uses.
        /// </summary>
        ListEnvioSondajesLitologiaDigitalViewModel ListEnvioSondajesLitologiaDigitalViewModel;

        /// <summary>
        /// Builds the whole page from the sondaje and its envioSondaje lists. escalaView (default
        /// 200) sets both the pixel factor used for every band and the slider's starting value.
        /// </summary>
        public ListEnvioSondajesLitologiaDigitalPage(SondajeEnt sondaje,EnviarSondajesEnt envioSondaje, double escalaView=200)
        {
            // Hides the navigation bar's back arrow. OnBackButtonPressed also swallows the
            // hardware back key, so the page is left through the menu options instead.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            ClearToolBar();
            SecondaryMenu();
            LoadToolBarOpcionListaSondaje(false);

            // Menu selections arrive as an integer option and are dispatched in
            // ListEnvioSondajesLitologiaDigitalPage_onMenuOpciones.
            onMenuOpciones += ListEnvioSondajesLitologiaDigitalPage_onMenuOpciones;

            // The view model receives the page itself. CurrentSondaje is stored so that menu
            // option 3 can pass it to the relogueo command.
            ListEnvioSondajesLitologiaDigitalViewModel = new ListEnvioSondajesLitologiaDigitalViewModel(this);
            ListEnvioSondajesLitologiaDigitalViewModel.CurrentSondaje = sondaje;

            // Set before the controls below are built, so the picker and entry bindings resolve
            // against this view model once those controls join the page content.
            BindingContext = ListEnvioSondajesLitologiaDigitalViewModel;

            // With escalaView of zero or less, the raw value becomes the factor, so every height
            // from frHeight comes out zero or below.
            pixelToCM = escalaView;

            if (escalaView>0)
            {
                // For escalaView 200, 4000 / (200 * 100) = 0.2, so frHeight turns a length of 1.5
                // into 1.5 * 100 * 0.2 = 30 pixels. escalaView 1 gives a factor of 40, so a larger
                // escalaView draws the whole log smaller.
                var PixelCM = (4000 / (escalaView * 100));
                pixelToCM = PixelCM;
            }

            var tapGestureRecognizerImg = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 2
            };
            
            tapGestureRecognizerImg.Tapped += (s, e) => {
                var t = (Image)s;
                var iIdLogueoLitologia = Guid.Parse(t.AutomationId);
                var logueoLitologia = envioSondaje.SondajesLogueoLitologia.Where(x => x.iIdLogueoLitologia == iIdLogueoLitologia).FirstOrDefault();
                sondaje.PreviusPage = "ListEnvioSondajesLitologiaDigitalPage";
                // The current scale is copied onto the sondaje handed to the edit page, when
                // EscalaText holds a number in the current culture.
                if (double.TryParse(ListEnvioSondajesLitologiaDigitalViewModel.EscalaText, out double escalaImg))
                    sondaje.EscalaText = escalaImg;
                Navigation.PushAsync(new EnvioSondajesLitologiaPage(sondaje, logueoLitologia,envioSondaje));
            };

            // One double-tap recognizer is shared by every depth label and table cell of the
            // logged intervals. The sender tells the handler which label was tapped.
            var tapGestureRecognizerLbl = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 2
            };

            tapGestureRecognizerLbl.Tapped += (s, e) => {
                // The label's AutomationId carries the interval's iIdLogueoLitologia as text.
                // Guid.Parse throws if it is not a Guid, and FirstOrDefault yields null when no
                // interval in the list has that id.
                var t = (Label)s;
                var iIdLogueoLitologia = Guid.Parse(t.AutomationId);
                var logueoLitologia = envioSondaje.SondajesLogueoLitologia.Where(x => x.iIdLogueoLitologia == iIdLogueoLitologia).FirstOrDefault();
                // Marks this page as the origin on the sondaje that is passed along. The scale is
                // carried over only when EscalaText parses as a number in the current culture;
                // otherwise the sondaje keeps its previous EscalaText.
                sondaje.PreviusPage = "ListEnvioSondajesLitologiaDigitalPage";
                if (double.TryParse(ListEnvioSondajesLitologiaDigitalViewModel.EscalaText, out double escalaLbl))
                {
                    sondaje.EscalaText = escalaLbl;
                }
                // PushAsync is not awaited, so the handler returns at once. When the pushed page
                // is popped, OnAppearing runs again and calls the view model's OnAppearing.
                Navigation.PushAsync(new EnvioSondajesLitologiaPage(sondaje, logueoLitologia,envioSondaje));
            };

            // Holds the end and start depths of the interval being laid out. The catch block
            // appends the exception message, so the alert shows which interval was in progress
            // when the layout failed.
            var varDebug = string.Empty;
            try
            {

                #region Creación Controles

                var SondajeOptionsTemplate = new Templates.SondajeOptionsTemplate();

                StackLayout mainStackLayout = new StackLayout();

                var scrollView = new ScrollView();
                // Header row that holds the SondajeOptionsTemplate at its natural size, above the
                // toolbar.
                var mainGridHeader = new Grid
                {
                    RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                    ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Auto } }
                };
                mainGridHeader.Children.Add(SondajeOptionsTemplate);
                mainStackLayout.Children.Add(mainGridHeader);

                // Toolbar row, 40 pixels high, with six columns: type label, type picker, scale
                // label, scale entry taking the remaining width, check button, and a 5-pixel right
                // margin.
                var mainGridToolBar = new Grid();
                mainGridToolBar.HeightRequest = 40;
                mainGridToolBar.MinimumHeightRequest = 40;

                mainGridToolBar.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Absolute) });

                mainGridToolBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                mainGridToolBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) });
                mainGridToolBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                mainGridToolBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                mainGridToolBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                mainGridToolBar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Absolute) });

                mainGridToolBar.Children.Add(lbl1 = new Label { Text = $"{Idiomas.TitTipo}:", VerticalTextAlignment=TextAlignment.Center}, 0, 0);

                // The picker lists TiposLogueo, shows each item's vDescripcion, and writes the
                // chosen item back to SelectedItemTipoLogueo through the default two-way binding.
                Picker pickerSondaje = new Picker { Title = Idiomas.TitTipo };
                pickerSondaje.SetBinding(Picker.ItemsSourceProperty, "TiposLogueo");
                pickerSondaje.SetBinding(Picker.SelectedItemProperty, $"SelectedItemTipoLogueo");
                pickerSondaje.ItemDisplayBinding = new Binding("vDescripcion");


                mainGridToolBar.Children.Add(pickerSondaje, 1, 0);

                mainGridToolBar.Children.Add(lbl1 = new Label { Text = $"{ Idiomas.TitEscala}:", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment=TextAlignment.Start }, 2,0);
                // The numeric keyboard only shapes the soft keyboard, so the text can still be
                // anything. Entry.Text binds two-way, so typed text reaches EscalaText, and a
                // value clamped by btnGenerar_Clicked shows back in the entry.
                Entry entryEscala = new Entry { Keyboard = Keyboard.Numeric, WidthRequest = 60, Margin = 0 };
                entryEscala.SetBinding(Entry.TextProperty, "EscalaText");
                mainGridToolBar.Children.Add(entryEscala, 3, 0);
                // The text is a single space, so the icon is the button's visible content.
                // Clicking clamps EscalaText to the range 1 to 2000 and regenerates the scale.
                var btnAgregarVariable = new Button
                {
                    Text = " ",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    BackgroundColor = Color.FromHex("#182140"),
                    TextColor = Color.White,
                    Image = (FileImageSource)("ic_action_check.png")
                };
                btnAgregarVariable.Clicked += btnGenerar_Clicked;
                mainGridToolBar.Children.Add(btnAgregarVariable, 4, 0);
                mainStackLayout.Children.Add(mainGridToolBar);

                // Zoom row: a caption, the fixed end labels 1 and 2000 on either side, and the
                // slider between them in the star column.
                var mainGridSliderEscala = new Grid();

                mainGridSliderEscala.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) });

                mainGridSliderEscala.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50, GridUnitType.Absolute) });
                mainGridSliderEscala.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(20, GridUnitType.Absolute) });
                mainGridSliderEscala.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                mainGridSliderEscala.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) });


                mainGridSliderEscala.Children.Add(new Label { Text = $"{ Idiomas.TitZoom}:", VerticalTextAlignment =TextAlignment.Center,
                                                                              HorizontalTextAlignment = TextAlignment.Start,FontSize=16}, 0, 0);


                mainGridSliderEscala.Children.Add(lbl1 = new Label { Text = $"1", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.End,
                                                              FontSize = 13, TextColor=Color.Black}, 1, 0);


                // Maximum is assigned before Minimum. Xamarin.Forms requires Minimum to stay below
                // the current Maximum, whose default is 1, so setting Minimum to 1 first would
                // throw.
                SliderMain = new CustomSlider
                {
                    Maximum = 2000,
                    Minimum = 1,
                    ThumbColor = Color.FromHex("#182140"),

                    MaximumTrackColor = Color.FromHex("#182140"),
                    MinimumTrackColor = Color.FromHex("#182140")
                };
                // Xamarin.Forms coerces Value into the 1 to 2000 range, so an escalaView of 0
                // shows as 1 on the slider, while pixelToCM was derived from the raw value.
                SliderMain.Value = escalaView;
                // Only the end of a drag is handled, so the view model regenerates once per
                // gesture rather than for every intermediate value.
                SliderMain.StopedDraging += OnSliderStoppedDraging;
                mainGridSliderEscala.Children.Add(SliderMain, 2, 0);

                mainGridSliderEscala.Children.Add(lbl1 = new Label { Text = $"2000", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start,
                                                              FontSize=13,TextColor=Color.Black}, 3, 0);

                mainStackLayout.Children.Add(mainGridSliderEscala);

                #endregion

                #region Tipografía

                // Outer log grid. The black background shows through the 1-pixel row and column
                // spacing and draws the lines between columns. Columns 0 to 3 receive the photo
                // depth labels, the photos, the logged-interval depths and the description table.
                Grid gridLogGeo = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    RowSpacing = 1,
                    ColumnSpacing=1,
                    BackgroundColor = Color.Black,
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                        }
                };

                // Each side column starts with a 1-pixel row and a 20-pixel header row, so its
                // first data row (index 2) begins 1 + 1 + 20 + 1 = 23 pixels down. gridLogMig's
                // first data row starts at that same offset inside gridLogueoLitologia's second
                // row.
                Grid gridFotoTestigo = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    RowSpacing = 1,
                    ColumnSpacing=1,
                    BackgroundColor = Color.Black,
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                                       new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) } },
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) }
                        }
                };

                Grid gridLogMiLitologico = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    RowSpacing = 1,
                    ColumnSpacing=1,
                    BackgroundColor = Color.Black,
                    RowDefinitions = {  new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                                        new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) }, },
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) }
                        }
                };

                Grid gridHastaTramo = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    RowSpacing = 1,
                    ColumnSpacing=1,
                    BackgroundColor = Color.Black,
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                                       new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) }  },
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(60, GridUnitType.Absolute) }
                        }
                };

                // Holds the description table in its star row. Its 1-pixel top row matches the top
                // row of the side columns, which keeps the vertical offsets equal.
                Grid gridLogueoLitologia = new Grid
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    Padding = new Thickness(0, 0, 0, 0),
                    RowSpacing = 1,
                    ColumnSpacing=1,
                    BackgroundColor = Color.Black,
                    RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Absolute) },
                                       new RowDefinition { Height = new GridLength(1, GridUnitType.Star) }  },
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                        }
                };

                // Header cells are grey. Only the photo column shows a caption, TitFoto; the other
                // columns get a single space.
                gridFotoTestigo.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                gridFotoTestigo.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);
                gridLogMiLitologico.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                gridLogMiLitologico.Children.Add(new Label { Text = Idiomas.TitFoto, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);
                gridHastaTramo.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                gridHastaTramo.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);
                gridLogueoLitologia.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);

                // Boundary lists collect 0 plus every start and end depth. After duplicates are
                // removed and the depths are sorted, their count minus one bounds how many bands
                // each loop tries.
                double pDistanciaTramo = 0;
                var listFrReferenciaGlg = new List<hastaTramo>();
                var listAux = new List<hastaTramo>();

                // With no logged intervals, the page shows only the table header inside a fixed
                // 1000-pixel white log and returns here. Photo intervals are therefore not drawn
                // in this case, even when some exist.
                if (envioSondaje.SondajesLogueoLitologia.Count == 0)
                {
                    var gridPruena = new Grid()
                    {
                        BackgroundColor = Color.White,
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(120, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(400, GridUnitType.Absolute) }
                        },
                        RowDefinitions = { new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) } },
                    };

                    gridPruena.Children.Add(new Label { Text = Idiomas.TitLitologia, TextColor = Color.Black,BackgroundColor=Color.LightGray }, 0, 0);
                    gridPruena.Children.Add(new Label { Text = Idiomas.TitSubTipo, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 1, 0);
                    gridPruena.Children.Add(new Label { Text =Idiomas.TitComposicion, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 2, 0);
                    gridPruena.Children.Add(new Label { Text = Idiomas.TitObservaciones, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 3, 0);
                    gridLogueoLitologia.Children.Add(gridPruena, 0, 1);

                    // Spacing is removed and every background is turned white, so no black
                    // separator lines appear around the empty columns.
                    gridLogGeo.RowDefinitions[0] = new RowDefinition { Height = new GridLength(1000, GridUnitType.Absolute) };
                    gridLogGeo.RowSpacing = 0;
                    gridLogGeo.ColumnSpacing = 0;

                    gridLogGeo.BackgroundColor = Color.White;
                    gridFotoTestigo.BackgroundColor = Color.White;
                    gridLogMiLitologico.BackgroundColor = Color.White;
                    gridHastaTramo.BackgroundColor = Color.White;
                    gridLogueoLitologia.BackgroundColor = Color.White;

                    gridLogGeo.Children.Add(gridFotoTestigo, 0, 0);
                    gridLogGeo.Children.Add(gridLogMiLitologico, 1, 0);
                    gridLogGeo.Children.Add(gridHastaTramo, 2, 0);
                    gridLogGeo.Children.Add(gridLogueoLitologia, 3, 0);

                    scrollView.Content = gridLogGeo;
                    mainStackLayout.Children.Add(scrollView);
                    Content = mainStackLayout;
                    return;
                }
                #region ORO

                #region Foto Testigo

                // Photo boundaries are 0, the first logged interval's start when it lies above the
                // first photo, and each photo's start and end.
                pDistanciaTramo = 0;
                listFrReferenciaGlg = new List<hastaTramo>();
                var ptFotoTestigo = new hastaTramo();
                ptFotoTestigo.hasta = 0;
                listFrReferenciaGlg.Add(ptFotoTestigo);

                if (envioSondaje.SondajeFotoParticion.Count > 0)
                {
                    if (envioSondaje.SondajeFotoParticion.Count > 0)
                    {
                        // Sorting reorders envioSondaje.SondajeFotoParticion in place. The loop
                        // below and the later Max calls read the sorted list, and index 0 is then
                        // the photo with the smallest start.
                        envioSondaje.SondajeFotoParticion.Sort((x, y) => x.fDesde.CompareTo(y.fDesde));
                    }
                    if (envioSondaje.SondajesLogueoLitologia.Count > 0)
                    {
                        ptFotoTestigo = new hastaTramo();
                        // Index 0 of SondajesLogueoLitologia is taken as the list stands; this
                        // class never sorts the logged list.
                        ptFotoTestigo.hasta = envioSondaje.SondajesLogueoLitologia[0].fDesde;
                        if (ptFotoTestigo.hasta< envioSondaje.SondajeFotoParticion[0].fDesde)
                        {
                            listFrReferenciaGlg.Add(ptFotoTestigo);
                        }
                    }

                    foreach (var item in envioSondaje.SondajeFotoParticion)
                    {
                        ptFotoTestigo = new hastaTramo();
                        ptFotoTestigo.hasta = item.fDesde;
                        listFrReferenciaGlg.Add(ptFotoTestigo);

                        ptFotoTestigo = new hastaTramo();
                        ptFotoTestigo.hasta = item.fHasta;
                        listFrReferenciaGlg.Add(ptFotoTestigo);
                    }
                }

                listAux = new List<hastaTramo>();
                if (listFrReferenciaGlg.Count > 0)
                {
                    // DistinctBy drops repeated depths, so contiguous intervals share one
                    // boundary. Photos 2-4 and 4-7, with the first logged interval starting at 1,
                    // give the boundaries 0, 1, 2, 4, 7.
                    var data = listFrReferenciaGlg.DistinctBy(x => x.hasta);
                    listAux = new List<hastaTramo>(data.OrderBy(y =>y.hasta).ToList());
                }

                // Upper bound for the loop. In the example above it is 4, but the break stops
                // after the two photos, so at most one band is drawn per photo.
                var countFotoTestigo = listAux.Count()-1;
                // Rows 0 and 1 are the spacer and header rows, so bands start at row 2.
                var gridRowCountFotoTestigo = 2;

                for (int i = 0; i < countFotoTestigo; i++)
                {
                    pDistanciaTramo = 0;
                    if (i >= envioSondaje.SondajeFotoParticion.Count)
                    {
                        break;
                    }

                    // Before each later photo, a blank white row fills any gap since the previous
                    // photo's end; a gap of zero or less adds no row. At factor 0.2, a gap from 4
                    // to 4.5 gives 0.5 * 100 * 0.2 = 10 pixels.
                    if (i > 0)
                    {
                        pDistanciaTramo = envioSondaje.SondajeFotoParticion[i].fDesde - envioSondaje.SondajeFotoParticion[i - 1].fHasta;
                        if (pDistanciaTramo > 0)
                        {
                            gridFotoTestigo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });
                            gridLogMiLitologico.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });

                            lbl1 = new Label { TextColor = Color.White, BackgroundColor=Color.White};
                            gridFotoTestigo.Children.Add(lbl1, 0, gridRowCountFotoTestigo);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridLogMiLitologico.Children.Add(lbl1, 0, gridRowCountFotoTestigo);

                            gridRowCountFotoTestigo += 1;
                        }
                    }
                    else
                    {
                        // For the first photo, the gap is measured from the smallest boundary,
                        // which is 0 unless some depth is negative. The row is labelled 0 at its
                        // top, as the start of the depth axis.
                        pDistanciaTramo = envioSondaje.SondajeFotoParticion[i].fDesde - listAux[0].hasta;
                        if (pDistanciaTramo > 0)
                        {
                            gridFotoTestigo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });
                            gridLogMiLitologico.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });

                            lbl1 = new Label { TextColor = Color.Black, BackgroundColor = Color.White,VerticalTextAlignment=TextAlignment.Start,HorizontalTextAlignment=TextAlignment.Center };
                            lbl1.Text = "0";
                            gridFotoTestigo.Children.Add(lbl1, 0, gridRowCountFotoTestigo);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridLogMiLitologico.Children.Add(lbl1, 0, gridRowCountFotoTestigo);

                            gridRowCountFotoTestigo += 1;
                        }
                    }

                    // Band height: a photo from 2 to 4 at factor 0.2 is 2 * 100 * 0.2 = 40 pixels.
                    // The same height is used in both photo columns, so the depth labels and the
                    // image stay level.
                    double distancia = 400;
                    // Written before the image is decoded, so a decoding failure reports this
                    // interval's end and start depths in the alert.
                    varDebug = envioSondaje.SondajeFotoParticion[i].fHasta.ToString();
                    varDebug += ", " + envioSondaje.SondajeFotoParticion[i].fDesde.ToString();

                    pDistanciaTramo = envioSondaje.SondajeFotoParticion[i].fHasta - envioSondaje.SondajeFotoParticion[i].fDesde;
                    distancia = frHeight(pDistanciaTramo);

                    gridFotoTestigo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(distancia, GridUnitType.Absolute) });
                    gridLogMiLitologico.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });

                    // Depth-label band for the photo column. The start depth is aligned to the top
                    // of the first half, and the end depth to the bottom of the second half.
                    var gridFase = new Grid()
                    {
                        BackgroundColor = Color.White,
                        ColumnSpacing = 1,
                        RowSpacing = 0,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    gridFase.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    var gridFaseNum = new Grid()
                    {
                        BackgroundColor = Color.White,
                        ColumnSpacing = 1,
                        RowSpacing = 0,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    gridFaseNum.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                    // The second half is distancia minus the first, so the two rows add up to
                    // exactly distancia. For 41 pixels, that is 20.5 and 20.5.
                    gridFase.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Convert.ToDouble(distancia / 2), GridUnitType.Absolute) });
                    lbl1 = new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center };
                    lbl1.Text = envioSondaje.SondajeFotoParticion[i].fDesde.ToString();
                    // When this photo's start prints the same as the previous photo's end, the
                    // start label is blanked, so a shared depth such as 4 appears only once, at
                    // the bottom of the previous band. The comparison is between formatted
                    // strings.
                    if (i>0)
                    {
                        var antesI = envioSondaje.SondajeFotoParticion[i].fDesde.ToString();
                        if (antesI == envioSondaje.SondajeFotoParticion[i-1].fHasta.ToString())
                        {
                            lbl1.Text = "";
                        }
                    }


                    gridFase.Children.Add(lbl1, 0, 0);

                    gridFase.RowDefinitions.Add(new RowDefinition { Height = new GridLength(distancia - Convert.ToDouble(distancia / 2), GridUnitType.Absolute) });
                    lbl1 = new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Center };

                    lbl1.Text = envioSondaje.SondajeFotoParticion[i].fHasta.ToString();
                    gridFase.Children.Add(lbl1, 0, 1);
                    gridFaseNum.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                    // The bytes are decoded with Android's BitmapFactory, which ties this page to
                    // Android. Null bytes throw at Length, and bytes that do not decode give a
                    // null bitmap that fails on its first use; both cases reach the catch, with
                    // varDebug set.
                    byte[] fotoRotate = envioSondaje.SondajeFotoParticion[i].vbFotoTestigo;
                    Android.Graphics.Bitmap bmp = Android.Graphics.BitmapFactory.DecodeByteArray(fotoRotate, 0, fotoRotate.Length);

                    // Rotated 90 degrees by the matrix, with filtering enabled in CreateBitmap.
                    Android.Graphics.Matrix matrix = new Android.Graphics.Matrix();
                    matrix.PostRotate(90);
                    // The decoded and the rotated bitmap are recycled once the copy is encoded, so a
                    // hole with many photo intervals does not run out of native memory.
                    Android.Graphics.Bitmap original = bmp;
                    bmp = Android.Graphics.Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matrix, true);
                    original.Recycle();
                    // Compress runs before the rotated bitmap is recycled, because a recycled
                    // bitmap can no longer be read. The JPEG bytes at quality 100 are all that the
                    // Image keeps.
                    var ms = new MemoryStream();
                    bmp.Compress(Android.Graphics.Bitmap.CompressFormat.Jpeg, 100, ms);
                    bmp.Recycle();
                    fotoRotate = ms.ToArray();

                    // fotoRotate is declared inside the loop, so each lambda captures its own
                    // array. The factory opens a fresh stream on every call, and Aspect.Fill
                    // stretches the photo to the band's width and height.
                    img1 = new Image { Source = ImageSource.FromStream(() => new MemoryStream(fotoRotate)), Aspect = Aspect.Fill };
                    gridFaseNum.Children.Add(img1, 0, 0);

                    // The depth labels and the photo go in the same row index of their two
                    // columns, whose row heights were added in step above.
                    gridFotoTestigo.Children.Add(gridFase, 0, gridRowCountFotoTestigo);
                    gridLogMiLitologico.Children.Add(gridFaseNum, 0, gridRowCountFotoTestigo);

                    gridRowCountFotoTestigo += 1;
                }

                // A white filler label goes in the next row index, past the explicitly sized rows,
                // so the column shows white below instead of the black grid background. Here this
                // happens when there are no photos at all.
                if (envioSondaje.SondajeFotoParticion.Count==0 && envioSondaje.SondajesLogueoLitologia.Count>0)
                {
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    gridFotoTestigo.Children.Add(lbl1, 0, gridRowCountFotoTestigo);
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    gridLogMiLitologico.Children.Add(lbl1, 0, gridRowCountFotoTestigo);
                }

                // The same filler is added when the logged intervals reach deeper than the deepest
                // photo end, for example logs to 12 and photos to 10.
                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoLitologia.Count > 0)
                {
                    if (envioSondaje.SondajesLogueoLitologia.Max(x=>x.fHasta)> envioSondaje.SondajeFotoParticion.Max(x=>x.fHasta))
                    {
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        gridFotoTestigo.Children.Add(lbl1, 0, gridRowCountFotoTestigo);
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        gridLogMiLitologico.Children.Add(lbl1, 0, gridRowCountFotoTestigo);
                    }
                }

                #endregion

                #region Nueva Tolerancia por Litologia

                // Logged-interval boundaries, built the same way with the roles swapped: 0, the
                // first photo's start when it lies above the first logged interval, and each
                // interval's start and end.
                pDistanciaTramo = 0;
                listFrReferenciaGlg = new List<hastaTramo>();
                ptFotoTestigo = new hastaTramo();
                ptFotoTestigo.hasta = 0;
                listFrReferenciaGlg.Add(ptFotoTestigo);

                if (envioSondaje.SondajesLogueoLitologia.Count > 0)
                {
                    if (envioSondaje.SondajeFotoParticion.Count > 0)
                    {
                        ptFotoTestigo = new hastaTramo();
                        ptFotoTestigo.hasta = envioSondaje.SondajeFotoParticion[0].fDesde;
                        if (ptFotoTestigo.hasta < envioSondaje.SondajesLogueoLitologia[0].fDesde)
                        {
                            listFrReferenciaGlg.Add(ptFotoTestigo);
                        }
                    }

                    foreach (var item in envioSondaje.SondajesLogueoLitologia)
                    {
                        ptFotoTestigo = new hastaTramo();
                        ptFotoTestigo.hasta = item.fDesde;
                        listFrReferenciaGlg.Add(ptFotoTestigo);

                        ptFotoTestigo = new hastaTramo();
                        ptFotoTestigo.hasta = item.fHasta;
                        listFrReferenciaGlg.Add(ptFotoTestigo);
                    }
                }

                listAux = new List<hastaTramo>();
                if (listFrReferenciaGlg.Count > 0)
                {
                    var data = listFrReferenciaGlg.DistinctBy(x => x.hasta);

                    listAux = new List<hastaTramo>(data.OrderBy(y => y.hasta).ToList());
                } 

                // Number of bands to try; the break stops at the list size. Intervals that repeat
                // both ends of another collapse into fewer boundaries: 0-2 listed twice gives only
                // 0 and 2, so a single band is drawn.
                var countGlg = listAux.Count() - 1;
                var gridRowCountGlg = 2;

                for (int i = 0; i < countGlg; i++)
                {
                    if (i >= envioSondaje.SondajesLogueoLitologia.Count)
                    {
                        break;
                    }

                    // Gap rows mirror the photo section. They are blank white when an interval
                    // starts below the previous end, and labelled 0 for a gap above the first
                    // interval.
                    if (i > 0)
                    {
                        pDistanciaTramo = envioSondaje.SondajesLogueoLitologia[i].fDesde - envioSondaje.SondajesLogueoLitologia[i - 1].fHasta;
                        if (pDistanciaTramo > 0)
                        {
                            gridHastaTramo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridHastaTramo.Children.Add(lbl1, 0, gridRowCountGlg);
                            gridRowCountGlg += 1;
                        }
                    }
                    else
                    {
                        pDistanciaTramo = envioSondaje.SondajesLogueoLitologia[i].fDesde - listAux[0].hasta;
                        if (pDistanciaTramo > 0)
                        {
                            gridHastaTramo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });

                            lbl1 = new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center };
                            lbl1.Text = "0";
                            gridHastaTramo.Children.Add(lbl1, 0, gridRowCountGlg);


                            gridRowCountGlg += 1;
                        }
                    }

                    // Band height of this logged interval. The table section below uses the same
                    // frHeight value, so its row lines up with this band.
                    double distancia = 400;
                    varDebug = envioSondaje.SondajesLogueoLitologia[i].fHasta.ToString();
                    varDebug += ", " + envioSondaje.SondajesLogueoLitologia[i].fDesde.ToString();

                    pDistanciaTramo = envioSondaje.SondajesLogueoLitologia[i].fHasta - envioSondaje.SondajesLogueoLitologia[i].fDesde;
                    distancia = frHeight(pDistanciaTramo);

                    gridHastaTramo.RowDefinitions.Add(new RowDefinition { Height = new GridLength(distancia, GridUnitType.Absolute) });
                

                    var gridFase = new Grid()
                    {
                        BackgroundColor = Color.White,
                        ColumnSpacing = 1,
                        RowSpacing = 0,
                        VerticalOptions = LayoutOptions.FillAndExpand
                    };
                    gridFase.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    // The interval's Guid, as text, goes into AutomationId on both depth labels,
                    // so the shared tap handler can find the interval again.
                    string iIdLogueoLitologia = string.Empty;
                    iIdLogueoLitologia = envioSondaje.SondajesLogueoLitologia[i].iIdLogueoLitologia.ToString();

                    var colorLg = string.Empty;
                    colorLg = envioSondaje.SondajesLogueoLitologia[i].colorHexa;
                    if (string.IsNullOrEmpty(colorLg))
                    {
                        colorLg = "White";
                    }

                    gridFase.RowDefinitions.Add(new RowDefinition { Height = new GridLength(Convert.ToDouble(distancia / 2), GridUnitType.Absolute) });
                    lbl1 = new Label { AutomationId = iIdLogueoLitologia, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center };
                    lbl1.GestureRecognizers.Add(tapGestureRecognizerLbl);
                    lbl1.Text = envioSondaje.SondajesLogueoLitologia[i].fDesde.ToString();
                    // A start depth that prints the same as the previous interval's end is
                    // blanked, so a contiguous boundary shows once.
                    if (i>0)
                    {
                        var antesI = envioSondaje.SondajesLogueoLitologia[i].fDesde.ToString();
                        if (antesI== envioSondaje.SondajesLogueoLitologia[i-1].fHasta.ToString())
                        {
                            lbl1.Text = "";
                        }
                    }

                    gridFase.Children.Add(lbl1, 0, 0);

                    gridFase.RowDefinitions.Add(new RowDefinition { Height = new GridLength(distancia - Convert.ToDouble(distancia / 2), GridUnitType.Absolute) });
                    lbl1 = new Label { AutomationId = iIdLogueoLitologia, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Center };
                    lbl1.GestureRecognizers.Add(tapGestureRecognizerLbl);
                    lbl1.Text = envioSondaje.SondajesLogueoLitologia[i].fHasta.ToString();
                    gridFase.Children.Add(lbl1, 0, 1);

                    // The band goes at the running row index, which starts at 2 below the spacer
                    // and header rows.
                    gridHastaTramo.Children.Add(gridFase, 0, gridRowCountGlg);

                    gridRowCountGlg += 1;
                }

                if (envioSondaje.SondajesLogueoLitologia.Count == 0 && envioSondaje.SondajeFotoParticion.Count>0)
                {
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    gridHastaTramo.Children.Add(lbl1, 0, gridRowCountGlg);
                }

                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoLitologia.Count > 0)
                {
                    // A filler label is added in the depth column when the photos reach deeper
                    // than the logged intervals.
                    if (envioSondaje.SondajeFotoParticion.Max(x => x.fHasta) > envioSondaje.SondajesLogueoLitologia.Max(x => x.fHasta))
                    {
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        gridHastaTramo.Children.Add(lbl1, 0, gridRowCountGlg);
                    }
                }


                #endregion

                #region Logueo LiTilogico

                // Description table with a 20-pixel header row and four columns of 80, 80, 120 and
                // 400 pixels. The black background showing through the 1-pixel spacing draws the
                // cell borders.
                var gridLogMig = new Grid
                {
                    BackgroundColor = Color.Black,
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(80, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(120, GridUnitType.Absolute) },
                            new ColumnDefinition { Width = new GridLength(400, GridUnitType.Absolute) }
                        },
                    RowDefinitions = { new RowDefinition { Height = new GridLength(20, GridUnitType.Absolute) } },
                };

                gridLogMig.Children.Add(new Label { Text = Idiomas.TitLitologia, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                gridLogMig.Children.Add(new Label { Text = Idiomas.TitSubTipo, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 1, 0);
                gridLogMig.Children.Add(new Label { Text = Idiomas.TitComposicion, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 2, 0);
                gridLogMig.Children.Add(new Label { Text = Idiomas.TitObservaciones, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 3, 0);

                // iAuxRow counts the data rows already placed. Each row goes at iAuxRow + 1
                // because row 0 is the header.
                int iAuxRow = 0;
                for (int i = 0; i < countGlg; i++)
                {
                    if (i >= envioSondaje.SondajesLogueoLitologia.Count)
                    {
                        break;
                    }

                    // Gap rows use the same conditions and frHeight values as the depth column, so
                    // each table row lines up with its band there. Every gap row is four blank
                    // white cells.
                    if (i > 0)
                    {
                        pDistanciaTramo = envioSondaje.SondajesLogueoLitologia[i].fDesde - envioSondaje.SondajesLogueoLitologia[i - 1].fHasta;
                        if (pDistanciaTramo > 0)
                        {
                            gridLogMig.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridLogMig.Children.Add(lbl1, 0, iAuxRow + 1);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridLogMig.Children.Add(lbl1, 1, iAuxRow + 1);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridLogMig.Children.Add(lbl1, 2, iAuxRow + 1);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridLogMig.Children.Add(lbl1, 3, iAuxRow + 1);
                            iAuxRow += 1;
                        }
                    }
                    else
                    {
                        pDistanciaTramo = envioSondaje.SondajesLogueoLitologia[i].fDesde - listAux[0].hasta;
                        if (pDistanciaTramo > 0)
                        {
                            gridLogMig.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridLogMig.Children.Add(lbl1, 0, iAuxRow + 1);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridLogMig.Children.Add(lbl1, 1, iAuxRow + 1);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridLogMig.Children.Add(lbl1, 2, iAuxRow + 1);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            gridLogMig.Children.Add(lbl1, 3, iAuxRow + 1);
                            iAuxRow += 1;
                        }
                    }

                    // Band row for the interval, with the same height as its band in the depth
                    // column.
                    pDistanciaTramo = envioSondaje.SondajesLogueoLitologia[i].fHasta - envioSondaje.SondajesLogueoLitologia[i].fDesde;
                    gridLogMig.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });
                    string iIdLogueoLitologia = string.Empty;
                    iIdLogueoLitologia = envioSondaje.SondajesLogueoLitologia[i].iIdLogueoLitologia.ToString();

                    var colorLg = string.Empty;
                    colorLg = envioSondaje.SondajesLogueoLitologia[i].colorHexa;
                    if (string.IsNullOrEmpty(colorLg))
                    {
                        colorLg = "White";
                    }

                    // The Litologia cell takes the interval's colorHexa as its background through
                    // Color.FromHex. A null or empty value leaves the cell white.
                    lbl1 = new Label { AutomationId = iIdLogueoLitologia, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
                    if (colorLg != "White")
                    {
                        lbl1.BackgroundColor = Color.FromHex(colorLg);
                    }
                    // Every cell of the band carries the Guid in AutomationId and the shared
                    // recognizer, so a double-tap anywhere in the row opens the same interval.
                    lbl1.GestureRecognizers.Add(tapGestureRecognizerLbl);
                    lbl1.Text = envioSondaje.SondajesLogueoLitologia[i].litologiaName;
                    gridLogMig.Children.Add(lbl1, 0, iAuxRow + 1);

                    lbl1 = new Label { AutomationId = iIdLogueoLitologia, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
                    lbl1.GestureRecognizers.Add(tapGestureRecognizerLbl);
                    lbl1.Text = envioSondaje.SondajesLogueoLitologia[i].subTipoName;
                    gridLogMig.Children.Add(lbl1, 1, iAuxRow + 1);

                    lbl1 = new Label { AutomationId = iIdLogueoLitologia, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
                    lbl1.GestureRecognizers.Add(tapGestureRecognizerLbl);
                    lbl1.Text = envioSondaje.SondajesLogueoLitologia[i].composicionName;
                    gridLogMig.Children.Add(lbl1, 2, iAuxRow + 1);

                    lbl1 = new Label { AutomationId = iIdLogueoLitologia, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
                    lbl1.GestureRecognizers.Add(tapGestureRecognizerLbl);
                    lbl1.Text = envioSondaje.SondajesLogueoLitologia[i].vObservacion;
                    gridLogMig.Children.Add(lbl1, 3, iAuxRow + 1);

                    iAuxRow += 1;
                }

                if (envioSondaje.SondajesLogueoLitologia.Count == 0 && envioSondaje.SondajeFotoParticion.Count > 0)
                {
                    pDistanciaTramo = envioSondaje.SondajeFotoParticion.Max(x => x.fHasta)- envioSondaje.SondajeFotoParticion.Max(x => x.fDesde);
                    gridLogMig.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    gridLogMig.Children.Add(lbl1, 0, iAuxRow + 1);
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    gridLogMig.Children.Add(lbl1, 1, iAuxRow + 1);
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    gridLogMig.Children.Add(lbl1, 2, iAuxRow + 1);
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    gridLogMig.Children.Add(lbl1, 3, iAuxRow + 1);

                }

                // When the photos reach deeper than the logged intervals, a blank row of
                // frHeight(difference) extends the table. Photos to 10 and logs to 8 give 2 * 100
                // * 0.2 = 40 pixels at factor 0.2.
                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoLitologia.Count > 0)
                {
                    if (envioSondaje.SondajeFotoParticion.Max(x => x.fHasta) > envioSondaje.SondajesLogueoLitologia.Max(x => x.fHasta))
                    {
                        pDistanciaTramo = envioSondaje.SondajeFotoParticion.Max(x => x.fHasta) - envioSondaje.SondajesLogueoLitologia.Max(x => x.fHasta);
                        gridLogMig.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(pDistanciaTramo), GridUnitType.Absolute) });
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        gridLogMig.Children.Add(lbl1, 0, iAuxRow + 1);
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        gridLogMig.Children.Add(lbl1, 1, iAuxRow + 1);
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        gridLogMig.Children.Add(lbl1, 2, iAuxRow + 1);
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        gridLogMig.Children.Add(lbl1, 3, iAuxRow + 1);
                    }
                }

                #endregion
                // The table sits under the 1-pixel spacer row. The four columns then fill the
                // first four of gridLogGeo's star columns.
                gridLogueoLitologia.Children.Add(gridLogMig, 0, 1);

                gridLogGeo.Children.Add(gridFotoTestigo, 0, 0);
                gridLogGeo.Children.Add(gridLogMiLitologico, 1, 0);
                gridLogGeo.Children.Add(gridHastaTramo, 2, 0);
                gridLogGeo.Children.Add(gridLogueoLitologia, 3, 0);

                // The whole log scrolls vertically inside the ScrollView, while the header,
                // toolbar and zoom rows above it stay in place.
                scrollView.Content = gridLogGeo;
                mainStackLayout.Children.Add(scrollView);

                Content = mainStackLayout;

                #endregion

                #endregion

            }
            catch (Exception ex)
            {
                // A constructor cannot await, so the alert is started and construction ends. The
                // try block never assigned Content in this path, so the page keeps what
                // InitializeComponent set.
                varDebug = varDebug + " | " + ex.Message;
                DisplayAlert(Idiomas.TitPelbefenError, varDebug, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Option 1 finishes through General().FinishCommandExecute, option 2 runs the view model's
        /// add command, and option 3 starts a relogueo of CurrentSondaje. Any other number does
        /// nothing.
        /// </summary>
        private async void ListEnvioSondajesLitologiaDigitalPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case 1:
                    await new General().FinishCommandExecute(this);
                    break;
                case 2:
                    await ListEnvioSondajesLitologiaDigitalViewModel.AddCommandExecute();
                    break;
                case 3:
                    await new General().RelogueoCommandExecute(this, ListEnvioSondajesLitologiaDigitalViewModel.CurrentSondaje);
                    break;
            }
        }

        /// <summary>
        /// Runs each time the page becomes visible, including the return from the edit page that a
        /// double-tap pushes, and forwards to the view model's OnAppearing.
        /// </summary>
        protected override void OnAppearing()
        {
            if (BindingContext is ListEnvioSondajesLitologiaDigitalViewModel viewModel)
            {
                viewModel.OnAppearing();
            }
        }

        /// <summary>
        /// Returning true consumes the hardware back key, so it does not pop this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        /// <summary>
        /// Pixel height for a depth difference: difference * 100 * pixelToCM, rounded to two
        /// decimals. At pixelToCM 0.2, a difference of 0.333 gives 33.3 * 0.2 = 6.66.
        /// </summary>
        double frHeight(double pDistanciaTramo)
        {
            return Math.Round((pDistanciaTramo * 100) * pixelToCM, 2);
        }

        /// <summary>
        /// Clamps EscalaText to the range 1 to 2000 before regenerating. Text that does not parse
        /// and a literal 0 both become 1, 3500 becomes 2000, 0.5 and -5 become 1, and 350 is left
        /// as typed.
        /// </summary>
        private async void btnGenerar_Clicked(object sender, EventArgs e)
        {
            try
            {
                double data = 0;
                double.TryParse(ListEnvioSondajesLitologiaDigitalViewModel.EscalaText, out data);
                if (data == 0)
                {
                    ListEnvioSondajesLitologiaDigitalViewModel.EscalaText = "1";
                }
                else
                {
                    if (data > 2000)
                    {
                        ListEnvioSondajesLitologiaDigitalViewModel.EscalaText = "2000";
                    }

                    if (data<1)
                    {
                        ListEnvioSondajesLitologiaDigitalViewModel.EscalaText = "1";
                    }
                }
                // Runs the view model's scale command with whatever EscalaText ended as. An
                // exception from it is shown in an alert instead of escaping this async void
                // handler.
                await ListEnvioSondajesLitologiaDigitalViewModel.GenerarEscalaCommandExecute();
            }
            catch (Exception ex)
            {
                await DisplayAlert(Idiomas.TitPelbefenFoto, ex.Message, Idiomas.MsgOk);
                return;
            }
        }

        /// <summary>
        /// Clamps an Entry's text: empty becomes 1, above 2000 becomes 2000, and below 1 becomes 1.
        /// double.Parse uses the current culture and throws on text that is not a number.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            var current = sender as Entry;
            var data = current.Text;
            if (data.Length == 0)
            {
                current.Text = "1";
                return;
            }

            if (double.Parse(data) > 2000)
            {
                current.Text = "2000";
            }

            if (double.Parse(data)<1)
            {
                current.Text = "1";
            }

        }

        /// <summary>
        /// Writes the rounded slider value as the scale text and regenerates. Math.Round rounds
        /// halves to even, so 2.5 becomes 2 and 3.5 becomes 4, while 123.6 becomes 124.
        /// </summary>
        private async void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            var slider = sender as Slider;
            slider.Value = e.NewValue;
            ListEnvioSondajesLitologiaDigitalViewModel.EscalaText = Math.Round(e.NewValue).ToString();
            await ListEnvioSondajesLitologiaDigitalViewModel.GenerarEscalaCommandExecute();
        }

        /// <summary>
        /// CustomSlider's SliderValue text is copied as given into EscalaText, and the scale is
        /// regenerated once for each finished drag.
        /// </summary>
        private async void OnSliderStoppedDraging(object sender, EventArgs e)
        {
            var slider = (CustomSlider)sender;
            ListEnvioSondajesLitologiaDigitalViewModel.EscalaText = slider.SliderValue;
            await ListEnvioSondajesLitologiaDigitalViewModel.GenerarEscalaCommandExecute();
        }
    }
}
