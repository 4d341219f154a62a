/*
 * Holds one drive's name, volume label, System.IO drive kind, and its total and free byte counts.
 */
using System.IO;


namespace ZentaDex.Settings.Capabilities
{
    public class VigilDiskDriveCaps
    {
        public string DriveName { get; set; } = "";
        public string VolumeLabel { get; set; } = "";
        public DriveType DriveType { get; set; }
        public long DiskSizeBytes { get; set; }
        public long DiskFreeBytes { get; set; }
    }
}
