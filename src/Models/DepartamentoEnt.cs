/*
 * Row type for the Departamento table, linked upward to a PaisEnt record, as DistritoEnt is linked
 * to ProvinciaEnt.
 */
using System;
using DrameVia.Models.General;
using SQLite;

namespace DrameVia.Models
{
    /// <summary>
    /// Maps to table Departamento.
    /// </summary>
    [Table("Departamento")]
    public class DepartamentoEnt
    {
        public Int64? iIdDepartamento { get; set; }
        /// <summary>
        /// Despite the iId prefix, this holds a whole PaisEnt object and not a key value like
        /// iIdDepartamento.
        /// </summary>
        public PaisEnt iIdPais { get; set; }
        public String vDescripcion { get; set; }
        public String vUbigeo { get; set; }
        public String vObservacion { get; set; }
        public Boolean bExportado { get; set; }
        public Boolean bActivo { get; set; }
        public String vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public String vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }

    }
}
