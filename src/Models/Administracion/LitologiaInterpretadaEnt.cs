/*
 * Maps rows of the SQLite table "LitologiaInterpretada" through sqlite-net, one column per
 * property, keyed by a Guid, with no iIdLitologia or iIdLitologiaSubtipo link.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("LitologiaInterpretada")]
    public class LitologiaInterpretadaEnt
    {
        [PrimaryKey]
        public Guid? iIdLitologiaInterpretada { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public double? fColorR { get; set; }
        public double? fColorG { get; set; }
        public double? fColorB { get; set; }
        public Int32? iCodigoModelamiento { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// Nullable, so an unset instance holds null here, unlike LitologiaEnt whose iIdSede
        /// defaults to 0.
        /// </summary>
        public Int64? iIdSede { get; set; }
    }
}
