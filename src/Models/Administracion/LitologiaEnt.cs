/*
 * Maps rows of the SQLite table "Litologia" through sqlite-net, keyed by a Guid whose name
 * iIdLitologia also appears as the link property on the composicion, subtipo and related entities.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("Litologia")]
    public class LitologiaEnt
    {
        [PrimaryKey]
        public Guid? iIdLitologia { get; set; }
        public long iIdSede { get; set; }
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
        /// Without [Ignore], sqlite-net maps iCount as an ordinary column; as a non-nullable long
        /// it reads 0 until set.
        /// </summary>
        public long iCount { get; set; }
    }
}
