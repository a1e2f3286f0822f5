/*
 * Reads and writes DatumEnt rows in the SQLite database file whose path comes from the platform
 * IPathService. Each instance opens its own connection, but all instances share one static
 * AsyncLock, so the methods that take it run one at a time across the class. CreateDatabaseAsync
 * drops and rebuilds the table, which erases its rows, and Insert works as an upsert keyed on
 * iIdDatum. GeProyectoDatum and Remove run without taking the lock, so they can interleave with
 * the locked calls.
 */
using DrameVia.Helpers;
using DrameVia.Models;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    public class SqliteServiceDatumEnt : ISqliteService<DatumEnt>
    {
        /// <summary>
        /// Static, so every instance of this class waits on the same lock; each of the other Sqlite
        /// service classes declares its own separate lock.
        /// </summary>
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceDatumEnt()
        {
            string sqliteFilename = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(sqliteFilename);
        }

        public async Task CreateDatabaseAsync()
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Dropping first means each call discards every stored Datum row and recreates the
                // table from the current DatumEnt mapping, so the data has to be loaded again
                // afterwards, for example through InsertAll.
                await _sqlCon.DropTableAsync<DatumEnt>();
                await _sqlCon.CreateTableAsync<DatumEnt>().ConfigureAwait(false);
            }
        }

        public async Task<DatumEnt> Get(DatumEnt item)
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Matches on iIdDatum only, and the other fields of item are ignored; when no row
                // matches, FirstOrDefaultAsync yields null and that null is returned.
                DatumEnt itemGet = await _sqlCon.Table<DatumEnt>().Where(x => x.iIdDatum == item.iIdDatum).FirstOrDefaultAsync();
                if (itemGet == null)
                    return null;
                return itemGet;
            }
        }

        public async Task<IList<DatumEnt>> GetAll()
        {
            List<DatumEnt> DatumEnts = new List<DatumEnt>();
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Replaces the placeholder list with the query result, so an empty table gives an
                // empty list.
                DatumEnts = await _sqlCon.Table<DatumEnt>().ToListAsync().ConfigureAwait(false);
            }

            return DatumEnts;
        }

        public async Task<List<DatumEnt>> GeProyectoDatum(Guid proy)
        {
            // Joins Datum to ProyectoDatum on iIdDatum and keeps the links for project proy, bound
            // as Guid.ToString() text (lowercase, hyphenated). Each row is copied into a new
            // DatumEnt with only the listed properties, so any other property keeps its default. A
            // Datum linked twice to the project comes back twice.
            return (await _sqlCon.QueryAsync<DatumEnt>("select * from Datum D inner join ProyectoDatum L on D.iIdDatum = L.iIdDatum where L.iIdProyecto=?", proy.ToString()))
                .ConvertAll(x =>
                {
                    return new DatumEnt
                    {
                        iIdDatum = x.iIdDatum,
                        iIdPais = x.iIdPais,
                        iIdTipoDatum = x.iIdTipoDatum,
                        vAbreviatura = x.vAbreviatura,
                        vDescripcion = x.vDescripcion,
                        vTextoSistemaCoordenada = x.vTextoSistemaCoordenada,
                        vDescripcionIdioma1 = x.vDescripcionIdioma1,
                        bExportado = x.bExportado,
                        bActivo = x.bActivo,
                        vUsuarioCreacion = x.vUsuarioCreacion,
                        dFechaCreacion = x.dFechaCreacion,
                        vUsuarioModificacion = x.vUsuarioModificacion,
                    };
                }).ToList();
        }

        public async Task InsertAll(List<DatumEnt> items)
        {
            try
            {
                using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Inserts every item as a new row without the existence check that Insert
                    // makes; the catch block only rethrows the exception unchanged.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Insert(DatumEnt item)
        {
            try
            {
                using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
                {
                    // Upsert: looks the row up by iIdDatum, inserts item when no row is found, and
                    // otherwise writes item over the stored row.
                    var existe = await _sqlCon.Table<DatumEnt>().Where(x => x.iIdDatum == item.iIdDatum).FirstOrDefaultAsync();
                    if (existe == null)
                    {
                        await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    }
                    else
                    {
                        // Assigns the key value the lookup just matched on, so item keeps the same
                        // iIdDatum when UpdateAsync writes all of its mapped columns.
                        item.iIdDatum = existe.iIdDatum;
                        await _sqlCon.UpdateAsync(item).ConfigureAwait(false);

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task Remove(DatumEnt item)
        {
            // Runs without the lock. An item with no stored row is ignored, and a match is deleted
            // through the row read back from the table.
            var existingItem = await _sqlCon.Table<DatumEnt>().Where(x => x.iIdDatum == item.iIdDatum).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }
    }
}
