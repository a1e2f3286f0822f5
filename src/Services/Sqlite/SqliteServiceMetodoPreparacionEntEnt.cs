/*
 * Handles local SQLite storage of MetodoPreparacionEnt records through an async connection each
 * instance opens on the database path from the platform path service. Rows are identified by
 * iIdMetodoPreparacion: Insert uses it to choose between update and insert, Get returns the row
 * holding it, and Remove deletes that row. InsertAll adds a list as given and GetAll reads the
 * whole table. Every method except Remove takes a static lock first, so those calls from any
 * instance of this class never overlap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Helpers;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceMetodoPreparacionEntEnt : ISqliteService<Models.Administracion.MetodoPreparacionEnt>
    {
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceMetodoPreparacionEntEnt()
        {
            var pathDB = DependencyService.Get<IPathService>().GetDatabasePath();
            // storeDateTimeAsTicks stores DateTime columns as tick counts instead of text.
            _sqlCon = new SQLiteAsyncConnection(pathDB, storeDateTimeAsTicks: true);
        }
        /// <summary>
        /// Shared by every instance because it is static; each instance still has its own
        /// connection.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        /// <summary>
        /// Drops before creating, so every stored row is lost and the table takes the current
        /// model's schema.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<Models.Administracion.MetodoPreparacionEnt>();
                await _sqlCon.CreateTableAsync<Models.Administracion.MetodoPreparacionEnt>().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// Writes the list in one call and never checks whether an id is already stored; a failure
        /// is rethrown with its stack trace intact.
        /// </summary>
        public async Task InsertAll(List<Models.Administracion.MetodoPreparacionEnt> items)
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
        /// The query result replaces the initial empty list, so the caller gets every row or an
        /// empty list.
        /// </summary>
        public async Task<IList<Models.Administracion.MetodoPreparacionEnt>> GetAll()
        {
            var items = new List<Models.Administracion.MetodoPreparacionEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                items = await _sqlCon.Table<Models.Administracion.MetodoPreparacionEnt>().ToListAsync().ConfigureAwait(false);

            }

            return items;
        }

        /// <summary>
        /// Upserts by iIdMetodoPreparacion: when no stored row has the id the item is inserted,
        /// otherwise it is updated. Check and write stay inside one lock hold.
        /// </summary>
        public async Task Insert(Models.Administracion.MetodoPreparacionEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var itemTmp = await _sqlCon.Table<Models.Administracion.MetodoPreparacionEnt>()
                        .Where(x => x.iIdMetodoPreparacion == item.iIdMetodoPreparacion).FirstOrDefaultAsync();
                    if (itemTmp == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        // The row found has the same id, so this assignment keeps the item's id as
                        // it was.
                        item.iIdMetodoPreparacion = itemTmp.iIdMetodoPreparacion;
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
        /// Only the argument's iIdMetodoPreparacion is compared; null comes back when nothing
        /// matches.
        /// </summary>
        public async Task<Models.Administracion.MetodoPreparacionEnt> Get(Models.Administracion.MetodoPreparacionEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<Models.Administracion.MetodoPreparacionEnt>().Where(x => x.iIdMetodoPreparacion == item.iIdMetodoPreparacion).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Finds the stored row by id and deletes it; if none exists the call does nothing.
        /// </summary>
        public async Task Remove(Models.Administracion.MetodoPreparacionEnt item)
        {
            var existingItem = await _sqlCon.Table<Models.Administracion.MetodoPreparacionEnt>().Where(x => x.iIdMetodoPreparacion == item.iIdMetodoPreparacion).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
