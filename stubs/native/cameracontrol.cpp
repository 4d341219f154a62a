// Stand-in for the PTZ library "libvigilcameracontrol.so" (005 ATLCAMERACONTROLLib): every camera
// is a digital PTZ (eDigitalPTZ) that keeps the presets, patterns, sequences and tour set on it.
// Items are chosen by number (1-based) or by name, sent as a one-element I4 or BSTR array. The
// protocols offered are the store's CameraControlNames (store.cpp).
#include "common.h"

enum { CC_OK = 1, E_GEN_FAIL = (int)0xFFFFD8F0, E_NO_SUCH_PRESET = (int)0xFFFFD8F4, E_NO_SUCH_PATTERN = (int)0xFFFFD8F7,
       E_NO_SUCH_SEQUENCE = (int)0xFFFFD8FE };

static std::vector<std::string> items(Obj* s, const char* list, int cam) {
  std::string v = s->get(key(list, cam));
  return v.empty() ? std::vector<std::string>() : split(v, 0x1f);
}

// The position of the item the Variant names (-1: none); with add, a new name or number is made.
static int find(Obj* s, const char* list, int cam, Variant v, bool add) {
  int sub = VT_I4;
  auto el = var_elements(v.data, &sub);
  auto all = items(s, list, cam);
  if (el.empty()) return -1;
  int at = -1;
  if (sub == VT_I4) at = val<int>(el[0]) - 1;
  for (size_t i = 0; sub == VT_BSTR && i < all.size(); i++)
    if (all[i] == el[0]) at = (int)i;
  if (!add) return at >= 0 && at < (int)all.size() ? at : -1;
  if (sub == VT_BSTR && at < 0) at = (int)all.size();
  if (at < 0) return -1;
  if (at >= (int)all.size()) {
    all.resize(at + 1);
    all[at] = sub == VT_BSTR ? el[0] : std::string(list) + " " + el[0];
    s->set(key(list, cam), join(all, 0x1f));
  }
  return at;
}

static void rename(Obj* s, const char* list, int cam, int at, const char* name) {
  auto all = items(s, list, cam);
  if (at < 0 || at >= (int)all.size() || !name || !*name) return;
  all[at] = name;
  s->set(key(list, cam), join(all, 0x1f));
}

static int ok(int cam) { return cam >= 0 && cam < cams() ? CC_OK : E_GEN_FAIL; }

NEWDEL(CCameraControlImpl_, Obj)
EXPORT int CCameraControlImpl__GetCameraType(Obj*, int) { return 37; }   // eDigitalPTZ
EXPORT BLOB("i20") CCameraControlImpl__GetCameraControlCapabilities(Obj*, int, int) {
  BLOB("i20") b;   // push-button mode off; digital PTZ; patterns, tours, zoom, presets, pan/tilt
  pack("i20", &b, {"0", "0", "1", "0", "1", "1", "0", "0", "1", "0", "0", "1", "1", "0", "1"});
  return b;
}
EXPORT Variant CCameraControlImpl__GetCameraControlDisplayNames(Obj*) { return make_var(VT_BSTR, split(setting("CameraControlNames"), '|')); }
EXPORT Variant CCameraControlImpl__GetAuxCmdNames(Obj*, int) { return make_var(VT_BSTR, {}); }
EXPORT Variant CCameraControlImpl__GetPresetNames(Obj* s, int cam) { return make_var(VT_BSTR, items(s, "Preset", cam)); }
EXPORT Variant CCameraControlImpl__GetPatternNames(Obj* s, int cam) { return make_var(VT_BSTR, items(s, "Pattern", cam)); }
EXPORT Variant CCameraControlImpl__GetSequenceNames(Obj* s, int cam) { return make_var(VT_BSTR, items(s, "Sequence", cam)); }
EXPORT char* CCameraControlImpl__get_State(Obj* s, int cam) { return dup(s->get(key("State", cam))); }
EXPORT int CCameraControlImpl__GetInactivityDuration(Obj*, int) { return 0; }

