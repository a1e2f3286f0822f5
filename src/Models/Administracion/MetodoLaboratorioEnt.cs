/*
 * Maps rows of the SQLite table "MetodoLaboratorio" through sqlite-net, keyed by a Guid and linked
 * to a Laboratorio row by iIdLaboratorio and to iIdMetodoAnalisis.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("MetodoLaboratorio")]
    public class MetodoLaboratorioEnt
    {
        [PrimaryKey]
        public Guid? iIdMetodoLaboratorio { get; set; }
        public Guid? iIdMetodoAnalisis { get; set; }
        /// <summary>
        /// vAnalisis and vLaboratorio are stored as their own columns beside the ids they sit next
        /// to; nothing here keeps them in step with those rows.
        /// </summary>
        public string vAnalisis { get; set; }
        public Guid? iIdLaboratorio { get; set; }
        public string vLaboratorio { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
        public long iIdSede { get; set; }
    }
}
