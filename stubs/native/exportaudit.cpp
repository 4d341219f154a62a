// Stand-in for the export audit library "vigilexportaudit" (005 ATLEXPORTAUDITLib): an export audit
// is a text record written into the audit folder with an MD5 file beside it, which
// VerifyAuditFileIntegrity checks.
#include "common.h"
#include <ctime>
#include <fstream>
#include <sstream>

static std::string hex(const std::string& b) {
  static const char* d = "0123456789abcdef";
  std::string h;
  for (unsigned char c : b) { h += d[c >> 4]; h += d[c & 15]; }
  return h;
}

static bool read(const std::string& file, std::string& out) {
  std::ifstream in(file, std::ios::binary);
  std::stringstream ss;
  ss << in.rdbuf();
  out = ss.str();
  return (bool)in;
}

NEWDEL(CExportAudit, Obj)
EXPORT char* CExportAudit_get_StatusString(Obj* s) { return dup(s->get("Status")); }

EXPORT char* CExportAudit_CreateExportAudit(Obj* s, BOOL ok, const char* start, const char* end, const char* dir,
    const char* camName, const char* dvr, const char* desc, const char* g1, const char* g2, const char* g3,
    const char* g4, const char* logon, const char* op, int cam, const int32_t* types, int nTypes,
    const char** files, int nFiles, const char* host, const char* caseNo) {
  char stamp[32];
  time_t now = time(nullptr);
  strftime(stamp, sizeof stamp, "%Y%m%d_%H%M%S", localtime(&now));
  std::string file = str(dir) + "/ExportAudit_" + stamp + "_" + std::to_string(cam) + ".txt";
  std::ostringstream t;
  t << "ExportSuccess=" << ok << "\nStart=" << str(start) << "\nEnd=" << str(end) << "\nCameraName=" << str(camName)
    << "\nCameraNumber=" << cam << "\nDVR=" << str(dvr) << "\nDescription=" << str(desc) << "\nField1=" << str(g1)
    << "\nField2=" << str(g2) << "\nField3=" << str(g3) << "\nField4=" << str(g4) << "\nLogon=" << str(logon)
    << "\nOperator=" << str(op) << "\nRemoteHost=" << str(host) << "\nCaseNumber=" << str(caseNo) << "\n";
  for (int i = 0; i < nFiles; i++) t << "File=" << str(files[i]) << "\tMediaType=" << (i < nTypes ? types[i] : 0) << "\n";
  std::ofstream(file) << t.str();
  std::ofstream(file + ".md5") << hex(md5(t.str())) << "\n";
  bool written = std::ifstream(file + ".md5").good();
  s->set("Status", written ? "OK" : "Could not write the audit file in " + str(dir));
  return dup(written ? file : "");
}

EXPORT BOOL CExportAudit_VerifyAuditFileIntegrity(Obj*, const char* auditFile, const char* hashFile) {
  std::string text, hash;
  if (!read(str(auditFile), text) || !read(str(hashFile), hash)) return 0;
  return hash.compare(0, 32, hex(md5(text))) == 0;
}
