/*
 * Scan settings: repeat scans and their count, live mode, and a threshold.
 */
using SQLite;

namespace SciR.Models
{
    public class ScanConfigs
    {
        public int Id { get; set; }
        public bool MultipleScans { get; set; }
        public int ScansCount { get; set; }
        public bool LiveMode { get; set; }
        public int Threshold { get; set; }
    }
}
