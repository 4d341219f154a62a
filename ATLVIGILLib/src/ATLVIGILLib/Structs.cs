// PROTECTED REGION ID(id.csharp.structs.using) ENABLED START
using System.Buffers;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Xml.Serialization;
using Vigil.PInvoke.Common;
using Vigil.PInvoke.Interfaces;
// PROTECTED REGION END

// PROTECTED REGION ID(id.csharp.structs) ENABLED START
namespace ATLVIGILLib
{
    /// <summary>
    /// Plain data types for device, recording, audio, codec and network settings, with the
    /// enumerations that name their modes; none of them carries logic. The structs keep on/off
    /// flags as int fields (b prefix) and text as string. Some fields are enum-typed, such as the
    /// audio source, while others, such as eIPAudioType, stay plain int. Many enums give several
    /// names to one value, so code written against either naming compiles to the same number; for
    /// such a value, ToString or Enum.GetName may return any of the names. Explicit numbers leave
    /// gaps in several enums, so a cast int may match no member.
    /// </summary>
    public struct VADiagnoseSettings
    {
        /// <summary>
        /// Each flag is an int, not a bool, so it can hold any 32-bit value; the struct itself sets
        /// no range and no default beyond zero.
        /// </summary>
        public int bShowLandscape;
        public int bShowPersonSize;
        public int bShowInvalidRegion;
        public int bShowTrace;
        public int bShowObjectInformation;
        public int bShowStatus;
        public int nDisplayLayer;
    }

    /// <summary>
    /// Values are distinct powers of two, so masks combine with bitwise OR: DIO | Motion gives 3,
    /// and (mask &amp; eAlarmMaskLoitering) != 0 tests one bit. Without a Flags attribute, a
    /// combined value such as 3 prints as the number 3.
    /// </summary>
    public enum eAlarmMask
    {
        eAlarmMaskUnknown = 0,
        eAlarmMaskDIO = 1,
        eAlarmMaskMotion = 2,
        eAlarmMaskLoitering = 4,
        eAlarmMaskPOS = 8,
    }

    public enum eAnalogMultiplexerOutputType
    {
        eUnkown = 0x00000000,
        eCVBS = 0x00000001,
        eHDMI = 0x00000002
    }

    /// <summary>
    /// The numbers are not channel counts: e16chShape is 11 and e9chShape is 7, and 1, 3 and 9 are
    /// unused, so casting a channel count gives the wrong shape or none.
    /// </summary>
    public enum eAnalogMultiplexerShapes
    {
        e1chShape = 0x00000000,
        e4chShape = 0x00000002,
        e6chShape = 0x00000004,
        e7chShape = 0x00000005,
        e8chShape = 0x00000006,
        e9chShape = 0x00000007,
        e10chShape = 0x00000008,
        e13chShape = 0x0000000A,
        e16chShape = 0x0000000B,
        // Names 001 uses for the values above.
        eAnalogMultiplexerShape1x1 = e1chShape,
        eAnalogMultiplexerShape2x2 = e4chShape,
        eAnalogMultiplexerShape3x3 = e9chShape,
        eAnalogMultiplexerShape4x4 = e16chShape,
        eAnalogMultiplexerShape6LayoutNew = e6chShape,
        eAnalogMultiplexerShape8 = e8chShape,
        eAnalogMultiplexerShape10 = e10chShape,
        eAnalogMultiplexerShape13 = e13chShape
    }

    public enum eAttachVideoFormat
    {
        eVideoFormatMjp = 0,
        eVideoFormatMp4
    }

    public enum eAudioNotifyType
    {
        eAudioNotifyNone = 0x00000000,
        eAudioNotifyBeep = 0x00000001,
        eAudioNotifyWave = 0x00000002
    }

    public enum eAudioRecordMode
    {
        eAudioIdle = 0x00000000,
        eAudioActivity = 0x00000001,
        eAudioAlarm = 0x00000002
    }

