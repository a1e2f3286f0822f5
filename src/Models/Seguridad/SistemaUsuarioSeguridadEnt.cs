/*
 * Extends SistemaUsuarioEnt with sede, project and vUserSca text, so it carries every user column
 * plus these three in one object.
 */
namespace DrameVia.Models.Seguridad
{
    public class SistemaUsuarioSeguridadEnt:SistemaUsuarioEnt
    {
        public string vSede { get; set; }
        public string vProyecto { get; set; }
        public string vUserSca { get; set; }
    }
}
