/*
 * Bundles one sondaje with its sede and every related detail list: collar, survey,
 * characteristics, logged intervals, the five logueo kinds, RQD, assay samples and photos, plus an
 * Error text. Photos and photo partitions appear twice, once as plain lists and once as Compare
 * lists, and a list of hastaTramo values travels with them.
 */
using System.Collections.Generic;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;

namespace DrameVia.Models
{
    public class EnviarSondajesEnt
    {
        public SedeEnt Sede { get; set; }
        public SondajeEnt Sondaje { get; set; }
        public List<SondajeCollarEnt> SondajesCollar { get; set; }
        public List<SondajeSurveyEnt> SondajesSurvey { get; set; }
        public List<SondajeCaracteristicaEnt> SondajesCaracteristica { get; set; }
        public List<SondajeTramoLogueadoEnt> SondajesTramoLogueado { get; set; }
        public List<LogueoLitologiaEnt> SondajesLogueoLitologia { get; set; }
        public List<LogueoAlteracionEnt> SondajesLogueoAlteracion { get; set; }
        public List<LogueoMineralogiaEnt> SondajesLogueoMineralogia { get; set; }
        public List<LogueoEstructuraEnt> SondajesLogueoEstructura { get; set; }
        public List<LogueoLitologiaBrechaEnt> SondajesLogueoBrecha { get; set; }
        public List<SondajeRqdEnt> SondajesRqd { get; set; }
        public List<MuestraEnt> SondajesAssay { get; set; }
        public List<SondajeFotoEnt> SondajeFoto { get; set; }
        /// <summary>
        /// Same element type as SondajeFoto, so two photo sets can be held at once.
        /// </summary>
        public List<SondajeFotoEnt> SondajeFotoCompare { get; set; }
        public List<SondajeFotoParticionEnt> SondajeFotoParticion { get; set; }
        public List<SondajeFotoParticionEnt> SondajeFotoParticionCompare { get; set; }
        public string Error { get; set; }
        public List<hastaTramo> lstHastaTramo { get; set; }
    }
    /// <summary>
    /// Wraps a single double so that hasta values can travel as a list of objects.
    /// </summary>
    public class hastaTramo
    {
        public double hasta { get; set; }
    }
}
