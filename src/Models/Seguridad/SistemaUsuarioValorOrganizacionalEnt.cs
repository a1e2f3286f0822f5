/*
 * Maps one row of SistemaUsuarioValorOrganizacional, tying a user to a value under a structure id;
 * the structure id is held as text here, not as a number or Guid.
 */
using SQLite;
using System;

namespace DrameVia.Models.Seguridad
{
    [Table("SistemaUsuarioValorOrganizacional")]
    public class SistemaUsuarioValorOrganizacionalEnt
    {
        public string vUsuario { get; set; }
        public string vIdEstructura { get; set; }
        public string vValor { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }

        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
