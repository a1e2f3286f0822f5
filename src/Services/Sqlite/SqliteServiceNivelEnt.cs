/*
 * Keeps NivelEnt records in the local SQLite database under the key iIdNivel. Each instance opens
 * its own async connection to the path IPathService returns. All methods but Remove hold the
 * class-wide Mutex, so calls through any instance run one at a time. CreateDatabaseAsync drops and
 * rebuilds the table, so it must run before the other methods, and it leaves the table empty each
 * time.
 */
using DrameVia.Helpers;
using DrameVia.Models.General;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceNivelEnt : ISqliteService<NivelEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so one lock serves all instances of this class; it is separate from the locks of
        /// the other Sqlite services.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceNivelEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Dropping first discards every stored row before the table is created again from
                // the NivelEnt mapping.
                await _sqlCon.DropTableAsync<NivelEnt>();
                await _sqlCon.CreateTableAsync<NivelEnt>().ConfigureAwait(false);
            }
        }

        public async Task<NivelEnt> Get(NivelEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<NivelEnt>().Where(x => x.iIdNivel == item.iIdNivel).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<NivelEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<NivelEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(NivelEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<NivelEnt>().Where(x => x.iIdNivel == item.iIdNivel).FirstOrDefaultAsync();
                // When no row has this iIdNivel yet, item is inserted; otherwise the stored row is
                // overwritten with every value of item.
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<NivelEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(NivelEnt item)
        {
            var existingItem = await _sqlCon.Table<NivelEnt>().Where(x => x.iIdNivel == item.iIdNivel).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
