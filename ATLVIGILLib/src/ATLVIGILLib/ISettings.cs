/*
 * Declares one large settings contract with no implementation: array properties read or assigned
 * whole, scalar flags, ports and counts, and get_/set_ method pairs that take a camera, channel,
 * monitor, register or terminal number. Callers change a single structured entry by reading it
 * through its getter and writing it back through its setter. Some void methods take no value to
 * store, such as FlushRegistry, ClearSequence and RestartYoutubeStream. Where and when values are
 * saved is left to whatever implements the interface.
 */
namespace ATLVIGILLib;

public interface ISettings
{
    /// <summary>
    /// Array properties hand over whole arrays. The interface ties no length to Cameras, COMPorts
    /// or any other count, so check Length before indexing. Whether a returned array is shared with
    /// the implementation is not fixed here, so assign a new array through the setter rather than
    /// relying on writes to a returned one.
    /// </summary>
    string[] CameraNames { get; set; }
    int[] CompressionRatios { get; set; }
    bool AutoStartRecorder { get; set; }
    bool DebugMode { get; set; }
    bool EnableLogging { get; set; }
    bool ResolveClientName { get; set; }
    /// <summary>
    /// This member is get-only, like COMPorts, CurrentRootDataPath, the data path arrays,
    /// MotionRows and MotionCols further down, so code holding only an ISettings cannot change any
    /// of them.
    /// </summary>
    string[] AudioChannelNames { get; }
    int MaxLive { get; set; }

    /// <summary>
    /// Picture controls are set and read per channel through plain methods instead of properties,
    /// and the accepted range of Channel and Setting is not declared here.
    /// </summary>
    void SetBrightness(int Channel, int Setting);

    void SetContrast(int Channel, int Setting);

    void SetSharpness(int Channel, int Setting);

    void SetHue(int Channel, int Setting);

    int GetBrightness(int Channel);

    int GetContrast(int Channel);

    int GetSharpness(int Channel);

    int GetHue(int Channel);

    /// <summary>
    /// LogFile and the other nint members below, such as CustomHelpAction, CloseLiveOnPlayback and
    /// DVRDateFormat, carry a native-sized integer, and the interface says nothing about what the
    /// value denotes or who owns it.
    /// </summary>
    nint LogFile { get; set; }

    bool[] CameraMaxDaysStorageEnabled { get; set; }

    int[] CameraMaxDaysStorage { get; set; }

    int[] ChannelRecordModes { get; set; }

    int[] MotionSensitivity { get; set; }

    /// <summary>
    /// RecordSpeeds can also be reached per mode through get_RecordSpeeds and set_RecordSpeeds
    /// further down; both forms exist side by side and the interface does not relate them.
    /// </summary>
    string[] RecordSpeeds { get; set; }

    int[] PostMotionRecordTimer { get; set; }

    bool ACCameras { get; set; }

    int[] RecordResolutions { get; set; }

    string ExtendLogonUserName { get; set; }

    bool Watchdog { get; set; }

    int WatchdogInterval { get; set; }

    int COMPorts { get; }

    int[] CameraControlAddresses { get; set; }

    int[] CameraControlTypes { get; set; }

    int[] CameraControlCOMPorts { get; set; }

    string CurrentRootDataPath { get; }

    /// <summary>
    /// Free space comes back as a string, so a caller that compares or sums sizes must parse it;
    /// the expected form of strDrive is not declared.
    /// </summary>
    string DiskSpaceFree(string strDrive);

    bool[] CovertCameraMode { get; set; }

    string SiteName { get; set; }

    int[] POSCOMPorts { get; set; }

    bool[] POSEnabled { get; set; }

    int[] POSRegisterNumbers { get; set; }

    int[] POSTypes { get; set; }

    int POSDaysOfDataStorage { get; set; }

    int POSMaxLiveScroll { get; set; }

    bool NTSCCameras { get; set; }

    int Timeout { get; set; }

    bool AdjustClientFeed { get; set; }

    bool RealTimeVideoAuthentication { get; set; }

