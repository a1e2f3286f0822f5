/*
 * Row type for the SQLite table TamanoGrano: a nullable Guid key, descriptions, audit fields, a
 * sede id and flags, with no colour columns.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [Table("TamanoGrano")]
    public class TamanoGranoEnt
    {
        [PrimaryKey]
        public Guid? iIdTamanoGrano { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        /// <summary>
        /// dFechaCreacion is non-nullable, so an unset date maps as DateTime.MinValue.
        /// </summary>
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public Nullable<System.DateTime> dFechaModificacion { get; set; }
        public long iIdSede { get; set; }
    }
}
