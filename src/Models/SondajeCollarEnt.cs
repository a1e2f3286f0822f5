/*
 * Maps one collar record of a sondaje to the SondajeCollar table through sqlite-net, with a
 * nullable Guid key, coordinates, azimuth and dip.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("SondajeCollar")]
    public class SondajeCollarEnt
    {
        [PrimaryKey]
        public Guid? iIdSondajeCollar { get; set; }
        public Guid? iIdSondaje { get; set; }
        public Int64? iIdTipoCoordenada { get; set; }
        public Int64? iIdMetodo { get; set; }
        /// <summary>
        /// Every coordinate and angle is nullable, so a row can be saved before any of them is
        /// known.
        /// </summary>
        public Double? fEste { get; set; }
        public Double? fNorte { get; set; }
        public Double? fCota { get; set; }
        public Double? fAzimuth { get; set; }
        public Double? fDip { get; set; }
        public string vObservacion { get; set; }
        public Double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime? dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// This name is stored as a column as well, because it is not marked Ignore.
        /// </summary>
        public string TipoCoordenadaName { get; set; }

    }
}
