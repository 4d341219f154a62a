namespace Vigil.Core
{
    /// <summary>
    /// Permission ids: camera n (0-based) is 100 + n * 100 for n below 32, else 1000000 + 100 + n * 100;
    /// audio channel c (1-based) is 3700 + (c - 1) * 100 up to 10000, then 2006500 + (c - 65) * 100.
    /// </summary>
    public static class Permissions
    {
        /// <summary>
        /// When true, index is the 0-based camera.
        /// </summary>
        public static bool IsCameraPermission(int permission, ref int index)
        {
            int n = permission >= 1003300 ? permission - 1000000 : permission;
            if (n % 100 != 0 || n < 100 || n > 6400 || (n >= 3300 && permission < 1003300))
                return false;
            index = n / 100 - 1;
            return true;
        }

        /// <summary>
        /// When true, index is the 0-based audio channel.
        /// </summary>
        public static bool IsAudioChannelPermission(int permission, ref int index)
        {
            if (permission % 100 != 0)
                return false;
            if (permission >= 3700 && permission <= 10000)
                index = (permission - 3700) / 100;
            else if (permission >= 2006500 && permission < 2013000)
                index = (permission - 2006500) / 100 + 64;
            else
                return false;
            return true;
        }

        /// <summary>
        /// Settings (50) is the root: its tabs are level 1, the options of the camera setup and
        /// users tabs level 2; every other permission is level 0.
        /// </summary>
        public static int GetPermissionNestingLevel(int permission)
        {
            switch (permission)
            {
                case 51: case 52: case 53: case 54: case 56: case 57: case 58: case 62: case 91: case 12100: case 12200:
                    return 1;
                case 59: case 90: case 2026700: case 2025700: case 2025800: case 2025900: case 2026600: case 10800:
                    return 2;
                default:
                    return 0;
            }
        }
    }
}

namespace Vigil.Core.Licenses
{
    /// <summary>
    /// Licensing module ids of licensed features.
    /// </summary>
    public enum LicensedFeatures
    {
        MEDIA_DRIVE = 13,
    }
}
