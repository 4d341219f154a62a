/*
 * Declares the C entry points of the native vigilrecorder library that act on a CMaster object.
 * Through them, managed code creates that object, reads hardware, drive and system details from
 * it, and triggers initialization, watchdog, reboot and shutdown actions. The class holds no state
 * of its own; everything lives behind the native pointer that CMaster__new returns. Callers wrap
 * that pointer in a HandleRef together with the managed object that owns it, and HandleRef keeps
 * that owner reachable until each call returns. Every declaration uses cdecl and ANSI marshalling,
 * so strings cross as single-byte char pointers in the system code page.
 */
using System.Runtime.InteropServices;
using Vigil.PInvoke.Common;

namespace ATLVIGILLib;

/// <summary>
/// Entry points of the native CMaster object in "vigilrecorder". Instance calls pass the handle from
/// CMaster__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class MasterPInvoke
{
    /// <summary>
    /// Hands back the raw pointer as a plain nint rather than a SafeHandle. The marshaller
    /// therefore never releases it, and nothing here tests it for zero, so releasing it is left to
    /// an explicit CMaster__delete call.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CMaster__new();
    /// <summary>
    /// Only the pointer value inside the HandleRef reaches native code. The managed nint is not
    /// cleared by this call, so the owner has to stop passing it once the call returns.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__delete([In, Out] HandleRef self);
    /// <summary>
    /// SetLastError keeps its default of false on every declaration here, so
    /// Marshal.GetLastPInvokeError carries no native error code after these calls. An int getter
    /// like this one can report trouble only through its return value.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_CameraCount([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_AudioChannelCount([In, Out] HandleRef self);
    /// <summary>
    /// The Variant struct from Vigil.PInvoke.Common is filled from the native return by value. Its
    /// managed layout has to match the native return type field for field, otherwise the fields are
    /// read back at the wrong offsets.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CMaster__AudioDevices([In, Out] HandleRef self);
    /// <summary>
    /// Enum returns marshal as the enum's underlying integer. A native value with no matching
    /// eLanlanexBoard member still comes back as that number cast to the enum, with no range check.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern eLanlanexBoard CMaster__get_DVRBoard([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_Banks([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_MaxFPSPerBank([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_MaxFPSHiResPerBank([In, Out] HandleRef self);
    /// <summary>
    /// A null native pointer comes back as a null string rather than an empty one, so callers of
    /// this and the other string getters have to handle null.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CMaster__get_AppPath([In, Out] HandleRef self);
    /// <summary>
    /// newVal is copied into a temporary ANSI buffer that exists only for the duration of the call.
    /// Characters the system code page cannot represent are best-fit mapped or turned into '?', so
    /// a non-ASCII path may reach native code altered.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__put_AppPath([In, Out] HandleRef self, string newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__CancelTestServerPushSettings([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CMaster__get_HardwareId([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CMaster__get_BoardRevisionId([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_OverlayBoard([In, Out] HandleRef self);
    /// <summary>
    /// Without a MarshalAs attribute, a bool return is read as a 4-byte Win32 BOOL. Any nonzero
    /// 32-bit value becomes true, and the native function has to return an int-sized value.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__get_TVOutBoard([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__get_VoiceBoard([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__get_VFSCacheError([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__get_IsOverlayLightInstalled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__get_IsHeraInstalled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CMaster__get_FPGARevID([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_MaxVCapChannels([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_CamerasPerBank([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_HikChannelCount([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CMaster__get_GUID([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__get_HikSupportNonRealTime([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__get_HikNonRealTime([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__FinishInitialize([In, Out] HandleRef self);
    /// <summary>
    /// Each ref long passes the address of the caller's 64-bit variable. The caller's starting
    /// values go in, and whatever native code writes there is what the caller sees afterward.
    /// bAsync travels as a 4-byte BOOL, like every bool parameter in this class.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__GetDriveFreeSpace([In, Out] HandleRef self, string strDrive, ref long freeBytes, ref long totalBytes, bool bAsync);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__GetVersion([In, Out] HandleRef self, int MinVersion);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__Initialize([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__IsDriveWriteable([In, Out] HandleRef self, string strDrive, bool Async);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_MaxMonitors([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_ExBanks([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_RegIPCameraCount([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_RegALCameraCount([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_HWCameraCount([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_Hik43xxCardSlotNum([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_MDITVOutNumbers([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_Hik43xxCardChannelTotalNum([In, Out] HandleRef self);
    /// <summary>
    /// Passing null for szCameraName sends a NULL pointer rather than an empty string, and the same
    /// holds for every string parameter here.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__LiveMonitor([In, Out] HandleRef self, int Channel, string szCameraName, int MonitorNumber, bool SaveMonitorState);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__LiveMonitorOSD([In, Out] HandleRef self, bool On, int Channel, string szCameraName, int MonitorNumber);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__get_IsV250AnalogUtilityRunning([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__put_IsV250AnalogUtilityRunning([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CMaster__get_WindowsVersion([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CMaster__get_Ram([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CMaster__get_CPUInfo([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CMaster__get_SerialNo([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CMaster__get_ModelNo([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__Reboot([In, Out] HandleRef self, bool ShutDown);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__RefreshDrives([In, Out] HandleRef self, bool Async);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__ResetWatchdog([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__SetUserLoginEvent([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__Shutdown([In, Out] HandleRef self, bool pbDisableWatchdog);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__StopWatchdog([In, Out] HandleRef self);
    /// <summary>
    /// strPassword is copied into a plain ANSI buffer for the call. For sErrorDesc, the native side
    /// writes a char pointer into the out slot, and the marshaller turns it into a string and then
    /// frees that pointer. A NULL written there yields null, and the buffer has to come from an
    /// allocator the marshaller can free.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CMaster__TestServerPushSettings([In, Out] HandleRef self, string strPath, string strUserName, string strPassword, int Timeout, out string sErrorDesc);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CMaster__TestWatchdog([In, Out] HandleRef self);
}
