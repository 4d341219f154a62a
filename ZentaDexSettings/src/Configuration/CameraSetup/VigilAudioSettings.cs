namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// Audio links for a camera, kept as plain strings.
/// </summary>
public class VigilAudioSettings : VigilSettingsBase<VigilAudioSettings>
{
    /// <summary>
    /// Beautifully stored a list of audio channels enabled, comma separated.
    /// </summary>
    public string PriorityAudioChannel { get; set; } = "";
    /// <summary>
    /// Talk device stored by name string; empty means none is set.
    /// </summary>
    public string PriorityAudioTalkDevice { get; set; } = "";
}
