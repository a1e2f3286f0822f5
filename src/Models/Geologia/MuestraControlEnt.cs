/*
 * Defines the MuestraControl table row for sqlite-net. It holds a Guid key, sede, proyecto,
 * muestra, tipo, subtipo and despacho references, a vMuestraControl name, and audit fields. It
 * also holds a bInterlab flag and the numeric fields dPorcAvance, fMaxHasta and iCantidad.
 * TipoMuestra, TipoQAQC, Muestra, Send and SendMessage follow the region and are stored as columns
 * as well.
 */
using System;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    #region Libreria

    [Table("MuestraControl")]
    public class MuestraControlEnt
    {
        #region Atributos

        [PrimaryKey]
        public Guid? iIdMuestraControl { get; set; }
        public long? iIdSede { get; set; }
        public Guid? iIdProyecto { get; set; }
        public Guid? iIdMuestra { get; set; }
        public long? iIdTipoMuestraControl { get; set; }
        public Guid? iIdSubTipoMuestraControl { get; set; }
        public Guid? iIdDespacho { get; set; }
        public string vMuestraControl { get; set; }
        public string vObservacion { get; set; }
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public bool bInterlab { get; set; }
        /// <summary>
        /// dPorcAvance, fMaxHasta and iCantidad are non-nullable, so a new row stores 0 for each
        /// until set.
        /// </summary>
        public double dPorcAvance { get; set; }
        public double fMaxHasta { get; set; }
        public int iCantidad { get; set; }
        #endregion
        public string TipoMuestra { get; set; }
        public string TipoQAQC { get; set; }
        /// <summary>
        /// Muestra is a string column separate from the iIdMuestra key; nothing here keeps the two
        /// in step.
        /// </summary>
        public string Muestra { get; set; }
        public bool Send { get; set; }
        public string SendMessage { get; set; }

    }
    #endregion
}
