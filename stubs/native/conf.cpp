// Stand-in for the configuration library "vigilconf" (005 ATLVIGILCONFLib): VigilConf packs the
// registry export named by TempFileName into Filename and unpacks it again (the package is that
// file as it is), reaching its final status before the call returns; SettingAudit keeps its values.
#include "common.h"
#include <fstream>

enum { EXPORT_FAILED = 2, EXPORTED = 4, IMPORT_FAILED = 6, IMPORTED = 8, EXTRACTED = 9 };   // eVigilConfStatus

static bool copy(const std::string& from, const std::string& to) {
  std::ifstream in(from, std::ios::binary);
  if (!in || to.empty()) return false;
  std::ofstream out(to, std::ios::binary | std::ios::trunc);
  out << in.rdbuf();
  return (bool)out;
}

NEWDEL(CVigilConf_, Obj)
PROP(CVigilConf, STR, Filename)
PROP(CVigilConf, STR, TempFileName)
GET(CVigilConf, int, Status)
GET(CVigilConf, int, ErrorCode)
PUT(CVigilConf, int, UpdateHwnd)
PUT(CVigilConf, BOOL, SilentMode)
PUT(CVigilConf, BOOL, IgnoreVersionCheck)
EXPORT void CVigilConf__ExportConf(Obj* s) { s->set("Status", str(copy(s->get("TempFileName"), s->get("Filename")) ? EXPORTED : EXPORT_FAILED)); }
EXPORT void CVigilConf__ImportConf(Obj* s) {
  std::string reg = s->get("Filename") + ".reg";
  bool ok = copy(s->get("Filename"), reg);
  s->set("TempFileName", reg);
  s->set("Status", str(ok ? IMPORTED : IMPORT_FAILED));
}
EXPORT BOOL CVigilConf__ExtractRegistryFile(Obj* s, const char* out) {
  bool ok = copy(s->get("Filename"), str(out));
  s->set("Status", str(ok ? EXTRACTED : IMPORT_FAILED));
  return ok;
}

struct ThreadRestart { BOOL restartPOS, restartCapture; };
NEWDEL(CSettingAudit_, Obj)
PROP(CSettingAudit, STR, UserName)
PROP(CSettingAudit, STR, LoginSessionID)
PROP(CSettingAudit, STR, Source)
PROP(CSettingAudit, STR, RemoteHost)
PROP(CSettingAudit, BOOL, IsFromRelayServer)
EXPORT ThreadRestart CSettingAudit__AuditSettingChange(Obj*) { return {0, 0}; }
EXPORT void CSettingAudit__TakeSnapshot(Obj* s) { s->set("Snapshot", "1"); }
EXPORT void CSettingAudit__DeleteSnapshot(Obj* s) { s->set("Snapshot", "0"); }
