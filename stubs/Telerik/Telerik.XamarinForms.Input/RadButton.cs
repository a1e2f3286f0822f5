// Stand-in for Telerik UI for Xamarin's RadButton (Telerik.XamarinForms.Input), written from the app's callers.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>A Button (Text, Image, BorderRadius, Clicked, Command are Xamarin.Forms').</summary>
    public class RadButton : Button
    {
        public static readonly BindableProperty HorizontalContentAlignmentProperty = BindableProperty.Create(nameof(HorizontalContentAlignment),
            typeof(TextAlignment), typeof(RadButton), TextAlignment.Center);

        /// <summary>Stored only: Xamarin.Forms buttons always centre their content.</summary>
        public TextAlignment HorizontalContentAlignment { get => (TextAlignment)GetValue(HorizontalContentAlignmentProperty); set => SetValue(HorizontalContentAlignmentProperty, value); }
    }
}
