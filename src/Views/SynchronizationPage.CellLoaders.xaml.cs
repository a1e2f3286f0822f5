using DrameVia.Controls;
using Xamarin.Forms;

namespace DrameVia.Views
{
    public partial class SynchronizationPage : CommonToolbarPage
    {
        /// <summary>
        /// Template para las celdas del mensaje de envío
        /// </summary>
        public object LoadDataTemplate()
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, "SendMessage");

            var gridRoot = new Grid
            {
                Style = FindStyle("StatusGridStyle"),
                Margin = new Thickness(2, 2, 2, 2),
                InputTransparent = true,
                Children =
                {
                    label
                }
            };

            return gridRoot;
        }

        /// <summary>
        /// Template para los estatus switch
        /// </summary>
        public object LoadSwitch()
        {
            var switchEstatus = new Switch { Margin = new Thickness(0, 5, 0, 5), VerticalOptions = LayoutOptions.Start };
            switchEstatus.SetBinding(Switch.IsToggledProperty, "Status");

            return switchEstatus;
        }

        /// <summary>
        /// Template para las celdas de fecha creacion
        /// </summary>
        public object LoadDataTemplateDate()
        {
            var label = new Label();
            // Binding paths are plain strings; a renamed property leaves the cell empty without
            // any error.
            label.SetBinding(Label.TextProperty, "txtFechaCreacion");

            var gridRoot = new Grid
            {
                Style = FindStyle("StatusGridStyle"),
                Margin = new Thickness(2, 2, 2, 2),
                InputTransparent = true,
                Children =
                {
                    label
                }
            };

            return gridRoot;
        }

        /// <summary>
        /// Template para las celdas de sondaje
        /// </summary>
        /// <returns>La grilla con la etiqueta del sondaje</returns>
        public object LoadDataTemplateSondaje()
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, "vSondaje");

            var gridRoot = new Grid
            {
                Style = FindStyle("StatusGridStyle"),
                Margin = new Thickness(2, 2, 2, 2),
                InputTransparent = true,
                Children =
                {
                    label
                }
            };

            return gridRoot;
        }

        /// <summary>
        /// Busca un estilo en los recursos de la pagina o de la aplicacion
        /// </summary>
        private Style FindStyle(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                // A resource found under the key that is not a Style yields null rather than
                // falling through to the application lookup.
                return value as Style;
            }

            // Page resources are checked first, so a page-level StatusGridStyle overrides the
            // application one with the same key.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value as Style;
            }

            // With no style found, the grids get a null Style and fall back to default layout.
            return null;
        }
    }
}
