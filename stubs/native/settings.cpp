// Stand-in for the recorder's settings object CSettings in "vigilrecorder" (005
// ATLVIGILLib.SettingsPInvoke): every value lives in the file-backed store (section SETTINGS),
// named after its accessor ("IPPortData", indexed ones "COMBaudRate[2]"); a missing value gives the
// defaults table of store.cpp, else the type's default.
#include "common.h"
#include <sys/statvfs.h>

struct Settings : Obj {
  std::string get(const std::string& k) override { return setting(k); }
  void set(const std::string& k, const std::string& v) override { store::put("SETTINGS", "", k, v); }
};
NEWDEL(CSettings_, Settings)

#define RW_INT(N) PROP(CSettings, int, N)
#define RW_BOOL(N) PROP(CSettings, BOOL, N)
#define RW_STR(N) PROP(CSettings, STR, N)
#define RO_INT(N) GET(CSettings, int, N)
#define RO_BOOL(N) GET(CSettings, BOOL, N)
#define RWX_INT(N) PROPX(CSettings, int, N)
#define RWX_BOOL(N) PROPX(CSettings, BOOL, N)
// Read as a hex pointer by 005 (Convert.ToInt32(s, 16)); the text put is kept, the pointer is 0.
#define HEX_STR(N) EXPORT char* CSettings__get_##N(Obj*) { return dup("0"); } PUT(CSettings, STR, N)

#define INTS(X) X(MaxLive) X(WatchdogInterval) X(POSDaysOfDataStorage) X(POSMaxLiveScroll) X(Timeout) \
  X(AlarmConnectionRetry) X(AlarmConnectionDelay) X(OffsiteBackupPreTimer) X(OffsiteBackupPostTimer) X(IPPortData) \
  X(IPPortLive) X(IPPortPlayback) X(IPPortRemoteUpdates) X(IPPortCameraControl) X(RebootPeriod) X(RebootPeriodInterval) \
  X(RebootDay) X(RebootHour) X(LatchRelayOutputNum) X(StallResetInterval) X(FtpTimeout) X(IPPortRemoteReg) \
  X(IPPortSmartSearch) X(Cameras) X(POSRecordsOfDataStorage) X(OffsiteBackupInput) X(PartitionPriority) X(DisplayFPS) \
  X(OverrideFrameRate) X(AutoLogoffTimeout) X(PCIBandwidth) X(POSSearchItemNumber) X(NTPSyncHour) X(NTPSyncMinute) \
  X(IPPortChat) X(ServerPushInterval) X(ScreenSaverTimeout) X(MaxTotalIPCameraFPS) X(FootageCheckInterval) \
  X(HikMaxOverlayFPS) X(SMTPPort) X(AlarmPlaybackPreEvent) X(IPPortHTTP) X(HTTPThroughput) X(ReduceResolutionMaxCPU) \
  X(SentinelFootageCheckThreshold) X(ScavengerThresholdPercentage) X(AlarmPlaybackPostEvent) X(IPPortWebBrowser) \
  X(POSPurgeMethod) X(HikCustomizedGOP) X(NTPSyncFrequence) X(ChangeUserPasswordPerDays) X(MaxLockedFootagePercent) \
  X(RetentionLoginAuditMonths) X(MaxPlayback) X(MaxDefaultConnections)
#define BOOLS(X) X(AutoStartRecorder) X(DebugMode) X(EnableLogging) X(ResolveClientName) X(ACCameras) X(Watchdog) \
  X(NTSCCameras) X(AdjustClientFeed) X(RealTimeVideoAuthentication) X(LiveViewerOnStartup) X(RunSentinel) \
  X(OffsiteBackupEnabled) X(LimitSearchToOneDay) X(KioskModeEnabled) X(HideMinMaxButtons) X(QuickRetrieveLongIntervals) \
  X(StallResetEnabled) X(IPPortDataEnabled) X(IPPortLiveEnabled) X(IPPortPlaybackEnabled) X(IPPortRemoteUpdatesEnabled) \
  X(IPPortCameraControlEnabled) X(CustomHelpEnabled) X(RebootEnabled) X(RebootDayEnabled) X(RebootHourEnabled) \
  X(CustomDateFormatEnabled) X(LatchRelayOutputEnabled) X(ShowAcknowledgeableError) X(IPPortRemoteRegEnabled) \
  X(IPPortSmartSearchEnabled) X(UseOverlayLight) X(POSExternalSource) X(UseSoftwareLiveOverlay) X(IsSpareDVR) \
  X(NTPEnabled) X(EnlargeSingleLiveView) X(SMTPAuthenticationRequired) X(ExportAuditing) X(IPPortChatEnabled) \
  X(EnableAnalogOutMultiplexerOSD) X(ShowLiveCaptions) X(ServerPushOverlayText) X(ExtendLogonEnabled) \
  X(UseXECAPSoftwareMux) X(HikNonRealTime) X(AudioForceSoftwareLive) X(SentinelFootageCheckEnabled) \
  X(UsagePerformance) X(AllowAutoDetect) X(IPPortHTTPEnabled) X(EnableLogonLimit) X(EnableSkipChannel) \
  X(UseDirectDraw) X(DisplayPOSDataOSD) X(CheckHikOverlayMode) X(ReduceResolutionForClient) X(SMTPSSLRequired) \
  X(UseClientAsMainInterface) X(BlackBoxInterface) X(HTTPSOnlyEnabled) X(IsMaxDatesOfStorageEnabled) \
  X(DisableClientMinMaxButtons) X(IsAllowRapidStreamOnLive) X(IPPortWebBrowserEnabled) X(DetectMotionOnSubStream) \
  X(IsChangeUserPasswordPeriodically) X(IsRententionAuditLoginAttempts) X(SMTPTLSRequired) X(EmailAlertsEnabled)
