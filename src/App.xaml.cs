/*
 * Shows one LoginPage as the root page and swaps to a NavigationPage over a ContainerPage when
 * that page reports a successful login. The same LoginPage instance is kept and shown again on a
 * "ReturnLogin" message or a failed login, so its state carries over. Dependencies are registered
 * before any page is created.
 */
using DrameVia.Services.Resources;
using DrameVia.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia
{
    public partial class App : Application
    {
        LoginPage loginPage;

        public App()
        {
            InitializeComponent();

            // Registration comes before the LoginPage is created, so page code that resolves
            // IResourceService during construction can find it.
            InitDependencies();

            loginPage = new LoginPage();
            loginPage.onLogin += LoginPage_onLogin;

            MainPage = loginPage;

            // Only messages sent with the sender typed as object reach this handler.
            MessagingCenter.Subscribe<object>(this, "ReturnLogin", SetLoginPageAsRootPage);
        }

        void SetLoginPageAsRootPage(object sender)
        {
            MainPage = loginPage;
        }

        private void LoginPage_onLogin(bool status)
        {
            if (!status)
            {
                // A failed login while the login page is already shown leaves it as it is.
                if (!(MainPage is LoginPage))
                    MainPage = loginPage;
            }
            else {
                // Each successful login builds a new ContainerPage and navigation stack, dropping
                // any earlier one.
                MainPage = new NavigationPage(new ContainerPage());
            }
        }

        void InitDependencies()
        {
            DependencyService.Register<IResourceService, AssemblyResourceService>();
        }

        protected override void OnStart()
        {
            // Handle when your app starts
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
