// Stand-in for Telerik UI for Xamarin's RadSegmentedControl (Telerik.XamarinForms.Input), written from the app's callers.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// A row of buttons, one per ItemsSource caption; clicking one sets SelectedIndex (two-way) and
    /// highlights it.
    /// </summary>
    public class RadSegmentedControl : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(RadSegmentedControl), null, propertyChanged: (b, o, n) => ((RadSegmentedControl)b).OnItemsSourceChanged(o, n));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int),
            typeof(RadSegmentedControl), -1, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadSegmentedControl)b).UpdateSelection());

        readonly Grid segments = new Grid { ColumnSpacing = 0 };

        public RadSegmentedControl() => Content = segments;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += OnItemsChanged;
            OnItemsChanged(this, null);
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            segments.Children.Clear();
            segments.ColumnDefinitions.Clear();
            var index = 0;
            foreach (var item in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                var position = index++;
                var button = new Button { Text = item?.ToString(), CornerRadius = 0 };
                button.Clicked += (s, a) => SelectedIndex = position;
                segments.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                segments.Children.Add(button, position, 0);
            }
            UpdateSelection();
        }

        void UpdateSelection()
        {
            foreach (var button in segments.Children.OfType<Button>())
            {
                var selected = Grid.GetColumn(button) == SelectedIndex;
                // The highlight colours are fixed in this stub, while the library takes them from
                // its own colour properties, such as SelectedSegmentBackgroundColor.
                button.BackgroundColor = selected ? Color.FromHex("#1976D2") : Color.Default;
                button.TextColor = selected ? Color.White : Color.Default;
                button.FontAttributes = selected ? FontAttributes.Bold : FontAttributes.None;
            }
        }
    }
}
