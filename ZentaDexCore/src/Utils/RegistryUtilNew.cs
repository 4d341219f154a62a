/*
 * Adds constants to the RegistryUtil partial class: access and restore flags, shorthands for the
 * local machine hive and default view, and a settings key path.
 */
using System.Runtime.InteropServices.ComTypes;
using Serilog;
using Vigil.PInvoke;

namespace ZentaDex.Core.Utils
{	
    public static partial class RegistryUtil
    {
        // Registry Open/Create
        private const int KEY_ALL_ACCESS = 983103;

        private const int REG_FORCE_RESTORE = 8;

        /// <summary>
        /// These aliases let callers name the hive and view without spelling out the enum members.
        /// </summary>
        public const RegistryHive HKEY_LOCAL_MACHINE = RegistryHive.LocalMachine;
        public const RegistryView DefaultView = RegistryView.Default;
        /// <summary>
        /// The server's own settings key.
        /// </summary>
        public const string Subkey = @"Software\ZENLELIX Tech\Vigil DVR";
    }
}
