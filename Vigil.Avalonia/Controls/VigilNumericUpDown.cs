using Avalonia.Controls;

namespace Vigil.Avalonia.Controls;

/// <summary>A NumericUpDown that takes the theme's NumericUpDown look.</summary>
public class VigilNumericUpDown : NumericUpDown
{
    protected override Type StyleKeyOverride => typeof(NumericUpDown);
}
