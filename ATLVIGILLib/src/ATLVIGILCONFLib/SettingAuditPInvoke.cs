/*
 * Binds a native setting-audit object. Its handle carries the identity behind a change: user name,
 * login session, source, remote host and a relay-server flag. TakeSnapshot and DeleteSnapshot
 * manage a snapshot held inside that object, and AuditSettingChange returns a tagThreadRestart
 * value by value. CSettingAudit__new creates the handle and CSettingAudit__delete frees it.
 */
using System.Runtime.InteropServices;

namespace ATLVIGILCONFLib;

/// <summary>
/// Entry points of the native CSettingAudit object in "vigilconf". Instance calls pass the handle from
/// CSettingAudit__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class SettingAuditPInvoke
{
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CSettingAudit__new();
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettingAudit__delete([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettingAudit__get_UserName([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettingAudit__put_UserName([In, Out] HandleRef self, string newVal);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettingAudit__get_LoginSessionID([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettingAudit__put_LoginSessionID([In, Out] HandleRef self, string newVal);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettingAudit__get_Source([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettingAudit__put_Source([In, Out] HandleRef self, string newVal);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettingAudit__get_RemoteHost([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettingAudit__put_RemoteHost([In, Out] HandleRef self, string newVal);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettingAudit__get_IsFromRelayServer([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettingAudit__put_IsFromRelayServer([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern tagThreadRestart CSettingAudit__AuditSettingChange([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettingAudit__DeleteSnapshot([In, Out] HandleRef self);
    [DllImport("vigilconf", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettingAudit__TakeSnapshot([In, Out] HandleRef self);
}
