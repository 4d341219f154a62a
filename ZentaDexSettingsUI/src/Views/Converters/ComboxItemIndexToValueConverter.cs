using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>A 1-based value (a priority 1 to 10) to the index of its combo box item, and back.</summary>
    public class ComboxItemIndexToValueConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            => value is int v ? v - 1 : -1;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => value is int index ? index + 1 : 1;
    }
}
