/*
 * Keeps ProspectoEnt records in the local SQLite database and looks them up by iIdProspecto. Every
 * method except Remove awaits the static Mutex first, so reads and writes made through any
 * instance of this class are serialised. CreateDatabaseAsync empties the table by dropping and
 * recreating it, so calling it again loses the stored prospects.
 */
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
    public class SqliteServiceProspectoEnt : ISqliteService<ProspectoEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceProspectoEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.DropTableAsync<ProspectoEnt>();
                await _sqlCon.CreateTableAsync<ProspectoEnt>().ConfigureAwait(false);
            }
        }

        public async Task<ProspectoEnt> Get(ProspectoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<ProspectoEnt>().Where(x => x.iIdProspecto == item.iIdProspecto).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<ProspectoEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<ProspectoEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(ProspectoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The read and the write happen under one hold of the lock, so no other call of
                // this class can add the same iIdProspecto between the check and the insert.
                var itemExist = await _sqlCon.Table<ProspectoEnt>().Where(x => x.iIdProspecto == item.iIdProspecto).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<ProspectoEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // There is no existence check here: items go straight to InsertAllAsync, so an
                // iIdProspecto that is already stored is not updated the way Insert would update
                // it.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(ProspectoEnt item)
        {
            // Runs without the lock. The stored row, not item, is passed to DeleteAsync, and
            // nothing happens when the id is unknown.
            var existingItem = await _sqlCon.Table<ProspectoEnt>().Where(x => x.iIdProspecto == item.iIdProspecto).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