    /// <summary>
    /// Implicit numbering continues after the explicit 0, so ePreset is 1 and eTour 2; every alias
    /// below resolves to one of these, e.g. eARPTZPreset and eGotoPreset are both 1.
    /// </summary>
    public enum eAutoRestartPTZMode
    {
        eAutoRestartPTZDisabled = -1,
        ePattern = 0,
        ePreset,
        eTour,
        // Names 001 uses for the values above.
        eRepeatPattern = ePattern,
        eGotoPreset = ePreset,
        eStartTour = eTour,
        eARPTZPreset = ePreset,
        eARPTZTour = eTour
    }

    /// <summary>
    /// Holds the same names and numbers, 0 to 2, as the first members of tagBeepOnMotion, but the
    /// two are separate types and need an explicit cast between them.
    /// </summary>
    public enum eBeepOnMotion
    {
        eNoBeep,
        eSystemBeep,
        eWavFile
    };

    public enum eBitrate
    {
        eBitrateMin = 0x00000000,
        eBitrateLow = 0x00000001,
        eBitrateMedium = 0x00000002,
        eBitrateHigh = 0x00000003,
        eBitrateMax = 0x00000004
    }

    /// <summary>
    /// Members are positions from 0, not rates: (int)eCOMBaudRate.e9600 is 3, so a baud figure must
    /// be mapped, not cast.
    /// </summary>
    public enum eCOMBaudRate
    {
        e1200,
        e2400,
        e4800,
        e9600,
        e19200,
        e38400
    }

    public enum eCOMDataBit
    {
        e7DataBits,
        e8DataBits
    }

    public enum eCOMParity
    {
        eNone,
        eEven,
        eOdd,
        eMark,
        eSpace
    }

    public enum eCOMStopBits
    {
        e1StopBits,
        e1_5StopBits,
        e2StopBits
    }

    /// <summary>
    /// The aliases pick out the active pair: E_CAMERA_STATUS_ACTIVE is 1 and E_CAMERA_STATUS_MOTION
    /// is 3.
    /// </summary>
    public enum eCameraStatus
    {
        eInactiveFromBoard = 0,
        eActiveFromBoard,
        eInactiveFromIPCamera,
        eActiveFromIPCamera,
        // The two active states, as 001 names them.
        E_CAMERA_STATUS_ACTIVE = eActiveFromBoard,
        E_CAMERA_STATUS_MOTION = eActiveFromIPCamera
    }

    /// <summary>
    /// eMotionAlarm is 4 and has no alias; the three alias groups below cover only values 0 to 2.
    /// </summary>
    public enum eChannelRecordMode
    {
        eConstant = 0x00000000,
        eMotion,
        eAlarm,
        eSchedule,
        eMotionAlarm,
        // Names 001 uses for the values above.
        CHAN_RECORD_CONSTANT = eConstant,
        CHAN_RECORD_MOTION = eMotion,
        CHAN_RECORD_ALARM = eAlarm,
        CR_CONSTANT = eConstant,
        CR_MOTION = eMotion,
        CR_ALARM = eAlarm,
        eRecordConstant = eConstant,
        eRecordMotion = eMotion,
        eRecordAlarm = eAlarm
    }

    /// <summary>
    /// Implicit values run from eMIS8 = 0 to eHICAP25 = 8; 9 and 10 are skipped.
    /// </summary>
    public enum eLanlanexBoard
    {
        eMIS8 = 0,
        eMIS16,
        eMID8,
        eMID16,
        eHICAP50,
        eHICAP100,
        eHICAP200,
        eZEUS16,
        eHICAP25,
        /// <summary>
        /// Counting resumes from 11: eNOCARD is 14, eHIKx 19, eCPROHV4000 20 and eCPROHD4000 21.
        /// </summary>
        eXECAP200 = 11,
        eXECAP100,
        eXECAP50,
        eNOCARD,
        eACTI4100,
        eXED4010,
        eXED4020,
        eXED4040,
        eHIKx,
        eCPROHV4000,
        eCPROHD4000,
        // Names 001 uses for the Hik and CPro boards above.
        DVR_D_HIKAIRV100 = eHIKx,
        DVR_D_HIKAIRV100_COMBO = eCPROHV4000,
        DVR_D_HIKAIRV100_COMBO_SC = eCPROHD4000,
        CPROMAX = eCPROHV4000,
        cPROMax_E = eCPROHD4000,
        // Boards 001 names that the list above lacks.
        CAP_D = 22,
        VPOST50 = 23,
        IFVAULT = 24,
        eVPCIe851 = 25
    }

