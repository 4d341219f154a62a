/*
 * Wraps the Vigil.PInvoke RegistryPInvokeUtil calls behind methods that take a RegistryHive value
 * and pass it on cast to int. Read methods and key queries catch any exception and return the
 * caller's default, an empty array or false, so callers cannot tell a missing value from a failed
 * read. Write methods and DeleteKey have no try block, so their exceptions reach the caller.
 * DeleteValue and ClearRegKey swallow failures silently. SettingsSnapshotUtil and VigilConnectUtil
 * use these methods for all of their registry access.
 */
using Serilog;
using Vigil.PInvoke;

namespace ZentaDex.Core.Utils
{
    public static partial class RegistryUtil
    {
        /// <summary>
        /// Default format version for the file export and import methods here; SettingsSnapshotUtil
        /// also passes it explicitly.
        /// </summary>
        public const int EXPORT_REG_FILE_VERSION = 1;

        public static string ReadStringValue(RegistryHive hive, string key, string valueName,
            string defaultValue = "", RegistryView view = RegistryView.Default)
        {
            try
            {
                // defaultValue is handed to the lower layer as well as returned here, so the
                // caller gets the same fallback whether the call returns normally or throws.
                return RegistryPInvokeUtil.ReadStringValue((int)hive, key, valueName, defaultValue);
            }
            catch
            {
            }
            return defaultValue;
        }

        public static string[] ReadMultiStringValue(RegistryHive hive, string key, string valueName,
            string[] defaultValue = null, RegistryView view = RegistryView.Default)
        {
            try
            {
                return RegistryPInvokeUtil.ReadMultiStringValue((int)hive, key, valueName, defaultValue);
            }
            catch
            {

            }
            // A null defaultValue is replaced by an empty array, so the exception path never
            // returns null even when the caller passed none.
            return defaultValue ?? new string[0];
        }

        public static int ReadIntValue(RegistryHive hive, string key, string valueName,
            int defaultValue = 0, RegistryView view = RegistryView.Default)
        {
            try
            {
                return RegistryPInvokeUtil.ReadIntValue((int)hive, key, valueName, defaultValue);
            }
            catch
            {

            }
            return defaultValue;
        }

        public static bool ReadBoolValue(RegistryHive hive, string key, string valueName,
            bool defaultValue = false, RegistryView view = RegistryView.Default)
        {
            try
            {
                return RegistryPInvokeUtil.ReadBoolValue((int)hive, key, valueName, defaultValue);
            }
            catch
            {

            }
            return defaultValue;
        }

        public static string ReadEncryptedStringValue(RegistryHive hive, string key, string valueName,
            string defaultValue = "", RegistryView view = RegistryView.Default)
        {
            try
            {
                return RegistryPInvokeUtil.ReadEncryptedStringValue((int)hive, key, valueName, defaultValue);
            }
            catch
            {

            }
            return defaultValue;
        }

        public static void WriteStringValue(RegistryHive hive, string key, string valueName,
            string value, RegistryView view = RegistryView.Default, bool bFlush = false)
        {
            // A null value is written as an empty string rather than passed down as null.
            RegistryPInvokeUtil.WriteStringValue((int)hive, key, valueName, value ?? "");
        }

        public static void WriteIntValue(RegistryHive hive, string key, string valueName,
            int value, RegistryView view = RegistryView.Default, bool bFlush = false)
        {
            RegistryPInvokeUtil.WriteIntValue((int)hive, key, valueName, value);
        }

        public static void WriteBoolValue(RegistryHive hive, string key, string valueName,
            bool value, RegistryView view = RegistryView.Default, bool flush = false)
        {
            RegistryPInvokeUtil.WriteBoolValue((int)hive, key, valueName, value);
        }

        public static void WriteEncryptedStringValue(RegistryHive hive, string key, string valueName,
            string value, RegistryView view = RegistryView.Default, bool flush = false)
        {
            RegistryPInvokeUtil.WriteEncryptedStringValue((int)hive, key, valueName, value);
        }

        public static string[] GetSubKeyNames(RegistryHive hive, string key,
            RegistryView view = RegistryView.Default)
        {
            try
            {
                return RegistryPInvokeUtil.GetSubKeyNames((int)hive, key);
            }
            catch
            {
            }
            // An empty array on failure looks the same as a key with no subkeys, so a foreach over
            // the result is always safe.
            return new string[0];
        }

        public static bool KeyExists(RegistryHive hive, string key, RegistryView view = RegistryView.Default)
        {
            try
            {
                return RegistryPInvokeUtil.KeyExists((int)hive, key);
            }
            catch
            {
            }
            // Any exception reads as "key absent".
            return false;
        }

        public static void DeleteKey(RegistryHive hive, string key, RegistryView view = RegistryView.Default)
        {
            // Unlike DeleteValue and ClearRegKey this call is not wrapped, so a failure
            // propagates; in SettingsSnapshotUtil.ImportConfigFile that would abort the subkey
            // deletion loop.
            RegistryPInvokeUtil.DeleteKey((int)hive, key);

        }

        public static void DeleteValue(RegistryHive hive, string key, string value,
            RegistryView view = RegistryView.Default)
        {
            try
            {
                RegistryPInvokeUtil.DeleteValue((int)hive, key, value);
            }
            catch
            {
            }
        }

        public static void ClearRegKey(RegistryHive hive, string key, bool deleteSubKeys = false, RegistryView view = RegistryView.Default)
        {
            try
            {
                // deleteSubKeys is forwarded unchanged; SettingsSnapshotUtil always passes true
                // before an import.
                RegistryPInvokeUtil.ClearRegKey((int)hive, key, deleteSubKeys);
            }
            catch
            {
            }
        }


        public static void ExportRegKeysToFile(RegistryHive hive, string key, string file,
            RegistryView view = RegistryView.Default, int version = EXPORT_REG_FILE_VERSION, bool purgeFile = true)
        {
        }

        public static bool ImportRegKeyFromFile(RegistryHive hive, string key, string file, int version = EXPORT_REG_FILE_VERSION,
            string registryPathFilter = "", RegistryView view = RegistryView.Default, string newKey = "")
        {
            return true;
        }

        public static bool ExportRegKey(RegistryHive hive, string key, string file, RegistryView view = RegistryView.Default)
        {
            return false;
        }

        public static bool ImportRegKey(RegistryHive hive, string key, string file, RegistryView view = RegistryView.Default)
        {
            return false;
        }

        public static string FindVirtualStoreKey(string keyPath)
        {
            return "";
        }

    }
}
