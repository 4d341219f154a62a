/*
 * Plain settings data for storage destinations. The root holds a list of destinations and one
 * partition priority flag for POS. Each destination records a name, a path, its destination and
 * drive types, reserved amounts for alarm and POS, a root path, and export-related options.
 */
using System;
using System.Collections.Generic;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.MediaDrives
{
    public class VigilDestination : VigilSettingsBase<VigilDestination>
    {
        public string Name { get; set; } = "";
        public string Path { get; set; } = "";
        public EnumDestinationType Type { get; set; }
        public EnumDriveType DriveType { get; set; }
        public int AlarmReserved { get; set; } = 0;
        public int PosReserved { get; set; } = 0;
        public string RootPath { get; set; } = "";
        public string IncludeFilePaths { get; set; } = "";
        public bool RememberSelectionState { get; set; } = true;
        public bool IncludeAuditLog { get; set; } = false;
        public bool IncludeExportAudit { get; set; } = false;
    }
    public class VigilMediaDrivesRoot : VigilSettingsBase<VigilMediaDrivesRoot>
    {
        public List<VigilDestination> Destinations { get; set; } = new List<VigilDestination>();
        public bool PartitionPriorityPOS { get; set; }
    }
}
