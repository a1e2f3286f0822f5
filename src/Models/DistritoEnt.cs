/*
 * Row type for the Distrito table, linked upward to a ProvinciaEnt record in the same way
 * DepartamentoEnt links to PaisEnt.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("Distrito")]
    public class DistritoEnt
    {
        public Int64? iIdDistrito { get; set; }
        /// <summary>
        /// Named like a key but typed as a whole ProvinciaEnt object, not a number like
        /// iIdDistrito.
        /// </summary>
        public ProvinciaEnt iIdProvincia { get; set; }
        public String vAbreviatura { get; set; }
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
