/*
 * Reads and writes ConjuntoAnalisisEnt rows in the local SQLite file whose path the platform
 * IPathService supplies. All operations go through one static AsyncLock per class, so concurrent
 * callers of this service are serialized. CreateDatabaseAsync drops and recreates the table, so it
 * has to come first. Insert then upserts a single set by iIdConjuntoAnalisis, InsertAll
 * bulk-inserts, and GetAll returns the full table.
 */
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceConjuntoAnalisisEnt : ISqliteService<ConjuntoAnalisisEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// The lock is per class and does not serialize this service against the other Sqlite
        /// services that open the same file.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();
        public SqliteServiceConjuntoAnalisisEnt()
        {
            var path = DependencyService.Get<IPathService>()
                                .GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(path);
        }
        /// <summary>
        /// The drop wipes every analysis set before the table is recreated.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<ConjuntoAnalisisEnt>();
                await _sqlCon.CreateTableAsync<ConjuntoAnalisisEnt>(CreateFlags.None).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<ConjuntoAnalisisEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                     // The batch is inserted directly, with no check for sets that are already
                     // stored.
                     await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                // The exception is rethrown untouched, so callers receive the original failure.
                throw;
            }
        }

        public Task<ConjuntoAnalisisEnt> Get(ConjuntoAnalisisEnt item)
        {
            throw new NotImplementedException();
        }

        public async Task<IList<ConjuntoAnalisisEnt>> GetAll()
        {
            List<ConjuntoAnalisisEnt> list = new List<ConjuntoAnalisisEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The result is a new list of every stored set, and it is empty when the table has
                // no rows.
                list = await _sqlCon.Table<ConjuntoAnalisisEnt>().ToListAsync().ConfigureAwait(false);
            }
            return list;
        }

        public async Task Insert(ConjuntoAnalisisEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Holding the lock across this lookup and the write below keeps concurrent
                    // Insert calls from inserting the same set twice.
                    var itemTemp = await _sqlCon.Table<ConjuntoAnalisisEnt>().Where(x=> x.iIdConjuntoAnalisis == item.iIdConjuntoAnalisis).FirstOrDefaultAsync();
                    // Example: an item whose iIdConjuntoAnalisis is not in the table is inserted
                    // and the method returns. A matching item goes on to the update.
                    if (itemTemp == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                        return;
                    }

                    item.iIdConjuntoAnalisis = itemTemp.iIdConjuntoAnalisis;
                    // The update replaces the stored set's columns with the item's current values.
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(ConjuntoAnalisisEnt item)
        {
            throw new NotImplementedException();
        }
    }
}
