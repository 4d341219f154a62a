namespace ZentaDex.Core.Destinations
{
    /// <summary>
    /// Describes one destination folder or drive, its role and its export options. Copy and Equals
    /// each list every property by hand, so a new property must be added to both.
    /// </summary>
    internal class Destination
    {

        /// <summary>
        /// This ENUM is used to describe the nature of the destination folder.
        /// </summary>
        public enum EnumDestinationType
        {
            /// <summary>
            /// The folder is go where the video data file will be written in time-sequence order
            /// </summary>
            eVideoDataDrive,
            /// <summary>
            /// The folder is go where the audio data file will be written in time-sequence order
            /// </summary>
            eAudioDataDrive,
            /// <summary>
            /// The folder is go where the video data file will be back up in time-sequence order
            /// </summary>
            eBackupVideoDataDrive,
            /// <summary>
            /// The folder is go where the audio data file will be back up in time-sequence order
            /// </summary>
            eBackupAudioDataDrive,
            /// <summary>
            /// The folder is used to store all the exported video and audio data of an export job
            /// </summary>
            eExportDrive,
            /// <summary>
            /// The folder is used to store exported video in default node when all the exported video and audio data of an export job stored in Export Drive
            /// </summary>
            eExportDefaultDrive,
            /// <summary>
            /// The folder is used to store Vigil silent send video data in Export Drive
            /// </summary>
            eExportSilentSendDrive,
            /// <summary>
            /// The folder is used to store snapshot video in Export Drive
            /// </summary>
            eExportSnapshotDrive,
            /// <summary>
            /// The folder is not use.
            /// </summary>
            eDeactivatedDrive = 10
        }

        /// <summary>
        /// This ENUM is used to describe the drive type of the destination folder.
        /// </summary>
        public enum DestinationDriveType
        {
            /// <summary>
            /// Local drive
            /// </summary>
            eLocal,
            /// <summary>
            /// VFS drive, which is used in CD/DVD data file splitting.
            /// The purpose of exporting data to VFS drive is to export
            /// data which is longer than the CD/DVD media size.
            /// </summary>
            eVFSDest,
            /// <summary>
            /// Network drive
            /// </summary>
            eNetwork,
            /// <summary>
            /// Removable disk
            /// </summary>
            eRemoveable,
            /// <summary>
            /// CD/DVD disk, this device will be marked as the CD/DVD Drive of the computer.
            /// </summary>
            eCDR_DVDR
        }

        /// <summary>
        /// The value is used to describe the purpose of this folder node.
        /// </summary>
        public EnumDestinationType DestinationType { get; set; }

        /// <summary>
        /// The drive type of this destination.
        /// </summary>
        public DestinationDriveType DriveType { get; set; }

        public string IncludeFilePaths { get; set; }

        /// <summary>
        /// The text version of display name fo the destination.
        /// </summary>
        /// <remarks>This version may be altered to prevent user from viewing the destination as the supervisor.</remarks>
        public string FileName { get; set; }   //composite of name plus : and path

        /// <summary>
        /// The text version of display name fo the destination.
        /// </summary>
        /// <remarks>This version should not be altered to prevent user from viewing the destination as the supervisor.</remarks>
        public string UnalteredFileName { get; set; }   //composite of name plus : and path

        public string TempFilename { get; set; }

        /// <summary>
        /// The persona version of the destination name, which usually is composite of name plus : and path.
        /// </summary>
        /// <remarks>This version may be altered to prevent user from viewing the destination as the supervisor.</remarks>
        public string Path { get; set; }

        /// <summary>
        /// The root path of the destination.
        /// </summary>
        /// <remarks>This version may be altered to prevent user from viewing the destination as the supervisor.</remarks>
        public string RootPath { get; set; }

        /// <summary>
        /// Used for aligning devices in File Protection tree view.
        /// </summary>
        public int AlarmReserved { get; set; }

        /// <summary>
        /// Used for aligning devices in File Protection tree view.
        /// </summary>
        public int PosReserved { get; set; }
        
        /// <summary>
        /// Used for controlling whether or not to include the exported audit log with the export.
        /// </summary>
        public bool IncludeAuditLog { get; set; }

        public bool IncludeExportAudit { get; set; }

        /// <summary>
        /// Flag showed this destination is a folder or a drive
        /// </summary>
        public bool IsFolder { get; set; }

        /// <summary>
        /// Used for controlling whether or not to include the embedded data in Vigil data file with the export.
        /// </summary>
        public bool EmbeddedData { get; set; }

        /// <summary>
        /// Backslashes are stored as forward slashes, e.g. "Video\Cam1" becomes "Video/Cam1".
        /// KeyName behaves the same way.
        /// </summary>
        public string Name
        {
            get => name;
            set => name = value?.Replace("\\", "/");
        }

        public string KeyName
        {
            get => keyName;
            set => keyName = value?.Replace("\\", "/");
        }

        /// <summary>
        /// The persona version of the destination path, which is usually composite of name plus : and path.
        /// </summary>
        /// <remarks>This version should not be altered to prevent user from viewing the destination as the supervisor.</remarks>
        public string UnalteredPath { get; set; }   //composite of name plus : and path

        private string name;
        private string keyName;

        /// <summary> Used for remembering which nodes were selected and restored.</summary>
        public bool RememberSelectionState { get; set; }

        /// <summary>
        /// Builds a new instance with every property copied. The string members are immutable, so
        /// the copy's values are independent of the original.
        /// </summary>
        public Destination Clone()
        {
            var newDest = new Destination();
            Copy(newDest);
            return newDest;
        }

        /// <summary>
        /// Overwrites every property of the target. Name and KeyName go through their setters
        /// again, which leaves them unchanged because they already use forward slashes.
        /// </summary>
        public void Copy(Destination oObjectToBeCopiedInto)
        {
            oObjectToBeCopiedInto.DestinationType = DestinationType;
            oObjectToBeCopiedInto.DriveType = DriveType;
            oObjectToBeCopiedInto.IncludeFilePaths = IncludeFilePaths;
            oObjectToBeCopiedInto.FileName = FileName;
            oObjectToBeCopiedInto.UnalteredFileName = UnalteredFileName;
            oObjectToBeCopiedInto.TempFilename = TempFilename;
            oObjectToBeCopiedInto.Path = Path;
            oObjectToBeCopiedInto.RootPath = RootPath;
            oObjectToBeCopiedInto.AlarmReserved = AlarmReserved;
            oObjectToBeCopiedInto.PosReserved = PosReserved;
            oObjectToBeCopiedInto.IncludeAuditLog = IncludeAuditLog;
            oObjectToBeCopiedInto.IncludeExportAudit = IncludeExportAudit;
            oObjectToBeCopiedInto.Name = Name;
            oObjectToBeCopiedInto.IsFolder = IsFolder;
            oObjectToBeCopiedInto.EmbeddedData = EmbeddedData;
            oObjectToBeCopiedInto.KeyName = KeyName;
            oObjectToBeCopiedInto.UnalteredPath = UnalteredPath;
            oObjectToBeCopiedInto.RememberSelectionState = RememberSelectionState;
        }

        /// <summary>
        /// Compares every property by value. This overload does not override object.Equals or
        /// GetHashCode, so ==, dictionaries and object-typed calls still use reference equality.
        /// </summary>
        public bool Equals(Destination dest)
        {
            return dest.DestinationType == DestinationType && dest.DriveType == DriveType && dest.IncludeFilePaths == IncludeFilePaths
                && dest.FileName == FileName && dest.UnalteredFileName == UnalteredFileName && dest.TempFilename == TempFilename && dest.Path == Path
                && dest.RootPath == RootPath && dest.AlarmReserved == AlarmReserved && dest.PosReserved == PosReserved && dest.IncludeAuditLog == IncludeAuditLog
                && dest.IncludeExportAudit == IncludeExportAudit && dest.Name == Name && dest.IsFolder == IsFolder && dest.EmbeddedData == EmbeddedData && dest.KeyName == KeyName
                && dest.UnalteredPath == UnalteredPath && dest.RememberSelectionState == RememberSelectionState;
        }
    }
}
