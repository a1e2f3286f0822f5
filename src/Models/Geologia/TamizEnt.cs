/*
 * Maps one row of the SQLite table Tamiz, a Guid-keyed lookup entry with an abbreviation, two
 * descriptions, flags, audit fields and a site id. MuestraEnt refers to it through its iIdTamiz
 * field.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("Tamiz")]
    public  class TamizEnt
    {
        [PrimaryKey]
        public Guid? iIdTamiz { get; set; }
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
