/*
 * Binds a native crypto helper that encrypts and decrypts text with a password, hashes a password,
 * and migrates an encrypted registry value. Every call takes the HandleRef-wrapped handle from
 * CVigilCrypto_new until CVigilCrypto_delete frees it.
 */
using System.Runtime.InteropServices;

namespace ATLSECURELib;

/// <summary>
/// Entry points of the native CVigilCrypto object in "vigilsecure". Instance calls pass the handle from
/// CVigilCrypto_new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class VigilCryptoPInvoke
{
    [DllImport("vigilsecure", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CVigilCrypto_new();
    [DllImport("vigilsecure", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilCrypto_delete([In, Out] HandleRef self);
    [DllImport("vigilsecure", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CVigilCrypto_EncryptUsingPassword([In, Out] HandleRef self, string strPassword, string strPlaintextData);
    [DllImport("vigilsecure", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CVigilCrypto_DecryptUsingPassword([In, Out] HandleRef self, string strPassword, string strEncryptedData);
    [DllImport("vigilsecure", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CVigilCrypto_HashPasswd([In, Out] HandleRef self, string strPassword);
    [DllImport("vigilsecure", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilCrypto_MigrateEncryptedRegValue([In, Out] HandleRef self, string strKey, string strValue);
}
