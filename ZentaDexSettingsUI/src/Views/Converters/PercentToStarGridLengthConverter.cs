using Avalonia.Controls;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>A percentage to a proportional (star) column width, so the columns share the row as the percentages do.</summary>
    public class PercentToStarGridLengthConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            => new GridLength(Math.Max(0, System.Convert.ToDouble(value, culture)), GridUnitType.Star);

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => System.Convert.ChangeType(value is GridLength length ? length.Value : 0, targetType, culture);
    }
}
