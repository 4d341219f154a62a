/*
 * Wraps a native recorder object so managed code can drive recording, motion detection, on-screen
 * text, digital I/O and analog monitor output per channel. Every member forwards to a
 * RecorderPInvoke export and passes the native handle m_oNativeHandle held by the
 * AbstractNativeObjectWrapper base. The constructor gives the base a create delegate and a delete
 * delegate. It then builds each per-channel PropertyAccessor field from getter and setter lambdas
 * that take the handle and an int index. Arrays and blobs cross the boundary as Variants through
 * VariantSerializer, and any result that is not of the expected array type becomes an empty array.
 */
using ATLALARMSLib;
using Vigil.PInvoke;
using Vigil.PInvoke.Common;

namespace ATLVIGILLib
{
    /// <summary>
    /// Per-index properties are public PropertyAccessor fields keyed by channel, camera or monitor
    /// number, while single values are plain C# properties. Keyed values that need more than one
    /// argument are get_X and set_X method pairs.
    /// </summary>
    public class Recorder : AbstractNativeObjectWrapper, IRecorder
    {
        #region Properties
        /// <summary>
        /// RecordSpeed is keyed by both Channel and mode, which a single-key
        /// PropertyAccessor&lt;int, ...&gt; cannot express, so it is a method pair. The setter maps
        /// to the native put_RecordSpeed export.
        /// </summary>
        public double get_RecordSpeed(int Channel, int mode) => RecorderPInvoke.CRecorder__get_RecordSpeed(m_oNativeHandle, Channel, mode);
        public void set_RecordSpeed(int Channel, int mode, double newVal) => RecorderPInvoke.CRecorder__put_RecordSpeed(m_oNativeHandle, Channel, mode, newVal);
        /// <summary>
        /// These fields stay null until the constructor body assigns them. Each one is built there
        /// with a getter, a setter, or both, depending on which native exports the constructor
        /// wires in.
        /// </summary>
        public PropertyAccessor<int, eRecordStatus> RecordingStatus;
        public PropertyAccessor<int, eChannelRecordMode> RecordModeForDisplay;
        public PropertyAccessor<int, int> ClientImageSize;
        public PropertyAccessor<int, int> ClientCompRatio;
        public PropertyAccessor<int, bool> MotionSet;
        public PropertyAccessor<int, bool> ShowMotion;
        /// <summary>
        /// MotionMask has only a setter. The constructor's lambda turns the bool array into a
        /// Variant before it reaches native code.
        /// </summary>
        public PropertyAccessor<int, bool[]> MotionMask;
        public PropertyAccessor<int, int> MotionSensitivity;
        public PropertyAccessor<int, int> MotionTriggerBlocks;
        public PropertyAccessor<int, int> OSDFontSize;
        public PropertyAccessor<int, int> OSDTop;
        public PropertyAccessor<int, bool> ShowHicapFrames;
        /// <summary>
        /// This setting is not keyed by channel, so it is a plain property that calls the native
        /// getter or putter on every access, with nothing cached.
        /// </summary>
        public bool HICAPLiveShowCaption
        {
            get => RecorderPInvoke.CRecorder__get_HICAPLiveShowCaption(m_oNativeHandle);
            set => RecorderPInvoke.CRecorder__put_HICAPLiveShowCaption(m_oNativeHandle, value);
        }
        public PropertyAccessor<int, bool> ShowAnalogOutMultiplexerOSD;
        public PropertyAccessor<int, bool> ShowMotionAlarm;
        public PropertyAccessor<int, bool> PreviewMode;
        public PropertyAccessor<int, bool> HasRendered;
        public PropertyAccessor<int, bool> IsChannelSignalLoss;
        public PropertyAccessor<int, bool> VAEnabled;
        /// <summary>
        /// VADiagnose carries a VADiagnoseSettings value in both directions. Its setter passes the
        /// value by ref to the native putter.
        /// </summary>
        public PropertyAccessor<int, VADiagnoseSettings> VADiagnose;
        public PropertyAccessor<int, eViewMode> WideAngleCtrl;
        public PropertyAccessor<int, bool> IsWideAngleCam;
        public PropertyAccessor<int, int> ViewDegreeVal;
        public PropertyAccessor<int, ePanoDisplayType> PanoDisplayCtrl;
        public PropertyAccessor<int, bool> PanaCtrlEnable;
        public PropertyAccessor<int, bool> RotateCtrlEnable;
        public PropertyAccessor<int, bool> IsSubStreamRunning;
        /// <summary>
        /// Deserialize returns an object. The as int[] cast yields null when the Variant holds some
        /// other type, and ?? then gives a fresh empty array, so callers never see null. For
        /// example, a Variant holding a bool[] produces int[0] here, and the two out values from
        /// Deserialize are discarded.
        /// </summary>
        public int[] DIAlarmStatus => VariantSerializer.Deserialize(RecorderPInvoke.CRecorder__get_DIAlarmStatus(m_oNativeHandle), out _, out _) as int[] ?? new int[0];
        /// <summary>
        /// The window handle goes to and comes from the native object unchanged, as an nint.
        /// </summary>
        public nint DIhWnd
        {
            get => RecorderPInvoke.CRecorder__get_DIhWnd(m_oNativeHandle);
            set => RecorderPInvoke.CRecorder__put_DIhWnd(m_oNativeHandle, value);
        }
        /// <summary>
        /// This follows the same decode-and-fallback pattern as DIAlarmStatus, with bool[] as the
        /// expected type, so any other content reads as an empty array.
        /// </summary>
        public bool[] DOStatus => VariantSerializer.Deserialize(RecorderPInvoke.CRecorder__get_DOStatus(m_oNativeHandle), out _, out _) as bool[] ?? new bool[0];
        public nint RecorderStatusWindow
        {
            get => RecorderPInvoke.CRecorder__get_RecorderStatusWindow(m_oNativeHandle);
            set => RecorderPInvoke.CRecorder__put_RecorderStatusWindow(m_oNativeHandle, value);
        }
        public PropertyAccessor<int, bool> OSDVisible;
        public PropertyAccessor<int, bool> OnboardAnalyticsLicensed;
        public bool HICAPShowStatus
        {
            get => RecorderPInvoke.CRecorder__get_HICAPShowStatus(m_oNativeHandle);
            set => RecorderPInvoke.CRecorder__put_HICAPShowStatus(m_oNativeHandle, value);
        }
        /// <summary>
        /// DigitalPresetSourceInfo is a per-channel string with both a native getter and a native
        /// putter wired in the constructor.
        /// </summary>
        public PropertyAccessor<int, string> DigitalPresetSourceInfo;
        /// <summary>
        /// When no partition type is given, it defaults to ePartVideoGeneral. The native string is
        /// returned as is, with no parsing here.
        /// </summary>
        public string get_OldestFootage(EnumPartitionType partitionType = EnumPartitionType.ePartVideoGeneral) => RecorderPInvoke.CRecorder__get_OldestFootage(m_oNativeHandle, partitionType);
        public string get_NewestFootage(EnumPartitionType partitionType = EnumPartitionType.ePartVideoGeneral) => RecorderPInvoke.CRecorder__get_NewestFootage(m_oNativeHandle, partitionType);
        //NOTE: A property p["x"] implemented as a method set_p(string x,...)
        public void set_ShowHicapFrames(int nCamera, bool newVal) => ShowHicapFrames[nCamera] = newVal;
        /// <summary>
        /// This read-only value queries the native object on every read.
        /// </summary>
        public string OldestUnAcknowledgedError => RecorderPInvoke.CRecorder__get_OldestUnAcknowledgedError(m_oNativeHandle);
        /// <summary>
        /// The parameterless form passes false, so it does not ask the native side to leave out IP
        /// cameras.
        /// </summary>
        public int[] ActiveCameras => get_ActiveCameras(false);
        /// <summary>
        /// If the result is not an int array, an empty array is returned instead of null.
        /// </summary>
        public int[] get_ActiveCameras(bool ignoreIpcameras) => VariantSerializer.Deserialize(RecorderPInvoke.CRecorder__get_ActiveCameras(m_oNativeHandle, ignoreIpcameras), out _, out _) as int[] ?? new int[0];
        //NOTE: A property p["x"] implemented as a method set_p(string x,...)
        public void set_ShowAnalogOutMultiplexerOSD(int nMonitorNumber, bool newVal) => ShowAnalogOutMultiplexerOSD[nMonitorNumber] = newVal;
        /// <summary>
        /// Each read builds a new AlarmManager around the pointer the native getter returns. Two
        /// reads therefore give two distinct wrapper instances, and reference equality between them
        /// is false.
        /// </summary>
        public AlarmManager AlarmManager => new(RecorderPInvoke.CRecorder__get_AlarmManager(m_oNativeHandle));
        /// <summary>
        /// Both counts pass a fixed true as the second native argument, so callers cannot change
        /// that flag through these properties.
        /// </summary>
        public int DigitalInputs => RecorderPInvoke.CRecorder__get_DigitalInputs(m_oNativeHandle, true);
        public int DigitalOutputs => RecorderPInvoke.CRecorder__get_DigitalOutputs(m_oNativeHandle, true);
        public bool HasPolled => RecorderPInvoke.CRecorder__get_HasPolled(m_oNativeHandle);
        #endregion

