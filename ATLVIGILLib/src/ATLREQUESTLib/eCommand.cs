/*
 * Assigns a number to each request command from eLogin at 0 up to AuthenticateADUser at 188, and
 * eEnd at 189 closes the list. After eEnd, extra names reuse those numbers so that several
 * spellings resolve to one command. Comparing an alias with its target gives true, and Enum.Parse
 * on either name gives the same value. No alias introduces a new number, so the distinct values
 * are exactly 0 through 189.
 */
using Microsoft.Win32;

namespace ATLREQUESTLib
{
    /// <summary>
    /// The underlying type is the default int and each numbered member has an explicit value.
    /// Reordering declarations therefore changes nothing, but changing a number also moves every
    /// alias that points at that member.
    /// </summary>
    public enum eCommand
    {

        /// <summary>
        /// Because eLogin is 0, default(eCommand) and an unassigned eCommand field both read as
        /// eLogin rather than as an undefined value.
        /// </summary>
        eLogin = 0,

        eCheckServer = 1,

        eGetServerSettings = 2,

        eSetServerSettings = 3,

        eStartStopChannelRecording = 4,

        eGetCameraNames = 5,

        eGetCameraNamesForSearch = 6,

        eGetCameraNamesForService = 7,

        /// <summary>
        /// eSearchFootage (8) is also reachable as eSearchFootageRequest and SearchFootageResults,
        /// and all three compare equal.
        /// </summary>
        eSearchFootage = 8,

        eGetPlaybackIndexList = 9,

        eGetPlaybackFrame = 10,

        eSystemReboot = 11,

        eGetUserList = 12,

        eSetUserList = 13,

        /// <summary>
        /// eSearchPOS (14) has the same value as eSearchPOSRequest and SearchPointOfSale.
        /// </summary>
        eSearchPOS = 14,

        /// <summary>
        /// eLivePOS (15) is shared by eLiveFramePOSRequest and CMD_REQ_GET_LIVE_POS.
        /// </summary>
        eLivePOS = 15,

        ePOSSearchCriteriaRegisters = 16,

        ePOSSearchCriteriaItems = 17,

        ePOSSearchCriteriaValues = 18,

        eFindFrameFromTime = 19,

        eClientImageQuality = 20,

        eClientImageSize = 21,

        eGetInfoforHMonitor = 22,

        eHMGetServerList = 23,

        eHMSetServerList = 24,

        eHMGetLoginList = 25,

        eHMSetLoginList = 26,

        eHMLogin = 27,

        eHMGetEmailList = 28,

        eHMSetEmailList = 29,

        eHMGetSettings = 30,

        eHMSetSettings = 31,

        eHMGetCurrentData = 32,

        eAdjustRecordingToMaxIPS = 33,

        eAdjustRecordingToDefaultIPS = 34,

        eGetCameraInfo = 35,

        eSetCameraInfo = 36,

        eHMGetServerLog = 37,

        eEnhanceImage = 38,

        eGetPatternNames = 39,

        eGetPresetNames = 40,

        eGotoPreset = 41,

        eRunPattern = 42,

        eSendMenuCommand = 43,

        eSetPreset = 44,

        eStartPattern = 45,

        eStartPTZIF = 46,

        eStopPattern = 47,

        eStopPTZIF = 48,

        eGetCameraType = 49,

        eServerAlarm = 50,

        eStartSequence = 51,

        eModifySequence = 52,

        eStopSequence = 53,

        eRunSequence = 54,

        eGetSequenceNames = 55,

        /// <summary>
        /// eProcessSchedule (56) is also named eIOProcessScheduleRequest and
        /// eClientProcessSchedule.
        /// </summary>
        eProcessSchedule = 56,

        eAnalogOutput = 57,

        eAccessControl = 58,

        eOSD = 59,

        eGetRegisterInfo = 60,

        eSetRegisterInfo = 61,

        /// <summary>
        /// Seven aliases declared below point at this value (62), more than at any other command.
        /// </summary>
        eIntegrityCommand = 62,

