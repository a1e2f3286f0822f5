/*
 * Maps one sampling-material catalog row to the MaterialMuestreo table through sqlite-net. The row
 * is keyed by a nullable Guid and linked to a TipoMuestreo by an optional Guid.
 */
using SQLite;
using System;

namespace DrameVia.Models
{
    [Table("MaterialMuestreo")]
    public class MaterialMuestreoEnt
    {
        [PrimaryKey]
        public Guid? iIdMaterialMuestreo { get; set; }
        public Guid? iIdTipoMuestreo { get; set; }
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
        /// iIdSede is a plain Int64, so it is zero when not set.
        /// </summary>
        public Int64 iIdSede { get; set; }
    }
}
