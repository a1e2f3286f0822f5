/*
 * Defines the CanalLitologia table row for sqlite-net, with a Guid key, a canal reference, an
 * fDesde–fHasta pair, litologia, subtipo and composicion references, and audit fields. Unlike the
 * sibling entities, iIdMuestra is declared after the attribute region, next to bEsNuevo and the
 * send fields.
 */
using System;
using DrameVia.Helpers;

using Newtonsoft.Json;
using SQLite;

namespace DrameVia.Models.Geologia
{
    #region Libreria

    [Table("CanalLitologia")]
    public class CanalLitologiaEnt
    {
        #region Atributos
        [PrimaryKey]
        public Guid? iIdCanalLitologia { get; set; }
        public Guid? iIdCanal { get; set; }
        public double fDesde { get; set; }
        public double fHasta { get; set; }
        public Guid? iIdLitologia { get; set; }
        public Guid? iIdLitologiaSubtipo { get; set; }
        public Guid? iIdLitologiaComposicion { get; set; }
        public string vObservacion { get; set; }
        public double fVersion { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        #endregion

        /// <summary>
        /// bEsNuevo, iIdMuestra and the fields after them have no Ignore attribute, so each is a
        /// column; a flag set here is written to the table on save.
        /// </summary>
        public bool bEsNuevo { get; set; }
        public Guid? iIdMuestra { get; set; }
        public bool Send { get; set; }
        public string SendMessage { get; set; }
        public string MuestraName { get; set; }


    }
    #endregion
}
