/*
 * Builds a page around the given SondajeEnt by handing it to a HojaLogueoSondajeViewModel, which
 * becomes the binding context and is told each time the page appears. The ddlElemento autocomplete
 * opens its suggestions on focus and drops each picked item from its tokens, and back navigation
 * is blocked.
 */
using DrameVia.Controls;
using DrameVia.Models.Geologia;
using DrameVia.Models.Utilitario;
using DrameVia.ViewModels.Sondajes;
using Newtonsoft.Json;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HojaLogueoSondajePage : CommonToolbarPage
    {
        HojaLogueoSondajeViewModel hojaLogueoSondajeViewModel;
        public HojaLogueoSondajePage(SondajeEnt sondaje)
        {
            InitializeComponent();

            // Hides the navigation bar back button; hardware back is handled separately below.
            NavigationPage.SetHasBackButton(this, false);

            ddlElemento.SuggestionItemSelected += DdlElemento_SuggestionItemSelected;
            ddlElemento.Focused += DdlElemento_Focused;

            hojaLogueoSondajeViewModel = new HojaLogueoSondajeViewModel(this);
            // Set before BindingContext so the first binding pass already sees the sondaje.
            hojaLogueoSondajeViewModel.CurrentSondaje = sondaje;

            BindingContext = hojaLogueoSondajeViewModel;
        }
        protected override void OnAppearing()
        {
            HojaLogueoSondajeViewModel _reporteSondaje = this.BindingContext as HojaLogueoSondajeViewModel;
            // The as-cast yields null if BindingContext was replaced, and then the call is
            // skipped.
            if (_reporteSondaje != null)
                _reporteSondaje.OnAppearing(null);
        }
        private void DdlElemento_Focused(object sender, FocusEventArgs e)
        {
            var item = sender as Telerik.XamarinForms.Input.RadAutoCompleteView;
            // Opens the list on focus without waiting for typed text.
            item.ShowSuggestions();            
        }
        private void DdlElemento_SuggestionItemSelected(object sender, Telerik.XamarinForms.Input.AutoComplete.SuggestionItemSelectedEventArgs e)
        {
            ReporteCampoEnt de = new ReporteCampoEnt();
            de = (ReporteCampoEnt)e.DataItem;
            // Removing the selected item keeps it from staying as a token.
            ddlElemento.Tokens.Remove(de);

        }
        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so the page is not popped.
            return true;
        }
    }
}
