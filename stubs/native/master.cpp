// Stand-in for the recording engine's CMaster, CProfiler, CEventLog, CLogger and CVigilConnect in
// "vigilrecorder" (005 ATLVIGILLib): a board-less recorder (eNOCARD) whose counts come from the
// store, machine figures read from this host, and values kept per object.
#include "common.h"
#include <sys/statvfs.h>
#include <sys/sysinfo.h>
#include <sys/utsname.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <netdb.h>
#include <sys/socket.h>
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
#define M_STRS(X) X(HardwareId) X(BoardRevisionId) X(FPGARevID) X(SerialNo) X(ModelNo)
#define M_INT(N) GET(CMaster, int, N)
#define M_BOOL(N) GET(CMaster, BOOL, N)
#define M_STR(N) GET(CMaster, STR, N)
M_INTS(M_INT)
M_BOOLS(M_BOOL)
M_STRS(M_STR)
PROP(CMaster, STR, AppPath)
// The recorder's id, which the client takes for its serial number and compares with MAC addresses:
// this machine's MAC (vigilmac).
extern "C" int GetMacAddress(char* out, int cap);
static std::string mac() {
  char m[13] = "";
  GetMacAddress(m, sizeof m);
  return m;
}
EXPORT char* CMaster__get_GUID(Obj*) { return dup(mac()); }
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
// No still shot can be pushed from here: the test fails and says so.
EXPORT BOOL CMaster__TestServerPushSettings(Obj*, const char* path, const char*, const char*, int, char** err) {
  *err = dup("Cannot reach " + str(path) + ": this recorder has no server push.");
  return 0;
}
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

// CVigilConnect: the recorder's relay agent. Its relay is the endpoint last found working (EasyLink
// LastWorkingIP/LastWorkingPort). With VIGIL Connect enabled it reports the recorder there
// (SubCommand 0) when it is created and on ReportInformation; TestVIGILConnect asks the relay where
// an alias is (SubCommand 2) and tries that data port. Requests and answers go through vigilrequest
// and vigilparser, in the data port's framing.
extern "C" {
void* CRequest_new();
void CRequest_delete(void*);
void CRequest_put_ServerCommand(void*, int);
void CRequest_AddParam(void*, const char*, const char*);
char* CRequest_Data(void*);
void* CParser_new();
void CParser_delete(void*);
void CParser_SetData(void*, const char*);
void CParser_EndData(void*);
char* CParser_GetFieldName(void*, int);
char* CParser_GetFieldByFieldName(void*, const char*);
}
enum { eCheckServer = 1, eEasyLinkCommand = 138 };
typedef std::vector<std::pair<std::string, std::string>> Fields;

static bool read_frame(int fd, std::string& out) {
  std::string head;
  char c;
  while (head.size() < 64 && recv(fd, &c, 1, 0) == 1) {
    head += c;
    size_t at = head.find("[[");
    if (at == std::string::npos || head.size() < at + 4 || head.compare(head.size() - 2, 2, "]]") != 0) continue;
    out.resize(strtoul(head.c_str() + at + 2, nullptr, 10));
    for (size_t got = 0; got < out.size();) {
      ssize_t n = recv(fd, &out[got], out.size() - got, 0);
      if (n <= 0) return false;
      got += n;
    }
    return true;
  }
  return false;
}

