// Stand-in for the user audit library "vigiluseraudit" (005 ATLUSERAUDITLib): events are appended
// to useraudit.log in the store folder.
#include "common.h"

NEWDEL(UserAudit, Obj)
EXPORT void UserAudit_UserEvent(Obj*, const char* id, const char* user, const char* ev, const char* details, const char* type) {
  store::append("useraudit.log", {str(id), str(user), str(ev), str(details), str(type)});
}
