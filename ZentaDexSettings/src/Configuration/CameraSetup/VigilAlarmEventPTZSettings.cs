using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// PTZ actions on events, one list entry per event: DI for digital inputs, CameraID/RuleID for
/// analytics rules and motion alarms.
/// </summary>
public class VigilAlarmEventPTZSettings : VigilSettingsBase<VigilAlarmEventPTZSettings>
{
    public List<int> DI { get; set; } = new();
    public List<int> CameraID { get; set; } = new();
    public List<string> RuleID { get; set; } = new();
    public List<int> Enable { get; set; } = new();
    public List<EnumAutoRestartPTZMode> Mode { get; set; } = new();
    public List<string> Preset { get; set; } = new();
    public List<EnumAutoRestartPTZMode> RestartMode { get; set; } = new();
    public List<string> RestartPreset { get; set; } = new();
    public List<int> RestartDwell { get; set; } = new();
}
