/*
 * Builds a data template whose grid lists eight labelled switches, each bound to a named property
 * of the item being displayed. The template callback adds one switch and one label per row through
 * AddSyncOption. FindStyle supplies the grid's style, looking in the page resources first and then
 * in the application resources.
 */
using DrameVia.Controls;
using DrameVia.Models;
using DrameVia.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynchronizationPage : CommonToolbarPage
    {
        private DataTemplate CreateSyncOptionsTemplate()
        {
            // The factory runs each time the template is instantiated, so every use gets its own
            // grid and controls.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                // Assigns null when neither resource dictionary holds a Style under this key.
                grid.Style = FindStyle("StatusGridStyle");

                // These eight fixed 20-unit rows match the row indexes 0–7 passed to AddSyncOption
                // below.
                for (int row = 0; row < 8; row++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                }
                // Column 0 holds the switch at a fixed 45 width, and column 1 sizes itself to the
                // label text.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(45) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                AddSyncOption(grid, 0, "TemaL", "Litología");
                AddSyncOption(grid, 1, "TemaA", "Alteración");
                AddSyncOption(grid, 2, "TemaM", "Mineralogía");
                AddSyncOption(grid, 3, "TemaE", "Estructura");
                AddSyncOption(grid, 4, "TemaB", "Brecha");
                AddSyncOption(grid, 5, "TemaR", "RQD");
                AddSyncOption(grid, 6, "TemaF", "Foto");
                AddSyncOption(grid, 7, "Assay", "Assay");

                return grid;
            });
        }

        private static void AddSyncOption(Grid grid, int row, string bindingPath, string text)
        {
            var toggle = new Switch
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End
            };
            // The path resolves against the template's binding context, and IsToggled binds
            // two-way by default, so toggling writes back to that property.
            toggle.SetBinding(Switch.IsToggledProperty, bindingPath);
            Grid.SetRow(toggle, row);
            Grid.SetColumn(toggle, 0);
            grid.Children.Add(toggle);

            var label = new Label
            {
                Text = text,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            grid.Children.Add(label);
        }

        private Style FindStyle(string key)
        {
            // A page key shadows an application key with the same name. A page value that is not a
            // Style returns null without falling back to the application resources.
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
            {
                return pageValue as Style;
            }
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
            {
                return appValue as Style;
            }
            return null;
        }
    }
}
