// Stand-in for Telerik UI for Xamarin's data grid columns (Telerik.XamarinForms.DataGrid), written from the app's callers.
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    /// <summary>How a column takes its width: Fixed uses Width, Stretch shares the remaining space.</summary>
    public enum DataGridColumnSizeMode
    {
        Fixed,
        Stretch,
    }

    /// <summary>
    /// A grid column: a header (HeaderText) and one cell per row showing the row's PropertyName value.
    /// A BindableObject whose BindingContext the grid pushes down, so HeaderText / IsVisible can be
    /// bound to the page's view model.
    /// </summary>
    public abstract class DataGridColumn : BindableObject
    {
        public static readonly BindableProperty PropertyNameProperty = BindableProperty.Create(nameof(PropertyName), typeof(string), typeof(DataGridColumn), null);
        public static readonly BindableProperty HeaderTextProperty = BindableProperty.Create(nameof(HeaderText), typeof(string), typeof(DataGridColumn), null);
        public static readonly BindableProperty IsVisibleProperty = BindableProperty.Create(nameof(IsVisible), typeof(bool), typeof(DataGridColumn), true);
        public static readonly BindableProperty WidthProperty = BindableProperty.Create(nameof(Width), typeof(double), typeof(DataGridColumn), -1d);
        public static readonly BindableProperty SizeModeProperty = BindableProperty.Create(nameof(SizeMode), typeof(DataGridColumnSizeMode),
            typeof(DataGridColumn), DataGridColumnSizeMode.Stretch);

        public string PropertyName { get => (string)GetValue(PropertyNameProperty); set => SetValue(PropertyNameProperty, value); }
        public string HeaderText { get => (string)GetValue(HeaderTextProperty); set => SetValue(HeaderTextProperty, value); }
        public bool IsVisible { get => (bool)GetValue(IsVisibleProperty); set => SetValue(IsVisibleProperty, value); }

        /// <summary>Width in units; when set (> 0) the column has that width, whatever SizeMode says.</summary>
        public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
        public DataGridColumnSizeMode SizeMode { get => (DataGridColumnSizeMode)GetValue(SizeModeProperty); set => SetValue(SizeModeProperty, value); }

        /// <summary>Set on columns the grid generates from dictionary rows (ExpandoObject): the value is read by key.</summary>
        internal bool IsDictionaryKey { get; set; }

        internal GridLength GridWidth => Width > 0 ? new GridLength(Width)
            : SizeMode == DataGridColumnSizeMode.Fixed ? GridLength.Auto : GridLength.Star;

        /// <summary>The cell of one row; its BindingContext is the row's item.</summary>
        internal virtual View CreateCellView() => CreateLabel(null);

        internal View CreateLabel(string format)
        {
            var label = new Label { VerticalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation };
            label.SetBinding(Label.TextProperty, new Binding(IsDictionaryKey ? "[" + PropertyName + "]" : PropertyName ?? ".", stringFormat: format));
            return label;
        }
    }

    public class DataGridTextColumn : DataGridColumn
    {
    }

    public class DataGridNumericalColumn : DataGridColumn
    {
    }

    /// <summary>Shows dates through CellContentFormat, a string.Format pattern such as "{0: dd/MM/yyyy HH:mm:ss}".</summary>
    public class DataGridDateColumn : DataGridColumn
    {
        public static readonly BindableProperty CellContentFormatProperty = BindableProperty.Create(nameof(CellContentFormat), typeof(string),
            typeof(DataGridDateColumn), null);

        public string CellContentFormat { get => (string)GetValue(CellContentFormatProperty); set => SetValue(CellContentFormatProperty, value); }

        internal override View CreateCellView() => CreateLabel(CellContentFormat);
    }

    /// <summary>Each cell is CellContentTemplate's content, bound to the row's item.</summary>
    public class DataGridTemplateColumn : DataGridColumn
    {
        public static readonly BindableProperty CellContentTemplateProperty = BindableProperty.Create(nameof(CellContentTemplate), typeof(DataTemplate),
            typeof(DataGridTemplateColumn), null);

        public DataTemplate CellContentTemplate { get => (DataTemplate)GetValue(CellContentTemplateProperty); set => SetValue(CellContentTemplateProperty, value); }

        internal override View CreateCellView()
        {
            var content = CellContentTemplate?.CreateContent();
            return content as View ?? (content as ViewCell)?.View ?? new ContentView();
        }
    }
}
