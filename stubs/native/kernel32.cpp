// Stand-in for the one Windows "kernel32.dll" call a run reaches: 001 Global.GetDriveType, asked by
// the export audit (LocalExportDriver) for the type of an export location. An existing path is a
// fixed drive (3); anything else has no root (1, Global.DriveType.Error).
#include "common.h"
#include <sys/stat.h>

EXPORT unsigned GetDriveType(const char* root) {
  struct stat st {};
  return root && stat(root, &st) == 0 ? 3 : 1;
}
