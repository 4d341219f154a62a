using ATLAUDITLib;
using ATLPARSERLib;
using ATLREQUESTLib;
using ATLVIGILLib;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Text;
using Vigil.Common.Constants;
using Vigil.PInvoke;
using ZentaDex.Core.Logging;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VigilServices;
using ZentaDex.Settings;

namespace ZentaDex.Core
{
    public static class Global
    {

        /// <summary>
        /// Numbering must stay as is, because the native GetDriveType result is cast straight to
        /// this enum.
        /// </summary>
        public enum DriveType : uint
        {
            Unknown = 0,
            Error = 1,
            Removable = 2,
            Fixed = 3,
            Remote = 4,
            CDROM = 5,
            RAMDisk = 6,
        }

        public const int CAMACC_CAMERAS = 256;

        // New central stations are allowed 8 cameras
        public const int CENTRALSTATION_CAMERAS = 8;

        /// <summary>
        /// Kept as strings so the zero padding ("00", "0000") survives; parsing them as numbers
        /// would lose it.
        /// </summary>
        public const string MIN_CLIENT_VERSION_MAJOR = "5";
        public const string MIN_CLIENT_VERSION_MINOR = "00";
        public const string MIN_CLIENT_VERSION_REVISION = "0000";

        public const string REG_KEY_VIGIL_DVR = @"Software\ZENLELIX Tech\Vigil DVR";
        public const string REG_KEY_DATABASE_MONITOR = @"Software\ZENLELIX Tech\Vigil DVR\DatabaseMonitor";
        public const string REG_KEY_ARCHIVE_SCHEDULE = @"Software\ZENLELIX Tech\Vigil DVR\ArchiveSchedule";
        public const string REG_KEY_ZENLELIX_TIME_ZONES = @"SOFTWARE\ZENLELIX Tech\Time Zones";
        public const string REG_KEY_EXTERNAL_ANALYTICS = @"SOFTWARE\ZENLELIX Tech\ExternalAnalytics";
        public const string REG_KEY_VIGIL_CLIENT = @"Software\ZENLELIX Tech\Vigil Client";
        public const string REG_KEY_AUDIO = @"Software\ZENLELIX Tech\Vigil DVR\Audio";
        public const string REG_KEY_AUDIODEV = @"Software\ZENLELIX Tech\Vigil DVR\AudioDev";
        public const string REG_KEY_ANALOG_OUT_MULTIPLEXER = @"Software\ZENLELIX Tech\Vigil DVR\AnalogOutMultiplexer";
        public const string REG_KEY_VIGIL_POS = @"SOFTWARE\ZENLELIX Tech\Vigil POS\";
        public const string REG_KEY_VIGIL_POS_EMAIL = @"Software\ZENLELIX Tech\Vigil DVR\POSEmail";
        public const string REG_KEY_VIGIL_DVR_ADVANCED_REPORTING = @"Software\ZENLELIX Tech\Vigil DVR\AdvancedReporting";
        public const string REG_KEY_VIGIL_DVR_MIGRATION = @"Software\ZENLELIX Tech\Vigil DVR\Migration";

        public const string REG_KEY_VIGIL_DIO = @"Software\ZENLELIX Tech\Vigil DVR\DIO";
        public const string REG_KEY_VIGIL_INPUT_DEVICE = @"Software\ZENLELIX Tech\Vigil DVR\InputDevice";
        public const string REG_KEY_SCHEDULED_STILL_SHOTS = @"Software\ZENLELIX Tech\Vigil DVR\ScheduledStillShots";
        public const string REG_KEY_EASY_LINK = @"Software\ZENLELIX Tech\Vigil DVR\EasyLink";

        public const string REG_VALUE_EASY_LINK_ENABLED = "EasyLinkEnabled";
        public const string REG_VALUE_EASY_LINK_ALIAS = "EasyLinkAlias";
        public const string REG_VALUE_EASY_LINK_LAST_ALIAS_CHECK = "LastAliasCheck";
        public const string REG_VALUE_EASY_LINK_DUPLICATE_ALIAS = "DuplicateAlias";
        public const string REG_VALUE_EASY_LINK_LAST_WORKING_IP = "LastWorkingIP";
        public const string REG_VALUE_EASY_LINK_LAST_WORKING_PORT = "LastWorkingPort";
        public const string REG_VALUE_EASY_LINK_FORCE_PORT = "ForcePort";

