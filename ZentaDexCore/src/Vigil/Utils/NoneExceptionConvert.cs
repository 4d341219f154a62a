using System.Globalization;

namespace Vigil.Utils
{
    /// <summary>
    /// Conversions from text that never throw: a null, empty or unparsable value gives the default.
    /// </summary>
    public static class NoneExceptionConvert
    {
        public static int ToInt32WithDefault(this string value, int defaultValue = 0)
        {
            return int.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result) ? result : defaultValue;
        }

        public static long ToLongWithDefault(this string value, long defaultValue = 0)
        {
            return long.TryParse(value?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long result) ? result : defaultValue;
        }

        public static double ToDoubleWithDefault(this string value, double defaultValue = 0)
        {
            return double.TryParse(value?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double result) ? result : defaultValue;
        }

        /// <summary>
        /// "True"/"False" in any case, or a whole number (non-zero is true).
        /// </summary>
        public static bool ToBooleanWithDefault(this string value, bool defaultValue = false)
        {
            value = value?.Trim();
            if (bool.TryParse(value, out bool result))
                return result;
            return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out long number) ? number != 0 : defaultValue;
        }

        /// <summary>
        /// Also accepts the words yes/no, on/off and the digits 1/0, in any case (of the value's text).
        /// </summary>
        public static bool ToBooleanVerboseWithDefault<T>(this T value, bool defaultValue = false)
        {
            switch (value?.ToString().Trim().ToLowerInvariant())
            {
                case "true": case "yes": case "on": case "1":
                    return true;
                case "false": case "no": case "off": case "0":
                    return false;
                default:
                    return defaultValue;
            }
        }
    }
}
