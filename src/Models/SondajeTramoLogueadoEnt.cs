/*
 * Maps a logged span of a drill hole to the SondajeTramoLogueado table, with the geologist name,
 * an observation, version, sync flags and audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models
{
    [Table("SondajeTramoLogueado")]
    public class SondajeTramoLogueadoEnt
    {
        /// <summary>
        /// The primary key is a nullable Guid, so a caller must assign it before insert for the row
        /// to have a key value.
        /// </summary>
        [PrimaryKey]
        public Guid? iIdSondajeTramoLogueado { get; set; }
        public Guid? iIdSondaje { get; set; }
        /// <summary>
        /// Both bounds are nullable, so a span can be stored open at either end.
        /// </summary>
        public double? fDesde { get; set; }
        public double? fHasta { get; set; }
        
        public string vGeologo { get; set; }
        public string vObservacion { get; set; }

        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime? dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }

    }
}
