/*
 * Wraps a native user-audit object with a single call that records a user event. The two detail
 * strings default to empty when left out.
 */
using ATLUSERAUDITLib;
using Vigil.PInvoke;
using Vigil.PInvoke.Interfaces;

namespace ATLUSERAUDITLib
{
    public class UserAudit : AbstractNativeObjectWrapper, IUserAudit
    {
        public UserAudit()
            : base(UserAuditPInvoke.UserAudit_new, UserAuditPInvoke.UserAudit_delete)
        {
        }

		public void UserEvent(string bstrGuid, string bstrUser, string bstrEvent, string bstrDetailsInfo = "", string bstrDetailsInfoType = "")
		{
			UserAuditPInvoke.UserAudit_UserEvent(m_oNativeHandle, bstrGuid, bstrUser, bstrEvent, bstrDetailsInfo, bstrDetailsInfoType);
		}
	}
}
