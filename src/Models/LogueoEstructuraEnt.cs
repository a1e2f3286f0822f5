/*
 * Row type for the LogueoEstructura table: one logged fDesde–fHasta interval of a sondaje with one
 * estructura and fill type, optional orientation and depth values, a version, audit fields and
 * three display fields. It shares ILogueoTramoEnt with LogueoAlteracionEnt.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("LogueoEstructura")]
    public class LogueoEstructuraEnt : ILogueoTramoEnt
    {
        #region Atributes
        [PrimaryKey]
        public Guid iIdLogueoEstructura { get; set; }
        public Guid iIdSondaje { get; set; }
        public Double fDesde { get; set; }
        public Double fHasta { get; set; }
        public Guid? iIdEstructura { get; set; }
        public Guid? iIdTipoRelleno { get; set; }
        /// <summary>
        /// All orientation values are nullable, so an interval may be saved without azimuth, dip,
        /// reference angle or depth.
        /// </summary>
        public Double? fAzimuth { get; set; }
        public Double? fDip { get; set; }
        public Double? fAnguloReferencial { get; set; }
        public Double? fProfundidad { get; set; }
        public String vObservacion { get; set; }
        public Double fVersion { get; set; }
        public Boolean bExportado { get; set; }
        public Boolean bActivo { get; set; }
        public String vUsuarioCreacion { get; set; }
        public DateTime? dFechaCreacion { get; set; }
        public String vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// These display fields have no Ignore attribute, so sqlite-net maps them to columns.
        /// </summary>
        public string nameEstructura { get; set; }
        public string colorHexa { get; set; }
        public bool hasColorHexa { get; set; }
        #endregion
        #region Constructor
        #endregion
    }
}
