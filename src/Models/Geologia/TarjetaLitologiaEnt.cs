/*
 * Maps one lithology card of the SQLite table TarjetaLitologia, tied to a sample by iIdMuestra. It
 * describes the rock with type, subtype, composition, form, setting, formation and grain-size ids.
 * It then holds up to six textures in numbered columns, each with a percentage.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("TarjetaLitologia")]
    public class TarjetaLitologiaEnt
    {
        [PrimaryKey]
        public Guid? iIdTarjetaLitologia { get; set; }

        public Guid? iIdMuestra { get; set; }

        public Guid? iIdLitologia { get; set; }

        public Guid? iIdLitologiaSubtipo { get; set; }

        public Guid? iIdLitologiaComposicion { get; set; }

        public Guid? iIdLitologiaForma { get; set; }

        public Guid? iIdLitologiaAmbiente { get; set; }

        public Guid? iIdFormacion { get; set; }

        public Guid? iIdTamanoGrano { get; set; }

        /// <summary>
        /// Texture slot N pairs with fTexturaPorcentajeN below, so slot 3 is iIdLitologiaTextura3
        /// with fTexturaPorcentaje3. At most six textures fit.
        /// </summary>
        public Guid? iIdLitologiaTextura1 { get; set; }

        public Guid? iIdLitologiaTextura2 { get; set; }

        public Guid? iIdLitologiaTextura3 { get; set; }

        public Guid? iIdLitologiaTextura4 { get; set; }

        public Guid? iIdLitologiaTextura5 { get; set; }

        public Guid? iIdLitologiaTextura6 { get; set; }

        /// <summary>
        /// Percentages are stored as given. Nothing here makes them total 100 or requires a texture
        /// id beside a filled percentage, so 60 in slot 1 and 50 in slot 2 would both be kept.
        /// </summary>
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

        public DateTime dFechaCreacion { get; set; }

        public string vUsuarioModificacion { get; set; }

        public DateTime? dFechaModificacion { get; set; }
    }
}
