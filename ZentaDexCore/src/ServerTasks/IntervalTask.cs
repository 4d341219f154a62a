/*
 * Base class for periodic server tasks. An outside loop calls Update, which stamps the start time
 * and then calls Run once at least one interval has passed since the previous start; subclasses
 * may change interval inside Run.
 */
using System;

namespace ZentaDex.Core.ServerTasks
{
    internal abstract class IntervalTask
    {
        public IntervalTask(TimeSpan interval)
        {
            this.interval = interval;
        }

        public TimeSpan TimeToNextRun
        {
            get
            {
                DateTime now = DateTime.UtcNow;
                DateTime nextRun = lastRun + interval;
                return nextRun - now;
            }
        }

        public void Update()
        {
            if ((DateTime.UtcNow - lastRun) >= interval)
            {
                lastRun = DateTime.UtcNow;
                Run();
            }
        }

        protected abstract void Run();

        protected TimeSpan interval;
        /// <summary>
        /// Starting from construction time means the first run comes one full interval after the
        /// task is created.
        /// </summary>
        private DateTime lastRun = DateTime.UtcNow;
    }
}
