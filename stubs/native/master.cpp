// Stand-in for the recording engine's CMaster, CProfiler, CEventLog, CLogger and CVigilConnect in
// "vigilrecorder" (005 ATLVIGILLib): a board-less recorder (eNOCARD) whose counts come from the
// store, machine figures read from this host, and values kept per object.
#include "common.h"
#include <sys/statvfs.h>
#include <sys/sysinfo.h>
#include <sys/utsname.h>
#include <unistd.h>
#include <fstream>

static const int VERSION = 1240;

struct Master : Obj {};
NEWDEL(CMaster_, Master)

EXPORT int CMaster__get_CameraCount(Obj*) { return cams(); }
EXPORT int CMaster__get_AudioChannelCount(Obj*) { return setting_int("AudioChannels"); }
EXPORT Variant CMaster__AudioDevices(Obj*) {
  std::vector<std::string> names;
  for (int i = 1; i <= setting_int("AudioChannels"); i++) names.push_back("Audio " + std::to_string(i));
  return make_var(VT_BSTR, names);
}
#define M_INTS(X) X(DVRBoard) X(Banks) X(MaxFPSPerBank) X(MaxFPSHiResPerBank) X(OverlayBoard) X(MaxVCapChannels) \
  X(CamerasPerBank) X(HikChannelCount) X(MaxMonitors) X(ExBanks) X(RegIPCameraCount) X(RegALCameraCount) X(HWCameraCount) \
  X(Hik43xxCardSlotNum) X(MDITVOutNumbers) X(Hik43xxCardChannelTotalNum)
#define M_BOOLS(X) X(TVOutBoard) X(VoiceBoard) X(VFSCacheError) X(IsOverlayLightInstalled) X(IsHeraInstalled) \
  X(HikSupportNonRealTime) X(HikNonRealTime)
#define M_STRS(X) X(HardwareId) X(BoardRevisionId) X(FPGARevID) X(GUID) X(SerialNo) X(ModelNo)
#define M_INT(N) GET(CMaster, int, N)
#define M_BOOL(N) GET(CMaster, BOOL, N)
#define M_STR(N) GET(CMaster, STR, N)
M_INTS(M_INT)
M_BOOLS(M_BOOL)
M_STRS(M_STR)
PROP(CMaster, STR, AppPath)
PROP(CMaster, BOOL, IsV250AnalogUtilityRunning)

EXPORT int CMaster__get_Ram(Obj*) {
  struct sysinfo i {};
  sysinfo(&i);
  return (int)((unsigned long long)i.totalram * i.mem_unit / (1024 * 1024));
}
EXPORT char* CMaster__get_WindowsVersion(Obj*) {
  struct utsname u {};
  uname(&u);
  return dup(std::string(u.sysname) + " " + u.release);
}
EXPORT char* CMaster__get_CPUInfo(Obj*) {
  struct utsname u {};
  uname(&u);
  return dup(std::string(u.machine) + " x " + std::to_string(sysconf(_SC_NPROCESSORS_ONLN)));
}

