/*
 * Converts between a VCA zone colour's r, g and b bytes and an opaque Avalonia Color; an input of
 * the wrong type falls back to red in both directions.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>A VCA zone colour to a Color, and back (for a colour picker).</summary>
    public class VCAColourRGBToColorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            => value is VCAColourRGB c ? Color.FromRgb(c.r, c.g, c.b) : Colors.Red;

        /// <summary>
        /// The picker's alpha is not carried over.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => value is Color c ? new VCAColourRGB { r = c.R, g = c.G, b = c.B } : new VCAColourRGB { r = 255 };
    }
}
