/*
 * Declares the flat C entry points of the native external-analytics client that
 * ExternalAnalyticsClient calls. Every declaration uses cdecl and ANSI strings. All of them except
 * the constructor take the object handle as a HandleRef first. Properties appear as get_/put_
 * pairs and the rest as single calls, so adding a member means adding a declaration here and a
 * forwarding member in the wrapper.
 */
using System.Runtime.InteropServices;

namespace ATLEXTERNALANALYTICSLib;

/// <summary>
/// Entry points of the native CExternalAnalyticsClient object in "vigilexternalanalytics". Instance calls pass the handle from
/// CExternalAnalyticsClient__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class ExternalAnalyticsClientPInvoke
{
    /// <summary>
    /// Returns the new object's address as a raw pointer with no HandleRef; every later call takes
    /// that address back as its self argument.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CExternalAnalyticsClient__new();
    /// <summary>
    /// Releases the native object behind self, so that handle must not be used after this call.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__delete([In, Out] HandleRef self);
    /// <summary>
    /// HandleRef keeps its managed wrapper reachable until the native call returns, so that owner
    /// cannot be finalized in the middle of a call.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CExternalAnalyticsClient__get_VigilCameraNumber([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_VigilCameraNumber([In, Out] HandleRef self, int newVal);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CExternalAnalyticsClient__get_HTTPPort([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_HTTPPort([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// bool returns and parameters use default marshalling as a 4-byte Win32 BOOL, so the native
    /// side must use a 4-byte type; any nonzero value reads as true.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__get_UseHTTPS([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_UseHTTPS([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CExternalAnalyticsClient__get_HTTPSPort([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_HTTPSPort([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// A returned char* is copied into a managed string and the native buffer is then released by
    /// the marshaller; a null pointer comes back as a null string.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CExternalAnalyticsClient__get_Username([In, Out] HandleRef self);
    /// <summary>
    /// String arguments are converted to a null-terminated ANSI copy that lives only for the
    /// duration of the call, so native code must copy it to keep it.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_Username([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// The password comes back as plain text through the same string marshalling as Username.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CExternalAnalyticsClient__get_Password([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_Password([In, Out] HandleRef self, string newVal);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__get_CollectCounters([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_CollectCounters([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__get_CollectStatistics([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_CollectStatistics([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__get_CollectedDataIsPrivate([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_CollectedDataIsPrivate([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__get_DiagnosticMode([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_DiagnosticMode([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CExternalAnalyticsClient__get_DataURL([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_DataURL([In, Out] HandleRef self, string newVal);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__get_DisplayCountersInVigil([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_DisplayCountersInVigil([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// The device type crosses as a plain int; conversion to the enum happens in the wrapper.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CExternalAnalyticsClient__get_DeviceType([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_DeviceType([In, Out] HandleRef self, int newVal);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CExternalAnalyticsClient__get_AlarmEventSendDelay([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_AlarmEventSendDelay([In, Out] HandleRef self, int newVal);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__get_UseUserSettings([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__put_UseUserSettings([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// RuleName goes as an ANSI string beside the int rule ID and the Silent BOOL.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__AddRuleMapping([In, Out] HandleRef self, int VigilRuleID, string RuleName, bool Silent);
    /// <summary>
    /// The window handle is declared as an int here, whereas StartVideoPlayer's window is a
    /// pointer-sized nint.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__StartEventListener([In, Out] HandleRef self, int ClientID, int NotificationHwnd);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__StopEventListener([In, Out] HandleRef self);
    /// <summary>
    /// Uses the same copy-and-release path for its returned string; the wrapper passes it on
    /// without parsing.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CExternalAnalyticsClient__GetNotificationData([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__IsEventListenerRunning([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__IsReceivingEvents([In, Out] HandleRef self);
    /// <summary>
    /// A null return matters here: the wrapper's GetRules turns it into false.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CExternalAnalyticsClient__GetRules([In, Out] HandleRef self);
    /// <summary>
    /// Type is the int value of eAnalyticsDeviceType.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__Initialize([In, Out] HandleRef self, int Type);
    /// <summary>
    /// nint is pointer-sized, so the window handle keeps its full width in a 64-bit process.
    /// </summary>
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__StartVideoPlayer([In, Out] HandleRef self, nint wndVideo);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CExternalAnalyticsClient__StopVideoPlayer([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__IsRecoveringCounterData([In, Out] HandleRef self);
    [DllImport("vigilexternalanalytics", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CExternalAnalyticsClient__IsOnboardLicenced([In, Out] HandleRef self);
}
