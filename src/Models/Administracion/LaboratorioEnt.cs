/*
 * Maps rows of the SQLite table "Laboratorio" through sqlite-net, one column per property, keyed
 * by a Guid, with numeric iIdTipoLaboratorio, iIdPais and iIdSede references and free-text contact
 * fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [TableAttribute("Laboratorio")]
    public class LaboratorioEnt
    {
        [PrimaryKey]
        public Guid? iIdLaboratorio { get; set; }
        public long? iIdTipoLaboratorio { get; set; }
        public Int64? iIdPais { get; set; }
        /// <summary>
        /// Only iIdSede among the numeric ids is non-nullable, so it reads 0 until set while
        /// iIdTipoLaboratorio and iIdPais read null.
        /// </summary>
        public Int64 iIdSede { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDireccion { get; set; }
        public string vCiudad { get; set; }
        public string vContacto { get; set; }
        public string vTelefono1 { get; set; }
        public string vTelefono2 { get; set; }
        public string vFax { get; set; }
        public string vEmail { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public DateTime? dFechaModificacion { get; set; }
    }
}
