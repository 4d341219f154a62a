using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZentaDex.Settings.Configuration.Audio;

/// <summary>
/// Audio root: recording devices, talk devices and the device used for chat.
/// </summary>
public class VigilAudioRoot : VigilSettingsBase<VigilAudioRoot>
{
    /// <summary>
    /// Whether we should force playback audio from the browser.
    /// this includes bi-directional audio/talk
    /// </summary>
    public bool AudioForceSoftwareLive { get; set; }

    /// <summary>
    /// List of audio recording channels, configured one by one.
    /// </summary>
    public List<VigilAudioRecordingDevice> RecordingDevices { get; set; } = new();

    /// <summary>
    /// Audio talk / playback devices.
    /// </summary>
    public List<VigilAudioTalkDevice> AudioTalkDevices { get; set; } = new();

    /// <summary>
    /// Indicates which audio device to connect to when using chat
    /// </summary>
    public string ChatAudioDevice { get; set; } = "None";
}
