/*
 * Binds a native configuration importer and exporter. A handle from CVigilConf__new is given a
 * file name, an optional temp file name, an update window, and silent or version-check flags
 * before ExportConf or ImportConf runs. Neither of those calls returns a value, so the outcome is
 * read afterwards through get_Status and get_ErrorCode. ExtractRegistryFile writes to a separate
 * output path.
 */
using System.Runtime.InteropServices;

namespace ATLVIGILCONFLib;

/// <summary>
/// Entry points of the native CVigilConf object in "vigilconf". Instance calls pass the handle from
/// CVigilConf__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class VigilConfPInvoke
{
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CVigilConf__new();
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConf__delete([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CVigilConf__get_Filename([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConf__put_Filename([In, Out] HandleRef self, string newVal);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConf__ExportConf([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConf__ImportConf([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern eVigilConfStatus CVigilConf__get_Status([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern eVigilConfErrorCode CVigilConf__get_ErrorCode([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConf__put_UpdateHwnd([In, Out] HandleRef self, int newVal);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CVigilConf__get_TempFileName([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConf__put_TempFileName([In, Out] HandleRef self, string newVal);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConf__put_SilentMode([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CVigilConf__put_IgnoreVersionCheck([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CVigilConf__ExtractRegistryFile([In, Out] HandleRef self, string strOutputFile);
}
