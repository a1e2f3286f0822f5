/*
 * Maps one row of the SQLite table TipoRelleno, holding the fill types that TarjetaEstructuraEnt
 * refers to by iIdTipoRelleno, along with descriptions, flags, audit fields and a site.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("TipoRelleno")]
    public class TipoRellenoEnt
    {
        /// <summary>
        /// This id has no [PrimaryKey] attribute, so sqlite-net does not use it as the table key.
        /// </summary>
        public Guid? iIdTipoRelleno { get; set; }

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
