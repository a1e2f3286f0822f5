/*
 * Stores the survey rows of channels (CanalSurveyEnt) in the local SQLite database, addressed by
 * iIdCanalSurvey and grouped by iIdCanal. Each instance opens its own connection to the
 * IPathService path. A static AsyncLock, shared by all instances of this class, serializes every
 * member except Remove. GetByCanal returns one channel's rows sorted by fProfundidad, and
 * DeleteByCanal removes them row by row.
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
    public class SqliteServiceCanalSurveyEnt : ISqliteService<CanalSurveyEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// One lock per service class, so calls to the other Sqlite services on the same file are
        /// not ordered against these.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceCanalSurveyEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Creates the table if needed and does not touch existing rows.
                await _sqlCon.CreateTableAsync<CanalSurveyEnt>().ConfigureAwait(false);
            }
        }

        public async Task<CanalSurveyEnt> Get(CanalSurveyEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<CanalSurveyEnt>().Where(x => x.iIdCanalSurvey == item.iIdCanalSurvey).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<CanalSurveyEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<CanalSurveyEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(CanalSurveyEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Upsert by iIdCanalSurvey: a new id is inserted, and a known one has all its
                // columns overwritten.
                var itemExist = await _sqlCon.Table<CanalSurveyEnt>().Where(x => x.iIdCanalSurvey == item.iIdCanalSurvey).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<CanalSurveyEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // No per-row existence check, unlike Insert.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(CanalSurveyEnt item)
        {
            // Works outside the lock; the stored row found by id is the one deleted.
            var existingItem = await _sqlCon.Table<CanalSurveyEnt>().Where(x => x.iIdCanalSurvey == item.iIdCanalSurvey).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Empties the CanalSurvey table; the caller of this async void method gets no task
                // to wait on.
                await _sqlCon.ExecuteAsync("DELETE FROM CanalSurvey");
            }
        }

        /// <summary>
        /// Writes only when a row with this iIdCanalSurvey already exists; an unknown id is ignored.
        /// </summary>
        public async Task Update(CanalSurveyEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only existing ids are written; Insert is the variant that adds new rows.
                var existingItem = await _sqlCon.Table<CanalSurveyEnt>().Where(x => x.iIdCanalSurvey == item.iIdCanalSurvey).FirstOrDefaultAsync();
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
                // Remove is awaited while this method holds the lock; Remove itself does not take
                // it.
                var items = await _sqlCon.Table<CanalSurveyEnt>().Where(x => x.iIdCanal == iIdCanal).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    await Remove(item);
                }
            }
        }

        public async Task<List<CanalSurveyEnt>> GetByCanal(Guid iIdCanal)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Ascending fProfundidad: rows at 12, 0 and 5 are returned as 0, 5, 12, and a
                // channel with no rows gives an empty list.
                return await _sqlCon.Table<CanalSurveyEnt>().Where(x => x.iIdCanal == iIdCanal).OrderBy(x => x.fProfundidad).ToListAsync().ConfigureAwait(false);
            }
        }
    }
}
