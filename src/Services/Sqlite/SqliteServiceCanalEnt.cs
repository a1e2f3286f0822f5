/*
 * Reads and writes CanalEnt channel rows in the local SQLite database. Each instance opens its own
 * connection on the IPathService path, and a static AsyncLock orders the calls of every instance;
 * Remove is the only member that does not take it. Lookups go by iIdCanal, and Get falls back to
 * the name vCanal. Insert and Update differ only in what they do with an unknown id: Insert adds
 * it and Update ignores it.
 */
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
    public class SqliteServiceCanalEnt : ISqliteService<CanalEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceCanalEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Creates the table only and keeps existing rows, unlike the drop-and-create in
                // SqliteServiceAlteracionIntensidadEnt.
                await _sqlCon.CreateTableAsync<CanalEnt>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Looks the channel up by iIdCanal, or by its name vCanal when no id is given (the
        /// duplicate-name check of EnvioCanalesCollarViewModel passes only vCanal).
        /// </summary>
        public async Task<CanalEnt> Get(CanalEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                if (item.iIdCanal == null)
                {
                    string vCanal = item.vCanal;
                    // When several channels share the name, whichever row SQLite returns first is
                    // used.
                    return await _sqlCon.Table<CanalEnt>().Where(x => x.vCanal == vCanal).FirstOrDefaultAsync();
                }
                return await _sqlCon.Table<CanalEnt>().Where(x => x.iIdCanal == item.iIdCanal).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<CanalEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<CanalEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(CanalEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Upsert: a missing id inserts, and an existing id replaces the whole stored row
                // with the values of item.
                var itemExist = await _sqlCon.Table<CanalEnt>().Where(x => x.iIdCanal == item.iIdCanal).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<CanalEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // No existence check, unlike Insert; an empty list inserts nothing.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(CanalEnt item)
        {
            // Runs without the Mutex, so it does not wait for other calls of this class.
            var existingItem = await _sqlCon.Table<CanalEnt>().Where(x => x.iIdCanal == item.iIdCanal).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes all rows with raw SQL against the table named Canal. Being async void, it may
        /// return before the delete finishes and gives the caller nothing to await.
        /// </summary>
        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.ExecuteAsync("DELETE FROM Canal");
            }
        }

        /// <summary>
        /// Writes only when a row with this iIdCanal already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(CanalEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var existingItem = await _sqlCon.Table<CanalEnt>().Where(x => x.iIdCanal == item.iIdCanal).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Like SqliteServiceDespachoEnt.UpdateExportado, this sets bExportado to false so the record
        /// is picked up again by the next upload; an unknown id is ignored.
        /// </summary>
        public async Task UpdateExportado(Guid iIdCanal)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemGet = await _sqlCon.Table<CanalEnt>().Where(x => x.iIdCanal == iIdCanal).FirstOrDefaultAsync().ConfigureAwait(false);
                if (itemGet != null)
                {
                    // Only the flag is changed, on the row read back from the table, so the other
                    // columns keep their stored values and not those of any in-memory copy the
                    // caller holds.
                    itemGet.bExportado = false;
                    await _sqlCon.UpdateAsync(itemGet).ConfigureAwait(false);
                }
            }
        }
    }
}
