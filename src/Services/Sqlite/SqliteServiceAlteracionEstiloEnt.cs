/*
 * Keeps a local SQLite table of AlteracionEstiloEnt rows through sqlite-net's async connection,
 * opened on the database file path that the platform's IPathService supplies. Every method except
 * Remove takes one AsyncLock before touching the table, so those calls run one at a time.
 * CreateDatabaseAsync has to run before the other calls, because it resets the table. Insert and
 * InsertAll add rows, while Get and Remove find a row only by iIdAlteracionEstilo.
 */
using DrameVia.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceAlteracionEstiloEnt : ISqliteService<DrameVia.Models.Administracion.AlteracionEstiloEnt>
    {
        /// <summary>
        /// Each instance opens its own connection object, but every one points at the same file
        /// returned by GetDatabasePath.
        /// </summary>
        private SQLite.SQLiteAsyncConnection _sqlCon;

        public SqliteServiceAlteracionEstiloEnt()
        {
            var pathService = Xamarin.Forms.DependencyService.Get<IPathService>();
            var databasePath = pathService.GetDatabasePath();
            // The true argument makes sqlite-net store DateTime values as ticks.
            _sqlCon = new SQLite.SQLiteAsyncConnection(databasePath, true);
        }

        /// <summary>
        /// The drop runs first, so every row already stored is lost before the empty table is
        /// created.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<DrameVia.Models.Administracion.AlteracionEstiloEnt>();
                await _sqlCon.CreateTableAsync<DrameVia.Models.Administracion.AlteracionEstiloEnt>().ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<DrameVia.Models.Administracion.AlteracionEstiloEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<IList<DrameVia.Models.Administracion.AlteracionEstiloEnt>> GetAll()
        {
            List<DrameVia.Models.Administracion.AlteracionEstiloEnt> items = new List<DrameVia.Models.Administracion.AlteracionEstiloEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                items = await _sqlCon.Table<DrameVia.Models.Administracion.AlteracionEstiloEnt>().ToListAsync().ConfigureAwait(false);
            }
            return items;
        }

        /// <summary>
        /// Always adds a new row and never looks for a stored row with the same id first.
        /// </summary>
        public async Task Insert(DrameVia.Models.Administracion.AlteracionEstiloEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Static, so every instance of this class shares the lock; the other service classes each
        /// declare their own.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        /// <summary>
        /// Only iIdAlteracionEstilo of the argument is read; the call returns the stored row with
        /// that value, or null when none matches.
        /// </summary>
        public async Task<DrameVia.Models.Administracion.AlteracionEstiloEnt> Get(DrameVia.Models.Administracion.AlteracionEstiloEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<DrameVia.Models.Administracion.AlteracionEstiloEnt>().Where(x => x.iIdAlteracionEstilo == item.iIdAlteracionEstilo).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Deletes at most the first matching row; when nothing matches, nothing is deleted and no
        /// error is raised.
        /// </summary>
        public async Task Remove(DrameVia.Models.Administracion.AlteracionEstiloEnt item)
        {
            var existingItem = await _sqlCon.Table<DrameVia.Models.Administracion.AlteracionEstiloEnt>().Where(x => x.iIdAlteracionEstilo == item.iIdAlteracionEstilo).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
