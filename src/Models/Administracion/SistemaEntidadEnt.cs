using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [Table("SistemaEntidad")]
    public class SistemaEntidadEnt
    {
        [PrimaryKey]
        long iIdSistemaEntidad { get; set; }
        string vAbreviatura { get; set; }
        string vDescripcion { get; set; }
        string vDescripcionIdioma1 { get; set; }
        Nullable<int> iTipoEntidad { get; set; }
        string vCodigoSistema { get; set; }
        bool bExportado { get; set; }
        bool bActivo { get; set; }
        string vUsuarioCreacion { get; set; }
        DateTime dFechaCreacion { get; set; }
        string vUsuarioModificacion { get; set; }
        Nullable<System.DateTime> dFechaModificacion { get; set; }
    }
}
