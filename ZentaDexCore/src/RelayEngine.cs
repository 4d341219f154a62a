/*
 * Fixes the relay server's registry root to the local machine hive.
 */
using Vigil.PInvoke;

namespace ZentaDex.Core
{
    public static class RelayEngine
    {
        public const RegistryHive RELAY_SERVER_REGISTRY_ROOT = RegistryHive.LocalMachine;
    }
}
