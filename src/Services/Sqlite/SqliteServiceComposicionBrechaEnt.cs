/*
 * Keeps ComposicionBrechaEnt rows in the app's local SQLite database through sqlite-net's async
 * API. The constructor opens a connection at the path given by the platform IPathService. Every
 * data method works inside a class-wide AsyncLock, so calls through any instance of this service
 * run one at a time. CreateDatabaseAsync resets the table and has to run before reads or writes.
 * After that, Insert adds or overwrites one row by iIdComposicionBrecha, and InsertAll writes a
 * batch.
 */
using DrameVia.Helpers;
using DrameVia.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceComposicionBrechaEnt : ISqliteService<ComposicionBrechaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so it is shared by every instance of this class but not with the other entity
        /// services, which each hold a lock of their own.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceComposicionBrechaEnt()
        {
            var path = DependencyService.Get<IPathService>()
            .GetDatabasePath();
            // Each instance keeps its own connection object to the database file.
            _sqlCon = new SQLiteAsyncConnection(path);
        }

        /// <summary>
        /// Dropping first means every stored composition is lost on each call.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<ComposicionBrechaEnt>();
                await _sqlCon.CreateTableAsync<ComposicionBrechaEnt>(CreateFlags.None).ConfigureAwait(false);
            }
        }

        public Task<ComposicionBrechaEnt> Get(ComposicionBrechaEnt item)
        {
            throw new NotImplementedException();
        }

        public async Task InsertAll(List<ComposicionBrechaEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The whole list goes in as new rows, without the per-item lookup that Insert
                    // does.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                    return;
                }
            }
            catch (Exception)
            {
                // A bare throw passes the SQLite error up with its original stack trace.
                throw;
            }
        }

        public async Task<IList<ComposicionBrechaEnt>> GetAll()
        {
            List<ComposicionBrechaEnt> list = new List<ComposicionBrechaEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // An empty table gives an empty list, not null, and that list replaces the one
                // created above.
                list = await _sqlCon.Table<ComposicionBrechaEnt>().ToListAsync().ConfigureAwait(false);
            }
            return list;
        }

        public async Task Insert(ComposicionBrechaEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The lookup and the write both happen under the lock, so two Insert calls on
                    // this service cannot both find no row and both insert the same id.
                    ComposicionBrechaEnt itemtemp = await _sqlCon.Table<ComposicionBrechaEnt>().Where(x => x.iIdComposicionBrecha == item.iIdComposicionBrecha).FirstOrDefaultAsync();
                    // Example: if no row has id 5, the item is inserted. If row 5 exists, control
                    // falls through to the update below.
                    if (itemtemp == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                        return;
                    }

                    item.iIdComposicionBrecha = itemtemp.iIdComposicionBrecha;
                    // The item's field values are written over the stored row.
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(ComposicionBrechaEnt item)
        {
            throw new NotImplementedException();

        }

        
    }
}
