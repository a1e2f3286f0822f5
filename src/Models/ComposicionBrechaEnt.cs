/*
 * Row type for the ComposicionBrecha SQLite table: one brecha composition for a sede and
 * componente, with an abbreviation, two descriptions, status flags and audit fields.
 * LogueoLitologiaBrechaEnt rows refer to it through iIdComposicionBrecha and hold an iIdComponente
 * of the same Int64 type.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("ComposicionBrecha")]
    public class ComposicionBrechaEnt
    {
        #region Atributes
        public Guid? iIdComposicionBrecha { get; set; }
        public Int64 iIdSede { get; set; }
        public Int64 iIdComponente { get; set; }
        public String vAbreviatura { get; set; }
        public String vDescripcion { get; set; }
        public String vDescripcionIdioma1 { get; set; }
        public Boolean bExportado { get; set; }
        public Boolean bActivo { get; set; }
        public String vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public String vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public String vComposicionDescripcion { get; set; }
        #endregion
        #region Constructor

        #endregion
    }
}
