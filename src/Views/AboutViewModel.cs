/*
 * View model for the About screen. On every appearance it reads the version string and build
 * number from the platform IAppVersion service and raises change notifications through
 * SetProperty. Titles and message texts come straight from Idiomas.
 */
using DrameVia.Helpers;
using DrameVia.ViewModels.Base;
using System;
using Telerik.XamarinForms.Chart;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameVia.Views
{
    public class AboutViewModel: BaseViewModel
    {
        /// <summary>
        /// These empty and zero defaults show until the first OnAppearing fills them in.
        /// </summary>
        string version = string.Empty;
        int build = 0;

        public AboutViewModel(Page page) : base(page)
        {
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            Version = DependencyService.Get<Services.Android.IAppVersion>().GetVersion();
            Build = DependencyService.Get<Services.Android.IAppVersion>().GetBuild();
        }

        public string Version
        {
            get { return version; }
            set { SetProperty<string>(ref version, value); }
        }

        public int Build
        {
            get { return build; }
            set { SetProperty<int>(ref build, value); }
        }
        /// <summary>
        /// These read-only texts read Idiomas again on each get but raise no change notification.
        /// </summary>
        public string TitAcercaDe => Helpers.Idiomas.TitMenuAcercaDe;
        public string TitVersion => Helpers.Idiomas.TitVersion;
        public string MsgAcercaDe => Helpers.Idiomas.MsgAcercaDe;
		
    }
}
