/*
 * Stores AlteracionIntensidadEnt rows, keyed by iIdAlteracionIntensidad, in the local SQLite
 * database, through an async connection opened on the path that IPathService returns. A static
 * AsyncLock serializes the calls of all instances of this class, except Remove, which runs without
 * it. Insert acts as an upsert, while InsertAll adds rows without looking for existing ones.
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
    public class SqliteServiceAlteracionIntensidadEnt : ISqliteService<AlteracionIntensidadEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so it is shared by every instance of this class, but not with the other Sqlite
        /// services, which each have their own.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceAlteracionIntensidadEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The table is dropped before it is created again, so every call deletes all
                // stored rows.
                await _sqlCon.DropTableAsync<AlteracionIntensidadEnt>();
                await _sqlCon.CreateTableAsync<AlteracionIntensidadEnt>().ConfigureAwait(false);
            }
        }

        public async Task<AlteracionIntensidadEnt> Get(AlteracionIntensidadEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns null when no row has the id.
                return await _sqlCon.Table<AlteracionIntensidadEnt>().Where(x => x.iIdAlteracionIntensidad == item.iIdAlteracionIntensidad).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<AlteracionIntensidadEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<AlteracionIntensidadEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(AlteracionIntensidadEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The check and the write happen under the same lock, so two concurrent Insert
                // calls on this class cannot both take the insert branch for one id.
                var itemExist = await _sqlCon.Table<AlteracionIntensidadEnt>().Where(x => x.iIdAlteracionIntensidad == item.iIdAlteracionIntensidad).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<AlteracionIntensidadEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(AlteracionIntensidadEnt item)
        {
            var existingItem = await _sqlCon.Table<AlteracionIntensidadEnt>().Where(x => x.iIdAlteracionIntensidad == item.iIdAlteracionIntensidad).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