        ePOSGetActiveRegisters = 63,

        eAutoLoginAuth = 64,

        eGetPortSettings = 65,

        eSelectLayout = 66,

        eSelectPage = 67,

        eSendKeypadCommand = 68,

        eGotoMatrixCamera = 69,

        eHMGetServerSettings = 70,

        eHardwareInfo = 71,

        eGetRelayStatus = 72,

        eSetRelay = 73,

        eUnRegisterModule = 74,

        eGetPTZTourPresets = 75,

        eSetPTZTour = 76,

        eGetPTZTourDwells = 77,

        eGetNumPTZTourPresets = 78,

        eRunPTZTour = 79,

        eStopPTZTour = 80,

        eHMComPorts = 81,

        eHMExecuteMatrixFailover = 82,

        eHMRestoreMatrixFailover = 83,

        eHMIgnoreMatrixFailover = 84,

        eRemotePlaybackCommand = 85,

        eHMClientAckDvrErr = 86,

        eSearchAudio = 87,

        eHMTestEmailSettings = 88,

        eAudioChannelInfo = 89,

        eExportAuditingRequired = 90,

        eRemoteExportAudit = 91,

        eFindFile = 92,

        eServerMotionAlarm = 93,

        eHMCheckRegistration = 94,

        eHMTurnAlertsOnOff = 95,

        eHMGetAlertsOnOff = 96,

        eHMMatrixPing = 97,

        eGetTimeStamp = 98,

        eGetPOSPriorityCameras = 99,

        eSyncTime = 100,

        eHMPollDVR = 101,

        eGetPTZState = 102,

        eCompressedRequest = 103,

        eRunJob = 104,

        eKillJob = 105,

        eGetJobs = 106,

        eOpenNotificationChannel = 107,

        eAcknowledgeJob = 108,

        eGetQueries = 109,

        eGetQueryColumns = 110,

        eExecuteQuery = 111,

        eCloseChannelFile = 112,

        eAnalogMux = 113,

        eGetPeopleCountInfo = 114,

        eServerLoiteringAlarm = 115,

        eAlarmCustomText = 116,

        eForceRecord = 117,

        eForceAudioRecord = 118,

        eGetStatisticsInfo = 119,

        eGetAlarmsInfo = 120,

        eGetCameraFromRegister = 121,

        eTestAnalyticsServer = 122,

        eGetVASettings = 123,

        eGetPOSMappings = 124,

        eGetVCMUserGroups = 125,

        eSetVCMUserGroups = 126,

        eVDSCommon = 127,

        eVPOSCommon = 128,

        eSetDVRAnalytics = 129,

        eGetIPCameraSettings = 130,

        eGetPOSInfo = 131,

        eGetSettingsChangeTime = 132,

        eExternalAlarm = 133,

        eSrvAlarmCommon = 134,

        eSetAux = 135,

        eClearAux = 136,

        eVCMCommand = 137,

        eEasyLinkCommand = 138,

        eExecuteLocalDatabaseQuery = 139,

        eClearAcknowledgeableErrors = 140,

        eTimeLineCommand = 141,

        eGetCameraControlCapabilities = 142,

        eTagFootageCommand = 143,

        eUserAuditCommand = 144,

        eExportCommand = 145,

        eGetFaceInfo = 146,

        eVGLUpdateCheck = 147,

        eGetPOSData = 148,

        eGetIPCameraList = 149,

        eGetOtherData = 150,

        eExitApp = 151,

        eGetExportDataSizeIndex = 152,

        eBandwidthTest = 153,

        eGetInstalledProductList = 154,

        eExternalAnalytics = 155,

        eWebBrowser = 156,

        eGetMultiView = 157,

        eCloseMultiView = 158,

        eGetMotionAlarmedCams = 159,

        eGetAuxCmdNames = 160,

        eSetAuxEx = 161,

        eEmailCommand = 162,

        eMarkedFootageCommand = 163,

        eAudioStreaming = 164,

