/*
 * Maps one row of the SQLite table CompaniaPerforadora through sqlite-net attributes. The row is
 * keyed by a Guid and holds country and site ids, short and long descriptions, export and active
 * flags, and creation and modification audit fields.
 */
using SQLite;
using System;

namespace DrameVia.Models.General
{
    [Table("CompaniaPerforadora")]
    public class CompaniaPerforadoraEnt
    {
        [PrimaryKey]
        public Guid? iIdCompaniaPerforadora { get; set; }
        public long? iIdPais { get; set; }
        public long? iIdSede { get; set; }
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
