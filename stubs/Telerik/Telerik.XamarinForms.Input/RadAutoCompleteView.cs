// Stand-in for Telerik UI for Xamarin's RadAutoCompleteView (Telerik.XamarinForms.Input), written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Telerik.XamarinForms.Input.AutoComplete;
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    /// <summary>
    /// A text box with a drop-down of suggestions: an Entry (Text two-way, Watermark as placeholder)
    /// over a ListView of the ItemsSource items whose TextSearchPath value starts with the typed text
    /// (case-insensitive). Picking one (tap, ListView.SelectedItem, or SelectSuggestion) puts that
    /// value into Text and raises SuggestionItemSelected; in Tokens mode the event is raised first,
    /// then the item is appended to Tokens (shown as buttons above the Entry that remove it) and the
    /// text is cleared.
    /// </summary>
    public class RadAutoCompleteView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(RadAutoCompleteView), null, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).OnItemsSourceChanged(o, n));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string),
            typeof(RadAutoCompleteView), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).OnTextChanged());
        public static readonly BindableProperty WatermarkProperty = BindableProperty.Create(nameof(Watermark), typeof(string),
            typeof(RadAutoCompleteView), null, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).entry.Placeholder = (string)n);
        public static readonly BindableProperty TextSearchPathProperty = BindableProperty.Create(nameof(TextSearchPath), typeof(string),
            typeof(RadAutoCompleteView), null, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).UpdateTemplate());
        public static readonly BindableProperty DisplayMemberPathProperty = BindableProperty.Create(nameof(DisplayMemberPath), typeof(string),
            typeof(RadAutoCompleteView), null, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).UpdateTemplate());
        public static readonly BindableProperty SuggestionItemTemplateProperty = BindableProperty.Create(nameof(SuggestionItemTemplate),
            typeof(DataTemplate), typeof(RadAutoCompleteView), null, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).UpdateTemplate());
        public static readonly BindableProperty SuggestionViewHeightProperty = BindableProperty.Create(nameof(SuggestionViewHeight), typeof(double),
            typeof(RadAutoCompleteView), 200d, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).suggestions.HeightRequest = (double)n);
        public static readonly BindableProperty SuggestionViewBackgroundColorProperty = BindableProperty.Create(nameof(SuggestionViewBackgroundColor),
            typeof(Color), typeof(RadAutoCompleteView), Color.Default,
            propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).suggestions.BackgroundColor = (Color)n);
        public static readonly BindableProperty DisplayModeProperty = BindableProperty.Create(nameof(DisplayMode), typeof(SuggestionsDisplayMode),
            typeof(RadAutoCompleteView), SuggestionsDisplayMode.Plain, propertyChanged: (b, o, n) => ((RadAutoCompleteView)b).UpdateTokensView());
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double),
            typeof(RadAutoCompleteView), -1d, propertyChanged: (b, o, n) => { if ((double)n > 0) ((RadAutoCompleteView)b).entry.FontSize = (double)n; });

        readonly Entry entry = new Entry();
        readonly ListView suggestions = new ListView { IsVisible = false, HeightRequest = 200 };
        readonly FlexLayout tokensView = new FlexLayout { Wrap = FlexWrap.Wrap, IsVisible = false };
        bool syncing;

        public RadAutoCompleteView()
        {
            Tokens = new ObservableCollection<object>();
            Tokens.CollectionChanged += (s, e) => UpdateTokensView();
            entry.TextChanged += OnEntryTextChanged;
            entry.Focused += (s, e) => Focused?.Invoke(this, e);
            suggestions.ItemSelected += OnSuggestionSelected;
            UpdateTemplate();
            Content = new StackLayout { Spacing = 0, Children = { tokensView, entry, suggestions } };
        }

        /// <summary>Raised when the inner text box gets focus (the outer view has no focus of its own).</summary>
        public new event EventHandler<FocusEventArgs> Focused;

        public event EventHandler<SuggestionItemSelectedEventArgs> SuggestionItemSelected;

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string Watermark { get => (string)GetValue(WatermarkProperty); set => SetValue(WatermarkProperty, value); }
        public string TextSearchPath { get => (string)GetValue(TextSearchPathProperty); set => SetValue(TextSearchPathProperty, value); }
        public string DisplayMemberPath { get => (string)GetValue(DisplayMemberPathProperty); set => SetValue(DisplayMemberPathProperty, value); }
        public DataTemplate SuggestionItemTemplate { get => (DataTemplate)GetValue(SuggestionItemTemplateProperty); set => SetValue(SuggestionItemTemplateProperty, value); }
        public double SuggestionViewHeight { get => (double)GetValue(SuggestionViewHeightProperty); set => SetValue(SuggestionViewHeightProperty, value); }
        public Color SuggestionViewBackgroundColor { get => (Color)GetValue(SuggestionViewBackgroundColorProperty); set => SetValue(SuggestionViewBackgroundColorProperty, value); }
        public SuggestionsDisplayMode DisplayMode { get => (SuggestionsDisplayMode)GetValue(DisplayModeProperty); set => SetValue(DisplayModeProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }

        /// <summary>The items picked in Tokens mode.</summary>
        public ObservableCollection<object> Tokens { get; }

        /// <summary>The suggestions currently offered (the drop-down's items).</summary>
        public IReadOnlyList<object> FilteredItems { get; private set; } = new object[0];

        /// <summary>Opens the drop-down with every item, whatever has been typed.</summary>
        public void ShowSuggestions()
        {
            Filter(null);
            suggestions.IsVisible = FilteredItems.Count > 0;
        }

        /// <summary>Picks a suggestion, as a tap on it in the drop-down does.</summary>
        public void SelectSuggestion(object item)
        {
            suggestions.IsVisible = false;
            if (DisplayMode == SuggestionsDisplayMode.Tokens)
            {
                SuggestionItemSelected?.Invoke(this, new SuggestionItemSelectedEventArgs(item));
                Tokens.Add(item);
                Text = string.Empty;
            }
            else
            {
                Text = ValueOf(item, TextSearchPath ?? DisplayMemberPath);
                SuggestionItemSelected?.Invoke(this, new SuggestionItemSelectedEventArgs(item));
            }
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs e)
        {
            if (syncing)
                return;
            syncing = true;
            Text = e.NewTextValue;
            syncing = false;
            Filter(e.NewTextValue);
            suggestions.IsVisible = !string.IsNullOrEmpty(e.NewTextValue) && FilteredItems.Count > 0;
        }

        void OnTextChanged()
        {
            if (syncing)
                return;
            syncing = true;
            entry.Text = Text;
            syncing = false;
        }

        void OnSuggestionSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;
            suggestions.SelectedItem = null;
            SelectSuggestion(e.SelectedItem);
        }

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
            if (suggestions.IsVisible)
                Filter(entry.Text);
        }

        void Filter(string text)
        {
            var path = TextSearchPath ?? DisplayMemberPath;
            // This stub matches items only by a case-insensitive prefix of the TextSearchPath or
            // DisplayMemberPath value, while the library's CompletionMode can also choose a
            // Contains match; for example, typing "ber" offers "Berlin" but not "Alberta" here.
            FilteredItems = (ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
                .Where(item => string.IsNullOrEmpty(text) || (ValueOf(item, path) ?? "").StartsWith(text, StringComparison.OrdinalIgnoreCase))
                .ToList();
            suggestions.ItemsSource = FilteredItems;
        }

        void UpdateTemplate()
        {
            var path = DisplayMemberPath ?? TextSearchPath ?? ".";
            suggestions.ItemTemplate = SuggestionItemTemplate ?? new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, path);
                return cell;
            });
        }

        void UpdateTokensView()
        {
            tokensView.Children.Clear();
            foreach (var token in Tokens)
            {
                var button = new Button { Text = ValueOf(token, DisplayMemberPath ?? TextSearchPath) + " ✕", Margin = 2 };
                button.Clicked += (s, e) => Tokens.Remove(token);
                tokensView.Children.Add(button);
            }
            tokensView.IsVisible = DisplayMode == SuggestionsDisplayMode.Tokens && Tokens.Count > 0;
        }

        internal static string ValueOf(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path) || path == ".")
                return item?.ToString();
            if (item is IDictionary<string, object> values)
                return values.TryGetValue(path, out var value) ? value?.ToString() : null;
            return item.GetType().GetProperty(path)?.GetValue(item)?.ToString();
        }
    }
}
