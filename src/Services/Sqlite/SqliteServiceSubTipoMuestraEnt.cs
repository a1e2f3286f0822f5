/*
 * Stores and reads SubTipoMuestraEnt records in the app's local SQLite database through the
 * ISqliteService contract. The constructor opens an async connection to the file path supplied by
 * the platform, and every data method runs its database work while holding a lock shared by all
 * instances of this class. CreateDatabaseAsync should run before the other calls, since it builds
 * the table they query and insert into.
 */
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceSubTipoMuestraEnt : ISqliteService<SubTipoMuestraEnt>
    {
        /// <summary>
        /// Each instance opens its own connection to the same database file, so rows written by one
        /// instance are visible to others.
        /// </summary>
        SQLiteAsyncConnection _sqlCon;

        /// <summary>
        /// Static, so calls from every instance of this class wait on one lock, while other service
        /// classes use their own locks and are not ordered against these calls.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceSubTipoMuestraEnt()
        {
            // The path comes from the platform's registered IPathService, so each device decides
            // where the database file lives.
            string databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Dropping first means the table is rebuilt from the current SubTipoMuestraEnt
                // mapping, and any rows it held are lost.
                await _sqlCon.DropTableAsync<SubTipoMuestraEnt>();
                await _sqlCon.CreateTableAsync<SubTipoMuestraEnt>().ConfigureAwait(false);
            }
        }

        public async Task<SubTipoMuestraEnt> Get(SubTipoMuestraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only item.iIdSubTipoMuestra is read; the result is the first row with that id,
                // or null when none matches.
                var registro = await _sqlCon.Table<SubTipoMuestraEnt>().Where(x => x.iIdSubTipoMuestra == item.iIdSubTipoMuestra).FirstOrDefaultAsync();
                return registro;
            }
        }

        public async Task InsertAll(List<SubTipoMuestraEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // All items go in under a single lock hold, so no other call through this
                    // class runs between them.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public async Task<IList<SubTipoMuestraEnt>> GetAll()
        {
            List<SubTipoMuestraEnt> _ordenservicio = new List<SubTipoMuestraEnt>();

            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The empty list above is replaced by the query result, which is an empty list
                // when the table has no rows.
                _ordenservicio = await _sqlCon.Table<SubTipoMuestraEnt>().ToListAsync().ConfigureAwait(false);

            }
            return _ordenservicio;
        }

        public async Task Insert(SubTipoMuestraEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Adds a new row without first looking for one with the same
                    // iIdSubTipoMuestra.
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {

                throw;
            }

        }

        public async Task Remove(SubTipoMuestraEnt item)
        {
        }
    }
}
