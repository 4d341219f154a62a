/*
 * Binds the exports of a native audit logger. A handle from CAudit_new carries a source name set
 * through CAudit_SetSource and takes entries through CAudit_AddEntry. It also exposes error
 * acknowledgement through a query call and an acknowledge-all call, and it is freed with
 * CAudit_delete.
 */
using System.Runtime.InteropServices;

namespace ATLAUDITLib;

/// <summary>
/// Entry points of the native CAudit object in "vigilaudit". Instance calls pass the handle from
/// CAudit_new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class AuditPInvoke
{
    [DllImport("vigilaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CAudit_new();
    [DllImport("vigilaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudit_delete([In, Out] HandleRef self);
    [DllImport("vigilaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CAudit_GetSource([In, Out] HandleRef self);
    [DllImport("vigilaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudit_SetSource([In, Out] HandleRef self, string newVal);
    [DllImport("vigilaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudit_AcknowledgeAllErrors([In, Out] HandleRef self);
    [DllImport("vigilaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudit_AddEntry([In, Out] HandleRef self, string sMessage, int nErrorLevel, string sFunctionName, string sState, long ErrorCode, string sErrorDescription, string sRemoteIP, bool bSuppressEventLog);
    [DllImport("vigilaudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CAudit_HasUnacknowledgedErrors([In, Out] HandleRef self);
}
