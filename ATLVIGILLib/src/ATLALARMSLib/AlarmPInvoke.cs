/*
 * Declares the C exports that create, free and read or write fields of a native alarm object, all
 * bound with the C calling convention and ANSI string marshalling. A caller gets a handle from
 * CAlarm__new, wraps it in a HandleRef for each later call, and ends with CAlarm__delete. The
 * getter and setter pairs then move one value at a time across the boundary.
 */
using System.Runtime.InteropServices;

namespace ATLALARMSLib;

/// <summary>
/// Entry points of the native CAlarm object in "vigilalarms". Instance calls pass the handle from
/// CAlarm__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class AlarmPInvoke
{
    /// <summary>
    /// Returns the raw native pointer as nint. Nothing in this class frees it, so the caller owns
    /// it until it is passed to CAlarm__delete.
    /// </summary>
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CAlarm__new();
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAlarm__delete([In, Out] HandleRef self);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CAlarm__get_CameraNumbers([In, Out] HandleRef self);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAlarm__put_CameraNumbers([In, Out] HandleRef self, string newVal);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CAlarm__get_AlarmType([In, Out] HandleRef self);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAlarm__put_AlarmType([In, Out] HandleRef self, int newVal);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CAlarm__get_AlarmInput([In, Out] HandleRef self);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAlarm__put_AlarmInput([In, Out] HandleRef self, int newVal);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern long CAlarm__get_StartTime([In, Out] HandleRef self);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAlarm__put_StartTime([In, Out] HandleRef self, long newVal);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern long CAlarm__get_EndTime([In, Out] HandleRef self);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAlarm__put_EndTime([In, Out] HandleRef self, long newVal);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CAlarm__get_Acknowledged([In, Out] HandleRef self);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAlarm__put_Acknowledged([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CAlarm__get_Key([In, Out] HandleRef self);
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CAlarm__get_VARuleID([In, Out] HandleRef self);
}
