using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI;

/// <summary>
/// What a VCA camera offers as rule actions (GetVCAEventActionCaps): its action rules, colour LED
/// and sound files, and the event action each trigger observable has now.
/// </summary>
public class VCAEventActionCaps
{
    /// <summary>Action rule ID to its name.</summary>
    public Dictionary<long, string> AvailableActions { get; set; } = new();
    public VCAColorLEDCaps AvailableColorLEDCaps { get; set; } = new();
    public List<string> WAVFiles { get; set; } = new();
    /// <summary>Trigger observable ID to its event action.</summary>
    public Dictionary<long, VCARuleEventAction> RuleEventActions { get; set; } = new();
}

public class VCAColorLEDCaps
{
    public bool Supported { get; set; }
    /// <summary>LED colour ID (VCAPeripheralConf.led) to its name.</summary>
    public Dictionary<string, string> Colors { get; set; } = new();
    /// <summary>LED colour ID to the IDs of the actions that colour allows.</summary>
    public Dictionary<string, List<string>> ColorActions { get; set; } = new();
    /// <summary>LED action ID (VCAPeripheralConf.led_action) to its name.</summary>
    public Dictionary<string, string> Actions { get; set; } = new();
}
