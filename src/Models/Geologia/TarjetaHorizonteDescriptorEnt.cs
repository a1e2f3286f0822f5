/*
 * Maps one card of the SQLite table TarjetaHorizonteDescriptor, tied to a sample by iIdMuestra. It
 * holds up to six descriptor ids in numbered columns, plus a note, a version and audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("TarjetaHorizonteDescriptor")]
    public class TarjetaHorizonteDescriptorEnt
    {
        [PrimaryKey]
        public Guid? iIdTarjetaHorizonteDescriptor { get; set; }
        public Guid? iIdMuestra { get; set; }
        /// <summary>
        /// The descriptors use six fixed columns rather than a child table, so a card holds at most
        /// six. Unused slots stay null, and nothing here prevents the same id from appearing in two
        /// slots.
        /// </summary>
        public Guid? iIdHorizonteDescriptor1 { get; set; }
        public Guid? iIdHorizonteDescriptor2 { get; set; }
        public Guid? iIdHorizonteDescriptor3 { get; set; }
        public Guid? iIdHorizonteDescriptor4 { get; set; }
        public Guid? iIdHorizonteDescriptor5 { get; set; }
        public Guid? iIdHorizonteDescriptor6 { get; set; }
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
