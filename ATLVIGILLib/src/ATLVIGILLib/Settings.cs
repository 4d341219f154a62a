using System;
using System.Runtime.InteropServices;

using Vigil.PInvoke;
using Vigil.PInvoke.Common;

using static ATLVIGILLib.SettingsPInvoke;

namespace ATLVIGILLib {
    /// <summary>
    /// Wraps one native settings object. Every property reads or writes the native store on each
    /// access; nothing is cached here except the plain auto-properties, which live only in this
    /// instance.
    /// </summary>
    public class Settings : AbstractNativeObjectWrapper, ISettings {
        /// <summary>
        /// Length of the zero-filled arrays returned when the native store yields no usable
        /// retention array. One element per input channel.
        /// </summary>
        private const int CAMERA_MAX_INPUT_CHANNEL = 256;

        #region Public Properties

        /// <summary>
        /// Indexed accessors take the index (port, monitor or channel) first and call the native
        /// getter or setter with that index on every access.
        /// </summary>
        public PropertyAccessor<int, eCOMBaudRate> COMBaudRate;
        public PropertyAccessor<int, eCOMStopBits> COMStopBits;
        public PropertyAccessor<int, eCOMParity> COMParity;
        public PropertyAccessor<int, eCOMDataBit> COMDataBit;
        public PropertyAccessor<int, bool[]> MotionMask;
        public PropertyAccessor<int, int> SequenceCameraCount;
        public PropertyAccessor<int, int[]> SequenceCameras;
        public PropertyAccessor<int, int[]> SequenceDwells;
        public PropertyAccessor<int, bool> SequenceEnabled;
        public PropertyAccessor<int, int> SaturationU;
        public PropertyAccessor<int, int> SaturationV;
        public PropertyAccessor<int, bool> ServerPushEnabled;
        public PropertyAccessor<int, bool> AutoRestartPTZ;
        public PropertyAccessor<int, eAutoRestartPTZMode> AutoRestartPTZMode;
        public PropertyAccessor<int, string> AutoRestartPTZPatternOrPresetName;
        public PropertyAccessor<int, int> AutoRestartPTZTimeout;
        public PropertyAccessor<int, bool> MotionAlarmRecordOnly;
        public PropertyAccessor<int, bool> PushButtonPTZ;
        public PropertyAccessor<int, bool> ServerPushAppendTimestamp;
        public PropertyAccessor<int, EmailSettings> MOSLSettings;
        public PropertyAccessor<int, PosLoggingSettings> PosLoggingSettings;
        public PropertyAccessor<int, PosAlarmSettings> PosAlarmSettings;

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// The base class receives the native constructor and destructor, so it creates the handle
        /// before any accessor below can use it.
        /// </summary>
        public Settings() : base(CSettings__new, CSettings__delete) {
            // Enum values cross the boundary as plain ints. A value the native side returns
            // outside the enum's defined members still casts without error.
            COMBaudRate = new PropertyAccessor<int, eCOMBaudRate>(this, (handle, port) => (eCOMBaudRate)CSettings__get_COMBaudRate(handle, port), (handle, port, baudRate) => CSettings__put_COMBaudRate(handle, port, (int)baudRate));
            COMStopBits = new PropertyAccessor<int, eCOMStopBits>(this, (handle, port) => (eCOMStopBits)CSettings__get_COMStopBits(handle, port), (handle, nCOMPort, newVal) => CSettings__put_COMStopBits(handle, nCOMPort, (int)newVal));
            COMParity = new PropertyAccessor<int, eCOMParity>(this, (handle, port) => (eCOMParity)CSettings__get_COMParity(handle, port), (handle, nCOMPort, newVal) => CSettings__put_COMParity(handle, nCOMPort, (int)newVal));
            COMDataBit = new PropertyAccessor<int, eCOMDataBit>(this, (handle, port) => CSettings__get_COMDataBit(handle, port), (handle, nCOMPort, newVal) => CSettings__put_COMDataBit(handle, nCOMPort, newVal));
            SequenceCameraCount = new PropertyAccessor<int, int>(this, (handle, nMon) => CSettings__get_SequenceCameraCount(handle, nMon), (handle, nMon, newVal) => CSettings__put_SequenceCameraCount(handle, nMon, newVal));
            SequenceEnabled = new PropertyAccessor<int, bool>(this, (handle, nMon) => CSettings__get_SequenceEnabled(handle, nMon), (handle, nMon, newVal) => CSettings__put_SequenceEnabled(handle, nMon, newVal));
            SaturationU = new PropertyAccessor<int, int>(this, (handle, channel) => CSettings__get_SaturationU(handle, channel), (handle, channel, newVal) => CSettings__put_SaturationU(handle, channel, newVal));
            SaturationV = new PropertyAccessor<int, int>(this, (handle, channel) => CSettings__get_SaturationV(handle, channel), (handle, channel, newVal) => CSettings__put_SaturationV(handle, channel, newVal));
            ServerPushEnabled = new PropertyAccessor<int, bool>(this, (handle, channel) => CSettings__get_ServerPushEnabled(handle, channel), (handle, channel, newVal) => CSettings__put_ServerPushEnabled(handle, channel, newVal));
            AutoRestartPTZ = new PropertyAccessor<int, bool>(this, (handle, channel) => CSettings__get_AutoRestartPTZ(handle, channel), (handle, channel, newVal) => CSettings__put_AutoRestartPTZ(handle, channel, newVal));
            AutoRestartPTZPatternOrPresetName = new PropertyAccessor<int, string>(this, (handle, channel) => CSettings__get_AutoRestartPTZPatternOrPresetName(handle, channel), (handle, channel, newVal) => CSettings__put_AutoRestartPTZPatternOrPresetName(handle, channel, newVal));
            AutoRestartPTZTimeout = new PropertyAccessor<int, int>(this, (handle, channel) => CSettings__get_AutoRestartPTZTimeout(handle, channel), (handle, channel, newVal) => CSettings__put_AutoRestartPTZTimeout(handle, channel, newVal));
            AutoRestartPTZMode = new PropertyAccessor<int, eAutoRestartPTZMode>(this, (handle, channel) => (eAutoRestartPTZMode)CSettings__get_AutoRestartPTZMode(handle, channel), (handle, channel, newVal) => CSettings__put_AutoRestartPTZMode(handle, channel, (int)newVal));
            MotionAlarmRecordOnly = new PropertyAccessor<int, bool>(this, (handle, channel) => CSettings__get_MotionAlarmRecordOnly(handle, channel), (handle, channel, newVal) => CSettings__put_MotionAlarmRecordOnly(handle, channel, newVal));
            PushButtonPTZ = new PropertyAccessor<int, bool>(this, (handle, channel) => CSettings__get_PushButtonPTZ(handle, channel), (handle, channel, newVal) => CSettings__put_PushButtonPTZ(handle, channel, newVal));
            ServerPushAppendTimestamp = new PropertyAccessor<int, bool>(this, (handle, channel) => CSettings__get_ServerPushAppendTimestamp(handle, channel), (handle, channel, newVal) => CSettings__put_ServerPushAppendTimestamp(handle, channel, newVal));
            MOSLSettings = new PropertyAccessor<int, EmailSettings>(this, (handle, channel) => CSettings__get_MOSLSettings(handle, channel), (handle, channel, newVal) => CSettings__put_MOSLSettings(handle, channel, newVal));
            PosLoggingSettings = new PropertyAccessor<int, PosLoggingSettings>(this, (handle, nTerminal) => CSettings__get_POSLoggingSettings(handle, nTerminal), (handle, nTerminal, newVal) => CSettings__put_POSLoggingSettings(handle, nTerminal, newVal));
            PosAlarmSettings = new PropertyAccessor<int, PosAlarmSettings>(this, (handle, nRegister) => CSettings__get_PosAlarmSettings(handle, nRegister), (handle, nRegister, newVal) => CSettings__put_PosAlarmSettings(handle, nRegister, newVal));
            // The mask crosses the boundary as a serialized variant. A result that is not a bool
            // array comes back as null rather than throwing.
            MotionMask = new PropertyAccessor<int, bool[]>(this, (handle, channel) => VariantSerializer.Deserialize(CSettings__get_MotionMask(handle, channel), out var _, out var _) as bool[], (handle, channel, newVal) => {
                var serializedData = VariantSerializer.Serialize(newVal);
                CSettings__put_MotionMask(handle, channel, serializedData);
            });
            // Same serialized-variant path as the motion mask. A non-int-array result becomes
            // null.
            SequenceCameras = new PropertyAccessor<int, int[]>(this, (handle, channel) => VariantSerializer.Deserialize(CSettings__get_SequenceCameras(handle, channel), out var _, out var _) as int[], (handle, channel, newVal) => {
                var serializedData = VariantSerializer.Serialize(newVal);
                CSettings__put_SequenceCameras(handle, channel, serializedData);
            });
            // Dwells are indexed by monitor like SequenceCameras, so the two arrays can be read
            // for the same monitor number.
            SequenceDwells = new PropertyAccessor<int, int[]>(this, (handle, channel) => VariantSerializer.Deserialize(CSettings__get_SequenceDwells(handle, channel), out var _, out var _) as int[], (handle, channel, newVal) => {
                var serializedData = VariantSerializer.Serialize(newVal);
                CSettings__put_SequenceDwells(handle, channel, serializedData);
            });
        }

        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Array properties return a fresh deserialized array on each get. Changing an element of
        /// the returned array does not reach the native store; assign the whole array back to
        /// persist it.
        /// </summary>
        public string[] CameraNames {
            // The `as` cast yields null when the variant holds anything other than a string array.
            get => VariantSerializer.Deserialize(CSettings__get_CameraNames(m_oNativeHandle), out var _, out var _) as string[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CameraNames(m_oNativeHandle, serializedData);
            }
        }

