/*
 * Defines the MetodoCalculo table row for sqlite-net, with a Guid key, vAbreviatura, two
 * description fields, active and export flags, audit fields and iIdSede.
 */
using System;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    [Table("MetodoCalculo")]
    public class MetodoCalculoEnt
    {
        [PrimaryKey]
        public Guid? iIdMetodoCalculo { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        /// <summary>
        /// dFechaCreacion is non-nullable, so an unset value stores DateTime.MinValue, while
        /// dFechaModificacion may stay null.
        /// </summary>
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        #region localizacion
        public long iIdSede { get; set; }
        #endregion


    }
}
