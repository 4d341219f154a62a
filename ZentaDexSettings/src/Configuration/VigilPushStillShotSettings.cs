namespace ZentaDex.Settings.Configuration;

/// <summary>
/// Where still shots are pushed (ftp:// or a share path) and how; Interval is in milliseconds.
/// </summary>
public class VigilPushStillShotSettings : VigilSettingsBase<VigilPushStillShotSettings>
{
    public string Path { get; set; } = "";
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public int FTPTimeout { get; set; }
    public int Interval { get; set; }
    public bool OverlayText { get; set; }
}
