// Stand-in for the recording engine's CRecorder and CAudioRecorder in "vigilrecorder" (005
// ATLVIGILLib): channels are switched on and off and "record" while the recorder runs, relays keep
// their state, a still shot is a blank 8x8 JPEG; counts come from the store, the rest is kept per
// object.
#include "common.h"

struct Recorder : Obj {};
NEWDEL(CRecorder_, Recorder)

static bool on(Obj* s, const char* what, int ch) { return val<int>(s->get(key(what, ch))) != 0; }
static bool recording(Obj* s, int ch) { return s->get("Started") == "1" && on(s, "Active", ch); }

EXPORT Variant CRecorder__get_ActiveCameras(Obj* s, BOOL) {   // eCameraStatus per camera, 1-based
  std::vector<std::string> el;
  for (int i = 0; i < cams(); i++) el.push_back(on(s, "Active", i) ? "1" : "0");
  return make_var(VT_I4, el, 1);
}
EXPORT int CRecorder__get_DigitalInputs(Obj*, BOOL) { return setting_int("DigitalInputs"); }
EXPORT int CRecorder__get_DigitalOutputs(Obj*, BOOL) { return setting_int("DigitalOutputs"); }
EXPORT Variant CRecorder__get_DIAlarmStatus(Obj*) {
  return make_var(VT_I4, std::vector<std::string>(setting_int("DigitalInputs"), "0"));
}
EXPORT Variant CRecorder__get_DOStatus(Obj* s) {
  std::vector<std::string> el;
  for (int i = 0; i < setting_int("DigitalOutputs"); i++) el.push_back(on(s, "DO", i) ? "1" : "0");
  return make_var(VT_BOOL, el);
}
EXPORT void CRecorder__SetDO(Obj* s, int relay, BOOL close, int, BOOL, const char*, const char*) { s->set(key("DO", relay), str(close)); }
EXPORT void CRecorder__ChannelActive(Obj* s, int ch, BOOL v) { s->set(key("Active", ch), str(v)); }
EXPORT void CRecorder__ChannelForceRecord(Obj* s, int ch, BOOL v) { s->set(key("ForceRecord", ch), str(v)); }
EXPORT BOOL CRecorder__IsChannelCapturing(Obj* s, int ch) { return on(s, "Active", ch); }
EXPORT BOOL CRecorder__IsChannelRecording(Obj* s, int ch) { return recording(s, ch); }
EXPORT int CRecorder__get_RecordingStatus(Obj* s, int ch) { return recording(s, ch) ? 1 : 0; }   // eRecordStatus
EXPORT void CRecorder__StartRecorder(Obj* s) { s->set("Started", "1"); }
EXPORT void CRecorder__StopRecorder(Obj* s) { s->set("Started", "0"); }
EXPORT int CRecorder__ThreadRunningStatus(Obj*) { return 0; }
EXPORT BOOL CRecorder__get_HasPolled(Obj*) { return 1; }
EXPORT int CRecorder__GetZoomRatio(Obj*, int) { return 1; }
EXPORT BOOL CRecorder__MotionAlarmed(Obj*, int) { return 0; }
EXPORT BOOL CRecorder__CreateCentralStationChannel(Obj*) { return 0; }
EXPORT BOOL CRecorder__CloseCentralStationChannel(Obj*, int) { return 0; }
EXPORT char* CRecorder__GetMotion(Obj*, int) { return dup(""); }
EXPORT char* CRecorder__MotionStatus(Obj*, int, int) { return dup(""); }
EXPORT int CRecorder__get_RecordModeForDisplay(Obj*, int) { return 0; }   // eConstant

// A baseline JPEG, 8x8 mid-grey: one block whose DC and AC codes are both the single 1-bit code.
static std::string blank_jpeg() {
  std::string dht = std::string("\x01", 1) + std::string(15, '\0') + std::string(1, '\0');
  return std::string("\xFF\xD8\xFF\xDB\x00\x43\x00", 7) + std::string(64, '\x01') +
         std::string("\xFF\xC0\x00\x0B\x08\x00\x08\x00\x08\x01\x01\x11\x00", 13) +
         std::string("\xFF\xC4\x00\x14\x00", 5) + dht + std::string("\xFF\xC4\x00\x14\x10", 5) + dht +
         std::string("\xFF\xDA\x00\x08\x01\x01\x00\x00\x3F\x00\x3F\xFF\xD9", 13);
}
EXPORT Variant CRecorder__StillShot(Obj*, int, BOOL, int) { return make_var(VT_UI1, {blank_jpeg()}); }

