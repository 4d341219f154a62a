/*
 * Declares the entry points of the native library "vigilrecorder" that create one native settings
 * object, read and write its values, and release it, so managed code can drive it through plain
 * static calls. CSettings__new yields a raw pointer that the caller wraps in a HandleRef and
 * passes as the first argument to every other entry point here, finishing with CSettings__delete.
 * Most settings come as a get_/put_ pair, and where a pair takes index arguments before the value,
 * both halves take them in the same order, so a read-modify-write passes identical indexes to
 * each. Values cross the boundary as int, 4-byte BOOL, ANSI strings, an enum, structs passed by
 * value, and Variant values from Vigil.PInvoke.Common. Every declaration uses the Cdecl convention
 * and the ANSI character set, and each binds by its exact method name because no EntryPoint is
 * given, so renaming a method breaks its binding at first call.
 */
using System.Runtime.InteropServices;
using Vigil.PInvoke.Common;

namespace ATLVIGILLib;

/// <summary>
/// Entry points of the native CSettings object in "vigilrecorder". Instance calls pass the handle from
/// CSettings__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class SettingsPInvoke
{
    /// <summary>
    /// Creates the native object and returns its address as a pointer-sized integer: 8 bytes in a
    /// 64-bit process, 4 in a 32-bit one. The value comes back unchecked, so a zero result reaches
    /// the caller unchanged. It only becomes usable by the calls below once it is wrapped in a
    /// HandleRef together with the managed object that owns it.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CSettings__new();
    /// <summary>
    /// Takes the pointer that CSettings__new produced. The HandleRef keeps its wrapper object
    /// reachable until the native call returns, so a finalizer on that wrapper cannot run while
    /// this or any other call below is still using the pointer. After this call the same handle
    /// should not be given to any other entry point here, since each of them receives it as the
    /// object to act on.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__delete([In, Out] HandleRef self);
    /// <summary>
    /// The port index crosses as a 32-bit int by value. The extern has no body, so the index is not
    /// range-checked on the managed side, and an out-of-range port goes straight to the native
    /// code.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_COMBaudRate([In, Out] HandleRef self, int port);
    /// <summary>
    /// Arguments bind by position, not by name, and both trailing parameters are int, so swapping
    /// them still compiles. put(h, 1, 9600) sets port 1 to 9600, while put(h, 9600, 1) asks for
    /// port 9600 with a rate of 1.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_COMBaudRate([In, Out] HandleRef self, int port, int baudRate);
    /// <summary>
    /// Stop bits travel as a plain int rather than as an enum like the data-bit pair below. Any
    /// integer is accepted here and passed through unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_COMStopBits([In, Out] HandleRef self, int port);
    /// <summary>
    /// The index is named nCOMPort here and port in the getter. The names have no effect on
    /// binding, because P/Invoke matches parameters by position, so both refer to the first
    /// argument after the handle.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_COMStopBits([In, Out] HandleRef self, int nCOMPort, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_COMParity([In, Out] HandleRef self, int port);
    /// <summary>
    /// Parity is also a raw int. The setter returns void and the declaration does not set
    /// SetLastError, so a value the native side refuses is not reported back through this call.
    /// Calling the getter again shows the value now held.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_COMParity([In, Out] HandleRef self, int nCOMPort, int newVal);
    /// <summary>
    /// The enum return is marshalled as its underlying integer type. A native value that has no
    /// named member still comes back as that number cast to eCOMDataBit, with no exception, so code
    /// that switches on the result needs a default branch.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern eCOMDataBit CSettings__get_COMDataBit([In, Out] HandleRef self, int port);
    /// <summary>
    /// Any integer cast to eCOMDataBit compiles and is sent unchanged, because enum values are not
    /// validated during marshalling. For example, (eCOMDataBit)99 reaches the native side as 99.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_COMDataBit([In, Out] HandleRef self, int nCOMPort, eCOMDataBit newVal);
    /// <summary>
    /// Indexed by a monitor number, nMon, rather than by channel. SequenceEnabled uses the same
    /// index name, while SequenceCameras and SequenceDwells below take an index named channel, so a
    /// caller sequencing one monitor has to pass matching numbers across these calls.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_SequenceCameraCount([In, Out] HandleRef self, int nMon);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SequenceCameraCount([In, Out] HandleRef self, int nMon, int newVal);
    /// <summary>
    /// A bool return is marshalled as a 4-byte Win32 BOOL by default. Native 0 reads as false and
    /// any nonzero value, for example 1 or 0x100, reads as true. The native export must therefore
    /// return a 4-byte value for the result to be read correctly.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_SequenceEnabled([In, Out] HandleRef self, int nMon);
    /// <summary>
    /// The managed bool is widened to a 4-byte BOOL and sent as 1 for true and 0 for false.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SequenceEnabled([In, Out] HandleRef self, int nMon, bool newVal);
    /// <summary>
    /// The U and V saturation values are separate getter/setter pairs keyed by the same channel
    /// argument. Changing both components takes two put calls, one for each.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_SaturationU([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SaturationU([In, Out] HandleRef self, int channel, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_SaturationV([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SaturationV([In, Out] HandleRef self, int channel, int newVal);
    /// <summary>
    /// ServerPushEnabled and ServerPushAppendTimestamp are kept per channel. ServerPushPath,
    /// ServerPushInterval, ServerPushOverlayText, ServerPushUsername and ServerPushPassword further
    /// down take no index and apply to the object as a whole.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_ServerPushEnabled([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ServerPushEnabled([In, Out] HandleRef self, int channel, bool newVal);
    /// <summary>
    /// Four AutoRestartPTZ settings (the flag, the pattern or preset name, the timeout and the
    /// mode) are each keyed by the same channel argument. None of them takes the others as
    /// arguments, so there is no single call that sets them together.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_AutoRestartPTZ([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AutoRestartPTZ([In, Out] HandleRef self, int channel, bool newVal);
    /// <summary>
    /// The returned char pointer is converted to a managed string by the ANSI rules on the
    /// attribute: the system ANSI code page on Windows, UTF-8 on other platforms. A null pointer
    /// from the native side becomes a null string, so callers have to handle null as well as empty.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_AutoRestartPTZPatternOrPresetName([In, Out] HandleRef self, int channel);
    /// <summary>
    /// The marshaller makes a temporary NUL-terminated ANSI copy of newVal that lives only for the
    /// duration of the call, so native code has to copy the text if it keeps it. A null string is
    /// passed as a null pointer. On Windows, characters that the code page cannot represent are
    /// replaced during conversion.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AutoRestartPTZPatternOrPresetName([In, Out] HandleRef self, int channel, string newVal);
    /// <summary>
    /// The timeout is a raw int, and the signature carries no unit. Whatever number is put is the
    /// number the native side receives.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_AutoRestartPTZTimeout([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AutoRestartPTZTimeout([In, Out] HandleRef self, int channel, int newVal);
    /// <summary>
    /// The mode is a plain int rather than an enum like eCOMDataBit, so the signature does not
    /// express which values are valid. Any integer that is put is forwarded as it is.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_AutoRestartPTZMode([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AutoRestartPTZMode([In, Out] HandleRef self, int channel, int newVal);
    /// <summary>
    /// A per-channel flag that is sent and returned as a 4-byte BOOL, like the other bool settings
    /// here.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_MotionAlarmRecordOnly([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_MotionAlarmRecordOnly([In, Out] HandleRef self, int channel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_PushButtonPTZ([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_PushButtonPTZ([In, Out] HandleRef self, int channel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_ServerPushAppendTimestamp([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ServerPushAppendTimestamp([In, Out] HandleRef self, int channel, bool newVal);
    /// <summary>
    /// Returns a whole EmailSettings struct by value, so the managed declaration of that struct
    /// must match the native one field for field in order, size and packing; a mismatch shifts
    /// every field after it. For structs that are too large for registers, the runtime supplies the
    /// hidden return buffer that the native calling convention expects, so no extra argument
    /// appears here.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern EmailSettings CSettings__get_MOSLSettings([In, Out] HandleRef self, int channel);
    /// <summary>
    /// The struct is passed by value, so the native code works on a copy. Anything it changes in
    /// that copy is not written back into newVal.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_MOSLSettings([In, Out] HandleRef self, int channel, EmailSettings newVal);
    /// <summary>
    /// POS logging settings are keyed by terminal number, while the alarm settings below are keyed
    /// by register number. They are separate arguments, and nothing in these signatures ties a
    /// terminal to a register.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern PosLoggingSettings CSettings__get_POSLoggingSettings([In, Out] HandleRef self, int nTerminal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSLoggingSettings([In, Out] HandleRef self, int nTerminal, PosLoggingSettings newVal);
    /// <summary>
    /// The register index crosses as an int, and the PosAlarmSettings struct comes back by value,
    /// so its managed layout has to match the native layout exactly.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern PosAlarmSettings CSettings__get_PosAlarmSettings([In, Out] HandleRef self, int nRegister);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_PosAlarmSettings([In, Out] HandleRef self, int nRegister, PosAlarmSettings newVal);
    /// <summary>
    /// Returned by value as a Variant from Vigil.PInvoke.Common. The managed type's size and layout
    /// must match the native return type, or everything after the first differing field is misread.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_MotionMask([In, Out] HandleRef self, int channel);
    /// <summary>
    /// newVal is passed by value, so the callee sees a copy. To change part of a mask, read it with
    /// the getter, edit the result and pass the whole value back for the same channel.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_MotionMask([In, Out] HandleRef self, int channel, Variant newVal);
    /// <summary>
    /// SequenceCameras and SequenceDwells are read and written independently, each per channel. If
    /// their contents correspond entry for entry, the caller has to write both, because neither
    /// call takes the other's value.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_SequenceCameras([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SequenceCameras([In, Out] HandleRef self, int channel, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_SequenceDwells([In, Out] HandleRef self, int channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SequenceDwells([In, Out] HandleRef self, int channel, Variant newVal);
    /// <summary>
    /// Unlike the per-channel entries above, CameraNames takes no index, so one get or put moves
    /// the whole value. Changing a single entry means fetching the Variant, editing it and writing
    /// the complete value back.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraNames([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CameraNames([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// Like CameraNames, this moves one object-wide Variant with no index argument in either
    /// direction.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CompressionRatios([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CompressionRatios([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// From here on, many settings take only the handle: they are object-wide values with no
    /// channel, port or monitor argument.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_AutoStartRecorder([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AutoStartRecorder([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_DebugMode([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_DebugMode([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// EnableLogging and LogFile are set by separate calls, and neither signature takes the other's
    /// value, so switching logging on and choosing the file are two independent puts.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_EnableLogging([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_EnableLogging([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_ResolveClientName([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ResolveClientName([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// AudioChannelNames has a getter but no setter in this class, so its value cannot be changed
    /// through these bindings.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_AudioChannelNames([In, Out] HandleRef self);
    /// <summary>
    /// An object-wide int. MaxPlayback and MaxDefaultConnections further down are separate pairs of
    /// the same shape.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_MaxLive([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_MaxLive([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// Path text crosses as ANSI, so on Windows a path containing characters outside the current
    /// code page loses them on the way in or out, and the getter can then return text that differs
    /// from what was put.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_LogFile([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_LogFile([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// An object-wide Variant with no index. Per-channel detail, if any, has to live inside the
    /// value itself, since the signature offers no channel argument.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_ChannelRecordModes([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ChannelRecordModes([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// Motion sensitivity moves as one Variant for the whole object, not per channel as
    /// get_MotionMask does.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_MotionSensitivity([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_MotionSensitivity([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// RecordSpeeds is indexed by a mode number rather than by a channel, so each mode has its own
    /// Variant. Get and put must be given the same mode to round-trip a value; for example, reading
    /// mode 1 and writing mode 2 changes a different entry.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_RecordSpeeds([In, Out] HandleRef self, int mode);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RecordSpeeds([In, Out] HandleRef self, int mode, Variant newVal);
    /// <summary>
    /// PostMotionRecordTimer is an object-wide Variant pair, read and written in full on every
    /// call.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_PostMotionRecordTimer([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_PostMotionRecordTimer([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// An object-wide flag sent and returned as a 4-byte BOOL.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_ACCameras([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ACCameras([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// Record resolutions move as one Variant, so a change to one part of the value requires
    /// writing back the whole of it.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_RecordResolutions([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RecordResolutions([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// The user name crosses as ANSI text. ExtendLogonEnabled further down is a separate bool pair,
    /// so setting the name does not change that flag.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_ExtendLogonUserName([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ExtendLogonUserName([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// The Watchdog flag and WatchdogInterval are separate pairs, so enabling the feature and
    /// choosing its interval take two put calls.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_Watchdog([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_Watchdog([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_WatchdogInterval([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_WatchdogInterval([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// Returns an int and has no put counterpart. Unlike the baud-rate, stop-bit, parity and
    /// data-bit calls above, it takes no port index.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_COMPorts([In, Out] HandleRef self);
    /// <summary>
    /// CameraMaxDaysStorageEnabled and CameraMaxDaysStorage are separate Variant pairs without an
    /// index. The bool IsMaxDatesOfStorageEnabled further down is yet another pair, and none of
    /// these calls takes another's value.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraMaxDaysStorageEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CameraMaxDaysStorageEnabled([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraMaxDaysStorage([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CameraMaxDaysStorage([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// The CameraControl addresses, types, COM ports, camera numbers, user names and passwords are
    /// each a separate Variant pair with no index. Keeping entries at the same position consistent
    /// across them is left to the caller.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlAddresses([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CameraControlAddresses([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlTypes([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CameraControlTypes([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlCOMPorts([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CameraControlCOMPorts([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// The bool argument crosses as a 4-byte BOOL. CurrentRootDataPathIndex further down takes the
    /// same flag, so pass the same value to both when pairing a path with its index. Neither call
    /// has a setter.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_CurrentRootDataPath([In, Out] HandleRef self, bool bAudio);
    /// <summary>
    /// An object-wide Variant that is read and written whole.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CovertCameraMode([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CovertCameraMode([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// The site name crosses as ANSI text in both directions, with the same code-page limits as the
    /// other string settings.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_SiteName([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SiteName([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// POSCOMPorts, POSEnabled, POSRegisterNumbers, POSTypes, POSIPPorts, POSConnectionTypes,
    /// POSUDPPorts, POSMulticastAddresses and POSInterfaceAddresses are separate object-wide
    /// Variant pairs, each moved whole and with no index argument.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_POSCOMPorts([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSCOMPorts([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_POSEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSEnabled([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_POSRegisterNumbers([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSRegisterNumbers([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_POSTypes([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSTypes([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// POSDaysOfDataStorage and POSRecordsOfDataStorage further down are independent int pairs, as
    /// is POSPurgeMethod. Nothing in the signatures links one to another.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_POSDaysOfDataStorage([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSDaysOfDataStorage([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_POSMaxLiveScroll([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSMaxLiveScroll([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// An object-wide flag sent and returned as a 4-byte BOOL.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_NTSCCameras([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_NTSCCameras([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// A plain int with no unit in the signature. FtpTimeout, AutoLogoffTimeout and
    /// ScreenSaverTimeout further down are separate pairs.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_Timeout([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_Timeout([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_AdjustClientFeed([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AdjustClientFeed([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_RealTimeVideoAuthentication([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RealTimeVideoAuthentication([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_LiveViewerOnStartup([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_LiveViewerOnStartup([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_RunSentinel([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RunSentinel([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// MotionRows and MotionCols have getters only, and neither takes a channel argument, unlike
    /// get_MotionMask.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_MotionRows([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_MotionCols([In, Out] HandleRef self);
    /// <summary>
    /// AlarmConnectionRetry and AlarmConnectionDelay are independent int pairs, so setting one
    /// leaves the other as it was.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_AlarmConnectionRetry([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AlarmConnectionRetry([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_AlarmConnectionDelay([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AlarmConnectionDelay([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// PreFrameBuffer is an object-wide Variant pair, moved whole on each call.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_PreFrameBuffer([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_PreFrameBuffer([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// The offsite backup settings (enabled flag, path, pre-timer, post-timer and, further down,
    /// input) form five independent pairs. Configuring a backup takes one put for each of them.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_OffsiteBackupEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_OffsiteBackupEnabled([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// The backup path is converted to ANSI on the way in and from ANSI on the way out, so it is
    /// subject to the same code-page limits as LogFile.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_OffsiteBackupPath([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_OffsiteBackupPath([In, Out] HandleRef self, string newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_OffsiteBackupPreTimer([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_OffsiteBackupPreTimer([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_OffsiteBackupPostTimer([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_OffsiteBackupPostTimer([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// Motion trigger blocks move as one Variant with no channel argument.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_MotionTriggerBlocks([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_MotionTriggerBlocks([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_LimitSearchToOneDay([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_LimitSearchToOneDay([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_KioskModeEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_KioskModeEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_HideMinMaxButtons([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_HideMinMaxButtons([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_QuickRetrieveLongIntervals([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_QuickRetrieveLongIntervals([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// SignalLossRecording is separate from the SignalLossHardware, SignalLossSoftware and
    /// SignalLossSensitivity Variant pairs further down; each is read and written whole.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_SignalLossRecording([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SignalLossRecording([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// StallResetEnabled is a bool pair, and StallResetInterval further down is a separate int
    /// pair.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_StallResetEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_StallResetEnabled([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// Each IPPort number and its IPPort...Enabled flag are separate pairs, so setting both a port
    /// number and its flag takes two put calls. The number is a 32-bit int, and nothing in the
    /// declaration limits it to the 0 to 65535 range of a TCP or UDP port; for example, 70000 is
    /// passed through unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortData([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortData([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortLive([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortLive([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortPlayback([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortPlayback([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortRemoteUpdates([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortRemoteUpdates([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortCameraControl([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortCameraControl([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// One of the enabled flags that sits beside the port numbers above, sent and returned as a
    /// 4-byte BOOL.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IPPortDataEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortDataEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IPPortLiveEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortLiveEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IPPortPlaybackEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortPlaybackEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IPPortRemoteUpdatesEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortRemoteUpdatesEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IPPortCameraControlEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortCameraControlEnabled([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// CustomHelpEnabled, CustomHelpAction and CustomHelpMenuText are three independent pairs: one
    /// bool and two ANSI strings.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_CustomHelpEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CustomHelpEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_CustomHelpAction([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CustomHelpAction([In, Out] HandleRef self, string newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_CustomHelpMenuText([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CustomHelpMenuText([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// ActiveDataPaths, RootDataPaths and BackupDataPaths have getters and no setters here.
    /// AudioDataPaths further down is also get-only.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_ActiveDataPaths([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_RootDataPaths([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_BackupDataPaths([In, Out] HandleRef self);
    /// <summary>
    /// CloseLiveOnPlayback is declared with string in both directions, so its value crosses as ANSI
    /// text. ClosePlaybackOnLive further down is declared the same way.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_CloseLiveOnPlayback([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CloseLiveOnPlayback([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// The reboot schedule is spread over seven independent pairs: the enabled flag, period, period
    /// interval, day flag, day, hour flag and hour. Each flag is separate from the value it sits
    /// next to, so setting a day or an hour takes its own put besides the flag.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_RebootEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RebootEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_RebootPeriod([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RebootPeriod([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_RebootPeriodInterval([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RebootPeriodInterval([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_RebootDayEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RebootDayEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_RebootDay([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RebootDay([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_RebootHourEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RebootHourEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_RebootHour([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RebootHour([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// DVRDateFormat is ANSI text, and CustomDateFormatEnabled below is a separate bool pair, so
    /// setting the format string does not change the flag.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_DVRDateFormat([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_DVRDateFormat([In, Out] HandleRef self, string newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_CustomDateFormatEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CustomDateFormatEnabled([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// LatchRelayOutputEnabled and LatchRelayOutputNum are independent pairs: a 4-byte BOOL and an
    /// int.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_LatchRelayOutputEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_LatchRelayOutputEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_LatchRelayOutputNum([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_LatchRelayOutputNum([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// The interval pairs with the earlier StallResetEnabled flag only by name; the two are set by
    /// separate calls.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_StallResetInterval([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_StallResetInterval([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_ShowAcknowledgeableError([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ShowAcknowledgeableError([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// An int timeout with no unit in the signature, passed through unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_FtpTimeout([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_FtpTimeout([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// CameraControlCamNums is another object-wide Variant pair alongside the other CameraControl
    /// arrays.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlCamNums([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CameraControlCamNums([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// IPPortRemoteReg and IPPortSmartSearch, with their Enabled flags below, follow the same split
    /// between port number and flag as the other IPPort pairs.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortRemoteReg([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortRemoteReg([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortSmartSearch([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortSmartSearch([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IPPortRemoteRegEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortRemoteRegEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IPPortSmartSearchEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortSmartSearchEnabled([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// InactivityTriggerEnabled, InactivityTriggerRelay and InactivityTriggerPulsed are three
    /// separate Variant pairs without an index, so a complete change takes three puts.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_InactivityTriggerEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_InactivityTriggerEnabled([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_InactivityTriggerRelay([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_InactivityTriggerRelay([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_InactivityTriggerPulsed([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_InactivityTriggerPulsed([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// DefaultEmailAddress and DefaultEmailFriendlyName further down are independent ANSI string
    /// pairs.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_DefaultEmailAddress([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_DefaultEmailAddress([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// Keyed by camera number, and the tagCodecSettings struct comes back by value, so its managed
    /// layout must match the native one in field order, size and packing.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern tagCodecSettings CSettings__get_CodecSettings([In, Out] HandleRef self, int nCamera);
    /// <summary>
    /// The struct is copied into the call, and the camera number comes before it. The native side's
    /// changes to its copy do not reach the caller.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CodecSettings([In, Out] HandleRef self, int nCamera, tagCodecSettings settings);
    /// <summary>
    /// An object-wide int pair, passed through unchanged in both directions.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_Cameras([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_Cameras([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// An object-wide flag sent and returned as a 4-byte BOOL.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_UseOverlayLight([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_UseOverlayLight([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// SignalLossHardware, SignalLossSoftware and SignalLossSensitivity are separate Variant pairs,
    /// each moved whole.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_SignalLossHardware([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SignalLossHardware([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_SignalLossSoftware([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SignalLossSoftware([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_SignalLossSensitivity([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SignalLossSensitivity([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// The SMTP configuration is spread over independent pairs: server location, port, the
    /// authentication flag, user, password, and the SSL and TLS flags further down. Each takes its
    /// own put call.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_SMTPServerLocation([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SMTPServerLocation([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// Six CameraControlAlarmEvent getters are keyed by camera number and return Variant values,
    /// and none has a setter here. The last of them names its index nCamera, but it binds by
    /// position like the rest.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlAlarmEventDI([In, Out] HandleRef self, int camera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlAlarmEventMode([In, Out] HandleRef self, int camera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlAlarmEventPreset([In, Out] HandleRef self, int camera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlAlarmEventReturnPTZAfterAlarmMode([In, Out] HandleRef self, int camera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlAlarmEventReturnPTZAfterAlarmName([In, Out] HandleRef self, int camera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlAlarmEventReturnPTZAfterAlarmDwell([In, Out] HandleRef self, int nCamera);
    /// <summary>
    /// Another object-wide int pair for POS storage, independent of POSDaysOfDataStorage.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_POSRecordsOfDataStorage([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSRecordsOfDataStorage([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_DefaultEmailFriendlyName([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_DefaultEmailFriendlyName([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// The backup input is a plain int, set separately from the other offsite backup pairs.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_OffsiteBackupInput([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_OffsiteBackupInput([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// Declared with string like CloseLiveOnPlayback, so this value also crosses as ANSI text.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_ClosePlaybackOnLive([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ClosePlaybackOnLive([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// An int pair with no index, passed through unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_PartitionPriority([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_PartitionPriority([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// An object-wide flag sent and returned as a 4-byte BOOL.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_POSExternalSource([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSExternalSource([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// DisplayFPS and OverrideFrameRate are independent int pairs, so a value put into one does not
    /// change the other.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_DisplayFPS([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_DisplayFPS([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_OverrideFrameRate([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_OverrideFrameRate([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// AutoLogoffTimeout is an int with no unit in the signature, forwarded unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_AutoLogoffTimeout([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AutoLogoffTimeout([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// An object-wide int pair, passed through unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_PCIBandwidth([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_PCIBandwidth([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_POSSearchItemNumber([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSSearchItemNumber([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// Takes two keys before the struct: the channel and a bool flag, and the setter repeats both
    /// in the same order. Reading with one flag value and writing back with the other addresses a
    /// different argument combination, so a read-modify-write should keep the flag unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern tagIPCameraSettings CSettings__get_IPCameraSettings([In, Out] HandleRef self, int nChannel, bool bUseUserSetting);
    /// <summary>
    /// The tagIPCameraSettings value is copied into the call after both keys, so native changes to
    /// it are not visible to the caller.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPCameraSettings([In, Out] HandleRef self, int nChannel, bool bUseUserSetting, tagIPCameraSettings settings);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_UseSoftwareLiveOverlay([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_UseSoftwareLiveOverlay([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IsSpareDVR([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IsSpareDVR([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// HMTimeServer and NTPServer further down are separate ANSI string pairs.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_HMTimeServer([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_HMTimeServer([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// Takes a string and returns one, so both directions are converted. oldestFootage goes in as a
    /// temporary ANSI copy, and the result comes back as a new managed string. There is no setter.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_FirstFootageDate([In, Out] HandleRef self, string oldestFootage);
    /// <summary>
    /// NTPSyncHour, NTPSyncMinute, NTPEnabled, NTPServer and NTPSyncFrequence are independent
    /// pairs. The hour and minute are separate ints, so a schedule change needs one put for each.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_NTPSyncHour([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_NTPSyncHour([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_NTPSyncMinute([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_NTPSyncMinute([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_NTPEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_NTPEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_NTPServer([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_NTPServer([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// An object-wide flag sent and returned as a 4-byte BOOL.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_EnlargeSingleLiveView([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_EnlargeSingleLiveView([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// The audio device is identified by ANSI text, converted in both directions.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_ChatAudioDevice([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ChatAudioDevice([In, Out] HandleRef self, string newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_SMTPAuthenticationRequired([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SMTPAuthenticationRequired([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_SMTPUser([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SMTPUser([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// The password crosses as ANSI text like any other string here, and the result comes back as
    /// an ordinary managed string.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_SMTPPasswd([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SMTPPasswd([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// ExportAuditing and ExportAuditFileDir are independent pairs: a 4-byte BOOL and an ANSI
    /// directory string.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_ExportAuditing([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ExportAuditing([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_ExportAuditFileDir([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ExportAuditFileDir([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// IPPortChat and IPPortChatEnabled follow the same split between port number and flag as the
    /// other IPPort settings.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortChat([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortChat([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IPPortChatEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortChatEnabled([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// A get-only int that takes no index.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_CaptureBoardNumber([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_EnableAnalogOutMultiplexerOSD([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_EnableAnalogOutMultiplexerOSD([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_ShowLiveCaptions([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ShowLiveCaptions([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// Object-wide server-push settings begin here and take no channel, unlike ServerPushEnabled
    /// and ServerPushAppendTimestamp above.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_ServerPushPath([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ServerPushPath([In, Out] HandleRef self, string newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_ServerPushInterval([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ServerPushInterval([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_ServerPushOverlayText([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ServerPushOverlayText([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_ServerPushUsername([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ServerPushUsername([In, Out] HandleRef self, string newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__get_ServerPushPassword([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ServerPushPassword([In, Out] HandleRef self, string newVal);
    /// <summary>
    /// An int timeout with no unit in the signature, forwarded unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_ScreenSaverTimeout([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ScreenSaverTimeout([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// Get-only, like ActiveDataPaths, RootDataPaths and BackupDataPaths.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_AudioDataPaths([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_ExtendLogonEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ExtendLogonEnabled([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// Takes the same bAudio flag as get_CurrentRootDataPath, so pass the same value to both when
    /// pairing an index with its path.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_CurrentRootDataPathIndex([In, Out] HandleRef self, bool bAudio);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_UseXECAPSoftwareMux([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_UseXECAPSoftwareMux([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// An object-wide int pair, passed through unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_MaxTotalIPCameraFPS([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_MaxTotalIPCameraFPS([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// A get-only flag, read as a 4-byte BOOL.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_DVRHasScavenged([In, Out] HandleRef self);
    /// <summary>
    /// Bitrates move as one Variant for the whole object, with no camera index.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_Bitrates([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_Bitrates([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// FootageCheckInterval is separate from SentinelFootageCheckEnabled and
    /// SentinelFootageCheckThreshold further down; each is its own pair.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_FootageCheckInterval([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_FootageCheckInterval([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// HikMaxOverlayFPS, HikNonRealTime, CheckHikOverlayMode and HikCustomizedGOP are independent
    /// pairs spread through the class.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_HikMaxOverlayFPS([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_HikMaxOverlayFPS([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_HikNonRealTime([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_HikNonRealTime([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_AudioForceSoftwareLive([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AudioForceSoftwareLive([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_SentinelFootageCheckEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SentinelFootageCheckEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_SMTPPort([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SMTPPort([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// The priority-cameras-to-registers map is one Variant, moved whole in both directions.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_POSPriorityCamerasToRegistersMap([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSPriorityCamerasToRegistersMap([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// CameraControlUserNames and CameraControlPasswords are separate Variant pairs, so updating
    /// credentials for one entry means rewriting both whole values.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlUserNames([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CameraControlUserNames([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlPasswords([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CameraControlPasswords([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_POSIPPorts([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSIPPorts([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_POSConnectionTypes([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSConnectionTypes([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// PriorityAudioChannel and PriorityAudioTalkDevice further down are independent Variant pairs.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_PriorityAudioChannel([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_PriorityAudioChannel([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_UsagePerformance([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_UsagePerformance([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// AlarmPlaybackPreEvent and AlarmPlaybackPostEvent further down are separate int pairs.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_AlarmPlaybackPreEvent([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AlarmPlaybackPreEvent([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_AllowAutoDetect([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AllowAutoDetect([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// IPPortHTTP, IPPortHTTPEnabled, HTTPThroughput and HTTPSOnlyEnabled are independent pairs,
    /// each set by its own call.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortHTTP([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortHTTP([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IPPortHTTPEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortHTTPEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_EnableLogonLimit([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_EnableLogonLimit([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_HTTPThroughput([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_HTTPThroughput([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_EnableSkipChannel([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_EnableSkipChannel([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// tagSubStreamSettings comes back by value with no index, so this is one struct for the whole
    /// object, and its managed layout must match the native struct.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern tagSubStreamSettings CSettings__get_SubStreamSettings([In, Out] HandleRef self);
    /// <summary>
    /// The struct is copied in, so native changes to its copy are not visible to the caller.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SubStreamSettings([In, Out] HandleRef self, tagSubStreamSettings settings);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_UseDirectDraw([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_UseDirectDraw([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_DisplayPOSDataOSD([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_DisplayPOSDataOSD([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_CheckHikOverlayMode([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_CheckHikOverlayMode([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// Eight CameraControlVAEvent getters are keyed by camera number and return Variant values;
    /// none has a setter here.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlVAEventEnable([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlVAEventMode([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlVAEventPreset([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlVAEventReturnPTZAfterVAMode([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlVAEventReturnPTZAfterVAPreset([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlVAEventReturnPTZAfterVADwell([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlVAEventCameraID([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlVAEventRuleID([In, Out] HandleRef self, int nCamera);
    /// <summary>
    /// ReduceResolutionForClient and ReduceResolutionMaxCPU are independent pairs: a 4-byte BOOL
    /// and an int.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_ReduceResolutionForClient([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ReduceResolutionForClient([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_ReduceResolutionMaxCPU([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ReduceResolutionMaxCPU([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// MaxDiagnosticClients and IPPortDiagnostic further down are get-only ints.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_MaxDiagnosticClients([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_SMTPSSLRequired([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SMTPSSLRequired([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_PriorityAudioTalkDevice([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_PriorityAudioTalkDevice([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortDiagnostic([In, Out] HandleRef self);
    /// <summary>
    /// tagEasyLinkSettings comes back by value and has to match the native struct layout field for
    /// field.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern tagEasyLinkSettings CSettings__get_EasyLinkSettings([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_EasyLinkSettings([In, Out] HandleRef self, tagEasyLinkSettings settings);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_UseClientAsMainInterface([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_UseClientAsMainInterface([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_SentinelFootageCheckThreshold([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SentinelFootageCheckThreshold([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// A percentage carried in a plain int. Nothing in the declaration restricts it to 0 to 100, so
    /// a value such as 150 is passed through unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_ScavengerThresholdPercentage([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ScavengerThresholdPercentage([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_BlackBoxInterface([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_BlackBoxInterface([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_AlarmPlaybackPostEvent([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_AlarmPlaybackPostEvent([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_HTTPSOnlyEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_HTTPSOnlyEnabled([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// IsMaxDatesOfStorageEnabled is a single object-wide BOOL, separate from the
    /// CameraMaxDaysStorageEnabled Variant above.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IsMaxDatesOfStorageEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IsMaxDatesOfStorageEnabled([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_DisableClientMinMaxButtons([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_DisableClientMinMaxButtons([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IsAllowRapidStreamOnLive([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IsAllowRapidStreamOnLive([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// IPPortWebBrowser and its Enabled flag follow the same split between port number and flag as
    /// the other IPPort pairs.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_IPPortWebBrowser([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortWebBrowser([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IPPortWebBrowserEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IPPortWebBrowserEnabled([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// An int pair with no enum type, so any integer is forwarded unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_POSPurgeMethod([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSPurgeMethod([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// IsVariableRecordSpeeds is one object-wide Variant, while RecordSpeeds above is split by
    /// mode.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_IsVariableRecordSpeeds([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IsVariableRecordSpeeds([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_DetectMotionOnSubStream([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_DetectMotionOnSubStream([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// An object-wide int pair, passed through unchanged.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_HikCustomizedGOP([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_HikCustomizedGOP([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// Another of the independent NTP pairs, here an int.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_NTPSyncFrequence([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_NTPSyncFrequence([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// POSUDPPorts, POSMulticastAddresses and POSInterfaceAddresses are separate Variant pairs,
    /// each moved whole.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_POSUDPPorts([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSUDPPorts([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_POSMulticastAddresses([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSMulticastAddresses([In, Out] HandleRef self, Variant newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_POSInterfaceAddresses([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_POSInterfaceAddresses([In, Out] HandleRef self, Variant newVal);
    /// <summary>
    /// The password-age settings are a bool pair and the ChangeUserPasswordPerDays int pair. They
    /// are read together with get_IsPasswordUpToDate and updated through UpdateUserPasswordDate,
    /// all by separate calls.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IsChangeUserPasswordPeriodically([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IsChangeUserPasswordPeriodically([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_ChangeUserPasswordPerDays([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_ChangeUserPasswordPerDays([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// Takes the user name as a temporary ANSI copy and returns a 4-byte BOOL. There is no setter;
    /// UpdateUserPasswordDate at the end of the class is the related write call.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IsPasswordUpToDate([In, Out] HandleRef self, string username);
    /// <summary>
    /// A percentage in a plain int, with no range enforced by the declaration.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_MaxLockedFootagePercent([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_MaxLockedFootagePercent([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// RetentionLoginAuditMonths and IsRententionAuditLoginAttempts are independent pairs; the
    /// spelling of the second name must match the native export exactly, since binding is by name.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_RetentionLoginAuditMonths([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_RetentionLoginAuditMonths([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_IsRententionAuditLoginAttempts([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_IsRententionAuditLoginAttempts([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// SMTPTLSRequired is separate from SMTPSSLRequired above; each flag has its own pair.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_SMTPTLSRequired([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_SMTPTLSRequired([In, Out] HandleRef self, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_EmailAlertsEnabled([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_EmailAlertsEnabled([In, Out] HandleRef self, bool newVal);
    /// <summary>
    /// MaxPlayback and MaxDefaultConnections are independent int pairs, separate from MaxLive.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_MaxPlayback([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_MaxPlayback([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__get_MaxDefaultConnections([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__put_MaxDefaultConnections([In, Out] HandleRef self, int newVal);
    /// <summary>
    /// Seven CameraControlMAEvent getters are keyed by camera number and return Variant values;
    /// none has a setter here.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlMAEventEnable([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlMAEventCameraID([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlMAEventMode([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlMAEventPreset([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlMAEventReturnPTZAfterMAMode([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlMAEventReturnPTZAfterMAPreset([In, Out] HandleRef self, int nCamera);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern Variant CSettings__get_CameraControlMAEventReturnPTZAfterMADwell([In, Out] HandleRef self, int nCamera);
    /// <summary>
    /// A get-only flag, read as a 4-byte BOOL.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CSettings__get_HostPlaybackInVigil([In, Out] HandleRef self);
    /// <summary>
    /// The remaining declarations are plain methods rather than get_/put_ pairs. ClearSequence
    /// takes a monitor index, named like the nMon index of the sequence settings above.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__ClearSequence([In, Out] HandleRef self, int Mon);
    /// <summary>
    /// The drive is passed as a temporary ANSI copy, and the result is a string rather than a
    /// number, so callers that need a quantity have to parse it.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern string CSettings__DiskSpaceFree([In, Out] HandleRef self, string strDrive);
    /// <summary>
    /// Takes only the handle and returns nothing, and SetLastError is not requested, so
    /// Marshal.GetLastWin32Error after this call does not report on it.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__FlushRegistry([In, Out] HandleRef self);
    /// <summary>
    /// Brightness, contrast, hue and sharpness are read through Get methods keyed by Channel, which
    /// return a plain int.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__GetBrightness([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__GetContrast([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__GetHue([In, Out] HandleRef self, int Channel);
    /// <summary>
    /// MotionAlarmSettingsTemp comes back by value per channel, so its managed layout must match
    /// the native struct field for field.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern MotionAlarmSettingsTemp CSettings__GetMotionAlarmSettings([In, Out] HandleRef self, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CSettings__GetSharpness([In, Out] HandleRef self, int Channel);
    /// <summary>
    /// Takes only the handle and returns nothing, so its outcome is not visible through this call.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__RestartYoutubeStream([In, Out] HandleRef self);
    /// <summary>
    /// Channel comes before Setting, and both are int, so swapping them still compiles.
    /// SetBrightness(h, 2, 50) targets channel 2 with 50, while SetBrightness(h, 50, 2) targets
    /// channel 50 with 2. SetContrast, SetHue and SetSharpness use the same order.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__SetBrightness([In, Out] HandleRef self, int Channel, int Setting);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__SetContrast([In, Out] HandleRef self, int Channel, int Setting);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__SetHue([In, Out] HandleRef self, int Channel, int Setting);
    /// <summary>
    /// The settings struct is copied into the call, and Persist crosses as a 4-byte BOOL, 1 or 0.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__SetMotionAlarmSettings([In, Out] HandleRef self, int Channel, MotionAlarmSettingsTemp nativeSettings, bool Persist);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__SetSharpness([In, Out] HandleRef self, int Channel, int Setting);
    /// <summary>
    /// nType crosses as an int and the user name as a temporary ANSI copy that exists only for the
    /// duration of the call.
    /// </summary>
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CSettings__UpdateUserPasswordDate([In, Out] HandleRef self, int nType, string sUserName);
}
