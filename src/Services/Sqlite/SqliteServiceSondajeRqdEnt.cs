/*
 * Stores and reads SondajeRqdEnt rows in the local SQLite database through sqlite-net's async API.
 * Every public operation except Remove first takes the static AsyncLock, so calls from any
 * instance of this class run one at a time. Rows are matched by iIdSondajeRqd for single-row work
 * and by iIdSondaje for group reads and deletes. CreateDatabaseAsync must have created the table
 * before the other methods can find it.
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
    public class SqliteServiceSondajeRqdEnt : ISqliteService<SondajeRqdEnt>
    {


        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so it is shared by every instance even though each instance opens its own
        /// connection.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceSondajeRqdEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            // The database file path comes from the platform's IPathService, and the true flag
            // tells sqlite-net to store DateTime values as ticks.
            _sqlCon = new SQLiteAsyncConnection(dbPath, true);
        }


        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // CreateTableAsync creates the table when it is missing and leaves existing rows
                // in place, so calling this again is harmless.
                await _sqlCon.CreateTableAsync<SondajeRqdEnt>(CreateFlags.None).ConfigureAwait(false);
            }
        }


        public async Task InsertAll(List<SondajeRqdEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // All items go through one call while the lock is held, so no other operation
                    // in this class interleaves with the batch.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }


        public async Task<IList<SondajeRqdEnt>> GetAll()
        {
            List<SondajeRqdEnt> list = new List<SondajeRqdEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                list = await _sqlCon.Table<SondajeRqdEnt>().ToListAsync().ConfigureAwait(false);
            }
            return list;

        }


        public async Task<List<SondajeRqdEnt>> GetBySondaje(Guid value)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns only the rows of one sondaje, ordered by ascending fDesde, or an empty
                // list when none match.
                return await _sqlCon.Table<SondajeRqdEnt>().Where(x => x.iIdSondaje == value).OrderBy(x => x.fDesde).ToListAsync();
            }
        }


        public async Task Insert(SondajeRqdEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }




        public async Task Update(SondajeRqdEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The lookup by iIdSondajeRqd means an item with no stored row is ignored rather
                // than inserted.
                var existingRecord = await _sqlCon.Table<SondajeRqdEnt>().Where(x => x.iIdSondajeRqd == item.iIdSondajeRqd).FirstOrDefaultAsync();
                if (existingRecord != null)
                {
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
        }


        /// <summary>
        /// Takes no lock, so RemoveBySondaje can call it while it already holds the mutex.
        /// </summary>
        public async Task Remove(SondajeRqdEnt item)
        {
            var existingRecord = await _sqlCon.Table<SondajeRqdEnt>().Where(x => x.iIdSondajeRqd == item.iIdSondajeRqd).FirstOrDefaultAsync();
            if (existingRecord != null)
            {
                await _sqlCon.DeleteAsync(existingRecord).ConfigureAwait(false);
            }
        }

        public async Task RemoveBySondaje(Guid value)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The matching rows are loaded first and then deleted one by one through Remove.
                List<SondajeRqdEnt> lst = await _sqlCon.Table<SondajeRqdEnt>().Where(x => x.iIdSondaje == value).ToListAsync();
                foreach (var item in lst)
                {
                    await Remove(item);
                }
            }
        }


        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.ExecuteAsync("DELETE FROM SondajeRqd");
            }
        }


        public async Task<SondajeRqdEnt> Get(SondajeRqdEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Yields null when no row has the same iIdSondajeRqd.
                return await _sqlCon.Table<SondajeRqdEnt>().Where(x => x.iIdSondajeRqd == item.iIdSondajeRqd).FirstOrDefaultAsync();
            }
        }
    }
}