// The recorder's own alarm manager: CAlarmManager__delete leaves it alone.
EXPORT void* CRecorder__get_AlarmManager(Obj*) {
  static Obj* manager = [] { Obj* o = new Obj(); o->owned = true; return o; }();
  return manager;
}

EXPORT double CRecorder__get_RecordSpeed(Obj* s, int ch, int mode) { return val<double>(s->get(key("RecordSpeed", ch * 10 + mode))); }
EXPORT void CRecorder__put_RecordSpeed(Obj* s, int ch, int mode, double v) { s->set(key("RecordSpeed", ch * 10 + mode), str(v)); }
EXPORT void CRecorder__GetDigitalInputSettings(Obj* s, int in, void* settings) {
  pack(L_ALARMALERT, settings, split(s->get(key("DigitalInputSettings", in)), 0x1f));
}
EXPORT BLOB("i7") CRecorder__get_VADiagnose(Obj* s, int ch) {
  BLOB("i7") b;
  pack("i7", &b, split(s->get(key("VADiagnose", ch)), 0x1f));
  return b;
}
EXPORT void CRecorder__put_VADiagnose(Obj* s, int ch, const void* v) { s->set(key("VADiagnose", ch), join(unpack("i7", v), 0x1f)); }
EXPORT void CRecorder__put_MotionMask(Obj* s, int ch, Variant v) { arr_put(s, key("MotionMask", ch), v, 0); }
EXPORT void CRecorder__OSDAddString(Obj* s, int ch, const char* t) { s->set(key("OSD", ch), s->get(key("OSD", ch)) + str(t)); }
EXPORT void CRecorder__OSDClear(Obj* s, int ch, BOOL) { s->set(key("OSD", ch), ""); }
EXPORT char* CRecorder__OSDGetConcatenatedString(Obj* s, int ch) { return dup(s->get(key("OSD", ch))); }
EXPORT void CRecorder__OSDSetFixedCaption(Obj* s, int ch, const char* t) { s->set(key("Caption", ch), str(t)); }
EXPORT void CRecorder__OSDSetOffsets(Obj* s, int ch, int x, int y) { s->set(key("OSDX", ch), str(x)); s->set(key("OSDY", ch), str(y)); }
EXPORT void CRecorder__OSDGetOffsets(Obj* s, int ch, int* x, int* y) { *x = val<int>(s->get(key("OSDX", ch))); *y = val<int>(s->get(key("OSDY", ch))); }

PROP(CRecorder, BOOL, HICAPLiveShowCaption)
PROP(CRecorder, BOOL, HICAPShowStatus)
PROP(CRecorder, PTR, DIhWnd)
PROP(CRecorder, PTR, RecorderStatusWindow)
GET(CRecorder, STR, OldestUnAcknowledgedError)
GETX(CRecorder, STR, OldestFootage)
GETX(CRecorder, STR, NewestFootage)
GETX(CRecorder, STR, CaptureResolution)
#define R_INTSX(X) X(ClientImageSize) X(ClientCompRatio) X(WideAngleCtrl) X(ViewDegreeVal)
#define R_BOOLSX(X) X(MotionSet) X(ShowMotion) X(ShowHicapFrames) X(ShowAnalogOutMultiplexerOSD) X(RotateCtrlEnable) \
  X(OSDVisible) X(OnboardAnalyticsLicensed)
#define R_RO_INTSX(X) X(OSDFontSize) X(OSDTop)
#define R_RO_BOOLSX(X) X(HasRendered) X(IsChannelSignalLoss) X(VAEnabled) X(IsWideAngleCam) X(IsSubStreamRunning)
#define R_WO_INTSX(X) X(MotionSensitivity) X(MotionTriggerBlocks) X(PanoDisplayCtrl)
#define R_WO_BOOLSX(X) X(ShowMotionAlarm) X(PreviewMode) X(PanaCtrlEnable)
#define R_INTX(N) PROPX(CRecorder, int, N)
#define R_BOOLX(N) PROPX(CRecorder, BOOL, N)
#define R_RO_INTX(N) GETX(CRecorder, int, N)
#define R_RO_BOOLX(N) GETX(CRecorder, BOOL, N)
#define R_WO_INTX(N) PUTX(CRecorder, int, N)
#define R_WO_BOOLX(N) PUTX(CRecorder, BOOL, N)
R_INTSX(R_INTX)
R_BOOLSX(R_BOOLX)
R_RO_INTSX(R_RO_INTX)
R_RO_BOOLSX(R_RO_BOOLX)
R_WO_INTSX(R_WO_INTX)
R_WO_BOOLSX(R_WO_BOOLX)
PROPX(CRecorder, STR, DigitalPresetSourceInfo)

