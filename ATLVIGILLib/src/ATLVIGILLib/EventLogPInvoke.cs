using System.Runtime.InteropServices;

namespace ATLVIGILLib;

/// <summary>
/// Entry points of the native CEventLog object in "vigilrecorder". Instance calls pass the handle from
/// CEventLog__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class EventLogPInvoke
{
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CEventLog__LogItem([In, Out] HandleRef self, string bstrMessage, int nCategory, int nEventID);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CEventLog__new();
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CEventLog__delete([In, Out] HandleRef self);
}
