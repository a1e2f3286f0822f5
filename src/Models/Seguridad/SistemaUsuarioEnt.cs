/*
 * Holds one application user account, mapped by sqlite-net to the SistemaUsuario table, with
 * identity, contact, role, sync and audit columns; each property becomes a column of the same
 * name.
 */
using SQLite;
using System;

namespace DrameVia.Models.Seguridad
{
    /// <summary>
    /// The table name is set explicitly, so renaming the class does not change which SQLite table
    /// is read or written.
    /// </summary>
    [Table("SistemaUsuario")]
    public class SistemaUsuarioEnt
    {
        public string vUsuario { get; set; }
        public string vClave { get; set; }
        public string vNombre { get; set; }
        public string vApellido { get; set; }
        public string vRol { get; set; }
        public string vCorreo { get; set; }
        public string vTelefono { get; set; }
        public string vObservacion { get; set; }
        /// <summary>
        /// bExportado and bActivo default to false on a new instance, so a row inserted without
        /// setting them is both unexported and inactive.
        /// </summary>
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }

        /// <summary>
        /// The creation date is a non-nullable DateTime and defaults to DateTime.MinValue if never
        /// assigned, while the modification date stays null until set.
        /// </summary>
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
