// Stand-in for the native recorder libraries that ATLVIGILLib loads: helpers shared by every
// stand-in library (strings the .NET marshaller frees, Base64, MD5, RC4, the CSIB640 envelope, the
// VariantSerializer format, struct layouts, per-object values and the file-backed store).
#pragma once
#include <cstdint>
#include <cstdlib>
#include <cstring>
#include <map>
#include <mutex>
#include <string>
#include <vector>

#define EXPORT extern "C" __attribute__((visibility("default")))

typedef int BOOL;           // C# bool crosses as a 4-byte Win32 BOOL
typedef char* STR;          // C# string return: malloc'd, freed by the marshaller
typedef long long I64;      // C# long
typedef void* PTR;          // C# nint

// Vigil.PInvoke.Common.Variant; vt is always VT_SAFEARRAY, data the VariantSerializer payload.
struct Variant { uint16_t vt, r1, r2, r3; char* data; };
enum { VT_I4 = 3, VT_BSTR = 8, VT_BOOL = 11, VT_UI1 = 17, VT_SAFEARRAY = 27 };

char* dup(const std::string& s);
std::string lower(std::string s);
std::string base64(const std::string& bytes);
std::string unbase64(const std::string& text);
std::string md5(const std::string& bytes);
std::string rc4(const std::string& key, const std::string& data);
std::string csib640_encrypt(const std::string& text);
bool csib640_decrypt(std::string& text);   // true when text held the envelope

// VariantSerializer payload: elements as text ("1"/"0" for BOOL, the raw bytes for UI1).
std::string var_payload(int sub, const std::vector<std::string>& el);
std::vector<std::string> var_elements(const char* payload, int* sub = nullptr);
Variant make_var(int sub, const std::vector<std::string>& el, int base = 0);
std::vector<std::string> split(const std::string& s, char sep);
std::string join(const std::vector<std::string>& v, char sep);

// The store: sections are registry hives ("HKLM", ...) and "SETTINGS"; keys are paths with '\'.
namespace store {
bool get(const std::string& sec, const std::string& key, const std::string& name, std::string& out);
void put(const std::string& sec, const std::string& key, const std::string& name, const std::string& v);
void del(const std::string& sec, const std::string& key, const std::string& name);
std::vector<std::string> subkeys(const std::string& sec, const std::string& key);
bool exists(const std::string& sec, const std::string& key);
void clear(const std::string& sec, const std::string& key, bool self, bool subkeys);
std::string dir();
std::string path(const std::string& file);   // a file in the store folder (created on demand)
void append(const std::string& file, const std::vector<std::string>& fields);   // one tab-separated line
}
// The registry key of VIGIL Connect (EasyLink) under HKLM.
#define EASYLINK_KEY "Vigil DVR\\EasyLink"
std::string default_of(const std::string& name);   // the defaults table (store.cpp)
std::string setting(const std::string& name);      // a CSettings value from the store, else its default
int setting_int(const std::string& name);
int cams();                                        // camera count (setting "Cameras")

// An object handed to .NET: values set on it by name, else the defaults table.
struct Obj {
  std::mutex m;
  bool owned = false;   // owned by another object: its *_delete leaves it alone
  std::map<std::string, std::string> props;
  virtual ~Obj() {}
  virtual std::string get(const std::string& k);
  virtual void set(const std::string& k, const std::string& v);
};
std::string key(const char* name, int i);   // "Name[i]"

inline std::string str(int v) { return std::to_string(v); }
inline std::string str(long long v) { return std::to_string(v); }
inline std::string str(double v) { return std::to_string(v); }
inline std::string str(const char* s) { return s ? s : ""; }
inline std::string str(void* p) { return std::to_string((long long)(intptr_t)p); }
template <class T> T val(const std::string& s);
template <> inline int val<int>(const std::string& s) {
  return s == "true" || s == "True" ? 1 : (int)strtol(s.c_str(), nullptr, 10);
}
template <> inline long long val<long long>(const std::string& s) { return strtoll(s.c_str(), nullptr, 10); }
template <> inline double val<double>(const std::string& s) { return strtod(s.c_str(), nullptr); }
template <> inline char* val<char*>(const std::string& s) { return dup(s); }
template <> inline void* val<void*>(const std::string& s) { return (void*)(intptr_t)strtoll(s.c_str(), nullptr, 10); }
template <class T> struct In { typedef T type; };
template <> struct In<char*> { typedef const char* type; };

