/*
 * Keeps CanalLitologiaBrechaEnt rows in the shared SQLite database file, keyed by
 * iIdCanalLitologiaBrecha. It reads them by key, by sample id and by channel, and deletes them
 * singly or for a whole channel. A static async lock serializes most calls made through this
 * class. Remove, DeleteByCanal and RemovebyIdMuestra run without that lock. The table is created
 * by CreateDatabaseAsync, which has to run before the other calls.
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
    public class SqliteServiceCanalLitologiaBrechaEnt : ISqliteService<CanalLitologiaBrechaEnt>
    {
        /// <summary>
        /// One lock shared by all instances of this class alone; it does not serialize work done
        /// through other service classes on the same file.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLite.SQLiteAsyncConnection _sqlCon;

        /// <summary>
        /// The database path comes from the platform IPathService, and every instance opens a
        /// separate connection object on it.
        /// </summary>
        public SqliteServiceCanalLitologiaBrechaEnt()
        {
            IPathService ips = DependencyService.Get<IPathService>();
            string Configpath = ips.GetDatabasePath();

            _sqlCon = new SQLiteAsyncConnection(Configpath);
        }

        /// <summary>
        /// Safe to repeat: an existing table and its rows are left in place.
        /// </summary>
        public async Task CreateDatabaseAsync() { using (await Mutex.LockAsync().ConfigureAwait(false)) { await _sqlCon.CreateTableAsync<CanalLitologiaBrechaEnt>().ConfigureAwait(false); } }

        public async Task<IList<CanalLitologiaBrechaEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false)){
            return await _sqlCon.Table<CanalLitologiaBrechaEnt>().ToListAsync().ConfigureAwait(false);
        }}

        public async Task InsertAll(List<CanalLitologiaBrechaEnt> items)
        {
            // Rethrowing in the catch leaves the exception exactly as InsertAllAsync raised it.
            try { using (await Mutex.LockAsync().ConfigureAwait(false)){await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);}}
            catch (Exception) { throw; }
        }

        public async Task Insert(CanalLitologiaBrechaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false)){
            await _sqlCon.InsertAsync(item).ConfigureAwait(false);
        }}

        public async Task Remove(CanalLitologiaBrechaEnt item)
        {
            // When no stored row has the item's key, the lookup returns null and nothing is
            // deleted.
            var registro = await _sqlCon.Table<CanalLitologiaBrechaEnt>()
                .Where(x => x.iIdCanalLitologiaBrecha == item.iIdCanalLitologiaBrecha).FirstOrDefaultAsync();

            if (registro != null)
            {
                await _sqlCon.DeleteAsync(registro).ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Returning void means the caller continues before the DELETE finishes and never sees its
        /// failure. The literal table name has to match the mapped table.
        /// </summary>
        public async void ClearTable() { using (await Mutex.LockAsync().ConfigureAwait(false)){
            await _sqlCon.ExecuteAsync(string.Format("DELETE FROM CanalLitologiaBrecha"));
        }}

        public async Task Update(CanalLitologiaBrechaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false)){
            // Update only changes an existing row; a missing key is silently skipped. The incoming
            // item, not registro, supplies the written values.
            var registro = await _sqlCon.Table<CanalLitologiaBrechaEnt>()
                .Where(x => x.iIdCanalLitologiaBrecha == item.iIdCanalLitologiaBrecha).FirstOrDefaultAsync();

            if (registro != null)
            {
                await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }
        }
        public async Task<CanalLitologiaBrechaEnt> GetbyMuestra(Guid idMuestra) { using (await Mutex.LockAsync().ConfigureAwait(false)){
            // Null when the sample has no row. If several rows share it, which one is first is not
            // defined, because the query has no ordering.
            var muestra = await _sqlCon.Table<CanalLitologiaBrechaEnt>().Where(x => x.iIdMuestra == idMuestra).FirstOrDefaultAsync();
            if (muestra == null) { return null; }
            return muestra;
        }}
        public async Task<List<CanalLitologiaBrechaEnt>> GetByCanal(Guid iIdCanal)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Ordered by fDesde ascending, so intervals 2.0, 0.5, 4.0 come back as 0.5, 2.0,
                // 4.0. No match gives an empty list.
                var muestra = await _sqlCon.Table<CanalLitologiaBrechaEnt>().Where(x => x.iIdCanal == iIdCanal).OrderBy(x=>x.fDesde).ToListAsync();
                if (muestra == null) { return null; }
                return muestra;
            }
        }
        /// <summary>
        /// Deletes every row of the channel. Runs outside the lock.
        /// </summary>
        public async Task DeleteByCanal(Guid value)
        {
            var registro = await _sqlCon.Table<CanalLitologiaBrechaEnt>()
                .Where(x => x.iIdCanal == value).ToListAsync();

            // Each row is deleted by its own call, so a failure midway leaves the channel partly
            // cleared.
            foreach (var fila in registro) await _sqlCon.DeleteAsync(fila).ConfigureAwait(false);
        }
        public async Task RemovebyIdMuestra(Guid? iIdMuestra)
        {
            // Deletes at most one row, the first one found for the sample id.
            var registro = await _sqlCon.Table<CanalLitologiaBrechaEnt>()
                .Where(x => x.iIdMuestra == iIdMuestra).FirstOrDefaultAsync();

            if (registro != null)await _sqlCon.DeleteAsync(registro).ConfigureAwait(false);
        }

        public async Task<CanalLitologiaBrechaEnt> Get(CanalLitologiaBrechaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns the stored version of the row with the item's key, or null.
                return await _sqlCon.Table<CanalLitologiaBrechaEnt>().Where(x => x.iIdCanalLitologiaBrecha == item.iIdCanalLitologiaBrecha).FirstOrDefaultAsync();
            }
        }
    }
}
