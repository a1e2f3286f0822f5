/*
 * Keeps TipoMuestreoEnt rows in the app's SQLite file through sqlite-net's async API, running
 * every call one at a time through a static lock shared by all instances of this class.
 * CreateDatabaseAsync empties and recreates the table, InsertAll bulk-loads it, and Insert adds or
 * overwrites single rows by iIdTipoMuestreo. Get finds a row by abbreviation rather than by id,
 * and GetAll returns everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Helpers;
using DrameVia.Models;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    class SqliteServiceTipoMuestreoEnt : ISqliteService<TipoMuestreoEnt>
    {
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLiteAsyncConnection _sqlCon;
        public SqliteServiceTipoMuestreoEnt()
        {
            var databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath, true);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Every existing row is lost here, so the create that follows always starts from
                // an empty table.
                await _sqlCon.DropTableAsync<TipoMuestreoEnt>();
                // Sólo creará las tablas que no existan      
                await _sqlCon.CreateTableAsync<TipoMuestreoEnt>().ConfigureAwait(false);  

            }
        }

        public async Task<TipoMuestreoEnt> Get(TipoMuestreoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // This is a case-insensitive substring match, so a requested vAbreviatura of "ab"
                // finds a stored "XABY". The first matching row wins, and when several match
                // without an ordering, SQLite decides which one.
                var orgs = await _sqlCon.Table<TipoMuestreoEnt>()
                                    .Where(x => x.vAbreviatura.ToUpper().Contains(item.vAbreviatura.ToUpper()))
                                    .FirstOrDefaultAsync();
                if (orgs == null)
                {
                    return null;
                }
                return orgs;
            }
        }

        public async Task InsertAll(List<TipoMuestreoEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Adds every item without looking for existing ids, unlike Insert.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }






        #region Pending methods

        public async Task<IList<TipoMuestreoEnt>> GetAll()
        {
            List<TipoMuestreoEnt> muestr = new List<TipoMuestreoEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                muestr = await _sqlCon.Table<TipoMuestreoEnt>().ToListAsync().ConfigureAwait(false);
            }
            return muestr;
        }

        public async Task Insert(TipoMuestreoEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                   
                   
                        // The lookup by id chooses between insert and update, all under the lock,
                        // so no other call of this class can add the same id in between.
                        var localitem = await _sqlCon.Table<TipoMuestreoEnt>()
                                                    .Where(x => x.iIdTipoMuestreo == item.iIdTipoMuestreo)
                                                    .FirstOrDefaultAsync();
                        if (localitem == null)
                        {
                            await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                        }
                        else
                        {
                            item.iIdTipoMuestreo = localitem.iIdTipoMuestreo;
                            // sqlite-net's UpdateAsync rewrites the stored row identified by the
                            // item's primary key with all of the item's column values.
                            await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                        }
                    


                }

            }
            catch (Exception)
            {

                throw;
            }
        }
        public async Task Remove(TipoMuestreoEnt item)
        {
           
        }

        #endregion
    }
}
