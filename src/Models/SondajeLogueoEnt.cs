/*
 * Maps one logging record of a drill hole interval to the SondajeLogueo table. A row is keyed by
 * its own Guid and belongs to a hole through iIdSondaje, and it covers the span fDesde to fHasta.
 * Its columns fall into sections for lithology, alteration, structure, mineralogy and breccia
 * (BX). Each section ends with its own observation, creating user and creation date, and the row
 * ends with version, sync flags and audit fields. Almost every descriptive column is nullable, so
 * an interval can be saved with only some sections filled.
 */
using SQLite;
using System;

namespace DrameVia.Models
{
    [Table("SondajeLogueo")]
    public class SondajeLogueoEnt
    {
        /// <summary>
        /// sqlite-net uses this Guid as the primary key, so inserts and updates by object depend on
        /// it being set and unique.
        /// </summary>
        [PrimaryKey]
        public Guid iIdSondajeLogueo { get; set; }
        /// <summary>
        /// A non-nullable Guid, so a row always points at some hole id, even if it is Guid.Empty
        /// when never assigned.
        /// </summary>
        public Guid iIdSondaje { get; set; }
        /// <summary>
        /// The interval bounds are non-nullable doubles and default to 0; nothing in this class
        /// checks that fDesde is below fHasta.
        /// </summary>
        public double fDesde { get; set; }
        public double fHasta { get; set; }
        public Guid? iIdLitologia { get; set; }
        public Guid? iIdLitologiaSubtipo { get; set; }
        public Guid? iIdLitologiaComposicion { get; set; }
        public Guid? iIdLitologiaForma { get; set; }
        public Guid? iIdLitologiaAmbiente { get; set; }
        public Guid? iIdFormacion { get; set; }
        public Guid? iIdTamanoGrano { get; set; }
        /// <summary>
        /// Six numbered texture slots, with fTexturaPorcentaje1 to 6 below; only the shared suffix
        /// ties slot 3 to percentage 3, and the type does not enforce that the percentages add up
        /// to anything.
        /// </summary>
        public Guid? iIdLitologiaTextura1 { get; set; }
        public Guid? iIdLitologiaTextura2 { get; set; }
        public Guid? iIdLitologiaTextura3 { get; set; }
        public Guid? iIdLitologiaTextura4 { get; set; }
        public Guid? iIdLitologiaTextura5 { get; set; }
        public Guid? iIdLitologiaTextura6 { get; set; }
        public double? fTexturaPorcentaje1 { get; set; }
        public double? fTexturaPorcentaje2 { get; set; }
        public double? fTexturaPorcentaje3 { get; set; }
        public double? fTexturaPorcentaje4 { get; set; }
        public double? fTexturaPorcentaje5 { get; set; }
        public double? fTexturaPorcentaje6 { get; set; }
        public Guid? iIdLitologiaInterpretada { get; set; }
        /// <summary>
        /// The observation, user and nullable date that close the lithology section; the
        /// alteration, structure, mineralogy and BX sections repeat this trio, so each can stay
        /// null on its own.
        /// </summary>
        public string vObservacionLitologia { get; set; }
        public string vUsuarioCreacionLitologia { get; set; }
        public DateTime? dFechaCreacionLitologia { get; set; }
        /// <summary>
        /// Alteration uses four parallel six-slot groups, iIdAlteracion, Intensidad, Estilo and
        /// Mineral, linked only by the trailing digit; for example, iIdAlteracion2 goes with
        /// iIdAlteracionIntensidad2.
        /// </summary>
        public Guid? iIdAlteracion1 { get; set; }
        public Guid? iIdAlteracion2 { get; set; }
        public Guid? iIdAlteracion3 { get; set; }
        public Guid? iIdAlteracion4 { get; set; }
        public Guid? iIdAlteracion5 { get; set; }
        public Guid? iIdAlteracion6 { get; set; }
        public Guid? iIdAlteracionIntensidad1 { get; set; }
        public Guid? iIdAlteracionIntensidad2 { get; set; }
        public Guid? iIdAlteracionIntensidad3 { get; set; }
        public Guid? iIdAlteracionIntensidad4 { get; set; }
        public Guid? iIdAlteracionIntensidad5 { get; set; }
        public Guid? iIdAlteracionIntensidad6 { get; set; }
        public Guid? iIdAlteracionEstilo1 { get; set; }
        public Guid? iIdAlteracionEstilo2 { get; set; }
        public Guid? iIdAlteracionEstilo3 { get; set; }
        public Guid? iIdAlteracionEstilo4 { get; set; }
        public Guid? iIdAlteracionEstilo5 { get; set; }
        public Guid? iIdAlteracionEstilo6 { get; set; }
        public Guid? iIdAlteracionMineral1 { get; set; }
        public Guid? iIdAlteracionMineral2 { get; set; }
        public Guid? iIdAlteracionMineral3 { get; set; }
        public Guid? iIdAlteracionMineral4 { get; set; }
        public Guid? iIdAlteracionMineral5 { get; set; }
        public Guid? iIdAlteracionMineral6 { get; set; }

