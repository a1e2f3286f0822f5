/*
 * Keeps SistemaUsuarioValorOrganizacionalEnt rows in the app's SQLite file through sqlite-net's
 * async API, with each call run one at a time by a static lock shared by every instance of this
 * class. CreateDatabaseAsync resets the table, InsertAll and Insert add rows, Get finds the row
 * for a user name, and GetAll returns them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Helpers;
using DrameVia.Models.Seguridad;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    class SqliteServiceValorOrganizacionalEnt : ISqliteService<SistemaUsuarioValorOrganizacionalEnt>
    {
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLiteAsyncConnection _sqlCon;
        public SqliteServiceValorOrganizacionalEnt()
        {
            // The database path is resolved through Xamarin DependencyService, so a platform
            // IPathService must be registered before this class is constructed.
            var databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath, true);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The drop clears all stored rows, so CreateTableAsync always yields an empty
                // table here.
                await _sqlCon.DropTableAsync<SistemaUsuarioValorOrganizacionalEnt>();
                // Sólo creará las tablas que no existan      
                await _sqlCon.CreateTableAsync<SistemaUsuarioValorOrganizacionalEnt>().ConfigureAwait(false);  

            }
        }

        public async Task<SistemaUsuarioValorOrganizacionalEnt> Get(SistemaUsuarioValorOrganizacionalEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {

                // Compares upper-cased user names, so a requested "abc" matches a stored "ABC".
                // The first match is returned, or null when there is none.
                var orgs = await _sqlCon.Table<SistemaUsuarioValorOrganizacionalEnt>()
                                    .Where(x => x.vUsuario.ToUpper() == item.vUsuario.ToUpper())
                                    .FirstOrDefaultAsync();
                if (orgs == null)
                {
                    return null;
                }
                return orgs;
            }
        }






        #region Pending methods

        public async Task<IList<SistemaUsuarioValorOrganizacionalEnt>> GetAll()
        {
            List<SistemaUsuarioValorOrganizacionalEnt> org = new List<SistemaUsuarioValorOrganizacionalEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns the full table in one list; an empty table gives an empty list.
                org = await _sqlCon.Table<SistemaUsuarioValorOrganizacionalEnt>().ToListAsync().ConfigureAwait(false);
            }
            return org;
        }
        public async Task InsertAll(List<SistemaUsuarioValorOrganizacionalEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Writes the whole list with no lookup for users already stored.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        public async Task Insert(SistemaUsuarioValorOrganizacionalEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Always inserts with no lookup by user, so calling it twice for one user adds
                    // the row twice unless a table constraint stops it.
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);

                   

                }

            }
            catch (Exception)
            {

                throw;
            }
        }
       
        public async Task Remove(SistemaUsuarioValorOrganizacionalEnt item)
        {

        }

        #endregion
    }
}
