/*
 * Lets an image control bind straight to a byte array, decoding it in Convert; the conversion runs
 * one way only, since ConvertBack throws.
 */
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using System;
using System.Globalization;
using System.IO;

namespace ZentaDex.Settings.UI.Views.Converters
{
    /// <summary>Image file bytes (a snapshot) to a bitmap; null when empty or not an image.</summary>
    public class BytesToBitmapConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Checked before any stream is built, this also covers null and non-array values.
            if (value is not byte[] bytes || bytes.Length == 0)
                return null;
            try
            {
                return new Bitmap(new MemoryStream(bytes));
            }
            catch (Exception)
            {
                // Catching every exception keeps corrupt bytes from breaking the binding; the
                // image just stays empty.
                return null;
            }
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
