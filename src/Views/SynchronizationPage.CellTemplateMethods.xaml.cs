/*
 * Builds the data templates for the synchronization page's cells: a switch bound to each row's
 * Status, and text labels bound to named row properties. Each label sits inside a margined grid
 * that ignores input. The grid style is looked up each time a cell is created: first in the page's
 * resources, then in the application's.
 */
using DrameVia.Controls;
using DrameVia.Services;
using Telerik.XamarinForms.Common.Data;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynchronizationPage : CommonToolbarPage
    {
        public SynchronizationPage()

        {
            // Loads the XAML content, including any page-level resources that GetStatusGridStyle
            // searches.
            InitializeComponent();
        }

        private DataTemplate CreateStatusSwitchTemplate()
        {
            // The factory runs for each cell it creates, so every cell gets its own Switch bound
            // to that row's item.
            return new DataTemplate(() =>
            {
                var statusSwitch = new Switch
                {
                    Margin = new Thickness(0, 5, 0, 5)
                };
                // IsToggled binds two-way by default, so toggling the switch writes back to the
                // row's Status.
                statusSwitch.SetBinding(Switch.IsToggledProperty, "Status");
                return statusSwitch;
            });
        }

        private DataTemplate CreateDespachoCellTemplate()
        {
            return CreateStatusCellTemplate("vDespacho");
        }

        private DataTemplate CreateLaboratoryCellTemplate()
        {
            return CreateStatusCellTemplate("vDescripcionLaboratory");
        }

        private DataTemplate CreateProjectCellTemplate()
        {
            return CreateStatusCellTemplate("vNameProject");
        }

        private DataTemplate CreateUserCellTemplate()
        {
            return CreateStatusCellTemplate("vUsuarioCreacion");
        }

        private DataTemplate CreateDateCellTemplate()
        {
            return CreateStatusCellTemplate("txtFechaCreacion");
        }

        /// <summary>
        /// path names a property on the row item; for example, "vNameProject" shows that property's
        /// value as the label text.
        /// </summary>
        private DataTemplate CreateStatusCellTemplate(string path)
        {
            return new DataTemplate(() =>
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, path);

                var grid = new Grid
                {
                    Style = GetStatusGridStyle(),
                    Margin = new Thickness(2, 2, 2, 2),
                    InputTransparent = true
                };
                grid.Children.Add(label);
                return grid;
            });
        }

        private Style GetStatusGridStyle()
        {
            // The cast throws if the key holds something other than a Style.
            if (Resources != null && Resources.TryGetValue("StatusGridStyle", out object style))
            {
                return (Style)style;
            }

            if (Application.Current != null && Application.Current.Resources.TryGetValue("StatusGridStyle", out style))
            {
                return (Style)style;
            }

            return null;
        }
    }
}
