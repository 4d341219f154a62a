/*
 * Passes each interval tick to the alarm handler's auto-restart PTZ timer step, and does nothing
 * until the server context reports it is initialized.
 */
using System;

namespace ZentaDex.Core.ServerTasks
{
    internal class AutoRestartAlarmPTZTask : IntervalTask
    {
        public AutoRestartAlarmPTZTask(TimeSpan interval, ZentaDexContext serverContext)
            : base(interval)
        {
            this.serverContext = serverContext;
        }

        protected override void Run()
        {
            if (serverContext.Initialized)
            {
                serverContext.AlarmHandler.OnAutoRestartPTZTimer();
            }
        }

        private readonly ZentaDexContext serverContext;
    }
}
