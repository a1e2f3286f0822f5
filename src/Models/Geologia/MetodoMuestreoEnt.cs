/*
 * Defines the MetodoMuestreo table row for sqlite-net, with a Guid key, a tipo de muestreo
 * reference, vAbreviatura, two description fields, flags, audit fields and iIdSede.
 */
using System;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    [Table("MetodoMuestreo")]
    public class MetodoMuestreoEnt
    {
        [PrimaryKey]
        public Guid? iIdMetodoMuestreo { get; set; }
        /// <summary>
        /// The only reference to another row in this class; it is nullable, so a row can be saved
        /// without it.
        /// </summary>
        public Guid? iIdTipoMuestreo { get; set; }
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
        public long iIdSede { get; set; }
        #endregion
    }
}
