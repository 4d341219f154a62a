/*
 * Turns a percentage into a fixed pixel column width, scaled by the total width passed as the
 * binding parameter, and turns a width back into a percentage of that total. For example,
 * parameter "600" and value 25 give 150 pixels. A missing, unparsable or non-positive parameter
 * counts as 100, so percent then maps to pixels one to one.
 */
using Avalonia.Controls;
using Avalonia.Data.Converters;
using System;
using System.Globalization;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>A percentage to a column width in pixels, of the total width given as the parameter; and back.</summary>
    public class PercentToPixelGridLengthConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            => new GridLength(System.Convert.ToDouble(value, culture) * Total(parameter) / 100, GridUnitType.Pixel);

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Anything but a GridLength converts back as 0 percent.
            double percent = value is GridLength length ? length.Value * 100 / Total(parameter) : 0;
            return System.Convert.ChangeType(percent, targetType, culture);
        }

        private static double Total(object? parameter)
            => double.TryParse(parameter?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out double total) && total > 0 ? total : 100;
    }
}
