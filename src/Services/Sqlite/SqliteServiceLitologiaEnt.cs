/*
 * Keeps a local SQLite table of LitologiaEnt rows in the database file whose path the platform
 * IPathService supplies. Every method except Remove takes the class-wide async lock before it
 * touches the connection, so calls made through any instance of this class run one at a time.
 * CreateDatabaseAsync rebuilds the table empty, InsertAll and Insert fill it, and Get and GetAll
 * read it back.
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
    public class SqliteServiceLitologiaEnt : ISqliteService<LitologiaEnt>
    {
        /// <summary>
        /// Each instance has its own connection, opened in the constructor on the shared database
        /// path.
        /// </summary>
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so every instance of this class shares it, while each sibling service class has
        /// its own separate lock.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLitologiaEnt()
        {
            string _databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(_databasePath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Dropping first discards any rows already stored, and the table is recreated from
                // the current LitologiaEnt mapping.
                await _sqlCon.DropTableAsync<LitologiaEnt>();
                await _sqlCon.CreateTableAsync<LitologiaEnt>().ConfigureAwait(false);
            }
        }

        public async Task<LitologiaEnt> Get(LitologiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only the key of item is read, and the result is null when no stored row has the
                // same iIdLitologia.
                return await _sqlCon.Table<LitologiaEnt>().Where(x => x.iIdLitologia == item.iIdLitologia).FirstOrDefaultAsync();
            }
        }

        public async Task InsertAll(List<LitologiaEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The catch below rethrows unchanged, so callers see the original exception
                    // from the bulk insert.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<IList<LitologiaEnt>> GetAll()
        {
            List<LitologiaEnt> states = new List<LitologiaEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                states = await _sqlCon.Table<LitologiaEnt>().ToListAsync().ConfigureAwait(false);
            }
            return states;
        }

        public async Task Insert(LitologiaEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The lookup and the write run inside one lock hold, so no other call of this
                    // class can add the same key in between. For example, an item with
                    // iIdLitologia 7 is inserted when no row has 7, and otherwise written over the
                    // stored row.
                    var curItem = await _sqlCon.Table<LitologiaEnt>().Where(x => x.iIdLitologia == item.iIdLitologia).FirstOrDefaultAsync();
                    if (curItem == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdLitologia = curItem.iIdLitologia;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(LitologiaEnt item)
        {
            throw new NotSupportedException();
        }
    }
}
