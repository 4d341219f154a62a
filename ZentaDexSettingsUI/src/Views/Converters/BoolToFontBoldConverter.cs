/*
 * Lets Avalonia bindings turn a boolean into a text font weight and read a weight back as a
 * boolean.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>True to a bold font weight, false to normal.</summary>
    public class BoolToFontBoldConverter : IValueConverter
    {
        /// <summary>
        /// Only a boxed true is bold; null or any non-boolean value falls to normal.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            => value is true ? FontWeight.Bold : FontWeight.Normal;

        /// <summary>
        /// Heavier weights than Bold read back as false.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => value is FontWeight weight && weight == FontWeight.Bold;
    }
}
