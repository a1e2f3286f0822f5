/*
 * Keeps TarjetaLitologiaEnt rows in the app's local SQLite database through sqlite-net's async
 * API, looked up by iIdTarjetaLitologia or by iIdMuestra. Each instance opens its own connection,
 * and every method except Remove runs inside a static lock shared by all instances of the class.
 * CreateDatabaseAsync creates the table, so it must be called first on a new database file.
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
    public class SqliteServiceTarjetaLitologiaEnt : ISqliteService<TarjetaLitologiaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so every instance of this class shares one lock even though each holds its own
        /// connection.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceTarjetaLitologiaEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<TarjetaLitologiaEnt>().ConfigureAwait(false);
            }
        }

        public async Task<TarjetaLitologiaEnt> Get(TarjetaLitologiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only iIdTarjetaLitologia is read from the argument. Returns null when no row
                // matches.
                return await _sqlCon.Table<TarjetaLitologiaEnt>().Where(x => x.iIdTarjetaLitologia == item.iIdTarjetaLitologia).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<TarjetaLitologiaEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<TarjetaLitologiaEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(TarjetaLitologiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // A new id is inserted and an existing one is overwritten. UpdateAsync finds the
                // row by the table's primary key.
                var itemExist = await _sqlCon.Table<TarjetaLitologiaEnt>().Where(x => x.iIdTarjetaLitologia == item.iIdTarjetaLitologia).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<TarjetaLitologiaEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Unlike Insert, nothing is looked up before the rows are added.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Runs without taking Mutex. A row that is not stored is skipped.
        /// </summary>
        public async Task Remove(TarjetaLitologiaEnt item)
        {
            var existingItem = await _sqlCon.Table<TarjetaLitologiaEnt>().Where(x => x.iIdTarjetaLitologia == item.iIdTarjetaLitologia).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes only when a row with this iIdTarjetaLitologia already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(TarjetaLitologiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Existence is only checked here. UpdateAsync writes all columns from the
                // argument.
                var existingItem = await _sqlCon.Table<TarjetaLitologiaEnt>().Where(x => x.iIdTarjetaLitologia == item.iIdTarjetaLitologia).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The card record of one sample; null when the sample has none.
        /// </summary>
        public async Task<TarjetaLitologiaEnt> GetByMuestra(Guid iIdMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The query has no OrderBy, so when several rows share this iIdMuestra, which one
                // is returned is not fixed.
                return await _sqlCon.Table<TarjetaLitologiaEnt>().Where(x => x.iIdMuestra == iIdMuestra).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }
    }
}
