/*
 * Stores and reads SistemaUsuarioEnt rows in a local SQLite database whose file path comes from
 * the platform IPathService. Each data method except Remove runs its database calls inside a
 * static AsyncLock, so calls made through this class run one at a time. Users are matched on
 * vUsuario without regard to case, and Insert updates a matching row rather than adding a second
 * one.
 */
using DrameVia.Helpers;
using DrameVia.Models.Seguridad;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
  public class SqliteServiceSistemaUsuarioEnt : ISqliteService<SistemaUsuarioEnt>
  {
        #region Fields

        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so every instance of this class shares the lock while each instance keeps its
        /// own connection.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        #endregion

        #region Constructor

        public SqliteServiceSistemaUsuarioEnt()
        {
            // Xamarin.Forms DependencyService resolves the platform implementation, so a platform
            // project must register an IPathService.
            var dependency = DependencyService.Get<IPathService>();
            var path = dependency.GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(path);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Drops the table before creating it, so every stored user row is lost.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<SistemaUsuarioEnt>();
                await _sqlCon.CreateTableAsync<SistemaUsuarioEnt>().ConfigureAwait(false);
            }
        }
        public async Task<IList<SistemaUsuarioEnt>> GetAll()
        {
            var itss = new List<SistemaUsuarioEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Replaces the placeholder list; an empty table gives an empty list, not null.
                itss = await _sqlCon.Table<SistemaUsuarioEnt>().ToListAsync().ConfigureAwait(false);
            }
            return itss;
        }
        public async Task InsertAll(List<SistemaUsuarioEnt> items)
        {
            // The catch only rethrows, so SQLite errors reach the caller unchanged, and the using
            // block has already released the lock.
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
        public async Task Insert(SistemaUsuarioEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Both sides are upper-cased, so a stored "Admin" matches an incoming "ADMIN".
                    var itemExist = await _sqlCon.Table<SistemaUsuarioEnt>().Where(x => x.vUsuario.ToUpper() == item.vUsuario.ToUpper()).FirstOrDefaultAsync();
                    if (itemExist == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        // Copies the stored spelling onto the item, so in the example above the
                        // row keeps "Admin" after the update.
                        item.vUsuario = itemExist.vUsuario;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<SistemaUsuarioEnt> Get(SistemaUsuarioEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Same case-insensitive match as Insert; null when no row exists, otherwise
                    // the first match.
                    var itemExist = await _sqlCon.Table<SistemaUsuarioEnt>().Where(x => x.vUsuario.ToUpper() == item.vUsuario.ToUpper()).FirstOrDefaultAsync();
                    if(itemExist == null)
                    {
                        return null;
                    }
                    return itemExist;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public async Task Remove(SistemaUsuarioEnt item)
        {
        }
    }

    #endregion

}