        public const string REG_VALUE_SETTINGS_CHANGE_TIME = "SettingsChangeTime";

        public const string REG_VALUE_DISABLE_COMPLEX_PASSWORD = "DisableComplexPassword";
        public const string REG_VALUE_SETTINGS_CHANGED = "SettingsChanged";
        public const string REG_VALUE_GRACEFUL_SHUTDOWN = "GracefulShutdown";
        public const string REG_VALUE_LAST_UNGRACEFUL_SHUTDOWN_UTC = "LastUngracefulShutdownUTC";
        public const string REG_VALUE_HARD_DRIVE_TEMPERATURE_CHECK_ENABLED = "HardDriveTemperatureCheckEnabled";
        public const string REG_VALUE_HARD_DRIVE_TEMP_THRESHOLD = "HardDriveTemperatureThreshold";
        public const string REG_VALUE_HARD_DRIVE_TEMP_SAMPLES = "HardDriveTemperatureSamples";

        public const int DEFAULT_HARD_DRIVE_TEMP_THRESHOLD = 64;
        public const int DEFAULT_HARD_DRIVE_TEMP_SAMPLES = 3;

        public const int DEFAULT_DO_DWELL = 2;

        /// <summary>
        /// 1024^3 = 1,073,741,824 still fits in an int, but doubling it overflows, so multiply in
        /// long when scaling.
        /// </summary>
        public const int BYTES_PER_GIGABYTE = 1024 * 1024 * 1024;
        /// <summary>
        /// 1024 * 1024 = 1,048,576 kilobytes per gigabyte.
        /// </summary>
        public const int KILOBYTES_PER_GIGABYTE = 1024 * 1024;

        public const int MAX_MONITORS = 9;

        // BEWARE!  Some POS apps will ignore this, and only show a hard-coded # of cameras
        public const int MAX_POS_MACHINE = 256;

        // Only for channels with IPMODE_HIKVISION set
        public const int DEFAULT_HIK_BITRATE_IDX = 64;

        /// <summary>
        /// Fixed field order and a 24-hour clock, so the text does not change with the server
        /// locale.
        /// </summary>
        public const string LOCALE_NEUTRAL_DATETIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        public const int MAX_SYNCHRONIZED_STREAMS = 4;

        public const string VIGIL_RUNNING_EVENT = @"Global\BBB5CC7A-092D-4f2a-8EBA-7DC869D9501E";

        public const string REMOTE_WEB_BROWSER_SERVER_EXE = "RemoteWebBrowserServer.exe";

        [System.Runtime.InteropServices.DllImport("kernel32.dll", EntryPoint = "GetDriveType")]
        public static extern DriveType GetDriveType([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPStr)]string lpRootPathName);

        /// <summary>
        /// GetVersion API Function
        /// </summary>
        /// <param name="osvi">Version of VigilCore</param>
        /// <returns>Boolean checking API fuction</returns>
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern bool GetVersionEx(ref OSVERSIONINFO osvi);

        /// <summary>
        /// Finds and returns path of Vigil folder on 64 bit machines regardless of process bit.
        /// </summary>
        /// <returns>String Path of Vigil</returns>
        public static string VigilFolderPathX86()
        {
            // Returns the same value as GetAppPath.
            return GetAppPath();  
        }

        /// <summary>
        /// Returns path of the ZentaDex app. 
        /// </summary>
        /// <returns>String Path of ZentaDex.exe</returns>
        public static string GetAppPath()
        {
            // Ends with a separator, so callers can append file names directly.
            return "/opt/belbeTec/VIGIL/";
        }

        /// <summary>
        /// Gets OS version, OS build, CSD version and OS name.
        /// </summary>
        /// <param name="sCurrentVersion">Inputted value to write OS version to</param>
        /// <param name="sCurrentBuild">Inputted value to write OS build to</param>
        /// <param name="sCSDVersion">Inputted value to write CSD version to</param>
        /// <param name="sProductName">Inputted value to write OS name to</param>
        public static void GetOSVersionInfo(out string sCurrentVersion, out string sCurrentBuild, out string sCSDVersion, out string sProductName, out string sOSProductType, out string sDisplayVersion)
        {
            // Each call starts a new process to read the OS release file. Several outputs share
            // one source: version, CSD and display version are all VERSION_ID.
            OsVersionInfoLinux osInfo = new();
            sCurrentVersion = osInfo.CurrentVersion;
            sCurrentBuild = osInfo.CurrentBuild;
            sCSDVersion = osInfo.CSDVersion;
            sProductName = osInfo.ProductName;
            sOSProductType = osInfo.OSProductType;
            sDisplayVersion = osInfo.DisplayVersion;
        }

