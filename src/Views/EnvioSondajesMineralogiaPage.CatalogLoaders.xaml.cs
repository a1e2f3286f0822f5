/*
 * Fills ten mineral pickers and ten style pickers with catalog lists when the page is built. The
 * constructor creates the XAML controls first, then runs one loader per catalog. Each loader
 * fetches its list once and gives that same list to all ten of its pickers, showing each item's
 * vDescripcion. Load errors are logged and not rethrown, so the page still opens. A static helper
 * builds a cell template that shows vDescripcion in a full-width label.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Telerik.XamarinForms.Effects.Keyboard;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesMineralogiaPage : Controls.CommonToolbarPage
    {
        public EnvioSondajesMineralogiaPage()
        {
            // This must run before the loaders, because they assign to the ddl controls declared
            // in XAML, which do not exist until then.
            InitializeComponent();

            // Each loader catches its own exceptions, so a failed mineral query does not stop the
            // style catalog from loading.
            loadMinerales();

            loadEstilo();
        }

        private void loadMinerales()
        {
            try
            {
                // One list reference is shared by all ten pickers, so every picker offers
                // identical options.
                List<Minerales> minerales = minerales_bo.pa_ConsultarMineralesMovil(MemoryData.archivo, 1);

                ddlMineral1.ItemsSource = minerales;
                // DisplayMemberPath must name a property of Minerales, or the picker cannot show
                // text for each item.
                ddlMineral1.DisplayMemberPath = "vDescripcion";

                ddlMineral2.ItemsSource = minerales;
                ddlMineral2.DisplayMemberPath = "vDescripcion";

                ddlMineral3.ItemsSource = minerales;
                ddlMineral3.DisplayMemberPath = "vDescripcion";

                ddlMineral4.ItemsSource = minerales;
                ddlMineral4.DisplayMemberPath = "vDescripcion";

                ddlMineral5.ItemsSource = minerales;
                ddlMineral5.DisplayMemberPath = "vDescripcion";

                ddlMineral6.ItemsSource = minerales;
                ddlMineral6.DisplayMemberPath = "vDescripcion";

                ddlMineral7.ItemsSource = minerales;
                ddlMineral7.DisplayMemberPath = "vDescripcion";

                ddlMineral8.ItemsSource = minerales;
                ddlMineral8.DisplayMemberPath = "vDescripcion";

                ddlMineral9.ItemsSource = minerales;
                ddlMineral9.DisplayMemberPath = "vDescripcion";

                ddlMineral10.ItemsSource = minerales;
                ddlMineral10.DisplayMemberPath = "vDescripcion";
            }
            catch (Exception ex)
            {
                // The method name comes from reflection. If the exception arises partway through,
                // the pickers assigned earlier keep their items and the later ones stay empty.
                log_bo.Inserta(Parameters.FormNameLog, MethodInfo.GetCurrentMethod().Name, Log.Error, ex.ToString(), "");
            }
        }

        private void loadEstilo()
        {
            try
            {
                // This repeats the mineral pattern: one query, and its single list is shared by
                // all ten style pickers.
                List<Estilo> estilo = estilo_bo.pa_ConsultarEstiloMovil(MemoryData.archivo, 1);

                ddlEstilo1.ItemsSource = estilo;
                ddlEstilo1.DisplayMemberPath = "vDescripcion";

                ddlEstilo2.ItemsSource = estilo;
                ddlEstilo2.DisplayMemberPath = "vDescripcion";

                ddlEstilo3.ItemsSource = estilo;
                ddlEstilo3.DisplayMemberPath = "vDescripcion";

                ddlEstilo4.ItemsSource = estilo;
                ddlEstilo4.DisplayMemberPath = "vDescripcion";

                ddlEstilo5.ItemsSource = estilo;
                ddlEstilo5.DisplayMemberPath = "vDescripcion";

                ddlEstilo6.ItemsSource = estilo;
                ddlEstilo6.DisplayMemberPath = "vDescripcion";

                ddlEstilo7.ItemsSource = estilo;
                ddlEstilo7.DisplayMemberPath = "vDescripcion";

                ddlEstilo8.ItemsSource = estilo;
                ddlEstilo8.DisplayMemberPath = "vDescripcion";

                ddlEstilo9.ItemsSource = estilo;
                ddlEstilo9.DisplayMemberPath = "vDescripcion";

                ddlEstilo10.ItemsSource = estilo;
                ddlEstilo10.DisplayMemberPath = "vDescripcion";
            }
            catch (Exception ex)
            {
                // As in loadMinerales, the error is logged and swallowed, so the constructor
                // completes.
                log_bo.Inserta(Parameters.FormNameLog, MethodInfo.GetCurrentMethod().Name, Log.Error, ex.ToString(), "");
            }
        }

        private static DataTemplate crearPlantillaDescripcion()
        {
            // The lambda runs once per cell, so each item gets a fresh grid and label. The binding
            // resolves against that item's vDescripcion.
            return new DataTemplate(() =>
            {
                Grid grid = new Grid();
                // A single star-sized column lets the label span the full row width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                Label label = new Label
                {
                    Margin = new Thickness(5),
                    FontSize = 14,
                    TextColor = Color.Black
                };
                label.SetBinding(Label.TextProperty, "vDescripcion");

                grid.Children.Add(label);

                // Wrapping the grid in a ViewCell makes the template produce a cell.
                return new ViewCell { View = grid };
            });
        }
    }
}