    bool LiveViewerOnStartup { get; set; }

    bool RunSentinel { get; set; }

    int MotionRows { get; }

    int MotionCols { get; }

    int AlarmConnectionRetry { get; set; }

    int AlarmConnectionDelay { get; set; }

    int[] PreFrameBuffer { get; set; }

    bool OffsiteBackupEnabled { get; set; }

    string OffsiteBackupPath { get; set; }

    int OffsiteBackupPreTimer { get; set; }

    int OffsiteBackupPostTimer { get; set; }

    int[] MotionTriggerBlocks { get; set; }

    bool LimitSearchToOneDay { get; set; }

    /// <summary>
    /// An index argument on a get_ or set_ method stands in for an indexed named property, which a
    /// C# interface cannot declare; the argument picks the monitor, camera, channel, register or
    /// terminal.
    /// </summary>
    int[] get_SequenceCameras(int nMonitor);

    int[] get_SequenceDwells(int nMonitor);

    void ClearSequence(int Mon);

    bool KioskModeEnabled { get; set; }

    bool HideMinMaxButtons { get; set; }

    bool QuickRetrieveLongIntervals { get; set; }

    bool[] SignalLossRecording { get; set; }

    bool StallResetEnabled { get; set; }

    /// <summary>
    /// To change one register's settings, read them, modify the copy, then pass it back to
    /// set_PosAlarmSettings; editing the returned value alone is not declared to store anything.
    /// </summary>
    PosAlarmSettings get_PosAlarmSettings(int nRegister);
    void set_PosAlarmSettings(int nRegister, PosAlarmSettings settings);

    int IPPortData { get; set; }

    int IPPortLive { get; set; }

    int IPPortPlayback { get; set; }

    int IPPortRemoteUpdates { get; set; }

    int IPPortCameraControl { get; set; }

    bool IPPortDataEnabled { get; set; }

    bool IPPortLiveEnabled { get; set; }

    bool IPPortPlaybackEnabled { get; set; }

    bool IPPortRemoteUpdatesEnabled { get; set; }

    bool IPPortCameraControlEnabled { get; set; }

    bool CustomHelpEnabled { get; set; }

    nint CustomHelpAction { get; set; }

    nint CustomHelpMenuText { get; set; }

    string[] ActiveDataPaths { get; }

    string[] RootDataPaths { get; }

    string[] BackupDataPaths { get; }

    nint CloseLiveOnPlayback { get; set; }

    bool RebootEnabled { get; set; }

    int RebootPeriod { get; set; }

    eRebootInterval RebootPeriodInterval { get; set; }

    bool RebootDayEnabled { get; set; }

    int RebootDay { get; set; }

    bool RebootHourEnabled { get; set; }

    int RebootHour { get; set; }

    nint DVRDateFormat { get; set; }

    bool CustomDateFormatEnabled { get; set; }

    bool LatchRelayOutputEnabled { get; set; }

    int LatchRelayOutputNum { get; set; }

    int StallResetInterval { get; set; }

    bool ShowAcknowledgeableError { get; set; }

    int FtpTimeout { get; set; }

    int[] CameraControlCamNums { get; set; }

    int IPPortRemoteReg { get; set; }

    int IPPortSmartSearch { get; set; }

    bool IPPortRemoteRegEnabled { get; set; }

    bool IPPortSmartSearchEnabled { get; set; }

    bool[] InactivityTriggerEnabled { get; set; }

    int[] InactivityTriggerRelay { get; set; }

    bool[] InactivityTriggerPulsed { get; set; }

    void FlushRegistry();

    string DefaultEmailAddress { get; set; }

    tagCodecSettings get_CodecSettings(int nCamera);
    void set_CodecSettings(int nCamera, tagCodecSettings settings);

    int Cameras { get; set; }

    bool UseOverlayLight { get; set; }

    int OverlayLightBrightness { get; set; }

    int OverlayLightContrast { get; set; }

    /// <summary>
    /// MOSLSettings exists both as this single property and per channel through get_MOSLSettings
    /// and set_MOSLSettings at the end, with no rule here linking the two.
    /// </summary>
    EmailSettings MOSLSettings { get; set; }

