using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [Table("SistemaPrefijo")]
    public class SistemaPrefijoEnt
    {
        [PrimaryKey]
        public Nullable<long> iIdSistemaPrefijo { get; set; }
        public long iIdSistemaEntidad { get; set; }
        public Nullable<long> iIdSistemaPrefijoPadre { get; set; }
        public Nullable<long> iIdPais { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public Nullable<int> iOrden { get; set; }
        public string vValor1 { get; set; }
        public string vValor2 { get; set; }
        public string vValor3 { get; set; }
        public string vValor4 { get; set; }
        public string vCodigoSistema { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        public Nullable<System.DateTime> dFechaModificacion { get; set; }
    }
}
