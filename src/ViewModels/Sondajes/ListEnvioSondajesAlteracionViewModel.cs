/*
 * Fills in the alteration topic for the shared interval table list: its SQLite tables, server
 * call, pages and texts. The base view model drives the flow. OnAppearing loads rows through
 * GetTramosServidor when online, or through GetTramosLocales and CargarNombres offline.
 * AsignarTramos feeds the digital log and the version copy, and AsignarNuevoId gives copied rows
 * new keys.
 */
using DrameVia.Common;
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using DrameVia.Services.Sqlite;
using DrameVia.Views;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.ViewModels.Sondajes
{
    /// <summary>
    /// Table list of the alteration intervals of CurrentSondaje for its current version.
    /// </summary>
    public class ListEnvioSondajesAlteracionViewModel : ListEnvioSondajesLogueoViewModel<LogueoAlteracionEnt>
    {
        #region Variables

        /// <summary>
        /// The topic's interval table, also handed to the base as SqliteServiceLogueo for the
        /// offline copy's removes and inserts.
        /// </summary>
        SqliteServiceLogueoAlteracionEnt _sqliteServiceLogueoAlteracionEnt;
        /// <summary>
        /// Alteration catalogue, read only by CargarNombres.
        /// </summary>
        SqliteServiceAlteracionEnt _sqliteServiceAlteracionEnt;

        #endregion

        public ListEnvioSondajesAlteracionViewModel(Page page) : base(page)
        {
            _sqliteServiceLogueoAlteracionEnt = new SqliteServiceLogueoAlteracionEnt();
            _sqliteServiceAlteracionEnt = new SqliteServiceAlteracionEnt();
        }

        #region Tema

        /// <summary>
        /// Written to CurrentSondaje.PreviusPage before the editor opens, and used in the
        /// version-change marker.
        /// </summary>
        protected override string NombrePaginaLista => nameof(ListEnvioSondajesAlteracionPage);
        /// <summary>
        /// OnAppearing sets aux to the option with this id before selecting it, so the options
        /// combo lands on this page without navigating away.
        /// </summary>
        protected override long IdOpcionLogueo => (long)SistemaPrefijoEnt.EnumSistemaPrefijo.SONDAJE_LOGUEO_ALTERACION;
        protected override ISqliteService<LogueoAlteracionEnt> SqliteServiceLogueo => _sqliteServiceLogueoAlteracionEnt;

        protected override Page CrearPaginaLista() => new ListEnvioSondajesAlteracionPage(CurrentSondaje);
        protected override Page CrearPaginaEdicion(LogueoAlteracionEnt tramo) => new EnvioSondajesAlteracionPage(CurrentSondaje, tramo, null);
        protected override Page CrearPaginaDigital(EnviarSondajesEnt envioSondaje) => new ListEnvioSondajesAlteracionDigitalPage(CurrentSondaje, envioSondaje, CurrentSondaje.EscalaText);

        protected override Task<List<LogueoAlteracionEnt>> GetTramosServidor(double fVersion) => processDataServer.GetAllLogueoAlteracionVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), fVersion, "es-PE");
        /// <summary>
        /// Returns rows of every version of the hole; the base keeps only those at
        /// CurrentSondaje.fVersion.
        /// </summary>
        protected override Task<List<LogueoAlteracionEnt>> GetTramosLocales() => _sqliteServiceLogueoAlteracionEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
        protected override void AsignarTramos(EnviarSondajesEnt envioSondaje, List<LogueoAlteracionEnt> tramos) => envioSondaje.SondajesLogueoAlteracion = tramos;

        /// <summary>
        /// Name and colour come from the alteration catalogue.
        /// </summary>
        protected override async Task CargarNombres(LogueoAlteracionEnt item)
        {
            // Without a first alteration id the row keeps the White placeholder and gets no name.
            if (item.iIdAlteracion1 != null)
            {
                var alteracion = await _sqliteServiceAlteracionEnt.Get(new AlteracionEnt() { iIdAlteracion = item.iIdAlteracion1 });
                if (alteracion != null)
                {
                    item.alteracion1Name = alteracion.vAbreviatura;
                    // Example: channels 255, 128, 0 give #FF8000; if any channel is null the
                    // colour stays White.
                    AsignarColor(item, alteracion.fColorR, alteracion.fColorG, alteracion.fColorB);
                }
            }
        }

        protected override void AsignarNuevoId(LogueoAlteracionEnt tramo) => tramo.iIdLogueoAlteracion = Guid.NewGuid();

        #endregion

        public string TitCopiarTemaAlteracion => $"{Idiomas.TitCopiarTema} {Idiomas.TitAlteracion}";
        //para la tabla
        public string TitAlteracion => Idiomas.TitAlteracion;
    }
}
