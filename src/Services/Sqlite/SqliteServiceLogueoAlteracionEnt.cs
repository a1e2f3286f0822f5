/*
 * Keeps LogueoAlteracionEnt records in the local SQLite database and groups them by the Guid
 * iIdSondaje and the numeric fVersion. Writes and queries go through the class's static async
 * lock, except Remove, which takes no lock so that RemoveBySondaje and RemoveByVersionSondaje can
 * call it while they already hold the lock. Rows can be listed per iIdSondaje in fDesde order,
 * updated only when already stored, removed per iIdSondaje or per iIdSondaje and version, flagged
 * active or inactive in bulk, or cleared all at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameVia.Helpers;
using DrameVia.Models;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceLogueoAlteracionEnt : ISqliteService<LogueoAlteracionEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLogueoAlteracionEnt()
        {
            string _databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(_databasePath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // No drop happens first, so rows already stored stay in place.
                await _sqlCon.CreateTableAsync<LogueoAlteracionEnt>().ConfigureAwait(false);
            }
        }

        public Task<LogueoAlteracionEnt> Get(LogueoAlteracionEnt item)
        {
            throw new NotSupportedException();
        }

        public async Task InsertAll(List<LogueoAlteracionEnt> items)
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

        public async Task<IList<LogueoAlteracionEnt>> GetAll()
        {
            List<LogueoAlteracionEnt> states = new List<LogueoAlteracionEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                states = await _sqlCon.Table<LogueoAlteracionEnt>().ToListAsync().ConfigureAwait(false);
            }
            return states;
        }

        public async Task<List<LogueoAlteracionEnt>> GetBySondaje(Guid value)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Sorted ascending by fDesde. An iIdSondaje with no rows gives an empty list.
                return await _sqlCon.Table<LogueoAlteracionEnt>().Where(x => x.iIdSondaje == value).OrderBy(x => x.fDesde).ToListAsync();
            }
        }

        public async Task Insert(LogueoAlteracionEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // A plain insert with no key lookup, unlike the key-checked Insert of the
                    // lithology services.
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Update(LogueoAlteracionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The row is written only if one with the same iIdLogueoAlteracion is stored.
                // Otherwise nothing changes and no error is raised.
                var curItem = await _sqlCon.Table<LogueoAlteracionEnt>().Where(x => x.iIdLogueoAlteracion == item.iIdLogueoAlteracion).FirstOrDefaultAsync();
                if (curItem != null)
                {
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// No lock here, because RemoveBySondaje and RemoveByVersionSondaje call this while holding
        /// Mutex, and taking it here would request the same lock a second time from inside it.
        /// Callers that use it directly therefore run outside the lock.
        /// </summary>
        public async Task Remove(LogueoAlteracionEnt item)
        {
            // The stored copy is looked up by key and that copy is deleted. An unknown key leaves
            // the table as it is.
            LogueoAlteracionEnt logueo = await _sqlCon.Table<LogueoAlteracionEnt>().Where(x => x.iIdLogueoAlteracion == item.iIdLogueoAlteracion).FirstOrDefaultAsync();
            if (logueo != null)
            {
                await _sqlCon.DeleteAsync(logueo).ConfigureAwait(false);
            }
        }

        public async Task RemoveBySondaje(Guid value)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Every row of the given iIdSondaje, across all versions, is removed one at a time
                // through Remove.
                List<LogueoAlteracionEnt> items = await _sqlCon.Table<LogueoAlteracionEnt>().Where(x => x.iIdSondaje == value).ToListAsync();
                foreach (LogueoAlteracionEnt item in items)
                {
                    await Remove(item);
                }

            }
        }

        public async Task RemoveByVersionSondaje(Guid value, double version)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // fVersion is compared by exact double equality, so a row stored with 1.1 matches
                // only a version argument equal to that same double.
                List<LogueoAlteracionEnt> items = await _sqlCon.Table<LogueoAlteracionEnt>().Where(x => x.iIdSondaje == value && x.fVersion == version).ToListAsync();
                foreach (LogueoAlteracionEnt item in items)
                {
                    await Remove(item);
                }
            }
        }

        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The raw SQL names the table LogueoAlteracion directly, and every row goes,
                // whatever its iIdSondaje or version.
                await _sqlCon.ExecuteAsync("DELETE FROM LogueoAlteracion");
            }
        }

        public async Task ChangeStateAllBySondajeVersion(Guid value, double version, bool activo)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Each matching row gets bActivo set and is written back with its own UpdateAsync
                // call. Rows of other versions of the same iIdSondaje keep their flag.
                List<LogueoAlteracionEnt> list = await _sqlCon.Table<LogueoAlteracionEnt>().Where(x => x.iIdSondaje == value && x.fVersion == version).ToListAsync();
                foreach (LogueoAlteracionEnt item in list)
                {
                    item.bActivo = activo;
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
        }
    }
}
