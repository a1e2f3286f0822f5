/*
 * Maps rows of the SQLite table "Proyecto" through sqlite-net, keyed by a Guid that ProspectoEnt
 * and ProyectoDatumEnt rows reference through iIdProyecto.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    [TableAttribute("Proyecto")]
    public class ProyectoEnt
    {
        [PrimaryKey]
        public Guid? iIdProyecto { get; set; }
        /// <summary>
        /// Both numeric ids are nullable, so an unset instance holds null for each.
        /// </summary>
        public Int64? iIdSede { get; set; }
        public Int64? iIdOrigenProyecto { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