    bool[] SignalLossHardware { get; set; }

    bool[] SignalLossSoftware { get; set; }

    int[] SignalLossSensitivity { get; set; }

    string SMTPServerLocation { get; set; }

    /// <summary>
    /// These per-camera alarm-event getters have no matching setters or array properties, so this
    /// data can only be read through the interface.
    /// </summary>
    int[] get_CameraControlAlarmEventDI(int camera);
    int[] get_CameraControlAlarmEventMode(int camera);
    string[] get_CameraControlAlarmEventPreset(int camera);
    int[] get_CameraControlAlarmEventReturnPTZAfterAlarmMode(int camera);
    string[] get_CameraControlAlarmEventReturnPTZAfterAlarmName(int camera);
    int[] get_CameraControlAlarmEventReturnPTZAfterAlarmDwell(int nCamera);

    nint POSPriorityCameras { get; set; }

    int POSRecordsOfDataStorage { get; set; }
    string DefaultEmailFriendlyName { get; set; }
    int OffsiteBackupInput { get; set; }

    nint ClosePlaybackOnLive { get; set; }

    int get_SaturationU(int nChannel);
    void set_SaturationU(int nChannel, int newValue);
    int get_SaturationV(int nChannel);
    void set_SaturationV(int nChannel, int newValue);
    int OverlayLightSaturationU { get; set; }

    int OverlayLightSaturationV { get; set; }

    bool DefaultVisualSearchEnabled { get; set; }

    EnumPartitionType PartitionPriority { get; set; }

    ProxySettings ProxySettings { get; set; }

    bool POSExternalSource { get; set; }

    int DisplayFPS { get; set; }

    int OverrideFrameRate { get; set; }

    int AutoLogoffTimeout { get; set; }

    int PCIBandwidth { get; set; }

    int POSSearchItemNumber { get; set; }

    /// <summary>
    /// bUseUserSetting defaults to false only when the call goes through ISettings. The setter has
    /// no default, so each write must choose it, and it takes settings by ref, which lets the
    /// implementation overwrite the caller's variable.
    /// </summary>
    tagIPCameraSettings get_IPCameraSettings(int nChannel, bool bUseUserSetting = false);
    void set_IPCameraSettings(int nChannel, bool bUseUserSetting, ref tagIPCameraSettings settings);

    bool UseSoftwareLiveOverlay { get; set; }

    bool IsSpareDVR { get; set; }

    string HMTimeServer { get; set; }

    string[] FirstFootageDate { get; }
    /// <summary>
    /// FirstFootageDate returns an array, while get_FirstFootageDate takes a string and returns a
    /// single string.
    /// </summary>
    string get_FirstFootageDate(string oldestFootage);
    int NTPSyncHour { get; set; }
    int NTPSyncMinute { get; set; }
    bool NTPEnabled { get; set; }
    string NTPServer { get; set; }

    bool EnlargeSingleLiveView { get; set; }

    string AudioDeviceDesc { get; set; }

    string ChatAudioDevice { get; set; }

    bool SMTPAuthenticationRequired { get; set; }

    string SMTPUser { get; set; }

    string SMTPPasswd { get; set; }

    bool ExportAuditing { get; set; }

    string ExportAuditFileDir { get; set; }

    int IPPortChat { get; set; }

    bool IPPortChatEnabled { get; set; }

    int CaptureBoardNumber { get; }

    bool EnableAnalogOutMultiplexerOSD { get; set; }

    bool ShowLiveCaptions { get; set; }

    string ServerPushPath { get; set; }

    int ServerPushInterval { get; set; }

    bool ServerPushOverlayText { get; set; }

    string ServerPushUsername { get; set; }

    string ServerPushPassword { get; set; }

    int ScreenSaverTimeout { get; set; }

    string[] AudioDataPaths { get; }

    bool ExtendLogonEnabled { get; set; }

    nint LastClickedMainTbrMiscBtn { get; set; }

    int CurrentRootDataPathIndex { get; }

