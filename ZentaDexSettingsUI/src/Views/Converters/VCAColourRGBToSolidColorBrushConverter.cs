/*
 * Paints a VCA zone colour as a new opaque SolidColorBrush on each call; any other value gives a
 * null brush, and converting back is not supported.
 */
using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>A VCA zone colour to a brush of that colour.</summary>
    public class VCAColourRGBToSolidColorBrushConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            => value is VCAColourRGB c ? new SolidColorBrush(Color.FromRgb(c.r, c.g, c.b)) : null;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
