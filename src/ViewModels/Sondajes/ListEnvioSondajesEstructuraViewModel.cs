/*
 * Fills in the structure topic for the shared interval table list: its SQLite tables, server call,
 * pages and texts. The base view model loads rows with GetTramosServidor online, or with
 * GetTramosLocales plus CargarNombres offline. It hands them to the digital log and the version
 * copy through AsignarTramos, and gives copies new keys with AsignarNuevoId.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Geologia;
using DrameVia.Services.Sqlite;
using DrameVia.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    /// <summary>
    /// Table list of the structure intervals of CurrentSondaje for its current version.
    /// </summary>
    public class ListEnvioSondajesEstructuraViewModel : ListEnvioSondajesLogueoViewModel<LogueoEstructuraEnt>
    {
        #region Variables

        SqliteServiceLogueoEstructuraEnt _sqliteServiceLogueoEstructuraEnt;
        /// <summary>
        /// Structure catalogue, read only by CargarNombres.
        /// </summary>
        SqliteServiceEstructuraEnt _sqliteServiceEstructuraEnt;

        #endregion

        public ListEnvioSondajesEstructuraViewModel(Page page) : base(page)
        {
            _sqliteServiceLogueoEstructuraEnt = new SqliteServiceLogueoEstructuraEnt();
            _sqliteServiceEstructuraEnt = new SqliteServiceEstructuraEnt();
        }

        #region Tema

        protected override string NombrePaginaLista => nameof(ListEnvioSondajesEstructuraPage);
        /// <summary>
        /// The enum value is cast to int and then widened to long; OnAppearing compares it with
        /// each option's iIdSistemaPrefijo.
        /// </summary>
        protected override long IdOpcionLogueo => (int)SistemaPrefijosDigitalizacionEnum.OpcionLogueoEstructuraSondaje;
        protected override ISqliteService<LogueoEstructuraEnt> SqliteServiceLogueo => _sqliteServiceLogueoEstructuraEnt;

        protected override Page CrearPaginaLista() => new ListEnvioSondajesEstructuraPage(CurrentSondaje);
        /// <summary>
        /// Opened from SelectedItem with the tapped row, or from AddCommandExecute with null for a
        /// new interval.
        /// </summary>
        protected override Page CrearPaginaEdicion(LogueoEstructuraEnt tramo) => new EnvioSondajesEstructuraPage(CurrentSondaje, tramo, null);
        protected override Page CrearPaginaDigital(EnviarSondajesEnt envioSondaje) => new ListEnvioSondajesEstructuraDigitalPage(CurrentSondaje, envioSondaje, CurrentSondaje.EscalaText);

        /// <summary>
        /// Server rows already carry names and colour; the base sorts them by fDesde and shows a
        /// null colour as White.
        /// </summary>
        protected override Task<List<LogueoEstructuraEnt>> GetTramosServidor(double fVersion) => processDataServer.GetAllLogueoEstructuraVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), fVersion, "es-PE");
        protected override Task<List<LogueoEstructuraEnt>> GetTramosLocales() => _sqliteServiceLogueoEstructuraEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
        protected override void AsignarTramos(EnviarSondajesEnt envioSondaje, List<LogueoEstructuraEnt> tramos) => envioSondaje.SondajesLogueoEstructura = tramos;

        /// <summary>
        /// Name and colour come from the structure catalogue.
        /// </summary>
        protected override async Task CargarNombres(LogueoEstructuraEnt item)
        {
            // The lookup runs even when iIdEstructura is null; a row with no catalogue match keeps
            // the White placeholder and no name.
            var estructura = await _sqliteServiceEstructuraEnt.Get(new EstructuraEnt() { iIdEstructura = item.iIdEstructura });
            if (estructura != null)
            {
                // The full description is shown here, not an abbreviation.
                item.nameEstructura = estructura.vDescripcion;
                AsignarColor(item, estructura.fColorR, estructura.fColorG, estructura.fColorB);
            }
        }

        /// <summary>
        /// A fresh Guid, so the inserted copies do not reuse the source version's keys.
        /// </summary>
        protected override void AsignarNuevoId(LogueoEstructuraEnt tramo) => tramo.iIdLogueoEstructura = Guid.NewGuid();

        #endregion

        public string TitCopiarTemaEstructura => $"{Idiomas.TitCopiarTema} {Idiomas.TitEstructura}";
        //para la tabla
        public string TitTipoEstructura => Idiomas.TitTipoEstructura;
    }
}
