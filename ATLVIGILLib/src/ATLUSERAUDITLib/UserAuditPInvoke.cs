using System.Runtime.InteropServices;

namespace ATLUSERAUDITLib;

/// <summary>
/// Entry points of the native UserAudit object in "vigiluseraudit". Instance calls pass the handle from
/// UserAudit_new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class UserAuditPInvoke
{
    [DllImport("vigiluseraudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint UserAudit_new();
    [DllImport("vigiluseraudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void UserAudit_delete([In, Out] HandleRef self);
    [DllImport("vigiluseraudit", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void UserAudit_UserEvent([In, Out] HandleRef self, string bstrGuid, string bstrUser, string bstrEvent, string bstrDetailsInfo, string bstrDetailsInfoType);
}