// One request to host:port and the first row of its answer; false when nothing answers. With
// `local` set, the address this machine reaches the host from goes with it as the field IP.
static bool ask(const std::string& host, int port, int command, Fields fields,
                std::map<std::string, std::string>* answer = nullptr, bool local = false) {
  addrinfo hints{}, *ai = nullptr;
  hints.ai_family = AF_INET;
  hints.ai_socktype = SOCK_STREAM;
  if (host.empty() || port <= 0 || getaddrinfo(host.c_str(), std::to_string(port).c_str(), &hints, &ai) != 0) return false;
  int fd = socket(AF_INET, SOCK_STREAM, 0);
  timeval tv{5, 0};
  setsockopt(fd, SOL_SOCKET, SO_RCVTIMEO, &tv, sizeof tv);
  setsockopt(fd, SOL_SOCKET, SO_SNDTIMEO, &tv, sizeof tv);   // bounds connect() too
  bool ok = connect(fd, ai->ai_addr, ai->ai_addrlen) == 0;
  freeaddrinfo(ai);
  std::string text;
  if (ok) {
    sockaddr_in me{};
    socklen_t n = sizeof me;
    if (local && getsockname(fd, (sockaddr*)&me, &n) == 0) fields.push_back({"IP", inet_ntoa(me.sin_addr)});
    void* r = CRequest_new();
    CRequest_put_ServerCommand(r, command);
    for (auto& f : fields) CRequest_AddParam(r, f.first.c_str(), f.second.c_str());
    char* d = CRequest_Data(r);
    char head[16];
    snprintf(head, sizeof head, "[[%010d]]", (int)strlen(d));
    std::string msg = head + std::string(d);
    free(d);
    CRequest_delete(r);
    ok = send(fd, msg.data(), msg.size(), MSG_NOSIGNAL) == (ssize_t)msg.size() && read_frame(fd, text);
  }
  close(fd);
  if (ok && answer) {
    void* p = CParser_new();
    CParser_SetData(p, text.c_str());
    CParser_EndData(p);
    for (int i = 0; char* name = CParser_GetFieldName(p, i); i++) {
      char* v = CParser_GetFieldByFieldName(p, name);
      (*answer)[name] = str(v);
      free(v);
      free(name);
    }
    CParser_delete(p);
  }
  return ok;
}

static std::string easylink(const char* name) {
  std::string v;
  store::get("HKLM", EASYLINK_KEY, name, v);
  return v;
}
static bool ask_relay(Fields fields, std::map<std::string, std::string>* answer = nullptr, bool local = false) {
  return ask(easylink("LastWorkingIP"), val<int>(easylink("LastWorkingPort")), eEasyLinkCommand, fields, answer, local);
}
static void report() {
  if (val<int>(easylink("EasyLinkEnabled")))
    ask_relay({{"SubCommand", "0"}, {"SerialNumber", mac()}, {"Alias", easylink("EasyLinkAlias")},
               {"DataPort", setting("IPPortData")}, {"LivePort", setting("IPPortLive")},
               {"PlaybackPort", setting("IPPortPlayback")}, {"CameraControlPort", setting("IPPortCameraControl")},
               {"HTTPPort", setting("IPPortHTTP")}}, nullptr, true);
}

struct VigilConnect : Obj {};
EXPORT void* CVigilConnect__new() {
  report();
  return new VigilConnect();
}
EXPORT void CVigilConnect__delete(Obj* s) { if (!s->owned) delete s; }
PROP(CVigilConnect, PTR, StatusWnd)
GET(CVigilConnect, BOOL, IsSupportUPnP)
GET(CVigilConnect, BOOL, IsUpdating)
GET(CVigilConnect, STR, GetStatus)
EXPORT BOOL CVigilConnect__UpdateUPNP(Obj*) { return 0; }
// 0 success, 3 eFailedToGetRelayServer, 5 eFailedToConnectDvr.
EXPORT int CVigilConnect__TestVIGILConnect(Obj*, const char* alias) {
  std::map<std::string, std::string> found;
  if (!ask_relay({{"SubCommand", "2"}, {"Alias", str(alias)}}, &found)) return 3;
  return found["Result"] == "1" && ask(found["IP"], val<int>(found["DataPort"]), eCheckServer, {}) ? 0 : 5;
}
NOP(CVigilConnect__Start, Obj*)
NOP(CVigilConnect__Stop, Obj*)
NOP(CVigilConnect__TestVigilConnectAsync, Obj*, const char*)
EXPORT void CVigilConnect__ReportInformation(Obj*) { report(); }
