/*
 * Keeps the lithology intervals of channels (CanalLitologiaEnt) in the local SQLite database,
 * addressed by iIdCanalLitologia and grouped by iIdCanal, and GetByCanalAndMuestra finds the
 * interval of one channel sample. A static AsyncLock serializes this class's calls across
 * instances. Remove does not take it, and DeleteByCanal calls Remove while holding the lock.
 * Insert is an upsert, Update writes only existing rows, and InsertAll inserts without checks.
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
    public class SqliteServiceCanalLitologiaEnt : ISqliteService<CanalLitologiaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceCanalLitologiaEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Creates the table if it is missing and leaves existing rows alone.
                await _sqlCon.CreateTableAsync<CanalLitologiaEnt>().ConfigureAwait(false);
            }
        }

        public async Task<CanalLitologiaEnt> Get(CanalLitologiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<CanalLitologiaEnt>().Where(x => x.iIdCanalLitologia == item.iIdCanalLitologia).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<CanalLitologiaEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<CanalLitologiaEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(CanalLitologiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Under the lock, an unknown id inserts and a known one overwrites every column of
                // the stored row.
                var itemExist = await _sqlCon.Table<CanalLitologiaEnt>().Where(x => x.iIdCanalLitologia == item.iIdCanalLitologia).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<CanalLitologiaEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Inserts the rows as given, with no check for existing ids; an empty list writes
                // nothing.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(CanalLitologiaEnt item)
        {
            // Looks the row up again by id and deletes the stored copy; nothing happens when the
            // id is absent.
            var existingItem = await _sqlCon.Table<CanalLitologiaEnt>().Where(x => x.iIdCanalLitologia == item.iIdCanalLitologia).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Raw SQL on the table named CanalLitologia. As an async void method it offers no
                // task, so the caller cannot wait for the rows to be gone.
                await _sqlCon.ExecuteAsync("DELETE FROM CanalLitologia");
            }
        }

        /// <summary>
        /// Writes only when a row with this iIdCanalLitologia already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(CanalLitologiaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var existingItem = await _sqlCon.Table<CanalLitologiaEnt>().Where(x => x.iIdCanalLitologia == item.iIdCanalLitologia).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Removes every row of the channel, one at a time and without a transaction.
        /// </summary>
        public async Task DeleteByCanal(Guid iIdCanal)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Reads the channel's rows once, then deletes each one through Remove. If one
                // delete fails, the rows deleted before it are already gone.
                var items = await _sqlCon.Table<CanalLitologiaEnt>().Where(x => x.iIdCanal == iIdCanal).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    await Remove(item);
                }
            }
        }

        /// <summary>
        /// The lithology interval stored for one sample of one channel; null when there is none.
        /// </summary>
        public async Task<CanalLitologiaEnt> GetByCanalAndMuestra(Guid? iIdCanal, Guid? iIdMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // When several rows match the pair of ids, the first one SQLite returns is used.
                return await _sqlCon.Table<CanalLitologiaEnt>().Where(x => x.iIdCanal == iIdCanal && x.iIdMuestra == iIdMuestra).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }
    }
}
