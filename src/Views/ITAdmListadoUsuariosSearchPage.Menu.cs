namespace DrameVia.Views
{
    public partial class ITAdmListadoUsuariosSearchPage
    {
        /// <summary>
        /// IT-admin toolbar values of CommonToolbarPage: 5 search, 6 export. Nested so that the
        /// page's Menu binds here and not to Xamarin.Forms.Menu.
        /// </summary>
        enum Menu
        {
            BUSCAR = 5,
            EXPORTAR = 6,
        }
    }
}
