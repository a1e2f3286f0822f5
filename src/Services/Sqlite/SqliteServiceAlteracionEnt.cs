/*
 * Stores and reads AlteracionEnt rows in a local SQLite database whose file path comes from the
 * platform IPathService, resolved through Xamarin.Forms DependencyService. Every method except
 * Remove first takes a static AsyncLock, so those calls run one at a time. CreateDatabaseAsync
 * drops and recreates the table. Insert looks a row up by iIdAlteracion and then inserts or
 * updates it.
 */
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using DrameVia.Utils;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceAlteracionEnt : ISqliteService<AlteracionEnt>
    {
        /// <summary>
        /// Each instance opens its own connection on the resolved database path, and every method
        /// here queries through it.
        /// </summary>
        SQLiteAsyncConnection _sqlCon;
        public SqliteServiceAlteracionEnt()
        {
            _sqlCon = new SQLiteAsyncConnection(DependencyService.Get<IPathService>().GetDatabasePath());
        }

        /// <summary>
        /// Dropping before creating wipes all stored rows, so calling this after InsertAll discards
        /// what was just inserted.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<AlteracionEnt>();
                await _sqlCon.CreateTableAsync<AlteracionEnt>().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Static, so every instance of this class waits on the same lock even though each has its
        /// own connection.
        /// </summary>
        static readonly AsyncLock Mutex = new AsyncLock();

        public async Task<AlteracionEnt> Get(AlteracionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only item's iIdAlteracion is read; FirstOrDefaultAsync yields null when no row
                // has it.
                return await _sqlCon.Table<AlteracionEnt>().Where(x => x.iIdAlteracion == item.iIdAlteracion).FirstOrDefaultAsync();
                
            }
        }

        public async Task InsertAll(List<AlteracionEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
                return;
            }
            catch (Exception)
            {

                throw;
            }
        }

        public async Task<IList<AlteracionEnt>> GetAll()
        {
            List<AlteracionEnt> list = new List<AlteracionEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                list = await _sqlCon.Table<AlteracionEnt>().ToListAsync().ConfigureAwait(false);
            }
            return list;
        }

        public async Task Insert(AlteracionEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The lookup and the write happen under one hold of the lock, so no other
                    // locked call can insert the same key in between. A missing key is inserted;
                    // an existing row is overwritten through UpdateAsync, which sqlite-net matches
                    // by the type's primary key.
                    var existItem = await _sqlCon.Table<AlteracionEnt>().Where(x => x.iIdAlteracion == item.iIdAlteracion).FirstOrDefaultAsync();
                    if (existItem == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdAlteracion = existItem.iIdAlteracion;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }
                return;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(AlteracionEnt item)
        {
            // The stored row, not item, is passed to DeleteAsync; when no row matches, nothing
            // happens.
            var existingItem = await _sqlCon.Table<AlteracionEnt>().Where(x => x.iIdAlteracion == item.iIdAlteracion).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
