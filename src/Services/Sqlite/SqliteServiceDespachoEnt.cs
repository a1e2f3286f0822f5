/*
 * Keeps DespachoEnt rows in the Despacho table of the SQLite file named by IPathService, with one
 * connection per instance and one static AsyncLock shared by the class. CreateDatabaseAsync only
 * creates the table, so existing rows survive; ClearTable empties it, and Insert always adds a new
 * row. GetEnvios joins each row with the Laboratorio table to pick up a laboratory description,
 * and GetCountCodigo returns the highest two-digit suffix in use for a code prefix. Remove and
 * GetEnvios run without the lock.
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
    public class SqliteServiceDespachoEnt : ISqliteService<DespachoEnt>
    {
        private static readonly AsyncLock Mutex = new AsyncLock();
        private SQLiteAsyncConnection _sqlCon;

        public SqliteServiceDespachoEnt()
        {
            string sqliteFilename = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(sqliteFilename);
        }

        public async Task CreateDatabaseAsync()
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Unlike the Datum and Estructura services, this does not drop the table first, so
                // rows already stored are kept.
                await _sqlCon.CreateTableAsync<DespachoEnt>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Declared async void, so callers cannot await it: they get no signal when the rows are
        /// gone, and any exception does not reach them through a task.
        /// </summary>
        public async void ClearTable()
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Deletes every row but keeps the table. The table name is written here as text,
                // so it has to match the table that DespachoEnt maps to.
                await _sqlCon.ExecuteAsync("DELETE FROM Despacho");
            }
        }

        public async Task InsertAll(List<DespachoEnt> items)
        {
            try
            {
                using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
                {

                    // Adds every item as a new row with no existence check; the catch block only
                    // rethrows.
                    await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public async Task<DespachoEnt> Get(DespachoEnt item)
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Matches on iIdDespacho alone and returns null when no row has that id.
                DespachoEnt itemGet = await _sqlCon.Table<DespachoEnt>().Where(x => x.iIdDespacho == item.iIdDespacho).FirstOrDefaultAsync();
                if (itemGet == null)
                    return null;
                return itemGet;
            }
        }

        public async Task<IList<DespachoEnt>> GetAll()
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<DespachoEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(DespachoEnt item)
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                // A plain insert, unlike the upsert in the Datum and Estructura services; the
                // caller decides whether the row is new.
                await _sqlCon.InsertAsync(item).ConfigureAwait(false);
            }
        }

        public async Task Remove(DespachoEnt item)
        {
            // Runs without the lock; an unknown iIdDespacho deletes nothing.
            var existingItem = await _sqlCon.Table<DespachoEnt>().Where(x => x.iIdDespacho == item.iIdDespacho).FirstOrDefaultAsync();

            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        public async Task<List<DespachoEnt>> GetEnvios()
        {
            // The inner join drops any Despacho whose iIdLaboratorio has no Laboratorio row.
            // Result columns are mapped onto DespachoEnt by name, so x.vDescripcion holds the
            // vDescripcion column of the joined result, and the copy moves it into
            // vDescripcionLaboratory. This query runs without the lock.
            return (await _sqlCon.QueryAsync<DespachoEnt>("select * from Despacho D inner join Laboratorio L on D.iIdLaboratorio = L.iIdLaboratorio"))
                .ConvertAll(x =>
                {
                    return new DespachoEnt
                    {
                        iIdDespacho = x.iIdDespacho,
                        vDespacho = x.vDespacho,
                        iIdSede = x.iIdSede,
                        iIdProyecto = x.iIdProyecto,
                        iIdProspecto = x.iIdProspecto,
                        iIdLaboratorio = x.iIdLaboratorio,
                        iIdConjuntoAnalisis = x.iIdConjuntoAnalisis,
                        iIdTipoTarjeta = x.iIdTipoTarjeta,
                        iIdTipoMuestreo = x.iIdTipoMuestreo,
                        iIdMetodoPreparacion = x.iIdMetodoPreparacion,
                        vTransportista = x.vTransportista,
                        vLugarEnvio = x.vLugarEnvio,
                        iCantidadSaco = x.iCantidadSaco,
                        vDescripcionLaboratory = x.vDescripcion,
                        vUserCreated = x.vUserCreated,
                        dFechaCreacion = x.dFechaCreacion,
                        vUsuarioModificacion = x.vUsuarioModificacion,
                    };
                }).ToList();
        }

        /// <summary>
        /// Sets bExportado to false, not true, on the matching row; an unknown id changes nothing.
        /// </summary>
        public async Task UpdateExportado(Guid idDespacho)
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemGet = await _sqlCon.Table<DespachoEnt>().Where(x => x.iIdDespacho == idDespacho).FirstOrDefaultAsync();
                if (itemGet != null)
                {
                    itemGet.bExportado = false;
                    await _sqlCon.UpdateAsync(itemGet).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Writes currentDespacho only when a row with its iIdDespacho already exists, so it never
        /// inserts; the stored row is read just to check that it is there.
        /// </summary>
        public async Task Update(DespachoEnt currentDespacho)
        {
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                var existingItem = await _sqlCon.Table<DespachoEnt>().Where(x => x.iIdDespacho == currentDespacho.iIdDespacho).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(currentDespacho).ConfigureAwait(false);
            }
        }

        public async Task<IList<DespachoEnt>> GetCountCodigo(string CodigoEnvio)
        {
            string vQuery = string.Empty;
            // Worked example: CodigoEnvio "ABC" gives the pattern "ABC-__", where each _ matches
            // exactly one character, so "ABC-07" and "ABC-12" match but "ABC-123" does not.
            // substr(..., -2) takes "07" and "12", ABS turns them into 7 and 12, and MAX gives 12.
            // A suffix that is not numeric counts as 0, and ifnull returns 0 when no row matches.
            // The single result row carries this number in iCantidadMuestra.
            vQuery = "select ifnull(MAX(CAST(ABS(substr(vDespacho, -2)) as int)),0) as iCantidadMuestra from Despacho where vDespacho like ?";
            using (var releaser = await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.QueryAsync<DespachoEnt>(vQuery, CodigoEnvio + "-__");
            }
        }
    }
}
