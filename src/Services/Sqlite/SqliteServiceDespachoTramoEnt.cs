/*
 * Manages DespachoTramoEnt rows, which tie a range from iDesde to iHasta to a Despacho through
 * iIdDespacho. The rows sit in the SQLite file from IPathService, with one connection per instance
 * and a class-wide static AsyncLock. GetByDespacho lists the ranges of one despacho ordered by
 * iDesde, and GetByCodigoMuestra finds every stored range that contains a sample code. Insert
 * skips rows whose iIdDespachoTramo already exists. Update and Remove run without the lock.
 */
using DrameVia.Helpers;
using DrameVia.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    /// <summary>
    /// No access modifier, so the class is internal to its assembly.
    /// </summary>
    class SqliteServiceDespachoTramoEnt : ISqliteService<DespachoTramoEnt>
    {
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceDespachoTramoEnt()
        {
            string sqliteFilename = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(sqliteFilename);
        }

        public async Task CreateDatabaseAsync()
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<DespachoTramoEnt>().ConfigureAwait(false);
            }
        }

        public async void ClearTable()
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.ExecuteAsync("DELETE FROM DespachoTramo");
            }
        }

        public async Task<DespachoTramoEnt> Get(DespachoTramoEnt item)
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Matches on iIdDespacho, not iIdDespachoTramo, so it returns a row belonging to
                // the same despacho as item; when there are several, no ORDER BY decides which one
                // comes back.
                DespachoTramoEnt itemGet = await _sqlCon.Table<DespachoTramoEnt>().Where(x => x.iIdDespacho == item.iIdDespacho).FirstOrDefaultAsync();
                if (itemGet == null)
                    return null;
                return itemGet;
            }
        }

        public async Task Update(DespachoTramoEnt item)
        {
            // Runs without the lock and updates only when a row with this iIdDespachoTramo exists;
            // it never inserts.
            var existingItem = await _sqlCon.Table<DespachoTramoEnt>().Where(x => x.iIdDespachoTramo == item.iIdDespachoTramo).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
        }

        public async Task<List<DespachoTramoEnt>> GetByDespacho(Guid idDespacho)
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Gives the ranges of one despacho sorted by their lower bound; a despacho with no
                // ranges yields an empty list.
                List<DespachoTramoEnt> itemGet = await _sqlCon.Table<DespachoTramoEnt>().Where(x => x.iIdDespacho == idDespacho).OrderBy(x => x.iDesde).ToListAsync();
                if (itemGet == null)
                    return null;
                return itemGet;
            }
        }

        public async Task InsertAll(List<DespachoTramoEnt> items)
        {
            try
            {
                using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
                {

                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<IList<DespachoTramoEnt>> GetAll()
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<DespachoTramoEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(DespachoTramoEnt item)
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Inserts only new ids. An existing row is left as it is and is not updated with
                // item's values.
                var itemExist = await _sqlCon.Table<DespachoTramoEnt>().Where(x => x.iIdDespachoTramo == item.iIdDespachoTramo).FirstOrDefaultAsync();
                if (itemExist == null)
                {
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                }
            }
        }

        public async Task Remove(DespachoTramoEnt item)
        {
            var existingItem = await _sqlCon.Table<DespachoTramoEnt>().Where(x => x.iIdDespachoTramo == item.iIdDespachoTramo).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        public async Task<IList<DespachoTramoEnt>> GetByCodigoMuestra(string codigoMuestra)
        {
            string vQuery = string.Empty;
            // Both bounds are inclusive, and the search spans every despacho. If iDesde and iHasta
            // are integer columns, SQLite turns a numeric code such as "150" into 150 before
            // comparing, so it falls in a 100–199 range.
            vQuery = "select * from DespachoTramo where ?>=iDesde and ?<=iHasta";
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.QueryAsync<DespachoTramoEnt>(vQuery, codigoMuestra, codigoMuestra);
            }
        }
    }
}
