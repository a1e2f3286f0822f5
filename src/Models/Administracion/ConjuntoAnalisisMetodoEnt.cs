/*
 * Maps rows of the SQLite table "ConjuntoAnalisisMetodo" that pair an iIdConjuntoAnalisis Guid
 * with an iIdMetodoLaboratorio Guid, plus their abbreviations and audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("ConjuntoAnalisisMetodo")]
    public class ConjuntoAnalisisMetodoEnt
    {
        /// <summary>
        /// No property carries [PrimaryKey], so sqlite-net can insert and query these rows but
        /// cannot update or delete them by key.
        /// </summary>
        public Guid? iIdConjuntoAnalisis { get; set; }
        public Guid? iIdMetodoLaboratorio { get; set; }
        public string  vAbreviaturaConjuntoAnalisis { get; set; }
        public string vAbreviaturaMetodoLaboratorio { get; set; }
        public string vDescripcion { get; set; }
        public string vObservacion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
