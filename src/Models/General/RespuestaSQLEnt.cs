/*
 * Carries an XML result string, an error message and a row count.
 */
using System;

namespace DrameVia.Models.General
{
    public class RespuestaSQLEnt
    {
        public string vResultadoXML { get; set; }
        public string vMNensajeError { get; set; }
        public Int32 iNroFilas { get; set; }
    }
}
