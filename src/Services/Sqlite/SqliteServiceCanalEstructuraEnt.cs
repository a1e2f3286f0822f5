/*
 * Stores and reads CanalEstructuraEnt rows in the app's SQLite database file. Rows are keyed by
 * iIdCanalEstructura and can also be found by sample (iIdMuestra) or by channel (iIdCanal). Most
 * methods hold a class-wide async lock around their database work. Remove, DeleteByCanal and
 * RemovebyIdMuestra do not take that lock. CreateDatabaseAsync must run before any other call so
 * that the table exists.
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
    public class SqliteServiceCanalEstructuraEnt : ISqliteService<CanalEstructuraEnt>
    {
        /// <summary>
        /// Static, so every instance of this class waits on the same lock; the sibling service
        /// classes each have their own lock and do not wait on this one.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLite.SQLiteAsyncConnection _sqlCon;

        /// <summary>
        /// Each instance opens its own async connection to the file path supplied by the platform's
        /// IPathService.
        /// </summary>
        public SqliteServiceCanalEstructuraEnt()
        {
            IPathService ips = DependencyService.Get<IPathService>();
            string Configpath = ips.GetDatabasePath();

            _sqlCon = new SQLiteAsyncConnection(Configpath);
        }

        /// <summary>
        /// CreateTableAsync creates the table only if it is missing, so existing rows survive
        /// repeated calls.
        /// </summary>
        public async Task CreateDatabaseAsync() { using (await Mutex.LockAsync().ConfigureAwait(false)) { await _sqlCon.CreateTableAsync<CanalEstructuraEnt>().ConfigureAwait(false); } }

        public async Task InsertAll(List<CanalEstructuraEnt> items)
        {
            // The catch rethrows unchanged, so callers see the same exception as without the try.
            try { using (await Mutex.LockAsync().ConfigureAwait(false)){await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);}}
            catch (Exception) { throw; }
        }

        public async Task<IList<CanalEstructuraEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false)){
            return await _sqlCon.Table<CanalEstructuraEnt>().ToListAsync().ConfigureAwait(false);
        }}

        public async Task Insert(CanalEstructuraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false)){
            await _sqlCon.InsertAsync(item).ConfigureAwait(false);
        }}

        public async Task Remove(CanalEstructuraEnt item)
        {
            // Looks the row up by key first, so an item whose key has no stored row deletes
            // nothing and raises no error.
            var registro = await _sqlCon.Table<CanalEstructuraEnt>()
                .Where(x => x.iIdCanalEstructura == item.iIdCanalEstructura).FirstOrDefaultAsync();

            if (registro != null)
            {
                await _sqlCon.DeleteAsync(registro).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// async void gives callers no Task, so they cannot await completion or catch its errors.
        /// The raw SQL names the table literally, so that name must match the table
        /// CreateTableAsync made.
        /// </summary>
        public async void ClearTable() { using (await Mutex.LockAsync().ConfigureAwait(false)){
            await _sqlCon.ExecuteAsync(string.Format("DELETE FROM CanalEstructura"));
        }}

        public async Task Update(CanalEstructuraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false)){
            // The existence check keeps Update from ever inserting. When the key matches, the
            // passed item's values are written, not the fetched row's.
            var registro = await _sqlCon.Table<CanalEstructuraEnt>()
                .Where(x => x.iIdCanalEstructura == item.iIdCanalEstructura).FirstOrDefaultAsync();

            if (registro != null)
            {
                await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }
        }
        public async Task<CanalEstructuraEnt> GetbyMuestra(Guid idMuestra) { using (await Mutex.LockAsync().ConfigureAwait(false)){
            // Returns the first row for the sample, or null when none matches. With several
            // matches the query sets no order, so which row comes back is not fixed.
            var muestra = await _sqlCon.Table<CanalEstructuraEnt>().Where(x => x.iIdMuestra == idMuestra).FirstOrDefaultAsync();
            if (muestra == null) { return null; }
            return muestra;
        }}
        public async Task<List<CanalEstructuraEnt>> GetByCanal(Guid iIdCanal)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Rows come back sorted by fDesde ascending, for example 0.0, 1.5, 3.2. A channel
                // with no rows yields an empty list.
                var muestra = await _sqlCon.Table<CanalEstructuraEnt>().Where(x => x.iIdCanal == iIdCanal).OrderBy(x=>x.fDesde).ToListAsync();
                if (muestra == null) { return null; }
                return muestra;
            }
        }
        /// <summary>
        /// Removes every row found for the channel, and takes no lock.
        /// </summary>
        public async Task DeleteByCanal(Guid value)
        {
            var registro = await _sqlCon.Table<CanalEstructuraEnt>()
                .Where(x => x.iIdCanal == value).ToListAsync();

            // Deletes one row per statement, so three rows mean three DELETEs; an error partway
            // leaves the earlier rows already gone.
            foreach (var fila in registro) await _sqlCon.DeleteAsync(fila).ConfigureAwait(false);
        }

        public async Task RemovebyIdMuestra(Guid? iIdMuestra)
        {
            // Only the first matching row is removed, even if several rows share the sample id.
            var registro = await _sqlCon.Table<CanalEstructuraEnt>()
                .Where(x => x.iIdMuestra == iIdMuestra).FirstOrDefaultAsync();

            if (registro != null)await _sqlCon.DeleteAsync(registro).ConfigureAwait(false);
        }

        public async Task<CanalEstructuraEnt> Get(CanalEstructuraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Re-reads the stored row by key, or returns null if there is none.
                return await _sqlCon.Table<CanalEstructuraEnt>().Where(x => x.iIdCanalEstructura == item.iIdCanalEstructura).FirstOrDefaultAsync();
            }
        }
    }
}
