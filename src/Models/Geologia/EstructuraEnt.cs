/*
 * Defines the Estructura table row for sqlite-net, with a Guid key, an abbreviation, two
 * description fields, optional color channels, audit fields and a non-nullable iIdSede.
 */
using System;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    [Table("Estructura")]
    public class EstructuraEnt
    {
        [PrimaryKey]
        public Guid? iIdEstructura { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        /// <summary>
        /// Each channel is a nullable double with no range check, so a color may be partly or
        /// wholly unset.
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
        #region localizacion
        public long iIdSede { get; set; }
        #endregion


    }
}
