/*
 * SQLite SistemaMensajes row keyed by its abbreviation string, with two message texts and active
 * and exported flags.
 */
using SQLite;

namespace DrameVia.Models.Administracion
{
    [Table("SistemaMensajes")]
    public class SistemaMensajesEnt
    {
        [PrimaryKey]
        public string vAbreviatura { get; set; }
        public string vMensaje_ES { get; set; }
        public string vMensaje_EN { get; set; }
        public bool bExportado { get; set; }
        public bool bActivo { get; set; }
    }
}
