/*
 * Edits one audio recording device in a dialog, binding each property straight to fields of
 * Device: the Clone result of the given device, or a new IP-source device when none is given. The
 * constructor records all other configured devices, then Initialize fills the pick lists and
 * preselects the items matching Device. Selection setters copy the chosen item's values into
 * Device and cascade. Picking a camera picks its audio type and copies its address, port,
 * credentials and timeout, and changing the address or audio type rewrites the URL. OnOK runs
 * Validate and sets OK only when every check passes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ReactiveUI;
using Vigil.Avalonia.ViewModels;
using static Vigil.Avalonia.VigilMessageBox;
using Vigil.Localization;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Configuration.CameraSetup;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.ViewModels;

public class AudioChannelWindowViewModel : ViewModelBase
{
    public VigilAudioRecordingDevice Device { get; private set; }
    /// <summary>
    /// Set from the schedule dialog's ApplyAll when that dialog is confirmed; it stays false
    /// otherwise, for the caller to read.
    /// </summary>
    public bool ApplyScheduleToAll { get; private set; } = false;

    readonly VigilConfigurationRoot serverSettings;
    readonly ZentaDexCaps serverCaps;

    readonly List<DeviceItem> deviceItems = [];
    readonly List<VigilCameraSettings> cameraItems = [];
    readonly List<CompressionTypeItem> compressionItems = [];
    readonly List<VigilIPAudioCaps> ipAudioTypeItems = [];

    /// <summary>
    /// Every configured device except the one being edited; used to hide channels already taken and
    /// to reject duplicate names.
    /// </summary>
    readonly List<VigilAudioRecordingDevice> otherDevices = [];

    DeviceItem? selectedDeviceItem;
    VigilCameraSettings? selectedCameraItem;
    CompressionTypeItem? selectedCompressionItem;
    VigilIPAudioCaps? selectedIPAudioTypeItem;

    public AudioChannelWindowViewModel(VigilAudioRecordingDevice? device, VigilConfigurationRoot serverSettings, ZentaDexCaps serverCaps)
    {
        Device = device?.Clone() ?? new VigilAudioRecordingDevice() { Source = serverCaps.AudioSourceIP };

        this.serverSettings = serverSettings;
        this.serverCaps = serverCaps;

        // Devices are kept by inequality against the passed device, so for a new device (null)
        // every configured device is kept.
        otherDevices.AddRange(serverSettings.Audio.RecordingDevices.Where(d => d != device));

        Initialize(serverCaps);
    }

    void Initialize(ZentaDexCaps caps)
    {
        foreach (var dev in caps.AllAudioChannels)
        {
            // IP-source channels stay listed even when already used, so several devices can share
            // the IP source; any other channel is hidden once another device uses the same
            // description, source and sub-channel.
            if (dev.Source == caps.AudioSourceIP ||
                !otherDevices.Any(d => d.DeviceDesc == dev.DeviceDesc && d.Source == dev.Source && d.SubChannel == dev.SubChannel))
            {
                // The channel configured as chat audio is never offered.
                if (dev.DeviceDesc != serverSettings.Audio.ChatAudioDevice)
                {
                    deviceItems.Add(new DeviceItem() { Name = Global.GetAudioChannelName(dev, caps), Device = dev });
                }
            }
        }

        if (deviceItems.Count > 0)
        {
            // Falls back to the first item when Device matches none, as for a new device.
            // Assigning the field skips the property setter, so Device itself is not changed here.
            selectedDeviceItem = deviceItems.SingleOrDefault(d => d.Device.DeviceDesc == Device.DeviceDesc &&
                                                                  d.Device.Source == Device.Source && d.Device.SubChannel == Device.SubChannel) ??
                                 deviceItems[0];
        }

        // Only cameras that are network-enabled and whose type's caps report audio are offered.
        cameraItems.AddRange(serverSettings.CameraSetup.CameraSettings.Where(c =>
            c.NetworkCameraSettings.Enable && caps.IPCameraCaps.TryGetValue(c.NetworkCameraSettings.Type, out var camcaps) &&
            camcaps.AudioEnabled));

        if (cameraItems.Count > 0)
        {
            selectedCameraItem = cameraItems.SingleOrDefault(c => c.Channel == Device.RelatedCamera) ?? cameraItems[0];
        }

        // Only two compression choices exist; if Device.Compression is neither, the selection
        // stays null.
        compressionItems.Add(new CompressionTypeItem()
        {
            Name = VigilLocalization.GetString("IDS_PCM_NO_COMPRESSION", "PCM (No Compression)"),
            ID = EnumAudioCompression.PCM
        });
        compressionItems.Add(new CompressionTypeItem()
        {
            Name = VigilLocalization.GetString("IDS_HIGH", "High"),
            ID = EnumAudioCompression.G711uLaw
        });

        selectedCompressionItem = compressionItems.SingleOrDefault(c => c.ID == Device.Compression);

        ipAudioTypeItems.AddRange(caps.IPAudioCaps.Values);
        // Sorted by name for display, so the fallback selection below is the alphabetically first
        // type.
        ipAudioTypeItems.Sort((a, b) => a.Name.CompareTo(b.Name));

        if (ipAudioTypeItems.Count > 0)
        {
            selectedIPAudioTypeItem = ipAudioTypeItems.SingleOrDefault(c => c.TypeID == Device.IPAudioType) ?? ipAudioTypeItems[0];
        }
    }

    /// <summary>
    /// Checks run in this order and stop at the first failure with a prompt: trimming, empty name,
    /// duplicate name ignoring case, forbidden characters, the IP-only checks, then storage days.
    /// </summary>
    private async Task<bool> Validate()
    {
        ChannelName = ChannelName.Trim();
        // Trimming the address writes back through its setter, which also rewrites the URL host.
        Address = Address.Trim();

        if (string.IsNullOrEmpty(ChannelName))
        {
            await Prompt(VigilLocalization.GetString("IDS_ERRNONAME", "Please enter a name."));
            return false;
        }

        // Device.ChannelName is the value behind ChannelName, so this compares the trimmed name.
        if (otherDevices.Any(d => d.ChannelName.ToLower() == Device.ChannelName.ToLower()))
        {
            string message =
                $"{VigilLocalization.GetString("IDS_CHANNELNAMEINVALID", "You have specified a duplicate channel name:")} " +
                $"[{ChannelName}]. " +
                $"{VigilLocalization.GetString("IDS_REEDITCHANNELNAME", "Please edit the channel name and ensure it is unique.")}";

            await Prompt(message);
            return false;
        }

        char[] invalidChars = ['?', '*', '|', ':', '"', '<', '>', '/', '\\'];
        foreach (char c in invalidChars)
        {
            if (ChannelName.Contains(c))
            {
                await Prompt(VigilLocalization.GetString("IDS_CHANNEL_NAME_NOT_CONTAIN_X", "Channel Name may not contain the character '[XXX]'.")
                    .Replace("[XXX]", c.ToString()));
                return false;
            }
        }

        // These checks apply only when the selected channel is the IP source.
        if (Device.Source == serverCaps.AudioSourceIP)
        {
            if (string.IsNullOrEmpty(Address))
            {
                await Prompt(VigilLocalization.GetString("IDS_ENTER_VALID_IP_ADDRESS", "Please enter a valid IP address."));
                return false;
            }

            if (!UseCameraSettings)
            {
                // A type whose name ends with the vendor string checked here can record only
                // through the camera's own stream. It is refused unless camera settings are used.
                if (serverCaps.IPAudioCaps.TryGetValue(Device.IPAudioType, out VigilIPAudioCaps? c) && c.Name.ToLower().EndsWith("hikvision"))
                {
                    var message = VigilLocalization.GetString("IDS_AUDIO_MUST_RECORD_WITH_VIDEO", "This camera type uses a video-embedded audio stream. Please enable 'Use settings from camera' to record audio from this camera type.");
                    await Prompt(message);
                    return false;
                }
            }
        }

        // Compared only when both limits are enabled. A minimum of 30 days with a maximum of 10 is
        // rejected, while a minimum of 30 with the maximum limit off passes.
        if (LimitMaxStorage && MinStorageEnabled && MinStorageDays > MaxStorageDays)
        {
            await Prompt(VigilLocalization.GetString("IDS_CHANNEL_MIN_DAYS_MORE_THAN_MAX", "A channel's minimum storage days cannot be greater than its maximum storage days."));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Runs without being awaited from both ScheduleEnabled and OnEditSchedule; the schedule and
    /// the apply-to-all flag change only when the nested dialog returns OK.
    /// </summary>
    private async void EditSchedule()
    {
        var context = new ScheduleWindowViewModel(EnumScheduleType.Audio, Device.RecordingSchedule, serverSettings);
        context.Title = VigilLocalization.GetString("IDS_SCHEDULE", "Schedule") + " - " + Device.ChannelName;

        await ShowDialog(context);

        if (context.OK)
        {
            Device.RecordingSchedule = context.Schedule;
            ApplyScheduleToAll = context.ApplyAll;
        }
    }

    /// <summary>
    /// An empty name gives the base text followed by "- New"; otherwise the name is shown in
    /// brackets.
    /// </summary>
    public string Title => VigilLocalization.GetString("IDS_AUDIO_RECORDING_DEV_SETTINGS", "Audio Recording Device Settings") + " " +
                           (string.IsNullOrEmpty(ChannelName) ? "- " + VigilLocalization.GetString("IDS_NEW", "New") : "[" + ChannelName + "]");

    public string ChannelName
    {
        get => Device.ChannelName;
        set
        {
            Device.ChannelName = value;

            RefreshUI(nameof(ChannelName));
        }
    }

    public List<DeviceItem> DeviceItems { get => deviceItems; }
    public DeviceItem? SelectedDeviceItem
    {
        get => selectedDeviceItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedDeviceItem, value);

            // Copying source, sub-channel and description identifies the physical channel for
            // Device; IsIPDevice is refreshed because the IP fields depend on it.
            if (value != null)
            {
                Device.Source = value.Device.Source;
                Device.SubChannel = value.Device.SubChannel;
                Device.DeviceDesc = value.Device.DeviceDesc;

                RefreshUI(nameof(IsIPDevice));
            }
        }
    }

    public List<CompressionTypeItem> CompressionItems { get => compressionItems; }
    public CompressionTypeItem? SelectedCompressionItem
    {
        get => selectedCompressionItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedCompressionItem, value);

            if (value != null)
            {
                Device.Compression = value.ID;
            }
        }
    }

    public bool UseCameraSettings
    {
        // Any negative RelatedCamera, such as the -1 written below, means no linked camera.
        get => Device.RelatedCamera >= 0;
        set
        {
            // Re-assigning the current camera runs its setter again, so the camera's address,
            // port, credentials and timeout are copied into Device. With no camera to link,
            // passing true still ends with RelatedCamera at -1.
            if (value && selectedCameraItem != null)
            {
                Device.RelatedCamera = selectedCameraItem.Channel;

                SelectedCameraItem = selectedCameraItem;
            }
            else
            {
                Device.RelatedCamera = -1;
            }

            RefreshUI(nameof(UseCameraSettings));
        }
    }

    public List<VigilCameraSettings> CameraItems { get => cameraItems; }
    public VigilCameraSettings? SelectedCameraItem
    {
        get => selectedCameraItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedCameraItem, value);

            if (value != null)
            {
                VigilIPCameraCaps? camCaps;
                // Starts with the camera's IP port. The RTSP port replaces it for a vendor camera
                // on an H264Ex stream type, or when the camera's audio type reports RTSP audio.
                int port = value.NetworkCameraSettings.IPPort;
                if (serverCaps.IPCameraCaps.TryGetValue(value.NetworkCameraSettings.Type, out camCaps))
                {
                    // Set before the fields below, so that if this setter loads the type's
                    // defaults, the camera values copied next overwrite them.
                    SelectedIPAudioTypeItem = ipAudioTypeItems.SingleOrDefault(c => c.TypeID == camCaps.AudioType);

                    if (camCaps.Name.ToLower().Contains("hikvision") &&
                        camCaps.StreamTypes.TryGetValue(value.NetworkCameraSettings.StreamType, out VigilIPCameraCaps.VigilStreamType? stype) &&
                        stype.IsH264Ex)
                    {
                        port = value.NetworkCameraSettings.RTSPPort;
                    }
                    else if (serverCaps.IPAudioCaps.TryGetValue(camCaps.AudioType, out VigilIPAudioCaps? audCaps) && audCaps.RTSPAudio)
                    {
                        port = value.NetworkCameraSettings.RTSPPort;
                    }
                }

                Address = value.NetworkCameraSettings.Address;
                Port = port;
                Username = value.NetworkCameraSettings.UserName;
                Password = value.NetworkCameraSettings.Password;
                // The camera timeout is divided to seconds because the Timeout setter multiplies
                // back: 7500 becomes 7 and is stored as 7000.
                Timeout = value.NetworkCameraSettings.Timeout / 1000;
                Device.RelatedCamera = value.Channel;
            }
        }
    }

    /// <summary>
    /// False when nothing is selected, since the null source never equals the IP source.
    /// </summary>
    public bool IsIPDevice => selectedDeviceItem?.Device.Source == serverCaps.AudioSourceIP;

    public List<VigilIPAudioCaps> IPAudioTypeItems { get => ipAudioTypeItems; }
    public VigilIPAudioCaps? SelectedIPAudioTypeItem
    {
        get => selectedIPAudioTypeItem;
        set
        {
            this.RaiseAndSetIfChanged(ref selectedIPAudioTypeItem, value);

            if (value != null)
            {
                Device.IPAudioType = value.TypeID;

                // Defaults are loaded only when the device is not tied to a camera, because a
                // linked camera supplies these values.
                if (!UseCameraSettings)
                {
                    Port = value.Port;
                    Username = value.DefaultUserName;
                    Password = value.DefaultPassword;
                    Timeout = value.DefaultTimeout;

                    UpdateURL(true);
                }
            }
        }
    }

    public string Address
    {
        get => Device.IP;
        set
        {
            Device.IP = value;
            RefreshUI(nameof(Address));
            // Changing the address rewrites the host of the current URL rather than loading the
            // type's default URL.
            UpdateURL(false);
        }
    }

    public int Port
    {
        get => Device.IPPort;
        set
        {
            Device.IPPort = value;
            RefreshUI(nameof(Port));
        }
    }

    public string URL
    {
        get => Device.URL;
        set
        {
            Device.URL = value;
            RefreshUI(nameof(URL));
        }
    }

    private void UpdateURL(bool loadDefaultUrl)
    {
        // When linked to a camera, that camera's stored URL is used as is, or an empty string if
        // the camera is not found.
        if (UseCameraSettings)
        {
            var cam = serverSettings.CameraSetup.CameraSettings.FirstOrDefault(c => c.Channel == selectedCameraItem?.Channel);
            URL = cam?.NetworkCameraSettings.URL ?? "";
            return;
        }

        if (loadDefaultUrl)
        {
            URL = selectedIPAudioTypeItem?.RTSPAudio == true ? "rtsp://" + Address + selectedIPAudioTypeItem.DefaultURL : "";
            return;
        }

        try
        {
            var uri = new Uri(URL);

            URL = uri.Scheme + "://" + Address + uri.PathAndQuery;
        }
        catch
        { }
    }

    public string Username
    {
        get => Device.Username;
        set
        {
            Device.Username = value;
            RefreshUI(nameof(Username));
        }
    }

    public string Password
    {
        get => Device.Password;
        set
        {
            Device.Password = value;
            RefreshUI(nameof(Password));
        }
    }

    public int Timeout
    {
        // Device stores milliseconds and the property exposes whole seconds, so 5500 reads as 5.
        get => Device.Timeout / 1000;
        set
        {
            Device.Timeout = value * 1000;
            RefreshUI(nameof(Timeout));
        }
    }

    public bool LimitMaxStorage
    {
        get => Device.ChannelMaxDaysStorageEnabled;
        set
        {
            Device.ChannelMaxDaysStorageEnabled = value;
            RefreshUI(nameof(LimitMaxStorage));
        }
    }

    public int MaxStorageDays
    {
        get => Device.ChannelMaxDaysStorage;
        set => Device.ChannelMaxDaysStorage = value;
    }

    public bool MinStorageEnabled
    {
        get => Device.ChannelMinDaysStorageEnabled;
        set
        {
            Device.ChannelMinDaysStorageEnabled = value;
            RefreshUI(nameof(MinStorageEnabled));
        }
    }

    public int MinStorageDays
    {
        get => Device.ChannelMinDaysStorage;
        set => Device.ChannelMinDaysStorage = value;
    }

    public bool ScheduleEnabled
    {
        get => Device.RecordingScheduleEnabled;
        set
        {
            Device.RecordingScheduleEnabled = value;

            RefreshUI(nameof(ScheduleEnabled));

            // Turning the schedule on opens the editor straight away; turning it off keeps the
            // stored schedule.
            if (value)
            {
                EditSchedule();
            }
        }
    }

    public void OnEditSchedule()
    {
        EditSchedule();
    }

    public async void OnOK()
    {
        if (await Validate())
        {
            OK = true;

            Close();
        }
    }

    public void OnCancel()
    {
        Close();
    }

    /// <summary>
    /// Pairs a localized label with the compression value written to Device.
    /// </summary>
    public class CompressionTypeItem
    {
        public EnumAudioCompression ID { get; set; }
        public string Name { get; set; } = "";
    }

    /// <summary>
    /// Pairs a display name from Global.GetAudioChannelName with the channel caps whose source,
    /// sub-channel and description are copied into Device.
    /// </summary>
    public class DeviceItem
    {
        public string Name { get; set; } = "";
        public VigilAudioChannelCaps Device { get; set; } = new VigilAudioChannelCaps();
    }
}
