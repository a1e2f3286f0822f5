/*
 * Keeps SondajeCollarEnt rows in the local SQLite database; each row is linked to a hole by
 * iIdSondaje and found singly by iIdSondajeCollar. A hole can hold several rows, which
 * GetBySondaje returns ordered by fVersion and DeleteBySondaje removes together. Every method but
 * Remove awaits the static Mutex, which serialises calls through all instances of this class.
 * CreateDatabaseAsync only creates the table, so existing rows are kept.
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
    public class SqliteServiceSondajeCollarEnt : ISqliteService<SondajeCollarEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceSondajeCollarEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // There is no drop here, so rows already stored stay across calls.
                await _sqlCon.CreateTableAsync<SondajeCollarEnt>().ConfigureAwait(false);
            }
        }

        public async Task<SondajeCollarEnt> Get(SondajeCollarEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeCollarEnt>().Where(x => x.iIdSondajeCollar == item.iIdSondajeCollar).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<SondajeCollarEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeCollarEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(SondajeCollarEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The check and the write share one hold of the lock; a known iIdSondajeCollar is
                // overwritten and an unknown one is inserted.
                var itemExist = await _sqlCon.Table<SondajeCollarEnt>().Where(x => x.iIdSondajeCollar == item.iIdSondajeCollar).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<SondajeCollarEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(SondajeCollarEnt item)
        {
            // Deletes the stored row found by iIdSondajeCollar. It does not acquire Mutex, which
            // lets DeleteBySondaje call it while holding the lock.
            var existingItem = await _sqlCon.Table<SondajeCollarEnt>().Where(x => x.iIdSondajeCollar == item.iIdSondajeCollar).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes only when a row with this iIdSondajeCollar already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(SondajeCollarEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The lookup serves only as the existence check; the write sends all values of
                // item, not just the changed ones.
                var existingItem = await _sqlCon.Table<SondajeCollarEnt>().Where(x => x.iIdSondajeCollar == item.iIdSondajeCollar).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task<List<SondajeCollarEnt>> GetBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Sorted by ascending fVersion, so for a hole with versions 1 and 2 the row with
                // version 1 comes first.
                return await _sqlCon.Table<SondajeCollarEnt>().Where(x => x.iIdSondaje == iIdSondaje).OrderBy(x => x.fVersion).ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes every row of the hole (all versions), one at a time and without a transaction.
        /// </summary>
        public async Task DeleteBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The rows are loaded into a list first and then deleted one by one through
                // Remove, so a failure part way through leaves the earlier rows deleted and the
                // rest stored.
                var items = await _sqlCon.Table<SondajeCollarEnt>().Where(x => x.iIdSondaje == iIdSondaje).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    await Remove(item);
                }
            }
        }
    }
}
