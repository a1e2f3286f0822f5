/*
 * Keeps the lithology log rows (LogueoLitologiaEnt) in the local SQLite database, keyed by
 * iIdLogueoLitologia and grouped by iIdSondaje and fVersion. Each instance opens an async
 * connection to the database path given by IPathService. Every method except Remove awaits the
 * static Mutex first, so calls from all instances of this class never overlap. On top of the
 * per-row upsert, update and delete, it can set bActivo for all rows of one hole and version, list
 * a hole's rows by depth, and delete all of a hole's rows.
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
    public class SqliteServiceLogueoLitologiaEnt : ISqliteService<LogueoLitologiaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// One static lock for all instances of this class; Remove stays outside it, which
        /// RemoveBySondaje relies on.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLogueoLitologiaEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Without a drop, the table is created only when absent and its rows are
                // preserved.
                await _sqlCon.CreateTableAsync<LogueoLitologiaEnt>().ConfigureAwait(false);
            }
        }

        public async Task<LogueoLitologiaEnt> Get(LogueoLitologiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Uses only item.iIdLogueoLitologia; null when no row has it.
                return await _sqlCon.Table<LogueoLitologiaEnt>().Where(x => x.iIdLogueoLitologia == item.iIdLogueoLitologia).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<LogueoLitologiaEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<LogueoLitologiaEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(LogueoLitologiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<LogueoLitologiaEnt>().Where(x => x.iIdLogueoLitologia == item.iIdLogueoLitologia).FirstOrDefaultAsync();
                // Inserts when the id is new and otherwise overwrites the stored row with item, so
                // repeating an id keeps a single row.
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<LogueoLitologiaEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Each item is inserted as given, with no existence check.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(LogueoLitologiaEnt item)
        {
            // No lock is taken; an unknown id leaves the table as it is.
            var existingItem = await _sqlCon.Table<LogueoLitologiaEnt>().Where(x => x.iIdLogueoLitologia == item.iIdLogueoLitologia).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes only when a row with this iIdLogueoLitologia already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(LogueoLitologiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var existingItem = await _sqlCon.Table<LogueoLitologiaEnt>().Where(x => x.iIdLogueoLitologia == item.iIdLogueoLitologia).FirstOrDefaultAsync();
                // The incoming item is written, not existingItem, so all of its columns replace
                // the stored ones.
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Sets bActivo on every row of this hole and exact version (fVersion compared with ==).
        /// </summary>
        public async Task ChangeStateAllBySondajeVersion(Guid iIdSondaje, double fVersion, bool bEstado)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Rows of other versions of the same hole are untouched, and the match is exact: a
                // value computed as 0.1 + 0.2 does not find rows stored as 0.3.
                var items = await _sqlCon.Table<LogueoLitologiaEnt>().Where(x => x.iIdSondaje == iIdSondaje && x.fVersion == fVersion).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    item.bActivo = bEstado;
                    // Rows are updated one by one, so if a later write fails the earlier rows
                    // already have the new bActivo.
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
        }

        public async Task<List<LogueoLitologiaEnt>> GetBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Includes every version and inactive rows, ordered by fDesde from shallowest: 20,
                // 4 and 0 come back as 0, 4, 20.
                return await _sqlCon.Table<LogueoLitologiaEnt>().Where(x => x.iIdSondaje == iIdSondaje).OrderBy(x => x.fDesde).ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes every row of the hole (all versions), one at a time and without a transaction.
        /// </summary>
        public async Task RemoveBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var items = await _sqlCon.Table<LogueoLitologiaEnt>().Where(x => x.iIdSondaje == iIdSondaje).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    // Remove does not take Mutex, so this call under the held lock does not
                    // request it again; each row is looked up once more by id before it is
                    // deleted.
                    await Remove(item);
                }
            }
        }
    }
}
