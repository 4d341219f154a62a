using Avalonia.Controls;

namespace Vigil.Avalonia.Controls;

/// <summary>A TextBox that takes the theme's TextBox look.</summary>
public class VigilTextBox : TextBox
{
    protected override Type StyleKeyOverride => typeof(TextBox);
}