NOP(CRecorder__AdjustRecordingToDefaultFPS, Obj*, int)
NOP(CRecorder__AdjustRecordingToMaxFPS, Obj*, int)
NOP(CRecorder__ChangeAnalogOutMultiplexerShape, Obj*, int, int, int)
NOP(CRecorder__ClearAnalogOutMultiplexerChannel, Obj*, int, int)
NOP(CRecorder__CloseChannelFile, Obj*, int, BOOL)
NOP(CRecorder__CopyImageToClipboard, Obj*, int, BOOL)
NOP(CRecorder__GotoPreset, Obj*, int, int)
NOP(CRecorder__HICAPLiveRepaint, Obj*, int)
NOP(CRecorder__HICAPLiveViewer, Obj*, int, void*, void*, int, int, int, int)
NOP(CRecorder__LoadDigitalPTZSettings, Obj*, int)
NOP(CRecorder__LoadSchedules, Obj*, int)
NOP(CRecorder__OSDSetConfig, Obj*, int, int, int, const char*, int, int, int, int)
NOP(CRecorder__OverrideFrameRate, Obj*, int, BOOL)
NOP(CRecorder__PanaCtrl, Obj*, int, int, int, BOOL)
NOP(CRecorder__PutZoom, Obj*, int, BOOL, int, int, int, int)
NOP(CRecorder__QueryDIOHealth, Obj*, Variant, Variant)
NOP(CRecorder__ReFresh, Obj*, int)
NOP(CRecorder__ReinitializeMotionAlarm, Obj*, int)
NOP(CRecorder__ResetDigitalPTZ, Obj*, int)
NOP(CRecorder__SaveDigitalPTZSettings, Obj*, int)
NOP(CRecorder__SetAnalogOutMultiplexerCamera, Obj*, int, int, int)
NOP(CRecorder__SetPreset, Obj*, int, int)
NOP(CRecorder__StopAnalogOutMultiplexerChannel, Obj*, int, int)
NOP(CRecorder__VATest, Obj*, int, BOOL)

// CAudioRecorder: channels 1..AudioChannels (from the store) are present.
struct AudioRecorder : Obj {};
NEWDEL(CAudioRecorder_, AudioRecorder)
PROP(CAudioRecorder, int, LiveChannel)
PROP(CAudioRecorder, int, ViewChannel)
PROP(CAudioRecorder, PTR, StatusWindow)
PROP(CAudioRecorder, PTR, ViewWindow)
PROPX(CAudioRecorder, BOOL, ChannelRecording)
GETX(CAudioRecorder, int, ChannelRecordMode)
EXPORT BOOL CAudioRecorder__get_ChannelActive(Obj*, int ch) { return ch >= 1 && ch <= setting_int("AudioChannels"); }
EXPORT int CAudioRecorder__get_Volume(Obj* s, int sel, int ch) { return val<int>(s->get(key("Volume", sel * 1000 + ch))); }
EXPORT void CAudioRecorder__put_Volume(Obj* s, int sel, int ch, int v) { s->set(key("Volume", sel * 1000 + ch), str(v)); }
EXPORT BLOB("isi8s5i") CAudioRecorder__get_AudioSettings(Obj* s, int ch) {
  BLOB("isi8s5i") b;
  pack("isi8s5i", &b, split(s->get(key("AudioSettings", ch)), 0x1f));
  return b;
}
EXPORT void CAudioRecorder__AudioForceRecord(Obj* s, int ch, BOOL v) { s->set(key("ForceRecord", ch), str(v)); }
EXPORT void CAudioRecorder__StartRecorder(Obj* s, void*) { s->set("Started", "1"); }
EXPORT void CAudioRecorder__StopRecorder(Obj* s) { s->set("Started", "0"); }
