using Vigil.Localization;

namespace Vigil.Avalonia.Views;

/// <summary>
/// Markup extension giving the localized text of ID ({v:GetString ID=IDS_X, Default='X', WithColon=True}),
/// through VigilLocalization.GetString, followed by Suffix.
/// </summary>
public class GetString
{
    public GetString() { }
    public GetString(string id) { ID = id; }

    public string ID { get; set; } = "";
    public string? Default { get; set; }
    public bool WithColon { get; set; }
    public bool WithEllipses { get; set; }
    public bool InParens { get; set; }
    public string Suffix { get; set; } = "";

    public string ProvideValue(IServiceProvider? serviceProvider)
        => VigilLocalization.GetString(ID, Default, WithColon, WithEllipses, InParens) + Suffix;
}
