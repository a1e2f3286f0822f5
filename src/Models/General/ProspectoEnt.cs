/*
 * Maps rows of the SQLite table "Prospecto" through sqlite-net, keyed by a Guid that NivelEnt rows
 * reference through iIdProspecto, and linked to a Proyecto row by iIdProyecto.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    [TableAttribute("Prospecto")]
    public class ProspectoEnt
    {
        /// <summary>
        /// No [AutoIncrement], so the caller assigns the Guid before insert.
        /// </summary>
        [PrimaryKey]
        public Guid? iIdProspecto { get; set; }
        public Guid? iIdProyecto { get; set; }
        public long? iCodigoVetaModelamiento { get; set; }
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
