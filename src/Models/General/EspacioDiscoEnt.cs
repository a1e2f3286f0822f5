/*
 * Plain data holder with no table mapping, carrying file ids, drive and names, sizes, growth
 * settings and a timestamp for one file.
 */
using System;

namespace DrameVia.Models.General
{
    public class EspacioDiscoEnt
    {
        public Int32 iFileId { get; set; }
        public Int32 iFileType { get; set; }
        public string vDrive { get; set; }
        public string vLogicalName { get; set; }
        public string vPhysicalName { get; set; }
        public double fFileSizeMB { get; set; }
        public double fSpaceUsedMB { get; set; }
        /// <summary>
        /// Carries no MB suffix, unlike the sizes above, and nothing here derives it from them.
        /// </summary>
        public double fFreeSpace { get; set; }
        public Int32 iMaxSize { get; set; }
        public Boolean bPercentGrowthEnabled { get; set; }
        public double fGrowthRate { get; set; }
        public DateTime dCurrentDate { get; set; }
    }
}
