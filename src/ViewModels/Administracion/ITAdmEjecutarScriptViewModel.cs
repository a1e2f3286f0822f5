/*
 * Sends a script typed by the user to the server for the current site, shows the returned rows as
 * dynamic objects and exports them to an .xlsx sheet. On its first appearance the screen loads the
 * active admin options and preselects its own entry. Picking a different option navigates away
 * through the SelectedOpciones setter. SearchCommandExecute parses the XML reply into
 * ListaResultado, the shared state that every export step reads. GenerateSpreadsheet writes column
 * widths, then a header row, then data rows, positions them all with the same GetColumnNames list,
 * and hands the finished bytes to a platform file viewer.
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
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Telerik.Documents.SpreadsheetStreaming;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Administracion
{
    public class ITAdmEjecutarScriptViewModel : BaseViewModel
    {
        /// <summary>
        /// Option that was selected when the screen loaded; the SelectedOpciones setter compares a
        /// new pick against it to decide whether to navigate to another admin page.
        /// </summary>
        SistemaPrefijoEnt auxOpcion;
        const int TakeItemsCount = 10;
        const int SkipItemsStep = 10;
        int skipLista;
        /// <summary>
        /// Written by GenerateSpreadsheet in its finally block and read by ExportCommandExecute
        /// after the await to decide whether to show the success alert.
        /// </summary>
        bool successExport;

        #region Atributos
        private SistemaPrefijoEnt selectedOpciones;
        ObservableCollection<SistemaPrefijoEnt> opcionesITAdmin;
        /// <summary>
        /// Result rows, each an ExpandoObject keyed by column name with string values; replaced on
        /// every search and read by all the export helpers.
        /// </summary>
        ObservableCollection<ExpandoObject> listaResultado;
        LoadOnDemandCollection<ExpandoObject> listaResultadoOndemand;
        string txtQuery, cant;
        #endregion

        #region Constructor
        public ITAdmEjecutarScriptViewModel(Page page)
            : base(page)
        {
            this.IsBusyMessage = string.Empty;

            OpcionesITAdmin = new ObservableCollection<SistemaPrefijoEnt>();
            ListaResultado = new ObservableCollection<ExpandoObject>();
        }
        #endregion

        /// <summary>
        /// Variables.CurrentPage acts as a once-per-arrival guard: if this view model's type name
        /// is already recorded, the options were loaded for this visit and the method returns at
        /// once. Nothing is loaded while offline.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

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
                    // Only active entries whose entity id matches the id requested are kept for
                    // the option picker.
                    this.OpcionesITAdmin = ltsPrefijos.Where(x => x.iIdSistemaEntidad == 89 && x.bActivo == true).ToObservableCollection();

                    // Setting null first does nothing in the setter beyond clearing the value,
                    // because the setter ignores a null selection.
                    if (SelectedOpciones != null)
                        SelectedOpciones = null;

                    // On a repeat visit auxOpcion may still hold the earlier 2726 entry; the
                    // reloaded entry is a new instance but has the same iIdSistemaPrefijo, so the
                    // setter does not navigate. On a first visit auxOpcion is null, so it does not
                    // navigate either. auxOpcion is then updated so later picks compare against
                    // the fresh entry.
                    this.SelectedOpciones = this.opcionesITAdmin.Where(x => x.iIdSistemaPrefijo == 2726).FirstOrDefault();//Ejecutar Script
                    this.auxOpcion = this.selectedOpciones;
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert("PELBEFEN - Error", ex.Message, "Ok");
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        #region Propiedades
        public SistemaPrefijoEnt SelectedOpciones
        {
            get { return this.selectedOpciones; }
            // Navigation fires only when the new value and auxOpcion are both non-null and their
            // ids differ; clearing the selection or choosing the entry already shown keeps the
            // user on this page.
            set
            {
                SetProperty(ref this.selectedOpciones, value);

                if (this.selectedOpciones != null && this.auxOpcion != null)
                {
                    if (this.auxOpcion != this.selectedOpciones && this.auxOpcion.iIdSistemaPrefijo != this.selectedOpciones.iIdSistemaPrefijo)
                        NavigateTo.ToITAdminPage(this.page, this.selectedOpciones);
                }
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> OpcionesITAdmin
        {
            get { return this.opcionesITAdmin; }
            set { SetProperty(ref this.opcionesITAdmin, value); }
        }

        public ObservableCollection<ExpandoObject> ListaResultado
        {
            get { return this.listaResultado; }
            set { SetProperty(ref this.listaResultado, value); }
        }

        public LoadOnDemandCollection<ExpandoObject> ListaResultadoOndemand
        {
            get { return this.listaResultadoOndemand; }
            set { SetProperty(ref this.listaResultadoOndemand, value); }
        }

        public string TxtQuery
        {
            get { return this.txtQuery; }
            set { SetProperty(ref this.txtQuery, value); }
        }

        public string Cant
        {
            get { return this.cant; }
            set { SetProperty(ref this.cant, value); }
        }
        #endregion

        #region Metodos
        /// <summary>
        /// Calls are ignored while IsBusy is set, so a second tap cannot start a parallel request;
        /// an empty script is rejected before any server call.
        /// </summary>
        public async Task SearchCommandExecute()
        {
            if (this.IsBusy)
                return;

            try
            {
                if (string.IsNullOrEmpty(this.TxtQuery))
                {
                    await page.DisplayAlert("PELBEFEN - Validación", "Debe ingresar el script a ejecutar.", "Ok");
                    return;
                }

                this.IsBusyMessage = "Ejecutando script...";
                this.IsBusy = true;
                if (Variables.OnLine)
                {
                    this.skipLista = 0;
                    // The old rows are cleared before the request, so a failed call leaves an
                    // empty grid rather than stale results.
                    ListaResultado.Clear();

                    ProcessAllDataServer srv = new ProcessAllDataServer();
                    RespuestaSQLEnt respuesta = new RespuestaSQLEnt();
                    respuesta = await srv.GetEjecutarScript(Variables.CurrentSede, TxtQuery);

                    // If the reply is null the list stays empty and the finally block reports a
                    // count of 0.
                    if (respuesta != null)
                    {
                        IDictionary<string, object> d = new ExpandoObject();
                        ListaResultado = new ObservableCollection<ExpandoObject>();

                        var docXml = new XmlDocument();
                        // With no resolver, the parser does not fetch external DTDs or entities
                        // referenced by the returned XML.
                        docXml.XmlResolver = null;
                        docXml.LoadXml(respuesta.vResultadoXML);

                        // Each Table element under NewDataSet becomes one row, and each of its
                        // child elements becomes a column named after the element, holding its
                        // inner text. For example, <Table><Id>5</Id><Nombre>X</Nombre></Table>
                        // gives {Id:"5", Nombre:"X"}. Rows can carry different sets of columns.
                        string itemName = "NewDataSet/Table";
                        foreach (XmlNode node in docXml.SelectNodes(itemName))
                        {
                            d = new ExpandoObject();
                            foreach (XmlNode child in node.ChildNodes)
                            {
                                // Two child elements with the same name in one Table make Add
                                // throw; the catch then shows the error, and the rows added before
                                // that point stay in the list.
                                d.Add(child.Name, child.InnerText);
                            }
                            ListaResultado.Add((ExpandoObject)d);
                        }
                        this.Cant = respuesta.iNroFilas.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert("PELBEFEN - Error", ex.Message, "Ok");
            }
            finally
            {
                this.IsBusy = false;
                // Cant is set here in every case, overwriting the iNroFilas value, so the
                // displayed count always equals the number of parsed rows, also after an error or
                // a validation return.
                this.Cant = ListaResultado.Count.ToString();
            }
        }

        /// <summary>
        /// IsBusyPopUp blocks re-entry while an export runs; a null or empty result list is
        /// rejected with a message before any file is built.
        /// </summary>
        public async Task ExportCommandExecute()
        {
            if (this.IsBusyPopUp)
                return;
            try
            {
                IsBusyPopUp = true;
                if (ListaResultado == null)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert("PELBEFEN", "Debe realizar la búsqueda antes de exportar.", "Ok");
                    return;
                }

                if (ListaResultado.Count < 1)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert("PELBEFEN", "No se encontraron datos para exportar.", "Ok");
                    return;
                }
                // Reset before the call so that a true value left by an earlier export cannot
                // trigger the success alert; on failure GenerateSpreadsheet shows its own error
                // alert, so only success is reported here.
                this.successExport = false;
                await GenerateSpreadsheet(this);

                if (this.successExport)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert("PELBEFEN", Messages.MsgExportarOk, "Ok");
                }
            }
            catch (Exception ex)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert("PELBEFEN - Error", ex.Message, "Ok");
            }
            finally
            {
                IsBusyPopUp = false;
            }
        }

        IEnumerable<ExpandoObject> GetItemsListaResultado(int skipLista, int takeItemsCount)
        {
            return this.ListaResultado.Skip(skipLista).Take(takeItemsCount);
        }

        static List<string> GetColumnNames(IEnumerable<ExpandoObject> lista)
        {
            // Collects every key across all rows, each name once. For example, rows {A,B} and
            // {A,C} give A, B and C. Widths, header and data each call this on the same list, so
            // column positions agree across the three passes.
            return lista.SelectMany(x => ((IDictionary<string, object>)x).Keys).Distinct().ToList();
        }

        async Task GenerateSpreadsheet(object obj)
        {
            bool success = false;
            // The name is stamped with the current local year, then zero-padded month and day, an
            // underscore, and zero-padded hour, minute and second, so exports made in different
            // seconds get different names.
            string fileName = string.Format("RptEjecucionScript_{0}{1}{2}_{3}{4}{5}.xlsx",
                                                DateTime.Now.Year,
                                                DateTime.Now.Month.ToString("00"),
                                                DateTime.Now.Day.ToString("00"),
                                                DateTime.Now.Hour.ToString("00"),
                                                DateTime.Now.Minute.ToString("00"),
                                                DateTime.Now.Second.ToString("00"));
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    // Both exporters are disposed, which finishes writing the workbook into the
                    // stream, before the stream is passed to the viewer.
                    using (IWorkbookExporter workbookExporter = SpreadExporter.CreateWorkbookExporter(SpreadDocumentFormat.Xlsx, stream))
                    {
                        using (IWorksheetExporter worksheetExporter = workbookExporter.CreateWorksheetExporter("Hoja1"))
                        {
                            // Columns are configured before any row is created, which is why the
                            // order is widths, then header, then data.
                            this.ExportColumnWidths(worksheetExporter);
                            ExportDocumentHeaderRow(worksheetExporter, this.ListaResultado);
                            this.ExportData(worksheetExporter);
                        }
                    }

                    // The platform's IFileViewerService receives the stream and file name, and its
                    // boolean result becomes the outcome of the export.
                    success = await DependencyService.Get<IFileViewerService>().View(stream, fileName);
                }
            }
            catch (Exception ex)
            {
                success = false;
            }
            finally
            {
                // Copied to the field in finally, so both the normal path and the exception path
                // report back to ExportCommandExecute.
                this.successExport = success;
            }

            if(!success)
                await page.DisplayAlert("PELBEFEN - Error", Messages.MsgExportarError, "Ok");
        }

        /// <summary>
        /// A column's width is the length in characters of its longest value. For example, the
        /// values "7", "123" and "45" give a width of 3. Header names are not counted.
        /// </summary>
        void ExportColumnWidths(IWorksheetExporter worksheetExporter)
        {
            List<string> columnas = GetColumnNames(this.ListaResultado);
            int[] columnWidths = new int[columnas.Count];
            int indice;
            foreach (ExpandoObject item in this.ListaResultado)
            {
                foreach (KeyValuePair<string, object> itemData in item)
                {
                    int columna = columnas.IndexOf(itemData.Key);
                    columnWidths[columna] = Math.Max(columnWidths[columna], itemData.Value.ToString().Length);
                }
            }

            indice = 0;
            // The outer loop runs its body only for the first row, because indice is no longer 0
            // afterwards. That pass creates one column exporter per name, in GetColumnNames order,
            // with the computed width. An empty list configures no columns.
            foreach (ExpandoObject item in this.ListaResultado)
            {
                if (indice != 0)
                    break;

                foreach (string columna in columnas)
                {
                    using (IColumnExporter columnExporter = worksheetExporter.CreateColumnExporter())
                    {
                        columnExporter.SetWidthInCharacters(columnWidths[indice]);
                    }

                    indice++;
                }
            }
        }

        /// <summary>
        /// Writes a single row of column names in bold 12-point Arial cells on a light gray fill.
        /// The loop over rows runs its body once and then breaks, so an empty list yields an empty
        /// header row.
        /// </summary>
        static void ExportDocumentHeaderRow(IWorksheetExporter worksheetExporter, ObservableCollection<ExpandoObject> ListaResultado)
        {
            int indice = 0;
            using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
            {
                SpreadCellFormat itemsHeaderFormat = new SpreadCellFormat()
                {
                    Fill = SpreadPatternFill.CreateSolidFill(new SpreadColor(220, 220, 220)),
                    IsBold = true,
                    FontSize = 12,
                    FontFamily = new SpreadThemableFontFamily("Arial")
                };

                foreach (ExpandoObject item in ListaResultado)
                {
                    if (indice == 0)
                    {
                        foreach (string columna in GetColumnNames(ListaResultado))
                        {
                            using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                            {
                                cellExporter.SetValue(columna);
                                cellExporter.SetFormat(itemsHeaderFormat);
                            }
                        }
                        indice++;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Writes one sheet row per result row, with cells in GetColumnNames order; a column the
        /// row lacks, or a null value, becomes an empty cell, and every value is written as text.
        /// </summary>
        void ExportData(IWorksheetExporter worksheetExporter)
        {
            List<string> columnas = GetColumnNames(ListaResultado);
            foreach (IDictionary<string, object> item in ListaResultado)
            {
                using (IRowExporter rowExporter = worksheetExporter.CreateRowExporter())
                {
                    foreach (string columna in columnas)
                    {
                        using (ICellExporter cellExporter = rowExporter.CreateCellExporter())
                        {
                            object valor;
                            cellExporter.SetValue(item.TryGetValue(columna, out valor) && valor != null ? valor.ToString() : string.Empty);
                        }
                    }
                }
            }
        }
        #endregion
    }
}
