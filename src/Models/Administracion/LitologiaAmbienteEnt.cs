/*
 * Maps rows of the SQLite table "LitologiaAmbiente" through sqlite-net, keyed by a Guid and linked
 * by iIdLitologiaSubtipo, alongside color, iCodigoModelamiento and audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("LitologiaAmbiente")]
    public class LitologiaAmbienteEnt
    {
        [PrimaryKey]
        public Guid? iIdLitologiaAmbiente { get; set; }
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
        /// xMLSubTipo, iIdLitologia, vLitAbrev and vLitologiaTipo carry no [Ignore], so sqlite-net
        /// treats them as columns too; nothing here keeps them matching the row iIdLitologiaSubtipo
        /// points to.
        /// </summary>
        public string xMLSubTipo { get; set; }
        public Guid? iIdLitologia { get; set; }
        public string vLitAbrev { get; set; }
        public string vLitologiaTipo { get; set; }
        public long iIdSede { get; set; }
    }
}
