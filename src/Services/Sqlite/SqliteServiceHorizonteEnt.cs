/*
 * Stores HorizonteEnt records in the device SQLite database through the ISqliteService contract,
 * using a connection opened on the path from IPathService. CreateDatabaseAsync creates the table
 * and has to run first. After that, GetAll reads the rows back, and Insert or InsertAll writes
 * them. Every table access waits on a Mutex that all instances of this class share.
 */
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.Geologia;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceHorizonteEnt : ISqliteService<HorizonteEnt>
    {
        private SQLiteAsyncConnection _sqlCon;

        /// <summary>
        /// Shared across instances of this class only. It orders their reads and writes against the
        /// common database file.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceHorizonteEnt()
        {            
            var _databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            // sqlite-net's storeDateTimeAsTicks flag is set to true here.
            _sqlCon = new SQLiteAsyncConnection(_databasePath, true);
        }

        /// <summary>
        /// Dropping first discards all horizons already saved.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<HorizonteEnt>();
                await _sqlCon.CreateTableAsync<HorizonteEnt>().ConfigureAwait(false);
            }
         }

        public Task<HorizonteEnt> Get(HorizonteEnt item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns every stored horizon. When the table has no rows the result is an empty list,
        /// not null.
        /// </summary>
        public async Task<IList<HorizonteEnt>> GetAll()
        {
            List<HorizonteEnt> listHorizonteEnt = new List<HorizonteEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                listHorizonteEnt = await _sqlCon.Table<HorizonteEnt>().ToListAsync().ConfigureAwait(false);
            }

            return listHorizonteEnt;
        }

        /// <summary>
        /// Bulk path that does not check for existing ids. For an item whose iIdHorizonte is
        /// already stored, Insert is the method that updates instead.
        /// </summary>
        public async Task InsertAll(List<HorizonteEnt> items)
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
        /// Decides between update and insert by querying for a row with an equal iIdHorizonte. With
        /// a match, UpdateAsync rewrites it; without one, InsertAsync adds a new row.
        /// </summary>
        public async Task Insert(HorizonteEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // This query runs inside the lock, so the existence check and the write that
                    // follows cannot interleave with another call of this class.
                    var exists = await _sqlCon.Table<HorizonteEnt>().Where(x => x.iIdHorizonte == item.iIdHorizonte).FirstOrDefaultAsync();
                    if (exists != null)
                    {
                        item.iIdHorizonte = exists.iIdHorizonte;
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

        public async Task Remove(HorizonteEnt item)
        {
            throw new NotImplementedException();
        }
    }
}
