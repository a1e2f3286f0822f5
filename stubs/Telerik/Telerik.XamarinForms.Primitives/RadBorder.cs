// Stand-in for Telerik UI for Xamarin's RadBorder (Telerik.XamarinForms.Primitives), written from the app's callers.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>A content view with a background, padding and a corner radius (the radius is kept for renderers; plain Xamarin.Forms draws square corners).</summary>
    public class RadBorder : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(Thickness),
            typeof(RadBorder), default(Thickness));

        public Thickness CornerRadius { get => (Thickness)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }
}
