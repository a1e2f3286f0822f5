/*
 * Pairs a dispatch name with a laboratory description as two strings for display.
 */
namespace DrameVia.Models
{
    public class ViewEnvioMuestras
    {
        public string vDespachoName { get; set; }
        public string vDescripcionLaboratory { get; set; }
      
    }
}
