// Stand-in for the native recorder libraries that ATLVIGILLib loads: the helpers of common.h.
#include "common.h"
#include <algorithm>

char* dup(const std::string& s) {
  char* p = (char*)malloc(s.size() + 1);
  memcpy(p, s.c_str(), s.size() + 1);
  return p;
}

std::string lower(std::string s) {
  std::transform(s.begin(), s.end(), s.begin(), ::tolower);
  return s;
}

std::vector<std::string> split(const std::string& s, char sep) {
  std::vector<std::string> out;
  size_t a = 0, b;
  while ((b = s.find(sep, a)) != std::string::npos) { out.push_back(s.substr(a, b - a)); a = b + 1; }
  out.push_back(s.substr(a));
  return out;
}

std::string join(const std::vector<std::string>& v, char sep) {
  std::string out;
  for (size_t i = 0; i < v.size(); i++) out += (i ? std::string(1, sep) : "") + v[i];
  return out;
}

static const char B64[] = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";

std::string base64(const std::string& in) {
  std::string out;
  for (size_t i = 0; i < in.size(); i += 3) {
    uint32_t n = (uint8_t)in[i] << 16;
    if (i + 1 < in.size()) n |= (uint8_t)in[i + 1] << 8;
    if (i + 2 < in.size()) n |= (uint8_t)in[i + 2];
    out += B64[n >> 18];
    out += B64[(n >> 12) & 63];
    out += i + 1 < in.size() ? B64[(n >> 6) & 63] : '=';
    out += i + 2 < in.size() ? B64[n & 63] : '=';
  }
  return out;
}

std::string unbase64(const std::string& in) {
  std::string out;
  uint32_t n = 0;
  int bits = 0;
  for (char c : in) {
    const char* p = strchr(B64, c);
    if (!c || !p) continue;
    n = (n << 6) | (uint32_t)(p - B64);
    if ((bits += 6) >= 8) { bits -= 8; out += (char)((n >> bits) & 0xff); }
  }
  return out;
}

std::string md5(const std::string& msg) {
  static const uint32_t K[64] = {
      0xd76aa478, 0xe8c7b756, 0x242070db, 0xc1bdceee, 0xf57c0faf, 0x4787c62a, 0xa8304613, 0xfd469501,
      0x698098d8, 0x8b44f7af, 0xffff5bb1, 0x895cd7be, 0x6b901122, 0xfd987193, 0xa679438e, 0x49b40821,
      0xf61e2562, 0xc040b340, 0x265e5a51, 0xe9b6c7aa, 0xd62f105d, 0x02441453, 0xd8a1e681, 0xe7d3fbc8,
      0x21e1cde6, 0xc33707d6, 0xf4d50d87, 0x455a14ed, 0xa9e3e905, 0xfcefa3f8, 0x676f02d9, 0x8d2a4c8a,
      0xfffa3942, 0x8771f681, 0x6d9d6122, 0xfde5380c, 0xa4beea44, 0x4bdecfa9, 0xf6bb4b60, 0xbebfbc70,
      0x289b7ec6, 0xeaa127fa, 0xd4ef3085, 0x04881d05, 0xd9d4d039, 0xe6db99e5, 0x1fa27cf8, 0xc4ac5665,
      0xf4292244, 0x432aff97, 0xab9423a7, 0xfc93a039, 0x655b59c3, 0x8f0ccc92, 0xffeff47d, 0x85845dd1,
      0x6fa87e4f, 0xfe2ce6e0, 0xa3014314, 0x4e0811a1, 0xf7537e82, 0xbd3af235, 0x2ad7d2bb, 0xeb86d391};
  static const int R[16] = {7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21};
  uint32_t h[4] = {0x67452301, 0xefcdab89, 0x98badcfe, 0x10325476};
  std::string m = msg + '\x80';
  while (m.size() % 64 != 56) m += '\0';
  uint64_t bits = (uint64_t)msg.size() * 8;
  for (int i = 0; i < 8; i++) m += (char)(bits >> (8 * i));
  for (size_t off = 0; off < m.size(); off += 64) {
    uint32_t w[16], a = h[0], b = h[1], c = h[2], d = h[3];
    for (int i = 0; i < 16; i++) memcpy(&w[i], &m[off + i * 4], 4);
    for (int i = 0; i < 64; i++) {
      uint32_t f; int g;
      if (i < 16) { f = (b & c) | (~b & d); g = i; }
      else if (i < 32) { f = (d & b) | (~d & c); g = (5 * i + 1) % 16; }
      else if (i < 48) { f = b ^ c ^ d; g = (3 * i + 5) % 16; }
      else { f = c ^ (b | ~d); g = (7 * i) % 16; }
      uint32_t t = d, x = a + f + K[i] + w[g];
      int r = R[(i / 16) * 4 + i % 4];
      d = c; c = b; b = b + ((x << r) | (x >> (32 - r))); a = t;
    }
    h[0] += a; h[1] += b; h[2] += c; h[3] += d;
  }
  return std::string((const char*)h, 16);
}

