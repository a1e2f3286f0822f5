/*
 * Builds a list-cell template that shows each bound item's vDescripcion text in one full-width
 * label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.Controls;
using DrameVia.ViewModels;
using System.Net.Http;
using Newtonsoft.Json;
using ZXing;
using DrameVia.Views.Templates;
using Telerik.XamarinForms.Chart;
using Telerik.XamarinForms.PdfViewer;
using Telerik.Windows.Documents.Spreadsheet.Model;
using Telerik.Windows.Documents.Spreadsheet.FormatProviders;
using Plugin.FilePicker;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Common.Data;

namespace DrameVia.Views
{
    public partial class EnvioSondajeIDPage : CommonToolbarPage
    {
        /// <summary>
        /// Chains to the page's one-argument constructor, passing null as its argument.
        /// </summary>
        public EnvioSondajeIDPage() : this(null)
        {
        }

        private static DataTemplate CrearPlantillaDescripcion()
        {
            // The factory runs for each cell created, so every row gets its own grid and label
            // instead of sharing views.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var label = new Label
                {
                    Margin = new Thickness(5),
                    FontSize = 14,
                    TextColor = Color.Black
                };
                // The path resolves against each cell's binding context, so the bound item needs a
                // member named exactly vDescripcion.
                label.SetBinding(Label.TextProperty, "vDescripcion");
                grid.Children.Add(label);

                return new ViewCell { View = grid };
            });
        }
    }
}
