/*
 * Shows a list of channel records (CanalEnt) that can be searched by sample, by creation date
 * range or by channel text. The search runs through a server call when Variables.OnLine is true
 * and against the local SQLite tables otherwise. SearchCommandExecute and GetAllCanalesFromSqlite
 * both rebuild Items from records in the projects listed in Variables.ProyectosID, and set Cant to
 * the item count. The search path also feeds Items into ItemsServ ten at a time for load-on-demand
 * display. The date range comes from the TextDateInit and TextDateEnd strings, whose setters parse
 * into the StartTime and EndTime backing fields.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    public class ListSearchCanalesViewModel : BaseViewModel
    {
        private SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        private SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;
        private SqliteServiceProyectoEnt _sqliteServiceProyectoEnt;
        private SqliteServiceProspectoEnt _sqliteServiceProspectoEnt;
        private SqliteServiceCanalEnt _sqliteServiceCanalEnt;
        private SqliteServiceCanalSurveyEnt _sqliteServiceCanalSurveyEnt;
        private SqliteServiceCanalLitologiaEnt _sqliteServiceCanalLitologiaEnt;
        private SqliteServiceCanalAlteracionEnt _sqliteServiceCanalAlteracionEnt;
        private SqliteServiceCanalMineralogiaEnt _sqliteServiceCanalMineralogiaEnt;
        private SqliteServiceCanalEstructuraEnt _sqliteServiceCanalEstructuraEnt;
        private SqliteServiceCanalLitologiaBrechaEnt _sqliteServiceCanalLitologiaBrechaEnt;
        private ICommand _addCommand;
        private ICommand _ClearCommand;
        private ICommand _searchCommand;
        private ICommand _menuCommand;
        /// <summary>
        /// Page size used both for the first ItemsServ fill and for each later on-demand fetch.
        /// </summary>
        const int TakeItemsCount = 10;
        const int SkipItemsStep = 10;
        /// <summary>
        /// Offset into Items of the next page that ItemsServ will receive. It is shared between
        /// SearchCommandExecute and the load-on-demand callback, reset to 0 at the start of each
        /// search and advanced by TakeItemsCount after every page.
        /// </summary>
        int skipItems = 0;
        private CanalEnt _selectedItem;
        /// <summary>
        /// Full filtered result of the last search or load; ItemsServ only ever receives slices of
        /// this list.
        /// </summary>
        private ObservableCollection<CanalEnt> items;
        private LoadOnDemandCollection<CanalEnt> itemsServ;
        private DateTime startTime;
        private DateTime endTime;
        /// <summary>
        /// Holds a boxed TypeSearchCanales value, which readers cast back to the enum.
        /// </summary>
        private object _selectedIndexSearch;
        private bool isVisibleByMuestra;
        private bool isVisibleByDate;
        private bool isVisibleByCanal;
        private ObservableCollection<string> targetGroup;
        private string textDateInit = string.Empty;
        private string textDateEnd = string.Empty;
        private string cant = string.Empty;
        private string textSearchCanal = string.Empty;
        private string textSearchMuestra = string.Empty;

        public ListSearchCanalesViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitCanales;
           

            _sqliteServiceCanalEnt = new SqliteServiceCanalEnt();
            _sqliteServiceCanalSurveyEnt = new SqliteServiceCanalSurveyEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceProyectoEnt = new SqliteServiceProyectoEnt();
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
            _sqliteServiceProspectoEnt = new SqliteServiceProspectoEnt();
            _sqliteServiceCanalLitologiaEnt = new SqliteServiceCanalLitologiaEnt();
            _sqliteServiceCanalAlteracionEnt = new SqliteServiceCanalAlteracionEnt();
            _sqliteServiceCanalMineralogiaEnt = new SqliteServiceCanalMineralogiaEnt();
            _sqliteServiceCanalEstructuraEnt = new SqliteServiceCanalEstructuraEnt();
            _sqliteServiceCanalLitologiaBrechaEnt = new SqliteServiceCanalLitologiaBrechaEnt();

            // Both date strings start as today's date, and their setters parse them into startTime
            // and endTime, so the default date range covers only the current day.
            TextDateInit = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            TextDateEnd = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            Items = new ObservableCollection<CanalEnt>();

            TargetGroup = new ObservableCollection<string> { Idiomas.TitMuestra, Idiomas.TitFecha, Idiomas.TitCanal };
            // Going through the property setter, not the field, so the visibility flags for the
            // date inputs are set from the start.
            SelectedIndexSearch = TypeSearchCanales.Fecha;
        }
        private async Task AddCommandExecute()
        {
            // Opens the channel editor page with null instead of an existing record; SelectedItem
            // opens the same page with the chosen record.
            await page.Navigation.PushAsync(new EnvioCanalesCollarPage(null));
        }

        public async Task SearchCommandExecute()
        {
            // Prevents overlapping searches. OnAppearing clears IsBusy before calling here for
            // this reason.
            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                if (Variables.OnLine)
                {
                    IList<CanalEnt> result = null;
                    var typeSearch = (TypeSearchCanales)SelectedIndexSearch;
                    var processAllDataServer = new ProcessAllDataServer();
                    // Restarts paging for the new result set, so the first page taken below begins
                    // at offset 0.
                    skipItems = 0;

                    if (typeSearch == TypeSearchCanales.Canal)
                    {
                        // Items is cleared before the text check, so an empty channel text leaves
                        // an empty list and Cant becomes "0" through the finally block.
                        Items.Clear();
                        if (!string.IsNullOrEmpty(TextSearchCanal))
                        {
                            // The channel text is the only filter sent to the server here; the
                            // other filter slots are null.
                            result = await processAllDataServer.GetCanalSearch(Variables.CurrentSede, TextSearchCanal, null, null, null, Variables.language.Av);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (typeSearch == TypeSearchCanales.Fecha)
                    {
                        var diferencia = EndTime - StartTime;

                        // TimeSpan.Days truncates toward zero, so an end date less than a full day
                        // before the start gives Days = 0 and is not rejected. Only a gap of one
                        // or more whole days in the wrong direction shows the alert.
                        if (diferencia.Days < 0)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgValidacionFechaHasta, Idiomas.MsgOk);
                            return;
                        }
                        try
                        {
                            var end = EndTime;
                            end = end.AddDays(1);
                            var Final = end.AddTicks(-1);
                            var aux = StartTime.ToString(Idiomas.FormatoFechaEnvio);
                            // The date range is passed to the server as two strings in the
                            // Idiomas.FormatoFechaEnvio format, together with the current site and
                            // the language code.
                            result = await processAllDataServer.GetCanalSearch(Variables.CurrentSede, null, null, StartTime.ToString(Idiomas.FormatoFechaEnvio), EndTime.ToString(Idiomas.FormatoFechaEnvio), Variables.language.Av);

                            Items.Clear();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (typeSearch == TypeSearchCanales.Muestra)
                    {
                        if (!string.IsNullOrEmpty(TextSearchMuestra))
                        {
                            result = await processAllDataServer.GetCanalSearch(Variables.CurrentSede, null, TextSearchMuestra, null, null, Variables.language.Av);
                        }
                        else
                        {
                            return;
                        }
                    }

                    // For each project ID in Variables.ProyectosID, in that order, the matching
                    // server results are appended. The list is therefore grouped by project order,
                    // and a repeated ID would add its records twice.
                    Items = new ObservableCollection<CanalEnt>();
                    if (result.Count > 0)
                    {
                        var filterCanal = new List<CanalEnt>();

                        foreach (Guid item in Variables.ProyectosID)
                        {
                            filterCanal.AddRange(result.ToList().FindAll(x => x.iIdProyecto.Equals(item)).ToList());
                        }
                        Items = filterCanal.ToObservableCollection();
                    }

                    // The callback runs whenever the list asks for more rows. It returns the next
                    // TakeItemsCount items of Items starting at skipItems and advances the offset.
                    // Once the offset passes the end of Items, it returns an empty sequence.
                    ItemsServ = new LoadOnDemandCollection<CanalEnt>(cancelationToken =>
                    {
                        // Blocks about 100 ms before each fetch. If the token is cancelled, the
                        // delay ends early and Wait throws.
                        Task.Delay(100, cancelationToken).Wait();
                        var moreItems = GetItems(skipItems, TakeItemsCount);
                        skipItems += TakeItemsCount;
                        return moreItems;
                    });
                    // Fills the first page by hand. With 25 items, items 0–9 are added here and
                    // skipItems becomes 10, the first on-demand fetch gives 10–19, the next gives
                    // 20–24, and later fetches give nothing.
                    IEnumerable<CanalEnt> itemsnew = GetItems(skipItems, TakeItemsCount);

                    foreach (var item in itemsnew)
                    {
                        ItemsServ.Add(item);
                    }

                    skipItems += TakeItemsCount;
                }
                else
                {
                    var typeSearch = (TypeSearchCanales)SelectedIndexSearch;
                    // Offline searches load every channel row and then filter in memory. The
                    // project filter is applied first, so every later branch works only on enabled
                    // projects.
                    IList<CanalEnt> result = await _sqliteServiceCanalEnt.GetAll();
                    //result es -> todos los canales de la BD
                    result = result.Where(s => Variables.ProyectosID.Contains((Guid)s.iIdProyecto)).ToList();
                    //result es -> todos los canales de los proyectos que estan habilitados

                    skipItems = 0;
                    if (typeSearch == TypeSearchCanales.Canal)
                    {
                        Items.Clear();
                        if (!string.IsNullOrEmpty(TextSearchCanal))
                        {
                            // Compares both sides in upper case, so the match ignores case and
                            // accepts the text anywhere in vCanal.
                            result = result.Where(x => x.vCanal.ToUpper().Contains(TextSearchCanal.ToUpper())).ToList();
                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (typeSearch == TypeSearchCanales.Fecha)
                    {
                        var diferencia = EndTime - StartTime;

                        if (diferencia.Days < 0)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgValidacionFechaHasta, Idiomas.MsgOk);
                            return;
                        }

                        try
                        {
                            // The end bound becomes the last tick of EndTime's day. For an EndTime
                            // at midnight, Final is 23:59:59.9999999 of that day, so records
                            // created at any time that day are included.
                            var end = EndTime;
                            end = end.AddDays(1);
                            var Final = end.AddTicks(-1);
                            result = result.Where(x => x.dFechaCreacion <= Final && x.dFechaCreacion >= StartTime).ToList();

                            Items.Clear();
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else if (typeSearch == TypeSearchCanales.Muestra)
                    {
                        if (!string.IsNullOrEmpty(TextSearchMuestra))
                        {
                            // Only the first sample in the current project whose name contains the
                            // text (ignoring case) is used. The result is narrowed to that
                            // sample's single channel, and no match gives an empty list.
                            var muestrasTable = await _sqliteServiceMuestraEnt.GetAll();
                            var buscar = muestrasTable.Where(x=>x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto && x.vMuestra.ToUpper().Contains(TextSearchMuestra.ToUpper())).FirstOrDefault();

                            Items.Clear();
                            if (buscar != null)
                            {
                                result = result.Where(x => x.iIdCanal == buscar.iIdCanal).ToList();
                            }
                            else
                            {
                                result = new List<CanalEnt>();
                            }
                        }
                        else
                        {
                            return;
                        }
                    }

                    Items = new ObservableCollection<CanalEnt>();
                    if (result.Count > 0)
                    {
                        // Prospects are loaded once and matched in memory, while each project is
                        // fetched from its table one item at a time.
                        var prospectos = await _sqliteServiceProspectoEnt.GetAll();
                        foreach (var item in result)
                        {
                            if (Variables.ProyectosID.Any(x => x.Equals(item.iIdProyecto)))
                            {

                                ProyectoEnt proyecto = await _sqliteServiceProyectoEnt.GetByID(new ProyectoEnt { iIdProyecto = item.iIdProyecto });
                                ProspectoEnt prospecto = prospectos.Where(x => x.iIdProspecto == item.iIdProspecto).FirstOrDefault();

                                if (prospecto != null)
                                {
                                    // Fills the display-only name fields on the CanalEnt instances
                                    // taken from the query results.
                                    item.vNameProspecto = prospecto.vAbreviatura;
                                }
                                if (proyecto != null)
                                {
                                    item.vNameProject = proyecto.vDescripcion;
                                }
                                Items.Add(item);
                            }
                        }
                    }

                    ItemsServ = new LoadOnDemandCollection<CanalEnt>(cancelationToken =>
                    {
                        Task.Delay(100, cancelationToken).Wait();
                        var moreItems = GetItems(skipItems, TakeItemsCount);
                        skipItems += TakeItemsCount;
                        return moreItems;
                    });
                    IEnumerable<CanalEnt> itemsnew = GetItems(skipItems, TakeItemsCount);

                    foreach (var item in itemsnew)
                    {
                        ItemsServ.Add(item);
                    }
                    skipItems += TakeItemsCount;
                }

            }
            catch (Exception e)
            {
                // Any exception from the server call or the local queries is shown to the user as
                // an alert with its message.
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
                // Runs even after the early returns above, so IsBusy is always released and Cant
                // always reflects the current Items.
                var cant = Items.Count;
                Cant = cant.ToString();
            }
        }

        private IEnumerable<CanalEnt> GetItems(int skip, int take)
        {
            // Skip past the end or a take of zero yields an empty sequence, so the load-on-demand
            // callback can be called repeatedly after the data runs out.
            return Items.Skip(skip).Take(take);
        }

        private async Task ClearCommandExecute()
        {
            // Nothing is deleted unless the user confirms the prompt.
            if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmarEliminarAllRegistrosBD, Idiomas.TitCanales), Idiomas.MsgSi, Idiomas.MsgNo))
            {
                try
                {
                    // Clears the channel table, then its survey and logging detail tables
                    // (lithology, alteration, mineralogy, structure, breccia lithology), then the
                    // sample and control-sample tables.
                    _sqliteServiceCanalEnt.ClearTable();
                    _sqliteServiceCanalSurveyEnt.ClearTable();

                    _sqliteServiceCanalLitologiaEnt.ClearTable();
                    _sqliteServiceCanalAlteracionEnt.ClearTable();
                    _sqliteServiceCanalMineralogiaEnt.ClearTable();
                    _sqliteServiceCanalEstructuraEnt.ClearTable();
                    _sqliteServiceCanalLitologiaBrechaEnt.ClearTable();

                    _sqliteServiceMuestraEnt.ClearTable();
                    _sqliteServiceMuestraControlEnt.ClearTable();

                    // Reloads from the now-emptied tables, which leaves Items empty and Cant at
                    // "0".
                    await GetAllCanalesFromSqlite();

                }
                catch (Exception)
                {
                }
            }
            return;
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // Records this screen as the current page in the shared Variables state.
            Variables.CurrentPage = nameof(ListSearchCanalesViewModel);

            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                // Each visit resets the search mode to date, which also switches the visible
                // inputs back to the date fields.
                SelectedIndexSearch = TypeSearchCanales.Fecha;
                if (Variables.OnLine)
                {
                    // Released here because SearchCommandExecute returns at once while IsBusy is
                    // true; it takes and releases the flag itself.
                    IsBusy = false;
                    await SearchCommandExecute();
                }
                else
                {
                    // Offline, the first load uses the current date range without the search-mode
                    // branches and without filling ItemsServ.
                    await GetAllCanalesFromSqlite();
                }
            }
            catch (Exception e)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, e.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task GetAllCanalesFromSqlite()
        {
            // Replaced with a new instance rather than cleared, so bindings to Items receive a
            // property change.
            Items = new ObservableCollection<CanalEnt>();

            //traigo todos los canales
            IList<CanalEnt> canalesEnt = await _sqliteServiceCanalEnt.GetAll();

            //canalesEnt es -> todos los canales de la BD
            //filtro los canales que corresponde a los proyectos habilitados
            canalesEnt = canalesEnt.Where(s => Variables.ProyectosID.Contains((Guid)s.iIdProyecto)).ToList();
            //canalesEnt es -> todos los canales de los proyectos que estan habilitados

            //termino de filtras dentro del rango de fecha estblecido
            var end = EndTime;
            // Same inclusive end-of-day bound as in the search: one day is added to EndTime and
            // one tick is taken off.
            end = end.AddDays(1);
            var Final = end.AddTicks(-1);
            var resultByDate = canalesEnt.Where(x => x.dFechaCreacion <= Final && x.dFechaCreacion >= StartTime).ToList();

            var prospectos = await _sqliteServiceProspectoEnt.GetAll();

            foreach (var item in resultByDate)
            {
                // Each record gets its project name from a per-item lookup and its prospect
                // abbreviation from the list loaded once above.
                ProyectoEnt proyecto = await _sqliteServiceProyectoEnt.GetByID(new ProyectoEnt { iIdProyecto = item.iIdProyecto });
                ProspectoEnt prospecto = prospectos.Where(x => x.iIdProspecto == item.iIdProspecto).FirstOrDefault();

                if (prospecto != null)
                {
                    item.vNameProspecto = prospecto.vAbreviatura;
                }
                if (proyecto != null)
                {
                    item.vNameProject = proyecto.vDescripcion;
                }

                Items.Add(item);
            }

            // Setting Cant also refreshes the TitRegistrosEncontrados label.
            Cant = Items.Count.ToString();
        }

        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        public ICommand ClearCommand => _ClearCommand ?? (_ClearCommand = new Command(async () => await ClearCommandExecute()));

        public ICommand AddCommand => _addCommand ??
             (_addCommand = new Command(async () => await AddCommandExecute()));
        public ICommand SearchCommand => _searchCommand ??
             (_searchCommand = new Command(async () => await SearchCommandExecute()));

        /// <summary>
        /// Returns to the root of the navigation stack.
        /// </summary>
        public ICommand MenuCommand => _menuCommand ??
            (_menuCommand = new Command(() => page.Navigation.PopToRootAsync()));

        /// <summary>
        /// Setting a non-null item immediately opens the editor page for it; null is stored without
        /// navigating.
        /// </summary>
        public CanalEnt SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioCanalesCollarPage(_selectedItem));
                }
            }
        }

        public ObservableCollection<CanalEnt> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }

        public LoadOnDemandCollection<CanalEnt> ItemsServ
        {
            get { return itemsServ; }
            set { SetProperty(ref itemsServ, value); }
        }

        public DateTime StartTime
        {
            get => startTime;
            set => SetProperty(ref startTime, value);
        }

        public DateTime EndTime
        {
            get => endTime;
            set => SetProperty(ref endTime, value);
        }

        /// <summary>
        /// After storing the value, exactly one of the three visibility flags is set true for
        /// Muestra, Canal or Fecha, and the other two are set false. Any other value leaves the
        /// flags unchanged.
        /// </summary>
        public object SelectedIndexSearch
        {
            get => _selectedIndexSearch;
            set
            {
                SetProperty(ref _selectedIndexSearch, value);
                var a = (TypeSearchCanales)SelectedIndexSearch;
                if (a == TypeSearchCanales.Muestra)
                {
                    IsVisibleByMuestra = true;
                    IsVisibleByDate = false;
                    IsVisibleByCanal = false;
                }
                else if (a == TypeSearchCanales.Canal)
                {
                    IsVisibleByMuestra = false;
                    IsVisibleByDate = false;
                    IsVisibleByCanal = true;
                }
                else if (a == TypeSearchCanales.Fecha)
                {
                    IsVisibleByMuestra = false;
                    IsVisibleByDate = true;
                    IsVisibleByCanal = false;
                }


            }
        }

        public bool IsVisibleByMuestra
        {
            get => isVisibleByMuestra;
            set => SetProperty(ref isVisibleByMuestra, value);
        }

        public bool IsVisibleByDate
        {
            get => isVisibleByDate;
            set => SetProperty(ref isVisibleByDate, value);
        }

        public bool IsVisibleByCanal
        {
            get => isVisibleByCanal;
            set => SetProperty(ref isVisibleByCanal, value);
        }

        public ObservableCollection<string> TargetGroup
        {
            get => targetGroup;
            set => SetProperty(ref targetGroup, value);
        }

        public string TextDateInit
        {
            get => textDateInit;
            set
            {
                SetProperty(ref textDateInit, value);
                // Parses with the exact Idiomas.FormatoFecha pattern under the invariant culture,
                // so a string in any other shape throws. It writes the startTime field directly,
                // so no change notification for StartTime is raised.
                startTime = DateTime.ParseExact(textDateInit, Idiomas.FormatoFecha, CultureInfo.InvariantCulture);
            }

        }
        public string TextDateEnd
        {
            get => textDateEnd;
            set { 
                SetProperty(ref textDateEnd, value);
                // Same exact parse as TextDateInit, stored in endTime without a change
                // notification for EndTime.
                endTime = DateTime.ParseExact(textDateEnd, Idiomas.FormatoFecha, CultureInfo.InvariantCulture);
            }
        }

        public string Cant
        {
            get => cant;
            // TitRegistrosEncontrados is computed from Cant, so its change is raised here by hand.
            set { SetProperty(ref cant, value); OnPropertyChanged(nameof(TitRegistrosEncontrados)); }
        }

        public string TextSearchCanal
        {
            get => textSearchCanal;
            set => SetProperty(ref textSearchCanal, value);
        }

        public string TextSearchMuestra
        {
            get => textSearchMuestra;
            set => SetProperty(ref textSearchMuestra, value);
        }

        #region Idiomas
        public string TitAgregar => Idiomas.TitAgregar;
        public string TitElegirMetodoBusqueda => Idiomas.TitElegirMetodoBusqueda + ": ";
        public string TitMuestra => Idiomas.TitMuestra + ": ";
        public string TitCanal => Idiomas.TitCanal + ": ";
        public string TitDesde => Idiomas.TitDesde + ": ";
        public string TitHasta => Idiomas.TitHasta + ": ";
        /// <summary>
        /// Produces the localized label, a colon and the current count, such as the label followed
        /// by ": 12".
        /// </summary>
        public string TitRegistrosEncontrados => Idiomas.TitRegistrosEncontrados + ": " + Cant;
        public string TitListadoCanales => Idiomas.TitListadoCanales + ": ";
        public string TitNroCanal => Idiomas.TitNroCanal;
        public string TitMina_Proyecto => Idiomas.TitMina_Proyecto;
        public string TitVetaArea => Idiomas.TitVetaArea;
        public string TitUCreacion => Idiomas.TitUCreacion;
        public string TitFCreacion => Idiomas.TitFCreacion;
        /// <summary>
        /// True when the first two characters of the language code, in upper case, are "ES".
        /// </summary>
        public bool isVisibleFechaLocal => Variables.language.Av.Substring(0, 2).ToUpper().Equals("ES");
        #endregion

    }
}
