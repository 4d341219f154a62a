/*
 * Passes each interval tick to the alarm handler's auto-acknowledge timer step, and does nothing
 * until the server context reports it is initialized.
 */
using System;

namespace ZentaDex.Core.ServerTasks
{
    internal class AutoAckAlarmTask : IntervalTask
    {
        public AutoAckAlarmTask(TimeSpan interval, ZentaDexContext serverContext)
            : base(interval)
        {
            this.serverContext = serverContext;
        }

        protected override void Run()
        {
            if (serverContext.Initialized)
            {
                serverContext.AlarmHandler.OnAutoAckTimer();
            }
        }

        private readonly ZentaDexContext serverContext;
    }
}
