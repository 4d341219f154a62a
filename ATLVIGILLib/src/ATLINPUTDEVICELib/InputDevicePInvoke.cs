/*
 * Binds a native input-device controller. After CInputDevice__new, a caller can set a listener
 * window and a settings location, and can start and stop the devices. The caller can also read the
 * device names as a Variant, and can get or set the current monitor and the direct-PTZ flag. Each
 * call takes the same HandleRef-wrapped handle until CInputDevice__delete frees it.
 */
using System.Runtime.InteropServices;
using Vigil.PInvoke.Common;

namespace ATLINPUTDEVICELib;

/// <summary>
/// Entry points of the native CInputDevice object in "vigilinputdevice". Instance calls pass the handle from
/// CInputDevice__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class InputDevicePInvoke
{
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CInputDevice__new();
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CInputDevice__delete([In, Out] HandleRef self);
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CInputDevice__GetDeviceNames([In, Out] HandleRef self);
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CInputDevice__StartDevices([In, Out] HandleRef self);
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CInputDevice__StopDevices([In, Out] HandleRef self);
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern long CInputDevice__get_ListenerHwnd([In, Out] HandleRef self);
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CInputDevice__put_ListenerHwnd([In, Out] HandleRef self, long newVal);
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CInputDevice__SetSettingsLocation([In, Out] HandleRef self, long KeyRoot, string KeyPath);
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CInputDevice__get_CurrentMonitor([In, Out] HandleRef self);
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CInputDevice__put_CurrentMonitor([In, Out] HandleRef self, int newVal);
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CInputDevice__get_UseDirectPTZ([In, Out] HandleRef self);
    [DllImport("vigilinputdevice", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CInputDevice__put_UseDirectPTZ([In, Out] HandleRef self, bool newVal);
}
