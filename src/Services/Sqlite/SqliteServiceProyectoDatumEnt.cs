using DrameVia.Helpers;
using DrameVia.Models.General;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    /// <summary>
    /// Project-datum link rows. The entity has no primary key, so a row is identified by the pair
    /// iIdProyecto and iIdDatum.
    /// </summary>
    public class SqliteServiceProyectoDatumEnt : ISqliteService<ProyectoDatumEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceProyectoDatumEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<ProyectoDatumEnt>();
                await _sqlCon.CreateTableAsync<ProyectoDatumEnt>().ConfigureAwait(false);
            }
        }

        public async Task<ProyectoDatumEnt> Get(ProyectoDatumEnt item)
        {
            Guid? iIdProyecto = item.iIdProyecto;
            Guid? iIdDatum = item.iIdDatum;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<ProyectoDatumEnt>().Where(x => x.iIdProyecto == iIdProyecto && x.iIdDatum == iIdDatum).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<ProyectoDatumEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<ProyectoDatumEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Upsert without a primary key: the rows matching the item are deleted and the item is
        /// inserted in their place.
        /// </summary>
        public async Task Insert(ProyectoDatumEnt item)
        {
            Guid? iIdProyecto = item.iIdProyecto;
            Guid? iIdDatum = item.iIdDatum;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.Table<ProyectoDatumEnt>().DeleteAsync(x => x.iIdProyecto == iIdProyecto && x.iIdDatum == iIdDatum).ConfigureAwait(false);
                await _sqlCon.InsertAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<ProyectoDatumEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// DeleteAsync(object) needs a primary key, so the matching rows are deleted by predicate.
        /// </summary>
        public async Task Remove(ProyectoDatumEnt item)
        {
            Guid? iIdProyecto = item.iIdProyecto;
            Guid? iIdDatum = item.iIdDatum;
            await _sqlCon.Table<ProyectoDatumEnt>().DeleteAsync(x => x.iIdProyecto == iIdProyecto && x.iIdDatum == iIdDatum).ConfigureAwait(false);
        }
    }
}
