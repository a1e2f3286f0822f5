/*
 * Persists MetodoMuestreoEnt records in a local SQLite table reached through an async connection
 * that each instance opens on the path from the platform path service. CreateDatabaseAsync resets
 * the table, InsertAll appends rows, and Insert updates or adds one row depending on whether its
 * iIdMetodoMuestreo is already stored. GetAll returns every row, Get finds one by id, and Remove
 * deletes one by id. A single static lock makes the locked calls of all instances run one at a
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Helpers;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceMetodoMuestreoEnt : ISqliteService<Models.Geologia.MetodoMuestreoEnt>
    {
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceMetodoMuestreoEnt()
        {
            var pathDB = DependencyService.Get<IPathService>().GetDatabasePath();
            // With storeDateTimeAsTicks, DateTime columns are stored as tick counts.
            _sqlCon = new SQLiteAsyncConnection(pathDB, storeDateTimeAsTicks: true);
        }
        /// <summary>
        /// Static, so all instances of this class wait on the same lock.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        /// <summary>
        /// Drops before creating, so every stored row is lost and the table is rebuilt from the
        /// current model.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<Models.Geologia.MetodoMuestreoEnt>();
                await _sqlCon.CreateTableAsync<Models.Geologia.MetodoMuestreoEnt>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Appends every item in one call with no id check; any exception is rethrown unchanged
        /// after the lock has been released.
        /// </summary>
        public async Task InsertAll(List<Models.Geologia.MetodoMuestreoEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns all rows; an empty table gives an empty list.
        /// </summary>
        public async Task<IList<Models.Geologia.MetodoMuestreoEnt>> GetAll()
        {
            var items = new List<Models.Geologia.MetodoMuestreoEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                items = await _sqlCon.Table<Models.Geologia.MetodoMuestreoEnt>().ToListAsync().ConfigureAwait(false);

            }
            return items;
        }

        /// <summary>
        /// Upsert on iIdMetodoMuestreo: the lookup and the insert or update happen in one lock
        /// hold, so another locked call of this class cannot add the same id in between.
        /// </summary>
        public async Task Insert(Models.Geologia.MetodoMuestreoEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var itemTmp = await _sqlCon.Table<Models.Geologia.MetodoMuestreoEnt>()
                        .Where(x => x.iIdMetodoMuestreo == item.iIdMetodoMuestreo).FirstOrDefaultAsync();
                    if (itemTmp == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        // Because the lookup matched on this id, the value stays the same.
                        item.iIdMetodoMuestreo = itemTmp.iIdMetodoMuestreo;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Gives the first row whose iIdMetodoMuestreo equals the argument's, or null if none does.
        /// </summary>
        public async Task<Models.Geologia.MetodoMuestreoEnt> Get(Models.Geologia.MetodoMuestreoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<Models.Geologia.MetodoMuestreoEnt>().Where(x => x.iIdMetodoMuestreo == item.iIdMetodoMuestreo).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Deletes the row read back from the table by id, so only the id of the argument matters;
        /// no match means no change.
        /// </summary>
        public async Task Remove(Models.Geologia.MetodoMuestreoEnt item)
        {
            var existingItem = await _sqlCon.Table<Models.Geologia.MetodoMuestreoEnt>().Where(x => x.iIdMetodoMuestreo == item.iIdMetodoMuestreo).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
