/*
 * Keeps MineralEstiloEnt records in a local SQLite database at the path supplied by the platform
 * IPathService. Each method that touches the connection first takes a static AsyncLock, so these
 * calls run one at a time across all instances. CreateDatabaseAsync rebuilds the table empty.
 * InsertAll adds a batch, Insert adds or overwrites one record matched on iIdMineralEstilo, and
 * GetAll reads every row.
 */
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceMineralEstiloEnt : ISqliteService<MineralEstiloEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Because it is static, one lock is shared by every instance, even though each instance
        /// opens its own connection to the same file.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceMineralEstiloEnt()
        {
            string databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            // DateTime values are stored as tick counts rather than text.
            _sqlCon = new SQLiteAsyncConnection(databasePath, storeDateTimeAsTicks: true);
        }

        public async Task CreateDatabaseAsync()
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(continueOnCapturedContext: false))
            {
                // Dropping before creating discards every existing row each time this runs.
                await _sqlCon.DropTableAsync<MineralEstiloEnt>();
                await _sqlCon.CreateTableAsync<MineralEstiloEnt>().ConfigureAwait(continueOnCapturedContext: false);
            }
        }

        public Task<MineralEstiloEnt> Get(MineralEstiloEnt item)
        {
            throw new NotImplementedException();
        }

        public async Task InsertAll(List<MineralEstiloEnt> items)
        {
            try
            {
                using (var releaser = await Mutex.LockAsync().ConfigureAwait(continueOnCapturedContext: false))
                {
                    // Items are inserted as given, with no check for existing iIdMineralEstilo
                    // values as Insert does.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(continueOnCapturedContext: false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<IList<MineralEstiloEnt>> GetAll()
        {
            List<MineralEstiloEnt> items = new List<MineralEstiloEnt>();
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {   
                // An empty table yields an empty list, not null.
                items = await _sqlCon.Table<MineralEstiloEnt>().ToListAsync().ConfigureAwait(false);
            }
            return items;
        }

        public async Task Insert(MineralEstiloEnt item)
        {
            try
            {
                using (var releaser = await Mutex.LockAsync().ConfigureAwait(continueOnCapturedContext: false))
                {
                    // The lookup runs inside the lock, so no other call through this class can
                    // write a row with the same id between this check and the write below.
                    MineralEstiloEnt result = await _sqlCon.Table<MineralEstiloEnt>().Where(x => x.iIdMineralEstilo == item.iIdMineralEstilo).FirstOrDefaultAsync();
                    if (result == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(continueOnCapturedContext: false);
                    }
                    else
                    {
                        // This copies the id that was just matched, so the value is unchanged, and
                        // UpdateAsync then locates the row by the type's primary key.
                        item.iIdMineralEstilo = result.iIdMineralEstilo;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(continueOnCapturedContext: false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(MineralEstiloEnt item)
        {
            throw new NotImplementedException();
        }
    }
}
