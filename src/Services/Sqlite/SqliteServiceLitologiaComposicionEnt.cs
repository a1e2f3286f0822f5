/*
 * Persists LitologiaComposicionEnt records in the shared local SQLite file through ISqliteService.
 * The connection is opened on the path from IPathService, and CreateDatabaseAsync has to build the
 * table before the other calls run. Get reads a single composition, GetAll reads every row, and
 * Insert writes one item as an upsert while InsertAll adds a batch. Each async call waits on the
 * class-wide Mutex, so table access is serialized across instances.
 */
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Models.General;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceLitologiaComposicionEnt : ISqliteService<LitologiaComposicionEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Shared by every instance of this class, so their database calls queue behind one
        /// another.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLitologiaComposicionEnt()
        {            
            var _databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            // true sets sqlite-net's storeDateTimeAsTicks option.
            _sqlCon = new SQLiteAsyncConnection(_databasePath, true);
        }

        /// <summary>
        /// The drop comes first, so all compositions saved before are erased.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<LitologiaComposicionEnt>();
                await _sqlCon.CreateTableAsync<LitologiaComposicionEnt>().ConfigureAwait(false);
            }
         }

        /// <summary>
        /// Finds the first row with a matching iIdLitologiaComposicion. When no row matches, it
        /// returns null.
        /// </summary>
        public async Task<LitologiaComposicionEnt> Get(LitologiaComposicionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<LitologiaComposicionEnt>().Where(x => x.iIdLitologiaComposicion == item.iIdLitologiaComposicion).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Batch insert in one call, with no check for ids already in the table.
        /// </summary>
        public async Task InsertAll(List<LitologiaComposicionEnt> items)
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
        /// Lock is held only for the query. An empty table produces an empty list.
        /// </summary>
        public async Task<IList<LitologiaComposicionEnt>> GetAll()
        {
            List<LitologiaComposicionEnt> listLitologiaComposicionEnt = new List<LitologiaComposicionEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                listLitologiaComposicionEnt = await _sqlCon.Table<LitologiaComposicionEnt>().ToListAsync().ConfigureAwait(false);
            }

            return listLitologiaComposicionEnt;
        }

        /// <summary>
        /// Looks for an existing row with the same iIdLitologiaComposicion. If one exists, the item
        /// replaces it through UpdateAsync; otherwise InsertAsync adds it. Because both steps sit
        /// under one lock hold, no other call of this class can insert that id in between.
        /// </summary>
        public async Task Insert(LitologiaComposicionEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var exists = await _sqlCon.Table<LitologiaComposicionEnt>().Where(x => x.iIdLitologiaComposicion == item.iIdLitologiaComposicion).FirstOrDefaultAsync();
                    if (exists != null)
                    {
                        item.iIdLitologiaComposicion = exists.iIdLitologiaComposicion;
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

        public async Task Remove(LitologiaComposicionEnt item)
        {
            throw new NotImplementedException();
        }
    }
}
