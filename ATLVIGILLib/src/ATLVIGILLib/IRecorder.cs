using System.Runtime.InteropServices;

namespace ATLVIGILLib
{
#if DUPLICATE_COPY // another copy of this type is built (see README)
public enum EnumPartitionType
	{
	ePartVideoGeneral,
	ePartVideoSecureHash,
	ePartLABGeneral,
	ePartLABSecureHash,
	ePartAuditGeneral,
	ePartAuditSecureHash,
	ePartLABPstHash
	}

/// <summary>
/// The nint fields are native pointers, so their memory belongs to whoever fills the struct, and
/// sequential layout must match the native definition.
/// </summary>
[StructLayoutAttribute(LayoutKind.Sequential)]
public struct AlarmAlertSettings
	{
	public int	AlarmType;
    public nint AlarmSoundFile;
    public nint AlarmCamera;
    public int  OutputRelay;
	/// <summary>
	/// The int flag fields use 0 for off and 1 for on, because a native bool does not marshal
	/// reliably as a C# bool here.
	/// </summary>
	public int  Option;		// alert option 0 = disable, 1 = enable
	public int  Abort;
	public nint AlertCmmd;  // command or filename
	public int  Sound;
	public nint Image;		// filename
	public nint MinMotionLevel;
	public int  TimelineEnable;
	public int  AlertDuration; //in seconds
	public int  TimelineDuration; //in seconds
	public int  Disarm; //bool
	public int  ImageDuration; //in seconds
	/// <summary>
	/// Measured in milliseconds, while the other durations in this struct are in seconds.
	/// </summary>
	public int  ImageInterval; //in milliseconds AKA interval between images
	public int  Email; // 0 - disabled; 1 - enabled
	public nint Email_TO; //To address
	public nint Email_FROM; //From Address
	public nint Email_Server_Address; //Outgoing email server address
    }

#endif
public interface IRecorder
	{
	void StartRecorder();
	void StopRecorder();
	bool IsChannelCapturing(int Channel);
	void ChannelActive(int Channel, bool Active);
	bool IsChannelRecording(int Channel);
	void AdjustRecordingToMaxFPS(int Channel);
	void AdjustRecordingToDefaultFPS(int Channel);
	void HICAPLiveViewer(int Cam, nint hWnd, nint pRenderer, int nVideoLayer, int nVideoSrcLayer, int nMiscLayer, int nMotionAlarmLayer);
	void HICAPLiveRepaint(int Cam);
	bool HICAPLiveShowCaption { get; set; }
	void LoadSchedules(int Cam);
	int[] DIAlarmStatus { get; }
	nint DIhWnd { get; set; }
	bool[] DOStatus { get; }
	byte[] StillShot(int Channel, bool OverlayText, int nQuality);
	void OSDAddString(int Channel, string strFrameText);
	void OSDSetConfig(int Channel, int DwellTime, int NumLines, string strFontName, int FontSize, int BackColor, int FontColor, int FontWeight);
	string OSDGetConcatenatedString(int Channel);
	int ThreadRunningStatus();
	void OSDSetFixedCaption(int Channel, string strCaption);
	void OSDClear(int Channel, bool ClearCaption);
	bool HICAPShowStatus { get; set; }
	void PutZoom(int nCam, bool bZoom, int nLeft, int nTop, int nRight, int nBottom);
	void CopyImageToClipboard(int Cam, bool WithZoom);
	double get_RecordSpeed(int Channel, int mode);
	void set_RecordSpeed(int Channel, int mode, double newVal);
	/// <summary>
	/// Defaults to the general video partition; pass another EnumPartitionType to query hash, LAB
	/// or audit storage instead.
	/// </summary>
	string get_OldestFootage(EnumPartitionType partitionType = EnumPartitionType.ePartVideoGeneral);
	string get_NewestFootage(EnumPartitionType partitionType = EnumPartitionType.ePartVideoGeneral);
	void set_ShowHicapFrames(int nCamera, bool newVal);
	void CodecPreview();
	void OverrideFrameRate(int nChannel, bool newValue);
	int[] ActiveCameras { get; }
	/// <summary>
	/// With ignoreIpcameras true the list leaves out IP cameras, so it can be shorter than the
	/// ActiveCameras property.
	/// </summary>
	int[] get_ActiveCameras(bool ignoreIpcameras = false);
	void ChangeAnalogOutMultiplexerShape(int MonitorNumber, eAnalogMultiplexerShapes Shape, eAnalogMultiplexerOutputType OutputType);
	void set_ShowAnalogOutMultiplexerOSD(int nMonitorNumber, bool newVal);
	void SetAnalogOutMultiplexerCamera(int MonitorNumber, int Channel, int MultiplexerChannel);
	void ClearAnalogOutMultiplexerChannel(int MonitorNumber, int MultiplexerChannel);
	void StopAnalogOutMultiplexerChannel(int MonitorNumber, int MultiplexerChannel);
	bool MotionAlarmed(int Cam);
	ATLALARMSLib.AlarmManager AlarmManager { get; }
	void OSDGetOffsets(int Channel, out int pnXOffset, out int pnYOffset);
	void OSDSetOffsets(int Channel, int XOffset, int YOffset);
	/// <summary>
	/// WaitForCompletion makes the call block until the file is closed, rather than returning while
	/// the close is still pending.
	/// </summary>
	void CloseChannelFile(int Channel, bool WaitForCompletion);
	int GetZoomRatio(int Channel);
	void ReFresh(int Channel);
	int DigitalInputs { get; } // inputcount
	int DigitalOutputs { get; } // outputcount
	void QueryDIOHealth(out object vDI, out object vDO);
	bool HasPolled { get; } // DIO Polling status
	void ReinitializeMotionAlarm(int Channel);
	/// <summary>
	/// The settings come back as a struct holding native pointers, so the caller must not free them
	/// as managed strings.
	/// </summary>
	void GetDigitalInputSettings(int AlarmInput, out AlarmAlertSettings pSettings);
	void PanaCtrl(int Channel, int PositionX, int PositionY, bool CtrlEnable);
	void SetPreset(int Channel, int Preset);
	void GotoPreset(int Channel, int Preset);
	void ResetDigitalPTZ(int Channel);
	void SetDO(int Relay, bool Close, eDOTriggerMode Mode, bool Pulse, string strRemoteHost, string strUsername);
	void ChannelForceRecord(int Channel, bool Active);
	nint RecorderStatusWindow { get; set; }
	void VATest(int Channel, bool Test);
	string MotionStatus(int Interval, int Sensitivity);
	bool CreateCentralStationChannel();
	bool CloseCentralStationChannel(int Channel);
	void SaveDigitalPTZSettings(int Channel);
	void LoadDigitalPTZSettings(int Channel);
	string get_CaptureResolution(int Channel);
	}
}
