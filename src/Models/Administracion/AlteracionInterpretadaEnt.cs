/*
 * Maps rows of the SQLite table "AlteracionInterpretada" through sqlite-net, one column per
 * property, keyed by a Guid the caller must assign since no [AutoIncrement] is present.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("AlteracionInterpretada")]
    public class AlteracionInterpretadaEnt
    {
        [PrimaryKey]
        public Guid? iIdAlteracionInterpretada { get; set; }
        public long? iIdSede { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public double? fColorR { get; set; }
        public double? fColorG { get; set; }
        public double? fColorB { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so an instance that is never set holds DateTime.MinValue, while
        /// dFechaModificacion stays null.
        /// </summary>
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
