using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    /// <summary>
    /// Row of table SistemaPrefijo; each belongs to one SistemaEntidad and may nest under a parent
    /// prefix through iIdSistemaPrefijoPadre.
    /// </summary>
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

        /// <summary>
        /// SistemaPrefijo ids of the drill-hole alteration screen: record type 263, option 2677,
        /// and the scale forced before the graphic log opens (2710).
        /// </summary>
        public enum EnumSistemaPrefijo
        {
            /// <summary>
            /// Explicit values are stored ids; keep them fixed when adding members.
            /// </summary>
            SONDAJE_LOGUEO = 263,
            SONDAJE_LOGUEO_ALTERACION = 2677,
            SONDAJE_ESCALA_20_METROS = 2710,
        }

        /// <summary>
        /// SistemaEntidad ids loaded by the collar screen: 59 record types, 82 options, 28
        /// coordinate types (as ListEnvioSondajesCollarViewModel), and the survey methods (90,
        /// chosen in src/Helpers/Enums.cs).
        /// </summary>
        public enum Entidad
        {
            /// <summary>
            /// These mirror EnumSistemaEntidad ids; 59 and 82 appear in both enums, so a change
            /// must be made in each.
            /// </summary>
            TipoCoordenada = 28,
            SistemaCoordenadas = 59,
            TipoSondaje = 82,
            Metodo = 90,
        }

        /// <summary>
        /// SistemaPrefijo id of the collar option (2673).
        /// </summary>
        public enum OpcionSondaje
        {
            SondajeCollar = 2673,
        }

        /// <summary>
        /// SistemaPrefijo id of the drill-hole record type (262).
        /// </summary>
        public enum TipoRegistroSondaje
        {
            /// <summary>
            /// Distinct from SONDAJE_LOGUEO (263): the collar and alteration-log record types are
            /// separate rows.
            /// </summary>
            CollarCoordenadas = 262,
        }
    }
}