#define STRS(X) X(ExtendLogonUserName) X(SiteName) X(OffsiteBackupPath) X(DefaultEmailAddress) X(SMTPServerLocation) \
  X(DefaultEmailFriendlyName) X(HMTimeServer) X(NTPServer) X(ChatAudioDevice) X(SMTPUser) X(SMTPPasswd) \
  X(ExportAuditFileDir) X(ServerPushPath) X(ServerPushUsername) X(ServerPushPassword)
#define HEXS(X) X(LogFile) X(CustomHelpAction) X(CustomHelpMenuText) X(CloseLiveOnPlayback) X(DVRDateFormat) X(ClosePlaybackOnLive)
#define RO_INTS(X) X(COMPorts) X(MotionRows) X(MotionCols) X(CaptureBoardNumber) X(IPPortDiagnostic) X(MaxDiagnosticClients)
#define RO_BOOLS(X) X(DVRHasScavenged) X(HostPlaybackInVigil)
#define INTSX(X) X(COMBaudRate) X(COMStopBits) X(COMParity) X(COMDataBit) X(SequenceCameraCount) X(SaturationU) \
  X(SaturationV) X(AutoRestartPTZTimeout) X(AutoRestartPTZMode)
#define BOOLSX(X) X(SequenceEnabled) X(ServerPushEnabled) X(AutoRestartPTZ) X(MotionAlarmRecordOnly) X(PushButtonPTZ) \
  X(ServerPushAppendTimestamp)

INTS(RW_INT)
BOOLS(RW_BOOL)
STRS(RW_STR)
HEXS(HEX_STR)
RO_INTS(RO_INT)
RO_BOOLS(RO_BOOL)
INTSX(RWX_INT)
BOOLSX(RWX_BOOL)
PROPX(CSettings, STR, AutoRestartPTZPatternOrPresetName)

SPROPX(CSettings, MOSLSettings, L_EMAIL)
SPROPX(CSettings, POSLoggingSettings, "ib")
SPROPX(CSettings, PosAlarmSettings, "i3b2i2b2i3")
SPROPX(CSettings, CodecSettings, "i20")
SPROP(CSettings, SubStreamSettings, "i6")
// VIGIL Connect's enable flag and alias are the registry values the server's managed code reads
// (Vigil DVR\EasyLink: EasyLinkEnabled, EasyLinkAlias); its other fields stay in the settings.
#define L_EASYLINK "i2si11s"
EXPORT BLOB(L_EASYLINK) CSettings__get_EasyLinkSettings(Obj* s) {
  std::vector<std::string> f = split(s->get("EasyLinkSettings"), 0x1f);
  f.resize(15);
  store::get("HKLM", EASYLINK_KEY, "EasyLinkEnabled", f[0]);
  store::get("HKLM", EASYLINK_KEY, "EasyLinkAlias", f[2]);
  BLOB(L_EASYLINK) b;
  pack(L_EASYLINK, &b, f);
  return b;
}
EXPORT void CSettings__put_EasyLinkSettings(Obj* s, BLOB(L_EASYLINK) v) {
  std::vector<std::string> f = unpack(L_EASYLINK, &v);
  store::put("HKLM", EASYLINK_KEY, "EasyLinkEnabled", f[0]);
  store::put("HKLM", EASYLINK_KEY, "EasyLinkAlias", f[2]);
  s->set("EasyLinkSettings", join(f, 0x1f));
}

