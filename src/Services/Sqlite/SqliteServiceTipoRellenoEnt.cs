/*
 * Keeps TipoRellenoEnt rows in the app's SQLite file through sqlite-net's async API, with a static
 * lock shared by all instances of this class running each database call on its own.
 * CreateDatabaseAsync empties and recreates the table, and InsertAll bulk-loads it. Insert adds a
 * row or overwrites the one with the same iIdTipoRelleno, and GetAll reads the whole table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceTipoRellenoEnt : ISqliteService<TipoRellenoEnt>
    {
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLiteAsyncConnection _sqlCon;
        public SqliteServiceTipoRellenoEnt()
        {
            var databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            // Each instance opens its own connection object on the shared database path returned
            // by the platform IPathService.
            _sqlCon = new SQLiteAsyncConnection(databasePath, true);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Dropping before creating wipes the stored rows, so the table is always rebuilt
                // empty from the current mapping.
                await _sqlCon.DropTableAsync<TipoRellenoEnt>();
                // Sólo creará las tablas que no existan      
                await _sqlCon.CreateTableAsync<TipoRellenoEnt>().ConfigureAwait(false);  

            }
        }







       



        #region Pending methods

        public Task<TipoRellenoEnt> Get(TipoRellenoEnt item)
        {
            throw new NotSupportedException();
        }

        public async Task<IList<TipoRellenoEnt>> GetAll()
        {
            List<TipoRellenoEnt> banco = new List<TipoRellenoEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // An empty table yields an empty list, never null; the list created above is
                // simply replaced.
                banco = await _sqlCon.Table<TipoRellenoEnt>().ToListAsync().ConfigureAwait(false);
            }
            return banco;
        }

        public async Task InsertAll(List<TipoRellenoEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // sqlite-net runs this batch in one transaction by default, so a failing row
                    // leaves none of the batch inserted.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public async Task Insert(TipoRellenoEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // An existing id means update and a missing id means insert. The choice is
                    // made under the lock, so no other call of this class can come between the
                    // check and the write.
                    var localitem = await _sqlCon.Table<TipoRellenoEnt>()
                                                    .Where(x => x.iIdTipoRelleno == item.iIdTipoRelleno)
                                                    .FirstOrDefaultAsync();
                    if (localitem == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdTipoRelleno = localitem.iIdTipoRelleno;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }



                }

            }
            catch (Exception)
            {

                throw;
            }
        }
        public async Task Remove(TipoRellenoEnt item)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
