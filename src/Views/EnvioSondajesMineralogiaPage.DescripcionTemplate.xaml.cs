/*
 * Produces a list-row template that shows one bound description text in black 14-point type,
 * inside a grid with a single column that fills the row.
 */
using Xamarin.Forms;
using Telerik.XamarinForms.DataControls.ListView;
using DrameVia.Helpers;
using Telerik.XamarinForms.Input;
using DrameVia.Views;
using DrameVia.ViewModels;
using Telerik.XamarinForms.Input.Calendar;
using DrameVia.Controls;

namespace DrameVia.Views
{
    public partial class EnvioSondajesMineralogiaPage : CommonToolbarPage
    {
        private static DataTemplate CreateDescripcionTemplate()
        {
            // The factory lambda runs once per created cell, so each row gets its own grid and
            // label.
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
                // The path resolves against each row's binding context.
                label.SetBinding(Label.TextProperty, "vDescripcion");
                grid.Children.Add(label);

                return new ViewCell { View = grid };
            });
        }
    }
}