// GetVersion(0) gives the version; GetVersion(cookie) is nonzero once, for the cookie 001 derives
// from it (the first 4 bytes of the MD5 of its decimal text), until Initialize.
EXPORT int CMaster__GetVersion(Obj* s, int cookie) {
  if (cookie == 0) return VERSION;
  int expect;
  memcpy(&expect, md5(std::to_string(VERSION)).data(), 4);
  return cookie == expect && s->get("Initialized") != "1" ? VERSION : 0;
}
EXPORT void CMaster__Initialize(Obj* s) { s->set("Initialized", "1"); }
EXPORT BOOL CMaster__FinishInitialize(Obj*) { return 1; }
EXPORT BOOL CMaster__GetDriveFreeSpace(Obj*, const char* drive, I64* freeBytes, I64* total, BOOL) {
  struct statvfs v {};
  if (statvfs(str(drive).c_str(), &v) != 0) return 0;
  *freeBytes = (I64)v.f_bavail * v.f_frsize;
  *total = (I64)v.f_blocks * v.f_frsize;
  return 1;
}
EXPORT BOOL CMaster__IsDriveWriteable(Obj*, const char* drive, BOOL) { return access(str(drive).c_str(), W_OK) == 0; }
EXPORT BOOL CMaster__TestServerPushSettings(Obj*, const char*, const char*, const char*, int, const char*) { return 0; }
NOP(CMaster__CancelTestServerPushSettings, Obj*)
NOP(CMaster__LiveMonitor, Obj*, int, const char*, int, BOOL)
NOP(CMaster__LiveMonitorOSD, Obj*, BOOL, int, const char*, int)
NOP(CMaster__Reboot, Obj*, BOOL)
NOP(CMaster__RefreshDrives, Obj*, BOOL)
NOP(CMaster__ResetWatchdog, Obj*)
NOP(CMaster__SetUserLoginEvent, Obj*)
NOP(CMaster__Shutdown, Obj*, BOOL)
NOP(CMaster__StopWatchdog, Obj*)
NOP(CMaster__TestWatchdog, Obj*)

// CProfiler: figures of this host and process, as text.
struct Profiler : Obj {};
NEWDEL(CProfiler_, Profiler)
static long long status_kb(const char* field) {
  std::ifstream in("/proc/self/status");
  std::string line;
  while (std::getline(in, line))
    if (line.compare(0, strlen(field), field) == 0) return atoll(line.c_str() + strlen(field) + 1);
  return 0;
}
EXPORT char* CProfiler__get_CPU(Obj*) {
  double load[1] = {0};
  getloadavg(load, 1);
  return dup(std::to_string((int)(100 * load[0] / sysconf(_SC_NPROCESSORS_ONLN))));
}
EXPORT char* CProfiler__get_MemUsage(Obj*) {
  struct sysinfo i {};
  sysinfo(&i);
  return dup(std::to_string(i.totalram ? (int)(100 - 100 * i.freeram / i.totalram) : 0));
}
EXPORT char* CProfiler__get_MemTotal(Obj*) {
  struct sysinfo i {};
  sysinfo(&i);
  return dup(std::to_string((unsigned long long)i.totalram * i.mem_unit));
}
EXPORT char* CProfiler__get_VigilPrivateBytes(Obj*) { return dup(std::to_string(status_kb("VmRSS") * 1024)); }
EXPORT char* CProfiler__get_VigilVirtualBytes(Obj*) { return dup(std::to_string(status_kb("VmSize") * 1024)); }
EXPORT char* CProfiler__get_VigilHandleCount(Obj*) { return dup(std::to_string(status_kb("FDSize"))); }
EXPORT char* CProfiler__get_VigilThreadCount(Obj*) { return dup(std::to_string(status_kb("Threads"))); }

struct EventLog : Obj {};
NEWDEL(CEventLog_, EventLog)
NOP(CEventLog__LogItem, Obj*, const char*, int, int)

struct Logger : Obj {};
NEWDEL(CLogger_, Logger)
NOP(CLogger__LogItem, Obj*, const char*, const char*)

// CVigilConnect: the relay agent; nothing is reachable from here, so a test reports no relay server.
struct VigilConnect : Obj {};
NEWDEL(CVigilConnect_, VigilConnect)
PROP(CVigilConnect, PTR, StatusWnd)
GET(CVigilConnect, BOOL, IsSupportUPnP)
GET(CVigilConnect, BOOL, IsUpdating)
GET(CVigilConnect, STR, GetStatus)
EXPORT BOOL CVigilConnect__UpdateUPNP(Obj*) { return 0; }
EXPORT int CVigilConnect__TestVIGILConnect(Obj*, const char*) { return 3; }   // eFailedToGetRelayServer
NOP(CVigilConnect__Start, Obj*)
NOP(CVigilConnect__Stop, Obj*)
NOP(CVigilConnect__TestVigilConnectAsync, Obj*, const char*)
NOP(CVigilConnect__ReportInformation, Obj*)
