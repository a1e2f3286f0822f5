/*
 * Saves and loads MineralEnt records in a local SQLite table using an async connection each
 * instance opens on the platform database path. Records are keyed by iIdMineral, which Get, Insert
 * and Remove compare to find the stored row. Insert updates a row it finds and inserts otherwise,
 * while InsertAll adds a list with no check. A static lock, shared by all instances, wraps each
 * method but Remove, so their database work runs one call at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceMineralEnt : ISqliteService<MineralEnt>
    {
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceMineralEnt()
        {
            var pathDB = DependencyService.Get<IPathService>().GetDatabasePath();
            // DateTime columns are stored as tick counts through storeDateTimeAsTicks.
            _sqlCon = new SQLiteAsyncConnection(pathDB, storeDateTimeAsTicks: true);
        }
        /// <summary>
        /// Static, so one lock covers all instances of this class.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        /// <summary>
        /// Drops before creating, so every stored row is lost and the table is rebuilt from the
        /// current model.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<MineralEnt>();
                await _sqlCon.CreateTableAsync<MineralEnt>().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Returns the first row with the argument's iIdMineral, or null when no row has it.
        /// </summary>
        public async  Task<MineralEnt> Get(MineralEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MineralEnt>().Where(x => x.iIdMineral == item.iIdMineral).FirstOrDefaultAsync();

            }
        }

        /// <summary>
        /// Returns every row; an empty table gives an empty list.
        /// </summary>
        public async Task<IList<MineralEnt>> GetAll()
        {
            
            var items = new List<MineralEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                items = await _sqlCon.Table<MineralEnt>().ToListAsync().ConfigureAwait(false);

            }

            return items;
        }

        /// <summary>
        /// Upsert by iIdMineral, with the lookup and the write done under one lock hold so another
        /// locked call cannot add the same id in between.
        /// </summary>
        public async Task Insert(MineralEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var itemTmp = await _sqlCon.Table<MineralEnt>()
                        .Where(x => x.iIdMineral == item.iIdMineral ).FirstOrDefaultAsync();
                    if (itemTmp == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        item.iIdMineral = itemTmp.iIdMineral;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Adds the whole list without checking ids; exceptions are rethrown with their stack trace
        /// kept.
        /// </summary>
        public async Task InsertAll(List<MineralEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes the stored row matched by id; nothing happens when no row matches.
        /// </summary>
        public async Task Remove(MineralEnt item)
        {
            var existingItem = await _sqlCon.Table<MineralEnt>().Where(x => x.iIdMineral == item.iIdMineral).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
