/*
 * Row type for the DespachoTramo table: one iDesde–iHasta integer range that belongs to a
 * despacho. It carries an optional sack number, flags, audit fields, and extra count and
 * send-status fields.
 */
using System;
using SQLite;

namespace DrameVia.Models
{
    [Table("DespachoTramo")]
    public class DespachoTramoEnt
    {
        [PrimaryKey]
        public Guid? iIdDespachoTramo { get; set; }
        /// <summary>
        /// Non-null link to the parent despacho; EnviarMuestrasEnt sends a DespachoEnt together
        /// with its list of these tramos.
        /// </summary>
        public Guid iIdDespacho { get; set; }
        public Int64 iDesde { get; set; }
        public Int64 iHasta { get; set; }
        public Int64? iNumeroSaco { get; set; }
        public String vObservacion { get; set; }
        public Boolean bExportado { get; set; }
        public Boolean bActivo { get; set; }
        public String vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public String vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        /// <summary>
        /// Send, SendMessage, SendText, Cant, vAbreviatura and Total have no Ignore attribute, so
        /// sqlite-net maps them to columns of this table as well.
        /// </summary>
        public bool Send { get; set; }
        public string SendMessage { get; set; }
        public string SendText { get; set; }
        public long Cant { get; set; }
        public string vAbreviatura { get; set; }
        public long Total { get; set; }
    }
}
