/*
 * Maps rows of the SQLite table "ProyectoDatum" that pair an iIdProyecto Guid with an iIdDatum
 * Guid, plus description and audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    [TableAttribute("ProyectoDatum")]
    public class ProyectoDatumEnt
    {
        /// <summary>
        /// No property carries [PrimaryKey], so sqlite-net cannot update or delete these rows by
        /// key.
        /// </summary>
        public Guid? iIdProyecto { get; set; }
        public Guid? iIdDatum { get; set; }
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
