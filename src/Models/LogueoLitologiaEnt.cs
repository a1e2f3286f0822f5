/*
 * Holds one lithology interval row, from fDesde to fHasta, keyed by its own Guid and tied to its
 * sondaje by iIdSondaje, stored through sqlite-net in the LogueoLitologia table. Every public
 * property maps to a column, the display names and colour at the end included, because none is
 * marked Ignore. It implements ILogueoTramoEnt alongside LogueoMineralogiaEnt, so code written
 * against that interface can handle both interval kinds.
 */
using System;
using SQLite;
namespace DrameVia.Models
{
    [Table("LogueoLitologia")]
    public class LogueoLitologiaEnt : ILogueoTramoEnt
    {
        [PrimaryKey]
        public Guid iIdLogueoLitologia { get; set; }
        public Guid iIdSondaje { get; set; }
        public double fHasta { get; set; }
        public double fDesde { get; set; }
        /// <summary>
        /// iIdLitologia is the only non-nullable lookup reference here; the subtype, composition,
        /// form and other codes below are optional and stay null when not chosen.
        /// </summary>
        public Guid iIdLitologia { get; set; }
        public Guid? iIdLitologiaSubtipo { get; set; }
        public Guid? iIdLitologiaComposicion { get; set; }
        public Guid? iIdLitologiaForma { get; set; }
        public Guid? iIdLitologiaAmbiente { get; set; }
        public Guid? iIdFormacion { get; set; }
        public Guid? iIdTamanoGrano { get; set; }
        public Guid? iIdZonificacion { get; set; }
        public Guid? iIdLitologiaInterpretada { get; set; }
        public Guid? iIdTipoRelleno { get; set; }
        /// <summary>
        /// There are six texture slots, and each one has the nullable percentage with the same
        /// number below; the class does not check that the percentages add up or that a percentage
        /// has a texture.
        /// </summary>
        public Guid? iIdLitologiaTextura1 { get; set; }
        public Guid? iIdLitologiaTextura2 { get; set; }
        public Guid? iIdLitologiaTextura3 { get; set; }
        public Guid? iIdLitologiaTextura4 { get; set; }
        public Guid? iIdLitologiaTextura5 { get; set; }
        public Guid? iIdLitologiaTextura6 { get; set; }
        public double? fTexturaPorcentaje1 { get; set; }
        public double? fTexturaPorcentaje2 { get; set; }
        public double? fTexturaPorcentaje3 { get; set; }
        public double? fTexturaPorcentaje4 { get; set; }
        public double? fTexturaPorcentaje5 { get; set; }
        public double? fTexturaPorcentaje6 { get; set; }
        public string vObservacion { get; set; }
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime? dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public double? fPh { get; set; }
        public double? fDensidad { get; set; }
        public double? fPorcentajeFragmentoRoca { get; set; }
        public double? fItrio { get; set; }
        public double? fTorio { get; set; }
        public double? fCerio { get; set; }
        public string litologiaName { get; set; }
        public string subTipoName { get; set; }
        public string composicionName { get; set; }
        public string colorHexa { get; set; }
        public bool hasColorHexa { get; set; }


    }
}
