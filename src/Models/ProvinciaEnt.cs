using SQLite;
using System;

namespace DrameVia.Models
{
    /// <summary>
    /// Maps to the Provincia table, but every member is private, so SQLite-net and JSON serializers
    /// see none of them.
    /// </summary>
    [Table("Provincia")]
    public class ProvinciaEnt
    {
        Int64? iIdProvincia;
        DepartamentoEnt iIdDepartamento { get; set; }
        string vAbreviatura { get; set; }
        string vDescripcion { get; set; }
        /// <summary>
        /// vUbigeo and iIdProvincia are fields, not properties.
        /// </summary>
        string vUbigeo = string.Empty;
        string vObservacion { get; set; }
        bool bExportado { get; set; }
        bool bActivo { get; set; }
        string vUsuarioCreacion { get; set; }
        DateTime dFechaCreacion { get; set; }
        string vUsuarioModificacion { get; set; }
        DateTime? dFechaModificacion { get; set; }
    }
}
