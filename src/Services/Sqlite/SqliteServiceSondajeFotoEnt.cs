/*
 * Stores and reads SondajeFotoEnt rows in the local SQLite database whose path comes from the
 * platform IPathService. Every public method except Remove first takes the class-wide Mutex. As a
 * result, operations from all instances of this class run one at a time, even though each instance
 * opens its own connection. Single rows are matched by iIdSondajeFoto, and group reads and deletes
 * by iIdSondaje. CreateDatabaseAsync has to run before the other calls so that the table exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Models;
using DrameVia.Services.Sqlite;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceSondajeFotoEnt : ISqliteService<SondajeFotoEnt>
    {
        /// <summary>
        /// Static, so one lock is shared by every instance of this service class; the partition
        /// service declares its own separate Mutex.
        /// </summary>
        private static readonly Helpers.AsyncLock Mutex = new Helpers.AsyncLock();
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceSondajeFotoEnt()
        {
            // Resolved through the Xamarin.Forms DependencyService, so a platform implementation
            // of IPathService must be registered before this constructor runs.
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<SondajeFotoEnt>().ConfigureAwait(false);
            }
        }

        public async Task<SondajeFotoEnt> Get(SondajeFotoEnt item)
        {
            // Only the iIdSondajeFoto field of the argument is read; the result is null when no
            // stored row has that id.
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeFotoEnt>().Where(x => x.iIdSondajeFoto == item.iIdSondajeFoto).FirstOrDefaultAsync();
            }
        }

        public async Task InsertAll(List<SondajeFotoEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<IList<SondajeFotoEnt>> GetAll()
        {
            var resp = new List<SondajeFotoEnt>();

            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                resp = await _sqlCon.Table<SondajeFotoEnt>().ToListAsync().ConfigureAwait(false);
            }
            return resp;
        }

        public async Task<List<SondajeFotoEnt>> GetBySondaje(Guid value)
        {
            // Returns all photos of one sondaje sorted ascending by fDesde; an unknown id yields
            // an empty list rather than null.
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeFotoEnt>()
                                    .Where(x => x.iIdSondaje == value)
                                    .OrderBy(x => x.fDesde)
                                    .ToListAsync();
            }
        }

        public async Task Insert(SondajeFotoEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Update(SondajeFotoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {

                // The write happens only when a row with the same iIdSondajeFoto already exists,
                // so an unknown item is skipped without error instead of being inserted.
                var _instance = await _sqlCon.Table<SondajeFotoEnt>().Where(x => x.iIdSondajeFoto == item.iIdSondajeFoto).FirstOrDefaultAsync();

                if (_instance != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task Remove(SondajeFotoEnt item)
        {
            // Takes no lock of its own, which lets RemoveBySondaje call it while already holding
            // Mutex; it deletes the stored row found by id, not the passed object, and does
            // nothing when no row matches.
            var _instance = await _sqlCon.Table<SondajeFotoEnt>().Where(x => x.iIdSondajeFoto == item.iIdSondajeFoto).FirstOrDefaultAsync();

            if (_instance != null)
                await _sqlCon.DeleteAsync(_instance).ConfigureAwait(false);
        }

        public async Task RemoveBySondaje(Guid value)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Loads every photo of the sondaje, then deletes each through Remove, costing one
                // lookup and one delete per row; an empty result leaves the table unchanged.
                var _instance = await _sqlCon.Table<SondajeFotoEnt>().Where(x => x.iIdSondaje == value).ToListAsync();

                foreach (var _ent in _instance)
                    await Remove(_ent);
            }
        }

        /// <summary>
        /// Deletes every row with raw SQL on the SondajeFoto table; the method returns void, so
        /// callers cannot await it or observe its failure.
        /// </summary>
        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.ExecuteAsync("DELETE FROM SondajeFoto");
            }
        }
    }
}
