using System;

using ATLAUDITLib;

using ZentaDex.Core;
using ZentaDex.Core.Logging;

using Localization = Vigil.Localization.Languages;

namespace ZentaDex.Core.ServerTasks
{
	/// <summary>
	/// Restarts capture once recording threads have stayed stalled for StallResetInterval seconds
	/// with no clean check in between.
	/// </summary>
	internal class ThreadStallTask : IntervalTask
	{
		private readonly ZentaDexContext serverContext;

		/// <summary>
		/// Stores the date and time that the zentadex reported that a thread is stalled.
		/// Reset to null when all the threads are running fine.
		/// </summary>
		private DateTime? threadStalledSince;

		public ThreadStallTask(TimeSpan interval, ZentaDexContext serverContext) : base(interval)
		{
			this.serverContext = serverContext;
		}

		protected override void Run()
		{
			if (!serverContext.Initialized || !serverContext.Settings.StallResetEnabled)
				return;

			// Each set bit marks a stalled thread; zero means all are running.
			Int32 threadStalled = serverContext.Recorder.ThreadRunningStatus();

			// If no threads are stalled, don't do anything
			if (threadStalled == 0)
			{
				// Any single clean check clears the timer, so the stall must be continuous to
				// trigger a restart.
				threadStalledSince = null;
				return;
			}

			// If the threadStalledSince field isn't already valid, set it to the current datetime.
			if (threadStalledSince == null)
				threadStalledSince = DateTime.UtcNow;

			// If we haven't hit the threadstall time limit yet, no point in continuing.
			if ((DateTime.UtcNow - threadStalledSince).Value.TotalSeconds < serverContext.Settings.StallResetInterval)
				return;

			// reset the capture
			serverContext.StopCapture();
			// threadStalledSince restarts from now, so a further restart waits a full new interval.
			serverContext.StartCapture();
			threadStalledSince = DateTime.UtcNow;

			// convert the thread bits to a string array
			string thread = "";
			for (int i = 0; i < 256; i++)
			{
				// An Int32 holds only bits 0 to 31. For example, status 5 lists "0 2".
				if (i < 32 && ((threadStalled >> i) & 1) != 0)
				{
					thread = thread + i.ToString() + " ";
				}
			}

			string logString = Localization.GetLanString(12568) + "(Thread: " + thread.Trim() + ")";

			AuditLog.AddEntry(
				logString,
				eErrorLevel.eERR_NONE,
				"Console Log");
		}
	}
}
