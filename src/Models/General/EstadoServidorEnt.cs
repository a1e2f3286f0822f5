/*
 * Holds four strings and derives a display label from vEstado.
 */
using System;

namespace DrameVia.Models.General
{
    public class EstadoServidorEnt
    {
        public string vSede { get; set; }
        public string vServidor { get; set; }
        public string vBaseDatos { get; set; }
        public string vEstado { get; set; }

        /// <summary>
        /// Only the exact ordinal string "1" gives "Activo"; any other value gives "Inactivo", and
        /// a null vEstado throws.
        /// </summary>
        public string vDescripcionEstado
        {
            get
            {
                return (this.vEstado.Equals( "1" ) ? "Activo" : "Inactivo");
            }
        }
    }
}
