/*
 * Defines the CanalLitologiaBrecha table row for sqlite-net, holding one single-slot set of
 * composicion, textura, alteracion, intensidad and mineral references. These belong to an
 * fDesde–fHasta pair of a canal and muestra, alongside audit fields. Send, SendMessage,
 * MuestraName and Componente follow the region without an Ignore attribute and are stored like the
 * rest.
 */
using System;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    #region Libreria

    [Table("CanalLitologiaBrecha")]
    public class CanalLitologiaBrechaEnt
    {
        #region Atributos

        [PrimaryKey]
        public Guid? iIdCanalLitologiaBrecha { get; set; }
        public Guid? iIdCanal { get; set; }
        public Guid? iIdMuestra { get; set; }
        /// <summary>
        /// Both bounds are non-nullable doubles, so an entity saved without setting them stores 0
        /// for each.
        /// </summary>
        public double fHasta { get; set; }
        public double fDesde { get; set; }
        /// <summary>
        /// iIdComponente is a long? key while the other references are Guid?, and the Componente
        /// string below is a separate column; nothing here keeps the two consistent.
        /// </summary>
        public long? iIdComponente { get; set; }
        public Guid? iIdComposicionBrecha { get; set; }
        public Guid? iIdTexturaBrecha { get; set; }
        public Guid? iIdAlteracion { get; set; }
        public Guid? iIdAlteracionIntensidad { get; set; }
        public Guid? iIdMineral { get; set; }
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
        public string Componente { get; set; }

    }
    #endregion
}
