// Stand-in for Telerik UI for Xamarin's RadDataGrid (Telerik.XamarinForms.DataGrid), written from the app's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Common.Data;
using Telerik.XamarinForms.DataGrid.Commands;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    /// <summary>
    /// A read-only table: a header row of the visible columns' HeaderText, a ListView with one row per
    /// item (one cell per column, grouped by GroupDescriptors when there are any), and, in Manual
    /// load-on-demand mode, a "load more" row whose button runs the LoadMoreData command or, by
    /// default, asks a LoadOnDemandCollection ItemsSource for its next items. A tapped row becomes
    /// SelectedItem.
    /// </summary>
    public class RadDataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable),
            typeof(RadDataGrid), null, propertyChanged: (b, o, n) => ((RadDataGrid)b).OnItemsSourceChanged(o, n));
        public static readonly BindableProperty AutoGenerateColumnsProperty = BindableProperty.Create(nameof(AutoGenerateColumns), typeof(bool),
            typeof(RadDataGrid), true, propertyChanged: (b, o, n) => ((RadDataGrid)b).UpdateItems());
        /// <summary>
        /// SelectionMode and SelectionUnit are stored but never read in this stub: a tap always
        /// selects one whole row through the ListView, unlike Telerik's RadDataGrid, which honours
        /// them (multiple selection, cell selection).
        /// </summary>
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(DataGridSelectionMode),
            typeof(RadDataGrid), DataGridSelectionMode.Single);
        public static readonly BindableProperty SelectionUnitProperty = BindableProperty.Create(nameof(SelectionUnit), typeof(DataGridSelectionUnit),
            typeof(RadDataGrid), DataGridSelectionUnit.Row);
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object),
            typeof(RadDataGrid), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((RadDataGrid)b).OnSelectedItemChanged());
        public static readonly BindableProperty LoadOnDemandModeProperty = BindableProperty.Create(nameof(LoadOnDemandMode), typeof(LoadOnDemandMode),
            typeof(RadDataGrid), LoadOnDemandMode.None, propertyChanged: (b, o, n) => ((RadDataGrid)b).UpdateLoadMoreRow());
        public static readonly BindableProperty LoadOnDemandRowStyleProperty = BindableProperty.Create(nameof(LoadOnDemandRowStyle),
            typeof(DataGridLoadOnDemandRowStyle), typeof(RadDataGrid), null, propertyChanged: (b, o, n) => ((RadDataGrid)b).OnRowStyleChanged(o, n));

        static readonly HashSet<string> LayoutProperties = new HashSet<string> { "IsVisible", "Width", "SizeMode", "PropertyName", "CellContentFormat", "CellContentTemplate" };

        readonly Grid header = new Grid { ColumnSpacing = 4, Padding = new Thickness(4, 2) };
        readonly ListView rows = new ListView { HasUnevenRows = true, VerticalOptions = LayoutOptions.FillAndExpand };
        readonly Button loadMoreButton = new Button();
        readonly ActivityIndicator loadMoreIndicator = new ActivityIndicator { IsVisible = false, HorizontalOptions = LayoutOptions.Center };
        readonly Grid loadMoreRow = new Grid { IsVisible = false };
        readonly List<DataGridColumn> generatedColumns = new List<DataGridColumn>();
        CancellationTokenSource loadCancellation = new CancellationTokenSource();
        bool syncingSelection, loading;

        public RadDataGrid()
        {
            Columns = new ObservableCollection<DataGridColumn>();
            Columns.CollectionChanged += OnColumnsChanged;
            GroupDescriptors = new ObservableCollection<PropertyGroupDescriptor>();
            GroupDescriptors.CollectionChanged += (s, e) => UpdateItems();
            Commands = new ObservableCollection<DataGridCommand>();
            Commands.CollectionChanged += OnCommandsChanged;
            SelectedItems = new ObservableCollection<object>();
            LoadOnDemandRowStyle = new DataGridLoadOnDemandRowStyle { Text = "Load more" };

            rows.ItemSelected += OnRowSelected;
            loadMoreButton.Clicked += (s, e) => RequestMoreItems();
            loadMoreRow.Children.Add(loadMoreButton);
            loadMoreRow.Children.Add(loadMoreIndicator);
            Grid.SetRow(rows, 1);
            Grid.SetRow(loadMoreRow, 2);
            Content = new Grid
            {
                RowSpacing = 0,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Star }, new RowDefinition { Height = GridLength.Auto } },
                Children = { header, rows, loadMoreRow },
            };
            RebuildLayout();
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public bool AutoGenerateColumns { get => (bool)GetValue(AutoGenerateColumnsProperty); set => SetValue(AutoGenerateColumnsProperty, value); }
        public DataGridSelectionMode SelectionMode { get => (DataGridSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public DataGridSelectionUnit SelectionUnit { get => (DataGridSelectionUnit)GetValue(SelectionUnitProperty); set => SetValue(SelectionUnitProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public LoadOnDemandMode LoadOnDemandMode { get => (LoadOnDemandMode)GetValue(LoadOnDemandModeProperty); set => SetValue(LoadOnDemandModeProperty, value); }
        public DataGridLoadOnDemandRowStyle LoadOnDemandRowStyle { get => (DataGridLoadOnDemandRowStyle)GetValue(LoadOnDemandRowStyleProperty); set => SetValue(LoadOnDemandRowStyleProperty, value); }

        /// <summary>The declared columns, followed by those generated from the items when AutoGenerateColumns is true.</summary>
        public ObservableCollection<DataGridColumn> Columns { get; }
        public ObservableCollection<PropertyGroupDescriptor> GroupDescriptors { get; }
        public ObservableCollection<DataGridCommand> Commands { get; }

        /// <summary>The selected rows (or DataGridCellInfo cells, through SelectCell).</summary>
        public ObservableCollection<object> SelectedItems { get; }

        public void SelectItem(object item)
        {
            if (!SelectedItems.Contains(item))
                SelectedItems.Add(item);
            SelectedItem = item;
        }

        public void DeselectItem(object item)
        {
            SelectedItems.Remove(item);
            if (Equals(SelectedItem, item))
                SelectedItem = SelectedItems.LastOrDefault(i => !(i is DataGridCellInfo));
        }

        public void SelectCell(DataGridCellInfo cell)
        {
            if (!SelectedItems.Contains(cell))
                SelectedItems.Add(cell);
        }

        public void DeselectCell(DataGridCellInfo cell) => SelectedItems.Remove(cell);

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var column in Columns)
                SetInheritedBindingContext(column, BindingContext);
            if (LoadOnDemandRowStyle != null)
                SetInheritedBindingContext(LoadOnDemandRowStyle, BindingContext);
        }

        // --- columns and rows layout

        void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (DataGridColumn column in e.OldItems ?? new DataGridColumn[0])
                column.PropertyChanged -= OnColumnPropertyChanged;
            foreach (DataGridColumn column in e.NewItems ?? new DataGridColumn[0])
            {
                column.PropertyChanged += OnColumnPropertyChanged;
                SetInheritedBindingContext(column, BindingContext);
            }
            RebuildLayout();
        }

        void OnColumnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (LayoutProperties.Contains(e.PropertyName))
                RebuildLayout();
        }

        void RebuildLayout()
        {
            var visible = Columns.Where(c => c.IsVisible).ToList();
            header.Children.Clear();
            header.ColumnDefinitions.Clear();
            for (var i = 0; i < visible.Count; i++)
            {
                var label = new Label { FontAttributes = FontAttributes.Bold, LineBreakMode = LineBreakMode.TailTruncation };
                label.SetBinding(Label.TextProperty, new Binding(nameof(DataGridColumn.HeaderText), source: visible[i]));
                header.ColumnDefinitions.Add(new ColumnDefinition { Width = visible[i].GridWidth });
                header.Children.Add(label, i, 0);
            }
            rows.ItemTemplate = new DataTemplate(() =>
            {
                var row = new Grid { ColumnSpacing = 4, Padding = new Thickness(4, 2) };
                for (var i = 0; i < visible.Count; i++)
                {
                    row.ColumnDefinitions.Add(new ColumnDefinition { Width = visible[i].GridWidth });
                    row.Children.Add(visible[i].CreateCellView(), i, 0);
                }
                return new ViewCell { View = row };
            });
        }

        // --- items

        void OnItemsSourceChanged(object oldValue, object newValue)
        {
            if (oldValue is INotifyCollectionChanged oldItems)
                oldItems.CollectionChanged -= OnItemsChanged;
            if (newValue is INotifyCollectionChanged newItems)
                newItems.CollectionChanged += OnItemsChanged;
            loadCancellation.Cancel();
            loadCancellation = new CancellationTokenSource();
            UpdateItems();
        }

        void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (AutoGenerateColumns)
                GenerateColumns();
            if (GroupDescriptors.Count > 0)
                UpdateItems();
        }

        void UpdateItems()
        {
            if (AutoGenerateColumns)
                GenerateColumns();
            var descriptors = GroupDescriptors.Where(d => !string.IsNullOrEmpty(d.PropertyName)).ToList();
            rows.IsGroupingEnabled = descriptors.Count > 0 && ItemsSource != null;
            if (rows.IsGroupingEnabled)
            {
                rows.GroupDisplayBinding = new Binding(nameof(RowGroup.Key));
                // In this stub, several group descriptors give a single level of groups whose
                // header joins the descriptors' values with " / ". Telerik's RadDataGrid instead
                // nests one group level per descriptor.
                rows.ItemsSource = ItemsSource.Cast<object>()
                    .GroupBy(item => string.Join(" / ", descriptors.Select(d => ValueOf(item, d.PropertyName)?.ToString())))
                    .Select(group => new RowGroup(group.Key, group))
                    .ToList();
            }
            else
            {
                rows.ItemsSource = ItemsSource;
            }
            UpdateLoadMoreRow();
        }

        // Text columns from the first item's dictionary keys (ExpandoObject rows) or public properties;
        // regenerated when the shape of the items changes.
        void GenerateColumns()
        {
            var first = ItemsSource?.Cast<object>().FirstOrDefault();
            var isDictionary = first is IDictionary<string, object>;
            var names = first is IDictionary<string, object> values ? values.Keys.ToList()
                : first?.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                    .Select(p => p.Name).ToList() ?? new List<string>();
            if (names.SequenceEqual(generatedColumns.Select(c => c.PropertyName)))
                return;
            foreach (var column in generatedColumns)
                Columns.Remove(column);
            generatedColumns.Clear();
            foreach (var name in names)
            {
                // Every generated column here is a text column, whatever the property's type.
                // Telerik's RadDataGrid picks the column type from the property type, such as
                // numerical columns for numbers and date columns for dates.
                var column = new DataGridTextColumn { PropertyName = name, HeaderText = name, IsDictionaryKey = isDictionary };
                generatedColumns.Add(column);
                Columns.Add(column);
            }
        }

        static object ValueOf(object item, string path) => item is IDictionary<string, object> values
            ? (values.TryGetValue(path, out var value) ? value : null)
            : item?.GetType().GetProperty(path)?.GetValue(item);

        /// <summary>One group of rows; Key is the group header.</summary>
        class RowGroup : List<object>
        {
            public RowGroup(string key, IEnumerable<object> items) : base(items) => Key = key;

            public string Key { get; }
        }

        // --- selection

        void OnRowSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (syncingSelection)
                return;
            SelectedItems.Clear();
            if (e.SelectedItem != null)
                SelectedItems.Add(e.SelectedItem);
            SelectedItem = e.SelectedItem;
        }

        void OnSelectedItemChanged()
        {
            syncingSelection = true;
            rows.SelectedItem = SelectedItem;
            syncingSelection = false;
        }

        // --- load on demand

        void OnCommandsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (DataGridCommand command in e.OldItems ?? new DataGridCommand[0])
                command.Owner = null;
            foreach (DataGridCommand command in e.NewItems ?? new DataGridCommand[0])
                command.Owner = this;
        }

        void OnRowStyleChanged(object oldValue, object newValue)
        {
            if (oldValue is DataGridLoadOnDemandRowStyle oldStyle)
                oldStyle.PropertyChanged -= OnRowStylePropertyChanged;
            if (newValue is DataGridLoadOnDemandRowStyle newStyle)
            {
                newStyle.PropertyChanged += OnRowStylePropertyChanged;
                SetInheritedBindingContext(newStyle, BindingContext);
            }
            UpdateLoadMoreRow();
        }

        void OnRowStylePropertyChanged(object sender, PropertyChangedEventArgs e) => UpdateLoadMoreRow();

        void UpdateLoadMoreRow()
        {
            var style = LoadOnDemandRowStyle ?? new DataGridLoadOnDemandRowStyle();
            loadMoreRow.IsVisible = LoadOnDemandMode == LoadOnDemandMode.Manual;
            loadMoreButton.Text = style.Text;
            loadMoreButton.TextColor = style.TextColor;
            loadMoreButton.BackgroundColor = style.BackgroundColor;
            loadMoreButton.Opacity = loading ? style.OverlayOpacity : 1;
            loadMoreButton.IsEnabled = !loading;
            loadMoreIndicator.Color = style.IndicatorAnimationColor;
            loadMoreIndicator.IsVisible = loadMoreIndicator.IsRunning = loading;
        }

        internal void SetLoading(bool value)
        {
            loading = value;
            UpdateLoadMoreRow();
        }

        // The "load more" button: a LoadMoreData command in Commands runs instead of the built-in action.
        void RequestMoreItems()
        {
            if (loading)
                return;
            var context = new LoadOnDemandContext(this);
            var command = Commands.LastOrDefault(c => c.Id == DataGridCommandId.LoadMoreData);
            if (command == null)
                RunBuiltInCommand(DataGridCommandId.LoadMoreData, context);
            else if (command.CanExecute(context))
                command.Execute(context);
        }

        internal async void RunBuiltInCommand(DataGridCommandId id, object parameter)
        {
            if (id != DataGridCommandId.LoadMoreData || !(ItemsSource is ILoadOnDemandSource source))
                return;
            var context = parameter as LoadOnDemandContext ?? new LoadOnDemandContext(this);
            context.ShowLoadOnDemandLoadingIndicator();
            try
            {
                await source.LoadMoreAsync(loadCancellation.Token);
            }
            catch (Exception e) when (e is OperationCanceledException || e is AggregateException a && a.Flatten().InnerExceptions.All(i => i is OperationCanceledException))
            {
                // the items source changed meanwhile: its pending page is dropped
            }
            finally
            {
                context.HideLoadOnDemandLoadingIndicator();
            }
        }
    }
}
