using DrameVia.BusinessLogic;
using DrameVia.DataAccess;
using DrameVia.Entities;
using DrameVia.Models;
using DrameVia.Services;
using DrameVia.Utility;
using DrameVia.ViewModels;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Telerik.XamarinForms.InputRenderers;
using Xamarin;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Android.Resource;
using Settings = DrameVia.Constants.Settings;

namespace DrameVia.Helper
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
    }
}
