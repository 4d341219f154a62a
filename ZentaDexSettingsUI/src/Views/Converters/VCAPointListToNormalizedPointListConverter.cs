using Avalonia;
using Avalonia.Data.Converters;
using System;
using System.Collections.Generic;
using System.Globalization;
using ZentaDex.Settings.Support;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>Defines the <see cref="VCAPointListToNormalizedPointListConverter" />.</summary>
    internal class VCAPointListToNormalizedPointListConverter : IValueConverter
    {
        /// <summary>The Convert.</summary>
        /// <param name="value">The value<see cref="object"/>.</param>
        /// <param name="targetType">The targetType<see cref="Type"/>.</param>
        /// <param name="parameter">The parameter<see cref="object"/>.</param>
        /// <param name="culture">The culture<see cref="CultureInfo"/>.</param>
        /// <returns>The <see cref="object"/>.</returns>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Only a List of VCAPoint is converted; null or any other collection type gives null.
            if (value is List<VCAPoint> points)
            {
                List<Avalonia.Point> normalizedPoints = new();
                foreach (VCAPoint point in points)
                {
                    // Dividing by 65535.0 rather than 65536 maps the full range onto 0–1
                    // inclusive, so 65535 becomes exactly 1.0 and 32768 about 0.50001.
                    normalizedPoints.Add(new Avalonia.Point(point.x / 65535.0, point.y / 65535.0));
                }
                return normalizedPoints;
            }
            return null;
        }

        /// <summary>The ConvertBack.</summary>
        /// <param name="value">The value<see cref="object"/>.</param>
        /// <param name="targetType">The targetType<see cref="Type"/>.</param>
        /// <param name="parameter">The parameter<see cref="object"/>.</param>
        /// <param name="culture">The culture<see cref="CultureInfo"/>.</param>
        /// <returns>The <see cref="object"/>.</returns>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Only a List of Avalonia.Point is mapped back; any other type, including other point
            // collections, yields null.
            if (value is List<Avalonia.Point> normalizedPoints)
            {
                List<VCAPoint> points = new ();
                foreach (Avalonia.Point normalizedPoint in normalizedPoints)
                {
                    // Casting truncates toward zero, so a round trip can lose one unit: 0.5 gives
                    // 32767.5, stored as 32767. Values outside 0–1 are not clamped.
                    points.Add(new VCAPoint()
                    {
                        x = (int)(normalizedPoint.X * 65535.0),
                        y = (int)(normalizedPoint.Y * 65535.0),
                    });
                }
                return points;
            }
    
            return null;
        }
    }
}
