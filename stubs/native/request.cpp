// Stand-in for the native request library "vigilrequest" (005 ATLREQUESTLib.RequestPInvoke): writes
// the data-port record set that 002 VigilParser reads, the CSIB640 envelope when EncryptData is set,
// and the framed zlib envelope of CompressedDataEx that 002 VigilSocket.ReceiveParserAsync reads.
// The command table is generated at build time from 005 ATLREQUESTLib/eCommand.cs.
#include "common.h"
#include <algorithm>
#include <zlib.h>

static const struct { int v; const char* n; } CMDS[] = {
#include "commands.inc"
};

static int cmd_value(const std::string& n) {   // the canonical (first) member of its value, else -1
  for (auto& c : CMDS)
    if (n == c.n) {
      for (auto& f : CMDS)
        if (f.v == c.v) return &f == &c ? c.v : -1;
    }
  return -1;
}

static const char* cmd_name(int v) {
  for (auto& c : CMDS)
    if (c.v == v) return c.n;
  return nullptr;
}

struct Request {
  std::vector<std::string> names;
  std::vector<std::map<std::string, std::string>> rows;
  int cmd = 0;
  bool enc = false;
  void set(std::map<std::string, std::string>& row, const std::string& k, const std::string& v) {
    if (std::find(names.begin(), names.end(), k) == names.end()) names.push_back(k);
    row[k] = v;
  }
  void add(const std::string& k, const std::string& v) {   // a key the last row holds starts a new row
    if (rows.empty() || rows.back().count(k)) rows.emplace_back();
    set(rows.back(), k, v);
  }
  void command(int v) {
    cmd = v;
    if (rows.empty()) rows.emplace_back();
    set(rows[0], "Command", str(cmd_name(v)));
  }
  std::string text() {
    std::vector<std::string> out{join(names, 4)};
    for (auto& r : rows) {
      std::vector<std::string> cols;
      for (auto& n : names) cols.push_back(r.count(n) ? r[n] : "");
      out.push_back(join(cols, 4));
    }
    std::string t = join(out, 5);
    return enc ? csib640_encrypt(t) : t;
  }
};

EXPORT void* CRequest_new() { return new Request(); }
EXPORT void CRequest_delete(Request* r) { delete r; }
EXPORT char* CRequest_CommandString(Request*, int v) { return cmd_name(v) ? dup(cmd_name(v)) : nullptr; }
EXPORT int CRequest_CommandEnum(Request*, const char* s) {
  int v = cmd_value(str(s));
  return v >= 0 ? v : cmd_value("eEnd");
}
EXPORT int CRequest_get_ServerCommand(Request* r) { return r->cmd; }
EXPORT void CRequest_put_ServerCommand(Request* r, int v) { r->command(v); }
EXPORT int CRequest_get_EncryptData(Request* r) { return r->enc; }
EXPORT void CRequest_put_EncryptData(Request* r, int v) { r->enc = v != 0; }
EXPORT char* CRequest_Data(Request* r) { return dup(r->text()); }
EXPORT void CRequest_AddParam(Request* r, const char* k, const char* v) { r->add(str(k), str(v)); }
EXPORT void CRequest_InitRowDataHashTable(Request*, int) {}
EXPORT void CRequest_ReleaseMemory(Request*, void* p) { free(p); }

// "[[%010d]]" + the envelope record set + the zlib stream of Data().
EXPORT void* CRequest_CompressedDataEx(Request* r, int* len, int level) {
  std::string text = r->text();
  uLongf n = compressBound(text.size());
  std::string z(n, '\0');
  compress2((Bytef*)&z[0], &n, (const Bytef*)text.data(), text.size(), std::max(-1, std::min(level, 9)));
  z.resize(n);
  Request env;
  env.command(cmd_value("eCompressedRequest"));
  env.add("UncompressedLength", str((int)text.size()));
  env.add("CompressedLength", str((int)z.size()));
  std::string e = env.text();
  char head[16];
  snprintf(head, sizeof head, "[[%010d]]", (int)e.size());
  std::string out = head + e + z;
  *len = (int)out.size();
  void* p = malloc(out.size());
  memcpy(p, out.data(), out.size());
  return p;
}
