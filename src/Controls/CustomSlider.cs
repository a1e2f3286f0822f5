/*
 * Adds a two-way bindable string value to a Slider; when dragging stops, it rescales the given raw
 * value into that string and raises StopedDraging.
 */
using System;
using Xamarin.Forms;

namespace DrameVia.Controls
{
    public class CustomSlider : Slider
    {

        public static readonly BindableProperty sliderValueProperty = BindableProperty.Create(
        propertyName: "SliderValue", returnType: typeof(string), declaringType: typeof(CustomSlider),
        defaultValue: "", defaultBindingMode: BindingMode.TwoWay);

        public string SliderValue
        {
            get { return (string)GetValue(sliderValueProperty); }
            set { SetValue(sliderValueProperty, value); }
        }

        public event EventHandler StopedDraging;

        public void OnStopedDrag(string sliderVal)
        {
            if (sliderVal == "0")
            {
                SliderValue = Minimum.ToString();
            }
            else
            {
                // The raw value is treated as thousandths of Maximum and rounded to a whole
                // number. For example, "500" with Maximum 200 gives 500 × 0.2 = 100. A non-numeric
                // string makes Convert.ToInt32 throw.
                SliderValue = (Math.Round(Convert.ToInt32(sliderVal) * (Maximum / 1000d), 0)).ToString();
            }

            // Listeners run after SliderValue is updated, so they read the new value.
            StopedDraging?.Invoke(this, EventArgs.Empty);
        }
    }
}
