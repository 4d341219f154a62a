using System;

using ZentaDex.Core;

namespace ZentaDex.Core.ServerTasks
{
	/// <summary>
	/// Keeps the hardware watchdog from expiring. When any thread stalls, the resets stop and the
	/// watchdog is left to act.
	/// </summary>
	internal class WatchdogTask : IntervalTask
	{
		private readonly ZentaDexContext serverContext;

		public WatchdogTask(TimeSpan interval, ZentaDexContext serverContext) : base(interval)
		{
			this.serverContext = serverContext;
		}

		protected override void Run()
		{
			// If the server has not been initialized or the watchdog is disabled, nothing to do.
			if (!serverContext.Initialized || !serverContext.Settings.Watchdog)
				return;

			// Only reset the watchdog while no thread is stalled.
			if (serverContext.Recorder.ThreadRunningStatus() == 0)
				serverContext.Master.ResetWatchdog();
		}
	}
}
