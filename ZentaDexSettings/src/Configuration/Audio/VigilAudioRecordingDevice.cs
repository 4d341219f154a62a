using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.Audio;

/// <summary>
/// Presents recording audio channels in the channel setup for all devices.
/// </summary>
public class VigilAudioRecordingDevice : VigilSettingsBase<VigilAudioRecordingDevice>
{
    /// <summary>
    /// The Audio card index from the audio caps.
    /// </summary>
    public int Source { get; set; }
    /// <summary>
    /// The sub channel of the audio device, if it supports multiple channels
    /// </summary>
    public int SubChannel { get; set; }

    /// <summary>
    /// If this is an audio device from an IP address, or device name string.
    /// </summary>
    public string DeviceDesc { get; set; } = "";
    /// <summary>
    /// What compression format we want to ask for files in
    /// currently only PCM/WAV is really supported.
    /// </summary>
    public EnumAudioCompression Compression { get; set; }

    /// <summary>
    /// Display name of the audio channel.
    /// </summary>
    public string ChannelName { get; set; } = "";

    /// <summary>
    /// Default volume is 16 for capture and live, and 12 for detection.
    /// </summary>
    public int CaptureVolume { get; set; } = 16;
    public int LiveVolume { get; set; } = 16;
    public int DetectionVolume { get; set; } = 12;

    /// <summary>
    /// If this is an IP audio channel. The IP address of the device to record from.
    /// </summary>
    public string IP { get; set; } = "127.0.0.1";
    /// <summary>
    /// What enumerated IP channel this is set to from the caps.
    /// </summary>
    public int IPAudioType { get; set; }
    /// <summary>
    /// If this is an ip audio channel. This is the port of the IP address of the device to record from.
    /// </summary>
    public int IPPort { get; set; } = 80;
    /// <summary>
    /// If this is an IP audio channel, this is the address path of the audio stream on the device.
    /// </summary>
    public string URL { get; set; } = "";
    /// <summary>
    /// IP Timeout for recording from IP
    /// </summary>
    public int Timeout { get; set; } = 30_000;
    /// <summary>
    /// Username for access, if required, assigned to this channel.
    /// </summary>
    public string Username { get; set; } = "";
    /// <summary>
    /// Password for access, if required, assigned to this channel.
    /// </summary>
    public string Password { get; set; } = "";

    /// <summary>
    /// Related trigger camera.
    /// </summary>
    public int RelatedCamera { get; set; } = -1;
    /// <summary>
    /// When true, the channel records by default; RecordingScheduleEnabled limits it to
    /// RecordingSchedule.
    /// </summary>
    public bool NormallyRecording { get; set; } = true;

    public bool RecordingScheduleEnabled { get; set; }

    /// <summary>
    /// List of Schedules spans for when the channel is recording or not
    /// </summary>
    public List<VigilScheduleSpan> RecordingSchedule { get; set; } = new();

    /// <summary>
    /// Each storage flag gates its own days value; both days values default to 90.
    /// </summary>
    public bool ChannelMaxDaysStorageEnabled { get; set; }
    /// <summary>
    /// Negative values mean it uses the default channel days max storage policy.
    /// </summary>
    public int ChannelMaxDaysStorage { get; set; } = 90;
    public bool ChannelMinDaysStorageEnabled { get; set; }
    public int ChannelMinDaysStorage { get; set; } = 90;
}