    public enum eLanlanexDIOBoard
    {
        eDIOBoardNone = 0x00000000,
        eDIOBoard0402 = 0x00000001,
        eDIOBoard0404 = 0x00000002,
        eDIOBoard0804 = 0x00000003,
        eDIOBoardUSB1616 = 0x00000004,
        eDIOBoardOnboard = 0x00000005
    }

    public enum eDOTriggerMode
    {
        eDOTriggerNone = 0x00000000,
        eDOTriggerLatched = 0x00000001,
        eDOTriggerManual = 0x00000002,
        eDOTriggerRemote = 0x00000003,
        eDOTriggerKeyboard = 0x00000004,
        /// <summary>
        /// Numbering jumps from 4 to 10, leaving 5 to 9 without a name.
        /// </summary>
        eDOTriggerMotion = 10,
        eDOTriggerSignalLoss = 11,
        eDOTriggerVA = 12,
        eDOTriggerPOS = 13,
        eDOTriggerDI = 14,
        // Names 001 uses for the values above.
        DOT_SCRIPT = eDOTriggerRemote,
        E_LOCAL_TRIGGER_POS = eDOTriggerPOS
    }

    public enum eDaysOfWeek
    {
        /// <summary>
        /// eInderterminate is -1, outside the 0 to 6 day range; the days use the same numbers as
        /// System.DayOfWeek, Sunday 0 to Saturday 6.
        /// </summary>
        eInderterminate = -1,
        eSunday = 0,
        eMonday,
        eTuesday,
        eWednesday,
        eThursday,
        eFriday,
        eSaturday
    }

    public enum eExportMediaType
    {
        eExportVideo,
        eExportAudio
    }

    public enum eExportThreadStatus
    {
        /// <summary>
        /// Counting from -2: eNotReady is -1, eRunning 0, eEndNormal 1 and eEndHasNoFreeSpace 7.
        /// </summary>
        eHasFailed = -2,
        eNotReady,
        eRunning,
        eEndNormal,
        eEndUserCancel,
        eEndCheckSum,
        eEndCancelOpen,
        eEndOtherError,
        eEndNoFrame,
        eEndHasNoFreeSpace
    }

    public enum eMPEGFieldType
    {
        eMPEGFullField = 0,
        eMPEGFirstField,
        eMPEGSecondField
    }

    public enum eMediaFileType
    {
        /// <summary>
        /// Starts at 1, so default(eMediaFileType), which is 0, names no member.
        /// </summary>
        eFileMJPG = 1,
        eFileMPEG
    }

    public enum ePanoDisplayType
    {
        eSourceVideoOnly = 0,
        eSourceAnd360,
        eGlobal2DAnd3D,
        eSourceDisabled
    }

    public enum eRebootInterval
    {
        eDays, eWeeks,
        eRebootInterval_Days = eDays
    }

    public enum eRecordStatus
    {
        eNoRecording,
        eRecording,
        ePostRecording,
        eFollowing,
        /// <summary>
        /// 99 is set apart from the states 0 to 3; a member added after eFollowing would take 4.
        /// </summary>
        eIndeterminate = 99
    }

    public enum eViewMode
    {
        ePanaViewMode = 0,
        eQuadViewMode
    }

    public enum eVigilConnectTestResult
    {
        eSuccess = 0,
        eStreamServerServiceIsNotRuning = 1,
        eSmartSearchServiceIsNotRuning = 2,
        eFailedToGetRelayServer = 3,
        eNatTraversalSucceedCannotAccessDvr = 4,
        eFailedToConnectDvr = 5
    }

    public enum eVolumeSelection
    {
        eCaptureVolume,
        eDetectionVolume,
        eLiveVolume
    }

    /// <summary>
    /// eSource decides which of the fields below apply, per their comments; in
    /// default(tagAudioSettings) every string is null and eSource is eAudioNone.
    /// </summary>
    public struct tagAudioSettings
    {
        public tagAudioSource eSource;
        public string bstrChannelName;
        public int nSubChannel;
        public int nCompression;
        public int nCaptureVolume;
        public int nLiveVolume;
        public int nDetectionVolume;
        // below VA audio settings is only valid for audio type eAudioV250
        public int nIPPort;
        public int nTimeout;
        public int nRelatedCamera;
        public string bstrDeviceDesc;
        public string bstrURL;
        public string bstrUserName;
        public string bstrPassword;
        public string bstrIP;
        public int eIPAudioType;      // only valid when audio type is "eAudioIP"
    }

