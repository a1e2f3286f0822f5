/*
 * Pairs one control sample with its sede, plus an Error text.
 */
using DrameVia.Models.General;
using DrameVia.Models.Geologia;

namespace DrameVia.Models
{
    public class EnviarMuestraControlEnt
    {
        public SedeEnt Sede { get; set; }
        public MuestraControlEnt MuestraControl { get; set; }
        public string Error { get; set; }
    }
}
