/*
 * Fills in the lithology topic for the shared interval table list: its SQLite tables, server call,
 * pages and texts. Offline rows get three names from separate catalogues (lithology, subtype and
 * composition), and only the lithology row sets the colour. The base view model calls these
 * overrides while loading in OnAppearing, when opening the digital log, and when copying another
 * version's intervals into the current one.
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
    /// Table list of the lithology intervals of CurrentSondaje for its current version.
    /// </summary>
    public class ListEnvioSondajesLitologiaViewModel : ListEnvioSondajesLogueoViewModel<LogueoLitologiaEnt>
    {
        #region Variables

        /// <summary>
        /// The interval table, also the base's SqliteServiceLogueo for the offline copy.
        /// </summary>
        SqliteServiceLogueoLitologiaEnt _sqliteServiceLogueoLitologiaEnt;
        /// <summary>
        /// This and the next two catalogues are read only by CargarNombres.
        /// </summary>
        SqliteServiceLitologiaEnt _sqliteServiceLitologiaEnt;
        SqliteServiceLitologiaSubtipoEnt _sqliteServiceLitologiaSubtipoEnt;
        SqliteServiceLitologiaComposicionEnt _sqliteServiceLitologiaComposicionEnt;

        #endregion

        public ListEnvioSondajesLitologiaViewModel(Page page) : base(page)
        {
            _sqliteServiceLogueoLitologiaEnt = new SqliteServiceLogueoLitologiaEnt();
            _sqliteServiceLitologiaEnt = new SqliteServiceLitologiaEnt();
            _sqliteServiceLitologiaSubtipoEnt = new SqliteServiceLitologiaSubtipoEnt();
            _sqliteServiceLitologiaComposicionEnt = new SqliteServiceLitologiaComposicionEnt();
        }

        #region Tema

        protected override string NombrePaginaLista => nameof(ListEnvioSondajesLitologiaPage);
        /// <summary>
        /// Option id taken from the basic logging-type enum; OnAppearing selects the option with
        /// this id after setting aux to it, so no navigation follows.
        /// </summary>
        protected override long IdOpcionLogueo => (int)TipoLogueoBasicoEnum.IngresarLitologiaDigital;
        protected override ISqliteService<LogueoLitologiaEnt> SqliteServiceLogueo => _sqliteServiceLogueoLitologiaEnt;

        protected override Page CrearPaginaLista() => new ListEnvioSondajesLitologiaPage(CurrentSondaje);
        protected override Page CrearPaginaEdicion(LogueoLitologiaEnt tramo) => new EnvioSondajesLitologiaPage(CurrentSondaje, tramo, null);
        /// <summary>
        /// EscalaText reaches the digital page after the base has set it to 200 when it was zero or
        /// less.
        /// </summary>
        protected override Page CrearPaginaDigital(EnviarSondajesEnt envioSondaje) => new ListEnvioSondajesLitologiaDigitalPage(CurrentSondaje, envioSondaje, CurrentSondaje.EscalaText);

        protected override Task<List<LogueoLitologiaEnt>> GetTramosServidor(double fVersion) => processDataServer.GetAllLogueoLitologiaVersion(Variables.CurrentSede, CurrentSondaje.iIdSondaje.ToString(), fVersion, "es-PE");
        /// <summary>
        /// Rows of every version; LoadItems and the offline copy filter them by fVersion.
        /// </summary>
        protected override Task<List<LogueoLitologiaEnt>> GetTramosLocales() => _sqliteServiceLogueoLitologiaEnt.GetBySondaje(CurrentSondaje.iIdSondaje.Value);
        protected override void AsignarTramos(EnviarSondajesEnt envioSondaje, List<LogueoLitologiaEnt> tramos) => envioSondaje.SondajesLogueoLitologia = tramos;

        /// <summary>
        /// Names and colour come from the lithology catalogues.
        /// </summary>
        protected override async Task CargarNombres(LogueoLitologiaEnt item)
        {
            // The three lookups are independent: a missing lithology does not stop the subtype and
            // composition names.
            var litologia = await _sqliteServiceLitologiaEnt.Get(new LitologiaEnt() { iIdLitologia = item.iIdLitologia });
            if (litologia != null)
            {
                item.litologiaName = litologia.vAbreviatura;
                // Example: channels 0, 0, 255 give #0000FF.
                AsignarColor(item, litologia.fColorR, litologia.fColorG, litologia.fColorB);
            }

            // A subtype or composition that is not found leaves its name unset.
            var subTipo = await _sqliteServiceLitologiaSubtipoEnt.Get(new LitologiaSubtipoEnt() { iIdLitologiaSubtipo = item.iIdLitologiaSubtipo });
            if (subTipo != null)
            {
                item.subTipoName = subTipo.vAbreviatura;
            }

            var composicion = await _sqliteServiceLitologiaComposicionEnt.Get(new LitologiaComposicionEnt() { iIdLitologiaComposicion = item.iIdLitologiaComposicion });
            if (composicion != null)
            {
                item.composicionName = composicion.vAbreviatura;
            }
        }

        /// <summary>
        /// Each copied row gets a new Guid before it is inserted or sent for the current version.
        /// </summary>
        protected override void AsignarNuevoId(LogueoLitologiaEnt tramo) => tramo.iIdLogueoLitologia = Guid.NewGuid();

        #endregion

        public string TitCopiarTemaLitologia => $"{Idiomas.TitCopiarTema} {Idiomas.TitLitologia}";
        //para la tabla
        public string TitLitologia => Idiomas.TitLitologia;
        public string TitSubTipo => Idiomas.TitSubTipo;
        public string TitComposicion => Idiomas.TitComposicion;
        public string TitObservacion => Idiomas.TitObservacion;
    }
}
