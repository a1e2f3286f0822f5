/*
 * Keeps TarjetaMineralogiaEnt rows in the app's local SQLite database through sqlite-net's async
 * API, looked up by iIdTarjetaMineralogia or by iIdMuestra. Each instance opens its own connection
 * to the path from the platform IPathService. Every method except Remove runs inside a static lock
 * shared by all instances of the class. CreateDatabaseAsync creates the table, so it must run
 * first on a new database file.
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
    public class SqliteServiceTarjetaMineralogiaEnt : ISqliteService<TarjetaMineralogiaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so separate instances of this class, each on its own connection, still wait for
        /// one another.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceTarjetaMineralogiaEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<TarjetaMineralogiaEnt>().ConfigureAwait(false);
            }
        }

        public async Task<TarjetaMineralogiaEnt> Get(TarjetaMineralogiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only iIdTarjetaMineralogia is read from the argument. The stored row is
                // returned, or null when none has it.
                return await _sqlCon.Table<TarjetaMineralogiaEnt>().Where(x => x.iIdTarjetaMineralogia == item.iIdTarjetaMineralogia).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<TarjetaMineralogiaEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<TarjetaMineralogiaEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(TarjetaMineralogiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Upsert: a missing id is inserted; otherwise UpdateAsync overwrites the row with
                // the same primary key.
                var itemExist = await _sqlCon.Table<TarjetaMineralogiaEnt>().Where(x => x.iIdTarjetaMineralogia == item.iIdTarjetaMineralogia).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<TarjetaMineralogiaEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Rows are added as given, without Insert's existence check.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The only method of this class that takes no lock.
        /// </summary>
        public async Task Remove(TarjetaMineralogiaEnt item)
        {
            var existingItem = await _sqlCon.Table<TarjetaMineralogiaEnt>().Where(x => x.iIdTarjetaMineralogia == item.iIdTarjetaMineralogia).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes only when a row with this iIdTarjetaMineralogia already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(TarjetaMineralogiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The stored row is only checked for. Its columns are replaced by the argument's.
                var existingItem = await _sqlCon.Table<TarjetaMineralogiaEnt>().Where(x => x.iIdTarjetaMineralogia == item.iIdTarjetaMineralogia).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The card record of one sample; null when the sample has none.
        /// </summary>
        public async Task<TarjetaMineralogiaEnt> GetByMuestra(Guid iIdMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // With several rows for one iIdMuestra, which one comes back is not fixed, because
                // the query has no OrderBy.
                return await _sqlCon.Table<TarjetaMineralogiaEnt>().Where(x => x.iIdMuestra == iIdMuestra).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }
    }
}
