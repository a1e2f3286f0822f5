/*
 * Maps rows of the SQLite table "Sede" through sqlite-net, keyed by the text vAbreviatura rather
 * than a numeric or Guid id.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    [TableAttribute("Sede")]
	public class SedeEnt
	{
        [PrimaryKey]
        public String vAbreviatura { get; set; }
        public String vDescripcion { get; set; }
        public String vCadena { get; set; }
        public String vCadenaSeguridad { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public String vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public String vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// An ordinary nullable column here, so two rows may share an iIdSede while vAbreviatura
        /// must stay unique.
        /// </summary>
        public Int64? iIdSede { get; set; }
        public Int64? iIdPais { get; set; }
        public Int64? iIdOrigenSede { get; set; }
        public Int64? iIdSedePadre { get; set; }
        public string vDireccion { get; set; }
    }
}
