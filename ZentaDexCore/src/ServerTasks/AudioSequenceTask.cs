/*
 * Once the context is initialized, each run calls the alarm handler's beep step and sets this
 * task's next interval to the milliseconds it returns, so the handler sets the pace of its own
 * calls.
 */
using System;

namespace ZentaDex.Core.ServerTasks
{
    internal class AudioSequenceTask : IntervalTask
    {
        public AudioSequenceTask(TimeSpan interval, ZentaDexContext serverContext)
            : base(interval)
        {
            this.serverContext = serverContext;
        }

        protected override void Run()
        {
            if (serverContext.Initialized)
            {
                int millisecondsToWait = serverContext.AlarmHandler.BeepAlarm();
                interval = TimeSpan.FromMilliseconds(millisecondsToWait);
            }
        }

        private readonly ZentaDexContext serverContext;
    }
}
