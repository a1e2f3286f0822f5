/*
 * Survey page for one CanalEnt; it binds a survey view model holding that canal, calls the view
 * model on every appearance and disables both back routes.
 */
using DrameVia.Controls;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListEnvioCanalesSurveyPage : CommonToolbarPage
	{
		private ListEnvioCanalesSurveyViewModel _listEnvioCanalesSurveyViewModel;

		public ListEnvioCanalesSurveyPage(CanalEnt canal)
		{
			NavigationPage.SetHasBackButton(this, false);
			InitializeComponent();
			_listEnvioCanalesSurveyViewModel = new ListEnvioCanalesSurveyViewModel(this);
			// Assigned before binding so the first binding pass already has the canal.
			_listEnvioCanalesSurveyViewModel.CurrentCanal = canal;
			BindingContext = _listEnvioCanalesSurveyViewModel;
		}

		protected override void OnAppearing()
		{
			var viewModel = BindingContext as ListEnvioCanalesSurveyViewModel;
			if (viewModel != null)
			{
				viewModel.OnAppearing(null);
			}
		}

		protected override bool OnBackButtonPressed()
		{
			// Returning true consumes the back press and keeps this page open.
			return true;
		}
	}
}
