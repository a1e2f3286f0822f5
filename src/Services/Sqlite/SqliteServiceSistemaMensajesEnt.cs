/*
 * Keeps system message rows (SistemaMensajesEnt) in the local SQLite database, looked up by
 * vAbreviatura. A static Mutex makes every public operation of this class run one at a time,
 * across all instances. CreateDatabaseAsync drops and recreates the table, and it must come before
 * any other call, since no other method creates the table. Insert acts as an upsert on
 * vAbreviatura, while InsertAll writes every item as a new row without checking for existing ones.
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
        public class SqliteServiceSistemaMensajesEnt : ISqliteService<SistemaMensajesEnt>
        {
            private SQLiteAsyncConnection _sqlCon;

            public SqliteServiceSistemaMensajesEnt()
            {
                var databasePath = DependencyService.Get<IPathService>().GetDatabasePath();
                _sqlCon = new SQLiteAsyncConnection(databasePath);
            }

            /// <summary>
            /// Wipes the messages table and rebuilds it.
            /// </summary>
            public async Task CreateDatabaseAsync()
            {

                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Drop and create share one lock hold, so no other call of this class can run
                    // between them.
                    await _sqlCon.DropTableAsync<SistemaMensajesEnt>();
                    await _sqlCon.CreateTableAsync<SistemaMensajesEnt>(CreateFlags.None).ConfigureAwait(false);
                }
            }
            public async Task<SistemaMensajesEnt> Get(SistemaMensajesEnt item)
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                // Returns the first row with the same abbreviation, or null when there is none; no
                // active flag is checked here.
                return await _sqlCon.Table<SistemaMensajesEnt>().Where(x => x.vAbreviatura == item.vAbreviatura).FirstOrDefaultAsync();
                }
            }

            public async Task<IList<SistemaMensajesEnt>> GetAll()
            {
                var records = new List<SistemaMensajesEnt>();

                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Returns all rows with no filter; an empty table gives an empty list.
                    records = await _sqlCon.Table<SistemaMensajesEnt>().ToListAsync().ConfigureAwait(false);
                }
                return records;
            }

            public async Task Insert(SistemaMensajesEnt item)
            {
                try
                {
                    using (await Mutex.LockAsync().ConfigureAwait(false))
                    {
                    // The lookup and the write share one lock hold, so two concurrent Insert calls
                    // cannot both see no row and insert the same abbreviation twice. Example:
                    // inserting abbreviation A into an empty table adds a row, and inserting A
                    // again updates that row.
                    var respuesta = await _sqlCon.Table<SistemaMensajesEnt>().Where(x => x.vAbreviatura == item.vAbreviatura).FirstOrDefaultAsync();
                    if (respuesta == null)
                    { 
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        // Copies the matched key back onto the item before UpdateAsync, which
                        // sqlite-net applies to the row found by the primary key it maps for
                        // SistemaMensajesEnt.
                        item.vAbreviatura = respuesta.vAbreviatura;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
                    }
                }
                }
                catch (Exception ex)
                {
                    throw;
                }
            }

            public Task Remove(SistemaMensajesEnt item)
            {
                throw new NotImplementedException();
            }

        public async Task InsertAll(List<SistemaMensajesEnt> items)
        {
            try
            {
                using (await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // No lookup happens here, unlike Insert, so items are added alongside rows
                    // that are already stored.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Static, so one lock is shared by every instance of this class.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();
        }
    }
