/*
 * Caches recording schedules for each audio channel from the registry and answers whether the
 * current local time falls inside one of them. LoadSchedule must run before IsActive can return
 * true, and it stores entries only for channels whose schedule flag is enabled. Channel numbers
 * start at 1, while the registry device key uses the channel number minus one.
 */
using System.Collections.Generic;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.Audio
{
    internal class AudioSchedule
    {
        private readonly ZentaDexContext serverContext;
        /// <summary>
        /// Keyed "channel" plus the 1-based channel number; each value is a list of "day-start-end"
        /// entries.
        /// </summary>
        private readonly Dictionary<string, List<string>> m_colSchedules = new();

        public AudioSchedule(ZentaDexContext serverContext)
        {
            this.serverContext = serverContext;
        }

        public void LoadSchedule()
        {
            // Clearing first means a channel whose schedule has since been disabled loses its old
            // entries.
            this.m_colSchedules.Clear();
            int channelCount = this.serverContext.Master.AudioChannelCount;
            for (int i = 1; i <= channelCount; ++i)
            {
                if (this.IsScheduleEnabled(i))
                {
                    // For example, channel 1 reads the RecordingSchedule value under Device0, and
                    // the stored string is split on ';' into one entry per interval.
                    List<string> schedules = StringUtil.Explode(RegistryUtil.ReadStringValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, @"Software\ZENLELIX Tech\Vigil DVR\Audio\Device" + (i - 1).ToString(), "RecordingSchedule", ""), ";", false, true, true);
                    this.m_colSchedules["channel" + i.ToString()] = schedules;
                }
            }
        }

        public bool IsScheduleEnabled(int nChannel)
        {
            // Channel 0 and negative channels would map to a negative device index, so they are
            // rejected.
            if (nChannel <= 0)
            {
                return false;
            }
            return RegistryUtil.ReadBoolValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, @"Software\ZENLELIX Tech\Vigil DVR\Audio\Device" + (nChannel - 1).ToString(), "RecordingScheduleEnabled", false);
        }

        public bool IsActive(int nChannel)
        {
            if (!this.m_colSchedules.TryGetValue("channel" + nChannel.ToString(), out List<string> schedules))
            {
                return false;
            }

            // DayOfWeek counts Sunday as 0, so adding 1 matches the 1-to-7 day numbers used in
            // stored entries.
            int day = (int)System.DateTime.Now.DayOfWeek + 1;  // 1 (Sunday) through 7 (Saturday)
            // Minutes since midnight, for example 14:30 gives 870.
            int time = (System.DateTime.Now.Hour * 60) + System.DateTime.Now.Minute;
            foreach (string schedule in schedules)
            {
                // An entry "3-480-1020" covers Tuesday from 08:00 up to, but not including, 17:00;
                // entries without exactly three parts are skipped, and unparsable parts become 0,
                // which never matches a day between 1 and 7.
                List<string> parms = StringUtil.Explode(schedule, "-", false, false, true);
                if (parms.Count == 3)
                {
                    int.TryParse(parms[0], out int _day);
                    int.TryParse(parms[1], out int _startTime);
                    int.TryParse(parms[2], out int _endTime);
                    if (day == _day && time >= _startTime && time < _endTime)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public bool NormallyRecording(int nChannel)
        {
            // Unlike the setter, this does not check nChannel > 0.
            return RegistryUtil.ReadBoolValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, @"Software\ZENLELIX Tech\Vigil DVR\Audio\Device" + (nChannel - 1).ToString(), "NormallyRecording", false);
        }

        public void NormallyRecording(int nChannel, bool bRecording)
        {
            if (nChannel > 0)
            {
                RegistryUtil.WriteBoolValue(Vigil.PInvoke.RegistryHive.HKEY_LOCAL_MACHINE, @"Software\ZENLELIX Tech\Vigil DVR\Audio\Device" + (nChannel - 1).ToString(), "NormallyRecording", bRecording);
            }
        }
    }
}
