/*
 * Describes one audio capture channel: its source, sub-channel and device description.
 */
namespace ZentaDex.Settings.Capabilities;

public class VigilAudioChannelCaps
{
    public int Source { get; set; }

    public int SubChannel { get; set; }

    public string DeviceDesc { get; set; } = "";
}
