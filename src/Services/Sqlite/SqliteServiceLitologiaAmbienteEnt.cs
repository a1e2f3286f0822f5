/*
 * Holds the LitologiaAmbienteEnt rows in the local SQLite database, identified by
 * iIdLitologiaAmbiente. Each instance opens its own async connection to the file that IPathService
 * points to. Apart from Remove, each method awaits the static Mutex before reaching the table, so
 * these calls never overlap across instances of this class. CreateDatabaseAsync drops the table
 * before creating it, making it the step that clears all rows before they are loaded again with
 * Insert or InsertAll.
 */
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceLitologiaAmbienteEnt : ISqliteService<LitologiaAmbienteEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so every instance of this class waits on the same lock.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLitologiaAmbienteEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Because the table is dropped, each call starts from zero rows.
                await _sqlCon.DropTableAsync<LitologiaAmbienteEnt>();
                await _sqlCon.CreateTableAsync<LitologiaAmbienteEnt>().ConfigureAwait(false);
            }
        }

        public async Task<LitologiaAmbienteEnt> Get(LitologiaAmbienteEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The rest of item is ignored; a missing id returns null.
                return await _sqlCon.Table<LitologiaAmbienteEnt>().Where(x => x.iIdLitologiaAmbiente == item.iIdLitologiaAmbiente).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<LitologiaAmbienteEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<LitologiaAmbienteEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(LitologiaAmbienteEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<LitologiaAmbienteEnt>().Where(x => x.iIdLitologiaAmbiente == item.iIdLitologiaAmbiente).FirstOrDefaultAsync();
                // With no stored row the item is inserted; otherwise UpdateAsync writes item over
                // the stored row, so a repeated id never adds a second row.
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<LitologiaAmbienteEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // No lookup per item here, in contrast to Insert.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(LitologiaAmbienteEnt item)
        {
            // Not guarded by Mutex; the delete happens only if the lookup finds the id.
            var existingItem = await _sqlCon.Table<LitologiaAmbienteEnt>().Where(x => x.iIdLitologiaAmbiente == item.iIdLitologiaAmbiente).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
