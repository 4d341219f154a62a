/*
 * Holds the internal GetServerSettings and SetServerSettings entry points and the step that saves
 * a full settings object. SaveServerSettings copies values from a ZentaDexSettingsRoot into
 * properties of ServerContext.Settings, into UserAudit's store and into registry values under the
 * DVR key, and it may delete the auto logon file. Grouped settings (captions, sub-stream,
 * EasyLink) are read from the server, changed field by field and written back whole, so fields the
 * root doesn't carry keep their current values. Sequences are rewritten only for the monitors the
 * root lists.
 */
using ATLVIGILLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ZentaDex.Core.UserAuditing;
using ZentaDex.Core.Users;
using ZentaDex.Core.Utils;
using ZentaDex.Settings.Configuration.ServerSettings;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    internal partial class RemoteServerSettingsRequestHandler : RequestHandler
    {
        // Entry points for the eGetServerSettings and eSetServerSettings commands, which answer as
        // the GETSERVERSETTINGS and SETSERVERSETTINGS operators do.
        internal bool GetServerSettings() => GetServerSettingsResponse();

        /// <summary>
        /// Like GetServerSettings, its bool is the only success signal.
        /// GetServerSettingsRequestHandler shows a caller turning that value into Result OK or
        /// FAIL.
        /// </summary>
        internal bool SetServerSettings() => SetServerSettingsResponse();

        /// <summary>
        /// Writes back every value AddServerSettings reads, to the same settings and registry
        /// values.
        /// </summary>
        private void SaveServerSettings(ZentaDexSettingsRoot settings)
        {
            // server settings fields
            ServerContext.Settings.SiteName = settings.SiteName;
            ServerContext.Settings.AllowAutoDetect = settings.AllowAutoDetect;
            ServerContext.Settings.UseClientAsMainInterface = settings.UseClientAsMainInterface;
            // Root names and settings names differ here: NetworkLogging feeds EnableLogging, and
            // RedundantServer feeds IsSpareDVR.
            ServerContext.Settings.EnableLogging = settings.NetworkLogging;
            ServerContext.Settings.IsSpareDVR = settings.RedundantServer;
            ServerContext.Settings.Watchdog = settings.Watchdog;
            ServerContext.Settings.ScreenSaverTimeout = settings.ScreenSaverTimeout;
            ServerContext.Settings.ShowAcknowledgeableError = settings.ShowAcknowledgeableErrors;

            // user audit settings; a criterion with an ID exists in the database already
            List<UserAuditCriteria> criteria = settings.UserAuditSettings.Criteria.Select(c => new UserAuditCriteria()
            {
                Exists = c.ID > 0,
                IsGroup = !string.IsNullOrEmpty(c.Groupname),
                UserOrGroup = !string.IsNullOrEmpty(c.Groupname) ? c.Groupname : c.Username,
                Enabled = c.Enabled,
                ReportIdx = c.ReportID,
                IDX = c.ID,
                CriteriaValue = c.CriteriaValue,
                TimeSpan = (int)c.CriteriaType,
            }).ToList();
            // The whole criteria list goes to UserAudit in one call with the audit flags and
            // thresholds. In the list built above, a criterion with a group name is saved as a
            // group and its user name is dropped. An ID of 0 or less marks it as new, and
            // CriteriaType is stored as its integer in TimeSpan.
            UserAudit.SaveUserAuditSettings(ServerContext, settings.UserAuditSettings.Enabled, criteria, settings.UserAuditSettings.IdleTimeout,
                settings.UserAuditSettings.YellowThresholdPercent, settings.UserAuditSettings.GreenThresholdPercent,
                settings.UserAuditSettings.RedGreenOnly, settings.UserAuditSettings.ShowMonthlyPerformance);

            // ip ports
            ServerContext.Settings.IPPortDataEnabled = settings.IPPortSettings.DataPortEnabled;
            ServerContext.Settings.IPPortData = settings.IPPortSettings.DataPort;
            ServerContext.Settings.IPPortLiveEnabled = settings.IPPortSettings.LivePortEnabled;
            ServerContext.Settings.IPPortLive = settings.IPPortSettings.LivePort;
            ServerContext.Settings.IPPortPlaybackEnabled = settings.IPPortSettings.PlaybackPortEnabled;
            ServerContext.Settings.IPPortPlayback = settings.IPPortSettings.PlaybackPort;
            // The root's RemoteUpdatePort, RemoteRegisterPort and RemoteWebBrowserPort feed
            // IPPortRemoteUpdates, IPPortRemoteReg and IPPortWebBrowser. Each flag is set before
            // its port.
            ServerContext.Settings.IPPortRemoteUpdatesEnabled = settings.IPPortSettings.RemoteUpdatePortEnabled;
            ServerContext.Settings.IPPortRemoteUpdates = settings.IPPortSettings.RemoteUpdatePort;
            ServerContext.Settings.IPPortCameraControlEnabled = settings.IPPortSettings.CameraControlPortEnabled;
            ServerContext.Settings.IPPortCameraControl = settings.IPPortSettings.CameraControlPort;
            ServerContext.Settings.IPPortRemoteRegEnabled = settings.IPPortSettings.RemoteRegisterPortEnabled;
            ServerContext.Settings.IPPortRemoteReg = settings.IPPortSettings.RemoteRegisterPort;
            ServerContext.Settings.IPPortSmartSearchEnabled = settings.IPPortSettings.SmartSearchPortEnabled;
            ServerContext.Settings.IPPortSmartSearch = settings.IPPortSettings.SmartSearchPort;
            ServerContext.Settings.IPPortChatEnabled = settings.IPPortSettings.ChatPortEnabled;
            ServerContext.Settings.IPPortChat = settings.IPPortSettings.ChatPort;
            ServerContext.Settings.IPPortHTTPEnabled = settings.IPPortSettings.HTTPPortEnabled;
            ServerContext.Settings.IPPortHTTP = settings.IPPortSettings.HTTPPort;
            ServerContext.Settings.IPPortWebBrowserEnabled = settings.IPPortSettings.RemoteWebBrowserPortEnabled;
            ServerContext.Settings.IPPortWebBrowser = settings.IPPortSettings.RemoteWebBrowserPort;
            // HTTPMaxThroughput and HTTPSOnly come from IPPortSettings too, but they are not port
            // pairs.
            ServerContext.Settings.HTTPThroughput = settings.IPPortSettings.HTTPMaxThroughput;
            ServerContext.Settings.HTTPSOnlyEnabled = settings.IPPortSettings.HTTPSOnly;

            ServerContext.Settings.RunSentinel = settings.RunSentinel;
            ServerContext.Settings.SentinelFootageCheckEnabled = settings.SentinelFootageCheckEnabled;
            ServerContext.Settings.SentinelFootageCheckThreshold = settings.SentinelFootageCheckThreshold;
            ServerContext.Settings.KioskModeEnabled = settings.KioskModeEnabled;
            ServerContext.Settings.DisableClientMinMaxButtons = settings.DisableClientMinMaxButtons;

            // Auto logon is read from the presence of its file. Turning it off deletes the file;
            // turning it on needs the credentials, which the integrity command SaveAutoLogon sets.
            if (!settings.AutoLogonEnabled && File.Exists(Path.Combine(Global.GetAppPath(), AutoLogon.AUTO_LOGON_FILE)))
            {
                // Only deletion happens here. With AutoLogonEnabled true nothing changes, and when
                // the file is missing nothing is done.
                AutoLogon.DeleteAutoLogon();
            }

            // The inactivity settings feed the AutoLogoff and ExtendLogon properties, so Relogon
            // in the root is the extended logon here.
            ServerContext.Settings.AutoLogoffTimeout = settings.InactivityLogOffSettings.Timeout;
            ServerContext.Settings.ExtendLogonEnabled = settings.InactivityLogOffSettings.RelogonEnabled;
            ServerContext.Settings.ExtendLogonUserName = settings.InactivityLogOffSettings.RelogonUsername;
            ServerContext.Settings.ExtendLogonPassword = settings.InactivityLogOffSettings.RelogonPassword;

            ServerContext.Settings.EnableLogonLimit = settings.LogonLimitEnabled;

            ServerContext.Settings.RebootEnabled = settings.RebootEnabled;
            ServerContext.Settings.RebootDayEnabled = settings.RebootDayEnabled;
            ServerContext.Settings.RebootHourEnabled = settings.RebootHourEnabled;
            ServerContext.Settings.RebootPeriod = settings.RebootPeriod;
            // The cast keeps the number as it is, since a C# enum cast accepts values that have no
            // named member.
            ServerContext.Settings.RebootPeriodInterval = (eRebootInterval)settings.RebootPeriodInterval;
            ServerContext.Settings.RebootDay = settings.RebootDay;
            ServerContext.Settings.RebootHour = settings.RebootHour;

            ServerContext.Settings.LimitSearchToOneDay = settings.LimitSearchToOneDay;
            ServerContext.Settings.QuickRetrieveLongIntervals = settings.QuickRetrieveShortIntervals;

            ServerContext.Settings.RealTimeVideoAuthentication = settings.RealTimeVideoAuthentication;
            ServerContext.Settings.DisplayPOSDataOSD = settings.DisplayPOSDataOSD;

            ServerContext.Settings.AlarmPlaybackPreEvent = settings.AlarmPlaybackPreEvent;
            ServerContext.Settings.AlarmPlaybackPostEvent = settings.AlarmPlaybackPostEvent;

            ServerContext.Settings.ExportAuditing = settings.ExportAuditing;
            ServerContext.Settings.ExportAuditFileDir = settings.ExportAuditFileDir;

            ServerContext.Settings.ACCameras = settings.ACCameras;
            ServerContext.Settings.NTSCCameras = settings.NTSCCameras;

            // Still shot values sit under a ScheduledStillShots subkey of the DVR key. Cameras is
            // written as one semicolon-joined string, so a list of 1, 4 and 7 becomes "1;4;7".
            string stillShotsKey = $"{RegConst.keyVigilDVR}\\ScheduledStillShots";
            VigilScheduledStillShotsSettings stillShots = settings.ScheduledStillShotsSettings;
            RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, stillShotsKey, "Cameras", string.Join(";", stillShots.Cameras));

            // Each flag is set to 1 or 0 from the root's booleans, and the whole value is assigned
            // back at the end of the group. Caption fields not set here keep what they held.
            HikCaptionSettings captionSettings = ServerContext.Settings.HikCaptionSettings;
            captionSettings.bShowCameraName = settings.CaptionSettings.ShowCameraName ? 1 : 0;
            captionSettings.bShowTimestamp = settings.CaptionSettings.ShowTimestamp ? 1 : 0;
            captionSettings.bShowSiteName = settings.CaptionSettings.ShowSiteName ? 1 : 0;
            captionSettings.bShowMonitorNumber = settings.CaptionSettings.ShowMonitorNumber ? 1 : 0;
            captionSettings.bTransparent = settings.CaptionSettings.Transparent ? 1 : 0;
            captionSettings.bInvertColor = settings.CaptionSettings.InvertColor ? 1 : 0;
            captionSettings.nFontSize = settings.CaptionSettings.FontSize;
            captionSettings.nCameraNameOffsetX = settings.CaptionSettings.CameraNameOffsetX;
            captionSettings.nCameraNameOffsetY = settings.CaptionSettings.CameraNameOffsetY;
            captionSettings.nTimestampOffsetX = settings.CaptionSettings.TimestampOffsetX;
            captionSettings.nTimestampOffsetY = settings.CaptionSettings.TimestampOffsetY;
            ServerContext.Settings.HikCaptionSettings = captionSettings;

            // The remaining still shot values follow. Enums are stored as their integer value, and
            // TimeOfDay as the text from its ToString.
            RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, stillShotsKey, "ImageSize", (int)stillShots.ImageSize);
            RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, stillShotsKey, "ScheduleType", (int)stillShots.ScheduleType);
            RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, stillShotsKey, "TimeOfDay", stillShots.TimeOfDay.ToString());
            RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, stillShotsKey, "DayOfWeek", stillShots.DayOfWeek);
            RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, stillShotsKey, "Interval", stillShots.Interval);

            RegistryUtil.WriteBoolValue(RegConst.keyZENLELIX, stillShotsKey, "EmailEnabled", stillShots.EmailSettings.Enabled);
            RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, stillShotsKey, "EmailFromAddress", stillShots.EmailSettings.FromAddress);
            RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, stillShotsKey, "EmailFromName", stillShots.EmailSettings.FromName);
            RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, stillShotsKey, "EmailSubject", stillShots.EmailSettings.Subject);
            RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, stillShotsKey, "EmailBody", stillShots.EmailSettings.Body);

            RegistryUtil.WriteBoolValue(RegConst.keyZENLELIX, stillShotsKey, "FTPEnabled", stillShots.FTPEnabled);
            RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, stillShotsKey, "FTPAddress", stillShots.FTPAddress);
            RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, stillShotsKey, "FTPPort", stillShots.FTPPort);
            RegistryUtil.WriteBoolValue(RegConst.keyZENLELIX, stillShotsKey, "FTPUseSSL", stillShots.FTPUseSSL);
            RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, stillShotsKey, "FTPUsername", stillShots.FTPUsername);
            // Of the still shot values, only the FTP password goes through
            // WriteEncryptedStringValue; the email values written above include no password.
            RegistryUtil.WriteEncryptedStringValue(RegConst.keyZENLELIX, stillShotsKey, "FTPPassword", stillShots.FTPPassword);
            RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, stillShotsKey, "FTPPath", stillShots.FTPPath);
            RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, stillShotsKey, "FTPTimeoutSeconds", stillShots.FTPTimeoutSeconds);

            // RapidStreamOnPlayback feeds ReduceResolutionForClient, and RapidStreamMaxCPU feeds
            // ReduceResolutionMaxCPU.
            ServerContext.Settings.IsAllowRapidStreamOnLive = settings.RapidStreamOnLive;
            ServerContext.Settings.ReduceResolutionForClient = settings.RapidStreamOnPlayback;
            ServerContext.Settings.ReduceResolutionMaxCPU = settings.RapidStreamMaxCPU;
            ServerContext.Settings.MaxLive = settings.MaxLiveConnections;
            ServerContext.Settings.MaxPlayback = settings.MaxPlaybackConnections;
            ServerContext.Settings.MaxDefaultConnections = settings.MaxDefaultConnections;

            // Sequences are rewritten per monitor as ModifySequence does.
            foreach (VigilSequenceSettings seqSetting in settings.SequenceSettings)
            {
                // Monitors absent from SequenceSettings are not cleared and keep their current
                // sequence.
                int monitor = seqSetting.Monitor;
                // Monitors outside 0 to MaxMonitors-1 are skipped without error. With 4 monitors,
                // an entry for monitor 4 or -1 is ignored.
                if (monitor < 0 || monitor >= ServerContext.Master.MaxMonitors)
                    continue;

                // Clearing comes first, so a sequence with no cameras ends with count 0 and no
                // camera or dwell arrays set.
                ServerContext.Settings.ClearSequence(monitor);
                ServerContext.Settings.SequenceCameraCount[monitor] = seqSetting.Cameras.Count;
                ServerContext.Settings.SequenceEnabled[monitor] = seqSetting.Enabled;
                if (seqSetting.Cameras.Count > 0)
                {
                    // Cameras and dwells are parallel arrays in the root's camera order, so
                    // position n in one matches position n in the other.
                    ServerContext.Settings.SequenceCameras[monitor] = seqSetting.Cameras.Select(c => c.CameraNumber).ToArray();
                    ServerContext.Settings.SequenceDwells[monitor] = seqSetting.Cameras.Select(c => c.Dwell).ToArray();
                }
            }

            ServerContext.Settings.PCIBandwidth = settings.PCIBandwidth;
            ServerContext.Settings.MaxTotalIPCameraFPS = settings.MaxTotalIPCameraFPS;
            ServerContext.Settings.UseDirectDraw = settings.UseDirectDraw;
            ServerContext.Settings.DetectMotionOnSubStream = settings.DetectMotionOnSubStream;

            // The hard drive temperature values go straight to the DVR registry key, not through
            // the settings object.
            RegistryUtil.WriteBoolValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "HardDriveTemperatureCheckEnabled", settings.CheckHardDriveTemperature);
            RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "HardDriveTemperatureThreshold", settings.HardDriveTemperatureThreshold);

            ServerContext.Settings.NTPEnabled = settings.NTPTimeSyncEnabled;
            ServerContext.Settings.NTPServer = settings.NTPServer;
            ServerContext.Settings.NTPSyncFrequence = settings.NTPSyncInterval;
            ServerContext.Settings.NTPSyncHour = settings.NTPSyncHour;
            ServerContext.Settings.NTPSyncMinute = settings.NTPSyncMinute;
            // The two time sync settings are stored differently: NTP through settings properties,
            // NetTime as registry values under the DVR key.
            RegistryUtil.WriteBoolValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "NetTimeSyncEnabled", settings.NetTimeSyncEnabled);
            RegistryUtil.WriteStringValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "NetTimeServer", settings.NetTimeServer);
            RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, RegConst.keyVigilDVR, "NetTimeSyncTime", settings.NetTimeSyncTime);

            ServerContext.Settings.ScavengerThresholdPercentage = settings.ScavengerThresholdPercentage;
            ServerContext.Settings.MaxLockedFootagePercent = settings.MaxLockedFootagePercent;

            string inputDeviceKey = $"{RegConst.keyVigilDVR}\\{RegConst.keyInputDevice}";
            // NumDevices is written first, then one Device subkey per device starting at Device0.
            // With two devices, Device0 and Device1 each get Type and COMPort.
            RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, inputDeviceKey, "NumDevices", settings.InputDevices.Count);
            for (int inputDeviceNum = 0; inputDeviceNum < settings.InputDevices.Count; inputDeviceNum++)
            {
                RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, $"{inputDeviceKey}\\Device{inputDeviceNum}", "Type", settings.InputDevices[inputDeviceNum].Type);
                RegistryUtil.WriteIntValue(RegConst.keyZENLELIX, $"{inputDeviceKey}\\Device{inputDeviceNum}", "COMPort", settings.InputDevices[inputDeviceNum].COMPort);
            }

            // Read, changed and set back by ref through set_SubStreamSettings. VBR and
            // RestrictMaxBitrate are stored as 1 or 0.
            tagSubStreamSettings subSetting = ServerContext.Settings.SubStreamSettings;
            subSetting.nResolution = settings.SubStreamSettings.Resolution;
            subSetting.nCompressRatio = settings.SubStreamSettings.CompressRatio;
            subSetting.nBitrate = settings.SubStreamSettings.Bitrate;
            subSetting.nFPS = settings.SubStreamSettings.FPS;
            subSetting.bVBR = settings.SubStreamSettings.VBR ? 1 : 0;
            subSetting.bRestrictMaxBitrate = settings.SubStreamSettings.RestrictMaxBitrate ? 1 : 0;
            ServerContext.Settings.set_SubStreamSettings(ref subSetting);

            // CustomizedGOPInterval and NonRealTimeCapture feed the Hik-prefixed properties.
            ServerContext.Settings.HikCustomizedGOP = settings.CustomizedGOPInterval;
            ServerContext.Settings.HikNonRealTime = settings.NonRealTimeCapture;

            tagEasyLinkSettings elSettings = ServerContext.Settings.EasyLinkSettings;
            elSettings.bEnable = settings.VigilConnectSettings.Enabled ? 1 : 0;
            elSettings.bstrAlias = settings.VigilConnectSettings.Alias;
            elSettings.bManual = settings.VigilConnectSettings.ManualPorts ? 1 : 0;
            // A name's position here is its index in nManualPorts, so this order decides which
            // slot each port fills: Data goes to 0 and RemoteWeb to 9.
            string[] portNames = { "Data", "Live", "Playback", "RemoteUpdate", "CameraControl", "RemoteRegister", "SmartSearch", "Chat", "HTTP", "RemoteWeb" };
            for (int i = 0; i < portNames.Length; i++)
            {
                // Names missing from ManualPortMappings leave their slot at the value read from
                // settings.
                if (settings.VigilConnectSettings.ManualPortMappings.TryGetValue(portNames[i], out int port))
                    elSettings.nManualPorts[i] = port;
            }
            ServerContext.Settings.set_EasyLinkSettings(ref elSettings);

            ServerContext.Settings.IsChangeUserPasswordPeriodically = settings.ChangeUserPasswordEnabled;
            ServerContext.Settings.ChangeUserPasswordPerDays = settings.ChangeUserPasswordDays;
            // IsRententionAuditLoginAttempts and RetentionLoginAuditMonths take the login attempt
            // retention values.
            ServerContext.Settings.IsRententionAuditLoginAttempts = settings.UserLoginAttemptsRetentionEnabled;
            ServerContext.Settings.RetentionLoginAuditMonths = settings.UserLoginAttemptsRetentionMonths;
            // The offsite backup values are copied one to one, under the same names.
            ServerContext.Settings.OffsiteBackupEnabled = settings.OffsiteBackupEnabled;
            ServerContext.Settings.OffsiteBackupPath = settings.OffsiteBackupPath;
            ServerContext.Settings.OffsiteBackupInput = settings.OffsiteBackupInput;
            ServerContext.Settings.OffsiteBackupPreTimer = settings.OffsiteBackupPreTimer;
            ServerContext.Settings.OffsiteBackupPostTimer = settings.OffsiteBackupPostTimer;
        }
    }
}
