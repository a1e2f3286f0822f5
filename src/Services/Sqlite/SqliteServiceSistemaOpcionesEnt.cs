/*
 * Reads and bulk-loads SistemaOpcionesEnt rows in the local SQLite database, looking rows up by
 * idOpcion. Each instance has its own connection, and a static Mutex makes this class's calls run
 * one at a time. CreateDatabaseAsync drops and recreates the table, and it must run before the
 * other calls, since it is the only place the table is created. InsertAll is the only method here
 * that writes rows.
 */
using DrameVia.Helpers;
using DrameVia.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceSistemaOpcionesEnt : ISqliteService<SistemaOpcionesEnt>
    {
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceSistemaOpcionesEnt()
        {
            var databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath);
        }

        /// <summary>
        /// Drops and recreates the options table, discarding all rows.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {

            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Drop and create run under one lock hold, so no query from this class can land
                // between them.
                await _sqlCon.DropTableAsync<SistemaOpcionesEnt>();
                await _sqlCon.CreateTableAsync<SistemaOpcionesEnt>(CreateFlags.None).ConfigureAwait(false);
            }
        }


        public async Task<SistemaOpcionesEnt> Get(SistemaOpcionesEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns the first row with a matching idOpcion, or null when none matches.
                return await _sqlCon.Table<SistemaOpcionesEnt>().Where(x => x.idOpcion == item.idOpcion).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<SistemaOpcionesEnt>> GetAll()
        {
            var records = new List<SistemaOpcionesEnt>();

            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns every row with no filter; an empty table yields an empty list.
                records = await _sqlCon.Table<SistemaOpcionesEnt>().ToListAsync().ConfigureAwait(false);
            }
            return records;
        }

        public async Task Insert(SistemaOpcionesEnt item)
        {
        }

        public async Task InsertAll(List<SistemaOpcionesEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // There is no check for existing rows, so stored rows stay and the items are
                    // added alongside them.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // throw; rethrows the original exception with its stack trace intact.
                throw;
            }
        }

        public async Task Remove(SistemaOpcionesEnt item)
        {
           
        }

        /// <summary>
        /// Static, so one lock covers all instances of this class but not the other services.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();
    }
}
