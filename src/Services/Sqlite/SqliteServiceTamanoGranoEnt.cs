/*
 * Keeps a local SQLite table of TamanoGranoEnt records behind the ISqliteService contract. A
 * static lock orders the calls of every instance of this class, and CreateDatabaseAsync must run
 * first to build the table. Insert acts as an upsert keyed on iIdTamanoGrano, while InsertAll adds
 * rows without looking for existing ones.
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
    public class SqliteServiceTamanoGranoEnt : ISqliteService<TamanoGranoEnt>
    {
        /// <summary>
        /// Per-instance connection opened on the device's database file in the constructor.
        /// </summary>
        SQLiteAsyncConnection _sqlCon;

        /// <summary>
        /// One lock for the whole class, so a lookup and the write that follows it in Insert cannot
        /// interleave with another call through this class.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceTamanoGranoEnt()
        {
            // The platform's IPathService decides the file location; all services share this one
            // file.
            string databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Drop then create leaves an empty table shaped by the current TamanoGranoEnt
                // mapping.
                await _sqlCon.DropTableAsync<TamanoGranoEnt>();
                await _sqlCon.CreateTableAsync<TamanoGranoEnt>().ConfigureAwait(false);
            }
        }

        public Task<TamanoGranoEnt> Get(TamanoGranoEnt item)
        {
            return Task.FromResult<TamanoGranoEnt>(null);
        }

        public async Task<IList<TamanoGranoEnt>> GetAll()
        {
            List<TamanoGranoEnt> _ordenservicio = new List<TamanoGranoEnt>();

            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Reads every row; the starting empty list is only kept if the query line is never
                // reached.
                _ordenservicio = await _sqlCon.Table<TamanoGranoEnt>().ToListAsync().ConfigureAwait(false);

            }
            return _ordenservicio;
        }

        public async Task InsertAll(List<TamanoGranoEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Skips the existence check that Insert does, so the rows are added as given.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public async Task Insert(TamanoGranoEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Looks for a stored row with the same iIdTamanoGrano; for example an item
                    // with id 4 when row 4 exists goes to the update branch, otherwise to the
                    // insert branch.
                    var registro = await _sqlCon.Table<TamanoGranoEnt>().Where(x => x.iIdTamanoGrano == item.iIdTamanoGrano).FirstOrDefaultAsync();
                    if (registro == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdTamanoGrano = registro.iIdTamanoGrano;
                        // UpdateAsync finds the row to overwrite by the type's primary key and
                        // replaces all of its mapped columns with the item's values.
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }

            }
            catch (Exception)
            {

                throw;
            }

        }

        public async Task Remove(TamanoGranoEnt item)
        {
        }
    }
}
