/*
 * Keeps SondajeCaracteristicaEnt rows in the local SQLite database; each row is tied to a hole
 * through iIdSondaje, and single rows are looked up by iIdSondajeCaracteristica. All methods
 * except Remove hold the static Mutex, so calls through any instance of this class run one after
 * another. Unlike the services that drop their table, CreateDatabaseAsync here only creates it, so
 * stored rows survive. Rows are read back per hole sorted by fDesde and removed per hole through
 * Remove.
 */
using DrameVia.Helpers;
using DrameVia.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceSondajeCaracteristicaEnt : ISqliteService<SondajeCaracteristicaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceSondajeCaracteristicaEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // CreateTableAsync leaves an existing table and its rows in place, so this can run
                // on every start.
                await _sqlCon.CreateTableAsync<SondajeCaracteristicaEnt>().ConfigureAwait(false);
            }
        }

        public async Task<SondajeCaracteristicaEnt> Get(SondajeCaracteristicaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeCaracteristicaEnt>().Where(x => x.iIdSondajeCaracteristica == item.iIdSondajeCaracteristica).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<SondajeCaracteristicaEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeCaracteristicaEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(SondajeCaracteristicaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<SondajeCaracteristicaEnt>().Where(x => x.iIdSondajeCaracteristica == item.iIdSondajeCaracteristica).FirstOrDefaultAsync();
                // Upsert by iIdSondajeCaracteristica: a missing row is inserted, otherwise the
                // stored row is overwritten with item.
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<SondajeCaracteristicaEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Adds the list as given, with no check for ids that are already stored.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(SondajeCaracteristicaEnt item)
        {
            var existingItem = await _sqlCon.Table<SondajeCaracteristicaEnt>().Where(x => x.iIdSondajeCaracteristica == item.iIdSondajeCaracteristica).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes only when a row with this iIdSondajeCaracteristica already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(SondajeCaracteristicaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Unlike Insert, this does not create a missing row.
                var existingItem = await _sqlCon.Table<SondajeCaracteristicaEnt>().Where(x => x.iIdSondajeCaracteristica == item.iIdSondajeCaracteristica).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task<List<SondajeCaracteristicaEnt>> GetBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Sorted by ascending fDesde, so rows come back in interval order; for example,
                // rows starting at 12.5 and 3.0 are returned as 3.0 then 12.5.
                return await _sqlCon.Table<SondajeCaracteristicaEnt>().Where(x => x.iIdSondaje == iIdSondaje).OrderBy(x => x.fDesde).ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes every row of the hole (all versions), one at a time and without a transaction.
        /// </summary>
        public async Task RemoveBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The whole list is read under the lock before any delete runs, so the deletions
                // do not change what the loop iterates over.
                var items = await _sqlCon.Table<SondajeCaracteristicaEnt>().Where(x => x.iIdSondaje == iIdSondaje).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    // Remove takes no lock itself, so it can run here while this method holds
                    // Mutex; each row is deleted in its own statement.
                    await Remove(item);
                }
            }
        }
    }
}
