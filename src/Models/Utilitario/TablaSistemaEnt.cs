/*
 * Reports size statistics for one database table: its name, row count, and used and allocated
 * space in megabytes as decimals.
 */
namespace DrameVia.Models.Utilitario
{
    public class TablaSistemaEnt
    {
        public string vTable { get; set; }
        public long iTotalRows { get; set; }
        public decimal fUsedMb { get; set; }
        public decimal fAllocatedMb { get; set; }

    }
}
