// ReSharper disable CommentTypo

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

using ATLVIGILLib;

using Serilog;

using Vigil.PInvoke;

using ZentaDex.Core.Analytics;
using ZentaDex.Core.Utils;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Configuration.CameraSetup;

namespace ZentaDex.Core.DataPort.RequestHandlers;

internal partial class RemoteServerSettingsRequestHandler : RequestHandler
{
    #region Server to client

    /// <summary>
    /// Builds one camera-settings entry per camera and adds them to the given root, then fills the
    /// shared push-still-shot block. Schedules come from the database in one query. Per-camera
    /// values come from the settings object, the registry and a per-camera analytics loader. The
    /// arrays read before the loop are indexed by the 1-based camera number, so each must hold at
    /// least CameraCount + 1 elements. Arrays read inside the loop use i - 1 unless a trailing
    /// comment says otherwise.
    /// </summary>
    private void AddCameraSettings(VigilCameraSetupRoot settings)
    {
        // These arrays are read once and reused for every camera. Where they are indexed by i,
        // element 0 is never read here, so index 1 is the first camera.
        string[] sCameraNames = ServerContext.Settings.CameraNames;
        string[] sCameraRecordSpeeds = ServerContext.Settings.get_RecordSpeeds(eChannelRecordMode.eRecordConstant);
        string[] sCameraMotionRecordSpeeds = ServerContext.Settings.get_RecordSpeeds(eChannelRecordMode.eRecordMotion);
        string[] sCameraAlarmRecordSpeeds = ServerContext.Settings.get_RecordSpeeds(eChannelRecordMode.eRecordAlarm);
        int[] sCameraRecordResolutions = ServerContext.Settings.RecordResolutions;
        int[] nCameraPreFrameBufferAry = ServerContext.Settings.PreFrameBuffer;
        int[] nChannelRecordModeAry = ServerContext.Settings.ChannelRecordModes;
        string[] ssCameraEnableVarRateAry = ServerContext.Settings.IsVariableRecordSpeeds;
        int[] nCameraMotionPostTimerAry = ServerContext.Settings.PostMotionRecordTimer;
        bool[] bLimitMaxSpaceAry = ServerContext.Settings.CameraMaxDaysStorageEnabled;
        int[] nLimitMaxSpaceAry = ServerContext.Settings.CameraMaxDaysStorage;
        int[] nMotionTriggerBlocksAry = ServerContext.Settings.MotionTriggerBlocks;
        int[] nMotionSensitivityAry = ServerContext.Settings.MotionSensitivity;
        int[] nCameraControlTypeAry = ServerContext.Settings.CameraControlTypes;
        int[] nCameraControlCOMPortAry = ServerContext.Settings.CameraControlCOMPorts;
        int[] nCameraControlAddressAry = ServerContext.Settings.CameraControlAddresses;
        int[] nCameraControlCamNumAry = ServerContext.Settings.CameraControlCamNums;
        string[] sCameraControlUserNameAry = ServerContext.Settings.CameraControlUserNames;
        string[] sCameraControlPasswordAry = ServerContext.Settings.CameraControlPasswords;
        bool[] bEnableSignalLossSoftwareAry = ServerContext.Settings.SignalLossSoftware;
        int[] nIPCameraSignalLossSensitivityAry = ServerContext.Settings.SignalLossSensitivity;
        bool[] bEnableSignalLossVideoRecordingAry = ServerContext.Settings.SignalLossRecording;
        bool[] bEnableI_OTriggerforSignalLossAry = ServerContext.Settings.InactivityTriggerEnabled;
        int[] nI_ORelayforSignalLossAry = ServerContext.Settings.InactivityTriggerRelay;
        bool[] bPulseforSignalLossAry = ServerContext.Settings.InactivityTriggerPulsed;
        string[] sPriorityAudioChannelAry = ServerContext.Settings.PriorityAudioChannel;
        string[] sPriorityAudioTalkDeviceAry = ServerContext.Settings.PriorityAudioTalkDevice;

        // Recording schedules are keyed by 1-based camera number. Each list keeps the row order
        // the reader returns.
        var dict = new Dictionary<int, List<VigilScheduleSpan>>();
        // Alarm-alert schedules are keyed by camera number. They are later attached only to the
        // motion-alarm alert of that camera.
        var alarmScheduleDict = new Dictionary<int, List<VigilScheduleSpan>>();
        // Analytic schedules are keyed by the schedule type number, not the camera number. An
        // analytic rule later looks up its own ID plus 100.
        var analyticScheduleDict = new Dictionary<int, List<VigilScheduleSpan>>();

        // Only the database read is guarded. On any failure the dictionaries keep the rows already
        // read, and the camera loop still runs with whatever was collected, possibly nothing.
        try
        {
            using SqlConnection sqlConnection = DatabaseUtil.GetVigilDvrDB();

            // One query loads recording, alarm and analytic schedule rows together, so a single
            // pass can sort them into the three dictionaries.
            const string strSQL = "select * from schedule where schedule_type in (0, 1) or schedule_type >= 100";
            // The command and reader are disposed at the end of the block. The connection is
            // disposed when the try block exits.
            using (var sqlCommand = new SqlCommand(strSQL, sqlConnection))
            using (SqlDataReader dr = sqlCommand.ExecuteReader())
            {
                // Each row becomes one span appended to the list for its key.
                while (dr.Read())
                {
                    // Unboxing with (int) needs the column to hold a boxed int. A NULL cell throws
                    // InvalidCastException, and the catch below ends the read at that row.
                    int camNum = (int)dr["camera_number"];
                    int typeNum = (int)dr["schedule_type"];
                    // Any value set here is replaced by the switch that follows. The switch alone
                    // decides which dictionary receives the row.
                    Dictionary<int, List<VigilScheduleSpan>> scheduleDict = (int)dr["schedule_type"] == 0 ? dict : alarmScheduleDict;
                    // The two named types go to the recording and alarm dictionaries under their
                    // camera number. Every other type goes to the analytic dictionary under the
                    // type number itself.
                    switch ((EnumScheduleType)typeNum)
                    {
                        case EnumScheduleType.DSP:
                            scheduleDict = dict;
                            break;
                        case EnumScheduleType.AlarmRecording:
                            scheduleDict = alarmScheduleDict;
                            break;
                        default:
                            scheduleDict = analyticScheduleDict;
                            // For example, a row with schedule_type 103 is stored under key 103,
                            // whatever its camera_number. The rule with ID 3 reads it later.
                            camNum = typeNum;
                            break;
                    }
                    // A list is created the first time a key appears, so later rows for the same
                    // key append to it.
                    if (!scheduleDict.ContainsKey(camNum))
                    {
                        scheduleDict[camNum] = new List<VigilScheduleSpan>();
                    }

                    // Day, start and stop minutes and mode are copied as stored. Nothing here
                    // checks that start comes before stop.
                    scheduleDict[camNum].Add(new VigilScheduleSpan
                    {
                        Day = (int)dr["dayofweek"],
                        StartMinute = (int)dr["start_time"],
                        EndMinute = (int)dr["stop_time"],
                        Mode = (int)dr["record_mode"]
                    });
                }
            }
        }
        catch (Exception ex)
        {
            // The full exception text is logged, and the method carries on, so the client still
            // gets camera settings, with empty schedules for any rows not read.
            Log.Error(ex.ToString());
        }

        // This instance is refilled for each camera by the out call inside the loop.
        MotionAlarmSettings alg2mon = new MotionAlarmSettings();

        // Camera numbers run from 1 to CameraCount inclusive. With a count of 0 no camera entries
        // are added, but the push-still-shot block at the end is still filled.
        for (int i = 1; i <= ServerContext.CameraCount; ++i)
        {
            // These three reads use the 0-based channel index i - 1, while the analytics loader
            // below takes the 1-based number.
            var setting = ServerContext.Settings.get_IPCameraSettings(i - 1, false); // 0 base
            var codecSettings = ServerContext.Settings.get_CodecSettings(i - 1); // 0 base
            ServerContext.Settings.GetMotionAlarmSettings(i - 1, out alg2mon); // 0 base
            // Analytics settings are loaded per camera. They supply both the heatmap flag and the
            // rule list used further down.
            VASettings vasettings = new VASettings
            {
                Camera = i // 1 base
            };
            // Must run before GenerateHeatmap and Rules are read below, or those values would not
            // reflect this camera.
            vasettings.LoadSettings();

            // The mask is indexed by the 1-based camera number. Its first element is dropped when
            // copying, so a mask of length 5 yields 4 entries starting at element 1. A zero-length
            // mask would make the new array size negative and throw.
            bool[] motMask = ServerContext.Settings.MotionMask[i]; // 1 base
            bool[] eventMotSrc = new bool[motMask.Length - 1];
            Array.Copy(motMask, 1, eventMotSrc, 0, eventMotSrc.Length);
            // The motion-alarm mask is trimmed the same way, dropping element 0 before it is sent.
            bool[] motMaskCs = alg2mon.motionSettings.arrMotionMask;
            bool[] motionEventMotMask = new bool[motMaskCs.Length - 1];
            Array.Copy(motMaskCs, 1, motionEventMotMask, 0, motionEventMotMask.Length);

            // For Alarm List
            List<int> alarmRelatedChannels = new List<int>();
            // Related channels are a comma-separated string. Empty pieces are removed and pieces
            // that do not parse are skipped without error, so "1,,x, 3" gives [1, 3], since
            // TryParse accepts surrounding whitespace.
            foreach (string channelStr in alg2mon.alertSettings.sMotionAlarmRelatedChannels.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (int.TryParse(channelStr, out int channel))
                {
                    alarmRelatedChannels.Add(channel);
                }
            }

            // The 0-based channel index selects the email settings used for the video-loss block.
            EmailSettings videoLossEmailSettings = ServerContext.Settings.get_MOSLSettings(i - 1); // 0 base

            // These four arrays are read again on every pass and indexed with i - 1 when the
            // auto-restart block is built.
            var autoRestartPTZAry = ServerContext.Settings.AutoRestartPTZ;
            var autoRestartPTZModeAry = ServerContext.Settings.AutoRestartPTZMode;
            var autoRestartPTZPatternOrPresetNameAry = ServerContext.Settings.AutoRestartPTZPatternOrPresetName;
            var autoRestartPTZTimeoutAry = ServerContext.Settings.AutoRestartPTZTimeout;
            // Each per-camera event array may be null. The PTZ event blocks below turn null into
            // an empty list before trimming.
            int[] cameraControlAlarmEventDIAry = ServerContext.Settings.get_CameraControlAlarmEventDI(i - 1);
            string[] cameraControlAlarmEventPresetAry = ServerContext.Settings.get_CameraControlAlarmEventPreset(i - 1);
            string[] cameraControlAlarmEventReturnPTZAfterAlarmNameAry = ServerContext.Settings.get_CameraControlAlarmEventReturnPTZAfterAlarmName(i - 1);
            int[] cameraControlAlarmEventReturnPTZAfterAlarmDwellAry = ServerContext.Settings.get_CameraControlAlarmEventReturnPTZAfterAlarmDwell(i - 1);
            int[] cameraControlVAEventCameraIDAry = ServerContext.Settings.get_CameraControlVAEventCameraID(i - 1);
            string[] cameraControlVAEventRuleIDAry = ServerContext.Settings.get_CameraControlVAEventRuleID(i - 1);
            int[] cameraControlVAEventEnableAry = ServerContext.Settings.get_CameraControlVAEventEnable(i - 1);
            string[] cameraControlVAEventPresetAry = ServerContext.Settings.get_CameraControlVAEventPreset(i - 1);
            string[] cameraControlVAEventReturnPTZAfterVAPresetAry = ServerContext.Settings.get_CameraControlVAEventReturnPTZAfterVAPreset(i - 1);
            int[] cameraControlVAEventReturnPTZAfterVADwellAry = ServerContext.Settings.get_CameraControlVAEventReturnPTZAfterVADwell(i - 1);
            int[] cameraControlMAEventCameraIDAry = ServerContext.Settings.get_CameraControlMAEventCameraID(i - 1);
            int[] cameraControlMAEventEnableAry = ServerContext.Settings.get_CameraControlMAEventEnable(i - 1);
            string[] cameraControlMAEventPresetAry = ServerContext.Settings.get_CameraControlMAEventPreset(i - 1);
            string[] cameraControlMAEventReturnPTZAfterMAPresetAry = ServerContext.Settings.get_CameraControlMAEventReturnPTZAfterMAPreset(i - 1);
            int[] cameraControlMAEventReturnPTZAfterMADwellAry = ServerContext.Settings.get_CameraControlMAEventReturnPTZAfterMADwell(i - 1);

            // camera settings
            VigilCameraSettings camSettings = new VigilCameraSettings
            {
                Channel = i - 1, // 0 base
                Name = sCameraNames[i], // 1 base
                Brightness = ServerContext.Settings.GetBrightness(i - 1), // 0 base
                Contrast = ServerContext.Settings.GetContrast(i - 1), // 0 base
                Hue = ServerContext.Settings.GetHue(i - 1), // 0 base
                Sharpness = ServerContext.Settings.GetSharpness(i - 1), // 0 base
                SaturationU = ServerContext.Settings.SaturationU[i - 1], // 0 base
                SaturationV = ServerContext.Settings.SaturationV[i - 1], // 0 base
                RecordSpeeds = new VigilRecordSpeeds
                {
                    Constant = sCameraRecordSpeeds[i], // 1 base
                    Motion = sCameraMotionRecordSpeeds[i], // 1 base
                    Alarm = sCameraAlarmRecordSpeeds[i], // 1 base
                }
            };
            // A camera with no recording schedule rows gets its own new empty list rather than
            // null.
            camSettings.RecordSchedule = dict.ContainsKey(i) ? dict[i] : new List<VigilScheduleSpan>();
            // Pre-buffer, storage limit and storage-days arrays are 1-based. The two push arrays
            // just after use i - 1.
            camSettings.PreBufferSeconds = nCameraPreFrameBufferAry[i];
            camSettings.LimitMaximumStorage = bLimitMaxSpaceAry[i];
            camSettings.LimitMaximumStorageDays = nLimitMaxSpaceAry[i];
            // The push flags are per camera. Path, interval and credentials are shared and set
            // once after the loop.
            camSettings.PushStillShotSettingsEnabled = ServerContext.Settings.ServerPushEnabled[i - 1];
            camSettings.PushStillShotAppendTimestamp = ServerContext.Settings.ServerPushAppendTimestamp[i - 1];
            // Codec flags arrive as integers. Each is turned into a bool by comparing with 0, so
            // any nonzero value, including negatives, reads as true.
            camSettings.CodecSettings = new VigilCodecSettings
            {
                CompressRatio = codecSettings.nCompressRatio,
                NoiseReduction = codecSettings.nNoiseReduction,
                Sensitivity = codecSettings.nSensitivity,
                NoiseLevel = codecSettings.nNoiseLevel,
                KeyFrameRates = codecSettings.nKeyFrameRates,
                Codec = (EnumVideoCodecType)codecSettings.nCodec,
                SearchDist = codecSettings.nSearchDist,
                QuantType = codecSettings.nQuantType,
                MEAlgorithm = codecSettings.nMEAlgorithm,
                MEAccuracy = codecSettings.nMEAccuracy,
                MEMV = codecSettings.nMEMV,
                Bitrate = codecSettings.nBitrate,
                HikBitrate = codecSettings.nHikBitrate,
                ShowPreview = codecSettings.bShowPreview != 0,
                MLJPEGEnabled = codecSettings.bMLJPEGEnabled != 0,
                DetectColor = codecSettings.bDetectColor != 0,
                UseBFrame = codecSettings.bUseBFrame != 0,
                VBR = codecSettings.bVBR != 0,
                RestrictMaxBitrate = codecSettings.bRestrictMaxBitrate != 0,
                ShowStat = codecSettings.bShowStat != 0,
            };

            // Recording mode and post-motion time use the 1-based arrays, while
            // MotionAlarmRecordOnly uses i - 1.
            camSettings.RecordingModeSettings = new VigilRecordingModeSettings
            {
                RecordingMode = nChannelRecordModeAry[i],
                MotionAlarmRecordOnly = ServerContext.Settings.MotionAlarmRecordOnly[i - 1],
                VariableSpeed = ssCameraEnableVarRateAry[i] != "0",
                PostMotionRecordSeconds = nCameraMotionPostTimerAry[i],
                MotionSettings = new VigilMotionSettings
                {
                    MotionMask = eventMotSrc,
                    MotionTriggerBlocks = nMotionTriggerBlocksAry[i],
                    MotionSensitivity = nMotionSensitivityAry[i],
                },
                MotionAlarmSettings = new VigilMotionAlarmSettings
                {
                    PostMotionTimer = alg2mon.nPostMotionTimer,
                    MotionSettings = new VigilMotionSettings
                    {
                        MotionMask = motionEventMotMask,
                        MotionSensitivity = alg2mon.motionSettings.nMotionSensitivity,
                        MotionTriggerBlocks = alg2mon.motionSettings.nMotionTriggerBlocks
                    },
                    MotionAlarmVectorSettings = new VigilMotionVectorSettings
                    {
                        Vector = alg2mon.nVector,
                        VectorTimeout = alg2mon.nVectorTimeout,
                        VectorUICoords = alg2mon.sVectorUICoords,
                    },
                    AlarmAlertSettings = new VigilAlarmAlertSettings
                    {
                        Enabled = alg2mon.alertSettings.bEnabled != 0,
                        Priority = alg2mon.alertSettings.nPriority,
                        Relay = alg2mon.alertSettings.nRelay,
                        Pulsed = alg2mon.alertSettings.bPulsed != 0,
                        UseSchedule = alg2mon.alertSettings.bUseSchedule != 0,
                        Schedule = alarmScheduleDict.ContainsKey(i) ? alarmScheduleDict[i] : new List<VigilScheduleSpan>(),
                        LocalAlarm = alg2mon.alertSettings.bServerLocalAlarm != 0,
                        RelatedChannels = alarmRelatedChannels,
                        MonitorOut = alg2mon.alertSettings.nMonitorOut,
                        AudioAlertType = (EnumAlarmAudioNotifyType)alg2mon.alertSettings.nAudioAlertType,
                        AudioAlertFile = alg2mon.alertSettings.sAudioAlertFile,
                        AutoAckTimeout = alg2mon.alertSettings.nAutoAckTimeout,
                        EmailSettings = new VigilEmailSettings
                        {
                            Enabled = alg2mon.alertSettings.EmailSettings.bEnabled != 0,
                            FromName = alg2mon.alertSettings.EmailSettings.sFromName,
                            FromAddress = alg2mon.alertSettings.EmailSettings.sFrom,
                            Subject = alg2mon.alertSettings.EmailSettings.sSubject,
                            Body = alg2mon.alertSettings.EmailSettings.sBody,
                            AttachStillShot = alg2mon.alertSettings.EmailSettings.bAttachStillShot != 0,
                            AttachPreAlarmVideo = alg2mon.alertSettings.EmailSettings.bAttachPreAlarmVideo != 0,
                            PreAlarmTime = alg2mon.alertSettings.EmailSettings.nPreAlarmTime,
                            SleepEnabled = alg2mon.alertSettings.EmailSettings.bSleepEnabled != 0,
                            SleepTimeout = alg2mon.alertSettings.EmailSettings.nSleepTimeout,
                        }
                    }
                },
                GenerateHeatmap = vasettings.GenerateHeatmap
            };
            // Connection details are copied field by field from the 0-based settings record.
            // Integer flags become bools by comparing with 0, and the two type checks are derived
            // from nType alone.
            camSettings.NetworkCameraSettings = new NetworkCameraSettings
            {
                Address = setting.bstrAddress,
                AudioTalk = setting.bAudioTalk != 0,
                Channel = setting.nChannel, // 1 base
                Enable = setting.bEnable != 0,
                FastDecompress = setting.bFastDecompress != 0,
                IPPort = setting.nIPPort,
                Password = setting.bstrPassword,
                ReCompress = setting.bReCompress != 0,
                RemoteWebInterface = setting.bRemoteWebInterface != 0,
                Resolution = setting.nResolution,
                RTSPOverTCP = setting.bRTSPOverTCP != 0,
                RTSPPort = setting.nRTSPPort,
                StreamType = setting.eStreamType,
                SubStream = setting.bSubStream != 0,
                SubStreamType = setting.eSubStreamType,
                SubstreamURL = setting.bstrSubstreamURL,
                Timeout = setting.nTimeout,
                Type = setting.nType,
                URL = setting.bstrURL,
                UserName = setting.bstrUserName,
                IsMultipleCameras = setting.nType == 37,
                IsZentaDex = setting.nType == 19,
            };
            // Control settings mix 1-based arrays, i - 1 arrays, a registry read, and the
            // per-camera event arrays read earlier in the loop.
            camSettings.CameraControlSettings = new VigilCameraControlSettings
            {
                Type = nCameraControlTypeAry[i] == 0 ? 37 : nCameraControlTypeAry[i],
                COMPort = nCameraControlCOMPortAry[i],
                CenterImage = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, @$"Software\ZENLELIX Tech\Vigil DVR\Channel{i}\DigitalPTZ", "DigitalPTZCenterlizeEnable", true, RegistryView.Default),
                Address = nCameraControlAddressAry[i],
                CameraNumber = nCameraControlCamNumAry[i],
                Username = sCameraControlUserNameAry[i],
                Password = sCameraControlPasswordAry[i],
                PushButtonPTZ = ServerContext.Settings.PushButtonPTZ[i - 1],
                ThreeDPTZ = ServerContext.Settings.ThreeDPTZ[i - 1],
                AutoRestartPTZSettings = new VigilAutoRestartPTZSettings
                {
                    Enabled = autoRestartPTZAry[i - 1],
                    Mode = (EnumAutoRestartPTZMode)autoRestartPTZModeAry[i - 1],
                    NameOrNumber = autoRestartPTZPatternOrPresetNameAry[i - 1],
                    Timeout = autoRestartPTZTimeoutAry[i - 1]
                },
                AlarmEventPTZSettings = new VigilAlarmEventPTZSettings
                {
                    DI = cameraControlAlarmEventDIAry?.ToList() ?? new List<int>(1),
                    Preset = cameraControlAlarmEventPresetAry?.ToList() ?? new List<string>(1),
                    RestartPreset = cameraControlAlarmEventReturnPTZAfterAlarmNameAry?.ToList() ?? new List<string>(1),
                    RestartDwell = cameraControlAlarmEventReturnPTZAfterAlarmDwellAry?.ToList() ?? new List<int>(1),
                },
                VAEventPTZSettings = new VigilAlarmEventPTZSettings
                {
                    CameraID = cameraControlVAEventCameraIDAry?.ToList() ?? new List<int>(1),
                    RuleID = cameraControlVAEventRuleIDAry?.ToList() ?? new List<string>(1),
                    Enable = cameraControlVAEventEnableAry?.ToList() ?? new List<int>(1),
                    Preset = cameraControlVAEventPresetAry?.ToList() ?? new List<string>(1),
                    RestartPreset = cameraControlVAEventReturnPTZAfterVAPresetAry?.ToList() ?? new List<string>(1),
                    RestartDwell = cameraControlVAEventReturnPTZAfterVADwellAry?.ToList() ?? new List<int>(1),
                },
                MAEventPTZSettings = new VigilAlarmEventPTZSettings
                {
                    CameraID = cameraControlMAEventCameraIDAry?.ToList() ?? new List<int>(1),
                    Enable = cameraControlMAEventEnableAry?.ToList() ?? new List<int>(1),
                    Preset = cameraControlMAEventPresetAry?.ToList() ?? new List<string>(1),
                    RestartPreset = cameraControlMAEventReturnPTZAfterMAPresetAry?.ToList() ?? new List<string>(1),
                    RestartDwell = cameraControlMAEventReturnPTZAfterMADwellAry?.ToList() ?? new List<int>(1),
                }

            };

            // Video-loss detection, recording and relay trigger values come from the 1-based
            // arrays. The email part comes from the record read with i - 1.
            camSettings.VideoLossSettings = new VigilVideoLossSettings
            {
                SoftwareDetectionEnabled = bEnableSignalLossSoftwareAry[i],
                Sensitivity = nIPCameraSignalLossSensitivityAry[i],
                RecordingEnabled = bEnableSignalLossVideoRecordingAry[i],
                TriggerEnabled = bEnableI_OTriggerforSignalLossAry[i],
                TriggerRelay = nI_ORelayforSignalLossAry[i],
                TriggerPulsed = bPulseforSignalLossAry[i],
                EmailSettings = new VigilEmailSettings
                {
                    Enabled = videoLossEmailSettings.bEnabled != 0,
                    FromName = videoLossEmailSettings.sFromName,
                    FromAddress = videoLossEmailSettings.sFrom,
                    Subject = videoLossEmailSettings.sSubject,
                    Body = videoLossEmailSettings.sBody
                }
            };

            // Both priority audio values use the 1-based arrays.
            camSettings.AudioSettings = new VigilAudioSettings { PriorityAudioChannel = sPriorityAudioChannelAry[i], PriorityAudioTalkDevice = sPriorityAudioTalkDeviceAry[i] };

            // Each event list loses its first element, so an array [x, a, b] is sent as [a, b].
            // The Count checks keep the empty fallback lists from throwing
            // ArgumentOutOfRangeException.
            if (camSettings.CameraControlSettings.AlarmEventPTZSettings.DI.Count > 0) camSettings.CameraControlSettings.AlarmEventPTZSettings.DI.RemoveAt(0);
            // Mode and RestartMode are not filled in this method, so they are trimmed in whatever
            // state the settings type gives them.
            if (camSettings.CameraControlSettings.AlarmEventPTZSettings.Mode.Count > 0) camSettings.CameraControlSettings.AlarmEventPTZSettings.Mode.RemoveAt(0);
            if (camSettings.CameraControlSettings.AlarmEventPTZSettings.Preset.Count > 0) camSettings.CameraControlSettings.AlarmEventPTZSettings.Preset.RemoveAt(0);
            if (camSettings.CameraControlSettings.AlarmEventPTZSettings.RestartMode.Count > 0) camSettings.CameraControlSettings.AlarmEventPTZSettings.RestartMode.RemoveAt(0);
            if (camSettings.CameraControlSettings.AlarmEventPTZSettings.RestartPreset.Count > 0) camSettings.CameraControlSettings.AlarmEventPTZSettings.RestartPreset.RemoveAt(0);
            if (camSettings.CameraControlSettings.AlarmEventPTZSettings.RestartDwell.Count > 0) camSettings.CameraControlSettings.AlarmEventPTZSettings.RestartDwell.RemoveAt(0);

            // The analytics-event lists are trimmed the same way, each on its own. Lists of
            // different lengths stay as long as their sources minus one.
            if (camSettings.CameraControlSettings.VAEventPTZSettings.CameraID.Count > 0) camSettings.CameraControlSettings.VAEventPTZSettings.CameraID.RemoveAt(0);
            if (camSettings.CameraControlSettings.VAEventPTZSettings.RuleID.Count > 0) camSettings.CameraControlSettings.VAEventPTZSettings.RuleID.RemoveAt(0);
            if (camSettings.CameraControlSettings.VAEventPTZSettings.Enable.Count > 0) camSettings.CameraControlSettings.VAEventPTZSettings.Enable.RemoveAt(0);
            if (camSettings.CameraControlSettings.VAEventPTZSettings.Mode.Count > 0) camSettings.CameraControlSettings.VAEventPTZSettings.Mode.RemoveAt(0);
            if (camSettings.CameraControlSettings.VAEventPTZSettings.Preset.Count > 0) camSettings.CameraControlSettings.VAEventPTZSettings.Preset.RemoveAt(0);
            if (camSettings.CameraControlSettings.VAEventPTZSettings.RestartMode.Count > 0) camSettings.CameraControlSettings.VAEventPTZSettings.RestartMode.RemoveAt(0);
            if (camSettings.CameraControlSettings.VAEventPTZSettings.RestartPreset.Count > 0) camSettings.CameraControlSettings.VAEventPTZSettings.RestartPreset.RemoveAt(0);
            if (camSettings.CameraControlSettings.VAEventPTZSettings.RestartDwell.Count > 0) camSettings.CameraControlSettings.VAEventPTZSettings.RestartDwell.RemoveAt(0);

            // The motion-alarm event lists get the same trim. An entry is removed only where a
            // list is non-empty.
            if (camSettings.CameraControlSettings.MAEventPTZSettings.CameraID.Count > 0) camSettings.CameraControlSettings.MAEventPTZSettings.CameraID.RemoveAt(0);
            if (camSettings.CameraControlSettings.MAEventPTZSettings.Enable.Count > 0) camSettings.CameraControlSettings.MAEventPTZSettings.Enable.RemoveAt(0);
            if (camSettings.CameraControlSettings.MAEventPTZSettings.Mode.Count > 0) camSettings.CameraControlSettings.MAEventPTZSettings.Mode.RemoveAt(0);
            if (camSettings.CameraControlSettings.MAEventPTZSettings.Preset.Count > 0) camSettings.CameraControlSettings.MAEventPTZSettings.Preset.RemoveAt(0);
            if (camSettings.CameraControlSettings.MAEventPTZSettings.RestartMode.Count > 0) camSettings.CameraControlSettings.MAEventPTZSettings.RestartMode.RemoveAt(0);
            if (camSettings.CameraControlSettings.MAEventPTZSettings.RestartPreset.Count > 0) camSettings.CameraControlSettings.MAEventPTZSettings.RestartPreset.RemoveAt(0);
            if (camSettings.CameraControlSettings.MAEventPTZSettings.RestartDwell.Count > 0) camSettings.CameraControlSettings.MAEventPTZSettings.RestartDwell.RemoveAt(0);

            // Every rule loaded for this camera becomes one analytic rule entry, in the order the
            // rule collection yields its values.
            foreach (VARule rule in vasettings.Rules.Values)
            {
                List<int> relatedChannels = new List<int>();
                // Related channels are parsed exactly as for the motion alarm. Blanks are dropped
                // and non-numeric pieces are silently ignored.
                foreach (string channelStr in rule.AlarmAlertSettings.sVARuleAlarmRelatedChannels.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (int.TryParse(channelStr, out int channel))
                    {
                        relatedChannels.Add(channel);
                    }
                }

                // The alert block mirrors the motion-alarm one, except that its schedule comes
                // from the analytic dictionary.
                camSettings.AnalyticRules.Add(new VigilAnalyticRule
                {
                    ID = rule.ID,
                    GUID = rule.GUID,
                    IsExternalRule = rule.IsExternalRule,
                    Name = rule.Name,
                    TypeName = rule.DisplayName,
                    Enabled = rule.Enabled,
                    Description = rule.Description,
                    DisplayType = (EnumAnalyticsDisplayType)rule.Display,
                    IsPrivateRule = rule.IsPrivateRule,
                    AlarmDwell = rule.AlarmDwell,
                    AlarmAlertSettings = new VigilAlarmAlertSettings
                    {
                        Enabled = rule.AlarmAlertSettings.bEnabled != 0,
                        Priority = rule.AlarmAlertSettings.nPriority,
                        Relay = rule.AlarmAlertSettings.nRelay,
                        Pulsed = rule.AlarmAlertSettings.bPulsed != 0,
                        UseSchedule = rule.AlarmAlertSettings.bUseSchedule != 0,
                        Schedule = analyticScheduleDict.ContainsKey(rule.ID + 100) ? analyticScheduleDict[rule.ID + 100] : new List<VigilScheduleSpan>(),
                        LocalAlarm = rule.AlarmAlertSettings.bServerLocalAlarm != 0,
                        RelatedChannels = relatedChannels,
                        MonitorOut = rule.AlarmAlertSettings.nMonitorOut,
                        AudioAlertType = (EnumAlarmAudioNotifyType)rule.AlarmAlertSettings.nAudioAlertType,
                        AudioAlertFile = rule.AlarmAlertSettings.sAudioAlertFile,
                        AutoAckTimeout = rule.AlarmAlertSettings.nAutoAckTimeout,
                        EmailSettings = new VigilEmailSettings
                        {
                            Enabled = rule.AlarmAlertSettings.EmailSettings.bEnabled != 0,
                            FromName = rule.AlarmAlertSettings.EmailSettings.sFromName,
                            FromAddress = rule.AlarmAlertSettings.EmailSettings.sFrom,
                            Subject = rule.AlarmAlertSettings.EmailSettings.sSubject,
                            Body = rule.AlarmAlertSettings.EmailSettings.sBody,
                            AttachStillShot = rule.AlarmAlertSettings.EmailSettings.bAttachStillShot != 0,
                            AttachPreAlarmVideo = rule.AlarmAlertSettings.EmailSettings.bAttachPreAlarmVideo != 0,
                            PreAlarmTime = rule.AlarmAlertSettings.EmailSettings.nPreAlarmTime,
                            SleepEnabled = rule.AlarmAlertSettings.EmailSettings.bSleepEnabled != 0,
                            SleepTimeout = rule.AlarmAlertSettings.EmailSettings.nSleepTimeout,
                        }
                    }
                });
            }

            // Digital presets are numbered from 1 and read from consecutive registry keys under
            // this channel.
            int digitalPresetNum = 1;
            // The loop ends at the first missing or empty name, so presets 1, 2 and 4 yield only 1
            // and 2.
            while (true)
            {
                // The 1-based camera number and the preset number together pick the registry key.
                string regPath = @$"Software\ZENLELIX Tech\Vigil DVR\Channel{i}\DigitalPresets\DigitalPreset{digitalPresetNum}";
                string digitalPresetName = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, regPath, "Name", "", RegistryView.Default);
                if (string.IsNullOrEmpty(digitalPresetName))
                    break;

                // A missing source value is read as an empty string, and the preset is still
                // added.
                string digitalPresetSource = RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, regPath, "DigitalPresetSourceInfo", "", RegistryView.Default);
                camSettings.DigitalPresets.Add(new VigilDigitalPreset()
                {
                    Number = digitalPresetNum,
                    Name = digitalPresetName,
                    SourceInfo = digitalPresetSource
                });

                // Numbers advance by one, so Number matches the registry key suffix of each preset
                // added.
                digitalPresetNum++;
            }

            // Entries are appended in camera order, so the list position equals the 0-based
            // channel.
            settings.CameraSettings.Add(camSettings);
        }

        // These values are shared by all cameras and set once, even when no cameras were added.
        settings.PushStillShotSettings.Path = ServerContext.Settings.ServerPushPath;
        settings.PushStillShotSettings.Interval = ServerContext.Settings.ServerPushInterval;
        settings.PushStillShotSettings.Username = ServerContext.Settings.ServerPushUsername;
        settings.PushStillShotSettings.Password = ServerContext.Settings.ServerPushPassword;
        settings.PushStillShotSettings.FTPTimeout = ServerContext.Settings.FtpTimeout;
    }
    #endregion
}
