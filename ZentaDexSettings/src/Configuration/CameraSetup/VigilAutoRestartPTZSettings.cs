using System.Xml.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// Settings for how to auto-change ptz tour
/// </summary>
public class VigilAutoRestartPTZSettings : VigilSettingsBase<VigilAutoRestartPTZSettings>
{
    /// <summary>
    /// Is Scheduling Enabled
    /// </summary>
    public bool Enabled { get; set; }
    /// <summary>
    /// What Mode is the Scheduler in?
    /// </summary>
    public EnumAutoRestartPTZMode Mode { get; set; } = EnumAutoRestartPTZMode.Disabled;
    /// <summary>
    /// The Name or Number of the tour
    /// </summary>
    public string NameOrNumber { get; set; } = "";
    /// <summary>
    /// How many Seconds to wait
    /// </summary>
    public int Timeout { get; set; } = 10;

}
