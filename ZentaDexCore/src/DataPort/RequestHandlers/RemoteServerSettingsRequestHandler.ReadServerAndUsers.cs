/*
 * Builds the settings snapshot sent back for a remote settings request by copying values into four
 * caller-supplied root objects: server settings, media drives, COM ports, and users. The values
 * come from the live server settings in ServerContext, registry values under the
 * keyZENLELIX/keyVigilDVR keys, the user-audit and access-control tables, the DIO device
 * configuration, and the serial ports the OS reports. Each method only assigns fields and appends
 * to collections already held by its root, so those collections must exist before the call.
 * Nothing is cleared first, so filling the same root twice duplicates list entries. The methods
 * share no state with each other and can run in any order.
 */
using ATLVIGILLib;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Ports;
using ZentaDex.Core.DIO;
using ZentaDex.Core.Destinations;
using ZentaDex.Core.UserAuditing;
using ZentaDex.Core.Users;
using ZentaDex.Core.Utils;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.MediaDrives;
using ZentaDex.Settings.Configuration.ServerSettings;
using ZentaDex.Settings.Configuration.Users;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    internal partial class RemoteServerSettingsRequestHandler : RequestHandler
    {
        /// <summary>
        /// Fills the server-wide part of the snapshot. Most fields are copied straight from
        /// ServerContext.Settings. User audit, scheduled still shots, hard drive temperature, net
        /// time sync and input devices come from the registry. Where a registry read passes a
        /// fallback argument, that fallback is the value used when nothing is stored. Each list on
        /// the root (audit criteria, still-shot cameras, sequences, input devices) only has items
        /// added here, never replaced.
        /// </summary>
        private void AddServerSettings(ZentaDexSettingsRoot settings)
        {
            // server settings fields
            settings.SiteName = ServerContext.Settings.SiteName;
            settings.AllowAutoDetect = ServerContext.Settings.AllowAutoDetect;
            settings.UseClientAsMainInterface = ServerContext.Settings.UseClientAsMainInterface;
            settings.NetworkLogging = ServerContext.Settings.EnableLogging;
            settings.RedundantServer = ServerContext.Settings.IsSpareDVR;
            settings.Watchdog = ServerContext.Settings.Watchdog;
            settings.ScreenSaverTimeout = ServerContext.Settings.ScreenSaverTimeout;
            settings.ShowAcknowledgeableErrors = ServerContext.Settings.ShowAcknowledgeableError;

            // user audit settings
            settings.UserAuditSettings.Enabled = ServerContext.Settings.UsagePerformance;
            // The idle timeout, like the green threshold and the two flags below, is read from the
            // registry rather than from ServerContext, with 60000 passed as the fallback.
            settings.UserAuditSettings.IdleTimeout = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "UsagePerformanceIdleDwell", 60000);
            // The yellow threshold comes from UserAudit rather than from a direct registry read
            // like the neighbouring values.
            settings.UserAuditSettings.YellowThresholdPercent = UserAudit.GetUserAuditYellowThresholdPercent();

            int greenThreshold = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "UsagePerformanceYellowThreshold", 80);

            // Uses 80 as the fallback when the value is absent.
            settings.UserAuditSettings.GreenThresholdPercent = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "UsagePerformanceGreenThreshold", 80);
            settings.UserAuditSettings.RedGreenOnly = RegistryUtil.ReadBoolValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "UsagePerformanceRedGreenOnly", false);
            settings.UserAuditSettings.ShowMonthlyPerformance = RegistryUtil.ReadBoolValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "ShowMonthlyPerformance", false);

            // Converts each usage-criteria row into one criteria entry. The table is disposed when
            // the loop ends, and an empty table adds no criteria.
            using (DataTable table = UserAudit.GetUsageCriteriaAll())
            {
                foreach (DataRow dataRow in table.Rows)
                {
                    int id;
                    // criteria_idx may be null. A null index becomes 0, and the Enabled flag below
                    // treats that as a disabled criterion.
                    if (dataRow["criteria_idx"] is not DBNull)
                    {
                        // This is an unboxing cast, so the column must hold exactly a short. Any
                        // other boxed type throws InvalidCastException.
                        id = (short)dataRow["criteria_idx"];
                    }
                    else
                    {
                        id = 0;
                    }

                    // Unboxing casts again require exact column types: byte for report_idx and int
                    // for group_bit. Any non-zero group_bit marks the row as a group.
                    int reportId = (byte)dataRow["report_idx"];
                    bool isGroup = ((int)dataRow["group_bit"]) != 0;
                    // The single username column fills either Username or Groupname, depending on
                    // the group bit, and the other is set to an empty string. For example, a row
                    // with group_bit 1 and username "Managers" gives Groupname "Managers" and
                    // Username "".
                    string username = !isGroup ? (string)dataRow["username"] : "";
                    string groupname = isGroup ? (string)dataRow["username"] : "";
                    // A null value falls back to 0 and a null type falls back to an empty string,
                    // which then fails the enum parse below.
                    int criteriaValue = dataRow["criteria_val"] is not DBNull ? (int)dataRow["criteria_val"] : 0;
                    string criteriaTypeString = dataRow["criteria_type"] is not DBNull ? (string)dataRow["criteria_type"] : "";
                    // If the text does not name an EnumUserAuditCriteriaTimeSpan member, the out
                    // value is null and the cast below falls back to the enum value 0.
                    Enum.TryParse(typeof(EnumUserAuditCriteriaTimeSpan), criteriaTypeString, out object criteriaType);

                    // Enabled is true only for a positive criteria index. A null index (turned
                    // into 0 above) or a non-positive stored index gives a disabled entry that is
                    // still added to the list.
                    VigilUserAuditCriteria uaCriteria = new VigilUserAuditCriteria()
                    {
                        Enabled = id > 0,
                        ID = id,
                        ReportID = reportId,
                        Username = username,
                        Groupname = groupname,
                        CriteriaValue = criteriaValue,
                        CriteriaType = (EnumUserAuditCriteriaTimeSpan)(criteriaType ?? 0),
                    };
                    settings.UserAuditSettings.Criteria.Add(uaCriteria);
                }
            }

            // ip ports
            settings.IPPortSettings.DataPortEnabled = ServerContext.Settings.IPPortDataEnabled;
            // Each port number is paired with its own enabled flag and copied unchanged. No range
            // or uniqueness check is made here.
            settings.IPPortSettings.DataPort = ServerContext.Settings.IPPortData;
            settings.IPPortSettings.LivePortEnabled = ServerContext.Settings.IPPortLiveEnabled;
            settings.IPPortSettings.LivePort = ServerContext.Settings.IPPortLive;
            settings.IPPortSettings.PlaybackPortEnabled = ServerContext.Settings.IPPortPlaybackEnabled;
            settings.IPPortSettings.PlaybackPort = ServerContext.Settings.IPPortPlayback;
            settings.IPPortSettings.RemoteUpdatePortEnabled = ServerContext.Settings.IPPortRemoteUpdatesEnabled;
            settings.IPPortSettings.RemoteUpdatePort = ServerContext.Settings.IPPortRemoteUpdates;
            settings.IPPortSettings.CameraControlPortEnabled = ServerContext.Settings.IPPortCameraControlEnabled;
            settings.IPPortSettings.CameraControlPort = ServerContext.Settings.IPPortCameraControl;
            settings.IPPortSettings.RemoteRegisterPortEnabled = ServerContext.Settings.IPPortRemoteRegEnabled;
            settings.IPPortSettings.RemoteRegisterPort = ServerContext.Settings.IPPortRemoteReg;
            settings.IPPortSettings.SmartSearchPortEnabled = ServerContext.Settings.IPPortSmartSearchEnabled;
            settings.IPPortSettings.SmartSearchPort = ServerContext.Settings.IPPortSmartSearch;
            settings.IPPortSettings.ChatPortEnabled = ServerContext.Settings.IPPortChatEnabled;
            settings.IPPortSettings.ChatPort = ServerContext.Settings.IPPortChat;
            settings.IPPortSettings.HTTPPortEnabled = ServerContext.Settings.IPPortHTTPEnabled;
            settings.IPPortSettings.HTTPPort = ServerContext.Settings.IPPortHTTP;
            settings.IPPortSettings.RemoteWebBrowserPortEnabled = ServerContext.Settings.IPPortWebBrowserEnabled;
            settings.IPPortSettings.RemoteWebBrowserPort = ServerContext.Settings.IPPortWebBrowser;
            settings.IPPortSettings.HTTPMaxThroughput = ServerContext.Settings.HTTPThroughput;
            settings.IPPortSettings.HTTPSOnly = ServerContext.Settings.HTTPSOnlyEnabled;

            // Plain one-to-one copies from the live settings follow. The target names do not
            // always match the source names, so the source property on the right is the authority
            // for each value.
            settings.RunSentinel = ServerContext.Settings.RunSentinel;
            settings.SentinelFootageCheckEnabled = ServerContext.Settings.SentinelFootageCheckEnabled;
            settings.SentinelFootageCheckThreshold = ServerContext.Settings.SentinelFootageCheckThreshold;
            settings.KioskModeEnabled = ServerContext.Settings.KioskModeEnabled;
            settings.DisableClientMinMaxButtons = ServerContext.Settings.DisableClientMinMaxButtons;

            // Auto logon is judged only by whether AutoLogon.dat exists in the application folder.
            // The file's content is not read.
            settings.AutoLogonEnabled = File.Exists(Path.Combine(Global.GetAppPath(), "AutoLogon.dat"));

            settings.InactivityLogOffSettings.Timeout = ServerContext.Settings.AutoLogoffTimeout;
            settings.InactivityLogOffSettings.RelogonEnabled = ServerContext.Settings.ExtendLogonEnabled;
            settings.InactivityLogOffSettings.RelogonUsername = ServerContext.Settings.ExtendLogonUserName;
            settings.InactivityLogOffSettings.RelogonPassword = ServerContext.Settings.ExtendLogonPassword;

            settings.LogonLimitEnabled = ServerContext.Settings.EnableLogonLimit;

            settings.RebootEnabled = ServerContext.Settings.RebootEnabled;
            settings.RebootDayEnabled = ServerContext.Settings.RebootDayEnabled;
            settings.RebootHourEnabled = ServerContext.Settings.RebootHourEnabled;
            settings.RebootPeriod = ServerContext.Settings.RebootPeriod;
            settings.RebootPeriodInterval = (int)ServerContext.Settings.RebootPeriodInterval;
            settings.RebootDay = ServerContext.Settings.RebootDay;
            settings.RebootHour = ServerContext.Settings.RebootHour;

            settings.LimitSearchToOneDay = ServerContext.Settings.LimitSearchToOneDay;
            settings.QuickRetrieveShortIntervals = ServerContext.Settings.QuickRetrieveLongIntervals;

            settings.RealTimeVideoAuthentication = ServerContext.Settings.RealTimeVideoAuthentication;
            settings.DisplayPOSDataOSD = ServerContext.Settings.DisplayPOSDataOSD;

            settings.AlarmPlaybackPreEvent = ServerContext.Settings.AlarmPlaybackPreEvent;
            settings.AlarmPlaybackPostEvent = ServerContext.Settings.AlarmPlaybackPostEvent;

            settings.ExportAuditing = ServerContext.Settings.ExportAuditing;
            settings.ExportAuditFileDir = ServerContext.Settings.ExportAuditFileDir;

            settings.ACCameras = ServerContext.Settings.ACCameras;
            settings.NTSCCameras = ServerContext.Settings.NTSCCameras;

            // The stored camera list is a semicolon-separated string. Empty pieces are dropped and
            // whitespace is trimmed. For example, "1; 3;;x" yields "1", "3" and "x".
            string[] cameranums = RegistryUtil.ReadStringValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "Cameras", "").Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            foreach (string cameranum in cameranums)
            {
                // Entries that are not integers are skipped without error. Continuing the example,
                // only 1 and 3 are added.
                if (int.TryParse(cameranum, out int camnum))
                {
                    settings.ScheduledStillShotsSettings.Cameras.Add(camnum);
                }
            }

            // The caption flags are integer fields. Any non-zero value maps to true, so 1 gives
            // true and 0 gives false. The font size and offsets are copied unchanged.
            HikCaptionSettings captionSettings = ServerContext.Settings.HikCaptionSettings;
            settings.CaptionSettings.ShowCameraName = captionSettings.bShowCameraName != 0;
            settings.CaptionSettings.ShowTimestamp = captionSettings.bShowTimestamp != 0;
            settings.CaptionSettings.ShowSiteName = captionSettings.bShowSiteName != 0;
            settings.CaptionSettings.ShowMonitorNumber = captionSettings.bShowMonitorNumber != 0;
            settings.CaptionSettings.Transparent = captionSettings.bTransparent != 0;
            settings.CaptionSettings.InvertColor = captionSettings.bInvertColor != 0;
            settings.CaptionSettings.FontSize = captionSettings.nFontSize;
            settings.CaptionSettings.CameraNameOffsetX = captionSettings.nCameraNameOffsetX;
            settings.CaptionSettings.CameraNameOffsetY = captionSettings.nCameraNameOffsetY;
            settings.CaptionSettings.TimestampOffsetX = captionSettings.nTimestampOffsetX;
            settings.CaptionSettings.TimestampOffsetY = captionSettings.nTimestampOffsetY;

            // The stored integers are cast straight to the enum types. A value with no matching
            // enum member is kept as an unnamed enum value rather than rejected.
            settings.ScheduledStillShotsSettings.ImageSize = (EnumScheduledStillShotsImageSize)RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "ImageSize");
            settings.ScheduledStillShotsSettings.ScheduleType = (EnumScheduledStillShotsScheduleType)RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "ScheduleType");
            string timeString = RegistryUtil.ReadStringValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "TimeOfDay");
            // When the stored text is missing or unparsable, TryParse leaves timeOfDay at
            // TimeSpan.Zero, so the schedule time becomes midnight.
            TimeSpan.TryParse(timeString, out TimeSpan timeOfDay);
            settings.ScheduledStillShotsSettings.TimeOfDay = timeOfDay;
            settings.ScheduledStillShotsSettings.DayOfWeek = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "DayOfWeek", 0);
            // Fallbacks here are 0 for the day of week and 1 for the interval.
            settings.ScheduledStillShotsSettings.Interval = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "Interval", 1);

            settings.ScheduledStillShotsSettings.EmailSettings.Enabled = RegistryUtil.ReadBoolValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "EmailEnabled", false);
            settings.ScheduledStillShotsSettings.EmailSettings.FromAddress = RegistryUtil.ReadStringValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "EmailFromAddress");
            settings.ScheduledStillShotsSettings.EmailSettings.FromName = RegistryUtil.ReadStringValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "EmailFromName");
            settings.ScheduledStillShotsSettings.EmailSettings.Subject = RegistryUtil.ReadStringValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "EmailSubject");
            settings.ScheduledStillShotsSettings.EmailSettings.Body = RegistryUtil.ReadStringValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "EmailBody");

            settings.ScheduledStillShotsSettings.FTPEnabled = RegistryUtil.ReadBoolValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "FTPEnabled", false);
            settings.ScheduledStillShotsSettings.FTPAddress = RegistryUtil.ReadStringValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "FTPAddress");
            // The FTP port falls back to 21 and the timeout falls back to 30 seconds.
            settings.ScheduledStillShotsSettings.FTPPort = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "FTPPort", 21);
            settings.ScheduledStillShotsSettings.FTPUseSSL = RegistryUtil.ReadBoolValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "FTPUseSSL");
            settings.ScheduledStillShotsSettings.FTPUsername = RegistryUtil.ReadStringValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "FTPUsername");
            // The FTP password is the only value in this group read through the encrypted-string
            // reader. The other FTP strings are read as plain registry strings.
            settings.ScheduledStillShotsSettings.FTPPassword = RegistryUtil.ReadEncryptedStringValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "FTPPassword");
            settings.ScheduledStillShotsSettings.FTPPath = RegistryUtil.ReadStringValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "FTPPath");
            settings.ScheduledStillShotsSettings.FTPTimeoutSeconds = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\ScheduledStillShots", "FTPTimeoutSeconds", 30);

            settings.RapidStreamOnLive = ServerContext.Settings.IsAllowRapidStreamOnLive;
            settings.RapidStreamOnPlayback = ServerContext.Settings.ReduceResolutionForClient;
            settings.RapidStreamMaxCPU = ServerContext.Settings.ReduceResolutionMaxCPU;
            settings.MaxLiveConnections = ServerContext.Settings.MaxLive;
            settings.MaxPlaybackConnections = ServerContext.Settings.MaxPlayback;
            settings.MaxDefaultConnections = ServerContext.Settings.MaxDefaultConnections;

            // Adds one sequence entry per monitor index from 0 to MaxMonitors - 1.
            // SequenceEnabled, SequenceCameras and SequenceDwells are all indexed by that monitor
            // number.
            for (int i = 0; i < ServerContext.Master.MaxMonitors; i++)
            {
                VigilSequenceSettings seqSetting = new()
                {
                    Monitor = i,
                    Enabled = ServerContext.Settings.SequenceEnabled[i]
                };
                // A monitor with a null camera array still gets a sequence entry, just with an
                // empty camera list.
                int[] cameras = ServerContext.Settings.SequenceCameras[i];
                if (cameras != null)
                {
                    // Dwells are paired with cameras by position, so the dwell array must be at
                    // least as long as the camera array. For example, cameras {4, 7} with dwells
                    // {5, 10} give the pairs (4, 5) and (7, 10).
                    int[] dwells = ServerContext.Settings.SequenceDwells[i];
                    // GetUpperBound(0) is Length - 1, so the inclusive bound visits every camera
                    // once.
                    for (int j = 0; j <= cameras.GetUpperBound(0); j++)
                    {
                        seqSetting.Cameras.Add(new VigilSequenceCamera()
                        {
                            CameraNumber = cameras[j],
                            Dwell = dwells[j],
                        });
                    }
                }
                settings.SequenceSettings.Add(seqSetting);
            }

            settings.PCIBandwidth = ServerContext.Settings.PCIBandwidth;
            settings.MaxTotalIPCameraFPS = ServerContext.Settings.MaxTotalIPCameraFPS;
            settings.UseDirectDraw = ServerContext.Settings.UseDirectDraw;
            settings.DetectMotionOnSubStream = ServerContext.Settings.DetectMotionOnSubStream;

            // Both hard-drive temperature values come from the registry, with fallbacks of false
            // and 65.
            settings.CheckHardDriveTemperature = RegistryUtil.ReadBoolValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "HardDriveTemperatureCheckEnabled", false);
            settings.HardDriveTemperatureThreshold = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "HardDriveTemperatureThreshold", 65);

            settings.NTPTimeSyncEnabled = ServerContext.Settings.NTPEnabled;
            settings.NTPServer = ServerContext.Settings.NTPServer;
            settings.NTPSyncInterval = ServerContext.Settings.NTPSyncFrequence;
            settings.NTPSyncHour = ServerContext.Settings.NTPSyncHour;
            settings.NTPSyncMinute = ServerContext.Settings.NTPSyncMinute;
            // The NTP values above come from ServerContext, but the net time values here are read
            // from the registry, with fallbacks of false, an empty string and 0.
            settings.NetTimeSyncEnabled = RegistryUtil.ReadBoolValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "NetTimeSyncEnabled", false);
            settings.NetTimeServer = RegistryUtil.ReadStringValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "NetTimeServer", "");
            settings.NetTimeSyncTime = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "NetTimeSyncTime", 0);

            settings.ScavengerThresholdPercentage = ServerContext.Settings.ScavengerThresholdPercentage;
            settings.MaxLockedFootagePercent = ServerContext.Settings.MaxLockedFootagePercent;

            // NumDevices sets how many Device{n} subkeys are read under the input device key. For
            // example, a count of 2 reads Device0 and Device1. A count of 0 adds no input devices.
            int numInputDevices = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\{RegConst.keyInputDevice}", "NumDevices", 0);
            for (int inputDeviceNum = 0; inputDeviceNum < numInputDevices; inputDeviceNum++)
            {
                settings.InputDevices.Add(new VigilInputDevice()
                {
                    Type = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\{RegConst.keyInputDevice}\\Device{inputDeviceNum}", "Type", 0),
                    COMPort = RegistryUtil.ReadIntValue(RegConst.keyZENLELIX, $"{RegConst.keyVigilDVR}\\{RegConst.keyInputDevice}\\Device{inputDeviceNum}", "COMPort"),
                });
            }

            // The sub-stream flags are integer fields, and any non-zero value maps to true.
            tagSubStreamSettings subSetting = ServerContext.Settings.SubStreamSettings;
            settings.SubStreamSettings.Resolution = subSetting.nResolution;
            settings.SubStreamSettings.CompressRatio = subSetting.nCompressRatio;
            settings.SubStreamSettings.Bitrate = subSetting.nBitrate;
            settings.SubStreamSettings.FPS = subSetting.nFPS;
            settings.SubStreamSettings.VBR = subSetting.bVBR != 0;
            settings.SubStreamSettings.RestrictMaxBitrate = subSetting.bRestrictMaxBitrate != 0;

            settings.CustomizedGOPInterval = ServerContext.Settings.HikCustomizedGOP;
            settings.NonRealTimeCapture = ServerContext.Settings.HikNonRealTime;

            // The EasyLink structure fills VigilConnectSettings, converting its non-zero flags to
            // booleans.
            tagEasyLinkSettings elSettings = ServerContext.Settings.EasyLinkSettings;
            settings.VigilConnectSettings.Enabled = elSettings.bEnable != 0;
            settings.VigilConnectSettings.Alias = elSettings.bstrAlias;
            settings.VigilConnectSettings.ManualPorts = elSettings.bManual != 0;
            // Manual port slots are mapped by fixed position: index 0 is Data through index 9 is
            // RemoteWeb. nManualPorts therefore needs at least 10 elements, and reordering these
            // lines would mislabel the ports.
            settings.VigilConnectSettings.ManualPortMappings["Data"] = elSettings.nManualPorts[0];
            settings.VigilConnectSettings.ManualPortMappings["Live"] = elSettings.nManualPorts[1];
            settings.VigilConnectSettings.ManualPortMappings["Playback"] = elSettings.nManualPorts[2];
            settings.VigilConnectSettings.ManualPortMappings["RemoteUpdate"] = elSettings.nManualPorts[3];
            settings.VigilConnectSettings.ManualPortMappings["CameraControl"] = elSettings.nManualPorts[4];
            settings.VigilConnectSettings.ManualPortMappings["RemoteRegister"] = elSettings.nManualPorts[5];
            settings.VigilConnectSettings.ManualPortMappings["SmartSearch"] = elSettings.nManualPorts[6];
            settings.VigilConnectSettings.ManualPortMappings["Chat"] = elSettings.nManualPorts[7];
            settings.VigilConnectSettings.ManualPortMappings["HTTP"] = elSettings.nManualPorts[8];
            settings.VigilConnectSettings.ManualPortMappings["RemoteWeb"] = elSettings.nManualPorts[9];

            settings.ChangeUserPasswordEnabled = ServerContext.Settings.IsChangeUserPasswordPeriodically;
            settings.ChangeUserPasswordDays = ServerContext.Settings.ChangeUserPasswordPerDays;
            settings.UserLoginAttemptsRetentionEnabled = ServerContext.Settings.IsRententionAuditLoginAttempts;
            settings.UserLoginAttemptsRetentionMonths = ServerContext.Settings.RetentionLoginAuditMonths;
            settings.OffsiteBackupEnabled = ServerContext.Settings.OffsiteBackupEnabled;
            settings.OffsiteBackupPath = ServerContext.Settings.OffsiteBackupPath;
            settings.OffsiteBackupInput = ServerContext.Settings.OffsiteBackupInput;
            settings.OffsiteBackupPreTimer = ServerContext.Settings.OffsiteBackupPreTimer;
            settings.OffsiteBackupPostTimer = ServerContext.Settings.OffsiteBackupPostTimer;
        }

        /// <summary>
        /// Copies every destination loaded from the registry into the media drives root.
        /// PartitionPriorityPOS is set to true when at least one destination has a positive POS
        /// reservation.
        /// </summary>
        private void AddMediaDrivesSettings(VigilMediaDrivesRoot settings)
        {
            bool anyPOS = false;
            // The destinations are keyed by string, and only the values are used, each one
            // becoming one VigilDestination.
            Dictionary<string, Destination> destinations = DestinationsHelper.LoadDestinations(RegConst.keyZENLELIX, RegConst.keyVigilDVR);
            foreach (Destination destination in destinations.Values)
            {
                // The destination and drive type numbers are cast directly to the matching enum
                // types without validation.
                settings.Destinations.Add(new VigilDestination()
                {
                    Name = destination.Name,
                    Type = (EnumDestinationType)destination.DestinationType,
                    DriveType = (EnumDriveType)destination.DriveType,
                    Path = destination.Path,
                    RootPath = destination.RootPath,
                    AlarmReserved = destination.AlarmReserved,
                    PosReserved = destination.PosReserved,
                    IncludeFilePaths = destination.IncludeFilePaths,
                    IncludeAuditLog = destination.IncludeAuditLog,
                    IncludeExportAudit = destination.IncludeExportAudit,
                    RememberSelectionState = destination.RememberSelectionState,
                });
                if (destination.PosReserved > 0)
                {
                    anyPOS = true;
                }
            }
            // With no destinations, or none with a positive POS reservation, the flag is false.
            settings.PartitionPriorityPOS = anyPOS;
        }

        /// <summary>
        /// Lists COM ports from two sources in turn. First come DIO devices that have a non-zero
        /// pseudo COM port, then every OS serial port named COM followed by a number. The line
        /// settings for both come from the COM arrays in ServerContext, indexed by port number.
        /// </summary>
        private void AddCOMPortSettings(VigilCOMPortsRoot settings)
        {
            // The DIO device list is loaded from the registry path under keyVigilDVR and keyDIO
            // before it is read.
            DIOSettings DIOSettings = new DIOSettings();
            DIOSettings.LoadSettings($"{RegConst.keyVigilDVR}\\{RegConst.keyDIO}");
            DIOInfo[] DIODevices = DIOSettings.GetDeviceList();

            // This counter gives each DIO device whose pseudo port is -128 its own number. It
            // starts at -128 and decrements after each use, so three such devices are numbered
            // -128, -129 and -130 in the order they are listed.
            int pseudoCommPort = -128;
            foreach (DIOInfo DIODevice in DIODevices)
            {
                // Devices with a pseudo port of 0 are left out of the list entirely.
                if (DIODevice.PseudoCommPort != 0)
                {
                    VigilCOMPort comPort = new VigilCOMPort()
                    {
                        Baud = (int)ServerContext.Settings.COMBaudRate[(int)DIODevice.PseudoCommPort],
                        DataBits = (EnumCOMDataBits)ServerContext.Settings.COMDataBit[(int)DIODevice.PseudoCommPort],
                        StopBits = (EnumCOMStopBits)ServerContext.Settings.COMStopBits[(int)DIODevice.PseudoCommPort],
                        Parity = (EnumCOMParity)ServerContext.Settings.COMParity[(int)DIODevice.PseudoCommPort],
                        Name = DIODevice.SerialPortName,
                        DIOType = (int)DIODevice.DeviceType
                    };
                    // The serial settings above are looked up with the device's own pseudo port
                    // number. Only the reported Number is replaced by the counter value when that
                    // port is -128. Any other non-zero pseudo port is reported as it is.
                    if ((int)DIODevice.PseudoCommPort == -128)
                    {
                        comPort.Number = pseudoCommPort;
                        pseudoCommPort--;
                    }
                    else
                    {
                        comPort.Number = (int)DIODevice.PseudoCommPort;
                    }

                    settings.COMPorts.Add(comPort);
                }
            }

            // Every name the OS reports is tried. Names that pass the check below are added after
            // the DIO entries.
            var PortNames = SerialPort.GetPortNames();
            foreach(var portName in PortNames)
            {
                // The "COM" prefix is skipped and the rest must parse as an integer. For example,
                // "COM12" gives 12. A name without the prefix or with a non-numeric suffix is
                // ignored.
                if(portName.StartsWith("COM") && int.TryParse(portName.AsSpan(3), out int portNumber))
                {
                    VigilCOMPort comPort = new VigilCOMPort()
                    {
                        Name = portName,
                        Number = portNumber,
                        Baud = (int)ServerContext.Settings.COMBaudRate[portNumber],
                        DataBits = (EnumCOMDataBits)ServerContext.Settings.COMDataBit[portNumber],
                        StopBits = (EnumCOMStopBits)ServerContext.Settings.COMStopBits[portNumber],
                        Parity = (EnumCOMParity)ServerContext.Settings.COMParity[portNumber],
                    };

                    settings.COMPorts.Add(comPort);
                }
            }

        }

        /// <summary>
        /// Copies the access-control users, groups, user-to-group links and group permissions into
        /// the users root. It also copies the VCM-managed flag and the fail-safe administrator
        /// credentials from the registry.
        /// </summary>
        private void AddUsersSettings(VigilUsersRoot settings)
        {
            settings.UsersManagedByVCM = RegistryUtil.ReadBoolValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "UsersManagedByVCM", false);

            // Each user row supplies the account username and the binary password hash, which must
            // be a byte array.
            using (DataTable utable = AccessControl.AccessControlGet("Users", "", ""))
            {
                foreach (DataRow urow in utable.Rows)
                {
                    // The password is sent as the hex text of the stored hash, and PasswordHashed
                    // tells the receiver that it is a hash rather than a plain password.
                    settings.Users.Add(new VigilUser()
                    {
                        Username = (string)urow["account_username"],
                        Password = Global.BinToHex((byte[])urow["account_hashpass"]),
                        PasswordHashed = true,
                    });
                }
            }

            // Adds one group name per row, without checking for duplicates.
            using (DataTable gtable = AccessControl.AccessControlGet("Groups", "", ""))
            {
                foreach (DataRow grow in gtable.Rows)
                {
                    settings.Groups.Add((string)grow["groupname"]);
                }
            }

            // Builds a map from each username to its group names. The first row for a user creates
            // that user's list, and later rows append to it. Duplicate rows produce duplicate
            // entries.
            using (DataTable ugtable = AccessControl.AccessControlGet("UserGroup", "", ""))
            {
                foreach (DataRow ugrow in ugtable.Rows)
                {
                    string username = (string)ugrow["username"];
                    // The key check keeps an existing list from being replaced when a user appears
                    // in several rows.
                    if (!settings.UserGroups.ContainsKey(username))
                    {
                        settings.UserGroups[username] = new List<string>();
                    }
                    settings.UserGroups[username].Add((string)ugrow["groupname"]);
                }
            }

            // Builds a map from each group name to its permission ids, grouped the same way as the
            // user-group map. Each permission_id must be a boxed int.
            using (DataTable gptable = AccessControl.AccessControlGet("GroupPermission", "", ""))
            {
                foreach (DataRow gprow in gptable.Rows)
                {
                    string groupname = (string)gprow["groupname"];
                    if (!settings.GroupPermissions.ContainsKey(groupname))
                    {
                        settings.GroupPermissions[groupname] = new List<int>();
                    }
                    settings.GroupPermissions[groupname].Add((int)gprow["permission_id"]);
                }
            }

            // Both fail-safe values are read through the encrypted-string reader, with an empty
            // string passed as the fallback.
            settings.FailSafeAdministratorUsername = RegistryUtil.ReadEncryptedStringValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "FailsafeAdminUsername", "");
            settings.FailSafeAdministratorPassword = RegistryUtil.ReadEncryptedStringValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "FailsafeAdminPassword", "");
        }
    }
}
