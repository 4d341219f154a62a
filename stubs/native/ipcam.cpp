// Stand-in for the IP camera library "libvigilipcamerasettings.so" (005 ATLIPCAMERALib): a recorder
// with no IP camera drivers. The camera and audio type lists are empty (0-based, so 001's loops
// over them run no step) and their capabilities are all off; the DIO and talk device types are
// read from the store (DIOType<n>, IPAudioTalkTypes/-Names, store.cpp's defaults).
#include "common.h"

#define L_CAMCAPS "s2i25"
#define L_CAMDEFAULTS "i4s2i9"
#define L_STREAMCAPS "i26s5"
#define L_DIOCAPS "si2s2i11"
#define L_AUDIOCAPS "i3s2"
#define EMPTY_STRUCT(N, D, ...) EXPORT BLOB(D) CIPCam__##N(Obj*, __VA_ARGS__) { BLOB(D) b; pack(D, &b, {}); return b; }

NEWDEL(CIPCam_, Obj)
EMPTY_STRUCT(GetIPCamCapabilities, L_CAMCAPS, I64)
EMPTY_STRUCT(GetIPCamDefaultSettings, L_CAMDEFAULTS, I64)
EMPTY_STRUCT(GetIPCamStreamCapabilities, L_STREAMCAPS, I64, I64)
EXPORT BLOB(L_DIOCAPS) CIPCam__GetDIOCapabilities(Obj*, I64 type, I64) {
  std::string v = setting("DIOType" + str(type));
  BLOB(L_DIOCAPS) b;
  pack(L_DIOCAPS, &b, split(v.empty() ? "Unknown" : v, '|'));
  return b;
}
EMPTY_STRUCT(GetIPAudioCapabilities, L_AUDIOCAPS, I64)
static void lists(Variant* names, Variant* types) {
  *names = make_var(VT_BSTR, {});
  *types = make_var(VT_I4, {});
}
EXPORT void CIPCam__GetIPCamTypes(Obj*, Variant* names, Variant* types) { lists(names, types); }
EXPORT void CIPCam__GetIPCamStreamTypes(Obj*, I64, Variant* names, Variant* types) { lists(names, types); }
EXPORT void CIPCam__GetIPAudioTypes(Obj*, Variant* names, Variant* types) { lists(names, types); }
EXPORT void CIPCam__GetIPAudioTalkTypes(Obj*, Variant* names, Variant* types) {
  *names = make_var(VT_BSTR, split(setting("IPAudioTalkTypeNames"), '|'));
  *types = make_var(VT_I4, split(setting("IPAudioTalkTypes"), '|'));
}
EXPORT char* CIPCam__GetCproBoardName(Obj*, I64) { return dup("0"); }       // read as a hex pointer
EXPORT char* CIPCam__GetIPAudioTalkURL(Obj*, I64) { return dup("0"); }      // read as a hex pointer
EXPORT char* CIPCam__GetIPAudioURL(Obj*, I64) { return dup(""); }
EXPORT char* CIPCam__GetIPCamURL(Obj*, I64, I64, const char* url, I64, I64) { return dup(str(url)); }
EXPORT I64 CIPCam__GetDIOENDNum(Obj*) { return 0; }
EXPORT BOOL CIPCam__IsIPCameraControl(Obj*, I64) { return 0; }