std::string rc4(const std::string& key, const std::string& data) {
  uint8_t s[256];
  for (int i = 0; i < 256; i++) s[i] = (uint8_t)i;
  for (int i = 0, j = 0; i < 256; i++) {
    j = (j + s[i] + (uint8_t)key[i % key.size()]) & 0xff;
    std::swap(s[i], s[j]);
  }
  std::string out(data.size(), '\0');
  for (size_t n = 0, i = 0, j = 0; n < data.size(); n++) {
    i = (i + 1) & 0xff;
    j = (j + s[i]) & 0xff;
    std::swap(s[i], s[j]);
    out[n] = (char)(data[n] ^ s[(s[i] + s[j]) & 0xff]);
  }
  return out;
}

// The passphrase constant exactly as 002 VigilParser.ENCRYPT_HASH holds it.
static const char ENCRYPT_HASH[] = "<ENCRYPTION_PASSPHRASE>";
static const char ENCRYPT_B64_V0[] = "CSIB640";

std::string csib640_encrypt(const std::string& text) {
  return ENCRYPT_B64_V0 + base64(rc4(md5(ENCRYPT_HASH), text));
}

bool csib640_decrypt(std::string& text) {
  if (text.compare(0, strlen(ENCRYPT_B64_V0), ENCRYPT_B64_V0) != 0) return false;
  text = rc4(md5(ENCRYPT_HASH), unbase64(text.substr(strlen(ENCRYPT_B64_V0))));
  return true;
}

static void put32(std::string& s, int32_t v) { s.append((const char*)&v, 4); }

std::string var_payload(int sub, const std::vector<std::string>& el) {
  std::string b;
  put32(b, 0);
  int16_t st = (int16_t)sub;
  b.append((const char*)&st, 2);
  if (sub == VT_UI1) {
    std::string bytes = el.empty() ? "" : el[0];
    put32(b, (int32_t)bytes.size());
    return base64(b + bytes);
  }
  put32(b, (int32_t)el.size());
  for (auto& e : el) {
    if (sub == VT_BSTR) { put32(b, (int32_t)e.size()); b += e; }
    else if (sub == VT_BOOL) put32(b, val<int>(e) ? 1 : 0);
    else put32(b, val<int>(e));
  }
  return base64(b);
}

std::vector<std::string> var_elements(const char* payload, int* sub) {
  std::string b = unbase64(payload ? payload : "");
  std::vector<std::string> el;
  if (b.size() < 10) return el;
  int16_t st; int32_t n;
  memcpy(&st, &b[4], 2); memcpy(&n, &b[6], 4);
  if (sub) *sub = st;
  size_t at = 10;
  if (st == VT_UI1) { el.push_back(b.substr(at)); return el; }
  for (int32_t i = 0; i < n && at + 4 <= b.size(); i++) {
    int32_t v; memcpy(&v, &b[at], 4); at += 4;
    if (st == VT_BSTR) { el.push_back(b.substr(at, v)); at += v; }
    else el.push_back(std::to_string(st == VT_BOOL ? (v & 0xff ? 1 : 0) : v));
  }
  return el;
}

Variant make_var(int sub, const std::vector<std::string>& el, int base) {
  return Variant{VT_SAFEARRAY, (uint16_t)base, 0, 0, dup(var_payload(sub, el))};
}

std::string key(const char* name, int i) { return std::string(name) + "[" + std::to_string(i) + "]"; }

std::string Obj::get(const std::string& k) {
  std::lock_guard<std::mutex> g(m);
  auto it = props.find(k);
  return it != props.end() ? it->second : default_of(k);
}

void Obj::set(const std::string& k, const std::string& v) {
  std::lock_guard<std::mutex> g(m);
  props[k] = v;
}

// A stored array is kept as "<subtype>|<elements joined by 0x1f>", without placeholders.
Variant arr_get(Obj* s, const std::string& k, int sub, int base, int cnt) {
  std::string v = s->get(k);
  std::vector<std::string> el;
  size_t bar = v.find('|');
  if (bar == std::string::npos) {
    std::string d = default_of(k);
    for (int i = 1; i <= cnt; i++) {
      char buf[256];
      snprintf(buf, sizeof buf, d.c_str(), i);
      el.push_back(buf);
    }
  } else {
    sub = atoi(v.c_str());
    if (v.size() > bar + 1) el = split(v.substr(bar + 1), 0x1f);
  }
  return make_var(sub, el, base);
}

