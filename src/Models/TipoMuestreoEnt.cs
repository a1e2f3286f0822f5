/*
 * Maps a sampling-type catalog entry to the TipoMuestreo table, with abbreviation, descriptions, a
 * card type id, sede, sync flags and audit columns.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("TipoMuestreo")]
    public class TipoMuestreoEnt
    {
        [PrimaryKey]
        public Guid? iIdTipoMuestreo { get; set; }
        /// <summary>
        /// The card type is a nullable long, while the entry's own key is a nullable Guid.
        /// </summary>
        public long? iIdTipoTarjeta { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        /// <summary>
        /// Holds a second description alongside vDescripcion, filled separately by callers.
        /// </summary>
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// The sede is a non-nullable long and reads as 0 until assigned.
        /// </summary>
        public long iIdSede { get; set; }
    }
}
