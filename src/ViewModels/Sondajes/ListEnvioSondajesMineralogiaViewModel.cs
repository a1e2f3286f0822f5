/*
 * Adds the mineralogy theme to the generic drill-hole log list base. It supplies the pages for the
 * list, for editing one interval and for the digital view, and says where intervals are read: from
 * the server for one version, or from SQLite for the hole. It also says how a send unit receives
 * them. The base drives the flow and calls these members. Before an interval is shown,
 * CargarNombres fills its mineral name, zone texts and colour from the catalogues, and
 * AsignarNuevoId gives an interval a fresh Guid when the base asks for one.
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
    /// Table list of the mineralogy intervals of CurrentSondaje for its current version.
    /// </summary>
    public class ListEnvioSondajesMineralogiaViewModel : ListEnvioSondajesLogueoViewModel<LogueoMineralogiaEnt>
    {
        #region Variables

        /// <summary>
        /// All three services are created once in the constructor. The mineralogy service is also
        /// given to the base through SqliteServiceLogueo, so the base and this class read the same
        /// local table.
        /// </summary>
        SqliteServiceLogueoMineralogiaEnt _sqliteServiceLogueoMineralogiaEnt;
        SqliteServiceMineralEnt _sqliteServiceMineralEnt;
        SqliteServiceZonaMineralizadaEnt _sqliteServiceZonaMineralizadaEnt;

        #endregion

        public ListEnvioSondajesMineralogiaViewModel(Page page) : base(page)
        {
            _sqliteServiceLogueoMineralogiaEnt = new SqliteServiceLogueoMineralogiaEnt();
            _sqliteServiceMineralEnt = new SqliteServiceMineralEnt();
            _sqliteServiceZonaMineralizadaEnt = new SqliteServiceZonaMineralizadaEnt();
        }

        #region Tema

        protected override string NombrePaginaLista => nameof(ListEnvioSondajesMineralogiaPage);
        protected override long IdOpcionLogueo => 2678;
        protected override ISqliteService<LogueoMineralogiaEnt> SqliteServiceLogueo => _sqliteServiceLogueoMineralogiaEnt;

        protected override Page CrearPaginaLista() => new ListEnvioSondajesMineralogiaPage(CurrentSondaje);
        protected override Page CrearPaginaEdicion(LogueoMineralogiaEnt tramo) => new EnvioSondajesMineralogiaPage(CurrentSondaje, tramo, null);
        /// <summary>
        /// The digital page also takes the hole's EscalaText, so CurrentSondaje must be set before
        /// the base asks for this page.
        /// </summary>
        protected override Page CrearPaginaDigital(EnviarSondajesEnt envioSondaje) => new ListEnvioSondajesMineralogiaDigitalPage(CurrentSondaje, envioSondaje, CurrentSondaje.EscalaText);

        /// <summary>
        /// The server returns only the intervals of fVersion, with the texts in the es-PE culture.
        /// </summary>
        protected override Task<List<LogueoMineralogiaEnt>> GetTramosServidor(double fVersion) => processDataServer.GetAllLogueoMineralogiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), fVersion, "es-PE");
        /// <summary>
        /// Local intervals are read by hole with no version filter; the synchronization upload
        /// filters the same call by fVersion itself. iIdSondaje.Value throws when the hole has no
        /// id.
        /// </summary>
        protected override Task<List<LogueoMineralogiaEnt>> GetTramosLocales() => _sqliteServiceLogueoMineralogiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
        protected override void AsignarTramos(EnviarSondajesEnt envioSondaje, List<LogueoMineralogiaEnt> tramos) => envioSondaje.SondajesLogueoMineralogia = tramos;

        /// <summary>
        /// Names and colour come from the mineral and mineralised-zone catalogues.
        /// </summary>
        protected override async Task CargarNombres(LogueoMineralogiaEnt item)
        {
            // Only the first mineral id is resolved. When the catalogue has no such row,
            // nameMineral1 keeps its previous value.
            var mineral = await _sqliteServiceMineralEnt.Get(new MineralEnt() { iIdMineral = item.iIdMineral1 });
            if (mineral != null)
            {
                item.nameMineral1 = mineral.vDescripcion;
            }

            // The colour of a mineralogy interval is the colour of its mineralised zone.
            var zonaMin = await _sqliteServiceZonaMineralizadaEnt.GetByID(new ZonaMineralizadaEnt() { iIdZonaMineralizada = item.iIdZonaMineralizada });
            // Without a zone row, the abbreviation, the description and the colour are all left
            // unchanged.
            if (zonaMin != null)
            {
                item.nameZonaMinAbreviatura = zonaMin.vAbreviatura;
                item.nameZonaMinDescripcion = zonaMin.vDescripcion;
                AsignarColor(item, zonaMin.fColorR, zonaMin.fColorG, zonaMin.fColorB);
            }
        }

        /// <summary>
        /// Each call gives a new Guid, so the interval never keeps the key it had before.
        /// </summary>
        protected override void AsignarNuevoId(LogueoMineralogiaEnt tramo) => tramo.iIdLogueoMineralogia = Guid.NewGuid();

        #endregion

        /// <summary>
        /// Example: a copy title and a mineralogy title are joined with a single space between
        /// them.
        /// </summary>
        public string TitCopiarTemaMineralogia => $"{Idiomas.TitCopiarTema} {Idiomas.TitMineralogia}";
        //para la tabla
        public string TitZonaMin => Idiomas.TitZonaMin;
        public string TitMineral => Idiomas.TitMineral;
    }
}
