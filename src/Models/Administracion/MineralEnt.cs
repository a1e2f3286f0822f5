/*
 * Row type for the SQLite table Mineral, keyed by a nullable Guid, with a description, RGB colour,
 * audit fields and active and exported flags.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [Table("Mineral")]
    public class MineralEnt
    {
        [PrimaryKey]
        public Guid? iIdMineral { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        /// <summary>
        /// Each colour channel is nullable and unbounded by this type, so a row may lack a colour.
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
        public Nullable<System.DateTime> dFechaModificacion { get; set; }
        public long iIdSede { get; set; }
    }
}
