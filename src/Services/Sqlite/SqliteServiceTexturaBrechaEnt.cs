/*
 * Keeps the breccia texture catalogue in its own table of the app's shared SQLite database file.
 * Every method except Remove holds a static lock, so those calls on this table run one at a time.
 * CreateDatabaseAsync drops and recreates the table, which empties it, and the table must exist
 * before the other methods can query it.
 */
using DrameVia.Helpers;
using DrameVia.Models.Geologia;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    /// <summary>
    /// Breccia texture catalogue. The entity has no primary key, so a row is identified by
    /// iIdTexturaBrecha.
    /// </summary>
    public class SqliteServiceTexturaBrechaEnt : ISqliteService<TexturaBrechaEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        /// <summary>
        /// Static, so the lock is shared by every instance of this service, but not with the locks
        /// of the other services.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceTexturaBrechaEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Dropping first rebuilds the table from the current TexturaBrechaEnt mapping, so
                // every call starts from an empty catalogue.
                await _sqlCon.DropTableAsync<TexturaBrechaEnt>();
                await _sqlCon.CreateTableAsync<TexturaBrechaEnt>().ConfigureAwait(false);
            }
        }

        public async Task<TexturaBrechaEnt> Get(TexturaBrechaEnt item)
        {
            Guid? iIdTexturaBrecha = item.iIdTexturaBrecha;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns the first matching row, or null when none matches; InsertAll can leave
                // several rows with the same id.
                return await _sqlCon.Table<TexturaBrechaEnt>().Where(x => x.iIdTexturaBrecha == iIdTexturaBrecha).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<TexturaBrechaEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<TexturaBrechaEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Upsert without a primary key: the rows matching the item are deleted and the item is
        /// inserted in their place.
        /// </summary>
        public async Task Insert(TexturaBrechaEnt item)
        {
            Guid? iIdTexturaBrecha = item.iIdTexturaBrecha;
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Delete and insert are not in a transaction: if the insert fails, the old rows
                // stay deleted.
                await _sqlCon.Table<TexturaBrechaEnt>().DeleteAsync(x => x.iIdTexturaBrecha == iIdTexturaBrecha).ConfigureAwait(false);
                await _sqlCon.InsertAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<TexturaBrechaEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Adds every item as given, with no check for ids already stored, unlike Insert.
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// DeleteAsync(object) needs a primary key, so the matching rows are deleted by predicate.
        /// </summary>
        public async Task Remove(TexturaBrechaEnt item)
        {
            Guid? iIdTexturaBrecha = item.iIdTexturaBrecha;
            // Unlike the other methods, this runs without taking the lock.
            await _sqlCon.Table<TexturaBrechaEnt>().DeleteAsync(x => x.iIdTexturaBrecha == iIdTexturaBrecha).ConfigureAwait(false);
        }
    }
}
