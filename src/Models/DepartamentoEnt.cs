using System;
using DrameVia.Models.General;
using SQLite;

namespace DrameVia.Models
{
    /// <summary>
    /// Maps to table Departamento. Every member is private, so only code inside this class can read
    /// or set them.
    /// </summary>
    [Table("Departamento")]
    public class DepartamentoEnt
    {
        private Int64? iIdDepartamento { get; set; }
        /// <summary>
        /// Holds a PaisEnt object, not an id value, despite the id-style name.
        /// </summary>
        private PaisEnt iIdPais { get; set; }
        private String vDescripcion { get; set; }
        private String vUbigeo { get; set; }
        private String vObservacion { get; set; }
        private Boolean bExportado { get; set; }
        private Boolean bActivo { get; set; }
        private String vUsuarioCreacion { get; set; }
        private DateTime dFechaCreacion { get; set; }
        private String vUsuarioModificacion { get; set; }
        private DateTime? dFechaModificacion { get; set; }

    }
}
