/*
 * Defines the HorizonteDescriptor table row for sqlite-net, with a Guid key, vAbreviatura, two
 * description fields, active and export flags, audit fields and iIdSede.
 */
using System;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    [Table("HorizonteDescriptor")]
    public class HorizonteDescriptorEnt
    {
        [PrimaryKey]
        public Guid? iIdHorizonteDescriptor { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        #region localizacion
        /// <summary>
        /// iIdSede is a non-nullable long, so a row saved without it stores 0.
        /// </summary>
        public long iIdSede { get; set; }
        #endregion


    }
}
