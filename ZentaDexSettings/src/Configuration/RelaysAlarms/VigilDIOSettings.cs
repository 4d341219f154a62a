/*
 * Plain settings data for digital inputs and outputs. The root lists DIO devices, a list of DIO
 * settings entries, and email settings in a dictionary keyed by int, along with latch relay and
 * alarm connection options. Each settings entry holds enablement, a schedule, output and dwell
 * options, email throttling, a priority, and the cameras and audio channels involved. The root's
 * input and output totals are computed from the device list, not stored.
 */
using ZentaDex.Settings.Support;
using System.Collections.Generic;

namespace ZentaDex.Settings.Configuration.RelaysAlarms
{
    public class VigilDIOSettings : VigilSettingsBase<VigilDIOSettings>
    {
        public bool DioEnabled { get; set; } = false;
        public int AutoAckTimeout { get; set; } = -10;
        public bool NormalOpen { get; set; } = true;
        public int MonitorOut { get; set; } = 0;
        public string AlarmAudioFile { get; set; } = "";
        public EnumAlarmAudioNotifyType AudioNotifyType { get; set; }
        public bool ScheduledEnabled { get; set; } = false;
        /// <summary>
        /// The schedule starts empty and ScheduledEnabled starts false, so a new entry has no spans
        /// to apply.
        /// </summary>
        public List<VigilScheduleSpan> Schedule { get; set; } = new List<VigilScheduleSpan>();
        public bool ServerPushEnabled { get; set; }
        public int DONumber { get; set; }
        public int DwellSeconds { get; set; } = 5;
        public bool DOPulsed { get; set; }
        public int PredicateInput { get; set; } = 0;
        public bool LocalAlarm { get; set; }
        public bool EmailSleepEnabled { get; set; }
        public int EmailSleepTimeout { get; set; } = 10;
        public int AlarmPriority { get; set; } = 1;
        /// <summary>
        /// Both lists hold plain int numbers and start empty. PushStillSettings is created along
        /// with the entry, so it is not null on a new entry.
        /// </summary>
        public List<int> AlarmCameras { get; set; } = new List<int>();
        public List<int> AlarmAudioChannels { get; set; } = new List<int>();
        public VigilPushStillShotSettings PushStillSettings { get; set; } = new VigilPushStillShotSettings();
    }
    public class VigilRelaysAlarmsRoot : VigilSettingsBase<VigilRelaysAlarmsRoot>
    {
        public bool LatchRelayOutputEnabled { get; set; } = false;
        public int LatchRelayOutputNum { get; set; } = 0;
        /// <summary>
        /// Computed on each read by summing NumInputs over DIODevices. An empty list gives 0, and
        /// two devices with 8 and 4 inputs give 12. Nothing is cached, so the value follows changes
        /// to the list at once.
        /// </summary>
        public int NumDigitalInputs
        {
            get
            {
                int numberOfDigitalInputs = 0;

                foreach (VigilDIODevice device in DIODevices)
                {
                    numberOfDigitalInputs += device.NumInputs;
                }

                return numberOfDigitalInputs;
            }
        }
        /// <summary>
        /// Same loop as NumDigitalInputs, but it sums NumOutputs instead. For example, devices with
        /// 2 and 6 outputs give 8.
        /// </summary>
        public int NumDigitalOutputs
        {
            get
            {
                int numberOfDigitalInputs = 0;

                foreach (VigilDIODevice device in DIODevices)
                {
                    numberOfDigitalInputs += device.NumOutputs;
                }

                return numberOfDigitalInputs;
            }
        }
        public List<VigilDIODevice> DIODevices { get; set; } = new List<VigilDIODevice>();
        public List<VigilDIOSettings> DIOSettings { get; set; } = new List<VigilDIOSettings>();
        public Dictionary<int, VigilEmailSettings> DIOMailSettings { get; set; } = new Dictionary<int, VigilEmailSettings>();
        public int AlarmConnectionRetry { get; set; } = 1;
        public int AlarmConnectionDelay { get; set; } = 60;
    }
}
