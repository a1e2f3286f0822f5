/*
 * Wraps a SQLite table of LitologiaSubtipoEnt in async methods that, except Remove, run behind one
 * static lock of this class. The constructor resolves the database path through the Xamarin.Forms
 * DependencyService and opens a connection on it. CreateDatabaseAsync drops and recreates the
 * table, InsertAll and Insert add or refresh rows, Get finds one row by iIdLitologiaSubtipo, and
 * GetAll returns every row.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceLitologiaSubtipoEnt : ISqliteService<LitologiaSubtipoEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLitologiaSubtipoEnt()
        {
            string _databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            // Each instance gets its own connection object to the same file, and the static lock
            // is what orders calls between instances.
            _sqlCon = new SQLiteAsyncConnection(_databasePath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Existing rows are lost here, and the next line creates an empty table from the
                // LitologiaSubtipoEnt mapping.
                await _sqlCon.DropTableAsync<LitologiaSubtipoEnt>();
                await _sqlCon.CreateTableAsync<LitologiaSubtipoEnt>().ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<LitologiaSubtipoEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // A failing batch surfaces to the caller, because the catch only rethrows.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<LitologiaSubtipoEnt> Get(LitologiaSubtipoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only the key of item is used. The result is the stored row, or null when none
                // has that key.
                return await _sqlCon.Table<LitologiaSubtipoEnt>().Where(x => x.iIdLitologiaSubtipo == item.iIdLitologiaSubtipo).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<LitologiaSubtipoEnt>> GetAll()
        {
            List<LitologiaSubtipoEnt> states = new List<LitologiaSubtipoEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The query result replaces the initial empty list, so callers get the full table
                // in one list.
                states = await _sqlCon.Table<LitologiaSubtipoEnt>().ToListAsync().ConfigureAwait(false);
            }
            return states;
        }

        public async Task Insert(LitologiaSubtipoEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Insert-or-update under one lock hold: with iIdLitologiaSubtipo 3 already
                    // stored the item overwrites that row, and with no row 3 a new row is added.
                    var curItem = await _sqlCon.Table<LitologiaSubtipoEnt>().Where(x => x.iIdLitologiaSubtipo == item.iIdLitologiaSubtipo).FirstOrDefaultAsync();
                    if (curItem == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdLitologiaSubtipo = curItem.iIdLitologiaSubtipo;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(LitologiaSubtipoEnt item)
        {
            throw new NotSupportedException();
        }
    }
}