static int pos() { return 256; }
static int audios() { return setting_int("AudioChannels"); }
static int motion_blocks() { return setting_int("MotionRows") * setting_int("MotionCols"); }

// Per camera, 1-based (001 reads names[cam + 1]).
ARR(CSettings, CameraNames, VT_BSTR, 1, cams())
ARR(CSettings, CompressionRatios, VT_I4, 1, cams())
ARR(CSettings, ChannelRecordModes, VT_I4, 1, cams())
ARR(CSettings, MotionSensitivity, VT_I4, 1, cams())
ARRX(CSettings, RecordSpeeds, VT_BSTR, 1, cams())
ARR(CSettings, PostMotionRecordTimer, VT_I4, 1, cams())
ARR(CSettings, RecordResolutions, VT_I4, 1, cams())
ARR(CSettings, CameraMaxDaysStorageEnabled, VT_BOOL, 1, cams())
ARR(CSettings, CameraMaxDaysStorage, VT_I4, 1, cams())
ARR(CSettings, CameraControlAddresses, VT_I4, 1, cams())
ARR(CSettings, CameraControlTypes, VT_I4, 1, cams())
ARR(CSettings, CameraControlCOMPorts, VT_I4, 1, cams())
ARR(CSettings, CameraControlCamNums, VT_I4, 1, cams())
ARR(CSettings, CameraControlUserNames, VT_BSTR, 1, cams())
ARR(CSettings, CameraControlPasswords, VT_BSTR, 1, cams())
ARR(CSettings, CovertCameraMode, VT_BOOL, 1, cams())
ARR(CSettings, PreFrameBuffer, VT_I4, 1, cams())
ARR(CSettings, MotionTriggerBlocks, VT_I4, 1, cams())
ARR(CSettings, SignalLossRecording, VT_BOOL, 1, cams())
ARR(CSettings, SignalLossHardware, VT_BOOL, 1, cams())
ARR(CSettings, SignalLossSoftware, VT_BOOL, 1, cams())
ARR(CSettings, SignalLossSensitivity, VT_I4, 1, cams())
ARR(CSettings, InactivityTriggerEnabled, VT_BOOL, 1, cams())
ARR(CSettings, InactivityTriggerRelay, VT_I4, 1, cams())
ARR(CSettings, InactivityTriggerPulsed, VT_BOOL, 1, cams())
ARR(CSettings, Bitrates, VT_I4, 1, cams())
ARR(CSettings, PriorityAudioChannel, VT_BSTR, 1, cams())
ARR(CSettings, PriorityAudioTalkDevice, VT_BSTR, 1, cams())
ARR(CSettings, IsVariableRecordSpeeds, VT_BSTR, 1, cams())
ARRX(CSettings, MotionMask, VT_BOOL, 1, motion_blocks())
// Per POS connection, 1-based (001 reads 1..256).
ARR(CSettings, POSCOMPorts, VT_I4, 1, pos())
ARR(CSettings, POSEnabled, VT_BOOL, 1, pos())
ARR(CSettings, POSRegisterNumbers, VT_I4, 1, pos())
ARR(CSettings, POSTypes, VT_I4, 1, pos())
ARR(CSettings, POSIPPorts, VT_I4, 1, pos())
ARR(CSettings, POSConnectionTypes, VT_I4, 1, pos())
ARR(CSettings, POSUDPPorts, VT_I4, 1, pos())
ARR(CSettings, POSMulticastAddresses, VT_BSTR, 1, pos())
ARR(CSettings, POSInterfaceAddresses, VT_BSTR, 1, pos())
ARR(CSettings, POSPriorityCamerasToRegistersMap, VT_BSTR, 1, pos())
ARR(CSettings, AudioChannelNames, VT_BSTR, 1, audios())
// 0-based lists.
ARR(CSettings, ActiveDataPaths, VT_BSTR, 0, 1)
ARR(CSettings, RootDataPaths, VT_BSTR, 0, 1)
ARR(CSettings, BackupDataPaths, VT_BSTR, 0, 0)
ARR(CSettings, AudioDataPaths, VT_BSTR, 0, 1)
ARRX(CSettings, SequenceCameras, VT_I4, 0, 0)
ARRX(CSettings, SequenceDwells, VT_I4, 0, 0)
#define EVENTS_I4(X) X(CameraControlAlarmEventDI) X(CameraControlAlarmEventMode) X(CameraControlAlarmEventReturnPTZAfterAlarmMode) \
  X(CameraControlAlarmEventReturnPTZAfterAlarmDwell) X(CameraControlVAEventEnable) X(CameraControlVAEventMode) \
  X(CameraControlVAEventReturnPTZAfterVAMode) X(CameraControlVAEventReturnPTZAfterVADwell) X(CameraControlVAEventCameraID) \
  X(CameraControlMAEventEnable) X(CameraControlMAEventCameraID) X(CameraControlMAEventMode) \
  X(CameraControlMAEventReturnPTZAfterMAMode) X(CameraControlMAEventReturnPTZAfterMADwell)
