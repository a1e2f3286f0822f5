/*
 * Maps rows of the SQLite table "LitologiaComposicion" through sqlite-net, one column per
 * property, keyed by a Guid and linked to a Litologia row by iIdLitologia.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("LitologiaComposicion")]
    public class LitologiaComposicionEnt
    {
        [PrimaryKey]
        public Guid? iIdLitologiaComposicion { get; set; }
        public long iIdSede { get; set; }
        public Guid? iIdLitologia { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        /// <summary>
        /// Color channels and iCodigoModelamiento are nullable, so a row may leave any of them
        /// empty, and no range is enforced here.
        /// </summary>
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
    }
}
