/*
 * Declares the COM dispatch contract for external input devices, with the listener window handle,
 * current monitor and direct-PTZ switch as properties. Alongside it are the command, device-type
 * and layout enums and the PTZ speed record.
 */
using System;
using System.Runtime.InteropServices;

namespace ATLINPUTDEVICELib;

#region Interfaces

[ComImport,
Guid("A55F1A25-9FF0-4B97-A6A7-9CB7DE41353A"),
InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
public interface IInputDevice
{
	[DispId(1)]
	string[] GetDeviceNames();
	[DispId(2)]
	bool StartDevices();
	[DispId(3)]
	void StopDevices();
	[DispId(4)]
	long ListenerHwnd { get; set; }
	[DispId(5)]
	void SetSettingsLocation(long KeyRoot, string KeyPath);
	[DispId(6)]
	int CurrentMonitor { get; set; }
	[DispId(7)]
	bool UseDirectPTZ { get; set; }
}
#endregion

#region enums
public enum eInputDeviceCommand
{
	eIDCmdMonitorSelect,
	eIDCmdCameraSelect,
	eIDCmdNext,
	eIDCmdPrevious,
	eIDCmdChangeMuxLayout,
	eIDCmdPTZIF,
	eIDCmdGotoPreset,
	eIDCmdSetPreset,
	eIDCmdRunPattern,
	eIDCmdStartRecordPattern,
	eIDCmdStopRecordPattern,
	eIDCmdToggleSequencing,
	eIDCmdMuxCameraSelect,
	eIDCmdToggleRelay,
	eIDCmdDeviceError,
	eIDCmdAuxOnKeyDown,
	eIDCmdAuxOnKeyUp,
	eIDCmdAuxOff
}
public enum eInputDeviceType
{
	eIDTypePelcoKBD300A,
	eIDTypeDeviceLast
}
/// <summary>
/// Each value n names an (n+1)×(n+1) grid, so e3x3, which is 2, gives 9 tiles.
/// </summary>
public enum eLayoutParameter
{
	e1x1 = 0,
	e2x2,
	e3x3,
	e4x4
}
#endregion
public struct PTZIFMessage
{
	public long PanSpeed;
	public long TiltSpeed;
	public long ZoomSpeed;
	public long IrisSpeed;
	public long FocusSpeed;
}
