/*
 * Builds list-row cells in code rather than XAML. Each LoadDataTemplate call creates a new
 * ViewCell whose one-column Grid holds a black, size-14 Label bound to the row item's vDescripcion
 * property. Every call makes fresh controls, so rows never share a label. The binding resolves
 * against whatever BindingContext the cell inherits from its row. The result is returned as
 * object, so callers receive it untyped.
 */
using Xamarin.Forms;

namespace DrameVia.Views
{
    public partial class EnvioTarjetasCollarPage : Controls.CommonToolbarPage
    {
        private sealed partial class DescripcionListTemplate1
        {
            internal object LoadDataTemplate()
            {
                // Thickness(5.0) gives a uniform 5-unit gap on all four sides, so a row is the
                // text height plus 10.
                Label descripcionLabel = new Label
                {
                    Margin = new Thickness(5.0),
                    FontSize = 14,
                    TextColor = Color.Black
                };
                // The path is a plain string, so renaming the item's property is not caught at
                // compile time and the label would simply show no text.
                descripcionLabel.SetBinding(Label.TextProperty, "vDescripcion");
                Grid grid = new Grid();
                // A single star column takes all the width the row offers, so the label spans the
                // row minus its margin instead of sizing to its text.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(descripcionLabel);
                // A ViewCell is what lets an arbitrary View such as this Grid serve as a list
                // row's content.
                ViewCell result = new ViewCell();
                result.View = grid;
                return result;
            }
        }

        /// <summary>
        /// Builds a cell identical to DescripcionListTemplate1's; the layout code is repeated
        /// rather than shared, so a change to one template must be copied to each.
        /// </summary>
        private sealed class DescripcionListTemplate2
        {
            internal object[] parentValues;

            /// <summary>
            /// Typed as the enclosing page, so a template instance can reach that page's private
            /// members directly.
            /// </summary>
            internal EnvioTarjetasCollarPage root;

            internal object LoadDataTemplate()
            {
                Label descripcionLabel = new Label
                {
                    Margin = new Thickness(5.0),
                    FontSize = 14,
                    TextColor = Color.Black
                };
                descripcionLabel.SetBinding(Label.TextProperty, "vDescripcion");
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(descripcionLabel);
                ViewCell result = new ViewCell();
                result.View = grid;
                return result;
            }
        }

        private sealed class DescripcionListTemplate3
        {
            internal object[] parentValues;

            internal EnvioTarjetasCollarPage root;

            /// <summary>
            /// Same construction as the other templates: a new Label, Grid and ViewCell on every
            /// call.
            /// </summary>
            internal object LoadDataTemplate()
            {
                Label descripcionLabel = new Label
                {
                    Margin = new Thickness(5.0),
                    FontSize = 14,
                    TextColor = Color.Black
                };
                descripcionLabel.SetBinding(Label.TextProperty, "vDescripcion");
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(descripcionLabel);
                ViewCell result = new ViewCell();
                result.View = grid;
                return result;
            }
        }

        private sealed class DescripcionListTemplate4
        {
            internal object[] parentValues;

            internal EnvioTarjetasCollarPage root;

            internal object LoadDataTemplate()
            {
                Label descripcionLabel = new Label
                {
                    Margin = new Thickness(5.0),
                    FontSize = 14,
                    TextColor = Color.Black
                };
                descripcionLabel.SetBinding(Label.TextProperty, "vDescripcion");
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(descripcionLabel);
                ViewCell result = new ViewCell();
                result.View = grid;
                return result;
            }
        }

        private sealed class DescripcionListTemplate5
        {
            internal object[] parentValues;

            internal EnvioTarjetasCollarPage root;

            internal object LoadDataTemplate()
            {
                Label descripcionLabel = new Label
                {
                    Margin = new Thickness(5.0),
                    FontSize = 14,
                    TextColor = Color.Black
                };
                descripcionLabel.SetBinding(Label.TextProperty, "vDescripcion");
                Grid grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.Children.Add(descripcionLabel);
                ViewCell result = new ViewCell();
                result.View = grid;
                return result;
            }
        }

        private sealed partial class DescripcionListTemplate6
        {
            internal object[] parentValues;

            /// <summary>
            /// Same field pair as templates 2 to 5, typed as the enclosing page.
            /// </summary>
            internal EnvioTarjetasCollarPage root;
        }
    }
}
