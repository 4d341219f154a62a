/*
 * Saves remote-settings payloads into server storage. Audio recording and talk devices go to
 * numbered registry subkeys. SMTP and alert options go onto ServerContext.Settings, and the email
 * lists are handed to EmailSettings. External analytics devices are converted, synced with their
 * camera's VA settings and saved as a keyed set. A separate routine walks the request's records to
 * apply IP camera settings per channel. The audio save clears its registry keys before writing, so
 * the incoming lists replace what was there instead of merging with it.
 */
namespace ZentaDex.Core.DataPort.RequestHandlers
{
    using ATLPARSERLib;
    using ATLREQUESTLib;
    using ATLVIGILLib;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using ZentaDex.Core.Analytics;
    using ZentaDex.Core.Analytics.External;
    using ZentaDex.Settings.Configuration;
    using ZentaDex.Settings.Configuration.CameraSetup;
    using ZentaDex.Core.Utils;
    using ZentaDex.Settings.Configuration.Audio;
    using ZentaDex.Settings.Configuration.ExternalAnalytics;
    using ZentaDex.Settings.Configuration.EmailOverview;
    using ZentaDex.Core.Email;
    using EmailSettings = ZentaDex.Core.Email.EmailSettings;
    using System.Collections.Generic;
    using ZentaDex.Settings.Configuration.MediaDrives;

    /// <summary>
    /// Handler for requests to get/set the remote settings
    /// </summary>
    partial class RemoteServerSettingsRequestHandler : RequestHandler
    {
        private void SaveAudioSettings(VigilAudioRoot settings)
        {
            // Clearing the Audio key first means a device dropped from the list leaves no stale
            // DeviceN subkey behind. Subkeys are numbered by list position, so the device at index
            // 2 is written to Device2.
            RegistryUtil.ClearRegKey(Vigil.PInvoke.RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\Audio", true, Vigil.PInvoke.RegistryView.Default);
            for (int i = 0; i < settings.RecordingDevices.Count; i++)
            {
                VigilAudioRecordingDevice device = settings.RecordingDevices[i];
                string regPath = $"Software\\ZenleBex\\Vigil DVR\\Audio\\Device{i}";
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "ChannelName", device.ChannelName, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "Source", device.Source, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "SubChannel", device.SubChannel, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "DeviceDesc", device.DeviceDesc, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "RelatedCamera", device.RelatedCamera, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "IPAudioType", device.IPAudioType, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "IP", device.IP, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "URL", device.URL, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "Username", device.Username, Vigil.PInvoke.RegistryView.Default, false);
                // In this loop Password is the only value written through the encrypted writer;
                // every other field is stored as plain string, int or bool.
                RegistryUtil.WriteEncryptedStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "Password", device.Password, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "IPPort", device.IPPort, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "Timeout", device.Timeout, Vigil.PInvoke.RegistryView.Default, false);
                // Compression is cast to int for storage, so later reads see only its numeric
                // value.
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "Compression", (int)device.Compression, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "CaptureVolume", device.CaptureVolume, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "LiveVolume", device.LiveVolume, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "DetectionVolume", device.DetectionVolume, Vigil.PInvoke.RegistryView.Default, false);

