/*
 * Maps rows of the SQLite table "Labor" through sqlite-net, keyed by a Guid and linked to a Nivel
 * row by iIdNivel and to iIdTipoLabor.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    [TableAttribute("Labor")]
    public class LaborEnt
    {
        [PrimaryKey]
        public Guid? iIdLabor { get; set; }
        public Guid? iIdNivel { get; set; }
        public Guid? iIdTipoLabor { get; set; }
        /// <summary>
        /// iCodigoLabor and fElevacion are nullable, so both stay null until set, and no range is
        /// checked here.
        /// </summary>
        public long? iCodigoLabor { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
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
