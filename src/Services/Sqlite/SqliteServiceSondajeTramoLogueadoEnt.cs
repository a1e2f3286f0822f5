/*
 * Keeps SondajeTramoLogueadoEnt rows in the app's local SQLite database through sqlite-net's async
 * API, found by iIdSondajeTramoLogueado or grouped by iIdSondaje. Each instance opens its own
 * connection, and every method except Remove runs inside a static lock shared by all instances of
 * the class. CreateDatabaseAsync creates the table, so it has to run first on a new database file.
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
    public class SqliteServiceSondajeTramoLogueadoEnt : ISqliteService<SondajeTramoLogueadoEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so two instances of this class, each with its own connection, still take turns
        /// on every locked call.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceSondajeTramoLogueadoEnt()
        {
            // Needs an IPathService implementation registered with DependencyService for the
            // running platform.
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<SondajeTramoLogueadoEnt>().ConfigureAwait(false);
            }
        }

        public async Task<SondajeTramoLogueadoEnt> Get(SondajeTramoLogueadoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only the argument's iIdSondajeTramoLogueado is used. The result is the stored
                // row, or null when there is none.
                return await _sqlCon.Table<SondajeTramoLogueadoEnt>().Where(x => x.iIdSondajeTramoLogueado == item.iIdSondajeTramoLogueado).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<SondajeTramoLogueadoEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeTramoLogueadoEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(SondajeTramoLogueadoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // A new id is inserted, and an id already stored is overwritten. UpdateAsync
                // matches the row by the table's primary key.
                var itemExist = await _sqlCon.Table<SondajeTramoLogueadoEnt>().Where(x => x.iIdSondajeTramoLogueado == item.iIdSondajeTramoLogueado).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<SondajeTramoLogueadoEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Adds every row as given; no row is looked up first, unlike Insert.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs without Mutex, so RemoveBySondaje can call it from inside the lock. A row that is
        /// no longer stored is skipped.
        /// </summary>
        public async Task Remove(SondajeTramoLogueadoEnt item)
        {
            var existingItem = await _sqlCon.Table<SondajeTramoLogueadoEnt>().Where(x => x.iIdSondajeTramoLogueado == item.iIdSondajeTramoLogueado).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes only when a row with this iIdSondajeTramoLogueado already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(SondajeTramoLogueadoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var existingItem = await _sqlCon.Table<SondajeTramoLogueadoEnt>().Where(x => x.iIdSondajeTramoLogueado == item.iIdSondajeTramoLogueado).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task<List<SondajeTramoLogueadoEnt>> GetBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Sorted ascending by fDesde. A hole with no rows gives an empty list.
                return await _sqlCon.Table<SondajeTramoLogueadoEnt>().Where(x => x.iIdSondaje == iIdSondaje).OrderBy(x => x.fDesde).ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes every row of the hole (all versions), one at a time and without a transaction.
        /// </summary>
        public async Task RemoveBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var items = await _sqlCon.Table<SondajeTramoLogueadoEnt>().Where(x => x.iIdSondaje == iIdSondaje).ToListAsync().ConfigureAwait(false);
                // Each row is looked up again by its id inside Remove and then deleted, so five
                // rows cost five lookups and five deletes.
                foreach (var item in items)
                {
                    await Remove(item);
                }
            }
        }
    }
}
