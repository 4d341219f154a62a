/*
 * Backs a dialog that edits one media destination: a cloned VigilDestination whose drive, folder,
 * reserved partition sizes, export mode and add-on files are bound to UI properties. The
 * constructor clones the record, fixes its type, reads the add-on flags from IncludeFilePaths and
 * collects the other destinations' names and paths. It then calls InitializeSettings, which builds
 * the drive and export-type lists and picks a starting drive. Choosing a drive through
 * SelectedDriveItem rewrites RootPath and Path and refreshes the dependent size properties. OnOK
 * runs Validate, which normalizes the record, prompts on problems and rebuilds IncludeFilePaths,
 * and only then marks the dialog OK and closes it.
 */
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.MediaDrives;
using ZentaDex.Settings.Capabilities;

namespace ZentaDex.Settings.UI.ViewModels
{
    public class MediaControlWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// One entry in the drive picker: Name is the display text built in InitializeSettings, and
        /// DriveCaps is the server's drive record, whose DriveName, DiskSizeBytes and DiskFreeBytes
        /// feed the path and size properties.
        /// </summary>
        public class DriveItem
        {
            public string Name { get; set; } = "";
            public VigilDiskDriveCaps DriveCaps { get; set; } = new VigilDiskDriveCaps();
        }

        public class ExportTypeItem
        {
            public string Name { get; set; } = "";
            public EnumDestinationType Type { get; set; }
        }

        /// <summary>
        /// The clone that every property edits; the dest passed to the constructor is not modified
        /// here, so edits are visible only through this property.
        /// </summary>
        public VigilDestination Destination { get; private set; }

        #region Private members
        private readonly List<DriveItem> driveItems = new List<DriveItem>();
        private readonly List<ExportTypeItem> exportTypeItems = new List<ExportTypeItem>();

        // Additional members
        private readonly List<string> otherDestNames = [];
        /// <summary>
        /// Together with otherDestNames above, holds the lowercased names and paths of the other
        /// destinations, so Validate's uniqueness checks ignore case.
        /// </summary>
        private readonly List<string> otherDestPaths = [];
        /// <summary>
        /// Size of the selected drive in whole gigabytes (bytes divided by 2^30, truncated); the
        /// reserved percentages divide by it, and it starts at 1 so they have a nonzero divisor
        /// before a drive is picked.
        /// </summary>
        private int maxDiskSpaceGB = 1;
        /// <summary>
        /// Percentage of a drive the server keeps free; MaxPartitionGB and Validate take it off the
        /// drive size.
        /// </summary>
        private readonly int scavengerThresholdPercent;

        private DriveItem? selectedDriveItem = null;
        private ExportTypeItem? selectedExportTypeItem = null;

        private readonly ZentaDexCaps serverCaps;
        private readonly ZentaDexService serverService;
        private bool includeDVPlayer;
        private bool includeAutoRun;

        private readonly char pathSeparator;

        #endregion

        #region Constructor / Destructor
        public MediaControlWindowViewModel(VigilDestination dest,
            EnumDestinationType type,
            List<VigilDestination> currentDestinations,
            int scavengerThresholdPercent,
            ZentaDexCaps serverCaps,
            ZentaDexService serverService)
        {
            this.scavengerThresholdPercent = scavengerThresholdPercent;
            // Clone all we can for forgiveness
            Destination = dest?.Clone() ?? new VigilDestination();
            // Lock the record type
            Destination.Type = type;

            // Manage any addon features
            this.includeDVPlayer = Destination.IncludeFilePaths.ToLower().Contains("dv player.exe");
            // Both add-on flags come from a case-insensitive substring search of IncludeFilePaths,
            // the ';'-joined list that Validate rebuilds from these flags.
            this.includeAutoRun = Destination.IncludeFilePaths.ToLower().Contains("autorun.exe");
            this.serverCaps = serverCaps;
            this.serverService = serverService;

            this.pathSeparator = serverCaps.DirectorySeparator;

            // Make sure we don't create a destination with a duplicate name or that matches an existing destination's root path.
            foreach (var otherDest in currentDestinations)
            {
                // Compares against the caller's dest rather than the clone, so the record being
                // edited is left out of the uniqueness lists, while for a new destination every
                // existing one is included.
                if (dest != otherDest)
                {
                    otherDestNames.Add(otherDest.Name.ToLower());
                    otherDestPaths.Add(otherDest.Path.ToLower());
                }
            }

            // Everything is set up, now init the UI fields
            InitializeSettings();
        }
        #endregion

