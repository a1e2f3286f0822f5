/*
 * Builds the row cell for a description column: a ViewCell that wraps a one-column Grid whose
 * Label shows the bound vDescripcion value in black, with a 5-unit margin. The label's font size
 * is set through a FontSizeConverter that receives a service provider, so the converter can see
 * the target property, the chain of elements and the XAML namespace prefixes. Each call to
 * LoadDataTemplate creates a new cell tree, so no rows share views.
 */
using System.Linq;
using System.Reflection;
using Telerik.XamarinForms.Input;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesAlteracionPage : DrameVia.Controls.CommonToolbarPage
    {
        private sealed partial class eg
        {
            internal object LoadDataTemplate()
            {
                var wrapperElement = new Grid();

                //----------------
                var column = new ColumnDefinition();
                // A "*" width lets the single column take all the width the cell gives, so the
                // label spans the whole row.
                column.SetValue(ColumnDefinition.WidthProperty, new GridLengthTypeConverter().ConvertFromInvariantString("*"));
                wrapperElement.ColumnDefinitions.Add(column);
                //----------------
                var labelElement = new Label();
                labelElement.SetValue(View.MarginProperty, new Thickness(5.0));
                BindingExtension labelElement_Prop0 = new BindingExtension();
                labelElement_Prop0.Path = "vDescripcion";
                // The binding has no Source, so it resolves against the cell's BindingContext and
                // each row shows its own item's vDescripcion.
                BindingBase labelElement_Prop0_val = ((IMarkupExtension<BindingBase>)labelElement_Prop0).ProvideValue(null);
                labelElement.SetBinding(Label.TextProperty, labelElement_Prop0_val);
                labelElement.SetValue(Label.TextColorProperty, Color.Black);
                wrapperElement.Children.Add(labelElement);
                //----------------
                var __root = new ViewCell();
                var nameScope = new Xamarin.Forms.Internals.NameScope();
                // The name scope is attached to the root cell, so name lookups made during value
                // conversion stay within this cell.
                Xamarin.Forms.Internals.NameScope.SetNameScope(__root, nameScope);
                var svp = new XamlServiceProvider();
                // The object chain runs from innermost to outermost: label, grid, cell, then
                // parentValues. FontSizeProperty is the property the converter is told it targets.
                var type_provider = new SimpleValueTargetProvider(
                     new object[] { labelElement, wrapperElement, __root }
                         .Concat(parentValues).ToArray(),
                 Label.FontSizeProperty, nameScope);
                svp.Add(typeof(IProvideValueTarget), type_provider);
                svp.Add(typeof(IReferenceProvider), type_provider);
                svp.Add(typeof(IXamlTypeResolver), new XamlTypeResolver(new XmlNamespaceResolver()
                {
                    { "", "http://xamarin.com/schemas/2014/forms" },
                    { "telerikInput", "clr-namespace:Telerik.XamarinForms.Input;assembly=Telerik.XamarinForms.Input" },
                    { "x", "http://schemas.microsoft.com/winfx/2009/xaml" },
                    { "telerikPrimitives", "clr-namespace:Telerik.XamarinForms.Primitives;assembly=Telerik.XamarinForms.Primitives" },
                    { "templates", "clr-namespace:DrameVia.Views.Templates;assembly=DrameVia" },
                    { "customPages", "clr-namespace:DrameVia.Controls" },
                }, typeof(EnvioSondajesAlteracionPage.eg).GetTypeInfo().Assembly));
                svp.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(337, 55)));
                // The string "14" is converted using this provider, which gives the label a font
                // size of 14.
                labelElement.SetValue(Label.FontSizeProperty, ((IExtendedTypeConverter)new FontSizeConverter()).ConvertFromInvariantString("14", svp));
                // The grid becomes the cell's content only after its column and label are fully
                // set up.
                __root.View = wrapperElement;
                return __root;
            }
        }
    }
}
