// Stand-in for the external analytics client "vigilexternalanalytics" (005 ATLEXTERNALANALYTICSLib):
// the client keeps its settings and rule mappings; no analytics device answers, so no rules and no
// events come back.
#include "common.h"

NEWDEL(CExternalAnalyticsClient_, Obj)
#define EA_INTS(X) X(VigilCameraNumber) X(HTTPPort) X(HTTPSPort) X(DeviceType) X(AlarmEventSendDelay)
#define EA_BOOLS(X) X(UseHTTPS) X(CollectCounters) X(CollectStatistics) X(CollectedDataIsPrivate) X(DiagnosticMode) \
  X(DisplayCountersInVigil) X(UseUserSettings)
#define EA_STRS(X) X(Username) X(Password) X(DataURL)
#define EA_INT(N) PROP(CExternalAnalyticsClient, int, N)
#define EA_BOOL(N) PROP(CExternalAnalyticsClient, BOOL, N)
#define EA_STR(N) PROP(CExternalAnalyticsClient, STR, N)
EA_INTS(EA_INT)
EA_BOOLS(EA_BOOL)
EA_STRS(EA_STR)
EXPORT void CExternalAnalyticsClient__AddRuleMapping(Obj* s, int id, const char* name, BOOL silent) {
  s->set(key("RuleMapping", id), str(name) + (silent ? ";silent" : ""));
}
EXPORT void CExternalAnalyticsClient__Initialize(Obj* s, int type) { s->set("DeviceType", str(type)); }
EXPORT void CExternalAnalyticsClient__StartEventListener(Obj* s, int, int) { s->set("Listening", "1"); }
EXPORT void CExternalAnalyticsClient__StopEventListener(Obj* s) { s->set("Listening", "0"); }
EXPORT BOOL CExternalAnalyticsClient__IsEventListenerRunning(Obj* s) { return s->get("Listening") == "1"; }
EXPORT BOOL CExternalAnalyticsClient__IsReceivingEvents(Obj*) { return 0; }
EXPORT char* CExternalAnalyticsClient__GetNotificationData(Obj*) { return dup(""); }
EXPORT char* CExternalAnalyticsClient__GetRules(Obj*) { return nullptr; }   // the device query fails
EXPORT BOOL CExternalAnalyticsClient__IsRecoveringCounterData(Obj*) { return 0; }
EXPORT BOOL CExternalAnalyticsClient__IsOnboardLicenced(Obj*) { return 0; }
NOP(CExternalAnalyticsClient__StartVideoPlayer, Obj*, void*)
NOP(CExternalAnalyticsClient__StopVideoPlayer, Obj*)
