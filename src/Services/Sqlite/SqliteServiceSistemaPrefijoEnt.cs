/*
 * Keeps SistemaPrefijoEnt rows in the local SQLite database, identified by iIdSistemaPrefijo. Each
 * instance opens its own connection to the path from IPathService, and a static Mutex makes this
 * class's calls run one at a time. CreateDatabaseAsync drops and recreates the table and must come
 * first, since no other method creates it. Insert upserts on iIdSistemaPrefijo, whereas InsertAll
 * appends the given items without a lookup.
 */
using DrameVia.Helpers;
using DrameVia.Models.Administracion;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceSistemaPrefijoEnt : ISqliteService<SistemaPrefijoEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        public SqliteServiceSistemaPrefijoEnt()
        {
            var databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(databasePath);
        }
        /// <summary>
        /// Drops and recreates the prefix table, so all stored prefixes are lost.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Drop and create share one lock hold, so no other call of this class sees the
                // table missing between them.
                await _sqlCon.DropTableAsync<SistemaPrefijoEnt>();
                await _sqlCon.CreateTableAsync<SistemaPrefijoEnt>(CreateFlags.None).ConfigureAwait(false);
            }
        }
        public async Task<SistemaPrefijoEnt> Get(SistemaPrefijoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns the row with the same iIdSistemaPrefijo, or null when no row matches.
                return await _sqlCon.Table<SistemaPrefijoEnt>().Where(x => x.iIdSistemaPrefijo == item.iIdSistemaPrefijo).FirstOrDefaultAsync();
            }
        }
        public async Task InsertAll(List<SistemaPrefijoEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Appends every item with no existence check; run after CreateDatabaseAsync,
                    // this loads the whole table in one call.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public async Task<IList<SistemaPrefijoEnt>> GetAll()
        {
            var records = new List<SistemaPrefijoEnt>();

            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Returns all rows unfiltered; an empty table gives an empty list.
                records = await _sqlCon.Table<SistemaPrefijoEnt>().ToListAsync().ConfigureAwait(false);
            }
            return records;
        }

        public async Task Insert(SistemaPrefijoEnt item)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // The lookup and the write happen under one lock hold, so concurrent Insert
                    // calls cannot both miss the row and insert it twice. Example: an item with id
                    // 7 is inserted when no row has 7, and a later item with id 7 updates that
                    // row.
                    var respuesta = await _sqlCon.Table<SistemaPrefijoEnt>().Where(x => x.iIdSistemaPrefijo == item.iIdSistemaPrefijo).FirstOrDefaultAsync();
                    if (respuesta == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        // Assigns the matched id back (the same value the query compared) before
                        // UpdateAsync, which writes to the row sqlite-net finds by the entity's
                        // primary key.
                        item.iIdSistemaPrefijo = respuesta.iIdSistemaPrefijo;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // throw; keeps the original stack trace, so callers see the sqlite-net failure
                // unchanged.
                throw;
            }
        }

        public async Task Remove(SistemaPrefijoEnt item)
        {
        }

        /// <summary>
        /// Static, so every instance of this class shares the one lock.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();
    }
}