        #region Functions
        /// <summary>
        /// Each method in this region forwards its arguments, in order, to the matching native
        /// export. Channel, camera and monitor numbers are not range-checked here.
        /// </summary>
        public string get_CaptureResolution(int Channel) => RecorderPInvoke.CRecorder__get_CaptureResolution(m_oNativeHandle, Channel);
        public string GetMotion(int Channel) => RecorderPInvoke.CRecorder__GetMotion(m_oNativeHandle, Channel);
        public void AdjustRecordingToDefaultFPS(int Channel) => RecorderPInvoke.CRecorder__AdjustRecordingToDefaultFPS(m_oNativeHandle, Channel);
        public void AdjustRecordingToMaxFPS(int Channel) => RecorderPInvoke.CRecorder__AdjustRecordingToMaxFPS(m_oNativeHandle, Channel);
        public void ChangeAnalogOutMultiplexerShape(int MonitorNumber, eAnalogMultiplexerShapes Shape, eAnalogMultiplexerOutputType OutputType) => RecorderPInvoke.CRecorder__ChangeAnalogOutMultiplexerShape(m_oNativeHandle, MonitorNumber, Shape, OutputType);
        public void ChannelActive(int nChannel, bool bActive) => RecorderPInvoke.CRecorder__ChannelActive(m_oNativeHandle, nChannel, bActive);
        public void ChannelForceRecord(int Channel, bool Active) => RecorderPInvoke.CRecorder__ChannelForceRecord(m_oNativeHandle, Channel, Active);
        public void ClearAnalogOutMultiplexerChannel(int MonitorNumber, int MultiplexerChannel) => RecorderPInvoke.CRecorder__ClearAnalogOutMultiplexerChannel(m_oNativeHandle, MonitorNumber, MultiplexerChannel);
        public bool CloseCentralStationChannel(int Channel) => RecorderPInvoke.CRecorder__CloseCentralStationChannel(m_oNativeHandle, Channel);
        /// <summary>
        /// WaitForCompletion is passed straight through, so whether the call blocks depends on the
        /// native side.
        /// </summary>
        public void CloseChannelFile(int Channel, bool WaitForCompletion) => RecorderPInvoke.CRecorder__CloseChannelFile(m_oNativeHandle, Channel, WaitForCompletion);
        public void CodecPreview()
        {
        }
        public void CopyImageToClipboard(int Cam, bool WithZoom) => RecorderPInvoke.CRecorder__CopyImageToClipboard(m_oNativeHandle, Cam, WithZoom);
        public bool CreateCentralStationChannel() => RecorderPInvoke.CRecorder__CreateCentralStationChannel(m_oNativeHandle);
        /// <summary>
        /// The native call takes the settings by ref, which needs a definitely assigned variable. A
        /// default-constructed local is filled first and then copied to the out parameter.
        /// </summary>
        public void GetDigitalInputSettings(int AlarmInput, out AlarmAlertSettings pSettings) {
            AlarmAlertSettings pSettings2 = new();
            RecorderPInvoke.CRecorder__GetDigitalInputSettings(m_oNativeHandle, AlarmInput, ref pSettings2);
            pSettings = pSettings2;
        }
        public int GetZoomRatio(int Channel) => RecorderPInvoke.CRecorder__GetZoomRatio(m_oNativeHandle, Channel);
        public void GotoPreset(int Channel, int Preset) => RecorderPInvoke.CRecorder__GotoPreset(m_oNativeHandle, Channel, Preset);
        public void HICAPLiveRepaint(int Cam) => RecorderPInvoke.CRecorder__HICAPLiveRepaint(m_oNativeHandle, Cam);
        /// <summary>
        /// The window handle, renderer pointer and the four layer numbers are forwarded as raw
        /// values, with no checks on them here.
        /// </summary>
        public void HICAPLiveViewer(int Cam, nint hWnd, nint pRenderer, int nVideoLayer, int nVideoSrcLayer, int nMiscLayer, int nMotionAlarmLayer) => RecorderPInvoke.CRecorder__HICAPLiveViewer(m_oNativeHandle, Cam, hWnd, pRenderer, nVideoLayer, nVideoSrcLayer, nMiscLayer, nMotionAlarmLayer);
        public bool IsChannelCapturing(int Channel) => RecorderPInvoke.CRecorder__IsChannelCapturing(m_oNativeHandle, Channel);
        public bool IsChannelRecording(int Channel) => RecorderPInvoke.CRecorder__IsChannelRecording(m_oNativeHandle, Channel);
        public void LoadDigitalPTZSettings(int Channel) => RecorderPInvoke.CRecorder__LoadDigitalPTZSettings(m_oNativeHandle, Channel);
        public void LoadSchedules(int Cam) => RecorderPInvoke.CRecorder__LoadSchedules(m_oNativeHandle, Cam);
        public bool MotionAlarmed(int Cam) => RecorderPInvoke.CRecorder__MotionAlarmed(m_oNativeHandle, Cam);
        public string MotionStatus(int Interval, int Sensitivity) => RecorderPInvoke.CRecorder__MotionStatus(m_oNativeHandle, Interval, Sensitivity);
        public void OSDAddString(int Channel, string strFrameText) => RecorderPInvoke.CRecorder__OSDAddString(m_oNativeHandle, Channel, strFrameText);
        public void OSDClear(int Channel, bool ClearCaption) => RecorderPInvoke.CRecorder__OSDClear(m_oNativeHandle, Channel, ClearCaption);
        public string OSDGetConcatenatedString(int Channel) => RecorderPInvoke.CRecorder__OSDGetConcatenatedString(m_oNativeHandle, Channel);
        /// <summary>
        /// Both offsets are bound directly to the native out parameters, so their values are
        /// whatever the native call writes.
        /// </summary>
        public void OSDGetOffsets(int Channel, out int pnXOffset, out int pnYOffset) => RecorderPInvoke.CRecorder__OSDGetOffsets(m_oNativeHandle, Channel, out pnXOffset, out pnYOffset);
        /// <summary>
        /// Colours and font weight are passed as plain ints, and the font name is passed as a
        /// string, all without conversion.
        /// </summary>
        public void OSDSetConfig(int Channel, int DwellTime, int NumLines, string strFontName, int FontSize, int BackColor, int FontColor, int FontWeight) => RecorderPInvoke.CRecorder__OSDSetConfig(m_oNativeHandle, Channel, DwellTime, NumLines, strFontName, FontSize, BackColor, FontColor, FontWeight);
        public void OSDSetFixedCaption(int Channel, string strCaption) => RecorderPInvoke.CRecorder__OSDSetFixedCaption(m_oNativeHandle, Channel, strCaption);
        public void OSDSetOffsets(int Channel, int XOffset, int YOffset) => RecorderPInvoke.CRecorder__OSDSetOffsets(m_oNativeHandle, Channel, XOffset, YOffset);
        public void OverrideFrameRate(int nChannel, bool newValue) => RecorderPInvoke.CRecorder__OverrideFrameRate(m_oNativeHandle, nChannel, newValue);
        public void PanaCtrl(int Channel, int PositionX, int PositionY, bool CtrlEnable) => RecorderPInvoke.CRecorder__PanaCtrl(m_oNativeHandle, Channel, PositionX, PositionY, CtrlEnable);
        public void PutZoom(int nCam, bool bZoom, int nLeft, int nTop, int nRight, int nBottom) => RecorderPInvoke.CRecorder__PutZoom(m_oNativeHandle, nCam, bZoom, nLeft, nTop, nRight, nBottom);
        
