/*
 * Maps one mineralogy card of the SQLite table TarjetaMineralogia, tied to a sample by iIdMuestra.
 * Up to six minerals are held in numbered columns, each with an id, a percentage and a style id.
 * These are followed by long ids for three named minerals and two further nullable measurements.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("TarjetaMineralogia")]
    public class TarjetaMineralogiaEnt
    {
        [PrimaryKey]
        public Guid? iIdTarjetaMineralogia { get; set; }
        public Guid? iIdMuestra { get; set; }
        /// <summary>
        /// Slot N spreads over iIdMineralN, fPorcentajeMineralN and iIdMineralEstiloN. Unused slots
        /// stay null, and there is no column for a seventh mineral.
        /// </summary>
        public Guid? iIdMineral1 { get; set; }
        public Guid? iIdMineral2 { get; set; }
        public Guid? iIdMineral3 { get; set; }
        public Guid? iIdMineral4 { get; set; }
        public Guid? iIdMineral5 { get; set; }
        public Guid? iIdMineral6 { get; set; }
        /// <summary>
        /// Percentages are stored as given, and nothing here limits one to the range 0 to 100 or
        /// makes the six add up to 100.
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
        /// These three are long ids, unlike the Guid ids used by the slots above.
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
    }
}
