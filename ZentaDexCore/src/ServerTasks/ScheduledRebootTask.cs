/*
 * Reboots the machine on a schedule in two phases, with the state kept in fields. Before the
 * reboot is triggered, each run checks whether uptime has reached the configured period and, where
 * enabled, whether the current local weekday and hour match. If they do, the run picks a random
 * delay and marks the reboot as triggered. Once triggered, any run after that time reboots unless
 * an archive export is in progress. Turning RebootEnabled off stops both phases.
 */
using System;
using System.Diagnostics;
using ZentaDex.Core.Utils;
using Vigil.PInvoke;
using ZentaDex.Core.Logging;
using Vigil.Localization;
using Serilog;

namespace ZentaDex.Core.ServerTasks
{
    class ScheduledRebootTask : IntervalTask
    {
        public ScheduledRebootTask(TimeSpan interval, ZentaDexContext serverContext)
            : base(interval)
        {
            this.serverContext = serverContext;
        }

        protected override void Run()
        {
            if (!serverContext.Settings.RebootEnabled)
            {
                return;
            }

            if (scheduledRebootTriggered)
            {
                if (DateTime.UtcNow >= timeToRebootUtc)
                {
                    // When a running archive process and the InProgress flag are both found, the
                    // reboot is put off to a later run.
                    Process[] pname = Process.GetProcessesByName(@"VIGILArchiveDotNet");
                    bool inProgress = RegistryUtil.ReadBoolValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR\\ArchiveSchedule", "InProgress", false);

                    if (pname.Length > 0 && inProgress)
                    {
                        return;
                    }

                    // Uptime is recomputed here only for the audit details.
                    TimeSpan uptime = DateTime.Now - serverContext.UpSince;
                    bool dayOfWeekEnabled = serverContext.Settings.RebootDayEnabled;
                    bool hourOfDayEnabled = serverContext.Settings.RebootHourEnabled;

                    string details = string.Format("Up time = {0}, RebootDayEnabled = {1}, RebootHourEnabled = {2}", (int)uptime.TotalDays, dayOfWeekEnabled, hourOfDayEnabled);
                    AuditLog.AddEntry(Languages.GetLanString(11329, false), ATLAUDITLib.eErrorLevel.INFO, "CheckScheduledReboot", details);
                    Log.Information("Executing scheduled reboot.");
                    serverContext.RebootSystem("Scheduled Reboot", "", "", false);
                }
            }
            else
            {
                // The period is counted in days or, for any other interval setting, in weeks: a
                // RebootPeriod of 2 in weeks gives 2 × 168 = 336 hours.
                var rebootPeriodSpan = TimeSpan.FromHours(serverContext.Settings.RebootPeriod * (serverContext.Settings.RebootPeriodInterval == ATLVIGILLib.eRebootInterval.eRebootInterval_Days ? 24 : (24 * 7)));
                var uptime = DateTime.Now - serverContext.UpSince;

                if (uptime >= rebootPeriodSpan)
                {
                    bool dayOfWeekEnabled = serverContext.Settings.RebootDayEnabled;
                    bool hourOfDayEnabled = serverContext.Settings.RebootHourEnabled;

                    // RebootDay is cast directly to DayOfWeek, where Sunday is 0.
                    if ((dayOfWeekEnabled && DateTime.Now.DayOfWeek != (DayOfWeek)serverContext.Settings.RebootDay) ||
                        (hourOfDayEnabled && DateTime.Now.Hour != serverContext.Settings.RebootHour))
                    {
                        return;
                    }

                    int maxIntervalMinutes = RegistryUtil.ReadIntValue(RegistryHive.LocalMachine, "Software\\ZENLELIX Tech\\Vigil DVR", "RebootMaxRandomIntervalMinutes", 30);
                    var random = new Random();
                    // Random.Next excludes its upper bound, so the default of 30 gives a delay of
                    // 0 to 29 minutes.
                    timeToRebootUtc = DateTime.UtcNow.AddMinutes(random.Next(maxIntervalMinutes));
                    scheduledRebootTriggered = true;

                    Log.Information("Scheduled reboot triggered. Reboot will occur shortly after " + timeToRebootUtc.ToString("yyyy-MM-dd HH:mm:ss") + " UTC.");
                }
            }        
        }

        private bool scheduledRebootTriggered;
        private DateTime timeToRebootUtc;
        private readonly ZentaDexContext serverContext;
    }
}
