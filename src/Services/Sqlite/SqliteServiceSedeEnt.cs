/*
 * Keeps SedeEnt records in the local SQLite database and finds them by the abbreviation
 * vAbreviatura rather than by an id. Each instance has its own connection to the shared database
 * file. The static Mutex orders all calls of this class except Remove. CreateDatabaseAsync drops
 * and recreates the table, so its rows are lost.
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
    public class SqliteServiceSedeEnt : ISqliteService<SedeEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceSedeEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<SedeEnt>();
                await _sqlCon.CreateTableAsync<SedeEnt>().ConfigureAwait(false);
            }
        }

        public async Task<SedeEnt> Get(SedeEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns null when no stored row has this vAbreviatura; if several rows share it,
                // the first one the query yields is returned.
                return await _sqlCon.Table<SedeEnt>().Where(x => x.vAbreviatura == item.vAbreviatura).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<SedeEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SedeEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(SedeEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The existence test uses vAbreviatura, while UpdateAsync matches the row to
                // overwrite by the entity's primary key.
                var itemExist = await _sqlCon.Table<SedeEnt>().Where(x => x.vAbreviatura == item.vAbreviatura).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<SedeEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(SedeEnt item)
        {
            // An unknown vAbreviatura is a no-op; Remove takes no lock.
            var existingItem = await _sqlCon.Table<SedeEnt>().Where(x => x.vAbreviatura == item.vAbreviatura).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
