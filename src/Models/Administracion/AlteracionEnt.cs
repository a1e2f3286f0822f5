/*
 * Maps rows of the SQLite table "Alteracion" through sqlite-net, one column per property, with a
 * Guid key, three color channels, activity and export flags and audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("Alteracion")]
    public class AlteracionEnt
    {
        /// <summary>
        /// No [AutoIncrement] is present, so inserts do not generate this Guid and the caller
        /// assigns it.
        /// </summary>
        [PrimaryKey]
        public Guid? iIdAlteracion { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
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
