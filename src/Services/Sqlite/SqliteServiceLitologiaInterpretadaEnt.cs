/*
 * Mirrors LitologiaInterpretadaEnt records into a table of the local SQLite database located
 * through IPathService. A private static AsyncLock serializes the methods of this class, and
 * ConfigureAwait(false) lets the awaits resume off the caller's context. CreateDatabaseAsync
 * replaces the table with an empty one, after which InsertAll and Insert write rows and GetAll
 * returns them all.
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
    public class SqliteServiceLitologiaInterpretadaEnt : ISqliteService<LitologiaInterpretadaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so the lock orders calls across every instance of this class, not just within
        /// one.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceLitologiaInterpretadaEnt()
        {
            string _databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(_databasePath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Drop and create run under one lock hold, so no read of this class sees the table
                // missing between the two steps.
                await _sqlCon.DropTableAsync<LitologiaInterpretadaEnt>();
                await _sqlCon.CreateTableAsync<LitologiaInterpretadaEnt>().ConfigureAwait(false);
            }
        }

        public Task<LitologiaInterpretadaEnt> Get(LitologiaInterpretadaEnt item)
        {
            throw new NotSupportedException();
        }

        public async Task<IList<LitologiaInterpretadaEnt>> GetAll()
        {
            List<LitologiaInterpretadaEnt> states = new List<LitologiaInterpretadaEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Loads the whole table in one query, and an empty table yields an empty list.
                states = await _sqlCon.Table<LitologiaInterpretadaEnt>().ToListAsync().ConfigureAwait(false);
            }
            return states;
        }

        public async Task InsertAll(List<LitologiaInterpretadaEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Any exception from the bulk insert passes through the catch unchanged.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Insert(LitologiaInterpretadaEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Looks up the stored row with the same iIdLitologiaInterpretada. Null sends
                    // the item to InsertAsync, and a hit sends it to UpdateAsync with that key
                    // copied onto the item.
                    var curItem = await _sqlCon.Table<LitologiaInterpretadaEnt>().Where(x => x.iIdLitologiaInterpretada == item.iIdLitologiaInterpretada).FirstOrDefaultAsync();
                    if (curItem == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdLitologiaInterpretada = curItem.iIdLitologiaInterpretada;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(LitologiaInterpretadaEnt item)
        {
            throw new NotSupportedException();
        }
    }
}
