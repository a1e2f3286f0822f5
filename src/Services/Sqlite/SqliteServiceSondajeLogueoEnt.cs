/*
 * Keeps the log sheet segments of a drill hole in the local SQLite database, builds new segments
 * from the separate log tables, and reads them back for the printed sheet. Each segment is one
 * depth interval of one hole version. GetAllBySondajeTramoPuntoMedio assembles a segment by
 * reading the lithology, breccia, alteration, structure and mineralogy intervals that hold a
 * chosen depth, and leaves storing it to the caller. GetAllDatosHojaLogueo later joins the stored
 * segments with the lookup tables into sheet rows, and RemoveByIdSondajeVersion clears a version's
 * segments. Every method except Remove runs under one lock shared by all instances of this class,
 * so their database calls do not interleave.
 */
using DrameVia.Helpers;
using DrameVia.Models;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DrameVia.Services.Sqlite
{
    /// <summary>
    /// Implements the generic service contract for SondajeLogueoEnt, keyed on iIdSondajeLogueo for
    /// Get, Insert, Update-like overwrite and Remove, and adds queries that work on one hole and
    /// one version.
    /// </summary>
    public class SqliteServiceSondajeLogueoEnt : ISqliteService<SondajeLogueoEnt>
    {
        /// <summary>
        /// Each instance opens its own connection to the path given by IPathService, while the lock
        /// below is static. That lock orders calls across all instances of this class, but not
        /// calls made through other service classes, which hold locks of their own.
        /// </summary>
        private SQLiteAsyncConnection _sqlCon;
        private static readonly AsyncLock Mutex = new AsyncLock();

        /// <summary>
        /// Resolves IPathService through the Xamarin.Forms DependencyService, so the platform
        /// implementation must be registered before the first instance of this service is created.
        /// </summary>
        public SqliteServiceSondajeLogueoEnt()
        {
            var dbPath = DependencyService.Get<IPathService>().GetDatabasePath();
            _sqlCon = new SQLiteAsyncConnection(dbPath);
        }

        /// <summary>
        /// sqlite-net creates the SondajeLogueo table from the SondajeLogueoEnt mapping when it is
        /// absent, and adds mapped columns that an existing table lacks; run this before any other
        /// method so their queries find the table.
        /// </summary>
        public async Task CreateDatabaseAsync()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.CreateTableAsync<SondajeLogueoEnt>().ConfigureAwait(false);
            }
        }

        public async Task<SondajeLogueoEnt> Get(SondajeLogueoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Matches on iIdSondajeLogueo only, ignoring the other fields of item, and gives
                // null when no row has that id.
                return await _sqlCon.Table<SondajeLogueoEnt>().Where(x => x.iIdSondajeLogueo == item.iIdSondajeLogueo).FirstOrDefaultAsync();
            }
        }

        public async Task<IList<SondajeLogueoEnt>> GetAll()
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                return await _sqlCon.Table<SondajeLogueoEnt>().ToListAsync().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Acts as an upsert. A row with the same iIdSondajeLogueo is looked up first: when none
        /// exists the item is inserted, otherwise every column of the stored row is overwritten
        /// with the values of item.
        /// </summary>
        public async Task Insert(SondajeLogueoEnt item)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // The lookup and the write happen inside the same lock, so two Insert calls on
                // this class for one new id cannot both see no row and both insert.
                var itemExist = await _sqlCon.Table<SondajeLogueoEnt>().Where(x => x.iIdSondajeLogueo == item.iIdSondajeLogueo).FirstOrDefaultAsync();
                if (itemExist == null)
                    await _sqlCon.InsertAsync(item).ConfigureAwait(false);
                else
                    await _sqlCon.UpdateAsync(item).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Inserts every item as given, without the existence check that Insert makes, so an item
        /// whose id is already stored is not turned into an update.
        /// </summary>
        public async Task InsertAll(List<SondajeLogueoEnt> items)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                await _sqlCon.InsertAllAsync(items).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Takes no lock, which lets RemoveByIdSondajeVersion call it while that method already
        /// holds Mutex. It deletes the stored row found by iIdSondajeLogueo and does nothing when
        /// no such row exists.
        /// </summary>
        public async Task Remove(SondajeLogueoEnt item)
        {
            var existingItem = await _sqlCon.Table<SondajeLogueoEnt>().Where(x => x.iIdSondajeLogueo == item.iIdSondajeLogueo).FirstOrDefaultAsync();
            if (existingItem != null)
                await _sqlCon.DeleteAsync(existingItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the sheet segments of one hole version, one at a time and without a transaction.
        /// </summary>
        public async Task RemoveByIdSondajeVersion(Guid iIdSondaje, double fVersion)
        {
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Both the hole id and fVersion are compared by equality, so the version must
                // match the stored double exactly for a segment to be selected.
                var items = await _sqlCon.Table<SondajeLogueoEnt>().Where(x => x.iIdSondaje == iIdSondaje && x.fVersion == fVersion).ToListAsync().ConfigureAwait(false);
                foreach (var item in items)
                {
                    // Each call looks the segment up again by its iIdSondajeLogueo before deleting
                    // it, so a row already gone is simply skipped.
                    await Remove(item);
                }
            }
        }

        /// <summary>
        /// Builds the sheet segment fDesde..fHasta of one hole version: one row that takes the
        /// lithology, breccia, alteration, mineralogy and structure values of the log intervals of
        /// that version containing fPuntoMedio (fDesde &lt;= fPuntoMedio &lt;= fHasta; the shallowest
        /// one when several do). A log type with no interval there leaves its columns empty. The
        /// row is not stored; HojaLogueoSondajeViewModel gives it an id and inserts it.
        /// </summary>
        public async Task<IList<SondajeLogueoEnt>> GetAllBySondajeTramoPuntoMedio(Guid iIdSondaje, double fVersion, double fDesde, double fHasta, double fPuntoMedio, string vUsuario)
        {
            // The segment starts with only its bounds, version and creating user; every log field
            // keeps its default until a matching interval fills it. No iIdSondajeLogueo is set
            // here, and fPuntoMedio is taken as given rather than computed from fDesde and fHasta.
            SondajeLogueoEnt tramo = new SondajeLogueoEnt
            {
                iIdSondaje = iIdSondaje,
                fDesde = fDesde,
                fHasta = fHasta,
                fVersion = fVersion,
                vUsuarioCreacion = vUsuario
            };

            // The five reads run inside one hold of the lock, so no other call on this class runs
            // between them.
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // Bounds are inclusive on both ends. For fPuntoMedio 11, lithology intervals 8–11
                // and 11–15 both match, and ordering by fDesde picks 8–11; an interval 12–15 does
                // not match.
                var litologia = await _sqlCon.Table<LogueoLitologiaEnt>().Where(x => x.iIdSondaje == iIdSondaje && x.fVersion == fVersion && x.fDesde <= fPuntoMedio && x.fHasta >= fPuntoMedio).OrderBy(x => x.fDesde).FirstOrDefaultAsync().ConfigureAwait(false);
                if (litologia != null)
                {
                    tramo.iIdLitologia = litologia.iIdLitologia;
                    tramo.iIdLitologiaSubtipo = litologia.iIdLitologiaSubtipo;
                    tramo.iIdLitologiaComposicion = litologia.iIdLitologiaComposicion;
                    tramo.iIdLitologiaForma = litologia.iIdLitologiaForma;
                    tramo.iIdLitologiaAmbiente = litologia.iIdLitologiaAmbiente;
                    tramo.iIdFormacion = litologia.iIdFormacion;
                    tramo.iIdTamanoGrano = litologia.iIdTamanoGrano;
                    tramo.iIdLitologiaTextura1 = litologia.iIdLitologiaTextura1;
                    tramo.iIdLitologiaTextura2 = litologia.iIdLitologiaTextura2;
                    tramo.iIdLitologiaTextura3 = litologia.iIdLitologiaTextura3;
                    tramo.iIdLitologiaTextura4 = litologia.iIdLitologiaTextura4;
                    tramo.iIdLitologiaTextura5 = litologia.iIdLitologiaTextura5;
                    tramo.iIdLitologiaTextura6 = litologia.iIdLitologiaTextura6;
                    tramo.fTexturaPorcentaje1 = litologia.fTexturaPorcentaje1;
                    tramo.fTexturaPorcentaje2 = litologia.fTexturaPorcentaje2;
                    tramo.fTexturaPorcentaje3 = litologia.fTexturaPorcentaje3;
                    tramo.fTexturaPorcentaje4 = litologia.fTexturaPorcentaje4;
                    tramo.fTexturaPorcentaje5 = litologia.fTexturaPorcentaje5;
                    tramo.fTexturaPorcentaje6 = litologia.fTexturaPorcentaje6;
                    tramo.iIdLitologiaInterpretada = litologia.iIdLitologiaInterpretada;
                    // Observation, creating user and creation date go to columns reserved for
                    // lithology; each log type below writes to its own set, so a later type never
                    // overwrites these.
                    tramo.vObservacionLitologia = litologia.vObservacion;
                    tramo.vUsuarioCreacionLitologia = litologia.vUsuarioCreacion;
                    tramo.dFechaCreacionLitologia = litologia.dFechaCreacion;
                }

                var brecha = await _sqlCon.Table<LogueoLitologiaBrechaEnt>().Where(x => x.iIdSondaje == iIdSondaje && x.fVersion == fVersion && x.fDesde <= fPuntoMedio && x.fHasta >= fPuntoMedio).OrderBy(x => x.fDesde).FirstOrDefaultAsync().ConfigureAwait(false);
                if (brecha != null)
                {
                    // Breccia values land in their own columns; the breccia alteration, intensity
                    // and mineral go to the BX fields, kept apart from the alteration and
                    // mineralogy logs.
                    tramo.iIdComponente = brecha.iIdComponente;
                    tramo.iIdComposicionBrecha = brecha.iIdComposicionBrecha;
                    tramo.iIdTexturaBrecha = brecha.iIdTexturaBrecha;
                    tramo.iIdAlteracionBX = brecha.iIdAlteracion;
                    tramo.iIdAlteracionIntensidadBX = brecha.iIdAlteracionIntensidad;
                    tramo.iIdMineralBX = brecha.iIdMineral;
                    tramo.vObservacionLitologiaBX = brecha.vObservacion;
                    tramo.vUsuarioCreacionLitologiaBX = brecha.vUsuarioCreacion;
                    tramo.dFechaCreacionLitologiaBX = brecha.dFechaCreacion;
                }

                var alteracion = await _sqlCon.Table<LogueoAlteracionEnt>().Where(x => x.iIdSondaje == iIdSondaje && x.fVersion == fVersion && x.fDesde <= fPuntoMedio && x.fHasta >= fPuntoMedio).OrderBy(x => x.fDesde).FirstOrDefaultAsync().ConfigureAwait(false);
                if (alteracion != null)
                {
                    // The same inclusive midpoint rule and fDesde ordering decide which alteration
                    // interval is copied into the segment.
                    tramo.iIdAlteracion1 = alteracion.iIdAlteracion1;
                    tramo.iIdAlteracion2 = alteracion.iIdAlteracion2;
                    tramo.iIdAlteracion3 = alteracion.iIdAlteracion3;
                    tramo.iIdAlteracion4 = alteracion.iIdAlteracion4;
                    tramo.iIdAlteracion5 = alteracion.iIdAlteracion5;
                    tramo.iIdAlteracion6 = alteracion.iIdAlteracion6;
                    tramo.iIdAlteracionIntensidad1 = alteracion.iIdAlteracionIntensidad1;
                    tramo.iIdAlteracionIntensidad2 = alteracion.iIdAlteracionIntensidad2;
                    tramo.iIdAlteracionIntensidad3 = alteracion.iIdAlteracionIntensidad3;
                    tramo.iIdAlteracionIntensidad4 = alteracion.iIdAlteracionIntensidad4;
                    tramo.iIdAlteracionIntensidad5 = alteracion.iIdAlteracionIntensidad5;
                    tramo.iIdAlteracionIntensidad6 = alteracion.iIdAlteracionIntensidad6;
                    tramo.iIdAlteracionEstilo1 = alteracion.iIdAlteracionEstilo1;
                    tramo.iIdAlteracionEstilo2 = alteracion.iIdAlteracionEstilo2;
                    tramo.iIdAlteracionEstilo3 = alteracion.iIdAlteracionEstilo3;
                    tramo.iIdAlteracionEstilo4 = alteracion.iIdAlteracionEstilo4;
                    tramo.iIdAlteracionEstilo5 = alteracion.iIdAlteracionEstilo5;
                    tramo.iIdAlteracionEstilo6 = alteracion.iIdAlteracionEstilo6;
                    // The alteration log's minerals go to iIdAlteracionMineral1..6, because
                    // iIdMineral1..6 of the segment are filled from the mineralogy log further
                    // down.
                    tramo.iIdAlteracionMineral1 = alteracion.iIdMineral1;
                    tramo.iIdAlteracionMineral2 = alteracion.iIdMineral2;
                    tramo.iIdAlteracionMineral3 = alteracion.iIdMineral3;
                    tramo.iIdAlteracionMineral4 = alteracion.iIdMineral4;
                    tramo.iIdAlteracionMineral5 = alteracion.iIdMineral5;
                    tramo.iIdAlteracionMineral6 = alteracion.iIdMineral6;
                    tramo.iIdMagnetico = alteracion.iIdMagnetico;
                    tramo.fSusceptibilidadMagnetica = alteracion.fSusceptibilidadMagnetica;
                    tramo.iIdDensidadFracturacion = alteracion.iIdDensidadFracturacion;
                    tramo.iIdMeteorizacion = alteracion.iIdMeteorizacion;
                    tramo.fPorcentajeVenilla = alteracion.fPorcentajeVenilla;
                    tramo.iIdAlteracionInterpretada = alteracion.iIdAlteracionInterpretada;
                    tramo.vObservacionAlteracion = alteracion.vObservacion;
                    tramo.vUsuarioCreacionAlteracion = alteracion.vUsuarioCreacion;
                    tramo.dFechaCreacionAlteracion = alteracion.dFechaCreacion;
                }

                var estructura = await _sqlCon.Table<LogueoEstructuraEnt>().Where(x => x.iIdSondaje == iIdSondaje && x.fVersion == fVersion && x.fDesde <= fPuntoMedio && x.fHasta >= fPuntoMedio).OrderBy(x => x.fDesde).FirstOrDefaultAsync().ConfigureAwait(false);
                if (estructura != null)
                {
                    tramo.iIdEstructura = estructura.iIdEstructura;
                    tramo.iIdTipoRelleno = estructura.iIdTipoRelleno;
                    tramo.fAzimuth = estructura.fAzimuth;
                    tramo.fDip = estructura.fDip;
                    tramo.fAnguloReferencial = estructura.fAnguloReferencial;
                    // The structure's own depth value is copied into the segment's fProfundidad
                    // field.
                    tramo.fProfundidad = estructura.fProfundidad;
                    tramo.vObservacionEstructura = estructura.vObservacion;
                    tramo.vUsuarioCreacionEstructura = estructura.vUsuarioCreacion;
                    tramo.dFechaCreacionEstructura = estructura.dFechaCreacion;
                }

                var mineralogia = await _sqlCon.Table<LogueoMineralogiaEnt>().Where(x => x.iIdSondaje == iIdSondaje && x.fVersion == fVersion && x.fDesde <= fPuntoMedio && x.fHasta >= fPuntoMedio).OrderBy(x => x.fDesde).FirstOrDefaultAsync().ConfigureAwait(false);
                if (mineralogia != null)
                {
                    // Mineral ids, percentages and styles are copied slot for slot, so slot 1 of
                    // the mineralogy interval stays slot 1 in the segment.
                    tramo.iIdMineral1 = mineralogia.iIdMineral1;
                    tramo.iIdMineral2 = mineralogia.iIdMineral2;
                    tramo.iIdMineral3 = mineralogia.iIdMineral3;
                    tramo.iIdMineral4 = mineralogia.iIdMineral4;
                    tramo.iIdMineral5 = mineralogia.iIdMineral5;
                    tramo.iIdMineral6 = mineralogia.iIdMineral6;
                    tramo.fPorcentajeMineral1 = mineralogia.fPorcentajeMineral1;
                    tramo.fPorcentajeMineral2 = mineralogia.fPorcentajeMineral2;
                    tramo.fPorcentajeMineral3 = mineralogia.fPorcentajeMineral3;
                    tramo.fPorcentajeMineral4 = mineralogia.fPorcentajeMineral4;
                    tramo.fPorcentajeMineral5 = mineralogia.fPorcentajeMineral5;
                    tramo.fPorcentajeMineral6 = mineralogia.fPorcentajeMineral6;
                    tramo.iIdZonaMineralizada = mineralogia.iIdZonaMineralizada;
                    tramo.iIdMineralEstilo1 = mineralogia.iIdMineralEstilo1;
                    tramo.iIdMineralEstilo2 = mineralogia.iIdMineralEstilo2;
                    tramo.iIdMineralEstilo3 = mineralogia.iIdMineralEstilo3;
                    tramo.iIdMineralEstilo4 = mineralogia.iIdMineralEstilo4;
                    tramo.iIdMineralEstilo5 = mineralogia.iIdMineralEstilo5;
                    tramo.iIdMineralEstilo6 = mineralogia.iIdMineralEstilo6;
                    tramo.iIdJarosita = mineralogia.iIdJarosita;
                    tramo.iIdHematita = mineralogia.iIdHematita;
                    tramo.iIdGoetita = mineralogia.iIdGoetita;
                    tramo.fPorcentajeLimonita = mineralogia.fPorcentajeLimonita;
                    tramo.fVenilla = mineralogia.fVenilla;
                    tramo.vObservacionMineralogia = mineralogia.vObservacion;
                    tramo.vUsuarioCreacionMineralogia = mineralogia.vUsuarioCreacion;
                    tramo.dFechaCreacionMineralogia = mineralogia.dFechaCreacion;
                }
            }
            // Always a list of exactly one segment, even when no log type had an interval at the
            // midpoint.
            return new List<SondajeLogueoEnt> { tramo };
        }

        /// <summary>
        /// Rows of the log sheet PDF for one hole version, in depth order: the hole header (from
        /// Sondaje, its first collar and first characteristic interval), and for each stored
        /// segment the descriptions, abbreviations and "R,G,B" colours of its first lithology
        /// texture, alteration, intensity, style, mineral, mineral style, mineralised zone and
        /// structure, plus the sample whose interval is exactly the segment.
        /// </summary>
        public async Task<List<SondajeHojaLogueoEnt>> GetAllDatosHojaLogueo(Guid iIdSondaje, double fVersion)
        {
            // Every join is a left join, so a segment whose hole or lookup ids are missing still
            // yields a row, with nulls in those columns. Azimuth and Dip come from the hole's
            // collar row with the highest fVersion, whatever fVersion was asked for;
            // TipoCaracteristica and Diametro come from the characteristic interval with the
            // smallest fDesde. Each colour column truncates the three channels to integers and
            // joins them, so 200.7, 150 and 0 give "200,150,0"; a missing lookup row makes the
            // whole string null.
            string vQuery =
                "select SL.fDesde as Desde, SL.fHasta as Hasta, S.vSondaje, S.fProfundidad, S.fEste, S.fNorte, S.fCota, S.dFechaInicio, " +
                "OB.vDescripcion as Objetivo, " +
                "(select C.fAzimuth from SondajeCollar C where C.iIdSondaje = SL.iIdSondaje order by C.fVersion desc limit 1) as Azimuth, " +
                "(select C.fDip from SondajeCollar C where C.iIdSondaje = SL.iIdSondaje order by C.fVersion desc limit 1) as Dip, " +
                "S.vUsuarioCreacion as Geologo, D.vDescripcion as Datum, " +
                "(select P.vDescripcion from SondajeCaracteristica SC inner join SistemaPrefijo P on P.iIdSistemaPrefijo = SC.iIdTipoSondaje where SC.iIdSondaje = SL.iIdSondaje order by SC.fDesde limit 1) as TipoCaracteristica, " +
                "(select P.vDescripcion from SondajeCaracteristica SC inner join SistemaPrefijo P on P.iIdSistemaPrefijo = SC.iIdTamanoTaladro where SC.iIdSondaje = SL.iIdSondaje order by SC.fDesde limit 1) as Diametro, " +
                "cast(L.fColorR as integer) || ',' || cast(L.fColorG as integer) || ',' || cast(L.fColorB as integer) as Tipo, " +
                "cast(LS.fColorR as integer) || ',' || cast(LS.fColorG as integer) || ',' || cast(LS.fColorB as integer) as SubTipo, " +
                "cast(LC.fColorR as integer) || ',' || cast(LC.fColorG as integer) || ',' || cast(LC.fColorB as integer) as Composicion, " +
                "cast(LF.fColorR as integer) || ',' || cast(LF.fColorG as integer) || ',' || cast(LF.fColorB as integer) as Forma, " +
                "cast(LT.fColorR as integer) || ',' || cast(LT.fColorG as integer) || ',' || cast(LT.fColorB as integer) as Textura, " +
                "cast(A.fColorR as integer) || ',' || cast(A.fColorG as integer) || ',' || cast(A.fColorB as integer) as Alteracion, " +
                "cast(AI.fColorR as integer) || ',' || cast(AI.fColorG as integer) || ',' || cast(AI.fColorB as integer) as Intensidad, " +
                "cast(AE.fColorR as integer) || ',' || cast(AE.fColorG as integer) || ',' || cast(AE.fColorB as integer) as Estilo, " +
                "cast(M.fColorR as integer) || ',' || cast(M.fColorG as integer) || ',' || cast(M.fColorB as integer) as Mineral, " +
                "cast(ME.fColorR as integer) || ',' || cast(ME.fColorG as integer) || ',' || cast(ME.fColorB as integer) as EstiloMineral, " +
                "cast(Z.fColorR as integer) || ',' || cast(Z.fColorG as integer) || ',' || cast(Z.fColorB as integer) as Zona_x0020_Min, " +
                "cast(E.fColorR as integer) || ',' || cast(E.fColorG as integer) || ',' || cast(E.fColorB as integer) as Estructura, " +
                "SL.fAnguloReferencial, " +
                "L.vAbreviatura as AbrevLitologia, L.vDescripcion as DescLitologia, " +
                "LS.vDescripcion as DescSubtipoLitologia, LS.vAbreviatura as AbrevSubtipo, " +
                "LC.vDescripcion as DescComposicion, LC.vAbreviatura as AbrevComposicion, " +
                "LF.vDescripcion as DescForma, LF.vAbreviatura as AbrevForma, " +
                "LT.vDescripcion as DescTextura, LT.vAbreviatura as AbrevTextura, " +
                "A.vDescripcion as DescAlteracion, A.vAbreviatura as AbrevAlteracion, " +
                "AI.vDescripcion as DescIntensidad, AI.vAbreviatura as AbrevIntensidad, " +
                "AE.vDescripcion as DescEstilo, AE.vAbreviatura as AbrevEstilo, " +
                "M.vDescripcion as DescMineral, M.vAbreviatura as AbrevMineral, " +
                "ME.vDescripcion as DescEstiloMineral, ME.vAbreviatura as AbrevEstiloMineral, " +
                "Z.vDescripcion as DescZonaMineral, Z.vAbreviatura as AbrevZonaMineral, " +
                "E.vDescripcion as DescEstructura, E.vAbreviatura as AbrevEstructura, " +
                "(select MU.vMuestra from Muestra MU where MU.iIdSondaje = SL.iIdSondaje and MU.fDesde = SL.fDesde and MU.fHasta = SL.fHasta limit 1) as Muestra, " +
                "SL.vObservacionLitologia as Descripcion " +
                "from SondajeLogueo SL " +
                "left join Sondaje S on S.iIdSondaje = SL.iIdSondaje " +
                "left join SistemaPrefijo OB on OB.iIdSistemaPrefijo = S.iIdObjetivo " +
                "left join Datum D on D.iIdDatum = S.iIdDatum " +
                "left join Litologia L on L.iIdLitologia = SL.iIdLitologia " +
                "left join LitologiaSubtipo LS on LS.iIdLitologiaSubtipo = SL.iIdLitologiaSubtipo " +
                "left join LitologiaComposicion LC on LC.iIdLitologiaComposicion = SL.iIdLitologiaComposicion " +
                "left join LitologiaForma LF on LF.iIdLitologiaForma = SL.iIdLitologiaForma " +
                "left join LitologiaTextura LT on LT.iIdLitologiaTextura = SL.iIdLitologiaTextura1 " +
                "left join Alteracion A on A.iIdAlteracion = SL.iIdAlteracion1 " +
                "left join AlteracionIntensidad AI on AI.iIdAlteracionIntensidad = SL.iIdAlteracionIntensidad1 " +
                "left join AlteracionEstilo AE on AE.iIdAlteracionEstilo = SL.iIdAlteracionEstilo1 " +
                "left join Mineral M on M.iIdMineral = SL.iIdMineral1 " +
                "left join MineralEstilo ME on ME.iIdMineralEstilo = SL.iIdMineralEstilo1 " +
                "left join ZonaMineralizada Z on Z.iIdZonaMineralizada = SL.iIdZonaMineralizada " +
                "left join Estructura E on E.iIdEstructura = SL.iIdEstructura " +
                "where SL.iIdSondaje = ? and SL.fVersion = ? " +
                "order by SL.fDesde";
            // Muestra is matched by exact equality of both bounds with the segment, so a sample
            // from 10 to 12 does not appear on a segment from 10 to 11; when several samples
            // match, the subquery has no ordering and returns any one of them.
            using (await Mutex.LockAsync().ConfigureAwait(false))
            {
                // sqlite-net fills SondajeHojaLogueoEnt by matching each column alias to a
                // property name, so renaming an alias such as Desde or Zona_x0020_Min needs the
                // same name on the entity, or that value is left unset.
                return await _sqlCon.QueryAsync<SondajeHojaLogueoEnt>(vQuery, iIdSondaje, fVersion).ConfigureAwait(false);
            }
        }
    }
}
