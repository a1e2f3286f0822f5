// Stand-in for Telerik UI for Xamarin's RadPieChart, PieSeries and ChartSelectionBehavior (Telerik.XamarinForms.Chart), written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Chart
{
    public enum ChartSelectionMode
    {
        None,
        Single,
    }

    /// <summary>What the user may select in the chart (kept; the text chart has no selection).</summary>
    public class ChartSelectionBehavior : BindableObject
    {
        public static readonly BindableProperty DataPointSelectionModeProperty = BindableProperty.Create(nameof(DataPointSelectionMode),
            typeof(ChartSelectionMode), typeof(ChartSelectionBehavior), ChartSelectionMode.Single);
        public static readonly BindableProperty SeriesSelectionModeProperty = BindableProperty.Create(nameof(SeriesSelectionMode),
            typeof(ChartSelectionMode), typeof(ChartSelectionBehavior), ChartSelectionMode.None);

        public ChartSelectionMode DataPointSelectionMode { get => (ChartSelectionMode)GetValue(DataPointSelectionModeProperty); set => SetValue(DataPointSelectionModeProperty, value); }
        public ChartSelectionMode SeriesSelectionMode { get => (ChartSelectionMode)GetValue(SeriesSelectionModeProperty); set => SetValue(SeriesSelectionModeProperty, value); }
    }

    /// <summary>
    /// The slices of a pie: one per ItemsSource item, sized by its ValueBinding property and titled
    /// (in the legend) by its LegendTitleBinding property.
    /// </summary>
    public class PieSeries : BindableObject
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(PieSeries), null, propertyChanged: (b, o, n) => ((PieSeries)b).OnItemsSourceChanged(o, n));
        public static readonly BindableProperty ValueBindingProperty = BindableProperty.Create(nameof(ValueBinding), typeof(string), typeof(PieSeries), null);
        public static readonly BindableProperty LegendTitleBindingProperty = BindableProperty.Create(nameof(LegendTitleBinding), typeof(string), typeof(PieSeries), null);
        public static readonly BindableProperty DisplayNameProperty = BindableProperty.Create(nameof(DisplayName), typeof(string), typeof(PieSeries), null);

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        /// <summary>Name of the items' property that holds the slice value.</summary>
        public string ValueBinding { get => (string)GetValue(ValueBindingProperty); set => SetValue(ValueBindingProperty, value); }

        /// <summary>Name of the items' property that holds the slice title.</summary>
        public string LegendTitleBinding { get => (string)GetValue(LegendTitleBindingProperty); set => SetValue(LegendTitleBindingProperty, value); }
        public string DisplayName { get => (string)GetValue(DisplayNameProperty); set => SetValue(DisplayNameProperty, value); }

        /// <summary>Raised when the items or the property names change.</summary>
        internal event EventHandler DataChanged;

        internal IReadOnlyList<KeyValuePair<string, double>> Slices => (ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            .Select(item => new KeyValuePair<string, double>(ValueOf(item, LegendTitleBinding)?.ToString() ?? item?.ToString(),
                Convert.ToDouble(ValueOf(item, ValueBinding) ?? 0d, CultureInfo.InvariantCulture)))
            .ToList();

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName != BindingContextProperty.PropertyName)
                DataChanged?.Invoke(this, EventArgs.Empty);
        }

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += OnItemsChanged;
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => DataChanged?.Invoke(this, EventArgs.Empty);

        static object ValueOf(object item, string path) => string.IsNullOrEmpty(path) ? null : item?.GetType().GetProperty(path)?.GetValue(item);
    }

    /// <summary>
    /// A pie chart drawn as text: one row per slice of its first series, "title: value (n %)", with
    /// a swatch of the slice colour.
    /// </summary>
    public class RadPieChart : ContentView
    {
        public static readonly BindableProperty PaletteNameProperty = BindableProperty.Create(nameof(PaletteName), typeof(string), typeof(RadPieChart), null);
        public static readonly BindableProperty SelectionPaletteNameProperty = BindableProperty.Create(nameof(SelectionPaletteName), typeof(string), typeof(RadPieChart), null);

        static readonly Color[] Palette = { Color.FromHex("#3F8FC8"), Color.FromHex("#F29D38"), Color.FromHex("#7AB55C"), Color.FromHex("#D9534F"),
            Color.FromHex("#8E6CB8"), Color.FromHex("#4DB6AC"), Color.FromHex("#E57EB4"), Color.FromHex("#A1887F") };

        readonly StackLayout slices = new StackLayout { Spacing = 2 };

        public RadPieChart()
        {
            Series = new ObservableCollection<PieSeries>();
            Series.CollectionChanged += (s, e) =>
            {
                foreach (PieSeries series in e.OldItems ?? new PieSeries[0])
                    series.DataChanged -= OnSeriesDataChanged;
                foreach (PieSeries series in e.NewItems ?? new PieSeries[0])
                {
                    series.DataChanged += OnSeriesDataChanged;
                    SetInheritedBindingContext(series, BindingContext);
                }
                OnSeriesDataChanged(this, EventArgs.Empty);
            };
            ChartBehaviors = new ObservableCollection<ChartSelectionBehavior>();
            ChartBehaviors.CollectionChanged += (s, e) =>
            {
                foreach (ChartSelectionBehavior behavior in e.NewItems ?? new ChartSelectionBehavior[0])
                    SetInheritedBindingContext(behavior, BindingContext);
            };
            Content = slices;
        }

        public string PaletteName { get => (string)GetValue(PaletteNameProperty); set => SetValue(PaletteNameProperty, value); }
        public string SelectionPaletteName { get => (string)GetValue(SelectionPaletteNameProperty); set => SetValue(SelectionPaletteNameProperty, value); }
        public ObservableCollection<PieSeries> Series { get; }
        public ObservableCollection<ChartSelectionBehavior> ChartBehaviors { get; }

        /// <summary>Raised when the slices change (RadLegend follows it).</summary>
        internal event EventHandler DataChanged;

        internal IReadOnlyList<KeyValuePair<string, double>> Slices => Series.FirstOrDefault()?.Slices ?? new KeyValuePair<string, double>[0];

        internal static Color SliceColor(int index) => Palette[index % Palette.Length];

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var series in Series)
                SetInheritedBindingContext(series, BindingContext);
            foreach (var behavior in ChartBehaviors)
                SetInheritedBindingContext(behavior, BindingContext);
        }

        void OnSeriesDataChanged(object sender, EventArgs e)
        {
            var data = Slices;
            var total = data.Sum(d => d.Value);
            slices.Children.Clear();
            for (var i = 0; i < data.Count; i++)
            {
                var percent = total == 0 ? 0 : data[i].Value * 100 / total;
                slices.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new BoxView { Color = SliceColor(i), WidthRequest = 12, HeightRequest = 12, VerticalOptions = LayoutOptions.Center },
                        new Label { Text = $"{data[i].Key}: {data[i].Value:0.##} ({percent:0.#} %)" },
                    },
                });
            }
            DataChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>The legend of a chart (LegendProvider): one swatch and title per slice.</summary>
    public class RadLegend : ContentView
    {
        public static readonly BindableProperty LegendProviderProperty = BindableProperty.Create(nameof(LegendProvider), typeof(object),
            typeof(RadLegend), null, propertyChanged: (b, o, n) => ((RadLegend)b).OnProviderChanged(o, n));
        public static readonly BindableProperty LegendItemFontColorProperty = BindableProperty.Create(nameof(LegendItemFontColor), typeof(Color),
            typeof(RadLegend), Color.Default, propertyChanged: (b, o, n) => ((RadLegend)b).Update());
        public static readonly BindableProperty LegendItemFontSizeProperty = BindableProperty.Create(nameof(LegendItemFontSize), typeof(double),
            typeof(RadLegend), 12d, propertyChanged: (b, o, n) => ((RadLegend)b).Update());
        public static readonly BindableProperty LegendItemIconSizeProperty = BindableProperty.Create(nameof(LegendItemIconSize), typeof(Size),
            typeof(RadLegend), new Size(12, 12), propertyChanged: (b, o, n) => ((RadLegend)b).Update());

        readonly StackLayout items = new StackLayout { Spacing = 2 };

        public RadLegend() => Content = items;

        public object LegendProvider { get => GetValue(LegendProviderProperty); set => SetValue(LegendProviderProperty, value); }
        public Color LegendItemFontColor { get => (Color)GetValue(LegendItemFontColorProperty); set => SetValue(LegendItemFontColorProperty, value); }
        public double LegendItemFontSize { get => (double)GetValue(LegendItemFontSizeProperty); set => SetValue(LegendItemFontSizeProperty, value); }
        public Size LegendItemIconSize { get => (Size)GetValue(LegendItemIconSizeProperty); set => SetValue(LegendItemIconSizeProperty, value); }

        void OnProviderChanged(object oldValue, object newValue)
        {
            if (oldValue is RadPieChart oldChart)
                oldChart.DataChanged -= OnDataChanged;
            if (newValue is RadPieChart newChart)
                newChart.DataChanged += OnDataChanged;
            Update();
        }

        void OnDataChanged(object sender, EventArgs e) => Update();

        void Update()
        {
            // A LegendProvider that is not a RadPieChart gives an empty legend in this stub,
            // unlike Telerik's RadLegend, which also lists the series of a cartesian chart.
            var data = (LegendProvider as RadPieChart)?.Slices ?? new KeyValuePair<string, double>[0];
            items.Children.Clear();
            for (var i = 0; i < data.Count; i++)
            {
                items.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new BoxView { Color = RadPieChart.SliceColor(i), WidthRequest = LegendItemIconSize.Width, HeightRequest = LegendItemIconSize.Height,
                            VerticalOptions = LayoutOptions.Center },
                        new Label { Text = data[i].Key, TextColor = LegendItemFontColor, FontSize = LegendItemFontSize },
                    },
                });
            }
        }
    }
}
