/*
 * Stores and reads MetodoLaboratorioEnt records in a local SQLite table through an async
 * connection opened in the constructor on the path given by the platform path service. Writes go
 * through InsertAll, which adds rows as given, or Insert, which updates a row when its
 * iIdMetodoLaboratorio is already stored and inserts it otherwise. Reads come from GetAll and Get,
 * and Remove deletes by id. All methods except Remove run inside a lock that every instance of the
 * class shares.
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
    public class SqliteServiceMetodoLaboratorioEnt : ISqliteService<Models.Administracion.MetodoLaboratorioEnt>
    {
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceMetodoLaboratorioEnt()
        {
            var pathDB = DependencyService.Get<IPathService>().GetDatabasePath();
            // DateTime values are saved as tick counts because of storeDateTimeAsTicks.
            _sqlCon = new SQLiteAsyncConnection(pathDB, storeDateTimeAsTicks: true);
        }
        /// <summary>
        /// One static lock for the class, shared by all its instances; other service classes each
        /// hold their own.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        /// <summary>
        /// Drops before creating, so all rows are lost and the table takes the current model's
        /// schema.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<Models.Administracion.MetodoLaboratorioEnt>();
                await _sqlCon.CreateTableAsync<Models.Administracion.MetodoLaboratorioEnt>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// No duplicate check is made here; exceptions leave through the bare rethrow with their
        /// original stack trace, and the using block has already freed the lock.
        /// </summary>
        public async Task InsertAll(List<Models.Administracion.MetodoLaboratorioEnt> items)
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
        /// The empty list made first is replaced by the query result, so an empty table yields an
        /// empty list.
        /// </summary>
        public async Task<IList<Models.Administracion.MetodoLaboratorioEnt>> GetAll()
        {

            var items = new List<Models.Administracion.MetodoLaboratorioEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                items = await _sqlCon.Table<Models.Administracion.MetodoLaboratorioEnt>().ToListAsync().ConfigureAwait(false);

            }

            return items;
        }

        /// <summary>
        /// Looks for a stored row with the same iIdMetodoLaboratorio and updates it if found, else
        /// inserts the item. Both steps run under the same lock hold.
        /// </summary>
        public async Task Insert(Models.Administracion.MetodoLaboratorioEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    var itemTmp = await _sqlCon.Table<Models.Administracion.MetodoLaboratorioEnt>()
                        .Where(x => x.iIdMetodoLaboratorio == item.iIdMetodoLaboratorio).FirstOrDefaultAsync();
                    if (itemTmp == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        // The match was by equal id, so this leaves the item's id unchanged.
                        item.iIdMetodoLaboratorio = itemTmp.iIdMetodoLaboratorio;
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
        /// Only iIdMetodoLaboratorio of the argument is used; returns null when no row has it.
        /// </summary>
        public async Task<Models.Administracion.MetodoLaboratorioEnt> Get(Models.Administracion.MetodoLaboratorioEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<Models.Administracion.MetodoLaboratorioEnt>().Where(x => x.iIdMetodoLaboratorio == item.iIdMetodoLaboratorio).FirstOrDefaultAsync();
            }
        }

        /// <summary>
        /// Fetches the stored row by id and deletes that row; missing ids are ignored.
        /// </summary>
        public async Task Remove(Models.Administracion.MetodoLaboratorioEnt item)
        {
            var existingItem = await _sqlCon.Table<Models.Administracion.MetodoLaboratorioEnt>().Where(x => x.iIdMetodoLaboratorio == item.iIdMetodoLaboratorio).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
