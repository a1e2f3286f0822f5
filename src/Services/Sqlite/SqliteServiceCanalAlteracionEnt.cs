/*
 * Stores CanalAlteracionEnt intervals in a local SQLite table through sqlite-net's async
 * connection, opened on the path from the platform's IPathService. Rows are found in three ways:
 * by iIdCanalAlteracion for Get, Update and Remove, by iIdMuestra for the sample lookups, and by
 * iIdCanal for the channel lists and the bulk delete. Most calls take one AsyncLock shared across
 * instances, so they run one at a time. Unlike the other services, creating the table here keeps
 * rows already stored, and ClearTable empties the table when a reset is needed.
 */
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceCanalAlteracionEnt : ISqliteService<DrameVia.Models.Geologia.CanalAlteracionEnt>
    {
        private SQLite.SQLiteAsyncConnection _sqlCon;

        public SqliteServiceCanalAlteracionEnt()
        {
            var pathService = Xamarin.Forms.DependencyService.Get<IPathService>();
            var databasePath = pathService.GetDatabasePath();
            // The true argument makes sqlite-net store DateTime values as ticks.
            _sqlCon = new SQLite.SQLiteAsyncConnection(databasePath,true);
        }
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // No drop comes first, so existing rows survive repeated calls.
                await _sqlCon.CreateTableAsync<CanalAlteracionEnt>().ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<DrameVia.Models.Geologia.CanalAlteracionEnt> items)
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

        public async Task<IList<DrameVia.Models.Geologia.CanalAlteracionEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<CanalAlteracionEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(DrameVia.Models.Geologia.CanalAlteracionEnt item)
        {

                using (await Mutex.LockAsync().ConfigureAwait(false))
                {                        
                    // Adds a new row without checking for an existing one; use Update to change a
                    // stored interval.
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                }            
        }

        public async Task Remove(DrameVia.Models.Geologia.CanalAlteracionEnt item)
        {
            // Removes at most the first row with the same iIdCanalAlteracion and does nothing when
            // no row matches.
            CanalAlteracionEnt result = await _sqlCon.Table<CanalAlteracionEnt>().Where(x => x.iIdCanalAlteracion == item.iIdCanalAlteracion).FirstOrDefaultAsync();
            if (result != null)
            {
                await _sqlCon.DeleteAsync(result).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Declared void, so callers can't await it or learn when the delete finishes or whether it
        /// failed.
        /// </summary>
        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The raw SQL names the table CanalAlteracion, so it only works while that matches
                // the table name that sqlite-net maps for CanalAlteracionEnt.
                await _sqlCon.ExecuteAsync("DELETE FROM CanalAlteracion");
            }
        }
        /// <summary>
        /// Only updates: if no stored row has the item's iIdCanalAlteracion, nothing is written and
        /// no row is inserted.
        /// </summary>
        public async Task Update(DrameVia.Models.Geologia.CanalAlteracionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var Fm = await _sqlCon.Table<CanalAlteracionEnt>().Where(x => x.iIdCanalAlteracion == item.iIdCanalAlteracion).FirstOrDefaultAsync();
                if (Fm != null)
                {
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Returns the first interval linked to the sample, or null when the sample has none.
        /// </summary>
        public async Task<DrameVia.Models.Geologia.CanalAlteracionEnt> GetbyMuestra(Guid idMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                CanalAlteracionEnt result = await _sqlCon.Table<CanalAlteracionEnt>().Where(x => x.iIdMuestra == idMuestra).FirstOrDefaultAsync();
                if (result == null)
                {
                    return null;
                }
                return result;
            }
        }

        public async Task<List<DrameVia.Models.Geologia.CanalAlteracionEnt>> GetByCanal(Guid iIdCanal)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns every interval of the channel, sorted by ascending fDesde; for example,
                // rows with fDesde 4.0, 0.0 and 2.5 come back as 0.0, 2.5, 4.0. A channel with no
                // rows gives an empty list.
                var Fm = await _sqlCon.Table<CanalAlteracionEnt>().Where(x => x.iIdCanal == iIdCanal).OrderBy(x=>x.fDesde).ToListAsync();
                if (Fm == null)
                {
                    return null;
                }
                return Fm;
            }
        }

        public async Task DeleteByCanal(Guid value)
        {
            // Every interval that matches the channel is deleted. It also runs without the lock.
            var deletes = await _sqlCon.Table<CanalAlteracionEnt>().Where(x => x.iIdCanal == value).ToListAsync();
            // Each row is deleted in its own call with no transaction, so if one delete fails, the
            // rows deleted before it stay deleted.
            foreach (var delete in deletes)
            {
                await _sqlCon.DeleteAsync(delete).ConfigureAwait(false);
            }
        }

        public async Task RemovebyIdMuestra(Guid? iIdMuestra)
        {
            // Deletes only the first row linked to the sample, even if several rows share it.
            CanalAlteracionEnt result = await _sqlCon.Table<CanalAlteracionEnt>().Where(x => x.iIdMuestra == iIdMuestra).FirstOrDefaultAsync();
            if (result != null)
            {
                await _sqlCon.DeleteAsync(result).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Static, so all instances of this class share the lock; the other service classes use
        /// their own.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        /// <summary>
        /// Reads only the argument's iIdCanalAlteracion and returns the matching row, or null.
        /// </summary>
        public async Task<DrameVia.Models.Geologia.CanalAlteracionEnt> Get(DrameVia.Models.Geologia.CanalAlteracionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<DrameVia.Models.Geologia.CanalAlteracionEnt>().Where(x => x.iIdCanalAlteracion == item.iIdCanalAlteracion).FirstOrDefaultAsync();
            }
        }
    }
}