        eSetAudioSensitivity = 165,

        eAuditLogCommand = 166,

        ePingServer = 167,

        eRemoteServerSettingsCommand = 168,

        eFootageStatsCommand = 169,

        eThumbImageCommand = 170,

        eThumbIndexCommand = 171,

        eSystemHealth = 172,

        eSetEnabledAudioAnalytics = 173,

        eConfigureAudioAnalytics = 174,

        eGetDiType = 175,

        eSetDiType = 176,

        eGetPrimaryNetworkConnection = 177,

        eSetPrimaryNetworkConnection = 178,

        eMuxDetailsRequest = 179,

        eSavePOSSettingRequest = 180,

        eSetRelayOutput = 181,

        eIOCardSettings = 182,

        eSearchMirageRequest = 183,

        eCompressionQuality = 184,

        eCompressionBitrate = 185,

        eIPSModeSettings = 186,

        eCommandQueryIPCameraSDStatus = 187,

        /// <summary>
        /// This is the highest real command at 188, so a new command placed after it takes 189 and
        /// eEnd must then move up by one.
        /// </summary>
        AuthenticateADUser = 188,

        /// <summary>
        /// eEnd equals the number of commands before it, since 0 through 188 make 189. A test such
        /// as value &gt;= 0 &amp;&amp; value &lt; eEnd therefore accepts every command and every
        /// alias but rejects eEnd itself.
        /// </summary>
        eEnd = 189,