    /// <summary>
    /// Implicit values run from eAudioNone = 0 to eAudioCpro = 7; two alias families map onto them,
    /// so E_AUDIOSOURCE_V500PRO and AUDIO_HIKSOFT are both 5.
    /// </summary>
    public enum tagAudioSource
    {
        eAudioNone = 0x00000000,
        eAudioHera,
        eAudioXecap,
        eAudioSoundcard,
        eAudioIP,
        eAudioHik,
        eAudioV250,
        eAudioCpro,
        // Names 001 uses for the values above ("Pro Series" is the Hik card, "4000 Series" the CPro card).
        E_AUDIOSOURCE_V500PRO = eAudioHik,
        E_AUDIOSOURCE_SOUNDCARD = eAudioSoundcard,
        E_AUDIOSOURCE_IP = eAudioIP,
        E_AUDIOSOURCE_V250V500 = eAudioV250,
        E_AUDIOSOURCE_1000HD = eAudioCpro,
        AUDIO_VPRO = eAudioHera,
        AUDIO_SOUNDCARD = eAudioSoundcard,
        AUDIO_IP = eAudioIP,
        AUDIO_HIKSOFT = eAudioHik,
        AUDIO_V250_ANALOG = eAudioV250,
        AUDIO_CAMPRO = eAudioCpro
    }

    /// <summary>
    /// Only values 0 and 2 get seq aliases; eSystemBeep, value 1, has none.
    /// </summary>
    public enum tagBeepOnMotion
    {
        eNoBeep,
        eSystemBeep,
        eWavFile,
        seqNone = eNoBeep,
        seqFile = eWavFile
    }

    public struct tagCodecSettings
    {
        public int nCompressRatio;
        public int nNoiseReduction;
        public int nSensitivity;
        public int nNoiseLevel;
        public int nKeyFrameRates;
        public int nCodec;
        public int nSearchDist;
        public int nQuantType;
        public int nMEAlgorithm;
        public int nMEAccuracy;
        public int nMEMV;
        public int nBitrate;
        public int nHikBitrate;
        public int bShowPreview;
        public int bMLJPEGEnabled;
        public int bDetectColor;
        public int bUseBFrame;
        public int bVBR;
        public int bRestrictMaxBitrate;
        public int bShowStat;
    }

    public struct tagEasyLinkSettings
    {
        public int bEnable;
        public int bManual;
        public string bstrAlias;

        /// <summary>
        /// SizeConst only shapes interop marshalling, where the array travels as 11 inline ints;
        /// managed code may still leave the field null or assign an array of any length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 11)]
        public int[] nManualPorts;
        public string bstrResult;
    }

    /// <summary>
    /// Stream types are stored as int (eStreamType, eSubStreamType) rather than an enum, so no
    /// member names bound their values here.
    /// </summary>
    public struct tagIPCameraSettings
    {
        public int bEnable;
        public int bFastDecompress;
        public int bReCompress;
        public string bstrAddress;
        public string bstrURL;
        public string bstrUserName;
        public string bstrPassword;
        public string bstrGuid;
        public int nIPPort;
        public int nRTSPPort;
        public int nChannel;
        public int nTimeout;
        public int nResolution;
        public int nType;
        public int eStreamType;
        public int bAudioTalk;
        public int bSubStream;
        public string bstrSubstreamURL;
        public int eSubStreamType;
        public int bRemoteWebInterface;
        public int bRTSPOverTCP;
        public string bstrModel;
    }

    public struct tagSubStreamSettings
    {
        public int nResolution;
        public int nCompressRatio;
        public int nBitrate;
        public int nFPS;
        public int bVBR;
        public int bRestrictMaxBitrate;
    }

    /// <summary>
    /// Kept by Settings.ProxySettings in the managed instance only; nothing reads its members.
    /// </summary>
    public class ProxySettings
    {
    }

}

// PROTECTED REGION END
