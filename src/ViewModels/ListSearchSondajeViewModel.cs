/*
 * Searches SondajeEnt records by one of four modes (muestra text, project, creation-date range or
 * sondaje text) and exposes the hits as Items plus a paged ItemsSondajeServ list. When
 * Variables.OnLine is true the search goes to the server through ProcessAllDataServer; otherwise
 * it filters the local SQLite tables and fills in prospecto and project names itself. OnAppearing
 * resets the mode to date, loads the project picker and runs a first search. SelectedIndexSearch
 * drives which input is visible, and IsBusy keeps searches from overlapping. Items and the
 * skipSondajes cursor are shared between the search and the on-demand paging delegate.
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
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    public class ListSearchSondajeViewModel : BaseViewModel
    {

        /// <summary>
        /// Local data services, each created once in the constructor; the offline search and
        /// GetAllSondajesFromSqlite read through them.
        /// </summary>
        readonly SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        readonly SqliteServiceProyectoEnt _sqliteServiceProyectoEnt;
        readonly SqliteServiceProspectoEnt _sqliteServiceProspectoEnt;
        readonly SqliteServiceSondajeEnt _sqliteServiceSondajeEnt;
        readonly SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
        readonly SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;

        ICommand _addCommand;
        ICommand _ClearCommand;
        ICommand _searchCommand;

        /// <summary>
        /// Page size for ItemsSondajeServ: the first fill and every later on-demand load each take
        /// this many entries from Items.
        /// </summary>
        private const int TakeItemsCount = 10;
        private const int SkipItemsStep = 10;
        /// <summary>
        /// Cursor into Items for the next page. It is reset to 0 by each search and advanced by
        /// TakeItemsCount after every page, so the first fill takes items 0–9 and the first
        /// on-demand load takes items 10–19.
        /// </summary>
        private int skipSondajes = 0;

        SondajeEnt _selectedItem;

        private ObservableCollection<SondajeEnt> items;

        private LoadOnDemandCollection<SondajeEnt> itemsSondajeServ;

        /// <summary>
        /// Backing fields that TextDateInit and TextDateEnd write directly after parsing, so those
        /// writes raise no StartTime or EndTime change notification.
        /// </summary>
        DateTime startTime;
        DateTime endTime;
        /// <summary>
        /// Holds a boxed TypeSearchSondaje; the property setter derives the four visibility flags
        /// from it.
        /// </summary>
        object _selectedIndexSearch;

        bool isVisibleByMuestra;
        bool isVisibleByDate;
        bool isVisibleBySondaje;
        bool isVisibleProyecto;

        string textDateInit = string.Empty;
        string textDateEnd = string.Empty;
        string cant = string.Empty;

        string textSearchSondaje = string.Empty;
        string textSearchMuestra = string.Empty;

        ObservableCollection<string> targetGroup;

        ObservableCollection<ProyectoEnt> proyectos;
        ProyectoEnt selectedProyectos;

        /// <summary>
        /// Each command is created on first access and then cached in its field.
        /// </summary>
        public ICommand ClearCommand => _ClearCommand ?? (_ClearCommand = new Command(async () => await ClearCommandExecute()));

        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));

        public ICommand SearchCommand => _searchCommand ?? (_searchCommand = new Command(async () => await SearchCommandExecute()));

        public ListSearchSondajeViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;

            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceProyectoEnt = new SqliteServiceProyectoEnt();
            _sqliteServiceProspectoEnt = new SqliteServiceProspectoEnt();
            _sqliteServiceSondajeEnt = new SqliteServiceSondajeEnt();
            _sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
            _sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();

            // Assigning through the properties also parses the text into startTime and endTime, so
            // both bounds begin at today as far as Idiomas.FormatoFecha keeps it.
            TextDateInit = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            TextDateEnd = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);

            Items = new ObservableCollection<SondajeEnt>();

            TargetGroup = new ObservableCollection<string>() { Idiomas.TitMuestra, Idiomas.TitProyecto, Idiomas.TitFecha, Idiomas.TitSondaje };

            // Going through the property also sets IsVisibleByDate to true and the other three
            // flags to false.
            SelectedIndexSearch = TypeSearchSondaje.Fecha;

        }

        async Task AddCommandExecute()
        {
            await Page.Navigation.PushAsync(new EnvioSondajeIDPage());
        }

        /// <summary>
        /// Runs the search for the current mode and rebuilds Items and ItemsSondajeServ. It returns
        /// at once if IsBusy is already set. Every return inside the try, early ones included,
        /// still passes through finally, which clears IsBusy and refreshes Cant.
        /// </summary>
        public async Task SearchCommandExecute()
        {
            if (IsBusy)
                return;

            IsBusy = true;

            try
            {
                if (Variables.OnLine)
                {
                    List<SondajeEnt> result = new List<SondajeEnt>();

                    TypeSearchSondaje typeSearch = (TypeSearchSondaje)SelectedIndexSearch;

                    ProcessAllDataServer processAllDataServer = new ProcessAllDataServer();

                    // Each new search restarts paging from the first item.
                    skipSondajes = 0;

                    if (typeSearch == TypeSearchSondaje.Sondaje)
                    {
                        // Items is cleared before the text is checked, so a blank sondaje search
                        // empties the list and the count becomes 0.
                        Items.Clear();

                        if (!string.IsNullOrEmpty(TextSearchSondaje.Trim()))
                        {
                            // The text is trimmed and upper-cased before it is sent; only the
                            // second search argument is filled for this mode.
                            result = await processAllDataServer.GetSondajeSearchProject(Variables.CurrentSede, TextSearchSondaje.Trim().ToUpper(), null, null, null, null);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (typeSearch == TypeSearchSondaje.Fecha)
                    {

                        // TimeSpan.Days truncates toward zero, so only an EndTime at least one
                        // whole day before StartTime gives a negative value. For example, a
                        // 12-hour gap gives 0 days and passes.
                        TimeSpan interval = EndTime - StartTime;

                        if (interval.Days < 0)
                        {
                            await Page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgValidacionFechaHasta, Idiomas.MsgOk);
                            return;
                        }

                        try
                        {

                            // Uses the startTime and endTime fields, which hold the same values as
                            // StartTime and EndTime, formatted with FormatoFechaEnvio.
                            result = await processAllDataServer.GetSondajeSearchProject(Variables.CurrentSede, null, startTime.ToString(Idiomas.FormatoFechaEnvio), endTime.ToString(Idiomas.FormatoFechaEnvio), null, null);

                            // Items is cleared only after the call succeeds. If the call throws,
                            // the alert is shown and result stays empty, so the list is replaced
                            // by an empty one below.
                            Items.Clear();

                        }
                        catch (Exception ex)
                        {
                            await Page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                        }
                    }
                    else if (typeSearch == TypeSearchSondaje.Muestra)
                    {

                        // An empty muestra text returns before clearing, so the previous list
                        // stays on screen.
                        if (!string.IsNullOrEmpty(TextSearchMuestra))
                        {

                            Items.Clear();

                            if (!string.IsNullOrEmpty(TextSearchMuestra))
                            {
                                result = await processAllDataServer.GetSondajeSearchProject(Variables.CurrentSede, null, null, null, null, TextSearchMuestra.Trim());

                            }
                            else
                            {
                                result = new List<SondajeEnt>();
                            }

                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (typeSearch == TypeSearchSondaje.Proyecto)
                    {
                        if (SelectedProyectos != null)
                        {

                            Items.Clear();

                            // If the selected project has no id, result stays empty and the list
                            // ends up blank.
                            if (SelectedProyectos.iIdProyecto != null)
                                result = await processAllDataServer.GetSondajeSearchProject(Variables.CurrentSede, null, null, null, SelectedProyectos.iIdProyecto.ToString(), null);
                        }
                        else
                        {
                            await Page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.TitSeleccionarMinaProy, Idiomas.MsgOk);
                            return;
                        }
                    }

                    // A new collection is assigned instead of refilling the old one, so
                    // SetProperty notifies the bound view of the replacement.
                    Items = new ObservableCollection<SondajeEnt>();

                    if (result.Count > 0)
                    {
                        List<SondajeEnt> ProyectosFiltrados = new List<SondajeEnt>();

                        // Keeps only sondajes whose project is in Variables.ProyectosID, grouped
                        // in ProyectosID order rather than server order. For example, ProyectosID
                        // [A,B] and result [b1,a1,b2] give [a1,b1,b2].
                        foreach (Guid item in Variables.ProyectosID)
                        {
                            ProyectosFiltrados.AddRange(result.FindAll(x => x.iIdProyecto.Equals(item)));
                        }

                        Items = ProyectosFiltrados.ToObservableCollection();
                    }

                    // LoadOnDemandCollection calls this delegate when more rows are wanted. It
                    // blocks for 100 ms, returns the next page taken from Items and advances the
                    // cursor for the following call.
                    ItemsSondajeServ = new LoadOnDemandCollection<SondajeEnt>(delegate (System.Threading.CancellationToken cancelationToken)
                    {
                        Task.Delay(100, cancelationToken).Wait();
                        IEnumerable<SondajeEnt> items = GetItemsSondajes(skipSondajes, TakeItemsCount);
                        skipSondajes += TakeItemsCount;
                        return items;
                    });


                    
                    // The first page is added by hand and the cursor then moves to 10, so the
                    // first on-demand call continues at the eleventh item.
                    foreach (var item in GetItemsSondajes(skipSondajes, TakeItemsCount))
                    {
                        ItemsSondajeServ.Add(item);
                    }
                    skipSondajes += TakeItemsCount;
                }
                else
                {
                    TypeSearchSondaje typeSearch = (TypeSearchSondaje)SelectedIndexSearch;

                    // Offline mode starts from every stored sondaje. The .Value below throws for a
                    // sondaje with a null project id, and the outer catch shows that error as an
                    // alert.
                    var result = await _sqliteServiceSondajeEnt.GetAll();

                    result = result.Where(s => Variables.ProyectosID.Contains(s.iIdProyecto.Value)).ToList();
                    skipSondajes = 0;
                    if (typeSearch == TypeSearchSondaje.Sondaje)
                    {
                        Items.Clear();

                        if (!string.IsNullOrEmpty(TextSearchSondaje.Trim()))
                        {
                            // Case-insensitive substring match done with ToUpper. Emptiness is
                            // checked on the trimmed text, but the untrimmed text is what gets
                            // matched.
                            result = result.Where(x => x.vSondaje.ToUpper().Contains(TextSearchSondaje.ToUpper())).ToList();
                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (typeSearch == TypeSearchSondaje.Fecha)
                    {
                        TimeSpan interval = EndTime - StartTime;

                        if (interval.Days < 0)
                        {
                            await Page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgValidacionFechaHasta, Idiomas.MsgOk);
                            return;
                        }

                        try
                        {
                            // Stretches the upper bound to the last tick of EndTime's day:
                            // AddDays(1) reaches the next midnight and AddTicks(-1) steps one tick
                            // back, so records created late on the end day still match.
                            DateTime end = EndTime.AddDays(1).AddTicks(-1);

                            // The lower bound is inclusive and not adjusted, so it starts exactly
                            // at StartTime.
                            result = result.Where(x => x.dFechaCreacion <= end && x.dFechaCreacion >= StartTime).ToList();

                            Items.Clear();

                        }
                        catch (Exception)
                        {

                        }

                    }
                    else if (typeSearch == TypeSearchSondaje.Muestra)
                    {

                        if (!string.IsNullOrEmpty(TextSearchMuestra))
                        {

                            var muestras = await _sqliteServiceMuestraEnt.GetAll();

                            // Takes the first muestra in Variables.CurrentProyecto whose name
                            // contains the text. Only that muestra's sondaje is kept, so other
                            // sondajes whose muestras also match are not listed.
                            var muestra = muestras.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto && x.vMuestra.ToUpper().Contains(TextSearchMuestra.ToUpper())).FirstOrDefault();

                            Items.Clear();

                            if (muestra != null)
                            {
                                result = result.Where(x => x.iIdSondaje == muestra.iIdSondaje).ToList();
                            }
                            else
                            {
                                result = new List<SondajeEnt>();
                            }

                        }
                        else
                        {
                            return;
                        }
                    }
                    else if (typeSearch == TypeSearchSondaje.Proyecto)
                    {
                        if (SelectedProyectos != null)
                        {

                            Items.Clear();

                            // The placeholder project from LoadProject has a freshly generated
                            // Guid, so choosing it almost surely gives an empty list.
                            result = result.Where(x => x.iIdProyecto == SelectedProyectos.iIdProyecto).ToList();

                        }
                        else
                        {
                            await Page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.TitSeleccionarMinaProy, Idiomas.MsgOk);
                            return;
                        }

                    }

                    Items = new ObservableCollection<SondajeEnt>();

                    if (result.Count > 0)
                    {

                        // Prospectos are loaded once for the whole loop. Projects are fetched one
                        // GetByID per row, and their abbreviation and description are copied onto
                        // the sondaje for display.
                        var prospectos = await _sqliteServiceProspectoEnt.GetAll();

                        foreach (var item in result)
                        {
                            if (Variables.ProyectosID.Any(x => x.Equals(item.iIdProyecto)))
                            {
                                var proyecto = await _sqliteServiceProyectoEnt.GetByID(new ProyectoEnt { iIdProyecto = item.iIdProyecto });

                                var prospecto = prospectos.Where(x => x.iIdProspecto == item.iIdProspecto).FirstOrDefault();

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
                        }
                    }


                    // Same paging setup as the online branch, drawn from the enriched Items.
                    ItemsSondajeServ = new LoadOnDemandCollection<SondajeEnt>(delegate (System.Threading.CancellationToken cancelationToken)
                    {
                        Task.Delay(100, cancelationToken).Wait();
                        IEnumerable<SondajeEnt> items = GetItemsSondajes(skipSondajes, TakeItemsCount);
                        skipSondajes += TakeItemsCount;
                        return items;
                    });

                    foreach (var item in GetItemsSondajes(skipSondajes, TakeItemsCount))
                    {
                        ItemsSondajeServ.Add(item);
                    }
                    skipSondajes += TakeItemsCount;
                }


            }
            catch (Exception ex)
            {
                await Page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
                // Runs on every exit, early returns included, so the header always shows how many
                // rows Items holds at that point. The Cant setter also refreshes
                // TitRegistrosEncontrados.
                Cant = Items.Count.ToString();
            }
        }

        /// <summary>
        /// Deferred Skip/Take over Items: the page is read when it is enumerated, not when it is
        /// created, and a skip past the end yields an empty sequence.
        /// </summary>
        private IEnumerable<SondajeEnt> GetItemsSondajes(int skip, int take)
        {
            return Items.Skip(skip).Take(take);
        }

        /// <summary>
        /// After a yes to the confirmation, rebuilds Items from SQLite for the current date range
        /// through GetAllSondajesFromSqlite. Any error from that reload is swallowed, and
        /// ItemsSondajeServ is left as it was.
        /// </summary>
        async Task ClearCommandExecute()
        {
            if (await Page.DisplayAlert(Idiomas.TitPelbefenEliminacion, Idiomas.MsgConfirmaEliminarSondajes, Idiomas.MsgSi, Idiomas.MsgNo))
            {
                try
                {
                    await GetAllSondajesFromSqlite();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// async void, so a failure outside the try is not seen by the caller.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            Variables.CurrentPage = "ListSearchSondajeViewModel";


            // The 250 ms delay runs before the IsBusy check, so a search that begins in that
            // window makes this call skip its own load.
            await Task.Delay(250);

            if (IsBusy)
                return;

            IsBusy = true;
            try
            {
                SelectedIndexSearch = TypeSearchSondaje.Fecha;
                // LoadProject sets SelectedProyectos, whose setter calls SearchCommandExecute.
                // Because IsBusy is already true, that call returns immediately without reaching
                // its finally.
                LoadProject();

                if (Variables.OnLine)
                {
                    // IsBusy is cleared first because SearchCommandExecute would otherwise return
                    // at once; the finally below clears it again afterwards.
                    IsBusy = false;
                    await SearchCommandExecute();
                }
                else
                {
                    // Offline, the first view shows the date-range list directly and does not
                    // rebuild ItemsSondajeServ.
                    await GetAllSondajesFromSqlite();
                }
            }
            catch (Exception ex)
            {
                await Page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Same filtering as the offline date search, but with no check on the interval. Items is
        /// replaced with a fresh collection and filled with the enriched rows, and Cant is
        /// refreshed here because no finally does it.
        /// </summary>
        private async Task GetAllSondajesFromSqlite()
        {
            Items = new ObservableCollection<SondajeEnt>();

            var resultTodos = await _sqliteServiceSondajeEnt.GetAll();

            resultTodos = resultTodos.Where(s => Variables.ProyectosID.Contains(s.iIdProyecto.Value)).ToList();

            DateTime end = EndTime.AddDays(1).AddTicks(-1);

            var resultByDate = resultTodos.Where(x => x.dFechaCreacion <= end && x.dFechaCreacion >= StartTime).ToList();

            var prospectos = await _sqliteServiceProspectoEnt.GetAll();

            foreach (var item in resultByDate)
            {
                var proyecto = await _sqliteServiceProyectoEnt.GetByID(new ProyectoEnt { iIdProyecto = item.iIdProyecto });

                var prospecto = prospectos.Where(x => x.iIdProspecto == item.iIdProspecto).FirstOrDefault();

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


            Cant = Items.Count.ToString();
        }

        /// <summary>
        /// Copies Variables.Proyectos into the picker source and puts a placeholder at index 0. The
        /// placeholder is active and has a new random id.
        /// </summary>
        void LoadProject()
        {

            var proyectosObs = Variables.Proyectos.ToObservableCollection();

            proyectosObs.Insert(0, new ProyectoEnt
            {
                vAbreviatura = "--",
                vDescripcion = Idiomas.MsgInitPicker,
                bActivo = true,
                iIdProyecto = Guid.NewGuid(),
            });

            Proyectos = proyectosObs.ToObservableCollection();

            // First choice is an active project whose iIdOrigenProyecto equals 63.
            SelectedProyectos = Proyectos.Where(x => x.iIdOrigenProyecto == 63 && x.bActivo).FirstOrDefault();

            if (SelectedProyectos == null)
            {
                // The placeholder sits at index 0 and is active, so this fallback selects it
                // whenever no project matches the first rule.
                SelectedProyectos = Proyectos.Where(x => x.bActivo).FirstOrDefault();
            }

        }

        public SondajeEnt SelectedItem
        {
            get { return _selectedItem; }
            // Every non-null assignment pushes the detail page for that item without awaiting it.
            // The setter does not use SetProperty, so the view gets no change notification.
            set
            {

                _selectedItem = value;

                if (SelectedItem != null)
                {
                    Page.Navigation.PushAsync(new EnvioSondajeIDPage(_selectedItem));
                }
            }
        }

        public ObservableCollection<SondajeEnt> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }

        public LoadOnDemandCollection<SondajeEnt> ItemsSondajeServ
        {
            get => itemsSondajeServ;
            set => SetProperty(ref itemsSondajeServ, value);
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

        public object SelectedIndexSearch
        {
            get => _selectedIndexSearch;
            set
            {

                // The cast below unboxes the stored value, so null throws. Each of the four modes
                // turns on exactly one flag; any other value leaves the flags as they were.
                SetProperty(ref _selectedIndexSearch, value);

                TypeSearchSondaje typeSearch = (TypeSearchSondaje)SelectedIndexSearch;

                if (typeSearch == TypeSearchSondaje.Muestra)
                {
                    IsVisibleByMuestra = true;
                    IsVisibleByDate = false;
                    IsVisibleBySondaje = false;
                    IsVisibleProyecto = false;
                }
                else if (typeSearch == TypeSearchSondaje.Sondaje)
                {
                    IsVisibleByMuestra = false;
                    IsVisibleByDate = false;
                    IsVisibleBySondaje = true;
                    IsVisibleProyecto = false;
                }
                else if (typeSearch == TypeSearchSondaje.Fecha)
                {
                    IsVisibleByMuestra = false;
                    IsVisibleByDate = true;
                    IsVisibleBySondaje = false;
                    IsVisibleProyecto = false;
                }
                else if (typeSearch == TypeSearchSondaje.Proyecto)
                {
                    IsVisibleByMuestra = false;
                    IsVisibleByDate = false;
                    IsVisibleBySondaje = false;
                    IsVisibleProyecto = true;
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

        public bool IsVisibleBySondaje
        {
            get => isVisibleBySondaje;
            set => SetProperty(ref isVisibleBySondaje, value);
        }

        public bool IsVisibleProyecto
        {
            get => isVisibleProyecto;
            set => SetProperty(ref isVisibleProyecto, value);
        }

        public ObservableCollection<string> TargetGroup
        {
            get => targetGroup;
            set => SetProperty(ref targetGroup, value);
        }

        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get => proyectos;
            set => SetProperty(ref proyectos, value);
        }

        public ProyectoEnt SelectedProyectos
        {
            get => selectedProyectos;
            set
            {
                // Any non-null selection starts a search without awaiting it. Its errors are
                // handled inside SearchCommandExecute, and it does nothing while IsBusy is set.
                SetProperty(ref selectedProyectos, value);

                if (selectedProyectos != null)
                    SearchCommandExecute();

            }
        }

        public string TextDateInit
        {
            get => textDateInit;
            set
            {
                SetProperty(ref textDateInit, value);

                // ParseExact throws FormatException when the text does not match
                // Idiomas.FormatoFecha. The result goes into the field, so StartTime raises no
                // notification.
                startTime = DateTime.ParseExact(textDateInit, Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public string TextDateEnd
        {
            get => textDateEnd;

            set
            {
                SetProperty(ref textDateEnd, value);

                // Same parsing rule as TextDateInit, applied to endTime.
                endTime = DateTime.ParseExact(textDateEnd, Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);

            }
        }

        public string Cant
        {
            get => cant;
            // Also raises TitRegistrosEncontrados, whose text embeds Cant.
            set { SetProperty(ref cant, value); OnPropertyChanged(nameof(TitRegistrosEncontrados)); }
        }

        public string TextSearchSondaje
        {
            get => textSearchSondaje;
            set => SetProperty(ref textSearchSondaje, value);
        }

        public string TextSearchMuestra
        {
            get => textSearchMuestra;
            set => SetProperty(ref textSearchMuestra, value);
        }


        public string TitAgregar => Idiomas.TitAgregar;

        /// <summary>
        /// Label properties add ": " after the localized text where the view shows a value right
        /// after it.
        /// </summary>
        public string TitElegirMetodoBusqueda => $"{Idiomas.TitElegirMetodoBusqueda}: ";

        public string TitMuestra => $"{Idiomas.TitMuestra}: ";

        public string TitSondaje => $"{Idiomas.TitSondaje}: ";

        public string TitDesde => $"{Idiomas.TitDesde}: ";

        public string TitHasta => $"{Idiomas.TitHasta}: ";

        public string TitRegistrosEncontrados => $"{Idiomas.TitRegistrosEncontrados}: {Cant}";

        public string TitListadoSondajes => $"{Idiomas.TitListadoSondajes}: ";

        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}";

        public string TitMina_Proyecto => $"{Idiomas.TitMina_Proyecto}";

        public string TitUCreacion => $"{Idiomas.TitUCreacion}";

        public string TitFCreacion => $"{Idiomas.TitFCreacion}";

        /// <summary>
        /// True when the first two characters of Variables.language.Av, upper-cased, are "ES".
        /// Substring throws if that string is shorter than two characters.
        /// </summary>
        public bool isVisibleFechaLocal => Variables.language.Av.Substring(0, 2).ToUpper().Equals("ES");

        public string TitSelMina_Proyecto => $"{Idiomas.TitSeleccionar} {Idiomas.TitMina_Proyecto}";

        public string TitProyecto => $"{Idiomas.TitProyecto}";
    }
}
