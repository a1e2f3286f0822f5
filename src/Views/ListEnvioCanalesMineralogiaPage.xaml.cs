/*
 * Page bound to a mineralogy view model for one CanalEnt; it forwards each appearance to the view
 * model and blocks leaving through back navigation.
 */
using DrameVia.Controls;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListEnvioCanalesMineralogiaPage : CommonToolbarPage
	{
		private ListEnvioCanalesMineralogiaViewModel _listEnvioCanalesMineralogiaViewModel;

		public ListEnvioCanalesMineralogiaPage(CanalEnt canal)
		{
			NavigationPage.SetHasBackButton(this, false);
			InitializeComponent();
			_listEnvioCanalesMineralogiaViewModel = new ListEnvioCanalesMineralogiaViewModel(this);
			// The canal is set before BindingContext, so bindings see it when they are first
			// evaluated.
			_listEnvioCanalesMineralogiaViewModel.CurrentCanal = canal;
			BindingContext = _listEnvioCanalesMineralogiaViewModel;
		}

		protected override void OnAppearing()
		{
			var viewModel = BindingContext as ListEnvioCanalesMineralogiaViewModel;
			if (viewModel != null)
			{
				viewModel.OnAppearing(null);
			}
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true marks the hardware back press as handled, so the page stays.
			return true;
		}
	}
}
