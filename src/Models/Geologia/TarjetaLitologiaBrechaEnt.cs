/*
 * Maps one breccia card of the SQLite table TarjetaLitologiaBrecha, linked both to a lithology
 * card and to a sample. It carries component, composition, texture, alteration and mineral ids,
 * and the block after the audit fields adds send state and display names.
 */
using SQLite;
using System;

namespace DrameVia.Models.Geologia
{
    [Table("TarjetaLitologiaBrecha")]
    public class TarjetaLitologiaBrechaEnt
    {
        [PrimaryKey]
        public Guid? iIdTarjetaLitologiaBrecha { get; set; }

        /// <summary>
        /// Both iIdTarjetaLitologia and iIdMuestra are stored, and nothing here checks that they
        /// lead to the same sample.
        /// </summary>
        public Guid? iIdTarjetaLitologia { get; set; }

        public Guid? iIdMuestra { get; set; }

        public long? iIdComponente { get; set; }

        public Guid? iIdComposicionBrecha { get; set; }

        public Guid? iIdTexturaBrecha { get; set; }

        public Guid? iIdAlteracion { get; set; }

        public Guid? iIdAlteracionIntensidad { get; set; }

        public Guid? iIdMineral { get; set; }

        public string vObservacion { get; set; }

        public double fVersion { get; set; }

        public bool bExportado { get; set; }

        public bool bActivo { get; set; }

        public string vUsuarioCreacion { get; set; }

        public DateTime dFechaCreacion { get; set; }

        public string vUsuarioModificacion { get; set; }

        public DateTime? dFechaModificacion { get; set; }

        // Datos Adicionales

        public bool Send { get; set; }
        /// <summary>
        /// SendMessage and the three name fields below it are public get/set properties, so
        /// sqlite-net maps them as columns along with the card data.
        /// </summary>
        public string SendMessage { get; set; }
        public string MuestraName { get; set; }
        public string ComposicionBX { get; set; }
        public string TexturaBX { get; set; }

    }
}
