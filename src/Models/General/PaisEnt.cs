/*
 * Maps rows through sqlite-net with a 64-bit integer key instead of a Guid, storing paired minimum
 * and maximum bounds and audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    /// <summary>
    /// Row of the local Pais table.
    /// </summary>
    [TableAttribute("Pais")]
    public class PaisEnt
    {
        [PrimaryKey]
        public Int64? iIdPais { get; set; }
        public String vAbreviatura { get; set; }
        public String vDescripcion { get; set; }
        public String vHemisferio { get; set; }
        /// <summary>
        /// Each bound is stored as given in its Maximo/Minimo pair; nothing here checks that the
        /// minimum is below the maximum, and null leaves a bound unset.
        /// </summary>
        public double? fNorteHemisferioMaximo { get; set; }
        public double? fNorteHemisferioMinimo { get; set; }
        public double? fNorteMaximo { get; set; }
        public double? fNorteMinimo { get; set; }
        public Int32? iZonaUtmMaxima { get; set; }
        public Int32? iZonaUtmMinima { get; set; }
        public String vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public String vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public String vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
