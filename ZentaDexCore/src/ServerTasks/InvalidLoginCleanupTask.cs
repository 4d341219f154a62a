/*
 * Calls InvalidLoginManager.Cleanup on each interval, without waiting for the server context to be
 * initialized.
 */
using System;
using ZentaDex.Core.Users;

namespace ZentaDex.Core.ServerTasks
{
    class InvalidLoginCleanupTask : IntervalTask
    {
        public InvalidLoginCleanupTask(TimeSpan interval)
            : base(interval)
        {
        }

        protected override void Run()
        {
            InvalidLoginManager.Cleanup();
        }
    }
}
