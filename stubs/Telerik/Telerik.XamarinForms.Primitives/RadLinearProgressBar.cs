// Stand-in for Telerik UI for Xamarin's RadLinearProgressBar (Telerik.XamarinForms.Primitives), written from the app's callers.
using System;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Primitives
{
    /// <summary>A progress bar whose Value runs from 0 to 100 (shown as ProgressBar.Progress 0..1).</summary>
    public class RadLinearProgressBar : ProgressBar
    {
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double),
            typeof(RadLinearProgressBar), 0d, propertyChanged: (b, o, n) => ((RadLinearProgressBar)b).Progress = Math.Max(0, Math.Min(1, (double)n / 100)));
        public static readonly BindableProperty IsIndeterminateProperty = BindableProperty.Create(nameof(IsIndeterminate), typeof(bool),
            typeof(RadLinearProgressBar), false);

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }

        /// <summary>Stored only: the bar always shows Value.</summary>
        public bool IsIndeterminate { get => (bool)GetValue(IsIndeterminateProperty); set => SetValue(IsIndeterminateProperty, value); }
    }
}
