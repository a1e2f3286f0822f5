/*
 * Holds one mineralogy interval row, keyed by a Guid and tied to its sondaje by iIdSondaje, stored
 * through sqlite-net in the LogueoMineralogia table. Like LogueoLitologiaEnt, it implements
 * ILogueoTramoEnt and carries fDesde, fHasta, iIdSondaje and the same audit fields. Every public
 * property maps to a column, the display names and colour at the end included, because none is
 * marked Ignore.
 */
using System;
using SQLite;
namespace DrameVia.Models
{
    [Table("LogueoMineralogia")]
    public class LogueoMineralogiaEnt : ILogueoTramoEnt
    {
        [PrimaryKey]
        public Guid iIdLogueoMineralogia { get; set; }
        public Guid iIdSondaje { get; set; }
        public double fDesde { get; set; }
        public double fHasta { get; set; }
        /// <summary>
        /// Mineral slots 1 to 6 are declared here and slots 7 to 10 further down. Each slot number
        /// has a mineral id, a nullable percentage and a style id, and all of them are optional.
        /// </summary>
        public Guid? iIdMineral1 { get; set; }
        public Guid? iIdMineral2 { get; set; }
        public Guid? iIdMineral3 { get; set; }
        public Guid? iIdMineral4 { get; set; }
        public Guid? iIdMineral5 { get; set; }
        public Guid? iIdMineral6 { get; set; }
        public double? fPorcentajeMineral1 { get; set; }
        public double? fPorcentajeMineral2 { get; set; }
        public double? fPorcentajeMineral3 { get; set; }
        public double? fPorcentajeMineral4 { get; set; }
        public double? fPorcentajeMineral5 { get; set; }
        public double? fPorcentajeMineral6 { get; set; }
        public Guid? iIdZonaMineralizada { get; set; }
        public Guid? iIdMineralEstilo1 { get; set; }
        public Guid? iIdMineralEstilo2 { get; set; }
        public Guid? iIdMineralEstilo3 { get; set; }
        public Guid? iIdMineralEstilo4 { get; set; }
        public Guid? iIdMineralEstilo5 { get; set; }
        public Guid? iIdMineralEstilo6 { get; set; }
        /// <summary>
        /// Unlike the Guid lookups around them, these three references are nullable long values.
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
        public DateTime? dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// Slots 7 to 10 continue the numbering of slots 1 to 6 above, with the mineral, percentage
        /// and style fields grouped by kind.
        /// </summary>
        public Guid? iIdMineral7 { get; set; }
        public Guid? iIdMineral8 { get; set; }
        public Guid? iIdMineral9 { get; set; }
        public Guid? iIdMineral10 { get; set; }
        public double? fPorcentajeMineral7 { get; set; }
        public double? fPorcentajeMineral8 { get; set; }
        public double? fPorcentajeMineral9 { get; set; }
        public double? fPorcentajeMineral10 { get; set; }
        public Guid? iIdMineralEstilo7 { get; set; }
        public Guid? iIdMineralEstilo8 { get; set; }
        public Guid? iIdMineralEstilo9 { get; set; }
        public Guid? iIdMineralEstilo10 { get; set; }
        public string nameMineral1 { get; set; }
        /// <summary>
        /// Nothing here ties hasColorHexa to colorHexa, so code that sets or clears the colour must
        /// set the flag as well.
        /// </summary>
        public string colorHexa { get; set; }
        public bool hasColorHexa { get; set; }
        public string nameZonaMinAbreviatura { get; set; }
        public string nameZonaMinDescripcion { get; set; }
    }
}
