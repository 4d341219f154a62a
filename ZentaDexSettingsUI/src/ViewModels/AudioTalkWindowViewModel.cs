/*
 * Edits one audio talk device: it picks a device type from the server's capabilities, sets
 * type-specific default ports, and checks the name and address before the dialog closes with OK.
 * Every field property reads and writes the Device object passed in, so changes land in that
 * object directly and Validate only trims and checks them. The other talk devices in the audio
 * settings are kept apart so names can be checked for uniqueness. OnWebSettings opens the device's
 * web page, choosing https only when a matching enabled camera entry says so.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZentaDex.Settings.Capabilities;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.Audio;
using ZentaDex.Settings.Support;
using ZentaDex.Settings.UI.Utils;

using Vigil.Avalonia;
using Vigil.Avalonia.ViewModels;
using Vigil.Localization;

namespace ZentaDex.Settings.UI.ViewModels;

public class AudioTalkWindowViewModel : ViewModelBase
{
    private readonly VigilConfigurationRoot serverSettings;
    private readonly ZentaDexCaps serverCaps;
    private readonly List<VigilAudioTalkCaps> audioTalkDeviceItems = new();
    private VigilAudioTalkCaps? selectedAudioTalkDeviceItem;
    public VigilAudioTalkDevice Device { get; private set; }
    /// <summary>
    /// Holds every configured talk device except the one being edited, compared by reference, so
    /// keeping the device's own name does not count as a duplicate.
    /// </summary>
    private readonly List<VigilAudioTalkDevice> otherDevices = new();
    private readonly bool webSettingsAvailable;

    public AudioTalkWindowViewModel(VigilAudioTalkDevice device, VigilAudioRoot audioSettings, VigilConfigurationRoot serverSettings, ZentaDexCaps serverCaps, bool webSettingsAvailable)
    {
        Device = device ?? new VigilAudioTalkDevice();
        this.serverSettings = serverSettings;
        this.serverCaps = serverCaps;
        this.webSettingsAvailable = webSettingsAvailable;
        // The compare uses the argument, not Device, so when a null device was replaced by a new
        // one, nothing is excluded.
        otherDevices.AddRange(audioSettings.AudioTalkDevices.Where(d => d != device));
        Initialize();
    }

    private void Initialize()
    {
        audioTalkDeviceItems.AddRange(serverCaps.AudioTalkDeviceCaps.Values);
        // Sorted by display name so the dropdown lists the types alphabetically.
        audioTalkDeviceItems.Sort((a, b) => a.DisplayName.CompareTo(b.DisplayName));

        if (audioTalkDeviceItems.Count > 0)
        {
            // Expects each TypeID to appear at most once in the capabilities. A match is assigned
            // to the field directly, so the device's saved ports are kept. Only the fallback to
            // the first type goes through the setter, which overwrites the ports with defaults.
            var match = audioTalkDeviceItems.SingleOrDefault(d => d.TypeID == Device.IPAudioDevType);
            if (match != null)
                selectedAudioTalkDeviceItem = match;
            else
                SelectedAudioTalkDeviceItem = audioTalkDeviceItems[0];
            // Writes the chosen type back, so a device whose type was not in the capabilities is
            // switched to the first sorted type.
            Device.IPAudioDevType = selectedAudioTalkDeviceItem.TypeID;
        }
    }

    public async Task<bool> Validate()
    {
        // Trimming comes first, so a name or address made only of spaces fails the emptiness
        // checks below.
        Name = Name.Trim();
        Address = Address.Trim();
        UserName = UserName.Trim();
        HTTPUsername = HTTPUsername.Trim();
        ExtNumber = ExtNumber.Trim();

        if (string.IsNullOrEmpty(Name))
        {
            await Prompt(VigilLocalization.GetString("IDS_ERRNONAME", "Please enter a name.", false, false, false, false));
            return false;
        }

        // Characters are checked in this order, and the first forbidden one found is the one named
        // in the message.
        char[] forbidden = { '?', '*', '|', ':', '"', '<', '>', '/', '\\' };
        foreach (char c in forbidden)
        {
            if (Name.Contains(c))
            {
                await Prompt(VigilLocalization.GetString("IDS_NAME_NOT_CONTAIN_X", "The name may not contain the character '[XXX]'.", false, false, false, false).Replace("[XXX]", c.ToString()));
                return false;
            }
        }

        // The comparison ignores case, so "Door" and "door" count as the same name.
        if (otherDevices.Any(d => d.DeviceName.ToLower() == Name.ToLower()))
        {
            await Prompt(VigilLocalization.GetString("IDS_DUPE_NAME_ENSURE_UNIQUE", "You have specified a duplicate name. Please edit the name and ensure it is unique.", false, false, false, false));
            return false;
        }

        if (string.IsNullOrEmpty(Address))
        {
            await Prompt(VigilLocalization.GetString("IDS_ENTER_AN_ADDRESS", "Please enter an address.", false, false, false, false));
            return false;
        }

        // Saves a description built from the type's display name, "@", then the address.
        Device.DeviceDesc = selectedAudioTalkDeviceItem?.DisplayName + "@" + Address;

        return true;
    }

    public string Title => VigilLocalization.GetString("IDS_AUDIO_TALK_DEVICE_SETTINGS", "Audio Talk Device Settings", false, false, false, false) +
                           " " + (string.IsNullOrEmpty(Name) ? "- " + VigilLocalization.GetString("IDS_NEW", "New", false, false, false, false) : "[" + Name + "]");

    public List<VigilAudioTalkCaps> AudioTalkDeviceItems => audioTalkDeviceItems;

    public VigilAudioTalkCaps? SelectedAudioTalkDeviceItem
    {
        get => selectedAudioTalkDeviceItem;
        set
        {
            // The field is set before SupportsSIP is read, so the port defaults below follow the
            // new type.
            selectedAudioTalkDeviceItem = value;
            if (value != null)
            {
                Device.IPAudioDevType = value.TypeID;
                if (SupportsSIP)
                {
                    // For SIP types HTTPPort holds the SIP port, 5060, and RTSPPort holds the data
                    // port, 80. Other types use 80 for HTTP and the shared RTSP default.
                    Device.HTTPPort = 5060;
                    Device.RTSPPort = 80;
                }
                else
                {
                    Device.HTTPPort = 80;
                    Device.RTSPPort = URLUtil.DEFAULT_RTSP_PORT;
                }

                // Refreshes all properties, since the Supports flags and the port fields all
                // depend on the type.
                RefreshUI();
            }
        }
    }

    public bool SupportsSIP => selectedAudioTalkDeviceItem?.SupportsSIP ?? false;
    public bool SupportsRTSP => selectedAudioTalkDeviceItem?.SupportsRTSP ?? false;
    public bool SupportsHTTP => selectedAudioTalkDeviceItem?.SupportsHTTP ?? false;
    public bool SupportsHTTPAuth => selectedAudioTalkDeviceItem?.SupportsHTTPAuth ?? false;

    public bool WebSettingsAvailable => !string.IsNullOrEmpty(Address) && webSettingsAvailable;

    public string Name
    {
        get => Device.DeviceName;
        set
        {
            Device.DeviceName = value;
            RefreshUI(nameof(Name));
        }
    }

    public string Address
    {
        get => Device.IP;
        set
        {
            Device.IP = value;
            RefreshUI(nameof(Address));
            RefreshUI(nameof(WebSettingsAvailable));
        }
    }

    public int SIPPort
    {
        get => Device.HTTPPort;
        set => Device.HTTPPort = value;
    }

    /// <summary>
    /// Maps to RTSPPort when the type supports SIP and to HTTPPort otherwise, which matches how the
    /// type setter assigns the defaults.
    /// </summary>
    public int DataPort
    {
        get => SupportsSIP ? Device.RTSPPort : Device.HTTPPort;
        set
        {
            if (SupportsSIP)
                Device.RTSPPort = value;
            else
                Device.HTTPPort = value;
        }
    }

    public int RTSPPort
    {
        get => Device.RTSPPort;
        set => Device.RTSPPort = value;
    }

    public string UserName
    {
        get => Device.Username;
        set
        {
            Device.Username = value;
            RefreshUI(nameof(UserName));
        }
    }

    public string Password
    {
        get => Device.Password;
        set => Device.Password = value;
    }

    public string HTTPUsername
    {
        get => Device.HTTPUsername;
        set
        {
            Device.HTTPUsername = value;
            RefreshUI(nameof(HTTPUsername));
        }
    }

    public string HTTPPassword
    {
        get => Device.HTTPPassword;
        set => Device.HTTPPassword = value;
    }

    public string ExtNumber
    {
        get => Device.ExtNumber;
        set
        {
            Device.ExtNumber = value;
            RefreshUI(nameof(ExtNumber));
        }
    }

    public void OnWebSettings()
    {
        // Looks for an enabled camera with the same address and port. Only such a match can turn
        // on https, and any other case opens plain http.
        var server = serverSettings.CameraSetup.CameraSettings.FirstOrDefault(c => c.NetworkCameraSettings.Enable &&
                                                                                  c.NetworkCameraSettings.Address == Address &&
                                                                                  c.NetworkCameraSettings.IPPort == DataPort);
        bool https = false;
        if (server != null)
            https = server.NetworkCameraSettings.HTTPS;

        string scheme = https ? "https" : "http";
        PlatformUtil.LaunchURL($"{scheme}://{Address.Trim()}:{DataPort}/");
    }

    /// <summary>
    /// The dialog closes only when validation passes. Otherwise the prompt has already been shown
    /// and the window stays open.
    /// </summary>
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
}
