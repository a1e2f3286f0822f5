/*
 * Maps one structure card of the SQLite table TarjetaEstructura, tied to a sample by iIdMuestra.
 * It holds structure and fill-type ids, an orientation given as dip direction and dip, a note and
 * audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("TarjetaEstructura")]
    public class TarjetaEstructuraEnt
    {
        [PrimaryKey]
        public Guid? iIdTarjetaEstructura { get; set; }
        public Guid? iIdMuestra { get; set; }
        public Guid? iIdEstructura { get; set; }
        public Guid? iIdTipoRelleno { get; set; }
        /// <summary>
        /// Both angles are nullable doubles that are stored as given, with no range check.
        /// </summary>
        public double? fDipDirection { get; set; }
        public double? fDip { get; set; }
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