    bool UseXECAPSoftwareMux { get; set; }

    int MaxTotalIPCameraFPS { get; set; }

    bool DVRHasScavenged { get; }

    int[] Bitrates { get; set; }

    int FootageCheckInterval { get; set; }

    int HikMaxOverlayFPS { get; set; }

    bool HikNonRealTime { get; set; }

    HikCaptionSettings HikCaptionSettings { get; set; }

    nint CustomHelpParams { get; set; }

    bool AudioForceSoftwareLive { get; set; }

    bool SentinelFootageCheckEnabled { get; set; }

    int SMTPPort { get; set; }

    string[] POSPriorityCamerasToRegistersMap { get; set; }

    /// <summary>
    /// Because of out, the implementation must assign pSettings before returning, so the caller
    /// need not initialise it; SetMotionAlarmSettings takes an extra Persist flag whose effect is
    /// not declared here.
    /// </summary>
    void GetMotionAlarmSettings(int Channel, out MotionAlarmSettings pSettings);

    void SetMotionAlarmSettings(int Channel, MotionAlarmSettings pSettings, bool Persist);

    string[] CameraControlUserNames { get; set; }

    string[] CameraControlPasswords { get; set; }

    int[] POSIPPorts { get; set; }

    int[] POSConnectionTypes { get; set; }

    string[] PriorityAudioChannel { get; set; }

    bool UsagePerformance { get; set; }

    int AlarmPlaybackPreEvent { get; set; }

    bool AllowAutoDetect { get; set; }

    int IPPortHTTP { get; set; }

    bool IPPortHTTPEnabled { get; set; }

    bool EnableLogonLimit { get; set; }

    int HTTPThroughput { get; set; }

    bool EnableSkipChannel { get; set; }

    /// <summary>
    /// Unlike most accessors this pair takes no index, and the setter takes its value by ref, so
    /// the caller must pass an assignable variable, not a property or method result.
    /// </summary>
    tagSubStreamSettings get_SubStreamSettings();
    void set_SubStreamSettings(ref tagSubStreamSettings settings);

    bool UseDirectDraw { get; set; }

    bool DisplayPOSDataOSD { get; set; }

    bool CheckHikOverlayMode { get; set; }

    /// <summary>
    /// VA event data comes in two shapes, a flat array property and a per-camera getter that
    /// returns an array; the interface does not say how the flat array is laid out across cameras.
    /// </summary>
    int[] CameraControlVAEventEnable { get; set; }

    int[] get_CameraControlVAEventEnable(int nCamera);
    int[] CameraControlVAEventMode { get; set; }

    int[] get_CameraControlVAEventMode(int nCamera);
    string[] CameraControlVAEventPreset { get; set; }

    string[] get_CameraControlVAEventPreset(int nCamera);
    int[] CameraControlVAEventReturnPTZAfterVAMode { get; set; }

    int[] get_CameraControlVAEventReturnPTZAfterVAMode(int nCamera);
    string[] CameraControlVAEventReturnPTZAfterVAPreset { get; set; }

    string[] get_CameraControlVAEventReturnPTZAfterVAPreset(int nCamera);
    int[] CameraControlVAEventReturnPTZAfterVADwell { get; set; }

    int[] get_CameraControlVAEventReturnPTZAfterVADwell(int nCamera);
    int[] CameraControlVAEventCameraID { get; set; }

    int[] get_CameraControlVAEventCameraID(int nCamera);
    string[] CameraControlVAEventRuleID { get; set; }

    string[] get_CameraControlVAEventRuleID(int nCamera);

    bool ReduceResolutionForClient { get; set; }

    int ReduceResolutionMaxCPU { get; set; }

    bool SMTPSSLRequired { get; set; }

    string[] PriorityAudioTalkDevice { get; set; }

    int IPPortDiagnostic { get; }

    int MaxDiagnosticClients { get; }

    tagEasyLinkSettings get_EasyLinkSettings();
    void set_EasyLinkSettings(ref tagEasyLinkSettings settings);

