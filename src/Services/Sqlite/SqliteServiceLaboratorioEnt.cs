/*
 * Maps LaboratorioEnt rows to the app's local SQLite database through the ISqliteService contract,
 * and the class is internal to its assembly. Its connection uses the database path from
 * IPathService. CreateDatabaseAsync has to create the table before Get, GetAll, Insert or
 * InsertAll can use it. Every one of those async calls holds the class-wide Mutex while it touches
 * the table, so access from separate instances is serialized.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameVia.Helpers;
using SQLite;
using Xamarin.Forms;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;

namespace DrameVia.Services.Sqlite
{
    class SqliteServiceLaboratorioEnt : ISqliteService<LaboratorioEnt>
    {
        private SQLiteAsyncConnection _sqlCon;

        /// <summary>
        /// Static and per class, so every instance of this service waits on the same lock.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLaboratorioEnt()
        {            
            var _databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            // The true flag makes sqlite-net keep DateTime values as ticks.
            _sqlCon = new SQLiteAsyncConnection(_databasePath, true);
        }

        /// <summary>
        /// Every call erases the laboratory table and creates it empty.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<LaboratorioEnt>();
                await _sqlCon.CreateTableAsync<LaboratorioEnt>().ConfigureAwait(false);
            }
         }

        /// <summary>
        /// Adds all the items in a single sqlite-net call and skips the lookup that Insert
        /// performs.
        /// </summary>
        public async Task InsertAll(List<LaboratorioEnt> items)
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
        /// Looks up a laboratory by iIdLaboratorio. When no row matches, the result is null instead
        /// of an exception; errors from the query still reach the caller.
        /// </summary>
        public async Task<LaboratorioEnt> Get(LaboratorioEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    return await _sqlCon.Table<LaboratorioEnt>().Where(x=> x.iIdLaboratorio == item.iIdLaboratorio).FirstOrDefaultAsync();
                }
            }
            catch (Exception e)
            {

                throw;
            }
        }

        /// <summary>
        /// Reads the whole table under the lock. If no rows are stored, the result is an empty
        /// list.
        /// </summary>
        public async Task<IList<LaboratorioEnt>> GetAll()
        {
            List<LaboratorioEnt> listLaboratorioEnt = new List<LaboratorioEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                listLaboratorioEnt = await _sqlCon.Table<LaboratorioEnt>().ToListAsync().ConfigureAwait(false);
            }

            return listLaboratorioEnt;
        }

        /// <summary>
        /// Upsert by iIdLaboratorio: the item updates the existing row when the query finds a match
        /// and becomes a new row when it does not. Lookup and write happen inside one lock hold.
        /// </summary>
        public async Task Insert(LaboratorioEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var exists = await _sqlCon.Table<LaboratorioEnt>().Where(x=> x.iIdLaboratorio == item.iIdLaboratorio).FirstOrDefaultAsync();
                    if (exists != null)
                    {
                        item.iIdLaboratorio = exists.iIdLaboratorio;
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

        public async Task Remove(LaboratorioEnt item)
        {
            throw new NotImplementedException();
        }
    }
}
