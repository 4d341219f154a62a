/*
 * Maps an icon name to a bitmap loaded from the assembly's Assets folder, and caches it by name so
 * each file is read only once; an empty or non-string value gives null.
 */
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>An icon name ("folder", "cam_ip_enabled") to the image Assets/{name}.png; null when there is none.</summary>
    public class PngResourceConverter : IValueConverter
    {
        /// <summary>
        /// Static, so every converter instance shares it; a missing asset is cached as null too, so
        /// it is not looked up again.
        /// </summary>
        private static readonly Dictionary<string, Bitmap?> cache = new();

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not string name || name.Length == 0)
                return null;
            if (!cache.TryGetValue(name, out var bitmap))
            {
                var uri = new Uri($"avares://ZentaDex.Settings.UI/Assets/{name}.png");
                bitmap = AssetLoader.Exists(uri) ? new Bitmap(AssetLoader.Open(uri)) : null;
                cache[name] = bitmap;
            }
            return bitmap;
        }

        /// <summary>
        /// The conversion is one-way only.
        /// </summary>
        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
