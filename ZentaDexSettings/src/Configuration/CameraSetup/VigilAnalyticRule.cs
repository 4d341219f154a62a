using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.CameraSetup;

/// <summary>
/// ID and GUID are filled with fresh random values each time a new instance is created, so a
/// deserialized rule keeps its stored values while a new one gets new ones.
/// </summary>
public class VigilAnalyticRule : VigilSettingsBase<VigilAnalyticRule>
{
    /// <summary>
    /// The ID of the rule if it's external
    /// </summary>
    public int ID { get; set; } = new Random().Next() % 32767 + 1;

    /// <summary>
    /// The GUID of the rule if it's external
    /// </summary>
    public string GUID { get; set; } = Guid.NewGuid().ToString();
    /// <summary>
    /// Whether this rule is external or internal
    /// </summary>
    public bool IsExternalRule { get; set; }
    /// <summary>
    /// The name to display for this rule
    /// </summary>
    public string Name { get; set; } = "";
    /// <summary>
    /// If this rule is an external rule, this is the class name of it.
    /// eg `test_rule`
    /// </summary>
    public string TypeName { get; set; } = "";
    /// <summary>
    /// If this is an external rule, it should have a description.
    /// </summary>
    public string Description { get; set; } = "";
    /// <summary>
    /// The VA settings for this rule
    /// </summary>
    public EnumAnalyticsDisplayType DisplayType { get; set; } = EnumAnalyticsDisplayType.Always;
    /// <summary>
    /// Indicates that we want to be able to combine rule, and have different
    /// rules generate their own alarms when hitting AlarmDwell, or if all rules combine to indicate an alarm event.
    /// </summary>
    public bool IsPrivateRule { get; set; }
    /// <summary>
    /// How long in seconds this rule triggers for after detection.
    /// </summary>
    public int AlarmDwell { get; set; } = 2;
    /// <summary>
    /// Whether this rule is enabled or not
    /// </summary>
    public bool Enabled { get; set; }
    /// <summary>
    /// Settings for what this rule can do in the form of an alarm
    /// </summary>
    public VigilAlarmAlertSettings AlarmAlertSettings { get; set; } = new();
}
