// Stand-in for the audit log library "vigilaudit" (005 ATLAUDITLib): entries are appended to
// audit.log in the store folder; whether acknowledgeable errors (level 30) await acknowledgement is
// kept in the store, since every caller makes a new object.
#include "common.h"

NEWDEL(CAudit, Obj)
EXPORT char* CAudit_GetSource(Obj* s) { return dup(s->get("Source")); }
EXPORT void CAudit_SetSource(Obj* s, const char* v) { s->set("Source", str(v)); }
EXPORT void CAudit_AddEntry(Obj* s, const char* msg, int level, const char* fn, const char* state, I64 code,
                            const char* desc, const char* ip, BOOL) {
  store::append("audit.log", {s->get("Source"), str(level), str(msg), str(fn), str(state), str(code), str(desc), str(ip)});
  if (level >= 30) store::put("AUDIT", "", "Unacknowledged", "1");
}
EXPORT BOOL CAudit_HasUnacknowledgedErrors(Obj*) {
  std::string v;
  return store::get("AUDIT", "", "Unacknowledged", v) && v == "1";
}
EXPORT void CAudit_AcknowledgeAllErrors(Obj*) { store::put("AUDIT", "", "Unacknowledged", "0"); }
