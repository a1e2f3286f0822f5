/*
 * Gives async access to EstructuraEnt rows in the SQLite file from IPathService, with one
 * connection per instance and a static AsyncLock shared by the class. CreateDatabaseAsync drops
 * and recreates the table, Get and Insert match on iIdEstructura, and Insert updates a row that
 * already exists instead of adding a duplicate. Remove runs without the lock.
 */
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceEstructuraEnt : ISqliteService<EstructuraEnt>
    {
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceEstructuraEnt()
        {
            string sqliteFilename = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(sqliteFilename);
        }

        public async Task CreateDatabaseAsync()
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Dropping first erases every stored Estructura row on each call, so the data must
                // be loaded again afterwards.
                await _sqlCon.DropTableAsync<EstructuraEnt>();
                await _sqlCon.CreateTableAsync<EstructuraEnt>().ConfigureAwait(false);
            }
        }

        public async Task<EstructuraEnt> Get(EstructuraEnt item)
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Matches on iIdEstructura only and returns null when no row has it.
                return await _sqlCon.Table<EstructuraEnt>().Where(x => x.iIdEstructura == item.iIdEstructura).FirstOrDefaultAsync();
            }
        }

        public async Task InsertAll(List<EstructuraEnt> items)
        {
            try
            {
                using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Bulk insert with no existence check; the catch block only rethrows.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<IList<EstructuraEnt>> GetAll()
        {
            List<EstructuraEnt> _estructurasEnt = new List<EstructuraEnt>();
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Overwrites the placeholder list, so an empty table gives an empty list.
                _estructurasEnt = await _sqlCon.Table<EstructuraEnt>().ToListAsync().ConfigureAwait(false);
            }

            return _estructurasEnt;
        }

        public async Task Insert(EstructuraEnt item)
        {
            try
            {
                using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Upsert: inserts when no row has this iIdEstructura, otherwise writes item's
                    // values over the stored row.
                    var existe = await _sqlCon.Table<EstructuraEnt>().Where(x => x.iIdEstructura == item.iIdEstructura).FirstOrDefaultAsync();
                    if (existe == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        // Reassigns the key value that was just matched, so the update targets the
                        // same iIdEstructura.
                        item.iIdEstructura = existe.iIdEstructura;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(EstructuraEnt item)
        {
            // Runs without the lock; an item with no stored row is ignored.
            var existingItem = await _sqlCon.Table<EstructuraEnt>().Where(x => x.iIdEstructura == item.iIdEstructura).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
