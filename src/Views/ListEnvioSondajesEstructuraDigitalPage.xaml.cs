/*
 * Builds a scrollable depth log for one drill hole. Photo intervals with their depth labels sit
 * beside structure intervals with their own depth labels and a colored legend, and every row is as
 * tall as its interval times a scale factor. The constructor does all the layout. It turns
 * escalaView into pixelToCM, which frHeight then reads for every row height. A double tap on a
 * structure label opens the structure edit page for that entry. Scale changes from the entry and
 * button, or from the end of a slider drag, are clamped to 1..2000 and passed to the view model's
 * scale command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using Android.Graphics;
using System.IO;
using Color = Xamarin.Forms.Color;
using Matrix = Android.Graphics.Matrix;

using DrameVia.ViewModels.Sondajes;
using DrameVia.Views.Templates;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListEnvioSondajesEstructuraDigitalPage : CommonToolbarPage
    {
        /// <summary>
        /// Zoom slider, from 1 to 2000, created in the constructor; when a drag ends, its value
        /// goes to the view model as the new scale text.
        /// </summary>
        CustomSlider SliderMain;
        /// <summary>
        /// Scratch label reused for nearly every label the constructor creates; after construction
        /// it only holds the last label built.
        /// </summary>
        Label lbl1;
        /// <summary>
        /// Scratch image, reassigned for each photo interval.
        /// </summary>
        Image img1;
        /// <summary>
        /// Depth-to-height factor read by frHeight. The constructor sets it once, so changing the
        /// scale later needs a new build of the page.
        /// </summary>
        double pixelToCM;

        /// <summary>
        /// View model that is also the BindingContext. It holds CurrentSondaje and EscalaText and
        /// runs the add, scale and appearing commands.
        /// </summary>
        ListEnvioSondajesEstructuraDigitalViewModel ListEnvioSondajesEstructuraDigitalViewModel;
        /// <summary>
        /// Builds the whole page from the hole, its send data and a scale value. A scale outside
        /// 1..2000 is clamped by the slider but still used as given for row heights.
        /// </summary>
        public ListEnvioSondajesEstructuraDigitalPage(SondajeEnt sondaje, EnviarSondajesEnt envioSondaje, double escalaView = 200)
        {
            // The navigation back arrow is hidden here and OnBackButtonPressed swallows the
            // hardware key, so leaving the page goes through the menu handlers.
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            ClearToolBar();
            SecondaryMenu();
            LoadToolBarOpcionListaSondaje(false );
            // Toolbar options arrive as an int and are handled in
            // ListEnvioSondajesEstructuraDigitalPage_onMenuOpciones.
            onMenuOpciones += ListEnvioSondajesEstructuraDigitalPage_onMenuOpciones;
            ListEnvioSondajesEstructuraDigitalViewModel = new ListEnvioSondajesEstructuraDigitalViewModel(this);

            // The relogueo menu option later reads the hole back from CurrentSondaje.
            ListEnvioSondajesEstructuraDigitalViewModel.CurrentSondaje = sondaje;
            BindingContext = ListEnvioSondajesEstructuraDigitalViewModel;

            // A scale of zero or less is kept as the factor itself and is not turned into a ratio.
            pixelToCM = escalaView;

            if (escalaView > 0)
            {
                 // The factor is inversely proportional to the scale: 200 gives 4000 / 20000 =
                 // 0.2, and 100 gives 0.4, so a larger scale value draws shorter rows.
                 double escala = (4000 / (escalaView * 100));
                pixelToCM = escala;
            }

            // One shared recognizer that needs a double tap. It is attached to every depth and
            // legend label of a structure.
            var tglr_Lbl = new TapGestureRecognizer()
            {
                NumberOfTapsRequired = 2
            };
            // Only labels that carry a structure id as AutomationId get this recognizer, so
            // Guid.Parse receives that id. FirstOrDefault yields null when the id is not in
            // SondajesLogueoEstructura, and that null is what the edit page receives. EscalaText
            // is copied only when it is numeric.
            tglr_Lbl.Tapped += (s, e) =>
            {
                Label lbl = (Label)s;
                Guid iIdLogueoEstructura = Guid.Parse(lbl.AutomationId);
                LogueoEstructuraEnt LogueoEstructura = envioSondaje.SondajesLogueoEstructura.Where(x => x.iIdLogueoEstructura == iIdLogueoEstructura).FirstOrDefault();

                // The hole records this page's name before the edit page is pushed.
                sondaje.PreviusPage = "ListEnvioSondajesEstructuraDigitalPage";
                double escalaTap;
                if (double.TryParse(ListEnvioSondajesEstructuraDigitalViewModel.EscalaText, out escalaTap))
                    sondaje.EscalaText = escalaTap;
                // PushAsync is not awaited, so the handler returns before the navigation finishes.
                Navigation.PushAsync(new EnvioSondajesEstructuraPage(sondaje, LogueoEstructura, envioSondaje));
            };

            // Holds the "fHasta, fDesde" pair of the interval being drawn, so the catch block's
            // alert can say where building stopped.
            string exeption = string.Empty;
            try
            {
                // Options template placed first, at the top of the stack.
                SondajeOptionsTemplate SondajeOptionsTemplateMenu = new SondajeOptionsTemplate();


                StackLayout st = new StackLayout();
                ScrollView content = new ScrollView();


                st.Children.Add(new Grid
                {
                    RowDefinitions = {
                        new RowDefinition{ Height = GridLength.Auto }
                    },
                    ColumnDefinitions ={
                        new ColumnDefinition{ Width = GridLength.Auto }
                    },
                    Children ={
                        {SondajeOptionsTemplateMenu,0,0 }
                    }
                });


                // The picker and the entry bind by string property names, TiposLogueo,
                // SelectedItemTipoLogueo and EscalaText, so renaming those view-model properties
                // breaks the bindings without a compile error.
                Picker pickerTipo = new Picker { Title = Idiomas.TitTipo };
                pickerTipo.SetBinding(Picker.ItemsSourceProperty, "TiposLogueo");
                pickerTipo.SetBinding(Picker.SelectedItemProperty, "SelectedItemTipoLogueo");
                pickerTipo.ItemDisplayBinding = new Binding("vDescripcion", BindingMode.Default, null, null);

                Entry entryEscala = new Entry { Keyboard = Keyboard.Numeric, WidthRequest = 60 };
                entryEscala.SetBinding(Entry.TextProperty, "EscalaText");

                // Apply button. Its click handler clamps EscalaText and then runs the scale
                // command.
                Button btnGenerar = new Button { Text = " ", HorizontalOptions = LayoutOptions.CenterAndExpand, BackgroundColor = Color.FromHex("#182140"), TextColor = Color.White, Image = "ic_action_check.png" };
                btnGenerar.Clicked += btnGenerar_Clicked;

                // One 40-unit row: type label, picker, scale label, scale entry in the star
                // column, the apply button, and a 5-unit spacer column.
                var change = new Grid
                {
                    RowDefinitions = {
                        new RowDefinition { Height = new GridLength( 40) }
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength( 50) },
                        new ColumnDefinition { Width = new GridLength( 80) },
                        new ColumnDefinition { Width = new GridLength( 50) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength( 50) },
                        new ColumnDefinition { Width = new GridLength( 5) },
                    },
                    Children = {
                    { lbl1 = new Label{ Text = string.Format("{0}:",Idiomas.TitTipo), VerticalTextAlignment = TextAlignment.Center}, 0,0 },
                    { pickerTipo, 1,0 },
                    { lbl1 = new Label{ Text = string.Format("{0}:",Idiomas.TitEscala), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start }, 2,0 },
                    { entryEscala, 3,0 },
                    { btnGenerar, 4,0 },
                    }

                };

                st.Children.Add(change);


                // Zoom row: caption, minimum label, slider, maximum label.
                var zoom = new Grid
                {
                    RowDefinitions = {
                        new RowDefinition { Height = new GridLength( 20) }
                    },
                    ColumnDefinitions = {
                        new ColumnDefinition { Width = new GridLength( 50) },
                        new ColumnDefinition { Width = new GridLength( 20) },
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength( 60) },
                    }
                };

                zoom.Children.Add(new Label { Text = string.Format("{0}:", Idiomas.TitZoom), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, FontSize = 16 }, 0, 0);

                // The "1" and "2000" labels only echo the slider bounds set below and must be kept
                // in step with Minimum and Maximum by hand.
                lbl1 = new Label { Text = "1", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.End, FontSize = 13, TextColor = Color.Black };
                zoom.Children.Add(lbl1, 1, 0);

                // CustomSlider raises StopedDraging when a drag ends, so the scale command runs
                // once per drag and not for each intermediate value.
                SliderMain = new CustomSlider { Maximum = 2000, Minimum = 1, ThumbColor = Color.FromHex("#182140"), MaximumTrackColor = Color.FromHex("#182140"), MinimumTrackColor = Color.FromHex("#182140") };
                // A Xamarin.Forms slider clamps Value into Minimum..Maximum, so the thumb never
                // shows a scale outside 1..2000.
                SliderMain.Value = escalaView;
                SliderMain.StopedDraging += OnSliderStoppedDraging;
                zoom.Children.Add(SliderMain, 2, 0);

                lbl1 = new Label { Text = "2000", VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, FontSize = 13, TextColor = Color.Black };
                zoom.Children.Add(lbl1, 3, 0);

                st.Children.Add(zoom);



                // Outer four-column grid: photo depths, photos, structure depths, legend. The
                // black background showing through 1-unit spacing draws the grid lines between
                // cells.
                Grid layoutDynamic = new Grid
                {
                    Padding = 0,
                    Margin = 0,
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    BackgroundColor = Color.Black,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }, // Col 1
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }, // Col 2
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }, // Col 3
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) }, // Col 4
                    }
                };

                // Column grids all start with a 1-unit spacer row and a 20-unit header row. That
                // is why depth rows are added from row 2 on (contRow = 2).
                Grid layoutTestDynamic = new Grid
                {
                    Padding = 0,
                    Margin = 0,
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    BackgroundColor = Color.Black,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1) }, // Row 0,
                        new RowDefinition { Height = new GridLength(20) }, // Row 1
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60) },
                    }
                };

                Grid layoutContornoEstadistPhotoDymamic = new Grid
                {
                    Padding = 0,
                    Margin = 0,
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    BackgroundColor = Color.Black,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1) }, // Row 0,
                        new RowDefinition { Height = new GridLength(20) }, // Row 1
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60) },
                    }
                };

                Grid layoutContornoGL = new Grid
                {
                    Padding = 0,
                    Margin = 0,
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    BackgroundColor = Color.Black,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1) }, // Row 0,
                        new RowDefinition { Height = new GridLength(20) }, // Row 1
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(60) },
                    }
                };

                // The legend column has a single auto row below its spacer. LeyendastLayout fills
                // that row whole, with its own header and depth rows.
                Grid layoutContornoST = new Grid
                {
                    Padding = 0,
                    Margin = 0,
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    BackgroundColor = Color.Black,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(1) }, // Row 0,
                        new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }, // Row 1
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) },
                    }
                };

                layoutTestDynamic.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                layoutTestDynamic.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);

                layoutContornoEstadistPhotoDymamic.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                layoutContornoEstadistPhotoDymamic.Children.Add(new Label { Text = Idiomas.TitFoto, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);

                layoutContornoGL.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                layoutContornoGL.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 1);

                layoutContornoST.Children.Add(new Label { Text = " ", TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);


                // Reused for every gap and interval length, in depth units, before frHeight turns
                // it into a height.
                double altura = 0;
                // lista de metodo de corte de caja
                List<hastaTramo> lsthastaTramo = new List<hastaTramo>();
                lsthastaTramo = new List<hastaTramo>();

                // Without structures, only empty headers and a fixed 1000-unit white area are
                // shown. The return skips all photo and structure painting, even when photos
                // exist.
                if (envioSondaje.SondajesLogueoEstructura.Count == 0)
                {
                    Grid leyendaVacia = new Grid
                    {
                        BackgroundColor = Color.White,
                        RowSpacing = 0,
                        ColumnSpacing = 0,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition { Width = new GridLength( 80) },
                            new ColumnDefinition { Width = new GridLength( 5000) },
                        }
                    };

                    leyendaVacia.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

                    leyendaVacia.Children.Add(new Label { Text = Idiomas.TitTipoEstructura, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                    leyendaVacia.Children.Add(new Label { Text = Idiomas.TitObservaciones, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 1, 0);

                    layoutContornoST.Children.Add(leyendaVacia, 0, 1);

                    // Replaces the outer grid's auto row with a fixed height, so the empty view
                    // keeps a visible size.
                    layoutDynamic.RowDefinitions[0] = new RowDefinition { Height = new GridLength(1000) };
                    layoutDynamic.RowSpacing = 0;
                    layoutDynamic.ColumnSpacing = 0;
                    layoutDynamic.BackgroundColor = Color.White;
                    layoutTestDynamic.BackgroundColor = Color.White;
                    layoutContornoEstadistPhotoDymamic.BackgroundColor = Color.White;
                    layoutContornoGL.BackgroundColor = Color.White;
                    layoutContornoST.BackgroundColor = Color.White;

                    layoutDynamic.Children.Add(layoutTestDynamic, 0, 0);
                    layoutDynamic.Children.Add(layoutContornoEstadistPhotoDymamic, 1, 0);
                    layoutDynamic.Children.Add(layoutContornoGL, 2, 0);
                    layoutDynamic.Children.Add(layoutContornoST, 3, 0);

                    content.Content = layoutDynamic;
                    st.Children.Add(content);

                    Content = st;
                    return;
                }

                // The boundary list always starts at depth 0, so the first gap is measured from
                // the collar.
                hastaTramo _hastaTramoD = new hastaTramo();
                _hastaTramoD.hasta = 0;
                lsthastaTramo.Add(_hastaTramoD);

                // Photo rows are built only when SondajeFoto has entries, even though the rows
                // come from SondajeFotoParticion. Otherwise the list stays {0}, intEndfor is 0 and
                // the photo loop does not run.
                if (envioSondaje.SondajeFoto.Count > 0)
                {

                    // Sorts the caller's partition list in place by start depth. The gap logic
                    // below compares each partition with the one before it, so it relies on this
                    // order.
                    envioSondaje.SondajeFotoParticion.Sort((x, y) => x.fDesde.CompareTo(y.fDesde));
                    if (envioSondaje.SondajesLogueoEstructura.Count > 0 && envioSondaje.SondajeFotoParticion.Count > 0)
                    {
                        _hastaTramoD = new hastaTramo();
                        _hastaTramoD.hasta = envioSondaje.SondajesLogueoEstructura[0].fDesde;

                        // The first structure's start is added only when it lies above the first
                        // photo. It changes only the number of boundaries, and so intEndfor, never
                        // the drawn heights.
                        if (_hastaTramoD.hasta < envioSondaje.SondajeFotoParticion[0].fDesde)
                            lsthastaTramo.Add(_hastaTramoD);
                    }

                    // Each partition adds both of its ends. Contiguous partitions such as 0–1.5
                    // and 1.5–3 produce 1.5 twice, which DistinctBy then merges.
                    foreach (SondajeFotoParticionEnt item in envioSondaje.SondajeFotoParticion)
                    {

                        _hastaTramoD = new hastaTramo();
                        _hastaTramoD.hasta = item.fDesde;
                        lsthastaTramo.Add(_hastaTramoD);
                        _hastaTramoD = new hastaTramo();
                        _hastaTramoD.hasta = item.fHasta;
                        lsthastaTramo.Add(_hastaTramoD);

                    }

                }

                // PAINTING CORTE DE CAJA

                List<hastaTramo> lstOrderhastaTramo = new List<hastaTramo>();

                if (lsthastaTramo.Count > 0)
                    lstOrderhastaTramo = lsthastaTramo.DistinctBy(x => x.hasta).OrderBy(y => y.hasta).ToList();


                // One less than the number of boundaries. With only {0} the loop runs zero times.
                int intEndfor = lstOrderhastaTramo.Count() - 1;
                int contRow = 2;
                // Each pass draws an optional gap row and then the row for partition i. contRow
                // counts grid rows and is independent of i, because gap rows also take rows.
                for (int i = 0; i < intEndfor; i++)
                {
                    altura = 0;
                    // The boundary count can exceed the number of partitions, for example 4
                    // against 2 in the gapped case above, so this break stops indexing past the
                    // list.
                    if (i >= envioSondaje.SondajeFotoParticion.Count)
                        break;

                    if (i > 0)
                    {
                        // Gap between this partition's start and the previous partition's end.
                        // Only a positive gap gets a white spacer row, and it goes into both photo
                        // columns so their rows stay paired.
                        altura = envioSondaje.SondajeFotoParticion[i].fDesde - envioSondaje.SondajeFotoParticion[i - 1].fHasta;
                        if (altura > 0)
                        {
                            layoutTestDynamic.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });
                            layoutContornoEstadistPhotoDymamic.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            layoutTestDynamic.Children.Add(lbl1, 0, contRow);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            layoutContornoEstadistPhotoDymamic.Children.Add(lbl1, 0, contRow);
                            contRow++;
                        }
                    }
                    else
                    {
                        // First partition: gap from the smallest boundary, which is 0 unless
                        // depths are negative. For a first photo at 0.5 with factor 0.2, the
                        // spacer is 0.5*100*0.2 = 10 units high and labelled "0".
                        altura = envioSondaje.SondajeFotoParticion[i].fDesde - lstOrderhastaTramo[0].hasta;
                        if (altura > 0)
                        {
                            layoutTestDynamic.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });
                            layoutContornoEstadistPhotoDymamic.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });
                            lbl1 = new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center };

                            lbl1.Text = "0";

                            layoutTestDynamic.Children.Add(lbl1, 0, contRow);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            layoutContornoEstadistPhotoDymamic.Children.Add(lbl1, 0, contRow);
                            contRow++;
                        }
                    }


                    double rowHeight = 400;
                    exeption = envioSondaje.SondajeFotoParticion[i].fHasta + ", " + envioSondaje.SondajeFotoParticion[i].fDesde;
                    // Interval length sizes the row. A partition from 2.0 to 3.5 at factor 0.2
                    // gives 1.5*100*0.2 = 30 units.
                    altura = envioSondaje.SondajeFotoParticion[i].fHasta - envioSondaje.SondajeFotoParticion[i].fDesde;
                    rowHeight = frHeight(altura);

                    // The depth column and the photo column get the same height for this
                    // partition, so each photo sits level with its from/to labels.
                    layoutTestDynamic.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight) });
                    layoutContornoEstadistPhotoDymamic.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });

                    Grid layoutContornoLateral = new Grid
                    {
                        BackgroundColor = Color.White,
                        RowSpacing = 0,
                        ColumnSpacing = 1,
                        VerticalOptions = LayoutOptions.FillAndExpand

                    };

                    layoutContornoLateral.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    Grid grid1 = new Grid
                    {
                        BackgroundColor = Color.White,
                        RowSpacing = 0,
                        ColumnSpacing = 1,
                        VerticalOptions = LayoutOptions.FillAndExpand

                    };
                    grid1.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    // The row is split into a top half for the start depth and a bottom half for
                    // the end depth. rowHeight - rowHeight/2 makes the halves add up to rowHeight
                    // exactly.
                    layoutContornoLateral.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight / 2) });
                    lbl1 = new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center };
                    lbl1.Text = envioSondaje.SondajeFotoParticion[i].fDesde.ToString();
                    if (i > 0)
                    {
                        // When this start equals the previous end as text, the top label is
                        // blanked, so a shared boundary such as 1.5 is printed once, as the
                        // previous row's bottom label.
                        if (envioSondaje.SondajeFotoParticion[i].fDesde.ToString() == envioSondaje.SondajeFotoParticion[i - 1].fHasta.ToString())
                            lbl1.Text = "";
                    }
                    layoutContornoLateral.Children.Add(lbl1, 0, 0);

                    layoutContornoLateral.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight - (rowHeight / 2)) });
                    lbl1 = new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Center };
                    lbl1.Text = envioSondaje.SondajeFotoParticion[i].fHasta.ToString();

                    layoutContornoLateral.Children.Add(lbl1, 0, 1);

                    grid1.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });


                    byte[] fotoRotate = envioSondaje.SondajeFotoParticion[i].vbFotoTestigo;
                    // BitmapFactory.DecodeByteArray returns null for bytes it cannot decode. The
                    // next line then throws and the catch block shows the alert with this
                    // interval's depths.
                    Bitmap bmp = BitmapFactory.DecodeByteArray(fotoRotate, 0, fotoRotate.Length);
                    Matrix matriz = new Matrix();
                    // Rotates 90° clockwise, so the photo is turned before it is stretched into a
                    // tall, narrow row.
                    matriz.PostRotate(90);
                    // The decoded and the rotated bitmap are recycled once the copy is encoded, so a
                    // hole with many photo intervals does not run out of native memory.
                    Bitmap original = bmp;
                    bmp = Bitmap.CreateBitmap(bmp, 0, 0, bmp.Width, bmp.Height, matriz, true);
                    original.Recycle();
                    MemoryStream imageStream = new MemoryStream();
                    // Re-encoded as JPEG at quality 100. Only these bytes outlive the loop body.
                    bmp.Compress(Bitmap.CompressFormat.Jpeg, 100, imageStream);
                    bmp.Recycle();
                    // fotoRotate is declared inside the loop, so each image's stream factory below
                    // captures the bytes of its own partition.
                    fotoRotate = imageStream.ToArray();

                    // FromStream gets a factory that opens a fresh MemoryStream over the bytes
                    // each time Forms loads the image. Aspect.Fill stretches the photo to the
                    // row's size.
                    img1 = new Image { Aspect = Aspect.Fill, Source = ImageSource.FromStream(() => new MemoryStream(fotoRotate)) };


                    grid1.Children.Add(img1, 0, 0);
                    layoutTestDynamic.Children.Add(layoutContornoLateral, 0, contRow);
                    layoutContornoEstadistPhotoDymamic.Children.Add(grid1, 0, contRow);
                    contRow++;
                }

                // With structures but no photo partitions, a white label is placed at the next row
                // of both photo columns.
                if (envioSondaje.SondajeFotoParticion.Count == 0 && envioSondaje.SondajesLogueoEstructura.Count > 0)
                {
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    layoutTestDynamic.Children.Add(lbl1, 0, contRow);
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    layoutContornoEstadistPhotoDymamic.Children.Add(lbl1, 0, contRow);
                }

                // When structures reach deeper than the photos, a white label is placed below the
                // last photo row.
                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoEstructura.Count > 0)
                {
                    double pMax2Spt1 = envioSondaje.SondajesLogueoEstructura.Max(x => x.fHasta);
                    double pMax2Spt2 = envioSondaje.SondajeFotoParticion.Max(x => x.fHasta);
                    if (pMax2Spt1 > pMax2Spt2)
                    {

                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        layoutTestDynamic.Children.Add(lbl1, 0, contRow);
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        layoutContornoEstadistPhotoDymamic.Children.Add(lbl1, 0, contRow);
                    }
                }



                // PAINTING ESTRUCTURA DIGITAL

                lsthastaTramo = new List<hastaTramo>();
                _hastaTramoD = new hastaTramo();
                _hastaTramoD.hasta = 0;
                lsthastaTramo.Add(_hastaTramoD);

                if (envioSondaje.SondajesLogueoEstructura.Count > 0)
                {
                    if (envioSondaje.SondajeFotoParticion.Count > 0)
                    {
                        _hastaTramoD = new hastaTramo();
                        _hastaTramoD.hasta = envioSondaje.SondajeFotoParticion[0].fDesde;
                        if (_hastaTramoD.hasta < envioSondaje.SondajesLogueoEstructura[0].fDesde)
                            lsthastaTramo.Add(_hastaTramoD);
                    }

                    // Structure entries are used in the order they arrive. They are not sorted
                    // here, so the gap rows below assume ascending fDesde.
                    foreach (LogueoEstructuraEnt item in envioSondaje.SondajesLogueoEstructura)
                    {

                        _hastaTramoD = new hastaTramo();
                        _hastaTramoD.hasta = item.fDesde;
                        lsthastaTramo.Add(_hastaTramoD);
                        _hastaTramoD = new hastaTramo();
                        _hastaTramoD.hasta = item.fHasta;
                        lsthastaTramo.Add(_hastaTramoD);

                    }
                }



                lstOrderhastaTramo = new List<hastaTramo>();

                if (lsthastaTramo.Count > 0)
                    lstOrderhastaTramo = lsthastaTramo.DistinctBy(x => x.hasta).OrderBy(y => y.hasta).ToList();

                intEndfor = lstOrderhastaTramo.Count() - 1;
                // contRow restarts at 2 because the structure depth column is its own grid with
                // the same spacer and header rows.
                contRow = 2;
                // Same pattern as the photo loop: an optional positive gap row, then one row per
                // structure, sized by frHeight.
                for (int i = 0; i < intEndfor; i++)
                {

                    if (i >= envioSondaje.SondajesLogueoEstructura.Count)
                        break;

                    if (i > 0)
                    {
                        altura = envioSondaje.SondajesLogueoEstructura[i].fDesde - envioSondaje.SondajesLogueoEstructura[i - 1].fHasta;
                        if (altura > 0)
                        {
                            layoutContornoGL.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            layoutContornoGL.Children.Add(lbl1, 0, contRow);

                            contRow++;
                        }
                    }
                    else
                    {
                        altura = envioSondaje.SondajesLogueoEstructura[i].fDesde - lstOrderhastaTramo[0].hasta;
                        if (altura > 0)
                        {
                            layoutContornoGL.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });
                            lbl1 = new Label { TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center };

                            lbl1.Text = "0";

                            layoutContornoGL.Children.Add(lbl1, 0, contRow);

                            contRow++;
                        }
                    }


                    double rowHeight = 400;
                    exeption = envioSondaje.SondajesLogueoEstructura[i].fHasta + ", " + envioSondaje.SondajesLogueoEstructura[i].fDesde;
                    altura = envioSondaje.SondajesLogueoEstructura[i].fHasta - envioSondaje.SondajesLogueoEstructura[i].fDesde;
                    rowHeight = frHeight(altura);

                    layoutContornoGL.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight) });


                    Grid layoutContornoLateral = new Grid
                    {
                        BackgroundColor = Color.White,
                        RowSpacing = 0,
                        ColumnSpacing = 1,
                        VerticalOptions = LayoutOptions.FillAndExpand

                    };

                    layoutContornoLateral.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                    string strIdLogueoEstructura = string.Empty;
                    // The entry's id is stored as text in AutomationId, which is where the
                    // double-tap handler reads it back with Guid.Parse.
                    strIdLogueoEstructura = envioSondaje.SondajesLogueoEstructura[i].iIdLogueoEstructura.ToString();

                    layoutContornoLateral.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight / 2) });
                    lbl1 = new Label { AutomationId = strIdLogueoEstructura, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Start, HorizontalTextAlignment = TextAlignment.Center };
                    // The shared double-tap recognizer is added to both halves, so tapping the
                    // start or the end depth opens the same structure.
                    lbl1.GestureRecognizers.Add(tglr_Lbl);
                    lbl1.Text = envioSondaje.SondajesLogueoEstructura[i].fDesde.ToString();
                    if (i > 0)
                    {
                        // Blanks the start depth when it matches the previous end as text, as in
                        // the photo column.
                        if (envioSondaje.SondajesLogueoEstructura[i].fDesde.ToString() == envioSondaje.SondajesLogueoEstructura[i - 1].fHasta.ToString())
                            lbl1.Text = "";
                    }
                    layoutContornoLateral.Children.Add(lbl1, 0, 0);

                    layoutContornoLateral.RowDefinitions.Add(new RowDefinition { Height = new GridLength(rowHeight - (rowHeight / 2)) });
                    lbl1 = new Label { AutomationId = strIdLogueoEstructura, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.End, HorizontalTextAlignment = TextAlignment.Center };
                    lbl1.GestureRecognizers.Add(tglr_Lbl);
                    lbl1.Text = envioSondaje.SondajesLogueoEstructura[i].fHasta.ToString();

                    layoutContornoLateral.Children.Add(lbl1, 0, 1);

                    layoutContornoGL.Children.Add(layoutContornoLateral, 0, contRow);
                    contRow++;
                }

                // A white label fills the next row of the structure depth column in this case.
                if (envioSondaje.SondajesLogueoEstructura.Count == 0 && envioSondaje.SondajeFotoParticion.Count > 0)
                {
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    layoutContornoGL.Children.Add(lbl1, 0, contRow);
                }

                // When the photos reach deeper than the structures, a white label follows the last
                // structure row.
                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoEstructura.Count > 0)
                {
                    double pMax2Spt1 = envioSondaje.SondajeFotoParticion.Max(x => x.fHasta);
                    double pMax2Spt2 = envioSondaje.SondajesLogueoEstructura.Max(x => x.fHasta);
                    if (pMax2Spt1 > pMax2Spt2)
                    {
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        layoutContornoGL.Children.Add(lbl1, 0, contRow);
                    }
                }


                // GRID LEYENDA FINAL
                Grid LeyendastLayout = new Grid
                {
                    BackgroundColor = Color.Black,
                    RowSpacing = 1,
                    ColumnSpacing = 1,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength( 80) }, // Col A
                        new ColumnDefinition { Width = new GridLength( 400) }, // Col B
                    }
                };

                RowDefinition rowDefinition = new RowDefinition();
                rowDefinition.Height = new GridLength(20);
                LeyendastLayout.RowDefinitions.Add(rowDefinition);

                LeyendastLayout.Children.Add(new Label { Text = Idiomas.TitTipoEstructura, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 0, 0);
                LeyendastLayout.Children.Add(new Label { Text = Idiomas.TitObservaciones, TextColor = Color.Black, BackgroundColor = Color.LightGray }, 1, 0);


                // Counts legend rows after the header, so children go to i1Row + 1.
                int i1Row = 0;

                // Reuses intEndfor from the structure boundaries and the same gap rules. The
                // legend therefore gets the same rows, with the same heights, as the structure
                // depth column.
                for (int i = 0; i < intEndfor; i++)
                {
                    if (i >= envioSondaje.SondajesLogueoEstructura.Count)
                        break;

                    if (i > 0)
                    {
                        altura = envioSondaje.SondajesLogueoEstructura[i].fDesde - envioSondaje.SondajesLogueoEstructura[i - 1].fHasta;
                        if (altura > 0)
                        {
                            // A positive gap adds a white row, with matching height, in both
                            // legend columns.
                            LeyendastLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            LeyendastLayout.Children.Add(lbl1, 0, i1Row + 1);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            LeyendastLayout.Children.Add(lbl1, 1, i1Row + 1);
                            i1Row += 1;

                        }
                    }
                    else
                    {
                        altura = envioSondaje.SondajesLogueoEstructura[i].fDesde - lstOrderhastaTramo[0].hasta;
                        if (altura > 0)
                        {
                            LeyendastLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            LeyendastLayout.Children.Add(lbl1, 0, i1Row + 1);
                            lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                            LeyendastLayout.Children.Add(lbl1, 1, i1Row + 1);
                            i1Row += 1;
                        }
                    }

                    // Each structure's legend row has the same frHeight as its depth row in the
                    // depth column.
                    altura = envioSondaje.SondajesLogueoEstructura[i].fHasta - envioSondaje.SondajesLogueoEstructura[i].fDesde;


                    LeyendastLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });

                    string strIdLogueoEstructura = string.Empty;
                    strIdLogueoEstructura = envioSondaje.SondajesLogueoEstructura[i].iIdLogueoEstructura.ToString();

                    string sColor = string.Empty;
                    sColor = envioSondaje.SondajesLogueoEstructura[i].colorHexa;

                    // A missing color falls back to the "White" marker, and the label keeps its
                    // white background. Any other value is parsed with Color.FromHex.
                    if (string.IsNullOrEmpty(sColor))
                        sColor = "White";

                    lbl1 = new Label { AutomationId = strIdLogueoEstructura, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };

                    if (sColor != "White")
                        lbl1.BackgroundColor = Color.FromHex(sColor);

                    // The type and observation labels carry the id and the double-tap recognizer
                    // too, so they also open the structure editor.
                    lbl1.GestureRecognizers.Add(tglr_Lbl);
                    lbl1.Text = envioSondaje.SondajesLogueoEstructura[i].nameEstructura;
                    LeyendastLayout.Children.Add(lbl1, 0, i1Row + 1);

                    lbl1 = new Label { AutomationId = strIdLogueoEstructura, TextColor = Color.Black, BackgroundColor = Color.White, VerticalTextAlignment = TextAlignment.Center };
                    lbl1.GestureRecognizers.Add(tglr_Lbl);

                    lbl1.Text = envioSondaje.SondajesLogueoEstructura[i].vObservacion;
                    LeyendastLayout.Children.Add(lbl1, 1, i1Row + 1);
                    i1Row += 1;


                }



                if (envioSondaje.SondajesLogueoEstructura.Count == 0 && envioSondaje.SondajeFotoParticion.Count > 0)
                {
                    double max1 = envioSondaje.SondajeFotoParticion.Max(x => x.fHasta);
                    double min1 = envioSondaje.SondajeFotoParticion.Max(x => x.fDesde);
                    altura = max1 - min1;

                    LeyendastLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    LeyendastLayout.Children.Add(lbl1, 0, i1Row + 1);
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    LeyendastLayout.Children.Add(lbl1, 1, i1Row + 1);
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    LeyendastLayout.Children.Add(lbl1, 2, i1Row + 1);
                    lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                    LeyendastLayout.Children.Add(lbl1, 3, i1Row + 1);
                }

                // When photos end deeper than structures, a white filler row of the extra depth
                // extends the legend. Photos ending at 12.0 and structures at 10.0 give
                // 2.0*100*0.2 = 40 units at factor 0.2.
                if (envioSondaje.SondajeFotoParticion.Count > 0 && envioSondaje.SondajesLogueoEstructura.Count > 0)
                {
                    double pMax2Spt1 = envioSondaje.SondajeFotoParticion.Max(x => x.fHasta);
                    double pMax2Spt2 = envioSondaje.SondajesLogueoEstructura.Max(x => x.fHasta);
                    if (pMax2Spt1 > pMax2Spt2)
                    {
                        altura = pMax2Spt1 - pMax2Spt2;

                        LeyendastLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(frHeight(altura)) });
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        LeyendastLayout.Children.Add(lbl1, 0, i1Row + 1);
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        LeyendastLayout.Children.Add(lbl1, 1, i1Row + 1);
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        LeyendastLayout.Children.Add(lbl1, 2, i1Row + 1);
                        lbl1 = new Label { TextColor = Color.White, BackgroundColor = Color.White };
                        LeyendastLayout.Children.Add(lbl1, 3, i1Row + 1);
                    }
                }


                // The legend goes into row 1 of the legend column, below its 1-unit spacer.
                layoutContornoST.Children.Add(LeyendastLayout, 0, 1);

                // The four columns are attached only after every row is built, and the page's
                // Content is replaced only if no exception occurred.
                layoutDynamic.Children.Add(layoutTestDynamic, 0, 0);
                layoutDynamic.Children.Add(layoutContornoEstadistPhotoDymamic, 1, 0);
                layoutDynamic.Children.Add(layoutContornoGL, 2, 0);
                layoutDynamic.Children.Add(layoutContornoST, 3, 0);

                content.Content = layoutDynamic;

                st.Children.Add(content);

                Content = st;

            }
            catch (Exception ex)
            {
                // The alert joins the depths of the interval being processed and the exception
                // message, for example "3.5, 2 | message".
                exeption = exeption + " | " + ex.Message;

                // Not awaited, because this runs in the constructor. Content keeps what
                // InitializeComponent set, since the built stack was never assigned.
                DisplayAlert(Idiomas.TitPelbefenError, exeption, Idiomas.MsgOk);
            }
        }
        /// <summary>
        /// Toolbar dispatch: 1 finishes through the shared helper, 2 adds a structure through the
        /// view model, 3 relogs the current hole. Any other value does nothing.
        /// </summary>
        async void ListEnvioSondajesEstructuraDigitalPage_onMenuOpciones(int opcion)
        {

            switch (opcion)
            {
                case 1:
                    await new DrameVia.Common.General().FinishCommandExecute(this);
                    break;
                case 2:
                    // NUEVO ESTRUCTURA DIGITAL
                    await ListEnvioSondajesEstructuraDigitalViewModel.AddCommandExecute();

                    break;
                case 3:
                    // RELOGUEO
                    await new DrameVia.Common.General().RelogueoCommandExecute(this, ListEnvioSondajesEstructuraDigitalViewModel.CurrentSondaje);
                    break;
            }
        }
        /// <summary>
        /// Passes appearance to the view model with a null argument, but only when the
        /// BindingContext is still this page's view model type.
        /// </summary>
        protected override void OnAppearing()
        {
            var mainPage = this.BindingContext as ListEnvioSondajesEstructuraDigitalViewModel;

            if (mainPage != null)
                mainPage.OnAppearing(null);

        }

        /// <summary>
        /// Returning true consumes the hardware back button, so it never pops this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        /// <summary>
        /// Converts an interval length into a row height, rounded to 2 decimals: 1.5 m at factor
        /// 0.2 gives 1.5*100*0.2 = 30. A factor of 0 gives zero-height rows.
        /// </summary>
        private double frHeight(double pDistanciaTramo) {
            return Math.Round(pDistanciaTramo * 100 * pixelToCM, 2); }
        /// <summary>
        /// Clamps EscalaText into 1..2000 before running the scale command. "2500" becomes "2000",
        /// "-5" and "0.5" become "1", and text that does not parse leaves data at 0, which also
        /// becomes "1".
        /// </summary>
        async void btnGenerar_Clicked(object sender, EventArgs e)
        {
            try
            {
                double data = 0;

                double.TryParse(ListEnvioSondajesEstructuraDigitalViewModel.EscalaText, out data);

                if (data == 0)
                {
                    ListEnvioSondajesEstructuraDigitalViewModel.EscalaText = "1";
                }
                else
                {
                    if (data > 2000)
                    {
                        ListEnvioSondajesEstructuraDigitalViewModel.EscalaText = "2000";
                    }
                    if (data < 1)
                    {
                        ListEnvioSondajesEstructuraDigitalViewModel.EscalaText = "1";
                    }
                }


                await ListEnvioSondajesEstructuraDigitalViewModel.GenerarEscalaCommandExecute();
            }
            catch (Exception ex)
            {
                await DisplayAlert(Idiomas.TitPelbefenFoto, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Resets empty text to "1" and clamps parsed values to 1..2000. double.Parse throws on
        /// non-numeric text instead of resetting it.
        /// </summary>
        void OnTextChanged(object sender, EventArgs e)
        {
            Entry bindable = sender as Entry;
            string text = bindable.Text;
            if (text.Length == 0)
            {
                bindable.Text = "1";
            }
            else
            {
                double data = double.Parse(text);
                if (data > 2000)
                {
                    bindable.Text = "2000";
                }
                if (data < 1)
                {
                    bindable.Text = "1";
                }
            }
        }

        /// <summary>
        /// Rounds the new slider value into EscalaText and runs the scale command on each value
        /// change.
        /// </summary>
        async void OnSliderValueChanged(object sender, ValueChangedEventArgs e)
        {
            Slider slider = sender as Slider;
            slider.Value = e.NewValue;



            ListEnvioSondajesEstructuraDigitalViewModel.EscalaText = Math.Round(e.NewValue).ToString();
            await ListEnvioSondajesEstructuraDigitalViewModel.GenerarEscalaCommandExecute();
        }

        /// <summary>
        /// Takes the slider's own SliderValue string as is, with no clamping or rounding, then runs
        /// the scale command once per finished drag.
        /// </summary>
        async void OnSliderStoppedDraging(object sender, EventArgs e)
        {
            CustomSlider slider = (CustomSlider)sender;

            ListEnvioSondajesEstructuraDigitalViewModel.EscalaText = slider.SliderValue;
            await ListEnvioSondajesEstructuraDigitalViewModel.GenerarEscalaCommandExecute();
        }
    }
}
