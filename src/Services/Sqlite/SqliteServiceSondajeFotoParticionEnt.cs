/*
 * Persists SondajeFotoParticionEnt rows in the SQLite database at the path IPathService returns,
 * with the same pattern as SqliteServiceSondajeFotoEnt. A class-wide Mutex orders every operation
 * except Remove, and single rows are matched by iIdSondajeFotoParticion. Group reads filter either
 * by iIdSondaje or by iIdSondajeFoto, and both are ordered by iTestigo. Removing partitions by
 * sondaje here does not touch the photo table, so a caller that wants both cleared must call
 * RemoveBySondaje on each service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Models;
using DrameVia.Services.Sqlite;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceSondajeFotoParticionEnt : ISqliteService<SondajeFotoParticionEnt>
    {
        /// <summary>
        /// Distinct from the photo service's Mutex, so a partition call and a photo call are not
        /// ordered against each other and can reach the database at the same time.
        /// </summary>
        private static readonly Helpers.AsyncLock Mutex = new Helpers.AsyncLock();
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceSondajeFotoParticionEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            // Each instance opens its own SQLiteAsyncConnection; the static lock above is what
            // orders work across instances.
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<SondajeFotoParticionEnt>().ConfigureAwait(false);
            }
        }

        public async Task<SondajeFotoParticionEnt> Get(SondajeFotoParticionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var _instance = await _sqlCon.Table<SondajeFotoParticionEnt>().Where(x => x.iIdSondajeFotoParticion == item.iIdSondajeFotoParticion).FirstOrDefaultAsync();
                // The check returns the same value FirstOrDefaultAsync already gives: null when no
                // row has that id, otherwise the stored row.
                if (_instance == null)
                    return null;
                else
                    return _instance;
            }
        }

        public async Task InsertAll(List<SondajeFotoParticionEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<IList<SondajeFotoParticionEnt>> GetAll()
        {
            var resp = new List<SondajeFotoParticionEnt>();

            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                resp = await _sqlCon.Table<SondajeFotoParticionEnt>().ToListAsync().ConfigureAwait(false);
            }
            return resp;
        }

        public async Task<List<SondajeFotoParticionEnt>> GetBySondaje(Guid value)
        {
            // Group read by sondaje, ascending by iTestigo; a sondaje with no partitions gives an
            // empty list.
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeFotoParticionEnt>()
                                    .Where(x => x.iIdSondaje == value)
                                    .OrderBy(x => x.iTestigo)
                                    .ToListAsync();
            }
        }

        public async Task<List<SondajeFotoParticionEnt>> GetBySondajeFoto(Guid value)
        {
            // Same ordering but filtered on iIdSondajeFoto; for example, partitions stored with
            // iTestigo 3, 1, 2 come back as 1, 2, 3.
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeFotoParticionEnt>()
                                    .Where(x => x.iIdSondajeFoto == value)
                                    .OrderBy(x => x.iTestigo)
                                    .ToListAsync();
            }
        }


        public async Task Insert(SondajeFotoParticionEnt item)
        {
            // Any insert failure is rethrown unchanged, and the using block releases Mutex before
            // the exception leaves the method.
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Update(SondajeFotoParticionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {

                // Writes only when a row with this iIdSondajeFotoParticion already exists;
                // otherwise nothing is stored and no error is raised.
                var _instance = await _sqlCon.Table<SondajeFotoParticionEnt>().Where(x => x.iIdSondajeFotoParticion == item.iIdSondajeFotoParticion).FirstOrDefaultAsync();

                if (_instance != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task Remove(SondajeFotoParticionEnt item)
        {
            // No lock is taken here, which is what allows RemoveBySondaje to call this while it
            // holds Mutex; the row deleted is the one read back by id.
            var _instance = await _sqlCon.Table<SondajeFotoParticionEnt>().Where(x => x.iIdSondajeFotoParticion == item.iIdSondajeFotoParticion).FirstOrDefaultAsync();

            if (_instance != null)
                await _sqlCon.DeleteAsync(_instance).ConfigureAwait(false);
        }

        public async Task RemoveBySondaje(Guid value)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Collects all partitions of the sondaje, whatever their iIdSondajeFoto, and
                // deletes them one by one through Remove.
                var _instance = await _sqlCon.Table<SondajeFotoParticionEnt>().Where(x => x.iIdSondaje == value).ToListAsync();

                foreach (var _ent in _instance)
                    await Remove(_ent);
            }
        }

        public async void ClearTable()
        {
            // Raw SQL clears the SondajeFotoParticion table in one statement; as an async void
            // method, it cannot be awaited by callers.
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.ExecuteAsync("DELETE FROM SondajeFotoParticion");
            }
        }
    }
}
