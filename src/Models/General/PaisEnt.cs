using SQLite;
using System;

namespace DrameVia.Models.General
{
    /// <summary>
    /// Row of the local Pais table. All members are private, so SQLite-net and outside code get no
    /// public column to bind, read or set.
    /// </summary>
    [TableAttribute("Pais")]
    public class PaisEnt
    {
        /// <summary>
        /// The key is a nullable Int64 rather than a Guid, unlike most tables here.
        /// </summary>
        [PrimaryKey]
        private Int64? iIdPais { get; set; }
        private String vAbreviatura { get; set; }
        private String vDescripcion { get; set; }
        private String vHemisferio { get; set; }
        private double? fNorteHemisferioMaximo { get; set; }
        private double? fNorteHemisferioMinimo { get; set; }
        private double? fNorteMaximo { get; set; }
        private double? fNorteMinimo { get; set; }
        private Int32? iZonaUtmMaxima { get; set; }
        private Int32? iZonaUtmMinima { get; set; }
        private String vDescripcionIdioma1 { get; set; }
        private bool bExportado { get; set; }
        private bool bActivo { get; set; }
        private String vUsuarioCreacion { get; set; }
        private DateTime dFechaCreacion { get; set; }
        private String vUsuarioModificacion { get; set; }
        private DateTime? dFechaModificacion { get; set; }
    }
}