        // Names 001 uses for the commands above. They follow the members they alias, so a value's
        // wire string (CommandString) stays the name of its first member.
        ePingServerRequest = ePingServer,
        /// <summary>
        /// Each alias is an ordinary member holding its target's value. For example,
        /// eLoginUserRequest == eLogin and (int)eLoginUserRequest is 0, so a value alone cannot
        /// show which name was written.
        /// </summary>
        eLoginUserRequest = eLogin,
        eCheckServerSettingsRequest = eCheckServer,
        eSetServerSettingsRequest = eSetServerSettings,
        eGetServerSettingsRequest = eGetServerSettings,
        eStartStopChannelRecordingRequest = eStartStopChannelRecording,
        eGetCameraNamesRequest = eGetCameraNames,
        eSearchFootageRequest = eSearchFootage,
        eGetCameraNamesForSearchRequest = eGetCameraNamesForSearch,
        eRebootRequest = eSystemReboot,
        eSearchPOSRequest = eSearchPOS,
        eLiveFramePOSRequest = eLivePOS,
        eGetInfoForHMonitorRequest = eGetInfoforHMonitor,
        eAdjustRecordingToMaxIPSRequest = eAdjustRecordingToMaxIPS,
        eAdjustRecordingToDefaultIPSRequest = eAdjustRecordingToDefaultIPS,
        eGetCameraInfoRequest = eGetCameraInfo,
        eSetCameraInfoRequest = eSetCameraInfo,
        eIOProcessScheduleRequest = eProcessSchedule,
        eOutputMuxRequest = eAnalogOutput,
        eAnalogMuxRequest = eAnalogMux,
        eAccessRequest = eAccessControl,
        eSavePOSMappingRequest = eGetSequenceNames,
        eSaveSequenceRequest = eModifySequence,
        eRunSequenceRequest = eRunSequence,
        eRestartMachinePermission = eHardwareInfo,
        eAdjustRecordingRequest = eGetRelayStatus,
        eSetRelayRequest = eSetRelay,
        eSearchAudioRequest = eSearchAudio,
        eGetAudioChannelInfoRequest = eAudioChannelInfo,
        eCheckAuditPriviliges = eExportAuditingRequired,
        eSaveExportEntry = eRemoteExportAudit,
        eGetFileNameFromDB = eFindFile,
        eLoadPOSRegisterInfo = eGetRegisterInfo,
        eLoadPOSPriorityCameras = eGetPOSPriorityCameras,
        eDeInitializeChannelRequest = eCloseChannelFile,
        eStartRecordingCommand = eForceRecord,
        eStartAudioRecordingCommand = eForceAudioRecord,
        eGetVideoAnalysisSettings = eGetVASettings,
        eLoadPOSMap = eGetPOSMappings,
        eGetVPOSCommon = eVPOSCommon,
        eCheckSettingsChange = eGetSettingsChangeTime,
        eSyncTimeRequest = eSyncTime,
        eSrvAlarmCommonCmd = eSrvAlarmCommon,
        eTimeLineCommandID = eTimeLineCommand,
        eExecuteLocalDbQueryRequestID = eExecuteLocalDatabaseQuery,
        eClearAcknowledgeableErrorsRequestID = eClearAcknowledgeableErrors,
        eTagFootageCommandID = eTagFootageCommand,
        eUserAuditCommandID = eUserAuditCommand,
        eExportCommandID = eExportCommand,
        eGetCameraNamesForServiceRequest = eGetCameraNamesForService,
        eGetTimestampRequest = eGetTimeStamp,
        eVGLUpdateCheckCommand = eVGLUpdateCheck,
        eExternalAnalyticsRequestID = eExternalAnalytics,
        eWebBrowserCommandID = eWebBrowser,
        eGetMultiViewCommandID = eGetMultiView,
        eCloseMultiViewCommandID = eCloseMultiView,
        eGetMotionAlarmedCamsCommandID = eGetMotionAlarmedCams,
        eVCMCommandID = eVCMCommand,
        eEmailCommandID = eEmailCommand,
        eAuditLogCommandID = eAuditLogCommand,
        eRemoteServerSettingsCommandID = eRemoteServerSettingsCommand,
        eFootageStatsCommandID = eFootageStatsCommand,
        eSystemHealthCommandID = eSystemHealth,
        /// <summary>
        /// The CMD_ names are a second spelling for commands that often already have an alias
        /// above. For example, CMD_LOGIN, eLoginUserRequest and eLogin all equal 0.
        /// </summary>
        CMD_LOGIN = eLogin,
        CMD_GET_CAMERA_NAMES = eGetCameraNames,
        CMD_GET_AUDIO_INFO = eAudioChannelInfo,
        CMD_GET_RELAY_STATUS = eGetRelayStatus,
        CMD_REQ_GET_CAM_NAME_SEARCH = eGetCameraNamesForSearch,
        CMD_GET_POS_PRIORITY_CAMERAS = eGetPOSPriorityCameras,
        CMD_GET_POS_MAPPINGS = eGetPOSMappings,
        CMD_GET_MOTION_ALARMED_CAMS = eGetMotionAlarmedCams,
        CMD_REQ_GET_HARDWARE_INFO = eHardwareInfo,
        CMD_REQ_GET_LIVE_POS = eLivePOS,
        CMD_REQ_GET_SETTING_CHANGE_TIME = eGetSettingsChangeTime,
        /// <summary>
        /// eREQUEST_CAMERA_NAMES is the third alias of eGetCameraNamesForSearch (6), after
        /// eGetCameraNamesForSearchRequest and CMD_REQ_GET_CAM_NAME_SEARCH, so Enum.GetNames lists
        /// four names for that one value.
        /// </summary>
        eREQUEST_CAMERA_NAMES = eGetCameraNamesForSearch,
        eCONTROL_SETUP = eGetCameraInfo,
        eGEN_FORCE_RECORD = eForceRecord,
        eGEN_FORCE_AUDIO_RECORD = eForceAudioRecord,
        eClientProcessSchedule = eProcessSchedule,
        /// <summary>
        /// These unprefixed names alias commands that may also have e-prefixed aliases. For
        /// example, SystemReboot, eRebootRequest and eSystemReboot all equal 11.
        /// </summary>
        SystemReboot = eSystemReboot,
        SetCameraInfo = eSetCameraInfo,
        StartStopChannelRecording = eStartStopChannelRecording,
        SrvAlarmCommon = eSrvAlarmCommon,
        AdjustRecordingToDefaultIPS = eAdjustRecordingToDefaultIPS,
        SearchPointOfSale = eSearchPOS,
        SearchFootageResults = eSearchFootage,
        VideoAccessControl = eAccessControl,
        /// <summary>
        /// The seven names from here through DEG all equal eIntegrityCommand (62). A switch on
        /// eCommand can use only one of them as a case label, because the compiler rejects two case
        /// labels with the same constant. A value of 62 cannot tell which of the seven was meant.
        /// </summary>
        eVigilIntegrityCommand = eIntegrityCommand,
        ePosServerCmd_TimeZone = eIntegrityCommand,
        CommandUnknown = eIntegrityCommand,
        INTEGRITY_RUN_DESKTOP_APP = eIntegrityCommand,
        SERVER_ISSUE_OPERATION = eIntegrityCommand,
        COMMAND_INTEGRITY_LOADREGISTRYDATA = eIntegrityCommand,
        DEG = eIntegrityCommand,
        /// <summary>
        /// COMMAND_GENERIC_RCV_C equals eRemoteServerSettingsCommand (168) and therefore also
        /// eRemoteServerSettingsCommandID.
        /// </summary>
        COMMAND_GENERIC_RCV_C = eRemoteServerSettingsCommand,
        /// <summary>
        /// The eCmd names mirror commands from eEnhanceImage onward as single aliases. For example,
        /// eCmdGotoPreset == eGotoPreset == 41, so a switch may use either name but not both.
        /// </summary>
        eCmdEnhanceImage = eEnhanceImage,
        eCmdGetPatternNames = eGetPatternNames,
        eCmdGetAuxCmdNames = eGetAuxCmdNames,
        eCmdGetPresetNames = eGetPresetNames,
        eCmdGotoPreset = eGotoPreset,
        eCmdSetAuxEx = eSetAuxEx,
        eCmdRunPattern = eRunPattern,
        eCmdSendMenuCommand = eSendMenuCommand,
        eCmdSetPreset = eSetPreset,
        eCmdStartPattern = eStartPattern,
        eCmdStartPTZIF = eStartPTZIF,
        eCmdStopPattern = eStopPattern,
        eCmdStopPTZIF = eStopPTZIF,
        eCmdGetCameraType = eGetCameraType,
        eCmdGetCameraControlCapabilities = eGetCameraControlCapabilities,
        eCmdStartSequence = eStartSequence,
        eCmdModifySequence = eModifySequence,
        eCmdStopSequence = eStopSequence,
        eCmdRunSequence = eRunSequence,
        eCmdGetSequenceNames = eGetSequenceNames,
        eCmdKeypadCommand = eSendKeypadCommand,
        eCmdGotoMatrixCamera = eGotoMatrixCamera,
        /// <summary>
        /// By value, the eCmd tour aliases are 78 (eGetNumPTZTourPresets), 76 (eSetPTZTour), 77
        /// (eGetPTZTourDwells) and 75 (eGetPTZTourPresets).
        /// </summary>
        eCmdGetPTZTourPresetsNumber = eGetNumPTZTourPresets,
        eCmdSavePTZTourPresets = eSetPTZTour,
        eCmdLoadPTZTourPresets = eGetPTZTourDwells,
        eCmdGetPTZTourPresetsNames = eGetPTZTourPresets,
        eCmdStartTourPTZIF = eRunPTZTour,
        eCmdStopTourPTZIF = eStopPTZTour,
        /// <summary>
        /// eCmdSetCameraPTZIFClock equals eSyncTime (100), so it also equals eSyncTimeRequest.
        /// </summary>
        eCmdSetCameraPTZIFClock = eSyncTime,
        eCmdGetCameraControlState = eGetPTZState,
        eCmdTurnAuxOn = eSetAux,
        /// <summary>
        /// A member added after this one without an explicit value would take 137, one more than
        /// eClearAux (136), and so would silently equal eVCMCommand. Give every new member an
        /// explicit value.
        /// </summary>
        eCmdTurnAuxOff = eClearAux

    }

}
