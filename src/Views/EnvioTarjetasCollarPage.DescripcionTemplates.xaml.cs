/*
 * Builds four list-row templates for the page, each producing a single-column cell whose label
 * shows a bound description. Every template calls the same static factory when it creates content,
 * so each row gets its own new grid and label.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DrameVia.Controls;

namespace DrameVia.Views
{
    
    public partial class EnvioTarjetasCollarPage : CommonToolbarPage
    {
        /// <summary>
        /// The four fields are separate template objects that all yield the same layout.
        /// </summary>
        readonly DataTemplate _plantillaDescripcion1 = new DataTemplate(() => CrearCeldaDescripcion());
        readonly DataTemplate _plantillaDescripcion2 = new DataTemplate(() => CrearCeldaDescripcion());
        readonly DataTemplate _plantillaDescripcion3 = new DataTemplate(() => CrearCeldaDescripcion());
        readonly DataTemplate _plantillaDescripcion4 = new DataTemplate(() => CrearCeldaDescripcion());

        static ViewCell CrearCeldaDescripcion()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Label label = new Label
            {
                Margin = new Thickness(5),
                FontSize = 14,
                TextColor = Color.Black
            };
            // The path resolves against each row item's binding context.
            label.SetBinding(Label.TextProperty, "vDescripcion");
            grid.Children.Add(label);

            return new ViewCell { View = grid };
        }
    }
}
