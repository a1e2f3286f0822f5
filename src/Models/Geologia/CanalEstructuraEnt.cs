/*
 * Defines the CanalEstructura table row for sqlite-net. It holds a Guid key, references to a
 * canal, a muestra, an estructura and a tipo de relleno, an fDesde–fHasta pair, optional
 * fDipDirection and fDip values, and audit fields. Send, SendMessage and MuestraName are mapped as
 * columns as well.
 */
using System;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    #region Libreria

    [Table("CanalEstructura")]
    public class CanalEstructuraEnt
    {
        #region Atributos

        [PrimaryKey]
        public Guid? iIdCanalEstructura { get; set; }
        public Guid? iIdCanal { get; set; }
        public Guid? iIdMuestra { get; set; }
        public double fDesde { get; set; }
        public double fHasta { get; set; }
        public Guid? iIdEstructura { get; set; }
        public Guid? iIdTipoRelleno { get; set; }
        /// <summary>
        /// Both angle values are nullable, so a row can be saved without them; nothing here bounds
        /// their range.
        /// </summary>
        public double? fDipDirection { get; set; }
        public double? fDip { get; set; }
        public string vObservacion { get; set; }
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        #endregion

        public bool Send { get; set; }
        public string SendMessage { get; set; }
        public string MuestraName { get; set; }


    }
    #endregion
}
