/*
 * Keeps TarjetaEstructuraEnt rows in the app's local SQLite database through sqlite-net's async
 * API, looked up by iIdTarjetaEstructura or by iIdMuestra. Each instance opens its own connection,
 * and every method except Remove runs inside a static lock shared by all instances of the class.
 * On a new database file, CreateDatabaseAsync must run first, because it creates the table the
 * other calls use.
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
    public class SqliteServiceTarjetaEstructuraEnt : ISqliteService<TarjetaEstructuraEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so every instance of this class waits on the same lock even though each has its
        /// own connection.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceTarjetaEstructuraEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<TarjetaEstructuraEnt>().ConfigureAwait(false);
            }
        }

        public async Task<TarjetaEstructuraEnt> Get(TarjetaEstructuraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only iIdTarjetaEstructura is read from the argument. The result is null when no
                // row has that id.
                return await _sqlCon.Table<TarjetaEstructuraEnt>().Where(x => x.iIdTarjetaEstructura == item.iIdTarjetaEstructura).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<TarjetaEstructuraEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<TarjetaEstructuraEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(TarjetaEstructuraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // A new id is inserted and a stored one is updated in place. UpdateAsync locates
                // the row by the table's primary key.
                var itemExist = await _sqlCon.Table<TarjetaEstructuraEnt>().Where(x => x.iIdTarjetaEstructura == item.iIdTarjetaEstructura).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<TarjetaEstructuraEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Rows go in as given, without Insert's lookup.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs outside Mutex, unlike every other method of this class.
        /// </summary>
        public async Task Remove(TarjetaEstructuraEnt item)
        {
            var existingItem = await _sqlCon.Table<TarjetaEstructuraEnt>().Where(x => x.iIdTarjetaEstructura == item.iIdTarjetaEstructura).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes only when a row with this iIdTarjetaEstructura already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(TarjetaEstructuraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only existence is checked. The argument, not the stored row, is what UpdateAsync
                // writes.
                var existingItem = await _sqlCon.Table<TarjetaEstructuraEnt>().Where(x => x.iIdTarjetaEstructura == item.iIdTarjetaEstructura).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The card record of one sample; null when the sample has none.
        /// </summary>
        public async Task<TarjetaEstructuraEnt> GetByMuestra(Guid iIdMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The query has no OrderBy, so if several rows share this iIdMuestra, which one
                // comes back is not fixed.
                return await _sqlCon.Table<TarjetaEstructuraEnt>().Where(x => x.iIdMuestra == iIdMuestra).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }
    }
}
