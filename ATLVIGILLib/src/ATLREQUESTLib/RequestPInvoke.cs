/*
 * Binds a native request builder. A handle from CRequest_new holds a server command, an encryption
 * flag and key-value parameters added by AddParam. It gives the request back as text through
 * CRequest_Data or as a raw compressed buffer through CompressedDataEx. CommandString and
 * CommandEnum convert between the string and integer forms of a command.
 */
using System.Runtime.InteropServices;

namespace ATLREQUESTLib;

/// <summary>
/// Entry points of the native CRequest object in "vigilrequest". Instance calls pass the handle from
/// CRequest_new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class RequestPInvoke
{
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CRequest_new();
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRequest_delete([In, Out] HandleRef self);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRequest_CommandString([In, Out] HandleRef self, int commandEnum);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRequest_CommandEnum([In, Out] HandleRef self, string commandString);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRequest_get_ServerCommand([In, Out] HandleRef self);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRequest_put_ServerCommand([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRequest_get_EncryptData([In, Out] HandleRef self);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRequest_put_EncryptData([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRequest_Data([In, Out] HandleRef self);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRequest_AddParam([In, Out] HandleRef self, string key, string newVal);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CRequest_CompressedDataEx([In, Out] HandleRef self, ref int length, int nCompressionLevel);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRequest_ReleaseMemory([In, Out] HandleRef self, nint arrRawBytes);
    [DllImport("vigilrequest", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRequest_InitRowDataHashTable([In, Out] HandleRef self, int size);
}
