/*
 * Backs the settings dialog for one network camera channel. It edits clones of the channel's
 * NetworkCameraSettings and analytics device, and the caller reads those, plus the New audio and
 * DIO values, once OK is set. The constructor seeds camera types, stream types, audio and DIO
 * state from the server configuration. Choosing a tab then loads that tab's data from the camera,
 * either over the ONVIF wrapper or through serverService. Bound setters write into Settings or
 * into the loaded device objects and name changed properties through RefreshUI, since computed
 * properties refresh only when named. Push commands send edits back to the camera, while OnOK
 * validates licenses, applies pending VCA state and closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reactive.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;
using DynamicData;
using ReactiveUI;
using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.ExternalAnalytics;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Configuration.VCACore;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.Support.Onvif;
using ZentaDex.Settings.UI.Utils;

namespace ZentaDex.Settings.UI.ViewModels
{
    public sealed class NetworkCameraSettingsWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// Tab identifiers bound to SelectedTab. Choosing Encoder, Image, Management, VCA,
        /// VCAServer or Axis starts a load from the camera each time, while Stream loads nothing
        /// because its fields come from Settings.
        /// </summary>
        public enum SettingsTab { Stream, Encoder, Image, Management, VCA, VCAServer, Axis }

        /// <summary>
        /// Server connection used for URL lookup, connection tests, saving, and the Axis, VCA and
        /// VCA server requests. The ONVIF wrapper below is also built on it.
        /// </summary>
        private readonly ZentaDexService serverService;
        /// <summary>
        /// Server capabilities: camera type caps keyed by TypeID, analytics device caps, licensing,
        /// the platform flag, the directory separator and the server version.
        /// </summary>
        private readonly ZentaDexCaps serverCaps;
        /// <summary>
        /// Full server configuration, read here for audio devices, DIO devices, camera setup,
        /// licensing counts and VCA server lookups.
        /// </summary>
        private readonly VigilConfigurationRoot serverSettings;
        /// <summary>
        /// Index into serverSettings.CameraSetup.CameraSettings for the channel being edited. It is
        /// also the camera number passed to server calls and to the analytics and rule dialogs.
        /// </summary>
        private readonly int cameraNumber;
        /// <summary>
        /// Backing for DIOActive. LoadSettings sets it true when a configured DIO device already
        /// matches this camera's address and port.
        /// </summary>
        private bool dioActive = false;
        /// <summary>
        /// Frame-rate ceiling handed to the VCA rule editors and the Axis scenario editor.
        /// </summary>
        private readonly int videoMaxFPS;
        /// <summary>
        /// ONVIF client shared by the encoder, image and management tabs. It is reinitialised with
        /// the current address, CameraHTTPPort, HTTPS flag and credentials at the start of each of
        /// those tab loads, so edits to the connection fields take effect on the next tab visit.
        /// </summary>
        private readonly OnvifCameraWrapper onvif;

        /// <summary>
        /// Starts on Stream, so building the view model triggers no camera request.
        /// </summary>
        private SettingsTab selectedTab = SettingsTab.Stream;

        /// <summary>
        /// Caps for the current Settings.Type, or null when the server lists no caps for that
        /// TypeID. Most Enabled and Available flags below read through this and treat null as
        /// false.
        /// </summary>
        private VigilIPCameraCaps CurrentCameraCaps => serverCaps.IPCameraCaps.GetValueOrDefault(Settings.Type);

        private bool IsV250AnalogCamera => IsZentaDex && Address == "127.0.0.1" && Settings.IPPort == 22788;
        /// <summary>
        /// These type checks compare the caps Name string, so each is false when CurrentCameraCaps
        /// is null.
        /// </summary>
        private bool IsZentaDex => CurrentCameraCaps?.Name == "ipVigil";
        private bool IsMultipleCameras => CurrentCameraCaps?.Name == "ipMultipleCameras";
        private bool IsHTTP => CurrentCameraCaps?.Name == "ipHTTP";

        /// <summary>
        /// Excludes a zero TypeID and every special kind checked above. SelectedIPCameraTypeItem
        /// falls back to a fresh VigilIPCameraCaps when no listed type matches Settings.Type, and
        /// that fallback's TypeID is what gets tested here.
        /// </summary>
        private bool IsAnActualIPCamera => SelectedIPCameraTypeItem.TypeID != 0 &&
                               !IsV250AnalogCamera &&
                               !IsZentaDex &&
                               !IsMultipleCameras &&
                               !IsFileStream &&
                               !IsHTTP;

        /// <summary>
        /// Decides whether the ONVIF encoder, image and management tabs are offered at all.
        /// </summary>
        private bool OnvifSettingsSupported
        {
            get
            {
                if (!IsAnActualIPCamera) return false;
                // Version comparison through VigilVersion: a server older than the literal returns
                // false, while an equal or newer one returns true.
                var ver = new VigilVersion(serverCaps.ServerVersion);
                if (ver.CompareTo("12.50.0001") < 0) return false;
                return true;
            }
        }

        /// <summary>
        /// Port used for ONVIF and the web page. A type whose caps name contains the checked
        /// substring, compared in lower case, uses 80. Anything else, including null caps, uses
        /// DataPort, which can itself be 80 for IsV250AnalogCamera.
        /// </summary>
        private int CameraHTTPPort => CurrentCameraCaps?.Name.ToLower().Contains("hikvision") == true ? 80 : DataPort;

        /// <summary>
        /// Each Original value records the audio or DIO association found at load. Each New value
        /// is what the dialog ends with after OnOK, so the pair shows what changed.
        /// </summary>
        public int OriginalDIOPort { get; private set; } = 0;
        public int NewDIOPort { get; private set; } = 0;
        public string OriginalAudioRecordingChannelName { get; private set; } = "";
        public string NewAudioRecordingChannelName { get; private set; } = "";
        public string OriginalAudioTalkName { get; private set; } = "";
        public string NewAudioTalkName { get; private set; } = "";
        public string OriginalDIOIP { get; private set; } = "";
        public string NewDIOIP { get; private set; } = "";
        /// <summary>
        /// Working copy of the camera settings. OnMulticamSettings replaces it with the dialog's
        /// object on OK.
        /// </summary>
        public NetworkCameraSettings Settings { get; private set; }
        /// <summary>
        /// Frame rate passed to the server URL lookup and to the Arecont dialog. It is not stored
        /// in Settings.
        /// </summary>
        public int FPS { get; set; } = 30;
        /// <summary>
        /// All camera types from the server caps, appended once in LoadSettings. The type selector
        /// binds to this list.
        /// </summary>
        public List<VigilIPCameraCaps> IPCameraTypeItems { get; } = new List<VigilIPCameraCaps>();
        /// <summary>
        /// Cache of stream type lists keyed by camera TypeID. Each list is built on first use, so
        /// switching back to an earlier type reuses it.
        /// </summary>
        private readonly Dictionary<int, List<VigilIPCameraCaps.VigilStreamType>> streamTypeItems = new Dictionary<int, List<VigilIPCameraCaps.VigilStreamType>>();
        /// <summary>
        /// Stream types for the current type. UpdateStreamTypeItems clears and refills it, so the
        /// bound collection instance never changes.
        /// </summary>
        private readonly ObservableCollection<VigilIPCameraCaps.VigilStreamType> ipCameraStreamTypeItems = new ObservableCollection<VigilIPCameraCaps.VigilStreamType>();
        /// <summary>
        /// Clone of the analytics device. The analytics dialogs replace it on OK, and OnOK sets it
        /// null when neither onboard nor VCA server analytics is available.
        /// </summary>
        public VigilAnalyticsDevice AnalyticsDevice { get; private set; }
        /// <summary>
        /// Firmware version read by LoadManagementSettings and raised by RefreshManagementUI.
        /// </summary>
        public string CurrentFirmware { get; set; } = "";
        private readonly ObservableCollection<AxisScenarioItem> axisScenarioItems = new ObservableCollection<AxisScenarioItem>();
        private readonly ObservableCollection<VCARuleItem> vcaRuleItems = new ObservableCollection<VCARuleItem>();
        private readonly ObservableCollection<VCACounterItem> vcaCounterItems = new ObservableCollection<VCACounterItem>();
        private string vcaPluginInfo = "";
        private readonly ObservableCollection<VCAServerZoneItem> vcaServerZoneItems = new ObservableCollection<VCAServerZoneItem>();
        private readonly ObservableCollection<VCAServerRuleItem> vcaServerRuleItems = new ObservableCollection<VCAServerRuleItem>();
        /// <summary>
        /// Debounce timer for URL lookups. FireUpdateURLS restarts it, so only the last of several
        /// edits made within 500 ms reaches the server.
        /// </summary>
        private readonly DispatcherTimer updateURLSTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        /// <summary>
        /// Encoder-tab state: the profiles read from the camera, the selected profile, and the
        /// encoder configurations that CurrentOnvifEncoder searches by the profile's EncoderToken.
        /// </summary>
        private readonly ObservableCollection<OnvifCameraWrapper.MediaProfileItem> onvifMediaProfileItems = new ObservableCollection<OnvifCameraWrapper.MediaProfileItem>();
        private OnvifCameraWrapper.MediaProfileItem? selectedOnvifMediaProfileItem = null;
        private List<OnvifCameraWrapper.EncoderSettings>? onvifEncoderConfigurations = null;
        /// <summary>
        /// Option lists for the current encoder, rebuilt by LoadEncoderOptions from the option set
        /// matching its encoding.
        /// </summary>
        private readonly ObservableCollection<OnvifCameraWrapper.ResolutionItem> onvifResolutionItems = new ObservableCollection<OnvifCameraWrapper.ResolutionItem>();
        private readonly ObservableCollection<string> onvifEncoderProfileItems = new ObservableCollection<string>();
        private readonly ObservableCollection<string> onvifCodecItems = new ObservableCollection<string>();
        private readonly ObservableCollection<int> onvifFrameRateItems = new ObservableCollection<int>();
        /// <summary>
        /// Fixed bitrate-mode choices. SelectedOnvifBitrateModeItem maps CBR to ConstantBitRate
        /// true and any other value to false.
        /// </summary>
        private readonly ObservableCollection<string> onvifBitrateModeItems = new ObservableCollection<string> { "CBR", "VBR" };
        /// <summary>
        /// Image-tab state: the video sources, the selected source, and its imaging and video
        /// source settings with the matching options. The image setters edit these settings objects
        /// in place.
        /// </summary>
        private readonly ObservableCollection<OnvifCameraWrapper.VideoSourceItem> onvifVideoSourceItems = new ObservableCollection<OnvifCameraWrapper.VideoSourceItem>();
        private OnvifCameraWrapper.VideoSourceItem? selectedOnvifVideoSourceItem = null;
        private OnvifImagingSettings? onvifImagingSettings = null;
        private OnvifImagingOptions? onvifImagingOptions = null;
        private OnvifVideoSourceConfiguration? onvifVideoSourceSettings = null;
        private OnvifVideoSourceConfigurationOptions? onvifVideoSourceOptions = null;
        /// <summary>
        /// Rotation degrees offered by the video source options, filled in LoadImagingOptions.
        /// </summary>
        private readonly ObservableCollection<int> onvifRotationDegreeItems = new ObservableCollection<int>();
        /// <summary>
        /// Device date and time read by LoadManagementSettings. PosixTZ and DSTOn edit it in place.
        /// </summary>
        private OnvifSystemDateAndTime? onvifSystemDateAndTime = null;
        /// <summary>
        /// Time zone presets. A localized Other entry is kept first so that PosixTZ can fall back
        /// to it for strings that match no preset.
        /// </summary>
        private readonly ObservableCollection<PosixTZUtil.TZPreset> timeZoneItems = new ObservableCollection<PosixTZUtil.TZPreset>();
        private PosixTZUtil.TZPreset? selectedTimeZoneItem = null;
        /// <summary>
        /// Reentrancy guard for LoadEncoderOptions. While one run is in progress, further calls
        /// return at once instead of clearing the lists it is filling.
        /// </summary>
        private bool inLoadEncoderOptions = false;
        /// <summary>
        /// Firmware file path chosen through OnSelectFirmwareFile, and the input to
        /// CanUpdateFirmware.
        /// </summary>
        private string firmwareFile = "";
        /// <summary>
        /// Axis configuration and metadata overlay options read through serverService. Both stay
        /// null until LoadAxisSettings succeeds, and the scenario and overlay commands do nothing
        /// without them.
        /// </summary>
        private AxisConfiguration? axisConfig;
        private AxisMetadataOverlayOptions? axisMetaOverlayConfig;
        private AxisScenarioItem? selectedAxisScenarioItem;

        public NetworkCameraSettingsWindowViewModel(NetworkCameraSettings? settings, VigilAnalyticsDevice? analyticsDevice, int cameraNumber, VigilConfigurationRoot serverSettings,
            ZentaDexCaps serverCaps, ZentaDexService serverService, int videoMaxFPS)
        {
            // Cloned so that edits stay inside the dialog until the caller takes Settings after
            // OK. A null settings argument starts from a default object.
            Settings = settings?.Clone() ?? new NetworkCameraSettings();
            AnalyticsDevice = analyticsDevice?.Clone();
            this.cameraNumber = cameraNumber;
            this.serverSettings = serverSettings;
            this.serverCaps = serverCaps;
            this.serverService = serverService;
            this.videoMaxFPS = videoMaxFPS;

            // The wrapper gets its endpoint later, when a tab load calls Initialize.
            onvif = new OnvifCameraWrapper(serverService);

            // Set resources for some controls
            timeZoneItems.Add(new PosixTZUtil.TZPreset { DisplayName = VigilLocalization.GetString("IDS_OTHER") });
            // The presets follow the Other entry, which keeps Other at index 0 as the fallback
            // PosixTZ selects.
            timeZoneItems.AddRange(PosixTZUtil.TZPresets);

            // Stops the debounce timer when the window closes, so no URL lookup is started
            // afterwards.
            Closing += (s, e) =>
            {
                updateURLSTimer.Stop();
            };

            // Each tick runs one lookup, and UpdateURLS stops the timer first, so each
            // FireUpdateURLS burst yields a single request.
            updateURLSTimer.Tick += async (s, e) =>
            {
                await UpdateURLS();
            };

            // Reads types, audio and DIO state from configuration, then fills the stream type list
            // for the cloned Settings.Type.
            LoadSettings();
            UpdateStreamTypeItems();
        }

        private void LoadSettings()
        {
            // Appends every caps value. This is called only from the constructor, so the list is
            // built once.
            IPCameraTypeItems.AddRange(serverCaps.IPCameraCaps.Values);

            // Audio, camera control and DIO state is read only when the current type has caps;
            // otherwise those values keep their empty defaults.
            if (CurrentCameraCaps != null)
            {
                var audioRec = new List<string>();
                // Recording devices match on address, ignoring case, and on RTSP port. Matching
                // channel names are joined with a comma and space, so devices A and B give "A, B"
                // and no match gives an empty string.
                foreach (var item in serverSettings.Audio.RecordingDevices.Where(d => d.IP.ToLower() == Address.ToLower() && d.IPPort == RTSPPort))
                    audioRec.Add(item.ChannelName);
                string recName = audioRec.Count > 0 ? string.Join(", ", audioRec) : "";
                // Original and New start equal, so a dialog closed without audio edits reports no
                // recording change.
                OriginalAudioRecordingChannelName = NewAudioRecordingChannelName = recName;

                var audioTalk = new List<string>();
                // Talk devices match the same way, on address and RTSPPort. The talk names stay
                // empty when nothing matches.
                foreach (var item in serverSettings.Audio.AudioTalkDevices.Where(d => d.IP.ToLower() == Address.ToLower() && d.RTSPPort == RTSPPort))
                    audioTalk.Add(item.DeviceName);
                if (audioTalk.Count > 0)
                {
                    string talkName = audioTalk.Count > 0 ? string.Join(", ", audioTalk) : "";
                    OriginalAudioTalkName = NewAudioTalkName = talkName;
                }

                // Camera control counts as active when the channel's control type is nonzero.
                CameraControlActive = serverSettings.CameraSetup.CameraSettings[cameraNumber].CameraControlSettings.Type != 0;
                // The DIO match uses the raw Settings.Address and IPPort, not DataPort, so the
                // override to 80 does not apply here.
                if (serverSettings.RelaysAlarms.DIODevices.Any(d => d.IP.ToLower() == Settings.Address.ToLower() && d.IPPort == Settings.IPPort))
                {
                    OriginalDIOIP = NewDIOIP = Settings.Address;
                    OriginalDIOPort = NewDIOPort = Settings.IPPort;
                    DIOActive = true;
                }
            }

            // Turn off fast decompress and recompress for Linux - not recommended
            if (serverCaps.IsLinux)
            {
                // Overrides whatever was loaded. RecompressEnabled and FastDecompressEnabled also
                // report false on Linux, so the options cannot be turned back on.
                Settings.ReCompress = false;
                Settings.FastDecompress = false;
            }
        }

        private void LoadDefaultSettings(bool updateUrls)
        {
            // Applies the type's default settings when its caps carry them; otherwise only the
            // stream type is reset.
            if (CurrentCameraCaps?.DefaultSettings is VigilIPCameraCaps.VigilIPCameraDefaultSettings defaultSettings)
            {
                // Takes the first stream type in the list, or 0 when the list is empty.
                // UpdateStreamTypeItems must run first so the list belongs to the new type.
                Settings.StreamType = IPCameraStreamTypeItems.Count > 0 ? IPCameraStreamTypeItems[0].TypeID : 0;
                Settings.IPPort = defaultSettings.DataPort;
                Settings.RTSPPort = defaultSettings.RTSPPort;
                Settings.RTSPOverTCP = defaultSettings.RTSPOverTCP;
                // The defaults give a 1-based camera number while Settings.Channel is 0-based, so
                // a default camera number of 1 stores Channel 0.
                Settings.Channel = defaultSettings.CameraNumber - 1;
                // The default timeout is in seconds and is stored in milliseconds, so 10 becomes
                // 10000.
                Settings.Timeout = defaultSettings.DefaultTimeout * 1000;
                Settings.UserName = defaultSettings.DefaultUserName ?? "";
                Settings.Password = defaultSettings.DefaultPassword ?? "";
                Settings.AudioTalk = defaultSettings.AudioTalk;
                Settings.SubStream = defaultSettings.SubStream;
                // On Linux both flags come out false whatever the defaults say, matching
                // LoadSettings.
                Settings.FastDecompress = defaultSettings.FastDecompress && !serverCaps.IsLinux;
                Settings.ReCompress = defaultSettings.Recompress && !serverCaps.IsLinux;
                // OnDetectCameras passes false and then writes the URLs from the detected camera
                // itself.
                if (updateUrls)
                    FireUpdateURLS();
            }
            else
                Settings.StreamType = IPCameraStreamTypeItems.Count > 0 ? IPCameraStreamTypeItems[0].TypeID : 0;
            // Runs on both branches, so any type change or default reset clears the recording
            // association and AudioRecording reads false afterwards.
            NewAudioRecordingChannelName = "";
        }

        /// <summary>
        /// Asks for a recording channel name, listing the names already configured. On OK the
        /// chosen name turns AudioRecording on and refreshes its label; on cancel nothing changes.
        /// </summary>
        private async void GetAudioRecordingName()
        {
            var names = new List<string>();
            foreach (var item in serverSettings.Audio.RecordingDevices)
                names.Add(item.ChannelName);
            var context = new AudioChannelNameWindowViewModel(VigilLocalization.GetString("IDS_AUDIO_RECORDING_NAME"), 15, names);
            await ShowDialog(context);
            if (context.OK)
            {
                NewAudioRecordingChannelName = context.Name;
                RefreshUI("AudioRecording");
                RefreshUI("AudioRecordingLabel");
            }
        }

        /// <summary>
        /// Asks for an audio talk device name, listing the talk device names already configured. On
        /// OK the name turns AudioTalk on and refreshes its label.
        /// </summary>
        private async void GetAudioTalkName()
        {
            var names = new List<string>();
            foreach (var item in serverSettings.Audio.AudioTalkDevices)
                names.Add(item.DeviceName);
            var context = new AudioChannelNameWindowViewModel(VigilLocalization.GetString("IDS_AUDIO_TALK_NAME"), 30, names);
            await ShowDialog(context);
            if (context.OK)
            {
                NewAudioTalkName = context.Name;
                RefreshUI("AudioTalk");
                RefreshUI("AudioTalkLabel");
            }
        }

        /// <summary>
        /// Restarting the timer means the lookup runs 500 ms after the last call. For example,
        /// three keystrokes 100 ms apart produce one lookup, about 500 ms after the third.
        /// </summary>
        private void FireUpdateURLS()
        {
            updateURLSTimer.Stop();
            updateURLSTimer.Start();
        }

        private async Task UpdateURLS()
        {
            // Stops the timer so that a tick never repeats while the request is in flight.
            updateURLSTimer.Stop();
            // Asks the server for URL paths for the current type, stream type, FPS and 1-based
            // channel.
            var res = await serverService.GetIPCameraURL(Settings.Type, Settings.StreamType, FPS, Settings.Channel + 1);
            string mainUrl = res.Url;
            string subUrl = res.SubUrl;
            if (CurrentCameraCaps != null && CurrentCameraCaps.SupportRTSP && CurrentCameraCaps.StreamTypes.TryGetValue(Settings.StreamType, out VigilIPCameraCaps.VigilStreamType rtspType) && rtspType.SupportsRTSP)
            {
                mainUrl = "rtsp://" + Settings.Address + mainUrl;
                // The sub-stream path is prefixed only when the type supports sub-streams;
                // otherwise it is stored exactly as returned.
                if (CurrentCameraCaps.SubStreamEnabled)
                    subUrl = "rtsp://" + Settings.Address + subUrl;
            }
            Settings.URL = mainUrl;
            Settings.SubstreamURL = subUrl;
            RefreshUI("MainStreamURL");
            RefreshUI("SubStreamURL");
        }

        private bool IsAnalogChannel(NetworkCameraSettings ipCamSettings)
        {
            var mediator = serverCaps.IPCameraCaps.Values.SingleOrDefault(c => c.Name == "ipVigil");
            return mediator != null &&
                   ipCamSettings.Enable &&
                   ipCamSettings.Type == mediator.TypeID &&
                   ipCamSettings.Address == "127.0.0.1" &&
                   ipCamSettings.IPPort == 22788;
        }

        /// <summary>
        /// Treats a channel as an alarm station when it is enabled and uses the ipAlarmStation
        /// type. It returns false when the server lists no such type.
        /// </summary>
        private bool IsAlarmStation(NetworkCameraSettings ipCamSettings)
        {
            var alarmStation = serverCaps.IPCameraCaps.Values.SingleOrDefault(c => c.Name == "ipAlarmStation");
            return alarmStation != null &&
                   ipCamSettings.Enable &&
                   ipCamSettings.Type == alarmStation.TypeID;
        }


        /// <summary>
        /// Checks the required fields, then checks license room for this channel's kind. Each
        /// failure shows one prompt and returns false, which leaves the dialog open.
        /// </summary>
        private async Task<bool> Validate()
        {
            if (AddressEnabled)
            {
                // The trimmed address is written back and refreshed, so the field shows exactly
                // what will be saved.
                Settings.Address = Settings.Address.Trim();
                RefreshUI("Address");

                if (string.IsNullOrEmpty(Settings.Address))
                {
                    await Prompt(VigilLocalization.GetString("IDS_ENTER_IP_ADDRESS"));
                    return false;
                }
            }

            if (IsFileStream)
            {
                Settings.URL = Settings.URL.Trim();
                RefreshUI("MainStreamURL");

                if (string.IsNullOrEmpty(Settings.URL))
                {
                    await Prompt(VigilLocalization.GetString("IDS_ENTER_FILE_NAME"));
                    return false;
                }
            }

            // A sub-stream URL is required whenever sub-stream is on for a type other than
            // ipVigil.
            if (SubURLEnabled)
            {
                if (string.IsNullOrEmpty(SubStreamURL))
                {
                    await Prompt(VigilLocalization.GetString("IDS_ENTER_SUB_STREAM_URL"));
                    return false;
                }
            }

            // Alarm stations use their own license. Other channels configured as enabled alarm
            // stations are counted, excluding this channel.
            if (IsAlarmStation(Settings))
            {
                var used = serverSettings.CameraSetup.CameraSettings.Count(c => c.Channel != cameraNumber && IsAlarmStation(c.NetworkCameraSettings));
                // Fails when the licensed count is at or below the count used elsewhere and no
                // trial exists. For example, 2 licenses with 2 used blocks the save, while 3
                // licenses allow it.
                if (serverCaps.Licensing.GetLicenseCount(EnumLicenseModule.alarmstation) <= used && !serverCaps.Licensing.HasTrial(EnumLicenseModule.alarmstation))
                {
                    await Prompt(VigilLocalization.GetString("IDS_ALARM_STATION_EXPIRED"));
                    return false;
                }
            }
            else
            {
                // Analog usage counts other channels that are either disabled network channels
                // below the server's analog channel count, or enabled analog-style network
                // channels.
                var usedAnalog = serverSettings.CameraSetup.CameraSettings.Count(c =>
                    c.Channel != cameraNumber && (!c.NetworkCameraSettings.Enable && c.Channel < serverCaps.AnalogChannelCount || IsAnalogChannel(c.NetworkCameraSettings)));
                if (IsAnalogChannel(Settings))
                {
                    // With 4 analog licenses and 4 used, 0 remain and the check fails unless a
                    // trial exists. With 3 used, it passes.
                    if (serverCaps.Licensing.GetLicenseCount(EnumLicenseModule.analogcamera) - usedAnalog <= 0  && !serverCaps.Licensing.HasTrial(EnumLicenseModule.analogcamera))
                    {
                        await Prompt(VigilLocalization.GetString("IDS_ANALOGCAMERA_REACH_LIMIT"));
                        return false;
                    }
                }
                else
                {
                    // IP usage counts other enabled channels that are neither analog-style nor
                    // alarm stations.
                    var used = serverSettings.CameraSetup.CameraSettings.Count(c =>
                        c.Channel != cameraNumber && c.NetworkCameraSettings.Enable && !IsAnalogChannel(c.NetworkCameraSettings) && !IsAlarmStation(c.NetworkCameraSettings));
                    // General camera licenses also cover IP cameras, less any analog overflow.
                    // Math.Min(0, analog - usedAnalog) is negative only when analog use exceeds
                    // analog licenses. With 4 camera licenses, 2 analog licenses and 3 analog
                    // used: 4 + min(0, -1) = 3 free. The outer Max keeps the result at 0 or above.
                    var analogFree = Math.Max(0, serverCaps.Licensing.GetLicenseCount(EnumLicenseModule.camera) + Math.Min(0, serverCaps.Licensing.GetLicenseCount(EnumLicenseModule.analogcamera) - usedAnalog));
                    // For example, 2 IP licenses plus 3 free general ones with 5 used gives 0 and
                    // fails. A trial of either the ipcamera or camera module bypasses the check.
                    if (serverCaps.Licensing.GetLicenseCount(EnumLicenseModule.ipcamera) + analogFree - used <= 0 && !serverCaps.Licensing.HasTrial(EnumLicenseModule.ipcamera) && !serverCaps.Licensing.HasTrial(EnumLicenseModule.camera))
                    {
                        await Prompt(VigilLocalization.GetString("IDS_IPCAMERA_REACH_LIMIT"));
                        return false;
                    }
                }
            }
            return true;
        }

        // ONVIF

        private async void LoadEncoderSettings()
        {
            // Encoder tab load. It points the wrapper at the current endpoint, clears the profile
            // list, fetches profiles and encoder configurations, selects the first profile and
            // hands off to LoadEncoderOptions.
            onvif.Initialize(Address, CameraHTTPPort, HTTPS, User, Password);
            onvifMediaProfileItems.Clear();

            ShowBusy(VigilLocalization.GetString("IDS_LOADING_ENCODER_SETTINGS"));

            // Reset here so that CurrentOnvifEncoder is null during the load and stays null if the
            // profile fetch fails.
            onvifEncoderConfigurations = null;
            var profiles = await onvif.GetMediaProfiles();
            // Encoder configurations are requested only when at least one profile came back.
            if (profiles != null && profiles.Count > 0)
                onvifEncoderConfigurations = await onvif.GetEncoderSettings();

            CloseBusy();

            // An empty profile list is reported as unsupported, and a null list is reported as a
            // load failure. Both paths re-raise the encoder tab properties so the form shows the
            // empty state.
            if (profiles != null && profiles.Count == 0)
            {
                await Prompt(VigilLocalization.GetString("IDS_DEVICE_ENCODER_SETTINGS_NOT_SUPPORTED"));
                RefreshEncoderUI();
                return;
            }

            // Also covers profiles that loaded while their encoder configurations failed.
            if (profiles == null || onvifEncoderConfigurations == null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_LOAD_ENCODER_SETTINGS"), null, VigilMessageBox.Icon.Error);
                RefreshEncoderUI();
                return;
            }

            onvifMediaProfileItems.AddRange(profiles);
            // Sets the backing field rather than the property, so the setter's dispatcher-posted
            // reload is skipped and LoadEncoderOptions runs directly below.
            selectedOnvifMediaProfileItem = profiles.First();
            LoadEncoderOptions();
        }

        /// <summary>
        /// Fetches a snapshot for the selected profile's token, or for an empty token when no
        /// profile is selected. The bytes feed ShowEncoderSnapshot and the bound preview.
        /// </summary>
        private async Task UpdateEncoderSnapshot()
        {
            ShowBusy(VigilLocalization.GetString("IDS_UPDATING_SNAPSHOT"));
            var bytes = await onvif.GetSnapshot(selectedOnvifMediaProfileItem?.Token ?? "");
            EncoderSnapshot = bytes;
            CloseBusy();			
            RefreshUI("EncoderSnapshot");
        }

        /// <summary>
        /// Image tab load. It checks that imaging is supported, lists the video sources, selects
        /// the first source and loads its options.
        /// </summary>
        private async void LoadImagingSettings()
        {
            onvif.Initialize(Address, CameraHTTPPort, HTTPS, User, Password);

            ShowBusy(VigilLocalization.GetString("IDS_LOADING_IMAGE_SETTINGS"));

            onvifVideoSourceItems.Clear();

            // The result is nullable. True goes on to list sources; false, including an empty
            // source list, shows the unsupported prompt; null skips that prompt and goes on to
            // LoadImagingOptions, which returns at once when no source is selected.
            bool? anySupported = await onvif.GetImagingSettingsSupported();
            if (anySupported == true)
            {
                var res = await onvif.GetVideoSources();
                if (res != null && res.Count > 0)
                {
                    onvifVideoSourceItems.AddRange(res);
                    // Sets the backing field so the setter's own LoadImagingOptions call is not
                    // triggered; the explicit call comes after the checks below.
                    selectedOnvifVideoSourceItem = res.First();
                }
                else
                    anySupported = false;
            }
            CloseBusy();

            if (anySupported == false)
            {
                await Prompt(VigilLocalization.GetString("IDS_DEVICE_IMAGE_SETTINGS_NOT_SUPPORTED"));
                return;
            }
            LoadImagingOptions();
        }

        /// <summary>
        /// Fetches imaging settings, imaging options, video source settings and video source
        /// options for the selected source, in that order. It then fills the rotation degrees,
        /// refreshes the image tab and updates its snapshot.
        /// </summary>
        private async void LoadImagingOptions()
        {
            if (selectedOnvifVideoSourceItem == null)
                return;

            ShowBusy(VigilLocalization.GetString("IDS_LOADING_IMAGE_SETTINGS"));

            onvifImagingSettings = await onvif.GetImagingSettings(selectedOnvifVideoSourceItem.Token);
            onvifImagingOptions = await onvif.GetImagingOptions(selectedOnvifVideoSourceItem.Token);
            onvifVideoSourceSettings = await onvif.GetVideoSourceSettings(selectedOnvifVideoSourceItem.Token);
            onvifVideoSourceOptions = await onvif.GetVideoSourceOptions(selectedOnvifVideoSourceItem.Token);

            CloseBusy();

            onvifRotationDegreeItems.Clear();
            if (onvifVideoSourceOptions != null)
                onvifRotationDegreeItems.AddRange(onvifVideoSourceOptions.Extension.Rotate.DegreeList.Take(onvifVideoSourceOptions.Extension.Rotate.SizeDegreeList));

            // Reports failure only when both imaging objects are null. If either one loaded, the
            // tab shows what is there.
            if (onvifImagingSettings == null && onvifImagingOptions == null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_LOAD_IMAGE_SETTINGS"), null, VigilMessageBox.Icon.Error);
                return;
            }
            RefreshImageUI();

            await UpdateImagingSnapshot();
        }

        /// <summary>
        /// Refetches the profiles, picks the first one whose video source is the selected source,
        /// and snapshots that profile. With no match, an empty token is passed.
        /// </summary>
        private async Task UpdateImagingSnapshot()
        {
            ShowBusy(VigilLocalization.GetString("IDS_UPDATING_SNAPSHOT"));

            var profiles = await onvif.GetMediaProfiles();
            var item = profiles?.FirstOrDefault(p => p.VideoSourceToken == selectedOnvifVideoSourceItem?.Token);

            var bytes = await onvif.GetSnapshot(item?.Token ?? "");
            ImagingSnapshot = bytes;
            CloseBusy();			
            RefreshUI("ImagingSnapshot");
        }

        /// <summary>
        /// Management tab load. It reads date and time, firmware update support, firmware version
        /// and reboot capability one after another, then refreshes the tab.
        /// </summary>
        private async void LoadManagementSettings()
        {
            onvif.Initialize(Address, CameraHTTPPort, HTTPS, User, Password);

            ShowBusy(VigilLocalization.GetString("IDS_LOADING_MANAGEMENT_SETTINGS"));

            onvifSystemDateAndTime = await onvif.GetSystemDateAndTime();

            FirmwareUpdateAvailable = await onvif.GetFirmwareUpdateSupported();
            CurrentFirmware = await onvif.GetFirmwareVersion();

            RebootCameraAvailable = await onvif.CanReboot();

            CloseBusy();

            // Goes through PosixTZ so that the preset selection is matched to the device's time
            // zone string.
            if (onvifSystemDateAndTime != null)
                PosixTZ = onvifSystemDateAndTime.SystemDateTime.TimeZone.TZ;
            else
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_LOAD_MANAGEMENT_SETTINGS"), null, VigilMessageBox.Icon.Error);

            RefreshManagementUI();
        }

        /// <summary>
        /// Window title: the localized caption plus the channel's configured name in brackets.
        /// </summary>
        public string Title => VigilLocalization.GetString("IDS_NETWORK_CAMERA_SETTINGS") + " [" + serverSettings.CameraSetup.CameraSettings[cameraNumber].Name + "]";

        /// <summary>
        /// Every assignment reloads the chosen tab, even one with the same value, because the load
        /// calls below run after RaiseAndSetIfChanged whether or not it changed anything.
        /// </summary>
        public SettingsTab SelectedTab
        {
            get => selectedTab;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedTab, value);
                if (value == SettingsTab.Encoder)
                    LoadEncoderSettings();
                if (value == SettingsTab.Image)
                    LoadImagingSettings();
                if (value == SettingsTab.Management)
                    LoadManagementSettings();
                if (value == SettingsTab.VCA)
                    LoadVCASettings();
                if (value == SettingsTab.VCAServer)
                    LoadVCAServerSettings();
                if (value == SettingsTab.Axis)
                    LoadAxisSettings();
            }
        }

        public ObservableCollection<VigilIPCameraCaps.VigilStreamType> IPCameraStreamTypeItems => ipCameraStreamTypeItems;
        /// <summary>
        /// Builds and caches the stream type list for Settings.Type. A type unknown to the server
        /// caches an empty list.
        /// </summary>
        private List<VigilIPCameraCaps.VigilStreamType> GetStreamTypeItemsForCurrentType()
        {
            if (!streamTypeItems.ContainsKey(Settings.Type))
            {
                var items = new List<VigilIPCameraCaps.VigilStreamType>();
                if (serverCaps.IPCameraCaps.TryGetValue(Settings.Type, out VigilIPCameraCaps type))
                    items.AddRange(type.StreamTypes.Values);
                streamTypeItems[Settings.Type] = items;
            }
            return streamTypeItems[Settings.Type];
        }
        /// <summary>
        /// Refills the bound collection in place from the cache, so views bound to
        /// IPCameraStreamTypeItems keep the same instance.
        /// </summary>
        private void UpdateStreamTypeItems()
        {
            var items = GetStreamTypeItemsForCurrentType();
            ipCameraStreamTypeItems.Clear();
            ipCameraStreamTypeItems.AddRange(items);
        }

        /// <summary>
        /// The getter falls back to a new VigilIPCameraCaps when Settings.Type matches no listed
        /// type, so bindings never receive null.
        /// </summary>
        public VigilIPCameraCaps SelectedIPCameraTypeItem
        {
            get => IPCameraTypeItems.FirstOrDefault(x => x.TypeID == Settings.Type) ?? new VigilIPCameraCaps();
            set
            {
                // A real type change switches the stream type list, applies the new type's
                // defaults with a URL lookup scheduled, and refreshes the view. The stream type
                // selection is then named explicitly.
                if (Settings.Type != value.TypeID)
                {
                    // Type is set first so that UpdateStreamTypeItems and LoadDefaultSettings read
                    // the new caps.
                    Settings.Type = value.TypeID;
                    UpdateStreamTypeItems();
                    LoadDefaultSettings(true);
                    RefreshUI();
                    RefreshUI("SelectedIPCameraStreamTypeItem");
                }
            }
        }

        /// <summary>
        /// Trimmed on set. The availability flags that test the address are re-raised by name, and
        /// a URL lookup is scheduled because the RTSP URLs embed the address.
        /// </summary>
        public string Address
        {
            get => Settings.Address;
            set
            {
                Settings.Address = value.Trim();
                RefreshUI("Address");
                RefreshUI("WebSettingsAvailable");
                RefreshUI("EncoderSettingsEnabled");
                RefreshUI("ImageSettingsEnabled");
                RefreshUI("ManagementSettingsEnabled");
                FireUpdateURLS();
            }
        }

        public int DataPort
        {
            // Reads 80 for IsV250AnalogCamera whatever IPPort holds; writes always go to IPPort.
            get => IsV250AnalogCamera ? 80 : Settings.IPPort;
            set => Settings.IPPort = value;
        }

        public bool HTTPS
        {
            get => Settings.HTTPS;
            set => Settings.HTTPS = value;
        }

        public int RTSPPort
        {
            get => Settings.RTSPPort;
            set => Settings.RTSPPort = value;
        }

        public int RTSPStreamTypeIndex
        {
            // Index 0 means TCP and 1 means the other mode; IsV250AnalogCamera forces 0 on read.
            // Setting index 0 turns RTSPOverTCP on, and any other index turns it off.
            get => Settings.RTSPOverTCP || IsV250AnalogCamera ? 0 : 1;
            set => Settings.RTSPOverTCP = (value == 0);
        }

        /// <summary>
        /// A 1-based view of Settings.Channel. Entering 3 stores 2 and schedules a URL lookup,
        /// since the lookup takes the channel.
        /// </summary>
        public int CameraNumber
        {
            get => Settings.Channel + 1;
            set
            {
                Settings.Channel = value - 1;
                FireUpdateURLS();
            }
        }

        public string MainStreamURL
        {
            get => Settings.URL;
            // Trimmed on set. ShowArecontSettings and OnFileStream also write through this setter.
            set => Settings.URL = value.Trim();
        }

        public string SubStreamURL
        {
            get => Settings.SubstreamURL;
            set => Settings.SubstreamURL = value.Trim();
        }

        public VigilIPCameraCaps.VigilStreamType SelectedIPCameraStreamTypeItem
        {
            // Falls back to the first listed stream type, then to a new one, when
            // Settings.StreamType is not in the list. The view may therefore show a type that
            // Settings does not yet hold.
            get => IPCameraStreamTypeItems.FirstOrDefault(x => x.TypeID == Settings.StreamType) ?? IPCameraStreamTypeItems.FirstOrDefault() ?? new VigilIPCameraCaps.VigilStreamType();
            set
            {
                // A null value from the binding keeps the current stream type.
                var streamType = value?.TypeID ?? Settings.StreamType;
                if (Settings.StreamType != streamType)
                {
                    Settings.StreamType = streamType;
                    RefreshUI();
                }
            }
        }

        /// <summary>
        /// Only the ipArecontHTTP type shows the URL builder button, matching the guard in
        /// ShowArecontSettings.
        /// </summary>
        public bool IsURLButtonVisible =>
            SelectedIPCameraTypeItem.Name == "ipArecontHTTP";

        /// <summary>
        /// Shown in seconds and stored in milliseconds. Integer division drops the remainder, so
        /// 2500 ms shows as 2.
        /// </summary>
        public int Timeout
        {
            get => Settings.Timeout / 1000;
            set => Settings.Timeout = value * 1000;
        }

        public string User
        {
            get => Settings.UserName;
            set => Settings.UserName = value;
        }

        public string Password
        {
            get => Settings.Password;
            set => Settings.Password = value;
        }

        /// <summary>
        /// The 0-based channel, the same field that CameraNumber shows 1-based.
        /// </summary>
        public int Channel
        {
            get => Settings.Channel;
            set => Settings.Channel = value;
        }

        public bool Recompress
        {
            get => Settings.ReCompress;
            set => Settings.ReCompress = value;
        }

        public bool FastDecompress
        {
            get => Settings.FastDecompress;
            set => Settings.FastDecompress = value;
        }

        /// <summary>
        /// The checked state follows whether a talk name exists. Turning it on opens the name
        /// dialog, so the box reads checked only after a name is confirmed.
        /// </summary>
        public bool AudioTalk
        {
            get => !string.IsNullOrEmpty(NewAudioTalkName);
            set
            {
                // Turning it on defers to the dialog; the name and the refresh happen only if the
                // dialog returns OK.
                if (value)
                    GetAudioTalkName();
                else {
                    NewAudioTalkName = "";
                    RefreshUI("AudioTalkLabel");
                }
            }
        }

        /// <summary>
        /// Appends the name in brackets when one is set. For example, the name Lobby gives the
        /// localized caption followed by " [Lobby]".
        /// </summary>
        public string AudioTalkLabel =>
            VigilLocalization.GetString("IDS_IS_AUDIO_TALK_DEVICE") +
                (AudioTalk && !string.IsNullOrEmpty(NewAudioTalkName) ? " [" + NewAudioTalkName + "]" : "");

        /// <summary>
        /// Refreshes the view because SubURLEnabled, and through it Validate, depend on this flag.
        /// </summary>
        public bool SubStream
        {
            get => Settings.SubStream;
            set
            {
                Settings.SubStream = value;
                RefreshUI();
            }
        }

        public bool RemoteWebInterface
        {
            get => Settings.RemoteWebInterface;
            set => Settings.RemoteWebInterface = value;
        }

        /// <summary>
        /// At most one analytics source is offered: onboard analytics is hidden whenever VCA server
        /// analytics is configured for this channel.
        /// </summary>
        public bool OnboardAnalyticsAvailable => !VCAServerAnalyticsAvailable && (CurrentCameraCaps?.SupportsOnboardAnalytics == true);

        /// <summary>
        /// True when the server configuration has a VCA server channel for this camera number.
        /// </summary>
        public bool VCAServerAnalyticsAvailable => VCAUtil.CoreIsChannelConfigured(cameraNumber, serverSettings);

        public bool ConnectionTestAvailable => IsZentaDex;

        public bool MulticamSettingsAvailable => IsMultipleCameras;

        public bool AddressEnabled => CurrentCameraCaps?.AddressEnabled == true;

        public bool DataPortEnabled => CurrentCameraCaps?.SupportHTTP == true;

        public bool RTSPEnabled => CurrentCameraCaps?.SupportRTSP == true;

        public bool ChannelEnabled => CurrentCameraCaps?.ChannelEnabled == true;

        public bool URLEnabled => CurrentCameraCaps?.URLEnabled == true;

        /// <summary>
        /// The sub-stream URL field is editable only while sub-stream is on and the type is not
        /// ipVigil; Validate then requires a value.
        /// </summary>
        public bool SubURLEnabled => Settings.SubStream && !IsZentaDex;

        public bool StreamTypeEnabled => CurrentCameraCaps?.StreamTypeEnabled == true;

        /// <summary>
        /// Recompress applies only to JPEG stream types of the current caps, and never on Linux.
        /// </summary>
        public bool RecompressEnabled => !serverCaps.IsLinux &&
            CurrentCameraCaps != null && CurrentCameraCaps.StreamTypes.TryGetValue(Settings.StreamType, out VigilIPCameraCaps.VigilStreamType type) && type.IsJPEG;

        /// <summary>
        /// Same rule as RecompressEnabled, plus the type's own FastDecompressEnabled flag.
        /// </summary>
        public bool FastDecompressEnabled => !serverCaps.IsLinux && CurrentCameraCaps != null && CurrentCameraCaps.StreamTypes.TryGetValue(Settings.StreamType, out VigilIPCameraCaps.VigilStreamType type) && type.IsJPEG && CurrentCameraCaps.FastDecompressEnabled;

        public bool DIOEnabled => CurrentCameraCaps?.DIOEnabled == true;

        /// <summary>
        /// OnOK reads this together with DIOEnabled to decide NewDIOIP and NewDIOPort.
        /// </summary>
        public bool DIOActive { get => dioActive; set => dioActive = value; }

        public bool AudioRecordingEnabled => CurrentCameraCaps?.AudioEnabled == true;

        /// <summary>
        /// The checked state follows whether a recording channel name exists. Turning it on asks
        /// for a name, and turning it off clears it.
        /// </summary>
        public bool AudioRecording
        {
            get => !string.IsNullOrEmpty(NewAudioRecordingChannelName);
            set
            {
                if (value)
                    GetAudioRecordingName();
                else
                {
                    NewAudioRecordingChannelName = "";
                    RefreshUI("AudioRecordingLabel");
                }
            }
        }

        /// <summary>
        /// Appends the recording channel name in brackets when one is set.
        /// </summary>
        public string AudioRecordingLabel =>
            VigilLocalization.GetString("IDS_IS_AUDIO_RECORDING_DEVICE") +
                (!string.IsNullOrEmpty(NewAudioRecordingChannelName) ? " [" + NewAudioRecordingChannelName + "]" : "");

        public bool CameraControlEnabled => CurrentCameraCaps?.CameraControlEnabled == true;

        /// <summary>
        /// Set in LoadSettings from the channel's camera control type.
        /// </summary>
        public bool CameraControlActive { get; private set; }

        public bool AudioTalkEnabled => CurrentCameraCaps?.AudioTalkEnabled == true;

        public bool SubStreamEnabled => CurrentCameraCaps?.SubStreamEnabled == true;

        /// <summary>
        /// File stream types are identified by DisplayName rather than Name.
        /// </summary>
        public bool IsFileStream => CurrentCameraCaps?.DisplayName == "File Stream";

        /// <summary>
        /// The web interface option is hidden on Linux servers even when the type supports it.
        /// </summary>
        public bool SupportWebInterface => CurrentCameraCaps?.SupportWebInterface == true && !serverCaps.IsLinux;

        public bool SupportsAuth => CurrentCameraCaps?.PasswordEnabled == true;

        public bool SupportsTimeout => CurrentCameraCaps?.TimeoutEnabled == true;

        /// <summary>
        /// True once the selected type, or its fallback, has a nonempty Name.
        /// </summary>
        public bool CameraTypeLoaded => !string.IsNullOrEmpty(SelectedIPCameraTypeItem.Name);

        public bool OnvifMediaProfilesAvailable => onvifMediaProfileItems.Count > 0;

        public ObservableCollection<OnvifCameraWrapper.MediaProfileItem> OnvifMediaProfileItems => onvifMediaProfileItems;

        /// <summary>
        /// Setting a profile posts LoadEncoderOptions to the UI dispatcher rather than calling it
        /// inline. The set therefore finishes before the option lists are cleared, and the guard
        /// drops the request if a load is already running.
        /// </summary>
        public OnvifCameraWrapper.MediaProfileItem? SelectedOnvifMediaProfileItem
        {
            get => selectedOnvifMediaProfileItem;
            set
            {
                selectedOnvifMediaProfileItem = value;
                _ = Dispatcher.UIThread.InvokeAsync(() =>
                {
                    LoadEncoderOptions();
                });
            }
        }

        public string OnvifVideoEncoderName
        {
            get => CurrentOnvifEncoder?.Name ?? "";
            // Name edits go into the current encoder configuration and re-evaluate
            // CanUpdateEncoderSettings, which needs a name that is not blank.
            set
            {
                if (CurrentOnvifEncoder != null)
                {
                    CurrentOnvifEncoder.Name = value.Trim();
                    RefreshUI("CanUpdateEncoderSettings");
                }
            }
        }

        public string OnvifStreamURI => selectedOnvifMediaProfileItem?.StreamURI ?? "";

        /// <summary>
        /// The encoder configuration of the selected profile, matched by token. It is null before
        /// loading, after a failed load, or when no configuration has that token.
        /// </summary>
        private OnvifCameraWrapper.EncoderSettings? CurrentOnvifEncoder
        {
            get
            {
                if (selectedOnvifMediaProfileItem == null)
                    return null;
                if (onvifEncoderConfigurations == null)
                    return null;
                return onvifEncoderConfigurations.FirstOrDefault(c => c.Token == selectedOnvifMediaProfileItem.EncoderToken);
            }
        }

        /// <summary>
        /// The current encoding as text, or null when there is no current encoder.
        /// </summary>
        public string OnvifCodec => CurrentOnvifEncoder?.Encoding.ToString();

        public ObservableCollection<OnvifCameraWrapper.ResolutionItem> OnvifResolutionItems => onvifResolutionItems;

        /// <summary>
        /// List entries are matched to the encoder's resolution by their ToString text, not by
        /// reference. Without an encoder or with an empty list, the result is null.
        /// </summary>
        public OnvifCameraWrapper.ResolutionItem? SelectedOnvifResolutionItem
        {
            get
            {
                if (CurrentOnvifEncoder != null && onvifResolutionItems.Count > 0)
                    return onvifResolutionItems.FirstOrDefault(r => r.ToString() == CurrentOnvifEncoder.Resolution.ToString());
                else
                    return null;
            }
            set
            {
                // A null selection from the binding is ignored.
                if (CurrentOnvifEncoder != null && value != null)
                    CurrentOnvifEncoder.Resolution = value;
            }
        }

        public ObservableCollection<int> OnvifFrameRateItems => onvifFrameRateItems;

        public int? SelectedOnvifFrameRateItem
        {
            // Reads 0 when there is no current encoder, and a null selection is ignored on write.
            get => CurrentOnvifEncoder?.FrameRate ?? 0;
            set
            {
                if (CurrentOnvifEncoder != null && value != null)
                    CurrentOnvifEncoder.FrameRate = value.Value;
            }
        }

        public bool OnvifTargetBitrateAvailable { get; private set; }

        public int OnvifTargetBitrateMin { get; set; }

        public int OnvifTargetBitrateMax { get; private set; }

        /// <summary>
        /// Only values inside the option range are written. For example, with a range of 64 to 8192
        /// a value of 10000 is dropped and no refresh is raised. Before options load the range is 0
        /// to 0.
        /// </summary>
        public int OnvifTargetBitrate
        {
            get => CurrentOnvifEncoder?.BitRate ?? 0;
            set
            {
                if (CurrentOnvifEncoder != null && value >= OnvifTargetBitrateMin && value <= OnvifTargetBitrateMax)
                {
                    CurrentOnvifEncoder.BitRate = value;
                    RefreshUI("OnvifTargetBitrate");
                }
            }
        }

        /// <summary>
        /// For example, a range of 64 to 8192 gives "Kbps [64 - 8192]".
        /// </summary>
        public string OnvifTargetBitrateRangeLabel => "Kbps [" + OnvifTargetBitrateMin + " - " + OnvifTargetBitrateMax + "]";

        public int OnvifQualityMin { get; private set; }

        public int OnvifQualityMax { get; private set; }

        /// <summary>
        /// Kept only when inside the quality range from the chosen option set; out-of-range values
        /// leave the encoder unchanged.
        /// </summary>
        public int OnvifQuality
        {
            get => CurrentOnvifEncoder?.Quality ?? 0;
            set
            {
                if (CurrentOnvifEncoder != null && value >= OnvifQualityMin && value <= OnvifQualityMax)
                {
                    CurrentOnvifEncoder.Quality = value;
                    RefreshUI("OnvifQuality");
                }
            }
        }

        public string OnvifQualityRangeLabel => "[" + OnvifQualityMin + " - " + OnvifQualityMax + "]";

        public bool OnvifGOPAvailable { get; private set; }

        public int OnvifGOPMin { get; private set; }

        public int OnvifGOPMax { get; private set; }

        /// <summary>
        /// Kept only when inside the GOP range from the chosen option set.
        /// </summary>
        public int OnvifGOP
        {
            get => CurrentOnvifEncoder?.GOP ?? 0;
            set
            {
                if (CurrentOnvifEncoder != null && value >= OnvifGOPMin && value <= OnvifGOPMax)
                {
                    CurrentOnvifEncoder.GOP = value;
                    RefreshUI("OnvifGOP");
                }
            }
        }

        public string OnvifGOPRangeLabel => "[" + OnvifGOPMin + " - " + OnvifGOPMax + "]";

        public bool OnvifBitrateModeAvailable { get; private set; }

        public ObservableCollection<string> OnvifBitrateModeItems => onvifBitrateModeItems;

        public string SelectedOnvifBitrateModeItem
        {
            // Reads VBR when there is no current encoder.
            get => (CurrentOnvifEncoder?.ConstantBitRate ?? false) ? "CBR" : "VBR";
            set
            {
                if (CurrentOnvifEncoder != null && value != null)
                    CurrentOnvifEncoder.ConstantBitRate = value == "CBR";
            }
        }

        /// <summary>
        /// The encoder, image and management tabs share OnvifSettingsSupported for availability and
        /// are enabled once an address is entered.
        /// </summary>
        public bool EncoderSettingsAvailable => OnvifSettingsSupported;

        public bool EncoderSettingsEnabled => !string.IsNullOrWhiteSpace(Address);

        public bool OnvifEncoderProfileAvailable => onvifEncoderProfileItems.Count > 0;

        public ObservableCollection<string> OnvifEncoderProfileItems => onvifEncoderProfileItems;

        public string? SelectedOnvifEncoderProfileItem
        {
            get
            {
                // Returns null when the encoder's profile is not among the listed options.
                // LoadEncoderOptions uses that null to write the first listed profile.
                if (!onvifEncoderProfileItems.Contains(CurrentOnvifEncoder?.Profile ?? ""))
                    return null;
                return CurrentOnvifEncoder?.Profile;
            }
            set
            {
                if (CurrentOnvifEncoder != null && value != null)
                    CurrentOnvifEncoder.Profile = value;
            }
        }

        public bool OnvifCodecAvailable => onvifCodecItems.Count > 0;

        public ObservableCollection<string> OnvifCodecItems => onvifCodecItems;

        public string SelectedOnvifCodecItem
        {
            // Shows the encoder's codec if it is listed, otherwise the first listed codec.
            get => onvifCodecItems.FirstOrDefault(i => i == CurrentOnvifEncoder?.Encoding) ?? onvifCodecItems.FirstOrDefault();
            set
            {
                // Changing the codec writes the encoding and reloads the options on the
                // dispatcher, since profiles, resolutions, frame rates and ranges come from the
                // option set for that encoding.
                if (CurrentOnvifEncoder != null && value != null)
                {
                    CurrentOnvifEncoder.Encoding = value;
                    _ = Dispatcher.UIThread.InvokeAsync(() =>
                    {
                        LoadEncoderOptions();
                    });
                }
            }
        }

        /// <summary>
        /// Pushing is allowed once at least one encoder configuration has loaded and the current
        /// encoder's name is not blank.
        /// </summary>
        public bool CanUpdateEncoderSettings => (onvifEncoderConfigurations?.Count ?? 0) > 0 && !string.IsNullOrWhiteSpace(OnvifVideoEncoderName);

        public byte[]? EncoderSnapshot { get; set; } = null;

        public ObservableCollection<OnvifCameraWrapper.VideoSourceItem> OnvifVideoSourceItems => onvifVideoSourceItems;

        public OnvifCameraWrapper.VideoSourceItem? SelectedOnvifVideoSourceItem
        {
            get => selectedOnvifVideoSourceItem;
            // Selecting a source reloads its imaging options and snapshot. Unlike the profile
            // setter, this calls LoadImagingOptions inline.
            set
            {
                selectedOnvifVideoSourceItem = value;
                LoadImagingOptions();
            }
        }

        public bool ImageSettingsAvailable => OnvifSettingsSupported;

        public bool ImageSettingsEnabled => !string.IsNullOrWhiteSpace(Address);

        /// <summary>
        /// Image controls appear once imaging settings have loaded.
        /// </summary>
        public bool ImageSettingsLoaded => onvifImagingSettings != null;

        public bool SharpnessAvailable => onvifImagingOptions?.SharpnessFlag == true;

        public bool BrightnessAvailable => onvifImagingOptions?.BrightnessFlag == true;

        public bool ContrastAvailable => onvifImagingOptions?.ContrastFlag == true;

        public bool SaturationAvailable => onvifImagingOptions?.ColorSaturationFlag == true;

        public bool ExposureAvailable => onvifImagingOptions?.ExposureFlag == true;

        public bool IrCutFilterAvailable => IrCutFilterOnAvailable || IrCutFilterOffAvailable || IrCutFilterAutoAvailable;

        public bool WhiteBalanceAvailable => onvifImagingOptions?.WhiteBalanceFlag == true;

        public bool FocusAvailable => onvifImagingOptions?.FocusFlag == true;

        public bool BacklightCompensationAvailable => onvifImagingOptions?.BacklightCompensationFlag == true;

        public bool WideDynamicRangeAvailable => onvifImagingOptions?.WideDynamicRangeFlag == true;

        /// <summary>
        /// These ranges report 0 to 0 until the imaging options load.
        /// </summary>
        public double SharpnessMin => onvifImagingOptions?.Sharpness.Min ?? 0;

        public double SharpnessMax => onvifImagingOptions?.Sharpness.Max ?? 0;

        public double BrightnessMin => onvifImagingOptions?.Brightness.Min ?? 0;

        public double BrightnessMax => onvifImagingOptions?.Brightness.Max ?? 0;

        public double ContrastMin => onvifImagingOptions?.Contrast.Min ?? 0;

        public double ContrastMax => onvifImagingOptions?.Contrast.Max ?? 0;

        public double SaturationMin => onvifImagingOptions?.ColorSaturation.Min ?? 0;

        public double SaturationMax => onvifImagingOptions?.ColorSaturation.Max ?? 0;

        public double SharpnessValue
        {
            get => onvifImagingSettings?.Sharpness ?? 0;
            // Same pattern as Brightness, Contrast and Saturation below. A write is kept only when
            // the camera offers the control and settings have loaded; each kept write also sets
            // the matching flag and re-raises the property.
            set
            {
                if (SharpnessAvailable && onvifImagingSettings != null)
                {
                    onvifImagingSettings.Sharpness = value;
                    onvifImagingSettings.SharpnessFlag = true;
                    RefreshUI("SharpnessValue");
                }
            }
        }

        public double BrightnessValue
        {
            get => onvifImagingSettings?.Brightness ?? 0;
            set
            {
                if (BrightnessAvailable && onvifImagingSettings != null)
                {
                    onvifImagingSettings.Brightness = value;
                    onvifImagingSettings.BrightnessFlag = true;
                    RefreshUI("BrightnessValue");
                }
            }
        }

        public double ContrastValue
        {
            get => onvifImagingSettings?.Contrast ?? 0;
            set
            {
                if (ContrastAvailable && onvifImagingSettings != null)
                {
                    onvifImagingSettings.Contrast = value;
                    onvifImagingSettings.ContrastFlag = true;
                    RefreshUI("ContrastValue");
                }
            }
        }

        public double SaturationValue
        {
            get => onvifImagingSettings?.ColorSaturation ?? 0;
            set
            {
                if (SaturationAvailable && onvifImagingSettings != null)
                {
                    onvifImagingSettings.ColorSaturation = value;
                    onvifImagingSettings.ColorSaturationFlag = true;
                    RefreshUI("SaturationValue");
                }
            }
        }

        public bool AutoExposureAvailable => onvifImagingOptions?.Exposure.Mode_AUTO == true;

        public bool ManualExposureAvailable => onvifImagingOptions?.Exposure.Mode_MANUAL == true;

        /// <summary>
        /// True maps to AUTO and false to MANUAL, each only when the options list that mode. An
        /// unsupported choice leaves the stored mode as it was, and the refresh below lets the box
        /// show the stored mode again.
        /// </summary>
        public bool AutoExposure
        {
            get => onvifImagingSettings?.Exposure.Mode == OnvifExposureMode.AUTO;
            set
            {
                if (ExposureAvailable && onvifImagingSettings != null)
                {
                    if (value && AutoExposureAvailable)
                    {
                        onvifImagingSettings.Exposure.Mode = OnvifExposureMode.AUTO;
                        onvifImagingSettings.ExposureFlag = true;
                    }
                    else if (!value && ManualExposureAvailable)
                    {
                        onvifImagingSettings.Exposure.Mode = OnvifExposureMode.MANUAL;
                        onvifImagingSettings.ExposureFlag = true;
                    }
                    RefreshUI("AutoExposure");
                    // Re-raised because it is derived from the exposure settings just changed.
                    RefreshUI("ExposureSettingsAvailable");
                }
            }
        }

        /// <summary>
        /// Builds a throwaway OnvifExposureSettingsWindowViewModel from the current settings and
        /// options. The details button shows only when that model is not empty.
        /// </summary>
        public bool ExposureSettingsAvailable
        {
            get
            {
                if (!ExposureAvailable || onvifImagingSettings == null || onvifImagingOptions == null)
                    return false;
                var model = new OnvifExposureSettingsWindowViewModel(onvifImagingSettings.Exposure, onvifImagingOptions.Exposure);
                return !model.IsEmpty();
            }
        }

        public bool IrCutFilterOnAvailable => onvifImagingOptions?.IrCutFilterMode_ON == true;

        public bool IrCutFilterOffAvailable => onvifImagingOptions?.IrCutFilterMode_OFF == true;

        public bool IrCutFilterAutoAvailable => onvifImagingOptions?.IrCutFilterMode_AUTO == true;

        /// <summary>
        /// The three IR cut checkboxes act as one choice. Checking a supported mode sets it and its
        /// flag; unchecking, or checking an unsupported mode, sets Unknown and clears the flag.
        /// </summary>
        public bool IrCutFilterOn
        {
            get => onvifImagingSettings?.IrCutFilter == OnvifIrCutFilterMode.ON;
            set
            {
                if (IrCutFilterAvailable && onvifImagingSettings != null)
                {
                    if (value && IrCutFilterOnAvailable)
                    {
                        onvifImagingSettings.IrCutFilter = OnvifIrCutFilterMode.ON;
                        onvifImagingSettings.IrCutFilterFlag = true;
                    }
                    else
                    {
                        onvifImagingSettings.IrCutFilter = OnvifIrCutFilterMode.Unknown;
                        onvifImagingSettings.IrCutFilterFlag = false;
                    }
                    RefreshUI("IrCutFilterOn");
                }
            }
        }

        public bool IrCutFilterOff
        {
            get => onvifImagingSettings?.IrCutFilter == OnvifIrCutFilterMode.OFF;
            set
            {
                if (IrCutFilterAvailable && onvifImagingSettings != null)
                {
                    if (value && IrCutFilterOffAvailable)
                    {
                        onvifImagingSettings.IrCutFilter = OnvifIrCutFilterMode.OFF;
                        onvifImagingSettings.IrCutFilterFlag = true;
                    }
                    else
                    {
                        onvifImagingSettings.IrCutFilter = OnvifIrCutFilterMode.Unknown;
                        onvifImagingSettings.IrCutFilterFlag = false;
                    }
                    RefreshUI("IrCutFilterOff");
                }
            }
        }

        public bool IrCutFilterAuto
        {
            get => onvifImagingSettings?.IrCutFilter == OnvifIrCutFilterMode.AUTO;
            set
            {
                if (IrCutFilterAvailable && onvifImagingSettings != null)
                {
                    if (value && IrCutFilterAutoAvailable)
                    {
                        onvifImagingSettings.IrCutFilter = OnvifIrCutFilterMode.AUTO;
                        onvifImagingSettings.IrCutFilterFlag = true;
                    }
                    else
                    {
                        onvifImagingSettings.IrCutFilter = OnvifIrCutFilterMode.Unknown;
                        onvifImagingSettings.IrCutFilterFlag = false;
                    }
                    RefreshUI("IrCutFilterAuto");
                }
            }
        }

        public bool AutoWhiteBalanceAvailable => onvifImagingOptions?.WhiteBalance.Mode_AUTO == true;

        public bool ManualWhiteBalanceAvailable => onvifImagingOptions?.WhiteBalance.Mode_MANUAL == true;

        /// <summary>
        /// True maps to AUTO and false to MANUAL when the options list that mode; an unsupported
        /// choice keeps the stored mode.
        /// </summary>
        public bool AutoWhiteBalance
        {
            get => onvifImagingSettings?.WhiteBalance.Mode == OnvifWhiteBalanceMode.AUTO;
            set
            {
                if (WhiteBalanceAvailable && onvifImagingSettings != null)
                {
                    if (value && AutoWhiteBalanceAvailable)
                    {
                        onvifImagingSettings.WhiteBalance.Mode = OnvifWhiteBalanceMode.AUTO;
                        onvifImagingSettings.WhiteBalanceFlag = true;
                    }
                    else if (!value && ManualWhiteBalanceAvailable)
                    {
                        onvifImagingSettings.WhiteBalance.Mode = OnvifWhiteBalanceMode.MANUAL;
                        onvifImagingSettings.WhiteBalanceFlag = true;
                    }
                    RefreshUI("AutoWhiteBalance");
                    RefreshUI("WhiteBalanceSettingsAvailable");
                }
            }
        }

        /// <summary>
        /// Unlike the exposure and focus details, the white balance details are offered only while
        /// auto white balance is off.
        /// </summary>
        public bool WhiteBalanceSettingsAvailable
        {
            get
            {
                if (!WhiteBalanceAvailable || AutoWhiteBalance || onvifImagingSettings == null || onvifImagingOptions == null)
                    return false;
                var model = new OnvifWhiteBalanceSettingsWindowViewModel(onvifImagingSettings.WhiteBalance, onvifImagingOptions.WhiteBalance);
                return !model.IsEmpty();
            }
        }

        public bool AutoFocusAvailable => onvifImagingOptions?.Focus.AutoFocusModes_AUTO == true;

        public bool ManualFocusAvailable => onvifImagingOptions?.Focus.AutoFocusModes_MANUAL == true;

        /// <summary>
        /// True maps to AUTO and false to MANUAL when the focus options list that mode; the details
        /// availability is re-raised since it reads these settings.
        /// </summary>
        public bool AutoFocus
        {
            get => onvifImagingSettings?.Focus.AutoFocusMode == OnvifAutoFocusMode.AUTO;
            set
            {
                if (FocusAvailable && onvifImagingSettings != null)
                {
                    if (value && AutoFocusAvailable)
                    {
                        onvifImagingSettings.Focus.AutoFocusMode = OnvifAutoFocusMode.AUTO;
                        onvifImagingSettings.FocusFlag = true;
                    }
                    else if (!value && ManualFocusAvailable)
                    {
                        onvifImagingSettings.Focus.AutoFocusMode = OnvifAutoFocusMode.MANUAL;
                        onvifImagingSettings.FocusFlag = true;
                    }
                    RefreshUI("AutoFocus");
                    RefreshUI("FocusSettingsAvailable");
                }
            }
        }

        /// <summary>
        /// Like ExposureSettingsAvailable, this builds a throwaway focus model and shows the button
        /// only if that model is not empty.
        /// </summary>
        public bool FocusSettingsAvailable
        {
            get
            {
                if (!FocusAvailable || onvifImagingSettings == null || onvifImagingOptions == null)
                    return false;
                var model = new OnvifFocusSettingsWindowViewModel(onvifImagingSettings.Focus, onvifImagingOptions.Focus);
                return !model.IsEmpty();
            }
        }

        public bool BacklightCompensationOnAvailable => onvifImagingOptions?.BacklightCompensation.Mode_ON == true;

        public bool BacklightCompensationOffAvailable => onvifImagingOptions?.BacklightCompensation.Mode_OFF == true;

        /// <summary>
        /// ON and OFF follow the same rule of keeping the current mode when the choice is
        /// unsupported. LevelAvailable depends on ON, so it is re-raised.
        /// </summary>
        public bool BacklightCompensationOn
        {
            get => onvifImagingSettings?.BacklightCompensation.Mode == OnvifBacklightCompensationMode.ON;
            set
            {
                if (BacklightCompensationAvailable && onvifImagingSettings != null)
                {
                    if (value && BacklightCompensationOnAvailable)
                    {
                        onvifImagingSettings.BacklightCompensation.Mode = OnvifBacklightCompensationMode.ON;
                        onvifImagingSettings.BacklightCompensationFlag = true;
                    }
                    else if (!value && BacklightCompensationOffAvailable)
                    {
                        onvifImagingSettings.BacklightCompensation.Mode = OnvifBacklightCompensationMode.OFF;
                        onvifImagingSettings.BacklightCompensationFlag = true;
                    }
                    RefreshUI("BacklightCompensationOn");
                    RefreshUI("BacklightCompensationLevelAvailable");
                }
            }
        }

        /// <summary>
        /// The level control shows only when the options report a level and compensation is ON.
        /// </summary>
        public bool BacklightCompensationLevelAvailable => onvifImagingOptions?.BacklightCompensation.LevelFlag == true && BacklightCompensationOn;

        public double BacklightCompensationLevelMin => onvifImagingOptions?.BacklightCompensation.Level.Min ?? 0;

        public double BacklightCompensationLevelMax => onvifImagingOptions?.BacklightCompensation.Level.Max ?? 0;

        public double BacklightCompensationLevel
        {
            get => onvifImagingSettings?.BacklightCompensation.Level ?? 0;
            set
            {
                // A level outside the option range is dropped; for example, a range of 0 to 10
                // ignores 12. No refresh is raised in either case.
                if (BacklightCompensationLevelAvailable &&
                    onvifImagingSettings != null &&
                    value >= BacklightCompensationLevelMin &&
                    value <= BacklightCompensationLevelMax)
                {
                    onvifImagingSettings.BacklightCompensation.Level = value;
                    onvifImagingSettings.BacklightCompensation.LevelFlag = true;
                }
            }
        }

        public bool WideDynamicRangeOnAvailable => onvifImagingOptions?.WideDynamicRange.Mode_ON == true;

        public bool WideDynamicRangeOffAvailable => onvifImagingOptions?.WideDynamicRange.Mode_OFF == true;

        /// <summary>
        /// ON and OFF with the same rule of keeping the current mode when unsupported; the level
        /// availability is re-raised because it depends on ON.
        /// </summary>
        public bool WideDynamicRangeOn
        {
            get => onvifImagingSettings?.WideDynamicRange.Mode == OnvifWideDynamicMode.ON;
            set
            {
                if (WideDynamicRangeAvailable && onvifImagingSettings != null)
                {
                    if (value && WideDynamicRangeOnAvailable)
                    {
                        onvifImagingSettings.WideDynamicRange.Mode = OnvifWideDynamicMode.ON;
                        onvifImagingSettings.WideDynamicRangeFlag = true;
                    }
                    else if (!value && WideDynamicRangeOffAvailable)
                    {
                        onvifImagingSettings.WideDynamicRange.Mode = OnvifWideDynamicMode.OFF;
                        onvifImagingSettings.WideDynamicRangeFlag = true;
                    }
                    RefreshUI("WideDynamicRangeOn");
                    RefreshUI("WideDynamicRangeLevelAvailable");
                }
            }
        }

        /// <summary>
        /// The level control shows only when the options report a level and wide dynamic range is
        /// ON.
        /// </summary>
        public bool WideDynamicRangeLevelAvailable => onvifImagingOptions?.WideDynamicRange.LevelFlag == true && WideDynamicRangeOn;

        public double WideDynamicRangeLevelMin => onvifImagingOptions?.WideDynamicRange.Level.Min ?? 0;

        public double WideDynamicRangeLevelMax => onvifImagingOptions?.WideDynamicRange.Level.Max ?? 0;

        public double WideDynamicRangeLevel
        {
            get => onvifImagingSettings?.WideDynamicRange.Level ?? 0;
            set
            {
                // A level outside the option range is dropped without a refresh.
                if (WideDynamicRangeLevelAvailable &&
                    onvifImagingSettings != null &&
                    value >= WideDynamicRangeLevelMin &&
                    value <= WideDynamicRangeLevelMax)
                {
                    onvifImagingSettings.WideDynamicRange.Level = value;
                    onvifImagingSettings.WideDynamicRange.LevelFlag = true;
                }
            }
        }

        /// <summary>
        /// The rotation flags come from the video source options, which are separate from the
        /// imaging options.
        /// </summary>
        public bool RotationAvailable =>
            onvifVideoSourceOptions?.Extension.RotateFlag == true;

        public bool RotationOnAvailable =>
            onvifVideoSourceOptions?.Extension.Rotate.RotateMode_ON == true;

        public bool RotationOffAvailable =>
            onvifVideoSourceOptions?.Extension.Rotate.RotateMode_OFF == true;

        public bool RotationAutoAvailable =>
            onvifVideoSourceOptions?.Extension.Rotate.RotateMode_AUTO == true;

        public bool RotationDegreesAvailable =>
            onvifRotationDegreeItems.Count > 0;

        /// <summary>
        /// The three rotation checkboxes follow the IR cut filter pattern on the video source
        /// settings. RotateFlag is what OnPushImageSettings checks before it also pushes the video
        /// source settings.
        /// </summary>
        public bool RotationOn
        {
            get => onvifVideoSourceSettings?.Extension.Rotate.Mode == OnvifRotateMode.ON;
            set
            {
                if (RotationAvailable && onvifVideoSourceSettings != null)
                {
                    if (value && RotationOnAvailable)
                    {
                        onvifVideoSourceSettings.Extension.Rotate.Mode = OnvifRotateMode.ON;
                        onvifVideoSourceSettings.Extension.RotateFlag = true;
                    }
                    else
                    {
                        onvifVideoSourceSettings.Extension.Rotate.Mode = OnvifRotateMode.Unknown;
                        onvifVideoSourceSettings.Extension.RotateFlag = false;
                    }
                    RefreshUI("RotationOn");
                }
            }
        }

        public bool RotationOff
        {
            get => onvifVideoSourceSettings?.Extension.Rotate.Mode == OnvifRotateMode.OFF;
            set
            {
                if (RotationAvailable && onvifVideoSourceSettings != null)
                {
                    if (value && RotationOffAvailable)
                    {
                        onvifVideoSourceSettings.Extension.Rotate.Mode = OnvifRotateMode.OFF;
                        onvifVideoSourceSettings.Extension.RotateFlag = true;
                    }
                    else
                    {
                        onvifVideoSourceSettings.Extension.Rotate.Mode = OnvifRotateMode.Unknown;
                        onvifVideoSourceSettings.Extension.RotateFlag = false;
                    }
                    RefreshUI("RotationOff");
                }
            }
        }

        public bool RotationAuto
        {
            get => onvifVideoSourceSettings?.Extension.Rotate.Mode == OnvifRotateMode.AUTO;
            set
            {
                if (RotationAvailable && onvifVideoSourceSettings != null)
                {
                    if (value && RotationAutoAvailable)
                    {
                        onvifVideoSourceSettings.Extension.Rotate.Mode = OnvifRotateMode.AUTO;
                        onvifVideoSourceSettings.Extension.RotateFlag = true;
                    }
                    else
                    {
                        onvifVideoSourceSettings.Extension.Rotate.Mode = OnvifRotateMode.Unknown;
                        onvifVideoSourceSettings.Extension.RotateFlag = false;
                    }
                    RefreshUI("RotationAuto");
                }
            }
        }

        public ObservableCollection<int> RotationDegreeItems => onvifRotationDegreeItems;

        /// <summary>
        /// Reads 0 before loading. A chosen degree sets DegreeFlag but not RotateFlag, so the push
        /// step sends it only when a rotation mode is also set.
        /// </summary>
        public int? SelectedRotationDegreeItem
        {
            get => onvifVideoSourceSettings?.Extension.Rotate.Degree ?? 0;
            set
            {
                if (RotationDegreesAvailable && onvifVideoSourceSettings != null && value != null)
                {
                    onvifVideoSourceSettings.Extension.Rotate.Degree = value.Value;
                    onvifVideoSourceSettings.Extension.Rotate.DegreeFlag = true;
                }
            }
        }

        public byte[]? ImagingSnapshot { get; set; } = null;

        public bool ManagementSettingsAvailable => OnvifSettingsSupported;

        public bool ManagementSettingsEnabled => !string.IsNullOrWhiteSpace(Address);

        /// <summary>
        /// Date and time controls appear once LoadManagementSettings has read them.
        /// </summary>
        public bool OnvifTimeAvailable => onvifSystemDateAndTime != null;

        /// <summary>
        /// Time zone edits require the device to report a time zone field.
        /// </summary>
        public bool OnvifTimeZoneAvailable => onvifSystemDateAndTime?.SystemDateTime.TimeZoneFlag == true; 

        public ObservableCollection<PosixTZUtil.TZPreset> TimeZoneItems => timeZoneItems;

        /// <summary>
        /// Picking a preset writes its POSIX string through PosixTZ, or an empty string when the
        /// preset has none.
        /// </summary>
        public PosixTZUtil.TZPreset? SelectedTimeZoneItem
        {
            get => selectedTimeZoneItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedTimeZoneItem, value);
                PosixTZ = value?.PosixTZ ?? "";
            }
        }

        /// <summary>
        /// Writes the device time zone, then resyncs the selection. A string that matches no preset
        /// after trimming selects the first entry, Other. Comparing with the current selection
        /// keeps a preset pick from being redone.
        /// </summary>
        public string PosixTZ
        {
            get => onvifSystemDateAndTime?.SystemDateTime.TimeZone.TZ ?? "";
            set
            {
                if (onvifSystemDateAndTime != null)
                {
                    onvifSystemDateAndTime.SystemDateTime.TimeZone.TZ = value;
                    // Update selected time zone
                    if (value != selectedTimeZoneItem?.PosixTZ)
                    {
                        // Sets the backing field, not the property, so the SelectedTimeZoneItem
                        // setter does not write PosixTZ again.
                        selectedTimeZoneItem = timeZoneItems.FirstOrDefault(i => i.PosixTZ == value.Trim()) ?? timeZoneItems.First();
                        RefreshUI("SelectedTimeZoneItem");
                    }
                    // Update
                    RefreshUI("PosixTZ");
                    RefreshUI("CanUpdateTimeSettings");
                }
            }
        }

        /// <summary>
        /// Writes only when date and time have loaded, but the refresh runs either way, so the box
        /// returns to false before loading.
        /// </summary>
        public bool DSTOn
        {
            get => onvifSystemDateAndTime?.SystemDateTime.DaylightSavings ?? false;
            set
            {
                if (onvifSystemDateAndTime != null)
                    onvifSystemDateAndTime.SystemDateTime.DaylightSavings = value;
                RefreshUI("DSTOn");
            }
        }

        public bool FirmwareUpdateAvailable { get; set; } = false;

        public string FirmwareFile
        {
            get => firmwareFile;
            set
            {
                this.RaiseAndSetIfChanged(ref firmwareFile, value);
                RefreshUI("CanUpdateFirmware");
            }
        }

        /// <summary>
        /// A time push needs a time zone field and a zone string that is not blank.
        /// </summary>
        public bool CanUpdateTimeSettings => OnvifTimeZoneAvailable && !string.IsNullOrWhiteSpace(onvifSystemDateAndTime?.SystemDateTime.TimeZone.TZ);

        public bool CanUpdateFirmware => !string.IsNullOrWhiteSpace(firmwareFile);

        public bool RebootCameraAvailable { get; set; }

        /// <summary>
        /// Opening the camera's web page needs the type's web command flag, an address, and a local
        /// server connection.
        /// </summary>
        public bool WebSettingsAvailable => CurrentCameraCaps?.CmdWebEnabled == true && !string.IsNullOrWhiteSpace(Settings.Address) && serverService.IsLocal;

        /// <summary>
        /// The Other section shows when either reboot or the web page is available.
        /// </summary>
        public bool OtherSectionAvailable => RebootCameraAvailable || WebSettingsAvailable;

        // Onvif UI
        private void RefreshEncoderUI()
        {
            // Raises the encoder-tab properties listed here after a load, because their getters
            // read fields that loading replaces without notification.
            var names = new List<string> { "OnvifMediaProfilesAvailable", "OnvifMediaProfileItems", "SelectedOnvifMediaProfileItem", "OnvifVideoEncoderName", "OnvifStreamURI",
                "OnvifCodecAvailable", "OnvifCodecItems", "SelectedOnvifCodecItem", "OnvifEncoderProfileAvailable", "OnvifEncoderProfileItems", "SelectedOnvifEncoderProfileItem",
                "OnvifResolutionItems", "SelectedOnvifResolutionItem", "OnvifFrameRateItems", "SelectedOnvifFrameRateItem", "OnvifBitrateModeItems", "OnvifBitrateModeAvailable", "SelectedOnvifBitrateModeItem",
                "OnvifTargetBitrateAvailable", "OnvifTargetBitrateMin", "OnvifTargetBitrateMax", "OnvifTargetBitrate", "OnvifTargetBitrateRangeLabel",
                "OnvifQuality", "OnvifQualityMin", "OnvifQualityMax", "OnvifQualityRangeLabel",
                "OnvifGOPAvailable", "OnvifGOPMin", "OnvifGOPMax", "OnvifGOP", "OnvifGOPRangeLabel", "CanUpdateEncoderSettings", "EncoderSnapshot" };
            RefreshUI(names);
        }

        private void RefreshImageUI()
        {
            // Raises the image-tab properties after the imaging settings and options are replaced.
            var names = new List<string> {
                "OnvifVideoSourceItems", "SelectedOnvifVideoSourceItem", "ImageSettingsLoaded",
                "SharpnessAvailable", "SharpnessMin", "SharpnessMax","SharpnessValue",
                "BrightnessAvailable", "BrightnessMin", "BrightnessMax", "BrightnessValue",
                "ContrastAvailable", "ContrastMin", "ContrastMax", "ContrastValue",
                "SaturationAvailable", "SaturationMin", "SaturationMax", "SaturationValue",
                "ExposureAvailable", "AutoExposureAvailable", "ManualExposureAvailable", "AutoExposure", "ExposureSettingsAvailable",
                "IrCutFilterAvailable", "IrCutFilterOnAvailable", "IrCutFilterOffAvailable", "IrCutFilterAutoAvailable", "IrCutFilterOn", "IrCutFilterOff", "IrCutFilterAuto",
                "WhiteBalanceAvailable", "AutoWhiteBalanceAvailable", "ManualWhiteBalanceAvailable", "AutoWhiteBalance", "WhiteBalanceSettingsAvailable",
                "FocusAvailable", "AutoFocusAvailable", "ManualFocusAvailable", "AutoFocus", "FocusSettingsAvailable",
                "BacklightCompensationAvailable", "BacklightCompensationOnAvailable", "BacklightCompensationOffAvailable", "BacklightCompensationOn", "BacklightCompensationLevelAvailable",
                    "BacklightCompensationLevelMin", "BacklightCompensationLevelMax", "BacklightCompensationLevel",
                "WideDynamicRangeAvailable", "WideDynamicRangeOnAvailable", "WideDynamicRangeOffAvailable", "WideDynamicRangeOn", "WideDynamicRangeLevelAvailable",
                    "WideDynamicRangeLevelMin", "WideDynamicRangeLevelMax", "WideDynamicRangeLevel",
                "RotationAvailable", "RotationOnAvailable", "RotationOffAvailable", "RotationAutoAvailable", "RotationDegreesAvailable", "RotationOn", "RotationOff", "RotationAuto",
                    "RotationDegreeItems", "SelectedRotationDegreeItem" };
            RefreshUI(names);
        }

        private void RefreshManagementUI()
        {
            // Raises the management-tab properties after the date, firmware and reboot values are
            // read.
            var names = new List<string> { "ManagementSettingsAvailable", "ManagementSettingsEnabled", "OnvifTimeAvailable", "OnvifTimeZoneAvailable",
                "TimeZoneItems", "SelectedTimeZoneItem", "DSTOn", "PosixTZ", "CanUpdateTimeSettings",
                "FirmwareUpdateAvailable", "CurrentFirmware", "FirmwareFile", "CanUpdateFirmware", "RebootCameraAvailable", "WebSettingsAvailable", "OtherSectionAvailable" };
            RefreshUI(names);
        }

        private async void LoadEncoderOptions()
        {
            // Drops a call made while another run is in progress. The finally block clears the
            // guard on every exit, including the early returns.
            if (inLoadEncoderOptions)
                return;
            inLoadEncoderOptions = true;

            try
            {
                // The lists and availability flags are cleared first, so a missing profile or a
                // failed request leaves an empty form.
                onvifCodecItems.Clear();
                onvifEncoderProfileItems.Clear();
                onvifResolutionItems.Clear();
                onvifFrameRateItems.Clear();
                OnvifGOPAvailable = false;
                OnvifBitrateModeAvailable = false;
                if (selectedOnvifMediaProfileItem == null)
                    return;

                ShowBusy(VigilLocalization.GetString("IDS_LOADING_ENCODER_OPTIONS"));

                // Options come back as one set per encoding; null means the request failed.
                var all = await onvif.GetEncoderOptions(selectedOnvifMediaProfileItem);

                CloseBusy();

                if (all == null)
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_LOAD_ENCODER_OPTIONS"), null, VigilMessageBox.Icon.Error);
                    RefreshEncoderUI();
                    return;
                }

                // Picks the option set matching the current encoder's encoding, else the first
                // set. With no sets at all, the form stays empty.
                var item = all.FirstOrDefault(o => o.Encoding == CurrentOnvifEncoder?.Encoding);
                if (item == null)
                {
                    item = all.FirstOrDefault();
                    if (item == null)
                    {
                        RefreshEncoderUI();
                        return;
                    }
                }

                // The codec list holds every encoding the camera offers, while profiles,
                // resolutions, frame rates and ranges come only from the chosen set.
                foreach (var i in all)
                    onvifCodecItems.Add(i.Encoding);

                onvifEncoderProfileItems.AddRange(item.Profiles);
                onvifResolutionItems.AddRange(item.Resolutions);
                onvifFrameRateItems.AddRange(item.FrameRates);
                OnvifGOPAvailable = item.GOPSupported;
                OnvifGOPMin = item.GOPMin;
                OnvifGOPMax = item.GOPMax;
                OnvifBitrateModeAvailable = item.ConstantBitrateSupported;
                OnvifTargetBitrateAvailable = item.BitRateSupported;
                OnvifTargetBitrateMin = item.BitRateMin;
                OnvifTargetBitrateMax = item.BitRateMax;
                OnvifQualityMin = item.QualityMin;
                OnvifQualityMax = item.QualityMax;

                // When the stored profile or resolution is not among the new options, for example
                // after a codec change, the first listed one is written into the encoder
                // configuration.
                if (SelectedOnvifEncoderProfileItem == null)
                    SelectedOnvifEncoderProfileItem = onvifEncoderProfileItems.FirstOrDefault();

                if (SelectedOnvifResolutionItem == null)
                    SelectedOnvifResolutionItem = onvifResolutionItems.FirstOrDefault();

                RefreshEncoderUI();

                // The snapshot refresh runs inside the guard, so profile or codec changes made
                // during it are dropped.
                await UpdateEncoderSnapshot();
            }
            finally
            {
                inLoadEncoderOptions = false;
            }
        }

        // Firmware updater callback
        private void FirmwareProgressCallback(int sent, int total)
        {
            // Progress is posted to the UI dispatcher, and a total of 0 posts nothing. Below the
            // total, a progress bar is shown; for example, 512 of 2048 shows a quarter. Once sent
            // reaches the total, the message switches to sending to the camera. Plugin uploads
            // reuse this callback.
            if (total > 0)
                Dispatcher.UIThread.InvokeAsync(() =>
                {
                    if (sent < total)
                        UpdateBusy(VigilLocalization.GetString("IDS_UPLOADING_TO_SERVER"), "", true, 0, total, sent);
                    else
                        UpdateBusy(VigilLocalization.GetString("IDS_SENDING_TO_CAMERA"), "");
                });
        }

        // Commands

        public async void ShowArecontSettings()
        {
            // Only for the ipArecontHTTP type. On OK, the dialog's encoded URL replaces the main
            // stream URL and is trimmed by the MainStreamURL setter.
            if (SelectedIPCameraTypeItem.Name != "ipArecontHTTP")
                return;
            var context = new ArecontSettingsWindowViewModel(Settings, MainStreamURL, FPS);
            await ShowDialog(context);
            if (context.OK)
            {
                MainStreamURL = context.EncodedURL;
                RefreshUI("MainStreamURL");
            }
        }

        public async void ShowEncoderSnapshot()
        {
            // No viewer opens before a snapshot has been fetched.
            if (EncoderSnapshot != null)
            {
                var context = new ImageViewerWindowViewModel(EncoderSnapshot);
                await ShowDialog(context);
            }
        }

        public async void ShowImagingSnapshot()
        {
            // No viewer opens before an imaging snapshot has been fetched.
            if (ImagingSnapshot != null)
            {
                var context = new ImageViewerWindowViewModel(ImagingSnapshot);
                await ShowDialog(context);
            }
        }

        /// <summary>
        /// Resets to the current type's defaults and schedules a URL lookup.
        /// </summary>
        public void OnDefaultSettings()
        {
            LoadDefaultSettings(true);
            RefreshUI();
        }

        public async void OnFileStream()
        {
            // Splits the current value at the server's directory separator to seed the browser.
            // With separator /, the value /data/clip.mjp gives folder /data/ and name clip.mjp; a
            // value without the separator gives both empty.
            string fileName = MainStreamURL.Trim();
            string path = (fileName.Contains(serverCaps.DirectorySeparator)) ? fileName.Substring(0, fileName.LastIndexOf(serverCaps.DirectorySeparator) + 1) : "";
            string name = fileName.Contains(serverCaps.DirectorySeparator) ? fileName.Substring(fileName.LastIndexOf(serverCaps.DirectorySeparator) + 1, fileName.Length - (fileName.LastIndexOf(serverCaps.DirectorySeparator) + 1)) : "";
            // The browser runs against the server's file system, filtered to the mjp extension,
            // and requires an existing file.
            var context = new FileSystemBrowserWindowViewModel(true, path, name, "mjp", serverCaps, serverService)
            {
                FileMustExist = true
            };
            await ShowDialog(context);
            if (context.OK)
            {
                // Folder and file name are concatenated as returned, with no separator added.
                MainStreamURL = context.SelectedPath + context.FileNameWithExtension;
                RefreshUI();
            }
        }

        public async void OnDetectCameras()
        {
            // Runs camera discovery and copies the chosen camera into Settings: type, defaults,
            // address, ports, URLs, credentials and stream type.
            var context = new DetectCamerasWindowViewModel(cameraNumber, serverSettings.CameraSetup.CameraSettings, serverService, serverCaps, serverSettings.OSSettings);
            await ShowDialog(context);
            if (context.OK)
            {
                // A detected type that is not listed among the server's types falls back to the
                // TypeID of a fresh VigilIPCameraCaps.
                Settings.Type = IPCameraTypeItems.SingleOrDefault(i => i.TypeID == context.VigilIPCamType)?.TypeID ?? new VigilIPCameraCaps().TypeID;
                UpdateStreamTypeItems();
                // Defaults are applied first, with no URL lookup, so the detected values below
                // overwrite them.
                LoadDefaultSettings(false);

                Settings.Address = context.SelectedCameraInfo.NetworkInfo.IP;
                // For any type other than TypeID 22, the data port comes from the detected web
                // port, HTTPS or plain. TypeID 22 keeps its default port.
                if (Settings.Type != 22)
                    Settings.IPPort = context.SelectedCameraInfo.HTTPS ? context.SelectedCameraInfo.WebPortHTTPS : context.SelectedCameraInfo.WebPort;
                Settings.HTTPS = context.SelectedCameraInfo.HTTPS;
                Settings.URL = context.MainStreamProfile;
                Settings.SubstreamURL = context.SubStreamProfile;
                Settings.RTSPPort = context.RTSPPort;
                Settings.UserName = context.Username;
                Settings.Password = context.Password;
                // Takes the first stream type whose display name contains the detected codec text,
                // ignoring case, else 0. For example, codec h264 matches a display name containing
                // H264.
                Settings.StreamType = IPCameraStreamTypeItems.FirstOrDefault(x => x.DisplayName.ToLower().Contains(context.Codec.ToLower()))?.TypeID ?? 0;
                RefreshUI();
            }
        }

        public async void OnOnboardAnalytics()
        {
            // Saves the working settings to the server first, passing true, then opens the
            // analytics dialog for the type's analytics device caps. A failed save stops before
            // the dialog.
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
            var success = await serverService.SetIPCameraSettings(cameraNumber, Settings, true);
            CloseBusy();
            if (!success)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAIL_SAVE_TEMP_CAM_SETTINSG"), null, VigilMessageBox.Icon.Error);
                return;
            }

            // Without current caps the lookup key is -1.
            if (serverCaps.AnalyticsDeviceCaps.TryGetValue(CurrentCameraCaps?.AnalyticsDeviceType ?? -1, out VigilAnalyticsDeviceCaps dcaps))
            {
                var context = new ExternalAnalyticsWindowViewModel(AnalyticsDevice, dcaps, cameraNumber, Settings, serverService, serverCaps);
                await ShowDialog(context);
                if (context.OK)
                    AnalyticsDevice = context.Device;
            }
        }

        public async void OnVCAServerAnalytics()
        {
            // Finds the VCA server and channel configured for this camera; nothing opens when
            // either is missing.
            var channel = VCAUtil.CoreGetVCAServerChannel(cameraNumber, serverSettings, out VigilVCAServer server);
            if (channel != null && server != null)
            {
                var context = new ExternalAnalyticsWindowViewModel(AnalyticsDevice, cameraNumber, server, channel, serverService);
                await ShowDialog(context);
                if (context.OK)
                    AnalyticsDevice = context.Device;
            }
        }

        public async void OnConnectionTest()
        {
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
            // Tests a live connection using DataPort and the 0-based channel.
            var success = await serverService.TestZentaDexLiveConnection(Address, DataPort, User, Password, Settings.Channel);			
            CloseBusy();
            if (success)
                await Prompt(VigilLocalization.GetString("IDS_CONNECTION_TEST_SUCCESS"));
            else
                await Prompt(VigilLocalization.GetString("IDS_CONNECTION_TEST_FAIL"), null, VigilMessageBox.Icon.Error);
        }

        public async void OnMulticamSettings()
        {
            // On OK, the dialog's settings object replaces the working copy.
            var context = new MultipleCamerasSetupWindowViewModel(cameraNumber, Settings, serverSettings.CameraSetup);
            await ShowDialog(context);
            if (context.OK)
                Settings = context.Settings;
        }

        public async Task OnPushEncoderSettings()
        {
            // Asks the wrapper to apply the encoder settings; on success, a new snapshot shows the
            // effect.
            ShowBusy(VigilLocalization.GetString("IDS_APPLYING_ENCODER_SETTINGS"));
            bool success = await onvif.SetEncoderSettings();
            CloseBusy();
            if (success)
            {
                await Prompt(VigilLocalization.GetString("IDS_ENCODER_SETTINGS_HAVE_BEEN_APPLIED"));
                await UpdateEncoderSnapshot();
            }
            else
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_APPLY_ENCODER_SETTINGS"), null, VigilMessageBox.Icon.Error);
        }

        public async void OnRefreshEncoderSnapshot()
        {
            await UpdateEncoderSnapshot();
        }

        public async void OnSetAsMainStream()
        {
            // The main URL and RTSPPort come from URLUtil.GetRTSPUrlWithoutPort applied to the
            // selected profile's stream URI. The stream type is the first whose display name
            // contains the chosen codec.
            Settings.URL = URLUtil.GetRTSPUrlWithoutPort(selectedOnvifMediaProfileItem?.StreamURI ?? "", out int port);
            Settings.RTSPPort = port;
            Settings.StreamType = IPCameraStreamTypeItems.FirstOrDefault(x => x.DisplayName.ToLower().Contains((SelectedOnvifCodecItem ?? "").ToLower()))?.TypeID ?? 0;
            RefreshUI();
            await Prompt(VigilLocalization.GetString("IDS_PROFILE_ASSIGNED_TO_MAIN_STREAM"));
        }

        public async void OnSetAsSubStream()
        {
            // The sub-stream shares RTSPPort with the main stream, so the sub profile's port
            // replaces the main stream's port too. Sub-stream is switched on.
            Settings.SubstreamURL = URLUtil.GetRTSPUrlWithoutPort(selectedOnvifMediaProfileItem?.StreamURI ?? "", out int port);
            Settings.RTSPPort = port;
            Settings.SubStream = true;
            RefreshUI();
            await Prompt(VigilLocalization.GetString("IDS_PROFILE_ASSIGNED_TO_SUB_STREAM"));
        }

        public async void OnExposureSettings()
        {
            // The dialog receives the loaded exposure settings and options, and nothing is read
            // back from it here.
            if (onvifImagingSettings == null || onvifImagingOptions == null)
                return;
            var context = new OnvifExposureSettingsWindowViewModel(onvifImagingSettings.Exposure, onvifImagingOptions.Exposure);
            await ShowDialog(context);
        }

        public async void OnWhiteBalanceSettings()
        {
            // Same as the exposure dialog, for white balance.
            if (onvifImagingSettings == null || onvifImagingOptions == null)
                return;
            var context = new OnvifWhiteBalanceSettingsWindowViewModel(onvifImagingSettings.WhiteBalance, onvifImagingOptions.WhiteBalance);
            await ShowDialog(context);
        }

        public async void OnFocusSettings()
        {
            // Same as the exposure dialog, for focus.
            if (onvifImagingSettings == null || onvifImagingOptions == null)
                return;
            var context = new OnvifFocusSettingsWindowViewModel(onvifImagingSettings.Focus, onvifImagingOptions.Focus);
            await ShowDialog(context);
        }

        public async void OnPushImageSettings()
        {
            // Applies imaging settings, then video source settings when a rotation mode is
            // flagged. The non-short-circuit & means the video source push still runs after a
            // failed imaging push, and either failure reports an error.
            ShowBusy(VigilLocalization.GetString("IDS_APPLYING_IMAGE_SETTINGS"));
            bool success = await onvif.SetImagingSettings();

            if (onvifVideoSourceSettings?.Extension.RotateFlag == true)
                success = success & await onvif.SetVideoSourceSettings();

            CloseBusy();
            if (success)
            {
                await Prompt(VigilLocalization.GetString("IDS_IMAGE_SETTINGS_HAVE_BEEN_APPLIED"));
                await UpdateImagingSnapshot();
            }
            else
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_APPLY_IMAGE_SETTINGS"), null, VigilMessageBox.Icon.Error);
        }

        public async void OnRefreshImagingSnapshot()
        {
            await UpdateImagingSnapshot();
        }

        public async void OnPushTimeSettings()
        {
            ShowBusy(VigilLocalization.GetString("IDS_APPLYING_TIME_SETTINGS"));
            // On success, a confirmation is shown; on failure, an error prompt is shown.
            bool success = await onvif.SetSystemDateAndTime();
            CloseBusy();
            if (success)
                await Prompt(VigilLocalization.GetString("IDS_TIME_SETTINGS_UPDATED"));
            else
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_APPLY_TIME_SETTINGS"), null, VigilMessageBox.Icon.Error);
        }

        public async void OnSyncTime()
        {
            ShowBusy(VigilLocalization.GetString("IDS_SYNCHRONIZING_TIME"));
            // Synchronizes the camera clock through the wrapper, then reports success or failure.
            bool success = await onvif.SyncTime();
            await Task.Run(() => { });
            CloseBusy();
            if (success)
                await Prompt(VigilLocalization.GetString("IDS_TIME_SYNCHRONIZED"));
            else
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_SYNCHRONIZE_TIME"), null, VigilMessageBox.Icon.Error);
        }

        public async void OnSelectFirmwareFile()
        {
            // Only the first selected file is used; cancelling leaves FirmwareFile unchanged.
            var res = await PromptFiles("Select firmware File", false);
            if (res.Length > 0)
                FirmwareFile = res[0];
        }

        public async void OnUpdateFirmware()
        {
            // The busy dialog gets a task that cancels the upload token. After a failure, the
            // error prompt is skipped when cancellation was requested.
            using var cts = new System.Threading.CancellationTokenSource();
            ShowBusy(VigilLocalization.GetString("IDS_PREPARING_FIRMWARE"), new Task(() => { cts.Cancel(); }));
            bool success = await onvif.UpdateFirmware(FirmwareFile, FirmwareProgressCallback, cts.Token);
            CloseBusy();

            if (success)
                await Prompt(VigilLocalization.GetString("IDS_CAM_RECEIVED_FIRMWARE"));
            else if (!cts.IsCancellationRequested)
                await Prompt(VigilLocalization.GetString("IDS_FIRMWARE_UPDATE_FAILED"), null, VigilMessageBox.Icon.Error);
        }

        public async void OnRebootCamera()
        {
            // Asks for confirmation first, and a No answer stops before any request.
            if (await Prompt(VigilLocalization.GetString("IDS_REBOOT_CAMERA_PROMPT"), null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.YesNo) == VigilMessageBox.Result.No)
                return;

            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
            var res = await onvif.Reboot();
            CloseBusy();

            if (res)
                await Prompt(VigilLocalization.GetString("IDS_CAMERA_REBOOT_REQUESTED"));
            else
                await Prompt(VigilLocalization.GetString("IDS_CAMERA_REBOOT_REQUEST_FAILED"), null, VigilMessageBox.Icon.Error);
        }

        public void OnWebSettings()
        {
            PlatformUtil.LaunchURL($"{(HTTPS ? "https" : "http")}://{Address.Trim()}:{CameraHTTPPort}/");
        }

        public async void OnOK()
        {
            if (await Validate())
            {
                // Audio talk is saved as on exactly when a talk name was chosen.
                Settings.AudioTalk = !string.IsNullOrEmpty(NewAudioTalkName);

                // DIO takes the camera's address and raw IPPort when enabled and active, otherwise
                // empty and 0. The caller compares these with OriginalDIOIP and OriginalDIOPort.
                if (DIOEnabled && DIOActive)
                {
                    NewDIOIP = Settings.Address;
                    NewDIOPort = Settings.IPPort;
                }
                else
                {
                    NewDIOIP = "";
                    NewDIOPort = 0;
                }

                // Discard analytics settings if neither onboard analytics nor VCA server analytics is available.
                if (!OnboardAnalyticsAvailable && !VCAServerAnalyticsAvailable)
                    AnalyticsDevice = null;

                // A pending VCA enable change is sent without a reload, since the dialog closes
                // next. A failure shows an error, but the dialog still closes with OK.
                await ApplyVCAEnabled(false);

                OK = true;
                Close();
            }
        }

        public void OnCancel()
        {
            Close();
        }

        // Axis analytics
        private async void LoadAxisSettings()
        {
            // Axis tab load. It reads the configuration, then the metadata overlay options only if
            // that succeeded, using serverService with DataPort and the credentials.
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
            axisConfig = await serverService.GetAxisConfiguration(Address, DataPort, User, Password);
            if (axisConfig != null)
                axisMetaOverlayConfig = await serverService.GetAxisMetadataOverlayOptions(Address, DataPort, User, Password);
            CloseBusy();

            // Only a missing configuration is reported. If the overlay options are null, the
            // overlay toggles read false and ignore writes.
            if (axisConfig == null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_LOAD_SETTINGS"), null, VigilMessageBox.Icon.Error);
                return;
            }
            LoadAxisScenarios();
            RefreshAxisUI();
        }

        /// <summary>
        /// Sends the whole configuration and reloads on success, so the scenario list shows what
        /// the camera stored.
        /// </summary>
        private async void SaveAxisConfig()
        {
            if (axisConfig == null)
                return;
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
            var res = await serverService.SetAxisConfiguration(Address, DataPort, User, Password, axisConfig);
            CloseBusy();

            if (!res)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_SAVE_SETTINGS"), null, VigilMessageBox.Icon.Error);
                return;
            }

            LoadAxisSettings();
        }

        /// <summary>
        /// The overlay toggles save immediately and do not reload.
        /// </summary>
        private async void SaveAxisMetaConfig()
        {
            if (axisMetaOverlayConfig == null)
                return;
            ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
            var res = await serverService.SetAxisMetadataOverlayOptions(Address, DataPort, User, Password, axisMetaOverlayConfig);
            CloseBusy();

            if (!res)
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_SAVE_SETTINGS"), null, VigilMessageBox.Icon.Error);
        }

        /// <summary>
        /// Wraps each scenario of the configuration as a list row; the list is left empty when
        /// there is no configuration.
        /// </summary>
        private void LoadAxisScenarios()
        {
            axisScenarioItems.Clear();
            if (axisConfig == null)
                return;
            foreach (var scenario in axisConfig.scenarios)
                axisScenarioItems.Add(new AxisScenarioItem { Scenario = scenario });
        }

        private void RefreshAxisUI()
        {
            RefreshUI(new List<string> { "AxisAnalyticsLoaded", "CanEditAxisScenario", "AxisBoundingBoxesEnabled", "AxisTrajectoriesEnabled" });
        }

        /// <summary>
        /// AxisUtil builds a scenario of the requested type. EditAxisScenario appends it on OK when
        /// it is not already in the list.
        /// </summary>
        public async void AddAxisScenario(AxisScenarioType type)
        {
            if (axisConfig != null)
                await EditAxisScenario(AxisUtil.CreateScenario(type, axisConfig));
        }

        public async void EditSelectedAxisScenario()
        {
            // Edits the selected row's scenario object.
            if (selectedAxisScenarioItem != null)
                await EditAxisScenario(selectedAxisScenarioItem.Scenario);
        }

        public async void DeleteSelectedAxisScenario()
        {
            // Asks for confirmation, removes the scenario locally, then saves and reloads the
            // whole configuration.
            if (axisConfig == null || selectedAxisScenarioItem == null)
                return;
            if (await Prompt(VigilLocalization.GetString("IDS_PROMPT_DELETE_SELECTED_SCENARIO"), null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.OkCancel) != VigilMessageBox.Result.Ok)
                return;
            axisConfig.scenarios.Remove(selectedAxisScenarioItem.Scenario);
            SaveAxisConfig();
        }

        /// <summary>
        /// On OK, the dialog's scenario replaces the original at its index, keeping list order, or
        /// is appended when the original is not in the list. The configuration is then saved.
        /// </summary>
        private async Task EditAxisScenario(AxisScenario scenario)
        {
            if (axisConfig == null)
                return;
            var context = new EditAxisScenarioWindowViewModel(Address, DataPort, User, Password, scenario, cameraNumber, videoMaxFPS, serverService);
            await ShowDialog(context);
            if (!context.OK)
                return;
            int index = axisConfig.scenarios.IndexOf(scenario);
            if (index >= 0)
            {
                axisConfig.scenarios.RemoveAt(index);
                axisConfig.scenarios.Insert(index, context.Scenario);
            }
            else
                axisConfig.scenarios.Add(context.Scenario);
            SaveAxisConfig();
        }

        /// <summary>
        /// The Axis tab appears only for the ipAxis2 type.
        /// </summary>
        public bool AxisAnalyticsAvailable => CurrentCameraCaps?.Name == "ipAxis2";
        public bool AxisAnalyticsLoaded => axisConfig != null;
        public ObservableCollection<AxisScenarioItem> AxisScenarioItems => axisScenarioItems;
        public AxisScenarioItem? SelectedAxisScenarioItem
        {
            get => selectedAxisScenarioItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedAxisScenarioItem, value);
                RefreshAxisUI();
            }
        }
        public bool CanEditAxisScenario => SelectedAxisScenarioItem != null;
        /// <summary>
        /// Each toggle writes its overlay option and saves at once. Nothing happens when that
        /// option block is null.
        /// </summary>
        public bool AxisBoundingBoxesEnabled
        {
            get => axisMetaOverlayConfig?.boundingBox?.isActive ?? false;
            set
            {
                if (axisMetaOverlayConfig?.boundingBox != null)
                {
                    axisMetaOverlayConfig.boundingBox.isActive = value;
                    SaveAxisMetaConfig();
                }
            }
        }
        public bool AxisTrajectoriesEnabled
        {
            get => axisMetaOverlayConfig?.trail?.isActive ?? false;
            set
            {
                if (axisMetaOverlayConfig?.trail != null)
                {
                    axisMetaOverlayConfig.trail.isActive = value;
                    SaveAxisMetaConfig();
                }
            }
        }

        /// <summary>
        /// List row wrapping one scenario. Name and Type are read from the scenario each time they
        /// are accessed.
        /// </summary>
        public class AxisScenarioItem
        {
            public string Name => Scenario.name;
            public string Type => AxisUtil.GetScenarioTypeName(Scenario);
            public AxisScenario Scenario { get; set; } = new AxisScenario();
        }
        public static void OnAddAxisScenario()
        {

        }
        /// <summary>
        /// Command handlers for Axis scenarios forward to the public methods above.
        /// </summary>
        public void OnEditAxisScenario()
        {
            EditSelectedAxisScenario();
        }
        public void OnDeleteAxisScenario()
        {
            DeleteSelectedAxisScenario();
        }



        /* vvvvv VCA Analytics vvvvv */

        // Define minimum VCAedge plugin version here
        private const string MIN_VCA_PLUGIN_VERSION = "1.2.20";

        /// <summary>
        /// VCA tab load. It clears state, finds the plugin by name prefix and checks its version
        /// against MIN_VCA_PLUGIN_VERSION. When a matching plugin is running, it reads capabilities
        /// and event actions and builds the rule and counter lists.
        /// </summary>
        private async void LoadVCASettings()
        {
            vcaRuleItems.Clear();
            vcaCounterItems.Clear();
            VCAPluginInfo = "";
            VCASupported = false;
            // Resetting both flags keeps VCAEnabledDirty false until the plugin's running state is
            // known.
            vcaEnabled = false;
            vcaWasEnabled = false;
            RefreshVCAUI();

            ShowBusy(VigilLocalization.GetString("IDS_LOADING_VCA_SETTINGS"));
            var plugins = await serverService.GetCameraPluginInfo(Address, User, Password);

            if (plugins != null)
            {
                // Plugin names are matched by prefix, ignoring case. The first match supplies the
                // version and the info text.
                var plugin = plugins.Where(p => p.Name.ToLower().StartsWith("vcaedge-ai")).ToList();
                if (plugin.Count > 0)
                {
                    var vcaPluginInf = plugin.First();
                    // A version equal to the minimum counts as supported.
                    VCASupported = new VigilVersion(vcaPluginInf.Version).CompareTo(MIN_VCA_PLUGIN_VERSION) >= 0;
                    VCAPluginInfo = vcaPluginInf.Name + " " + vcaPluginInf.Version;
                    // This looks for the first VCA plugin matched above whose status is "running".
                    // Status is compared case-insensitively.
                    var running = plugin.FirstOrDefault(p => p.Status.ToLower() == "running");
                    // Only a running plugin marks VCA as enabled and triggers the capability and
                    // event action requests for the channel.
                    if (running != null)
                    {
                        vcaEnabled = true;
                        vcaWasEnabled = true;
                        VCAScheduleAvailable = running.ScheduleSupported;
                        VCASoundAvailable = running.SoundSupported;
                        vcaCaps = await serverService.GetVCACapabilities(Address, User, Password, Channel);
                        vcaEventCaps = await serverService.GetVCAEventActionCaps(Address, User, Password, Channel);
                        // Tracking engine changes are offered only when both deep-learning tracker
                        // support fields equal 1.
                        VCATrackingEngineAvailable = vcaCaps?.engineConfig?.support_engine.dl_object_tracker == 1 && vcaCaps.engineConfig.support_engine.dl_people_tracker == 1;
                    }
                }
            }
            CloseBusy();
            RefreshVCAUI();

            // Errors are shown after the busy dialog closes. A null plugin list is a load failure,
            // and an unsupported version offers to upload a new plugin.
            if (plugins == null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_LOAD_VCA_SETTINGS"), null, VigilMessageBox.Icon.Error);
                return;
            }
            if (!VCASupported)
            {
                // [XXX] in the localized text is replaced with the minimum version.
                string msg = VigilLocalization.GetString("IDS_VCA_CONFIG_SUPPORT_REQS").Replace("[XXX]", MIN_VCA_PLUGIN_VERSION) + "\n\n" +
                    VigilLocalization.GetString("IDS_PROMPT_UPDATE_PLUGIN_NOW");
                if (await Prompt(msg, null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.OkCancel) == VigilMessageBox.Result.Ok)
                    UpdateVCAPlugin();
                return;
            }
            if (vcaCaps != null)
            {
                var detectionRules = new List<VCARuleItem>();
                // Detection zones are added as they are read, while the others are collected and
                // appended afterwards, so detection rules come first in the list.
                foreach (long zoneID in vcaCaps.zones.Keys)
                {
                    var zone = vcaCaps.zones[zoneID];
                    var item = new VCARuleItem()
                    {
                        TypeName = VCAUtil.VsxGetRuleTypeFriendlyName(vcaCaps, zoneID),
                        RuleName = zone.name,
                        RuleColor = zone.colour,
                        ZoneID = zoneID
                    };

                    if (vcaEventCaps != null)
                    {
                        VCAUtil.VsxGetRuleObservableIDs(vcaCaps, zoneID, out long? observableId, out long? observableFilterId, out long? observableSourceFilterId);
                        // The action shown comes from the most specific observable the rule has:
                        // source filter, else filter, else the observable itself.
                        long? checkID = observableSourceFilterId ?? observableFilterId ?? observableId;
                        if (checkID != null)
                            item.Action = VCAUtil.VsxGetObservableAction((long)checkID, vcaEventCaps);
                    }
                    if (zone.detection)
                        vcaRuleItems.Add(item);
                    else
                        detectionRules.Add(item);
                }
                vcaRuleItems.AddRange(detectionRules);

                // Only counter observables become counter rows. Each row's Reset event is wired to
                // CounterItem_Reset.
                foreach (long observableId in vcaCaps.observables.Keys)
                {
                    if (vcaCaps.observables[observableId].typename == "vca.observable.Counter")
                    {
                        var counterItem = new VCACounterItem
                        {
                            CounterName = vcaCaps.observables[observableId].name,
                            CounterValue = vcaCaps.observables[observableId].count,
                            ObservableID = observableId,
                        };
                        if (vcaEventCaps != null)
                            counterItem.Action = VCAUtil.VsxGetObservableAction(observableId, vcaEventCaps);
                        counterItem.Reset += CounterItem_Reset;
                        vcaCounterItems.Add(counterItem);
                    }
                }
            }
            RefreshVCAUI();
        }

        /// <summary>
        /// A nested call made while the refresh is running returns at once.
        /// </summary>
        private void RefreshVCAUI()
        {
            if (refreshingVCAUI)
                return;
            refreshingVCAUI = true;
            RefreshUI("VCAAvailable");
            RefreshUI("VCASupported");
            RefreshUI("VCAEnabled");
            RefreshUI("VCAEnabledDirty");
            RefreshUI("VCARuleItems");
            RefreshUI("SelectedVCARuleItem");
            RefreshUI("SelectedVCACounterItem");
            RefreshUI("VCACounterItems");
            RefreshUI("CanEditVCA");
            RefreshUI("CanEditVCARule");
            RefreshUI("CanEditVCACounter");
            RefreshUI("VCAPluginInfo");
            RefreshUI("VCAScheduleAvailable");
            RefreshUI("VCASoundAvailable");
            RefreshUI("VCATrackingEngineAvailable");
            refreshingVCAUI = false;
        }

        public bool VCASupported { get; private set; }

        /// <summary>
        /// Only the local flag changes here. ApplyVCAEnabled sends it to the camera, from
        /// OnApplyVCAEnabled or OnOK.
        /// </summary>
        public bool VCAEnabled
        {
            get => vcaEnabled;
            set
            {
                vcaEnabled = value;
                RefreshUI("VCAEnabled");
                RefreshUI("VCAEnabledDirty");
                RefreshUI("CanEditVCA");
            }
        }

        /// <summary>
        /// True while the checkbox differs from the state read at load, for example when the plugin
        /// was running at load and the box has been cleared.
        /// </summary>
        public bool VCAEnabledDirty => VCAEnabled != vcaWasEnabled;

        /// <summary>
        /// Editing is allowed only while VCA is enabled and no enable change is waiting to be
        /// applied.
        /// </summary>
        public bool CanEditVCA => vcaEnabled && !VCAEnabledDirty;

        public ObservableCollection<VCARuleItem> VCARuleItems => vcaRuleItems;

        public ObservableCollection<VCACounterItem> VCACounterItems => vcaCounterItems;


        /// <summary>
        /// Selecting a counter re-raises CanEditVCACounter, which enables the edit and delete
        /// commands.
        /// </summary>
        public VCACounterItem? SelectedVCACounterItem
        {
            get => selectedVCACounterItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedVCACounterItem, value);
                RefreshUI("CanEditVCACounter");
            }
        }

        /// <summary>
        /// Selecting a rule re-raises CanEditVCARule.
        /// </summary>
        public VCARuleItem? SelectedVCARuleItem
        {
            get => selectedVCARuleItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedVCARuleItem, value);
                RefreshUI("CanEditVCARule");
            }
        }

        /// <summary>
        /// The VCA tab appears only for the ipCpro type.
        /// </summary>
        public bool VCAAvailable => CurrentCameraCaps?.Name == "ipCpro";

        public bool CanEditVCARule => selectedVCARuleItem != null;
        public bool CanEditVCACounter => selectedVCACounterItem != null;

        public bool VCAPluginInfoAvailable => !string.IsNullOrEmpty(vcaPluginInfo);

        /// <summary>
        /// Setting the info text also re-raises VCAPluginInfoAvailable, which is true for any text
        /// that is not empty.
        /// </summary>
        public string VCAPluginInfo
        {
            get => vcaPluginInfo;
            set
            {
                this.RaiseAndSetIfChanged(ref vcaPluginInfo, value);
                RefreshUI("VCAPluginInfoAvailable");
            }
        }

        public bool VCAScheduleAvailable { get; private set; }

        public bool VCASoundAvailable { get; private set; }

        public bool VCATrackingEngineAvailable { get; private set; }

        /// <summary>
        /// Row for one zone. Action shows "-" until an event action is found for it.
        /// </summary>
        public class VCARuleItem
        {
            public long ZoneID { get; set; }
            public string TypeName { get; set; } = "";
            public string RuleName { get; set; } = "";
            public VCAColourRGB RuleColor { get; set; } = new VCAColourRGB();
            public string Action { get; set; } = "-";
        }

        /// <summary>
        /// Counter row. OnReset raises Reset, which this view model handles by offering to zero the
        /// counter on the camera.
        /// </summary>
        public class VCACounterItem
        {
            public event EventHandler? Reset;

            public string CounterName { get; set; } = "";
            public int CounterValue { get; set; }
            public long ObservableID { get; set; } = -1;
            public string Action { get; set; } = "-";

            public void OnReset()
            {
                Reset?.Invoke(this, EventArgs.Empty);
            }
        }

        public static void OnAddVCARule()
        {

        }

        /// <summary>
        /// Builds a new zone, plus a detection observable and an optional object filter, then opens
        /// the rule editor. On OK it creates the rule on the camera and sets its event action. An
        /// empty ruleType creates a zone without detection.
        /// </summary>
        private async Task CreateVCARule(string ruleType, bool polygon)
        {
            if (vcaCaps != null && vcaEventCaps != null)
            {
                var newZone = new VCAZone(polygon)
                {
                    polygon = polygon,
                    detection = !string.IsNullOrEmpty(ruleType)
                };
                ZentaDex.Settings.Support.VCAObservable? newObservable = null;
                ZentaDex.Settings.Support.VCAObservable? newObservableFilter = null;

                string baseRuleName = "VCA-" + VCAUtil.VsxGetRuleTypeFriendlyName(ruleType, polygon, newZone.detection);
                string ruleName = baseRuleName;
                // Finds the first free name: the base, then base1, base2 and so on. With VCA-X and
                // VCA-X1 taken, the new rule is VCA-X2.
                for (int i = 1; vcaCaps.zones.Values.Any(z => z.name == ruleName); ruleName = baseRuleName + i++) ;
                newZone.name = ruleName;

                if (newZone.detection)
                {
                    newObservable = new VCAObservable { typename = ruleType, name = newZone.name, channel = 0 };

                    // Note: these observables require an ObjectFilter as a second input observable
                    switch (ruleType)
                    {
                        case "vca.observable.Presence":
                        case "vca.observable.Exit":
                        case "vca.observable.Appear":
                        case "vca.observable.Stopped":
                        case "vca.observable.Disappear":
                        case "vca.observable.Direction":
                        case "vca.observable.Dwell":
                        case "vca.observable.Enter":
                        case "vca.observable.Tailgating":
                            // The filter shares the zone's name and uses channel 0, like the
                            // observable.
                            newObservableFilter = new VCAObservable { typename = "vca.observable.ObjectFilter", name = newZone.name, channel = 0 };
                            break;
                    }
                    // Specific defaults for certain rules go here.
                    if (ruleType == "vca.observable.Tailgating")
                        newObservable.duration = 1000;
                }

                var ruleForm = new EditVCARuleWindowViewModel();
                // True marks a new rule. The form gets the draft zone and observables, no source
                // filter, an empty event action and both capability sets.
                ruleForm.InitVCACameraRule(true, newZone, newObservable, newObservableFilter, null, new VCARuleEventAction(), vcaCaps, vcaEventCaps);
                ruleForm.SetVideoParameters(cameraNumber, videoMaxFPS, serverService);
                // The form also gets the camera endpoint and channel.
                ruleForm.SetCameraEndpoint(Address, User, Password, Channel);
                await ShowDialog(ruleForm);

                if (ruleForm.OK)
                {
                    ShowBusy(VigilLocalization.GetString("IDS_SAVING_RULE"));
                    var result = await serverService.CreateVCARule(Address, User, Password, Channel, ruleForm.Zone, ruleForm.Observable,
                        ruleForm.ObservableFilter, ruleForm.ObservableSourceFilter);
                    // The event action is set on the trigger observable the server returns, and
                    // only when its ID is 0 or more. Either step failing shows the save error;
                    // success reloads the whole tab.
                    bool success = result != null;
                    if (success && result?.TriggerObservableID >= 0 && ruleForm.RuleEventAction != null)
                        success = await serverService.SetVCAEventActionSettings(Address, User, Password, Channel, result.TriggerObservableID, ruleForm.RuleEventAction);
                    CloseBusy();
                    if (success)
                        LoadVCASettings();
                    else
                        await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_SAVE_RULE"), null, VigilMessageBox.Icon.Error);
                }
            }
        }

        public async void AddVCARule(string ruleType, bool polygon)
        {
            await CreateVCARule(ruleType, polygon);
        }

        /// <summary>
        /// Loads the rule's zone and up to three observables from vcaCaps, opens the editor, and
        /// saves the changes. A changed source filter is created or deleted first, so the rule is
        /// then modified with the right IDs.
        /// </summary>
        public async void EditSelectedVCARule()
        {
            if (vcaCaps == null || vcaEventCaps == null || selectedVCARuleItem == null)
                return;

            VCAUtil.VsxGetRuleObservableIDs(vcaCaps, selectedVCARuleItem.ZoneID, out long? observableId, out long? observableFilterId, out long? observableSourceFilterId);
            ZentaDex.Settings.Support.VCAZone zone = vcaCaps.zones[selectedVCARuleItem.ZoneID];
            ZentaDex.Settings.Support.VCAObservable? observable = observableId != null ? vcaCaps.observables[(long)observableId] : null;
            ZentaDex.Settings.Support.VCAObservable? observableFilter = observableFilterId != null ? vcaCaps.observables[(long)observableFilterId] : null;
            ZentaDex.Settings.Support.VCAObservable? observableSourceFilter = observableSourceFilterId != null ? vcaCaps.observables[(long)observableSourceFilterId] : null;
            // The event action is read from the most specific observable, or from ID -1 when the
            // rule has none.
            VCARuleEventAction? eventAction = VCAUtil.VsxGetObservableRuleEventAction(observableSourceFilterId ?? observableFilterId ?? observableId ?? -1, vcaEventCaps, vcaCaps);

            var ruleForm = new EditVCARuleWindowViewModel();
            ruleForm.InitVCACameraRule(false, zone, observable, observableFilter, observableSourceFilter, eventAction, vcaCaps, vcaEventCaps);
            ruleForm.SetVideoParameters(cameraNumber, videoMaxFPS, serverService);
            ruleForm.SetCameraEndpoint(Address, User, Password, Channel);
            await ShowDialog(ruleForm);

            if (ruleForm.OK)
            {
                ShowBusy(VigilLocalization.GetString("IDS_SAVING_RULE"));

                // Create and delete new filter observable if there was a change in the ObservableSourceFilter
                bool success = true;
                // Source filter handling runs only when the source differs between the stored
                // filter and the edited one.
                if (observableSourceFilter?.source != ruleForm.ObservableSourceFilter?.source)
                {
                    // A new source filter is created on the camera. Its input becomes the filter,
                    // else the observable, and its ID becomes the first choice for the trigger
                    // lookup at the end.
                    if (observableSourceFilterId == null && ruleForm.ObservableSourceFilter != null)
                    {
                        var res = await serverService.CreateVCAObservable(Address, User, Password, Channel, ruleForm.ObservableSourceFilter);
                        if (res != null)
                        {
                            long triggerId = observableFilterId ?? observableId ?? -1;
                            if (triggerId >= 0)
                            {
                                // The previous trigger's event action is replaced with an empty
                                // one; a failure here marks the save as failed but the rule is
                                // still modified.
                                if (!await serverService.SetVCAEventActionSettings(Address, User, Password, Channel, triggerId, new VCARuleEventAction()))
                                    success = false;
                            }
                            observableSourceFilterId = res.TriggerObservableID;
                            ruleForm.ObservableSourceFilter.input = observableFilterId ?? observableId ?? -1;
                        }
                        else
                            success = false;
                    }
                    else if (observableSourceFilterId != null && ruleForm.ObservableSourceFilter == null)
                    {
                        // A source filter removed in the editor is deleted on the camera, and its
                        // ID is dropped so the modify call omits it.
                        if (await serverService.DeleteVCAObservable(Address, User, Password, Channel, (long)observableSourceFilterId))
                            observableSourceFilterId = null;
                        else
                            success = false;
                    }
                }

                if (success)
                {
                    // IDs below 0 are passed as null. The event action then goes to the source
                    // filter, filter or observable, whichever exists first.
                    success = await serverService.ModifyVCARule(Address, User, Password, Channel, selectedVCARuleItem.ZoneID, ruleForm.Zone, observableId >= 0 ? observableId : null, ruleForm.Observable,
                        observableFilterId >= 0 ? observableFilterId : null, ruleForm.ObservableFilter, observableSourceFilterId >= 0 ? observableSourceFilterId : null, ruleForm.ObservableSourceFilter);
                    long cam = observableSourceFilterId ?? observableFilterId ?? observableId ?? -1;
                    if (success && cam >= 0 && ruleForm.RuleEventAction != null)
                        success = await serverService.SetVCAEventActionSettings(Address, User, Password, Channel, cam, ruleForm.RuleEventAction);
                }
                CloseBusy();
                if (success)
                    LoadVCASettings();
                else
                    await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_SAVE_RULE"), null, VigilMessageBox.Icon.Error);
            }
        }

        public async void DeleteSelectedVCARule()
        {
            // After confirmation, the rule's filter is detached from every counter that uses it,
            // then the rule is deleted. Nothing happens when the rule's observable IDs are not
            // found.
            if (vcaCaps == null || selectedVCARuleItem == null)
                return;
            if (await Prompt(VigilLocalization.GetString("IDS_DELETE_SELECTED_RULE_PROMPT"), null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.OkCancel) != VigilMessageBox.Result.Ok)
                return;

            bool success = true;
            if (VCAUtil.VsxGetRuleObservableIDs(vcaCaps, selectedVCARuleItem.ZoneID, out long? observableId, out long? observableFilterId, out long? observableSourceFilterId))
            {
                ShowBusy(VigilLocalization.GetString("IDS_DELETING_RULE"));

                // Look for any counters that reference the rule's filter observable, then remove the input from the counter.
                if (observableFilterId != null)
                {
                    foreach (long counterId in vcaCaps.observables.Keys)
                    {
                        var counter = vcaCaps.observables[counterId];
                        // The non-short-circuit | runs all three Remove calls, so the ID leaves
                        // the increment, decrement and occupancy inputs alike. The counter is
                        // saved only if one of the lists changed.
                        if (counter.typename == "vca.observable.Counter" &&
                            (counter.increment_inputs.Remove((long)observableFilterId) | counter.decrement_inputs.Remove((long)observableFilterId) | counter.occupancy_inputs.Remove((long)observableFilterId)))
                        {
                            // With &, every affected counter is still attempted after a failure,
                            // and success remembers any failure.
                            success = success & await serverService.ModifyVCAObservable(Address, User, Password, Channel, counterId, counter);
                        }
                    }
                }

                success = success & await serverService.DeleteVCARule(Address, User, Password, Channel, selectedVCARuleItem.ZoneID, observableId, observableFilterId, observableSourceFilterId);

                CloseBusy();

                if (success)
                    LoadVCASettings();
                else
                    await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_DELETE_RULE"), null, VigilMessageBox.Icon.Error);
            }
        }

        private async void CreateVCACounter()
        {
            // Creates a counter named Counter, Counter1, Counter2 and so on with the same loop as
            // rules, opens the counter editor, and creates the observable on OK.
            if (vcaCaps == null || vcaEventCaps == null)
                return;

            string baseCounterName = "Counter";
            string counterName = baseCounterName;
            for (int i = 1; vcaCaps.zones.Values.Any(z => z.name == counterName); counterName = baseCounterName + i++) ;

            var newCounter = new ZentaDex.Settings.Support.VCAObservable
            {
                typename = "vca.observable.Counter",
                name = counterName,
                channel = 0
            };

            var ruleForm = new EditVCARuleWindowViewModel();
            ruleForm.InitVCACameraCounter(true, newCounter, new ZentaDex.Settings.Support.VCARuleEventAction(), vcaCaps, vcaEventCaps);
            ruleForm.SetVideoParameters(cameraNumber, videoMaxFPS, serverService);
            await ShowDialog(ruleForm);

            if (ruleForm.OK && ruleForm.Observable != null)
            {
                ShowBusy(VigilLocalization.GetString("IDS_SAVING_COUNTER"));
                var result = await serverService.CreateVCAObservable(Address, User, Password, Channel, ruleForm.Observable);
                bool success = result != null;
                // The event action is set on the returned trigger ID when that ID is 0 or more.
                if (success && result?.TriggerObservableID >= 0 && ruleForm.RuleEventAction != null)
                    success = await serverService.SetVCAEventActionSettings(Address, User, Password, Channel, (long)result.TriggerObservableID, ruleForm.RuleEventAction);
                CloseBusy();
                if (success)
                    LoadVCASettings();
                else
                    await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_SAVE_COUNTER"), null, VigilMessageBox.Icon.Error);
            }
        }

        public async void EditSelectedVCACounter()
        {
            // Edits a counter looked up by ID in vcaCaps. A row whose ID is no longer present
            // returns silently.
            if (selectedVCACounterItem == null || vcaCaps == null || vcaEventCaps == null)
                return;

            vcaCaps.observables.TryGetValue(selectedVCACounterItem.ObservableID, out ZentaDex.Settings.Support.VCAObservable? counter);
            if (counter == null)
                return;

            VCARuleEventAction? eventAction = VCAUtil.VsxGetObservableRuleEventAction(selectedVCACounterItem.ObservableID, vcaEventCaps, vcaCaps);
            var ruleForm = new EditVCARuleWindowViewModel();
            ruleForm.InitVCACameraCounter(false, counter, eventAction, vcaCaps, vcaEventCaps);
            ruleForm.SetVideoParameters(cameraNumber, videoMaxFPS, serverService);
            await ShowDialog(ruleForm);

            if (ruleForm.OK && ruleForm.Observable != null)
            {
                ShowBusy(VigilLocalization.GetString("IDS_SAVING_COUNTER"));
                // The observable is saved first; the event action is sent only if that save
                // succeeded.
                bool success = await serverService.ModifyVCAObservable(Address, User, Password, Channel, selectedVCACounterItem.ObservableID, ruleForm.Observable);
                if (success && ruleForm.RuleEventAction != null)
                    success = await serverService.SetVCAEventActionSettings(Address, User, Password, Channel, selectedVCACounterItem.ObservableID, ruleForm.RuleEventAction);
                CloseBusy();
                if (success)
                    LoadVCASettings();
                else
                    await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_SAVE_COUNTER"), null, VigilMessageBox.Icon.Error);
            }
        }

        public async void DeleteSelectedVCACounter()
        {
            // After confirmation, the counter observable is deleted and the tab reloads.
            if (selectedVCACounterItem == null)
                return;
            if (await Prompt(VigilLocalization.GetString("IDS_DELETE_SELECTED_COUNTER_PROMPT"), null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.OkCancel) != VigilMessageBox.Result.Ok)
                return;

            ShowBusy(VigilLocalization.GetString("IDS_DELETING_COUNTER"));
            bool success = await serverService.DeleteVCAObservable(Address, User, Password, Channel, selectedVCACounterItem.ObservableID);
            CloseBusy();

            if (success)
                LoadVCASettings();
            else
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_DELETE_COUNTER"), null, VigilMessageBox.Icon.Error);
        }

        private void CounterItem_Reset(object? sender, EventArgs e)
        {
            // The sender identifies the counter whose row raised Reset.
            if (sender is VCACounterItem item)
                ResetVCACounter(item.ObservableID);
        }

        private async void ResetVCACounter(long observableId)
        {
            // After confirmation, the counter's value is set to 0 on the camera and the tab
            // reloads to show it.
            if (await Prompt(VigilLocalization.GetString("IDS_RESET_COUNTER_PROMPT"), null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.OkCancel) != VigilMessageBox.Result.Ok)
                return;

            ShowBusy(VigilLocalization.GetString("IDS_RESETTING_COUNTER"));
            bool success = await serverService.SetVCACounterValue(Address, User, Password, Channel, observableId, 0);
            CloseBusy();

            if (success)
                LoadVCASettings();
            else
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_RESET_COUNTER"), null, VigilMessageBox.Icon.Error);
        }

        private async void EditBurntInAnnotation()
        {
            // Loads the burnt-in annotation settings, edits them in a dialog and saves the
            // dialog's settings. No reload follows.
            ShowBusy(VigilLocalization.GetString("IDS_LOADING_CAPTION"));
            var settings = await serverService.GetVCABIASettings(Address, User, Password, Channel);
            CloseBusy();

            if (settings == null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_LOAD_SETTINGS"), null, VigilMessageBox.Icon.Error);
                return;
            }

            var context = new VCABIASettingsWindowViewModel(settings);
            await ShowDialog(context);

            if (context.OK)
            {
                ShowBusy(VigilLocalization.GetString("IDS_SAVING"));
                bool success = await serverService.SetVCABIASettings(Address, User, Password, Channel, context.Settings);
                CloseBusy();
                if (!success)
                    await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_SAVE_SETTINGS"), null, VigilMessageBox.Icon.Error);
            }
        }

        private async void EditVCASchedules()
        {
            // Opens the schedule editor when capabilities are loaded, and reloads the tab on OK.
            if (vcaCaps != null)
            {
                var context = new VCASchedulesWindowViewModel(Address, User, Password, Channel, vcaCaps, serverService);
                await ShowDialog(context);
                if (context.OK)
                    LoadVCASettings();
            }
        }

        private async void EditVCASound()
        {
            // Opens the sound editor and reloads the tab on OK.
            var context = new VCASoundWindowViewModel(Address, User, Password, Channel, serverService);
            await ShowDialog(context);
            if (context.OK)
                LoadVCASettings();
        }

        private async void ChangeTrackerEngine()
        {
            // Offers the tracker engine choice, with face detection support passed in. The camera
            // is updated only when something actually changed.
            if (vcaCaps?.engineConfig != null)
            {
                var context = new VCATrackerEngineWindowViewModel(vcaCaps.engineConfig, VCAUtil.FaceDetectionSupported(vcaCaps));
                await ShowDialog(context);
                if (context.OK)
                {
                    // The change test covers three cases: the engine itself changed, the object
                    // tracker's mode changed while that engine stays, or the people tracker's
                    // need_head changed while that engine stays.
                    if (vcaCaps.engineConfig.tracking_engine != context.TrackingEngine ||
                        (vcaCaps.engineConfig.tracking_engine == "dl_object_tracker" && vcaCaps.engineConfig.engine_mode.dl_object_tracker != context.EngineMode) ||
                        (vcaCaps.engineConfig.tracking_engine == "dl_people_tracker" && vcaCaps.engineConfig.advanced.dl_people_tracker.need_head != context.NeedHead))
                    {
                        ShowBusy(VigilLocalization.GetString("IDS_UPDATING_TRACKER_ENGINE"));
                        bool success = await serverService.SetVCAEngineConfig(Address, User, Password, Channel, context.TrackingEngine, context.EngineMode, context.NeedHead);
                        CloseBusy();

                        if (success)
                            LoadVCASettings();
                        else
                            await Prompt(VigilLocalization.GetString("IDS_FAIL_UPDATE_TRACKER_ENGINE"), null, VigilMessageBox.Icon.Error);
                    }
                }
            }
        }

        private async void ShowVCALicenses()
        {
            // Reloads only when the licenses dialog reports a change.
            if (vcaCaps == null)
                return;

            var context = new VCALicensesWindowViewModel(Address, User, Password, Channel, vcaCaps, serverService);
            await ShowDialog(context);
            if (context.LicensesChanged)
                LoadVCASettings();
        }

        private async void UpdateVCAPlugin()
        {
            // Uploads a chosen enc plugin file, then polls the install status once a second,
            // naming the phase in the busy dialog.
            var res = await PromptFiles(VigilLocalization.GetString("IDS_SELECT_PLUGIN_FILE"), false, "enc", "ENC File");
            if (res.Length == 0)
                return;

            string busyMessage;
            using var cts = new System.Threading.CancellationTokenSource();
            ShowBusy(VigilLocalization.GetString("IDS_PREPARING_PLUGIN"), new Task(() => { cts.Cancel(); }));
            bool success = await serverService.UploadCameraPlugin(Address, User, Password, res[0], FirmwareProgressCallback, cts.Token);
            CloseBusy();

            if (!success)
            {
                // A cancelled upload returns without an error prompt.
                if (!cts.IsCancellationRequested)
                    await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_UPLOAD_PLUGIN"), null, VigilMessageBox.Icon.Error);
                return;
            }

            ShowBusy(VigilLocalization.GetString("IDS_STARTING_UPDATE"));

            ZentaDex.Settings.Support.VCAPluginUpdateStatus? status;
            // Becomes true on either completion status and stays true for the rest of the poll.
            bool completed = false;
            busyMessage = VigilLocalization.GetString("IDS_PLEASE_WAIT");
            // The loop ends when the status call returns null or reports none. An unrecognised
            // status keeps the previous message.
            do
            {
                await Task.Delay(1000);
                status = await serverService.GetPluginUpdateStatus(Address, User, Password);
                switch (status?.status)
                {
                    case "decode":
                        busyMessage = VigilLocalization.GetString("IDS_DECODING_PLUGIN");
                        break;

                    case "extract":
                        busyMessage = VigilLocalization.GetString("IDS_EXTRACTING_PLUGIN");
                        break;

                    case "install":
                        busyMessage = VigilLocalization.GetString("IDS_INSTALLING_PLUGIN");
                        break;

                    case "complete-install":
                    case "complete-start":
                        busyMessage = VigilLocalization.GetString("IDS_FINISHING_INSTALLATION");
                        completed = true;
                        break;
                }
                // The percent is shown on a 0 to 100 scale, so 40 shows the bar at 40 of 100. A
                // null status shows 0.
                UpdateBusy(busyMessage, "", !completed, 0, 100, status?.percent ?? 0);
            } while (status != null && status.status != "none");

            if (completed)
            {
                UpdateBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
                // After completion there is a fixed wait of 10000 ms before success is reported.
                await Task.Delay(10000);
            }
            CloseBusy();

            if (completed)
                await Prompt(VigilLocalization.GetString("IDS_THE_PLUGIN_WAS_UPDATED_SUCCESSFULLY"));
            else
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_UPDATE_PLUGIN"), null, VigilMessageBox.Icon.Error);

            // Reloads whether or not the update completed.
            LoadVCASettings();
        }

        /// <summary>
        /// These command handlers forward to the private async void methods, so each returns before
        /// its dialog or request finishes.
        /// </summary>
        public void OnEditVCARule()
        {
            EditSelectedVCARule();
        }
        public void OnDeleteVCARule()
        {
            DeleteSelectedVCARule();
        }
        public void OnAddVCACounter()
        {
            CreateVCACounter();
        }
        public void OnEditVCACounter()
        {
            EditSelectedVCACounter();
        }
        public void OnDeleteVCACounter()
        {
            DeleteSelectedVCACounter();
        }
        public void OnBurntInAnnotation()
        {
            EditBurntInAnnotation();
        }
        public void OnVCASchedules()
        {
            EditVCASchedules();
        }
        public void OnVCASound()
        {
            EditVCASound();
        }
        public void OnTrackerEngine()
        {
            ChangeTrackerEngine();
        }
        /// <summary>
        /// Applies the pending enable change and reloads the tab.
        /// </summary>
        public async void OnApplyVCAEnabled()
        {
            await ApplyVCAEnabled(true);
        }
        public void OnVCALicenses()
        {
            ShowVCALicenses();
        }
        public void OnUpdateVCAPlugin()
        {
            UpdateVCAPlugin();
        }

        /// <summary>
        /// Sends the enabled state only when it differs from the state read at load. On failure it
        /// prompts and skips the reload. OnOK passes false because the dialog closes right after.
        /// </summary>
        private async Task ApplyVCAEnabled(bool reloadSettings)
        {
            if (vcaEnabled != vcaWasEnabled)
            {
                ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
                bool success = await serverService.SetVCAEnabled(Address, User, Password, vcaEnabled);
                CloseBusy();

                if (!success)
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAIL_UPDATE_VCA_ENABLED_STATE"), null, VigilMessageBox.Icon.Error);
                    return;
                }
                if (reloadSettings)
                    LoadVCASettings();
            }
        }
        /* ^^^^^ VCA Analytics ^^^^^ */


        /* vvvvv VCA Server analytics vvvvv */

        private async void LoadVCAServerSettings()
        {
            // VCA server tab load. It finds the server and channel for this camera, reads the
            // server's capabilities, and lists the zones and non-tamper observables on that VCA
            // channel.
            vcaServerZoneItems.Clear();
            vcaServerRuleItems.Clear();

            // The out parameter fills vcaServer. The tab stays empty when either the channel or
            // the server is missing.
            vcaServerChannel = VCAUtil.CoreGetVCAServerChannel(cameraNumber, serverSettings, out vcaServer);
            if (vcaServerChannel == null || vcaServer == null)
                return;

            ShowBusy(VigilLocalization.GetString("IDS_LOADING_VCA_SETTINGS"));
            var caps = await serverService.GetVCAServerCaps(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password);
            CloseBusy();

            if (caps == null)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAIL_LOAD_VCA_SERVER_INFO"), null, VigilMessageBox.Icon.Error);
                return;
            }

            // The JSON round trip yields objects separate from the returned caps, and these
            // separate objects are what the rows and editors below use.
            vcaServerCaps = JsonSerializer.Deserialize<VCACapabilties>(JsonSerializer.Serialize(caps, (JsonSerializerOptions?)null));	// Make a copy
            if (vcaServerCaps == null)
                return;

            foreach (long key in vcaServerCaps.zones.Keys)
            {
                // Zone keys are cast to uint, the ID type the server zone calls take.
                uint id = (uint)key;
                VCAZone zone = vcaServerCaps.zones[id];
                if (zone.channel == vcaServerChannel.VCAChannel)
                {
                    VCAServerZoneItem item = new VCAServerZoneItem { Zone = zone, ID = id };
                    vcaServerZoneItems.Add(item);
                }
            }

            foreach (long key in vcaServerCaps.observables.Keys)
            {
                int id = (int)key;
                VCAObservable obs = vcaServerCaps.observables[id];
                // Tamper observables are left out of the rule list.
                if (obs.channel == vcaServerChannel.VCAChannel && obs.typename != "vca.observable.Tamper")
                {
                    VCAServerRuleItem item = new VCAServerRuleItem { Observable = obs, ID = id };
                    vcaServerRuleItems.Add(item);
                }
            }
        }


        /// <summary>
        /// VCA plugin state from the last LoadVCASettings: capabilities, event actions, the enabled
        /// flag as edited and as read, the row selections, and the refresh guard.
        /// </summary>
        private VCACapabilties? vcaCaps;
        private VCAEventActionCaps? vcaEventCaps;
        private bool vcaEnabled, vcaWasEnabled;
        private VCARuleItem? selectedVCARuleItem;
        private VCACounterItem? selectedVCACounterItem;
        private bool refreshingVCAUI;

        /// <summary>
        /// VCA server state set by LoadVCAServerSettings, plus the selected zone and rule rows.
        /// </summary>
        private VigilVCAServerChannel? vcaServerChannel;
        private VigilVCAServer? vcaServer;
        private VCACapabilties? vcaServerCaps;
        private VCAServerZoneItem? selectedVCAServerZoneItem;
        private VCAServerRuleItem? selectedVCAServerRuleItem;

        /// <summary>
        /// Zone row. Name, Type and Color read through to the wrapped zone.
        /// </summary>
        public class VCAServerZoneItem
        {
            public uint ID { get; set; }
            public string Name => Zone.name;
            public string Type => VCAUtil.CoreGetZoneTypeName(Zone);
            public VCAColourRGB Color => Zone.colour;
            public VCAZone Zone { get; set; } = new VCAZone();
        }

        /// <summary>
        /// Rule row. Name and Type read through to the wrapped observable.
        /// </summary>
        public class VCAServerRuleItem
        {
            public int ID { get; set; }
            public string Name => Observable.name;
            public string Type => VCAUtil.CoreGetRuleTypeFriendlyName(Observable.typename);
            public VCAObservable Observable { get; set; } = new VCAObservable();
            public string Action { get; set; } = "";
        }

        public ObservableCollection<VCAServerZoneItem> VCAServerZoneItems => vcaServerZoneItems;

        /// <summary>
        /// Selecting a zone re-raises CanEditVCAServerZone.
        /// </summary>
        public VCAServerZoneItem? SelectedVCAServerZoneItem
        {
            get => selectedVCAServerZoneItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedVCAServerZoneItem, value);
                RefreshUI("CanEditVCAServerZone");
            }
        }

        public bool CanEditVCAServerZone => selectedVCAServerZoneItem != null;

        public ObservableCollection<VCAServerRuleItem> VCAServerRuleItems => vcaServerRuleItems;

        /// <summary>
        /// Selecting a rule re-raises CanEditVCAServerRule.
        /// </summary>
        public VCAServerRuleItem? SelectedVCAServerRuleItem
        {
            get => selectedVCAServerRuleItem;
            set
            {
                this.RaiseAndSetIfChanged(ref selectedVCAServerRuleItem, value);
                RefreshUI("CanEditVCAServerRule");
            }
        }

        public bool CanEditVCAServerRule => selectedVCAServerRuleItem != null;

        public void OnVCAServerTrackerEngine()
        {
            EditVCATrackerEngine();
        }

        public void OnAddVCAServerZone()
        {
            // Passing null makes EditVCAServerZone create a new zone.
            EditVCAServerZone(null);
        }

        public void OnEditVCAServerZone()
        {
            EditSelectedVCAServerZone();
        }

        public void OnDeleteVCAServerZone()
        {
            DeleteSelectedVCAServerZone();
        }

        public static void OnAddVCAServerRule()
        {
        }

        public void OnEditVCAServerRule()
        {
            EditSelectedVCAServerRule();
        }

        public void OnDeleteVCAServerRule()
        {
            DeleteSelectedVCAServerRule();
        }

        public void EditSelectedVCAServerZone()
        {
            // Editing passes the zone and its ID; adding passes null and leaves the ID at
            // uint.MaxValue.
            if (selectedVCAServerZoneItem != null)
                EditVCAServerZone(selectedVCAServerZoneItem.Zone, selectedVCAServerZoneItem.ID);
        }

        public async void DeleteSelectedVCAServerZone()
        {
            if (selectedVCAServerZoneItem != null)
            {
                // After confirmation, the zone is deleted on the VCA server and the tab reloads.
                string msg = VigilLocalization.GetString("IDS_PROMPT_DELETE_SELECTED_ZONE");
                if (await Prompt(msg, null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.OkCancel) != VigilMessageBox.Result.Ok)
                    return;

                ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
                bool success = await serverService.DeleteVCAServerZone(vcaServer!.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password, selectedVCAServerZoneItem.ID);
                CloseBusy();
                if (!success)
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAIL_DELETE_ZONE"), null, VigilMessageBox.Icon.Error);
                    return;
                }

                LoadVCAServerSettings();
            }
        }

        public bool CanAddVCAServerRule(string ruleType)
        {
            // Rule types depend on the channel's first license and its tracking engine. The result
            // is false before caps load or when the channel has no licenses.
            if (vcaServerCaps == null || vcaServerChannel == null || vcaServerCaps.channels[vcaServerChannel.VCAChannel].licenses.Length == 0)
                return false;

            int license = vcaServerCaps.channels[vcaServerChannel.VCAChannel].licenses[0];
            string tracker = vcaServerCaps.channels[vcaServerChannel.VCAChannel].tracking_engine;
            return VCAUtil.CoreRuleAvailable(ruleType, license, tracker);
        }

        public async void AddVCAServerRule(string ruleType)
        {
            // Opens the new-rule editor for the given type.
            await CreateVCAServerRule(ruleType);
        }

        public void EditSelectedVCAServerRule()
        {
            // Edits the selected rule, passing its ID and observable.
            if (selectedVCAServerRuleItem != null)
                EditVCAServerRule(selectedVCAServerRuleItem.ID, selectedVCAServerRuleItem.Observable);
        }

        public async void DeleteSelectedVCAServerRule()
        {
            if (selectedVCAServerRuleItem == null || vcaServer == null)
                return;
            // After confirmation, the rule is deleted on the VCA server and the tab reloads on
            // success.
            if (await Prompt(VigilLocalization.GetString("IDS_DELETE_SELECTED_RULE_PROMPT"), null, VigilMessageBox.Icon.Question, VigilMessageBox.Buttons.OkCancel) != VigilMessageBox.Result.Ok)
                return;

            ShowBusy(VigilLocalization.GetString("IDS_DELETING_RULE"));
            bool success = await serverService.DeleteVCAServerRule(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password, selectedVCAServerRuleItem.ID);
            CloseBusy();

            if (!success)
            {
                await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_DELETE_RULE"), null, VigilMessageBox.Icon.Error);
                return;
            }

            LoadVCAServerSettings();
        }

        private async void EditVCAServerZone(VCAZone? zone, uint zoneId = uint.MaxValue)
        {
            // A null zone creates a new detection zone on this VCA channel. On OK the zone is
            // added, or modified by ID, and the tab reloads.
            if (vcaServerChannel == null || vcaServer == null || vcaServerCaps == null)
                return;

            bool newZone = false;
            if (zone == null)
            {
                newZone = true;
                zone = new VCAZone(true)
                {
                    channel = vcaServerChannel.VCAChannel,
                    detection = true
                };
            }

            var ruleForm = new EditVCARuleWindowViewModel();
            ruleForm.InitVCAServerZone(newZone, zone, vcaServerCaps);
            ruleForm.SetVideoParameters(cameraNumber, videoMaxFPS, serverService);
            await ShowDialog(ruleForm);

            if (ruleForm.OK && ruleForm.Zone != null)
            {
                ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
                bool success;
                if (newZone)
                    success = await serverService.AddVCAServerZone(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password, ruleForm.Zone);
                else
                    success = await serverService.ModifyVCAServerZone(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password, zoneId, ruleForm.Zone);
                CloseBusy();

                if (!success)
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAIL_UPDATE_ZONE"), null, VigilMessageBox.Icon.Error);
                    return;
                }

                LoadVCAServerSettings();
            }
        }

        public async System.Threading.Tasks.Task CreateVCAServerRule(string ruleType)
        {
            // Drafts an observable on this channel with triggers_action set and a confidence
            // threshold of 0.7, opens the editor with ID -1, and adds the rule on OK.
            if (vcaServer == null || vcaServerChannel == null || vcaServerCaps == null)
                return;

            VCAObservable newObservable = new()
            {
                typename = ruleType,
                channel = vcaServerChannel.VCAChannel,
                triggers_action = true,
                confidence_threshold = 0.7,
            };

            var ruleForm = new EditVCARuleWindowViewModel();
            ruleForm.InitVCAServerRule(true, newObservable, -1, vcaServerCaps);
            ruleForm.SetVideoParameters(cameraNumber, videoMaxFPS, serverService);
            await ShowDialog(ruleForm);

            if (ruleForm.OK && ruleForm.Observable != null)
            {
                ShowBusy(VigilLocalization.GetString("IDS_SAVING_RULE"));
                bool success = await serverService.AddVCAServerRule(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password, ruleForm.Observable);
                CloseBusy();
                if (!success)
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_SAVE_RULE"), null, VigilMessageBox.Icon.Error);
                    return;
                }

                LoadVCAServerSettings();
            }
        }

        private async void EditVCAServerRule(int id, VCAObservable obs)
        {
            // Opens the editor with the rule's ID and sends the edited observable under that ID on
            // OK.
            if (vcaServer == null || vcaServerCaps == null)
                return;

            var ruleForm = new EditVCARuleWindowViewModel();
            ruleForm.InitVCAServerRule(false, obs, id, vcaServerCaps);
            ruleForm.SetVideoParameters(cameraNumber, videoMaxFPS, serverService);
            await ShowDialog(ruleForm);

            if (ruleForm.OK && ruleForm.Observable != null)
            {
                ShowBusy(VigilLocalization.GetString("IDS_SAVING_RULE"));
                bool success = await serverService.ModifyVCAServerRule(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password, id, ruleForm.Observable);
                CloseBusy();
                if (!success)
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAILED_TO_SAVE_RULE"), null, VigilMessageBox.Icon.Error);
                    return;
                }

                LoadVCAServerSettings();
            }
        }

        private async void EditVCATrackerEngine()
        {
            // Edits this channel's entry from the server caps and sends the dialog's channel
            // object back, reloading the tab on success.
            if (vcaServerCaps == null || vcaServerChannel == null || vcaServer == null)
                return;

            var ruleForm = new VCAServerTrackerEngineWindowViewModel(vcaServerCaps.channels[vcaServerChannel.VCAChannel]);
            await ShowDialog(ruleForm);

            if (ruleForm.OK)
            {
                ShowBusy(VigilLocalization.GetString("IDS_PLEASE_WAIT"));
                bool success = await serverService.UpdateVCAServerTrackerEngine(vcaServer.IPAddress, vcaServer.HTTPPort, vcaServer.Username, vcaServer.Password, vcaServerChannel.VCAChannel, ruleForm.VCAChannel);
                CloseBusy();
                if (!success)
                {
                    await Prompt(VigilLocalization.GetString("IDS_FAIL_UPDATE_TRACKER_ENGINE_SETTINGS"), null, VigilMessageBox.Icon.Error);
                    return;
                }

                LoadVCAServerSettings();
            }
        }
    }
}
