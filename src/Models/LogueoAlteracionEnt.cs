/*
 * Row type for the LogueoAlteracion table: one logged fDesde–fHasta interval of a sondaje with up
 * to six alteracion entries. Each entry is spread over four parallel numbered columns. For
 * example, slot 3 is read from iIdAlteracion3, iIdAlteracionIntensidad3, iIdAlteracionEstilo3 and
 * iIdMineral3 together. Scalar measurements, an interpreted alteracion, a version and audit fields
 * follow, and three display fields close the row.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("LogueoAlteracion")]
    public class LogueoAlteracionEnt : ILogueoTramoEnt
    {
        #region Atributes
        /// <summary>
        /// Key of the interval; iIdSondaje ties it to its parent sondaje.
        /// </summary>
        [PrimaryKey]
        public Guid iIdLogueoAlteracion { get; set; }
        public Guid iIdSondaje { get; set; }
        /// <summary>
        /// fDesde and fHasta bound the interval; for example, 12.5 to 14.0 covers a stretch of 1.5.
        /// </summary>
        public Double fDesde { get; set; }
        public Double fHasta { get; set; }
        /// <summary>
        /// Every slot field is nullable, so unused slots stay null.
        /// </summary>
        public Guid? iIdAlteracion1 { get; set; }
        public Guid? iIdAlteracion2 { get; set; }
        public Guid? iIdAlteracion3 { get; set; }
        public Guid? iIdAlteracion4 { get; set; }
        public Guid? iIdAlteracion5 { get; set; }
        public Guid? iIdAlteracion6 { get; set; }
        public Guid? iIdAlteracionIntensidad1 { get; set; }
        public Guid? iIdAlteracionIntensidad2 { get; set; }
        public Guid? iIdAlteracionIntensidad3 { get; set; }
        public Guid? iIdAlteracionIntensidad4 { get; set; }
        public Guid? iIdAlteracionIntensidad5 { get; set; }
        public Guid? iIdAlteracionIntensidad6 { get; set; }
        public Guid? iIdAlteracionEstilo1 { get; set; }
        public Guid? iIdAlteracionEstilo2 { get; set; }
        public Guid? iIdAlteracionEstilo3 { get; set; }
        public Guid? iIdAlteracionEstilo4 { get; set; }
        public Guid? iIdAlteracionEstilo5 { get; set; }
        public Guid? iIdAlteracionEstilo6 { get; set; }
        public Guid? iIdMineral1 { get; set; }
        public Guid? iIdMineral2 { get; set; }
        public Guid? iIdMineral3 { get; set; }
        public Guid? iIdMineral4 { get; set; }
        public Guid? iIdMineral5 { get; set; }
        public Guid? iIdMineral6 { get; set; }
        public Guid? iIdAlteracionInterpretada { get; set; }
        /// <summary>
        /// Magnetico, DensidadFracturacion and Meteorizacion are Int64 ids, unlike the Guid ids
        /// above.
        /// </summary>
        public Int64? iIdMagnetico { get; set; }
        public Double? fSusceptibilidadMagnetica { get; set; }
        public Int64? iIdDensidadFracturacion { get; set; }
        public Int64? iIdMeteorizacion { get; set; }
        public Double? fPorcentajeVenilla { get; set; }
        public String vObservacion { get; set; }
        public Double fVersion { get; set; }
        public Boolean bExportado { get; set; }
        public Boolean bActivo { get; set; }
        public String vUsuarioCreacion { get; set; }
        public DateTime? dFechaCreacion { get; set; }
        public String vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// alteracion1Name, colorHexa and hasColorHexa have no Ignore attribute, so sqlite-net
        /// stores them as columns too. hasColorHexa is a separate flag and is not computed from
        /// colorHexa.
        /// </summary>
        public string alteracion1Name { get; set; }
        public string colorHexa { get; set; }
        public bool hasColorHexa { get; set; }
        #endregion
        #region Constructor

        #endregion
    }
}
