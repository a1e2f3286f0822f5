using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.ViewModels.Base;
using DrameVia.Views;
using Plugin.FilePicker;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    /// <summary>
    /// View model of the core-photo screen of one drill hole: one photo with its interval and its
    /// per-core-row partitions. It is saved to the server when Variables.OnLine is set, or to
    /// SQLite otherwise.
    /// </summary>
    public class EnvioSondajesFotoViewModel : BaseViewModel
    {
        /// <summary>
        /// Subscribers receive 1 when the screen opens for a new photo and 2 when it opens to edit
        /// CurrentSondajeFoto.
        /// </summary>
        public delegate void DelegateOptionMenu(int value);
        public event DelegateOptionMenu onOptionsMenu;

        public SondajeEnt CurrentSondaje { get; set; }
        public SondajeFotoEnt CurrentSondajeFoto { get; set; }

        /// <summary>
        /// Set while SaveCommandExecute runs, so a second tap on save returns false instead of
        /// saving twice.
        /// </summary>
        bool EnEjecucion = false;

        /// <summary>
        /// The interval as it was loaded for editing; the overlap check is skipped while it is
        /// unchanged. Empty for a new photo, so a new photo is always checked.
        /// </summary>
        string auxDesde = string.Empty;
        string auxHasta = string.Empty;
        string MsgValidacionTramos = string.Empty;

        ProcessAllDataServer processDataServer = new ProcessAllDataServer();
        SqliteServiceSondajeFotoEnt _sqliteServiceSondajeFotoEnt;
        SqliteServiceSondajeFotoParticionEnt _sqliteServiceSondajeFotoParticionEnt;
        SqliteServiceSistemaPrefijoEnt _sqliteServiceSistemaPrefijoEnt;
        List<SistemaPrefijoEnt> Prefijos;

        /// <summary>
        /// The last option and record type set from code, so the setters can tell a user choice
        /// from the initial load (as in the other drill-hole screens).
        /// </summary>
        SistemaPrefijoEnt aux;
        SistemaPrefijoEnt auxTipo;

        string desde = string.Empty;
        string hasta = string.Empty;
        string observacion = string.Empty;
        string nombreFoto = string.Empty;
        string particiones = string.Empty;
        byte[] foto;
        string vSondaje = string.Empty;
        ObservableCollection<SistemaPrefijoEnt> tiposRegistro;
        SistemaPrefijoEnt selectedTiposRegistro;
        ObservableCollection<SistemaPrefijoEnt> opciones;
        SistemaPrefijoEnt selectedOpcion;

        ICommand _selectFotoCommand;

        public EnvioSondajesFotoViewModel(Page page) : base(page)
        {
            Title = Idiomas.TitSondajes;
            IsBusyMessage = Idiomas.MsgEspereUnMomento;

            _sqliteServiceSondajeFotoEnt = new SqliteServiceSondajeFotoEnt();
            _sqliteServiceSondajeFotoParticionEnt = new SqliteServiceSondajeFotoParticionEnt();
            _sqliteServiceSistemaPrefijoEnt = new SqliteServiceSistemaPrefijoEnt();
            Prefijos = new List<SistemaPrefijoEnt>();
        }

        public override async void OnAppearing(object navigationContext)
        {
            base.OnAppearing(navigationContext);

            // Loads once per entry into this screen; coming back from the file picker or another
            // pushed page keeps what the user entered.
            if (Variables.CurrentPage == nameof(EnvioSondajesFotoViewModel))
                return;
            Variables.CurrentPage = nameof(EnvioSondajesFotoViewModel);

            IsBusy = true;

            try
            {
                if (CurrentSondaje != null)
                {
                    // FillSondajeFoto copies this version into the record it builds.
                    CurrentSondaje.fVersion = await new General().obtenerVersionActualSondaje(CurrentSondaje);
                    CurrentSondaje.bEsRelogueo = false;
                }

                if (CurrentSondajeFoto == null)
                    onOptionsMenu?.Invoke(1);
                else
                    onOptionsMenu?.Invoke(2);

                VSondaje = CurrentSondaje.vSondaje;

                if (Variables.OnLine)
                {
                    // Record types (entity 59) and their options (entity 82), as the photo list.
                    Prefijos = new List<SistemaPrefijoEnt>();
                    Prefijos.AddRange(await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 59, "es-PE"));
                    Prefijos.AddRange(await processDataServer.GetAllSistemaPrefijo(Variables.CurrentSede, 82, "es-PE"));
                }
                else
                {
                    Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll() as List<SistemaPrefijoEnt>;
                }
                TiposRegistro = Prefijos.Where(x => x.iIdSistemaEntidad == 59).ToObservableCollection();

                // The type is set first so its setter fills opciones; aux is set before the option
                // so the default option does not navigate away while the screen loads.
                SelectedTiposRegistro = tiposRegistro.Where(x => x.iIdSistemaPrefijo == 263).FirstOrDefault();
                auxTipo = SelectedTiposRegistro;
                aux = opciones.Where(x => x.iIdSistemaPrefijo == 2708).FirstOrDefault();
                SelectedOpcion = opciones.Where(x => x.iIdSistemaPrefijo == 2708).FirstOrDefault();

                if (CurrentSondajeFoto != null)
                {
                    Desde = CurrentSondajeFoto.fDesde.ToString();
                    Hasta = CurrentSondajeFoto.fHasta.ToString();
                    auxDesde = Desde;
                    auxHasta = Hasta;
                    Observacion = CurrentSondajeFoto.vObservacion;
                    Foto = CurrentSondajeFoto.vbFoto;
                    NombreFoto = CurrentSondajeFoto.vRutaFoto;
                    // One core row's coordinates per partition, in iTestigo order.
                    var particionesFoto = Variables.OnLine
                        ? await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), CurrentSondajeFoto.iIdSondajeFoto.ToString(), "es-PE")
                        : await _sqliteServiceSondajeFotoParticionEnt.GetBySondajeFoto(CurrentSondajeFoto.iIdSondajeFoto);
                    Particiones = string.Join(";", particionesFoto.OrderBy(x => x.iTestigo).Select(x => x.vCoordenadas));
                }
                else
                {
                    // The next photo starts where the deepest stored one ends, or at 0.
                    var ultimaFoto = (await GetFotosSondaje()).OrderByDescending(x => x.fHasta).FirstOrDefault();
                    Desde = ultimaFoto != null ? ultimaFoto.fHasta.ToString() : "0";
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
        /// Picks the image file of the photo; its bytes are kept in Foto until the save.
        /// </summary>
        async Task SelectFotoCommandExecute()
        {
            try
            {
                var file = await CrossFilePicker.Current.PickFile();

                if (file == null || file.FileName == null)
                {
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgArchivoNoSeleccionado, Idiomas.MsgOk);
                    return;
                }

                Foto = file.DataArray;
                NombreFoto = file.FileName;
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Validates and saves the photo, then opens the photo list. Returns true only when the
        /// save completes; a rejected, failed or repeated call returns false and stays on the form.
        /// </summary>
        public async Task<bool> SaveCommandExecute()
        {
            if (!EnEjecucion)
            {
                try
                {
                    EnEjecucion = true;
                    IsBusyPopUp = true;

                    if (await ValidateSondajeFoto())
                    {
                        if (Variables.OnLine)
                        {
                            // As the other interval screens: the hole must not be blocked on the
                            // server and must already have collar and survey records.
                            var lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            var lstCollar = await processDataServer.GetAllSondajeCollar(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");
                            var lstSurvey = await processDataServer.GetAllSondajeSurvey(Variables.CurrentSede, CurrentSondaje.iIdSondaje.Value.ToString(), "es-PE");

                            if (lstSondaje.Count > 0 && lstSondaje.FirstOrDefault().bBloqueado)
                            {
                                IsBusyPopUp = false;
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return false;
                            }
                            if (!await ValidateCollarSurvey(lstCollar, lstSurvey))
                                return false;

                            // The server replaces the hole's photos with the list it is sent, so the
                            // whole list goes: the stored photos with this one added or replaced.
                            var sondajeFoto = NuevaSondajeFoto();
                            var fotos = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                            fotos.RemoveAll(x => x.iIdSondajeFoto == sondajeFoto.iIdSondajeFoto);
                            fotos.Add(sondajeFoto);

                            // The partitions go the same way: the hole's list with this photo's replaced.
                            var particionesSondaje = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");
                            particionesSondaje.RemoveAll(x => x.iIdSondajeFoto == sondajeFoto.iIdSondajeFoto);
                            particionesSondaje.AddRange(await NuevasParticiones(sondajeFoto));

                            bool response = await SendFotosSondaje(lstSondaje.FirstOrDefault(), fotos, particionesSondaje);

                            IsBusyPopUp = false;

                            if (!response)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgOcurrioError, Idiomas.MsgOk);
                                return false;
                            }
                        }
                        else
                        {
                            var lstCollar = await new SqliteServiceSondajeCollarEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);
                            var lstSurvey = await new SqliteServiceSondajeSurveyEnt().GetBySondaje(CurrentSondaje.iIdSondaje.Value);

                            if (!await ValidateCollarSurvey(lstCollar, lstSurvey))
                                return false;

                            var sondajeFoto = NuevaSondajeFoto();
                            var particionesFoto = await NuevasParticiones(sondajeFoto);
                            if (CurrentSondajeFoto == null)
                                await _sqliteServiceSondajeFotoEnt.Insert(sondajeFoto);
                            else
                                await _sqliteServiceSondajeFotoEnt.Update(sondajeFoto);

                            // The photo's partitions are replaced by the ones cut now.
                            foreach (var particion in await _sqliteServiceSondajeFotoParticionEnt.GetBySondajeFoto(sondajeFoto.iIdSondajeFoto))
                                await _sqliteServiceSondajeFotoParticionEnt.Remove(particion);
                            await _sqliteServiceSondajeFotoParticionEnt.InsertAll(particionesFoto);

                            // Marks the hole so the offline change is uploaded with the next sync.
                            await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);

                            IsBusyPopUp = false;
                        }

                        await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgGuardarSondajeRegistroOk, Idiomas.TitFoto), Idiomas.MsgOk);
                        await page.Navigation.PushAsync(new ListEnvioSondajesFotoPage(CurrentSondaje));

                        return true;
                    }
                }
                catch (Exception ex)
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
                }
                finally
                {
                    EnEjecucion = false;
                    IsBusyPopUp = false;
                }
            }
            return false;
        }

        /// <summary>
        /// The record built from the form: a new id and creation data for a new photo; for an edit,
        /// the original id and creation data with the current user as modifier. ValidateSondajeFoto
        /// must have accepted Desde and Hasta first.
        /// </summary>
        SondajeFotoEnt NuevaSondajeFoto()
        {
            var esNueva = CurrentSondajeFoto == null;
            return new SondajeFotoEnt
            {
                iIdSondajeFoto = esNueva ? Guid.NewGuid() : CurrentSondajeFoto.iIdSondajeFoto,
                iIdSondaje = CurrentSondaje.iIdSondaje.Value,
                fDesde = double.Parse(Desde.ParseCultureString()),
                fHasta = double.Parse(Hasta.ParseCultureString()),
                vRutaFoto = NombreFoto,
                vbFoto = Foto,
                vObservacion = Observacion,
                fVersion = CurrentSondaje.fVersion,
                bExportado = false,
                bActivo = true,
                vUsuarioCreacion = esNueva ? Variables.CurrentUsuario.vUsuario : CurrentSondajeFoto.vUsuarioCreacion,
                dFechaCreacion = esNueva ? new General().GetCurrentDate() : CurrentSondajeFoto.dFechaCreacion,
                vUsuarioModificacion = esNueva ? null : Variables.CurrentUsuario.vUsuario,
                dFechaModificacion = esNueva ? (DateTime?)null : new General().GetCurrentDate()
            };
        }

        /// <summary>
        /// One partition per core row given in Particiones ("x,y,width,height" in pixels of the
        /// photo, rows separated by ';' or a new line): iTestigo is the row's number from 1, its
        /// image is cut from the photo by IXCrossCropImage, and the photo's interval is shared
        /// equally among the rows, top row first.
        /// </summary>
        async Task<List<SondajeFotoParticionEnt>> NuevasParticiones(SondajeFotoEnt sondajeFoto)
        {
            var lista = new List<SondajeFotoParticionEnt>();
            var filas = (Particiones ?? string.Empty).Split(new[] { ';', '\n' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()).Where(x => x.Length > 0).ToList();
            if (filas.Count == 0)
                return lista;

            // The crop reads the photo from a file.
            var rutaFoto = Path.GetTempFileName();
            File.WriteAllBytes(rutaFoto, sondajeFoto.vbFoto);
            try
            {
                double largo = (sondajeFoto.fHasta - sondajeFoto.fDesde) / filas.Count;
                for (int i = 0; i < filas.Count; i++)
                {
                    lista.Add(new SondajeFotoParticionEnt
                    {
                        iIdSondajeFotoParticion = Guid.NewGuid(),
                        iIdSondajeFoto = sondajeFoto.iIdSondajeFoto,
                        iIdSondaje = sondajeFoto.iIdSondaje,
                        iTestigo = i + 1,
                        vCoordenadas = filas[i],
                        vbFotoTestigo = (byte[])await CrossXMethod.Current.CropImageFromOriginalToBytes(rutaFoto, filas[i]),
                        fDesde = Math.Round(sondajeFoto.fDesde + largo * i, 3),
                        fHasta = Math.Round(sondajeFoto.fDesde + largo * (i + 1), 3),
                        fVersion = sondajeFoto.fVersion,
                        bExportado = false,
                        bActivo = true,
                        vUsuarioCreacion = Variables.CurrentUsuario.vUsuario,
                        dFechaCreacion = new General().GetCurrentDate()
                    });
                }
            }
            finally
            {
                File.Delete(rutaFoto);
            }
            return lista;
        }

        /// <summary>
        /// Asks for confirmation, then deletes CurrentSondajeFoto and opens the photo list. Does
        /// nothing for a photo not yet saved.
        /// </summary>
        public async Task DeleteCommandExecute()
        {
            try
            {
                if (CurrentSondajeFoto != null)
                {
                    bool response = await page.DisplayAlert(Idiomas.TitPelbefenEliminacion,
                                                            string.Format(Idiomas.MsgConfirmaEliminarRegistro, Idiomas.TitFoto), Idiomas.MsgSi, Idiomas.MsgNo);

                    if (response)
                    {
                        if (Variables.OnLine)
                        {
                            var lstSondaje = await processDataServer.GetSondaje(Variables.CurrentSede, CurrentSondaje.vSondaje, "es-PE");
                            if (lstSondaje.Count > 0 && lstSondaje.FirstOrDefault().bBloqueado)
                            {
                                await page.DisplayAlert(Idiomas.TitPelbefenRegistro, string.Format(Idiomas.MsgSondajeBloqueado, CurrentSondaje.vSondaje), Idiomas.MsgOk);
                                return;
                            }

                            // The hole's photos are sent without this one, flagged with bDeleteFoto.
                            var fotos = await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
                            fotos.ForEach(x => x.bExportado = false);
                            fotos.RemoveAll(x => x.iIdSondajeFoto == CurrentSondajeFoto.iIdSondajeFoto);

                            var particionesSondaje = await processDataServer.GetAllSondajeFotoParticion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), null, "es-PE");
                            particionesSondaje.RemoveAll(x => x.iIdSondajeFoto == CurrentSondajeFoto.iIdSondajeFoto);

                            var sendSondaje = lstSondaje.FirstOrDefault();
                            sendSondaje.bDeleteFoto = true;
                            sendSondaje.bDeleteFotoParticion = true;

                            if (await SendFotosSondaje(sendSondaje, fotos, particionesSondaje))
                                await page.Navigation.PushAsync(new ListEnvioSondajesFotoPage(CurrentSondaje));
                            else
                                await page.DisplayAlert(Idiomas.TitPelbefenError, Idiomas.MsgNoSeEliminoRegistro, Idiomas.MsgOk);
                        }
                        else
                        {
                            await _sqliteServiceSondajeFotoEnt.Remove(CurrentSondajeFoto);
                            foreach (var particion in await _sqliteServiceSondajeFotoParticionEnt.GetBySondajeFoto(CurrentSondajeFoto.iIdSondajeFoto))
                                await _sqliteServiceSondajeFotoParticionEnt.Remove(particion);
                            await new SqliteServiceSondajeEnt().UpdateExportado(CurrentSondaje.iIdSondaje.Value);

                            await page.Navigation.PushAsync(new ListEnvioSondajesFotoPage(CurrentSondaje));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await page.DisplayAlert(Idiomas.TitPelbefenError, ex.Message, Idiomas.MsgOk);
            }
        }

        /// <summary>
        /// Sends the server's copy of the hole with its whole photo and partition lists, which
        /// replace the stored ones.
        /// </summary>
        async Task<bool> SendFotosSondaje(SondajeEnt sendSondaje, List<SondajeFotoEnt> fotos, List<SondajeFotoParticionEnt> particionesSondaje)
        {
            var sendEnviarSondaje = new EnviarSondajesEnt();
            sendEnviarSondaje.Sede = Variables.CurrentSede;

            sendSondaje.Status = true;
            sendSondaje.SendTask = -2;
            sendEnviarSondaje.Sondaje = sendSondaje;
            sendEnviarSondaje.SondajeFoto = fotos;
            sendEnviarSondaje.SondajeFotoParticion = particionesSondaje;

            SynchronizationViewModel sync = new SynchronizationViewModel(null);
            return await sync.ServiceSendDataSondajeVersion(sendEnviarSondaje);
        }

        /// <summary>
        /// Checks, in order: numeric Desde and Hasta, Hasta above Desde, no overlap with the hole's
        /// other photos, and a chosen photo. Shows an alert and returns false at the first failure.
        /// </summary>
        async Task<bool> ValidateSondajeFoto()
        {
            if (!Desde.IsNumber())
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitDesde), Idiomas.MsgOk);
                return false;
            }
            if (!Hasta.IsNumber())
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitHasta), Idiomas.MsgOk);
                return false;
            }

            double desdeValue = double.Parse(Desde.ParseCultureString());
            double hastaValue = double.Parse(Hasta.ParseCultureString());

            if (hastaValue <= desdeValue)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgValidacionHasta, Idiomas.MsgOk);
                return false;
            }

            if (auxDesde != desdeValue.ToString() || auxHasta != hastaValue.ToString())
            {
                // The photo being edited is left out, or it would always overlap itself.
                var fotos = await GetFotosSondaje();
                if (CurrentSondajeFoto != null)
                    fotos = fotos.Where(x => x.iIdSondajeFoto != CurrentSondajeFoto.iIdSondajeFoto).ToList();

                if (OnValidaRangos(desdeValue, hastaValue, fotos))
                {
                    IsBusyPopUp = false;
                    await page.DisplayAlert(Idiomas.TitPelbefenValidacion, MsgValidacionTramos, Idiomas.MsgOk);
                    return false;
                }
            }

            if (Foto == null)
            {
                IsBusyPopUp = false;
                await page.DisplayAlert(Idiomas.TitPelbefenValidacion, Idiomas.MsgArchivoNoSeleccionado, Idiomas.MsgOk);
                return false;
            }

            return true;
        }

        /// <summary>
        /// True at the first stored interval that overlaps [desde, hasta), with MsgValidacionTramos
        /// filled for it. Touching intervals pass: with 10–13 stored, 13–15 passes and 12–15 fails.
        /// </summary>
        bool OnValidaRangos(double desde, double hasta, List<SondajeFotoEnt> tramos)
        {
            foreach (var item in tramos)
            {
                if (desde < item.fHasta && hasta > item.fDesde)
                {
                    MsgValidacionTramos = string.Format(Idiomas.MsgValidacionCruceTramos, item.fDesde, item.fHasta);
                    return true;
                }
            }
            return false;
        }

        async Task<List<SondajeFotoEnt>> GetFotosSondaje()
        {
            if (Variables.OnLine)
                return await processDataServer.GetAllSondajeFoto(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), "es-PE");
            return await _sqliteServiceSondajeFotoEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
        }

        public ICommand SelectFotoCommand => _selectFotoCommand ?? (_selectFotoCommand = new Command(async () => await SelectFotoCommandExecute()));

        public string Desde
        {
            get => desde;
            set => SetProperty(ref desde, value);
        }

        public string Hasta
        {
            get => hasta;
            set => SetProperty(ref hasta, value);
        }

        public string Observacion
        {
            get => observacion;
            set => SetProperty(ref observacion, value);
        }

        /// <summary>
        /// The photo's bytes, shown through the ImageSourceConverter.
        /// </summary>
        public byte[] Foto
        {
            get => foto;
            set => SetProperty(ref foto, value);
        }

        /// <summary>
        /// The core rows' coordinates, "x,y,width,height" each, separated by ';' or a new line.
        /// </summary>
        public string Particiones
        {
            get => particiones;
            set => SetProperty(ref particiones, value);
        }

        /// <summary>
        /// The name of the picked file, stored in vRutaFoto.
        /// </summary>
        public string NombreFoto
        {
            get => nombreFoto;
            set => SetProperty(ref nombreFoto, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        /// <summary>
        /// Rebuilds Opciones from the children of the chosen type; a user's change of type selects
        /// its first option, which navigates.
        /// </summary>
        public SistemaPrefijoEnt SelectedTiposRegistro
        {
            get => selectedTiposRegistro;
            set
            {
                SetProperty(ref selectedTiposRegistro, value);
                if (SelectedTiposRegistro != null)
                {
                    Opciones = Prefijos.Where(x => x.iIdSistemaPrefijoPadre == SelectedTiposRegistro.iIdSistemaPrefijo).ToObservableCollection();
                    if (auxTipo != null && auxTipo.iIdSistemaPrefijo != SelectedTiposRegistro.iIdSistemaPrefijo)
                        SelectedOpcion = opciones.FirstOrDefault();
                }
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get => opciones;
            set => SetProperty(ref opciones, value);
        }

        /// <summary>
        /// An option other than the last one set (aux) opens its page.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion
        {
            get => selectedOpcion;
            set
            {
                SetProperty(ref selectedOpcion, value);
                if (aux != SelectedOpcion && SelectedOpcion != null)
                {
                    aux = SelectedOpcion;
                    NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                }
            }
        }

        public string VSondaje
        {
            get => vSondaje;
            set => SetProperty(ref vSondaje, value);
        }

        public string TitOpciones => $"{Idiomas.TitOpciones}: ";
        public string TitNroSondaje => $"{Idiomas.TitNroSondaje}: ";
        public string TitFoto => $"{Idiomas.TitFoto} (*)";
        public string TitAbrirImagen => Idiomas.TitAbrirImagen;
        public string TitDesde => $"{Idiomas.TitDesde} (*)";
        public string TitHasta => $"{Idiomas.TitHasta} (*)";
        public string TitObservacion => Idiomas.TitObservacion;
        public string TitParticiones => Idiomas.TitParticionesFoto;
        public bool IsVisibleVersion => false;
        public bool IsEnabledVersion => false;
    }
}
