// Stand-in for the input device library "vigilinputdevice" (005 ATLINPUTDEVICELib): no keyboard or
// joystick is attached; the device names offered are read from the store (InputDeviceNames, '|'
// between names); the values set on the object are kept.
#include "common.h"

NEWDEL(CInputDevice_, Obj)
EXPORT Variant CInputDevice__GetDeviceNames(Obj*) {
  std::string v = setting("InputDeviceNames");
  return make_var(VT_BSTR, v.empty() ? std::vector<std::string>{} : split(v, '|'));
}
EXPORT BOOL CInputDevice__StartDevices(Obj* s) { s->set("Started", "1"); return 1; }
EXPORT void CInputDevice__StopDevices(Obj* s) { s->set("Started", "0"); }
PROP(CInputDevice, I64, ListenerHwnd)
PROP(CInputDevice, int, CurrentMonitor)
PROP(CInputDevice, BOOL, UseDirectPTZ)
EXPORT void CInputDevice__SetSettingsLocation(Obj* s, I64 root, const char* path) { s->set("SettingsLocation", str(root) + "\\" + str(path)); }
