/*
 * Carries a user record with a numeric id, credentials, contact data, sync flags, audit fields and
 * a display name; it has no SQLite table mapping.
 */
using System;

namespace DrameVia.Models
{
    public class UsuarioEnt
    {
        /// <summary>
        /// The id is a long here, whereas SistemaUsuarioEnt identifies users only by the vUsuario
        /// text.
        /// </summary>
        public long iIdUsuario { get; set; }
        public string vUsuario { get; set; }
        public string vClave { get; set; }
        public string vNombre { get; set; }
        public string vApellido { get; set; }
        public string vCorreo { get; set; }
        public string vTelefono { get; set; }
        public string vObservacion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }

        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }

        /// <summary>
        /// The full name is an ordinary settable property; nothing in this class builds it from
        /// vNombre and vApellido.
        /// </summary>
        public string vNombreCompleto { get; set; }
    }
}
