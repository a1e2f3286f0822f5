/*
 * Maps one row of the SQLite table TipoMuestra, a sample type keyed by a long id rather than a
 * Guid. The row holds an entry-type id, descriptions, flags, audit fields and a certified flag.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("TipoMuestra")]
    public class TipoMuestraEnt
    {
        /// <summary>
        /// This is a nullable long key, and MuestraEnt and SubTipoMuestraEnt also refer to it with
        /// long ids.
        /// </summary>
        [PrimaryKey]
        public long? iIdTipoMuestra { get; set; }

        
        public long? iIdTipoMuestraIngreso { get; set; }

        public string vAbreviatura { get; set; }

        public string vDescripcion { get; set; }

        public string vDescripcionIdioma1 { get; set; }

        public bool bExportado { get; set; }

        public bool bActivo { get; set; }

        public string vUsuarioCreacion { get; set; }

        public DateTime dFechaCreacion { get; set; }

        public string vUsuarioModificacion { get; set; }

        public DateTime? dFechaModificacion { get; set; }

        public bool bEsCertificado { get; set; }
    }
}