                RegistryUtil.WriteBoolValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "RecordingScheduleEnabled", device.RecordingScheduleEnabled, Vigil.PInvoke.RegistryView.Default, false);
                // Each schedule span becomes Day-StartMinute-EndMinute, and spans are joined with
                // semicolons. For example, spans (1, 480, 1020) and (2, 0, 60) give
                // "1-480-1020;2-0-60", and an empty schedule writes an empty string.
                List<string> recordingScheduleList = new List<string>();
                foreach(VigilScheduleSpan scheduleSpan in device.RecordingSchedule)
                {
                    recordingScheduleList.Add($"{scheduleSpan.Day}-{scheduleSpan.StartMinute}-{scheduleSpan.EndMinute}");
                }
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "RecordingSchedule", string.Join(';', recordingScheduleList), Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteBoolValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "NormallyRecording", device.NormallyRecording, Vigil.PInvoke.RegistryView.Default, false);

                RegistryUtil.WriteBoolValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "ChannelMaxDaysStorageEnabled", device.ChannelMaxDaysStorageEnabled, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "ChannelMaxDaysStorage", device.ChannelMaxDaysStorage, Vigil.PInvoke.RegistryView.Default, false);
            }

            // Talk devices live under a separate AudioDev key, which is cleared and renumbered by
            // list position the same way as the recording devices above.
            RegistryUtil.ClearRegKey(Vigil.PInvoke.RegistryHive.LocalMachine, "Software\\ZenleBex\\Vigil DVR\\AudioDev", true, Vigil.PInvoke.RegistryView.Default);
            for (int i = 0; i < settings.AudioTalkDevices.Count; i++)
            {
                VigilAudioTalkDevice device = settings.AudioTalkDevices[i];
                string regPath = $"Software\\ZenleBex\\Vigil DVR\\AudioDev\\Device{i}";
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "DeviceName", device.DeviceName, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "IPAudioDevType", device.IPAudioDevType, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "DeviceDesc", device.DeviceDesc, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "IP", device.IP, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "URL", device.URL, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "Username", device.Username, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteEncryptedStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "Password", device.Password, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "HTTPPort", device.HTTPPort, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteIntValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "RTSPPort", device.RTSPPort, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "ExtNumber", device.ExtNumber, Vigil.PInvoke.RegistryView.Default, false);
                RegistryUtil.WriteStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "HTTPUsername", device.HTTPUsername, Vigil.PInvoke.RegistryView.Default, false);
                // Both Password and HTTPPassword are written encrypted, while both usernames stay
                // plain text.
                RegistryUtil.WriteEncryptedStringValue(Vigil.PInvoke.RegistryHive.LocalMachine, regPath, "HTTPPassword", device.HTTPPassword, Vigil.PInvoke.RegistryView.Default, false);
            }

            // These two options are not registry subkey values; they go straight onto
            // ServerContext.Settings after both device lists have been written.
            ServerContext.Settings.AudioForceSoftwareLive = settings.AudioForceSoftwareLive;
            ServerContext.Settings.ChatAudioDevice = settings.ChatAudioDevice;
        }

        private void SaveEmailOverviewSettings(VigilEmailOverviewRoot settings)
        {
            // SMTP connection, sender identity and the global alert switch are copied one to one
            // onto the server settings; the incoming SMTPPassword property lands in SMTPPasswd.
            ServerContext.Settings.SMTPServerLocation = settings.SMTPServerLocation;
            ServerContext.Settings.SMTPPort = settings.SMTPPort;
            ServerContext.Settings.SMTPSSLRequired = settings.SMTPSSLRequired;
            ServerContext.Settings.SMTPTLSRequired = settings.SMTPTLSRequired;
            ServerContext.Settings.SMTPAuthenticationRequired = settings.SMTPAuthenticationRequired;
            ServerContext.Settings.SMTPUser = settings.SMTPUser;
            ServerContext.Settings.SMTPPasswd = settings.SMTPPassword;
            ServerContext.Settings.DefaultEmailFriendlyName = settings.DefaultEmailFriendlyName;
            ServerContext.Settings.DefaultEmailAddress = settings.DefaultEmailAddress;
            ServerContext.Settings.EmailAlertsEnabled = settings.EmailAlertsEnabled;

            // The master list is passed through as it arrives, whereas the recipients below must
            // first be converted into EmailNotification objects.
            EmailSettings.SaveEmailMasterList(settings.EmailMasterList);

            var emailNotificationList = new List<EmailNotification>();
            foreach (var r in settings.EmailRecipients)
            {
                // RecipientType and NotificationType arrive as plain numbers and are cast to the
                // EmailNotification enums, so the sender's numbering must match those enums. The
                // trigger fields (Camera, DIOInput, VPOSException, VPOSAlarmFlag, VARule) are
                // copied as they are.
                emailNotificationList.Add(new EmailNotification() { Address = r.Address, RecipientType = (EmailNotification.EmailRecipientType)r.RecipientType, NotificationType = (EmailNotification.EmailNotificationType)r.NotificationType, Enabled = r.Enabled, Camera = r.Camera, DIOInput = r.DIOInput, VPOSException = r.VPOSException, VPOSAlarmFlag = r.VPOSAlarmFlag, VARule = r.VARule });
            }
            // Unlike the master list save, the recipient save is also given ServerContext.
            EmailSettings.SaveEmailRecipients(emailNotificationList, ServerContext);
        }

        private void SaveExternalAnalyticsSettings(VigilExternalAnalyticsRoot settings)
        {
            // Devices are keyed by Key, so when two incoming devices share a Key only the later
            // one is kept.
            var externalDeviceDict = new Dictionary<string, AnalyticsDevice>();

            foreach (var d in settings.Devices)
            {
                // DeviceTypeID is cast to the analytics library's device type enum; the remaining
                // configuration fields are copied unchanged.
                var device = new AnalyticsDevice()
                {
                    Key = d.Key,
                    DeviceType = (ATLEXTERNALANALYTICSLib.eAnalyticsDeviceType)d.DeviceTypeID,

                    // Device configuration
                    VigilCameraNumber = d.VigilCameraNumber,
                    HTTPPort = d.HTTPPort,
                    HTTPSPort = d.HTTPSPort,
                    UseHTTPS = d.UseHTTPS,
                    Username = d.Username,
                    Password = d.Password,
                    Enabled = d.Enabled,
                    VigilFrameDelay = d.VigilFrameDelay,
                    CollectCounters = d.CollectCounters,
                    DisplayCountersInVigil = d.DisplayCountersInVigil,
                    AlarmEventSendDelay = d.AlarmEventSendDelay,
                    CollectStatistics = d.CollectStatistics,
                    CollectedDataIsPrivate = d.CollectedDataIsPrivate,
                    DataURL = d.DataURL
                };

                // Rule maps are attached only to enabled devices, so a disabled device goes
                // through the VA sync below with no rules.
                if (device.Enabled)
                {
                    foreach (var map in d.Rules)
                    {
                        device.AddRule(new RuleMap() { Name = map.Name, VigilRuleID = map.VigilRuleID, Enabled = map.Enabled, Silent = map.Silent, IsPrivate = map.IsPrivate, DisplayOption = (int)map.DisplayOption });
                    }
                }

                // VA settings are per camera, selected by the device's VigilCameraNumber. They are
                // loaded before the sync so it works against the camera's stored settings, then
                // saved so the sync's changes persist.
                VASettings va = new VASettings()
                {
                    Camera = device.VigilCameraNumber
                };
                va.LoadSettings();
                ExternalAnalytics.SyncAnalyticsDeviceVARules(device, va);
                va.SaveSettings();

                // Only enabled devices reach the saved dictionary; a disabled device still had its
                // camera's VA settings synced above but is left out of the device set.
                if (device.Enabled)
                {
                    externalDeviceDict[device.Key] = device;
                }
            }

            // The dictionary is saved once after the loop, so an empty or all-disabled Devices
            // list saves an empty set.
            ServerContext.ExternalAnalytics.SaveDevices(externalDeviceDict);
        }

        /// <summary>
        /// Process the response portion of the SetIPCameraSettings command independently from the BuildResponse method
        /// </summary>
        private bool SetIPCameraSettingsResponse()
        {
            // Request holds one record per camera. The result is true once at least one record had
            // an integer Channel, and false for an empty request or one where no Channel parses.
            bool ret = false;

            while (!Request.IsEOF())
            {
                // A record whose Channel is missing or non-numeric is skipped without error.
                if (int.TryParse(Request.Field("Channel", ""), out int channel))
                {
                    // The settings arrive as JSON and are copied field by field into the library's
                    // tagIPCameraSettings struct, which set_IPCameraSettings takes by ref.
                    NetworkCameraSettings newSettings = NetworkCameraSettings.FromJson(Request.Field("SettingsJSON", ""));

                    tagIPCameraSettings tempIPCameraSettings = new tagIPCameraSettings()
                    {
                        nType = newSettings.Type,
                        bstrAddress = newSettings.Address,
                        bstrUserName = newSettings.UserName,
                        bstrPassword = newSettings.Password,
                        nIPPort = newSettings.IPPort,
                        nTimeout = newSettings.Timeout,
                        nRTSPPort = newSettings.RTSPPort,
                        bstrURL = newSettings.URL
                    };
                    // UseUserSettings falls back to false when it is absent or unparseable, and it
                    // is passed as the second argument of set_IPCameraSettings.
                    bool permChange = Vigil.Utils.NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("UseUserSettings", ""), false);
                    ServerContext.Settings.set_IPCameraSettings(channel, permChange, ref tempIPCameraSettings);

                    ret = true;
                }

                // MoveNext sits outside the Channel check so that skipped records still advance
                // the cursor; without that, a bad record would make the loop repeat forever.
                Request.MoveNext();
            }

            return ret;
        }

        private struct SessionList
        {
            /// <summary>
            /// Session is marshalled inline as a fixed-size block of 1000 SessionInfo structs
            /// rather than as a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1000, ArraySubType = UnmanagedType.Struct)]
            public Global.SessionInfo[] Session;
        }
    }
}
