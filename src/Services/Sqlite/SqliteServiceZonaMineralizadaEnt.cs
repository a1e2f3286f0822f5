/*
 * Keeps ZonaMineralizadaEnt rows in the app's SQLite file through sqlite-net's async API, running
 * each call one at a time through a static lock shared by all instances of this class.
 * CreateDatabaseAsync empties and recreates the table, and InsertAll and Insert add rows without
 * checking for existing ones. Reads come by abbreviation through Get, by id through GetByID, or in
 * full through GetAll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DrameVia.Helpers;
using DrameVia.Models;
using SQLite;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceZonaMineralizadaEnt : ISqliteService<ZonaMineralizadaEnt>
    {
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLiteAsyncConnection _sqlCon;
        public SqliteServiceZonaMineralizadaEnt()
        {
            var databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath, true);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The drop discards existing rows, so the create that follows always starts empty.
                await _sqlCon.DropTableAsync<ZonaMineralizadaEnt>();
                // Sólo creará las tablas que no existan      
                await _sqlCon.CreateTableAsync<ZonaMineralizadaEnt>().ConfigureAwait(false);

            }
        }

        public async Task InsertAll(List<ZonaMineralizadaEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // sqlite-net wraps the batch in one transaction by default, so an error leaves
                    // none of the list stored.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public async Task<ZonaMineralizadaEnt> Get(ZonaMineralizadaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // An exact comparison on vAbreviatura, case-sensitive under SQLite's default
                // binary collation. The first match is returned, or null when there is none.
                var orgs = await _sqlCon.Table<ZonaMineralizadaEnt>()
                                    .Where(x => x.vAbreviatura == item.vAbreviatura)
                                    .FirstOrDefaultAsync();
                if (orgs == null)
                {
                    return null;
                }
                return orgs;
            }
        }

        public async Task<ZonaMineralizadaEnt> GetByID(ZonaMineralizadaEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The same lookup as Get but keyed by iIdZonaMineralizada, for callers holding the
                // id rather than the abbreviation.
                var orgs = await _sqlCon.Table<ZonaMineralizadaEnt>()
                                    .Where(x => x.iIdZonaMineralizada == item.iIdZonaMineralizada)
                                    .FirstOrDefaultAsync();
                if (orgs == null)
                {
                    return null;
                }
                return orgs;
            }
        }


        #region Pending methods

        public async Task<IList<ZonaMineralizadaEnt>> GetAll()
        {
            List<ZonaMineralizadaEnt> orgs = new List<ZonaMineralizadaEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                orgs = await _sqlCon.Table<ZonaMineralizadaEnt>().ToListAsync().ConfigureAwait(false);
            }
            return orgs;
        }

        public async Task Insert(ZonaMineralizadaEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Inserts unconditionally. Unlike the lookup-first Insert of the other
                    // services, repeated calls with one item can add it again unless a constraint
                    // rejects it.
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                }

            }
            catch (Exception)
            {

                throw;
            }
        }

        public Task Remove(ZonaMineralizadaEnt item)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
