/*
 * Loads per-table size figures (row count, used and allocated megabytes) from the server for the
 * current site, shows them in a list that loads ten rows at a time, and exports the full list to a
 * spreadsheet. OnAppearing fills the option picker and preselects one entry, then records it in
 * auxOpcion so the SelectedOpciones setter can tell a later user change from that initial setting.
 * SearchCommandExecute replaces ListaTablaSistema and rebuilds ListaTablaSistemaOnDemmand, whose
 * pages are read from ListaTablaSistema through skipLista. The export reads listaTablaSistema, so
 * it reflects the last search. Both commands return at once while IsBusy is set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.Utilitario;
using DrameVia.ViewModels.Base;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Administracion
{
    public class ITAdmTamanioTablasViewModel : BaseViewModel
    {

        #region [Atributos]

        /// <summary>
        /// Option selected when the page appeared; while it is null, no selection change navigates
        /// away.
        /// </summary>
        private SistemaPrefijoEnt auxOpcion = null;
        /// <summary>
        /// Page size equals the step, so pages neither overlap nor leave gaps: skipLista 0 takes
        /// rows 0 to 9, and 10 takes rows 10 to 19.
        /// </summary>
        private const int TakeItemsCount = 10;
        private const int SkipItemsStep = 10;
        /// <summary>
        /// Offset of the next page to load; reset to 0 on every search.
        /// </summary>
        private int skipLista = 0;
        private bool successExport;

        private ObservableCollection<SistemaPrefijoEnt> opcionesITAdmin;
        private SistemaPrefijoEnt selectedOpciones;

        private ObservableCollection<TablaSistemaEnt> listaTablaSistema;
        private ObservableCollection<TablaSistemaEnt> listaTablaSistemaOnDemmand;
        private string cant;
        #endregion

        /// <summary>
        /// <para>Constructor por defecto.</para>
        /// </summary> 
        public ITAdmTamanioTablasViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitMenuITAdmin;
            OpcionesITAdmin = new ObservableCollection<SistemaPrefijoEnt>();
            ListaTablaSistema = new ObservableCollection<TablaSistemaEnt>();
        }

        #region[Abstract Methods]

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Returns early if this view model is already recorded as the current page, so the
            // options are not reloaded.
            if (Variables.CurrentPage == nameof(ITAdmTamanioTablasViewModel)) return;
            Variables.CurrentPage = nameof(ITAdmTamanioTablasViewModel);
            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    ProcessAllDataServer process = new ProcessAllDataServer();
                    var listAux = new List<SistemaPrefijoEnt>();

                    listAux = await process.GetAllSistemaPrefijo(Variables.CurrentSede, 89, "es-PE");

                    // Keeps only the active prefixes of entity 89, the same entity requested from
                    // the server.
                    OpcionesITAdmin = listAux.Where(x => x.iIdSistemaEntidad == 89 && x.bActivo).ToObservableCollection();

                    // With auxOpcion still null or holding the same entry, clearing here cannot
                    // navigate, because the setter skips null and same-id values.
                    if (selectedOpciones != null)
                        SelectedOpciones = null;

                    // Preselects the entry with id 2734, or null if it is absent; this assignment
                    // happens before auxOpcion is updated, so it does not navigate.
                    SelectedOpciones = OpcionesITAdmin.Where(x => x.iIdSistemaPrefijo == 2734).FirstOrDefault();

                    // From here on, choosing an option with a different id navigates to that
                    // option's page.
                    auxOpcion = selectedOpciones;
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally { IsBusy = false; }
        }
        #endregion

        #region [Metodos]
        public async Task SearchCommandExecute()
        {
            if (IsBusy)
                return;
            try
            {
                IsBusy = true;
                IsBusyMessage = Idiomas.MsgConsultandoDatosServidor;
                if (Variables.OnLine)
                {
                    ProcessAllDataServer process = new ProcessAllDataServer();
                    var listAux = new List<TablaSistemaEnt>();
                    // Resets paging and empties the list before the request, so a failed request
                    // leaves Cant at 0.
                    skipLista = 0;
                    ListaTablaSistema.Clear();
                    listAux = await process.GetTamanioTablas(Variables.CurrentSede, "es-PE");
                    // On a null result the emptied collection is kept.
                    if (listAux != null)
                        ListaTablaSistema = listAux.ToObservableCollection();

                    // Each load-more request waits 500 ms, which throws if cancelled. It then
                    // returns the next ten rows and advances skipLista. Past the end, Skip yields
                    // an empty sequence.
                    ListaTablaSistemaOnDemmand = new LoadOnDemandCollection<TablaSistemaEnt>(
                    (CancelationToken) =>
                    {
                        Task.Delay(500, CancelationToken).Wait();

                        var elements = this.GetItemsTablaSistema(this.skipLista, TakeItemsCount);
                        this.skipLista += SkipItemsStep;
                        return elements;
                    });

                    // Seeds the first page directly. The increment below then makes the loader's
                    // first call start at row 10.
                    var primerosItems = this.GetItemsTablaSistema(this.skipLista, TakeItemsCount);
                    foreach (var item in primerosItems)
                    {
                        this.ListaTablaSistemaOnDemmand.Add(item);
                    }

                    this.skipLista += SkipItemsStep;
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
                IsBusyMessage = string.Empty;
                // Runs in finally, so the count is set even after an error. It counts all rows
                // fetched, not only the rows loaded so far. When offline, the previous list is not
                // cleared, so its count remains.
                var totAux = listaTablaSistema.Count;
                Cant = totAux.ToString();
            }
        }

        public async Task ExportCommandExecute()
        {
            // excel

            if (IsBusy)
                return;
            try
            {
                ExcelUtil excel = new ExcelUtil();
                // These strings must match TablaSistemaEnt property names. The titles below must
                // follow the same column order.
                var arrProperties = new string[] { "vTable", "iTotalRows", "fUsedMb", "fAllocatedMb" };

                var arrPropertiesTitle = new string[] { Idiomas.TitTabla, Idiomas.TitTotalFilas, Idiomas.TitMbUsados, Idiomas.TitMbAsignados };

                successExport = await excel.GenerateSpreadsheet(null, "RptTamanioTablas", ConvertirListaGenerica(arrProperties), arrProperties, arrPropertiesTitle);

                if (successExport) await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgExportarOk, Idiomas.MsgOk);
                else await page.DisplayAlert(Idiomas.TitPelbefenRegistro, Idiomas.MsgErrorRegistrosExportar, Idiomas.MsgOk);
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Returns a lazy sequence that is evaluated against ListaTablaSistema only when
        /// enumerated.
        /// </summary>
        private IEnumerable<TablaSistemaEnt> GetItemsTablaSistema(int skip, int take)
        {
            return this.ListaTablaSistema.Skip(skip).Take(take);
        }

        /// <summary>
        /// Builds one ExpandoObject per row holding only the listed properties. Null values become
        /// empty strings, so a row with a null fUsedMb exports "" in that column. Keys follow the
        /// type's property order, not the array order.
        /// </summary>
        private List<ExpandoObject> ConvertirListaGenerica(string[] arrPropiedades)
        {
            var listExport = new List<ExpandoObject>();
            IDictionary<string, object> dynamicEntity = new ExpandoObject();

            foreach (TablaSistemaEnt auxEntity in listaTablaSistema)
            {
                dynamicEntity = new ExpandoObject();
                foreach (var propEntity in auxEntity.GetType().GetProperties())
                {
                    if (arrPropiedades.Contains(propEntity.Name))
                    {
                        dynamicEntity.Add(propEntity.Name, propEntity.GetValue(auxEntity) != null ? propEntity.GetValue(auxEntity) : string.Empty);
                    }
                }
                listExport.Add((ExpandoObject)dynamicEntity);
            }
            return listExport;
        }
        #endregion

        #region [MVVM]
        public ObservableCollection<SistemaPrefijoEnt> OpcionesITAdmin
        {
            get => opcionesITAdmin;
            set => SetProperty(ref opcionesITAdmin, value);
        }

        public SistemaPrefijoEnt SelectedOpciones
        {
            get => selectedOpciones;
            set
            {
                SetProperty(ref selectedOpciones, value);
                // Navigates only when the new option is non-null, an earlier option is recorded,
                // and both the reference and the id differ.
                if (SelectedOpciones != null && auxOpcion != null && auxOpcion != SelectedOpciones && auxOpcion.iIdSistemaPrefijo != SelectedOpciones.iIdSistemaPrefijo)
                    NavigateTo.ToITAdminPage(page, SelectedOpciones);
            }
        }

        public ObservableCollection<TablaSistemaEnt> ListaTablaSistema
        {
            get => listaTablaSistema;
            set => SetProperty(ref listaTablaSistema, value);
        }

        public ObservableCollection<TablaSistemaEnt> ListaTablaSistemaOnDemmand
        {
            get => listaTablaSistemaOnDemmand;
            set
            {
                SetProperty(ref listaTablaSistemaOnDemmand, value);
            }
        }
        public string Cant
        {
            get => cant;
            // Also raises TitRegistrosEncontrados, since that label is built from cant.
            set { SetProperty(ref cant, value); OnPropertyChanged(nameof(TitRegistrosEncontrados)); }
        }

        public string TitOpciones
        { get => string.Format("{0}: ", Idiomas.TitOpciones); }

        /// <summary>
        /// With cant "25", this yields the localized label followed by ": 25".
        /// </summary>
        public string TitRegistrosEncontrados
        { get => string.Format("{0}: {1}", Idiomas.TitRegistrosEncontrados, cant); }

        public string TitResultadoDeBusqueda
        { get => string.Format("{0}: ", Idiomas.TitResultadoDeBusqueda); }

        public string TitTabla
        { get => Idiomas.TitTabla; }

        public string TitTotalFilas
        { get => Idiomas.TitTotalFilas; }

        public string TitMbUsados
        { get => Idiomas.TitMbUsados; }

        public string TitMbAsignados
        { get => Idiomas.TitMbAsignados; }
        #endregion
    }
}
