/*
 * Keeps LogueoMineralogiaEnt records in a local SQLite database and offers create, insert, read,
 * update and delete operations over them, including bulk operations keyed by a sondaje Guid and a
 * version number. Each instance opens its own async connection to the path from the platform's
 * IPathService. All instances share one static AsyncLock, and most operations hold it for their
 * whole body. Remove is the exception: it runs without the lock, which is how RemoveBySondaje and
 * RemoveByVersionSondaje can call it while they hold the lock.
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
    public class SqliteServiceLogueoMineralogiaEnt : ISqliteService<LogueoMineralogiaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so operations from different instances of this service also wait for one
        /// another.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLogueoMineralogiaEnt()
        {
            // The database file location comes from a platform-specific implementation resolved
            // through Xamarin.Forms' DependencyService.
            var dbpath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbpath);
            
        }

        public async Task CreateDatabaseAsync()
        {

            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Creates the table for the entity type, or brings it in line with the entity's
                // mapping.
                await _sqlCon.CreateTableAsync<LogueoMineralogiaEnt>().ConfigureAwait(false);
            }

        }

        public async Task InsertAll(List<LogueoMineralogiaEnt> items)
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

        public async Task<IList<LogueoMineralogiaEnt>> GetAll()
        {
            List<LogueoMineralogiaEnt> datos = new List<LogueoMineralogiaEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                datos = await _sqlCon.Table<LogueoMineralogiaEnt>().ToListAsync().ConfigureAwait(false);
            }
            return datos;
        }

        public async Task<List<LogueoMineralogiaEnt>> GetBySondaje(Guid value)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Results come back in ascending fDesde order, not insertion order.
                var datos = await _sqlCon.Table<LogueoMineralogiaEnt>().Where(x => x.iIdSondaje == value).OrderBy(x => x.fDesde).ToListAsync();
                return datos;
            }
        }

        public async Task Insert(LogueoMineralogiaEnt item)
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


        public async Task Update(LogueoMineralogiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The stored row is looked up by iIdLogueoMineralogia first, so updating an item
                // that is not in the table does nothing and raises no error.
                var result = await _sqlCon.Table<LogueoMineralogiaEnt>().Where(x => item.iIdLogueoMineralogia == x.iIdLogueoMineralogia).FirstOrDefaultAsync();
                if (result != null)
                {
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
        }

        public async Task Remove(LogueoMineralogiaEnt item)
        {
            // Deletes the stored row found by id, not the passed object, so only the id of the
            // argument matters. If no row matches, nothing happens.
            var datos = await _sqlCon.Table<LogueoMineralogiaEnt>().Where(x => item.iIdLogueoMineralogia == x.iIdLogueoMineralogia).FirstOrDefaultAsync();
            if (datos != null)
            {
                await _sqlCon.DeleteAsync(datos).ConfigureAwait(false);
            }
        }

        public async Task RemoveBySondaje(Guid value)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The matching rows are deleted one at a time through Remove, with each row looked
                // up again by its id.
                var datos = await _sqlCon.Table<LogueoMineralogiaEnt>().Where(x => x.iIdSondaje == value).ToListAsync();
                foreach (var item in datos)
                {
                    await Remove(item);
                }
            }
        }
        public async Task RemoveByVersionSondaje(Guid value, double version)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The doubles are compared for exact equality, so a version of 2.0 matches only
                // rows whose fVersion was stored as exactly 2.0.
                var datos = await _sqlCon.Table<LogueoMineralogiaEnt>().Where(x => x.iIdSondaje == value && x.fVersion == version).ToListAsync();
                foreach (var item in datos)
                {
                    await Remove(item);
                }
            }
        }



        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Removes every row of the LogueoMineralogia table in one SQL statement, whatever
                // its sondaje or version.
                await _sqlCon.ExecuteAsync("DELETE FROM LogueoMineralogia");
            }
        }

        public async Task ChangeStateAllBySondajeVersion(Guid value, double version, bool activo)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Each row with the given sondaje and version gets the same bActivo value and is
                // written back with its own update. If no rows match, nothing changes.
                var currentSonda = await _sqlCon.Table<LogueoMineralogiaEnt>().Where(x => x.iIdSondaje == value && x.fVersion == version).ToListAsync();

                foreach (var item in currentSonda)
                {
                    item.bActivo = activo;
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
        }

        public async Task<LogueoMineralogiaEnt> Get(LogueoMineralogiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns null when no row has the item's iIdLogueoMineralogia.
                return await _sqlCon.Table<LogueoMineralogiaEnt>().Where(x => x.iIdLogueoMineralogia == item.iIdLogueoMineralogia).FirstOrDefaultAsync();
            }
        }
    }
}
