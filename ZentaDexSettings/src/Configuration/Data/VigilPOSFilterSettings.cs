using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.Configuration.Data;

/// <summary>
/// Which POS transactions match: flags, a value comparison and item, code and register lists,
/// combined with And or Or.
/// </summary>
public class VigilPOSFilterSettings : VigilSettingsBase<VigilPOSFilterSettings>
{
    public bool NoSale { get; set; }
    public bool Void { get; set; }
    public EnumPOSFilterCompareType CompareType { get; set; }
    public double Value { get; set; }
    public double MaxValue { get; set; }
    public List<string> Items { get; set; } = new();
    public List<string> Codes { get; set; } = new();
    public List<string> Registers { get; set; } = new();
    public bool And { get; set; }
}
