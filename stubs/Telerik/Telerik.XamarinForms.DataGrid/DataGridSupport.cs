// Stand-in for Telerik UI for Xamarin's data grid support types (Telerik.XamarinForms.DataGrid), written from the app's callers.
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataGrid
{
    public enum DataGridSelectionMode
    {
        Single,
    }

    public enum DataGridSelectionUnit
    {
        Row,
    }

    /// <summary>None: all rows at once. Manual: a "load more" row at the bottom asks for the next items.</summary>
    public enum LoadOnDemandMode
    {
        None,
        Manual,
    }

    /// <summary>The look of the "load more" row (a button with a busy indicator beside it).</summary>
    public class DataGridLoadOnDemandRowStyle : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(DataGridLoadOnDemandRowStyle), null);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(DataGridLoadOnDemandRowStyle), Color.Default);
        public static readonly BindableProperty BackgroundColorProperty = BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(DataGridLoadOnDemandRowStyle), Color.Default);
        public static readonly BindableProperty IndicatorAnimationColorProperty = BindableProperty.Create(nameof(IndicatorAnimationColor), typeof(Color),
            typeof(DataGridLoadOnDemandRowStyle), Color.Default);
        public static readonly BindableProperty IndicatorAnimationTypeProperty = BindableProperty.Create(nameof(IndicatorAnimationType), typeof(AnimationType),
            typeof(DataGridLoadOnDemandRowStyle), AnimationType.Animation1);
        public static readonly BindableProperty OverlayOpacityProperty = BindableProperty.Create(nameof(OverlayOpacity), typeof(double),
            typeof(DataGridLoadOnDemandRowStyle), 1d);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color BackgroundColor { get => (Color)GetValue(BackgroundColorProperty); set => SetValue(BackgroundColorProperty, value); }
        public Color IndicatorAnimationColor { get => (Color)GetValue(IndicatorAnimationColorProperty); set => SetValue(IndicatorAnimationColorProperty, value); }
        public AnimationType IndicatorAnimationType { get => (AnimationType)GetValue(IndicatorAnimationTypeProperty); set => SetValue(IndicatorAnimationTypeProperty, value); }

        /// <summary>Opacity of the row while it is loading.</summary>
        public double OverlayOpacity { get => (double)GetValue(OverlayOpacityProperty); set => SetValue(OverlayOpacityProperty, value); }
    }

    /// <summary>Handed to the LoadMoreData command: shows or hides the "load more" row's indicator.</summary>
    public class LoadOnDemandContext
    {
        readonly RadDataGrid grid;

        internal LoadOnDemandContext(RadDataGrid grid) => this.grid = grid;

        public void ShowLoadOnDemandLoadingIndicator() => grid.SetLoading(true);
        public void HideLoadOnDemandLoadingIndicator() => grid.SetLoading(false);
    }

    /// <summary>One cell: a row's item and a column.</summary>
    public class DataGridCellInfo
    {
        public DataGridCellInfo(object item, DataGridColumn column)
        {
            Item = item;
            Column = column;
        }

        public object Item { get; }
        public DataGridColumn Column { get; }

        public override bool Equals(object obj) => obj is DataGridCellInfo other && Equals(Item, other.Item) && Equals(Column, other.Column);
        public override int GetHashCode() => (Item?.GetHashCode() ?? 0) * 31 + (Column?.GetHashCode() ?? 0);
    }
}

namespace Telerik.XamarinForms.DataGrid.Commands
{
    public enum DataGridCommandId
    {
        LoadMoreData,
    }

    /// <summary>
    /// A grid action the app can replace: a command added to RadDataGrid.Commands with the Id of
    /// an action runs instead of the grid's own (for LoadMoreData the parameter is a
    /// LoadOnDemandContext). The base Execute runs the grid's own action.
    /// </summary>
    public abstract class DataGridCommand
    {
        public DataGridCommandId Id { get; set; }

        /// <summary>The grid whose Commands hold this command.</summary>
        public RadDataGrid Owner { get; internal set; }

        public virtual bool CanExecute(object parameter) => Owner != null;

        public virtual void Execute(object parameter) => Owner?.RunBuiltInCommand(Id, parameter);
    }
}
