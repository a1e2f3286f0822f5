/*
 * Keeps the MaterialMuestreoEnt rows of the local SQLite database, matched by iIdMaterialMuestreo.
 * Each instance opens its own async connection to the path that IPathService returns. Every method
 * except Remove waits on the static Mutex, so the calls from all instances of this class run one
 * at a time. CreateDatabaseAsync drops and recreates the table, which makes it the reset step
 * before the rows are loaded again with Insert or InsertAll.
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
    public class SqliteServiceMaterialMuestreoEnt : ISqliteService<MaterialMuestreoEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so all instances of this service share the lock; other service classes have
        /// their own.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceMaterialMuestreoEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Dropping first empties the table on every call, so no earlier rows remain.
                await _sqlCon.DropTableAsync<MaterialMuestreoEnt>();
                await _sqlCon.CreateTableAsync<MaterialMuestreoEnt>().ConfigureAwait(false);
            }
        }

        public async Task<MaterialMuestreoEnt> Get(MaterialMuestreoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only item.iIdMaterialMuestreo is read, and null comes back when no row has it.
                return await _sqlCon.Table<MaterialMuestreoEnt>().Where(x => x.iIdMaterialMuestreo == item.iIdMaterialMuestreo).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<MaterialMuestreoEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MaterialMuestreoEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(MaterialMuestreoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<MaterialMuestreoEnt>().Where(x => x.iIdMaterialMuestreo == item.iIdMaterialMuestreo).FirstOrDefaultAsync();
                // A new id is inserted and a known id overwritten with item, so calling Insert
                // twice with the same id leaves one row.
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<MaterialMuestreoEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Does not check for existing ids as Insert does.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(MaterialMuestreoEnt item)
        {
            // Not under Mutex; an unknown id deletes nothing.
            var existingItem = await _sqlCon.Table<MaterialMuestreoEnt>().Where(x => x.iIdMaterialMuestreo == item.iIdMaterialMuestreo).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
