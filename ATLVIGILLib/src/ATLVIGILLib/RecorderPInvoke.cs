/*
 * Declares the C entry points of vigilrecorder that act on a CRecorder object: recording control
 * and status, motion settings, on-screen text, zoom and wide-angle view settings, digital inputs
 * and outputs, analog output multiplexing, and live rendering into caller windows. Many settings
 * come as separate get_ and put_ calls keyed by a channel index, with no managed caching between
 * them, so every read goes to native code. Each instance call is cdecl with ANSI strings and takes
 * the HandleRef-wrapped CRecorder__new pointer first. Window, renderer and alarm-manager handles
 * cross as nint, unchanged and without ownership handling.
 */
using System.Runtime.InteropServices;
using Vigil.PInvoke.Common;

namespace ATLVIGILLib;

/// <summary>
/// Entry points of the native CRecorder object in "vigilrecorder". Instance calls pass the handle from
/// CRecorder__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class RecorderPInvoke
{
    /// <summary>
    /// The double return needs no conversion because double is blittable. Channel and mode are two
    /// separate 32-bit ints, and put_RecordSpeed takes them in the same order before the new value.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern double CRecorder__get_RecordSpeed([In, Out] HandleRef self, int Channel, int mode);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_RecordSpeed([In, Out] HandleRef self, int Channel, int mode, double newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_HICAPLiveShowCaption([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_HICAPLiveShowCaption([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// The result is returned by value into the shared Variant struct, so its layout has to match
    /// the native return type. The same rule holds for get_DOStatus, get_ActiveCameras and
    /// StillShot.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CRecorder__get_DIAlarmStatus([In, Out] HandleRef self);
    /// <summary>
    /// A window handle is carried as a plain nint in both directions. The marshaller neither
    /// validates it nor tracks the window, so nothing here notices if the window it names is
    /// destroyed.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CRecorder__get_DIhWnd([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_DIhWnd([In, Out] HandleRef self, nint newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CRecorder__get_DOStatus([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CRecorder__get_RecorderStatusWindow([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_RecorderStatusWindow([In, Out] HandleRef self, nint newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_HICAPShowStatus([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_HICAPShowStatus([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// EnumPartitionType crosses as its underlying integer, so the native side receives whatever
    /// number the enum value holds, including values outside its named members.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRecorder__get_OldestFootage([In, Out] HandleRef self, EnumPartitionType partitionType);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRecorder__get_NewestFootage([In, Out] HandleRef self, EnumPartitionType partitionType);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRecorder__get_OldestUnAcknowledgedError([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CRecorder__get_ActiveCameras([In, Out] HandleRef self, bool ignoreIpcameras);
    /// <summary>
    /// The alarm manager comes back as a raw pointer in an nint, with no wrapper and no release
    /// call here, so its lifetime is whatever the native side gives it.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CRecorder__get_AlarmManager([In, Out] HandleRef self);
    /// <summary>
    /// bArg, like every bool parameter in this class, is marshalled as a 4-byte Win32 BOOL: true
    /// becomes 1 and false becomes 0.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRecorder__get_DigitalInputs([In, Out] HandleRef self, bool bArg);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRecorder__get_DigitalOutputs([In, Out] HandleRef self, bool bArg);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_HasPolled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRecorder__get_CaptureResolution([In, Out] HandleRef self, int Channel);
    /// <summary>
    /// Each call returns a new managed string, so repeated polling allocates every time. Comparing
    /// two results needs string equality, not reference equality.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRecorder__GetMotion([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__AdjustRecordingToDefaultFPS([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__AdjustRecordingToMaxFPS([In, Out] HandleRef self, int Channel);
    /// <summary>
    /// Shape and OutputType are passed as their enums' underlying integers, so the managed enum
    /// definitions have to keep the same numeric values as the native ones.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__ChangeAnalogOutMultiplexerShape([In, Out] HandleRef self, int MonitorNumber, eAnalogMultiplexerShapes Shape, eAnalogMultiplexerOutputType OutputType);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__ChannelActive([In, Out] HandleRef self, int nChannel, bool bActive);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__ChannelForceRecord([In, Out] HandleRef self, int Channel, bool Active);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__ClearAnalogOutMultiplexerChannel([In, Out] HandleRef self, int MonitorNumber, int MultiplexerChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__CloseCentralStationChannel([In, Out] HandleRef self, int Channel);
    /// <summary>
    /// WaitForCompletion is passed as a 4-byte BOOL. The call returns void, so callers learn
    /// nothing about the close from its result.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__CloseChannelFile([In, Out] HandleRef self, int Channel, bool WaitForCompletion);
    /// <summary>
    /// WithZoom travels as a 4-byte BOOL after the Cam index. Nothing comes back through this
    /// declaration.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__CopyImageToClipboard([In, Out] HandleRef self, int Cam, bool WithZoom);
    /// <summary>
    /// CreateCentralStationChannel and CloseCentralStationChannel report their outcome only as a
    /// 4-byte BOOL, with no error code alongside it.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__CreateCentralStationChannel([In, Out] HandleRef self);
    /// <summary>
    /// pSettings2 is passed by reference, so native code receives a pointer to the caller's
    /// AlarmAlertSettings, and what it writes there is visible after the call. If the struct is
    /// blittable, the caller's memory is pinned and written directly; otherwise the marshaller
    /// copies it in and back.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__GetDigitalInputSettings([In, Out] HandleRef self, int AlarmInput, ref AlarmAlertSettings pSettings2);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRecorder__GetZoomRatio([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__GotoPreset([In, Out] HandleRef self, int Channel, int Preset);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__HICAPLiveRepaint([In, Out] HandleRef self, int Cam);
    /// <summary>
    /// hWnd and pRenderer travel as raw pointer-sized values with no marshalling. The four layer
    /// numbers are plain 32-bit ints passed after Cam in the declared order, so swapping two of
    /// them at a call site compiles but reaches native code swapped.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__HICAPLiveViewer([In, Out] HandleRef self, int Cam, nint hWnd, nint pRenderer, int nVideoLayer, int nVideoSrcLayer, int nMiscLayer, int nMotionAlarmLayer);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__IsChannelCapturing([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__IsChannelRecording([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__LoadDigitalPTZSettings([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__LoadSchedules([In, Out] HandleRef self, int Cam);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__MotionAlarmed([In, Out] HandleRef self, int Cam);
    /// <summary>
    /// Interval and Sensitivity go in as ints, and the result comes back as a string converted from
    /// ANSI. A null result becomes a null string.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRecorder__MotionStatus([In, Out] HandleRef self, int Interval, int Sensitivity);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__OSDAddString([In, Out] HandleRef self, int Channel, string strFrameText);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__OSDClear([In, Out] HandleRef self, int Channel, bool ClearCaption);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRecorder__OSDGetConcatenatedString([In, Out] HandleRef self, int Channel);
    /// <summary>
    /// Both out ints pass the addresses of the caller's variables. The marshaller does not check
    /// that native code wrote them, so if it did not, the caller sees whatever those variables
    /// already held.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__OSDGetOffsets([In, Out] HandleRef self, int Channel, out int pnXOffset, out int pnYOffset);
    /// <summary>
    /// strFontName is copied to a temporary ANSI buffer. The seven ints follow Channel in the
    /// declared order, all as 32-bit values, with BackColor and FontColor passed without any colour
    /// conversion.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__OSDSetConfig([In, Out] HandleRef self, int Channel, int DwellTime, int NumLines, string strFontName, int FontSize, int BackColor, int FontColor, int FontWeight);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__OSDSetFixedCaption([In, Out] HandleRef self, int Channel, string strCaption);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__OSDSetOffsets([In, Out] HandleRef self, int Channel, int XOffset, int YOffset);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__OverrideFrameRate([In, Out] HandleRef self, int nChannel, bool newValue);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__PanaCtrl([In, Out] HandleRef self, int Channel, int PositionX, int PositionY, bool CtrlEnable);
    /// <summary>
    /// The four rectangle ints follow bZoom in left, top, right, bottom order. They are passed
    /// exactly as given, with no managed check that left is below right or top below bottom.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__PutZoom([In, Out] HandleRef self, int nCam, bool bZoom, int nLeft, int nTop, int nRight, int nBottom);
    /// <summary>
    /// Both Variants are passed by value, so native code works on copies, and changes it makes to
    /// them do not flow back to the caller's structs.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__QueryDIOHealth([In, Out] HandleRef self, Variant inVDI, Variant inVDO);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__ReFresh([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__ReinitializeMotionAlarm([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__ResetDigitalPTZ([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__SaveDigitalPTZSettings([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__SetAnalogOutMultiplexerCamera([In, Out] HandleRef self, int MonitorNumber, int Channel, int MultiplexerChannel);
    /// <summary>
    /// strRemoteHost and strUsername may be null, which sends NULL pointers. Mode crosses as the
    /// underlying integer of eDOTriggerMode.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__SetDO([In, Out] HandleRef self, int Relay, bool Close, eDOTriggerMode Mode, bool Pulse, string strRemoteHost, string strUsername);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__SetPreset([In, Out] HandleRef self, int Channel, int Preset);
    /// <summary>
    /// StartRecorder and StopRecorder take only the handle and return void, so neither call's
    /// result can show whether it succeeded.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__StartRecorder([In, Out] HandleRef self);
    /// <summary>
    /// nQuality is an int passed through unchanged with no managed range check. The result comes
    /// back in the returned Variant struct.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CRecorder__StillShot([In, Out] HandleRef self, int Channel, bool OverlayText, int nQuality);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__StopAnalogOutMultiplexerChannel([In, Out] HandleRef self, int MonitorNumber, int MultiplexerChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__StopRecorder([In, Out] HandleRef self);
    /// <summary>
    /// The status comes back as a raw int rather than an enum, so its meaning is defined only on
    /// the native side.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRecorder__ThreadRunningStatus([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__VATest([In, Out] HandleRef self, int Channel, bool Test);
    /// <summary>
    /// Creates the native recorder and returns its raw pointer as an nint. The marshaller never
    /// frees it, so CRecorder__delete, called through a HandleRef, is the only release path
    /// declared here.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CRecorder__new();
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__delete([In, Out] HandleRef self);
    /// <summary>
    /// Enum returns such as eRecordStatus and eChannelRecordMode arrive as the underlying integer
    /// cast to the enum, with no check that the value names a defined member.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern eRecordStatus CRecorder__get_RecordingStatus([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern eChannelRecordMode CRecorder__get_RecordModeForDisplay([In, Out] HandleRef self, int nChannel);
    /// <summary>
    /// ClientImageSize and ClientCompRatio each come as a get_ and put_ pair keyed by nChannel. The
    /// setter takes the new value as its last argument, after the channel.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRecorder__get_ClientImageSize([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_ClientImageSize([In, Out] HandleRef self, int nChannel, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRecorder__get_ClientCompRatio([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_ClientCompRatio([In, Out] HandleRef self, int nChannel, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_MotionSet([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_MotionSet([In, Out] HandleRef self, int nChannel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_ShowMotion([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_ShowMotion([In, Out] HandleRef self, int nChannel, bool newVal);
    /// <summary>
    /// The mask Variant is passed by value, like those in QueryDIOHealth, so native changes to it
    /// never reach the caller's struct.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_MotionMask([In, Out] HandleRef self, int nChannel, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_MotionSensitivity([In, Out] HandleRef self, int nChannel, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_MotionTriggerBlocks([In, Out] HandleRef self, int nChannel, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRecorder__get_OSDFontSize([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRecorder__get_OSDTop([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_ShowHicapFrames([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_ShowHicapFrames([In, Out] HandleRef self, int nChannel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_ShowAnalogOutMultiplexerOSD([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_ShowAnalogOutMultiplexerOSD([In, Out] HandleRef self, int nChannel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_ShowMotionAlarm([In, Out] HandleRef self, int nChannel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_PreviewMode([In, Out] HandleRef self, int nChannel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_HasRendered([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_IsChannelSignalLoss([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_VAEnabled([In, Out] HandleRef self, int nChannel);
    /// <summary>
    /// VADiagnoseSettings is returned by value, so its managed layout has to match the native
    /// return type. The setter below instead takes it by ref, which passes a pointer to the
    /// caller's struct rather than a copy, so native code can also write into it.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern VADiagnoseSettings CRecorder__get_VADiagnose([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_VADiagnose([In, Out] HandleRef self, int nChannel, ref VADiagnoseSettings newVal);
    /// <summary>
    /// eViewMode crosses as its underlying integer in both directions, so the getter can return a
    /// number the managed enum does not name.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern eViewMode CRecorder__get_WideAngleCtrl([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_WideAngleCtrl([In, Out] HandleRef self, int nChannel, eViewMode newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_IsWideAngleCam([In, Out] HandleRef self, int nChannel);
    /// <summary>
    /// ViewDegreeVal is a plain int in both directions, and no range is enforced on the managed
    /// side before put_ViewDegreeVal sends it.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CRecorder__get_ViewDegreeVal([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_ViewDegreeVal([In, Out] HandleRef self, int nChannel, int newVal);
    /// <summary>
    /// ePanoDisplayType is sent as its underlying integer, so the managed and native enum values
    /// have to line up.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_PanoDisplayCtrl([In, Out] HandleRef self, int nChannel, ePanoDisplayType newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_PanaCtrlEnable([In, Out] HandleRef self, int nChannel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_RotateCtrlEnable([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_RotateCtrlEnable([In, Out] HandleRef self, int nChannel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_IsSubStreamRunning([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_OSDVisible([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_OSDVisible([In, Out] HandleRef self, int nChannel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CRecorder__get_OnboardAnalyticsLicensed([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_OnboardAnalyticsLicensed([In, Out] HandleRef self, int nChannel, bool newVal);
    /// <summary>
    /// The getter's string comes back converted from ANSI, with null for a null pointer. The setter
    /// copies newVal into a temporary ANSI buffer, so characters outside the system code page may
    /// not round-trip.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CRecorder__get_DigitalPresetSourceInfo([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CRecorder__put_DigitalPresetSourceInfo([In, Out] HandleRef self, int nChannel, string newVal);
}
