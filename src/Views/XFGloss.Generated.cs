/*
 * Builds in code a list-row template with one cell per item: a one-column grid holding a black
 * 14-point label that shows the item's vDescripcion.
 */
namespace DrameVia.Views
{
	public partial class EnvioSondajesMineralogiaPage : global::DrameVia.Controls.CommonToolbarPage
	{
		static global::Xamarin.Forms.DataTemplate CreateDescripcionTemplate ()
		{
			// The factory delegate runs once per cell the list creates, so cells never share a
			// grid or label.
			return new global::Xamarin.Forms.DataTemplate (CreateDescripcionCell);
		}

		static global::Xamarin.Forms.ViewCell CreateDescripcionCell ()
		{
			var grid = new global::Xamarin.Forms.Grid ();
			// The single star column lets the label take the full row width.
			grid.ColumnDefinitions.Add (new global::Xamarin.Forms.ColumnDefinition { Width = global::Xamarin.Forms.GridLength.Star });

			var label = new global::Xamarin.Forms.Label {
				Margin = new global::Xamarin.Forms.Thickness (5),
				FontSize = 14,
				TextColor = global::Xamarin.Forms.Color.Black
			};
			// The path is resolved against each cell's BindingContext, which is the list item it
			// shows.
			label.SetBinding (global::Xamarin.Forms.Label.TextProperty, "vDescripcion");
			grid.Children.Add (label);

			return new global::Xamarin.Forms.ViewCell { View = grid };
		}
	}
}
