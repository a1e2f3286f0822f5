/*
 * Maps one row of the SQLite table SubTipoMuestra. The row is a Guid-keyed subtype record that
 * refers to a TipoMuestra by a long id and holds a second Guid, iIdSubTipoMuestraControl, of the
 * same type as its key, along with descriptions, flags, audit fields and a site.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("SubTipoMuestra")]
    public class SubTipoMuestraEnt
    {
        [PrimaryKey]
        public Guid? iIdSubTipoMuestra { get; set; }
        public Guid? iIdSubTipoMuestraControl { get; set; }
        /// <summary>
        /// This is a long rather than a Guid, matching the long key type of TipoMuestraEnt.
        /// </summary>
        public long? iIdTipoMuestra { get; set; } 
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }

        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public long iIdSede { get; set; }
    }
}
