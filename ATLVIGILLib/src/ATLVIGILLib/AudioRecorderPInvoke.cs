/*
 * Binds a native audio recorder that works per channel. A handle from CAudioRecorder__new is given
 * status and view windows and is started with StartRecorder and stopped with StopRecorder. It
 * exposes volume, settings, recording and activity state per channel, along with a live channel
 * and a view channel. Every channel-indexed call takes the channel as a plain int, so one number
 * must mean the same channel in all of them. CAudioRecorder__delete frees the handle.
 */
using System.Runtime.InteropServices;

namespace ATLVIGILLib;

/// <summary>
/// Entry points of the native CAudioRecorder object in "vigilrecorder". Instance calls pass the handle from
/// CAudioRecorder__new first; returned strings are malloc'd copies that the marshaller frees.
/// </summary>
public static class AudioRecorderPInvoke
{
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CAudioRecorder__get_LiveChannel([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudioRecorder__put_LiveChannel([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CAudioRecorder__get_Volume([In, Out] HandleRef self, eVolumeSelection volumnSelection, int Channel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudioRecorder__put_Volume([In, Out] HandleRef self, eVolumeSelection volumnSelection, int Channel, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CAudioRecorder__get_StatusWindow([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudioRecorder__put_StatusWindow([In, Out] HandleRef self, nint newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CAudioRecorder__get_ViewWindow([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudioRecorder__put_ViewWindow([In, Out] HandleRef self, nint newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern int CAudioRecorder__get_ViewChannel([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudioRecorder__put_ViewChannel([In, Out] HandleRef self, int newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern tagAudioSettings CAudioRecorder__get_AudioSettings([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudioRecorder__AudioForceRecord([In, Out] HandleRef self, int Channel, bool Active);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudioRecorder__StartRecorder([In, Out] HandleRef self, nint Wnd);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudioRecorder__StopRecorder([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern nint CAudioRecorder__new();
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudioRecorder__delete([In, Out] HandleRef self);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CAudioRecorder__get_ChannelRecording([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern void CAudioRecorder__put_ChannelRecording([In, Out] HandleRef self, int nChannel, bool newVal);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern bool CAudioRecorder__get_ChannelActive([In, Out] HandleRef self, int nChannel);
    [DllImport("vigilrecorder", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public static extern eAudioRecordMode CAudioRecorder__get_ChannelRecordMode([In, Out] HandleRef self, int nChannel);
}
