using Avalonia.Data.Converters;
using Avalonia.Media;
using System;
using System.Globalization;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>A multiplexer panel's camera ("X" when it shows none) to the panel's background.</summary>
    public class MultiplexerPanelColorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
            => value is string camera && camera.Length > 0 && camera != "X" ? Brushes.SteelBlue : Brushes.DimGray;

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
