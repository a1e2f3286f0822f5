/*
 * Row type for the Formacion table: an abbreviated, described formacion entry scoped to a sede by
 * iIdSede, with status flags and audit fields.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("Formacion")]
    public class FormacionEnt
    {
        #region Atributes
        /// <summary>
        /// The key is a nullable Guid, so a new object has no id until code assigns one.
        /// </summary>
        [PrimaryKey]
        public Guid? iIdFormacion { get; set; }
        public String vAbreviatura { get; set; }
        public String vDescripcion { get; set; }
        public String vDescripcionIdioma1 { get; set; }
        public Boolean bExportado { get; set; }
        public Boolean bActivo { get; set; }
        public String vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public String vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public Int64 iIdSede { get; set; }
        #endregion

        #region Constructor

        #endregion
    }
}
