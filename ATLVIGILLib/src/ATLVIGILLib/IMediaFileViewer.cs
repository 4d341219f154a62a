namespace ATLVIGILLib
{
public enum EnumFrameCueConstants
	{
	FRAME_CUE_ANY,			// Display any camera frame
	FRAME_CUE_MOTION_ARMED,	// Display any camera frame that was captured with motion armed
	FRAME_CUE_MOTION_ALARM	// Display any camera frame with motion alarm (includes event alarms)
#if DUPLICATE_COPY // another copy of this type is built (see README)
	};

/// <summary>
/// The explicit values are part of the stored or native contract and must not be renumbered.
/// </summary>
public enum eMediaFileType
	{
	eMedia_MJPEGv1 = 0x0,
	eMedia_MJPEGv2 = 0x1,
	eMedia_H261 = 0x2,
	eMedia_CAVID = 0x3
	};

public enum eExportThreadStatus
	{
	eExportTS_Idle,
	eExportTS_Running,
	eExportTS_Error, 
	eExportTS_Completed
	};

/// <summary>
/// These export codes do not line up with eMediaFileType; for example H261 is 2 there and 3 here.
/// </summary>
public enum eExportMediaType
	{
	eExportMedia_AVI = 0x0,
	eExportMedia_MJPG = 0x1,
	eExportMedia_MJPG2 = 0x2,
	eExportMedia_H261 = 0x3
	}

public enum eMPEGFieldType
	{
	eFieldType_Odd = 0x0,
	eFieldType_Even = 0x1
	};

public enum ePanoDisplayType
	{
	ePanoDisp_Normal = 0x0,
	ePanoDisp_Panorama,
	ePanoDisp_Quad,
	ePanoDisp_VPTZPanorama,
	ePanoDisp_Single
	};

public enum eViewMode
	{
	eViewMode_Normal = 0x0,
	eViewMode_180 = 0x1,
	eViewMode_360 = 0x2
#endif
	};

public interface IMediaFileViewer 
	{
    //Methods
	void View(nint Wnd, long CameraNumber, string strDateFrom, string strDateTo, long Mode, long AlarmMask,nint MotionMask);
	long GetZoomRatio();
	long CurrentFrame { get; set; }
	long TotalFrames { get; }
	string CurrentPlayTime { get; }
	void Pause();
	void Play();
	void Stop();
	void PlayBackwards();
	void ExportMJPG(string[] pDestCollection, string strStartTime, string strEndTime, long AudioChannel, string strPOSDataFile, string strDigitalPresetSourceInfo);
	bool SerialExport { get; set; }
	void CancelExportVideo();
	long CurrentExportFrame { get;}
	void CueToTime(string strDateTime);
	void ExportAudio(nint pDestCollection);
	long FrameFromTime { get;}
	void Authentication();
	void PrintBMP(bool WithZoom);
	/// <summary>
	/// WithZoom defaults to false, so the unzoomed frame is exported unless the caller asks
	/// otherwise.
	/// </summary>
	bool ExportJPG(string strFileName, long Quality, bool WithZoom = false);
	void Repaint(bool FullRedraw);
	void OSDAddString(string strFrameText, nint tFrameTimestamp);
	void OSDSetConfig(long DwellTime, long NumLines, string strFontName, long FontSize, long BackColor, long FontColor, long FontWeight);
	nint OSDGetConcatenatedString(nint tFrameTimestamp);
	void OSDClear();
	/// <summary>
	/// These parameters are passed by value, so no configuration reaches the caller through them.
	/// </summary>
	void OSDGetConfig(long pnDwellTime, long pnNumLines, string pbstrFontName, long pnFontSize, long pnBackColor, long pnFontColor, long pnFontWeight);
	void OSDSetOffsets(long XOffset,long YOffset);
	bool OSDVisible { get; set; }
	/// <summary>
	/// Like OSDGetConfig, these take values rather than out parameters, so they return nothing to
	/// the caller.
	/// </summary>
	void OSDGetOffsets(long nXOffset, long nYOffset);
	void CancelSmartSearch();
	void ShowMotionTrack(bool Show, long Sensitivity);
	void SetFrameAsync(long Frame);
	void PutZoom();
	void CopyImageToClipboard(bool WithZoom);
	void SetRenderer();
	bool Synchronized { get; set; }
	eMPEGFieldType MPEGFieldType { get; set; }
	long VideoResolution { get; }
	long MPEGViewChannel { get;}
	long AudioChannel { get; set; }
	long FirstExportFrame { get; set; }
	long LastExportFrame { get; set; }
	long TotalFramesForExport { get; }
	nint AudioBased { get; set; }
	long StartPlaybackFrame { get; set; }
	long EndPlaybackFrame { get; set; }
	long OutputVolume { get; }
	bool IsVideoPlaying();
	bool IsPlayingReverse();
	
	bool AutoLoop { get; set; }
	long PlaybackSpeed { get; set; }
	eMediaFileType MediaType { get; set; }
	bool Export(string strFileName, bool WithZoom = false);
	nint RecordMode { get; }
	EnumFrameCueConstants CueingFrameType { get; set; }
	bool FilterImage { get; set; }
	long BrightnessFactor { get; set; }
	double ContrastFactor { get; set; }
	bool Grayscale { get; set; }
	bool FootageLoaded { get; }
	bool Suspended { get; set; }
	bool MotionTrackVisible { get; }
	double NominalFPS { get; }
	nint VideoResolutionAndImageSize { get; }
	nint FrameSize { get; }
	nint FrameTimestamp { get; }
	bool StretchPlayback { get; set; }
	bool FastPlayback { get; set; }
	eExportThreadStatus ExportThreadStatus { get; set; }
	eExportMediaType ExportMediaType { get; }
	void ExportMJPG2(string[] arrExportFiles,string strStartTime,string strEndTime, long AudioChannel, string strPOSDataFile, string strDigitalPresetSourceInfo);
	void ExportAudio2(string[] arrFiles);
	/// <summary>
	/// This overload limits the export to a time range and one audio channel, while the
	/// single-argument form takes only the file list.
	/// </summary>
	void ExportAudio2(string[] arrFiles, string sStartTime, string sEndTime, int AudioChannel);
	void ResetRenderer();
	bool StreamEnabled { get; set; }
	long ViewDegreeVal { get; set; }
	ePanoDisplayType PanoDisplayCtrl { get; set; }
	eViewMode WideAngleCtrl { get; set; }
	bool IsWideAngleCam { get; }
	void PanaCtrl(long PositionX, long PositionY, bool CtrlEnable);
	nint PanaCtrlEnable { set; }
	bool RotateCtrlEnable { get; set; }
	void ResetDigitalPTZ();
	bool IsPanoramaCam { get; }
	bool IsPaused { get; }
	void OSDSetFixedCaption(string strCaption);
	void VASettings(bool Set, nint pSettings);
	nint VASettingName { get;}
	bool VAHasMeta { get; }
	}
}
