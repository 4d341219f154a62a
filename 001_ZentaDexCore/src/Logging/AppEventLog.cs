using System;
using System.Diagnostics;

namespace ZentaDex.Core.Logging
{
    /// <summary>
    /// Writes to the Windows Application log under the source "VIGIL DVR System", with category 43
    /// on every entry.
    /// </summary>
    internal static class AppEventLog
    {
        private const int SVCVIGIL_CATEGORY = 43;

        private static readonly EventLog eventLog = new("Application", Environment.MachineName, "VIGIL DVR System");

        private static readonly object lockObject = new();
        private static string lastInfoMsg = "";
        private static string lastWarningMsg = "";
        private static string lastErrorMsg = "";

        /// <summary>
        /// ignoreIfJustLogged skips only an immediate repeat of the last message at the same level.
        /// Each level remembers its own last message, and one lock serializes all three.
        /// </summary>
        public static void LogInfo(string msg, bool ignoreIfJustLogged = false)
        {
            lock (lockObject)
            {
                if (!ignoreIfJustLogged || msg != lastInfoMsg)
                {
                    eventLog.WriteEntry(msg, EventLogEntryType.Information, 0, SVCVIGIL_CATEGORY);
                    lastInfoMsg = msg;
                }
            }
        }

        public static void LogWarning(string msg, bool ignoreIfJustLogged = false)
        {
            lock (lockObject)
            {
                if (!ignoreIfJustLogged || msg != lastWarningMsg)
                {
                    eventLog.WriteEntry(msg, EventLogEntryType.Warning, 0, SVCVIGIL_CATEGORY);
                    lastWarningMsg = msg;
                }
            }
        }

        public static void LogError(string msg, bool ignoreIfJustLogged = false)
        {
            lock (lockObject)
            {
                if (!ignoreIfJustLogged || msg != lastErrorMsg)
                {
                    eventLog.WriteEntry(msg, EventLogEntryType.Error, 0, SVCVIGIL_CATEGORY);
                    lastErrorMsg = msg;
                }
            }
        }
    }
}
