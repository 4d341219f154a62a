/*
 * Completes the public surface of the MediaFileViewer partial class: the methods and properties
 * that callers compile against. Each body is an expression-bodied throw, so no member keeps or
 * shares state and no call order matters. A setter throws before it stores anything, and a getter
 * throws before it returns. What the file does fix is each signature: parameter and return types,
 * whether a property can be read or written, default arguments and overloads.
 */
namespace ATLVIGILLib
{
    /// <summary>
    /// The rest of MediaFileViewer: no native viewer stands behind it, so every member throws.
    /// </summary>
    public partial class MediaFileViewer
    {
        /// <summary>
        /// View takes the window as a pointer-sized nint and the date range as two strings. The
        /// modes and masks are C# long, which is 64 bits on every platform, except MotionMask,
        /// which is an nint.
        /// </summary>
        public void View(nint Wnd, long CameraNumber, string strDateFrom, string strDateTo, long Mode, long AlarmMask,nint MotionMask) => throw new NotImplementedException();
        public long GetZoomRatio() => throw new NotImplementedException();
        /// <summary>
        /// CurrentFrame can be read and assigned. TotalFrames and CurrentPlayTime below are
        /// get-only, so assigning them is a compile error rather than a run-time one.
        /// </summary>
        public long CurrentFrame { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long TotalFrames { get => throw new NotImplementedException(); }
        public string CurrentPlayTime { get => throw new NotImplementedException(); }
        public void Pause() => throw new NotImplementedException();
        public void Play() => throw new NotImplementedException();
        public void Stop() => throw new NotImplementedException();
        public void PlayBackwards() => throw new NotImplementedException();
        /// <summary>
        /// ExportMJPG and ExportMJPG2 further down take the same six parameter types in the same
        /// order: a string array of destinations, start and end time strings, a long audio channel
        /// and two more strings. A call therefore compiles against either with unchanged arguments.
        /// </summary>
        public void ExportMJPG(string[] pDestCollection, string strStartTime, string strEndTime, long AudioChannel, string strPOSDataFile, string strDigitalPresetSourceInfo) => throw new NotImplementedException();
        public bool SerialExport { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public void CancelExportVideo() => throw new NotImplementedException();
        public long CurrentExportFrame { get => throw new NotImplementedException(); }
        public void CueToTime(string strDateTime) => throw new NotImplementedException();
        /// <summary>
        /// ExportAudio takes its destinations as an nint, unlike the string arrays taken by
        /// ExportMJPG and both ExportAudio2 overloads.
        /// </summary>
        public void ExportAudio(nint pDestCollection) => throw new NotImplementedException();
        public long FrameFromTime { get => throw new NotImplementedException(); }
        public void Authentication() => throw new NotImplementedException();
        public void PrintBMP(bool WithZoom) => throw new NotImplementedException();
        /// <summary>
        /// WithZoom defaults to false, so ExportJPG(name, quality) compiles without it. Export
        /// below has the same default after its file name.
        /// </summary>
        public bool ExportJPG(string strFileName, long Quality, bool WithZoom = false) => throw new NotImplementedException();
        public void Repaint(bool FullRedraw) => throw new NotImplementedException();
        public void OSDAddString(string strFrameText, nint tFrameTimestamp) => throw new NotImplementedException();
        public void OSDSetConfig(long DwellTime, long NumLines, string strFontName, long FontSize, long BackColor, long FontColor, long FontWeight) => throw new NotImplementedException();
        public nint OSDGetConcatenatedString(nint tFrameTimestamp) => throw new NotImplementedException();
        public void OSDClear() => throw new NotImplementedException();
        public void OSDGetConfig(long pnDwellTime, long pnNumLines, string pbstrFontName, long pnFontSize, long pnBackColor, long pnFontColor, long pnFontWeight) => throw new NotImplementedException();
        public void OSDSetOffsets(long XOffset,long YOffset) => throw new NotImplementedException();
        public bool OSDVisible { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public void OSDGetOffsets(long nXOffset, long nYOffset) => throw new NotImplementedException();
        public void CancelSmartSearch() => throw new NotImplementedException();
        public void ShowMotionTrack(bool Show, long Sensitivity) => throw new NotImplementedException();
        public void SetFrameAsync(long Frame) => throw new NotImplementedException();
        public void PutZoom() => throw new NotImplementedException();
        public void CopyImageToClipboard(bool WithZoom) => throw new NotImplementedException();
        public void SetRenderer() => throw new NotImplementedException();
        public bool Synchronized { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        /// <summary>
        /// MPEGFieldType, MediaType, CueingFrameType, ExportThreadStatus, ExportMediaType,
        /// PanoDisplayCtrl and WideAngleCtrl are enum-typed. Only the literal 0 converts to them
        /// implicitly; any other integer needs an explicit cast to be assigned.
        /// </summary>
        public eMPEGFieldType MPEGFieldType { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long VideoResolution { get => throw new NotImplementedException(); }
        public long MPEGViewChannel { get => throw new NotImplementedException(); }
        public long AudioChannel { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long FirstExportFrame { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long LastExportFrame { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long TotalFramesForExport { get => throw new NotImplementedException(); }
        public nint AudioBased { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long StartPlaybackFrame { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long EndPlaybackFrame { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        /// <summary>
        /// OutputVolume has only a getter, like FootageLoaded, MotionTrackVisible and NominalFPS
        /// below, so none of them can be assigned.
        /// </summary>
        public long OutputVolume { get => throw new NotImplementedException(); }
        public bool IsVideoPlaying() => throw new NotImplementedException();
        public bool IsPlayingReverse() => throw new NotImplementedException();
        public bool AutoLoop { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long PlaybackSpeed { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public eMediaFileType MediaType { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool Export(string strFileName, bool WithZoom = false) => throw new NotImplementedException();
        public nint RecordMode { get => throw new NotImplementedException(); }
        public EnumFrameCueConstants CueingFrameType { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool FilterImage { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long BrightnessFactor { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        /// <summary>
        /// ContrastFactor is a double while BrightnessFactor above is a long, so the types allow
        /// fractional contrast values but only whole-number brightness values.
        /// </summary>
        public double ContrastFactor { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool Grayscale { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool FootageLoaded { get => throw new NotImplementedException(); }
        public bool Suspended { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool MotionTrackVisible { get => throw new NotImplementedException(); }
        public double NominalFPS { get => throw new NotImplementedException(); }
        public nint VideoResolutionAndImageSize { get => throw new NotImplementedException(); }
        public nint FrameSize { get => throw new NotImplementedException(); }
        public nint FrameTimestamp { get => throw new NotImplementedException(); }
        public bool StretchPlayback { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool FastPlayback { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        /// <summary>
        /// ExportThreadStatus has both accessors, while ExportMediaType on the next line is
        /// get-only.
        /// </summary>
        public eExportThreadStatus ExportThreadStatus { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public eExportMediaType ExportMediaType { get => throw new NotImplementedException(); }
        public void ExportMJPG2(string[] arrExportFiles,string strStartTime,string strEndTime, long AudioChannel, string strPOSDataFile, string strDigitalPresetSourceInfo) => throw new NotImplementedException();
        /// <summary>
        /// ExportAudio2 has two overloads, chosen by argument count. The one-argument form takes
        /// only the file array. The four-argument form adds start and end time strings and an int
        /// audio channel, which is 32-bit, unlike the long AudioChannel of ExportMJPG and of the
        /// AudioChannel property.
        /// </summary>
        public void ExportAudio2(string[] arrFiles) => throw new NotImplementedException();
        public void ExportAudio2(string[] arrFiles, string sStartTime, string sEndTime, int AudioChannel) => throw new NotImplementedException();
        public void ResetRenderer() => throw new NotImplementedException();
        public bool StreamEnabled { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public long ViewDegreeVal { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public ePanoDisplayType PanoDisplayCtrl { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public eViewMode WideAngleCtrl { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsWideAngleCam { get => throw new NotImplementedException(); }
        public void PanaCtrl(long PositionX, long PositionY, bool CtrlEnable) => throw new NotImplementedException();
        /// <summary>
        /// PanaCtrlEnable has only a setter, so reading it, or using it in a compound assignment
        /// such as |=, does not compile.
        /// </summary>
        public nint PanaCtrlEnable { set => throw new NotImplementedException(); }
        public bool RotateCtrlEnable { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public void ResetDigitalPTZ() => throw new NotImplementedException();
        public bool IsPanoramaCam { get => throw new NotImplementedException(); }
        public bool IsPaused { get => throw new NotImplementedException(); }
        public void OSDSetFixedCaption(string strCaption) => throw new NotImplementedException();
        /// <summary>
        /// VASettings takes the bool first and the settings as an nint. VASettingName and VAHasMeta
        /// below are get-only.
        /// </summary>
        public void VASettings(bool Set, nint pSettings) => throw new NotImplementedException();
        public nint VASettingName { get => throw new NotImplementedException(); }
        public bool VAHasMeta { get => throw new NotImplementedException(); }
    }
}
