/*
 * Keeps LaborEnt records in the local SQLite database through ISqliteService. The class adds a
 * lookup by level id on top of the usual create, read and upsert calls. The constructor connects
 * to the file named by IPathService, and CreateDatabaseAsync builds the table that the other
 * methods need. The async methods wait on a static Mutex held per class, so their queries and
 * writes run in sequence across instances.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameVia.Helpers;
using DrameVia.Models.General;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceLaborEnt : ISqliteService<LaborEnt>
    {
        private SQLiteAsyncConnection _sqlCon;

        /// <summary>
        /// One lock for all instances of this class, guarding the shared table.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLaborEnt()
        {            
            var _databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            // Passing true stores DateTime columns as ticks in sqlite-net.
            _sqlCon = new SQLiteAsyncConnection(_databasePath, true);
        }

        /// <summary>
        /// Drops the table first, deleting every stored working.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<LaborEnt>();
                await _sqlCon.CreateTableAsync<LaborEnt>().ConfigureAwait(false);
            }
         }

        /// <summary>
        /// Matches on iIdLabor only and returns the first match, or null when there is none.
        /// </summary>
        public async Task<LaborEnt> Get(LaborEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<LaborEnt>().Where(x => x.iIdLabor == item.iIdLabor).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// The initial list is overwritten by the query result, which is empty for an empty table.
        /// </summary>
        public async Task<IList<LaborEnt>> GetAll()
        {
            List<LaborEnt> listLaborEnt = new List<LaborEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                listLaborEnt = await _sqlCon.Table<LaborEnt>().ToListAsync().ConfigureAwait(false);
            }

            return listLaborEnt;
        }

        /// <summary>
        /// An item whose iIdLabor is found is written back with UpdateAsync; otherwise it is
        /// inserted as a new row. Both steps run under a single lock hold.
        /// </summary>
        public async Task Insert(LaborEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {

                    var exists = await _sqlCon.Table<LaborEnt>().Where(x => x.iIdLabor == item.iIdLabor).FirstOrDefaultAsync();
                    if (exists != null)
                    {
                        item.iIdLabor = exists.iIdLabor;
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

        /// <summary>
        /// Inserts the whole list in one call and does no existence check per item.
        /// </summary>
        public async Task InsertAll(List<LaborEnt> items)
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

        public async Task Remove(LaborEnt item)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns the labors whose iIdNivel equals the argument. It gets the result synchronously
        /// by reading Result, and it does not take Mutex.
        /// </summary>
        public List<LaborEnt> GetByIdNivel(Guid? iIdNivel)
        {
            var query = _sqlCon.Table<LaborEnt>().Where(x => x.iIdNivel == iIdNivel)
                .ToListAsync();
            return query.Result;
        }
    }
}