        #region Properties
        public string Name
        {
            get { return Destination.Name; }
            set { Destination.Name = value; }
        }

        public List<DriveItem> DriveItems
        {
            get { return driveItems; }
        }

        public DriveItem? SelectedDriveItem
        {
            get { return selectedDriveItem; }

            set
            {
                // The field is set first so that MaxPartitionGB and the refreshed properties below
                // already see the new drive.
                this.RaiseAndSetIfChanged(ref selectedDriveItem, value);

                if (value != null)
                {
                    var oldRoot = Destination.RootPath;
                    Destination.RootPath = value.DriveCaps.DriveName;
                    // The folder part of the old path is kept and moved onto the new drive. On
                    // Linux it is everything below the old root. On Windows only the drive
                    // letter and colon of RootPath are used.
                    Destination.Path = serverCaps.IsLinux ? Destination.RootPath + LinuxFolderPart(oldRoot) : Destination.RootPath.Substring(0, 2) + Path;
                    // Truncated to whole gigabytes, e.g. 500,107,862,016 bytes / 1,073,741,824 =
                    // 465.
                    maxDiskSpaceGB = (int)(value.DriveCaps.DiskSizeBytes / (1024 * 1024 * 1024));
                }

                // These refreshes also run when value is null, so bound views re-read the sizes
                // either way.
                RefreshUI(nameof(DiskUsage));
                RefreshUI(nameof(MaxPartitionGB));

                RefreshUI(nameof(AlarmReserved));
                RefreshUI(nameof(AlarmReservedPercent));
                RefreshUI(nameof(POSReserved));
                RefreshUI(nameof(POSReservedPercent));
                RefreshUI(nameof(RemainingPercent));
            }
        }

        public string Path
        {
            get
            {
                if (serverCaps.IsLinux)
                {
                    if (string.IsNullOrEmpty(Destination.Path))
                        return "";
                    
                    var sep = serverCaps.DirectorySeparator;
                    // Returns only the last folder name framed by separators, not the whole
                    // relative path: "/mnt/disk1/Data/" is cut before its final separator to
                    // "/mnt/disk1/Data", whose last segment gives "/Data/".
                    return $"{sep}{Destination.Path[..Destination.Path.LastIndexOf(serverCaps.DirectorySeparator)].Split(serverCaps.DirectorySeparator).Last()}{sep}";
                }

                // Windows
                if (Destination.Path.Length <= 2)
                    return "";

                // On Windows everything after the drive letter and colon is returned, so
                // "E:\Data\" gives "\Data\", and a path of two characters or fewer gives "".
                var p = Destination.Path;
                return p[2..];
            }
        }

        public bool CanPartition
        {
            get
            {
                var vServerVersion = new VigilVersion(serverCaps.ServerVersion);
                // True only for Data destinations on servers whose version, as compared by
                // VigilVersion, is below 13.10.0.
                return vServerVersion.CompareTo("13.10.0") < 0 && Destination.Type == EnumDestinationType.Data;
            }
        }

        public int MaxPartitionGB
        {
            get
            {
                // Drive size less the scavenger's share, in truncated gigabytes: 1,000,000,000,000
                // bytes at 5% leaves 950,000,000,000, which is 884; with no drive the maximum is
                // 1.
                if (selectedDriveItem != null)
                    return (int)((selectedDriveItem.DriveCaps.DiskSizeBytes - ((selectedDriveItem.DriveCaps.DiskSizeBytes * scavengerThresholdPercent) / (100))) / (1024 * 1024 * 1024));
                return 1;
            }
        }
        /// <summary>
        /// Destination keeps 1024 times the value shown here, and Validate treats the stored value
        /// as megabytes, so this property reads in gigabytes.
        /// </summary>
        public int AlarmReserved
        {
            get { return Destination.AlarmReserved / 1024; }
            set
            {
                Destination.AlarmReserved = value * 1024;
                // When the two reservations exceed MaxPartitionGB, POSReserved is cut by the
                // excess: with a maximum of 100, POS at 30 and Alarm set to 80, POS becomes 20.
                // That nested setter then finds the sum equal to the maximum and does not call
                // back here.
                if (AlarmReserved + POSReserved > MaxPartitionGB)
                    POSReserved -= ((AlarmReserved + POSReserved) - MaxPartitionGB);

                RefreshUI(nameof(AlarmReserved));
                RefreshUI(nameof(AlarmReservedPercent));
                RefreshUI(nameof(RemainingPercent));
            }
        }

