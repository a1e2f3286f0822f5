using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceSondajeEnt : ISqliteService<SondajeEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceSondajeEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<SondajeEnt>().ConfigureAwait(false);
            }
        }

        public async Task<SondajeEnt> Get(SondajeEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                if (item.iIdSondaje == null)
                {
                    string vSondaje = item.vSondaje;
                    return await _sqlCon.Table<SondajeEnt>().Where(x => x.vSondaje == vSondaje).FirstOrDefaultAsync();
                }
                return await _sqlCon.Table<SondajeEnt>().Where(x => x.iIdSondaje == item.iIdSondaje).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<SondajeEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(SondajeEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<SondajeEnt>().Where(x => x.iIdSondaje == item.iIdSondaje).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<SondajeEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(SondajeEnt item)
        {
            var existingItem = await _sqlCon.Table<SondajeEnt>().Where(x => x.iIdSondaje == item.iIdSondaje).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Log tables whose name GetMaxLogueBySondaje and GetPorcAvance accept; any other name
        /// throws, so the name put into the SQL text is always one of these constants.
        /// </summary>
        private static readonly string[] TablasLogueo = { "LogueoLitologia", "LogueoAlteracion", "LogueoMineralogia", "LogueoEstructura", "SondajeRqd" };

        private static string GetTablaLogueo(string vTabla)
        {
            string tabla = TablasLogueo.FirstOrDefault(x => x == vTabla);
            if (tabla == null)
                throw new ArgumentException("Unknown log table: " + vTabla, nameof(vTabla));
            return tabla;
        }

        /// <summary>
        /// Writes only when a row with this iIdSondaje already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(SondajeEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var existingItem = await _sqlCon.Table<SondajeEnt>().Where(x => x.iIdSondaje == item.iIdSondaje).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Like SqliteServiceDespachoEnt.UpdateExportado, this sets bExportado to false so the hole
        /// is picked up again by the next upload; an unknown id is ignored.
        /// </summary>
        public async Task UpdateExportado(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemGet = await _sqlCon.Table<SondajeEnt>().Where(x => x.iIdSondaje == iIdSondaje).FirstOrDefaultAsync().ConfigureAwait(false);
                if (itemGet != null)
                {
                    itemGet.bExportado = false;
                    await _sqlCon.UpdateAsync(itemGet).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Moves the stored hole to version fVersion and sets bExportado to false.
        /// </summary>
        public async Task UpdateExportadoVersion(Guid iIdSondaje, double fVersion)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemGet = await _sqlCon.Table<SondajeEnt>().Where(x => x.iIdSondaje == iIdSondaje).FirstOrDefaultAsync().ConfigureAwait(false);
                if (itemGet != null)
                {
                    itemGet.fVersion = fVersion;
                    itemGet.bExportado = false;
                    await _sqlCon.UpdateAsync(itemGet).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// The local store keeps one Sondaje row per hole, so its versions are the stored row's
        /// fVersion plus every fVersion found in the hole's five log tables (the ones that
        /// General.AcutalizarSondajeVersion switches). Each version comes back as a copy of the
        /// stored row with fVersion set, in ascending order; an unknown hole gives an empty list.
        /// </summary>
        public async Task<IList<SondajeEnt>> GetAllVersionSondaje(Guid iIdSondaje)
        {
            string vQuery = "select fVersion from Sondaje where iIdSondaje = ? " +
                "union select fVersion from LogueoLitologia where iIdSondaje = ? " +
                "union select fVersion from LogueoLitologiaBrecha where iIdSondaje = ? " +
                "union select fVersion from LogueoAlteracion where iIdSondaje = ? " +
                "union select fVersion from LogueoMineralogia where iIdSondaje = ? " +
                "union select fVersion from LogueoEstructura where iIdSondaje = ? " +
                "order by fVersion";
            List<SondajeEnt> list = new List<SondajeEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var sondaje = await _sqlCon.Table<SondajeEnt>().Where(x => x.iIdSondaje == iIdSondaje).FirstOrDefaultAsync().ConfigureAwait(false);
                if (sondaje == null)
                    return list;

                List<double> versiones = await _sqlCon.QueryScalarsAsync<double>(vQuery, iIdSondaje, iIdSondaje, iIdSondaje, iIdSondaje, iIdSondaje, iIdSondaje).ConfigureAwait(false);
                foreach (double fVersion in versiones)
                {
                    var version = await _sqlCon.Table<SondajeEnt>().Where(x => x.iIdSondaje == iIdSondaje).FirstOrDefaultAsync().ConfigureAwait(false);
                    version.fVersion = fVersion;
                    list.Add(version);
                }
            }
            return list;
        }

        /// <summary>
        /// Final depth (fProfundidad) of the hole for this version, or 0 when the stored hole is at
        /// another version or has no depth, as the online branch of
        /// General.ObtenerProfundidadFinalSondaje does with the server's version list.
        /// </summary>
        public async Task<double> GetProfundidadFinal(Guid iIdSondaje, double fVersion)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var sondaje = await _sqlCon.Table<SondajeEnt>().Where(x => x.iIdSondaje == iIdSondaje && x.fVersion == fVersion).FirstOrDefaultAsync().ConfigureAwait(false);
                if (sondaje == null || sondaje.fProfundidad == null)
                    return 0;
                return sondaje.fProfundidad.Value;
            }
        }

        /// <summary>
        /// One row whose fMaxHasta is the deepest fHasta logged in vTabla ("LogueoLitologia",
        /// "LogueoAlteracion", "LogueoMineralogia", "LogueoEstructura" or "SondajeRqd") for the
        /// hole's current version; an empty list when nothing is logged.
        /// </summary>
        public async Task<IList<MuestraControlEnt>> GetMaxLogueBySondaje(Guid iIdSondaje, string vTabla)
        {
            string tabla = GetTablaLogueo(vTabla);
            string vQuery = "select max(L.fHasta) as fMaxHasta from " + tabla + " L " +
                "inner join Sondaje S on S.iIdSondaje = L.iIdSondaje and S.fVersion = L.fVersion " +
                "where L.iIdSondaje = ? group by L.iIdSondaje";
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.QueryAsync<MuestraControlEnt>(vQuery, iIdSondaje).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// One row whose dPorcAvance is the logged share of the hole's final depth for the log
        /// table tipo (same names as GetMaxLogueBySondaje), over the hole's current version:
        /// min(100, round(100 * sum(fHasta - fDesde) / fProfundidad, 2)), 0 when the hole has no
        /// depth. An unknown hole gives an empty list.
        /// </summary>
        public async Task<IList<MuestraControlEnt>> GetPorcAvance(Guid iIdSondaje, string tipo)
        {
            string tabla = GetTablaLogueo(tipo);
            string vQuery = "select ifnull(sum(fHasta - fDesde), 0) from " + tabla + " where iIdSondaje = ? and fVersion = ?";
            List<MuestraControlEnt> list = new List<MuestraControlEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var sondaje = await _sqlCon.Table<SondajeEnt>().Where(x => x.iIdSondaje == iIdSondaje).FirstOrDefaultAsync().ConfigureAwait(false);
                if (sondaje == null)
                    return list;

                double fLogueado = await _sqlCon.ExecuteScalarAsync<double>(vQuery, iIdSondaje, sondaje.fVersion).ConfigureAwait(false);
                double dPorcAvance = 0;
                if (sondaje.fProfundidad.HasValue && sondaje.fProfundidad.Value > 0)
                    dPorcAvance = Math.Min(100, Math.Round(100 * fLogueado / sondaje.fProfundidad.Value, 2));
                list.Add(new MuestraControlEnt { dPorcAvance = dPorcAvance });
            }
            return list;
        }

        /// <summary>
        /// Pie chart of a hole: its samples (Muestra) counted by sample type, with the type
        /// description in TipoMuestra and the count in iCantidad.
        /// </summary>
        public async Task<IList<MuestraControlEnt>> GetAllBySondajePie(Guid iIdSondaje)
        {
            string vQuery = "select T.vDescripcion as TipoMuestra, count(*) as iCantidad from Muestra M " +
                "left join TipoMuestra T on T.iIdTipoMuestra = M.iIdTipoMuestra " +
                "where M.iIdSondaje = ? group by M.iIdTipoMuestra, T.vDescripcion order by M.iIdTipoMuestra";
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.QueryAsync<MuestraControlEnt>(vQuery, iIdSondaje).ConfigureAwait(false);
            }
        }
    }
}
