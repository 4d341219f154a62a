using ZentaDex.Settings.UI.Views.Converters;

namespace ZentaDex.Settings.UI
{
    /// <summary>The name CodecSettingsWindowView's markup gives the slider tooltip offset converter.</summary>
    public class TooltipOffsetConverter : SliderTooltipHorizontalOffsetConverter
    {
    }
}
