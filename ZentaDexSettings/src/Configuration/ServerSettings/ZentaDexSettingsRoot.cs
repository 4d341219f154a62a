/*
 * Plain settings data for the server as a whole. ZentaDexSettingsRoot is the top object, and the
 * other classes here are its parts or parts of those parts. They are held either as single nested
 * objects (captions, scheduled still shots, sub-stream, IP ports, Connect, user audit) or as lists
 * (sequences, input devices). Nested objects and lists are created when the root is built, so a
 * new root has no null parts until a setter replaces one. None of the classes has logic; each
 * derives from the generic settings base with itself as the type argument.
 */
using System;
using System.Collections.Generic;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.ServerSettings
{
    public class VigilCaptionSettings : VigilSettingsBase<VigilCaptionSettings>
    {
        /// <summary>
        /// All four caption elements start hidden, so a new caption object shows none of them until
        /// one is switched on.
        /// </summary>
        public bool ShowCameraName { get; set; } = false;
        public bool ShowTimestamp { get; set; } = false;
        public bool ShowSiteName { get; set; } = false;
        public bool ShowMonitorNumber { get; set; } = false;
        public int FontSize { get; set; } = 2;
        public bool InvertColor { get; set; } = true;
        public bool Transparent { get; set; } = false;
        /// <summary>
        /// The offsets are plain ints with no range check here. The defaults put both captions at X
        /// 2, with the camera name at Y 84 and the timestamp at Y 78, 6 apart.
        /// </summary>
        public int CameraNameOffsetX { get; set; } = 2;
        public int CameraNameOffsetY { get; set; } = 84;
        public int TimestampOffsetX { get; set; } = 2;
        public int TimestampOffsetY { get; set; } = 78;
    }
    public class VigilConnectConfiguration : VigilSettingsBase<VigilConnectConfiguration>
    {
        public bool Enabled { get; set; } = false;
        public string Alias { get; set; } = "";
        public bool TryDirect { get; set; } = true;
        public bool ManualPorts { get; set; } = false;
        public int ForcePort { get; set; } = 0;
        /// <summary>
        /// A freshly built Dictionary with string keys compares them ordinally and
        /// case-sensitively, so keys that differ only by case are separate entries.
        /// </summary>
        public Dictionary<string, int> ManualPortMappings { get; set; } = new Dictionary<string, int>();
        public string CustomerToken { get; set; } = "";
    }
    public class VigilInputDevice : VigilSettingsBase<VigilInputDevice>
    {
        /// <summary>
        /// Neither field has an initializer, so a new device has type 0 and COM port 0.
        /// </summary>
        public int Type { get; set; }
        public int COMPort { get; set; }
    }
    public class VigilIPPortSettings : VigilSettingsBase<VigilIPPortSettings>
    {
        /// <summary>
        /// Every listener starts enabled with its own default port number. No check here stops two
        /// ports from being given the same value.
        /// </summary>
        public bool DataPortEnabled { get; set; } = true;
        public int DataPort { get; set; } = 22801;
        public bool LivePortEnabled { get; set; } = true;
        public int LivePort { get; set; } = 22802;
        public bool PlaybackPortEnabled { get; set; } = true;
        public int PlaybackPort { get; set; } = 22803;
        public bool RemoteUpdatePortEnabled { get; set; } = true;
        public int RemoteUpdatePort { get; set; } = 22804;
        public bool CameraControlPortEnabled { get; set; } = true;
        public int CameraControlPort { get; set; } = 22805;
        public bool RemoteRegisterPortEnabled { get; set; } = true;
        public int RemoteRegisterPort { get; set; } = 22806;
        public bool SmartSearchPortEnabled { get; set; } = true;
        public int SmartSearchPort { get; set; } = 22807;
        public bool ChatPortEnabled { get; set; } = true;
        public int ChatPort { get; set; } = 22809;
        public bool HTTPPortEnabled { get; set; } = true;
        public int HTTPPort { get; set; } = 22810;
        public bool RemoteWebBrowserPortEnabled { get; set; } = true;
        public int RemoteWebBrowserPort { get; set; } = 22812;
        public bool HTTPSOnly { get; set; } = true;
        public int HTTPMaxThroughput { get; set; }
    }
    public class VigilScheduledStillShotsSettings : VigilSettingsBase<VigilScheduledStillShotsSettings>
    {
        /// <summary>
        /// None of the schedule fields has an initializer. A new object starts at each enum's zero
        /// value, at a zero TimeSpan (midnight) for TimeOfDay, and at 0 for day, interval, FTP port
        /// and timeout.
        /// </summary>
        public EnumScheduledStillShotsImageSize ImageSize { get; set; }
        public EnumScheduledStillShotsScheduleType ScheduleType { get; set; }
        public TimeSpan TimeOfDay { get; set; }
        public int DayOfWeek { get; set; }
        public int Interval { get; set; }
        public List<int> Cameras { get; set; } = new List<int>();
        public string FTPAddress { get; set; } = "";
        public string FTPUsername { get; set; } = "";
        public string FTPPassword { get; set; } = "";
        public string FTPPath { get; set; } = "";
        public bool FTPEnabled { get; set; }
        public int FTPPort { get; set; }
        public bool FTPUseSSL { get; set; }
        public int FTPTimeoutSeconds { get; set; }
        /// <summary>
        /// Two delivery paths sit side by side: the FTP fields with their FTPEnabled switch, and an
        /// email settings object. That object is created along with this one, so it is not null by
        /// default.
        /// </summary>
        public VigilEmailSettings EmailSettings { get; set; } = new VigilEmailSettings();
    }

    public class VigilSequenceCamera : VigilSettingsBase<VigilSequenceCamera>
    {
        public int CameraNumber {  get; set; } = 1;
        public int Dwell { get; set; } = 5;
    }
    public class VigilSequenceSettings : VigilSettingsBase<VigilSequenceSettings>
    {
        /// <summary>
        /// Monitor is a bare int starting at 0, and a new sequence starts disabled with no cameras.
        /// </summary>
        public int Monitor { get; set; }
        public bool Enabled { get; set; }
        /// <summary>
        /// Cameras is a List, so steps keep the order in which they were added or stored.
        /// </summary>
        public List<VigilSequenceCamera> Cameras {  get; set; } = new List<VigilSequenceCamera>();
    }
    public class ZentaDexSettingsRoot : VigilSettingsBase<ZentaDexSettingsRoot>
    {
        public string SiteName { get; set; } = "ZentaDex";
        public bool UseClientAsMainInterface { get; set; } = false;
        public bool RunSentinel { get; set; } = true;
        public bool SentinelFootageCheckEnabled { get; set; } = true;
        public int SentinelFootageCheckThreshold { get; set; } = 24;
        public bool RebootEnabled { get; set; } = true;
        public bool RebootDayEnabled { get; set; } = true;
        public bool RebootHourEnabled { get; set; } = true;
        public bool RedundantServer { get; set; } = false;
        /// <summary>
        /// RebootPeriod, RebootPeriodInterval and RebootDay all default to 1, while RebootHour,
        /// declared further down, defaults to 0.
        /// </summary>
        public int RebootPeriod { get; set; } = 1;
        public int RebootPeriodInterval { get; set; } = 1;
        public bool Watchdog { get; set; } = false;
        public int RebootDay { get; set; } = 1;
        public int ScreenSaverTimeout { get; set; } = 0;
        public bool ShowAcknowledgeableErrors { get; set; } = false;
        public bool IsDisableComplexPassword { get; set; } = false;
        public bool KioskModeEnabled { get; set; } = false;
        public bool DisableClientControlBox { get; set; } = false;
        public bool DisableClientMinMaxButtons { get; set; } = false;
        /// <summary>
        /// Assigning through one of these setters swaps the whole sub-settings object rather than
        /// merging values into the existing one.
        /// </summary>
        public VigilCaptionSettings CaptionSettings { get; set; } = new VigilCaptionSettings();
        public VigilScheduledStillShotsSettings ScheduledStillShotsSettings { get; set; } = new VigilScheduledStillShotsSettings();

        public bool LogonLimitEnabled { get; set; } = false;
        public int RebootHour { get; set; } = 0;
        public bool LimitSearchToOneDay { get; set; } = false;
        public bool ExportAuditing { get; set; } = false;
        public string ExportAuditFileDir { get; set; } = "";
        public bool RealTimeVideoAuthentication { get; set; } = true;
        public bool DisplayPOSDataOSD { get; set; } = true;
        public bool NTSCCameras { get; set; } = true;
        public bool AllowAutoDetect { get; set; } = true;
        public bool NetworkLogging { get; set; } = true;
        public bool RapidStreamOnLive { get; set; } = false;

        public bool RapidStreamOnPlayback { get; set; } = true;
        public int RapidStreamMaxCPU { get; set; } = 75;
        public bool DetectMotionOnSubStream { get; set; } = false;
        public bool CheckHardDriveTemperature { get; set; } = false;
        public int HardDriveTemperatureThreshold { get; set; } = 65;
        public int ScavengerThresholdPercentage { get; set; } = 2;
        public int CustomizedGOPInterval { get; set; } = 0;
        public bool NonRealTimeCapture { get; set; } = false;
        /// <summary>
        /// The three connection caps are independent ints, and nothing here ties
        /// MaxDefaultConnections to the other two.
        /// </summary>
        public int MaxLiveConnections { get; set; } = 200;
        public int MaxPlaybackConnections { get; set; } = 100;
        public int MaxDefaultConnections { get; set; } = 100;
        public int MaxLockedFootagePercent { get; set; } = 10;
        /// <summary>
        /// Both lists start empty rather than null, so code reading a new root can iterate them
        /// without a null test.
        /// </summary>
        public List<VigilSequenceSettings> SequenceSettings { get; set; } = new List<VigilSequenceSettings>();
        public List<VigilInputDevice> InputDevices { get; set; } = new List<VigilInputDevice>();
        public VigilSubStreamSettings SubStreamSettings { get; set; } = new VigilSubStreamSettings();

        public VigilIPPortSettings IPPortSettings { get; set; } = new VigilIPPortSettings();

        public VigilConnectConfiguration VigilConnectSettings { get; set; } = new VigilConnectConfiguration();

        /// <summary>
        /// ChangeUserPasswordDays and UserLoginAttemptsRetentionMonths have no initializers and
        /// start at 0, with their enabling flags at false.
        /// </summary>
        public bool ChangeUserPasswordEnabled { get; set; }
        public int ChangeUserPasswordDays { get; set; }
        public bool UserLoginAttemptsRetentionEnabled { get; set; } = false;
        public int UserLoginAttemptsRetentionMonths { get; set; }
        public VigilUserAuditSettings UserAuditSettings { get; set; } = new VigilUserAuditSettings();
        public bool OffsiteBackupEnabled { get; set; }
        /// <summary>
        /// This is a verbatim string, so the backslash is literal and the default is the drive root
        /// D, colon, backslash.
        /// </summary>
        public string OffsiteBackupPath { get; set; } = @"D:\";
        public int OffsiteBackupInput { get; set; }
        /// <summary>
        /// The pre and post timers start at 1, while OffsiteBackupInput starts at 0.
        /// </summary>
        public int OffsiteBackupPreTimer { get; set; } = 1;
        public int OffsiteBackupPostTimer { get; set; } = 1;
        // Server values the server's settings reply carries (its AddServerSettings).
        public bool AutoLogonEnabled { get; set; }
        public VigilInactivityLogOffSettings InactivityLogOffSettings { get; set; } = new VigilInactivityLogOffSettings();
        public bool QuickRetrieveShortIntervals { get; set; }
        public int AlarmPlaybackPreEvent { get; set; }
        public int AlarmPlaybackPostEvent { get; set; }
        public bool ACCameras { get; set; }
        public int PCIBandwidth { get; set; }
        public int MaxTotalIPCameraFPS { get; set; }
        public bool UseDirectDraw { get; set; }
        /// <summary>
        /// These properties share their names with VigilOSSettingsRoot's but default to an empty
        /// server and zeros. A value read here does not fall back to that class's defaults.
        /// </summary>
        public bool NTPTimeSyncEnabled { get; set; }
        public string NTPServer { get; set; } = "";
        public int NTPSyncInterval { get; set; }
        public int NTPSyncHour { get; set; }
        public int NTPSyncMinute { get; set; }
        public bool NetTimeSyncEnabled { get; set; }
        public string NetTimeServer { get; set; } = "";
        public int NetTimeSyncTime { get; set; }

    }
    public class VigilSubStreamSettings : VigilSettingsBase<VigilSubStreamSettings>
    {
        /// <summary>
        /// No sub-stream field has an initializer, so a new object is all zeros and false.
        /// </summary>
        public int Resolution { get; set; }
        public int CompressRatio { get; set; }
        public int Bitrate { get; set; }
        public int FPS { get; set; }
        public bool VBR { get; set; }
        public bool RestrictMaxBitrate { get; set; }
    }
    public class VigilUserAuditCriteria : VigilSettingsBase<VigilUserAuditCriteria>
    {
        /// <summary>
        /// ID and ReportID are plain ints, and nothing here keeps IDs unique within a criteria
        /// list.
        /// </summary>
        public int ID { get; set; }
        public bool Enabled { get; set; }
        public int ReportID { get; set; }
        public string Username { get; set; } = "";
        public string Groupname { get; set; } = "";
        /// <summary>
        /// CriteriaValue is a number paired with a CriteriaType. The type starts at its enum's zero
        /// value.
        /// </summary>
        public int CriteriaValue { get; set; } = 0;
        public EnumUserAuditCriteriaTimeSpan CriteriaType { get; set; }
    }
    public class VigilUserAuditSettings : VigilSettingsBase<VigilUserAuditSettings>
    {
        public bool Enabled { get; set; } = false;
        public int IdleTimeout { get; set; } = 60000;
        /// <summary>
        /// The yellow default sits below the green one, 80 against 100. Nothing here keeps that
        /// order if either value is changed.
        /// </summary>
        public int YellowThresholdPercent { get; set; } = 80;
        public int GreenThresholdPercent { get; set; } = 100;
        public bool RedGreenOnly { get; set; } = false;
        public bool ShowMonthlyPerformance { get; set; } = false;
        public List<VigilUserAuditCriteria> Criteria { get; set; } = new List<VigilUserAuditCriteria>();
    }
}
