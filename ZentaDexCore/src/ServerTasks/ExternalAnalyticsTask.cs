/*
 * Calls the external analytics event listener check on each initialized run and passes true on
 * every tenth run: the counter goes from 1 to 9 and then to 0, so runs 10, 20 and so on pass true.
 */
using System;

namespace ZentaDex.Core.ServerTasks
{
    internal class ExternalAnalyticsTask : IntervalTask
    {
        public ExternalAnalyticsTask(TimeSpan interval, ZentaDexContext serverContext)
            : base(interval)
        {
            this.serverContext = serverContext;
        }

        protected override void Run()
        {
            if (serverContext.Initialized)
            {
                counter = (counter + 1) % 10;
                serverContext.ExternalAnalytics.CheckEventListeners(counter == 0);
            }
        }

        private readonly ZentaDexContext serverContext;
        private int counter;
    }
}
