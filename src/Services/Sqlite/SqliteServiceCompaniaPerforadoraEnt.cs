/*
 * Stores the drilling-company rows (CompaniaPerforadoraEnt) in the app's local SQLite database,
 * matching rows by iIdCompaniaPerforadora. Each instance opens its own async connection to the
 * path that IPathService supplies. Every method except Remove first waits on the class-wide Mutex,
 * so calls from any instances of this class run one at a time. CreateDatabaseAsync drops and
 * recreates the table, which makes it the reset step to run before Insert or InsertAll reload the
 * rows.
 */
using DrameVia.Helpers;
using DrameVia.Models.General;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceCompaniaPerforadoraEnt : ISqliteService<CompaniaPerforadoraEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so one lock covers every instance of this class; each other service class has a
        /// lock of its own.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceCompaniaPerforadoraEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Dropping first means every call leaves an empty table and any stored companies
                // are lost.
                await _sqlCon.DropTableAsync<CompaniaPerforadoraEnt>();
                await _sqlCon.CreateTableAsync<CompaniaPerforadoraEnt>().ConfigureAwait(false);
            }
        }

        public async Task<CompaniaPerforadoraEnt> Get(CompaniaPerforadoraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only the id of item is read; the result is null when no row carries that id.
                return await _sqlCon.Table<CompaniaPerforadoraEnt>().Where(x => x.iIdCompaniaPerforadora == item.iIdCompaniaPerforadora).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<CompaniaPerforadoraEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<CompaniaPerforadoraEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(CompaniaPerforadoraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<CompaniaPerforadoraEnt>().Where(x => x.iIdCompaniaPerforadora == item.iIdCompaniaPerforadora).FirstOrDefaultAsync();
                // A new id becomes an insert and a known id becomes an UpdateAsync of the whole
                // item, so calling Insert twice with the same id leaves one row.
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<CompaniaPerforadoraEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Unlike Insert, this does no existence check per item and inserts the list as
                // given.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(CompaniaPerforadoraEnt item)
        {
            // Takes no Mutex; an id with no stored row is simply ignored.
            var existingItem = await _sqlCon.Table<CompaniaPerforadoraEnt>().Where(x => x.iIdCompaniaPerforadora == item.iIdCompaniaPerforadora).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