        public int POSReserved
        {
            get { return Destination.PosReserved / 1024; }
            set
            {
                Destination.PosReserved = value * 1024;
                // Mirror of the AlarmReserved rule: the excess comes off AlarmReserved, whose
                // setter then finds the sum within MaxPartitionGB and stops.
                if (POSReserved + AlarmReserved > MaxPartitionGB)
                    AlarmReserved -= ((POSReserved + AlarmReserved) - MaxPartitionGB);

                RefreshUI(nameof(POSReserved));
                RefreshUI(nameof(POSReservedPercent));
                RefreshUI(nameof(RemainingPercent));
            }
        }

        public double AlarmReservedPercent
        {
            // A fraction of the whole drive rather than of MaxPartitionGB: 100 GB on a 465 GB
            // drive gives about 0.215.
            get { return AlarmReserved / (double)maxDiskSpaceGB; }
        }

        public double POSReservedPercent
        {
            get { return POSReserved / (double)maxDiskSpaceGB; }
        }

        public double RemainingPercent
        {
            // The leftover fraction of the whole drive, which therefore still contains the
            // scavenger's share.
            get { return 1.0 - AlarmReservedPercent - POSReservedPercent; }
        }

        public string DiskUsage
        {
            get
            {
                if (selectedDriveItem?.DriveCaps is VigilDiskDriveCaps caps)
                {
                    const double divisor = (1024 * 1024 * 1024);
                    // Used space is size minus free, shown with one decimal and the total with
                    // two, e.g. "600.0 / 931.32 GB".
                    return $"{VigilLocalization.GetString("IDS_HM_DISK_USAGE", "Disk Usage")}: {(caps.DiskSizeBytes - caps.DiskFreeBytes) / divisor:F1} / {(caps.DiskSizeBytes / divisor):F2} GB";
                }
                return "";
            }
        }

        public bool IsExportDestination
        {
            // EnumDestinationType.Export is not one of these three, so InitializeSettings gives it
            // a default drive and Data folder like a Data record.
            get { return Destination.Type == EnumDestinationType.ExportDefaultOff ||
                         Destination.Type == EnumDestinationType.ExportDefaultOn ||
                         Destination.Type == EnumDestinationType.ExportSilent; }
        }

        public string FullPath
        {
            get { return Destination.Path; }
            set 
            { 
                // An export path comes whole from the file browser, so the full path is also taken
                // as the root; Validate copies Path to RootPath again for exports.
                Destination.Path = value;
                Destination.RootPath = value;
                RefreshUI(nameof(FullPath));
            }
        }

        public List<ExportTypeItem> ExportTypeItems
        {
            get { return exportTypeItems; }
        }

        public ExportTypeItem? SelectedExportTypeItem
        {
            get { return selectedExportTypeItem; }
            set
            {
                this.RaiseAndSetIfChanged(ref selectedExportTypeItem, value);
                // A null selection leaves the type unchanged.
                Destination.Type = value?.Type ?? Destination.Type;
            }
        }

        public bool RememberLastSelectedState
        {
            get { return Destination.RememberSelectionState; }
            set { Destination.RememberSelectionState = value; }
        }

        public bool IncludeExportAudit
        {
            get { return Destination.IncludeExportAudit; }
            set { Destination.IncludeExportAudit = value; }
        }

        public bool IncludeAuditLog
        {
            get { return Destination.IncludeAuditLog; }
            set { Destination.IncludeAuditLog = value; }
        }

        public bool DVPlayerAvailable
        {
            get { return !string.IsNullOrWhiteSpace(serverCaps.DVPlayerFile); }
        }

        public bool IncludeDVPlayer
        {
            get { return includeDVPlayer; }
            set
            {
                this.RaiseAndSetIfChanged(ref includeDVPlayer, value);
                // AutoRunAvailable depends on includeDVPlayer, so it is announced again here.
                RefreshUI(nameof(AutoRunAvailable));
            }
        }

