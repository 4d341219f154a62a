/*
 * Local machine hive and Vigil DVR key path; RegConst holds the same path.
 */
using Vigil.PInvoke;

namespace Vigil.Dvr.Server
{
    public static class VigilDVRConfig
    {
        public const RegistryHive RegistryHive = Vigil.PInvoke.RegistryHive.LocalMachine;
        public const string VigilDVRRegistry = @"Software\ZENLELIX Tech\Vigil DVR";
    }
}
