using DrameVia.Controls;
using Xamarin.Forms;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Primitives;

namespace DrameVia.Views
{
    public partial class EnvioTarjetasCollarPage : CommonToolbarPage
    {
        private EnvioTarjetasCollarPage EnvioTarjetasCollar;
        private RadPopup popup;
        private RadBusyIndicator BusyIndicator;

        /// <summary>
        /// Sample number entry and the Lector switch; with the switch on, focusing the entry opens
        /// the scanner.
        /// </summary>
        private Entry entryBardCode;
        private Switch ToggledBarCode;

        /// <summary>
        /// Pickers of the card data. Each one's AutomationId is its field name, which is what
        /// ddlAutoCompleteView_ItemSelected switches on.
        /// </summary>
        private RadAutoCompleteView ddlProyecto;
        private RadAutoCompleteView ddlVeta;
        private RadAutoCompleteView ddlTipoTarjeta;
        private RadAutoCompleteView ddlOrigen;
        private RadAutoCompleteView ddlDatum;
        private RadAutoCompleteView ddlMuestreo;
        private RadAutoCompleteView ddlMaterial;
        private RadAutoCompleteView ddlMetodo;

        // Sediment card
        private RadAutoCompleteView ddlFlujo;
        private RadAutoCompleteView ddlFe03;
        private RadAutoCompleteView ddlMn03;
        private RadAutoCompleteView ddlAl03;
        private RadAutoCompleteView ddlPresencia;
        private RadAutoCompleteView ddlTipoSuperficie;
        private RadAutoCompleteView ddlTamizCampo;

        // Soil card
        private RadAutoCompleteView ddlHSeco;
        private RadAutoCompleteView ddlTiposSuperficieSuelo;
        private RadAutoCompleteView ddlTamizCampoSuelo;
        private RadAutoCompleteView ddlHorizonte;
        private RadAutoCompleteView ddlDescriptor1;
        private RadAutoCompleteView ddlDescriptor2;
        private RadAutoCompleteView ddlDescriptor3;
    }
}
