/*
 * Drives a searchable list of sample cards (MuestraEnt) and filters it by card number, by
 * creation-date range or by project. When Variables.OnLine is true the query goes through
 * ProcessAllDataServer; otherwise it reads from the local SQLite services. SearchCommandExecute
 * and GetAllTarjetasFromSqlite rebuild Items. SearchCommandExecute then seeds ItemsServ, a Telerik
 * load-on-demand collection that pages through Items ten at a time using the shared skipItems
 * counter. OnAppearing runs the first search, then builds the project picker, and setting
 * SelectedProyectos starts another search. IsBusy guards re-entry, because SearchCommandExecute
 * returns at once while it is set.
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
using Telerik.XamarinForms.DataControls;
using Xamarin.Forms;

namespace DrameVia.ViewModels
{
    public class ListSearchTarjetasViewModel : BaseViewModel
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
        /// Page size for ItemsServ. The first page is added directly and each later request takes
        /// the next block, so with 25 items the pages are 0-9, 10-19 and 20-24, and after that the
        /// request returns nothing.
        /// </summary>
        private const int TakeItemsCount = 10;
        private const int SkipItemsStep = 10;
        /// <summary>
        /// Offset of the next page to hand to ItemsServ. Each new search resets it to zero, and
        /// both the initial fill and the load-on-demand callback advance it.
        /// </summary>
        private int skipItems;
        private MuestraEnt _selectedItem;

        private ObservableCollection<MuestraEnt> items;
        private LoadOnDemandCollection<MuestraEnt> itemsServ;
        DateTime startTime;
        DateTime endTime;
        object _selectedIndexSearch;
        bool isVisibleByMuestra;
        bool isVisibleByDate;
        bool isVisibleByCanal;

        ObservableCollection<string> targetGroup;
        ProyectoEnt selectedProyectos;
        ObservableCollection<ProyectoEnt> proyectos;

        private string textDateInit = string.Empty;
        /// <summary>
        /// Text form of the start date. The setter parses it back into the startTime field, so an
        /// empty or badly formatted string throws FormatException. The field is written directly,
        /// so no change notice is raised for StartTime.
        /// </summary>
        public string TextDateInit
        {
            get => textDateInit;
            set
            {
                SetProperty(ref textDateInit, value);
                this.startTime = DateTime.ParseExact(this.textDateInit, Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private string textDateEnd = string.Empty;
        /// <summary>
        /// Mirror of TextDateInit for the end date, parsed with the same format into the endTime
        /// field.
        /// </summary>
        public string TextDateEnd
        {
            get => textDateEnd;
            set
            {
                SetProperty(ref textDateEnd, value);
                this.endTime = DateTime.ParseExact(this.textDateEnd, Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        string cant = string.Empty;
        /// <summary>
        /// Count of listed records as text. The setter also raises TitRegistrosEncontrados because
        /// that label embeds this value.
        /// </summary>
        public string Cant
        {
            get => cant;
            set { SetProperty(ref cant, value); OnPropertyChanged(nameof(TitRegistrosEncontrados)); }
        }

        string textSearchCanal = string.Empty;
        public string TextSearchCanal
        {
            get => textSearchCanal;
            set => SetProperty(ref textSearchCanal, value);
        }

        string textSearchMuestra = string.Empty;
        public string TextSearchMuestra
        {
            get => textSearchMuestra;
            set => SetProperty(ref textSearchMuestra, value);
        }

        /// <summary>
        /// Setting a project records it in Variables.CurrentProyecto (null is not stored) and then
        /// starts a search. The search is not awaited, and its own catch handles its errors. The
        /// search runs on every assignment, including null.
        /// </summary>
        public ProyectoEnt SelectedProyectos
        {
            get => selectedProyectos;
            set
            {
                SetProperty(ref selectedProyectos, value);
                if (SelectedProyectos != null)
                {
                    Variables.CurrentProyecto = SelectedProyectos;
                }
                SearchCommandExecute();
            }
        }

        public ObservableCollection<ProyectoEnt> Proyectos
        {
            get => proyectos;
            set => SetProperty(ref proyectos, value);
        }

        /// <summary>
        /// Creates one instance of each SQLite service. Both date fields start as today's date
        /// formatted and parsed with FormatoFecha, so the two dates are equal and the date search
        /// initially covers a single day.
        /// </summary>
        public ListSearchTarjetasViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitTarjetas;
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

            TextDateInit = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            TextDateEnd = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
            Items = new ObservableCollection<MuestraEnt>();
            Proyectos = new ObservableCollection<ProyectoEnt>
            {

            };

            TargetGroup = new ObservableCollection<string>
            {
                Idiomas.TitMuestra,
                Idiomas.TitFecha,
                Idiomas.TitProyecto
            };
            // Selecting the date search also turns on the date inputs through the
            // SelectedIndexSearch setter.
            SelectedIndexSearch = TypeSearchTarjetas.Fecha;
        }

        /// <summary>
        /// Opens the card page with null instead of an existing card.
        /// </summary>
        private async Task AddCommandExecute()
        {
            await page.Navigation.PushAsync(new EnvioTarjetasCollarPage(null));
        }

        /// <summary>
        /// Rebuilds Items for the selected search type, then recreates ItemsServ over the new
        /// Items. The online branch only filters the server result by Variables.ProyectosID. The
        /// offline branch also restricts the result to samples of type 1 and fills in the display
        /// names for the prospect and the project.
        /// </summary>
        public async Task SearchCommandExecute()
        {
            if (IsBusy) return;
            IsBusy = true;

            try
            {
                // Restarts paging, so the new ItemsServ begins at the first item.
                skipItems = 0;

                IList<MuestraEnt> result;
                if (Variables.OnLine)
                {
                    result = null;
                    // SelectedIndexSearch must unbox to TypeSearchTarjetas. A null value or any
                    // other boxed type throws, and the outer catch shows the message.
                    TypeSearchTarjetas typeSearch = (TypeSearchTarjetas)SelectedIndexSearch;
                    ProcessAllDataServer service = new ProcessAllDataServer();
                    if (typeSearch == TypeSearchTarjetas.Proyecto)
                    {
                        if (SelectedProyectos == null)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.TitSeleccionarMinaProy, Idiomas.MsgOk);
                            return;
                        }
                        Items.Clear();
                        // The server receives the project id as a string. `.Value` throws if the
                        // selected project has no id.
                        result = await service.GetTarjetaSearch(Variables.CurrentSede, null, null, null, SelectedProyectos.iIdProyecto.Value.ToString(), Variables.language.Av);
                    }
                    else if (typeSearch == TypeSearchTarjetas.Fecha)
                    {
                        // TimeSpan.Days truncates toward zero, so the check fires only when the
                        // end date is at least a full day before the start date. For example, an
                        // end date 23 hours earlier gives Days 0 and passes.
                        TimeSpan diff = EndTime - StartTime;
                        if (diff.Days < 0)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgValidacionFechaHasta, Idiomas.MsgOk);
                            return;
                        }
                        try
                        {
                            DateTime end = EndTime;
                            end = end.AddDays(1).AddTicks(-1);
                            // Both dates are sent in FormatoFechaEnvio. Items is cleared only
                            // after the call returns.
                            result = await service.GetTarjetaSearch(Variables.CurrentSede, null, StartTime.ToString(Idiomas.FormatoFechaEnvio), EndTime.ToString(Idiomas.FormatoFechaEnvio), null, Variables.language.Av);
                            Items.Clear();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    else if (typeSearch == TypeSearchTarjetas.Nro_Tarjeta) //Nro Tarjeta - Muestra
                    {
                        if (!string.IsNullOrEmpty(TextSearchMuestra))
                        {
                            // The card number is uppercased before it is sent.
                            result = await service.GetTarjetaSearch(Variables.CurrentSede, TextSearchMuestra.ToUpper(), null, null, null, Variables.language.Av);
                        }
                        else
                        {
                            // With no text entered, the search stops and leaves the current list
                            // in place. The finally block still clears IsBusy and refreshes Cant.
                            return;
                        }
                    }
                    Items = new ObservableCollection<MuestraEnt>();
                    // Keeps only cards whose project is in Variables.ProyectosID, grouped in the
                    // order of that list. With ProyectosID [A, B] and results [b1, a1, b2], Items
                    // becomes [a1, b1, b2]. A project id listed twice would add its cards twice.
                    if (result.Count > 0)
                    {
                        List<MuestraEnt> TarjetaPorProyecto = new List<MuestraEnt>();
                        foreach (Guid item in Variables.ProyectosID)
                        {
                            TarjetaPorProyecto.AddRange(result.ToList().FindAll(x => x.iIdProyecto.Equals(item)));
                        }
                        Items = TarjetaPorProyecto.ToObservableCollection();
                    }
                    // For each further page, the delegate blocks for 100 ms on the calling thread,
                    // returns the next TakeItemsCount items from Items, and advances skipItems. If
                    // the token is cancelled during the delay, Wait throws.
                    ItemsServ = new LoadOnDemandCollection<MuestraEnt>(cancelationToken =>
                    {
                        Task.Delay(100, cancelationToken).Wait();
                        var items = GetItems(skipItems, TakeItemsCount);
                        skipItems += SkipItemsStep;
                        return items;
                    });

                    // Fills the first page right away, so the load-on-demand callback starts at
                    // offset 10.
                    foreach (MuestraEnt item in GetItems(skipItems, TakeItemsCount))
                    {
                        ItemsServ.Add(item);
                    }
                    skipItems += SkipItemsStep;
                }
                else
                {
                    result = null;
                    TypeSearchTarjetas typeSearch = (TypeSearchTarjetas)SelectedIndexSearch;
                    // Offline filtering starts from every stored sample.
                    result = await _sqliteServiceMuestraEnt.GetAll();
                    // Samples with a null project are dropped first, because the cast to Guid on
                    // the next line would throw on them.
                    result = result.Where(x => x.iIdProyecto != null).ToList();
                    result = result.Where(s => Variables.ProyectosID.Contains((Guid)s.iIdProyecto) && s.iIdTipoMuestra == 1).ToList();
                    if (typeSearch == TypeSearchTarjetas.Proyecto)
                    {
                        if (SelectedProyectos == null)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.TitSeleccionarMinaProy, Idiomas.MsgOk);
                            return;
                        }
                        Items.Clear();
                        // Compares the nullable project ids directly, so only cards of the
                        // selected project remain.
                        result = result.Where(x => x.iIdProyecto == SelectedProyectos.iIdProyecto).ToList();
                    }
                    else if (typeSearch == TypeSearchTarjetas.Fecha)
                    {
                        TimeSpan diff = EndTime - StartTime;
                        if (diff.Days < 0)
                        {
                            await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgValidacionFechaHasta, Idiomas.MsgOk);
                            return;
                        }
                        try
                        {
                            DateTime end = EndTime;
                            // Extends the end date to its last tick. An EndTime at midnight
                            // becomes 23:59:59.9999999 of the same day, so cards created at any
                            // time on the end date are included.
                            end = end.AddDays(1).AddTicks(-1);
                            result = result.Where(x => x.dFechaCreacion <= end && x.dFechaCreacion >= StartTime).ToList();
                            Items.Clear();
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    else if (typeSearch == TypeSearchTarjetas.Nro_Tarjeta) //Nro Tarjeta - Muestra
                    {
                        if (!string.IsNullOrEmpty(TextSearchMuestra))
                        {
                            var resultMuestra = await _sqliteServiceMuestraEnt.GetAll();
                            // Only the first sample in the current project whose number contains
                            // the text is used, and the list is then narrowed to that card.
                            // CurrentProyecto must be set or this throws.
                            MuestraEnt m = resultMuestra.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto && x.vMuestra.ToUpper().Contains(TextSearchMuestra.ToUpper())).FirstOrDefault();
                            Items.Clear();
                            if (m != null)
                            {
                                // Narrows the already filtered result, so a matching sample
                                // outside the allowed projects or of another type leaves the list
                                // empty.
                                result = result.Where(x => x.iIdMuestra == m.iIdMuestra).ToList();
                            }
                            else
                            {
                                result = new List<MuestraEnt>();
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                    // Adds each remaining card with display names attached. Prospects are loaded
                    // once and matched in memory, while the project is read with one query per
                    // card. A card with no matching prospect or project keeps its name fields as
                    // they were.
                    Items = new ObservableCollection<MuestraEnt>();
                    if (result.Count > 0)
                    {
                        IList<ProspectoEnt> prospectos = await _sqliteServiceProspectoEnt.GetAll();
                        foreach (MuestraEnt item in result)
                        {
                            if (Variables.ProyectosID.Any(x => x.Equals(item.iIdProyecto)))
                            {
                                ProyectoEnt proy = await _sqliteServiceProyectoEnt.GetByID(new ProyectoEnt { iIdProyecto = item.iIdProyecto });
                                ProspectoEnt prosp = prospectos.Where(x => x.iIdProspecto == item.iIdProspecto).FirstOrDefault();
                                if (prosp != null)
                                {
                                    item.vNameProspecto = prosp.vAbreviatura;
                                }
                                if (proy != null)
                                {
                                    item.vNameProject = proy.vDescripcion;
                                }
                                Items.Add(item);
                            }
                        }
                    }
                    // Same paging setup as the online branch, here over the enriched Items.
                    ItemsServ = new LoadOnDemandCollection<MuestraEnt>(cancelationToken =>
                    {
                        Task.Delay(100, cancelationToken).Wait();
                        var items = GetItems(skipItems, TakeItemsCount);
                        skipItems += SkipItemsStep;
                        return items;
                    });

                    foreach (MuestraEnt item in GetItems(skipItems, TakeItemsCount))
                    {
                        ItemsServ.Add(item);
                    }
                    skipItems += SkipItemsStep;
                }
            }
            catch (Exception ex)
            {
                // Any failure in either branch surfaces as an alert showing the exception message.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
                // Runs on every exit, including early returns. After the returns that happen
                // before Items is touched, Cant still shows the previous list's size.
                Cant = Items.Count.ToString();
            }
        }

        /// <summary>
        /// Returns a lazy Skip/Take over the Items collection as it is when this method is called.
        /// It is enumerated when ItemsServ consumes it.
        /// </summary>
        private IEnumerable<MuestraEnt> GetItems(int skip, int take)
        {
            return Items.Skip(skip).Take(take);
        }

        /// <summary>
        /// On confirmation (MsgSi returns true), reloads Items from the local store for the current
        /// date range through GetAllTarjetasFromSqlite.
        /// </summary>
        private async Task ClearCommandExecute()
        {
            if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, string.Format(Idiomas.MsgConfirmarEliminarAllRegistrosBD, Idiomas.TitTarjetas), Idiomas.MsgSi, Idiomas.MsgNo))
            {
                try
                {
                    await GetAllTarjetasFromSqlite();
                }
                catch (Exception ex)
                {
                    
                }
            }
        }

        /// <summary>
        /// Runs each time the page appears. It marks the current page, waits 250 ms, resets the
        /// search to the date mode, and loads the list either from the server search or from
        /// SQLite. Only after that does it rebuild the project picker.
        /// </summary>
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            Variables.CurrentPage = "ListSearchTarjetasViewModel";
            await Task.Delay(250);
            if (IsBusy) { return; }
            IsBusy = true;
            try
            {
                SelectedIndexSearch = TypeSearchTarjetas.Fecha;
                if (Variables.OnLine)
                {
                    // SearchCommandExecute returns at once while IsBusy is set, so the flag is
                    // released for it and taken again for the project setup below.
                    IsBusy = false;
                    await SearchCommandExecute();
                    IsBusy = true;
                }
                else
                {
                    await GetAllTarjetasFromSqlite();
                }

                // Copies the global project list and puts a placeholder entry first. The
                // placeholder gets a fresh random id, so it matches no sample, and it is marked
                // active.
                IList<ProyectoEnt> list = Variables.Proyectos.ToObservableCollection();
                  list.Insert(0,
                      new ProyectoEnt()
                      {
                          iIdProyecto = Guid.NewGuid(),
                          vAbreviatura = "--",
                          vDescripcion = Idiomas.MsgInitPicker,
                          bActivo = true
                      });
                Proyectos = list.ToObservableCollection();
                // IsBusy is still true here, so the search triggered by this assignment returns
                // immediately. The project whose iIdOrigenProyecto is 63 and that is active is
                // preferred. Otherwise the first active entry is used, and since the placeholder
                // sits first and is active, that is the placeholder.
                SelectedProyectos = Proyectos.Where(x => x.iIdOrigenProyecto == 63 && x.bActivo == true).FirstOrDefault();
                if (SelectedProyectos == null)
                {
                    SelectedProyectos = Proyectos.Where(x => x.bActivo == true).FirstOrDefault();
                }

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
        /// Replaces Items with local samples of type 1 from the allowed projects, created between
        /// StartTime and the last tick of EndTime, with prospect and project names filled in.
        /// Unlike SearchCommandExecute, it does not check the date order or IsBusy. It updates Cant
        /// itself because it also runs outside the search.
        /// </summary>
        private async Task GetAllTarjetasFromSqlite()
        {
            Items = new ObservableCollection<MuestraEnt>();
            var result = await _sqliteServiceMuestraEnt.GetAll();
            result = result.Where(x => x.iIdProyecto != null).ToList();
            result = result.Where(s => Variables.ProyectosID.Contains((Guid)s.iIdProyecto) && s.iIdTipoMuestra == 1).ToList();
            DateTime end = EndTime;
            end = end.AddDays(1).AddTicks(-1);
            List<MuestraEnt> resultByDate = result.Where(x => x.dFechaCreacion <= end && x.dFechaCreacion >= StartTime).ToList();
            IList<ProspectoEnt> prospectos = await _sqliteServiceProspectoEnt.GetAll();
            foreach (MuestraEnt item in resultByDate)
            {
                ProyectoEnt proy = await _sqliteServiceProyectoEnt.GetByID(new ProyectoEnt { iIdProyecto = item.iIdProyecto });
                ProspectoEnt prosp = prospectos.Where(x => x.iIdProspecto == item.iIdProspecto).FirstOrDefault();
                if(prosp != null)
                {
                    item.vNameProspecto = prosp.vAbreviatura;
                }
                if (proy != null)
                {
                    item.vNameProject = proy.vDescripcion;
                }
                Items.Add(item);
            }
            Cant = Items.Count.ToString();
        }

        /// <summary>
        /// Each command is created on first access and cached in its field, so bindings always get
        /// the same instance.
        /// </summary>
        public ICommand ClearCommand => _ClearCommand ?? (_ClearCommand = new Command(async () =>
        {
            await ClearCommandExecute();
        }));
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () =>
        {
            await AddCommandExecute();
        }));
        public ICommand SearchCommand => _searchCommand ?? (_searchCommand = new Command(async () =>
        {
            await SearchCommandExecute();
        }));
        /// <summary>
        /// Returns to the root page without awaiting the navigation.
        /// </summary>
        public ICommand MenuCommand => _menuCommand ?? (_menuCommand = new Command(() =>
        {
            page.Navigation.PopToRootAsync();
        }));

        /// <summary>
        /// Setting a non-null card opens the card page for it. No change notice is raised, and the
        /// value stays selected afterwards.
        /// </summary>
        public MuestraEnt SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                _selectedItem = value;
                if (SelectedItem != null)
                {
                    page.Navigation.PushAsync(new EnvioTarjetasCollarPage(_selectedItem));
                }
            }
        }

        public ObservableCollection<MuestraEnt> Items
        {
            get => items;
            set => SetProperty(ref items, value);
        }

        /// <summary>
        /// Paged view of Items, rebuilt on each search, for the Telerik list control.
        /// </summary>
        public LoadOnDemandCollection<MuestraEnt> ItemsServ
        {
            get => itemsServ;
            set => SetProperty(ref itemsServ, value);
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
        /// The selected search type also drives which inputs are shown: card number shows the
        /// number field, project shows the project picker (IsVisibleByCanal), and date shows the
        /// date fields. Any other value leaves the visibility flags unchanged.
        /// </summary>
        public object SelectedIndexSearch
        {
            get => _selectedIndexSearch;
            set
            {
                SetProperty(ref _selectedIndexSearch, value);
                TypeSearchTarjetas index = (TypeSearchTarjetas)SelectedIndexSearch;
                switch (index)
                {
                    case TypeSearchTarjetas.Nro_Tarjeta:
                        IsVisibleByMuestra = true;
                        IsVisibleByDate = false;
                        IsVisibleByCanal = false;
                        break;
                    case TypeSearchTarjetas.Proyecto:
                        IsVisibleByMuestra = false;
                        IsVisibleByDate = false;
                        IsVisibleByCanal = true;
                        break;
                    case TypeSearchTarjetas.Fecha:
                        IsVisibleByMuestra = false;
                        IsVisibleByDate = true;
                        IsVisibleByCanal = false;
                        break;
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

        /**Title Language*/
        public string TitAgregar => Idiomas.TitAgregar;
        /// <summary>
        /// These labels append ": " to the localized text. The labels without a colon pass the text
        /// through unchanged.
        /// </summary>
        public string TitElegirMetodoBusqueda => string.Format("{0}: ", Idiomas.TitElegirMetodoBusqueda);
        public string TitMuestra => string.Format("{0}: ", Idiomas.TitMuestra);
        public string TitMina_Proyecto => string.Format("{0}: ", Idiomas.TitMina_Proyecto);
        public string TitDesde => string.Format("{0}: ", Idiomas.TitDesde);
        public string TitHasta => string.Format("{0}: ", Idiomas.TitHasta);
        /// <summary>
        /// Recomputed whenever Cant changes, because the Cant setter raises this property.
        /// </summary>
        public string TitRegistrosEncontrados => string.Format("{0}: {1}", Idiomas.TitRegistrosEncontrados, Cant);
        public string TitListadoTarjetas => string.Format("{0}: ", Idiomas.TitListadoTarjetas);
        public string TitNroTarjeta => Idiomas.TitNroTarjeta;
        public string TitNroTarjetaHead => Idiomas.TitMina_Proyecto;
        public string TitVetaArea => Idiomas.TitVetaArea;
        public string TitUCreacion => Idiomas.TitUCreacion;
        public string TitFCreacion => Idiomas.TitFCreacion;

        /// <summary>
        /// True when the first two letters of Variables.language.Av, uppercased, are "ES". A code
        /// shorter than two characters makes Substring throw.
        /// </summary>
        public bool isVisibleFechaLocal => Variables.language.Av.Substring(0, 2).ToUpper().Equals("ES");
    }
}
