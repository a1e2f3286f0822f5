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
    public class SqliteServiceMuestraEnt : ISqliteService<MuestraEnt>
    {
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        public SqliteServiceMuestraEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<MuestraEnt>().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Looks the sample up by its number vMuestra, which is what every caller passes; only when
        /// vMuestra is null is iIdMuestra used. GetByID always looks up by iIdMuestra.
        /// </summary>
        public async Task<MuestraEnt> Get(MuestraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                if (item.vMuestra == null)
                    return await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdMuestra == item.iIdMuestra).FirstOrDefaultAsync();

                string vMuestra = item.vMuestra;
                return await _sqlCon.Table<MuestraEnt>().Where(x => x.vMuestra == vMuestra).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<MuestraEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task Insert(MuestraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemExist = await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdMuestra == item.iIdMuestra).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        public async Task InsertAll(List<MuestraEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        public async Task Remove(MuestraEnt item)
        {
            var existingItem = await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdMuestra == item.iIdMuestra).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        public async void ClearTable()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.ExecuteAsync("DELETE FROM Muestra");
            }
        }

        public async Task<MuestraEnt> GetByID(MuestraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdMuestra == item.iIdMuestra).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Inserts the sample unless one with the same number vMuestra exists; in that case the
        /// stored row keeps its iIdMuestra and takes the other values of item.
        /// </summary>
        public async Task InsertByMuestra(MuestraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                string vMuestra = item.vMuestra;
                var itemExist = await _sqlCon.Table<MuestraEnt>().Where(x => x.vMuestra == vMuestra).FirstOrDefaultAsync();
                if (itemExist == null)
                {
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                    return;
                }
                item.iIdMuestra = itemExist.iIdMuestra;
                await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Writes only when a row with this iIdMuestra already exists; an unknown id is ignored.
        /// </summary>
        public async Task UpdateByIdMuestra(MuestraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var existingItem = await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdMuestra == item.iIdMuestra).FirstOrDefaultAsync();
                if (existingItem != null)
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Like SqliteServiceDespachoEnt.UpdateExportado, this sets bExportado to false so the sample
        /// is picked up again by the next upload; an unknown id is ignored.
        /// </summary>
        public async Task UpdateExportado(Guid iIdMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemGet = await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdMuestra == iIdMuestra).FirstOrDefaultAsync().ConfigureAwait(false);
                if (itemGet != null)
                {
                    itemGet.bExportado = false;
                    await _sqlCon.UpdateAsync(itemGet).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Unlinks the stored sample from its shipment (iIdDespacho set to null); the sample stays.
        /// </summary>
        public async Task DesasociarDespacho(MuestraEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var itemGet = await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdMuestra == item.iIdMuestra).FirstOrDefaultAsync().ConfigureAwait(false);
                if (itemGet != null)
                {
                    itemGet.iIdDespacho = null;
                    await _sqlCon.UpdateAsync(itemGet).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Deletes every sample with this number.
        /// </summary>
        public async Task RemoveByNameMuestra(string vMuestra)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var items = await _sqlCon.Table<MuestraEnt>().Where(x => x.vMuestra == vMuestra).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    await Remove(item);
                }
            }
        }

        /// <summary>
        /// Removes every sample of the hole, one at a time and without a transaction.
        /// </summary>
        public async Task RemoveBySondaje(Guid iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var items = await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdSondaje == iIdSondaje).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    await Remove(item);
                }
            }
        }

        /// <summary>
        /// Removes every sample of the channel, one at a time and without a transaction.
        /// </summary>
        public async Task DeleteByCanal(Guid iIdCanal)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                var items = await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdCanal == iIdCanal).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    await Remove(item);
                }
            }
        }

        public async Task<List<MuestraEnt>> GetByCanal(Guid? iIdCanal)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdCanal == iIdCanal).OrderBy(x => x.fDesde).ToListAsync().ConfigureAwait(false);
            }
        }

        public async Task<List<MuestraEnt>> GetBySondaje(Guid? iIdSondaje)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdSondaje == iIdSondaje).OrderBy(x => x.fDesde).ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The sample of the channel whose interval is exactly desde to hasta (both bounds compared
        /// with == on doubles, as the online branches of the callers do); null when none matches.
        /// Every caller passes a channel id, so the third parameter filters on iIdCanal.
        /// </summary>
        public async Task<MuestraEnt> GetByFromTo(double desde, double hasta, Guid iIdCanal)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdCanal == iIdCanal && x.fDesde == desde && x.fHasta == hasta).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }

        public async Task<List<MuestraEnt>> GetByIdDespacho(Guid iIdDespacho)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraEnt>().Where(x => x.iIdDespacho == iIdDespacho).ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// The sample with this number inside this shipment; null when the shipment does not hold it.
        /// </summary>
        public async Task<MuestraEnt> GetByIdDespachoAndMuestra(string vMuestra, Guid iIdDespacho)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<MuestraEnt>().Where(x => x.vMuestra == vMuestra && x.iIdDespacho == iIdDespacho).FirstOrDefaultAsync().ConfigureAwait(false);
            }
        }
    }
}
