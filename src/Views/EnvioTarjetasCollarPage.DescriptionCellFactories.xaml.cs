/*
 * Builds list cells for this page: each of the three static methods makes a fresh ViewCell holding
 * a one-column grid with one black 14-point label whose text is bound to the row's vDescripcion,
 * and returns it typed as object.
 */
using DrameVia.Controls;
using Xamarin.Forms;

namespace DrameVia.Views
{
	public partial class EnvioTarjetasCollarPage : CommonToolbarPage
	{
		private static object CreateFirstDescriptionCell()
		{
			Grid grid = new Grid();
			// One star-width column lets the label fill the whole cell width.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			Label label = new Label
			{
				Margin = new Thickness(5.0),
				FontSize = 14,
				TextColor = Color.Black
			};
			// The path resolves against each cell's BindingContext, so the label stays empty when
			// the item has no vDescripcion.
			label.SetBinding(Label.TextProperty, "vDescripcion");
			grid.Children.Add(label);

			return new ViewCell { View = grid };
		}

		private static object CreateSecondDescriptionCell()
		{
			Grid grid = new Grid();
			// Same layout and binding as the first cell.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			Label label = new Label
			{
				Margin = new Thickness(5.0),
				FontSize = 14,
				TextColor = Color.Black
			};
			label.SetBinding(Label.TextProperty, "vDescripcion");
			grid.Children.Add(label);

			return new ViewCell { View = grid };
		}

		private static object CreateThirdDescriptionCell()
		{
			Grid grid = new Grid();
			// Same layout and binding as the first cell.
			grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			Label label = new Label
			{
				Margin = new Thickness(5.0),
				FontSize = 14,
				TextColor = Color.Black
			};
			label.SetBinding(Label.TextProperty, "vDescripcion");
			grid.Children.Add(label);

			return new ViewCell { View = grid };
		}
	}
}
