namespace ZentaDex.Settings.Configuration.Audio;

/// <summary>
/// An IP device used to talk to a camera site; IPAudioDevType is the caps TypeID.
/// </summary>
public class VigilAudioTalkDevice : VigilSettingsBase<VigilAudioTalkDevice>
{
    public string DeviceName { get; set; } = "";
    public int IPAudioDevType { get; set; }
    public string DeviceDesc { get; set; } = "";
    public string IP { get; set; } = "";
    public string URL { get; set; } = "";
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public int HTTPPort { get; set; } = 80;
    public int RTSPPort { get; set; } = 554;
    public string ExtNumber { get; set; } = "";
    public string HTTPUsername { get; set; } = "";
    public string HTTPPassword { get; set; } = "";
}
