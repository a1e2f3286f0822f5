/*
 * Keeps TipoSuperficieEnt rows in the app's SQLite file via sqlite-net's async connection. All
 * database work in this class goes through one static lock, so its calls never overlap, even
 * across instances. CreateDatabaseAsync gives an empty table, InsertAll and Insert fill it (Insert
 * updates in place when iIdTipoSuperficie already exists), and GetAll returns the contents.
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
    public class SqliteServiceTipoSuperficieEnt : ISqliteService<TipoSuperficieEnt>
    {
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLiteAsyncConnection _sqlCon;
        public SqliteServiceTipoSuperficieEnt()
        {
            var databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath, true);
        }

        public async Task CreateDatabaseAsync()
        {
            // ConfigureAwait(false) lets the code after each await resume off the calling UI
            // context.
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // All current rows are discarded, then the table is recreated from the
                // TipoSuperficieEnt mapping.
                await _sqlCon.DropTableAsync<TipoSuperficieEnt>();
                // Sólo creará las tablas que no existan      
                await _sqlCon.CreateTableAsync<TipoSuperficieEnt>().ConfigureAwait(false);  

            }
        }

        

    



        #region Pending methods

        public Task<TipoSuperficieEnt> Get(TipoSuperficieEnt item)
        {
            throw new NotSupportedException();
        }

        public async Task<IList<TipoSuperficieEnt>> GetAll()
        {
            List<TipoSuperficieEnt> banco = new List<TipoSuperficieEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                banco = await _sqlCon.Table<TipoSuperficieEnt>().ToListAsync().ConfigureAwait(false);
            }
            return banco;
        }

        public async Task InsertAll(List<TipoSuperficieEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Unlike Insert, this does no id lookup, so stored ids are inserted again
                    // unless a table constraint rejects them.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public async Task Insert(TipoSuperficieEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // For example, an item with id 5 goes through UpdateAsync when a row with id 5
                    // exists, which rewrites the row sharing the item's primary key. With no such
                    // row, the item is inserted as a new row.
                    var localitem = await _sqlCon.Table<TipoSuperficieEnt>()
                                                    .Where(x => x.iIdTipoSuperficie == item.iIdTipoSuperficie)
                                                    .FirstOrDefaultAsync();
                    if (localitem == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdTipoSuperficie = localitem.iIdTipoSuperficie;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }



                }

            }
            catch (Exception)
            {

                throw;
            }
        }
        public async Task Remove(TipoSuperficieEnt item)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
