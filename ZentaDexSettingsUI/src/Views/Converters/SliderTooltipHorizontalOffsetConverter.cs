using Avalonia.Controls;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>
    /// A slider's value to the horizontal offset of its tooltip (placed Left), so that the tooltip
    /// stands over the thumb. The parameter is the slider.
    /// </summary>
    public class SliderTooltipHorizontalOffsetConverter : IValueConverter
    {
        private const double THUMB_WIDTH = 20;

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (parameter is not Slider slider || value is not double v || slider.Maximum <= slider.Minimum)
                return 0.0;
            double ratio = (v - slider.Minimum) / (slider.Maximum - slider.Minimum);
            return ratio * (slider.Bounds.Width - THUMB_WIDTH) + THUMB_WIDTH;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
