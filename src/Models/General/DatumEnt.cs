/*
 * Maps rows of the SQLite table "Datum" through sqlite-net, keyed by a Guid the caller assigns,
 * with numeric iIdPais and iIdTipoDatum references.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    [TableAttribute("Datum")]
    public class DatumEnt
    {
        [PrimaryKey]
        public Guid? iIdDatum { get; set; }
        public long iIdPais { get; set; }
        public long iIdTipoDatum { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        /// <summary>
        /// Free text with no format check in this class; whatever string is stored here is returned
        /// unchanged.
        /// </summary>
        public string vTextoSistemaCoordenada { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
