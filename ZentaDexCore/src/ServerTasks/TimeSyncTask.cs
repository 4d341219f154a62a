using System;

using ZentaDex.Core;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.ServerTasks
{
	/// <summary>
	/// The run interval is rewritten on every run: 30 s while NTP sync waits for its minute,
	/// otherwise 60 s.
	/// </summary>
	internal class TimeSyncTask : IntervalTask
	{
		private const string RegistryPath = "Software\\ZenleBex\\Vigil DVR";

		private int minutesToNetTimeSync;

		public TimeSyncTask(TimeSpan interval) : base(interval) { }

		protected override void Run()
		{
			// The default number of seconds to wait between running this task
			Int32 finalTimeDelay = 60;

			if (RegistryUtil.ReadBoolValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, RegistryPath, "NTPSyncEnabled", false))
			{
				// Change the secondsToWait value because we're doing NTP,
				// since it will only sync at a specific hour, minute.
				finalTimeDelay = 30;
				
				// If current minute == minute to sync on
				if (RegistryUtil.ReadIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, RegistryPath, "NTPSyncMinute", 0) == DateTime.Now.Minute)
				{
					// Get the sync frequency and the hour value to sync on
					int modulusNum = RegistryUtil.ReadIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, RegistryPath, "NTPSyncFrequence", 24);
					// With hour 12 and frequency 6, sync happens at 0, 6, 12 and 18. Adding 24
					// keeps the left side non-negative for hours up to 24. The frequency must be
					// nonzero.
					int intHourToSync = RegistryUtil.ReadIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, RegistryPath, "NTPSyncHour", 12);
					// if we're in that hour (modulus that hour by our daily limit (XX AM))
					if (((DateTime.Now.Hour - intHourToSync) + 24) % modulusNum == 0)
					{
						// Then let's do the NTP sync
						TimeSyncUtil.RunNTPTimeSync();

						// Finally, switch our time delay back to the minutely interval
						finalTimeDelay = 60;
					}
				}
			}
			// If we're not synching to INET time, then let's do a regular NetTimeSync
			else if (RegistryUtil.ReadBoolValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, RegistryPath, "NetTimeSyncEnabled", false))
			{
				// Figure out if we can sync; if we can't, skip the attempt (less overhead)
				if (minutesToNetTimeSync <= 0)
				{
					// The counter starts at 0, so the first run syncs at once. After that it
					// counts down by one per run, about one per minute at the 60 s interval.
					string server = RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, RegistryPath, "NetTimeServer", "");
					TimeSyncUtil.SyncTimeToNetTimeServer(server);

					int minutesPastMidnight = RegistryUtil.ReadIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, RegistryPath, "NetTimeSyncTime", 0);
					Int32 nowMinutesPastMidnight = DateTime.Now.Hour * 60 + DateTime.Now.Minute;

					// Minutes until the next NetTimeSyncTime. For example, 02:00 (120) at 23:00
					// (1380) gives 1440 - 1380 + 120 = 180.
					minutesToNetTimeSync = minutesPastMidnight >= nowMinutesPastMidnight ? minutesPastMidnight - nowMinutesPastMidnight : (1440 - nowMinutesPastMidnight) + minutesPastMidnight;
				}
				else
				{
					minutesToNetTimeSync--;
				}
			}

			// The delay returns to 60 s right after a sync, so the next run comes a minute later
			// rather than inside the same minute.
			this.interval = TimeSpan.FromSeconds(finalTimeDelay);
		}
	}
}
