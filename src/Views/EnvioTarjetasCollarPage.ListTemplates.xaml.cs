/*
 * Builds the rows for the page's lists: the LoadDataTemplate methods shown all call one static
 * factory, which returns a ViewCell holding a one-column grid with a black 14-point label bound to
 * the row item's vDescripcion. Each call creates new controls, so each row gets its own cell.
 */
using DrameVia.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.ViewModels;
using DrameVia.Views.Templates;
using Xamarin.Forms.Internals;

namespace DrameVia.Views
{
    public partial class EnvioTarjetasCollarPage : CommonToolbarPage
    {
        private sealed partial class ListTemplate1
        {
            /// <summary>
            /// Returns a new cell on every call, so no two rows share controls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                return CreateDescripcionCell();
            }
        }

        private sealed class ListTemplate2
        {
            internal object[] parentValues;
            internal EnvioTarjetasCollarPage root;

            public ListTemplate2()
            {
            }

            internal object LoadDataTemplate()
            {
                return CreateDescripcionCell();
            }
        }

        private sealed class ListTemplate3
        {
            internal object[] parentValues;
            internal EnvioTarjetasCollarPage root;

            public ListTemplate3()
            {
            }

            internal object LoadDataTemplate()
            {
                return CreateDescripcionCell();
            }
        }

        private sealed class ListTemplate4
        {
            internal object[] parentValues;
            internal EnvioTarjetasCollarPage root;

            public ListTemplate4()
            {
            }

            internal object LoadDataTemplate()
            {
                return CreateDescripcionCell();
            }
        }

        private sealed class ListTemplate5
        {
            internal object[] parentValues;
            internal EnvioTarjetasCollarPage root;

            public ListTemplate5()
            {
            }

            internal object LoadDataTemplate()
            {
                return CreateDescripcionCell();
            }
        }

        private sealed partial class ListTemplate6
        {
            internal object[] parentValues;
            internal EnvioTarjetasCollarPage root;

            public ListTemplate6()
            {
            }
        }

        /// <summary>
        /// The binding has no source of its own, so it resolves against the cell's BindingContext,
        /// which the list sets to the item for that row.
        /// </summary>
        private static ViewCell CreateDescripcionCell()
        {
            Grid grid = new Grid();
            // A single star column takes the whole row width, so the label spans the cell.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Label label = new Label();
            // Thickness(5.0) gives 5 units on all four sides.
            label.Margin = new Thickness(5.0);
            label.FontSize = 14;
            // The path is a string, so renaming the item's property compiles fine but leaves the
            // label empty.
            label.SetBinding(Label.TextProperty, "vDescripcion");
            label.TextColor = Color.Black;

            grid.Children.Add(label);

            ViewCell cell = new ViewCell();
            cell.View = grid;
            return cell;
        }
    }
}
