/*
 * Describes one remote export job: what kind of export it is, who asked for it and from where, its
 * source files, destinations, POS options, audit data and search window. Status and FinishTime are
 * read and written under one shared lock so that other threads polling progress get whole values;
 * every other property is a plain auto-property with no synchronization. AuditLogExportRequired
 * scans the destination list to decide whether an audit log must go out with the export.
 */
using System;
using System.Collections.Generic;
using ZentaDex.Core.Destinations;
using ZentaDex.Core.ExportAuditing;
using ZentaDex.Core.Logging;

namespace ZentaDex.Core.RemoteExporting
{
    class RemoteExportItem
    {
        // The enums DBExportItem.eExportType and RemoteExportItem.EnumExportType must match!
        public enum EnumExportType
        {
            /// <summary>
            /// Values start at 1, so a default-initialized ExportType (0) is not any of these
            /// members.
            /// </summary>
            eEXPORT_JPEG = 1,
            eEXPORT_BMP = 2,
            eEXPORT_MJP = 3,
            eEXPORT_AVI = 4,
            eEXPORT_POS = 5,
            eCopyFile = 6,
            eEXPORT_TXT = 7,
            eEXPORT_AUDIO = 8,
            eChooseFolder = 9
        }

        public EnumExportType ExportType { get; set; }

        public string Username { get; set; }
        public string LoginSessionID { get; set; }
        public string SiteName { get; set; } = "";
        public string CameraName { get; set; } = "";
        public string SourceDevice { get; set; }
        public string RemoteIP { get; set; }
        public bool IsFromRelayServer { get; set; }
        public int JPGQuality { get; set; }

        public enum EnumRemoteExportStatus
        {
            /// <summary>
            /// The backing field defaults to 0, so a new item reports eSLEUnknown until Status is
            /// first assigned.
            /// </summary>
            eSLEUnknown = 0,
            eSLEWaiting = 1,
            eSLEExporting = 2,
            eSLEWaitingForDisc = 3,
            eSLEBurningDisc = 4,
            eSLEFinishing = 5,
            eSLESuccess = 6,
            eSLECancelled = 7,
            eSLEError = 8
        }

        private EnumRemoteExportStatus status;
        /// <summary>
        /// One lock object guards both status and finishTime; each getter and setter takes it on
        /// its own, so reading Status and then FinishTime gives two separate snapshots, not one
        /// consistent pair.
        /// </summary>
        private readonly object statusLock = new object();
        public EnumRemoteExportStatus Status
        {
            get
            { 
                lock (statusLock)
                    return status; 
            }
            set 
            { 
                lock (statusLock)
                    status = value; 
            }
        }

        public string ExportID { get; set; }

        /// <summary>
        /// Unlike FinishTime, StartTime is a plain auto-property and is not taken under statusLock.
        /// </summary>
        public DateTime StartTime { get; set; }
        private DateTime finishTime;
        public DateTime FinishTime
        {
            get 
            {
                lock (statusLock)
                    return finishTime; 
            }
            set 
            {
                lock (statusLock) 
                    finishTime = value; 
            }
        }

        public List<Destination> Destinations { get; set; } = new List<Destination>();
        public List<Destination> SilentDestinations { get; set; } = new List<Destination>();

        public List<String> SourceFiles { get; set; } = new List<string>();

        public String POSDataTempFile { get; set; }
        public bool POSDataEmbedded { get; set; }
        public int AudioChannel { get; set; } = 0;

        /// <summary>
        /// Stores the audit data so that it can be accessed across services
        /// </summary>
        public ExportAudit ExportAudit { get; set; }

        public String DigitalPresetSourceInfo { get; set; }

        public uint ErrorMessageID { get; set; }

        /// <summary>
        /// Example: "17:35:45.087". 24 Hour time.
        /// </summary>
        public string POSStartTime { get; set; }
        /// <summary>
        /// Example: "17:35:45.087". 24 Hour time.
        /// </summary>
        public string POSEndTime { get; set; }
        
        public SearchParameters SearchParameters { get; set; } = new SearchParameters();

        /// <summary>
        /// Both column masks start at 0xFFFFFFFF, all 32 bits set, and keep that value unless a
        /// caller assigns a new mask.
        /// </summary>
        public UInt32 POSDataColumnMaskHiRes { get; set; } = 0xFFFFFFFF;
        public UInt32 POSDataColumnMaskLoRes { get; set; } = 0xFFFFFFFF;

        public bool IsImageWithZoom { get; set; } = false;

        public int OverlayTextType { get; set; }

        /// <summary>
        /// Returns true if at least one export destination wants the audit log exported as well
        /// </summary>
        public bool AuditLogExportRequired()
        {
            // A null Destinations list yields false instead of throwing; SilentDestinations is
            // never consulted here.
            if (Destinations != null)
            {
                // Returns on the first destination whose IncludeAuditLog is set; an empty list
                // falls through to false.
                foreach (Destination dest in Destinations)
                    if (dest.IncludeAuditLog)
                        return true;
            }
            return false;
        }
    }
}
