/*
 * Persists TamizEnt records in the local SQLite file through the ISqliteService contract, with
 * every data call made while holding a lock shared by all instances of this class.
 * CreateDatabaseAsync resets the table and must precede the other calls. GetAll returns every
 * stored row, InsertAll adds a batch as given, and Insert either adds a new row or overwrites the
 * stored one with the same iIdTamiz.
 */
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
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
    public class SqliteServiceTamizEnt : ISqliteService<TamizEnt>
    {
        /// <summary>
        /// Connection created once per instance and pointed at the shared database file.
        /// </summary>
        SQLiteAsyncConnection _sqlCon;

        /// <summary>
        /// Static lock: all instances of this class take turns, so a read inside Insert sees no
        /// change from another call until its write is done.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceTamizEnt()
        {
            // The database path is resolved through the platform's IPathService implementation.
            string databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The table is dropped before being created, so earlier TamizEnt rows are deleted
                // on each call.
                await _sqlCon.DropTableAsync<TamizEnt>();
                await _sqlCon.CreateTableAsync<TamizEnt>().ConfigureAwait(false);
            }
        }

        public Task<TamizEnt> Get(TamizEnt item)
        {
            return Task.FromResult<TamizEnt>(null);
        }

        public async Task<IList<TamizEnt>> GetAll()
        {
            List<TamizEnt> _ordenservicio = new List<TamizEnt>();

            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns all TamizEnt rows, or an empty list if there are none.
                _ordenservicio = await _sqlCon.Table<TamizEnt>().ToListAsync().ConfigureAwait(false);

            }
            return _ordenservicio;
        }

        public async Task InsertAll(List<TamizEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Batch insert done while holding one lock, with no check for ids already
                    // present.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public async Task Insert(TamizEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The match on iIdTamiz chooses the branch: no stored row means insert, one
                    // found means update.
                    var registro = await _sqlCon.Table<TamizEnt>().Where(x => x.iIdTamiz == item.iIdTamiz).FirstOrDefaultAsync();
                    if (registro == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdTamiz = registro.iIdTamiz;
                        // Overwrites the existing row, located by the type's primary key, with
                        // every mapped value from the item.
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }

        }

        public async Task Remove(TamizEnt item)
        {
        }
    }
}
