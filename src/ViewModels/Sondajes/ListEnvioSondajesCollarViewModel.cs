/*
 * Shows the collar rows of one drill hole (CurrentSondaje) and lets the user open a row, add a new
 * one, or jump elsewhere through a register-type and option picker. OnAppearing loads prefix
 * catalog entries from the server when Variables.OnLine is set, or from SQLite otherwise. It fills
 * Items with the hole's collar rows, sorted by descending iIdTipoCoordenada and labelled from that
 * catalog, then preselects a register type and an option. The selection setters are chained:
 * setting SelectedTiposRegistro rebuilds Opciones, and setting SelectedOpcion navigates away
 * unless the value equals aux. Load order matters, because aux and auxTipo are assigned before the
 * preselection so that it does not trigger navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    public class ListEnvioSondajesCollarViewModel : BaseViewModel
    {
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        SqliteServiceSondajeCollarEnt _sqliteServiceSondajeCollarEnt;
        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        /// <summary>
        /// Catalog used for two lookups: coordinate type labels by iIdSistemaPrefijo, and the
        /// children shown in Opciones by iIdSistemaPrefijoPadre.
        /// </summary>
        List<SistemaPrefijoEnt> Prefijos;
        /// <summary>
        /// Last option accepted. SelectedOpcion navigates only when a new non-null value differs
        /// from this reference.
        /// </summary>
        SistemaPrefijoEnt aux;
        /// <summary>
        /// Register type chosen during load. Picking a different type later resets SelectedOpcion
        /// to the first child option, which then navigates.
        /// </summary>
        SistemaPrefijoEnt auxTipo;

        string vSondaje = string.Empty;

        public ListEnvioSondajesCollarViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;

            Prefijos = new List<SistemaPrefijoEnt>();

            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            _sqliteServiceSondajeCollarEnt = new SqliteServiceSondajeCollarEnt();
            Items = new ObservableCollection<SondajeCollarEnt>();
        }

        public SondajeEnt CurrentSondaje { get; set; }
        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);
            // A repeat appearance while this name is still current returns at once, so no reload
            // or reselection happens.
            if (Variables.CurrentPage == "ListEnvioSondajesCollarViewModel")
            {
                return;
            }

            Variables.CurrentPage = "ListEnvioSondajesCollarViewModel";
            NavigateTo.ClearPages(page);

            IsBusy = true;

            try
            {
                if (Variables.OnLine)
                {
                    Prefijos = new List<SistemaPrefijoEnt>();
                    // Entries for entity ids 59, 82 and 28 are appended in that order. The lookups
                    // below use FirstOrDefault, so an id present in several lists resolves to the
                    // earliest match.
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE"))
                    {
                        Prefijos.Add(item);
                    }
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE"))
                    {
                        Prefijos.Add(item);
                    }
                    foreach (var item in await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 28, "es-PE"))
                    {
                        Prefijos.Add(item);
                    }

                    await Task.Delay(500);
                    // Register types come from entity 59 alone, while Prefijos holds all three
                    // lists.
                    TiposRegistro = (await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE")).ToObservableCollection();
                    // auxTipo is still unset on the first load, so this setter call rebuilds
                    // Opciones without resetting SelectedOpcion.
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 262).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    await Task.Delay(100);
                    // aux gets the same entry before SelectedOpcion does, so the setter sees aux
                    // equal to the new value and skips navigation.
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2673).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2673).FirstOrDefault();

                    // Rows are cleared only after the catalog calls succeed. An exception before
                    // this point leaves the previous rows on screen.
                    Items.Clear();

                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;

                        // iIdSondaje must have a value, since .Value throws otherwise. That
                        // exception is caught below and shown as an alert.
                        foreach (var item in (await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE")).OrderByDescending(x => x.iIdTipoCoordenada).ToList())
                        {
                            // A row with no matching catalog entry keeps its current
                            // TipoCoordenadaName but is still listed.
                            var prefi = Prefijos.Where(x => x.iIdSistemaPrefijo == item.iIdTipoCoordenada).FirstOrDefault();
                            if (prefi != null)
                            {
                                item.TipoCoordenadaName = prefi.vDescripcion;
                            }
                            Items.Add(item);
                        }
                    }
                }
                else
                {
                    // Offline path. The catalog and register types come from SQLite, and rows are
                    // loaded before the preselection rather than after it.
                    await FillTiposRegistro();

                    Items.Clear();

                    if (CurrentSondaje != null)
                    {
                        VSondaje = CurrentSondaje.vSondaje;

                        foreach (var item in (await _sqliteServiceSondajeCollarEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value)).OrderByDescending(x => x.iIdTipoCoordenada).ToList())
                        {
                            var prefi = Prefijos.Where(x => x.iIdSistemaPrefijo == item.iIdTipoCoordenada).FirstOrDefault();
                            if (prefi != null)
                            {
                                item.TipoCoordenadaName = prefi.vDescripcion;
                            }
                            Items.Add(item);
                        }
                    }

                    // Same preselection sequence as the online path, relying on Prefijos filled by
                    // FillTiposRegistro for Opciones.
                    SelectedTiposRegistro = TiposRegistro.Where(x => x.iIdSistemaPrefijo == 262).FirstOrDefault();
                    auxTipo = SelectedTiposRegistro;
                    await Task.Delay(100);
                    aux = opciones.Where(x => x.iIdSistemaPrefijo == 2673).FirstOrDefault();
                    SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2673).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                // Any failure in either path is reported with its message. The finally block still
                // clears IsBusy.
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private ICommand _addCommand;
        public ICommand AddCommand => _addCommand ?? (_addCommand = new Command(async () => await AddCommandExecute()));
        /// <summary>
        /// Opens the edit page with a null row, so it starts a new collar record for the current
        /// hole.
        /// </summary>
        private async Task AddCommandExecute()
        {
            await page.Navigation.PushAsync(new EnvioSondajesCollarPage(CurrentSondaje, null));
        }

        /// <summary>
        /// Replaces Prefijos with every locally stored entry and keeps only entity 59 entries as
        /// register types, mirroring the online list.
        /// </summary>
        private async Task FillTiposRegistro()
        {
            var all = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = all as List<SistemaPrefijoEnt>;

            var sistemaPrefijos = Prefijos
                .Where(x => x.iIdSistemaEntidad == 59)
                .ToList();

            TiposRegistro = sistemaPrefijos.ToObservableCollection();
        }


        private ICommand _finishCommand;
        /// <summary>
        /// Leaves the list for the drill hole search page.
        /// </summary>
        public ICommand FinishCommand =>
            _finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));

        SondajeCollarEnt _selectedItem;
        public SondajeCollarEnt SelectedItem
        {
            get { return _selectedItem; }
            // Tapping a row opens it for editing on the same page used by AddCommand. A null
            // value, as on deselection, opens nothing.
            set
            {
                _selectedItem = value;
                if (SelectedItem != null)
                    page.Navigation.PushAsync(new EnvioSondajesCollarPage(CurrentSondaje, _selectedItem));
            }
        }
        ObservableCollection<SondajeCollarEnt> items;
        public ObservableCollection<SondajeCollarEnt> Items { get => items; set => SetProperty(ref items, value); }

        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get { return tiposRegistro; }
            set { SetProperty(ref tiposRegistro, value); }
        }
        SistemaPrefijoEnt selectedTiposRegistro;
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get { return selectedTiposRegistro; }
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                // For example, choosing a type whose iIdSistemaPrefijo is 262 fills Opciones with
                // catalog entries whose iIdSistemaPrefijoPadre is 262.
                if (SelectedTiposRegistro != null)
                {
                    Opciones = Prefijos.Where(x => x.iIdSistemaPrefijoPadre == SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();

                    if (auxTipo != null)
                    {
                        // Only a change away from the type chosen at load resets the option, so
                        // reselecting that same type keeps the current option.
                        if (auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                        {
                            SelectedOpcion = Opciones.FirstOrDefault();
                        }
                    }
                }
            }
        }
        ObservableCollection<SistemaPrefijoEnt> opciones;
        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get { return opciones; }
            set { SetProperty(ref opciones, value); }
        }
        SistemaPrefijoEnt selectedOpcion;
        public SistemaPrefijoEnt SelectedOpcion
        {
            get { return selectedOpcion; }
            set
            {
                SetProperty(ref selectedOpcion, value);

                // Each accepted change updates aux first, so setting the same option again does
                // not navigate twice.
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        /// <summary>
        /// Name of the current hole, copied from CurrentSondaje.vSondaje during load.
        /// </summary>
        public string VSondaje { get => vSondaje; set => SetProperty(ref vSondaje, value); }

        #region Textos Multi Idioma

        /// <summary>
        /// Label texts are read from Idiomas on each get. TitOpciones and TitNroSondaje append ": "
        /// for use as field captions.
        /// </summary>
        public string TitAgregar { get { return Idiomas.TitAgregar; } }
        public string TitMenuInicio { get { return Idiomas.TitMenuInicio; } }
        public string TitOpciones { get { return Idiomas.TitOpciones + ": "; } }
        public string TitNroSondaje { get { return Idiomas.TitNroSondaje + ": "; } }

        public string TitTipoCoordenada { get { return Idiomas.TitTipoCoordenada; } }
        public string TitEste { get { return Idiomas.TitEste; } }
        public string TitNorte { get { return Idiomas.TitNorte; } }
        public string TitElevacion { get { return Idiomas.TitElevacion; } }
        public string TitAzimuth { get { return Idiomas.TitAzimuth; } }
        public string TitDip { get { return Idiomas.TitDip; } }

        /// <summary>
        /// Both version flags are constant false, so any bound version control stays hidden and
        /// disabled.
        /// </summary>
        public bool IsVisibleVersion => false;
        public bool IsEnabledVersion => false;


        #endregion
    }
}