        public bool AutoRunAvailable
        {
            // Auto-run is offered only together with the DV player: the server must have auto-run
            // files and a player file, and the player must be checked.
            get { return !string.IsNullOrWhiteSpace(serverCaps.AutoRunFiles) && DVPlayerAvailable && includeDVPlayer; }
        }

        public bool IncludeAutoRun
        {
            get { return includeAutoRun; }
            set { this.RaiseAndSetIfChanged(ref includeAutoRun, value); }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Folder part of Destination.Path below oldRoot, starting with a separator, or "" when the
        /// path is the root itself. Falls back to Path when the path is not under oldRoot.
        /// </summary>
        private string LinuxFolderPart(string oldRoot)
        {
            // With sep '/': oldRoot "/mnt/a" and path "/mnt/a/Data/" give "/Data/"; oldRoot "/"
            // and path "/Data/" leave tail "Data/", which gets a separator put in front; a path
            // equal to oldRoot gives "". A tail that does not start at a separator, under a root
            // that does not end with one, such as "/mnt/ab/x/" under "/mnt/a", falls through to
            // Path.
            var sep = serverCaps.DirectorySeparator;
            var full = Destination.Path ?? "";
            if (!string.IsNullOrEmpty(oldRoot) && full.StartsWith(oldRoot, StringComparison.Ordinal))
            {
                var tail = full[oldRoot.Length..];
                if (tail.Length == 0 || tail[0] == sep)
                    return tail;
                if (oldRoot.EndsWith(sep))
                    return sep + tail;
            }
            return Path;
        }
        /// <summary>
        /// Fills driveItems with the server's fixed drives, selects the drive that matches
        /// Destination.RootPath or a default, gives non-export records without a match a default
        /// root and folder, and then fills the export-type list. It writes the fields directly
        /// until the final SelectedDriveItem assignment, which runs that setter's path rewriting
        /// once.
        /// </summary>
        private void InitializeSettings()
        {
            // Translate the remote drive list
            DriveItem? lastOptionalDrive = null;
            if (serverCaps.IsLinux)
            {
                foreach (var drive in serverCaps.DiskDrives.Where(d => d.DriveType == System.IO.DriveType.Fixed))
                {
                    // Display name is the last path segment plus the volume label, so "/mnt/disk1"
                    // with label "Video" becomes "disk1 [Video]", and the root "/" gives only the
                    // label part.
                    var item = new DriveItem()
                    {
                        // grab only the last part of the path
                        Name = drive.DriveName[(drive.DriveName.LastIndexOf('/') + 1)..] + (!string.IsNullOrEmpty(drive.VolumeLabel) ? " [" + drive.VolumeLabel + "]" : ""),
                        DriveCaps = drive
                    };

                    // lastOptionalDrive ends up as the first listed drive whose name does not
                    // start with "/opt" (on Windows, "c:"); later drives do not replace it.
                    driveItems.Add(item);
                    // Note that we have to do this in the loop since we can't guarantee the drives
                    // will be returned in any sensible order
                    if (lastOptionalDrive == null &&
                        !item.DriveCaps.DriveName.ToLower().StartsWith("/opt"))
                        lastOptionalDrive = item;
                    // The match is run again after each drive is added, over all drives listed so
                    // far; a RootPath of two characters or fewer, such as "/", is not matched here
                    // and goes on to the default selection below.
                    if (Destination.RootPath.Length > 2)
                    {
                        selectedDriveItem = driveItems.SingleOrDefault(d =>
                        {
                            string? path = d.DriveCaps.DriveName;
                            if (path != null && !path.EndsWith('/') && Destination.RootPath.EndsWith('/'))    // This can happen when selecting drive "/"
                                path += '/';
                            // The comparison ignores case, and with the slash added, drive
                            // "/mnt/a" matches a RootPath of "/mnt/a/".
                            return path != null && path.ToLower() == Destination.RootPath.ToLower();
                        });
                    }
                }
            }
            else
            {
                foreach (var drive in serverCaps.DiskDrives.Where(d => d.DriveType == System.IO.DriveType.Fixed))
                {
                    // Windows drives are shown by letter and colon only, so "E:\" with label
                    // "Data" becomes "E: [Data]".
                    var item = new DriveItem()
                    {
                        Name = drive.DriveName[..2] + (!string.IsNullOrEmpty(drive.VolumeLabel) ? " [" + drive.VolumeLabel + "]" : ""),
                        DriveCaps = drive
                    };

                    driveItems.Add(item);
                    // Note that we have to do this in the loop since we can't guarantee the drives
                    // will be returned in any sensible order
                    if (lastOptionalDrive == null &&
                        !item.DriveCaps.DriveName.ToLower().StartsWith("c:"))
                        lastOptionalDrive = item;
                }
                // Only the drive letter and colon are compared, ignoring case, so a RootPath of
                // "e:\Video\" selects drive "E:\".
                if (Destination.RootPath.Length > 2)
                    selectedDriveItem = driveItems.SingleOrDefault(d => d.DriveCaps.DriveName.ToLower()[..2] == Destination.RootPath.ToLower()[..2]);
            }

            // Manage the selection logic
            if (selectedDriveItem == null && !IsExportDestination)
            {
                // If we don't have a drive selected...
                // Start with the last drive that's optional
                selectedDriveItem = lastOptionalDrive;

                // If we don't have any optional drives, use D: or /, whichever works
                Destination.RootPath = selectedDriveItem?.DriveCaps.DriveName ??
                    (serverCaps.IsLinux ? "/" : "D:\\");

                // Make sure it ends in the correct path separator characer
                if (!Destination.RootPath.EndsWith(pathSeparator))
                    Destination.RootPath += pathSeparator;

                // The new root gets a type folder: drive "/mnt/disk1" becomes RootPath
                // "/mnt/disk1/" and, for Data or Export, Path "/mnt/disk1/Data/"; other types use
                // the root itself.
                switch (Destination.Type)
                {
                    case EnumDestinationType.Data:
                    case EnumDestinationType.Export:
                        Destination.Path = $"{Destination.RootPath}Data{pathSeparator}";
                        break;
                    case EnumDestinationType.Audio:
                        Destination.Path = $"{Destination.RootPath}Audio{pathSeparator}";
                        break;
                    default:
                        Destination.Path = Destination.RootPath ?? "";
                        break;
                }
            }

            // If we still don't have any drives, and this isn't an export record, just use the first drive we have
            if (selectedDriveItem == null && driveItems.Count > 0 && !IsExportDestination)
                selectedDriveItem = driveItems[0];

            if (selectedDriveItem != null)
                maxDiskSpaceGB = (int)(selectedDriveItem.DriveCaps.DiskSizeBytes / (1024 * 1024 * 1024));

            // Assigning through the property runs the rest of the setter even though the field
            // already holds this drive: RootPath becomes the drive's name and the folder part
            // moves onto it, so a fallback "D:\Data\" with only drive "C:\" becomes "C:\Data\".
            SelectedDriveItem = selectedDriveItem;

            // Export types
            exportTypeItems.Add(new ExportTypeItem()
            {
                Name = VigilLocalization.GetString("IDS_DEFAULTOFF", "Default Off"),
                Type = EnumDestinationType.ExportDefaultOff
            });
            exportTypeItems.Add(new ExportTypeItem()
            {
                Name = VigilLocalization.GetString("IDS_DEFAULTON", "Default On"),
                Type = EnumDestinationType.ExportDefaultOn

            });
            exportTypeItems.Add(new ExportTypeItem()
            {
                Name = VigilLocalization.GetString("IDS_SILENT_SEND", "Silent Send"),
                Type = EnumDestinationType.ExportSilent
            });

            // A non-export type matches no entry and falls back to the first item, Default Off;
            // only the field is set, so this does not change Destination.Type.
            selectedExportTypeItem = exportTypeItems.SingleOrDefault(t => t.Type == Destination.Type);
            if (selectedExportTypeItem == null)
                selectedExportTypeItem = exportTypeItems[0];
        }

        /// <summary>
        /// Shows a prompt and returns false on the first check that fails, in this order: empty
        /// name, duplicate name or path, Data on the system drive, empty export path, then a Yes/No
        /// warning on free space. Name and Path are trimmed and written back, and on success
        /// IncludeFilePaths is rebuilt.
        /// </summary>
        private async Task<bool> Validate()
        {
            Name = Name.Trim();

            if (string.IsNullOrEmpty(Name))
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_DEST_NAME", "Please enter a destination name."), null);
                return false;
            }

            // Compared in lowercase, and the full Path is checked against the other destinations'
            // full paths.
            if (otherDestNames.Contains(Name.ToLower()) ||
                otherDestPaths.Contains(Destination.Path.ToLower()))
            {
                await Prompt(VigilLocalization.GetString("IDS_DEST_NOT_UNIQUE", "Destinations must have unique names and drives. Please try again."), null);
                return false;
            }

            if (Destination.Type == EnumDestinationType.Data)
            {
                // Blocks Data on a root that starts with "c:" or equals the bare separator, such
                // as "/" on Linux.
                if (Destination.RootPath.ToLower().StartsWith("c:")
                    || Destination.RootPath == pathSeparator.ToString())
                {
                    await Prompt(VigilLocalization.GetString("IDS_NO_VIDEO_DATA_ON_OPSYS", "Writing video data to the operating system partition is not supported due to system stability concerns."), null);
                    return false;
                }
            }

            Destination.Path = Destination.Path.Trim();

            if (IsExportDestination)
            {
                // For exports the root is the whole trimmed path, set before the empty check.
                Destination.RootPath = Destination.Path;
                if (string.IsNullOrEmpty(Destination.Path))
                {
                    await Prompt(VigilLocalization.GetString("IDS_ENTER_DEST_PATH", "Please enter a destination path."), null);
                    return false;
                }
            }

            // When partitions have been created, we need to count them against page file space
            long pageFileRequired = 0;
            // Each nonzero reservation counts its stored size plus 512 against the free space, and
            // these sums are compared as megabytes below.
            if (Destination.AlarmReserved > 0)
                pageFileRequired += Destination.AlarmReserved + 512;
            if (Destination.PosReserved > 0)
                pageFileRequired += Destination.PosReserved + 512;

            long divisor = (1024 * 1024);
            long driveCapacityMB = (selectedDriveItem?.DriveCaps.DiskSizeBytes ?? 0) / divisor;

            // Disk drives still need to be scavenged against.
            long driveFreeMB = (selectedDriveItem?.DriveCaps.DiskFreeBytes ?? 0) / divisor;

            // Scavenger saves 1% of the disk space by default for external drives
            if (pageFileRequired > 0)
                pageFileRequired += (driveCapacityMB * scavengerThresholdPercent) / 100;

            // Example: Alarm at 50 GB (51,200 stored) and no POS need 51,712; a 1,000,000 MB drive
            // at 5% adds 50,000 for 101,712, so with 80,000 MB free the user is asked. With no
            // drive selected, free space is 0 and any reservation brings up the prompt; with no
            // reservation the prompt is skipped, since the scavenger share is added only when
            // something is reserved.
            if (pageFileRequired > driveFreeMB)
            {
                string warningMessage = VigilLocalization.GetString("IDS_PARTITION_FREE_SPACE_WARNING", "There is not enough free space on this drive and enabling partitions may result in some footage being deleted prematurely.\n\nAre you sure you want to do this?");

                VigilMessageBox.Result result = await Prompt(warningMessage, null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.YesNo);

                if (result == VigilMessageBox.Result.No)
                    return false;
            }

            // Only add addon files if the server has them available
            Destination.IncludeFilePaths = "";
            // Rebuilt from the flags on each successful run: the DV player file, then ';' and the
            // auto-run files, which the constructor's substring checks read back.
            if (IncludeDVPlayer && DVPlayerAvailable)
            {
                Destination.IncludeFilePaths = serverCaps.DVPlayerFile;
                if (IncludeAutoRun && AutoRunAvailable)
                    Destination.IncludeFilePaths += ";" + serverCaps.AutoRunFiles;
            }

            return true;
        }
        #endregion

        #region Commands
        /// <summary>
        /// The dialog closes only after Validate passes; after a failed check it stays open so the
        /// user can correct the entry.
        /// </summary>
        public async void OnOK()
        {
            if (await Validate())
            {
                OK = true;
                Close();
            }
        }

        public async void OnFullPathSelect()
        {
            // Opens the server's file browser at the current FullPath.
            FileSystemBrowserWindowViewModel context = new FileSystemBrowserWindowViewModel(false, FullPath, "", "", serverCaps, serverService, true);
            await ShowDialog(context);
            if (context.OK)
            {
                // Only a confirmed choice is written, and writing FullPath sets both Path and
                // RootPath.
                FullPath = context.SelectedPath;
            }
        }

        public void OnCancel()
        {
            // Closes without setting OK; Destination may already hold edits made through bindings.
            Close();
        }
        #endregion
    }
}
