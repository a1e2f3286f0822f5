/*
 * Builds the row cells for list views on this page: each nested class's LoadDataTemplate creates a
 * fresh ViewCell holding a one-column grid with a black 14-point label bound to the row item's
 * vDescripcion. Both classes produce the same layout.
 */
using Xamarin.Forms;

namespace DrameVia.Views {
    
    
    /// <summary>
    /// EnvioSondajeIDPage
    /// </summary>
    public partial class EnvioSondajeIDPage : global::DrameVia.Controls.CommonToolbarPage {

        private sealed partial class FirstDescripcionCellTemplate {

            /// <summary>
            /// Each call builds a new grid and label, so no views are shared between rows.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Xamarin.Forms.Grid grid = new global::Xamarin.Forms.Grid();

                // A single star-width column lets the label take the cell's full width.
                grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });

                global::Xamarin.Forms.Label label = new global::Xamarin.Forms.Label();

                label.Margin = new global::Xamarin.Forms.Thickness(5D);
                label.FontSize = 14D;
                // The path is resolved against the cell's BindingContext, the row item, so the
                // label's text changes whenever that item's vDescripcion changes.
                label.SetBinding(global::Xamarin.Forms.Label.TextProperty, "vDescripcion");
                label.TextColor = global::Xamarin.Forms.Color.Black;

                grid.Children.Add(label);

                return new global::Xamarin.Forms.ViewCell { View = grid };
            }
        }

        private sealed class SecondDescripcionCellTemplate {
            internal object[] parentValues;
            internal EnvioSondajeIDPage root;

            /// <summary>
            /// Builds the same cell tree as FirstDescripcionCellTemplate.
            /// </summary>
            internal object LoadDataTemplate() {
                global::Xamarin.Forms.Grid grid = new global::Xamarin.Forms.Grid();

                grid.ColumnDefinitions.Add(new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });

                global::Xamarin.Forms.Label label = new global::Xamarin.Forms.Label();

                label.Margin = new global::Xamarin.Forms.Thickness(5D);
                label.FontSize = 14D;
                label.SetBinding(global::Xamarin.Forms.Label.TextProperty, "vDescripcion");
                label.TextColor = global::Xamarin.Forms.Color.Black;

                grid.Children.Add(label);

                return new global::Xamarin.Forms.ViewCell { View = grid };
            }
        }
    }
}
