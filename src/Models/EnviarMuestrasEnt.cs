/*
 * Bundle for one despacho: its sede, the DespachoEnt header, its DespachoTramoEnt ranges and the
 * samples, plus an Error text.
 */
using System.Collections.Generic;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;

namespace DrameVia.Models
{
    public class EnviarMuestrasEnt
    {
        public SedeEnt Sede { get; set; }
        public DespachoEnt Despacho { get; set; }
        public List<DespachoTramoEnt> DespachoTramos { get; set; }
        public List<MuestraEnt> Muestras { get; set; }
        /// <summary>
        /// Control samples come in two lists of the same type, split into Estandar and Duplicadas.
        /// </summary>
        public List<MuestraControlEnt> MuestrasControlEstandar { get; set; }
        public List<MuestraControlEnt> MuestrasControlDuplicadas { get; set; }
        public string Error { get; set; }
    }
}
