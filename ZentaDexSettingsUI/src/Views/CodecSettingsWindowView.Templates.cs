/*
 * Supplies helpers for the window's templates: one creates a new slider tooltip offset converter
 * on each call, the other builds a name display.
 */
using ZentaDex.Settings.UI.ViewModels;
using ZentaDex.Settings.UI.Views.Converters;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Vigil.Avalonia.Controls;


namespace ZentaDex.Settings.UI.Views;

public partial class CodecSettingsWindowView : VigilWindow
{
    private static object CreateSliderTooltipHorizontalOffsetConverter()
    {
        return new SliderTooltipHorizontalOffsetConverter();
    }

    private static Control BuildNameTemplate()
    {
        var textBlock = new TextBlock();
        // With no explicit source, the binding resolves the Name path against whatever DataContext
        // the TextBlock inherits.
        textBlock.Bind(TextBlock.TextProperty, new Binding("Name"));
        return textBlock;
    }
}
