/*
 * Holds one province catalog row with audit fields, and no property is marked PrimaryKey.
 */
using SQLite;
using System;

namespace DrameVia.Models
{
    /// <summary>
    /// Maps to the Provincia table.
    /// </summary>
    [Table("Provincia")]
    public class ProvinciaEnt
    {
        public Int64? iIdProvincia { get; set; }
        /// <summary>
        /// iIdDepartamento holds a whole DepartamentoEnt object, not an id value.
        /// </summary>
        public DepartamentoEnt iIdDepartamento { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        /// <summary>
        /// vUbigeo starts as an empty string, while the other strings start as null.
        /// </summary>
        public string vUbigeo { get; set; } = string.Empty;
        public string vObservacion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
