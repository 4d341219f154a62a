/*
 * Registry constants: the local machine hive, the Vigil DVR key path and two more key names.
 */
using Vigil.PInvoke;

namespace ZentaDex.Core.Utils
{
    public static class RegConst
    {
        public const RegistryHive keyZENLELIX = RegistryHive.LocalMachine;
        public const string keyVigilDVR = @"Software\ZENLELIX Tech\Vigil DVR";
        public const string keyDIO = "DIO";
        public const string keyInputDevice = "InputDevice";
    }
}
