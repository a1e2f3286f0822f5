/*
 * Defines the CanalMineralogia table row for sqlite-net for an fDesde–fHasta pair of a canal and
 * muestra. It holds six numbered mineral slots, each with a key, a percentage and an estilo key.
 * It then holds jarosita, hematita and goetita references, fPorcentajeLimonita, fVenilla and audit
 * fields. The class only stores values; it does not check that percentages add up or stay within
 * any range.
 */
using System;
using DrameVia.Helpers;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    #region Libreria

    [Table("CanalMineralogia")]
    public class CanalMineralogiaEnt
    {
        #region Atributos
        [PrimaryKey]
        public Guid? iIdCanalMineralogia { get; set; }
        public Guid? iIdCanal { get; set; }
        public Guid? iIdMuestra { get; set; }
        public double fDesde { get; set; }
        public double fHasta { get; set; }
        /// <summary>
        /// The six key slots are independent nullable columns, so slots can be left empty in any
        /// pattern.
        /// </summary>
        public Guid? iIdMineral1 { get; set; }
        public Guid? iIdMineral2 { get; set; }
        public Guid? iIdMineral3 { get; set; }
        public Guid? iIdMineral4 { get; set; }
        public Guid? iIdMineral5 { get; set; }
        public Guid? iIdMineral6 { get; set; }
        /// <summary>
        /// Each percentage is nullable and separate from the key with the same number; nothing here
        /// stops a slot holding a percentage without a mineral key or the reverse.
        /// </summary>
        public double? fPorcentajeMineral1 { get; set; }
        public double? fPorcentajeMineral2 { get; set; }
        public double? fPorcentajeMineral3 { get; set; }
        public double? fPorcentajeMineral4 { get; set; }
        public double? fPorcentajeMineral5 { get; set; }
        public double? fPorcentajeMineral6 { get; set; }
        public Guid? iIdMineralEstilo1 { get; set; }
        public Guid? iIdMineralEstilo2 { get; set; }
        public Guid? iIdMineralEstilo3 { get; set; }
        public Guid? iIdMineralEstilo4 { get; set; }
        public Guid? iIdMineralEstilo5 { get; set; }
        public Guid? iIdMineralEstilo6 { get; set; }
        /// <summary>
        /// These three are long? keys, not Guid? like the mineral slots, so matching code must use
        /// integer values.
        /// </summary>
        public long? iIdJarosita { get; set; }
        public long? iIdHematita { get; set; }
        public long? iIdGoetita { get; set; }
        public double? fPorcentajeLimonita { get; set; }
        public double? fVenilla { get; set; }
        public string vObservacion { get; set; }
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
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
