using DrameVia.Controls;
using DrameVia.Interfaz;
using DrameVia.ViewModels;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DrameVia.Controls.CommonMessage;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnvioSondajesMineralogiaPage : CommonToolbarPage
    {
    }
}
