/*
 * Declares the native connection object's entry points for platform invoke. Create the object with
 * CVigilConnect__new, pass its handle wrapped in a HandleRef to the property, Start, Stop and test
 * calls, then release it with CVigilConnect__delete. Because of CharSet.Ansi, strings go out as
 * ANSI char pointers, so characters outside the system code page can be replaced during
 * conversion.
 */
using System.Runtime.InteropServices;

namespace ATLVIGILLib;

/// <summary>
/// Entry points of the native CVigilConnect object in "vigilrecorder". Instance calls pass the handle from
/// CVigilConnect__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class VigilConnectPInvoke
{
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CVigilConnect__new();
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConnect__delete([In, Out] HandleRef self);
    /// <summary>
    /// The status window travels as an nint handle in both directions, so get and put pass the same
    /// pointer-sized width on each platform.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CVigilConnect__get_StatusWnd([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConnect__put_StatusWnd([In, Out] HandleRef self, nint newVal);
    /// <summary>
    /// bool results use the default 4-byte Win32 BOOL marshalling.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CVigilConnect__get_IsSupportUPnP([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CVigilConnect__get_IsUpdating([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CVigilConnect__get_GetStatus([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConnect__Start([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConnect__Stop([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CVigilConnect__UpdateUPNP([In, Out] HandleRef self);
    /// <summary>
    /// TestVIGILConnect returns an int from the call itself. TestVigilConnectAsync below returns
    /// void, so no outcome comes back through that call.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CVigilConnect__TestVIGILConnect([In, Out] HandleRef self, string aliasName);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConnect__TestVigilConnectAsync([In, Out] HandleRef self, string aliasName);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConnect__ReportInformation([In, Out] HandleRef self);
}
