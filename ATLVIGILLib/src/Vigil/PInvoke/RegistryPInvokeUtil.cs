/*
 * Normalizes registry key paths and forwards reads, writes and deletions to the native CRegistry
 * functions. Every public method except PreProcessKey first passes the key through PreProcessKey,
 * which strips one known vendor prefix and leaves exactly one trailing backslash. As a result, the
 * native side gets keys relative to the vendor root. Results are adapted on the way back: null
 * strings become the caller's default, integer flags become bools, multi-string values travel as
 * Base64 of NUL-joined ASCII text, and sub-key lists are decoded from a Variant.
 */
namespace Vigil.PInvoke;

using global::Vigil.PInvoke.Common;

using System;
using System.Linq;
using System.Text;

public static class RegistryPInvokeUtil
{
    /// <summary>
    /// Entries must be upper case, because PreProcessKey compares them against key.ToUpper(); a
    /// mixed-case entry would never match.
    /// </summary>
    public static readonly string[] PrefixList = new string[]
    {
        @"SOFTWARE\WOW6432NODE\ZENLELIX TECH\",
        @"SOFTWARE\ZENLELIX TECH\",
        // The server names the same keys under the vendor's other spelling too.
        @"SOFTWARE\WOW6432NODE\ZENLEBEX\",
        @"SOFTWARE\ZENLEBEX\"
    };


    /// <summary>
    /// A null key throws NullReferenceException at the ToUpper call inside the loop.
    /// </summary>
    public static string PreProcessKey(string key)
    {
        string safeKey = key;

        // Remove the vendor's SOFTWARE\[WOW6432NODE\] prefix from key
        foreach (string prefix in PrefixList)
        {
            // Matching uses the upper-cased key, but Substring cuts the original key. So a key
            // written in lower case still matches, and the remainder keeps the caller's casing.
            if (safeKey.ToUpper().StartsWith(prefix))
            {
                safeKey = safeKey.Substring(prefix.Length);
                // Only one prefix is removed: the first one, in list order, that matches.
                break;
            }
        }

        if (safeKey != null)
        {
            // Example: @"SOFTWARE\Zenlelix Tech\Server\\" becomes @"Server\". Trailing backslashes
            // are trimmed first and then exactly one is added back.
            safeKey = safeKey.TrimEnd('\\');
            safeKey += @"\";
        }

        return safeKey ?? "";
    }

    public static string ReadStringValue(int hive, string key, string valueName, string defaultValue)
    {
        key = PreProcessKey(key);
        // If the native call returns null, the caller's default is used.
        return CRegistry.CRegistry__ReadStringValue(hive, key, valueName, defaultValue) ?? defaultValue;
    }

    public static string[] ReadMultiStringValue(int hive, string key, string valueName, string[] defaultValue)
    {
        key = PreProcessKey(key);
        // For example, {"a","b"} is joined to "a\0b", whose ASCII bytes 61 00 62 encode to "YQBi".
        // A null or empty default encodes to "". Characters outside ASCII become '?' under ASCII
        // encoding.
        string defaultValueEncoded = string.Join('\0', defaultValue ?? new string[0]);
        defaultValueEncoded = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(defaultValueEncoded));
        string valueEncoded = CRegistry.CRegistry__ReadMultiStringValue(hive, key, valueName, defaultValueEncoded);
        // The native call must return valid Base64; a null result makes Convert.FromBase64String
        // throw ArgumentNullException.
        string value = System.Text.Encoding.ASCII.GetString(Convert.FromBase64String(valueEncoded));
        // An empty decoded string splits into an array holding one empty string, not an empty
        // array.
        return value?.Split('\0') ?? new string[0];
    }

    public static string ReadEncryptedStringValue(int hive, string key, string valueName, string defaultValue)
    {
        key = PreProcessKey(key);
        return CRegistry.CRegistry__ReadEncryptedStringValue(hive, key, valueName, defaultValue) ?? defaultValue;
    }

    public static int ReadIntValue(int hive, string key, string valueName, int defaultValue)
    {
        key = PreProcessKey(key);
        return CRegistry.CRegistry__ReadIntValue(hive, key, valueName, defaultValue);
    }

    public static bool ReadBoolValue(int hive, string key, string valueName, bool defaultValue)
    {
        key = PreProcessKey(key);
        // Any non-zero native result counts as true.
        return 0 != CRegistry.CRegistry__ReadBoolValue(hive, key, valueName, defaultValue ? 1 : 0);
    }

    public static void WriteStringValue(int hive, string key, string valueName, string value)
    {
        key = PreProcessKey(key);
        // A null value is written as an empty string.
        CRegistry.CRegistry__WriteStringValue(hive, key, valueName, value ?? "");
    }

    public static void WriteEncryptedStringValue(int hive, string key, string valueName, string value)
    {
        key = PreProcessKey(key);
        CRegistry.CRegistry__WriteEncryptedStringValue(hive, key, valueName, value);
    }

    public static void WriteIntValue(int hive, string key, string valueName, int value)
    {
        key = PreProcessKey(key);
        CRegistry.CRegistry__WriteIntValue(hive, key, valueName, value);
    }

    public static void WriteBoolValue(int hive, string key, string valueName, bool value)
    {
        key = PreProcessKey(key);
        CRegistry.CRegistry__WriteBoolValue(hive, key, valueName, value ? 1 : 0);
    }

    public static string[] GetSubKeyNames(int hive, string key)
    {
        key = PreProcessKey(key);
        Variant value = CRegistry.CRegistry__GetSubKeyNames(hive, key);
        VariantEnum value1, value2;
        // The two out values are discarded. Any result that is not a string[] becomes an empty
        // array.
        return (VariantSerializer.Deserialize(value, out value1, out value2) as string[]) ?? new string[0];
    }

    public static bool KeyExists(int hive, string key)
    {
        key = PreProcessKey(key);
        // Any non-zero native result means the key exists.
        return CRegistry.CRegistry__KeyExists(hive, key) != 0;
    }

    public static void DeleteKey(int hive, string key)
    {
        key = PreProcessKey(key);
        CRegistry.CRegistry__DeleteKey(hive, key);
    }

    public static void DeleteValue(int hive, string key, string value)
    {
        key = PreProcessKey(key);
        CRegistry.CRegistry__DeleteValue(hive, key, value);
    }

    public static void ClearRegKey(int hive, string key, bool bDeleteSubKeys)
    {
        key = PreProcessKey(key);
        // The flag crosses as 1 or 0.
        CRegistry.CRegistry__ClearRegKey(hive, key, bDeleteSubKeys ? 1 : 0);
    }
}
