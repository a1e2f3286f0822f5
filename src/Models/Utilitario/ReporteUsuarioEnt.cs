/*
 * Holds a control name and its value as a pair of strings, used to store a user's report settings.
 */
namespace DrameVia.Models.Utilitario
{
    public class ReporteUsuarioEnt
    {
        public string ControlName { get; set; }
        public string ControlValue { get; set; }
    }
}
