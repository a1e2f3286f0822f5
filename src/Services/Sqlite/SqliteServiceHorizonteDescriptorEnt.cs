/*
 * Keeps the local SQLite table of HorizonteDescriptorEnt rows behind the ISqliteService contract.
 * The constructor opens an async connection on the path supplied by the platform IPathService, and
 * every later call goes through that connection. On a fresh database, CreateDatabaseAsync has to
 * run before the other calls, because it is the only place the table is created. Each method that
 * touches the table first waits on the static Mutex, so calls from any instance of this class run
 * one at a time.
 */
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using DrameVia.Helpers;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceHorizonteDescriptorEnt : ISqliteService<HorizonteDescriptorEnt>

    {
        /// <summary>
        /// Each instance opens its own connection, but all of them point at the same database file.
        /// </summary>
        private SQLiteAsyncConnection _sqlCon;

        /// <summary>
        /// Static, so it is shared by every instance of this class and serializes their table
        /// access; other service classes hold separate locks and are not blocked by it.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceHorizonteDescriptorEnt()
        {            
            var _databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            // The true argument tells sqlite-net to store DateTime values as ticks.
            _sqlCon = new SQLiteAsyncConnection(_databasePath, true);
        }

        /// <summary>
        /// Drops the table before recreating it, so every stored descriptor is lost on each call.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<HorizonteDescriptorEnt>();
                await _sqlCon.CreateTableAsync<HorizonteDescriptorEnt>().ConfigureAwait(false);
            }
         }

        public Task<HorizonteDescriptorEnt> Get(HorizonteDescriptorEnt item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The lock is held only while the query runs. The empty list made up front is replaced by
        /// the query result, so an empty table also yields an empty list.
        /// </summary>
        public async Task<IList<HorizonteDescriptorEnt>> GetAll()
        {
            List<HorizonteDescriptorEnt> listHorizonteDescriptorEnt = new List<HorizonteDescriptorEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                listHorizonteDescriptorEnt = await _sqlCon.Table<HorizonteDescriptorEnt>().ToListAsync().ConfigureAwait(false);
            }

            return listHorizonteDescriptorEnt;
        }

        /// <summary>
        /// Writes every item in one sqlite-net call without first looking for rows that already
        /// exist, which Insert does.
        /// </summary>
        public async Task InsertAll(List<HorizonteDescriptorEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {

                throw;
            }
        }

        /// <summary>
        /// Acts as an upsert. It looks for a row with the same iIdHorizonteDescriptor and updates
        /// that row when one is found, or inserts the item otherwise. The lookup and the write
        /// share one lock hold, so no other call of this class can add the same id between them.
        /// </summary>
        public async Task Insert(HorizonteDescriptorEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var exists = await _sqlCon.Table<HorizonteDescriptorEnt>().Where(x => x.iIdHorizonteDescriptor == item.iIdHorizonteDescriptor).FirstOrDefaultAsync();
                    if (exists != null)
                    {
                        item.iIdHorizonteDescriptor = exists.iIdHorizonteDescriptor;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public async Task Remove(HorizonteDescriptorEnt item)
        {
            throw new NotImplementedException();
        }
    }
}
