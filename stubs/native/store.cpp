// Stand-in for the native recorder libraries that ATLVIGILLib loads: the one file-backed store
// behind the registry (CRegistry__*) and the settings (CSettings__*), and the defaults table.
// The store is the file store.txt in $ZENTADEX_STORE (default /tmp/zentadex/store). Every write
// rewrites it (temporary file + rename) under an exclusive flock of store.lock; every access
// re-reads it when another process changed it, so the server and the tests can share it.
#include "common.h"
#include <fcntl.h>
#include <functional>
#include <sys/file.h>
#include <sys/stat.h>
#include <unistd.h>
#include <fstream>
#include <sstream>

// Values the server needs to start, and the element templates of the settings arrays (%d is the
// 1-based element number). A name missing here defaults to "" (0, false, empty).
static const std::map<std::string, std::string> DEFAULTS = {
    {"IPPortData", "22801"}, {"IPPortLive", "22802"}, {"IPPortPlayback", "22803"},
    {"IPPortRemoteUpdates", "22804"}, {"IPPortCameraControl", "22805"}, {"IPPortRemoteReg", "22806"},
    {"IPPortSmartSearch", "22807"}, {"IPPortDiagnostic", "22808"}, {"IPPortChat", "22809"},
    {"IPPortHTTP", "22810"}, {"IPPortWebBrowser", "22811"},
    {"IPPortDataEnabled", "1"}, {"IPPortLiveEnabled", "1"}, {"IPPortPlaybackEnabled", "1"},
    {"IPPortCameraControlEnabled", "1"}, {"IPPortHTTPEnabled", "1"}, {"HostPlaybackInVigil", "1"},
    {"AllowAutoDetect", "1"}, {"AutoStartRecorder", "1"}, {"EnableLogging", "1"},
    {"MaxLive", "16"}, {"MaxPlayback", "16"}, {"MaxDefaultConnections", "32"},
    {"Cameras", "4"}, {"AudioChannels", "2"}, {"DigitalInputs", "4"}, {"DigitalOutputs", "4"},
    {"MaxMonitors", "1"}, {"COMPorts", "2"}, {"MotionRows", "12"}, {"MotionCols", "16"},
    {"SiteName", "ZentaDex"}, {"WatchdogInterval", "60"}, {"FootageCheckInterval", "60"},
    {"SMTPPort", "25"}, {"DVRBoard", "14"}, {"CameraNames", "Camera %d"},
    {"AudioChannelNames", "Audio %d"}, {"RecordSpeeds", "15"}, {"IsVariableRecordSpeeds", "0"},
    {"RootDataPaths", "/tmp/zentadex/footage"}, {"ActiveDataPaths", "/tmp/zentadex/footage"},
    {"AudioDataPaths", "/tmp/zentadex/audio"},
    // Device types offered (ipcam.cpp, inputdevice.cpp). DIOType<n>: the DIOCapability fields of
    // EnumDIODeviceType n joined by '|' (name|inputs|outputs|user|password|IP port|COM type|
    // COM address|auth|serial|network|...); a type not listed is "Unknown".
    {"DIOType1", "Network DIO|4|4|||502|0|0|0|0|1"}, {"DIOType2", "Serial DIO|4|4||||0|1|0|1"},
    {"InputDeviceNames", "Serial keyboard|Joystick"},
    {"IPAudioTalkTypes", "9|11"}, {"IPAudioTalkTypeNames", "Network talk device|SIP talk device"},
    // CameraControlNames: the camera control protocols by EnumCameraType number ('|' between names,
    // number 0 unused), read by cameracontrol.cpp.
    {"CameraControlNames",
      "|Pelco D|DynaColor|Pelco CC1400|Pelco CM6700|Panasonic CS854|Panasonic MP204|"
      "Pelco Genex|Pelco CM6700 Local|VCL|Kalatel|Sensormatic|Megapower Matrix|ScanDome|Axis|"
      "SmartScan|Panasonic NM100|Pelco CM6800|Pelco CM6800 Local|Panasonic NW474s|"
      "Panasonic NP1004|Pelco D Fixed ZF Speed|Sony RZ25|LG Speed Dome|Toshiba IK-WB21A|"
      "Merit Lilin|Bosch Autodome|Pelco P|Canon VB-C50x|Samsung PTZ|Sanyo P95|"
      "Merit Lilin Serial|Vivotek PT7137|HikVision|Panasonic WJ-SX550A|"
      "Panasonic WJ-SX550A Local|Pelco IP110|Digital PTZ|PanaPTZ|GSP IP7425D|Axis Encoder|"
      "Bosch VG5|Sanyo HD4600|Samsung IP|Brickcom IP|Brickcom Motorized Lens IP|HikVision 2|"
      "VideoIQ|ONVIF PTZ|Vivotek PZ7111|Vivotek SD8362|Panasonic HCM581|Dedicated Micros|"
      "ACTi Motorized Lens|PanaPTZ Ex|Axis Ex|Cpro IP|Reserved|DVTEL|Immervision|ONVIF Packet|"
      "Camera"},
};

