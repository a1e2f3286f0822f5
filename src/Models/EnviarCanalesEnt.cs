/*
 * Bundle for one canal: the sede, the canal header and every list of canal detail records (survey,
 * litologia, assay samples, alteracion, mineralogia, estructura and brecha), plus an Error text.
 */
using System.Collections.Generic;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;

namespace DrameVia.Models
{
    public class EnviarCanalesEnt
    {
        public SedeEnt Sede { get; set; }
        public CanalEnt Canal { get; set; }
        public List<CanalSurveyEnt> CanalesSurvey { get; set; }
        public List<CanalLitologiaEnt> CanalesLitologia { get; set; }
        public List<MuestraEnt> CanalesAssay { get; set; }
        public List<CanalAlteracionEnt> CanalesAlteracion { get; set; }
        public List<CanalMineralogiaEnt> CanalesMineralogia { get; set; }
        public List<CanalEstructuraEnt> CanalesEstructura { get; set; }
        public List<CanalLitologiaBrechaEnt> CanalesLitologiaBrecha { get; set; }
        /// <summary>
        /// Plain text field that nothing in this model fills.
        /// </summary>
        public string Error { get; set; }
    }
}
