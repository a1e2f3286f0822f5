/*
 * Keeps TarjetaLitologiaBrechaEnt rows in the app's local SQLite database through sqlite-net's
 * async API, looked up by iIdTarjetaLitologiaBrecha or listed by iIdMuestra. Each instance opens
 * its own connection, and every method except Remove runs inside a static lock shared by all
 * instances of the class. CreateDatabaseAsync creates the table and so must run before the other
 * calls on a new database file.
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
    public class SqliteServiceTarjetaLitologiaBrechaEnt : ISqliteService<TarjetaLitologiaBrechaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so calls from different instances, each on its own connection, are still
        /// serialized.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceTarjetaLitologiaBrechaEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<TarjetaLitologiaBrechaEnt>().ConfigureAwait(false);
            }
        }

        public async Task<TarjetaLitologiaBrechaEnt> Get(TarjetaLitologiaBrechaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only iIdTarjetaLitologiaBrecha is read from the argument. Returns the stored
                // row, or null if there is none.
                return await _sqlCon.Table<TarjetaLitologiaBrechaEnt>().Where(x => x.iIdTarjetaLitologiaBrecha == item.iIdTarjetaLitologiaBrecha).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<TarjetaLitologiaBrechaEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<TarjetaLitologiaBrechaEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(TarjetaLitologiaBrechaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Upsert: an unknown id is inserted; otherwise UpdateAsync replaces the row that
                // has the same primary key.
                var itemExist = await _sqlCon.Table<TarjetaLitologiaBrechaEnt>().Where(x => x.iIdTarjetaLitologiaBrecha == item.iIdTarjetaLitologiaBrecha).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<TarjetaLitologiaBrechaEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Adds the rows as given, with no per-row existence check.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Takes no lock, unlike the other methods. An id that is not stored is skipped.
        /// </summary>
        public async Task Remove(TarjetaLitologiaBrechaEnt item)
        {
            var existingItem = await _sqlCon.Table<TarjetaLitologiaBrechaEnt>().Where(x => x.iIdTarjetaLitologiaBrecha == item.iIdTarjetaLitologiaBrecha).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes only when a row with this iIdTarjetaLitologiaBrecha already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(TarjetaLitologiaBrechaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The lookup only decides whether to write. UpdateAsync stores the columns of the
                // argument.
                var existingItem = await _sqlCon.Table<TarjetaLitologiaBrechaEnt>().Where(x => x.iIdTarjetaLitologiaBrecha == item.iIdTarjetaLitologiaBrecha).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The breccia components of one card; the card is identified by its sample id.
        /// </summary>
        public async Task<List<TarjetaLitologiaBrechaEnt>> GetByTarjeta(Guid iIdMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns every row with this iIdMuestra, in no set order. The list is empty when
                // there are none.
                return await _sqlCon.Table<TarjetaLitologiaBrechaEnt>().Where(x => x.iIdMuestra == iIdMuestra).ToListAsync().ConfigureAwait(false);
            }
        }
    }
}
