/*
 * Static pass-throughs to VigilAudit for adding an audit entry and for checking and acknowledging
 * unacknowledged errors.
 */
using ATLAUDITLib;

namespace ZentaDex.Core.Logging
{
    /// <summary>
    /// Every call builds a new VigilAudit with the source "ZentaDex". Nothing is kept between
    /// calls.
    /// </summary>
    internal static class AuditLog
    {
        /// <summary>
        /// Every argument is optional; a bare call adds an information-level entry with empty
        /// strings, error code 0 and event log output not suppressed.
        /// </summary>
        public static void AddEntry(string message = "", eErrorLevel errorLevel = eErrorLevel.eLogInformation, string functionName = "", string state = "", int errorCode = 0, string errorDescription = "", string remoteIP = "", bool suppressEventLog = false)
        {
            VigilAudit audit = GetAuditLog();
            audit.AddEntry(message, errorLevel, functionName, state, errorCode, errorDescription, remoteIP, suppressEventLog);
        }

        public static bool HasUnacknowledgedErrors()
        {
            VigilAudit audit = GetAuditLog();
            return audit.HasUnacknowledgedErrors();
        }

        public static void AcknowledgeAllErrors()
        {
            VigilAudit audit = GetAuditLog();
            audit.AcknowledgeAllErrors();
        }

        private static VigilAudit GetAuditLog()
        {
            return new VigilAudit
            {
                Source = "ZentaDex"
            };
        }
    }
}
