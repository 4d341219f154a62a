/*
 * Declares the native remote viewer's entry points for platform invoke. After CRemoteViewer__new,
 * each accessor and Disconnect takes an EnumIPDaemon value beside the handle, so every setting is
 * read and written per member of that enum. The two callback calls take only the handle. bool
 * results and arguments use the default marshalling, a 4-byte Win32 BOOL.
 */
using System.Runtime.InteropServices;

namespace ATLVIGILLib;

/// <summary>
/// Entry points of the native CRemoteViewer object in "vigilrecorder". Instance calls pass the handle from
/// CRemoteViewer__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class RemoteViewerPInvoke
{
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CRemoteViewer__new();
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRemoteViewer__delete([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRemoteViewer__get_LocalPort([In, Out] HandleRef self, EnumIPDaemon eIpd);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRemoteViewer__put_LocalPort([In, Out] HandleRef self, EnumIPDaemon eIpd, int newValue);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRemoteViewer__get_Listening([In, Out] HandleRef self, EnumIPDaemon eIpd);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRemoteViewer__put_Listening([In, Out] HandleRef self, EnumIPDaemon eIpd, bool newValue);
    /// <summary>
    /// cfg is a C# long and is marshalled as a 64-bit integer. The MessageWindow value below is
    /// passed the same way.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRemoteViewer__get_SessionInfo([In, Out] HandleRef self, EnumIPDaemon nType, long cfg);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRemoteViewer__Disconnect([In, Out] HandleRef self, EnumIPDaemon eIpd, int nConnectionId);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRemoteViewer__put_MaxConnections([In, Out] HandleRef self, EnumIPDaemon eIpd, int newValue);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRemoteViewer__put_MessageWindow([In, Out] HandleRef self, EnumIPDaemon eIpd, long newValue);
    /// <summary>
    /// The marshaller turns the delegate into a native function pointer that stays valid only while
    /// the delegate object is alive. The caller must therefore hold a reference to it until
    /// ResetConnectionRequestCallback has run.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRemoteViewer__RegisterConnectionRequestCallback([In, Out] HandleRef self, ConnectionRequestDelegate ConnectionRequestHandle);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRemoteViewer__ResetConnectionRequestCallback([In, Out] HandleRef self);
}