    /// <summary>
    /// This pair is keyed by eChannelRecordMode rather than by a number.
    /// </summary>
    string[] get_RecordSpeeds(eChannelRecordMode mode);
    void set_RecordSpeeds(eChannelRecordMode mode, string[] recordSpeed);

    bool UseClientAsMainInterface { get; set; }

    bool[] ThreeDPTZ { get; set; }

    int SentinelFootageCheckThreshold { get; set; }

    string ExtendLogonPassword { get; set; }

    int ScavengerThresholdPercentage { get; set; }

    bool BlackBoxInterface { get; set; }

    int AlarmPlaybackPostEvent { get; set; }

    bool HTTPSOnlyEnabled { get; set; }

    PosLoggingSettings get_PosLoggingSettings(int nTerminal);
    void set_PosLoggingSettings(int nTerminal, PosLoggingSettings settings);

    bool IsMaxVideoAudioRecordsEnabled { get; set; }

    bool IsMaxDatesOfStorageEnabled { get; set; }

    int MaxVideoAudioRecords { get; set; }

    int MaxDatesOfStorage { get; set; }

    bool DisableClientMinMaxButtons { get; set; }

    bool IsAllowRapidStreamOnLive { get; set; }

    int IPPortWebBrowser { get; set; }

    bool IPPortWebBrowserEnabled { get; set; }

    int POSPurgeMethod { get; set; }

    string[] IsVariableRecordSpeeds { get; set; }

    bool DetectMotionOnSubStream { get; set; }

    int HikCustomizedGOP { get; set; }

    int NTPSyncFrequence { get; set; }

    int[] POSUDPPorts { get; set; }

    string[] POSMulticastAddresses { get; set; }

    string[] POSInterfaceAddresses { get; set; }

    bool UploadYoutube { get; set; }

    int UploadYoutubeChannel { get; set; }

    string YoutubeKey { get; set; }

    void RestartYoutubeStream();

    bool IsChangeUserPasswordPeriodically { get; set; }

    int ChangeUserPasswordPerDays { get; set; }

    /// <summary>
    /// Pairs with get_IsPasswordUpToDate, which takes a user name and returns a bool; the values
    /// nType may take are not declared.
    /// </summary>
    void UpdateUserPasswordDate(int nType, string sUserName);

    bool get_IsPasswordUpToDate(string unsername);

    int MaxLockedFootagePercent { get; set; }

    int RetentionLoginAuditMonths { get; set; }

    bool IsRententionAuditLoginAttempts { get; set; }

    bool SMTPTLSRequired { get; set; }

    bool EmailAlertsEnabled { get; set; }

    int MaxPlayback { get; set; }

    int MaxDefaultConnections { get; set; }

    /// <summary>
    /// MA event data follows the same flat-array plus per-camera getter layout as the VA events
    /// above.
    /// </summary>
    int[] CameraControlMAEventEnable { get; set; }

    int[] get_CameraControlMAEventEnable(int nCamera);
    int[] CameraControlMAEventCameraID { get; set; }

    int[] get_CameraControlMAEventCameraID(int nCamera);
    int[] CameraControlMAEventMode { get; set; }

    int[] get_CameraControlMAEventMode(int nCamera);
    string[] CameraControlMAEventPreset { get; set; }

    string[] get_CameraControlMAEventPreset(int nCamera);
    int[] get_CameraControlMAEventReturnPTZAfterMAMode(int nCamera);
    string[] CameraControlMAEventReturnPTZAfterMAPreset { get; set; }

    string[] get_CameraControlMAEventReturnPTZAfterMAPreset(int nCamera);
    int[] CameraControlMAEventReturnPTZAfterMADwell { get; set; }

    int[] get_CameraControlMAEventReturnPTZAfterMADwell(int nCamera);
    bool HostPlaybackInVigil { get; }

    EmailSettings get_MOSLSettings(int nChannel);
    /// <summary>
    /// Like the other ref setters, the caller must pass a variable, which the implementation may
    /// overwrite.
    /// </summary>
    void set_MOSLSettings(int nChannel, ref EmailSettings settings);
}
