/*
 * Defines the row shape of the CanalAlteracion table for sqlite-net. Each row has a nullable Guid
 * key, references to a canal and a muestra, an fDesde–fHasta pair, and six numbered slots each for
 * alteracion, intensidad, estilo and mineral keys. It also holds a few measured values and audit
 * fields. The class holds data only, with no methods or checks, so any rule between fields is kept
 * by the code that fills it. Send, SendMessage and MuestraName sit after the attribute region but
 * carry no Ignore attribute, so sqlite-net maps them to columns too.
 */
using System;
using DrameVia.Helpers;


using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    #region Libreria

    [Table("CanalAlteracion")]
    public class CanalAlteracionEnt
    {
        #region Atributos
        /// <summary>
        /// The key has no AutoIncrement attribute, so sqlite-net does not generate it; callers must
        /// assign a Guid before insert, and inserting a second row with the same value fails on the
        /// primary-key constraint.
        /// </summary>
        [PrimaryKey]
        public Guid? iIdCanalAlteracion { get; set; }
        public Guid? iIdCanal { get; set; }
        public Guid? iIdMuestra { get; set; }
        public double fDesde { get; set; }
        public double fHasta { get; set; }
        /// <summary>
        /// Each of the 24 numbered slot properties is its own nullable column; nothing in this
        /// class requires the slots to be filled in order or ties slot n of one group to slot n of
        /// another.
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
        /// iIdMagnetico and iIdDensidadFracturacion are long? keys, unlike the Guid? references
        /// above, so code matching them must use integer values.
        /// </summary>
        public long? iIdMagnetico { get; set; }
        public double? fSusceptibilidadMagnetica { get; set; }
        public long? iIdDensidadFracturacion { get; set; }
        public double? fPorcentajeVenilla { get; set; }
        public string vObservacion { get; set; }
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        /// <summary>
        /// dFechaCreacion is a non-nullable DateTime, so an entity saved without setting it stores
        /// DateTime.MinValue, while dFechaModificacion can stay null.
        /// </summary>
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        #endregion

        public bool Send { get; set; }
        public string SendMessage { get; set; }
        public string MuestraName { get; set; }



    }
    #endregion
}
