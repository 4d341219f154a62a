/*
 * Binds three cdecl exports of the native vigilrecorder library with ANSI strings. CLogger__new
 * returns a native handle, and the other two functions take it wrapped in a HandleRef, which keeps
 * the wrapper object alive during the call.
 */
using System.Runtime.InteropServices;

namespace ATLVIGILLib;

public static class LoggerPInvoke
{
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl,CharSet=CharSet.Ansi)]
    public static extern nint CLogger__new();

    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CLogger__delete([In, Out] HandleRef self);

    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CLogger__LogItem([In, Out] HandleRef self, string bstrItem, string bstrIP);
}
