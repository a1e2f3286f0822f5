/*
 * Containers with no behaviour and no Table attribute that gather whole sets of records into one
 * object. DataServer holds one sede with its sondaje, canal and tarjeta data, and keeps each kind
 * of detail in a list of its own. DataServerSeguridad holds user, option-action and
 * organizational-value records, together with sedes and proyectos, and holds none of the geology
 * lists.
 */
using System.Collections.Generic;
using DrameVia.Models.General;
using DrameVia.Models.Geologia;
using DrameVia.Models.Seguridad;

namespace DrameVia.Models
{
    public class DataServer
    {
        /// <summary>
        /// This is the only single-object member; every other member of DataServer is a list.
        /// </summary>
        public SedeEnt Sede { get; set; }
        public List<SondajeEnt> Sondaje { get; set; }
        public List<SondajeCollarEnt> SondajesCollar { get; set; }
        public List<SondajeSurveyEnt> SondajesSurvey { get; set; }
        public List<SondajeCaracteristicaEnt> SondajesCaracteristica { get; set; }
        public List<SondajeTramoLogueadoEnt> SondajesTramoLogueado { get; set; }
        public List<SondajeRqdEnt> SondajesRqd { get; set; }
        public List<LogueoLitologiaEnt> SondajesLogueoLitologia { get; set; }
        public List<LogueoAlteracionEnt> SondajesLogueoAlteracion { get; set; }
        public List<LogueoMineralogiaEnt> SondajesLogueoMineralogia { get; set; }
        public List<LogueoEstructuraEnt> SondajesLogueoEstructura { get; set; }
        public List<LogueoLitologiaBrechaEnt> SondajesLogueoBrecha { get; set; }
        public List<SondajeFotoEnt> SondajeFoto { get; set; }
        public List<SondajeFotoParticionEnt> SondajeFotoParticion { get; set; }
        /// <summary>
        /// Assay samples are split into three lists of the same MuestraEnt type, one for each
        /// source (SondajesAssay, CanalesAssay, TarjetasAssay). A reader must choose the list by
        /// source, because the type does not tell them apart.
        /// </summary>
        public List<MuestraEnt> SondajesAssay { get; set; }
        /// <summary>
        /// Control samples, despachos and despacho tramos also appear twice: once under the sondaje
        /// group and once under the canal group below.
        /// </summary>
        public List<MuestraControlEnt> SondajeMuestrasControl { get; set; }
        public List<DespachoEnt> SondajeDespacho { get; set; }
        public List<DespachoTramoEnt> SondajeDespachoTramos { get; set; }
        public List<CanalEnt> Canal { get; set; }
        public List<CanalSurveyEnt> CanalesSurvey { get; set; }
        public List<CanalLitologiaEnt> CanalesLitologia { get; set; }
        public List<CanalAlteracionEnt> CanalesAlteracion { get; set; }
        public List<CanalMineralogiaEnt> CanalesMineralogia { get; set; }
        public List<CanalEstructuraEnt> CanalesEstructura { get; set; }
        public List<CanalLitologiaBrechaEnt> CanalesLitologiaBrecha { get; set; }
        public List<MuestraEnt> CanalesAssay { get; set; }
        public List<MuestraControlEnt> CanalesMuestrasControl { get; set; }
        public List<DespachoEnt> CanalesDespacho { get; set; }
        public List<DespachoTramoEnt> CanalesDespachoTramos { get; set; }
        /// <summary>
        /// Tarjeta records have no header list here. Their samples go in TarjetasAssay and their
        /// details in the five Tarjeta lists that follow.
        /// </summary>
        public List<MuestraEnt> TarjetasAssay { get; set; }
        public List<TarjetaAlteracionEnt> TarjetaAlteracion { get; set; }
        public List<TarjetaEstructuraEnt> TarjetaEstructura { get; set; }
        public List<TarjetaLitologiaBrechaEnt> TarjetaLitologiaBrecha { get; set; }
        public List<TarjetaLitologiaEnt> TarjetaLitologia { get; set; }
        public List<TarjetaMineralogiaEnt> TarjetaMineralogia { get; set; }

    }

    /// <summary>
    /// Kept separate from DataServer, and carries only user and organization data.
    /// </summary>
    public class DataServerSeguridad
    {
        public List<SistemaUsuarioEnt> Usuario { get; set; }
        public List<SistemaUsuarioOpcionesAccionesEnt> OpcionesAcciones { get; set; }
        public List<SistemaUsuarioValorOrganizacionalEnt> ValorOrganizacional { get; set; }
        public List<SedeEnt> Sedes { get; set; }
        public List<ProyectoEnt> Proyectos { get; set; }

    }
}
