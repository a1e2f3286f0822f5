/*
 * Maps one row of SistemaUsuarioOpcionesAcciones, linking a user name to an option id and an
 * action string, plus the same sync and audit columns used by the other security tables.
 */
using SQLite;
using System;

namespace DrameVia.Models.Seguridad
{
    [Table("SistemaUsuarioOpcionesAcciones")] 
    public class SistemaUsuarioOpcionesAccionesEnt
    {
        /// <summary>
        /// Option id is a non-nullable long, so an unset value reads as 0 rather than null.
        /// </summary>
        public long iIdOpcion { get; set; }
        public string vUsuario { get; set; }
        public string vAccion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }

        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
       
    }
}
