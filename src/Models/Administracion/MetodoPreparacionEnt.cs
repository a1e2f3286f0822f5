/*
 * Maps rows of the SQLite table "MetodoPreparacion" through sqlite-net, one column per property,
 * keyed by a Guid and optionally linked to a Laboratorio row.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("MetodoPreparacion")]
    public class MetodoPreparacionEnt
    {
        [PrimaryKey]
        public Guid? iIdMetodoPreparacion { get; set; }
        /// <summary>
        /// Non-nullable, so an instance built without a value holds 0.
        /// </summary>
        public Int64 iIdSede { get; set; }
        public Guid? iIdLaboratorio { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
