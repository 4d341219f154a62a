using System.Runtime.InteropServices;

namespace ATLALARMSLib;

/// <summary>
/// Entry points of the native CAlarmManager object in "vigilalarms". Instance calls pass the handle from
/// CAlarmManager__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class AlarmManagerPInvoke
{
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CAlarmManager__new();
    [DllImport("vigilalarms", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAlarmManager__delete([In, Out] HandleRef self);
}
