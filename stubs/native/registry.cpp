// Stand-in for the native registry library "vigilregistry" (005 Vigil.PInvoke.CRegistry): the
// registry kept in the file-backed store, one section per hive (Win32 HKEY values), keys and value
// names compared case-insensitively, values kept as text.
#include "common.h"

static std::string hive(int h) {
  switch ((unsigned)h) {
    case 0x80000000u: return "HKCR";
    case 0x80000001u: return "HKCU";
    case 0x80000002u: return "HKLM";
    case 0x80000003u: return "HKU";
    case 0x80000005u: return "HKCC";
  }
  return "HIVE" + std::to_string(h);
}

static bool read(int h, const char* k, const char* n, std::string& v) { return store::get(hive(h), str(k), str(n), v); }

EXPORT char* CRegistry__ReadStringValue(int h, const char* k, const char* n, const char* def) {
  std::string v;
  return read(h, k, n, v) ? dup(v) : def ? dup(def) : nullptr;
}

EXPORT char* CRegistry__ReadEncryptedStringValue(int h, const char* k, const char* n, const char* def) {
  return CRegistry__ReadStringValue(h, k, n, def);
}

EXPORT char* CRegistry__ReadMultiStringValue(int h, const char* k, const char* n, const char* def) {
  std::string v;
  return dup(read(h, k, n, v) ? base64(v) : str(def));
}

EXPORT int CRegistry__ReadIntValue(int h, const char* k, const char* n, int def) {
  std::string v;
  char* end = nullptr;
  long r = read(h, k, n, v) && !v.empty() ? strtol(v.c_str(), &end, 10) : 0;
  return end && !*end ? (int)r : def;
}

EXPORT int CRegistry__ReadBoolValue(int h, const char* k, const char* n, int def) {
  std::string v;
  if (!read(h, k, n, v)) return def;
  if (lower(v) == "true" || lower(v) == "false") return lower(v) == "true";
  return CRegistry__ReadIntValue(h, k, n, def) != 0;
}

EXPORT void CRegistry__WriteStringValue(int h, const char* k, const char* n, const char* v) { store::put(hive(h), str(k), str(n), str(v)); }
EXPORT void CRegistry__WriteEncryptedStringValue(int h, const char* k, const char* n, const char* v) { CRegistry__WriteStringValue(h, k, n, v); }
EXPORT void CRegistry__WriteIntValue(int h, const char* k, const char* n, int v) { store::put(hive(h), str(k), str(n), str(v)); }
EXPORT void CRegistry__WriteBoolValue(int h, const char* k, const char* n, int v) { store::put(hive(h), str(k), str(n), v ? "1" : "0"); }
EXPORT Variant CRegistry__GetSubKeyNames(int h, const char* k) { return make_var(VT_BSTR, store::subkeys(hive(h), str(k))); }
EXPORT int CRegistry__KeyExists(int h, const char* k) { return store::exists(hive(h), str(k)); }
EXPORT void CRegistry__DeleteKey(int h, const char* k) { store::clear(hive(h), str(k), true, true); }
EXPORT void CRegistry__DeleteValue(int h, const char* k, const char* n) { store::del(hive(h), str(k), str(n)); }
EXPORT void CRegistry__ClearRegKey(int h, const char* k, int subkeys) { store::clear(hive(h), str(k), false, subkeys); }
