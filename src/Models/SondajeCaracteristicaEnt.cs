/*
 * Maps one characteristic interval of a sondaje, from fDesde to fHasta, to the
 * SondajeCaracteristica table through sqlite-net, keyed by its own Guid.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("SondajeCaracteristica")]
    public class SondajeCaracteristicaEnt
    {
        [PrimaryKey]
        public Guid iIdSondajeCaracteristica { get; set; }
        public Guid? iIdSondaje { get; set; }
        /// <summary>
        /// The size and type references are nullable Int64 ids, not Guids like the sondaje link.
        /// </summary>
        public Int64? iIdTamanoTaladro { get; set; }
        public Int64? iIdTipoSondaje { get; set; }
        public Double fDesde { get; set; }
        public Double fHasta { get; set; }
        public DateTime? dFechaInicio { get; set; }
        public DateTime? dFechaFin { get; set; }
        public string vObservacion { get; set; }
        public Double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime? dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// TipoSondajeName and DiametroName are stored as columns too, because neither is marked
        /// Ignore.
        /// </summary>
        public string TipoSondajeName { get; set; }

        public string DiametroName { get; set; }
    }
}
