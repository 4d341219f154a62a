/*
 * Holds the registry hive, the product registry path and the archive-scheduler key as compile-time
 * constants.
 */
using Vigil.PInvoke;

namespace ZentaDex.Core
{
    public static class Constants
    {
        public const RegistryHive OTHERHKEY = RegistryHive.LocalMachine;
        public const string ZentaDexRegistryPath = @"Software\ZENLELIX Tech\Vigil DVR";
        public const string ARCHIVE_SCHEDULER_PATH = Global.REG_KEY_ARCHIVE_SCHEDULE;
    }
}
