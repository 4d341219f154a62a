// Stand-in for the crypto library "vigilsecure" (005 ATLSECURELib): text encrypted with a password
// is Base64(RC4(MD5(password), text)); a password hash is the lowercase hex MD5 (as the SQL Server
// stand-in stores account_hashpass).
#include "common.h"

NEWDEL(CVigilCrypto, Obj)
EXPORT char* CVigilCrypto_EncryptUsingPassword(Obj*, const char* pw, const char* text) { return dup(base64(rc4(md5(str(pw)), str(text)))); }
EXPORT char* CVigilCrypto_DecryptUsingPassword(Obj*, const char* pw, const char* text) { return dup(rc4(md5(str(pw)), unbase64(str(text)))); }
EXPORT char* CVigilCrypto_HashPasswd(Obj*, const char* pw) {
  std::string h, b = md5(str(pw));
  for (unsigned char c : b) h += "0123456789abcdef"[c >> 4], h += "0123456789abcdef"[c & 15];
  return dup(h);
}
NOP(CVigilCrypto_MigrateEncryptedRegValue, Obj*, const char*, const char*)   // values are not kept encrypted here