        /// <summary>
        /// Sets server time zone
        /// </summary>
        /// <param name="nTimezoneIndex"></param>
        /// <param name="bAutoDST"></param>
        /// <param name="sSource">Only used for audit record, so that we know where this was set</param>
        public static void SetTimeZone(int nTimezoneIndex, bool bAutoDST, string sSource, string remoteHostIp)
        {
            // Matches the time zone by the "Index" value stored under each subkey, not by subkey
            // name. A subkey without Index reads as 0, so index 0 can match it. Only the first
            // match is used. If nothing matches, no command is sent and no audit entry is written.
            foreach (string sKey in RegistryUtil.GetSubKeyNames(RegistryHive.LocalMachine, REG_KEY_ZENLELIX_TIME_ZONES))
            {
                if (nTimezoneIndex == RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, REG_KEY_ZENLELIX_TIME_ZONES + "\\" + sKey, "Index", 0))
                {
                    Request pRequest = new();
                    pRequest.ServerCommand = eCommand.ePosServerCmd_TimeZone;
                    pRequest.AddParam("Operation", "SetTimeZone");
                    pRequest.AddParam("TimeZoneKey", sKey);
                    pRequest.AddParam("AutoDST", bAutoDST.ToString());
                    // The reply is discarded, so the audit entry below is written whether or not
                    // the change succeeded.
                    ZentaDex.Core.VigilServices.IntegrityCommunicator.SendIntegrityCommand(pRequest, out _);

                    string sSourceDetails = "";
                    if (!string.IsNullOrEmpty(sSource))
                        sSourceDetails = "Source: " + sSource;

                    AuditLog.AddEntry("Setting time zone (" + sKey + ", AutoDST: " + bAutoDST.ToString() + ")",
                        eErrorLevel.eAudit, "SetTimeZone", sSourceDetails, 0, "", remoteHostIp);

                    break;
                }
            }
        }

        /// <summary>
        /// Sends command to Vigil Integrity to set server time 
        /// </summary>
        /// <param name="sTimestampFiletime">The time to be set as string</param>
        /// <param name="bTimestampIsUTC">If the time is utm</param>
        /// <param name="sSource">Where the command originated from: outgoing.xml, RemoteManager, etc.</param>
        public static void SetServerTime(string sTimestampFiletime, bool bTimestampIsUTC, string sSource, string remoteHostIp)
        {
            Request pRequest = new();
            pRequest.ServerCommand = eCommand.ePosServerCmd_TimeZone;
            pRequest.AddParam("Operation", "SetServerTime");
            pRequest.AddParam("Timestamp", sTimestampFiletime);
            pRequest.AddParam("TimestampIsUTC", bTimestampIsUTC.ToString());
            
            ZentaDex.Core.VigilServices.IntegrityCommunicator.SendIntegrityCommand(pRequest, out _);

            string sSourceDetails = "";
            if (!string.IsNullOrEmpty(sSource))
                sSourceDetails = "Source: " + sSource;

            // Records the local clock at the moment of the call, not the timestamp that was
            // requested.
            AuditLog.AddEntry("Setting time (" + DateTime.Now.ToString(LOCALE_NEUTRAL_DATETIME_FORMAT) + ")",
                eErrorLevel.eAudit, "SetServerTime", sSourceDetails, 0, "", remoteHostIp);
        }

        /// <summary>
        /// Returns hikvision software decode cam threshold
        /// </summary>
        public static int GetHikSoftEncodeThreshold()
        {
            // Falls back to 5 when the value is absent.
            return RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, REG_KEY_VIGIL_DVR, "HikSoftEncodeThreshold", 5);
        }

        public static int HikHardwareCodec()
        {
            // Always 0, whatever the settings say.
            return 0;
        }

        /// <summary>
        /// Logs audit event that recording has changed for the given input channel
        /// </summary>
        public static void LogStartStopRecordingExt(bool bAudio, string sChannel, bool bStart, string sRemoteIP)
        {
            // Message reads as localized "Channel", "Start" or "Stop", "Recording", then the
            // channel name. The category is localized "Audio" or "Video".
            AuditLog.AddEntry(Vigil.Localization.Languages.GetLanString((int)LangCommonStrings.Channel) + " " +
                (bStart ? Vigil.Localization.Languages.GetLanString(LangMenuStrings.Start) : Vigil.Localization.Languages.GetLanString(LangMenuStrings.Stop)) + " " +
                Vigil.Localization.Languages.GetLanString(LangBaseStrings.Recording) + " " + sChannel,
                eErrorLevel.eAudit, bAudio ? Vigil.Localization.Languages.GetLanString(LangSettingsStrings.Audio) :
                Vigil.Localization.Languages.GetLanString(LangSettingsStrings.Video),
                "", 0, "", sRemoteIP);
        }

        /// <summary>
        /// Returns server log item : used for web server logs
        /// </summary>
        /// <param name="sIP"></param>
        /// <param name="sFunction"></param>
        /// <param name="nLen"></param>
        /// <param name="sUsername">Is optional.  Enables web server logging for reports.</param>
        public static string GetServerLogItem(string sIP, string sFunction, int nLen, string sUsername = "")
        {
            if (string.IsNullOrEmpty(sUsername))
                sUsername = "[N/A]";
            // %s  -> replace with "GET" or "POST" for web log
            return $"{sIP}\t%s\t{sUsername}\t{sFunction}\t200\t{nLen}";
        }

        /// <summary>
        /// Returns true if the given path is either UNC or VFS remote share
        /// </summary>
        public static bool IsNetworkPath(string sPath)
        {
            return (IsUNCPath(sPath) || IsVFSPath(sPath));
        }

        public static bool IsUNCPath(string sPath)
        {
            // A null path throws here rather than returning false.
            return sPath.StartsWith(@"\\");
        }

        public static bool IsVFSPath(string sPath)
        {
            return sPath.StartsWith("||");
        }

        /// <summary>
        /// Convert binary blob to hex string
        /// </summary>
        public static string BinToHex(byte[] buf)
        {
            // Lowercase, two characters per byte, so { 0x0A, 0xFF } gives "0aff". A null buffer
            // throws.
            StringBuilder result = new(buf.Length * 2);
            foreach (byte b in buf)
                result.AppendFormat("{0:x2}", b);
            return result.ToString();
        }

        public static bool ProcessIsRunning(string exeName)
        {
            // GetProcessesByName expects a name without extension, so "RemoteWebBrowserServer.exe"
            // is searched as "RemoteWebBrowserServer".
            return (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exeName)).Length > 0);
        }

        /// <summary>
        /// Checks if a file exists, and returns a non-conflicting file name.
        /// </summary>
        /// <param name="sPath">The file name that will be checked and modified, if needed.</param>
        /// <returns>A non-conflicting file name</returns>
        public static string GetNonConflictingFileName(string sPath)
        {
            if (!System.IO.File.Exists(sPath))
                return sPath;

            // Counts up from 1 until a free name is found: "report.txt" becomes "report(1).txt",
            // then "report(2).txt". The check and the later file creation are separate steps.
            int i = 1;
            while (true)
            {
                string tempPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(sPath) ?? "",
                    System.IO.Path.GetFileNameWithoutExtension(sPath) +
                    "(" + i.ToString() + ")" + System.IO.Path.GetExtension(sPath));
                if (!System.IO.File.Exists(tempPath))
                    return tempPath;

                i++;
            }
        }

        // ----------- Structures

        /// <summary>
        /// OSVERSIONINFO Structure
        /// </summary>
        private struct OSVERSIONINFO
        {
            /// <summary>
            /// Field order and the 128-character fixed buffer define the native layout, so
            /// reordering or resizing breaks marshalling.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 128)]
            public String szCSDVersion;
            public ushort wServicePackMajor;
            public ushort wServicePackMinor;
            public ushort wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }

        /// <summary>
        /// Session Info Structure
        /// </summary>
        public struct SessionInfo
        {
            public UInt32 dwRemoteHost;
            public UInt32 dwRemotePort;
            public Stime stLastUpdate;
            public bool bUnchanged;
        }

        /// <summary>
        /// STime Structure
        /// </summary>
        public struct Stime
        {
            public UInt16 wYear;
            public UInt16 wMonth;
            public UInt16 wDayOfWeek;
            public UInt16 wDay;
            public UInt16 wHour;
            public UInt16 wMinute;
            public UInt16 wSecond;
            public UInt16 wMilliseconds;
        }
    }
}
