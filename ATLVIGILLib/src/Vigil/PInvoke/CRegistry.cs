/*
 * Declares the native registry helper's entry points for platform invoke. Unlike the other
 * wrappers it has no object handle; each call names its hive and key itself. Flags cross as int
 * rather than bool: ReadBoolValue and KeyExists return an int, and the Bool writes and ClearRegKey
 * take an int. Callers convert with != 0 on the way in and with ? 1 : 0 on the way out. Each Read
 * call takes a default value of the same type as its result.
 */
using System.Runtime.InteropServices;
using Vigil.PInvoke.Common;

namespace Vigil.PInvoke;

/// <summary>
/// The native registry store in "vigilregistry": hive is a Win32 HKEY value (RegistryHive), key is
/// relative to the vendor key and ends with one backslash; returned strings are malloc'd copies.
/// </summary>
public static class CRegistry
{
    /// <summary>
    /// hive is an int, so a RegistryHive value needs an explicit cast such as
    /// (int)RegistryHive.LocalMachine. That enum's values fit in int.
    /// </summary>
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRegistry__ReadStringValue(int hive, string key, string valueName, string defaultValue);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRegistry__ReadMultiStringValue(int hive, string key, string valueName, string defaultValueEncoded);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRegistry__ReadEncryptedStringValue(int hive, string key, string valueName, string defaultValue);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRegistry__ReadIntValue(int hive, string key, string valueName, int defaultValue);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRegistry__ReadBoolValue(int hive, string key, string valueName, int defaultValue);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRegistry__WriteStringValue(int hive, string key, string valueName, string newVal);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRegistry__WriteEncryptedStringValue(int hive, string key, string valueName, string newVal);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRegistry__WriteIntValue(int hive, string key, string valueName, int newVal);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRegistry__WriteBoolValue(int hive, string key, string valueName, int newVal);
    /// <summary>
    /// GetSubKeyNames returns the Variant struct by value. Its vt field holds a VariantEnum code
    /// telling what the payload is.
    /// </summary>
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CRegistry__GetSubKeyNames(int hive, string key);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRegistry__KeyExists(int hive, string key);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRegistry__DeleteKey(int hive, string key);
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRegistry__DeleteValue(int hive, string key, string valueName);
    /// <summary>
    /// bDeleteSubKeys is an int flag, like the flags of the Bool calls above.
    /// </summary>
    [DllImport("vigilregistry", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRegistry__ClearRegKey(int hive, string key, int bDeleteSubKeys);
}
