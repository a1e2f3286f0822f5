/*
 * Shows a list of configuration options and runs the maintenance action tied to the chosen one.
 * When the page appears, option entries are read from local SQLite and kept only if their
 * iIdSistemaEntidad is 86; the result is bound through Items. Selecting an entry with one of four
 * known iIdSistemaPrefijo values raises onImportDB with that id. OptionsConfiguration takes such
 * an id and runs database export, database import, local data deletion, or master-data download.
 * IsBusy keeps overlapping appearances from loading the list twice at once.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Services.Android;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using Plugin.FilePicker;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    public class ListConfigurationViewModel : BaseViewModel
    {
        #region Properties
        private SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;



        private SistemaPrefijoEnt _selectedItem;


        private ObservableCollection<SistemaPrefijoEnt> items;

        #endregion

        #region Constructors        
        /// <summary>
        /// Items starts as an empty collection so bindings have a non-null source before
        /// OnAppearing replaces it.
        /// </summary>
        public ListConfigurationViewModel(Page page) : base(page)
        {          

            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            Items = new ObservableCollection<SistemaPrefijoEnt>();
        }


        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Records this page's name in the shared Variables so other code can tell which page
            // is current.
            Variables.CurrentPage = "ListConfigurationViewModel";

            // If a load is already in progress, this appearance returns without reloading; the
            // finally block clears IsBusy so later appearances reload.
            if (IsBusy) { return; }
            IsBusy = true;
            try
            {
                await Filloptions();
            }
            catch (Exception ex)
            {
                // Any failure while loading the options is shown to the user as an alert carrying
                // the exception message.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, "Ok");
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region Commands     

        /// <summary>
        /// option is the iIdSistemaPrefijo of the chosen entry; unknown values do nothing. Any
        /// exception is reported to the user with an error alert.
        /// </summary>
        public async Task OptionsConfiguration(int option)
        {
            try
            {
                if (option == 2696)
                {/*exportar*/
                    // Export gets the database path from the platform service and passes it to
                    // DataLoader; the success alert appears only when ExportDatabase returns true,
                    // and a false result shows nothing.
                    var path  = DependencyService.Get<IPathService>().GetDatabasePath();
                    
                    var result =new DataLoader().ExportDatabase(path);
                    if (result)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgBaseDatosExportada, "Ok");
                    }
                }
                else if (option == 2697)
                {/*importar*/
                    var file = await CrossFilePicker.Current.PickFile();
                  
                    // With no file or no file name, the user is told nothing was selected and the
                    // database is left untouched.
                    if (file == null || file.FileName == null)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenSincronizacion, Idiomas.MsgArchivoNoSeleccionado, "Ok");
                        return;
                    }
                    
                    var path = DependencyService.Get<IPathService>().GetDatabasePath();

                    // The picked file's bytes are passed along with the database path; on success
                    // the confirmation alert is awaited first, then the platform service closes
                    // the app.
                    var result = new DataLoader().ImportDatabase(path, file.DataArray);
                    if (result)
                    {
                        await page.DisplayAlert(Idiomas.TitPelbefenConfiguracion, Idiomas.MsgImportarBDLocalOk, "Ok");
                        DependencyService.Get<IAndroidMethods>().CloseApp();
                    }
                }
                else if (option == 2698)
                {/*limpiar*/

                    // The five delete calls run one after another and their results are not
                    // checked; the confirmation alert follows once they have all returned.
                    var limpData = new ProcessAllDataServer();
                    limpData.DeleteDataDespacho();
                    limpData.DeleteDataMuestras();
                    limpData.DeleteDataSondajes();
                    limpData.DeleteDataCanales();
                    limpData.DeleteDataTarjetas();
                    await page.DisplayAlert(Idiomas.TitPelbefenConfiguracion, Idiomas.MsgLimpiarBDLocalOk, "Ok");
                }
                else if (option == 2699)
                {/*descargar*/

                    // The master-table download and message assignment run between an entry and an
                    // exit session registration for the current site and user. If any step throws,
                    // the steps after it, including the exit registration, are skipped and the
                    // catch block shows the error.
                    await new General().RegistrarSistemaSesionUsuario(Variables.CurrentSede, Variables.CurrentUsuario.vUsuario, General.Constantes.TipoInicioSesionEntrada);
                    await new ProcessAllMasterTables().GetAllMasterTables(Variables.CurrentSede);
                    await new General().AsignarMensajes();
                    await new General().RegistrarSistemaSesionUsuario(Variables.CurrentSede, Variables.CurrentUsuario.vUsuario, General.Constantes.TipoInicioSesionSalida);
                    await page.DisplayAlert(Idiomas.TitPelbefenConfiguracion, Idiomas.MsgDescargarBDLocalOk, "Ok");
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, "Ok");
            }


        }
        #endregion

        #region Functions


        private async Task Filloptions()
        {
            // Reads every prefix entry, keeps those whose iIdSistemaEntidad is 86, and replaces
            // Items, which notifies the bound list.
            var listaOpciones = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            listaOpciones = listaOpciones.Where(x => x.iIdSistemaEntidad == 86).ToList();
            Items = listaOpciones.ToObservableCollection();
        }
        #endregion

        #region Properties
        /// <summary>
        /// The setter stores the value, then raises onImportDB with the entry's iIdSistemaPrefijo
        /// for ids 2696 to 2699. A null value or any other id raises nothing, and with no
        /// subscriber the null-conditional invoke does nothing.
        /// </summary>
        public SistemaPrefijoEnt SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;

                if (SelectedItem != null)
                {
                    switch (SelectedItem.iIdSistemaPrefijo)
                    {
                        case 2696:/*exportar*/
                            onImportDB?.Invoke(Convert.ToInt32( SelectedItem.iIdSistemaPrefijo));
                            break;
                        case 2697:/*Importar*/
                            onImportDB?.Invoke(Convert.ToInt32(SelectedItem.iIdSistemaPrefijo));
                            break;
                        case 2698:/*eliminar bd*/
                            onImportDB?.Invoke(Convert.ToInt32(SelectedItem.iIdSistemaPrefijo));
                            break;
                        case 2699:/*actualizar informacion*/
                            onImportDB?.Invoke(Convert.ToInt32(SelectedItem.iIdSistemaPrefijo));
                            break;
                        default:

                            break;
                    } 
                   
                }
            }


        }




     
        public ObservableCollection<SistemaPrefijoEnt> Items
        {
            get { return items; }
            set
            {

                // Going through SetProperty means replacing the whole collection also updates the
                // bound view.
                SetProperty(ref items, value);
            }
        }

        #endregion

        #region Idiomas
        public string TitMenuConfiguracion => Idiomas.TitMenuConfiguracion;
        #endregion


        #region DellateEvent
        /// <summary>
        /// Carries the chosen option's id to whoever subscribes.
        /// </summary>
        public event DelegateImportDB onImportDB;
        public delegate void DelegateImportDB(int value);
        #endregion
    }
}
