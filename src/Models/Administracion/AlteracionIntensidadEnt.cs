/*
 * Maps rows of the SQLite table "AlteracionIntensidad" through sqlite-net, one column per
 * property, keyed by a Guid, with color and audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("AlteracionIntensidad")]
    public class AlteracionIntensidadEnt
    {
        [PrimaryKey]
        public Guid? iIdAlteracionIntensidad { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        /// <summary>
        /// The three color channels are nullable doubles, and nothing here limits their range or
        /// requires all three to be set together.
        /// </summary>
        public double? fColorR { get; set; }
        public double? fColorG { get; set; }
        public double? fColorB { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public long iIdSede { get; set; }
    }
}
