using Avalonia;
using Avalonia.Controls;

namespace Vigil.Avalonia.Controls;

/// <summary>A framed box with a title above its content (template in Styles.axaml).</summary>
public class VigilGroupBox : ContentControl
{
    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<VigilGroupBox, string?>(nameof(Title));

    public string? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }
}
