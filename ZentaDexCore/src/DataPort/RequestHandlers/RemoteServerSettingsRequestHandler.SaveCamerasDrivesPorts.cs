/*
 * Copies a remote client's camera, media drive and COM port settings into the server's settings
 * object, the registry and the schedule table. Saving cameras first reads many per-channel arrays
 * from the settings and fills in the slots for each camera in the request. It writes those arrays
 * back after the loop, while other values go out at once through setter calls or registry writes
 * for each camera. Schedule rows from record schedules, motion alarm schedules and analytics rule
 * schedules build up during the loop and are stored in one SQL transaction at the very end. Media
 * drives are turned into Destination objects saved under a registry key, and COM port settings are
 * written for each port number.
 */
using ATLVIGILLib;
using Newtonsoft.Json; // Explicit using because Vigil.DataPort also has a JsonConvert
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using ZentaDex.Core.Destinations;
using ZentaDex.Core.Utils;
using ZentaDex.Settings;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.COMPorts;
using ZentaDex.Settings.Configuration.MediaDrives;
using Vigil.PInvoke;
using Serilog;
using ZentaDex.Core.Analytics;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    partial class RemoteServerSettingsRequestHandler : RequestHandler
    {
        /// <summary>
        /// Applies every camera in the request to the server settings, then replaces the stored
        /// schedules. Array-valued settings follow a read, modify, write-back pattern: each is
        /// fetched once here, changed in the loop and assigned back after it. Values not held in
        /// those arrays are written during the loop itself. If the database step at the end fails,
        /// every settings and registry write made before it has already taken effect.
        /// </summary>
        private void SaveCameraSettings(VigilCameraSetupRoot settings)
        {
            // These arrays are indexed by camera.Channel + 1, so channel 0 uses slot 1. Slots for
            // channels absent from the request keep the values read here.
            var cameras = ServerContext.Settings.CameraNames;
            // One record-speed array is fetched for each record mode (constant, motion, alarm) and
            // written back with the matching mode after the loop.
            var cameraSpeeds = ServerContext.Settings.get_RecordSpeeds(eChannelRecordMode.CHAN_RECORD_CONSTANT);
            var cameraMotionSpeeds = ServerContext.Settings.get_RecordSpeeds(eChannelRecordMode.CHAN_RECORD_MOTION);
            var cameraAlarmSpeeds = ServerContext.Settings.get_RecordSpeeds(eChannelRecordMode.CHAN_RECORD_ALARM);
            // Nothing in the loop changes recordResolutions; it is assigned back after the loop
            // exactly as read.
            var recordResolutions = ServerContext.Settings.RecordResolutions;
            var preFrameBufferSeconds = ServerContext.Settings.PreFrameBuffer;
            var cameraMaxDaysStorageEnabled = ServerContext.Settings.CameraMaxDaysStorageEnabled;
            var cameraMaxDaysStorage = ServerContext.Settings.CameraMaxDaysStorage;
            var channelRecordModes = ServerContext.Settings.ChannelRecordModes;
            var isVariableRecordSpeeds = ServerContext.Settings.IsVariableRecordSpeeds;
            var motionTriggerBlocks = ServerContext.Settings.MotionTriggerBlocks;
            var motionSensitivity = ServerContext.Settings.MotionSensitivity;

            // The camera-control arrays are filled from each camera's CameraControlSettings and
            // written back after the loop.
            var cameraControlTypes = ServerContext.Settings.CameraControlTypes;
            var cameraControlCOMPorts = ServerContext.Settings.CameraControlCOMPorts;
            var cameraControlAddresses = ServerContext.Settings.CameraControlAddresses;
            var cameraControlCamNums = ServerContext.Settings.CameraControlCamNums;
            var cameraControlUserNames = ServerContext.Settings.CameraControlUserNames;
            var cameraControlPasswords = ServerContext.Settings.CameraControlPasswords;

            // signalLossHardware is never changed in the loop and is written back as read; only
            // the software, sensitivity and recording arrays are updated.
            var signalLossHardware = ServerContext.Settings.SignalLossHardware;
            var signalLossSoftware = ServerContext.Settings.SignalLossSoftware;
            var signalLossSensitivity = ServerContext.Settings.SignalLossSensitivity;
            var signalLossRecording = ServerContext.Settings.SignalLossRecording;

            var inactivityTriggerEnabled = ServerContext.Settings.InactivityTriggerEnabled;
            var inactivityTriggerRelay = ServerContext.Settings.InactivityTriggerRelay;
            var inactivityTriggerPulsed = ServerContext.Settings.InactivityTriggerPulsed;

            var priorityAudioChannel = ServerContext.Settings.PriorityAudioChannel;
            var priorityAudioTalkDevice = ServerContext.Settings.PriorityAudioTalkDevice;

            // The interpolation renders as "in (0, 1) or schedule_type >= 100", covering every
            // type code this method gives its rows: 0 for record schedules, 1 for motion alarm
            // schedules and 100 + rule ID for analytics rules. The delete has no channel filter,
            // so it removes those rows for every channel, including cameras missing from the
            // request.
            var recordScheduleDeleteQuery = $"delete from schedule where schedule_type in ({0}, {1}) or schedule_type >= {100}";
            // Each entry holds six values in the parameter order of sp_schedule_insert: channel +
            // 1, day, start minute, end minute, mode and schedule type.
            var recordSchedules = new List<object[]>();

            // If CameraSettings is empty, the arrays are written back unchanged, but the delete
            // still runs with nothing inserted. That clears all stored schedules of types 0, 1 and
            // 100 or more.
            foreach (var camera in settings.CameraSettings)
            {
                cameras[camera.Channel + 1] = camera.Name;
                cameraSpeeds[camera.Channel + 1] = camera.RecordSpeeds.Constant;
                cameraMotionSpeeds[camera.Channel + 1] = camera.RecordSpeeds.Motion;
                cameraAlarmSpeeds[camera.Channel + 1] = camera.RecordSpeeds.Alarm;
                preFrameBufferSeconds[camera.Channel + 1] = camera.PreBufferSeconds;
                cameraMaxDaysStorageEnabled[camera.Channel + 1] = camera.LimitMaximumStorage;
                cameraMaxDaysStorage[camera.Channel + 1] = camera.LimitMaximumStorageDays;
                channelRecordModes[camera.Channel + 1] = camera.RecordingModeSettings.RecordingMode;
                // The variable-speed flag is stored as the string "1" or "0", not as a bool.
                isVariableRecordSpeeds[camera.Channel + 1] = camera.RecordingModeSettings.VariableSpeed ? "1" : "0";

                foreach (var scheduleSpan in camera.RecordSchedule)
                {
                    // The final 0 tags the row as a record schedule, one of the codes the delete
                    // query matches.
                    recordSchedules.Add(new object[] { camera.Channel + 1, scheduleSpan.Day, scheduleSpan.StartMinute, scheduleSpan.EndMinute, scheduleSpan.Mode, 0 });
                }

                motionSensitivity[camera.Channel + 1] = camera.RecordingModeSettings.MotionSettings.MotionSensitivity;
                motionTriggerBlocks[camera.Channel + 1] = camera.RecordingModeSettings.MotionSettings.MotionTriggerBlocks;
                // The mask is shifted up one slot, so index 0 stays false. A request mask of 4
                // entries gives a 5-element array whose entries 1 to 4 hold the request's values.
                var motionMask = new bool[camera.RecordingModeSettings.MotionSettings.MotionMask.Length + 1];
                Array.Copy(camera.RecordingModeSettings.MotionSettings.MotionMask, 0, motionMask, 1, camera.RecordingModeSettings.MotionSettings.MotionMask.Length);
                ServerContext.Settings.MotionMask[camera.Channel + 1] = motionMask;
                // These setters and the following per-channel arrays take camera.Channel
                // unshifted, unlike the Channel + 1 slots used above.
                ServerContext.Settings.SetBrightness(camera.Channel, camera.Brightness);
                ServerContext.Settings.SetContrast(camera.Channel, camera.Contrast);
                ServerContext.Settings.SetHue(camera.Channel, camera.Hue);
                ServerContext.Settings.SetSharpness(camera.Channel, camera.Sharpness);
                ServerContext.Settings.SaturationU[camera.Channel] = camera.SaturationU;
                ServerContext.Settings.SaturationV[camera.Channel] = camera.SaturationV;
                ServerContext.Settings.MotionAlarmRecordOnly[camera.Channel] = camera.RecordingModeSettings.MotionAlarmRecordOnly;

                ServerContext.Settings.ServerPushEnabled[camera.Channel] = camera.PushStillShotSettingsEnabled;
                ServerContext.Settings.ServerPushAppendTimestamp[camera.Channel] = camera.PushStillShotAppendTimestamp;

                var networkCameraSettings = camera.NetworkCameraSettings;
                // In this structure, flags are encoded as 1 for true and 0 for false.
                var ipCameraSettings = new tagIPCameraSettings
                {
                    bAudioTalk = (short)(networkCameraSettings.AudioTalk ? 1 : 0),
                    bEnable = (short)(networkCameraSettings.Enable ? 1 : 0),
                    bFastDecompress = (short)(networkCameraSettings.FastDecompress ? 1 : 0),
                    bReCompress = (short)(networkCameraSettings.ReCompress ? 1 : 0),
                    bRemoteWebInterface = (short)(networkCameraSettings.RemoteWebInterface ? 1 : 0),
                    bRTSPOverTCP = (short)(networkCameraSettings.RTSPOverTCP ? 1 : 0),
                    bstrAddress = networkCameraSettings.Address,
                    bstrPassword = networkCameraSettings.Password,
                    bstrSubstreamURL = networkCameraSettings.SubstreamURL,
                    bstrURL = networkCameraSettings.URL,
                    bstrUserName = networkCameraSettings.UserName,
                    bSubStream = (short)(networkCameraSettings.SubStream ? 1 : 0),
                    eStreamType = networkCameraSettings.StreamType,
                    eSubStreamType = networkCameraSettings.SubStreamType,
                    nChannel = networkCameraSettings.Channel,
                    nIPPort = networkCameraSettings.IPPort,
                    nResolution = networkCameraSettings.Resolution,
                    nRTSPPort = networkCameraSettings.RTSPPort,
                    nTimeout = networkCameraSettings.Timeout,
                    nType = networkCameraSettings.Type
                };
                // The structure is built fresh from the request, so every IP camera field is
                // replaced rather than merged with stored values.
                ServerContext.Settings.set_IPCameraSettings(camera.Channel, false, ref ipCameraSettings);

                // Codec flags use -1 for true and 0 for false, unlike the 1/0 used in the IP
                // camera structure above; the Codec enum is cast to int.
                var codecSettings = new tagCodecSettings
                {
                    nCompressRatio = camera.CodecSettings.CompressRatio,
                    nNoiseReduction = camera.CodecSettings.NoiseReduction,
                    nSensitivity = camera.CodecSettings.Sensitivity,
                    nNoiseLevel = camera.CodecSettings.NoiseLevel,
                    nKeyFrameRates = camera.CodecSettings.KeyFrameRates,
                    nCodec = (int)camera.CodecSettings.Codec,
                    nSearchDist = camera.CodecSettings.SearchDist,
                    nQuantType = camera.CodecSettings.QuantType,
                    nMEAlgorithm = camera.CodecSettings.MEAlgorithm,
                    nMEAccuracy = camera.CodecSettings.MEAccuracy,
                    nMEMV = camera.CodecSettings.MEMV,
                    nBitrate = camera.CodecSettings.Bitrate,
                    nHikBitrate = camera.CodecSettings.HikBitrate,
                    bShowPreview = (short)(camera.CodecSettings.ShowPreview ? -1 : 0),
                    bMLJPEGEnabled = (short)(camera.CodecSettings.MLJPEGEnabled ? -1 : 0),
                    bDetectColor = (short)(camera.CodecSettings.DetectColor ? -1 : 0),
                    bUseBFrame = (short)(camera.CodecSettings.UseBFrame ? -1 : 0),
                    bVBR = (short)(camera.CodecSettings.VBR ? -1 : 0),
                    bRestrictMaxBitrate = (short)(camera.CodecSettings.RestrictMaxBitrate ? -1 : 0),
                    bShowStat = (short)(camera.CodecSettings.ShowStat ? -1 : 0),
                };
                ServerContext.Settings.set_CodecSettings(camera.Channel, codecSettings);

                MotionAlarmSettings motionAlarmSettings = default;
                // The stored motion alarm settings are read first, so any field this method does
                // not assign keeps its current value when written back below.
                ServerContext.Settings.GetMotionAlarmSettings(camera.Channel, out motionAlarmSettings);

                var motionAlarmSettingsFromRequest = camera.RecordingModeSettings.MotionAlarmSettings;

                motionAlarmSettings.nPostMotionTimer = motionAlarmSettingsFromRequest.PostMotionTimer;
                motionAlarmSettings.motionSettings.nMotionSensitivity = motionAlarmSettingsFromRequest.MotionSettings.MotionSensitivity;
                motionAlarmSettings.motionSettings.nMotionTriggerBlocks = motionAlarmSettingsFromRequest.MotionSettings.MotionTriggerBlocks;
                // The same one-slot shift applies as for the channel motion mask: index 0 is left
                // false and the request's mask starts at index 1.
                var maMotionMask = new bool[motionAlarmSettingsFromRequest.MotionSettings.MotionMask.Length + 1];
                Array.Copy(motionAlarmSettingsFromRequest.MotionSettings.MotionMask, 0, maMotionMask, 1, motionAlarmSettingsFromRequest.MotionSettings.MotionMask.Length);
                motionAlarmSettings.motionSettings.arrMotionMask = maMotionMask;

                motionAlarmSettings.alertSettings.bEnabled = (short)(motionAlarmSettingsFromRequest.AlarmAlertSettings.Enabled ? -1 : 0);
                motionAlarmSettings.alertSettings.nPriority = motionAlarmSettingsFromRequest.AlarmAlertSettings.Priority;
                motionAlarmSettings.alertSettings.nRelay = motionAlarmSettingsFromRequest.AlarmAlertSettings.Relay;
                motionAlarmSettings.alertSettings.bPulsed = (short)(motionAlarmSettingsFromRequest.AlarmAlertSettings.Pulsed ? -1 : 0);
                motionAlarmSettings.alertSettings.bUseSchedule = (short)(motionAlarmSettingsFromRequest.AlarmAlertSettings.UseSchedule ? -1 : 0);
                foreach (var scheduleSpan in motionAlarmSettingsFromRequest.AlarmAlertSettings.Schedule)
                {
                    // Schedule type 1 tags these rows as motion alarm schedules.
                    recordSchedules.Add(new object[] { camera.Channel + 1, scheduleSpan.Day, scheduleSpan.StartMinute, scheduleSpan.EndMinute, scheduleSpan.Mode, 1 });
                }
                // Related channel numbers are joined with commas, so channels 2 and 5 become
                // "2,5".
                var maRelatedChannelsStr = new List<string>();
                foreach (var channel in motionAlarmSettingsFromRequest.AlarmAlertSettings.RelatedChannels)
                {
                    maRelatedChannelsStr.Add(channel.ToString());
                }
                motionAlarmSettings.alertSettings.sMotionAlarmRelatedChannels = String.Join(',', maRelatedChannelsStr);
                motionAlarmSettings.alertSettings.bServerLocalAlarm = (short)(motionAlarmSettingsFromRequest.AlarmAlertSettings.LocalAlarm ? -1 : 0);
                motionAlarmSettings.alertSettings.nMonitorOut = motionAlarmSettingsFromRequest.AlarmAlertSettings.MonitorOut;
                motionAlarmSettings.alertSettings.nAudioAlertType = (int)motionAlarmSettingsFromRequest.AlarmAlertSettings.AudioAlertType;
                motionAlarmSettings.alertSettings.sAudioAlertFile = motionAlarmSettingsFromRequest.AlarmAlertSettings.AudioAlertFile;
                motionAlarmSettings.alertSettings.nAutoAckTimeout = motionAlarmSettingsFromRequest.AlarmAlertSettings.AutoAckTimeout;

                motionAlarmSettings.alertSettings.EmailSettings.bEnabled = (short)(motionAlarmSettingsFromRequest.AlarmAlertSettings.EmailSettings.Enabled ? -1 : 0);
                motionAlarmSettings.alertSettings.EmailSettings.sFromName = motionAlarmSettingsFromRequest.AlarmAlertSettings.EmailSettings.FromName;
                motionAlarmSettings.alertSettings.EmailSettings.sFrom = motionAlarmSettingsFromRequest.AlarmAlertSettings.EmailSettings.FromAddress;
                motionAlarmSettings.alertSettings.EmailSettings.sSubject = motionAlarmSettingsFromRequest.AlarmAlertSettings.EmailSettings.Subject;
                motionAlarmSettings.alertSettings.EmailSettings.sBody = motionAlarmSettingsFromRequest.AlarmAlertSettings.EmailSettings.Body;
                motionAlarmSettings.alertSettings.EmailSettings.bAttachStillShot = (short)(motionAlarmSettingsFromRequest.AlarmAlertSettings.EmailSettings.AttachStillShot ? -1 : 0);
                motionAlarmSettings.alertSettings.EmailSettings.bAttachPreAlarmVideo = (short)(motionAlarmSettingsFromRequest.AlarmAlertSettings.EmailSettings.AttachPreAlarmVideo ? -1 : 0);
                motionAlarmSettings.alertSettings.EmailSettings.nPreAlarmTime = motionAlarmSettingsFromRequest.AlarmAlertSettings.EmailSettings.PreAlarmTime;
                motionAlarmSettings.alertSettings.EmailSettings.bSleepEnabled = (short)(motionAlarmSettingsFromRequest.AlarmAlertSettings.EmailSettings.SleepEnabled ? -1 : 0);
                motionAlarmSettings.alertSettings.EmailSettings.nSleepTimeout = motionAlarmSettingsFromRequest.AlarmAlertSettings.EmailSettings.SleepTimeout;

                // This writes back the merged structure, which holds the stored values plus the
                // fields overwritten above.
                ServerContext.Settings.SetMotionAlarmSettings(camera.Channel, motionAlarmSettings, true);

                // VASettings is addressed by the one-based camera number, matching the Channel + 1
                // convention of the settings arrays.
                var videoAnalyticsSettings = new VASettings
                {
                    Camera = camera.Channel + 1
                };
                // Get the existing Analytics Rules and Alarm Alerts settings
                videoAnalyticsSettings.LoadSettings();

                // The heatmap flag is set after LoadSettings so the loaded value does not
                // overwrite it.
                videoAnalyticsSettings.GenerateHeatmap = camera.RecordingModeSettings.GenerateHeatmap;

                foreach (var rule in camera.AnalyticRules)
                {
                    // SingleOrDefault returns null when no stored rule has this ID and throws
                    // InvalidOperationException when more than one does. A request rule with no
                    // match is skipped, schedules included. Stored rules absent from the request
                    // keep their settings.
                    var vaRule = videoAnalyticsSettings.Rules.Values.SingleOrDefault(r => r.ID == rule.ID);
                    if (vaRule != null)
                    {
                        vaRule.Name = rule.Name;
                        vaRule.Description = rule.Description;
                        vaRule.Display = (Int32)rule.DisplayType;
                        vaRule.AlarmDwell = rule.AlarmDwell;

                        var relatedChannelsStr = new List<string>();
                        foreach (var channel in rule.AlarmAlertSettings.RelatedChannels)
                        {
                            relatedChannelsStr.Add(channel.ToString());
                        }
                        // A new AlarmAlertSettings replaces the rule's previous alert settings
                        // entirely, unlike the motion alarm path, which starts from the stored
                        // values.
                        var alarmAlertSettings = new AlarmAlertSettings
                        {
                            bEnabled = (short)(rule.AlarmAlertSettings.Enabled ? -1 : 0),
                            nPriority = rule.AlarmAlertSettings.Priority,
                            nRelay = rule.AlarmAlertSettings.Relay,
                            bPulsed = (short)(rule.AlarmAlertSettings.Pulsed ? -1 : 0),
                            bUseSchedule = (short)(rule.AlarmAlertSettings.UseSchedule ? -1 : 0),
                            sVARuleAlarmRelatedChannels = String.Join(',', relatedChannelsStr),
                            bServerLocalAlarm = (short)(rule.AlarmAlertSettings.LocalAlarm ? -1 : 0),
                            nMonitorOut = rule.AlarmAlertSettings.MonitorOut,
                            nAudioAlertType = (int)rule.AlarmAlertSettings.AudioAlertType,
                            sAudioAlertFile = rule.AlarmAlertSettings.AudioAlertFile,
                            nAutoAckTimeout = rule.AlarmAlertSettings.AutoAckTimeout,
                        };
                        // The email fields are assigned one by one after construction, using the
                        // same -1/0 flag encoding as the other alert settings.
                        alarmAlertSettings.EmailSettings.bEnabled = (short)(rule.AlarmAlertSettings.EmailSettings.Enabled ? -1 : 0);
                        alarmAlertSettings.EmailSettings.sFromName = rule.AlarmAlertSettings.EmailSettings.FromName;
                        alarmAlertSettings.EmailSettings.sFrom = rule.AlarmAlertSettings.EmailSettings.FromAddress;
                        alarmAlertSettings.EmailSettings.sSubject = rule.AlarmAlertSettings.EmailSettings.Subject;
                        alarmAlertSettings.EmailSettings.sBody = rule.AlarmAlertSettings.EmailSettings.Body;
                        alarmAlertSettings.EmailSettings.bAttachStillShot = (short)(rule.AlarmAlertSettings.EmailSettings.AttachStillShot ? -1 : 0);
                        alarmAlertSettings.EmailSettings.bAttachPreAlarmVideo = (short)(rule.AlarmAlertSettings.EmailSettings.AttachPreAlarmVideo ? -1 : 0);
                        alarmAlertSettings.EmailSettings.nPreAlarmTime = rule.AlarmAlertSettings.EmailSettings.PreAlarmTime;
                        alarmAlertSettings.EmailSettings.bSleepEnabled = (short)(rule.AlarmAlertSettings.EmailSettings.SleepEnabled ? -1 : 0);
                        alarmAlertSettings.EmailSettings.nSleepTimeout = rule.AlarmAlertSettings.EmailSettings.SleepTimeout;
                        vaRule.AlarmAlertSettings = alarmAlertSettings;

                        foreach (var scheduleSpan in rule.AlarmAlertSettings.Schedule)
                        {
                            // The type is 100 + rule.ID, so rule 3 gives 103. That keeps every
                            // analytics row inside the ">= 100" range the delete query clears.
                            recordSchedules.Add(new object[] { camera.Channel + 1, scheduleSpan.Day, scheduleSpan.StartMinute, scheduleSpan.EndMinute, scheduleSpan.Mode, 100 + rule.ID });
                        }
                    }
                }
                // This saves once per camera, after every matching rule has been updated.
                videoAnalyticsSettings.SaveSettings();

                cameraControlTypes[camera.Channel + 1] = camera.CameraControlSettings.Type;
                cameraControlCOMPorts[camera.Channel + 1] = camera.CameraControlSettings.COMPort;
                cameraControlAddresses[camera.Channel + 1] = camera.CameraControlSettings.Address;
                cameraControlCamNums[camera.Channel + 1] = camera.CameraControlSettings.CameraNumber;
                cameraControlUserNames[camera.Channel + 1] = camera.CameraControlSettings.Username;
                cameraControlPasswords[camera.Channel + 1] = camera.CameraControlSettings.Password;
                ServerContext.Settings.PushButtonPTZ[camera.Channel] = camera.CameraControlSettings.PushButtonPTZ;
                ServerContext.Settings.ThreeDPTZ[camera.Channel] = camera.CameraControlSettings.ThreeDPTZ;
                // The center-image flag goes to the channel's DigitalPTZ registry key, named with
                // the one-based channel number, rather than into ServerContext.Settings.
                RegistryUtil.WriteBoolValue(
                    RegistryHive.LOCAL_MACHINE,
                    $"Software\\ZenleBex\\Vigil DVR\\Channel{camera.Channel + 1}\\DigitalPTZ",
                    "DigitalPTZCenterlizeEnable",
                    camera.CameraControlSettings.CenterImage
                );
                ServerContext.Settings.AutoRestartPTZ[camera.Channel] = camera.CameraControlSettings.AutoRestartPTZSettings.Enabled;
                // The request's mode value is cast to eAutoRestartPTZMode.
                ServerContext.Settings.AutoRestartPTZMode[camera.Channel] = (eAutoRestartPTZMode)camera.CameraControlSettings.AutoRestartPTZSettings.Mode;
                ServerContext.Settings.AutoRestartPTZPatternOrPresetName[camera.Channel] = camera.CameraControlSettings.AutoRestartPTZSettings.NameOrNumber;
                ServerContext.Settings.AutoRestartPTZTimeout[camera.Channel] = camera.CameraControlSettings.AutoRestartPTZSettings.Timeout;

                // Each event-PTZ list gains a placeholder at position 0, which moves the request's
                // first entry to position 1. These calls change the request's own lists.
                camera.CameraControlSettings.AlarmEventPTZSettings.DI.Insert(0, 0);
                camera.CameraControlSettings.AlarmEventPTZSettings.Mode.Insert(0, EnumAutoRestartPTZMode.NONE);
                camera.CameraControlSettings.AlarmEventPTZSettings.Preset.Insert(0, "");
                camera.CameraControlSettings.AlarmEventPTZSettings.RestartMode.Insert(0, EnumAutoRestartPTZMode.NONE);
                camera.CameraControlSettings.AlarmEventPTZSettings.RestartPreset.Insert(0, "");
                camera.CameraControlSettings.AlarmEventPTZSettings.RestartDwell.Insert(0, 0);

                // The analytics event lists get the same position-0 placeholder, including an
                // empty rule ID string.
                camera.CameraControlSettings.VAEventPTZSettings.CameraID.Insert(0, 0);
                camera.CameraControlSettings.VAEventPTZSettings.RuleID.Insert(0, "");
                camera.CameraControlSettings.VAEventPTZSettings.Enable.Insert(0, 0);
                camera.CameraControlSettings.VAEventPTZSettings.Mode.Insert(0, EnumAutoRestartPTZMode.NONE);
                camera.CameraControlSettings.VAEventPTZSettings.Preset.Insert(0, "");
                camera.CameraControlSettings.VAEventPTZSettings.RestartMode.Insert(0, EnumAutoRestartPTZMode.NONE);
                camera.CameraControlSettings.VAEventPTZSettings.RestartPreset.Insert(0, "");
                camera.CameraControlSettings.VAEventPTZSettings.RestartDwell.Insert(0, 0);

                // The motion alarm event lists get the same placeholder, without a rule ID list.
                camera.CameraControlSettings.MAEventPTZSettings.CameraID.Insert(0, 0);
                camera.CameraControlSettings.MAEventPTZSettings.Enable.Insert(0, 0);
                camera.CameraControlSettings.MAEventPTZSettings.Mode.Insert(0, EnumAutoRestartPTZMode.NONE);
                camera.CameraControlSettings.MAEventPTZSettings.Preset.Insert(0, "");
                camera.CameraControlSettings.MAEventPTZSettings.RestartMode.Insert(0, EnumAutoRestartPTZMode.NONE);
                camera.CameraControlSettings.MAEventPTZSettings.RestartPreset.Insert(0, "");
                camera.CameraControlSettings.MAEventPTZSettings.RestartDwell.Insert(0, 0);

                signalLossSoftware[camera.Channel + 1] = camera.VideoLossSettings.SoftwareDetectionEnabled;
                signalLossSensitivity[camera.Channel + 1] = camera.VideoLossSettings.Sensitivity;
                signalLossRecording[camera.Channel + 1] = camera.VideoLossSettings.RecordingEnabled;

                // The inactivity trigger arrays are filled from the video loss settings, not from
                // a separate section of the request.
                inactivityTriggerEnabled[camera.Channel + 1] = camera.VideoLossSettings.TriggerEnabled;
                inactivityTriggerRelay[camera.Channel + 1] = camera.VideoLossSettings.TriggerRelay;
                inactivityTriggerPulsed[camera.Channel + 1] = camera.VideoLossSettings.TriggerPulsed;

                // This is a read, modify, write cycle. Only the enabled flag and four text fields
                // come from the request, and the other stored fields are passed back unchanged.
                var vlSettings = ServerContext.Settings.get_MOSLSettings(camera.Channel);
                vlSettings.bEnabled = (short)(camera.VideoLossSettings.EmailSettings.Enabled ? -1 : 0);
                vlSettings.sFromName = camera.VideoLossSettings.EmailSettings.FromName;
                vlSettings.sFrom = camera.VideoLossSettings.EmailSettings.FromAddress;
                vlSettings.sSubject = camera.VideoLossSettings.EmailSettings.Subject;
                vlSettings.sBody = camera.VideoLossSettings.EmailSettings.Body;
                ServerContext.Settings.set_MOSLSettings(camera.Channel, ref vlSettings);

                priorityAudioChannel[camera.Channel + 1] = camera.AudioSettings.PriorityAudioChannel;
                priorityAudioTalkDevice[camera.Channel + 1] = camera.AudioSettings.PriorityAudioTalkDevice;

                // The key is cleared first, so presets stored earlier beyond the new count do not
                // survive.
                RegistryUtil.ClearRegKey(
                    RegistryHive.LOCAL_MACHINE,
                    $"Software\\ZenleBex\\Vigil DVR\\Channel{camera.Channel + 1}\\DigitalPresets"
                );
                // Count records how many DigitalPresetN subkeys follow. An empty list writes 0 and
                // creates no subkeys.
                RegistryUtil.WriteIntValue(
                    RegistryHive.LOCAL_MACHINE,
                    $"Software\\ZenleBex\\Vigil DVR\\Channel{camera.Channel + 1}\\DigitalPresets",
                    "Count",
                    camera.DigitalPresets.Count
                );
                // Subkeys are numbered from 1, while the list is zero-based: with two presets,
                // DigitalPreset1 and DigitalPreset2 take list items 0 and 1.
                for (var i = 1; i <= camera.DigitalPresets.Count; i++)
                {
                    RegistryUtil.WriteStringValue(
                        RegistryHive.LOCAL_MACHINE,
                        $"Software\\ZenleBex\\Vigil DVR\\Channel{camera.Channel + 1}\\DigitalPresets\\DigitalPreset{i}",
                        "Name",
                        camera.DigitalPresets[i - 1].Name
                    );
                    RegistryUtil.WriteStringValue(
                        RegistryHive.LOCAL_MACHINE,
                        $"Software\\ZenleBex\\Vigil DVR\\Channel{camera.Channel + 1}\\DigitalPresets\\DigitalPreset{i}",
                        "DigitalPresetSourceInfo",
                        camera.DigitalPresets[i - 1].SourceInfo
                    );
                }

            }

            // The arrays are written back only after every camera has been applied.
            ServerContext.Settings.CameraNames = cameras;
            ServerContext.Settings.set_RecordSpeeds(eChannelRecordMode.CHAN_RECORD_CONSTANT, cameraSpeeds);
            ServerContext.Settings.set_RecordSpeeds(eChannelRecordMode.CHAN_RECORD_MOTION, cameraMotionSpeeds);
            ServerContext.Settings.set_RecordSpeeds(eChannelRecordMode.CHAN_RECORD_ALARM, cameraAlarmSpeeds);
            ServerContext.Settings.RecordResolutions = recordResolutions;
            ServerContext.Settings.PreFrameBuffer = preFrameBufferSeconds;
            ServerContext.Settings.CameraMaxDaysStorageEnabled = cameraMaxDaysStorageEnabled;
            ServerContext.Settings.CameraMaxDaysStorage = cameraMaxDaysStorage;
            ServerContext.Settings.ChannelRecordModes = channelRecordModes;
            ServerContext.Settings.IsVariableRecordSpeeds = isVariableRecordSpeeds;
            ServerContext.Settings.MotionSensitivity = motionSensitivity;
            ServerContext.Settings.MotionTriggerBlocks = motionTriggerBlocks;

            // The still-shot push target is global rather than per channel, so it is set once from
            // the request root.
            ServerContext.Settings.ServerPushPath = settings.PushStillShotSettings.Path;
            ServerContext.Settings.ServerPushUsername = settings.PushStillShotSettings.Username;
            ServerContext.Settings.ServerPushPassword = settings.PushStillShotSettings.Password;
            ServerContext.Settings.FtpTimeout = settings.PushStillShotSettings.FTPTimeout;
            ServerContext.Settings.ServerPushInterval = settings.PushStillShotSettings.Interval;
            ServerContext.Settings.ServerPushOverlayText = settings.PushStillShotSettings.OverlayText;

            ServerContext.Settings.CameraControlTypes = cameraControlTypes;
            ServerContext.Settings.CameraControlCOMPorts = cameraControlCOMPorts;
            ServerContext.Settings.CameraControlAddresses = cameraControlAddresses;
            ServerContext.Settings.CameraControlCamNums = cameraControlCamNums;
            ServerContext.Settings.CameraControlUserNames = cameraControlUserNames;
            ServerContext.Settings.CameraControlPasswords = cameraControlPasswords;

            ServerContext.Settings.SignalLossHardware = signalLossHardware;
            ServerContext.Settings.SignalLossSoftware = signalLossSoftware;
            ServerContext.Settings.SignalLossSensitivity = signalLossSensitivity;
            ServerContext.Settings.SignalLossRecording = signalLossRecording;

            ServerContext.Settings.InactivityTriggerEnabled = inactivityTriggerEnabled;
            ServerContext.Settings.InactivityTriggerRelay = inactivityTriggerRelay;
            ServerContext.Settings.InactivityTriggerPulsed = inactivityTriggerPulsed;

            ServerContext.Settings.PriorityAudioChannel = priorityAudioChannel;
            ServerContext.Settings.PriorityAudioTalkDevice = priorityAudioTalkDevice;

            {
                try
                {
                    // The delete and all inserts share one connection and one transaction, so the
                    // schedule table either takes the full new set of rows or keeps its previous
                    // contents.
                    using (var cn = DatabaseUtil.GetVigilDvrDB())
                    using (var tx = cn.BeginTransaction())
                    {
                        // The delete runs before any insert, so new rows are never removed by it.
                        using (var cmd = new SqlCommand(recordScheduleDeleteQuery, cn, tx))
                        {
                            cmd.ExecuteNonQuery();
                        }
                        // Each row gets its own command, with @p0 to @p5 bound from values[0] to
                        // values[5] in order.
                        foreach (var values in recordSchedules)
                        {
                            using (var cmd = new SqlCommand("exec sp_schedule_insert @p0, @p1, @p2, @p3, @p4, @p5", cn, tx))
                            {
                                for (var i = 0; i < values.Length; i++)
                                {
                                    cmd.Parameters.AddWithValue("@p" + i, values[i]);
                                }
                                cmd.ExecuteNonQuery();
                            }
                        }
                        // The commit comes only after every insert succeeds.
                        tx.Commit();
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is logged and passed on to the caller. The delete and any
                    // inserts are rolled back, so the stored schedules stay as they were.
                    Log.Error(ex.ToString());
                    throw;
                }
            }
        }

        /// <summary>
        /// Rebuilds the full destination list from the request and saves it, then derives the
        /// partition priority from it.
        /// </summary>
        private void SaveMediaDrivesSettings(VigilMediaDrivesRoot settings)
        {
            var destinations = new List<Destination>();
            foreach (var destination in settings.Destinations)
            {
                // Type and DriveType are cast from the request's values to the Destination enums;
                // the other fields are copied as they are.
                destinations.Add(new Destination()
                {
                    Name = destination.Name,
                    DestinationType = (Destination.EnumDestinationType)destination.Type,
                    DriveType = (Destination.DestinationDriveType)destination.DriveType,
                    Path = destination.Path,
                    RootPath = destination.RootPath,
                    AlarmReserved = destination.AlarmReserved,
                    PosReserved = destination.PosReserved,
                    IncludeFilePaths = destination.IncludeFilePaths,
                    IncludeAuditLog = destination.IncludeAuditLog,
                    IncludeExportAudit = destination.IncludeExportAudit,
                    RememberSelectionState = destination.RememberSelectionState,
                });
            }
            // The whole list is saved under the product's registry key in HKEY_LOCAL_MACHINE.
            DestinationsHelper.SaveDestinations(
                destinations,
                RegistryHive.LOCAL_MACHINE,
                "Software\\ZenleBex\\Vigil DVR"
            );
            // If any destination reserves a POS share (PosReserved > 0), partition priority is set
            // to high. Otherwise it is low, including when there are no destinations.
            ServerContext.Settings.PartitionPriority = settings.Destinations.Any(d => d.PosReserved > 0)
                ? EnumPartitionType.PPT_HIGH_PRIORITY
                : EnumPartitionType.PPT_LOW_PRIORITY;
        }

        /// <summary>
        /// Writes serial settings into four arrays indexed by comPort.Number. Ports absent from the
        /// request keep their stored values.
        /// </summary>
        private void SaveCOMPortSettings(VigilCOMPortsRoot settings)
        {
            foreach (var comPort in settings.COMPorts)
            {
                // Baud, data bits, stop bits and parity are cast from the request's numbers to the
                // matching enums.
                ServerContext.Settings.COMBaudRate[comPort.Number] = (eCOMBaudRate)comPort.Baud;
                ServerContext.Settings.COMDataBit[comPort.Number] = (eCOMDataBit)comPort.DataBits;
                ServerContext.Settings.COMStopBits[comPort.Number] = (eCOMStopBits)comPort.StopBits;
                ServerContext.Settings.COMParity[comPort.Number] = (eCOMParity)comPort.Parity;
            }
        }
    }
}
