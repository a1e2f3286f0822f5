/*
 * Keeps the per-user option and action rows in the local SQLite database at the path given by the
 * platform IPathService. Lookups match vUsuario without regard to case, and they return either the
 * first row or all rows for that user. Remove deletes rows that match the user, option id and
 * action together. Most methods wait on a static AsyncLock that every instance of this class
 * shares, while GetByUserA and Remove call the connection directly.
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
  public class SqliteServiceSistemaUsuarioOpcionesAccionesEnt : ISqliteService<SistemaUsuarioOpcionesAccionesEnt>
  {
        #region Fields

        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so every instance of this class shares the lock, and calls made through any
        /// instance wait on it in turn.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        #endregion

        #region Constructor

        public SqliteServiceSistemaUsuarioOpcionesAccionesEnt()
        {
            var dependency = DependencyService.Get<IPathService>();
            var path = dependency.GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(path);
        }

        #endregion

        #region Methods
        /// <summary>
        /// Destroys all stored option and action rows, then recreates an empty table.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<SistemaUsuarioOpcionesAccionesEnt>();
                await _sqlCon.CreateTableAsync<SistemaUsuarioOpcionesAccionesEnt>().ConfigureAwait(false);
            }
        }

        public async Task<SistemaUsuarioOpcionesAccionesEnt> Get(SistemaUsuarioOpcionesAccionesEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // If the user has several rows, this returns only the first one read, and it
                // returns null when the user has none.
                return await _sqlCon.Table<SistemaUsuarioOpcionesAccionesEnt>().Where(x => x.vUsuario.ToUpper() == item.vUsuario.ToUpper()).FirstOrDefaultAsync();
            }
        }
        public async Task<List<SistemaUsuarioOpcionesAccionesEnt>> GetByUser(SistemaUsuarioOpcionesAccionesEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns every row for the user, matched by upper-casing both sides, so "admin"
                // and "ADMIN" select the same rows; an unknown user gives an empty list.
                return await _sqlCon.Table<SistemaUsuarioOpcionesAccionesEnt>().Where(x => x.vUsuario.ToUpper() == item.vUsuario.ToUpper()).ToListAsync();
            }
        }
        public List<SistemaUsuarioOpcionesAccionesEnt> GetByUserA(SistemaUsuarioOpcionesAccionesEnt item)
        {
           // Blocking form of GetByUser: it waits on the task's Result instead of awaiting it, and
           // it queries without taking the mutex.
           return _sqlCon.Table<SistemaUsuarioOpcionesAccionesEnt>().Where(x => x.vUsuario.ToUpper() == item.vUsuario.ToUpper()).ToListAsync().Result;
        }
        public async Task<IList<SistemaUsuarioOpcionesAccionesEnt>> GetAll()
        {
            var itss = new List<SistemaUsuarioOpcionesAccionesEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Replaces the placeholder list; an empty table gives an empty list, not null.
                itss = await _sqlCon.Table<SistemaUsuarioOpcionesAccionesEnt>().ToListAsync().ConfigureAwait(false);
            }
            return itss;
        }
        public async Task InsertAll(List<SistemaUsuarioOpcionesAccionesEnt> items)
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

        public async Task Insert(SistemaUsuarioOpcionesAccionesEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Adds a row on every call without looking for an existing one, so inserting the
                // same user, option and action twice stores two rows.
                await _sqlCon.InsertAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The entity has no primary key, so the rows with the same user, option and action are
        /// deleted by predicate.
        /// </summary>
        public async Task Remove(SistemaUsuarioOpcionesAccionesEnt item)
        {
            // The values are copied into locals, so the predicate below compares against plain
            // captured values rather than reading members of the item.
            string vUsuario = item.vUsuario;
            long iIdOpcion = item.iIdOpcion;
            string vAccion = item.vAccion;
            // Uses == on all three values rather than the upper-cased comparison the lookups use,
            // and deletes every row that matches all three.
            await _sqlCon.Table<SistemaUsuarioOpcionesAccionesEnt>().DeleteAsync(x => x.vUsuario == vUsuario && x.iIdOpcion == iIdOpcion && x.vAccion == vAccion).ConfigureAwait(false);
        }
    }

    #endregion

}