// Accessors CLASS__get_NAME / CLASS__put_NAME over Obj values, plain and indexed.
#define GET(C, T, N) EXPORT T C##__get_##N(Obj* s) { return val<T>(s->get(#N)); }
#define PUT(C, T, N) EXPORT void C##__put_##N(Obj* s, In<T>::type v) { s->set(#N, str(v)); }
#define PROP(C, T, N) GET(C, T, N) PUT(C, T, N)
#define GETX(C, T, N) EXPORT T C##__get_##N(Obj* s, int i) { return val<T>(s->get(key(#N, i))); }
#define PUTX(C, T, N) EXPORT void C##__put_##N(Obj* s, int i, In<T>::type v) { s->set(key(#N, i), str(v)); }
#define PROPX(C, T, N) GETX(C, T, N) PUTX(C, T, N)
#define NEWDEL(C, T) EXPORT void* C##_new() { return new T(); } EXPORT void C##_delete(Obj* s) { if (!s->owned) delete s; }
#define NOP(N, ...) EXPORT void N(__VA_ARGS__) {}

// Variant arrays: SUB element type, BASE placeholders in front (1 where 001 indexes from 1),
// CNT default element count. A put array carries the BASE placeholders; they are not stored.
Variant arr_get(Obj* s, const std::string& k, int sub, int base, int cnt);
void arr_put(Obj* s, const std::string& k, Variant v, int base);
#define ARR(C, N, SUB, BASE, CNT) \
  EXPORT Variant C##__get_##N(Obj* s) { return arr_get(s, #N, SUB, BASE, CNT); } \
  EXPORT void C##__put_##N(Obj* s, Variant v) { arr_put(s, #N, v, BASE); }
#define ARRX(C, N, SUB, BASE, CNT) \
  EXPORT Variant C##__get_##N(Obj* s, int i) { return arr_get(s, key(#N, i), SUB, BASE, CNT); } \
  EXPORT void C##__put_##N(Obj* s, int i, Variant v) { arr_put(s, key(#N, i), v, BASE); }

// Structs by C# layout, described field by field: i int32, s char* (malloc'd), b BSTR,
// v Variant, c<N> char[N] inline; a number after i/s/b/v repeats the field.
constexpr int lay_num(const char*& d) { int n = 0; while (*d >= '0' && *d <= '9') n = n * 10 + (*d++ - '0'); return n; }
constexpr size_t lay(const char* d, bool align) {
  size_t off = 0, al = 1;
  while (*d) {
    char t = *d++; int n = lay_num(d);
    size_t sz = t == 'i' ? 4 : t == 'v' ? 16 : t == 'c' ? 1 : 8, a = t == 'c' ? 1 : t == 'i' ? 4 : 8;
    int cnt = t == 'c' ? 1 : (n ? n : 1);
    if (t == 'c') sz = n;
    for (int k = 0; k < cnt; k++) { off = (off + a - 1) / a * a + sz; }
    if (a > al) al = a;
  }
  return align ? al : (off + al - 1) / al * al;
}
template <size_t N, size_t A> struct alignas(A) Blob { unsigned char b[N]; };
#define BLOB(D) Blob<lay(D, false), lay(D, true)>
std::vector<std::string> unpack(const char* d, const void* p);
void pack(const char* d, void* p, const std::vector<std::string>& f);
#define SPROP(C, N, D) \
  EXPORT BLOB(D) C##__get_##N(Obj* s) { BLOB(D) b; pack(D, &b, split(s->get(#N), 0x1f)); return b; } \
  EXPORT void C##__put_##N(Obj* s, BLOB(D) v) { s->set(#N, join(unpack(D, &v), 0x1f)); }
#define SPROPX(C, N, D) \
  EXPORT BLOB(D) C##__get_##N(Obj* s, int i) { BLOB(D) b; pack(D, &b, split(s->get(key(#N, i)), 0x1f)); return b; } \
  EXPORT void C##__put_##N(Obj* s, int i, BLOB(D) v) { s->set(key(#N, i), join(unpack(D, &v), 0x1f)); }

// Layouts of the C# structs (005 Structs.cs, CommonDefines.cs, VigilInterfaces.cs, ATLIPCAMERALib).
#define L_EMAIL "i3c8192c1001c1001c1001c65c800c65i6"
#define L_ALARMALERT "i6c1001c1001i4c261c64c65i3c261is2i" L_EMAIL "i2s2i"
#define L_MOTIONALARM "i2bivi2" L_ALARMALERT
