/*
 * Fetches a list of EspacioDiscoEnt rows for the current site, shows them and exports them to a
 * spreadsheet. On its first appearance the screen loads the active admin options and preselects
 * its own entry, and the SelectedOpciones setter navigates to another admin page when the user
 * picks a different one. SearchCommandExecute replaces ListaEspacioEnDisco with the server's rows
 * and updates Cant, which also refreshes the found-records label. ExportCommandExecute turns that
 * list into dynamic rows through reflection and passes them to ExcelUtil, together with parallel
 * arrays of property names and localized headers.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using DrameVia.Services;
using DrameVia.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Telerik.Documents.SpreadsheetStreaming;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Administracion
{
    public class ITAdmEspacioEnDiscoSearchViewModel : BaseViewModel
    {
        #region Atributos
        ObservableCollection<SistemaPrefijoEnt> opcionesITAdmin;
        /// <summary>
        /// auxOpcion keeps the option chosen at load; the SelectedOpciones setter compares each new
        /// pick against it.
        /// </summary>
        private SistemaPrefijoEnt auxOpcion, selectedOpciones;
        ObservableCollection<EspacioDiscoEnt> listaEspacioEnDisco;
        private bool successExport;
        string cant;
        #endregion

        #region Constructor
        public ITAdmEspacioEnDiscoSearchViewModel(Page page) : base(page)
        {
            this.IsBusyMessage = string.Empty;
            this.Title = Idiomas.TitMenuITAdmin;

            OpcionesITAdmin = new ObservableCollection<SistemaPrefijoEnt>();
            ListaEspacioEnDisco = new ObservableCollection<EspacioDiscoEnt>();
        }
        #endregion

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // The type name recorded in Variables.CurrentPage marks this visit as already loaded,
            // so the option fetch runs once per arrival and only while online.
            if (Variables.CurrentPage == this.GetType().Name)
                return;

            Variables.CurrentPage = this.GetType().Name;

            this.IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    ProcessAllDataServer srv = new ProcessAllDataServer();
                    List<SistemaPrefijoEnt> ltsPrefijos = new List<SistemaPrefijoEnt>();

                    ltsPrefijos = await srv.GetAllSistemaPrefijo(Variables.CurrentSede, 89, "es-PE");
                    this.OpcionesITAdmin = ltsPrefijos.Where(x => x.iIdSistemaEntidad == 89 && x.bActivo == true).ToObservableCollection();

                    if (SelectedOpciones != null)
                        SelectedOpciones = null;

                    // On a repeat visit the reloaded 2724 entry has the same iIdSistemaPrefijo as
                    // auxOpcion, so the setter does not navigate; auxOpcion then takes the new
                    // instance for later comparisons.
                    this.SelectedOpciones = this.opcionesITAdmin.Where(x => x.iIdSistemaPrefijo == 2724).FirstOrDefault(); //Espacio en Disco
                    this.auxOpcion = this.selectedOpciones;

                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Calls are ignored while IsBusy is set, so a second tap cannot start another request.
        /// </summary>
        public async Task SearchCommandExecute()
        {
            if (this.IsBusy)
                return;

            try
            {
                this.IsBusy = true;
                IsBusyMessage = Idiomas.MsgConsultandoDatosServidor;
                if (Variables.OnLine)
                {
                    ProcessAllDataServer srv = new ProcessAllDataServer();
                    List<EspacioDiscoEnt> ltsRpta = new List<EspacioDiscoEnt>();
                    // The list is cleared before the request, so a null reply or an exception
                    // leaves it empty instead of showing old rows.
                    ListaEspacioEnDisco.Clear();

                    ltsRpta = await srv.GetEspacioEnDisco(Variables.CurrentSede, "es-PE");
                    // A null reply keeps the cleared list; otherwise the whole collection is
                    // replaced, which raises a property change for the bindings.
                    if (ltsRpta != null)
                        this.ListaEspacioEnDisco = ltsRpta.ToObservableCollection();
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                this.IsBusy = false;
                // Cant is set in finally, so the count matches the list on screen even after an
                // error; a null list shows "0".
                this.Cant = this.ListaEspacioEnDisco!=null ? this.ListaEspacioEnDisco.Count.ToString() : "0";
            }
        }

        public async Task ExportCommandExecute()
        {
            // IsBusyPopUp blocks a second export while one is running.
            if (this.IsBusyPopUp == true)
                return;

            this.IsBusyPopUp = true;
            
            try
            {
                this.IsBusyPopUp = true;
                // A null or empty list gets the same validation message, and no file is generated.
                if (ListaEspacioEnDisco == null)
                {
                    this.IsBusyPopUp = false;

                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);
                    return;
                }

                if (ListaEspacioEnDisco!=null && ListaEspacioEnDisco.Count < 1)
                {
                    this.IsBusyPopUp = false;

                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);
                    return;
                }

                this.successExport = false;
                ExcelUtil excel = new ExcelUtil();
                // The arrays line up by position: index 0 pairs iFileId with TitFileID, and so on
                // through all twelve. Each name must match an EspacioDiscoEnt property exactly,
                // because ConvertirListaGenerica matches by reflection. Adding a column means
                // adding it to both arrays at the same index.
                string[] arrPropiedades = new string[] {"iFileId", "iFileType", "vDrive", "vLogicalName", "vPhysicalName",
                                                        "fFileSizeMB", "fSpaceUsedMB", "fFreeSpace", "iMaxSize",
                                                        "bPercentGrowthEnabled", "fGrowthRate", "dCurrentDate"};

                string[] arrEncabezados = new string[] { Idiomas.TitFileID, Idiomas.TitFileType, Idiomas.TitDrive,
                                                         Idiomas.TitNombreLogico, Idiomas.TitNombreFisico, Idiomas.TitTamanioArchivoMB,
                                                         Idiomas.TitEspacioUtilizadoMB, Idiomas.TitEspacioLibre, Idiomas.TitTamanioMaximo,
                                                         Idiomas.TitPorcCrecimientoHabilitado, Idiomas.TitRatioCrecimiento, Idiomas.TitFechaActual};

                // ExcelUtil reports whether the export succeeded; the popup busy flag is cleared
                // before either the success alert or the error alert is shown.
                this.successExport = await excel.GenerateSpreadsheet(this, "RptMonitoreoEspacioEnDisco"
                                                                     , ConvertirListaGenerica(arrPropiedades)
                                                                     , arrPropiedades, arrEncabezados);
                this.IsBusyPopUp = false;

                if (this.successExport)
                    await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgExportarOk, Idiomas.MsgOk);
                else
                    await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                this.IsBusyPopUp = false;
            }
        }

        #region Propiedades
        public ObservableCollection<SistemaPrefijoEnt> OpcionesITAdmin
        {
            get { return this.opcionesITAdmin; }
            set { SetProperty(ref this.opcionesITAdmin, value); }
        }

        public SistemaPrefijoEnt SelectedOpciones
        {
            get { return this.selectedOpciones; }
            set
            {
                SetProperty(ref this.selectedOpciones, value);

                if (this.selectedOpciones != null && this.auxOpcion != null)
                {
                    // Navigation happens only for a non-null pick whose id differs from the option
                    // loaded with the screen; a null value never navigates.
                    if (this.auxOpcion != this.selectedOpciones && this.auxOpcion.iIdSistemaPrefijo != this.selectedOpciones.iIdSistemaPrefijo)
                        NavigateTo.ToITAdminPage(this.page, this.selectedOpciones);
                }
            }
        }

        public ObservableCollection<EspacioDiscoEnt> ListaEspacioEnDisco
        {
            get { return this.listaEspacioEnDisco; }
            set { SetProperty(ref this.listaEspacioEnDisco, value); }
        }
        
        public string Cant
        {
            get { return this.cant; }
            // Also raises TitRegistrosEncontrados, because that label's text is built from cant
            // and would otherwise not refresh.
            set { SetProperty(ref this.cant, value); OnPropertyChanged(nameof(TitRegistrosEncontrados)); }
        }

        public string TitOpciones
        {
            get { return string.Format("{0}: ", Idiomas.TitOpciones); }
        }

        public string TitRegistrosEncontrados
        {
            // Combines the localized label with the current count, for example the label followed
            // by ": 12" when Cant is "12".
            get { return string.Format("{0}: {1}", Idiomas.TitRegistrosEncontrados, cant); }
        }

        public string TitResultadoDeBusqueda
        {
            get { return string.Format("{0}: ", Idiomas.TitResultadoDeBusqueda); }
        }

        /// <summary>
        /// Column header labels for the view, each read directly from Idiomas so they follow the
        /// current resource language.
        /// </summary>
        public string TitFileID
        {
            get { return Idiomas.TitFileID; }
        }

        public string TitFileType
        {
            get { return Idiomas.TitFileType; }
        }

        public string TitDrive
        {
            get { return Idiomas.TitDrive; }
        }

        public string TitNombreLogico
        {
            get { return Idiomas.TitNombreLogico; }
        }

        public string TitNombreFisico
        {
            get { return Idiomas.TitNombreFisico; }
        }

        public string TitTamanioArchivoMB
        {
            get { return Idiomas.TitTamanioArchivoMB; }
        }

        public string TitEspacioUtilizadoMB
        {
            get { return Idiomas.TitEspacioUtilizadoMB; }
        }

        public string TitEspacioLibre
        {
            get { return Idiomas.TitEspacioLibre; }
        }

        public string TitTamanioMaximo
        {
            get { return Idiomas.TitTamanioMaximo; }
        }

        public string TitPorcCrecimientoHabilitado
        {
            get { return Idiomas.TitPorcCrecimientoHabilitado; }
        }

        public string TitRatioCrecimiento
        {
            get { return Idiomas.TitRatioCrecimiento; }
        }

        public string TitFechaActual
        {
            get { return Idiomas.TitFechaActual; }
        }

        public bool isVisibleFechaLocal
        {
            // True only when currentLanguageAv is "es" in any letter case, since the value is
            // upper-cased before the comparison.
            get { return Variables.currentLanguageAv.ToUpper().Equals("ES"); }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Turns each EspacioDiscoEnt into an ExpandoObject that holds only the public properties
        /// named in arrPropiedades. A null value is stored as an empty string; for example, a null
        /// vDrive becomes "". Properties not in the array are skipped, and a listed name with no
        /// matching property adds no key.
        /// </summary>
        List<ExpandoObject> ConvertirListaGenerica(string[] arrPropiedades)
        {
            List<ExpandoObject> lstResultado = new List<ExpandoObject>();
            IDictionary<string, object> d = new ExpandoObject();

            foreach (EspacioDiscoEnt ItemRow in this.ListaEspacioEnDisco)
            {
                d = new ExpandoObject();

                foreach (var prop in ItemRow.GetType().GetProperties())
                {
                    if (arrPropiedades.Contains(prop.Name))
                        d.Add(prop.Name, prop.GetValue(ItemRow) != null ? prop.GetValue(ItemRow) : string.Empty);
                }
                lstResultado.Add((ExpandoObject)d);
            }

            return lstResultado;
        }
        #endregion
    }
}
