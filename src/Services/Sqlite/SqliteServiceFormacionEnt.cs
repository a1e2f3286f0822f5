/*
 * Keeps the FormacionEnt rows of the local SQLite database, keyed by iIdFormacion. The constructor
 * opens an async connection on the database path from IPathService. All methods but Remove hold
 * the static Mutex while they run, which serializes them across instances of this class.
 * CreateDatabaseAsync wipes the table by dropping and recreating it, so it belongs before a fresh
 * load through Insert or InsertAll.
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
    public class SqliteServiceFormacionEnt : ISqliteService<FormacionEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// One static lock for all instances of this service; it is not shared with the other
        /// service classes.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceFormacionEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The drop runs before the create, so rows saved earlier do not survive this call.
                await _sqlCon.DropTableAsync<FormacionEnt>();
                await _sqlCon.CreateTableAsync<FormacionEnt>().ConfigureAwait(false);
            }
        }

        public async Task<FormacionEnt> Get(FormacionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Looks up by item.iIdFormacion alone and yields null when nothing matches.
                return await _sqlCon.Table<FormacionEnt>().Where(x => x.iIdFormacion == item.iIdFormacion).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<FormacionEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<FormacionEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(FormacionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<FormacionEnt>().Where(x => x.iIdFormacion == item.iIdFormacion).FirstOrDefaultAsync();
                // Upsert by id: a missing row is inserted, an existing one is overwritten with
                // every column of item.
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<FormacionEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Skips the per-row lookup that Insert does.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(FormacionEnt item)
        {
            // Runs outside Mutex and deletes only when the id is found.
            var existingItem = await _sqlCon.Table<FormacionEnt>().Where(x => x.iIdFormacion == item.iIdFormacion).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
