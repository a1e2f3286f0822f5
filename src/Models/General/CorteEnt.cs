/*
 * Maps one row of the SQLite table Corte through sqlite-net attributes. The row is keyed by a
 * Guid, names its parent through iIdLabor, and carries a numeric code, names, an optional
 * elevation, flags and audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    [Table("Corte")]
    public class CorteEnt
    {
        [PrimaryKey]
        public Guid? iIdCorte { get; set; }
        public Guid? iIdLabor { get; set; } 
        /// <summary>
        /// This is non-nullable, so a row built without a code holds 0 rather than null, unlike the
        /// optional fElevacion.
        /// </summary>
        public long iCodigoCorte { get; set; } 
        public string vAbreviatura { get; set; } 
        public string vDescripcion { get; set; }
        public double? fElevacion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
