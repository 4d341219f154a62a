// Stand-in for the point-of-sale library "vigilpos" (005 ATLPOSLib): no terminal types are known
// and no POS data arrives, so the registered message callback is kept but never called.
#include "common.h"

typedef void (*MessageReceived)(int relay, BOOL pulsed);
static MessageReceived callback;

NEWDEL(CPOS_, Obj)
PROP(CPOS, PTR, hWndPOSLiveViewer)
PROP(CPOS, PTR, hWndBarney)
EXPORT Variant CPOS__GetPOSConnectionTypes(Obj*) { return make_var(VT_BSTR, {}); }
EXPORT Variant CPOS__GetPOSTerminalTypes(Obj*) { return make_var(VT_BSTR, {}); }
EXPORT Variant CPOS__GetPOSTerminalTypesByConnection(Obj*, int) { return make_var(VT_BSTR, {}); }
EXPORT BOOL CPOS__IsRunning(Obj* s) { return s->get("Running") == "1"; }
EXPORT BOOL CPOS__IsValid(Obj*) { return 1; }
EXPORT void CPOS__Start(Obj* s) { s->set("Running", "1"); }
EXPORT void CPOS__Stop(Obj* s) { s->set("Running", "0"); }
NOP(CPOS__GetPOSCache, Obj*, int)
NOP(CPOS__StartTerminal, Obj*, int, int, int, const char*, int, int, int, int, int, int, int, int)
EXPORT void CPOS__RegisterMessageReceivedCallback(MessageReceived cb) { callback = cb; }
EXPORT void CPOS__ResetMessageReceivedCallback() { callback = nullptr; }
