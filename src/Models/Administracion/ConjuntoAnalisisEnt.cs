/*
 * Maps rows of the SQLite table "ConjuntoAnalisis" through sqlite-net, one column per property,
 * keyed by a Guid, without color fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("ConjuntoAnalisis")]
    public class ConjuntoAnalisisEnt
    {
        [PrimaryKey]
        public Guid? iIdConjuntoAnalisis { get; set; }
        public long iIdSede { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        /// <summary>
        /// Both flags are plain bools, so a new instance starts with bExportado and bActivo false.
        /// </summary>
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
