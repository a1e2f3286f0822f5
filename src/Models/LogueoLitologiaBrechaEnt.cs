/*
 * Row type for the LogueoLitologiaBrecha table: one fDesde–fHasta brecha interval of a sondaje,
 * optionally tied to a LogueoLitologia record. It holds a componente, composicion, textura,
 * alteracion with intensity and a mineral, plus a version, audit fields and a display name. Unlike
 * the alteracion and estructura types, it does not implement ILogueoTramoEnt.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("LogueoLitologiaBrecha")]
    public class LogueoLitologiaBrechaEnt
    {
        #region Atributes
        [PrimaryKey]
        public Guid iIdLogueoLitologiaBrecha { get; set; }
        public Guid? iIdLogueoLitologia { get; set; }
        public Guid iIdSondaje { get; set; }
        /// <summary>
        /// fHasta is declared before fDesde. sqlite-net maps columns by property name, so this
        /// order does not change how values are read.
        /// </summary>
        public Double fHasta { get; set; }
        public Double fDesde { get; set; }
        /// <summary>
        /// Int64, like ComposicionBrechaEnt.iIdComponente, while the other links here are Guids.
        /// </summary>
        public Int64? iIdComponente { get; set; }
        public Guid? iIdComposicionBrecha { get; set; }
        public Guid? iIdTexturaBrecha { get; set; }
        public Guid? iIdAlteracion { get; set; }
        public Guid? iIdAlteracionIntensidad { get; set; }
        public Guid? iIdMineral { get; set; }
        public String vObservacion { get; set; }
        public Double fVersion { get; set; }
        public Boolean bExportado { get; set; }
        public Boolean bActivo { get; set; }
        public String vUsuarioCreacion { get; set; }
        public DateTime? dFechaCreacion { get; set; }
        public String vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public string ComponenteName { get; set; }
        #endregion
        #region Constructor

        #endregion
    }
}
