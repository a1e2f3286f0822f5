/*
 * Defines the Horizonte table row for sqlite-net, with a Guid key, vAbreviatura, two description
 * fields, active and export flags, audit fields and iIdSede.
 */
using System;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    [Table("Horizonte")]
    public class HorizonteEnt
    {
        /// <summary>
        /// No AutoIncrement attribute, so sqlite-net leaves the key as given and a caller must
        /// assign a Guid before insert.
        /// </summary>
        [PrimaryKey]
        public Guid? iIdHorizonte { get; set; }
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
