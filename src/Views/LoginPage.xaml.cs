/*
 * Login screen that sets up a pulsing busy indicator, creates its view model with a reference to
 * itself, and forwards the view model's login result to the page's own onLogin subscribers. Two
 * switches and the view model's online-access and master-table flags are kept in step. Turning
 * online access on also turns master-table fetching on, and turning it off clears it.
 */
using Telerik.XamarinForms.Common;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrameVia.ViewModels;
namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        public delegate void DelegateLogin(bool status);
        public event DelegateLogin onLogin;
        LoginViewModel _loginViewModel;
        public LoginPage()
        {
            InitializeComponent();     
            // Fades the busy content's opacity from 0.10 to 1 over 2000 ms, then reverses and
            // repeats forever.
            RadDoubleAnimation da = new RadDoubleAnimation();
            da.Duration = 2000;
            da.From = 0.10;
            da.To = 1;
            da.PropertyPath = "Opacity";
            da.Target = radBusyIndicator.BusyContent;
            da.RepeatForever = true;
            da.AutoReverse = true;
            radBusyIndicator.Animations.Add(da);
            _loginViewModel = new LoginViewModel(this);
            // Hosts subscribe to the page's onLogin, not to the view model's.
            _loginViewModel.onLogin += _loginViewModel_onLogin;
            _loginViewModel.onMasterTables += _loginViewModel_onMasterTables;
            BindingContext = _loginViewModel;
        }

        private void _loginViewModel_onMasterTables(bool status)
        {
            ToggledOnOfOnline.IsToggled = status;
            // A false status also resets both view model flags.
            if(!status)
            {
                _loginViewModel.StatusGetMasterTables = status;
                _loginViewModel.StatusOnlineAccess = status;            
            }

        }

        private void _loginViewModel_onLogin(bool status)
        {
            // If nothing is subscribed, the result is dropped.
            onLogin?.Invoke(status);
        }

        private void Switch_ToggledMasterTables(object sender, ToggledEventArgs e)
        {
            _loginViewModel.StatusGetMasterTables = e.Value;
        }

        private void Switch_ToggledOnOfOnline(object sender, ToggledEventArgs e)
        {            
            if (e.Value)
            {
                ToggledMasterTables.IsToggled = e.Value;
                _loginViewModel.StatusGetMasterTables = e.Value;
            }
            else
            {
                // Only the flag is cleared; the master-tables switch keeps its position.
                _loginViewModel.StatusGetMasterTables = false;
            }
            _loginViewModel.SwVisible = e.Value;
            _loginViewModel.LblVisible = e.Value;
            _loginViewModel.StatusOnlineAccess = e.Value;
        }

        protected override void OnAppearing()
        {
            // If BindingContext is not a LoginViewModel, the cast gives null and the call is
            // skipped.
            var loginViewModel = BindingContext as LoginViewModel;
            if (loginViewModel != null)
            {
                loginViewModel.OnAppearing(null);
            }
        }
    }
}
