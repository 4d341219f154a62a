/*
 * Each interval tick asks the server context's alarm handler to sequence alarms, but only once the
 * context reports it is initialized.
 */
using System;

namespace ZentaDex.Core.ServerTasks
{
    class AlarmSequencerTask : IntervalTask
    {
        readonly ZentaDexContext serverContext;

        public AlarmSequencerTask(TimeSpan interval, ZentaDexContext serverContext)
            : base(interval)
        {
            this.serverContext = serverContext;
        }

        protected override void Run()
        {
            if (serverContext.Initialized)
            {
                serverContext.AlarmHandler.SequenceAlarm();
            }
        }
    }
}
