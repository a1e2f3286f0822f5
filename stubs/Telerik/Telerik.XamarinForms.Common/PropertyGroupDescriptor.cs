// Stand-in for Telerik UI for Xamarin's PropertyGroupDescriptor (Telerik.XamarinForms.Common.Data), written from the app's callers.
namespace Telerik.XamarinForms.Common.Data
{
    /// <summary>Groups a data control's items by the value of one property (RadDataGrid.GroupDescriptors).</summary>
    public class PropertyGroupDescriptor
    {
        public string PropertyName { get; set; }
    }
}
