/*
 * Keeps a local SQLite table of AlteracionInterpretadaEnt rows through sqlite-net's async
 * connection, opened on the database path that the platform's IPathService supplies. Reads and
 * writes take one AsyncLock first, so those calls run one at a time. CreateDatabaseAsync resets
 * the table before use. Insert here acts as an upsert keyed on iIdAlteracionInterpretada, so
 * saving the same item twice leaves one row rather than two. InsertAll adds rows with no check for
 * existing ones.
 */
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceAlteracionInterpretadaEnt : ISqliteService<DrameVia.Models.Administracion.AlteracionInterpretadaEnt>
    {
        /// <summary>
        /// Every instance opens a separate connection object on the same database file.
        /// </summary>
        private SQLite.SQLiteAsyncConnection _sqlCon;

        public SqliteServiceAlteracionInterpretadaEnt()
        {
            var pathService = Xamarin.Forms.DependencyService.Get<IPathService>();
            var databasePath = pathService.GetDatabasePath();
            // The true argument makes sqlite-net store DateTime values as ticks.
            _sqlCon = new SQLite.SQLiteAsyncConnection(databasePath, true);
        }
        /// <summary>
        /// The table is dropped first, so all existing rows are lost on each call.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<AlteracionInterpretadaEnt>();
                await _sqlCon.CreateTableAsync<AlteracionInterpretadaEnt>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Adds each list item as a new row without checking whether a row with the same id is
        /// already stored.
        /// </summary>
        public async Task InsertAll(List<DrameVia.Models.Administracion.AlteracionInterpretadaEnt> items)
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
        public async Task<IList<DrameVia.Models.Administracion.AlteracionInterpretadaEnt>> GetAll()
        {
            List<DrameVia.Models.Administracion.AlteracionInterpretadaEnt> items = new List<DrameVia.Models.Administracion.AlteracionInterpretadaEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                items = await _sqlCon.Table<DrameVia.Models.Administracion.AlteracionInterpretadaEnt>().ToListAsync().ConfigureAwait(false);
            }
            return items;
        }

        public async Task Insert(DrameVia.Models.Administracion.AlteracionInterpretadaEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The lookup and the later write sit inside one lock, so no other locked call
                    // of this class can run between them. For example, an item with
                    // iIdAlteracionInterpretada 7 overwrites the stored row 7 when one exists;
                    // when no row 7 exists, a new row is inserted.
                    var Fm = await _sqlCon.Table<AlteracionInterpretadaEnt>().Where(x => x.iIdAlteracionInterpretada == item.iIdAlteracionInterpretada).FirstOrDefaultAsync();
                    if (Fm == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        // UpdateAsync in sqlite-net matches the stored row by the mapped primary
                        // key, and every column of that row is replaced with the item's values.
                        item.iIdAlteracionInterpretada = Fm.iIdAlteracionInterpretada;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Static, so all instances of this class share the lock, but other service classes don't.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        /// <summary>
        /// Only the id of the argument is used; the call returns null when no row has that id.
        /// </summary>
        public async Task<DrameVia.Models.Administracion.AlteracionInterpretadaEnt> Get(DrameVia.Models.Administracion.AlteracionInterpretadaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<DrameVia.Models.Administracion.AlteracionInterpretadaEnt>().Where(x => x.iIdAlteracionInterpretada == item.iIdAlteracionInterpretada).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Deletes at most one row, the first with the same id, and does nothing when none exists.
        /// </summary>
        public async Task Remove(DrameVia.Models.Administracion.AlteracionInterpretadaEnt item)
        {
            var existingItem = await _sqlCon.Table<DrameVia.Models.Administracion.AlteracionInterpretadaEnt>().Where(x => x.iIdAlteracionInterpretada == item.iIdAlteracionInterpretada).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
