// Stand-in for the native parser library "vigilparser" (005 ATLPARSERLib.ParserPInvoke): reads the
// data-port record set (row delimiter 0x05, column delimiter 0x04, first row the field names) and
// unwraps the CSIB640 envelope, as 002 VigilParser does.
#include "common.h"
#include <algorithm>

struct Parser {
  std::string data;
  std::vector<std::string> names;
  std::vector<std::vector<std::string>> rows;
  int cur = 0;
  bool enc = false;
  int col(const char* name) {   // a repeated field name: the last column wins
    for (int i = (int)names.size() - 1; i >= 0; i--)
      if (names[i] == str(name)) return i;
    return -1;
  }
  void rebuild() {
    std::vector<std::string> r{join(names, 4)};
    for (auto& row : rows) r.push_back(join(row, 4));
    data = join(r, 5);
  }
};

EXPORT void* CParser_new() { return new Parser(); }
EXPORT void CParser_delete(Parser* p) { delete p; }
EXPORT void CParser_SetData(Parser* p, const char* v) { p->data = str(v); }
EXPORT void CParser_AppendData(Parser* p, const char* v) { p->data += str(v); }
EXPORT void CParser_ReopenData(Parser* p) { p->data.clear(); }
EXPORT char* CParser_GetData(Parser* p) { return dup(p->data); }
EXPORT int CParser_GetLength(Parser* p) { return (int)p->data.size(); }
EXPORT int CParser_WasEncrypted(Parser* p) { return p->enc; }

EXPORT void CParser_EndData(Parser* p) {
  p->names.clear();
  p->rows.clear();
  p->cur = 0;
  p->enc = false;
  if (p->data.empty()) return;
  p->enc = csib640_decrypt(p->data);
  std::vector<std::string> rows = split(p->data, 5);
  p->names = split(rows[0], 4);
  for (size_t i = 1; i < rows.size(); i++)
    if (!rows[i].empty()) p->rows.push_back(split(rows[i], 4));
}

EXPORT char* CParser_GetFieldName(Parser* p, int i) { return i >= 0 && i < (int)p->names.size() ? dup(p->names[i]) : nullptr; }

EXPORT char* CParser_GetFieldByFieldName(Parser* p, const char* name) {
  int c = p->col(name);
  if (c < 0 || p->cur < 0 || p->cur >= (int)p->rows.size()) return nullptr;
  auto& row = p->rows[p->cur];
  return dup(c < (int)row.size() ? row[c] : "");
}

EXPORT void CParser_SetField(Parser* p, const char* name, const char* v) {
  int c = p->col(name);
  if (c < 0 || p->cur < 0 || p->cur >= (int)p->rows.size()) return;
  p->rows[p->cur].resize(std::max(p->rows[p->cur].size(), (size_t)c + 1));
  p->rows[p->cur][c] = str(v);
  p->rebuild();
}

EXPORT void CParser_MoveFirst(Parser* p) { p->cur = 0; }
EXPORT void CParser_MoveNext(Parser* p) { if (p->cur < (int)p->rows.size()) p->cur++; }
EXPORT void CParser_MovePrevious(Parser* p) { if (p->cur > 0) p->cur--; }
EXPORT void CParser_MoveLast(Parser* p) { p->cur = std::max(0, (int)p->rows.size() - 1); }
EXPORT int CParser_IsEOF(Parser* p) { return p->cur < 0 || p->cur >= (int)p->rows.size(); }
EXPORT int CParser_GetCurrentRecord(Parser* p) { return p->cur; }
EXPORT void CParser_SetCurrentRecord(Parser* p, int v) { p->cur = v; }
EXPORT int CParser_GetRecordCount(Parser* p) { return (int)p->rows.size(); }

EXPORT int CParser_FindRecord(Parser* p, const char* name, const char* search, int fromStart, int partial) {
  int c = p->col(name);
  for (int r = fromStart ? 0 : p->cur; c >= 0 && r < (int)p->rows.size(); r++) {
    std::string v = c < (int)p->rows[r].size() ? p->rows[r][c] : "";
    if (partial ? v.find(str(search)) != std::string::npos : v == str(search)) { p->cur = r; return 1; }
  }
  return 0;
}

EXPORT void CParser_Excise(Parser* p, int first, int last) {
  first = std::max(first, 0);
  last = std::min(last, (int)p->rows.size() - 1);
  if (first > last) return;
  p->rows.erase(p->rows.begin() + first, p->rows.begin() + last + 1);
  p->cur = std::min(p->cur, (int)p->rows.size());
  p->rebuild();
}
