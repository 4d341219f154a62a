// Stand-in for the native alarm library "vigilalarms" (005 ATLALARMSLib): an alarm keeps the values
// set on it; an alarm manager is an empty object (the recorder's own one is never deleted).
#include "common.h"
#include <atomic>

struct Alarm : Obj {
  Alarm() {
    static std::atomic<int> next{1};
    props["Key"] = "Alarm" + std::to_string(next++);
  }
};
NEWDEL(CAlarm_, Alarm)
PROP(CAlarm, STR, CameraNumbers)
PROP(CAlarm, int, AlarmType)
PROP(CAlarm, int, AlarmInput)
PROP(CAlarm, I64, StartTime)
PROP(CAlarm, I64, EndTime)
PROP(CAlarm, BOOL, Acknowledged)
GET(CAlarm, STR, Key)
GET(CAlarm, int, VARuleID)

NEWDEL(CAlarmManager_, Obj)
