/*
 * Defines the audit contract: callers add entries carrying a message, an eErrorLevel and optional
 * context, then can acknowledge all errors or ask whether any remain unacknowledged.
 */
namespace ATLAUDITLib
{
    public interface IAudit
    {
        void AcknowledgeAllErrors();
        bool HasUnacknowledgedErrors();
        string Source { get; set; }
        /// <summary>
        /// Every parameter is optional; with none given, the entry has an empty message, level
        /// eInfo and ErrorCode -1.
        /// </summary>
        void AddEntry
        (
            string sMessage = "",
            eErrorLevel nErrorLevel = eErrorLevel.eInfo,
            string sFunctionName = "",
            string sState = "",
            long ErrorCode = -1,
            string sErrorDescription = "",
            string sRemoteIP = "",
            bool bSuppressEventLog = false
        );
    }
    /// <summary>
    /// Each alias equals one of the four base values, so ToString on an aliased level may return
    /// any of its names.
    /// </summary>
    public enum eErrorLevel : int
    {
        eInfo = 0,
        eWarning = 10,
        eError = 20,
        eAcknowledgeable = 30,
        // Names 001 uses for the levels above.
        EL_Information = eInfo,
        INFO = eInfo,
        eInformation = eInfo,
        eLevelInformative = eInfo,
        eLogInformation = eInfo,
        elInformation = eInfo,
        atlNONE = eInfo,
        eERR_NONE = eInfo,
        eAudit = eInfo,
        elWarning = eWarning,
        eMediumError = eError,
        EL_Alarm = eError,
        atlALERTCRITICAL = eAcknowledgeable
    }
}
