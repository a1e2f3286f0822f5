/*
 * Keeps TarjetaAlteracionEnt rows in the app's local SQLite database through sqlite-net's async
 * API, looked up by iIdTarjetaAlteracion or by iIdMuestra. Each instance opens its own connection
 * to the path from the platform IPathService. Every method except Remove runs inside a static lock
 * shared by all instances. CreateDatabaseAsync creates the table, so it must run first on a new
 * database file.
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
    public class SqliteServiceTarjetaAlteracionEnt : ISqliteService<TarjetaAlteracionEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so calls through any instance of this class are serialized, whichever connection
        /// they use.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceTarjetaAlteracionEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<TarjetaAlteracionEnt>().ConfigureAwait(false);
            }
        }

        public async Task<TarjetaAlteracionEnt> Get(TarjetaAlteracionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Reads only iIdTarjetaAlteracion from the argument. Returns null when no row has
                // it.
                return await _sqlCon.Table<TarjetaAlteracionEnt>().Where(x => x.iIdTarjetaAlteracion == item.iIdTarjetaAlteracion).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<TarjetaAlteracionEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<TarjetaAlteracionEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(TarjetaAlteracionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Upsert: a missing id is inserted; otherwise UpdateAsync overwrites the row with
                // the same primary key.
                var itemExist = await _sqlCon.Table<TarjetaAlteracionEnt>().Where(x => x.iIdTarjetaAlteracion == item.iIdTarjetaAlteracion).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<TarjetaAlteracionEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // No existence check is made, unlike Insert.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Unlike the other methods here, this one takes no lock.
        /// </summary>
        public async Task Remove(TarjetaAlteracionEnt item)
        {
            var existingItem = await _sqlCon.Table<TarjetaAlteracionEnt>().Where(x => x.iIdTarjetaAlteracion == item.iIdTarjetaAlteracion).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Writes only when a row with this iIdTarjetaAlteracion already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(TarjetaAlteracionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The stored row is only checked for. UpdateAsync writes every column from the
                // argument.
                var existingItem = await _sqlCon.Table<TarjetaAlteracionEnt>().Where(x => x.iIdTarjetaAlteracion == item.iIdTarjetaAlteracion).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The card record of one sample; null when the sample has none.
        /// </summary>
        public async Task<TarjetaAlteracionEnt> GetByMuestra(Guid iIdMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // With several rows for one iIdMuestra, which one is returned is not fixed,
                // because the query has no OrderBy.
                return await _sqlCon.Table<TarjetaAlteracionEnt>().Where(x => x.iIdMuestra == iIdMuestra).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }
    }
}