        /// <summary>
        /// These lookups use nullable long ids and a numeric susceptibility reading, unlike the
        /// Guid lookups around them, so they come from a differently keyed set of catalogs.
        /// </summary>
        public long? iIdMagnetico { get; set; }
        public double? fSusceptibilidadMagnetica { get; set; }
        public long? iIdDensidadFracturacion { get; set; }
        public long? iIdMeteorizacion { get; set; }

        public double? fPorcentajeVenilla { get; set; }
        public Guid? iIdAlteracionInterpretada { get; set; }
        public string vObservacionAlteracion { get; set; }
        public string vUsuarioCreacionAlteracion { get; set; }
        public DateTime? dFechaCreacionAlteracion { get; set; }
        /// <summary>
        /// The structure section holds a single structure per row, with nullable orientation and
        /// depth values next to its type and fill ids.
        /// </summary>
        public Guid? iIdEstructura { get; set; }
        public Guid? iIdTipoRelleno { get; set; }
        public double? fAzimuth { get; set; }
        public double? fDip { get; set; }
        public double? fAnguloReferencial { get; set; }
        public double? fProfundidad { get; set; }
        public string vObservacionEstructura { get; set; }
        public string vUsuarioCreacionEstructura { get; set; }
        public DateTime? dFechaCreacionEstructura { get; set; }
       
        /// <summary>
        /// Mineral slots 1 to 6 pair by suffix with fPorcentajeMineral1 to 6 and iIdMineralEstilo1
        /// to 6, just as the texture and alteration groups do.
        /// </summary>
        public Guid? iIdMineral1 { get; set; }
        public Guid? iIdMineral2 { get; set; }
        public Guid? iIdMineral3 { get; set; }
        public Guid? iIdMineral4 { get; set; }
        public Guid? iIdMineral5 { get; set; }
        public Guid? iIdMineral6 { get; set; }
        public double? fPorcentajeMineral1 { get; set; }
        public double? fPorcentajeMineral2 { get; set; }
        public double? fPorcentajeMineral3 { get; set; }
        public double? fPorcentajeMineral4 { get; set; }
        public double? fPorcentajeMineral5 { get; set; }
        public double? fPorcentajeMineral6 { get; set; }
        public Guid? iIdZonaMineralizada { get; set; }
        public Guid? iIdMineralEstilo1 { get; set; }
        public Guid? iIdMineralEstilo2 { get; set; }
        public Guid? iIdMineralEstilo3 { get; set; }
        public Guid? iIdMineralEstilo4 { get; set; }
        public Guid? iIdMineralEstilo5 { get; set; }
        public Guid? iIdMineralEstilo6 { get; set; }

        /// <summary>
        /// Jarosita, hematita and goetita are nullable long ids, while limonite and veinlet values
        /// are plain nullable doubles.
        /// </summary>
        public long? iIdJarosita { get; set; }
        public long? iIdHematita { get; set; }
        public long? iIdGoetita { get; set; }
        public double? fPorcentajeLimonita { get; set; }
        public double? fVenilla { get; set; }
        public string vObservacionMineralogia { get; set; }
        public string vUsuarioCreacionMineralogia { get; set; }
        public DateTime? dFechaCreacionMineralogia { get; set; }


        /// <summary>
        /// The BX section has single-valued columns instead of numbered slots, and its component id
        /// is a long while the rest are Guids.
        /// </summary>
        public long? iIdComponente { get; set; }
        public Guid? iIdComposicionBrecha { get; set; }
        public Guid? iIdTexturaBrecha { get; set; }
        public Guid? iIdAlteracionBX { get; set; }
        public Guid? iIdAlteracionIntensidadBX { get; set; }
        public Guid? iIdMineralBX { get; set; }
        public string vObservacionLitologiaBX { get; set; }
        public string vUsuarioCreacionLitologiaBX { get; set; }
        public DateTime? dFechaCreacionLitologiaBX { get; set; }
        /// <summary>
        /// A non-nullable double version stored with the row, defaulting to 0.
        /// </summary>
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        /// <summary>
        /// The row-level creation date is non-nullable, unlike the per-section creation dates
        /// above.
        /// </summary>
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }        
    }
}