#define EVENTS_BSTR(X) X(CameraControlAlarmEventPreset) X(CameraControlAlarmEventReturnPTZAfterAlarmName) \
  X(CameraControlVAEventPreset) X(CameraControlVAEventReturnPTZAfterVAPreset) X(CameraControlVAEventRuleID) \
  X(CameraControlMAEventPreset) X(CameraControlMAEventReturnPTZAfterMAPreset)
#define EVENT_I4(N) EXPORT Variant CSettings__get_##N(Obj* s, int i) { return arr_get(s, key(#N, i), VT_I4, 0, 0); }
#define EVENT_BSTR(N) EXPORT Variant CSettings__get_##N(Obj* s, int i) { return arr_get(s, key(#N, i), VT_BSTR, 0, 0); }
EVENTS_I4(EVENT_I4)
EVENTS_BSTR(EVENT_BSTR)

EXPORT char* CSettings__get_CurrentRootDataPath(Obj* s, BOOL audio) {
  auto el = var_elements(arr_get(s, audio ? "AudioDataPaths" : "RootDataPaths", VT_BSTR, 0, 1).data);
  return dup(el.empty() ? "" : el[0]);
}
EXPORT int CSettings__get_CurrentRootDataPathIndex(Obj*, BOOL) { return 0; }
EXPORT BLOB("i3s5i9si3s") CSettings__get_IPCameraSettings(Obj* s, int ch, BOOL user) {
  BLOB("i3s5i9si3s") b;
  pack("i3s5i9si3s", &b, split(s->get(key(user ? "IPCameraUserSettings" : "IPCameraSettings", ch)), 0x1f));
  return b;
}
EXPORT void CSettings__put_IPCameraSettings(Obj* s, int ch, BOOL user, BLOB("i3s5i9si3s") v) {
  s->set(key(user ? "IPCameraUserSettings" : "IPCameraSettings", ch), join(unpack("i3s5i9si3s", &v), 0x1f));
}
EXPORT char* CSettings__get_FirstFootageDate(Obj*, const char* oldest) { return dup(str(oldest)); }
EXPORT BOOL CSettings__get_IsPasswordUpToDate(Obj*, const char*) { return 1; }
EXPORT void CSettings__UpdateUserPasswordDate(Obj*, int, const char*) {}
EXPORT void CSettings__FlushRegistry(Obj*) {}
EXPORT void CSettings__RestartYoutubeStream(Obj*) {}
EXPORT void CSettings__ClearSequence(Obj* s, int mon) {
  s->set(key("SequenceCameraCount", mon), "0");
  s->set(key("SequenceCameras", mon), std::to_string(VT_I4) + "|");
  s->set(key("SequenceDwells", mon), std::to_string(VT_I4) + "|");
}
EXPORT char* CSettings__DiskSpaceFree(Obj*, const char* drive) {
  struct statvfs v {};
  return dup(statvfs(str(drive).c_str(), &v) == 0 ? std::to_string((unsigned long long)v.f_bavail * v.f_frsize) : "0");
}
#define PICTURE(N) \
  EXPORT int CSettings__Get##N(Obj* s, int ch) { return val<int>(s->get(key(#N, ch))); } \
  EXPORT void CSettings__Set##N(Obj* s, int ch, int v) { s->set(key(#N, ch), str(v)); }
PICTURE(Brightness) PICTURE(Contrast) PICTURE(Hue) PICTURE(Sharpness)

// The motion mask of a channel's motion alarm starts as that channel's MotionMask.
EXPORT BLOB(L_MOTIONALARM) CSettings__GetMotionAlarmSettings(Obj* s, int ch) {
  BLOB(L_MOTIONALARM) b;
  std::vector<std::string> f = split(s->get(key("MotionAlarmSettings", ch)), 0x1f);
  if (f.size() < 5) {
    Variant mask = arr_get(s, key("MotionMask", ch + 1), VT_BOOL, 1, motion_blocks());
    f = {"0", "0", "", "0", "1:" + str(mask.data)};
    free(mask.data);
  }
  pack(L_MOTIONALARM, &b, f);
  return b;
}
EXPORT void CSettings__SetMotionAlarmSettings(Obj* s, int ch, BLOB(L_MOTIONALARM) v, BOOL) {
  s->set(key("MotionAlarmSettings", ch), join(unpack(L_MOTIONALARM, &v), 0x1f));
}
