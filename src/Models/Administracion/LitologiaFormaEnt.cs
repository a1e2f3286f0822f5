/*
 * Maps rows of the SQLite table "LitologiaForma" through sqlite-net, keyed by a Guid and linked by
 * iIdLitologiaSubtipo, with the same property set as LitologiaAmbienteEnt.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("LitologiaForma")]
    public class LitologiaFormaEnt
    {
        [PrimaryKey]
        public Guid? iIdLitologiaForma { get; set; }
        public Guid? iIdLitologiaSubtipo { get; set; }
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
        /// These four properties are plain columns to sqlite-net and are stored independently of
        /// iIdLitologiaSubtipo, so nothing here keeps them consistent with the row it points to.
        /// </summary>
        public string xMLSubTipo { get; set; }
        public Guid? iIdLitologia { get; set; }
        public string vLitAbrev { get; set; }
        public string vLitologiaTipo { get; set; }
        public long iIdSede { get; set; }
    }
}
