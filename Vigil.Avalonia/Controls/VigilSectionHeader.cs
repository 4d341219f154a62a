using Avalonia;
using Avalonia.Controls.Primitives;

namespace Vigil.Avalonia.Controls;

/// <summary>A section title followed by a rule (template in Styles.axaml).</summary>
public class VigilSectionHeader : TemplatedControl
{
    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<VigilSectionHeader, string?>(nameof(Title));

    public string? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
}
