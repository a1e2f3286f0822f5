/*
 * Maps one row of the SQLite table SistemaEntidad to an object keyed by iIdSistemaEntidad, with a
 * nested enum of fixed key values; the properties hold no logic.
 */
using SQLite;
using System;

namespace DrameVia.Models.Administracion
{
    [Table("SistemaEntidad")]
    public class SistemaEntidadEnt
    {
        /// <summary>
        /// Not marked AutoIncrement, so callers must set the id themselves, and inserting an id
        /// that already exists breaks the primary-key constraint.
        /// </summary>
        [PrimaryKey]
        public long iIdSistemaEntidad { get; set; }
        public string vAbreviatura { get; set; }
        public string vDescripcion { get; set; }
        public string vDescripcionIdioma1 { get; set; }
        public Nullable<int> iTipoEntidad { get; set; }
        public string vCodigoSistema { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
        public string vUsuarioCreacion { get; set; }
        public DateTime dFechaCreacion { get; set; }
        public string vUsuarioModificacion { get; set; }
        /// <summary>
        /// Nullable, so a row with no modification yet can leave this column empty, unlike
        /// dFechaCreacion.
        /// </summary>
        public Nullable<System.DateTime> dFechaModificacion { get; set; }

        /// <summary>
        /// SistemaEntidad ids loaded by the drill-hole alteration screen: 59 record types,
        /// 82 options, 10 magnetism, 8 fracture density (as the sibling screens).
        /// </summary>
        public enum EnumSistemaEntidad
        {
            /// <summary>
            /// Members are int values; cast them to long to compare with iIdSistemaEntidad.
            /// </summary>
            DENSIDAD_FRACTURACION_LOGUEO_ALTERACION = 8,
            MAGNETICO_LOGUEO_ALTERACION = 10,
            CONTROL_CALIDAD_SONDAJE_PERFORACION = 59,
            UNIDAD_LITHOLOGICA = 82,
        }
    }
}
