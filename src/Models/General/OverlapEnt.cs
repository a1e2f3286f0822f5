using System;

namespace DrameVia.Models.General
{
    /// <summary>
    /// Overlap check result for a hole. It names the table and sample whose fFrom to fTo interval
    /// produced vMessage.
    /// </summary>
    public class OverlapEnt
    {
        public string vHoleId { get; set; }
        public string vType { get; set; }
        public string vTable { get; set; }
        public string vSampleID { get; set; }
        public double fFrom { get; set; }
        public double fTo { get; set; }
        public string vMessage { get; set; }
        public DateTime dDate { get; set; }
    }
}
