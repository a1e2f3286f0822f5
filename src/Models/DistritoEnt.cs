using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("Distrito")]
    public class DistritoEnt
    {
        /// <summary>
        /// A private field, not a property. The members below are private properties, so none of
        /// them is visible outside the class.
        /// </summary>
        Int64? iIdDistrito;
        /// <summary>
        /// Holds a ProvinciaEnt object, not an id value.
        /// </summary>
        private ProvinciaEnt iIdProvincia { get; set; }
        private String vAbreviatura { get; set; }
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
