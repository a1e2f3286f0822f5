/*
 * Holds the sample-entry view model's validation, picker loading, commands and bound properties,
 * mostly reading lookup tables through SQLite services into observable collections.
 * FillAllTiposQAQC keeps every subtype in the _tiposQAQC field, and the SelectedTipoMuestra setter
 * later filters that field into TiposQAQC while switching which input panels are visible.
 * FillTiposRegistro stores the full prefix table in Prefijos, which the SelectedTiposRegistro
 * setter searches for child options. Picking one of those options through SelectedOpcion navigates
 * away with CurrentSondaje, and the aux field stops the same option from navigating twice. The
 * loaders therefore need to run before the user picks a sample type or registration type.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using DrameVia.Models.General;
using DrameVia.Services.Sqlite;
using DrameVia.Views;
using DrameVia.ViewModels.Base;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    public partial class EnvioSondajesAssayViewModel : BaseViewModel
    {
        #region Validations

        /// <summary>
        /// Runs its checks in a fixed order and stops at the first failure, showing one alert and
        /// returning false. Any exception thrown during the lookups also returns false, with no
        /// alert.
        /// </summary>
        private async Task<bool> ValidateMuestraControlEstandar_Old()
        {
            try
            {
                int muestra = 0;
                int muestraPrecedente = 0;

                // Muestra must be an integer; text such as "12A" fails here before any database
                // lookup.
                if (!int.TryParse(Muestra, out muestra))
                {
                    await page.DisplayAlert(
                        Idiomas.TitPelbefenValidacion,
                        string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraEstandar),
                        Idiomas.MsgOk
                    );
                    return false;
                }
                // The duplicate-control lookup is skipped when auxMuestra equals the text of the
                // muestra field, so only a value that differs from it is checked against stored
                // control samples.
                if (auxMuestra != this.muestra.ToString())
                {
                    MuestraControlEnt _muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt()
                    {
                        vMuestraControl = Muestra
                    });

                    // An existing control sample blocks the entry whether or not it has a subtype;
                    // the two branches only choose whether the alert also names the subtype.
                    if (_muestraControlExist != null)
                    {
                        if (_muestraControlExist.iIdSubTipoMuestraControl != null)
                        {
                            TipoMuestraEnt _tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt()
                            {
                                iIdTipoMuestra = _muestraControlExist.iIdTipoMuestraControl
                            });
                            SubTipoMuestraEnt _subTipoMuestra = await new SqliteServiceSubTipoMuestraEnt().Get(new SubTipoMuestraEnt()
                            {
                                iIdSubTipoMuestra = _muestraControlExist.iIdSubTipoMuestraControl
                            });
                            await page.DisplayAlert(
                               Idiomas.TitPelbefenValidacion,
                                string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, Muestra, _tipoMuestra.vDescripcion, _subTipoMuestra.vDescripcion),
                                Idiomas.MsgOk
                            );
                        }
                        if (_muestraControlExist.iIdSubTipoMuestraControl == null)
                        {
                            TipoMuestraEnt _tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt()
                            {
                                iIdTipoMuestra = _muestraControlExist.iIdTipoMuestraControl
                            });
                            await page.DisplayAlert(
                               Idiomas.TitPelbefenValidacion,
                                string.Format(Idiomas.MsgMuestraYaExisteComo, Muestra, _tipoMuestra.vDescripcion),
                                Idiomas.MsgOk
                            );
                        }

                        return false;
                    }
                }

                // The preceding sample must also be an integer, and it must exist as an ordinary
                // sample record.
                if (!int.TryParse(MuestraPrecedente, out muestraPrecedente))
                {
                    await page.DisplayAlert(
                        Idiomas.TitPelbefenValidacion,
                        string.Format(Idiomas.MsgValidaCampoNumerico, Idiomas.TitMuestraPrecedente),
                        Idiomas.MsgOk
                    );
                    return false;
                }
                // The lookup uses the parsed number's text, not the raw input, so "007" is
                // searched as "7".
                var _muestraExist = await _sqliteServiceMuestraEnt.Get(new MuestraEnt()
                {
                    vMuestra = muestraPrecedente.ToString()
                });
                if (_muestraExist == null)
                {
                    await page.DisplayAlert(
                        Idiomas.TitPelbefenValidacion,
                        string.Format(Idiomas.MsgRegistroNoExiste, Idiomas.TitMuestraPrecedente),
                        Idiomas.MsgOk
                    );
                    return false;
                }
                var valAux = muestraPrecedente.ToString();
                // The preceding sample is also rejected when it is itself registered as a control
                // sample, so a control cannot follow another control.
                MuestraControlEnt muestraControlExist = await _sqliteServiceMuestraControlEnt.GetByMuestra(new MuestraControlEnt()
                {
                    vMuestraControl = valAux
                });

                if (muestraControlExist != null)
                {
                    TipoMuestraEnt _tipoMuestra = await new SqliteServiceTipoMuestraEnt().Get(new TipoMuestraEnt()
                    {
                        iIdTipoMuestra = muestraControlExist.iIdTipoMuestraControl
                    });
                    SubTipoMuestraEnt _subTipoMuestra = await _sqliteServiceSubTipoMuestraEnt.Get(new SubTipoMuestraEnt()
                    {
                        iIdSubTipoMuestra = muestraControlExist.iIdSubTipoMuestraControl.Value
                    });
                    await page.DisplayAlert(
                        Idiomas.TitPelbefenValidacion,
                        string.Format(Idiomas.MsgMuestraYaExisteComoQaqc, muestraPrecedente, _tipoMuestra.vDescripcion, _subTipoMuestra.vDescripcion),
                        Idiomas.MsgOk
                    );
                    return false;
                }

                // The sample-type and QAQC-subtype selections are checked last, after all the
                // database lookups.
                if (SelectedTipoMuestra == null)
                {
                    await page.DisplayAlert(
                        Idiomas.TitPelbefenValidacion,
                        Idiomas.TitSelTipoDeMuestra,
                        Idiomas.MsgOk
                    );
                    return false;
                }

                if (SelectedTiposQAQC == null)
                {
                    await page.DisplayAlert(
                        Idiomas.TitPelbefenValidacion,
                        Idiomas.TitSelTipoQAQC,
                        Idiomas.MsgOk
                    );
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Prefijos keeps the whole prefix table, and the SelectedTiposRegistro setter later
        /// searches it for child prefixes. The picker itself only lists prefixes whose entity is
        /// ConsultaQAQC.
        /// </summary>
        async Task FillTiposRegistro()
        {
            var _Prefijos = await _sqliteServiceSistemaPrefijoEnt.GetAll();
            Prefijos = _Prefijos as List<SistemaPrefijoEnt>;
            var list = Prefijos.Where(x => x.iIdSistemaEntidad == (long)EnumSistemaEntidad.ConsultaQAQC).ToList();
            TiposRegistro = list.ToObservableCollection();
        }

        /// <summary>
        /// Loads every subtype, sorted by description, into the _tiposQAQC field rather than the
        /// bound TiposQAQC. The SelectedTipoMuestra setter filters this field when a QAQC type is
        /// chosen, so this must run before that selection.
        /// </summary>
        async Task FillAllTiposQAQC()
        {
            var _tiposQAQC = await _sqliteServiceSubTipoMuestraEnt.GetAll();
            _tiposQAQC = _tiposQAQC.OrderBy(x => x.vDescripcion).ToList();
            this._tiposQAQC = _tiposQAQC.ToObservableCollection();

            #region  Prospecto combo cargar
            // Only prospects of the current project are kept here, active or not, unlike
            // FillProspectos, which also requires bActivo.
            var _prospectos = await _sqliteServiceProspectoEnt.GetAll();
            _prospectos = _prospectos.
                Where(x => x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto)
                .OrderBy(x => x.vDescripcion).ToList();
            // The placeholder is added after the project filter because it has no iIdProyecto and
            // would otherwise be dropped. Re-sorting places it alphabetically by its text, not
            // necessarily first.
            _prospectos.Add(new ProspectoEnt
            {
                vDescripcion = Idiomas.MsgInitPicker,
                bActivo = true
            });
            this.Prospectos = _prospectos
                .OrderBy(x => x.vDescripcion).ToObservableCollection();
            #endregion
        }

        /// <summary>
        /// Builds the picker in three groups, and their order is the order shown. First come Lista1
        /// types other than the two QAQC types, then QAQCExploracion under Lista1 or QAQCChip under
        /// any intake list, then the Lista3 entry with id 3.
        /// </summary>
        async Task FillTiposMuestra()
        {
            var _tiposMuestra = new List<TipoMuestraEnt>();

            var _tiposMuestras_Lista1 = await _sqliteServiceTipoMuestraEnt.GetAll();

            #region Lista de QAQC validos

            var reference =
                _tiposMuestras_Lista1.Where(x =>
                    x.iIdTipoMuestraIngreso == (long)EnumTipoMuestra.Lista1 &&
                    x.iIdTipoMuestra != (long)EnumTipoMuestra.QAQCExploracion &&
                    x.iIdTipoMuestra != (long)EnumTipoMuestra.QAQCChip
                ).ToList();
            _tiposMuestra.AddRange(reference);

            var chip =
                _tiposMuestras_Lista1.Where(x =>
                    (x.iIdTipoMuestraIngreso == (long)EnumTipoMuestra.Lista1 &&
                    x.iIdTipoMuestra == (long)EnumTipoMuestra.QAQCExploracion) ||
                    x.iIdTipoMuestra == (long)EnumTipoMuestra.QAQCChip
                ).ToList();
            _tiposMuestra.AddRange(chip);

            var duplicado =
                _tiposMuestras_Lista1.Where(x =>
                    x.iIdTipoMuestraIngreso == (long)EnumTipoMuestra.Lista3
                    && x.iIdTipoMuestra == 3
                ).ToList();
            _tiposMuestra.AddRange(duplicado);
            #endregion

            TiposMuestra = _tiposMuestra.ToObservableCollection();

            // Preselects the Lista3 entry with id 3. Because this goes through the property, the
            // SelectedTipoMuestra setter runs and sets the panel visibility for it.
            SelectedTipoMuestra = _tiposMuestra.Where(x =>
                x.iIdTipoMuestraIngreso == (long)EnumTipoMuestra.Lista3
                && x.iIdTipoMuestra == 3
                ).FirstOrDefault();

            // If no such entry exists, the selection stays null and TipoMuestraText keeps its
            // previous value.
            if (SelectedTipoMuestra != null)
            {
                TipoMuestraText = SelectedTipoMuestra.vDescripcion;
            }

        }

        /// <summary>
        /// The placeholder gets the current project id and bActivo so that it survives the filter
        /// below. FillAllTiposQAQC also assigns Prospectos, so whichever of the two runs last
        /// decides the list.
        /// </summary>
        async Task FillProspectos()
        {
            var _prospectos = await _sqliteServiceProspectoEnt.GetAll();
            _prospectos.Add(new ProspectoEnt
            {
                vAbreviatura = "--",
                vDescripcion = Idiomas.MsgInitPicker,
                bActivo = true,
                iIdProyecto = Variables.CurrentProyecto.iIdProyecto
            });

            this.Prospectos = _prospectos.
                Where(x => x.bActivo &&
                x.iIdProyecto == Variables.CurrentProyecto.iIdProyecto).
                OrderBy(x => x.vDescripcion).ToObservableCollection();
        }

        #endregion

        #region Commands

        /// <summary>
        /// Each command is created on first access and cached in its backing field, so bindings
        /// keep receiving the same instance.
        /// </summary>
        public ICommand SaveCommand =>
            _saveCommand ?? (_saveCommand = new Command(async () => await SaveCommandExecute()));

        public ICommand DeleteCommand =>
            _deleteCommand ?? (_deleteCommand = new Command(async () => await DeleteCommandExecute()));

        /// <summary>
        /// Hides the base FinishCommand with new. Only access through this type gets the version
        /// that pushes a ListSearchSondajePage.
        /// </summary>
        new public ICommand FinishCommand =>
_finishCommand ?? (_finishCommand = new Command(async () => await page.Navigation.PushAsync(new ListSearchSondajePage())));

        #endregion

        #region Props


        public string Desde
        {
            get => desde;
            set => SetProperty(ref desde, value);
        }

        /// <summary>
        /// Longitud is recomputed only when Hasta is set, not when Desde changes, so Desde has to
        /// be set first. For example, Desde "10.5" and Hasta "12" give Longitud "1.500", while
        /// Hasta "8" with Desde "10" gives "-2.000".
        /// </summary>
        public string Hasta
        {
            get => hasta;
            set
            {
                SetProperty(ref hasta, value);
                if (!string.IsNullOrEmpty(Desde) && !string.IsNullOrEmpty(Hasta) && Desde.IsNumber() && Hasta.IsNumber())
                {
                    // Both strings go through ParseCultureString before double.Parse. The result
                    // is formatted with three decimals in the current culture.
                    var _longitud = double.Parse(Hasta.ParseCultureString()) - double.Parse(Desde.ParseCultureString());
                    Longitud = string.Format("{0:0.000}", _longitud);
                }

            }
        }

        public string Longitud
        {
            get => longitud;
            set => SetProperty(ref longitud, value);
        }

        public ObservableCollection<TipoMuestraEnt> TiposMuestra
        {
            get => tiposMuestra;
            set => SetProperty(ref tiposMuestra, value);
        }

        /// <summary>
        /// The setter makes one of three panels visible depending on the chosen type. Setting it to
        /// null leaves the visibility flags as they were.
        /// </summary>
        public TipoMuestraEnt SelectedTipoMuestra
        {
            get => selectedTipoMuestra;
            set
            {
                SetProperty(ref selectedTipoMuestra, value);

                if (selectedTipoMuestra != null)
                {
                    #region
                    // Lista1 types Muestra, Canaleta and Duplicado show the duplicate panel.
                    if (selectedTipoMuestra.iIdTipoMuestraIngreso == (long)EnumTipoMuestra.Lista1 &&
                        (
                        selectedTipoMuestra.iIdTipoMuestra == (long)EnumTipoMuestra.Muestra ||
                        selectedTipoMuestra.iIdTipoMuestra == (long)EnumTipoMuestra.Canaleta ||
                        selectedTipoMuestra.iIdTipoMuestra == (long)EnumTipoMuestra.Duplicado
                        )
                        )
                    {
                        IsVisibleSondaje = false;
                        IsVisibleDuplicado = true;
                        IsVisibleQaqcBlanco = false;

                    }
                    else if (selectedTipoMuestra.iIdTipoMuestraIngreso == (long)EnumTipoMuestra.Lista1 &&
                        (
                        selectedTipoMuestra.iIdTipoMuestra == (long)EnumTipoMuestra.QAQCExploracion ||
                        selectedTipoMuestra.iIdTipoMuestra == (long)EnumTipoMuestra.QAQCChip
                        ))
                    {
                        if (_tiposQAQC != null)
                        {
                            var subTiposMuestra = _tiposQAQC
                                .Where(x => x.iIdTipoMuestra == selectedTipoMuestra.iIdTipoMuestra).ToList();

                            // Clear empties the old collection instance before it is replaced, so
                            // anything still holding that instance sees it empty.
                            TiposQAQC.Clear();
                            TiposQAQC = subTiposMuestra
                                .ToObservableCollection();

                            // The previous subtype may belong to another type, so the selection
                            // and its text are reset. The validation then requires a new pick.
                            SelectedTiposQAQC = null;
                            TipoQAQCText = string.Empty;
                        }

                        IsVisibleSondaje = false;
                        IsVisibleDuplicado = false;
                        IsVisibleQaqcBlanco = true;
                    }
                    else
                    {
                        IsVisibleSondaje = true;
                        IsVisibleDuplicado = false;
                        IsVisibleQaqcBlanco = false;

                    }

                    #endregion
                }
            }
        }

        public ObservableCollection<ProspectoEnt> Prospectos
        {
            get =>
                prospectos;
            set =>
                SetProperty(ref prospectos, value);
        }

        public ProspectoEnt SelectedProspecto
        {
            get =>
                selectedProspecto;
            set =>
                SetProperty(ref selectedProspecto, value);
        }

        public string Observacion
        {
            get => observacion;
            set => SetProperty(ref observacion, value);
        }






        public string Comentario
        {
            get => comentario;
            set => SetProperty(ref comentario, value);
        }

        public ObservableCollection<SubTipoMuestraEnt> TiposQAQC
        {
            get => tiposQAQC;
            set => SetProperty(ref tiposQAQC, value);
        }

        /// <summary>
        /// Reset to null whenever a QAQC sample type is chosen. ValidateMuestraControlEstandar_Old
        /// rejects a null value.
        /// </summary>
        public SubTipoMuestraEnt SelectedTiposQAQC
        {
            get => selectedTiposQAQC;
            set => SetProperty(ref selectedTiposQAQC, value);
        }

        public ObservableCollection<SistemaPrefijoEnt> TiposRegistro
        {
            get => tiposRegistro;
            set => SetProperty(ref tiposRegistro, value);
        }

        /// <summary>
        /// Fills Opciones with the prefixes whose parent is the chosen one, which needs Prefijos
        /// from FillTiposRegistro. Only when auxTipo is set and differs from the choice is the
        /// first option auto-selected, and that triggers navigation through SelectedOpcion.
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
                    {
                        SelectedOpcion = opciones.FirstOrDefault();
                    }

                }
            }
        }

        public ObservableCollection<SistemaPrefijoEnt> Opciones
        {
            get => opciones;
            set => SetProperty(ref opciones, value);
        }

        /// <summary>
        /// aux remembers the last option navigated for. Setting the same option again does nothing,
        /// and null leaves aux unchanged. A different non-null option is stored in aux and then
        /// passed to NavigateTo.ToSondajePage with CurrentSondaje.
        /// </summary>
        public SistemaPrefijoEnt SelectedOpcion
        {
            get => selectedOpcion;
            set
            {
                SetProperty(ref selectedOpcion, value);

                if (aux != SelectedOpcion)
                {
                    if (SelectedOpcion != null)
                    {
                        aux = SelectedOpcion;

                        NavigateTo.ToSondajePage(page, SelectedOpcion, CurrentSondaje);
                    }
                }
            }
        }

        public string VSondaje
        {
            get
            {
                return vSondaje;
            }
            set
            {
                SetProperty<string>(ref vSondaje, value);
            }
        }

        /// <summary>
        /// FillTiposMuestra also sets this from the preselected type's description.
        /// </summary>
        public string TipoMuestraText
        {
            get
            {
                return tipoMuestraText;
            }
            set
            {
                SetProperty<string>(ref tipoMuestraText, value);
            }
        }


        /// <summary>
        /// Cleared by the SelectedTipoMuestra setter whenever the QAQC subtype list is re-filtered.
        /// </summary>
        public string TipoQAQCText
        {
            get
            {
                return tipoQAQCText;
            }
            set
            {
                SetProperty<string>(ref tipoQAQCText, value);
            }
        }
        public string VetaText
        {
            get
            {
                return vetaText;
            }
            set
            {
                SetProperty<string>(ref vetaText, value);
            }
        }

        #endregion
        #region Funciones auxiliares
        /// <summary>
        /// Returns "iDesde-iHasta" for the last range that contains iMuestra, with both ends
        /// inclusive, or an empty string if none does. For example, ranges 1-10 and 5-20 with
        /// iMuestra 7 give "5-20". A null iMuestra makes every lifted comparison false, so the
        /// result is empty.
        /// </summary>
        public string getTramos(long? iMuestra, List<DespachoTramoEnt> tramos)
        {
            String tramoAux = String.Empty;
            foreach (DespachoTramoEnt tramo in tramos)
            {
                if (tramo.iDesde <= iMuestra && tramo.iHasta >= iMuestra)
                {
                    tramoAux = tramo.iDesde.ToString() + "-" + tramo.iHasta.ToString();
                }
            }
            return tramoAux;
        }
        #endregion
    }
}
