using System;

namespace DrameVia.Models
{
    /// <summary>
    /// The fields every logged interval of a drill hole has (lithology, alteration, mineralogy,
    /// structure), so one list view model can load, colour and copy the intervals of any topic.
    /// </summary>
    public interface ILogueoTramoEnt
    {
        Guid iIdSondaje { get; set; }
        double fDesde { get; set; }
        double fVersion { get; set; }
        bool bExportado { get; set; }
        bool bActivo { get; set; }
        string vUsuarioCreacion { get; set; }
        DateTime? dFechaCreacion { get; set; }
        string vUsuarioModificacion { get; set; }
        DateTime? dFechaModificacion { get; set; }
        string colorHexa { get; set; }
        bool hasColorHexa { get; set; }
    }
}
