/*
 * Declares two contracts. The first takes and deletes a settings snapshot, audits a change, and
 * carries the user, session, source, remote host and relay flag. The second exports and imports a
 * configuration file and reports its status and error code. It can also extract a registry file.
 */
using ATLREQUESTLib;

namespace ATLVIGILCONFLib
{
    public interface ISettingAudit
    {

        void TakeSnapshot();

        /// <summary>
        /// The result type comes from the imported ATLREQUESTLib namespace.
        /// </summary>
        tagThreadRestart AuditSettingChange();

        string UserName
        {
            get;
            set;
        }

        void DeleteSnapshot();

        string LoginSessionID
        {
            get;
            set;
        }

        string Source
        {
            get;
            set;
        }

        string RemoteHost
        {
            get;
            set;
        }

        bool IsFromRelayServer
        {
            get;
            set;
        }

    }

    public interface IVigilConf
    {

        string Filename
        {
            get;
            set;
        }

        void ExportConf();

        void ImportConf();

        eVigilConfStatus Status
        {
            get;
        }

        eVigilConfErrorCode ErrorCode
        {
            get;
        }

        /// <summary>
        /// This property is write-only, so callers cannot read the handle back and must keep their
        /// own copy.
        /// </summary>
        int UpdateHwnd
        {
            set;
        }

        string TempFileName
        {
            get;
            set;
        }

        /// <summary>
        /// SilentMode and IgnoreVersionCheck are also write-only, so an implementation cannot
        /// report their current values.
        /// </summary>
        bool SilentMode
        {
            set;
        }

        bool IgnoreVersionCheck
        {
            set;
        }

        /// <summary>
        /// Returns a bool to signal the outcome instead of exposing it through Status or ErrorCode.
        /// </summary>
        bool ExtractRegistryFile(string strOutputFile);

    }

}
