/*
 * Manages CorteEnt records in the local SQLite database whose file path comes from IPathService.
 * CreateDatabaseAsync drops and recreates the table, so it has to run before data is stored. Get,
 * GetAll and InsertAll run under the class's static AsyncLock. Insert does its lookup and write
 * without taking that lock. Insert stores an item as new or overwrites the row with the same
 * iIdCorte. GetByIdLabor filters cuts by labor id and returns them synchronously.
 */
using DrameVia.Helpers;
using DrameVia.Models.General;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceCorteEnt : ISqliteService<CorteEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so Get, GetAll, InsertAll and CreateDatabaseAsync are serialized across every
        /// instance of this class.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();
        public SqliteServiceCorteEnt()
        {
            var path = DependencyService.Get<IPathService>()
            .GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(path);
        }

        /// <summary>
        /// Drops and recreates the table, so every stored cut is removed.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<CorteEnt>();
                await _sqlCon.CreateTableAsync<CorteEnt>(CreateFlags.None).ConfigureAwait(false);
            }
        }

        public async Task<CorteEnt> Get(CorteEnt item)
        {
            // Returns the first cut whose iIdCorte matches the item's, or null when there is none.
            using (await Mutex.LockAsync().ConfigureAwait(false))
                return await _sqlCon.Table<CorteEnt>().Where(x => x.iIdCorte == item.iIdCorte).FirstOrDefaultAsync();
        }


        public async Task<IList<CorteEnt>> GetAll()
        {
            List<CorteEnt> list = new List<CorteEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // An empty table yields an empty list rather than null.
                list = await _sqlCon.Table<CorteEnt>().ToListAsync().ConfigureAwait(false);
            }
            return list;
        
        }
        public async Task Insert(CorteEnt item)
        {
            try
            {
                // The lookup decides between insert and update. This method does not take the
                // Mutex that the other data methods use.
                CorteEnt itemtemp = await _sqlCon.Table<CorteEnt>().Where(x => x.iIdCorte == item.iIdCorte).FirstOrDefaultAsync();
                // Example: a cut whose iIdCorte is not stored is inserted and the method returns.
                // Otherwise the stored row is updated with the item's values.
                if (itemtemp == null)
                {
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    return;
                }
       
                item.iIdCorte = itemtemp.iIdCorte;
                await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    
                
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task InsertAll(List<CorteEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The list is inserted as new rows in one call, with no per-item lookup.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task Remove(CorteEnt item)
        {
            throw new NotImplementedException();
           
        }



        public List<CorteEnt> GetByIdLabor(Guid? iIdLabor)
        {
            // Returns every cut whose iIdLabor equals the argument, waiting on the async query
            // through Result instead of awaiting it.
            return _sqlCon.Table<CorteEnt>().Where(x => x.iIdLabor == iIdLabor).ToListAsync().Result;
        }
    }
}
