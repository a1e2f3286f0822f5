/*
 * Maps one piece of a sondaje photo, numbered by iTestigo, to the SondajeFotoParticion table. Each
 * piece references both its parent photo and its sondaje, and carries its own image bytes and
 * depth interval.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("SondajeFotoParticion")]
    public class SondajeFotoParticionEnt
    {
        [PrimaryKey]
        public Guid iIdSondajeFotoParticion { get; set; }
        public Guid iIdSondajeFoto { get; set; }
        public Guid iIdSondaje { get; set; }
        public Int64 iTestigo { get; set; }
        public byte[] vbFotoTestigo { get; set; }
        /// <summary>
        /// Coordinates are kept as a single string, and this class gives them no format or parsing.
        /// </summary>
        public string vCoordenadas { get; set; }
        public Double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime? dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public Double fDesde { get; set; }
        public Double fHasta { get; set; }
    }
}
