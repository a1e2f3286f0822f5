/*
 * Unmapped record summarizing one process run: its start and end times, a status given both as a
 * flag and as text, and text for all, correct and incorrect data.
 */
using System;

namespace DrameVia.Models
{
    public class ResumenProcesoEnt
    {
        public DateTime dHoraInicio { get; set; }
        public DateTime dHoraFin { get; set; }
        public string vDescripcion { get; set; }
        public Boolean bEstado { get; set; }
        public string vEstado { get; set; }
        public string vDatos { get; set; }
        public string vDatosCorrectos { get; set; }
        public string vDatosIncorrectos { get; set; }
    }
}
