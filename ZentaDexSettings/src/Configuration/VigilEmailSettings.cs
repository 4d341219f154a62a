namespace ZentaDex.Settings.Configuration;

/// <summary>
/// Email sent on an event: sender, text, attachments and the sleep time between emails.
/// </summary>
public class VigilEmailSettings : VigilSettingsBase<VigilEmailSettings>
{
    public bool Enabled { get; set; }
    public string FromName { get; set; } = "";
    public string FromAddress { get; set; } = "";
    public string Subject { get; set; } = "";
    public string Body { get; set; } = "";
    public bool AttachStillShot { get; set; }
    public bool AttachPreAlarmVideo { get; set; }
    public int PreAlarmTime { get; set; }
    public bool SleepEnabled { get; set; }
    public int SleepTimeout { get; set; }
}
