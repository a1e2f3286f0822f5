/*
 * Maps one RQD and rock-mass rating record of a drill hole interval to the SondajeRqd table, keyed
 * by its own Guid and linked to a hole through iIdSondaje. For most rating parameters it stores a
 * nullable long id next to a nullable int value. It also holds recovery and RQD measurements, a
 * computed RMR value, version, sync and audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models
{
    [Table("SondajeRqd")]
    public class SondajeRqdEnt
    {
        /// <summary>
        /// The Guid primary key used by sqlite-net to identify the row.
        /// </summary>
        [PrimaryKey]
        public Guid iIdSondajeRqd { get; set; }
        public Guid iIdSondaje { get; set; }
        /// <summary>
        /// Non-nullable interval bounds that default to 0 when unset.
        /// </summary>
        public double fDesde { get; set; }
        public double fHasta { get; set; }
        /// <summary>
        /// Recovery and RQD each appear twice, once as a plain value and once as a percentage, and
        /// the two are independent columns with no link between them in this class.
        /// </summary>
        public double? fRecuperacion { get; set; }
        public double? fRecuperacionPorcentaje { get; set; }
        public double? fRqd { get; set; }
        public double? fRqdPorcentaje { get; set; }
        /// <summary>
        /// Joint type and inclination have no paired int value, unlike the parameters that follow.
        /// </summary>
        public long? iIdRqdTipoJunta { get; set; }
        public double? fInclinacion { get; set; }
        /// <summary>
        /// From resistance through RMR, each parameter is an iId and iValor pair, such as
        /// iIdRqdResistencia with iValorRqdResistencia; nothing here keeps the two in step.
        /// </summary>
        public long? iIdRqdResistencia { get; set; }
        public int? iValorRqdResistencia { get; set; }
        public long? iIdRqdEspaciamiento { get; set; }
        public int? iValorRqdEspaciamiento { get; set; }
        public long? iIdRqdPersistencia { get; set; }
        public int? iValorRqdPersistencia { get; set; }
        public long? iIdRqdApertura { get; set; }
        public int? iValorRqdApertura { get; set; }
        public long? iIdRqdRugosidad { get; set; }

        public int? iValorRqdRugosidad { get; set; }
        public long? iIdRqdRelleno { get; set; }
        public int? iValorRqdRelleno { get; set; }
        public long? iIdRqdAlteracion { get; set; }
        public int? iValorRqdAlteracion { get; set; }
        public long? iIdRqdAgua { get; set; }
        public int? iValorRqdAgua { get; set; }
        public long? iIdRqdRmr { get; set; }
        public int? iValorRqdRmr { get; set; }
        /// <summary>
        /// The calculated RMR is a nullable double stored beside the integer iValorRqdRmr; no
        /// calculation is done in this class.
        /// </summary>
        public double? fValorRqdRmrCalculado { get; set; }
        
        public long? iIdIntemperismo { get; set; }
        public string vObservacion { get; set; }
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }

        public string vUsuarioCreacion { get; set; }
        /// <summary>
        /// Here the creation date is nullable, unlike the user and catalog tables, where it is a
        /// plain DateTime.
        /// </summary>
        public DateTime? dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
