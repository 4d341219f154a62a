/*
 * Wraps a native setting-audit object whose properties record who made a change and from where:
 * user name, login session, source, remote host and a relay-server flag. The snapshot calls and
 * AuditSettingChange take no arguments. They therefore work on that stored context and on whatever
 * state the native object keeps between calls.
 */
using ATLVIGILCONFLib;
using Vigil.PInvoke;
using Vigil.PInvoke.Interfaces;

namespace ATLVIGILCONFLib
{
    public class SettingAudit : AbstractNativeObjectWrapper, ISettingAudit
    {
        public SettingAudit()
            : base(SettingAuditPInvoke.CSettingAudit__new, SettingAuditPInvoke.CSettingAudit__delete)
        {
        }

        public string UserName
        {
            get => SettingAuditPInvoke.CSettingAudit__get_UserName(m_oNativeHandle);
            set => SettingAuditPInvoke.CSettingAudit__put_UserName(m_oNativeHandle, value);
        }

        // Login session GUID passed to VigilConf when settings are updated or saved.
        public string LoginSessionID
        {
            get => SettingAuditPInvoke.CSettingAudit__get_LoginSessionID(m_oNativeHandle);
            set => SettingAuditPInvoke.CSettingAudit__put_LoginSessionID(m_oNativeHandle, value);
        }

        public string Source
        {
            get => SettingAuditPInvoke.CSettingAudit__get_Source(m_oNativeHandle);
            set => SettingAuditPInvoke.CSettingAudit__put_Source(m_oNativeHandle, value);
        }

        public string RemoteHost
        {
            get => SettingAuditPInvoke.CSettingAudit__get_RemoteHost(m_oNativeHandle);
            set => SettingAuditPInvoke.CSettingAudit__put_RemoteHost(m_oNativeHandle, value);
        }

        public bool IsFromRelayServer
        {
            get => SettingAuditPInvoke.CSettingAudit__get_IsFromRelayServer(m_oNativeHandle);
            set => SettingAuditPInvoke.CSettingAudit__put_IsFromRelayServer(m_oNativeHandle, value);
        }

        /// <summary>
        /// Returns the native tagThreadRestart struct as it is; nothing on the managed side
        /// interprets it.
        /// </summary>
        public tagThreadRestart AuditSettingChange()
        {
            return SettingAuditPInvoke.CSettingAudit__AuditSettingChange(m_oNativeHandle);
        }

        public void DeleteSnapshot()
        {
            SettingAuditPInvoke.CSettingAudit__DeleteSnapshot(m_oNativeHandle);
        }

        public void TakeSnapshot()
        {
            SettingAuditPInvoke.CSettingAudit__TakeSnapshot(m_oNativeHandle);
        }
    }
}
