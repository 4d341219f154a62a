// Stand-in for the system library "vigilsystem" (005 ATLSYSTEMLib): one drive, the root file
// system, with no model, serial or temperature to report.
#include "common.h"

NEWDEL(CSystem, Obj)
EXPORT int CSystem__get_DriveCount(Obj*) { return 1; }
EXPORT BLOB("i2s4") CSystem__get_DriveStatus(Obj*, int i) {
  BLOB("i2s4") b;
  pack("i2s4", &b, {str(i), "0", "", "", "/", ""});
  return b;
}
