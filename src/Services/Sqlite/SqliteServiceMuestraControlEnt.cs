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
    public class SqliteServiceMuestraControlEnt : ISqliteService<MuestraControlEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceMuestraControlEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<MuestraControlEnt>().ConfigureAwait(false);
            }
        }

        public async Task<MuestraControlEnt> Get(MuestraControlEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraControlEnt>().Where(x => x.iIdMuestraControl == item.iIdMuestraControl).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<MuestraControlEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraControlEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(MuestraControlEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<MuestraControlEnt>().Where(x => x.iIdMuestraControl == item.iIdMuestraControl).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<MuestraControlEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(MuestraControlEnt item)
        {
            var existingItem = await _sqlCon.Table<MuestraControlEnt>().Where(x => x.iIdMuestraControl == item.iIdMuestraControl).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.ExecuteAsync("DELETE FROM MuestraControl");
            }
        }

        /// <summary>
        /// Writes only when a row with this iIdMuestraControl already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(MuestraControlEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var existingItem = await _sqlCon.Table<MuestraControlEnt>().Where(x => x.iIdMuestraControl == item.iIdMuestraControl).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlinks the stored control sample from its shipment (iIdDespacho set to null).
        /// </summary>
        public async Task DesasociarDespacho(MuestraControlEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemGet = await _sqlCon.Table<MuestraControlEnt>().Where(x => x.iIdMuestraControl == item.iIdMuestraControl).FirstOrDefaultAsync().ConfigureAwait(false);
                if (itemGet != null)
                {
                    itemGet.iIdDespacho = null;
                    await _sqlCon.UpdateAsync(itemGet).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// The control samples of one shipment. The result is a List, which General.cs relies on
        /// when it casts it back with "as List".
        /// </summary>
        public async Task<IList<MuestraControlEnt>> GetAllByDespacho(Guid iIdDespacho)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraControlEnt>().Where(x => x.iIdDespacho == iIdDespacho).ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Pie chart of a shipment: its samples (Muestra) and control samples (MuestraControl)
        /// counted by sample type. Each row carries the type abbreviation in TipoMuestra and the
        /// count in fVersion, which is what ListEnvioMuestrasDespachoTramoViewModel reads.
        /// </summary>
        public async Task<List<MuestraControlEnt>> GetAllByDespachoPie(Guid iIdDespacho)
        {
            string vQuery = "select T.vAbreviatura as TipoMuestra, count(*) as fVersion from " +
                "(select iIdTipoMuestra as iIdTipo from Muestra where iIdDespacho = ? " +
                "union all select iIdTipoMuestraControl as iIdTipo from MuestraControl where iIdDespacho = ?) M " +
                "left join TipoMuestra T on T.iIdTipoMuestra = M.iIdTipo " +
                "group by M.iIdTipo, T.vAbreviatura order by M.iIdTipo";
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.QueryAsync<MuestraControlEnt>(vQuery, iIdDespacho, iIdDespacho).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The control sample whose original (precedent) sample is iIdMuestra; null when none.
        /// </summary>
        public async Task<MuestraControlEnt> GetByIdMuestra(Guid iIdMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraControlEnt>().Where(x => x.iIdMuestra == iIdMuestra).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The control sample with the number item.vMuestraControl; null when none.
        /// </summary>
        public async Task<MuestraControlEnt> GetByMuestra(MuestraControlEnt item)
        {
            return await GetByMuestra(item.vMuestraControl);
        }

        /// <summary>
        /// The control sample with this number (vMuestraControl); null when none.
        /// </summary>
        public async Task<MuestraControlEnt> GetByMuestra(string vMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraControlEnt>().Where(x => x.vMuestraControl == vMuestra).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }
    }
}
