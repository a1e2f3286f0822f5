/*
 * Maps rows of the SQLite table "ZonaProyecto" through sqlite-net, keyed by a Guid the caller
 * assigns, with nullable iIdPais and iIdSede references.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    [TableAttribute("ZonaProyecto")]
    public class ZonaProyectoEnt
    {
        [PrimaryKey]
        public Guid? iIdZonaProyecto { get; set; }
        public Int64? iIdPais { get; set; }
        public Int64? iIdSede { get; set; }
        public String vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        /// <summary>
        /// Plain bools, so a new instance starts with bExportado and bActivo both false.
        /// </summary>
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public String vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public String vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
