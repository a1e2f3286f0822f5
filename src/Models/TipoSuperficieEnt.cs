/*
 * Maps a surface-type catalog entry to the TipoSuperficie table, with a Guid key, abbreviation,
 * two descriptions, sync and audit fields, and a sede id.
 */
using SQLite;
using System;

namespace DrameVia.Models
{
    [Table("TipoSuperficie")]
    public class TipoSuperficieEnt
    {
        [PrimaryKey]
        public Guid? iIdTipoSuperficie { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }

        public bool bExportado { get; set; }
        public bool bActivo { get; set; }

        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }

        /// <summary>
        /// A non-nullable sede id, so an unassigned entry belongs to sede 0.
        /// </summary>
        public long iIdSede { get; set; }

    }
}