EXPORT int CCameraControlImpl__SetPreset(Obj* s, int cam, Variant v, const char* name) {
  if (ok(cam) != CC_OK) return E_GEN_FAIL;
  rename(s, "Preset", cam, find(s, "Preset", cam, v, true), name);
  return CC_OK;
}
EXPORT int CCameraControlImpl__GotoPreset(Obj* s, int cam, Variant v) { return find(s, "Preset", cam, v, false) >= 0 ? CC_OK : E_NO_SUCH_PRESET; }
EXPORT int CCameraControlImpl__StartPattern(Obj* s, int cam, Variant v) {
  if (ok(cam) != CC_OK) return E_GEN_FAIL;
  s->set(key("Recording", cam), str(find(s, "Pattern", cam, v, true)));
  return CC_OK;
}
EXPORT int CCameraControlImpl__StopPattern(Obj* s, int cam, const char* name) {
  rename(s, "Pattern", cam, val<int>(s->get(key("Recording", cam))), name);
  return ok(cam);
}
EXPORT int CCameraControlImpl__RunPattern(Obj* s, int cam, Variant v) { return find(s, "Pattern", cam, v, false) >= 0 ? CC_OK : E_NO_SUCH_PATTERN; }
EXPORT int CCameraControlImpl__StartSequence(Obj* s, int cam, Variant v) { return ok(cam) == CC_OK && find(s, "Sequence", cam, v, true) >= 0 ? CC_OK : E_GEN_FAIL; }
EXPORT int CCameraControlImpl__ModifySequence(Obj* s, int cam, Variant seq, int point, Variant preset, int dwell, int speed) {
  int at = ok(cam) == CC_OK ? find(s, "Sequence", cam, seq, true) : -1;
  auto p = var_elements(preset.data);
  if (at < 0) return E_GEN_FAIL;
  s->set("SequencePoint[" + str(cam) + "," + str(at) + "," + str(point) + "]", (p.empty() ? "" : p[0]) + "," + str(dwell) + "," + str(speed));
  return CC_OK;
}
EXPORT int CCameraControlImpl__StopSequence(Obj* s, int cam, Variant v, const char* name) {
  rename(s, "Sequence", cam, find(s, "Sequence", cam, v, false), name);
  return ok(cam);
}
EXPORT int CCameraControlImpl__RunSequence(Obj* s, int cam, Variant v) { return find(s, "Sequence", cam, v, false) >= 0 ? CC_OK : E_NO_SUCH_SEQUENCE; }

EXPORT void CCameraControlImpl__SavePresetTour(Obj* s, int cam, Variant presets, Variant dwells) {
  s->set(key("TourPresets", cam), str(presets.data));
  s->set(key("TourDwells", cam), str(dwells.data));
}
EXPORT void CCameraControlImpl__LoadPresetTour(Obj* s, int cam, Variant* presets, Variant* dwells) {
  std::string p = s->get(key("TourPresets", cam)), d = s->get(key("TourDwells", cam));
  *presets = p.empty() ? make_var(VT_BSTR, {}) : Variant{VT_SAFEARRAY, 0, 0, 0, dup(p)};
  *dwells = d.empty() ? make_var(VT_I4, {}) : Variant{VT_SAFEARRAY, 0, 0, 0, dup(d)};
}
EXPORT int CCameraControlImpl__get_NumTourPresets(Obj* s, int cam) { return (int)var_elements(s->get(key("TourPresets", cam)).c_str()).size(); }
EXPORT void CCameraControlImpl__StartTour(Obj* s, int cam) { s->set(key("State", cam), "Tour"); }
EXPORT void CCameraControlImpl__StopTour(Obj* s, int cam) { s->set(key("State", cam), ""); }
EXPORT int CCameraControlImpl__StartPTZIF(Obj* s, int cam, int, int, int, int, int) {
  s->set(key("State", cam), "Moving");
  return ok(cam);
}
EXPORT int CCameraControlImpl__StopPTZIF(Obj* s, int cam) { s->set(key("State", cam), ""); return ok(cam); }
EXPORT int CCameraControlImpl__EnhanceImage(Obj*, int cam, int, BOOL) { return ok(cam); }
EXPORT int CCameraControlImpl__SendMenuCommand(Obj*, int cam, int) { return ok(cam); }
EXPORT int CCameraControlImpl__SendKeypadCommand(Obj*, int cam, int) { return ok(cam); }
EXPORT int CCameraControlImpl__GotoMatrixCamera(Obj*, int cam, int) { return ok(cam); }
EXPORT int CCameraControlImpl__SyncTime(Obj*, int cam) { return ok(cam); }
EXPORT int CCameraControlImpl__SetAux(Obj* s, int cam, int aux) { s->set(key("Aux", aux), "1"); return ok(cam); }
EXPORT int CCameraControlImpl__ClearAux(Obj* s, int cam, int aux) { s->set(key("Aux", aux), "0"); return ok(cam); }
EXPORT int CCameraControlImpl__SetAuxEx(Obj*, int cam, Variant) { return ok(cam); }
