/*
 * Stores the breccia-lithology log rows (LogueoLitologiaBrechaEnt) in the local SQLite database,
 * identified by iIdLogueoLitologiaBrecha and grouped by iIdSondaje and fVersion. The constructor
 * opens an async connection to the database path from IPathService. Every method but Remove holds
 * the static Mutex while it works, which serializes all instances of this class. Besides the
 * single-row operations, it can switch bActivo for one hole and version, return a hole's rows
 * sorted by depth, and delete all of a hole's rows.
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
    public class SqliteServiceLogueoLitologiaBrechaEnt : ISqliteService<LogueoLitologiaBrechaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static lock for every instance of this class; Remove does not take it, which is what
        /// lets RemoveBySondaje call Remove.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLogueoLitologiaBrechaEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Creates the table only if it does not exist, so stored rows are kept.
                await _sqlCon.CreateTableAsync<LogueoLitologiaBrechaEnt>().ConfigureAwait(false);
            }
        }

        public async Task<LogueoLitologiaBrechaEnt> Get(LogueoLitologiaBrechaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Matches on item.iIdLogueoLitologiaBrecha alone; returns null if absent.
                return await _sqlCon.Table<LogueoLitologiaBrechaEnt>().Where(x => x.iIdLogueoLitologiaBrecha == item.iIdLogueoLitologiaBrecha).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<LogueoLitologiaBrechaEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<LogueoLitologiaBrechaEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(LogueoLitologiaBrechaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<LogueoLitologiaBrechaEnt>().Where(x => x.iIdLogueoLitologiaBrecha == item.iIdLogueoLitologiaBrecha).FirstOrDefaultAsync();
                // A missing id is inserted and an existing one updated, so at most one row per id
                // comes from this method.
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<LogueoLitologiaBrechaEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Bypasses the existence check Insert does for each item.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(LogueoLitologiaBrechaEnt item)
        {
            // Runs without the lock; does nothing for an unknown id.
            var existingItem = await _sqlCon.Table<LogueoLitologiaBrechaEnt>().Where(x => x.iIdLogueoLitologiaBrecha == item.iIdLogueoLitologiaBrecha).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets bActivo on every row of this hole and exact version (fVersion compared with ==).
        /// </summary>
        public async Task ChangeStateAllBySondajeVersion(Guid iIdSondaje, double fVersion, bool bEstado)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Other versions of the hole stay unchanged; since the comparison is exact, 0.1 +
                // 0.2 does not match a stored 0.3.
                var items = await _sqlCon.Table<LogueoLitologiaBrechaEnt>().Where(x => x.iIdSondaje == iIdSondaje && x.fVersion == fVersion).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    item.bActivo = bEstado;
                    // One UpdateAsync per row, so a failure part-way leaves the earlier rows
                    // already switched.
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
        }

        public async Task<List<LogueoLitologiaBrechaEnt>> GetBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // All versions of the hole, active or not, sorted by fDesde ascending: 7, 0.5 and
                // 2 come back as 0.5, 2, 7.
                return await _sqlCon.Table<LogueoLitologiaBrechaEnt>().Where(x => x.iIdSondaje == iIdSondaje).OrderBy(x => x.fDesde).ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes every row of the hole (all versions), one at a time and without a transaction.
        /// </summary>
        public async Task RemoveBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var items = await _sqlCon.Table<LogueoLitologiaBrechaEnt>().Where(x => x.iIdSondaje == iIdSondaje).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    // Since Remove does not take Mutex, calling it here under the held lock does
                    // not wait on itself; every row gets a fresh lookup by id before deletion.
                    await Remove(item);
                }
            }
        }
    }
}
