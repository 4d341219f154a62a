// Stand-in for the licensing library "vigildll" (005 Vigil.PInvoke.vigil): it always refuses. No
// module is registered, no trial days are left, registering is not allowed and no key is made.
#include "common.h"

EXPORT int libVigil_IsModuleRegistered(int, const char*, const char*) { return 0; }
EXPORT int libVigil_TrialDayLeft(int, const char*, const char*) { return 0; }
EXPORT int libVigil_DaysElapsedSinceInstallation(int, const char*, const char*) { return 36500; }
EXPORT int libVigil_GetLicenseCount(int, const char*, const char*) { return 0; }
EXPORT int libVigil_AllowedToRegister() { return 0; }
EXPORT int libVigil_RegisterModule(int, const char*, const char*, const char*) { return 0; }
EXPORT int libVigil_UnregisterModule(int, const char*, const char*) { return 0; }
EXPORT int libVigil_GenerateKey(int, const char*, int, const char*, char* key, int) { if (key) *key = 0; return 0; }
EXPORT int libVigil_FindPass(int) { return 0; }
EXPORT int libVigil_GetUSBSerial(char**) { return 0; }
EXPORT int libVigil_IPToMacAddress(char**, char**, int) { return 0; }
EXPORT int libVigil_MacAddressList(char**, char**) { return 0; }
EXPORT int libVigil_StampFile(const char*) { return 0; }
EXPORT BOOL libVigil_GenerateQRcode(char**, char**) { return 0; }
