/*
 * Wraps one native audit object. The constructor gives its create and delete functions to the
 * shared wrapper base, and every member passes that object's handle to a matching native call.
 * Source, new entries and error acknowledgement therefore all act on the same native state.
 */
using ATLAUDITLib;
using Vigil.PInvoke;
using Vigil.PInvoke.Interfaces;

namespace ATLAUDITLib
{
    public class VigilAudit : AbstractNativeObjectWrapper, IAudit
    {
        public VigilAudit()
            : base(AuditPInvoke.CAudit_new, AuditPInvoke.CAudit_delete)
        {
        }    

		public string Source
        {
            get => AuditPInvoke.CAudit_GetSource(m_oNativeHandle);
            set => AuditPInvoke.CAudit_SetSource(m_oNativeHandle, value);
        }

        public void AcknowledgeAllErrors()
        {
            AuditPInvoke.CAudit_AcknowledgeAllErrors(m_oNativeHandle);
        }

        /// <summary>
        /// Every argument has a default, so a bare call records an info-level entry with error code
        /// -1. The level enum crosses as its int value.
        /// </summary>
        public void AddEntry(string sMessage = "", eErrorLevel nErrorLevel = eErrorLevel.eInfo, string sFunctionName = "", string sState = "", long ErrorCode = -1, string sErrorDescription = "", string sRemoteIP = "", bool bSuppressEventLog = false)
        {
            AuditPInvoke.CAudit_AddEntry(m_oNativeHandle, sMessage, (int)nErrorLevel, sFunctionName, sState, ErrorCode, sErrorDescription, sRemoteIP, bSuppressEventLog);
        }

        public bool HasUnacknowledgedErrors()
        {
            return AuditPInvoke.CAudit_HasUnacknowledgedErrors(m_oNativeHandle);
        }
    }
}
