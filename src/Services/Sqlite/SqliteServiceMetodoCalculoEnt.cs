/*
 * Keeps MetodoCalculoEnt records in a local SQLite table, using one async connection opened on the
 * path from the platform path service. CreateDatabaseAsync rebuilds the table, InsertAll and
 * Insert write rows, GetAll and Get read them, and Remove deletes one. Rows are matched on
 * iIdMetodoCalculo, and every method but Remove does its database work while holding a lock shared
 * by all instances.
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
    public class SqliteServiceMetodoCalculoEnt : ISqliteService<Models.Geologia.MetodoCalculoEnt>
    {
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceMetodoCalculoEnt()
        {
            var pathDB = DependencyService.Get<IPathService>().GetDatabasePath();
            // storeDateTimeAsTicks makes DateTime columns hold tick counts instead of text.
            _sqlCon = new SQLiteAsyncConnection(pathDB, storeDateTimeAsTicks: true);
        }
        /// <summary>
        /// Static, so one lock serialises calls across every instance of this class even though
        /// each instance has its own connection.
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
                await _sqlCon.DropTableAsync<Models.Geologia.MetodoCalculoEnt>();
                await _sqlCon.CreateTableAsync<Models.Geologia.MetodoCalculoEnt>().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Adds the whole list in one call without checking for existing ids, unlike Insert; a
        /// failure is rethrown with its stack trace kept.
        /// </summary>
        public async Task InsertAll(List<Models.Geologia.MetodoCalculoEnt> items)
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
        /// Returns every row, or an empty list for an empty table.
        /// </summary>
        public async Task<IList<Models.Geologia.MetodoCalculoEnt>> GetAll()
        {
            var items = new List<Models.Geologia.MetodoCalculoEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                items = await _sqlCon.Table<Models.Geologia.MetodoCalculoEnt>().ToListAsync().ConfigureAwait(false);

            }
            return items;
        }

        /// <summary>
        /// Acts as an upsert keyed on iIdMetodoCalculo: inserts when no row has that id, otherwise
        /// updates. Lookup and write share one lock hold, so no other locked call here can slip in
        /// between them.
        /// </summary>
        public async Task Insert(Models.Geologia.MetodoCalculoEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var itemTmp = await _sqlCon.Table<Models.Geologia.MetodoCalculoEnt>()
                        .Where(x => x.iIdMetodoCalculo == item.iIdMetodoCalculo).FirstOrDefaultAsync();
                    if (itemTmp == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdMetodoCalculo = itemTmp.iIdMetodoCalculo;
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
        /// Reads only the argument's id and returns the first matching row, or null.
        /// </summary>
        public async Task<Models.Geologia.MetodoCalculoEnt> Get(Models.Geologia.MetodoCalculoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<Models.Geologia.MetodoCalculoEnt>().Where(x => x.iIdMetodoCalculo == item.iIdMetodoCalculo).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Deletes the stored row found by id, not the passed object; does nothing when none
        /// matches.
        /// </summary>
        public async Task Remove(Models.Geologia.MetodoCalculoEnt item)
        {
            var existingItem = await _sqlCon.Table<Models.Geologia.MetodoCalculoEnt>().Where(x => x.iIdMetodoCalculo == item.iIdMetodoCalculo).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
