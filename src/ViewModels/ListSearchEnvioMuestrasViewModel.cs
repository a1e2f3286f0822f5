/*
 * Drives a search screen for sample shipments (DespachoEnt records), reading them from a server
 * when Variables.OnLine is true and from local SQLite tables otherwise. The picker value in
 * SelectedIndexSearch picks one of four modes (shipment text, date range, project, control sample)
 * and turns on the matching input panel. SearchCommandExecute fills Items for the chosen mode,
 * keeping only records whose project is in Variables.ProyectosID. FillItemsServ then pages Items
 * into ItemsServ, and both share the skipItems cursor. IsBusy keeps searches from overlapping: a
 * search started while another runs returns at once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models.General;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Telerik.XamarinForms.Common;
using Xamarin.Forms;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;

namespace DrameVia.ViewModels
{
	public class ListSearchEnvioMuestrasViewModel : BaseViewModel
	{
		private readonly SqliteServiceDespachoEnt _sqliteServiceDespachoEnt;
		private readonly SqliteServiceDespachoTramoEnt _sqliteServiceDespachoTramoEnt;
		private readonly SqliteServiceMuestraEnt _sqliteServiceMuestraEnt;
		private readonly SqliteServiceMuestraControlEnt _sqliteServiceMuestraControlEnt;
		private readonly SqliteServiceProyectoEnt _sqliteServiceProyectoEnt;
		private readonly SqliteServiceLaboratorioEnt _sqliteServiceLaboratorioEnt;
		private readonly SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;

        public SedeEnt currentSede { get; set; }
        public ProyectoEnt currentProyecto { get; set; }

        ICommand _addCommand;
		ICommand _ClearCommand;
		ICommand _searchCommand;
		ICommand _menuCommand;

		private string cant = string.Empty;

		public string Cant
		{
			get { return cant; }
			// TitRegistrosEncontrados embeds Cant, so its change is raised here too, or the label
			// bound to it would keep the old count.
			set { SetProperty(ref cant, value); OnPropertyChanged(nameof(TitRegistrosEncontrados)); }
		}

		private const int TakeItemsCount = 10;

		/// <summary>
		/// Page size for the grid: the first fill shows Items[0..9], and each load-on-demand
		/// request adds the next ten.
		/// </summary>
		private const int SkipItemsStep = 10;

		/// <summary>
		/// Paging cursor into Items, read and advanced by FillItemsServ and its callback; every new
		/// search resets it to 0 before refilling.
		/// </summary>
		int skipItems = 0;

		private ObservableCollection<DespachoEnt> items;
		public ObservableCollection<DespachoEnt> Items
		{
			get { return items; }
			set { SetProperty(ref items, value); }
		}

		private LoadOnDemandCollection<DespachoEnt> itemsServ;
		public LoadOnDemandCollection<DespachoEnt> ItemsServ
		{
			get { return itemsServ; }
			set { SetProperty(ref itemsServ, value); }
		}

		DespachoEnt _selectedItem;
		public DespachoEnt SelectedItem
		{
			get { return _selectedItem; }
			// Every non-null assignment opens the detail page for that shipment. No change
			// notification is raised here.
			set
			{
				_selectedItem = value;
				if (SelectedItem != null)
				{
					page.Navigation.PushAsync(new EnvioMuestrasDespachoPage(_selectedItem));
				}
			}
		}

		private ObservableCollection<ProyectoEnt> proyectos;
		public ObservableCollection<ProyectoEnt> Proyectos
		{
			get { return proyectos; }
			set { SetProperty(ref proyectos, value); }
		}
		ProyectoEnt selectedProyectos;
		public ProyectoEnt SelectedProyectos
		{
			get { return selectedProyectos; }
			// Any assignment, including null, starts a search that is not awaited. During
			// OnAppearing IsBusy is already true, so that search returns at once without doing
			// anything.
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


		private string textSearchMuestraC = string.Empty;

		public string TextSearchMuestraC
		{
			get { return textSearchMuestraC; }
			set { SetProperty(ref textSearchMuestraC, value); }
		}

		private string textSearch = string.Empty;

		public string TextSearch
		{
			get { return textSearch; }
			set { SetProperty(ref textSearch, value); }
		}

		private string textDateInit = string.Empty;

		public string TextDateInit
		{
			get { return textDateInit; }
			// Parses the text with Idiomas.FormatoFecha in the invariant culture, so text in
			// another format throws FormatException from the setter. It writes the startTime field
			// directly, so no StartTime change is raised.
			set
			{
				SetProperty(ref textDateInit, value);
				startTime = DateTime.ParseExact(textDateInit, Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		private string textDateEnd = string.Empty;

		public string TextDateEnd
		{
			get { return textDateEnd; }
			set
			{
				SetProperty(ref textDateEnd, value);
				// Same parsing as TextDateInit, but it fills endTime.
				endTime = DateTime.ParseExact(textDateEnd, Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
			}
		}

		private DateTime startTime;

		public DateTime StartTime
		{
			get { return startTime; }
			set { SetProperty(ref startTime, value); }
		}

		private DateTime endTime;

		public DateTime EndTime
		{
			get { return endTime; }
			set { SetProperty(ref endTime, value); }
		}

		object _selectedIndexSearch;

		public object SelectedIndexSearch
		{
			get { return _selectedIndexSearch; }
			// The value must unbox to TypeSearchDespacho. Each of the four cases shows exactly one
			// input panel and hides the other three; any other value leaves the flags as they
			// were.
			set
			{
				SetProperty(ref _selectedIndexSearch, value);
				var aux = (TypeSearchDespacho)SelectedIndexSearch;
				switch (aux)
				{
					case TypeSearchDespacho.Despacho:
						IsVisibleByDespacho = true;
						IsVisibleByDate = false;
						IsVisibleByProyecto = false;
                        IsVisibleByMuestraControl = false;
						break;
					case TypeSearchDespacho.Fecha:
						IsVisibleByDespacho = false;
						IsVisibleByDate = true;
						IsVisibleByProyecto = false;
						IsVisibleByMuestraControl = false;
						break;
					case TypeSearchDespacho.Proyecto:
						IsVisibleByDespacho = false;
						IsVisibleByDate = false;
						IsVisibleByProyecto = true;
						IsVisibleByMuestraControl = false;
						break;
					case TypeSearchDespacho.MuestraControl:
						IsVisibleByDespacho = false;
						IsVisibleByDate = false;
						IsVisibleByProyecto = false;
						IsVisibleByMuestraControl = true;
						break;
				}
			}
		}

		private bool isVisibleByMuestraControl;

		public bool IsVisibleByMuestraControl
		{
			get { return isVisibleByMuestraControl; }
			set { SetProperty(ref isVisibleByMuestraControl, value); }
		}


		private bool isVisibleByDespacho;

		public bool IsVisibleByDespacho
		{
			get { return isVisibleByDespacho; }
			set { SetProperty(ref isVisibleByDespacho, value); }
		}

		private bool isVisibleByDate;

		public bool IsVisibleByDate
		{
			get { return isVisibleByDate; }
			set { SetProperty(ref isVisibleByDate, value); }
		}

		private bool isVisibleByProyecto;

		public bool IsVisibleByProyecto
		{
			get { return isVisibleByProyecto; }
			set { SetProperty(ref isVisibleByProyecto, value); }
		}

		private ObservableCollection<string> targetGroup;
		public ObservableCollection<string> TargetGroup
		{
			get { return targetGroup; }
			set { SetProperty(ref targetGroup, value); }
		}



		public string TitAgregar
		{
			get { return Idiomas.TitAgregar; }
		}

		public string TitElegirMetodoBusqueda
		{
			get { return Idiomas.TitElegirMetodoBusqueda + ": "; }
		}

		public string TitDespacho
		{
			get { return Idiomas.TitDespacho + ": "; }
		}

		public string TitDesde
		{
			get { return Idiomas.TitDesde + ": "; }
		}

		public string TitHasta
		{
			get { return Idiomas.TitHasta + ": "; }
		}

		public string TitMina_Proyecto
		{
			get { return Idiomas.TitMina_Proyecto; }
		}

		public string TitSeleccionarMinaProy
		{
			get { return Idiomas.TitSeleccionarMinaProy; }
		}

		public string TitMuestraControl
		{
			get { return Idiomas.TitMuestraControl + ": "; }
		}

		public string TitRegistrosEncontrados
		{
			get { return Idiomas.TitRegistrosEncontrados + ": " + Cant; }
		}


		public string TipEnvio
		{
			get { return Idiomas.TipEnvio + ": "; }
		}

		public string TitNroEnvio { get { return Idiomas.TitNroEnvio; } }
		public string TitLaboratorio { get { return Idiomas.TitLaboratorio; } }
		public string TitUCreacion { get { return Idiomas.TitUCreacion; } }
		public string TitFCreacion { get { return Idiomas.TitFCreacion; } }


		public bool isVisibleFechaLocal
		{
			// Compares the first two letters of the language code, upper-cased, with "ES": "es-PE"
			// gives "ES" and so true. A code shorter than two characters makes Substring throw.
			get { return Variables.language.Av.Substring(0, 2).ToUpper().Equals("ES"); }
		}

		/// <summary>
		/// Both dates start as today, because going through the text setters also fills startTime
		/// and endTime. The last line selects date mode, so the date panel shows first.
		/// </summary>
		public ListSearchEnvioMuestrasViewModel(Page page) : base(page)
		{
			Title = Idiomas.TitEnvios;
			_sqliteServiceDespachoEnt = new SqliteServiceDespachoEnt();
			_sqliteServiceDespachoTramoEnt = new SqliteServiceDespachoTramoEnt();
			_sqliteServiceMuestraEnt = new SqliteServiceMuestraEnt();
			_sqliteServiceMuestraControlEnt = new SqliteServiceMuestraControlEnt();
			_sqliteServiceProyectoEnt = new SqliteServiceProyectoEnt();
			_sqliteServiceLaboratorioEnt = new SqliteServiceLaboratorioEnt();
			_sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
			Items = new ObservableCollection<DespachoEnt>();
			Proyectos = new ObservableCollection<ProyectoEnt>();

			TextDateInit = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
			TextDateEnd = DateTime.Now.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
			TargetGroup = new ObservableCollection<string>()
			{
				Idiomas.TitNroEnvio,
				Idiomas.TitFecha,
				Idiomas.TitProyecto,
				Idiomas.TitNroControl
			};
			SelectedIndexSearch = TypeSearchDespacho.Fecha;
		}

		/// <summary>
		/// Runs on every appearance. The 250 ms delay comes before the IsBusy check, and a second
		/// call made while the first is busy returns without loading.
		/// </summary>
		public override async void OnAppearing(object navigationContext)
		{
			base.OnAppearing(navigationContext);
			Variables.CurrentPage = "ListSearchEnvioMuestrasViewModel";
			await Task.Delay(250);

			if (IsBusy) return;
			IsBusy = true;
			try
			{
				// Resets the mode to date search on each visit, whatever the user chose before.
				SelectedIndexSearch = TypeSearchDespacho.Fecha;
				var listaProyectos = Variables.Proyectos.ToObservableCollection();
				// Adds a placeholder row at index 0 with a fresh Guid. It is marked active, so the
				// fallback below picks it when no other project is active. Its Guid matches no
				// shipment, so an offline project search on it finds nothing.
				listaProyectos.Insert(0, new ProyectoEnt
				{
					vAbreviatura = "--",
					vDescripcion = Idiomas.MsgInitPicker,
					bActivo = true,
					iIdProyecto = Guid.NewGuid()
				});

				Proyectos = listaProyectos.ToObservableCollection();

				await Task.Delay(250);
				// Prefers the first active project whose iIdOrigenProyecto is 63. Otherwise it
				// takes the first active entry, which is the placeholder.
				SelectedProyectos = proyectos.Where(x => x.iIdOrigenProyecto == 63L && x.bActivo).FirstOrDefault();
				if (SelectedProyectos == null)
                        SelectedProyectos = proyectos.Where(x => x.bActivo).FirstOrDefault();
                if (Variables.OnLine)
				{
					// IsBusy is cleared first because SearchCommandExecute returns at once while
					// IsBusy is true. That method sets and clears the flag itself.
					IsBusy = false;
					await SearchCommandExecute();
				}
				else
				{
					await GetAllDespachosFromSqlite();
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
		/// Offline load for the date range alone, ignoring the chosen mode. Rows whose iIdProyecto
		/// is null make .Value throw.
		/// </summary>
		async Task GetAllDespachosFromSqlite()
		{
			skipItems = 0;
			Items.Clear();
			var admnistraciones = (await _sqliteServiceDespachoEnt.GetAll()).Where(s => Variables.ProyectosID.Contains(s.iIdProyecto.Value)).ToList();
			// Moves the end bound to the last tick of the end day, so a midnight EndTime becomes
			// 23:59:59.9999999 of the same day and shipments created on that day are included.
			var dateEnd = EndTime.AddDays(1).AddTicks(-1);
			var admnistr = admnistraciones.Where(x => x.dFechaCreacion <= dateEnd && x.dFechaCreacion >= StartTime).ToList();

			foreach (var item in admnistr)
			{
				var proyecto = await _sqliteServiceProyectoEnt.GetByID(new ProyectoEnt { iIdProyecto = item.iIdProyecto });
                var laboratorio = await _sqliteServiceLaboratorioEnt.Get(new LaboratorioEnt { iIdLaboratorio = item.iIdLaboratorio });

                if (laboratorio != null)
                {
                    // Here the laboratory column shows the abbreviation; the offline search below
                    // shows the description instead.
                    item.vDescripcionLaboratory = laboratorio.vAbreviatura;
                }
                if (proyecto != null)
                {
                    item.vNameProject = proyecto.vDescripcion;
                }
                Items.Add(item);

			}
			FillItemsServ();

			// Set after FillItemsServ so the count label matches the rebuilt list.
			Cant = Items.Count.ToString();

		}

		#region Commands
		/// <summary>
		/// Each command is created the first time it is read and reused after that.
		/// </summary>
		public ICommand AddCommand
		{
			get
			{
				return _addCommand ?? (_addCommand = new Command(async () =>
					await AddCommandExecute()));
			}
		}

		public ICommand ClearCommand
		{
			get
			{
				return _ClearCommand ?? (_ClearCommand = new Command(async () =>
					await ClearCommandExecute()));
			}
		}

		public ICommand SearchCommand
		{
			get
			{
				return _searchCommand ?? (_searchCommand = new Command(async () =>
					await SearchCommandExecute()));
			}
		}

		public ICommand MenuCommand
		{
			// Returns to the root page of the navigation stack.
			get { return _menuCommand ?? (_menuCommand = new Command(() => page.Navigation.PopToRootAsync())); }
		}

		/// <summary>
		/// Clears Items and then rebuilds it from the server or from SQLite, depending on the mode.
		/// The finally block sets Cant from Items even after an early return. For example, an empty
		/// shipment text in shipment mode leaves Items cleared and Cant at "0".
		/// </summary>
		public async Task SearchCommandExecute()
		{
			if (IsBusy)
				return;
			IsBusy = true;
			skipItems = 0;
			try
			{
				IList<DespachoEnt> result = null;
				if (Variables.OnLine)
				{
					ProcessAllDataServer processAllDataServer = new ProcessAllDataServer();
					var typeSearch = (TypeSearchDespacho)SelectedIndexSearch;

					if (typeSearch == TypeSearchDespacho.Despacho)
					{
						Items.Clear();
						if (!string.IsNullOrEmpty(TextSearch))
                        {
                            // The server search takes its filters by position: sede, shipment text
                            // (upper-cased here), start date, end date, project id, control sample
                            // and language code. Each mode fills only its own filters and passes
                            // null for the rest.
                            result = await processAllDataServer.
                                        GetDespachoSearch(Variables.CurrentSede,
                                          TextSearch.ToUpper(),
                                          null,
                                          null, null, null,Variables.language.Av);
                        }
                        else
                        {
                            return;
                        }
					}
					else if (typeSearch == TypeSearchDespacho.Fecha)
					{
						// TimeSpan.Days counts whole days, so an end date one day before the start
						// gives -1 and shows the alert. Equal dates give 0 and go on.
						var valDateInit = EndTime - StartTime;
						if (valDateInit.Days < 0)
						{
							await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgValidacionFechaHasta, Idiomas.MsgOk);
							return;
						}
						try
						{
                            // Both dates go out in Idiomas.FormatoFechaEnvio, not in the display
                            // format.
                            result = await processAllDataServer.GetDespachoSearch(Variables.CurrentSede,
                                          null,
                                          StartTime.ToString(Idiomas.FormatoFechaEnvio),
                                          EndTime.ToString(Idiomas.FormatoFechaEnvio),
                                          null,
                                          null,Variables.language.Av);
                            Items.Clear();
						}
						catch (Exception)
						{
						}
					}
					else if (typeSearch == TypeSearchDespacho.Proyecto)
					{
						if (SelectedProyectos == null)
						{
							await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.TitSeleccionarMinaProy, Idiomas.MsgOk);
							return;
						}
						Items.Clear();
                        if (SelectedProyectos.iIdProyecto != null)
                            result = await processAllDataServer.
                                       GetDespachoSearch(Variables.CurrentSede,
                                         null,
                                         null,
                                         null, 
                                         SelectedProyectos.iIdProyecto.Value.ToString(), 
                                         null,Variables.language.Av);


                    }
					else if (typeSearch == TypeSearchDespacho.MuestraControl)
					{
						Items.Clear();
						if (!string.IsNullOrEmpty(TextSearchMuestraC))
							result = await processAllDataServer.GetDespachoSearch(Variables.CurrentSede, null, null, null, null, TextSearchMuestraC.Trim(),Variables.language.Av);
						else
							return;
					}

					// A new collection replaces Items, so bindings see a new reference and not a
					// series of changes.
					Items = new ObservableCollection<DespachoEnt>();
					if (result.Count > 0)
					{
						var aa1 = new List<DespachoEnt>();
						// Keeps only results in the user's projects, grouped in ProyectosID order:
						// with ProyectosID [A, B] and results [b1, a1, b2] the list becomes [a1,
						// b1, b2].
						foreach (var item in Variables.ProyectosID)
						{
							aa1.AddRange(result.Where(x => x.iIdProyecto.Equals(item)));
						}
						Items = aa1.ToObservableCollection();
					}

					// Because skipItems is reset to 0 at the start of every search, a new search
					// restarts paging.
					FillItemsServ();
				}
				else
				{
					var typeSearch = (TypeSearchDespacho)SelectedIndexSearch;
					var despachops = await _sqliteServiceDespachoEnt.GetAll();
					// Offline, every mode starts from all stored shipments in the user's projects
					// and narrows that list.
					result = despachops.Where(s => Variables.ProyectosID.Contains(s.iIdProyecto.Value)).ToList();
					if (typeSearch == TypeSearchDespacho.Despacho)
					{
						Items.Clear();
						if (!string.IsNullOrEmpty(TextSearch))
						{
							// Substring match on the shipment number, ignoring case by
							// upper-casing both sides.
							result = result.Where(x => x.vDespacho.ToUpper().Contains(TextSearch.ToUpper())).ToList();
						}
						else
						{
							return;
						}
					}
					else if (typeSearch == TypeSearchDespacho.Fecha)
					{
						var valDateInit = EndTime - StartTime;
						if (valDateInit.Days < 0)
						{
							await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgValidacionFechaHasta, Idiomas.MsgOk);
							return;
						}
						try
						{
							var end = EndTime.AddDays(1).AddTicks(-1);

							result = result.Where(x => x.dFechaCreacion <= end && x.dFechaCreacion >= StartTime).ToList();
							Items.Clear();
						}
						catch (Exception)
						{
						}

					}
					else if (typeSearch == TypeSearchDespacho.Proyecto)
					{
						if (SelectedProyectos == null)
						{
							await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.TitSeleccionarMinaProy, Idiomas.MsgOk);
							return;
						}
						Items.Clear();
						// Keeps only shipments whose project id equals the selected project's id.
						result = result.Where(x => x.iIdProyecto == SelectedProyectos.iIdProyecto).ToList();

					}
					else if (typeSearch == TypeSearchDespacho.MuestraControl)
					{
						Items.Clear();
						if (!string.IsNullOrEmpty(TextSearchMuestraC))
						{
							var listaMuestraControl = await _sqliteServiceMuestraControlEnt.GetAll();
							// Looks for the first control sample of the global current project
							// whose code contains the text, ignoring case. It then keeps only the
							// shipment that sample belongs to; no match gives an empty list.
							var muestra = listaMuestraControl.Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto && x.vMuestraControl.ToUpper().Contains(TextSearchMuestraC.ToUpper())).FirstOrDefault();
							Items.Clear();
							result = muestra != null ? result.Where(x => x.iIdDespacho == muestra.iIdDespacho).ToList() : (result = new List<DespachoEnt>() { });
						}
						else
						{
							return;
						}
					}

					Items = new ObservableCollection<DespachoEnt>();
					if (result.Count > 0)
					{
						// Fills the project and laboratory names for display, one SQLite lookup
						// per row. Rows are checked against ProyectosID again before they are
						// added.
						foreach (var item in result)
						{
							if (Variables.ProyectosID.Any(x => x.Equals(item.iIdProyecto)))
							{
								var proyecto = await _sqliteServiceProyectoEnt.GetByID(new ProyectoEnt { iIdProyecto = item.iIdProyecto });
								var laboratorio = await _sqliteServiceLaboratorioEnt.Get(new LaboratorioEnt { iIdLaboratorio = item.iIdLaboratorio });

								if (laboratorio != null)
								{
									item.vDescripcionLaboratory = laboratorio.vDescripcion;
								}
								if (proyecto != null)
								{
									item.vNameProject = proyecto.vDescripcion;
								}
								Items.Add(item);
							}
						}
					}
					FillItemsServ();
				}
			}
			catch (Exception exception)
			{
				await page.DisplayAlert(Idiomas.TitPelbefenError, exception.Message, Idiomas.MsgOk);
			}
			finally
			{
				IsBusy = false;
				var ll = Items.Count;
				Cant = ll.ToString();
			}

		}

		/// <summary>
		/// Rebuilds what the grid shows from Items. The paging cursor is shared with the initial
		/// fill below. Each callback returns the next SkipItemsStep items of Items and advances
		/// skipItems.
		/// </summary>
		void FillItemsServ()
		{
			// Runs when the grid asks for more rows. It waits 100 ms, which can be cancelled
			// through the token, then returns the next page and moves the cursor on. After the
			// first fill skipItems is 10, so the first request returns Items[10..19] and leaves
			// the cursor at 20.
			ItemsServ = new LoadOnDemandCollection<DespachoEnt>((cancelationToken) =>
				{
					if (SkipItemsStep > 0)
					{
						Task.Delay(100, cancelationToken).Wait();
					}
					var items = this.GetItems(skipItems, SkipItemsStep);
					skipItems += SkipItemsStep;
					return items;
				});

			// Loads the first page at once. With Items empty nothing is added, and later requests
			// also return nothing.
			foreach (var item in this.GetItems(skipItems, SkipItemsStep))
			{
				ItemsServ.Add(item);
			}

			skipItems += SkipItemsStep;
		}

		/// <summary>
		/// Skip and Take stop at the end of Items, so a skip past the last row gives an empty
		/// sequence and not an error.
		/// </summary>
		IEnumerable<DespachoEnt> GetItems(int skip, int take)
		{
			return this.Items.Skip(skip).Take(take);
		}

		private async Task ClearCommandExecute()
		{
			// Only a "yes" answer in the confirmation dialog clears anything.
			if (await page.DisplayAlert(Idiomas.TitPelbefenEliminacion, String.Format(Idiomas.MsgConfirmarEliminarAllRegistrosBD, Idiomas.TitDespachos), Idiomas.MsgSi, Idiomas.MsgNo))
			{
				try
				{
                    // Empties the shipment, segment, sample and control-sample tables. These calls
                    // are not awaited. Project, laboratory and prefix tables are left as they are.
                    _sqliteServiceDespachoEnt.ClearTable();
                    _sqliteServiceDespachoTramoEnt.ClearTable();
					_sqliteServiceMuestraEnt.ClearTable();
                    _sqliteServiceMuestraControlEnt.ClearTable();
					// Reloads from SQLite so the list and count reflect the cleared tables.
					await GetAllDespachosFromSqlite();

				}
				catch (Exception)
				{
				}
			}
		}

		private async Task AddCommandExecute()
		{
			// Opens the same detail page as SelectedItem, but with null in place of an existing
			// shipment.
			await page.Navigation.PushAsync(new EnvioMuestrasDespachoPage(null));
		}
		#endregion
	}
}
