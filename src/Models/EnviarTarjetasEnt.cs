/*
 * Bundle for one tarjeta, whose header is a MuestraEnt. It holds the sede, one record each for
 * alteracion, estructura, litologia, mineralogia and descriptor, and an Error text.
 */
using System.Collections.Generic;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;

namespace DrameVia.Models
{
    public class EnviarTarjetasEnt
    {
        public SedeEnt Sede { get; set; }
        public MuestraEnt Tarjeta { get; set; }
        public TarjetaAlteracionEnt TarjetaAlteracion { get; set; }
        public TarjetaEstructuraEnt TarjetaEstructura { get; set; }
        public TarjetaLitologiaEnt TarjetaLitologia { get; set; }
        /// <summary>
        /// Only the brecha detail is a list: a tarjeta may carry several brecha records but just
        /// one of each other kind.
        /// </summary>
        public List<TarjetaLitologiaBrechaEnt> TarjetaLitologiaBrecha { get; set; }
        public TarjetaMineralogiaEnt TarjetaMineralogia { get; set; }
        public TarjetaHorizonteDescriptorEnt TarjetaDescriptor { get; set; }
        public string Error { get; set; }
    }
}
