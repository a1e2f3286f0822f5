/*
 * Maps a mineralized-zone catalog entry to the ZonaMineralizada table, holding sede, abbreviation,
 * descriptions, a modelling code, an RGB color and the usual sync and audit columns.
 */
using SQLite;
using System;

namespace DrameVia.Models
{
    [Table("ZonaMineralizada")]
    public class ZonaMineralizadaEnt
    {
        [PrimaryKey]
        public Guid? iIdZonaMineralizada { get; set; }
        public long iIdSede { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        /// <summary>
        /// The modelling code is a nullable int, so a zone can exist without one.
        /// </summary>
        public int? iCodigoModelamiento { get; set; }
        /// <summary>
        /// The red, green and blue parts are separate nullable doubles; any one can be null on its
        /// own, and this class does not check their range.
        /// </summary>
        public double? fColorR { get; set; }
        public double? fColorG { get; set; }
        public double? fColorB { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        /// <summary>
        /// bActivo defaults to false, so a newly built entry is inactive until the caller sets it.
        /// </summary>
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        /// <summary>
        /// Creation date is non-nullable and falls back to DateTime.MinValue if unset, while
        /// modification date stays null until assigned.
        /// </summary>
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