std::string default_of(const std::string& name) {
  auto it = DEFAULTS.find(name.substr(0, name.find('[')));
  return it == DEFAULTS.end() ? "" : it->second;
}

namespace {
struct KeyRec {
  std::string name;
  std::map<std::string, std::pair<std::string, std::string>> vals;   // lower(name) -> name, value
};
std::map<std::string, KeyRec> keys;   // lower(full key) -> record
std::mutex mu;
int lockfd = -1;
struct stat seen {};

std::string full(const std::string& sec, const std::string& key) {
  size_t a = key.find_first_not_of('\\'), b = key.find_last_not_of('\\');
  return a == std::string::npos ? sec : sec + "\\" + key.substr(a, b - a + 1);
}

KeyRec& ensure(const std::string& f) {
  for (size_t p = f.find('\\'); p != std::string::npos; p = f.find('\\', p + 1))
    if (!keys.count(lower(f.substr(0, p)))) keys[lower(f.substr(0, p))].name = f.substr(0, p);
  KeyRec& r = keys[lower(f)];
  if (r.name.empty()) r.name = f;
  return r;
}

std::string esc(const std::string& s) {
  std::string o;
  for (char c : s) o += c == '\\' ? "\\\\" : c == '\t' ? "\\t" : c == '\n' ? "\\n" : c == '\r' ? "\\r" : std::string(1, c);
  return o;
}

std::string unesc(const std::string& s) {
  std::string o;
  for (size_t i = 0; i < s.size(); i++) {
    if (s[i] != '\\' || i + 1 == s.size()) { o += s[i]; continue; }
    char c = s[++i];
    o += c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c;
  }
  return o;
}

std::string file() {
  static std::string f = store::path("store.txt");
  return f;
}

void load() {
  struct stat st {};
  if (stat(file().c_str(), &st) != 0) return;
  if (st.st_ino == seen.st_ino && st.st_size == seen.st_size && st.st_mtim.tv_sec == seen.st_mtim.tv_sec &&
      st.st_mtim.tv_nsec == seen.st_mtim.tv_nsec)
    return;
  seen = st;
  keys.clear();
  std::ifstream in(file());
  std::string line;
  while (std::getline(in, line)) {
    std::vector<std::string> f = split(line, '\t');
    if (f.size() >= 2 && f[0] == "K") ensure(unesc(f[1]));
    if (f.size() == 4 && f[0] == "V") {
      std::string name = unesc(f[2]);
      ensure(unesc(f[1])).vals[lower(name)] = {name, unesc(f[3])};
    }
  }
}

void save() {
  std::string tmp = file() + ".tmp." + std::to_string(getpid());
  {
    std::ofstream out(tmp, std::ios::trunc);
    for (auto& k : keys) {
      out << "K\t" << esc(k.second.name) << "\n";
      for (auto& v : k.second.vals)
        out << "V\t" << esc(k.second.name) << "\t" << esc(v.second.first) << "\t" << esc(v.second.second) << "\n";
    }
  }
  rename(tmp.c_str(), file().c_str());
  stat(file().c_str(), &seen);
}

void locked(bool write, const std::function<void()>& f) {
  std::lock_guard<std::mutex> g(mu);
  if (lockfd < 0) lockfd = open(store::path("store.lock").c_str(), O_RDWR | O_CREAT | O_CLOEXEC, 0644);
  flock(lockfd, write ? LOCK_EX : LOCK_SH);
  load();
  f();
  if (write) save();
  flock(lockfd, LOCK_UN);
}
}  // namespace

