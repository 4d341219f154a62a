/*
 * Declares the native profiler's entry points for platform invoke. CProfiler__new returns the
 * handle as an nint, and the caller wraps it in a HandleRef for every later call, including
 * CProfiler__delete. HandleRef keeps its wrapper object reachable until the native call returns,
 * so that owner cannot be finalized mid-call.
 */
using System.Runtime.InteropServices;

namespace ATLVIGILLib;

/// <summary>
/// Entry points of the native CProfiler object in "vigilrecorder". Instance calls pass the handle from
/// CProfiler__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class ProfilerPInvoke
{
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CProfiler__new();
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CProfiler__delete([In, Out] HandleRef self);
    /// <summary>
    /// Each getter returns its reading as an ANSI string, not a number, so a caller that needs a
    /// number must parse it. The text's format is set on the native side.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CProfiler__get_CPU([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CProfiler__get_MemUsage([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CProfiler__get_MemTotal([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CProfiler__get_VigilPrivateBytes([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CProfiler__get_VigilVirtualBytes([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CProfiler__get_VigilHandleCount([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CProfiler__get_VigilThreadCount([In, Out] HandleRef self);
}