        public int[] CompressionRatios {
            get => VariantSerializer.Deserialize(CSettings__get_CompressionRatios(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CompressionRatios(m_oNativeHandle, serializedData);
            }
        }

        public bool AutoStartRecorder {
            get => CSettings__get_AutoStartRecorder(m_oNativeHandle);
            set => CSettings__put_AutoStartRecorder(m_oNativeHandle, value);
        }

        public bool DebugMode {
            get => CSettings__get_DebugMode(m_oNativeHandle);
            set => CSettings__put_DebugMode(m_oNativeHandle, value);
        }

        public bool EnableLogging {
            get => CSettings__get_EnableLogging(m_oNativeHandle);
            set => CSettings__put_EnableLogging(m_oNativeHandle, value);
        }

        public bool ResolveClientName {
            get => CSettings__get_ResolveClientName(m_oNativeHandle);
            set => CSettings__put_ResolveClientName(m_oNativeHandle, value);
        }

        public string[] AudioChannelNames => VariantSerializer.Deserialize(CSettings__get_AudioChannelNames(m_oNativeHandle), out var _, out var _) as string[];

        public int MaxLive {
            get => CSettings__get_MaxLive(m_oNativeHandle);
            set => CSettings__put_MaxLive(m_oNativeHandle, value);
        }

        /// <summary>
        /// The native side stores this value as a hex string, and the getter parses it into a
        /// pointer. For example, "1A2B" becomes 0x1A2B. Parsing follows the process pointer size,
        /// and text that is not hex, or too long for a pointer, throws.
        /// </summary>
        public IntPtr LogFile {
            get {
                var temp = CSettings__get_LogFile(m_oNativeHandle);
                return IntPtr.Size == 8 ? new IntPtr(Convert.ToInt64(temp, 16)) : new IntPtr(Convert.ToInt32(temp, 16));
            }
            // The setter does not store the pointer's numeric value. It reads the text the pointer
            // points at (platform default encoding) and stores that string.
            set {
                var temp = Marshal.PtrToStringAuto(value);
                CSettings__put_LogFile(m_oNativeHandle, temp);
            }
        }

        /// <summary>
        /// A null result means the stored variant was not an int array.
        /// </summary>
        public int[] ChannelRecordModes {
            get {
                object recordMode = VariantSerializer.Deserialize(CSettings__get_ChannelRecordModes(m_oNativeHandle), out var _, out var _);
                return recordMode as int[];
            }
            set {
                var recordModeVariant = VariantSerializer.Serialize(value);
                CSettings__put_ChannelRecordModes(m_oNativeHandle, recordModeVariant);
            }
        }

        public int[] MotionSensitivity {
            get => VariantSerializer.Deserialize(CSettings__get_MotionSensitivity(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_MotionSensitivity(m_oNativeHandle, serializedData);
            }
        }

        /// <summary>
        /// The non-indexed form always uses record mode 0. Use get_RecordSpeeds/set_RecordSpeeds
        /// for other modes.
        /// </summary>
        public string[] RecordSpeeds {
            get => VariantSerializer.Deserialize(CSettings__get_RecordSpeeds(m_oNativeHandle, 0), out var _, out var _) as string[];
            set {
                var serializedValue = VariantSerializer.Serialize(value);
                CSettings__put_RecordSpeeds(m_oNativeHandle, 0, serializedValue);
            }
        }

        /// <summary>
        /// The mode enum is passed to the native side as its integer value.
        /// </summary>
        public string[] get_RecordSpeeds(eChannelRecordMode mode) {
            object recordSpeeds = VariantSerializer.Deserialize(CSettings__get_RecordSpeeds(m_oNativeHandle, (int)mode), out var _, out var _);
            return recordSpeeds as string[];
        }

        public void set_RecordSpeeds(eChannelRecordMode mode, string[] recordSpeed) {
            var recordSpeedVariant = VariantSerializer.Serialize(recordSpeed);
            CSettings__put_RecordSpeeds(m_oNativeHandle, (int)mode, recordSpeedVariant);
        }

        public int[] PostMotionRecordTimer {
            get => VariantSerializer.Deserialize(CSettings__get_PostMotionRecordTimer(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_PostMotionRecordTimer(m_oNativeHandle, serializedData);
            }
        }

        public bool ACCameras {
            get => CSettings__get_ACCameras(m_oNativeHandle);
            set => CSettings__put_ACCameras(m_oNativeHandle, value);
        }

        public int[] RecordResolutions {
            get => VariantSerializer.Deserialize(CSettings__get_RecordResolutions(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_RecordResolutions(m_oNativeHandle, serializedData);
            }
        }

        public string ExtendLogonUserName {
            get => CSettings__get_ExtendLogonUserName(m_oNativeHandle);
            set => CSettings__put_ExtendLogonUserName(m_oNativeHandle, value);
        }

        public bool Watchdog {
            get => CSettings__get_Watchdog(m_oNativeHandle);
            set => CSettings__put_Watchdog(m_oNativeHandle, value);
        }

        public int WatchdogInterval {
            get => CSettings__get_WatchdogInterval(m_oNativeHandle);
            set => CSettings__put_WatchdogInterval(m_oNativeHandle, value);
        }

        public int COMPorts => CSettings__get_COMPorts(m_oNativeHandle);

        public bool[] CameraMaxDaysStorageEnabled {
            // Unlike most array getters, this one never returns null. If no bool array comes back,
            // it returns 256 false entries instead.
            get => VariantSerializer.Deserialize(CSettings__get_CameraMaxDaysStorageEnabled(m_oNativeHandle), out var _, out var _) as bool[] ?? new bool[CAMERA_MAX_INPUT_CHANNEL];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CameraMaxDaysStorageEnabled(m_oNativeHandle, serializedData);
            }
        }

        public int[] CameraMaxDaysStorage {
            // If no int array comes back, it returns 256 zeros instead of null.
            get => VariantSerializer.Deserialize(CSettings__get_CameraMaxDaysStorage(m_oNativeHandle), out var _, out var _) as int[] ?? new int[CAMERA_MAX_INPUT_CHANNEL];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CameraMaxDaysStorage(m_oNativeHandle, serializedData);
            }
        }

        public int[] CameraControlAddresses {
            get => VariantSerializer.Deserialize(CSettings__get_CameraControlAddresses(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CameraControlAddresses(m_oNativeHandle, serializedData);
            }
        }

        public int[] CameraControlTypes {
            get => VariantSerializer.Deserialize(CSettings__get_CameraControlTypes(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CameraControlTypes(m_oNativeHandle, serializedData);
            }
        }

        public int[] CameraControlCOMPorts {
            get => VariantSerializer.Deserialize(CSettings__get_CameraControlCOMPorts(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CameraControlCOMPorts(m_oNativeHandle, serializedData);
            }
        }

        /// <summary>
        /// Reads the video path only; call get_CurrentRootDataPath(true) for the audio path.
        /// </summary>
        public string CurrentRootDataPath => get_CurrentRootDataPath();

        public string GetCurrentRootDataPath(bool bAudio) => get_CurrentRootDataPath(bAudio);

        public string get_CurrentRootDataPath(bool bAudio = false) {
            return CSettings__get_CurrentRootDataPath(m_oNativeHandle, bAudio);
        }

        public bool[] CovertCameraMode {
            get => VariantSerializer.Deserialize(CSettings__get_CovertCameraMode(m_oNativeHandle), out var _, out var _) as bool[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CovertCameraMode(m_oNativeHandle, serializedData);
            }
        }

        public string SiteName {
            get => CSettings__get_SiteName(m_oNativeHandle);
            set => CSettings__put_SiteName(m_oNativeHandle, value);
        }

        public int[] POSCOMPorts {
            get => VariantSerializer.Deserialize(CSettings__get_POSCOMPorts(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_POSCOMPorts(m_oNativeHandle, serializedData);
            }
        }

        public bool[] POSEnabled {
            get => VariantSerializer.Deserialize(CSettings__get_POSEnabled(m_oNativeHandle), out var _, out var _) as bool[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_POSEnabled(m_oNativeHandle, serializedData);
            }
        }

        public int[] POSRegisterNumbers {
            get => VariantSerializer.Deserialize(CSettings__get_POSRegisterNumbers(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_POSRegisterNumbers(m_oNativeHandle, serializedData);
            }
        }

        public int[] POSTypes {
            get => VariantSerializer.Deserialize(CSettings__get_POSTypes(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_POSTypes(m_oNativeHandle, serializedData);
            }
        }

        public int POSDaysOfDataStorage {
            get => CSettings__get_POSDaysOfDataStorage(m_oNativeHandle);
            set => CSettings__put_POSDaysOfDataStorage(m_oNativeHandle, value);
        }

        public int POSMaxLiveScroll {
            get => CSettings__get_POSMaxLiveScroll(m_oNativeHandle);
            set => CSettings__put_POSMaxLiveScroll(m_oNativeHandle, value);
        }

        public bool NTSCCameras {
            get => CSettings__get_NTSCCameras(m_oNativeHandle);
            set => CSettings__put_NTSCCameras(m_oNativeHandle, value);
        }

        public int Timeout {
            get => CSettings__get_Timeout(m_oNativeHandle);
            set => CSettings__put_Timeout(m_oNativeHandle, value);
        }

        public bool AdjustClientFeed {
            get => CSettings__get_AdjustClientFeed(m_oNativeHandle);
            set => CSettings__put_AdjustClientFeed(m_oNativeHandle, value);
        }

        public bool RealTimeVideoAuthentication {
            get => CSettings__get_RealTimeVideoAuthentication(m_oNativeHandle);
            set => CSettings__put_RealTimeVideoAuthentication(m_oNativeHandle, value);
        }

        public bool LiveViewerOnStartup {
            get => CSettings__get_LiveViewerOnStartup(m_oNativeHandle);
            set => CSettings__put_LiveViewerOnStartup(m_oNativeHandle, value);
        }

        public bool RunSentinel {
            get => CSettings__get_RunSentinel(m_oNativeHandle);
            set => CSettings__put_RunSentinel(m_oNativeHandle, value);
        }

        public int MotionRows => CSettings__get_MotionRows(m_oNativeHandle);

        public int MotionCols => CSettings__get_MotionCols(m_oNativeHandle);

        public int AlarmConnectionRetry {
            get => CSettings__get_AlarmConnectionRetry(m_oNativeHandle);
            set => CSettings__put_AlarmConnectionRetry(m_oNativeHandle, value);
        }

        public int AlarmConnectionDelay {
            get => CSettings__get_AlarmConnectionDelay(m_oNativeHandle);
            set => CSettings__put_AlarmConnectionDelay(m_oNativeHandle, value);
        }

        public int[] PreFrameBuffer {
            get => VariantSerializer.Deserialize(CSettings__get_PreFrameBuffer(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_PreFrameBuffer(m_oNativeHandle, serializedData);
            }
        }

        public bool OffsiteBackupEnabled {
            get => CSettings__get_OffsiteBackupEnabled(m_oNativeHandle);
            set => CSettings__put_OffsiteBackupEnabled(m_oNativeHandle, value);
        }

        public string OffsiteBackupPath {
            get => CSettings__get_OffsiteBackupPath(m_oNativeHandle);
            set => CSettings__put_OffsiteBackupPath(m_oNativeHandle, value);
        }

        public int OffsiteBackupPreTimer {
            get => CSettings__get_OffsiteBackupPreTimer(m_oNativeHandle);
            set => CSettings__put_OffsiteBackupPreTimer(m_oNativeHandle, value);
        }

        public int OffsiteBackupPostTimer {
            get => CSettings__get_OffsiteBackupPostTimer(m_oNativeHandle);
            set => CSettings__put_OffsiteBackupPostTimer(m_oNativeHandle, value);
        }

        public int[] MotionTriggerBlocks {
            get => VariantSerializer.Deserialize(CSettings__get_MotionTriggerBlocks(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_MotionTriggerBlocks(m_oNativeHandle, serializedData);
            }
        }

        public bool LimitSearchToOneDay {
            get => CSettings__get_LimitSearchToOneDay(m_oNativeHandle);
            set => CSettings__put_LimitSearchToOneDay(m_oNativeHandle, value);
        }


        /// <summary>
        /// Shortcut over the indexed accessor, so every call goes to the native store.
        /// </summary>
        public int[] get_SequenceCameras(int nMonitor) {
            return SequenceCameras[nMonitor];
        }

        public int[] get_SequenceDwells(int nMonitor) {
            return SequenceDwells[nMonitor];
        }

        public bool KioskModeEnabled {
            get => CSettings__get_KioskModeEnabled(m_oNativeHandle);
            set => CSettings__put_KioskModeEnabled(m_oNativeHandle, value);
        }

        public bool HideMinMaxButtons {
            get => CSettings__get_HideMinMaxButtons(m_oNativeHandle);
            set => CSettings__put_HideMinMaxButtons(m_oNativeHandle, value);
        }

        public bool QuickRetrieveLongIntervals {
            get => CSettings__get_QuickRetrieveLongIntervals(m_oNativeHandle);
            set => CSettings__put_QuickRetrieveLongIntervals(m_oNativeHandle, value);
        }

        public bool[] SignalLossRecording {
            get => VariantSerializer.Deserialize(CSettings__get_SignalLossRecording(m_oNativeHandle), out var _, out var _) as bool[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_SignalLossRecording(m_oNativeHandle, serializedData);
            }
        }

        public bool StallResetEnabled {
            get => CSettings__get_StallResetEnabled(m_oNativeHandle);
            set => CSettings__put_StallResetEnabled(m_oNativeHandle, value);
        }

        public PosAlarmSettings get_PosAlarmSettings(int nRegister) {
            return CSettings__get_PosAlarmSettings(m_oNativeHandle, nRegister);
        }

        public void set_PosAlarmSettings(int nRegister, PosAlarmSettings settings) {
            CSettings__put_PosAlarmSettings(m_oNativeHandle, nRegister, settings);
        }

        public int IPPortData {
            get => CSettings__get_IPPortData(m_oNativeHandle);
            set => CSettings__put_IPPortData(m_oNativeHandle, value);
        }

        public int IPPortLive {
            get => CSettings__get_IPPortLive(m_oNativeHandle);
            set => CSettings__put_IPPortLive(m_oNativeHandle, value);
        }

        public int IPPortPlayback {
            get => CSettings__get_IPPortPlayback(m_oNativeHandle);
            set => CSettings__put_IPPortPlayback(m_oNativeHandle, value);
        }

        public int IPPortRemoteUpdates {
            get => CSettings__get_IPPortRemoteUpdates(m_oNativeHandle);
            set => CSettings__put_IPPortRemoteUpdates(m_oNativeHandle, value);
        }

        public int IPPortCameraControl {
            get => CSettings__get_IPPortCameraControl(m_oNativeHandle);
            set => CSettings__put_IPPortCameraControl(m_oNativeHandle, value);
        }

        public bool IPPortDataEnabled {
            get => CSettings__get_IPPortDataEnabled(m_oNativeHandle);
            set => CSettings__put_IPPortDataEnabled(m_oNativeHandle, value);
        }

        public bool IPPortLiveEnabled {
            get => CSettings__get_IPPortLiveEnabled(m_oNativeHandle);
            set => CSettings__put_IPPortLiveEnabled(m_oNativeHandle, value);
        }

        public bool IPPortPlaybackEnabled {
            get => CSettings__get_IPPortPlaybackEnabled(m_oNativeHandle);
            set => CSettings__put_IPPortPlaybackEnabled(m_oNativeHandle, value);
        }

        public bool IPPortRemoteUpdatesEnabled {
            get => CSettings__get_IPPortRemoteUpdatesEnabled(m_oNativeHandle);
            set => CSettings__put_IPPortRemoteUpdatesEnabled(m_oNativeHandle, value);
        }

        public bool IPPortCameraControlEnabled {
            get => CSettings__get_IPPortCameraControlEnabled(m_oNativeHandle);
            set => CSettings__put_IPPortCameraControlEnabled(m_oNativeHandle, value);
        }

        public bool CustomHelpEnabled {
            get => CSettings__get_CustomHelpEnabled(m_oNativeHandle);
            set => CSettings__put_CustomHelpEnabled(m_oNativeHandle, value);
        }

        /// <summary>
        /// Same hex-string-to-pointer conversion as LogFile. The setter reads the pointed-to text
        /// as ANSI, not the platform default encoding.
        /// </summary>
        public IntPtr CustomHelpAction {
            get {
                var temp = CSettings__get_CustomHelpAction(m_oNativeHandle);
                return IntPtr.Size == 8 ? new IntPtr(Convert.ToInt64(temp, 16)) : new IntPtr(Convert.ToInt32(temp, 16));
            }
            set {
                var temp = Marshal.PtrToStringAnsi(value);
                CSettings__put_CustomHelpAction(m_oNativeHandle, temp);
            }
        }

        /// <summary>
        /// The getter parses a hex string into a pointer value. The setter sends the ANSI
        /// text at the pointer, not the pointer itself.
        /// </summary>
        public IntPtr CustomHelpMenuText {
            get {
                var temp = CSettings__get_CustomHelpMenuText(m_oNativeHandle);
                return IntPtr.Size == 8 ? new IntPtr(Convert.ToInt64(temp, 16)) : new IntPtr(Convert.ToInt32(temp, 16));
            }
            set {
                var temp = Marshal.PtrToStringAnsi(value);
                CSettings__put_CustomHelpMenuText(m_oNativeHandle, temp);
            }
        }

        public string[] ActiveDataPaths => VariantSerializer.Deserialize(CSettings__get_ActiveDataPaths(m_oNativeHandle), out var _, out var _) as string[];

        public string[] RootDataPaths => VariantSerializer.Deserialize(CSettings__get_RootDataPaths(m_oNativeHandle), out var _, out var _) as string[];

        public string[] BackupDataPaths => VariantSerializer.Deserialize(CSettings__get_BackupDataPaths(m_oNativeHandle), out var _, out var _) as string[];

        /// <summary>
        /// Same hex/ANSI round trip as CustomHelpAction. Values written are text, while values read
        /// are parsed as hex.
        /// </summary>
        public IntPtr CloseLiveOnPlayback {
            get {
                var temp = CSettings__get_CloseLiveOnPlayback(m_oNativeHandle);
                return IntPtr.Size == 8 ? new IntPtr(Convert.ToInt64(temp, 16)) : new IntPtr(Convert.ToInt32(temp, 16));
            }
            set {
                var temp = Marshal.PtrToStringAnsi(value);
                CSettings__put_CloseLiveOnPlayback(m_oNativeHandle, temp);
            }
        }

        public bool RebootEnabled {
            get => CSettings__get_RebootEnabled(m_oNativeHandle);
            set => CSettings__put_RebootEnabled(m_oNativeHandle, value);
        }

        public int RebootPeriod {
            get => CSettings__get_RebootPeriod(m_oNativeHandle);
            set => CSettings__put_RebootPeriod(m_oNativeHandle, value);
        }

        /// <summary>
        /// The interval is stored natively as an int and cast to the enum without range checking.
        /// </summary>
        public eRebootInterval RebootPeriodInterval {
            get => (eRebootInterval)CSettings__get_RebootPeriodInterval(m_oNativeHandle);
            set => CSettings__put_RebootPeriodInterval(m_oNativeHandle, (int)value);
        }

        public bool RebootDayEnabled {
            get => CSettings__get_RebootDayEnabled(m_oNativeHandle);
            set => CSettings__put_RebootDayEnabled(m_oNativeHandle, value);
        }

        public int RebootDay {
            get => CSettings__get_RebootDay(m_oNativeHandle);
            set => CSettings__put_RebootDay(m_oNativeHandle, value);
        }

        public bool RebootHourEnabled {
            get => CSettings__get_RebootHourEnabled(m_oNativeHandle);
            set => CSettings__put_RebootHourEnabled(m_oNativeHandle, value);
        }

        public int RebootHour {
            get => CSettings__get_RebootHour(m_oNativeHandle);
            set => CSettings__put_RebootHour(m_oNativeHandle, value);
        }

        /// <summary>
        /// The getter parses hex into a pointer. The setter reads ANSI text from the pointer.
        /// </summary>
        public IntPtr DVRDateFormat {
            get {
                var temp = CSettings__get_DVRDateFormat(m_oNativeHandle);
                return IntPtr.Size == 8 ? new IntPtr(Convert.ToInt64(temp, 16)) : new IntPtr(Convert.ToInt32(temp, 16));
            }
            set {
                var temp = Marshal.PtrToStringAnsi(value);
                CSettings__put_DVRDateFormat(m_oNativeHandle, temp);
            }
        }

        public bool CustomDateFormatEnabled {
            get => CSettings__get_CustomDateFormatEnabled(m_oNativeHandle);
            set => CSettings__put_CustomDateFormatEnabled(m_oNativeHandle, value);
        }

        public bool LatchRelayOutputEnabled {
            get => CSettings__get_LatchRelayOutputEnabled(m_oNativeHandle);
            set => CSettings__put_LatchRelayOutputEnabled(m_oNativeHandle, value);
        }

        public int LatchRelayOutputNum {
            get => CSettings__get_LatchRelayOutputNum(m_oNativeHandle);
            set => CSettings__put_LatchRelayOutputNum(m_oNativeHandle, value);
        }

        public int StallResetInterval {
            get => CSettings__get_StallResetInterval(m_oNativeHandle);
            set => CSettings__put_StallResetInterval(m_oNativeHandle, value);
        }

        public bool ShowAcknowledgeableError {
            get => CSettings__get_ShowAcknowledgeableError(m_oNativeHandle);
            set => CSettings__put_ShowAcknowledgeableError(m_oNativeHandle, value);
        }

        public int FtpTimeout {
            get => CSettings__get_FtpTimeout(m_oNativeHandle);
            set => CSettings__put_FtpTimeout(m_oNativeHandle, value);
        }

        public int[] CameraControlCamNums {
            get => VariantSerializer.Deserialize(CSettings__get_CameraControlCamNums(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CameraControlCamNums(m_oNativeHandle, serializedData);
            }
        }

        public int IPPortRemoteReg {
            get => CSettings__get_IPPortRemoteReg(m_oNativeHandle);
            set => CSettings__put_IPPortRemoteReg(m_oNativeHandle, value);
        }

        public int IPPortSmartSearch {
            get => CSettings__get_IPPortSmartSearch(m_oNativeHandle);
            set => CSettings__put_IPPortSmartSearch(m_oNativeHandle, value);
        }

        public bool IPPortRemoteRegEnabled {
            get => CSettings__get_IPPortRemoteRegEnabled(m_oNativeHandle);
            set => CSettings__put_IPPortRemoteRegEnabled(m_oNativeHandle, value);
        }

        public bool IPPortSmartSearchEnabled {
            get => CSettings__get_IPPortSmartSearchEnabled(m_oNativeHandle);
            set => CSettings__put_IPPortSmartSearchEnabled(m_oNativeHandle, value);
        }

        public bool[] InactivityTriggerEnabled {
            get => VariantSerializer.Deserialize(CSettings__get_InactivityTriggerEnabled(m_oNativeHandle), out var _, out var _) as bool[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_InactivityTriggerEnabled(m_oNativeHandle, serializedData);
            }
        }

        public int[] InactivityTriggerRelay {
            get => VariantSerializer.Deserialize(CSettings__get_InactivityTriggerRelay(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_InactivityTriggerRelay(m_oNativeHandle, serializedData);
            }
        }

        public bool[] InactivityTriggerPulsed {
            get => VariantSerializer.Deserialize(CSettings__get_InactivityTriggerPulsed(m_oNativeHandle), out var _, out var _) as bool[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_InactivityTriggerPulsed(m_oNativeHandle, serializedData);
            }
        }

        public string DefaultEmailAddress {
            get => CSettings__get_DefaultEmailAddress(m_oNativeHandle);
            set => CSettings__put_DefaultEmailAddress(m_oNativeHandle, value);
        }

        public tagCodecSettings get_CodecSettings(int nCamera) {
            return CSettings__get_CodecSettings(m_oNativeHandle, nCamera);
        }

        public void set_CodecSettings(int nCamera, tagCodecSettings settings) {
            CSettings__put_CodecSettings(m_oNativeHandle, nCamera, settings);
        }

        public int Cameras {
            get => CSettings__get_Cameras(m_oNativeHandle);
            set => CSettings__put_Cameras(m_oNativeHandle, value);
        }

        public bool UseOverlayLight {
            get => CSettings__get_UseOverlayLight(m_oNativeHandle);
            set => CSettings__put_UseOverlayLight(m_oNativeHandle, value);
        }

        public bool[] SignalLossHardware {
            get => VariantSerializer.Deserialize(CSettings__get_SignalLossHardware(m_oNativeHandle), out var _, out var _) as bool[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_SignalLossHardware(m_oNativeHandle, serializedData);
            }
        }

        public bool[] SignalLossSoftware {
            get => VariantSerializer.Deserialize(CSettings__get_SignalLossSoftware(m_oNativeHandle), out var _, out var _) as bool[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_SignalLossSoftware(m_oNativeHandle, serializedData);
            }
        }

        public int[] SignalLossSensitivity {
            get => VariantSerializer.Deserialize(CSettings__get_SignalLossSensitivity(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_SignalLossSensitivity(m_oNativeHandle, serializedData);
            }
        }

        public string SMTPServerLocation {
            get => CSettings__get_SMTPServerLocation(m_oNativeHandle);
            set => CSettings__put_SMTPServerLocation(m_oNativeHandle, value);
        }

        /// <summary>
        /// Per-camera read-only arrays. Each call deserializes fresh, and a variant of the wrong
        /// type yields null.
        /// </summary>
        public int[] get_CameraControlAlarmEventDI(int camera) => VariantSerializer.Deserialize(CSettings__get_CameraControlAlarmEventDI(m_oNativeHandle, camera), out var _, out var _) as int[];

        public int[] get_CameraControlAlarmEventMode(int camera) => VariantSerializer.Deserialize(CSettings__get_CameraControlAlarmEventMode(m_oNativeHandle, camera), out var _, out var _) as int[];

        public string[] get_CameraControlAlarmEventPreset(int camera) => VariantSerializer.Deserialize(CSettings__get_CameraControlAlarmEventPreset(m_oNativeHandle, camera), out var _, out var _) as string[];
        public int[] get_CameraControlAlarmEventReturnPTZAfterAlarmMode(int camera) => VariantSerializer.Deserialize(CSettings__get_CameraControlAlarmEventReturnPTZAfterAlarmMode(m_oNativeHandle, camera), out var _, out var _) as int[];
        public string[] get_CameraControlAlarmEventReturnPTZAfterAlarmName(int camera) => VariantSerializer.Deserialize(CSettings__get_CameraControlAlarmEventReturnPTZAfterAlarmName(m_oNativeHandle, camera), out var _, out var _) as string[];
        public int[] get_CameraControlAlarmEventReturnPTZAfterAlarmDwell(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlAlarmEventReturnPTZAfterAlarmDwell(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        /// <summary>
        /// Held only in this instance; nothing is read from or written to the native store.
        /// </summary>
        public IntPtr POSPriorityCameras { get; set; }

        public int POSRecordsOfDataStorage {
            get => CSettings__get_POSRecordsOfDataStorage(m_oNativeHandle);
            set => CSettings__put_POSRecordsOfDataStorage(m_oNativeHandle, value);
        }

        public string DefaultEmailFriendlyName {
            get => CSettings__get_DefaultEmailFriendlyName(m_oNativeHandle);
            set => CSettings__put_DefaultEmailFriendlyName(m_oNativeHandle, value);
        }

        public int OffsiteBackupInput {
            get => CSettings__get_OffsiteBackupInput(m_oNativeHandle);
            set => CSettings__put_OffsiteBackupInput(m_oNativeHandle, value);
        }

        /// <summary>
        /// Unlike its playback counterpart, the setter reads the pointer text with the platform
        /// default encoding (UTF-16 on Windows) rather than ANSI.
        /// </summary>
        public IntPtr ClosePlaybackOnLive {
            get {
                var temp = CSettings__get_ClosePlaybackOnLive(m_oNativeHandle);
                return IntPtr.Size == 8 ? new IntPtr(Convert.ToInt64(temp, 16)) : new IntPtr(Convert.ToInt32(temp, 16));
            }
            set {
                var temp = Marshal.PtrToStringAuto(value);
                CSettings__put_ClosePlaybackOnLive(m_oNativeHandle, temp);
            }
        }

        /// <summary>
        /// Thin wrappers over the SaturationU/SaturationV accessors for callers that use method
        /// syntax.
        /// </summary>
        public int get_SaturationU(int nChannel) {
            return SaturationU[nChannel];
        }

        public void set_SaturationU(int nChannel, int newValue) {
            SaturationU[nChannel] = newValue;
        }

        public int get_SaturationV(int nChannel) {
            return SaturationV[nChannel];
        }

        public int GetSaturationU(int nChannel) => get_SaturationU(nChannel);
        public void SetSaturationU(int nChannel, int newValue) => set_SaturationU(nChannel, newValue);
        public int GetSaturationV(int nChannel) => get_SaturationV(nChannel);
        public void SetSaturationV(int nChannel, int newValue) => set_SaturationV(nChannel, newValue);

        public void set_SaturationV(int nChannel, int newValue) {
            SaturationV[nChannel] = newValue;
        }

        /// <summary>
        /// These auto-properties are kept only in this instance and never reach the native store.
        /// </summary>
        public int OverlayLightSaturationU { get; set; }

        public int OverlayLightSaturationV { get; set; }

        public int OverlayLightBrightness { get; set; }

        public int OverlayLightContrast { get; set; }

        public bool DefaultVisualSearchEnabled { get; set; }

        public EnumPartitionType PartitionPriority {
            get => (EnumPartitionType)CSettings__get_PartitionPriority(m_oNativeHandle);
            set => CSettings__put_PartitionPriority(m_oNativeHandle, (int)value);
        }

        /// <summary>
        /// Held only in this instance; not persisted natively.
        /// </summary>
        public ProxySettings ProxySettings { get; set; }

        public bool POSExternalSource {
            get => CSettings__get_POSExternalSource(m_oNativeHandle);
            set => CSettings__put_POSExternalSource(m_oNativeHandle, value);
        }

        public int DisplayFPS {
            get => CSettings__get_DisplayFPS(m_oNativeHandle);
            set => CSettings__put_DisplayFPS(m_oNativeHandle, value);
        }

        public int OverrideFrameRate {
            get => CSettings__get_OverrideFrameRate(m_oNativeHandle);
            set => CSettings__put_OverrideFrameRate(m_oNativeHandle, value);
        }

        public int AutoLogoffTimeout {
            get => CSettings__get_AutoLogoffTimeout(m_oNativeHandle);
            set => CSettings__put_AutoLogoffTimeout(m_oNativeHandle, value);
        }

        public int PCIBandwidth {
            get => CSettings__get_PCIBandwidth(m_oNativeHandle);
            set => CSettings__put_PCIBandwidth(m_oNativeHandle, value);
        }

        public int POSSearchItemNumber {
            get => CSettings__get_POSSearchItemNumber(m_oNativeHandle);
            set => CSettings__put_POSSearchItemNumber(m_oNativeHandle, value);
        }

        /// <summary>
        /// By default this reads the settings without the user-setting variant; pass true to
        /// request it.
        /// </summary>
        public tagIPCameraSettings get_IPCameraSettings(int nChannel, bool bUseUserSetting = false) {
            return CSettings__get_IPCameraSettings(m_oNativeHandle, nChannel, bUseUserSetting);
        }

        /// <summary>
        /// The struct is taken by ref but passed on by value, so changes the native side makes do
        /// not flow back to the caller.
        /// </summary>
        public void set_IPCameraSettings(int nChannel, bool bUseUserSetting, ref tagIPCameraSettings settings) {
            CSettings__put_IPCameraSettings(m_oNativeHandle, nChannel, bUseUserSetting, settings);
        }

        public bool UseSoftwareLiveOverlay {
            get => CSettings__get_UseSoftwareLiveOverlay(m_oNativeHandle);
            set => CSettings__put_UseSoftwareLiveOverlay(m_oNativeHandle, value);
        }

        public bool IsSpareDVR {
            get => CSettings__get_IsSpareDVR(m_oNativeHandle);
            set => CSettings__put_IsSpareDVR(m_oNativeHandle, value);
        }

        public string HMTimeServer {
            get => CSettings__get_HMTimeServer(m_oNativeHandle);
            set => CSettings__put_HMTimeServer(m_oNativeHandle, value);
        }

        /// <summary>
        /// No list form exists natively; use get_FirstFootageDate.
        /// </summary>
        public string[] FirstFootageDate => throw new NotImplementedException();

        public string get_FirstFootageDate(string oldestFootage) {
            return CSettings__get_FirstFootageDate(m_oNativeHandle, oldestFootage);
        }

        public int NTPSyncHour {
            get => CSettings__get_NTPSyncHour(m_oNativeHandle);
            set => CSettings__put_NTPSyncHour(m_oNativeHandle, value);
        }

        public int NTPSyncMinute {
            get => CSettings__get_NTPSyncMinute(m_oNativeHandle);
            set => CSettings__put_NTPSyncMinute(m_oNativeHandle, value);
        }

        public bool NTPEnabled {
            get => CSettings__get_NTPEnabled(m_oNativeHandle);
            set => CSettings__put_NTPEnabled(m_oNativeHandle, value);
        }

        public string NTPServer {
            get => CSettings__get_NTPServer(m_oNativeHandle);
            set => CSettings__put_NTPServer(m_oNativeHandle, value);
        }

        public bool EnlargeSingleLiveView {
            get => CSettings__get_EnlargeSingleLiveView(m_oNativeHandle);
            set => CSettings__put_EnlargeSingleLiveView(m_oNativeHandle, value);
        }

        /// <summary>
        /// Held only in this instance; not persisted natively.
        /// </summary>
        public string AudioDeviceDesc { get; set; }

        public string ChatAudioDevice {
            get => CSettings__get_ChatAudioDevice(m_oNativeHandle);
            set => CSettings__put_ChatAudioDevice(m_oNativeHandle, value);
        }

        public bool SMTPAuthenticationRequired {
            get => CSettings__get_SMTPAuthenticationRequired(m_oNativeHandle);
            set => CSettings__put_SMTPAuthenticationRequired(m_oNativeHandle, value);
        }

        public string SMTPUser {
            get => CSettings__get_SMTPUser(m_oNativeHandle);
            set => CSettings__put_SMTPUser(m_oNativeHandle, value);
        }

        public string SMTPPasswd {
            get => CSettings__get_SMTPPasswd(m_oNativeHandle);
            set => CSettings__put_SMTPPasswd(m_oNativeHandle, value);
        }

        public bool ExportAuditing {
            get => CSettings__get_ExportAuditing(m_oNativeHandle);
            set => CSettings__put_ExportAuditing(m_oNativeHandle, value);
        }

        public string ExportAuditFileDir {
            get => CSettings__get_ExportAuditFileDir(m_oNativeHandle);
            set => CSettings__put_ExportAuditFileDir(m_oNativeHandle, value);
        }

        public int IPPortChat {
            get => CSettings__get_IPPortChat(m_oNativeHandle);
            set => CSettings__put_IPPortChat(m_oNativeHandle, value);
        }

        public bool IPPortChatEnabled {
            get => CSettings__get_IPPortChatEnabled(m_oNativeHandle);
            set => CSettings__put_IPPortChatEnabled(m_oNativeHandle, value);
        }

        public int CaptureBoardNumber => CSettings__get_CaptureBoardNumber(m_oNativeHandle);

        public bool EnableAnalogOutMultiplexerOSD {
            get => CSettings__get_EnableAnalogOutMultiplexerOSD(m_oNativeHandle);
            set => CSettings__put_EnableAnalogOutMultiplexerOSD(m_oNativeHandle, value);
        }

        public bool ShowLiveCaptions {
            get => CSettings__get_ShowLiveCaptions(m_oNativeHandle);
            set => CSettings__put_ShowLiveCaptions(m_oNativeHandle, value);
        }

        public string ServerPushPath {
            get => CSettings__get_ServerPushPath(m_oNativeHandle);
            set => CSettings__put_ServerPushPath(m_oNativeHandle, value);
        }

        public int ServerPushInterval {
            get => CSettings__get_ServerPushInterval(m_oNativeHandle);
            set => CSettings__put_ServerPushInterval(m_oNativeHandle, value);
        }

        public bool ServerPushOverlayText {
            get => CSettings__get_ServerPushOverlayText(m_oNativeHandle);
            set => CSettings__put_ServerPushOverlayText(m_oNativeHandle, value);
        }

        public string ServerPushUsername {
            get => CSettings__get_ServerPushUsername(m_oNativeHandle);
            set => CSettings__put_ServerPushUsername(m_oNativeHandle, value);
        }

        public string ServerPushPassword {
            get => CSettings__get_ServerPushPassword(m_oNativeHandle);
            set => CSettings__put_ServerPushPassword(m_oNativeHandle, value);
        }

        public int ScreenSaverTimeout {
            get => CSettings__get_ScreenSaverTimeout(m_oNativeHandle);
            set => CSettings__put_ScreenSaverTimeout(m_oNativeHandle, value);
        }

        public string[] AudioDataPaths => VariantSerializer.Deserialize(CSettings__get_AudioDataPaths(m_oNativeHandle), out var _, out var _) as string[];

        public bool ExtendLogonEnabled {
            get => CSettings__get_ExtendLogonEnabled(m_oNativeHandle);
            set => CSettings__put_ExtendLogonEnabled(m_oNativeHandle, value);
        }

        /// <summary>
        /// Held only in this instance; not persisted natively.
        /// </summary>
        public IntPtr LastClickedMainTbrMiscBtn { get; set; }

        /// <summary>
        /// Always asks for the video path index (false), matching CurrentRootDataPath.
        /// </summary>
        public int CurrentRootDataPathIndex => CSettings__get_CurrentRootDataPathIndex(m_oNativeHandle, false);

        public bool UseXECAPSoftwareMux {
            get => CSettings__get_UseXECAPSoftwareMux(m_oNativeHandle);
            set => CSettings__put_UseXECAPSoftwareMux(m_oNativeHandle, value);
        }

        public int MaxTotalIPCameraFPS {
            get => CSettings__get_MaxTotalIPCameraFPS(m_oNativeHandle);
            set => CSettings__put_MaxTotalIPCameraFPS(m_oNativeHandle, value);
        }

        public bool DVRHasScavenged => CSettings__get_DVRHasScavenged(m_oNativeHandle);

        public int[] Bitrates {
            get => VariantSerializer.Deserialize(CSettings__get_Bitrates(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_Bitrates(m_oNativeHandle, serializedData);
            }
        }

        public int FootageCheckInterval {
            get => CSettings__get_FootageCheckInterval(m_oNativeHandle);
            set => CSettings__put_FootageCheckInterval(m_oNativeHandle, value);
        }

        public int HikMaxOverlayFPS {
            get => CSettings__get_HikMaxOverlayFPS(m_oNativeHandle);
            set => CSettings__put_HikMaxOverlayFPS(m_oNativeHandle, value);
        }

        public bool HikNonRealTime {
            get => CSettings__get_HikNonRealTime(m_oNativeHandle);
            set => CSettings__put_HikNonRealTime(m_oNativeHandle, value);
        }

        /// <summary>
        /// Held only in this instance; not persisted natively.
        /// </summary>
        public HikCaptionSettings HikCaptionSettings { get; set; }

        public IntPtr CustomHelpParams { get; set; }

        public bool AudioForceSoftwareLive {
            get => CSettings__get_AudioForceSoftwareLive(m_oNativeHandle);
            set => CSettings__put_AudioForceSoftwareLive(m_oNativeHandle, value);
        }

        public bool SentinelFootageCheckEnabled {
            get => CSettings__get_SentinelFootageCheckEnabled(m_oNativeHandle);
            set => CSettings__put_SentinelFootageCheckEnabled(m_oNativeHandle, value);
        }

        public int SMTPPort {
            get => CSettings__get_SMTPPort(m_oNativeHandle);
            set => CSettings__put_SMTPPort(m_oNativeHandle, value);
        }

        public string[] POSPriorityCamerasToRegistersMap {
            get => VariantSerializer.Deserialize(CSettings__get_POSPriorityCamerasToRegistersMap(m_oNativeHandle), out var _, out var _) as string[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_POSPriorityCamerasToRegistersMap(m_oNativeHandle, serializedData);
            }
        }

        public string[] CameraControlUserNames {
            get => VariantSerializer.Deserialize(CSettings__get_CameraControlUserNames(m_oNativeHandle), out var _, out var _) as string[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CameraControlUserNames(m_oNativeHandle, serializedData);
            }
        }

        public string[] CameraControlPasswords {
            get => VariantSerializer.Deserialize(CSettings__get_CameraControlPasswords(m_oNativeHandle), out var _, out var _) as string[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_CameraControlPasswords(m_oNativeHandle, serializedData);
            }
        }

        public int[] POSIPPorts {
            get => VariantSerializer.Deserialize(CSettings__get_POSIPPorts(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_POSIPPorts(m_oNativeHandle, serializedData);
            }
        }

        public int[] POSConnectionTypes {
            get => VariantSerializer.Deserialize(CSettings__get_POSConnectionTypes(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_POSConnectionTypes(m_oNativeHandle, serializedData);
            }
        }

        public string[] PriorityAudioChannel {
            get => VariantSerializer.Deserialize(CSettings__get_PriorityAudioChannel(m_oNativeHandle), out var _, out var _) as string[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_PriorityAudioChannel(m_oNativeHandle, serializedData);
            }
        }

        public bool UsagePerformance {
            get => CSettings__get_UsagePerformance(m_oNativeHandle);
            set => CSettings__put_UsagePerformance(m_oNativeHandle, value);
        }

        public int AlarmPlaybackPreEvent {
            get => CSettings__get_AlarmPlaybackPreEvent(m_oNativeHandle);
            set => CSettings__put_AlarmPlaybackPreEvent(m_oNativeHandle, value);
        }

        public bool AllowAutoDetect {
            get => CSettings__get_AllowAutoDetect(m_oNativeHandle);
            set => CSettings__put_AllowAutoDetect(m_oNativeHandle, value);
        }

        public int IPPortHTTP {
            get => CSettings__get_IPPortHTTP(m_oNativeHandle);
            set => CSettings__put_IPPortHTTP(m_oNativeHandle, value);
        }

        public bool IPPortHTTPEnabled {
            get => CSettings__get_IPPortHTTPEnabled(m_oNativeHandle);
            set => CSettings__put_IPPortHTTPEnabled(m_oNativeHandle, value);
        }

        public bool EnableLogonLimit {
            get => CSettings__get_EnableLogonLimit(m_oNativeHandle);
            set => CSettings__put_EnableLogonLimit(m_oNativeHandle, value);
        }

        public int HTTPThroughput {
            get => CSettings__get_HTTPThroughput(m_oNativeHandle);
            set => CSettings__put_HTTPThroughput(m_oNativeHandle, value);
        }

        public bool EnableSkipChannel {
            get => CSettings__get_EnableSkipChannel(m_oNativeHandle);
            set => CSettings__put_EnableSkipChannel(m_oNativeHandle, value);
        }

        public tagSubStreamSettings SubStreamSettings => CSettings__get_SubStreamSettings(m_oNativeHandle);

        // Explicit, because the SubStreamSettings property's getter already takes this name.
        tagSubStreamSettings ISettings.get_SubStreamSettings() {
            return CSettings__get_SubStreamSettings(m_oNativeHandle);
        }

        /// <summary>
        /// Taken by ref for interface compatibility. The native call receives a copy.
        /// </summary>
        public void set_SubStreamSettings(ref tagSubStreamSettings settings) {
            CSettings__put_SubStreamSettings(m_oNativeHandle, settings);
        }

        public bool UseDirectDraw {
            get => CSettings__get_UseDirectDraw(m_oNativeHandle);
            set => CSettings__put_UseDirectDraw(m_oNativeHandle, value);
        }

        public bool DisplayPOSDataOSD {
            get => CSettings__get_DisplayPOSDataOSD(m_oNativeHandle);
            set => CSettings__put_DisplayPOSDataOSD(m_oNativeHandle, value);
        }

        public bool CheckHikOverlayMode {
            get => CSettings__get_CheckHikOverlayMode(m_oNativeHandle);
            set => CSettings__put_CheckHikOverlayMode(m_oNativeHandle, value);
        }

        /// <summary>
        /// The property form is local to this instance. Only the per-camera get_ methods read the
        /// native store.
        /// </summary>
        public int[] CameraControlVAEventEnable { get; set; }

        public int[] get_CameraControlVAEventEnable(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlVAEventEnable(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        public int[] CameraControlVAEventMode { get; set; }

        public int[] get_CameraControlVAEventMode(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlVAEventMode(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        public string[] CameraControlVAEventPreset { get; set; }

        public string[] get_CameraControlVAEventPreset(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlVAEventPreset(m_oNativeHandle, nCamera), out var _, out var _) as string[];

        public int[] CameraControlVAEventReturnPTZAfterVAMode { get; set; }

        public int[] get_CameraControlVAEventReturnPTZAfterVAMode(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlVAEventReturnPTZAfterVAMode(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        public string[] CameraControlVAEventReturnPTZAfterVAPreset { get; set; }

        public string[] get_CameraControlVAEventReturnPTZAfterVAPreset(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlVAEventReturnPTZAfterVAPreset(m_oNativeHandle, nCamera), out var _, out var _) as string[];

        public int[] CameraControlVAEventReturnPTZAfterVADwell { get; set; }

        public int[] get_CameraControlVAEventReturnPTZAfterVADwell(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlVAEventReturnPTZAfterVADwell(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        public int[] CameraControlVAEventCameraID { get; set; }

        public int[] get_CameraControlVAEventCameraID(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlVAEventCameraID(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        public string[] CameraControlVAEventRuleID { get; set; }

        public string[] get_CameraControlVAEventRuleID(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlVAEventRuleID(m_oNativeHandle, nCamera), out var _, out var _) as string[];

        public bool ReduceResolutionForClient {
            get => CSettings__get_ReduceResolutionForClient(m_oNativeHandle);
            set => CSettings__put_ReduceResolutionForClient(m_oNativeHandle, value);
        }

        public int ReduceResolutionMaxCPU {
            get => CSettings__get_ReduceResolutionMaxCPU(m_oNativeHandle);
            set => CSettings__put_ReduceResolutionMaxCPU(m_oNativeHandle, value);
        }

        public bool SMTPSSLRequired {
            get => CSettings__get_SMTPSSLRequired(m_oNativeHandle);
            set => CSettings__put_SMTPSSLRequired(m_oNativeHandle, value);
        }

        public string[] PriorityAudioTalkDevice {
            get => VariantSerializer.Deserialize(CSettings__get_PriorityAudioTalkDevice(m_oNativeHandle), out var _, out var _) as string[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_PriorityAudioTalkDevice(m_oNativeHandle, serializedData);
            }
        }

        public int IPPortDiagnostic => CSettings__get_IPPortDiagnostic(m_oNativeHandle);

        public int MaxDiagnosticClients => CSettings__get_MaxDiagnosticClients(m_oNativeHandle);

        public tagEasyLinkSettings EasyLinkSettings => CSettings__get_EasyLinkSettings(m_oNativeHandle);

        // Explicit, because the EasyLinkSettings property's getter already takes this name.
        tagEasyLinkSettings ISettings.get_EasyLinkSettings() {
            return CSettings__get_EasyLinkSettings(m_oNativeHandle);
        }

        /// <summary>
        /// The struct is passed by value to the native side, so the caller's copy is not updated.
        /// </summary>
        public void set_EasyLinkSettings(ref tagEasyLinkSettings settings) {
            CSettings__put_EasyLinkSettings(m_oNativeHandle, settings);
        }

        public bool UseClientAsMainInterface {
            get => CSettings__get_UseClientAsMainInterface(m_oNativeHandle);
            set => CSettings__put_UseClientAsMainInterface(m_oNativeHandle, value);
        }

        /// <summary>
        /// Held only in this instance; not persisted natively.
        /// </summary>
        public bool[] ThreeDPTZ { get; set; } = new bool[CAMERA_MAX_INPUT_CHANNEL];

        public int SentinelFootageCheckThreshold {
            get => CSettings__get_SentinelFootageCheckThreshold(m_oNativeHandle);
            set => CSettings__put_SentinelFootageCheckThreshold(m_oNativeHandle, value);
        }

        /// <summary>
        /// Held only in this instance; not persisted natively.
        /// </summary>
        public string ExtendLogonPassword { get; set; }

        public int ScavengerThresholdPercentage {
            get => CSettings__get_ScavengerThresholdPercentage(m_oNativeHandle);
            set => CSettings__put_ScavengerThresholdPercentage(m_oNativeHandle, value);
        }

        public bool BlackBoxInterface {
            get => CSettings__get_BlackBoxInterface(m_oNativeHandle);
            set => CSettings__put_BlackBoxInterface(m_oNativeHandle, value);
        }

        public int AlarmPlaybackPostEvent {
            get => CSettings__get_AlarmPlaybackPostEvent(m_oNativeHandle);
            set => CSettings__put_AlarmPlaybackPostEvent(m_oNativeHandle, value);
        }

        public bool HTTPSOnlyEnabled {
            get => CSettings__get_HTTPSOnlyEnabled(m_oNativeHandle);
            set => CSettings__put_HTTPSOnlyEnabled(m_oNativeHandle, value);
        }

        /// <summary>
        /// The property is local. The per-terminal get_/set_ methods below go to the native store.
        /// </summary>
        public PosLoggingSettings POSLoggingSettings { get; set; }

        public PosLoggingSettings get_PosLoggingSettings(int nTerminal) {
            return CSettings__get_POSLoggingSettings(m_oNativeHandle, nTerminal);
        }

        public void set_PosLoggingSettings(int nTerminal, PosLoggingSettings settings) {
            CSettings__put_POSLoggingSettings(m_oNativeHandle, nTerminal, settings);
        }

        /// <summary>
        /// The enable flag and the two limits below are kept only in this instance; only
        /// IsMaxDatesOfStorageEnabled is native.
        /// </summary>
        public bool IsMaxVideoAudioRecordsEnabled { get; set; }

        public bool IsMaxDatesOfStorageEnabled {
            get => CSettings__get_IsMaxDatesOfStorageEnabled(m_oNativeHandle);
            set => CSettings__put_IsMaxDatesOfStorageEnabled(m_oNativeHandle, value);
        }

        public int MaxVideoAudioRecords { get; set; }

        public int MaxDatesOfStorage { get; set; }

        public bool DisableClientMinMaxButtons {
            get => CSettings__get_DisableClientMinMaxButtons(m_oNativeHandle);
            set => CSettings__put_DisableClientMinMaxButtons(m_oNativeHandle, value);
        }

        public bool IsAllowRapidStreamOnLive {
            get => CSettings__get_IsAllowRapidStreamOnLive(m_oNativeHandle);
            set => CSettings__put_IsAllowRapidStreamOnLive(m_oNativeHandle, value);
        }

        public int IPPortWebBrowser {
            get => CSettings__get_IPPortWebBrowser(m_oNativeHandle);
            set => CSettings__put_IPPortWebBrowser(m_oNativeHandle, value);
        }

        public bool IPPortWebBrowserEnabled {
            get => CSettings__get_IPPortWebBrowserEnabled(m_oNativeHandle);
            set => CSettings__put_IPPortWebBrowserEnabled(m_oNativeHandle, value);
        }

        public int POSPurgeMethod {
            get => CSettings__get_POSPurgeMethod(m_oNativeHandle);
            set => CSettings__put_POSPurgeMethod(m_oNativeHandle, value);
        }

        public string[] IsVariableRecordSpeeds {
            get => VariantSerializer.Deserialize(CSettings__get_IsVariableRecordSpeeds(m_oNativeHandle), out var _, out var _) as string[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_IsVariableRecordSpeeds(m_oNativeHandle, serializedData);
            }
        }

        public bool DetectMotionOnSubStream {
            get => CSettings__get_DetectMotionOnSubStream(m_oNativeHandle);
            set => CSettings__put_DetectMotionOnSubStream(m_oNativeHandle, value);
        }

        public int HikCustomizedGOP {
            get => CSettings__get_HikCustomizedGOP(m_oNativeHandle);
            set => CSettings__put_HikCustomizedGOP(m_oNativeHandle, value);
        }

        public int NTPSyncFrequence {
            get => CSettings__get_NTPSyncFrequence(m_oNativeHandle);
            set => CSettings__put_NTPSyncFrequence(m_oNativeHandle, value);
        }

        public int[] POSUDPPorts {
            get => VariantSerializer.Deserialize(CSettings__get_POSUDPPorts(m_oNativeHandle), out var _, out var _) as int[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_POSUDPPorts(m_oNativeHandle, serializedData);
            }
        }

        public string[] POSMulticastAddresses {
            get => VariantSerializer.Deserialize(CSettings__get_POSMulticastAddresses(m_oNativeHandle), out var _, out var _) as string[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_POSMulticastAddresses(m_oNativeHandle, serializedData);
            }
        }

        public string[] POSInterfaceAddresses {
            get => VariantSerializer.Deserialize(CSettings__get_POSInterfaceAddresses(m_oNativeHandle), out var _, out var _) as string[];
            set {
                var serializedData = VariantSerializer.Serialize(value);
                CSettings__put_POSInterfaceAddresses(m_oNativeHandle, serializedData);
            }
        }

        /// <summary>
        /// These upload settings are kept only in this instance and are not persisted.
        /// </summary>
        public bool UploadYoutube { get; set; }

        public int UploadYoutubeChannel { get; set; }

        public string YoutubeKey { get; set; }

        public bool IsChangeUserPasswordPeriodically {
            get => CSettings__get_IsChangeUserPasswordPeriodically(m_oNativeHandle);
            set => CSettings__put_IsChangeUserPasswordPeriodically(m_oNativeHandle, value);
        }

        public int ChangeUserPasswordPerDays {
            get => CSettings__get_ChangeUserPasswordPerDays(m_oNativeHandle);
            set => CSettings__put_ChangeUserPasswordPerDays(m_oNativeHandle, value);
        }

        public bool get_IsPasswordUpToDate(string username) {
            return CSettings__get_IsPasswordUpToDate(m_oNativeHandle, username);
        }

        public int MaxLockedFootagePercent {
            get => CSettings__get_MaxLockedFootagePercent(m_oNativeHandle);
            set => CSettings__put_MaxLockedFootagePercent(m_oNativeHandle, value);
        }

        public int RetentionLoginAuditMonths {
            get => CSettings__get_RetentionLoginAuditMonths(m_oNativeHandle);
            set => CSettings__put_RetentionLoginAuditMonths(m_oNativeHandle, value);
        }

        public bool IsRententionAuditLoginAttempts {
            get => CSettings__get_IsRententionAuditLoginAttempts(m_oNativeHandle);
            set => CSettings__put_IsRententionAuditLoginAttempts(m_oNativeHandle, value);
        }

        public bool SMTPTLSRequired {
            get => CSettings__get_SMTPTLSRequired(m_oNativeHandle);
            set => CSettings__put_SMTPTLSRequired(m_oNativeHandle, value);
        }

        public bool EmailAlertsEnabled {
            get => CSettings__get_EmailAlertsEnabled(m_oNativeHandle);
            set => CSettings__put_EmailAlertsEnabled(m_oNativeHandle, value);
        }

        public int MaxPlayback {
            get => CSettings__get_MaxPlayback(m_oNativeHandle);
            set => CSettings__put_MaxPlayback(m_oNativeHandle, value);
        }

        public int MaxDefaultConnections {
            get => CSettings__get_MaxDefaultConnections(m_oNativeHandle);
            set => CSettings__put_MaxDefaultConnections(m_oNativeHandle, value);
        }

        /// <summary>
        /// The property forms are local. The per-camera get_ methods read native data.
        /// </summary>
        public int[] CameraControlMAEventEnable { get; set; }

        public int[] get_CameraControlMAEventEnable(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlMAEventEnable(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        public int[] CameraControlMAEventCameraID { get; set; }

        public int[] get_CameraControlMAEventCameraID(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlMAEventCameraID(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        public int[] CameraControlMAEventMode { get; set; }

        public int[] get_CameraControlMAEventMode(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlMAEventMode(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        public string[] CameraControlMAEventPreset { get; set; }

        public string[] get_CameraControlMAEventPreset(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlMAEventPreset(m_oNativeHandle, nCamera), out var _, out var _) as string[];

        public int[] get_CameraControlMAEventReturnPTZAfterMAMode(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlMAEventReturnPTZAfterMAMode(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        public string[] CameraControlMAEventReturnPTZAfterMAPreset { get; set; }

        public string[] get_CameraControlMAEventReturnPTZAfterMAPreset(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlMAEventReturnPTZAfterMAPreset(m_oNativeHandle, nCamera), out var _, out var _) as string[];

        public int[] CameraControlMAEventReturnPTZAfterMADwell { get; set; }

        public int[] get_CameraControlMAEventReturnPTZAfterMADwell(int nCamera) => VariantSerializer.Deserialize(CSettings__get_CameraControlMAEventReturnPTZAfterMADwell(m_oNativeHandle, nCamera), out var _, out var _) as int[];

        public bool HostPlaybackInVigil => CSettings__get_HostPlaybackInVigil(m_oNativeHandle);

        public void ClearSequence(int Mon) {
            CSettings__ClearSequence(m_oNativeHandle, Mon);
        }

        public string DiskSpaceFree(string strDrive) {
            return CSettings__DiskSpaceFree(m_oNativeHandle, strDrive);
        }

        public void FlushRegistry() {
            CSettings__FlushRegistry(m_oNativeHandle);
        }

        public int GetBrightness(int Channel) {
            return CSettings__GetBrightness(m_oNativeHandle, Channel);
        }

        public int GetContrast(int Channel) {
            return CSettings__GetContrast(m_oNativeHandle, Channel);
        }

        public int GetHue(int Channel) {
            return CSettings__GetHue(m_oNativeHandle, Channel);
        }

        /// <summary>
        /// The native struct carries the mask as a serialized variant. It is unpacked here into a
        /// bool array and the other fields are copied one by one. The direct cast throws if the
        /// variant is not a bool array.
        /// </summary>
        public void GetMotionAlarmSettings(int Channel, out MotionAlarmSettings pSettings) {
            var nativeSettings = CSettings__GetMotionAlarmSettings(m_oNativeHandle, Channel);
            var motionMask = (bool[])VariantSerializer.Deserialize(nativeSettings.motionSettings.arrMotionMask, out var _, out var _);
            // Start from default so any field not copied below is zero or null rather than left
            // over.
            pSettings = default(MotionAlarmSettings);
            pSettings.alertSettings = nativeSettings.alertSettings;
            pSettings.nPostMotionTimer = nativeSettings.nPostMotionTimer;
            pSettings.nVector = nativeSettings.nVector;
            pSettings.nVectorTimeout = nativeSettings.nVectorTimeout;
            pSettings.sVectorUICoords = nativeSettings.sVectorUICoords;
            pSettings.motionSettings.nMotionSensitivity = nativeSettings.motionSettings.nMotionSensitivity;
            pSettings.motionSettings.nMotionTriggerBlocks = nativeSettings.motionSettings.nMotionTriggerBlocks;
            pSettings.motionSettings.arrMotionMask = motionMask;
        }

        public int GetSharpness(int Channel) {
            return CSettings__GetSharpness(m_oNativeHandle, Channel);
        }

        public void RestartYoutubeStream() {
            CSettings__RestartYoutubeStream(m_oNativeHandle);
        }

        public void SetBrightness(int Channel, int Setting) {
            CSettings__SetBrightness(m_oNativeHandle, Channel, Setting);
        }

        public void SetContrast(int Channel, int Setting) {
            CSettings__SetContrast(m_oNativeHandle, Channel, Setting);
        }

        public void SetHue(int Channel, int Setting) {
            CSettings__SetHue(m_oNativeHandle, Channel, Setting);
        }

        /// <summary>
        /// Mirror of GetMotionAlarmSettings. The mask is serialized first because the native struct
        /// holds it only in variant form. Persist is passed through to the native side unchanged.
        /// </summary>
        public void SetMotionAlarmSettings(int Channel, MotionAlarmSettings pSettings, bool Persist) {
            var serializedMask = VariantSerializer.Serialize(pSettings.motionSettings.arrMotionMask);
            // Start from default so unset fields reach the native side as zero or null.
            var nativeSettings = default(MotionAlarmSettingsTemp);
            nativeSettings.alertSettings = pSettings.alertSettings;
            nativeSettings.nPostMotionTimer = pSettings.nPostMotionTimer;
            nativeSettings.nVector = pSettings.nVector;
            nativeSettings.nVectorTimeout = pSettings.nVectorTimeout;
            nativeSettings.sVectorUICoords = pSettings.sVectorUICoords;
            nativeSettings.motionSettings.nMotionSensitivity = pSettings.motionSettings.nMotionSensitivity;
            nativeSettings.motionSettings.nMotionTriggerBlocks = pSettings.motionSettings.nMotionTriggerBlocks;
            nativeSettings.motionSettings.arrMotionMask = serializedMask;
            CSettings__SetMotionAlarmSettings(m_oNativeHandle, Channel, nativeSettings, Persist);
        }

        public void SetSharpness(int Channel, int Setting) {
            CSettings__SetSharpness(m_oNativeHandle, Channel, Setting);
        }

        public void UpdateUserPasswordDate(int nType, string sUserName) {
            CSettings__UpdateUserPasswordDate(m_oNativeHandle, nType, sUserName);
        }

        /// <summary>
        /// The settings are per channel: use the MOSLSettings accessor or get_/set_MOSLSettings.
        /// </summary>
        EmailSettings ISettings.MOSLSettings { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }

        public EmailSettings get_MOSLSettings(int nChannel) {
            return CSettings__get_MOSLSettings(m_oNativeHandle, nChannel);
        }

        /// <summary>
        /// The struct is passed by value, so the native call cannot alter the caller's copy.
        /// </summary>
        public void set_MOSLSettings(int nChannel, ref EmailSettings settings) {
            CSettings__put_MOSLSettings(m_oNativeHandle, nChannel, settings);
        }

        #endregion Public Methods
    }
}
