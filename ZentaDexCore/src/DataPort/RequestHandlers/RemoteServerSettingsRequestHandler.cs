/*
 * Handles remote requests that read or change server settings. BuildResponse picks a handler group
 * from the request's Operator field, and most groups then switch on Operation, and some also on
 * Action, to reach one small handler. Handlers put their output into Response with AddParam. They
 * read and write state on the shared ServerContext (Master, Settings, AudioRecorder,
 * CameraControl, AnalogSequence), registry values under the DVR key, and service operations sent
 * through IntegrityCommunicator. Audio "set" handlers walk several records in one request with
 * Request.MoveNext. For operators whose handler result is captured, a false return turns the
 * trailing Result param into FAIL.
 */
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using ZentaDex.Core.Users;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VigilServices;
using ZentaDex.Settings.Capabilities;
using ATLCAMERACONTROLLib;
using ATLREQUESTLib;
using ATLVIGILLib;
using Serilog;
using Timer = System.Timers.Timer;
using Vigil;
using Vigil.Utils;
using ATLPARSERLib;
using Vigil.PInvoke;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    internal partial class RemoteServerSettingsRequestHandler : RequestHandler
    {
        public RemoteServerSettingsRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
            : base(request, socket, serverContext)
        {
        }

        public override void BuildResponse()
        {
            // When the server context is not initialized, the method returns before adding
            // anything, so the client gets no Result param at all.
            if (!ServerContext.Initialized)
                return;

            var hasError = false;
            // Fields are read with an empty default, so a missing field logs as empty brackets
            // rather than failing.
            Log.Debug("Request.Field(Operator).ToLower() :[" + Request.Field("Operator", "").ToLower() + "]");
            Log.Debug("Request.Field(Operation).ToLower() :[" + Request.Field("Operation", "").ToLower() + "]");
            Log.Debug("Request.Field(Action).ToLower() :[" + Request.Field("Action", "").ToLower() + "]");
            Log.Debug("Request.Field(Channel).ToLower() :[" + Request.Field("Channel", "").ToLower() + "]");
            Log.Debug("Request.Field(NewValue).ToLower() :[" + Request.Field("NewValue", "").ToLower() + "]");
            // Records the call in the server log with the caller's IP, the Operation name and the
            // size of the raw request data.
            ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), "RemoteServerSettingsRequestHandler:[" + Request.Field("Operation", "") + "]", Request.Data.Length, ""), GetRemoteHostIP());

            // Operator is matched case-insensitively through ToUpper. An unmatched operator runs
            // no handler, leaves hasError false and still answers Result=OK.
            switch (Request.Field("Operator", "").ToUpper())
            {
                // For DVRCONFIG, ANALOGSEQUENCER, AUDIORECORDER, MASTER, RECORDER, VIGILCONNECT
                // and REMOTEFILEVIEWER, nothing is assigned to hasError, so these operators always
                // end with Result=OK, even where the handler returns a bool.
                case "DVRCONFIG":
                    BuildDvrConfigResponse();
                    break;
                case "ANALOGSEQUENCER":
                    AnalogSequencerResponse();
                    break;
                case "AUDIORECORDER":
                    AudioRecorderResponse();
                    break;
                case "MASTER":
                    BuildMasterResponse();
                    break;
                case "RECORDER":
                    BuildRecorderResponse();
                    break;
                case "SETTINGS":
                    hasError = !BuildSettingsResponse();
                    break;
                case "VIGILCONNECT":
                    BuildVigilConnectResponse();
                    break;
                case "CAMERASTREAMSETTINGS":
                    hasError = !BuildCameraStreamSettingsResponse();
                    break;
                case "REMOTEFILEVIEWER":
                    RemoteFileViewerResponse();
                    break;
                case "ADVANCEDREPORTING":
                    hasError = !AdvancedReportingResponse();
                    break;
                case "GETSERVERSETTINGS":
                    hasError = !GetServerSettingsResponse();
                    break;
                case "SETSERVERSETTINGS":
                    hasError = !SetServerSettingsResponse();
                    break;
                case "SETIPCAMERASETTINGS":
                    hasError = !SetIPCameraSettingsResponse();
                    break;
                case "GETIPCAMERAURL":
                    hasError = !GetIPCameraURLResponse();
                    break;
                case "GETSUPPORTSSUBSTREAM":
                    hasError = !GetSupportsSubStreamResponse();
                    break;
                case "PINGIP":
                    hasError = !PingIPResponse();
                    break;
                case "TESTNTP":
                    hasError = !TestNTP();
                    break;
                case "RUNNETTIMESYNC":
                    hasError = !RunNetTimeSync();
                    break;
                case "RESETINVALIDLOGINS":
                    hasError = !ResetInvalidLogins();
                    break;
                case "RESETINITIALFOOTAGEDATE":
                    hasError = !ResetInitialFootageDate();
                    break;
                case "GETCAMERACONTROLCAPSEX":
                    hasError = !GetCameraControlCapsEx();
                    break;
                case "TESTSERVERPUSHSETTINGS":
                    hasError = !TestServerPushSettings();
                    break;
            }

            // Appended after the handler's own params, so it is the last param. TESTVIGILCONNECT
            // has already added its own Result param, so that response carries two params named
            // Result.
            Response.AddParam("Result", (hasError ? "FAIL" : "OK"));
        }


        #region AnalogSequencer

        /// <summary>
        /// Unknown operations do nothing, and the method returns true in every case; BuildResponse
        /// discards that value.
        /// </summary>
        private bool AnalogSequencerResponse()
        {
            switch (Request.Field("Operation", "").ToUpper())
            {
                case "STARTSEQUENCE":
                    StartSequenceResponse();
                    break;
                case "STOPSEQUENCE":
                    StopSequenceResponse();
                    break;
            }

            return true;
        }

        private void StopSequenceResponse()
        {
            // A missing or non-numeric Monitor field becomes 0 and is passed to StopSequence
            // without a range check.
            var number = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Monitor", ""), 0);
            ServerContext.AnalogSequence.StopSequence(number);
        }

        private void StartSequenceResponse()
        {
            var number = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Monitor", ""), 0);
            // Uses the same Monitor parsing as StopSequenceResponse; the second argument is always
            // 0.
            ServerContext.AnalogSequence.StartSequence(number, 0);
        }
        #endregion

        #region AudioOptions
        /// <summary>
        /// Only the listed operations do anything, and the method returns true whatever happens
        /// inside them.
        /// </summary>
        private bool AudioRecorderResponse()
        {
            switch (Request.Field("Operation", "").ToUpper())
            {
                case "AUDIOSETTINGS":
                    AudioSettingsResponse();
                    break;
                case "VOLUME":
                    VolumeResponse();
                    break;
                case "CHANNELRECORDING":
                    ChannelRecordingResponse();
                    break;
                case "CHANNELACTIVE":
                    ChannelActiveResponse();
                    break;
                case "CHANNELRECORDMODE":
                    ChannelRecordModeResponse();
                    break;
                case "CHANNELSTATUS":
                    ChannelStatusResponse();
                    break;
                case "RELOADSCHEDULE":
                    ReloadScheduleResponse();
                    break;

            }
            return true;
        }

        /// <summary>
        /// Only Action=GET produces output. Channels are 1-based. A Channel of 0 or below,
        /// including a missing field, lists every channel from 1 to AudioChannelCount as repeated
        /// ChannelActive params. A positive channel above the count adds nothing. Example: with 4
        /// channels and no Channel field, four ChannelActive params come back in channel order.
        /// </summary>
        private void ChannelActiveResponse()
        {
            if (Request.Field("Action", "").ToUpper() == "GET")
            {
                var count = ServerContext.Master.AudioChannelCount;
                var channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
                if (channel > 0)
                {
                    if (channel <= count)
                    {
                        Response.AddParam("ChannelActive", ServerContext.AudioRecorder.get_ChannelActive(channel).ToString());
                    }
                }
                else
                {
                    for (int i = 1; i <= count; i++)
                    {
                        Response.AddParam("ChannelActive", ServerContext.AudioRecorder.get_ChannelActive(i).ToString());
                    }
                }
            }
        }

        /// <summary>
        /// GET works like ChannelActiveResponse but sends two params per channel: the live
        /// recording flag and the stored NormallyRecording flag. Any Action other than GET,
        /// including a missing one, is treated as a set.
        /// </summary>
        private void ChannelRecordingResponse()
        {
            var count = ServerContext.Master.AudioChannelCount;
            if (Request.Field("Action", "").ToUpper() == "GET")
            {
                var channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
                if (channel > 0)
                {
                    if (channel <= count)
                    {
                        // Registry devices are 0-based while channels are 1-based, so channel 1
                        // reads the key ending in Device0.
                        var registryPath = @"Software\ZENLELIX Tech\Vigil DVR\Audio" + @"\Device" + (channel - 1);
                        Response.AddParam("ChannelRecording", ServerContext.AudioRecorder.get_ChannelRecording(channel).ToString());
                        Response.AddParam("ChannelNormallyRecording", RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, registryPath, "NormallyRecording", false).ToString());
                    }
                }
                else
                {
                    for (int i = 1; i <= count; i++)
                    {
                        var registryPath = @"Software\ZENLELIX Tech\Vigil DVR\Audio" + @"\Device" + (i - 1);
                        Response.AddParam("ChannelRecording", ServerContext.AudioRecorder.get_ChannelRecording(i).ToString());
                        Response.AddParam("ChannelNormallyRecording", RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, registryPath, "NormallyRecording", false).ToString());
                    }
                }
            }
            else
            {
                // Set mode treats each request record as one change. The only exit is a record
                // whose Channel parses outside 1..count, so the record sequence must reach such a
                // state (a missing Channel parses to 0).
                while (true)
                {
                    var channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
                    if (channel < 1 || channel > count)
                        break;
                    // The current recording state is the default, so a NewValue that does not
                    // parse leaves the channel unchanged.
                    ServerContext.AudioRecorder.set_ChannelRecording(channel, NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("NewValue", ""), ServerContext.AudioRecorder.get_ChannelRecording(channel)));
                    // The registry is written only when NormallyRecording parses with
                    // bool.TryParse ("true" or "false", any case); otherwise the stored flag stays
                    // as it was.
                    if (bool.TryParse(Request.Field("NormallyRecording", ""), out var NormallyRecording))
                    {
                        var registryPath = @"Software\ZENLELIX Tech\Vigil DVR\Audio" + @"\Device" + (channel - 1);
                        RegistryUtil.WriteBoolValue(RegistryHive.LocalMachine, registryPath, "NormallyRecording", NormallyRecording);
                    }
                    // Moves to the next record before the loop re-reads Channel. Without this the
                    // loop would keep reading the same channel.
                    Request.MoveNext();
                }
            }
        }

        /// <summary>
        /// Unlike ChannelActiveResponse, GET here lists all channels for any out-of-range Channel,
        /// including one above the count. VolumeSelection is cast to eVolumeSelection without a
        /// range check and defaults to 0.
        /// </summary>
        private void VolumeResponse()
        {
            var count = ServerContext.Master.AudioChannelCount;
            if (Request.Field("Action", "").ToUpper() == "GET")
            {
                var channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
                var volumeSelection = NoneExceptionConvert.ToInt32WithDefault(Request.Field("VolumeSelection", ""), 0);
                if (channel > 0 && channel <= count)
                {
                    Response.AddParam("Volume", ServerContext.AudioRecorder.get_Volume((eVolumeSelection)volumeSelection, channel).ToString());
                }
                else
                {
                    for (int i = 1; i <= count; i++)
                    {
                        Response.AddParam("Volume", ServerContext.AudioRecorder.get_Volume((eVolumeSelection)volumeSelection, i).ToString());
                    }
                }
            }
            else
            {
                // Each record sets one channel's volume. Here a missing or non-numeric NewValue
                // writes 0, rather than keeping the current value as ChannelRecordingResponse
                // does.
                while (true)
                {
                    var channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
                    var volumeSelection = NoneExceptionConvert.ToInt32WithDefault(Request.Field("VolumeSelection", ""), 0);
                    if (channel < 1 || channel > count)
                        break;

                    ServerContext.AudioRecorder.set_Volume((eVolumeSelection)volumeSelection, channel, NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0));
                    Request.MoveNext();
                }
            }
        }

        /// <summary>
        /// No Action check, so any Action reads. The record mode enum is sent as its integer value.
        /// Channel handling follows ChannelActiveResponse: 0 or below lists all, above the count
        /// adds nothing.
        /// </summary>
        private void ChannelRecordModeResponse()
        {
            var count = ServerContext.Master.AudioChannelCount;
            var channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            if (channel > 0)
            {
                if (channel <= count)
                {
                    Response.AddParam("ChannelRecordMode", ((int)ServerContext.AudioRecorder.get_ChannelRecordMode(channel)).ToString());
                }
            }
            else
            {
                for (int i = 1; i <= count; i++)
                {
                    Response.AddParam("ChannelRecordMode", ((int)ServerContext.AudioRecorder.get_ChannelRecordMode(i)).ToString());
                }
            }
        }

        /// <summary>
        /// For each reported channel, adds four params in this order: Active, Recording,
        /// NormallyRecording, RecordMode. A client reading "all channels" must take them in groups
        /// of four.
        /// </summary>
        private void ChannelStatusResponse()
        {
            var count = ServerContext.Master.AudioChannelCount;
            var channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            if (channel > 0)
            {
                if (channel <= count)
                {
                    // Same 0-based Device index mapping as ChannelRecordingResponse, so channel 3
                    // reads Device2.
                    var registryPath = @"Software\ZENLELIX Tech\Vigil DVR\Audio" + @"\Device" + (channel - 1);
                    Response.AddParam("Active", ServerContext.AudioRecorder.get_ChannelActive(channel).ToString());
                    Response.AddParam("Recording", ServerContext.AudioRecorder.get_ChannelRecording(channel).ToString());
                    Response.AddParam("NormallyRecording", RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, registryPath, "NormallyRecording", false).ToString());
                    Response.AddParam("RecordMode", ((int)ServerContext.AudioRecorder.get_ChannelRecordMode(channel)).ToString());
                }
            }
            else
            {
                for (int i = 1; i <= count; i++)
                {
                    var registryPath = @"Software\ZENLELIX Tech\Vigil DVR\Audio" + @"\Device" + (i - 1);
                    Response.AddParam("Active", ServerContext.AudioRecorder.get_ChannelActive(i).ToString());
                    Response.AddParam("Recording", ServerContext.AudioRecorder.get_ChannelRecording(i).ToString());
                    Response.AddParam("NormallyRecording", RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, registryPath, "NormallyRecording", false).ToString());
                    Response.AddParam("RecordMode", ((int)ServerContext.AudioRecorder.get_ChannelRecordMode(i)).ToString());
                }
            }
        }

        /// <summary>
        /// Only raises the reload flag on the server context; no schedule is read or parsed here.
        /// </summary>
        private void ReloadScheduleResponse()
        {
            ServerContext.AudioScheduleNeedsReload = true;
        }

        #endregion

        #region DVRConfiguration

        /// <summary>
        /// LOADCONFIG is the only recognized operation; anything else adds no params.
        /// </summary>
        private void BuildDvrConfigResponse()
        {
            switch (Request.Field("Operation", "").ToUpper())
            {
                case "LOADCONFIG":
                    LoadConfigResponse();
                    break;
            }
        }

        /// <summary>
        /// Reports board type (as its integer value), camera, bank and frame-rate counts from
        /// Master. The motion grid size comes from Settings instead. All names carry the c_ prefix
        /// the client expects.
        /// </summary>
        private void LoadConfigResponse()
        {
            Response.AddParam("c_eBoardType", ((int)ServerContext.Master.DVRBoard).ToString());
            Response.AddParam("c_nCameras", ServerContext.Master.CameraCount.ToString());
            Response.AddParam("c_nHWCameras", ServerContext.Master.HWCameraCount.ToString());
            Response.AddParam("c_nRegIPCameras", ServerContext.Master.RegIPCameraCount.ToString());
            Response.AddParam("c_nRegALCameras", ServerContext.Master.RegALCameraCount.ToString());
            Response.AddParam("c_nRegCSCameras", ServerContext.Master.RegCSCameraCount.ToString());
            Response.AddParam("c_nBanks", ServerContext.Master.Banks.ToString());
            Response.AddParam("c_nExBanks", ServerContext.Master.ExBanks.ToString());
            Response.AddParam("c_nCamerasPerBank", ServerContext.Master.CamerasPerBank.ToString());
            Response.AddParam("c_nDefaultMaxFPSPerBank", ServerContext.Master.MaxFPSPerBank.ToString());
            Response.AddParam("c_nDefaultMaxFPSHiResPerBank", ServerContext.Master.MaxFPSHiResPerBank.ToString());
            Response.AddParam("c_nMotionBlockWidth", ServerContext.Settings.MotionCols.ToString());//Get from settings instance
            Response.AddParam("c_nMotionBlockHeight", ServerContext.Settings.MotionRows.ToString());//Get from settings instance
            Response.AddParam("c_nAudioChannelCount", ServerContext.Master.AudioChannelCount.ToString());
            Response.AddParam("c_n43xxCardSlotNum", ServerContext.Master.Hik43xxCardSlotNum.ToString());
            Response.AddParam("c_bV250UtilityRunning", ServerContext.Master.IsV250AnalogUtilityRunning.ToString());
        }
        #endregion

        #region UPnP

        /// <summary>
        /// Unrecognized operations add nothing and leave the outer Result at OK.
        /// </summary>
        private void BuildVigilConnectResponse()
        {
            switch (Request.Field("Operation", "").ToUpper())
            {
                case "ISSUPPORTUPNP":
                    IsSupportUPnPResponse();
                    break;
                case "TESTVIGILCONNECT":
                    TestvigilConnectResponse();
                    break;
            }
        }

        /// <summary>
        /// Only Action=GET reports the flag; any other Action adds nothing.
        /// </summary>
        private void IsSupportUPnPResponse()
        {
            if (Request.Field("Action", "").ToUpper() == "GET")
            {
                Response.AddParam("IsSupportUPnP", ServerContext.VigilConnect.IsSupportUPnP.ToString());
            }
        }

        /// <summary>
        /// Creates a fresh VigilConnect for each test instead of using ServerContext.VigilConnect.
        /// Alias is passed by ref, but any value written back into it is not used.
        /// </summary>
        private void TestvigilConnectResponse()
        {
            var dvrAlias = Request.Field("Alias", "");
            var returnVIGILConnect = new VigilConnect();

            var returnValue = returnVIGILConnect.TestVIGILConnect(ref dvrAlias);
            var addMessageText = "";

            // Maps the numeric test outcome to a text code. Return value 2, and any value not
            // listed, becomes "Unknown".
            switch (returnValue)
            {
                case 0:
                    addMessageText = "Success";
                    break;
                case 1:
                    addMessageText = "StreamServerServiceNotRunning";
                    break;
                case 3:
                    addMessageText = "FailedToGetRelayServer";
                    break;
                case 4:
                    addMessageText = "NatTraversalSucceedCannotAccessDvr";
                    break;
                case 5:
                    addMessageText = "FailedToConnectDvr";
                    break;
                default:
                    addMessageText = "Unknown";
                    break;
            }

            Response.AddParam("Result", addMessageText);
        }
        #endregion

        #region SETTINGS

        /// <summary>
        /// Only SETSITENAME, RESTARTYOUTUBESTREAM and SETMOTIONALARMSETTINGS pass their result
        /// back. Every other operation, including an unknown one, returns true and so reports OK.
        /// </summary>
        private bool BuildSettingsResponse()
        {

            switch (Request.Field("Operation", "").ToUpper())
            {
                case "RESTARTVIGILSERVICE":
                    RestartVigilService();
                    break;
                case "SETBRIGHTNESS":
                    SetBrightnessResponse();
                    break;
                case "GETBRIGHTNESS":
                    GetBrightnessResponse();
                    break;
                case "SETCONTRAST":
                    SetContrastResponse();
                    break;
                case "GETCONTRAST":
                    GetContrastResponse();
                    break;
                case "SETSHARPNESS":
                    SetSharpnessResponse();
                    break;
                case "GETSHARPNESS":
                    GetSharpnessResponse();
                    break;
                case "SETHUE":
                    SetHueResponse();
                    break;
                case "GETHUE":
                    GetHueResponse();
                    break;
                case "GETSATURATIONU":
                    GetSaturationUResponse();
                    break;
                case "SETSATURATIONU":
                    SetSaturationUResponse();
                    break;
                case "GETSATURATIONV":
                    GetSaturationVResponse();
                    break;
                case "SETSATURATIONV":
                    SetSaturationVResponse();
                    break;
                case "AUDIOCHANNELNAMES":
                    AudioChannelNamesResponse();
                    break;
                case "SETSITENAME":
                    return SetSiteNameResponse();
                case "RESTARTYOUTUBESTREAM":
                    return RestartYoutubeStreamResponse();
                case "SETMOTIONALARMSETTINGS":
                    return SetMotionAlarmSettingsResponse();
            }

            return true;
        }

        /// <summary>
        /// Always reports success; the return value of the restart is not inspected.
        /// </summary>
        private bool RestartYoutubeStreamResponse()
        {
            ServerContext.Settings.RestartYoutubeStream();
            return true;
        }
        /// <summary>
        /// Reached through AUDIORECORDER/AUDIOSETTINGS. Channel is not range-checked and is 0 when
        /// missing or non-numeric. Every field of the returned structure is copied out, including
        /// the stored username and password. The audio source is sent as its integer value, while
        /// IPAudioType goes through ToString.
        /// </summary>
        private void AudioSettingsResponse()
        {
            int channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            tagAudioSettings audioSettings = ServerContext.AudioRecorder.get_AudioSettings(channel);
            Response.AddParam("AudioSource", ((int)audioSettings.eSource).ToString());
            Response.AddParam("ChannelName", audioSettings.bstrChannelName);
            Response.AddParam("SubChannel", audioSettings.nSubChannel.ToString());
            Response.AddParam("Compression", audioSettings.nCompression.ToString());
            Response.AddParam("CaptureVolume", audioSettings.nCaptureVolume.ToString());
            Response.AddParam("LiveVolume", audioSettings.nLiveVolume.ToString());
            Response.AddParam("DetectionVolume", audioSettings.nDetectionVolume.ToString());
            Response.AddParam("DeviceDesc", audioSettings.bstrDeviceDesc);
            Response.AddParam("IP", audioSettings.bstrIP);
            Response.AddParam("URL", audioSettings.bstrURL);
            Response.AddParam("Port", audioSettings.nIPPort.ToString());
            Response.AddParam("IPAudioType", audioSettings.eIPAudioType.ToString());
            Response.AddParam("Username", audioSettings.bstrUserName);
            Response.AddParam("Password", audioSettings.bstrPassword);
            Response.AddParam("Timeout", audioSettings.nTimeout.ToString());
            Response.AddParam("RelatedCamera", audioSettings.nRelatedCamera.ToString());
        }

        /// <summary>
        /// The array's upper bound is used as the channel count, and the loop starts at index 1, so
        /// element 0 is never sent. Example: upper bound 4 gives ChannelCount=4 and the params
        /// AudioChannelName1 to AudioChannelName4.
        /// </summary>
        private void AudioChannelNamesResponse()
        {
            var names = ServerContext.Settings.AudioChannelNames;
            Response.AddParam("ChannelCount", names.GetUpperBound(0).ToString());
            for (int i = 1; i <= (names.GetUpperBound(0)); i++)
            {
                Response.AddParam("AudioChannelName" + i.ToString(), names[i].ToString());

            }
        }

        /// <summary>
        /// The set handlers below share one pattern. Channel names the camera, and a missing or
        /// non-numeric NewValue writes 0 instead of being rejected.
        /// </summary>
        private void SetHueResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            ServerContext.Settings.SetHue(camera, NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0));
        }

        private void SetSharpnessResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            ServerContext.Settings.SetSharpness(camera, NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0));
        }

        private void SetContrastResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            ServerContext.Settings.SetContrast(camera, NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0));
        }

        private void SetBrightnessResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            ServerContext.Settings.SetBrightness(camera, NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0));
        }

        private void SetSaturationUResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            ServerContext.Settings.SetSaturationU(camera, NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0));
        }

        private void SetSaturationVResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            ServerContext.Settings.SetSaturationV(camera, NoneExceptionConvert.ToInt32WithDefault(Request.Field("NewValue", ""), 0));
        }

        /// <summary>
        /// The get handlers below send one named param for the camera given in Channel; a missing
        /// Channel reads camera 0.
        /// </summary>
        private void GetBrightnessResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            Response.AddParam("Brightness", ServerContext.Settings.GetBrightness(camera).ToString());

        }

        private void GetSharpnessResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            Response.AddParam("Sharpness", ServerContext.Settings.GetSharpness(camera).ToString());

        }

        private void GetHueResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            Response.AddParam("Hue", ServerContext.Settings.GetHue(camera).ToString());

        }

        private void GetContrastResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            Response.AddParam("Contrast", ServerContext.Settings.GetContrast(camera).ToString());

        }

        private void GetSaturationUResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            Response.AddParam("SaturationU", ServerContext.Settings.GetSaturationU(camera).ToString());
        }

        private void GetSaturationVResponse()
        {
            var camera = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            Response.AddParam("SaturationV", ServerContext.Settings.GetSaturationV(camera).ToString());
        }

        /// <summary>
        /// Smart Search is restarted only when RestartSmartSearch parses as true, and that command
        /// is sent before the ZentaDex restart. The ZentaDex restart is always requested. Both go
        /// through the integrity service with Force=True, and neither reply is examined.
        /// </summary>
        private void RestartVigilService()
        {
            if (NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("RestartSmartSearch", ""), false))
            {
                var request = new Request
                {
                    ServerCommand = eCommand.SERVER_ISSUE_OPERATION
                };
                request.AddParam("Operation", "RestartService");
                request.AddParam("ServiceName", "VIGIL Smart Search Service");
                request.AddParam("Force", "True");
                IntegrityCommunicator.SendIntegrityCommand(request, out var parser);
                Log.Information("Restart VIGIL Smart Search Service");
            }

            var requestZentaDex = new Request
            {
                ServerCommand = eCommand.SERVER_ISSUE_OPERATION
            };
            requestZentaDex.AddParam("Operation", "RestartService");
            requestZentaDex.AddParam("ServiceName", "ZentaDex Service");
            requestZentaDex.AddParam("Force", "True");
            IntegrityCommunicator.SendIntegrityCommand(requestZentaDex, out var responseZentaDex);
            Log.Information("Restart ZentaDex Service");
        }

        /// <summary>
        /// The trimmed name is validated before it is stored. On failure, the reason goes out as an
        /// Error param and false makes BuildResponse answer Result=FAIL.
        /// </summary>
        private bool SetSiteNameResponse()
        {
            var siteName = Request.Field("SiteName", "").Trim();
            if (!ValidateSiteName(siteName, out var error))
            {
                Response.AddParam("Error", error);
                return false;
            }

            ServerContext.Settings.SiteName = siteName;

            return true;
        }

        /// <summary>
        /// Checks run in order and the first failure decides the message. A name is rejected when
        /// it is empty after trimming, longer than 30 characters, exactly "-", or contains any of
        /// the listed characters. Example: "Lobby/East" fails the character check; a 31-character
        /// name fails the length check.
        /// </summary>
        private bool ValidateSiteName(string siteName, out string error)
        {
            siteName = siteName.Trim();
            if (string.IsNullOrEmpty(siteName))
            {
                error = "SiteName is empty";
                return false;
            }

            if (siteName.Length > 30)
            {
                error = "SiteName too long";
                return false;
            }

            if (siteName == "-")
            {
                error = "SiteName cannot be \"-\"";
                return false;
            }

            if (siteName.IndexOfAny(new[] { '?', '*', '|', ':', '"', '<', '>', '\\', '/' }) >=
                0)
            {
                error = "SiteName contains invalid characters";
                return false;
            }
            error = "";
            return true;
        }

        /// <summary>
        /// Reads the channel's current settings first, so any field not assigned here keeps its
        /// stored value. Every field that is assigned here is overwritten, so a field the client
        /// leaves out becomes false, 0 or an empty string.
        /// </summary>
        private bool SetMotionAlarmSettingsResponse()
        {
            var channel = NoneExceptionConvert.ToInt32WithDefault(Request.Field("Channel", ""), 0);
            ServerContext.Settings.GetMotionAlarmSettings(channel, out var motionAlarmSettings);

            motionAlarmSettings.alertSettings.bEnabled =
                (short)(NoneExceptionConvert.ToBooleanVerboseWithDefault(Request.Field("MotionAlarmEnabled", ""), false)
                    ? 1
                    : 0);
            motionAlarmSettings.motionSettings.nMotionSensitivity =
                NoneExceptionConvert.ToInt32WithDefault(Request.Field("MotionAlarmSensitivity", ""), 0);
            motionAlarmSettings.motionSettings.nMotionTriggerBlocks =
                NoneExceptionConvert.ToInt32WithDefault(Request.Field("MotionAlarmTriggerBlocks", ""), 0);
            motionAlarmSettings.nVector =
                NoneExceptionConvert.ToInt32WithDefault(Request.Field("MotionAlarmVector", ""), 0);
            motionAlarmSettings.nVectorTimeout =
                NoneExceptionConvert.ToInt32WithDefault(Request.Field("MotionAlarmVectorTimeout", ""), 0);
            motionAlarmSettings.sVectorUICoords = Request.Field("MotionAlarmVectorUICoords", "");
            // The mask is rebuilt with one entry per character: 'T' is true and anything else is
            // false. Example: "TFFT" becomes [true, false, false, true]. The mask's length follows
            // the string, not the motion grid.
            var newMask = new List<bool>();
            var maskString = Request.Field("MotionAlarmMask", "");
            for (var i = 0; i < maskString.Length; i++)
            {
                var s = maskString[i];
                newMask.Add(s == 'T');
            }

            motionAlarmSettings.motionSettings.arrMotionMask = newMask.ToArray();
            // The whole structure is saved back for the channel. The method always returns true,
            // so the outer Result is OK whatever the values were.
            ServerContext.Settings.SetMotionAlarmSettings(channel, motionAlarmSettings, true);

            return true;
        }

        /// <summary>
        /// An empty ip field fails at once. Any exception from Ping, such as an unresolvable host,
        /// is swallowed and reported as false. Only IPStatus.Success counts as reachable.
        /// </summary>
        private bool PingIPResponse()
        {
            var ip = Request.Field("ip", "");
            if (string.IsNullOrEmpty(ip))
                return false;
            try
            {
                using var myPing = new Ping();
                return myPing.Send(ip).Status == IPStatus.Success;
            }
            catch
            {
                // ignored
            }

            return false;
        }

        /// <summary>
        /// Updates the Settings values first, then sends SaveNTPSettings to the integrity service.
        /// A disabled setup sends only Enabled=FALSE. syncInterval is stored in Settings but is not
        /// part of the command.
        /// </summary>
        private void SaveNTPSettings(bool enabled, string server, int syncHour, int syncMinute, int syncInterval)
        {
            ServerContext.Settings.NTPEnabled = enabled;
            ServerContext.Settings.NTPServer = server;
            ServerContext.Settings.NTPSyncHour = syncHour;
            ServerContext.Settings.NTPSyncMinute = syncMinute;
            ServerContext.Settings.NTPSyncFrequence = syncInterval;
            var request = new Request
            {
                ServerCommand = eCommand.SERVER_ISSUE_OPERATION
            };
            request.AddParam("Operation", "SaveNTPSettings");
            if (enabled)
            {
                request.AddParam("Enabled", "TRUE");
                request.AddParam("Ntpserver", server);
                // The time is formatted without zero padding, so hour 7 and minute 5 are sent as
                // "7:5".
                request.AddParam("Time", $"{syncHour}:{syncMinute}");
            }
            else
            {
                request.AddParam("Enabled", "FALSE");
            }

            IntegrityCommunicator.SendIntegrityCommand(request, out var parser);
        }

        /// <summary>
        /// Without a Server field, the method returns false and changes nothing. Otherwise it saves
        /// that server as enabled, starts a sync, polls once a second until the sync stops, reads
        /// the last result, and then restores the previously configured enabled flag and server.
        /// </summary>
        private bool TestNTP()
        {
            bool result = false;

            var enabled = ServerContext.Settings.NTPEnabled;
            var server = ServerContext.Settings.NTPServer;
            var server2 = Request.Field("Server", "");//this may not be configured so don't override configured settings
            if (!string.IsNullOrEmpty(server2))
            {
                SaveNTPSettings(true, server2, ServerContext.Settings.NTPSyncHour, ServerContext.Settings.NTPSyncMinute, ServerContext.Settings.NTPSyncFrequence);
                TimeSyncUtil.RunNTPTimeSync();
                var pos = 0;
                // pos starts at 0 and is tested before incrementing, so the loop sleeps at most
                // 180 times, about three minutes. The handler thread stays blocked for that whole
                // time.
                while (pos++ < 180)
                {
                    Thread.Sleep(1000);
                    if (!TimeSyncUtil.IsNTPTImeSyncRunning())
                        break;
                }
                result = TimeSyncUtil.GetLastTimeNTPSyncSuccessful();
                // Hour, minute and frequency are read again from Settings, so only the enabled
                // flag and server are restored from the values saved at the start.
                SaveNTPSettings(enabled, server, ServerContext.Settings.NTPSyncHour, ServerContext.Settings.NTPSyncMinute, ServerContext.Settings.NTPSyncFrequence);//revert back to configured
            }
            return result;
        }

        /// <summary>
        /// Blank or whitespace-only Server fails. Otherwise the method returns true as soon as the
        /// sync call returns, without checking whether the sync succeeded.
        /// </summary>
        private bool RunNetTimeSync()
        {
            var server = Request.Field("Server", "");
            if (!string.IsNullOrWhiteSpace(server))
            {
                TimeSyncUtil.SyncTimeToNetTimeServer(server);
                return true;
            }
            return false;
        }

        private bool ResetInvalidLogins()
        {
            InvalidLoginManager.ResetAll();
            return true;
        }

        /// <summary>
        /// Removes both stored values under the DVR registry key and always reports success.
        /// </summary>
        private bool ResetInitialFootageDate()
        {
            RegistryUtil.DeleteValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR", "FirstFootageDate");
            RegistryUtil.DeleteValue(RegistryHive.LocalMachine, @"Software\ZENLELIX Tech\Vigil DVR", "DVRHasScavenged");
            return true;
        }

        /// <summary>
        /// Missing or non-numeric ProtocolType and CameraNumber become 0. ProtocolType is cast to
        /// EnumCameraType without a range check.
        /// </summary>
        private bool GetCameraControlCapsEx()
        {
            var protocolType = NoneExceptionConvert.ToInt32WithDefault(Request.Field("ProtocolType", ""), 0);
            var cameraNumber = NoneExceptionConvert.ToInt32WithDefault(Request.Field("CameraNumber", ""), 0);

            var caps = ServerContext.CameraControl.GetCameraControlCapabilities((EnumCameraType)protocolType, cameraNumber);

            // Each capability flag becomes true when nonzero. The result is serialized with
            // default System.Text.Json options, so the JSON uses these property names as written.
            var capsEx = new VigilCameraControlCapsEx
            {
                AbsoluteSliders = caps.bAbsoluteSliders != 0,
                HasControlPad = caps.bHasControlPad != 0,
                HasMatrixCam = caps.bHasMatrixCam != 0,
                IsDigitalPTZ = caps.bIsDigitalPTZ != 0,
                PushButtonMode = caps.bPushButtonMode != 0,
                Reserve2 = caps.bReserve2 != 0,
                Reserve3 = caps.bReserve3 != 0,
                Reserve4 = caps.bReserve4 != 0,
                Reserve5 = caps.bReserve5 != 0,
                SupportAuxCmd = caps.bSupportAuxCmd != 0,
                SupportEnhancement = caps.bSupportEnhancement != 0,
                SupportFocus = caps.bSupportFocus != 0,
                SupportIris = caps.bSupportIris != 0,
                SupportMenu = caps.bSupportMenu != 0,
                SupportPanTilt = caps.bSupportPanTilt != 0,
                SupportPattern = caps.bSupportPattern != 0,
                SupportPresets = caps.bSupportPresets != 0,
                SupportTours = caps.bSupportTours != 0,
                SupportZoom = caps.bSupportZoom != 0,
                ThreeDPTZ = caps.b3DPTZ != 0,
            };

            Response.AddParam("JSON", System.Text.Json.JsonSerializer.Serialize(capsEx));
            return true;
        }

        /// <summary>
        /// Restarts the Netlogon service before running the push test. A missing or non-numeric
        /// FTPTimeout becomes 0. An Error param is added only when the test reports a non-empty
        /// error, and the test's own bool decides the outer Result.
        /// </summary>
        private bool TestServerPushSettings()
        {
            ServiceManager.RestartService("Netlogon");

            var result = ServerContext.Master.TestServerPushSettings(Request.Field("Path", ""),
                Request.Field("Username", ""),
                Request.Field("Password", ""),
                NoneExceptionConvert.ToInt32WithDefault(Request.Field("FTPTimeout", ""), 0),
                out var error);
            if (!string.IsNullOrEmpty(error))
            {
                Response.AddParam("Error", error);
            }

            return result;
        }
        #endregion
    }
}
