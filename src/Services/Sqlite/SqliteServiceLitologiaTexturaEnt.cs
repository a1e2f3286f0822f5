/*
 * Reads and writes LitologiaTexturaEnt rows kept in the app's SQLite database, whose file path
 * comes from IPathService. Each instance opens its own connection, but a single static AsyncLock
 * makes the calls of every instance wait their turn. CreateDatabaseAsync starts the table over
 * empty, InsertAll adds a batch, Insert adds or overwrites one row by iIdLitologiaTextura, and
 * GetAll lists the table.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceLitologiaTexturaEnt : ISqliteService<LitologiaTexturaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Shared by all instances of this class through being static, and held for the length of
        /// each using block.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLitologiaTexturaEnt()
        {
            string _databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(_databasePath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The table is dropped before being created, so any texture rows already saved are
                // gone afterwards.
                await _sqlCon.DropTableAsync<LitologiaTexturaEnt>();
                await _sqlCon.CreateTableAsync<LitologiaTexturaEnt>().ConfigureAwait(false);
            }
        }

        public Task<LitologiaTexturaEnt> Get(LitologiaTexturaEnt item)
        {
            throw new NotSupportedException();
        }

        public async Task<IList<LitologiaTexturaEnt>> GetAll()
        {
            List<LitologiaTexturaEnt> states = new List<LitologiaTexturaEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // One query returns every row, and an empty table gives an empty list.
                states = await _sqlCon.Table<LitologiaTexturaEnt>().ToListAsync().ConfigureAwait(false);
            }
            return states;
        }

        public async Task InsertAll(List<LitologiaTexturaEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Inserts the batch as given, with no key check. The catch rethrows without
                    // change.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Insert(LitologiaTexturaEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Key check and write stay inside one lock hold. No stored match means a new
                    // row, and a stored match means the item is written over that row through
                    // UpdateAsync.
                    var curItem = await _sqlCon.Table<LitologiaTexturaEnt>().Where(x => x.iIdLitologiaTextura == item.iIdLitologiaTextura).FirstOrDefaultAsync();
                    if (curItem == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdLitologiaTextura = curItem.iIdLitologiaTextura;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(LitologiaTexturaEnt item)
        {
            throw new NotSupportedException();
        }
    }
}
