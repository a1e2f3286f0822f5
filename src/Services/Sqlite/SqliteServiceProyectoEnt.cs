/*
 * Stores and reads ProyectoEnt rows in the local SQLite database, whose file path comes from the
 * platform IPathService. Every public operation first takes the class-wide Mutex, so calls from
 * any instance of this class run one at a time against the table. CreateDatabaseAsync must run
 * before the reads and inserts, because nothing else here creates the table; running it again
 * empties the table. The lookup by abbreviation and the full list return only rows whose bActivo
 * is true, while the lookup by id ignores that flag.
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
    public class SqliteServiceProyectoEnt :ISqliteService<ProyectoEnt>
    {
        /// <summary>
        /// Each instance opens its own async connection to the shared database file, but the lock
        /// that orders calls is static.
        /// </summary>
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceProyectoEnt()
        {
            var databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath);
        }
        /// <summary>
        /// Drops and recreates the table, so every stored project is lost.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Drop and create run under one lock hold, so no other call of this class can
                // query in between and find no table.
                await _sqlCon.DropTableAsync<ProyectoEnt>();
                await _sqlCon.CreateTableAsync<ProyectoEnt>(CreateFlags.None).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<ProyectoEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                // throw; rethrows the original exception with its stack trace, so the caller sees
                // the sqlite-net error as raised.
                throw;
            }
        }

        public async Task<ProyectoEnt> Get(ProyectoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns the first active row whose vAbreviatura equals the argument's, or null;
                // an inactive row with the same abbreviation counts as absent.
                var record = await _sqlCon.Table<ProyectoEnt>().Where(x => x.vAbreviatura == item.vAbreviatura && x.bActivo == true).FirstOrDefaultAsync();

                if (record == null)
                {
                    return null;
                }
                return record;
            }
        }

        public async Task<ProyectoEnt> GetByID(ProyectoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Unlike Get, there is no bActivo filter, so an inactive project is still found by
                // its id.
                var record = await _sqlCon.Table<ProyectoEnt>().Where(x => x.iIdProyecto == item.iIdProyecto).FirstOrDefaultAsync();
                if (record == null)
                {
                    return null;
                }
                return record;
            }
        }

        public async Task<IList<ProyectoEnt>> GetAll()
        {
            var records = new List<ProyectoEnt>();

            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only active projects are listed; if none are stored, the result is an empty
                // list.
                records = await _sqlCon.Table<ProyectoEnt>().Where(x => x.bActivo == true).ToListAsync().ConfigureAwait(false);
            }
            return records;
        }

        public async Task Insert(ProyectoEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public Task Remove(ProyectoEnt item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Static, so all instances of this class share one lock; the other Sqlite services each
        /// have their own lock and are not ordered against these calls.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();
    }
}
