/*
 * Maps one downhole survey reading to the SondajeSurvey table: a depth with optional azimuth and
 * dip, the measuring device id, and the usual version, sync and audit columns.
 */
using SQLite;
using System;

namespace DrameVia.Models
{
    [Table("SondajeSurvey")]
    public class SondajeSurveyEnt
    {
        [PrimaryKey]
        public Guid iIdSondajeSurvey { get; set; }
        /// <summary>
        /// The hole link is nullable here, unlike in SondajeLogueo and SondajeRqd, so a survey row
        /// can exist without a hole id.
        /// </summary>
        public Guid? iIdSondaje { get; set; }
        public long? iIdEquipoMedicion { get; set; }
        /// <summary>
        /// Depth is required (non-nullable, default 0) while azimuth and dip may be left null.
        /// </summary>
        public double fProfundidad { get; set; }
        public double? fAzimuth { get; set; }
        public double? fDip { get; set; }        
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
