/*
 * Decides whether an analog support utility is present. Any one of three signals counts: a Probe
 * registry flag under the V250 or V500 key, a version string for either utility executable, or a
 * named mutex already held by another process.
 */
using System;
using System.Threading;
using Vigil.PInvoke;
using ZentaDex.Core.Licensing;
using Vigil.Utils;

namespace ZentaDex.Core.Utils
{
    public class V250Util
    {
        public static bool IsV250AnalogUtilityRunning
        {
            get
            {
                // The || chain stops at the first true check, so the mutex probe runs only when
                // the registry and file checks both fail.
                return CheckRegistry() || IsAnalogSupportUtilityInstalled() || IsAnalogSupportUtilityOnline();
            }
        }

        private const string V250_ANALOG_UTILITY_GLOBAL_GUID = "20012283-9DFF-44AE-B4E4-FA4C9EE7E6DA";
        private const string ANALOG_SERVICE_RUNNING_NAME = "-AnalogStreamServerRunning";

        public static bool IsAnalogSupportUtilityOnline()
        {
            Mutex m;
            bool exists;
            // The out value is the constructor's createdNew flag. It is false when another process
            // already owns a mutex of this name, so !exists means the utility is running.
            // Disposing releases only this process's handle.
            m = new Mutex(false, V250_ANALOG_UTILITY_GLOBAL_GUID + ANALOG_SERVICE_RUNNING_NAME, out exists);
            if (m != null)
            {
                m.Dispose();
                return !exists;
            }

            return false;
        }
        
        private static bool IsAnalogSupportUtilityInstalled()
        {
            return !String.IsNullOrEmpty(VigilFileUtil.GetVigilFileVersionString(VigilFileUtil.EnumVigilFile.eVigilAnalogSettingsUtilityExe))
                   ||
                   !String.IsNullOrEmpty(
                       VigilFileUtil.GetVigilFileVersionString(VigilFileUtil.EnumVigilFile.eVigilAnalogSettingsUtilityV500Exe));
        }

        private static bool CheckRegistry()
        {
            // Probe is read as a string and converted to an int with default 0; only exactly 1
            // counts, so "1" is true while "yes" or a missing value is false.
            bool bV250AnalogUtilityRegStatus = NoneExceptionConvert.ToInt32WithDefault(
                RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, @"SOFTWARE\ZENLEBEX\VIGIL V250\", "Probe", "0"), 0) == 1;

            bool bV500AnalogUtilityRegStatus = NoneExceptionConvert.ToInt32WithDefault(
                RegistryUtil.ReadStringValue(RegistryHive.LocalMachine, @"SOFTWARE\ZENLEBEX\VIGIL V500\", "Probe", "0"), 0) == 1;

            return bV250AnalogUtilityRegStatus || bV500AnalogUtilityRegStatus;
        }
    }
}
