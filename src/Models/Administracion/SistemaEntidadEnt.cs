using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    /// <summary>
    /// Row of table SistemaEntidad, keyed by a non-nullable long id, unlike the Guid keyed catalog
    /// tables.
    /// </summary>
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

        /// <summary>
        /// SistemaEntidad ids loaded by the drill-hole alteration screen: 59 record types,
        /// 82 options, 10 magnetism, 8 fracture density (as the sibling screens).
        /// </summary>
        public enum EnumSistemaEntidad
        {
            /// <summary>
            /// Values are database ids, not ordinals; renumbering breaks the lookups that load each
            /// list.
            /// </summary>
            DENSIDAD_FRACTURACION_LOGUEO_ALTERACION = 8,
            MAGNETICO_LOGUEO_ALTERACION = 10,
            CONTROL_CALIDAD_SONDAJE_PERFORACION = 59,
            UNIDAD_LITHOLOGICA = 82,
        }
    }
}
