/*
 * Maps one alteration card of the SQLite table TarjetaAlteracion, tied to a sample by iIdMuestra.
 * Its main content is six numbered slots, each made of alteration, intensity, style and mineral
 * ids, followed by magnetic and fracture values. Empty slots are stored as null, and the class
 * adds no behaviour.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("TarjetaAlteracion")]
    public class TarjetaAlteracionEnt
    {
        [PrimaryKey]
        public Guid? iIdTarjetaAlteracion { get; set; }
        public Guid? iIdMuestra { get; set; }
        /// <summary>
        /// Slots run from 1 to 6 and share their number across the four id groups, so slot 2 is
        /// iIdAlteracion2, iIdAlteracionIntensidad2, iIdAlteracionEstilo2 and iIdMineral2. A
        /// seventh value has no column.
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
        /// <summary>
        /// iIdMagnetico is a long id, while fSusceptibilidadMagnetica is a double, and either one
        /// may be null independently of the other.
        /// </summary>
        public long? iIdMagnetico { get; set; }
        public double? fSusceptibilidadMagnetica { get; set; }
        public long? iIdDensidadFracturacion { get; set; }
        public double? fPorcentajeVenilla { get; set; }
        public string vObservacion { get; set; }
        /// <summary>
        /// This is a non-nullable double, so it reads 0 until a caller sets it.
        /// </summary>
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