void arr_put(Obj* s, const std::string& k, Variant v, int base) {
  int sub = VT_I4;
  std::vector<std::string> el = var_elements(v.data, &sub);
  el.erase(el.begin(), el.begin() + std::min((size_t)base, el.size()));
  s->set(k, std::to_string(sub) + "|" + join(el, 0x1f));
}

// .NET on Linux: a BSTR points at UTF-16 text, its byte length sits 4 bytes before it, and the
// runtime frees the block with free(ptr - 8).
static char* bstr(const std::string& s) {
  std::vector<uint16_t> w;
  for (size_t i = 0; i < s.size();) {
    uint32_t c = (uint8_t)s[i++];
    int more = c >= 0xf0 ? 3 : c >= 0xe0 ? 2 : c >= 0xc0 ? 1 : 0;
    c &= more ? 0x3f >> more : 0xff;
    while (more-- && i < s.size()) c = (c << 6) | ((uint8_t)s[i++] & 0x3f);
    if (c >= 0x10000) { c -= 0x10000; w.push_back(0xd800 + (c >> 10)); c = 0xdc00 + (c & 0x3ff); }
    w.push_back((uint16_t)c);
  }
  uint32_t bytes = (uint32_t)w.size() * 2;
  char* p = (char*)calloc(1, 8 + bytes + 2);
  memcpy(p + 4, &bytes, 4);
  memcpy(p + 8, w.data(), bytes);
  return p + 8;
}

static std::string from_bstr(const uint16_t* w) {
  std::string s;
  for (; w && *w; w++) {
    uint32_t c = *w;
    if (c >= 0xd800 && c < 0xdc00 && w[1] >= 0xdc00 && w[1] < 0xe000) c = 0x10000 + ((c - 0xd800) << 10) + (*++w - 0xdc00);
    if (c < 0x80) s += (char)c;
    else if (c < 0x800) { s += (char)(0xc0 | c >> 6); s += (char)(0x80 | (c & 0x3f)); }
    else if (c < 0x10000) { s += (char)(0xe0 | c >> 12); s += (char)(0x80 | ((c >> 6) & 0x3f)); s += (char)(0x80 | (c & 0x3f)); }
    else { s += (char)(0xf0 | c >> 18); s += (char)(0x80 | ((c >> 12) & 0x3f)); s += (char)(0x80 | ((c >> 6) & 0x3f)); s += (char)(0x80 | (c & 0x3f)); }
  }
  return s;
}

// Walks a layout, calling f(type, offset, size) for each field.
template <class F> static void walk(const char* d, F f) {
  size_t off = 0;
  while (*d) {
    char t = *d++; int n = lay_num(d);
    size_t sz = t == 'i' ? 4 : t == 'v' ? 16 : t == 'c' ? n : 8, a = t == 'c' ? 1 : t == 'i' ? 4 : 8;
    for (int k = 0; k < (t == 'c' ? 1 : (n ? n : 1)); k++) {
      off = (off + a - 1) / a * a;
      f(t, off, sz);
      off += sz;
    }
  }
}

std::vector<std::string> unpack(const char* d, const void* p) {
  std::vector<std::string> f;
  const char* b = (const char*)p;
  walk(d, [&](char t, size_t off, size_t sz) {
    if (t == 'i') { int32_t v; memcpy(&v, b + off, 4); f.push_back(std::to_string(v)); }
    else if (t == 'c') f.push_back(std::string(b + off, strnlen(b + off, sz)));
    else if (t == 'v') { const Variant* v = (const Variant*)(b + off); f.push_back(std::to_string(v->r1) + ":" + str(v->data)); }
    else { char* s; memcpy(&s, b + off, 8); f.push_back(t == 'b' ? from_bstr((const uint16_t*)s) : str(s)); }
  });
  return f;
}

void pack(const char* d, void* p, const std::vector<std::string>& f) {
  char* b = (char*)p;
  memset(b, 0, lay(d, false));
  size_t i = 0;
  walk(d, [&](char t, size_t off, size_t sz) {
    std::string v = i < f.size() ? f[i] : "";
    i++;
    if (t == 'i') { int32_t n = val<int>(v); memcpy(b + off, &n, 4); }
    else if (t == 'c') memcpy(b + off, v.c_str(), std::min(v.size(), sz - 1));
    else if (t == 'v') {
      size_t c = v.find(':');
      Variant var = c == std::string::npos ? make_var(VT_BOOL, {}, 1)
                                           : Variant{VT_SAFEARRAY, (uint16_t)atoi(v.c_str()), 0, 0, dup(v.substr(c + 1))};
      memcpy(b + off, &var, sizeof var);
    } else { char* s = t == 'b' ? bstr(v) : dup(v); memcpy(b + off, &s, 8); }
  });
}
