/*
 * Describes one configurable field of a report: its code, name, alias, position, whether it is
 * selected, whether it is a constant, up to three text values, a second description, and sync and
 * audit data.
 */
using System;

namespace DrameVia.Models.Utilitario
{
    public class ReporteCampoEnt
    {
        public long iIdReporteCampo { get; set; }
        public string vCodigoCampo { get; set; }
        public string vNombreCampo { get; set; }
        /// <summary>
        /// The position is a plain int that callers use to sort fields; uniqueness is not checked
        /// here.
        /// </summary>
        public int iOrden { get; set; }
        public bool bSeleccionado { get; set; }
        /// <summary>
        /// The constant flag sits next to three free text values; this class does not tie those
        /// values to the flag.
        /// </summary>
        public bool bEsConstante { get; set; }
        public string vValor1 { get; set; }
        public string vValor2 { get; set; }
        public string vValor3 { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// An alias code kept apart from vCodigoCampo, so the displayed or exported name can differ
        /// from the field code.
        /// </summary>
        public string vCodigoAlias { get; set; }
    }
}
