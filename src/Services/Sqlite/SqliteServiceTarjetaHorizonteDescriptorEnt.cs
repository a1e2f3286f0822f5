/*
 * Stores and reads TarjetaHorizonteDescriptorEnt rows in the local SQLite database through one
 * async connection per instance, opened at the path the platform's IPathService reports. A static
 * AsyncLock shared by every instance queues the locked operations one after another.
 * CreateDatabaseAsync is expected to run first so the table exists before any query. Insert,
 * Update, Remove and Get match rows by iIdTarjetaHorizonteDescriptor, while GetByMuestra and
 * DeleteByMuestra match by iIdMuestra and act on the first match only.
 */
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using SQLite;
using System.Linq;
using DrameVia.Services;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceTarjetaHorizonteDescriptorEnt : ISqliteService<TarjetaHorizonteDescriptorEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so two separate service objects still wait on the same lock.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceTarjetaHorizonteDescriptorEnt()
        {
            // DependencyService resolves the platform-specific path provider registered for the
            // running platform.
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // sqlite-net creates the table when it is missing and adds new columns to an
                // existing one, leaving stored rows in place.
                await _sqlCon.CreateTableAsync<TarjetaHorizonteDescriptorEnt>().ConfigureAwait(false);
            }
        }

        public async Task<TarjetaHorizonteDescriptorEnt> GetByMuestra(Guid id)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns the first row for the sample, or null when none exists.
                var item = await _sqlCon.Table<TarjetaHorizonteDescriptorEnt>().Where(x => x.iIdMuestra == id).FirstOrDefaultAsync();
                if (item == null)
                    return null;

                return item;
            }
        }

        public async Task InsertAll(List<TarjetaHorizonteDescriptorEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // sqlite-net runs InsertAllAsync in one transaction by default, so a failing
                    // row rolls back the whole batch.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                // Rethrows the same exception with its original stack.
                throw;
            }
        }

        public async Task<IList<TarjetaHorizonteDescriptorEnt>> GetAll()
        {
            var items = new List<TarjetaHorizonteDescriptorEnt>();
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The empty list created above is replaced by the query result.
                items = await _sqlCon.Table<TarjetaHorizonteDescriptorEnt>().ToListAsync().ConfigureAwait(false);
            }

            return items;
        }

        public async Task Insert(TarjetaHorizonteDescriptorEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The lookup and the insert share one lock hold, so no other locked call can
                    // add the same id in between. Calling Insert twice with the same id stores one
                    // row, and the second call returns without error.
                    var itemExisting = await _sqlCon.Table<TarjetaHorizonteDescriptorEnt>().Where(x => x.iIdTarjetaHorizonteDescriptor == item.iIdTarjetaHorizonteDescriptor).FirstOrDefaultAsync();
                    if (itemExisting == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(TarjetaHorizonteDescriptorEnt item)
        {
            var itemfound = await _sqlCon.Table<TarjetaHorizonteDescriptorEnt>().Where(x => x.iIdTarjetaHorizonteDescriptor == item.iIdTarjetaHorizonteDescriptor).FirstOrDefaultAsync();
            // When no row matches, the call does nothing.
            if (itemfound != null)
                await _sqlCon.DeleteAsync(itemfound).ConfigureAwait(false);
        }

        public async Task DeleteByMuestra(Guid value)
        {
            // Only the first row for the sample is removed, and any other rows with the same
            // iIdMuestra stay.
            var itemfound = await _sqlCon.Table<TarjetaHorizonteDescriptorEnt>().Where(x => x.iIdMuestra == value).FirstOrDefaultAsync();
            if (itemfound != null)
                await _sqlCon.DeleteAsync(itemfound).ConfigureAwait(false);
        }

        public async Task Update(TarjetaHorizonteDescriptorEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExisting = await _sqlCon.Table<TarjetaHorizonteDescriptorEnt>().Where(x => x.iIdTarjetaHorizonteDescriptor == item.iIdTarjetaHorizonteDescriptor).FirstOrDefaultAsync();
                if (itemExisting != null)
                {
                    // Writes the caller's item, not the fetched row, and a missing row is skipped,
                    // never inserted.
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                }
            }
        }

        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Raw SQL deletes every row, with the table name written out as a literal.
                await _sqlCon.ExecuteAsync("DELETE FROM TarjetaHorizonteDescriptor");
            }
        }

        public async Task<TarjetaHorizonteDescriptorEnt> Get(TarjetaHorizonteDescriptorEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Only the id of the passed item is used, and the stored row or null comes back.
                return await _sqlCon.Table<TarjetaHorizonteDescriptorEnt>().Where(x => x.iIdTarjetaHorizonteDescriptor == item.iIdTarjetaHorizonteDescriptor).FirstOrDefaultAsync();
            }
        }
    }
}
