/*
 * Keeps TipoMuestraEnt rows in the app's SQLite file through sqlite-net's async API. Each method
 * takes a static lock that every instance of this class shares, so calls run one at a time, while
 * other service classes hold their own locks. CreateDatabaseAsync resets the table, InsertAll and
 * Insert fill it (Insert skips ids already stored), and Get and GetAll read it back.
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
    public class SqliteServiceTipoMuestraEnt : ISqliteService<TipoMuestraEnt>
    {
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLiteAsyncConnection _sqlCon;
        public SqliteServiceTipoMuestraEnt()
        {
            // The path comes from the platform's IPathService registered with Xamarin
            // DependencyService, and the true argument makes sqlite-net store DateTime values as
            // ticks.
            var databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath, true);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Dropping first removes every stored row, so the create that follows always
                // builds an empty table from the current TipoMuestraEnt mapping.
                await _sqlCon.DropTableAsync<TipoMuestraEnt>();
                // Sólo creará las tablas que no existan      
                await _sqlCon.CreateTableAsync<TipoMuestraEnt>().ConfigureAwait(false);  

            }
        }

        public async Task<TipoMuestraEnt> Get(TipoMuestraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {

                // Matches on iIdTipoMuestra only. With no ordering, SQLite decides which of
                // several matches comes back, and no match gives null.
                var orgs = await _sqlCon.Table<TipoMuestraEnt>()
                                    .Where(x => x.iIdTipoMuestra == item.iIdTipoMuestra)
                                    .FirstOrDefaultAsync();
                if (orgs == null)
                {
                    return null;
                }
                return orgs;
            }
        }

        public async Task InsertAll(List<TipoMuestraEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // There is no existence check here, unlike Insert, so any duplicates are left
                    // to the table's constraints.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }






        #region Pending methods

        public async Task<IList<TipoMuestraEnt>> GetAll()
        {
            List<TipoMuestraEnt> muestra = new List<TipoMuestraEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                muestra = await _sqlCon.Table<TipoMuestraEnt>().ToListAsync().ConfigureAwait(false);
            }
            return muestra;
        }

        public async Task Insert(TipoMuestraEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Inserts only when no row has this id; an existing row stays as stored and is
                    // not updated with the item's values.
                    var localitem = await _sqlCon.Table<TipoMuestraEnt>()
                                                   .Where(x => x.iIdTipoMuestra == item.iIdTipoMuestra)
                                                   .FirstOrDefaultAsync();
                    if (localitem == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);

                    }

                }

            }
            catch (Exception)
            {

                throw;
            }
        }
        public async Task Remove(TipoMuestraEnt item)
        {

        }

        #endregion
    }
}
