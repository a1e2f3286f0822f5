/*
 * Builds the synchronization grid's cell templates in code. Most templates put a label, bound to
 * the given property path, inside a styled grid; one template makes a switch bound to Status. The
 * grid's style is looked up in the page's resources first, then in the application's resources.
 */
using System.Web;
using DrameVia.Controls;
using DrameVia.Helper;
using DrameVia.Models;
using DrameVia.Services;
using DrameVia.ViewModels;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynchronizationPage : CommonToolbarPage
    {
        /// <summary>
        /// Each read of these properties makes a new DataTemplate, and its factory runs once per
        /// cell, so each cell gets its own views.
        /// </summary>
        private DataTemplate ProjectNameCellTemplate => new DataTemplate(() => CreateStatusCell("vNameProject"));

        private DataTemplate CreatedByCellTemplate => new DataTemplate(() => CreateStatusCell("vUsuarioCreacion"));

        private DataTemplate CreatedDateCellTemplate => new DataTemplate(() => CreateStatusCell("txtFechaCreacion"));

        private DataTemplate SendMessageCellTemplate => new DataTemplate(() => CreateStatusCell("SendMessage"));

        private DataTemplate StatusSwitchCellTemplate => new DataTemplate(() => CreateStatusSwitch());

        private DataTemplate SampleCellTemplate => new DataTemplate(() => CreateStatusCell("vMuestra"));

        private View CreateStatusCell(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);

            var grid = new Grid
            {
                Style = FindStyle("StatusGridStyle"),
                Margin = new Thickness(2, 2, 2, 2),
                InputTransparent = true
            };
            grid.Children.Add(label);
            return grid;
        }

        private View CreateStatusSwitch()
        {
            var statusSwitch = new Xamarin.Forms.Switch();
            // The path resolves against each cell's binding context, and IsToggled binds two-way
            // by default, so toggling writes back.
            statusSwitch.SetBinding(Xamarin.Forms.Switch.IsToggledProperty, "Status");
            statusSwitch.Margin = new Thickness(0, 5, 0, 5);
            return statusSwitch;
        }

        private Xamarin.Forms.Style FindStyle(string key)
        {
            object value;
            // Page resources win over application resources. If the key is in neither, this
            // returns null and the grid keeps its default look.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as Xamarin.Forms.Style;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value as Xamarin.Forms.Style;
            return null;
        }
    }
}
