/*
 * Maps rows of the SQLite table "Nivel" through sqlite-net, keyed by a Guid that LaborEnt rows
 * reference through iIdNivel, and linked by iIdProspecto.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    [TableAttribute("Nivel")]
    public class NivelEnt
    {
        [PrimaryKey]
        public Guid? iIdNivel { get; set; }
        public Guid? iIdProspecto { get; set; }
        public long? iCodigoNivel { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        /// <summary>
        /// Nullable, so fElevacion stays null rather than 0 when unset.
        /// </summary>
        public double? fElevacion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