        /// <summary>
        /// The results come back as untyped objects from VariantSerializer, so callers must cast
        /// them to the array type they expect.
        /// </summary>
        public void QueryDIOHealth(out object vDI, out object vDO)
        {
            // Both arguments start as Variants built from empty byte arrays, so the native call
            // receives initialised Variants.
            Variant inVDI = VariantSerializer.Serialize(new byte[0]);
            Variant inVDO = VariantSerializer.Serialize(new byte[0]);
            
            RecorderPInvoke.CRecorder__QueryDIOHealth(m_oNativeHandle, inVDI, inVDO);
            
            // Each out value is whatever Deserialize yields from its Variant after the call, with
            // no fallback. This differs from the array properties above.
            vDI = VariantSerializer.Deserialize(inVDI, out _, out _);
            vDO = VariantSerializer.Deserialize(inVDO, out _, out _);
        }

        public void ReFresh(int Channel) => RecorderPInvoke.CRecorder__ReFresh(m_oNativeHandle, Channel);
        public void ReinitializeMotionAlarm(int Channel) => RecorderPInvoke.CRecorder__ReinitializeMotionAlarm(m_oNativeHandle, Channel);
        public void ResetDigitalPTZ(int Channel) => RecorderPInvoke.CRecorder__ResetDigitalPTZ(m_oNativeHandle, Channel);
        public void SaveDigitalPTZSettings(int Channel) => RecorderPInvoke.CRecorder__SaveDigitalPTZSettings(m_oNativeHandle, Channel);
        public void SetAnalogOutMultiplexerCamera(int MonitorNumber, int Channel, int MultiplexerChannel) => RecorderPInvoke.CRecorder__SetAnalogOutMultiplexerCamera(m_oNativeHandle, MonitorNumber, Channel, MultiplexerChannel);
        /// <summary>
        /// The remote host and user name strings are forwarded along with the relay number, state,
        /// trigger mode and pulse flag, unchanged.
        /// </summary>
        public void SetDO(int Relay, bool Close, eDOTriggerMode Mode, bool Pulse, string strRemoteHost, string strUsername) => RecorderPInvoke.CRecorder__SetDO(m_oNativeHandle, Relay, Close, Mode, Pulse, strRemoteHost, strUsername);
        public void SetPreset(int Channel, int Preset) => RecorderPInvoke.CRecorder__SetPreset(m_oNativeHandle, Channel, Preset);
        /// <summary>
        /// StartRecorder and StopRecorder take only the handle, because they act on the whole
        /// recorder rather than on one channel.
        /// </summary>
        public void StartRecorder() => RecorderPInvoke.CRecorder__StartRecorder(m_oNativeHandle);
        /// <summary>
        /// The image bytes are decoded from a Variant. If the content is not a byte array, an empty
        /// array is returned, so callers should check the Length before using the image. The
        /// quality value is forwarded without a range check.
        /// </summary>
        public byte[] StillShot(int Channel, bool local, int quality) => VariantSerializer.Deserialize(RecorderPInvoke.CRecorder__StillShot(m_oNativeHandle, Channel, local, quality), out _, out _) as byte[] ?? new byte[0];
        public void StopAnalogOutMultiplexerChannel(int MonitorNumber, int MultiplexerChannel) => RecorderPInvoke.CRecorder__StopAnalogOutMultiplexerChannel(m_oNativeHandle, MonitorNumber, MultiplexerChannel);
        public void StopRecorder() => RecorderPInvoke.CRecorder__StopRecorder(m_oNativeHandle);
        /// <summary>
        /// The native status code is returned as a raw int, not mapped to an enum.
        /// </summary>
        public int ThreadRunningStatus() => RecorderPInvoke.CRecorder__ThreadRunningStatus(m_oNativeHandle);
        public void VATest(int Channel, bool Test) => RecorderPInvoke.CRecorder__VATest(m_oNativeHandle, Channel, Test);
        #endregion

