/*
 * Carries the data of one user session event: user, session type, machine, IP address, app version
 * and timestamp. It has no SQLite attributes, unlike the table entities around it.
 */
using System;

namespace DrameVia.Models.Seguridad
{
    public class SistemaUsuarioSesionEnt
    {
        public long iIdTipoSesion { get; set; }
        public long iIdSede { get; set; }
        public string vUsuario { get; set; }
        public string vTipoSesion { get; set; }
        public string vPc { get; set; }
        public string vIp { get; set; }
        /// <summary>
        /// Both ids here are non-nullable longs and read as 0 until assigned.
        /// </summary>
        public string vVersionAPP { get; set; }       
        public DateTime dFecha { get; set; }
    }
}
