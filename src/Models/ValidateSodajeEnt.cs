/*
 * Holds one result line of a validation run: the hole, channel, sample or dispatch checked, its
 * description and project, creation data, an error message, a pass/fail flag, an int color code
 * and a free Datos string.
 */
using System;

namespace DrameVia.Models
{
    public class ValidateSodajeEnt
    {

        public string vSondaje { get; set; }
        public string vDescripcion { get; set; }
        public string Mina_Proyecto { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vError { get; set; }
        public bool bEstado { get; set; }
        /// <summary>
        /// The color is kept as a plain int and is not checked against any set of values in this
        /// class.
        /// </summary>
        public int Color { get; set; }

        public string vCanal { get; set; }
        public string vMuestra { get; set; }
        public string vDespacho { get; set; }

        public string Datos { get; set; }
    }
}