namespace store {
std::string dir() {
  static std::string d = getenv("ZENTADEX_STORE") && *getenv("ZENTADEX_STORE") ? getenv("ZENTADEX_STORE") : "/tmp/zentadex/store";
  return d;
}

std::string path(const std::string& file) {
  std::string d = dir();
  for (size_t p = d.find('/', 1);; p = d.find('/', p + 1)) {
    mkdir(d.substr(0, p).c_str(), 0755);
    if (p == std::string::npos) break;
  }
  return d + "/" + file;
}

void append(const std::string& file, const std::vector<std::string>& fields) {
  std::vector<std::string> f;
  for (auto& x : fields) f.push_back(esc(x));
  std::ofstream(path(file), std::ios::app) << join(f, '\t') << "\n";
}

bool get(const std::string& sec, const std::string& key, const std::string& name, std::string& out) {
  bool found = false;
  locked(false, [&] {
    auto k = keys.find(lower(full(sec, key)));
    if (k == keys.end()) return;
    auto v = k->second.vals.find(lower(name));
    if ((found = v != k->second.vals.end())) out = v->second.second;
  });
  return found;
}

void put(const std::string& sec, const std::string& key, const std::string& name, const std::string& v) {
  locked(true, [&] { ensure(full(sec, key)).vals[lower(name)] = {name, v}; });
}

void del(const std::string& sec, const std::string& key, const std::string& name) {
  locked(true, [&] {
    auto k = keys.find(lower(full(sec, key)));
    if (k != keys.end()) k->second.vals.erase(lower(name));
  });
}

std::vector<std::string> subkeys(const std::string& sec, const std::string& key) {
  std::vector<std::string> out;
  locked(false, [&] {
    std::string pre = lower(full(sec, key)) + "\\";
    for (auto it = keys.lower_bound(pre); it != keys.end() && it->first.compare(0, pre.size(), pre) == 0; ++it)
      if (it->first.find('\\', pre.size()) == std::string::npos) out.push_back(it->second.name.substr(pre.size()));
  });
  return out;
}

bool exists(const std::string& sec, const std::string& key) {
  bool found = false;
  locked(false, [&] { found = keys.count(lower(full(sec, key))) > 0; });
  return found;
}

// Drops the values of the key, and its subkeys and the key itself when asked.
void clear(const std::string& sec, const std::string& key, bool self, bool subs) {
  locked(true, [&] {
    std::string f = lower(full(sec, key));
    if (self) keys.erase(f);
    else if (keys.count(f)) keys[f].vals.clear();
    if (subs)
      for (auto it = keys.lower_bound(f + "\\"); it != keys.end() && it->first.compare(0, f.size() + 1, f + "\\") == 0;)
        it = keys.erase(it);
  });
}
}  // namespace store

std::string setting(const std::string& name) {
  std::string v;
  return store::get("SETTINGS", "", name, v) ? v : default_of(name);
}

int setting_int(const std::string& name) { return val<int>(setting(name)); }
int cams() { return setting_int("Cameras"); }
