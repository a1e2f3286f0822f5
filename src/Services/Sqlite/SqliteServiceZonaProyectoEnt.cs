/*
 * Local SQLite store for ZonaProyectoEnt rows, opened on the database path supplied through the
 * Xamarin.Forms DependencyService. Most methods await one static AsyncLock before they use the
 * connection, so those calls run one at a time across all instances. CreateDatabaseAsync drops and
 * recreates the table, so calling it after inserts discards them. Lookups return the first
 * matching row or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Models.General;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceZonaProyectoEnt : ISqliteService<ZonaProyectoEnt>
    {
        #region Variable
        /// <summary>
        /// Static, so every instance of this service shares the lock even though each one has its
        /// own connection.
        /// </summary>
        private static readonly Helpers.AsyncLock Mutex = new Helpers.AsyncLock();
        private SQLiteAsyncConnection _sqlCon;
        #endregion

        #region Constructor

        /// <summary>
        /// Each instance opens its own SQLiteAsyncConnection on the database path.
        /// </summary>
        public SqliteServiceZonaProyectoEnt ()
        {
            var dbPath = DependencyService.Get<IPathService> ().GetDatabasePath ();
            _sqlCon = new SQLiteAsyncConnection (dbPath);
        }

        #endregion

        #region Property 
        #endregion

        #region Methods CRUD
        public async Task CreateDatabaseAsync ()
        {
            using (await Mutex.LockAsync().ConfigureAwait (false)) {
                // Dropping first removes every existing row, so this call resets the table instead
                // of only making sure it exists.
                await _sqlCon.DropTableAsync<ZonaProyectoEnt> ();
                await _sqlCon.CreateTableAsync<ZonaProyectoEnt> ().ConfigureAwait (false);
            }
        }

        public async Task InsertAll (List<ZonaProyectoEnt> items)
        {
            try {
                using (await Mutex.LockAsync().ConfigureAwait (false)) {
                    await _sqlCon.InsertAllAsync (items).ConfigureAwait (false);
                }
            } catch (Exception e) {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
        }

        public async Task<ZonaProyectoEnt> Get (ZonaProyectoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait (false)) {

                // Matches on vAbreviatura only; if several rows share an abbreviation, the first
                // row returned is used.
                var response = await _sqlCon.Table<ZonaProyectoEnt>().Where (x => x.vAbreviatura == item.vAbreviatura).FirstOrDefaultAsync ();

                if (response == null)
                    return null;

                return response;
            }
        }

        public async Task<ZonaProyectoEnt> GetByID (ZonaProyectoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait (false)) {
               
                // Same lookup, keyed on iIdZonaProyecto instead of the abbreviation.
                var response = await _sqlCon.Table<ZonaProyectoEnt>().Where (x => x.iIdZonaProyecto == item.iIdZonaProyecto).FirstOrDefaultAsync ();

                if (response == null)
                    return null;

                return response;
            }
        }

		public async Task<IList<ZonaProyectoEnt>> GetAll ()
        {
            var list = new List<ZonaProyectoEnt> ();
            using (await Mutex.LockAsync().ConfigureAwait (false)) {
                // The query result replaces the empty list created above.
                list = await _sqlCon.Table<ZonaProyectoEnt>().ToListAsync ().ConfigureAwait (false);
            }
            return list;
        }

        public async Task Insert (ZonaProyectoEnt item)
        {
            try {
                using (await Mutex.LockAsync().ConfigureAwait (false)) {
                    await _sqlCon.InsertAsync (item).ConfigureAwait (false);
                }
            } catch (Exception e) {
                throw;
            }
        }

        public async Task Remove(ZonaProyectoEnt item)
        {
            // Fetches the stored row by id first, so an item with no matching row is left alone
            // and nothing is deleted.
            var existingItem = await _sqlCon.Table<ZonaProyectoEnt>().Where(x => x.iIdZonaProyecto == item.iIdZonaProyecto).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        #endregion
    }
}
