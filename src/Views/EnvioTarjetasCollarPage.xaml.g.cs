namespace DrameVia.Views {
    using Xamarin.Forms;
    
    
    public partial class EnvioTarjetasCollarPage : global::DrameVia.Controls.CommonToolbarPage {
        
        private readonly DataTemplate descripcionTemplate1 = new DataTemplate(CreateDescripcionCell);
        
        private readonly DataTemplate descripcionTemplate2 = new DataTemplate(CreateDescripcionCell);
        
        private readonly DataTemplate descripcionTemplate3 = new DataTemplate(CreateDescripcionCell);
        
        private readonly DataTemplate descripcionTemplate4 = new DataTemplate(CreateDescripcionCell);
        
        private readonly DataTemplate descripcionTemplate5 = new DataTemplate(CreateDescripcionCell);
        
        private static object CreateDescripcionCell() {
            Label descripcionLabel = new Label {
                FontSize = 14,
                TextColor = Color.Black,
                Margin = new Thickness(5)
            };
            descripcionLabel.SetBinding(Label.TextProperty, "vDescripcion");
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.Children.Add(descripcionLabel);
            return new ViewCell {
                View = grid
            };
        }
    }
}
