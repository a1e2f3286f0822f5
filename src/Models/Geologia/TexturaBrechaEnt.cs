/*
 * Maps one row of the SQLite table TexturaBrecha, a breccia texture entry with a site, a
 * component, descriptions, flags and audit fields. It also carries a component description for
 * display.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("TexturaBrecha")]
    public class TexturaBrechaEnt
    {
        /// <summary>
        /// This id carries no [PrimaryKey] attribute, so sqlite-net does not treat it as the table
        /// key.
        /// </summary>
        public Guid? iIdTexturaBrecha { get; set; }

        public long iIdSede { get; set; }

        public long iIdComponente { get; set; }

        public string vAbreviatura { get; set; }

        public string vDescripcion { get; set; }

        public string vDescripcionIdioma1 { get; set; }

        public bool bExportado { get; set; }

        public bool bActivo { get; set; }

        public string vUsuarioCreacion { get; set; }

        public DateTime dFechaCreacion { get; set; }

        public string vUsuarioModificacion { get; set; }

        public DateTime? dFechaModificacion { get; set; }

        // Datos Adicionales

        public string vComponenteDescripcion { get; set; }
    }
}
