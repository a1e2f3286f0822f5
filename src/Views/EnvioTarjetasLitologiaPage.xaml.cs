using DrameVia.Controls;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.ViewModels;
using System;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnvioTarjetasLitologiaPage : CommonToolbarPage
	{
		EnvioTarjetasLitologiaViewModel _envioTarjetasLitologiaViewModel;
		public EnvioTarjetasLitologiaPage (MuestraEnt currentTarjeta)
		{
			NavigationPage.SetHasBackButton(this, false);
			InitializeComponent();
			onNewAndEditModeMenu += ResultonNewAndEditModeMenu;
			#region Creación de instancia de viewModel

			_envioTarjetasLitologiaViewModel = new EnvioTarjetasLitologiaViewModel(this);
			_envioTarjetasLitologiaViewModel.onOptionsMenu += ViewModel_onOptionsMenu;
			// The card is set before BindingContext, so the first binding pass already sees it.
			_envioTarjetasLitologiaViewModel.CurrentTarjeta = currentTarjeta;
			this.BindingContext = _envioTarjetasLitologiaViewModel;
			#endregion

			#region onFocused input events
			this.ddlLitologia.Focused += ddlAutoCompleteView_Focused;
			this.ddlSubTipo.Focused += ddlAutoCompleteView_Focused; ;
			this.ddlComposicion.Focused += ddlAutoCompleteView_Focused; ;
			this.ddlForma.Focused += ddlAutoCompleteView_Focused; ;
			this.ddlFormaciones.Focused += ddlAutoCompleteView_Focused; ;
			this.ddlTamanos.Focused += ddlAutoCompleteView_Focused; ;
			this.ddlTextura1.Focused += ddlAutoCompleteView_Focused; ;
			this.ddlTextura2.Focused += ddlAutoCompleteView_Focused; ;
			this.ddlTextura3.Focused += ddlAutoCompleteView_Focused; ;
			#endregion
		}
		#region "Events"

		/// <summary>
		/// Focusing a field opens its suggestion list without the user having to type.
		/// </summary>
		private void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
		{
			(sender as RadAutoCompleteView).ShowSuggestions();
		}
		/// <summary>
		/// Selección de la sugerencia elegida
		/// </summary>
		private void ddlAutoCompleteView_ItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
		{
			var ddlSender = (sender as RadAutoCompleteView);
			// The item comes from that control's ItemsSource. If its type does not match the
			// property's type, the "as" cast assigns null and clears that selection.
			var e_item = e.DataItem;
			// The switch keys on AutomationId, not x:Name, so each case must match the
			// AutomationId set in the XAML. An id with no case leaves every selection unchanged.
			var id = ddlSender.AutomationId;
			switch (id)
			{
				case "ddlLitologia":
					_envioTarjetasLitologiaViewModel.SelectedLitologia = e_item as LitologiaEnt;
					break;
				case "ddlSubTipo":
					_envioTarjetasLitologiaViewModel.SelectedSubTipo = e_item as LitologiaSubtipoEnt;
					break;
				case "ddlComposicion":
					_envioTarjetasLitologiaViewModel.SelectedComposicion = e_item as LitologiaComposicionEnt;
					break;
				case "ddlForma":
					_envioTarjetasLitologiaViewModel.SelectedForma = e_item as LitologiaFormaEnt;
					break;
				case "ddlFormaciones":
					_envioTarjetasLitologiaViewModel.SelectedFormacion = e_item as FormacionEnt;
					break;
				case "ddlTamanos":
					_envioTarjetasLitologiaViewModel.SelectedTamaño = e_item as TamanoGranoEnt;
					break;
				case "ddlTextura1":
					_envioTarjetasLitologiaViewModel.Selectedtextura1 = e_item as LitologiaTexturaEnt;
					break;
				case "ddlTextura2":
					_envioTarjetasLitologiaViewModel.Selectedtextura2 = e_item as LitologiaTexturaEnt;
					break;
				case "ddlTextura3":
					_envioTarjetasLitologiaViewModel.Selectedtextura3 = e_item as LitologiaTexturaEnt;
					break;
			}
		}

		#endregion
		/// <summary>
		/// lógica realizada al recibir el valor del menú
		/// </summary>
		/// <param name="opcion">opcion recibida.</param>
		/// <returns>Vacio</returns>
		private async void ResultonNewAndEditModeMenu(int opcion)
		{
			// 1 leaves (offering to save first), 2 deletes, 3 saves. Any other value does nothing.
			switch (opcion)
			{
				case 1:
					if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
					{
						// A failed save keeps the user on this page; only a successful save or
						// answering No navigates away.
						if (await _envioTarjetasLitologiaViewModel.SaveCommandExecute())
							 await Navigation.PushAsync(new ListSearchTarjetasPage());
					}
					else
						 await Navigation.PushAsync(new ListSearchTarjetasPage());
					break;
				case 2:
					await _envioTarjetasLitologiaViewModel.DeleteCommandExecute();
					break;
				case 3:
					await _envioTarjetasLitologiaViewModel.SaveCommandExecute();
					break;
			}
		}

		/// <summary>
		///  evento que crea el menu en el header de la página, es un método del EventHandler del viewModel
		/// </summary>
		/// <param name="value">param: valor para elegir el menú de agregar o editar "1" es para crear o "0" para editar</param>
		private void ViewModel_onOptionsMenu(int value)
		{
			this.ClearToolBar();
			// 1 builds the new-record menu; any other value builds the edit menu.
			if (value == 1)
			{
				this.NewModeMenu();
			}
			else
			{
				this.EditModeMenu(0);
			}
			this.SecondaryMenu();
		}

		protected override void OnAppearing()
		{
			var viewModel = this.BindingContext as EnvioTarjetasLitologiaViewModel;
			if (viewModel != null)
			{
				viewModel.OnAppearing(null);
			}
		}

		/// <summary>
		/// Sobreescribe el evento sobre el botón de  la pagina para que no se salga de esta en cualquier evento que reciba.
		/// </summary>
		/// <returns>True para cancelar el evento de la página y regrese a la misma</returns>
		protected override bool OnBackButtonPressed()
		{
			// OnBackButtonPressed must return at once, so the prompt and navigation are queued on
			// the main thread and run after true has been returned.
			Device.BeginInvokeOnMainThread(async () =>
			{
				if (await DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgGuardarAntesDeCerrar, Idiomas.MsgSi, Idiomas.MsgNo))
				{
					if (await _envioTarjetasLitologiaViewModel.SaveCommandExecute())
						 await Navigation.PushAsync(new EnvioTarjetasCollarPage(_envioTarjetasLitologiaViewModel.CurrentTarjeta));//volverlo a la página anterior
				}
				else
					 await Navigation.PushAsync(new EnvioTarjetasCollarPage(_envioTarjetasLitologiaViewModel.CurrentTarjeta));//volverlo a la página anterior
			});
			// Returning true cancels the default back navigation. Leaving happens only through the
			// queued code above, which pushes a new collar page for the same card.
			return true;
		}
	}
}
