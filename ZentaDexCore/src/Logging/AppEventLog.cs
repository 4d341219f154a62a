/*
 * Sends messages of three levels to one writer that picks the Windows event log or Serilog once,
 * when the type loads, and lets a caller skip a message that equals the last one written at that
 * level.
 */
using System;
using System.Diagnostics;

namespace ZentaDex.Core.Logging
{
    /// <summary>
    /// Writes to the Windows Application log under the source "VIGIL DVR System", with category 43
    /// on every entry. Where there is no Windows event log (Linux), entries go to the Serilog log.
    /// </summary>
    internal static class AppEventLog
    {
        private const int SVCVIGIL_CATEGORY = 43;

        /// <summary>
        /// Null off Windows, which is what makes WriteEntry fall back to Serilog.
        /// </summary>
        private static readonly EventLog eventLog = OperatingSystem.IsWindows() ? new("Application", Environment.MachineName, "VIGIL DVR System") : null;

        private static readonly object lockObject = new();
        private static string lastInfoMsg = "";
        private static string lastWarningMsg = "";
        private static string lastErrorMsg = "";

        /// <summary>
        /// The event ID is always 0; entry types other than Error and Warning go to Serilog as
        /// Information.
        /// </summary>
        private static void WriteEntry(string msg, EventLogEntryType type)
        {
            if (eventLog != null)
                eventLog.WriteEntry(msg, type, 0, SVCVIGIL_CATEGORY);
            else if (type == EventLogEntryType.Error)
                Serilog.Log.Error(msg);
            else if (type == EventLogEntryType.Warning)
                Serilog.Log.Warning(msg);
            else
                Serilog.Log.Information(msg);
        }

        public static void LogInfo(string msg, bool ignoreIfJustLogged = false)
        {
            // One lock covers all three levels, so the comparison and the update of the
            // last-message field cannot interleave with another caller.
            lock (lockObject)
            {
                // The last message is stored even when suppression is off, so LogInfo("A")
                // followed by LogInfo("A", true) skips the second call, while LogInfo("A", true),
                // LogInfo("B"), LogInfo("A", true) writes all three.
                if (!ignoreIfJustLogged || msg != lastInfoMsg)
                {
                    WriteEntry(msg, EventLogEntryType.Information);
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
                    WriteEntry(msg, EventLogEntryType.Warning);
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
                    WriteEntry(msg, EventLogEntryType.Error);
                    lastErrorMsg = msg;
                }
            }
        }
    }
}
