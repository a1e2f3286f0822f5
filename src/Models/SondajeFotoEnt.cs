/*
 * Maps one photo covering a depth interval of a sondaje to the SondajeFoto table, holding both a
 * path string and the image bytes.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("SondajeFoto")]
    public class SondajeFotoEnt
    {
        [PrimaryKey]
        public Guid iIdSondajeFoto { get; set; }
        public Guid iIdSondaje { get; set; }
        public Double fDesde { get; set; }
        public Double fHasta { get; set; }
        public string vRutaFoto { get; set; }
        public string vObservacion { get; set; }
        public Double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime? dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// sqlite-net stores byte arrays as blobs, so the image data is kept in the row itself.
        /// </summary>
        public byte[] vbFoto { get; set; }
    }
}
