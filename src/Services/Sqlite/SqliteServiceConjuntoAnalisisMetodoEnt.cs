/*
 * Persists ConjuntoAnalisisMetodoEnt rows in the local SQLite database located through
 * IPathService. Each public operation takes the class's static AsyncLock before it touches the
 * connection, so operations through this service never overlap. CreateDatabaseAsync drops and
 * recreates the table and comes before any reads or writes. Rows are fetched by analysis set id
 * through Get, or all at once through GetAll. Writes are plain inserts, one item or a batch.
 */
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.Administracion;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceConjuntoAnalisisMetodoEnt : ISqliteService<ConjuntoAnalisisMetodoEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceConjuntoAnalisisMetodoEnt()
        {
            var path = DependencyService.Get<IPathService>()
                                .GetDatabasePath();
            // The connection is created once here and reused by every method of this instance.
            _sqlCon = new SQLiteAsyncConnection(path);
        }
        /// <summary>
        /// All methods are dropped with the table.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<ConjuntoAnalisisMetodoEnt>();
                await _sqlCon.CreateTableAsync<ConjuntoAnalisisMetodoEnt>(CreateFlags.None).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<ConjuntoAnalisisMetodoEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Every item in the list becomes a new row.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task<ConjuntoAnalisisMetodoEnt> Get(ConjuntoAnalisisMetodoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The match is on the analysis set id, not on an id of the method, so when a set
                // has several methods, only the first row the query returns comes back.
                var temp = await _sqlCon.Table<ConjuntoAnalisisMetodoEnt>().Where(x => x.iIdConjuntoAnalisis == item.iIdConjuntoAnalisis).FirstOrDefaultAsync();

                // When no row belongs to that set, callers get null.
                if (temp == null)
                {
                    return null;
                }
                return temp;

            }
        }

        public async Task<IList<ConjuntoAnalisisMetodoEnt>> GetAll()
        {
            List<ConjuntoAnalisisMetodoEnt> list = new List<ConjuntoAnalisisMetodoEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Gives every stored method row, or an empty list if there are none.
                list = await _sqlCon.Table<ConjuntoAnalisisMetodoEnt>().ToListAsync().ConfigureAwait(false);
            }
            return list;
        }

        public async Task Insert(ConjuntoAnalisisMetodoEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Unlike the other entity services, this inserts without first looking for an
                    // existing row, so repeated calls add repeated rows.
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    return;
                }
            }
            catch (Exception)
            {
                // Rethrowing keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        public async Task Remove(ConjuntoAnalisisMetodoEnt item)
        {
            throw new NotImplementedException();
        }
    }
}