        /// <summary>
        /// The base constructor runs before this body, so the native object is created through the
        /// supplied lambda before any accessor is built. CRecorder__delete is handed over as the
        /// deleter for the base to call.
        /// </summary>
        public Recorder() : base(
            nativeObjectCreater: () => RecorderPInvoke.CRecorder__new(),
            nativeObjectDeleter: RecorderPInvoke.CRecorder__delete
        )
        {
            // The accessor lambdas take the handle as a parameter instead of reading
            // m_oNativeHandle, so the PropertyAccessor built with this supplies it on each call.
            RecordingStatus = new(
                this, getter: (handle, nCamera) => RecorderPInvoke.CRecorder__get_RecordingStatus(handle, nCamera)
            );
            RecordModeForDisplay = new(
                this, getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_RecordModeForDisplay(handle, nChannel)
            );
            // Accessors such as this one, given both lambdas, support reading and writing for each
            // channel index.
            ClientImageSize = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_ClientImageSize(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_ClientImageSize(handle, nChannel, newVal)
            );
            ClientCompRatio = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_ClientCompRatio(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_ClientCompRatio(handle, nChannel, newVal)
            );
            MotionSet = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_MotionSet(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_MotionSet(handle, nChannel, newVal)
            );
            ShowMotion = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_ShowMotion(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_ShowMotion(handle, nChannel, newVal)
            );
            // Each assignment builds a new Variant from the bool array before calling the native
            // putter. The array is not kept on the managed side.
            MotionMask = new(
                this,
                setter: (handle, nChannel, newVal) => {
                    Variant convertedVariant = VariantSerializer.Serialize(newVal);
                    // Set on interface
                    RecorderPInvoke.CRecorder__put_MotionMask(handle, nChannel, convertedVariant);
                }
            );
            // MotionSensitivity and MotionTriggerBlocks are wired with setters only, so no native
            // getter is reachable through them.
            MotionSensitivity = new(
                this,
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_MotionSensitivity(handle, nChannel, newVal)
            );
            MotionTriggerBlocks = new(
                this,
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_MotionTriggerBlocks(handle, nChannel, newVal)
            );
            OSDFontSize = new(
                this, getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_OSDFontSize(handle, nChannel)
            );
            OSDTop = new(
                this, getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_OSDTop(handle, nChannel)
            );
            ShowHicapFrames = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_ShowHicapFrames(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_ShowHicapFrames(handle, nChannel, newVal)
            );
            ShowAnalogOutMultiplexerOSD = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_ShowAnalogOutMultiplexerOSD(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_ShowAnalogOutMultiplexerOSD(handle, nChannel, newVal)
            );
            ShowMotionAlarm = new(
                this,
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_ShowMotionAlarm(handle, nChannel, newVal)
            );
            PreviewMode = new(
                this,
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_PreviewMode(handle, nChannel, newVal)
            );
            HasRendered = new(
                this, getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_HasRendered(handle, nChannel)
            );
            IsChannelSignalLoss = new(
                this, getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_IsChannelSignalLoss(handle, nChannel)
            );
            VAEnabled = new(
                this, getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_VAEnabled(handle, nChannel)
            );
            // The ref binds to the lambda's own parameter, not to the caller's variable. If the
            // native side replaces the value, the caller does not see the change.
            VADiagnose = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_VADiagnose(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_VADiagnose(handle, nChannel, ref newVal)
            );
            // WideAngleCtrl reads and writes an eViewMode per channel, through its own native
            // getter and putter.
            WideAngleCtrl = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_WideAngleCtrl(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_WideAngleCtrl(handle, nChannel, newVal)
            );
            IsWideAngleCam = new(
                this, getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_IsWideAngleCam(handle, nChannel)
            );
            ViewDegreeVal = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_ViewDegreeVal(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_ViewDegreeVal(handle, nChannel, newVal)
            );
            // PanoDisplayCtrl and PanaCtrlEnable are setter-only, while RotateCtrlEnable just
            // below has both directions.
            PanoDisplayCtrl = new(
                this,
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_PanoDisplayCtrl(handle, nChannel, newVal)
            );
            PanaCtrlEnable = new(
                this,
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_PanaCtrlEnable(handle, nChannel, newVal)
            );
            RotateCtrlEnable = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_RotateCtrlEnable(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_RotateCtrlEnable(handle, nChannel, newVal)
            );
            IsSubStreamRunning = new(
                this, getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_IsSubStreamRunning(handle, nChannel)
            );
            OSDVisible = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_OSDVisible(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_OSDVisible(handle, nChannel, newVal)
            );
            OnboardAnalyticsLicensed = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_OnboardAnalyticsLicensed(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_OnboardAnalyticsLicensed(handle, nChannel, newVal)
            );
            // This is the last accessor built. After this point every PropertyAccessor field
            // declared above has been assigned.
            DigitalPresetSourceInfo = new(
                this,
                getter: (handle, nChannel) => RecorderPInvoke.CRecorder__get_DigitalPresetSourceInfo(handle, nChannel),
                setter: (handle, nChannel, newVal) => RecorderPInvoke.CRecorder__put_DigitalPresetSourceInfo(handle, nChannel, newVal)
            );
        }
    }
}
