/*
 * Code-behind for a synchronization page. The constructor builds a SynchronizationViewModel, makes
 * it the BindingContext and hands it the SelectedItems collections of three data grids, so
 * selections made in the grids reach the view model. A toolbar menu option runs one of four
 * view-model commands and then redraws a row of count badges over the local or server grids. A
 * "select all" button toggles selection across the same three grids. Date pickers, a checkbox and
 * an autocomplete field write filter values straight into the view model.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.Primitives;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using DrameVia.ViewModels;
using DrameVia.Controls;
using Telerik.XamarinForms.Input;
using Telerik.XamarinForms.Input.AutoComplete;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Helpers;
using System.Linq.Expressions;


namespace DrameVia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SynchronizationPage : CommonToolbarPage
    {
        /// <summary>
        /// Created once in the constructor and also set as BindingContext, so the handlers below
        /// that read BindingContext reach this same object unless the context is replaced.
        /// </summary>
        SynchronizationViewModel _synchronizationViewModel;
        /// <summary>
        /// Value applied by the select-all button. Button_Clicked flips it after every click, so
        /// successive clicks alternate between selecting and clearing.
        /// </summary>
        Boolean statusSelected;
        /// <summary>
        /// Counts select-all clicks since the page last appeared. Only while it is 0 does
        /// Button_Clicked flip statusSelected before applying it. Trace from a fresh page: false
        /// becomes true, rows are selected, then it flips back to false with cant at 1. The second
        /// click applies false and clears the rows.
        /// </summary>
        int cant;

        public SynchronizationPage()
        {
            NavigationPage.SetHasBackButton(this, false);
            InitializeComponent();

            _synchronizationViewModel = new SynchronizationViewModel(this);
            _synchronizationViewModel.onChangeMenu += _synchronizationViewModel_onChangeMenu;

            // Done after InitializeComponent because the grids exist only then. The view model
            // keeps the grids' own collections, so later selections show up there without being
            // copied.
            _synchronizationViewModel.SelectedItemsDespacho = dataGridSyncDespacho.SelectedItems;
            _synchronizationViewModel.SelectedItemsCanal = dataGridSyncCanal.SelectedItems;
            _synchronizationViewModel.SelectedItemsSondaje = dataGridSyncSondaje.SelectedItems;
            BindingContext = _synchronizationViewModel;

            // Each menu option number raised by the toolbar is sent to
            // SynchronizationPage_onMenuOpciones.
            onMenuOpciones += SynchronizationPage_onMenuOpciones;

            // Starts as false, so the first toggle in Button_Clicked turns it to true: the first
            // tap of "Seleccionar todo" selects every row, the next one clears them.
            statusSelected = false;

            // Fades the busy content's opacity from 0.1 to 1 over 800 ms and back, repeating for
            // as long as the indicator runs.
            var doubleAnimation = new RadDoubleAnimation()
            {
                Duration = 800,
                From = 0.1,
                To = 1,
                PropertyPath = "Opacity",
                Target = radBusyIndicator.BusyContent,
                RepeatForever = true,
                AutoReverse = true
            };

            radBusyIndicator.Animations.Add(doubleAnimation);
            // Showing suggestions on focus lets the user pick a project without typing first.
            ddlMinaProyecto.Focused += ddlAutoCompleteView_Focused;

            // Sets the text of the load-more row on the three server-side grids to the localized
            // caption.
            dataGridSyncSondajeServ.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;
            dataGridSyncTarjetaServ.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;
            dataGridSyncCanalServ.LoadOnDemandRowStyle.Text = Idiomas.TitCargarMasDatos;
        }

        /// <summary>
        /// Casts the sender, so this handler is meant only for autocomplete views.
        /// </summary>
        void ddlAutoCompleteView_Focused(object sender, FocusEventArgs e)
        {
            (sender as RadAutoCompleteView).ShowSuggestions();
        }
        void ddlAutoCompleteView_ItemSelected(object sender, SuggestionItemSelectedEventArgs e)
        {
            RadAutoCompleteView ddl = sender as RadAutoCompleteView;

            var selectedItem = e.DataItem;

            // Only the project field writes to SelectedProyectos. A DataItem that is not a
            // ProyectoEnt is stored as null.
            if (ddl.AutomationId is "ddlMinaProyecto")
            {
                _synchronizationViewModel.SelectedProyectos = selectedItem as ProyectoEnt;
            }
        }

        /// <summary>
        /// Options 1 and 2 (validate, send) refresh the badges in gridBorderLS, and options 3 and 4
        /// (search, save) refresh them in gridBorderSL. Each command is awaited first, so the
        /// badges show the counts after it finishes. Any other number does nothing.
        /// </summary>
        async void SynchronizationPage_onMenuOpciones(int opcion)
        {
            switch (opcion)
            {
                case 1:
                    await _synchronizationViewModel.ValidateCommandExecute();
                    await MostrarRadBorder(gridBorderLS);
                    break;
                case 2:
                    await _synchronizationViewModel.SendCommandExecute();
                    await MostrarRadBorder(gridBorderLS);
                    break;
                case 3:
                    await _synchronizationViewModel.SearchCommandExecute();
                    await MostrarRadBorder(gridBorderSL);
                    break;
                case 4:
                    await _synchronizationViewModel.SaveCommandExecute();
                    await MostrarRadBorder(gridBorderSL);
                    break;
                default:
                    break;
            }
        }

        private async Task MostrarRadBorder(Grid objGrid)
        {
            ObservableCollection<string> ltargetGroup = new ObservableCollection<string>();

            // Local mode uses TargetGroup and server mode uses TargetGroupServ. If the chosen list
            // is null or empty, the grid is left exactly as it was.
            ltargetGroup = _synchronizationViewModel.IsVisibleLocalServidor ? _synchronizationViewModel.TargetGroup : _synchronizationViewModel.TargetGroupServ;
            if (ltargetGroup != null && ltargetGroup.Count > 0)
            {
                objGrid.Children.Clear();
                objGrid.RowDefinitions.Clear();
                objGrid.ColumnDefinitions.Clear();

                // In local mode with all four collections empty, the grid has just been cleared,
                // so returning here leaves no badges at all.
                if (_synchronizationViewModel.IsVisibleLocalServidor && _synchronizationViewModel.ItemsSondaje.Count.Equals(0) &&
                    _synchronizationViewModel.ItemsCanal.Count.Equals(0) && _synchronizationViewModel.ItemsTarjeta.Count.Equals(0) &&
                    _synchronizationViewModel.ItemsDespacho.Count.Equals(0))
                {
                    return;
                }

                int cont = 0;
                // Each group gets an equal star share. For example, 4 groups give 0.25* per
                // column, so each badge sits above one quarter of the width.
                double widtGrid = 1.0 / ltargetGroup.Count;
                for (; cont < ltargetGroup.Count; cont++)
                {
                    objGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(widtGrid, GridUnitType.Star) });
                }

                cont = 0;

                RadBorder lRadBorder = null;
                Label lLabel = null;

                string LCont = string.Empty;
                string LTarget = string.Empty;
                for (; cont < ltargetGroup.Count; cont++)
                {
                    // The key is the text before the first space, so "Canales 5" gives "Canales".
                    // A label with no space, or one that starts with a space, is used whole.
                    LTarget = ltargetGroup[cont].IndexOf(" ") > 0 ? ltargetGroup[cont].Substring(0, ltargetGroup[cont].IndexOf(" ")) : ltargetGroup[cont];

                    // Matched case-insensitively against the localized menu titles. The key
                    // decides which count goes into the badge.
                    if (LTarget.ToUpper().Equals(Idiomas.TitMenuSondajes.ToUpper()))
                    {
                        // Local mode counts the rows held in memory, while server mode shows the
                        // totals the view model reports from the server.
                        LCont = _synchronizationViewModel.IsVisibleLocalServidor ? _synchronizationViewModel.ItemsSondaje.Count.ToString() : _synchronizationViewModel.CantSondajesServ.ToString();
                    }
                    else if (LTarget.ToUpper().Equals(Idiomas.TitMenuCanales.ToUpper()))
                    {
                        LCont = _synchronizationViewModel.IsVisibleLocalServidor ? _synchronizationViewModel.ItemsCanal.Count.ToString() : _synchronizationViewModel.CantCanalesServ.ToString();
                    }
                    else if (LTarget.ToUpper().Equals(Idiomas.TitMenuTarjetas.ToUpper()))
                    {
                        LCont = _synchronizationViewModel.IsVisibleLocalServidor ? _synchronizationViewModel.ItemsTarjeta.Count.ToString() : _synchronizationViewModel.CantTarjetasServ.ToString();
                    }
                    else if (LTarget.ToUpper().Equals(Idiomas.TitEnvios.ToUpper()))
                    {
                        // There is no server total for shipments, so in server mode this badge
                        // stays empty.
                        LCont = _synchronizationViewModel.IsVisibleLocalServidor ? _synchronizationViewModel.ItemsDespacho.Count.ToString() : string.Empty;
                    }

                    // A 20×20 blue circle pinned to the top-right of its cell. The −50 top margin
                    // lifts it above the cell's top edge.
                    lRadBorder = new RadBorder()
                    {
                        Margin = new Thickness(0, -50, 0, 0),
                        BackgroundColor = Color.FromRgb(0, 123, 237),
                        CornerRadius = new Thickness(15),
                        WidthRequest = 20,
                        HeightRequest = 20,
                        VerticalOptions = LayoutOptions.Start,
                        HorizontalOptions = LayoutOptions.End
                    };

                    lLabel = new Label()
                    {
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = LCont,
                        TextColor = Color.WhiteSmoke
                    };

                    lRadBorder.Content = lLabel;
                    // Column cont and row 0 place each badge over its own group's column.
                    objGrid.Children.Add(lRadBorder, cont, 0);
                }
            }
        }

        /// <summary>
        /// The parameter hides the field of the same name, so this reads the event's value, not the
        /// select-all toggle. The toolbar is cleared, one of the two option sets is loaded, and
        /// then the secondary menu is rebuilt.
        /// </summary>
        private void _synchronizationViewModel_onChangeMenu(bool statusSelected)
        {
            ClearToolBar();

            if (statusSelected)
            {
                LoadToolBarOpcion1();
            }
            else
            {
                LoadToolBarOpcion2();
            }

            SecondaryMenu();
        }

        private void _synchronizationViewModel_onSelectedAllSondaje(ObservableCollection<SondajeEnt> Items, bool statusSelected)
        {
            _listSyncViewModel_onSelectedAllSondaje(Items, statusSelected);
        }

        /// <summary>
        /// Waits one second before applying the same selection state to the shipment, channel and
        /// drill-hole grids in turn.
        /// </summary>
        private async void _synchronizationViewModel_onSelectedAll(bool statusSelected)
        {
            await Task.Delay(1000); 
            _listSyncViewModel_onSelectedAllDespacho((this.BindingContext as SynchronizationViewModel).ItemsDespacho, statusSelected);
            _listSyncViewModel_onSelectedAllCanal((this.BindingContext as SynchronizationViewModel).ItemsCanal, statusSelected);
            _listSyncViewModel_onSelectedAllSondaje((this.BindingContext as SynchronizationViewModel).ItemsSondaje, statusSelected);
        }
        private void _synchronizationViewModel_onSelectedAllDespacho(ObservableCollection<DespachoEnt> Items, bool statusSelected)
        {
            _listSyncViewModel_onSelectedAllDespacho(Items, statusSelected);
        }
        private void _synchronizationViewModel_onSelectedAllCanal(ObservableCollection<CanalEnt> Items, bool statusSelected)
        {
            _listSyncViewModel_onSelectedAllCanal(Items, statusSelected);
        }

        protected override void OnAppearing()
        {
            // Resetting the counter makes the next select-all click flip statusSelected before it
            // is applied.
            cant = 0;
            var viewModel = BindingContext as SynchronizationViewModel;
            // Lets the view model refresh its data each time the page is shown. The
            // null-conditional call skips this if BindingContext is not a
            // SynchronizationViewModel.
            viewModel?.OnAppearing(null);

            // The date filter is switched back on whenever the page appears.
            chkFechas.IsChecked = true;
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            if(cant == 0) { 
                statusSelected = !statusSelected;
            }

            cant++;

            // Uses the same state for all three grids, so they are always selected or cleared
            // together.
            _listSyncViewModel_onSelectedAllDespacho((this.BindingContext as SynchronizationViewModel).ItemsDespacho, statusSelected);
            _listSyncViewModel_onSelectedAllCanal((this.BindingContext as SynchronizationViewModel).ItemsCanal, statusSelected);
            _listSyncViewModel_onSelectedAllSondaje((this.BindingContext as SynchronizationViewModel).ItemsSondaje, statusSelected);
            statusSelected = !statusSelected;
        }

        /// <summary>
        /// In row mode, whole rows are selected or deselected. In any other selection unit, only
        /// the cell in the first column of each row is used, so the grid must have at least one
        /// column. An empty Items collection changes nothing.
        /// </summary>
        private void _listSyncViewModel_onSelectedAllDespacho(ObservableCollection<DespachoEnt> Items, bool statusSelected)
        {
            foreach (var row in Items)
            {
                if (dataGridSyncDespacho.SelectionUnit == DataGridSelectionUnit.Row)
                {
                    if (statusSelected)
                    {
                        dataGridSyncDespacho.SelectItem(row);
                    }
                    else
                    {
                        dataGridSyncDespacho.DeselectItem(row);
                    }
                }
                else
                {
                    DataGridColumn lDataGridColumn = dataGridSyncDespacho.Columns[0];

                    if (statusSelected)
                    {
                        dataGridSyncDespacho.SelectCell(new DataGridCellInfo(row, lDataGridColumn));
                    }
                    else
                    {
                        dataGridSyncDespacho.DeselectCell(new DataGridCellInfo(row, lDataGridColumn));
                    }
                }
            }
        }

        /// <summary>
        /// Same row/cell rule as the shipment grid, applied to the channel grid.
        /// </summary>
        private void _listSyncViewModel_onSelectedAllCanal(ObservableCollection<CanalEnt> Items, bool statusSelected)
        {
            foreach (var row in Items)
            {
                if (dataGridSyncCanal.SelectionUnit == DataGridSelectionUnit.Row)
                {
                    if (statusSelected)
                    {
                        dataGridSyncCanal.SelectItem(row);
                    }
                    else
                    {
                        dataGridSyncCanal.DeselectItem(row);
                    }
                }
                else
                {
                    DataGridColumn lDataGridColumn = dataGridSyncCanal.Columns[0];

                    if (statusSelected)
                    {
                        dataGridSyncCanal.SelectCell(new DataGridCellInfo(row, lDataGridColumn));
                    }
                    else
                    {
                        dataGridSyncCanal.DeselectCell(new DataGridCellInfo(row, lDataGridColumn));
                    }
                }
            }
        }

        /// <summary>
        /// Same row/cell rule as the shipment grid, applied to the drill-hole grid.
        /// </summary>
        private void _listSyncViewModel_onSelectedAllSondaje(ObservableCollection<SondajeEnt> Items, bool statusSelected)
        {
            foreach (var row in Items)
            {
                if (dataGridSyncSondaje.SelectionUnit == DataGridSelectionUnit.Row)
                {
                    if (statusSelected)
                    {
                        dataGridSyncSondaje.SelectItem(row);
                    }
                    else
                    {
                        dataGridSyncSondaje.DeselectItem(row);
                    }
                }
                else
                {
                    DataGridColumn lDataGridColumn = dataGridSyncSondaje.Columns[0];

                    if (statusSelected)
                    {
                        dataGridSyncSondaje.SelectCell(new DataGridCellInfo(row, lDataGridColumn));
                    }
                    else
                    {
                        dataGridSyncSondaje.DeselectCell(new DataGridCellInfo(row, lDataGridColumn));
                    }
                }
            }
        }

        void TapGestureRecognizer_Tapped_Init(object sender, EventArgs e)
        {
            // Focusing the date picker opens its dialog, so tapping the label works like tapping
            // the picker.
            PickerDateInit.Focus();
        }
        async void PickerDate_DateSelected_Init(object sender, DateChangedEventArgs e)
        {
            // Keeps only the date part and formats it with the localized pattern under the
            // invariant culture. The text then does not depend on the device's regional settings.
            _synchronizationViewModel.TextDateInit = PickerDateInit.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
        }

        void TapGestureRecognizer_Tapped_End(object sender, EventArgs e)
        {
            PickerDateEnd.Focus();
        }
        async void PickerDate_DateSelected_End(object sender, DateChangedEventArgs e)
        {
            // Formatted the same way as the start date so both bounds share one format.
            _synchronizationViewModel.TextDateEnd = PickerDateEnd.Date.Date.ToString(Idiomas.FormatoFecha, System.Globalization.CultureInfo.InvariantCulture);
        }

        void CheckBox_Checked(object sender, EventArgs e)
        {
            // Any state other than checked turns the date filter off and greys out the date text.
            // Checked turns the filter back on and shows the date text in black.
            if (chkFechas.IsChecked != true)
            {
                _synchronizationViewModel.BoolFecha = false;
                _synchronizationViewModel.ColorDate = "Gray";
            }
            else
            {
                _synchronizationViewModel.BoolFecha = true;
                _synchronizationViewModel.ColorDate = "Black";
            }
        }
    }
}
